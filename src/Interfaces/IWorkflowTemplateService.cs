/*
 * Backend contract for saving a template; the outcome arrives through the callback, while the task
 * returns no result.
 */
using Velranex.Workflow.Models.ModelResults;
using Velranex.Workflow.Models.WorkflowElements.Template;

namespace Velranex.Workflow.Interfaces;

/// <summary>
/// The workflow backend.
/// </summary>
public interface IWorkflowTemplateService
{
    Task Create(WorkflowTemplate template, Action<WorkflowTemplateResult> callback);
}
