/*
 * Shows a dialog for adding a participant role to a workflow template. It is built by hand with
 * RenderTreeBuilder and has a localized title, a form with a role-hint select and a required name
 * field, and Save and Cancel buttons. Both inputs and the form's validity are two-way bound to
 * fields of this component, and Submit reads them. Save adds the name and hint to the template's
 * ParticipantRoles and closes the dialog. If the name is already a key, a warning toast appears
 * and the dialog stays open.
 */
using Velranex.Core.Interfaces.Services;
using Velranex.Core.Models.Language;
using Velranex.Core.Views.Components.General;
using Velranex.Core.Views.Components.General.EnumSelect;
using Velranex.Core.Views.ViewLogic;
using Velranex.Workflow.Editor.Models.Language;
using Velranex.Workflow.Models.WorkflowElements.Template;
using Velranex.Workflow.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System.Linq;

namespace Velranex.Workflow.Editor.Views.Components.Dialogs;

public class AddNewParticipantRoleDialog : ComponentBase
{
    /// <summary>
    /// Set by the component reference capture in RenderContent. It stays null until the form has
    /// rendered, which is why Submit calls it with ?.
    /// </summary>
    private MudForm? form;
    /// <summary>
    /// Holds the validity the MudForm last reported through IsValidChanged. Submit checks it before
    /// changing the template.
    /// </summary>
    private bool IsValid;

    /// <summary>
    /// Keeps the enum's default value until the user picks another entry in the select.
    /// </summary>
    private WorkflowRoleHint RoleHint { get; set; }

    [Parameter]
    public WorkflowTemplate WorkflowTemplate { get; set; } = default!;

    [Inject]
    private ILocalizationService Localization { get; set; } = default!;

    [Inject]
    private PopupService popupService { get; set; } = default!;

    [CascadingParameter]
    private MudDialogInstance MudDialog { get; set; } = new MudDialogInstance();

    public string HintName { get; set; } = string.Empty;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The sequence numbers are fixed literals so Blazor's diff can match frames across
        // renders. Keep each one constant and unique when adding or moving frames.
        builder.OpenComponent<MudDialog>(0);
        builder.AddAttribute(1, "TitleContent", (RenderFragment)RenderTitle);
        builder.AddAttribute(4, "DialogContent", (RenderFragment)RenderContent);
        builder.AddAttribute(20, "DialogActions", (RenderFragment)RenderActions);
        builder.CloseComponent();
    }

    private void RenderTitle(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ContentHeader>(2);
        builder.AddAttribute(3, "HeaderText",
            Localization.GetString<WorkflowEditorLanguageModel>(x => x.LeftMenu.AddNewParticipantRoleDialog.Title));
        builder.CloseComponent();
    }

    private void RenderContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudForm>(5);
        // Passing IsValid together with IsValidChanged gives a two-way binding, so the form's
        // validation result flows back into the field.
        builder.AddAttribute(6, "IsValid", IsValid);
        builder.AddAttribute(7, "IsValidChanged",
            EventCallback.Factory.Create<bool>(this, (bool value) => { IsValid = value; }));
        builder.AddAttribute(8, "ChildContent", (RenderFragment)RenderFormFields);
        // Stores the rendered MudForm so Submit can trigger validation.
        builder.AddComponentReferenceCapture(19, reference => form = (MudForm)reference);
        builder.CloseComponent();
    }

    private void RenderFormFields(RenderTreeBuilder builder)
    {
        builder.OpenComponent<EnumSelect<WorkflowRoleHint, WorkflowEditorLanguageModel>>(9);
        builder.AddAttribute(10, "Label",
            Localization.GetString<WorkflowEditorLanguageModel>(x => x.LeftMenu.AddNewParticipantRoleDialog.RoleHint));
        builder.AddAttribute(11, "SelectedValue", RoleHint);
        builder.AddAttribute(12, "SelectedValueChanged",
            EventCallback.Factory.Create<WorkflowRoleHint>(this, (WorkflowRoleHint value) => { RoleHint = value; }));
        builder.CloseComponent();

        builder.OpenComponent<MudTextField<string>>(14);
        builder.AddAttribute(15, "Label",
            Localization.GetString<WorkflowEditorLanguageModel>(x => x.LeftMenu.AddNewParticipantRoleDialog.RoleHintName));
        // While the field is empty the form stays invalid, so Submit does nothing.
        builder.AddAttribute(16, "Required", true);
        builder.AddAttribute(17, "Text", HintName);
        builder.AddAttribute(18, "TextChanged",
            EventCallback.Factory.Create<string>(this, (string value) => { HintName = value; }));
        builder.CloseComponent();
    }

    private void RenderActions(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(21);
        builder.AddAttribute(22, "Variant", Variant.Filled);
        builder.AddAttribute(23, "Color", Color.Primary);
        builder.AddAttribute(24, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
        builder.AddAttribute(25, "ChildContent", (RenderFragment)(content =>
            content.AddContent(26, Localization.GetString<CoreLanguageModel>(x => x.General.Save))));
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(28);
        builder.AddAttribute(29, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
        builder.AddAttribute(30, "ChildContent", (RenderFragment)(content =>
            content.AddContent(31, Localization.GetString<CoreLanguageModel>(x => x.General.Cancel))));
        builder.CloseComponent();
    }

    protected override void OnInitialized()
    {
        // Escape, backdrop click and the close button are all disabled, so the dialog can only end
        // through the Save or Cancel buttons.
        DialogOptions options = new()
        {
            CloseOnEscapeKey = false,
            BackdropClick = false,
            Position = DialogPosition.TopCenter,
            CloseButton = false,
            MaxWidth = MaxWidth.Large
        };

        MudDialog.SetOptions(options);
    }

    private void Submit()
    {
        form?.Validate();
        if (IsValid)
        {
            // Role names are unique dictionary keys. For example, if "Reviewer" already exists,
            // entering "Reviewer" again shows the toast instead of calling Add, which would throw
            // on a duplicate key.
            if (!WorkflowTemplate.ParticipantRoles.Keys.Contains(HintName))
            {
                WorkflowTemplate.ParticipantRoles.Add(HintName, RoleHint);
                // Closes only after a successful add, so a rejected name leaves the dialog open
                // for correction.
                MudDialog?.Close();
            }
            else
            {
                popupService.ShowToast(Core.Models.General.Popup.ToastType.Warning);
            }
        }
    }

    private void Cancel()
    {
        // Ends the dialog as cancelled and leaves the template unchanged.
        MudDialog?.Cancel();
    }
}
