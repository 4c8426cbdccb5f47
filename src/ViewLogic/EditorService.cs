/*
 * Maps the workflow step types to their element classes, and each element to the diagram node,
 * form component and validator the editor uses for it. CreateElement builds a new element from a
 * step type by reading the first map backwards. CreateNode wraps an element in its node; for a
 * fork or a join it rebuilds the branch list or the previous-id list through the node itself.
 * GetFormType and CreateValidator both climb the element's base types until they find a match. The
 * two static maps are the only state, and nothing writes to them after start-up.
 */
using Blazor.Diagrams;
using Blazor.Diagrams.Core.Geometry;
using FluentValidation;
using Velranex.Core.Interfaces.Services;
using Velranex.Workflow.Editor.Validators;
using Velranex.Workflow.Editor.Views.Components.WorkflowElementForms;
using Velranex.Workflow.Editor.Views.DiagramModels.WorkflowElementNodes;
using Velranex.Workflow.Models.WorkflowElements.Template;
using Velranex.Workflow.Shared;

namespace Velranex.Workflow.Editor.Views.ViewLogic;

/// <summary>
/// Turns a step type into its element, and an element into its node, form and validator.
/// </summary>
public static class EditorService
{
    /// <summary>
    /// Element class to step type. CreateElement searches this map by value, so each step type it
    /// is asked for needs exactly one entry here, and the class must have a public parameterless
    /// constructor for Activator.
    /// </summary>
    public static readonly Dictionary<Type, StepTypes> StepTypesForElementTypes = new()
    {
        { typeof(StartStep), StepTypes.StartStep },
        { typeof(EndStep), StepTypes.EndStep },
        { typeof(DummyStep), StepTypes.DummyStep },
        { typeof(NotificationStep), StepTypes.NotificationStep },
        { typeof(NotificationTemplateStep), StepTypes.NotificationTemplateStep },
        { typeof(TimingStep), StepTypes.TimingStep },
        { typeof(CreateUserRelationshipStep), StepTypes.CreateUserRelationshipStep },
        { typeof(RemoveUserRelationshipStep), StepTypes.RemoveUserRelationshipStep },
        { typeof(ManualTask), StepTypes.ManualTask },
        { typeof(FillFormTask), StepTypes.FillFormTask },
        { typeof(EvaluateFormTask), StepTypes.EvaluateFormTask },
        { typeof(BadgeTask), StepTypes.BadgeTask },
        { typeof(DiaryTask), StepTypes.DiaryTask },
        { typeof(DispenseMdpWfTask), StepTypes.DispenseMdpWfTask },
        { typeof(SubWorkflowTask), StepTypes.SubWorkflowTask },
        { typeof(ForkControl), StepTypes.ForkControl },
        { typeof(JoinControl), StepTypes.JoinControl },
    };

    /// <summary>
    /// The validator of each element type; a type not listed takes its nearest base type's.
    /// </summary>
    private static readonly Dictionary<Type, Type> validatorTypes = new()
    {
        { typeof(DummyStep), typeof(DummyStepValidator<>) },
        { typeof(NotificationStep), typeof(NotificationStepValidator<>) },
        { typeof(NotificationTemplateStep), typeof(NotificationTemplateStepValidator<>) },
        { typeof(TimingStep), typeof(TimingStepFormValidator<>) },
        { typeof(CreateUserRelationshipStep), typeof(CreateUserRelationshipStepValidator<>) },
        { typeof(RemoveUserRelationshipStep), typeof(RemoveUserRelationshipStepValidator<>) },
        { typeof(ManualTask), typeof(ManualTaskValidator<>) },
        { typeof(FillFormTask), typeof(FillFormTaskValidator<>) },
        { typeof(EvaluateFormTask), typeof(EvaluateFormTaskValidator<>) },
        { typeof(BadgeTask), typeof(BadgeTaskValidator<>) },
        { typeof(DiaryTask), typeof(DiaryTaskValidator<>) },
        { typeof(DispenseMdpWfTask), typeof(DispenseMdpWfTaskValidator<>) },
        { typeof(ForkControl), typeof(ForkControlValidator<>) },
        { typeof(JoinControl), typeof(JoinControlValidator<>) },
        { typeof(WorkflowTask), typeof(WorkflowTaskValidator<>) },
        { typeof(WorkflowStep), typeof(WorkflowStepValidator<>) },
        { typeof(WorkflowElement), typeof(WorkflowElementValidator<>) },
    };

