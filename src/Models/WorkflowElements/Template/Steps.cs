/*
 * Defines the concrete step kinds of a template. Each inherits the predecessor and successor ids,
 * delay and weight of WorkflowStep and adds only its own fields. StartStep, EndStep and DummyStep
 * add nothing, so they differ only by type.
 */
using Velranex.Workflow.Shared;

namespace Velranex.Workflow.Models.WorkflowElements.Template;

public class StartStep : WorkflowStep
{
}

public class EndStep : WorkflowStep
{
}

public class DummyStep : WorkflowStep
{
}

public class NotificationStep : WorkflowStep
{
    public string TargetRole { get; set; }
    public List<NotificationType> NotificationTypes { get; set; } = new();
    public string Subject { get; set; }
    public string Message { get; set; }
}

public class NotificationTemplateStep : WorkflowStep
{
    public string TargetRole { get; set; }
    public string SubjectRole { get; set; }
    /// <summary>
    /// NotificationTemplateStepValidator uses NotEmpty here, so 0 fails while negative values pass.
    /// </summary>
    public int TemplateId { get; set; }
    /// <summary>
    /// Parameter name -> description.
    /// </summary>
    public Dictionary<string, string> ManualParameters { get; set; } = new();
}

/// <summary>
/// Parameters has no initializer, so it is null on a new TimingStep, while the collections on the
/// other steps start empty.
/// </summary>
public class TimingStep : WorkflowStep
{
    public int TargetStepId { get; set; }
    public TimingSource Source { get; set; }
    public TimeSpan Offset { get; set; }
    public Periodicity? AlignToPeriodStart { get; set; }
    public TimeSpan PeriodOffset { get; set; }
    /// <summary>
    /// ElementId, FixedTime and TimeSelector.
    /// </summary>
    public IDictionary<string, object> Parameters { get; set; }
}

public class CreateUserRelationshipStep : WorkflowStep
{
    /// <summary>
    /// The relationship validators accept 0 here and reject only negative values.
    /// </summary>
    public int TypeId { get; set; }
    public string UpperRole { get; set; }
    public string LowerRole { get; set; }
}

public class RemoveUserRelationshipStep : WorkflowStep
{
    public int TypeId { get; set; }
    public string UpperRole { get; set; }
    public string LowerRole { get; set; }
}
