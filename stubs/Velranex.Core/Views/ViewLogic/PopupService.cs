// Stand-in for the host platform (Velranex.Core): toasts and dialogs over MudBlazor.
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Velranex.Core.Interfaces.Services;
using Velranex.Core.Models.General.Popup;
using Velranex.Core.Models.Language;
using Velranex.Core.Shared.General;

namespace Velranex.Core.Views.ViewLogic;

public class PopupService(IDialogService dialogService, ISnackbar snackbar, ILocalizationService localization)
{
    /// <summary>
    /// Shows the text in the current language, else the first one; without a text, the toast type.
    /// </summary>
    public void ShowToast(ToastType type, LocalizedString? text = null)
    {
        var severity = type switch
        {
            ToastType.Success => Severity.Success,
            ToastType.Warning => Severity.Warning,
            ToastType.Error => Severity.Error,
            _ => Severity.Info
        };
        snackbar.Add(text?.GetLanguageOrFirst(localization.ChoseLanguage()) ?? type.ToString(), severity);
    }

    /// <summary>
    /// Shows the component as a dialog with the given parameters and waits until it closes.
    /// </summary>
    public async Task<DialogResult?> ShowDialog<TComponent>(string? title, Dictionary<string, object> parameters) where TComponent : IComponent
    {
        var options = new DialogOptions();
        var dialog = await dialogService.ShowAsync<PopupDialog>(title, new DialogParameters
        {
            { nameof(PopupDialog.Type), typeof(TComponent) },
            { nameof(PopupDialog.Parameters), parameters },
            { nameof(PopupDialog.Options), options }
        }, options);
        return await dialog.Result;
    }

    public async Task<PopupDialogResult> ShowMessageDialog(DialogType type)
    {
        var ok = await dialogService.ShowMessageBox(type.ToString(), "Are you sure?", "Ok",
            cancelText: localization.GetString<CoreLanguageModel>(x => x.General.Cancel));
        return ok == true ? PopupDialogResult.Ok : PopupDialogResult.Cancel;
    }
}