    /// <summary>
    /// Linear search over the values: First throws InvalidOperationException for a step type that
    /// has no entry, and Activator throws if the class has no public parameterless constructor.
    /// </summary>
    public static WorkflowElement CreateElement(StepTypes stepType)
    {
        return (WorkflowElement)Activator.CreateInstance(StepTypesForElementTypes.First(x => x.Value == stepType).Key)!;
    }

    /// <summary>
    /// The node of the element; a fork gets a port for each of its branches, at least two, and a
    /// join an input for each of its previous ids, at least two.
    /// </summary>
    public static WorkflowElementNode CreateNode(BlazorDiagram diagram, WorkflowElement element, Point position)
    {
        // The four named kinds get their own nodes; every other element goes to the default
        // branch, where the cast throws InvalidCastException unless the element is a WorkflowStep.
        switch (element)
        {
            case StartStep startStep:
                return new StartStepNode(diagram, startStep, position);
            case EndStep endStep:
                return new EndStepNode(diagram, endStep, position);
            case ForkControl forkControl:
                var forkNode = new ForkControlNode(diagram, forkControl, position);
                // The branches are copied and the element's list is emptied, then each one is
                // handed back through AddBranch, so the node builds them in their stored order.
                // Three stored branches stay three; none or one is padded with new empty
                // BranchConditions up to two.
                var branches = forkControl.Branches.ToList();
                forkControl.Branches.Clear();
                while (branches.Count < 2)
                    branches.Add(new BranchCondition());
                branches.ForEach(forkNode.AddBranch);
                return forkNode;
            case JoinControl joinControl:
                var joinNode = new JoinControlNode(diagram, joinControl, position);
                // Only the count survives here, because AddPreviousId is given no value. Three
                // stored ids give three inputs; zero or one give two.
                var inputCount = Math.Max(joinControl.PreviousIds.Count, 2);
                joinControl.PreviousIds.Clear();
                for (int i = 0; i < inputCount; i++)
                    joinNode.AddPreviousId();
                return joinNode;
            default:
                return new WorkflowStepNode(diagram, (WorkflowStep)element, position);
        }
    }

    /// <summary>
    /// The form of the element type, else of its nearest base type that has one.
    /// </summary>
    public static Type GetFormType(Type elementType)
    {
        // Looks up a class named after the type plus "Form" in the assembly and namespace of
        // WorkflowElementForm, so ManualTask finds ManualTaskForm. The loop ends only on a match,
        // so some type in the chain must have a form.
        for (var type = elementType; ; type = type.BaseType!)
        {
            var formType = typeof(WorkflowElementForm).Assembly.GetType($"{typeof(WorkflowElementForm).Namespace}.{type.Name}Form");
            if (formType is not null)
                return formType;
        }
    }

    /// <summary>
    /// WorkflowElement is a key in validatorTypes, so the climb from any element ends there at the
    /// latest. The open generic found is then closed over the element's own runtime type, for
    /// example ManualTaskValidator&lt;ManualTask&gt;, and built with the localization service as
    /// its only constructor argument.
    /// </summary>
    public static IValidator CreateValidator(WorkflowElement element, ILocalizationService localization)
    {
        var type = element.GetType();
        while (!validatorTypes.ContainsKey(type))
            type = type.BaseType!;
        return (IValidator)Activator.CreateInstance(validatorTypes[type].MakeGenericType(element.GetType()), localization)!;
    }
}
