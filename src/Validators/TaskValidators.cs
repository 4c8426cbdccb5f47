/*
 * Task validators, each inheriting the rules of WorkflowTaskValidator, a weight of 0 to 1000 and a
 * non-blank AssigneeRole, and adding those of its task. EvaluateFormTask and DiaryTask get only
 * the inherited rules.
 */
using FluentValidation;
using Velranex.Core.Interfaces.Services;
using Velranex.Workflow.Models.WorkflowElements.Template;

namespace Velranex.Workflow.Editor.Validators;

public class ManualTaskValidator<T> : WorkflowTaskValidator<T> where T : ManualTask
{
    public ManualTaskValidator(ILocalizationService localization) : base(localization)
    {
        // A Task of null, empty or whitespace only fails.
        RuleFor(x => x.Task).NotEmpty().WithMessage(RequiredMessage);
    }
}

public class FillFormTaskValidator<T> : WorkflowTaskValidator<T> where T : FillFormTask
{
    public FillFormTaskValidator(ILocalizationService localization) : base(localization)
    {
        // 0 passes, so this rule rejects only negative ids.
        RuleFor(x => x.FormSchemaId).GreaterThanOrEqualTo(0).WithMessage(NotNegativeMessage);
        // Of the three roles on this task, only AssignerRole is required; TargetRole and
        // EvaluatorRole may be empty.
        RuleFor(x => x.AssignerRole).NotEmpty().WithMessage(RequiredMessage);
    }
}

public class EvaluateFormTaskValidator<T> : WorkflowTaskValidator<T> where T : EvaluateFormTask
{
    public EvaluateFormTaskValidator(ILocalizationService localization) : base(localization) { }
}

public class BadgeTaskValidator<T> : WorkflowTaskValidator<T> where T : BadgeTask
{
    public BadgeTaskValidator(ILocalizationService localization) : base(localization)
    {
        // 0 passes; negative badge ids fail.
        RuleFor(x => x.BadgeId).GreaterThanOrEqualTo(0).WithMessage(NotNegativeMessage);
    }
}

public class DiaryTaskValidator<T> : WorkflowTaskValidator<T> where T : DiaryTask
{
    public DiaryTaskValidator(ILocalizationService localization) : base(localization) { }
}

public class DispenseMdpWfTaskValidator<T> : WorkflowTaskValidator<T> where T : DispenseMdpWfTask
{
    public DispenseMdpWfTaskValidator(ILocalizationService localization) : base(localization)
    {
        // A whitespace-only patient role fails like an empty one.
        RuleFor(x => x.PatientRole).NotEmpty().WithMessage(RequiredMessage);
    }
}
