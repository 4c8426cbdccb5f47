/*
 * Routable page at /workfloweditor, requiring an authorized user and the authorized layout, that
 * only renders the WorkflowEditor component.
 */
using Velranex.Core.Interfaces.Services;
using Velranex.Core.Views.Layouts;
using Velranex.Core.Views.ViewLogic;
using Velranex.Workflow.Editor.Views.Components;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace Velranex.Workflow.Editor.Views.Pages;

/// <summary>
/// This page hosts the workflow editor component.
/// </summary>
[Route("/workfloweditor")]
[Authorize]
[Layout(typeof(AuthorizedLayout))]
public class WorkflowEditorPage : ComponentBase
{
    [Inject] private ILocalizationService localization { get; set; }

    [Inject] private PopupService popupService { get; set; }

    /// <summary>
    /// Set only when the page is shown inside a MudBlazor dialog; the null-conditional calls below
    /// do nothing otherwise.
    /// </summary>
    [CascadingParameter] private MudDialogInstance? MudDialog { get; set; }

    private void Save()
    {
        this.MudDialog?.Close();
    }

    private void Cancel()
    {
        this.MudDialog?.Cancel();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Opens and closes the editor component with no parameters, so it renders with its own
        // defaults.
        builder.OpenComponent<WorkflowEditor>(0);
        builder.CloseComponent();
    }
}
