/*
 * Holds the editor's English default texts as nested groups of string properties: editor frame,
 * left menu, element forms and validation. Callers read a text through
 * ILocalizationService.GetString<WorkflowEditorLanguageModel> with a property path such as x =>
 * x.Validation.Required, so the names and nesting here are the lookup path. Because that path is a
 * lambda, renaming a property changes every lookup of it at compile time, not at run time. Every
 * group and text has an initializer, so a new instance has no null along any path.
 */
namespace Velranex.Workflow.Editor.Models.Language;

/// <summary>
/// The texts of the workflow editor (English).
/// </summary>
public class WorkflowEditorLanguageModel
{
    /// <summary>
    /// InvalidWorkflow is the warning that SaveWorkflow shows when any node fails validation.
    /// </summary>
    public EditorTexts Editor { get; set; } = new();
    /// <summary>
    /// AddNewParticipantRoleDialog nests a further group, so its texts sit three levels deep, for
    /// example x =&gt; x.LeftMenu.AddNewParticipantRoleDialog.Title.
    /// </summary>
    public LeftMenuTexts LeftMenu { get; set; } = new();
    /// <summary>
    /// Shared fields such as the name, Delay and AssigneeRole appear once, in the Element,
    /// StepElement and TaskElement groups, and not in the group of each element kind.
    /// </summary>
    public NodeElementsTexts NodeElements { get; set; } = new();
    /// <summary>
    /// Read by the validators: Required and NotNegative through the message properties of
    /// WorkflowElementValidator, the others directly in the rule they describe.
    /// </summary>
    public ValidationTexts Validation { get; set; } = new();

    public class EditorTexts
    {
        public string Elements { get; set; } = "Elements";
        public string SelectElement { get; set; } = "Select an element to edit it.";
        public string InvalidWorkflow { get; set; } = "The workflow has invalid elements.";
    }

    public class LeftMenuTexts
    {
        public string ParticipantRoles { get; set; } = "Participant roles";
        public string AddNewParticipantRole { get; set; } = "Add participant role";
        public AddNewParticipantRoleDialogTexts AddNewParticipantRoleDialog { get; set; } = new();
    }

    public class AddNewParticipantRoleDialogTexts
    {
        public string Title { get; set; } = "New participant role";
        public string RoleHint { get; set; } = "Role hint";
        public string RoleHintName { get; set; } = "Role name";
    }

    public class NodeElementsTexts
    {
        public ElementTexts Element { get; set; } = new();
        public StepElementTexts StepElement { get; set; } = new();
        public TaskElementTexts TaskElement { get; set; } = new();
        public ManualTaskElementTexts ManualTaskElement { get; set; } = new();
        public FillFormTaskElementTexts FillFormTaskElement { get; set; } = new();
        public NotificationStepElementTexts NotificationStepElement { get; set; } = new();
        public NotificationTemplateStepElementTexts NotificationTemplateStepElement { get; set; } = new();
        public TimingStepElementTexts TimingStepElement { get; set; } = new();
        public BadgeTaskElementTexts BadgeTaskElement { get; set; } = new();
        public DiaryTaskElementTexts DiaryTaskElement { get; set; } = new();
        public DispenseMdpWfTaskElementTexts DispenseMdpWfTaskElement { get; set; } = new();
        public ForkControlElementTexts ForkControlElement { get; set; } = new();
        public JoinControlElementTexts JoinControlElement { get; set; } = new();
    }

    public class ElementTexts
    {
        public string ElementName { get; set; } = "Name";
    }

    public class StepElementTexts
    {
        public string Delay { get; set; } = "Delay";
        public string Weight { get; set; } = "Weight";
    }

    public class TaskElementTexts
    {
        public string AssigneeRole { get; set; } = "Assignee role";
        public string Skippable { get; set; } = "Skippable";
        public string MaxLength { get; set; } = "Maximum length";
        public string MaxOverdueLength { get; set; } = "Maximum overdue length";
    }

