using Velranex.Core.Shared.General;

namespace Velranex.Workflow.Models.WorkflowElements.Template;

/// <summary>
/// An element of a workflow template; ElementId links it to the others.
/// </summary>
public class WorkflowElement
{
    public int? ElementId { get; set; }
    public LocalizedString ElementName { get; set; }
}

/// <summary>
/// An element with one predecessor and one successor (0: none).
/// </summary>
public class WorkflowStep : WorkflowElement
{
    public int PreviousId { get; set; }
    public int NextId { get; set; }
    public TimeSpan Delay { get; set; }
    public int Weight { get; set; }
}

/// <summary>
/// A step done by a participant of the workflow.
/// </summary>
public class WorkflowTask : WorkflowStep
{
    public string AssigneeRole { get; set; }
    public bool Skippable { get; set; }
    public TimeSpan MaxLength { get; set; }
    public TimeSpan MaxOverdueLength { get; set; }
}

/// <summary>
/// An element that splits or joins the flow.
/// </summary>
public class WorkflowControl : WorkflowElement
{
}
