/*
 * Hosts a WorkflowEditor for a WorkflowTemplate in a full-screen MudBlazor dialog with Save and
 * Close buttons. The editor is bound two-way to WorkflowTemplate and captured by reference, so
 * Save can ask it to save first. Only when that succeeds and a template is present is the template
 * passed to IWorkflowTemplateService.Create, whose callback shows the default success popup.
 * Saving leaves the dialog open, and Close ends it with an Ok(true) result.
 */
using Velranex.Core.Interfaces.Services;
using Velranex.Core.Models.Language;
using Velranex.Core.Views.ViewLogic;
using Velranex.Workflow.Editor.Views.Components.Diagram;
using Velranex.Workflow.Interfaces;
using Velranex.Workflow.Models.WorkflowElements.Template;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System.Threading.Tasks;

namespace Velranex.Workflow.Editor.Views.Components.Dialogs;

public class WorkflowEditorDialog : ComponentBase
{
    /// <summary>
    /// Set by the reference capture during rendering and null before that; Save relies on it, and
    /// its button is rendered in the same pass that fills it.
    /// </summary>
    private WorkflowEditor workflowEditor;

    [Parameter]
    public string HeaderText { get; set; } = string.Empty;

    [Parameter]
    public WorkflowTemplate WorkflowTemplate { get; set; }

    [CascadingParameter]
    private MudDialogInstance MudDialog { get; set; }

    [Inject]
    private PopupService PopupService { get; set; }

    [Inject]
    private ILocalizationService localizationService { get; set; }

    [Inject]
    private IWorkflowTemplateService WorkflowTemplateService { get; set; }

    private void Close()
    {
        // The result is Ok(true) whether or not anything was saved, so callers cannot use it to
        // tell whether a save happened.
        MudDialog?.Close(DialogResult.Ok(true));
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddAttribute(1, "DialogContent", (RenderFragment)(contentBuilder =>
        {
            contentBuilder.OpenComponent<WorkflowEditor>(2);
            contentBuilder.AddAttribute(3, "WorkflowTemplate", WorkflowTemplate);
            // The editor can hand back a replacement template; storing it here means Save sends
            // the latest instance.
            contentBuilder.AddAttribute(4, "WorkflowTemplateChanged", EventCallback.Factory.Create<WorkflowTemplate>(this, value => WorkflowTemplate = value));
            contentBuilder.AddComponentReferenceCapture(5, value =>
            {
                workflowEditor = (WorkflowEditor)value;
            }
            );
            contentBuilder.CloseComponent();
        }
        ));
        builder.AddAttribute(6, "DialogActions", (RenderFragment)(actionsBuilder =>
        {
            actionsBuilder.OpenComponent<MudButton>(7);
            actionsBuilder.AddAttribute(8, "DropShadow", false);
            actionsBuilder.AddAttribute(9, "Variant", Variant.Filled);
            actionsBuilder.AddAttribute(10, "Color", Color.Primary);
            actionsBuilder.AddAttribute(11, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
            actionsBuilder.AddAttribute(12, "ChildContent", (RenderFragment)(buttonBuilder =>
            {
                buttonBuilder.AddContent(13, localizationService.GetString<CoreLanguageModel>(x => x.General.Save));
            }
            ));
            actionsBuilder.CloseComponent();
            actionsBuilder.AddMarkupContent(14, "\r\n        ");
            actionsBuilder.OpenComponent<MudButton>(15);
            actionsBuilder.AddAttribute(16, "DropShadow", false);
            actionsBuilder.AddAttribute(17, "Variant", Variant.Filled);
            actionsBuilder.AddAttribute(18, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            actionsBuilder.AddAttribute(19, "ChildContent", (RenderFragment)(buttonBuilder =>
            {
                buttonBuilder.AddContent(20, localizationService.GetString<CoreLanguageModel>(x => x.General.Close));
            }
            ));
            actionsBuilder.CloseComponent();
        }
        ));
        builder.CloseComponent();
    }

    protected async Task Save()
    {
        // The && short-circuits: if the editor reports failure, the service is not called, and a
        // null template is skipped as well. Exceptions from either call propagate to the click
        // handler.
        if (await workflowEditor.SaveWorkflow() && WorkflowTemplate != null)
        {
            // The callback passes the service response and PopupService to DefaultErrorProvider,
            // which shows the standard create-success message.
            await WorkflowTemplateService.Create(WorkflowTemplate, response => DefaultErrorProvider.ShowDefaultCreateSuccessMessage(response, PopupService));
        }
    }

    protected override void OnInitialized()
    {
        // The null-conditional call means the dialog keeps default options when no dialog instance
        // is cascaded. Backdrop clicks and the corner close button are turned off, leaving the
        // Close button as the visible way out.
        this.MudDialog?.SetOptions(new DialogOptions
        {
            MaxWidth = MaxWidth.ExtraSmall,
            FullWidth = true,
            CloseButton = false,
            FullScreen = true,
            BackdropClick = false
        });
    }
}
