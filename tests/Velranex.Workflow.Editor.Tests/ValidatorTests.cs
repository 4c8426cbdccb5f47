/*
 * Runs the editor's element validators directly and compares their failures to exact "Property:
 * message" strings. Errors keeps the order the validator reports, so each assert checks both which
 * rules fail and in what order. Expected messages come from the language model's validation texts,
 * apart from the literal "Required". A valid variant after most failing cases shows which fields
 * are enough to pass.
 */
using Velranex.Core.Interfaces.Services;
using Velranex.Core.Validators.Base;
using Velranex.Workflow.Editor.Models.Language;
using Velranex.Workflow.Editor.Validators;
using Velranex.Workflow.Models.WorkflowElements.Template;
using Velranex.Workflow.Shared;
using Xunit;

namespace Velranex.Workflow.Editor.Tests;

public class ValidatorTests
{
    /// <summary>
    /// Static and shared by every test: one localization service, and the validation texts used to
    /// build the expected messages.
    /// </summary>
    private static readonly ILocalizationService localization = new LocalizationService();
    private static readonly WorkflowEditorLanguageModel.ValidationTexts texts = new WorkflowEditorLanguageModel().Validation;

    private static string[] Errors<T>(BaseValidator<T> validator, T element) =>
        validator.Validate(element).Errors.Select(x => $"{x.PropertyName}: {x.ErrorMessage}").ToArray();

    [Fact]
    public void StepValidators_RequireTheirRolesTextsAndIds_AndKeepTheWeightWithin0To1000()
    {
        // 1001 and -1 both fail with the range text, while 1000 passes, so the upper bound is
        // inclusive.
        Assert.Equal(new[] { $"Weight: {texts.WeightRange}" }, Errors(new DummyStepValidator<DummyStep>(localization), new DummyStep { Weight = 1001 }));
        Assert.Equal(new[] { $"Weight: {texts.WeightRange}" }, Errors(new TimingStepFormValidator<TimingStep>(localization), new TimingStep { Weight = -1 }));
        Assert.Empty(Errors(new DummyStepValidator<DummyStep>(localization), new DummyStep { Weight = 1000 }));

        // An empty notification step fails three required fields, in this order.
        Assert.Equal(new[] { "TargetRole: Required", "Subject: Required", "Message: Required" },
            Errors(new NotificationStepValidator<NotificationStep>(localization), new NotificationStep()));
        Assert.Empty(Errors(new NotificationStepValidator<NotificationStep>(localization), new NotificationStep { TargetRole = "Nurse", Subject = "S", Message = "M" }));

        Assert.Equal(new[] { "TargetRole: Required", "TemplateId: Required" },
            Errors(new NotificationTemplateStepValidator<NotificationTemplateStep>(localization), new NotificationTemplateStep()));
        Assert.Empty(Errors(new NotificationTemplateStepValidator<NotificationTemplateStep>(localization), new NotificationTemplateStep { TargetRole = "Nurse", TemplateId = 7 }));

        // The create and remove relationship validators report the same three errors for a
        // negative TypeId and empty roles.
        Assert.Equal(new[] { $"TypeId: {texts.NotNegative}", "UpperRole: Required", "LowerRole: Required" },
            Errors(new CreateUserRelationshipStepValidator<CreateUserRelationshipStep>(localization), new CreateUserRelationshipStep { TypeId = -1 }));
        Assert.Equal(new[] { $"TypeId: {texts.NotNegative}", "UpperRole: Required", "LowerRole: Required" },
            Errors(new RemoveUserRelationshipStepValidator<RemoveUserRelationshipStep>(localization), new RemoveUserRelationshipStep { TypeId = -1 }));
        // TypeId left at its default passes.
        Assert.Empty(Errors(new RemoveUserRelationshipStepValidator<RemoveUserRelationshipStep>(localization), new RemoveUserRelationshipStep { UpperRole = "A", LowerRole = "B" }));
    }

