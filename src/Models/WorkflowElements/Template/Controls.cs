using Velranex.Workflow.Shared;

namespace Velranex.Workflow.Models.WorkflowElements.Template;

/// <summary>
/// Splits the flow into branches; unlinked branches hold unique negative ids.
/// </summary>
public class ForkControl : WorkflowControl
{
    public int PreviousId { get; set; }
    public List<BranchCondition> Branches { get; set; } = new();
    public int DefaultNextId { get; set; }
}

public class BranchCondition
{
    public int NextElementId { get; set; }
    public BranchConditionType Type { get; set; }
    public Dictionary<string, object?> Parameters { get; set; }
}

/// <summary>
/// Joins branches; unlinked inputs hold unique negative ids.
/// </summary>
public class JoinControl : WorkflowControl
{
    public List<int> PreviousIds { get; set; } = new();
    public int NextId { get; set; }
    public int MinFinishedInputCount { get; set; }
    public List<int> WaitForIds { get; set; } = new();
    public List<int> DependentIds { get; set; } = new();
}
