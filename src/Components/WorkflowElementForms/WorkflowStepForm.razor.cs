/*
 * Renders a generic workflow step using only the inherited WorkflowStepFormBaseProperties
 * fragment, and adds no inputs of its own for specific step types.
 */
using Velranex.Workflow.Editor.Views.Components.Dialogs;
using Velranex.Workflow.Models.WorkflowElements.Template;

namespace Velranex.Workflow.Editor.Views.Components.WorkflowElementForms;

public class WorkflowStepForm : WorkflowStepFormBase<WorkflowStep>
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
    {
        builder.AddContent(0, this.WorkflowStepFormBaseProperties);
    }
}
