/*
 * Declares the enums shared by the template models and the editor. StepTypes has one member for
 * each concrete element class, and AddElement passes one of them to EditorService.CreateElement.
 * The other enums type the fields of those elements.
 */
namespace Velranex.Workflow.Shared;

/// <summary>
/// The element types that have a form of their own.
/// </summary>
public enum StepTypes
{
    StartStep,
    EndStep,
    DummyStep,
    NotificationStep,
    NotificationTemplateStep,
    TimingStep,
    CreateUserRelationshipStep,
    RemoveUserRelationshipStep,
    ManualTask,
    FillFormTask,
    EvaluateFormTask,
    BadgeTask,
    DiaryTask,
    DispenseMdpWfTask,
    SubWorkflowTask,
    ForkControl,
    JoinControl
}

public enum BranchConditionType
{
    /// <summary>
    /// Branches of this type are exempt from the parameter check of ForkControlValidator.
    /// </summary>
    Default,
    ElementIdEquals,
    Rule
}

public enum NotificationType
{
    Email,
    Push,
    Sms
}

public enum DiaryName
{
    Pain,
    Mood,
    Sleep
}

public enum TimingSource
{
    TargetStepStart,
    TargetStepEnd
}

public enum Periodicity
{
    Day,
    Week,
    Month
}

public enum WorkflowRoleHint
{
    None,
    Patient,
    Staff
}
