/*
 * Tests for the workflow editor's fork and join handling. One test checks link rules on a bare
 * diagram. The others render the editor through the EditorTestContext helpers, drop a node from
 * the palette and press buttons on its form. Each then checks that the element's model lists
 * (Branches, PreviousIds, WaitForIds) and the node's coloured ports change together.
 */
using Blazor.Diagrams;
using Blazor.Diagrams.Core.Models;
using Bunit;
using MudBlazor;
using Velranex.Core.Views.Components.General.EnumSelect;
using Velranex.Workflow.Editor.Models.Language;
using Velranex.Workflow.Editor.Views.Components.WorkflowElementForms;
using Velranex.Workflow.Editor.Views.DiagramModels;
using Velranex.Workflow.Editor.Views.DiagramModels.WorkflowElementNodes;
using Velranex.Workflow.Editor.Views.Helpers;
using Velranex.Workflow.Models.WorkflowElements.Template;
using Velranex.Workflow.Shared;
using Xunit;

namespace Velranex.Workflow.Editor.Tests;

public class ForkJoinTests : EditorTestContext
{
    [Fact]
    public void PortRules_AllowOneLinkFromAnOutputIntoAFreeInputOnly()
    {
        var diagram = new BlazorDiagram();
        // Three step nodes with ElementIds 1 to 3; Nodes.Add returns the node it adds, so the list
        // holds the diagram's own instances.
        var nodes = Enumerable.Range(1, 3).Select(i => diagram.Nodes.Add(new WorkflowStepNode(diagram, new DummyStep { ElementId = i }))).ToList();
        var output = Port<OutputPort>(nodes[0]);

        // Direction matters: an output may attach to an input, but the same pair is refused the
        // other way round.
        Assert.True(output.CanAttachTo(Port<InputPort>(nodes[1])));
        Assert.False(Port<InputPort>(nodes[1]).CanAttachTo(output));
        Assert.False(output.CanAttachTo(Port<OutputPort>(nodes[1])));

        // After this link, node 0's output is used and node 1's input is taken, which the next two
        // asserts rely on.
        diagram.Links.Add(new LinkModel(output, Port<InputPort>(nodes[1])));

        // A second link from the used output is refused, and so is a second link into the taken
        // input from another node.
        Assert.False(output.CanAttachTo(Port<InputPort>(nodes[2])));
        Assert.False(Port<OutputPort>(nodes[2]).CanAttachTo(Port<InputPort>(nodes[1])));
    }

    [Fact]
    public async Task ForkForm_AddsColouredBranchesUpToFive_RemovesThemDownToTwo_ButNotTheDefaultBranch()
    {
        var template = new WorkflowTemplate();
        var editor = RenderEditor(template);
        await ClickPalette(editor, nameof(StepTypes.ForkControl));
        var fork = (ForkControl)template.Elements[0];
        var node = (ForkControlNode)NodeOf(editor, fork);
        var form = editor.FindComponent<ForkControlForm>();

        // Three form clicks plus one direct AddBranch call on the node; the asserts then expect
        // exactly five branches, with placeholder ids -1 to -5 in order, and no Add branch button
        // left.
        for (int i = 0; i < 3; i++)
            await form.FindAll("button").Single(x => x.TextContent.Contains("Add branch")).ClickAsync();
        await editor.InvokeAsync(() => node.AddBranch(new BranchCondition()));

        Assert.Equal(new[] { -1, -2, -3, -4, -5 }, fork.Branches.Select(x => x.NextElementId));
        Assert.Equal(WorkflowDesignerSettings.BRANCH_COLORS, node.Ports.OfType<OutputPort>().Select(x => x.Color));
        // Port offsets are 50 apart and centred on zero, so five ports give -100 to 100.
        Assert.Equal(new[] { -100, -50, 0, 50, 100 }, node.Ports.OfType<OutputPort>().Select(x => x.VerticalOffset));
        Assert.DoesNotContain(form.FindAll("button"), x => x.TextContent.Contains("Add branch"));

        // The first branch becomes the default, so its remove button (icon button 0) must be
        // refused: the count stays 5 and a warning snackbar shows.
        fork.DefaultNextId = fork.Branches[0].NextElementId;
        await form.FindComponents<MudIconButton>()[0].Find("button").ClickAsync();
        Assert.Equal(5, fork.Branches.Count);
        Assert.Contains(Snackbar.ShownSnackbars, x => x.Severity == Severity.Warning);

        // Removes from the end so that the lower indices stay valid: 5→4→3→2, and the last click
        // (index 1) is refused at two branches, leaving -1 and -2.
        for (int i = 4; i > 0; i--)
            await form.FindComponents<MudIconButton>()[i].Find("button").ClickAsync();

        Assert.Equal(new[] { -1, -2 }, fork.Branches.Select(x => x.NextElementId));
        Assert.Equal(WorkflowDesignerSettings.BRANCH_COLORS.Take(2), node.Ports.OfType<OutputPort>().Select(x => x.Color));
    }

