// Stand-in for the host platform (Velranex.Core): the kinds of toasts and dialogs.
namespace Velranex.Core.Models.General.Popup;

public enum ToastType
{
    Success,
    Info,
    Warning,
    Error
}

public enum DialogType
{
    RemoveConfirm
}

public enum PopupDialogResult
{
    Ok,
    Cancel
}
