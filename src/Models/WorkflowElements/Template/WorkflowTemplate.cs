/*
 * Holds a template's participant roles, keyed by name, and its elements, which refer to each other
 * only through ElementId values.
 */
using Velranex.Workflow.Shared;

namespace Velranex.Workflow.Models.WorkflowElements.Template;

public class WorkflowTemplate
{
    /// <summary>
    /// Role name -> hint.
    /// </summary>
    public Dictionary<string, WorkflowRoleHint> ParticipantRoles { get; set; } = new();
    public List<WorkflowElement> Elements { get; set; } = new();
}
