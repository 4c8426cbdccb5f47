// Stand-in for the host platform (Velranex.Core): the default toasts for a backend's answer.
using Velranex.Core.Models.General.Popup;
using Velranex.Core.Models.ModelResults;

namespace Velranex.Core.Views.ViewLogic;

public static class DefaultErrorProvider
{
    public static void ShowDefaultCreateSuccessMessage(ModelResult response, PopupService popupService)
    {
        if (response.Success)
            popupService.ShowToast(ToastType.Success, new() { { "en", "Created successfully." } });
        else
            popupService.ShowToast(ToastType.Error, new() { { "en", response.ErrorMessage ?? "Create failed." } });
    }
}
