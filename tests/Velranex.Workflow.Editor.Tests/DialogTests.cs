/*
 * bUnit tests that open each editor dialog through PopupService over a rendered MudDialogProvider,
 * type into its inputs, click its buttons, and then check what the dialog wrote into the model,
 * the dialog's result and the snackbar. The helpers share the provider field. Open renders the
 * provider on first use, while a test that renders a form itself sets the field first. Type, Click
 * and SaveValid all search that provider, so one of these two steps must come before them.
 */
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using Velranex.Core.Views.ViewLogic;
using Velranex.Workflow.Editor.Views.Components.Dialogs;
using Velranex.Workflow.Editor.Views.Components.WorkflowElementForms;
using Velranex.Workflow.Models.WorkflowElements.Template;
using Velranex.Workflow.Shared;
using Xunit;

namespace Velranex.Workflow.Editor.Tests;

public class DialogTests : EditorTestContext
{
    /// <summary>
    /// Null until Open or a test renders the providers; Click, Type and SaveValid read it.
    /// </summary>
    private IRenderedComponent<MudDialogProvider> provider;

    /// <summary>
    /// Returns the dialog's pending result without awaiting it, so the test can work in the open
    /// dialog. ShowDialog runs on the renderer's dispatcher, and parameterName must match a
    /// parameter of the dialog.
    /// </summary>
    private Task<DialogResult> Open<TDialog>(string parameterName, object value) where TDialog : Microsoft.AspNetCore.Components.IComponent
    {
        provider ??= RenderProviders();
        var popupService = Services.GetRequiredService<PopupService>();
        return provider.InvokeAsync(() => popupService.ShowDialog<TDialog>(null, new Dictionary<string, object> { { parameterName, value } }));
    }

    /// <summary>
    /// Waits for the button, since a dialog opened by an earlier click may not have rendered yet.
    /// </summary>
    private Task Click(string text)
    {
        AngleSharp.Dom.IElement button = null;
        // Last takes the button that comes latest in the provider's markup whose trimmed text
        // matches exactly.
        provider.WaitForAssertion(() => button = provider.FindAll("button").Last(x => x.TextContent.Trim() == text));
        return button.ClickAsync();
    }

    /// <summary>
    /// The dialogs read the validity that MudForm reports after its validation delay.
    /// </summary>
    private Task SaveValid()
    {
        // Every MudForm the provider shows must report valid, not only the dialog's own form.
        provider.WaitForAssertion(() => Assert.All(provider.FindComponents<MudForm>(), x => Assert.True(x.Instance.IsValid)));
        return Click("Save");
    }

    /// <summary>
    /// The index counts the visible inputs inside dialogs in markup order, skipping hidden ones;
    /// ChangeAsync raises the change event the binding listens to.
    /// </summary>
    private Task Type(int index, string text) => provider.WaitForElements(".mud-dialog input:not([type=hidden])")[index].ChangeAsync(text);

    [Fact]
    public async Task AddNewParticipantRoleDialog_AddsARole_RefusesADuplicateOrAnEmptyName_AndCancelsWithoutChange()
    {
        // The template starts with one role, Nurse, hinted as Staff, to check that the first
        // dialog adds a role and the second refuses a duplicate.
        var template = new WorkflowTemplate { ParticipantRoles = { { "Nurse", WorkflowRoleHint.Staff } } };

        var added = Open<AddNewParticipantRoleDialog>("WorkflowTemplate", template);
        await Type(0, "Patient");
        await SaveValid();
        Assert.False((await added.WaitAsync(DefaultWaitTimeout)).Canceled);
        // A role added through the dialog gets the hint None.
        Assert.Equal(WorkflowRoleHint.None, template.ParticipantRoles["Patient"]);

        var refused = Open<AddNewParticipantRoleDialog>("WorkflowTemplate", template);
        await Type(0, "Nurse");
        await SaveValid();
        // A duplicate name raises a warning toast and leaves the dialog open.
        Assert.Contains(Snackbar.ShownSnackbars, x => x.Severity == Severity.Warning);
        await Type(0, "");
        await Click("Save");
        // An empty name is not saved either: the dialog's result is still pending.
        Assert.False(refused.IsCompleted);
        await Click("Cancel");
        Assert.True((await refused.WaitAsync(DefaultWaitTimeout)).Canceled);
        // After the refusals and the cancel, the keys and the existing role's hint are unchanged.
        Assert.Equal(new[] { "Nurse", "Patient" }, template.ParticipantRoles.Keys);
        Assert.Equal(WorkflowRoleHint.Staff, template.ParticipantRoles["Nurse"]);
    }

