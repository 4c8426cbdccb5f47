/*
 * Validates the two control elements. A fork must name a default branch, and every branch that is
 * not of type Default needs non-null Parameters with every value filled. A join's minimum
 * finished-input count must lie between 0 and its own number of inputs. Both validators are
 * generic over the element type, so they can be reused for subclasses of the controls.
 */
using FluentValidation;
using Velranex.Core.Interfaces.Services;
using Velranex.Workflow.Editor.Models.Language;
using Velranex.Workflow.Models.WorkflowElements.Template;
using Velranex.Workflow.Shared;

namespace Velranex.Workflow.Editor.Validators;

public class ForkControlValidator<T> : WorkflowElementValidator<T> where T : ForkControl
{
    public ForkControlValidator(ILocalizationService localization) : base(localization)
    {
        // Branch ids are never 0, so 0 means no default branch was chosen.
        RuleFor(x => x.DefaultNextId).NotEmpty().WithMessage(RequiredMessage);
        RuleForEach(x => x.Branches)
            .Must(branch => branch.Type == BranchConditionType.Default
                || (branch.Parameters is not null && branch.Parameters.Values.All(IsFilled)))
            .WithMessage(Localization.GetString<WorkflowEditorLanguageModel>(x => x.Validation.BranchParametersRequired));
    }

    /// <summary>
    /// The constant pattern matches only a boxed int 0, so 0L or 0.0 count as filled; a blank
    /// string such as " " also counts as filled, and only "" does not.
    /// </summary>
    private static bool IsFilled(object? value) => value is not (null or 0) && value is not string { Length: 0 };
}

public class JoinControlValidator<T> : WorkflowElementValidator<T> where T : JoinControl
{
    public JoinControlValidator(ILocalizationService localization) : base(localization)
    {
        RuleFor(x => x.MinFinishedInputCount)
            .Must((join, count) => count >= 0 && count <= join.PreviousIds.Count)
            .WithMessage(Localization.GetString<WorkflowEditorLanguageModel>(x => x.Validation.MinFinishedInputCountRange));
    }
}
