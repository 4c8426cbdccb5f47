using Velranex.Core.Interfaces.Services;
using Velranex.Core.Models.Language;
using Velranex.Core.Views.ViewLogic;
using Velranex.Workflow.Editor.Views.Components.Diagram;
using Velranex.Workflow.Interfaces;
using Velranex.Workflow.Models.WorkflowElements.Template;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using System.Threading.Tasks;

namespace Velranex.Workflow.Editor.Views.Components.Dialogs;

/// <summary>
/// Full-screen host for WorkflowEditor. It saves the template through IWorkflowTemplateService and
/// stays open until Close.
/// </summary>
public class WorkflowEditorDialog : ComponentBase
{
    /// <summary>
    /// Assigned by the reference capture during render. Save relies on it being set before the
    /// button is clicked.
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
        // Reports Ok(true) whether or not anything was saved. The null check makes this a no-op
        // when no dialog instance is cascaded.
        MudDialog?.Close(DialogResult.Ok(true));
    }

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<MudDialog>(0);
        __builder.AddAttribute(1, "DialogContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2) =>
        {
            __builder2.OpenComponent<WorkflowEditor>(2);
            __builder2.AddAttribute(3, "WorkflowTemplate", WorkflowTemplate);
            // The editor can hand back a different template instance, and Save sends whichever one
            // this field holds at that moment.
            __builder2.AddAttribute(4, "WorkflowTemplateChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<WorkflowTemplate>((object)this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback((object)this, (System.Action<WorkflowTemplate>)((WorkflowTemplate __value) => WorkflowTemplate = __value), WorkflowTemplate)));
            __builder2.AddComponentReferenceCapture(5, (object __value) =>
            {
                workflowEditor = (WorkflowEditor)__value;
            }
            );
            __builder2.CloseComponent();
        }
        ));
        __builder.AddAttribute(6, "DialogActions", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2) =>
        {
            __builder2.OpenComponent<MudButton>(7);
            __builder2.AddAttribute(8, "DropShadow", false);
            __builder2.AddAttribute(9, "Variant", Variant.Filled);
            __builder2.AddAttribute(10, "Color", Color.Primary);
            __builder2.AddAttribute(11, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object)this, (System.Func<System.Threading.Tasks.Task>)Save));
            __builder2.AddAttribute(12, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder3) =>
            {
                __builder3.AddContent(13, localizationService.GetString<CoreLanguageModel>((x => x.General.Save)));
            }
            ));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(14, "\r\n        ");
            __builder2.OpenComponent<MudButton>(15);
            __builder2.AddAttribute(16, "DropShadow", false);
            __builder2.AddAttribute(17, "Variant", Variant.Filled);
            __builder2.AddAttribute(18, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object)this, (System.Action)Close));
            __builder2.AddAttribute(19, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder3) =>
            {
                __builder3.AddContent(20, localizationService.GetString<CoreLanguageModel>((x => x.General.Close)));
            }
            ));
            __builder2.CloseComponent();
        }
        ));
        __builder.CloseComponent();
    }

    /// <summary>
    /// The editor's SaveWorkflow runs first. If it returns false, or the template is null, nothing
    /// is sent to the service. Otherwise the response goes to
    /// DefaultErrorProvider.ShowDefaultCreateSuccessMessage, and the dialog stays open.
    /// </summary>
    protected async Task Save()
    {
        if (await workflowEditor.SaveWorkflow() && WorkflowTemplate != null)
        {
            await WorkflowTemplateService.Create(WorkflowTemplate, response => DefaultErrorProvider.ShowDefaultCreateSuccessMessage(response, PopupService));
        }
    }

    protected override void OnInitialized()
    {
        // Backdrop clicks and the header close button are off, so the Close action is the way out.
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