    [Fact]
    public void TaskValidators_RequireTheAssigneeRoleAndTheirOwnFields()
    {
        // Every task validator reports AssigneeRole first, followed by its own fields.
        Assert.Equal(new[] { "AssigneeRole: Required", "Task: Required" }, Errors(new ManualTaskValidator<ManualTask>(localization), new ManualTask()));
        Assert.Equal(new[] { "AssigneeRole: Required", $"FormSchemaId: {texts.NotNegative}", "AssignerRole: Required" },
            Errors(new FillFormTaskValidator<FillFormTask>(localization), new FillFormTask { FormSchemaId = -1 }));
        Assert.Equal(new[] { "AssigneeRole: Required", $"BadgeId: {texts.NotNegative}" }, Errors(new BadgeTaskValidator<BadgeTask>(localization), new BadgeTask { BadgeId = -1 }));
        Assert.Equal(new[] { "AssigneeRole: Required", "PatientRole: Required" }, Errors(new DispenseMdpWfTaskValidator<DispenseMdpWfTask>(localization), new DispenseMdpWfTask()));
        Assert.Equal(new[] { "AssigneeRole: Required" }, Errors(new EvaluateFormTaskValidator<EvaluateFormTask>(localization), new EvaluateFormTask()));
        Assert.Equal(new[] { "AssigneeRole: Required" }, Errors(new DiaryTaskValidator<DiaryTask>(localization), new DiaryTask()));

        Assert.Empty(Errors(new ManualTaskValidator<ManualTask>(localization), new ManualTask { AssigneeRole = "Nurse", Task = "T" }));
        // FillFormTask passes with FormSchemaId left at its default.
        Assert.Empty(Errors(new FillFormTaskValidator<FillFormTask>(localization), new FillFormTask { AssigneeRole = "Nurse", AssignerRole = "Doctor" }));
    }

    [Fact]
    public void ForkControlValidator_RequiresADefaultBranchAndTheParametersOfConditionalBranches()
    {
        var validator = new ForkControlValidator<ForkControl>(localization);
        // Branch 0 keeps the default type. Branch 1 uses ElementIdEquals with ElementId 0, and
        // branch 2 uses Rule with an empty Condition.
        var fork = new ForkControl
        {
            Branches =
            {
                new() { NextElementId = -1 },
                new() { NextElementId = -2, Type = BranchConditionType.ElementIdEquals, Parameters = new() { { "ElementId", 0 }, { "Condition", "yes" } } },
                new() { NextElementId = -3, Type = BranchConditionType.Rule, Parameters = new() { { "ElementId", true }, { "Condition", "" } } },
            }
        };

        // Expects a missing default id plus a parameter error for branches 1 and 2.
        Assert.Equal(new[] { "DefaultNextId: Required", $"Branches[1]: {texts.BranchParametersRequired}", $"Branches[2]: {texts.BranchParametersRequired}" }, Errors(validator, fork));

        fork.DefaultNextId = -1;
        // ElementId 4 clears branch 1, and Condition "x > 1" clears branch 2 even though its
        // ElementId is still true, so the Rule branch passes with only its Condition set.
        fork.Branches[1].Parameters["ElementId"] = 4;
        fork.Branches[2].Parameters["Condition"] = "x > 1";
        Assert.Empty(Errors(validator, fork));
    }

    [Fact]
    public void JoinControlValidator_KeepsTheMinimumFinishedInputsWithinTheInputCount()
    {
        var validator = new JoinControlValidator<JoinControl>(localization);

        // With two inputs, 3 and -1 both fail and 2 passes, so the minimum may equal the input
        // count.
        Assert.Equal(new[] { $"MinFinishedInputCount: {texts.MinFinishedInputCountRange}" }, Errors(validator, new JoinControl { PreviousIds = { 1, 2 }, MinFinishedInputCount = 3 }));
        Assert.Equal(new[] { $"MinFinishedInputCount: {texts.MinFinishedInputCountRange}" }, Errors(validator, new JoinControl { PreviousIds = { 1, 2 }, MinFinishedInputCount = -1 }));
        Assert.Empty(Errors(validator, new JoinControl { PreviousIds = { 1, 2 }, MinFinishedInputCount = 2 }));
    }
}
