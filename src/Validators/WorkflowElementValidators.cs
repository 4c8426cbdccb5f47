/*
 * Base of the validator chain. WorkflowElementValidator keeps the localization service and exposes
 * the two shared messages, WorkflowStepValidator adds the weight range, and WorkflowTaskValidator
 * adds the assignee role. Each constructor runs its base first, so rules accumulate down the chain
 * and every subclass keeps them.
 */
using FluentValidation;
using Velranex.Core.Interfaces.Services;
using Velranex.Core.Validators.Base;
using Velranex.Workflow.Editor.Models.Language;
using Velranex.Workflow.Models.WorkflowElements.Template;

namespace Velranex.Workflow.Editor.Validators;

/// <summary>
/// The rules every element keeps; derived validators add those of their element.
/// </summary>
public class WorkflowElementValidator<T> : BaseValidator<T> where T : WorkflowElement
{
    protected ILocalizationService Localization { get; }

    /// <summary>
    /// WithMessage receives this string when a constructor runs, so each message is in the language
    /// current when the validator is built; SaveWorkflow builds a new one for each element on every
    /// save.
    /// </summary>
    protected string RequiredMessage => Localization.GetString<WorkflowEditorLanguageModel>(x => x.Validation.Required);
    protected string NotNegativeMessage => Localization.GetString<WorkflowEditorLanguageModel>(x => x.Validation.NotNegative);

    public WorkflowElementValidator(ILocalizationService localization)
    {
        Localization = localization;
    }
}

public class WorkflowStepValidator<T> : WorkflowElementValidator<T> where T : WorkflowStep
{
    public WorkflowStepValidator(ILocalizationService localization) : base(localization)
    {
        // Both bounds are included: 0 and 1000 pass.
        RuleFor(x => x.Weight).InclusiveBetween(0, 1000)
            .WithMessage(Localization.GetString<WorkflowEditorLanguageModel>(x => x.Validation.WeightRange));
    }
}

public class WorkflowTaskValidator<T> : WorkflowStepValidator<T> where T : WorkflowTask
{
    public WorkflowTaskValidator(ILocalizationService localization) : base(localization)
    {
        // NotEmpty fails on null, empty and whitespace-only roles.
        RuleFor(x => x.AssigneeRole).NotEmpty().WithMessage(RequiredMessage);
    }
}
