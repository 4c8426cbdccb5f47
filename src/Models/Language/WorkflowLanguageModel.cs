/*
 * Holds English defaults for the upper and lower role texts, nested so that a lookup reads x =>
 * x.WorkflowStepComponent.UpperRole.
 */
namespace Velranex.Workflow.Models.Language;

public class WorkflowLanguageModel
{
    public WorkflowStepComponentTexts WorkflowStepComponent { get; set; } = new();

    public class WorkflowStepComponentTexts
    {
        public string UpperRole { get; set; } = "Upper role";
        public string LowerRole { get; set; } = "Lower role";
    }
}
