/*
 * Renders a generic workflow element by showing only the inherited
 * WorkflowElementFormBaseProperties fragment, with no inputs of its own for specific element
 * types.
 */
using Velranex.Workflow.Editor.Views.Components.Dialogs;
using Velranex.Workflow.Models.WorkflowElements.Template;
using Velranex.Workflow.Shared;
using MudBlazor;

namespace Velranex.Workflow.Editor.Views.Components.WorkflowElementForms;

public class WorkflowElementForm : WorkflowElementFormBase<WorkflowElement>
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
    {
        builder.AddContent(0, this.WorkflowElementFormBaseProperties);
    }
}
