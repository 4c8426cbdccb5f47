/*
 * Step validators, each inheriting the 0 to 1000 weight range of WorkflowStepValidator and adding
 * the required fields of its step. DummyStep and TimingStep get only the inherited rule. Role,
 * subject and message strings must be non-empty; relationship type ids need only be non-negative.
 */
using FluentValidation;
using Velranex.Core.Interfaces.Services;
using Velranex.Workflow.Models.WorkflowElements.Template;

namespace Velranex.Workflow.Editor.Validators;

public class DummyStepValidator<T> : WorkflowStepValidator<T> where T : DummyStep
{
    public DummyStepValidator(ILocalizationService localization) : base(localization) { }
}

public class TimingStepFormValidator<T> : WorkflowStepValidator<T> where T : TimingStep
{
    public TimingStepFormValidator(ILocalizationService localization) : base(localization) { }
}

public class NotificationStepValidator<T> : WorkflowStepValidator<T> where T : NotificationStep
{
    public NotificationStepValidator(ILocalizationService localization) : base(localization)
    {
        // NotEmpty on a string fails on null, on an empty string and on whitespace only.
        RuleFor(x => x.TargetRole).NotEmpty().WithMessage(RequiredMessage);
        RuleFor(x => x.Subject).NotEmpty().WithMessage(RequiredMessage);
        RuleFor(x => x.Message).NotEmpty().WithMessage(RequiredMessage);
    }
}

public class NotificationTemplateStepValidator<T> : WorkflowStepValidator<T> where T : NotificationTemplateStep
{
    public NotificationTemplateStepValidator(ILocalizationService localization) : base(localization)
    {
        RuleFor(x => x.TargetRole).NotEmpty().WithMessage(RequiredMessage);
        // NotEmpty on an int fails only for 0, so -5 passes this rule.
        RuleFor(x => x.TemplateId).NotEmpty().WithMessage(RequiredMessage);
    }
}

public class CreateUserRelationshipStepValidator<T> : WorkflowStepValidator<T> where T : CreateUserRelationshipStep
{
    public CreateUserRelationshipStepValidator(ILocalizationService localization) : base(localization)
    {
        // 0 passes and -1 fails; unlike TemplateId, 0 is accepted here.
        RuleFor(x => x.TypeId).GreaterThanOrEqualTo(0).WithMessage(NotNegativeMessage);
        RuleFor(x => x.UpperRole).NotEmpty().WithMessage(RequiredMessage);
        RuleFor(x => x.LowerRole).NotEmpty().WithMessage(RequiredMessage);
    }
}

public class RemoveUserRelationshipStepValidator<T> : WorkflowStepValidator<T> where T : RemoveUserRelationshipStep
{
    public RemoveUserRelationshipStepValidator(ILocalizationService localization) : base(localization)
    {
        RuleFor(x => x.TypeId).GreaterThanOrEqualTo(0).WithMessage(NotNegativeMessage);
        // Both roles are required, as in the create step.
        RuleFor(x => x.UpperRole).NotEmpty().WithMessage(RequiredMessage);
        RuleFor(x => x.LowerRole).NotEmpty().WithMessage(RequiredMessage);
    }
}
