/*
 * Defines the task kinds, which inherit the assignee role, skippable flag and time limits of
 * WorkflowTask and add their own fields; SubWorkflowTask adds none. Their validators require
 * AssigneeRole for every task.
 */
namespace Velranex.Workflow.Models.WorkflowElements.Template;

public class ManualTask : WorkflowTask
{
    public string Task { get; set; }
    public string Description { get; set; }
    public string SubjectRole { get; set; }
}

public class FillFormTask : WorkflowTask
{
    /// <summary>
    /// Only negative values fail FillFormTaskValidator; 0 passes.
    /// </summary>
    public int FormSchemaId { get; set; }
    public string AssignerRole { get; set; }
    public string TargetRole { get; set; }
    public string EvaluatorRole { get; set; }
}

public class EvaluateFormTask : WorkflowTask
{
    public int FillFormTaskId { get; set; }
    public string EvaluatorRole { get; set; }
}

public class BadgeTask : WorkflowTask
{
    public int BadgeId { get; set; }
}

public class DiaryTask : WorkflowTask
{
    public string DiaryName { get; set; }
    public string Condition { get; set; }
}

public class DispenseMdpWfTask : WorkflowTask
{
    public string PatientRole { get; set; }
    public string Condition { get; set; }
}

public class SubWorkflowTask : WorkflowTask
{
}
