using Velranex.Workflow.Models.WorkflowElements.Template;

namespace Velranex.Workflow.Editor.Views.Components.WorkflowElementForms
{
    public partial class SubWorkflowTaskForm : WorfklowTaskFormBase<SubWorkflowTask>
    {
    }
}
