/*
 * Renders nothing for a generic workflow control, because its BuildRenderTree adds no frames, so
 * no fields appear at all.
 */
using Velranex.Workflow.Editor.Views.Components.Dialogs;
using Velranex.Workflow.Models.WorkflowElements.Template;

namespace Velranex.Workflow.Editor.Views.Components.WorkflowElementForms;

public class WorkflowControlForm : WorkflowControlFormBase<WorkflowControl>
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
    {
    }
}
