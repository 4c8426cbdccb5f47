/*
 * Renders a workflow task as the step property fragment followed by the task property fragment,
 * separated by blank markup, with both fragments supplied by the inherited WorfklowTaskFormBase.
 */
using Velranex.Workflow.Editor.Views.Components.Dialogs;
using Velranex.Workflow.Models.WorkflowElements.Template;

namespace Velranex.Workflow.Editor.Views.Components.WorkflowElementForms;

public class WorkflowTaskForm : WorfklowTaskFormBase<WorkflowTask>
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
    {
        builder.AddContent(0, this.WorkflowStepFormBaseProperties);
        builder.AddMarkupContent(1, "\r\n\r\n");
        builder.AddContent(2, this.WorfklowTaskFormBaseProperties);
    }
}