    [Fact]
    public async Task ManualParameters_AreAddedThroughTheDialog_DuplicatesRefused_AndRemovedAfterAConfirm()
    {
        var step = new NotificationTemplateStep();
        provider = RenderProviders();
        var form = Render<NotificationTemplateStepForm>(p => p.Add(x => x.Component, step));

        // The dashed box's button on the form opens the dialog for a new manual parameter; input 0
        // is the name and input 1 the description.
        form.Find(".border-dashed button").Click();
        await Type(0, "dose");
        await Type(1, "The dose in mg");
        await SaveValid();
        // The dialog writes into the step after it closes, so the check waits.
        form.WaitForAssertion(() => Assert.Equal("The dose in mg", step.ManualParameters["dose"]));

        var duplicate = Open<ManualParametersDialog>("NotificationTemplateStep", step);
        await Type(0, "dose");
        await Type(1, "Other");
        await SaveValid();
        Assert.Contains(Snackbar.ShownSnackbars, x => x.Severity == Severity.Warning);
        await Type(0, "unit");
        await Type(1, "The unit");
        // Valid values typed before Cancel are not written.
        await Click("Cancel");
        Assert.True((await duplicate.WaitAsync(DefaultWaitTimeout)).Canceled);
        Assert.Equal(new[] { "dose" }, step.ManualParameters.Keys);

        // Rendering again shows the new parameter's row with its remove button in the input
        // adornment.
        form.Render();
        form.Find(".mud-input-adornment button").Click();
        // The remove button first asks for a confirm; Cancel keeps the parameter and Ok removes
        // it.
        await Click("Cancel");
        form.WaitForAssertion(() => Assert.Empty(provider.FindAll(".mud-dialog")));
        Assert.True(step.ManualParameters.ContainsKey("dose"));
        form.Find(".mud-input-adornment button").Click();
        await Click("Ok");
        form.WaitForAssertion(() => Assert.Empty(step.ManualParameters));
    }

    [Fact]
    public async Task TimingStepParametersDialog_WritesTheParameters_DropsAClearedKey_AndCancelsWithoutChange()
    {
        // Starts with three keys: two that the dialog edits and one, Other, that it does not.
        var step = new TimingStep { Parameters = new Dictionary<string, object> { { "ElementId", 3 }, { "TimeSelector", "weekday" }, { "Other", 1 } } };

        var saved = Open<TimingStepParametersDialog>("TimingStep", step);
        await Type(0, "5");
        await Type(1, "");
        await Type(2, "08:00");
        await Click("Save");
        await saved.WaitAsync(DefaultWaitTimeout);
        // The whole dictionary is replaced. "5" becomes the integer 5, the cleared TimeSelector is
        // dropped, FixedTime is added, and Other is gone because the dialog does not edit it.
        Assert.Equal(new Dictionary<string, object> { { "ElementId", 5 }, { "FixedTime", "08:00" } }, step.Parameters);

        var canceled = Open<TimingStepParametersDialog>("TimingStep", step);
        await Type(2, "09:00");
        await Click("Cancel");
        Assert.True((await canceled.WaitAsync(DefaultWaitTimeout)).Canceled);
        Assert.Equal("08:00", step.Parameters["FixedTime"]);
    }

    [Fact]
    public async Task WorkflowEditorDialog_SendsOnlyAValidTemplateToTheBackend_AndClosesOnClose()
    {
        var template = new WorkflowTemplate();
        var dialog = Open<WorkflowEditorDialog>("WorkflowTemplate", template);
        // The dialog's editor has a palette button named after each step type.
        await Click(nameof(StepTypes.StartStep));
        await Click(nameof(StepTypes.DispenseMdpWfTask));

        await Click("Save");
        // The first Save is refused because the new task has no roles yet, so nothing reaches the
        // backend.
        Assert.Empty(TemplateService.Created);

        var task = (DispenseMdpWfTask)template.Elements[1];
        foreach (var (label, role) in new[] { ("Assignee role", "Nurse"), ("Patient role", "Patient") })
            await provider.InvokeAsync(() => provider.FindComponents<MudSelect<string>>().Single(x => x.Instance.Label == label).Instance.ValueChanged.InvokeAsync(role));
        Assert.Equal(("Nurse", "Patient"), (task.AssigneeRole, task.PatientRole));
        await Click("Save");
        // The backend receives the same template instance that the dialog edited.
        Assert.Same(template, Assert.Single(TemplateService.Created));
        Assert.Contains(Snackbar.ShownSnackbars, x => x.Severity == Severity.Success);

        await Click("Close");
        // Close ends the dialog with a result that is not canceled.
        Assert.False((await dialog.WaitAsync(DefaultWaitTimeout)).Canceled);
    }
}