    [Fact]
    public async Task ForkForm_GivesEachBranchConditionItsParameters_AndOffersTheFillFormTasks()
    {
        var template = new WorkflowTemplate();
        var editor = RenderEditor(template);
        await ClickPalette(editor, nameof(StepTypes.FillFormTask));
        await ClickPalette(editor, nameof(StepTypes.ForkControl));
        var fork = (ForkControl)template.Elements[1];
        var form = editor.FindComponent<ForkControlForm>();
        // Raises the selector's SelectedValueChanged callback on the renderer's dispatcher instead
        // of opening the dropdown.
        Task Choose(int branch, BranchConditionType type) => editor.InvokeAsync(() =>
            form.FindComponents<EnumSelect<BranchConditionType, WorkflowEditorLanguageModel>>()[branch].Instance.SelectedValueChanged.InvokeAsync(type));

        await Choose(0, BranchConditionType.ElementIdEquals);
        await Choose(1, BranchConditionType.Rule);

        // ElementIdEquals seeds ElementId 0 and an empty Condition.
        Assert.Equal(new Dictionary<string, object> { { "ElementId", 0 }, { "Condition", "" } }, fork.Branches[0].Parameters);
        Assert.Equal(BranchConditionType.Rule, fork.Branches[1].Type);
        Assert.NotNull(fork.Branches[1].Parameters);
        // The form must offer a select item with value 1; the test name ties it to the fill-form
        // task placed first.
        Assert.Contains(form.FindComponents<MudSelectItem<object>>(), x => Equals(x.Instance.Value, 1));

        // Switching back to Default drops the parameters to null.
        await Choose(0, BranchConditionType.Default);
        Assert.Null(fork.Branches[0].Parameters);
    }

    [Fact]
    public async Task JoinForm_AddsColouredInputsUpToFive_RemovesThemDownToTwo_AndTogglesWaitingForAnInput()
    {
        var template = new WorkflowTemplate();
        var editor = RenderEditor(template);
        await ClickPalette(editor, nameof(StepTypes.JoinControl));
        var join = (JoinControl)template.Elements[0];
        var node = (JoinControlNode)NodeOf(editor, join);
        var form = editor.FindComponent<JoinControlForm>();

        for (int i = 0; i < 4; i++)
            await form.FindAll("button").Single(x => x.TextContent.Contains("Add input")).ClickAsync();

        Assert.Equal(new[] { -1, -2, -3, -4, -5 }, join.PreviousIds);
        Assert.Equal(WorkflowDesignerSettings.BRANCH_COLORS, node.Ports.OfType<InputPort>().Select(x => x.Color));
        // The numeric field's maximum follows the input count.
        Assert.Equal(5, form.FindComponent<MudNumericField<int>>().Instance.Max);

        // Toggling the second input's wait button adds its id -2; a second toggle removes it
        // again.
        await form.FindComponents<MudToggleIconButton>()[1].Find("button").ClickAsync();
        Assert.Equal(new[] { -2 }, join.WaitForIds);
        await form.FindComponents<MudToggleIconButton>()[1].Find("button").ClickAsync();
        Assert.Empty(join.WaitForIds);

        // Same pattern as the fork removal: the click at index 1 is refused, so two inputs and two
        // ports remain.
        for (int i = 4; i > 0; i--)
            await form.FindAll("button[title='Remove input']")[i].ClickAsync();

        Assert.Equal(new[] { -1, -2 }, join.PreviousIds);
        Assert.Equal(2, node.Ports.OfType<InputPort>().Count());
    }
}