    public class ManualTaskElementTexts
    {
        public string Task { get; set; } = "Task";
        public string Description { get; set; } = "Description";
        public string SubjectRole { get; set; } = "Subject role";
    }

    public class FillFormTaskElementTexts
    {
        public string AssignerRole { get; set; } = "Assigner role";
        public string TargetRole { get; set; } = "Target role";
        public string EvaluatorRole { get; set; } = "Evaluator role";
        public string FillFormTaskId { get; set; } = "Fill form task";
    }

    public class NotificationStepElementTexts
    {
        public string TargetRole { get; set; } = "Target role";
        public string NotificationType { get; set; } = "Notification types";
        public string Subject { get; set; } = "Subject";
        public string Message { get; set; } = "Message";
    }

    public class NotificationTemplateStepElementTexts
    {
        public string TargetRole { get; set; } = "Target role";
        public string SubjectRole { get; set; } = "Subject role";
        public string TemplateId { get; set; } = "Template ID";
        public string ManualParameters { get; set; } = "Manual parameters";
        public string AddManualParameters { get; set; } = "Add manual parameter";
        public string ParameterName { get; set; } = "Parameter name";
        public string ParameterDescription { get; set; } = "Parameter description";
    }

    public class TimingStepElementTexts
    {
        public string TimingSource { get; set; } = "Timing source";
        public string Offset { get; set; } = "Offset";
        public string Periodicity { get; set; } = "Align to period start";
        public string PeriodOffset { get; set; } = "Period offset";
        public string Parameters { get; set; } = "Parameters";
        public string AddNewParameter { get; set; } = "No parameters yet: edit them with the eye icon.";
    }

    public class BadgeTaskElementTexts
    {
        public string BadgeId { get; set; } = "Badge ID";
    }

    public class DiaryTaskElementTexts
    {
        public string DiaryName { get; set; } = "Diary";
        public string Condition { get; set; } = "Condition";
    }

    public class DispenseMdpWfTaskElementTexts
    {
        public string PatientRole { get; set; } = "Patient role";
        public string Condition { get; set; } = "Condition";
    }

    public class ForkControlElementTexts
    {
        public string Branch { get; set; } = "Branch";
        public string BranchCondition { get; set; } = "Branch condition";
        public string Parameters { get; set; } = "Parameters";
        public string AddNewBranch { get; set; } = "Add branch";
        public string DefaultNextId { get; set; } = "Default branch";
    }

    public class JoinControlElementTexts
    {
        public string MinFinishedInutCount { get; set; } = "Minimum finished inputs";
        public string WaitForBranch { get; set; } = "Wait for";
        public string RemoveBranch { get; set; } = "Remove input";
        public string AddNewBranch { get; set; } = "Add input";
        public string ListDependentIds { get; set; } = "Dependent elements";
    }

    public class ValidationTexts
    {
        /// <summary>
        /// Goes with NotEmpty rules, which fail on null or blank strings and on an int of 0, such
        /// as TemplateId.
        /// </summary>
        public string Required { get; set; } = "Required";
        /// <summary>
        /// Goes with GreaterThanOrEqualTo(0), so 0 passes and -1 fails.
        /// </summary>
        public string NotNegative { get; set; } = "Must not be negative";
        /// <summary>
        /// InclusiveBetween(0, 1000) includes both ends: 0 and 1000 pass, 1001 fails.
        /// </summary>
        public string WeightRange { get; set; } = "Must be between 0 and 1000";
        /// <summary>
        /// The upper end is the join's own PreviousIds.Count; with 3 inputs, 0 to 3 pass and 4
        /// fails.
        /// </summary>
        public string MinFinishedInputCountRange { get; set; } = "Must be between 0 and the number of inputs";
        /// <summary>
        /// Shown when a branch whose type is not Default has null Parameters, or any value that is
        /// null, an int 0 or an empty string.
        /// </summary>
        public string BranchParametersRequired { get; set; } = "Every conditional branch needs its parameters";
    }
}
