/*
 * bUnit tests of the editor's module registration and page, the delayed canvas, the palette, the
 * links between ports, loading a stored template, the element forms and saving. Each test renders
 * a WorkflowEditor over a WorkflowTemplate and checks both the BlazorDiagram behind the canvas and
 * the elements the template holds. Node, port and link helpers come from EditorTestContext.
 */
using Bunit;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Velranex.Core.Views.Components.General.EnumSelect;
using Velranex.Core.Views.Helpers;
using Velranex.Core.Views.Layouts;
using Velranex.Workflow.Editor.Models.Language;
using Velranex.Workflow.Editor.Views.Components;
using Velranex.Workflow.Editor.Views.Components.WorkflowElementForms;
using Velranex.Workflow.Editor.Views.DiagramModels;
using Velranex.Workflow.Editor.Views.DiagramModels.WorkflowElementNodes;
using Velranex.Workflow.Editor.Views.Pages;
using Velranex.Workflow.Models.WorkflowElements.Template;
using Velranex.Workflow.Shared;
using Xunit;

namespace Velranex.Workflow.Editor.Tests;

public class EditorTests : EditorTestContext
{
    [Fact]
    public void Start_ModuleRegistersAndItsPageShowsTheEditor()
    {
        var descriptor = Services.GetRequiredService<VelranexModuleDescriptor>();
        Assert.Equal("WorkflowEditor", descriptor.Name);
        Assert.Contains(typeof(WorkflowEditorLanguageModel), descriptor.LanguageModelTypes);
        // The route, the authorization requirement and the layout are read from the page's
        // attributes by reflection.
        Assert.Equal("/workfloweditor", typeof(WorkflowEditorPage).GetCustomAttributes(typeof(RouteAttribute), false).Cast<RouteAttribute>().Single().Template);
        Assert.NotEmpty(typeof(WorkflowEditorPage).GetCustomAttributes(typeof(AuthorizeAttribute), false));
        Assert.Equal(typeof(AuthorizedLayout), typeof(WorkflowEditorPage).GetCustomAttributes(typeof(LayoutAttribute), false).Cast<LayoutAttribute>().Single().LayoutType);

        RenderProviders();
        var page = Render<WorkflowEditorPage>();

        var editor = page.FindComponent<WorkflowEditor>();
        // The page opens the editor on an empty template.
        Assert.Empty(editor.Instance.WorkflowTemplate.Elements);
        Assert.Contains(editor.FindAll("button"), x => x.TextContent.Trim() == nameof(StepTypes.JoinControl));
    }

    [Fact]
    public async Task Canvas_IsShownOnlyOnceTheAnimationsAroundTheEditorHaveEnded()
    {
        // Measured mid-animation, the canvas would place every port, and the links on them, off.
        var animations = JSInterop.SetupModule("./_content/Velranex.Workflow.Editor/Components/WorkflowEditor.razor.js")
            .SetupVoid("animationsFinished", _ => true);
        var editor = RenderEditor(new WorkflowTemplate());

        // No canvas is shown before the script's animationsFinished call has completed.
        Assert.Empty(editor.FindAll(".diagram-canvas"));

        // Completing that call on the renderer's dispatcher lets the editor show the canvas.
        await editor.InvokeAsync(animations.SetVoidResult);
        editor.WaitForElement(".diagram-canvas");
    }

    [Fact]
    public async Task Palette_AddsEveryElementTypeAsItsNode_AndRemovingTheNodeRemovesTheElement()
    {
        var template = new WorkflowTemplate();
        var editor = RenderEditor(template);

        // Adds one element of every step type, in the enum's order.
        foreach (var stepType in Enum.GetValues<StepTypes>())
            await ClickPalette(editor, stepType.ToString());

        Assert.Equal(Enum.GetValues<StepTypes>().Select(x => x.ToString()), template.Elements.Select(x => x.GetType().Name));
        // Ids are given from 1 upward in the order the elements were added, so the 17 types get
        // ids 1 to 17.
        Assert.Equal(Enumerable.Range(1, 17), template.Elements.Select(x => x.ElementId!.Value));
        var nodes = DiagramOf(editor).Nodes.OfType<WorkflowElementNode>().ToList();
        Assert.IsType<StartStepNode>(nodes[0]);
        Assert.IsType<EndStepNode>(nodes[1]);
        // Index 8 is the ninth type added; it gets the generic node, unlike the start and end
        // steps.
        Assert.IsType<WorkflowStepNode>(nodes[8]);
        // The new fork and join were padded to two branches and two previous ids by CreateNode.
        Assert.Equal(2, ((ForkControlNode)nodes[15]).Element.Branches.Count);
        Assert.Equal(2, ((JoinControlNode)nodes[16]).Element.PreviousIds.Count);
        // The last node added is the selected one, and its form is the one shown.
        Assert.True(nodes[16].Selected);
        Assert.Single(editor.FindComponents<JoinControlForm>());

        // Delete on the canvas removes the selected join node together with its element, leaving
        // 16 of 17.
        editor.Find(".diagram-canvas").KeyDown(new KeyboardEventArgs { Key = "Delete" });

        Assert.Equal(16, template.Elements.Count);
        Assert.DoesNotContain(template.Elements, x => x is JoinControl);
        Assert.Empty(editor.FindComponents<JoinControlForm>());
    }

    [Fact]
    public async Task Links_WriteTheIdsIntoTheElements_AndRemovingThemResetsTheIds()
    {
        var template = new WorkflowTemplate();
        var editor = RenderEditor(template);
        // On a new template these get the ids 1 to 5 in this order: start 1, task 2, fork 3, join
        // 4, end 5.
        foreach (var stepType in new[] { StepTypes.StartStep, StepTypes.ManualTask, StepTypes.ForkControl, StepTypes.JoinControl, StepTypes.EndStep })
            await ClickPalette(editor, stepType.ToString());
        var start = (StartStep)template.Elements[0];
        var task = (ManualTask)template.Elements[1];
        var fork = (ForkControl)template.Elements[2];
        var join = (JoinControl)template.Elements[3];
        var end = (EndStep)template.Elements[4];
        WorkflowElementNode Node(WorkflowElement element) => NodeOf(editor, element);

        await Drag(editor, Port<OutputPort>(Node(start)), Port<InputPort>(Node(task)));
        await Drag(editor, Port<OutputPort>(Node(task)), Port<InputPort>(Node(fork)));
        await Drag(editor, Port<OutputPort>(Node(fork), 0), Port<InputPort>(Node(join), 0));
        await Drag(editor, Port<OutputPort>(Node(fork), 1), Port<InputPort>(Node(join), 1));
        await Drag(editor, Port<OutputPort>(Node(join)), Port<InputPort>(Node(end)));
        // Refused by the port rules: into an output port, and into an input that has a link.
        await Drag(editor, Port<InputPort>(Node(end)), Port<OutputPort>(Node(join)));
        // The two refused drags add nothing, so five links remain.
        await Drag(editor, Port<OutputPort>(Node(start)), Port<InputPort>(Node(fork)));

        Assert.Equal(5, DiagramOf(editor).Links.Count);
        // Start points to the task (2), and the task points back to start (1) and on to the fork
        // (3).
        Assert.Equal((2, 1, 3), (start.NextId, task.PreviousId, task.NextId));
        Assert.Equal(2, fork.PreviousId);
        // Both branches lead to the join (4), and both join inputs come from the fork (3).
        Assert.Equal(new[] { 4, 4 }, fork.Branches.Select(x => x.NextElementId));
        Assert.Equal(new[] { 3, 3 }, join.PreviousIds);
        Assert.Equal((5, 4), (join.NextId, end.PreviousId));

        // Removing every link clears the single ids to 0. Each branch and join input instead gets
        // a negative placeholder from its position: -1 for the first, -2 for the second.
        await editor.InvokeAsync(() => DiagramOf(editor).Links.Remove(DiagramOf(editor).Links.ToList()));

        Assert.Equal((0, 0, 0, 0, 0), (start.NextId, task.PreviousId, task.NextId, fork.PreviousId, end.PreviousId));
        Assert.Equal(new[] { -1, -2 }, fork.Branches.Select(x => x.NextElementId));
        Assert.Equal(new[] { -1, -2 }, join.PreviousIds);
        Assert.Equal(0, join.NextId);
    }

    [Fact]
    public void ATemplatesElements_AreDrawnAndLinkedAsTheirIdsSay()
    {
        var start = new StartStep { ElementId = 1, NextId = 2 };
        // Branch 1 holds the placeholder -1 and the join's input 0 holds -1, so neither gets a
        // link. The fork's three branches still give three output ports.
        var fork = new ForkControl { ElementId = 2, PreviousId = 1, DefaultNextId = 3, Branches = { new() { NextElementId = 3 }, new() { NextElementId = -1 }, new() { NextElementId = 4 } } };
        var join = new JoinControl { ElementId = 3, PreviousIds = { -1, 2 } };
        var end = new EndStep { ElementId = 4, PreviousId = 2 };
        var editor = RenderEditor(new WorkflowTemplate { Elements = { start, fork, join, end } });

        Assert.Equal(4, DiagramOf(editor).Nodes.Count);
        // Three links come from the ids: start to fork, the fork's first branch to the join's
        // second input, and the fork's third branch to the end.
        Assert.Equal(3, DiagramOf(editor).Links.Count);
        Assert.Equal(3, NodeOf(editor, fork).Ports.OfType<OutputPort>().Count());
        // The unlinked middle branch is renumbered to -2, the placeholder of the second position,
        // while the join's -1 is already that of its position.
        Assert.Equal(new[] { 3, -2, 4 }, fork.Branches.Select(x => x.NextElementId));
        Assert.Equal(new[] { -1, 2 }, join.PreviousIds);
        Assert.Single(Port<InputPort>(NodeOf(editor, join), 1).Links);
        Assert.Equal((2, 1, 2), (start.NextId, fork.PreviousId, end.PreviousId));
    }

    [Fact]
    public async Task SelectingANode_ShowsItsForm_WhoseEditsGoIntoTheElementAndMarkTheNode()
    {
        var template = new WorkflowTemplate { ParticipantRoles = { { "Nurse", WorkflowRoleHint.Staff } } };
        var editor = RenderEditor(template);
        await ClickPalette(editor, nameof(StepTypes.ManualTask));
        await ClickPalette(editor, nameof(StepTypes.StartStep));
        var task = (ManualTask)template.Elements[0];
        var node = NodeOf(editor, task);

        // Selecting with true makes this node the only selection, which shows its form.
        await editor.InvokeAsync(() => DiagramOf(editor).SelectModel(node, true));

        var form = editor.FindComponent<ManualTaskForm>();
        Assert.Same(task, form.Instance.Component);
        // The form is given the template's role names.
        Assert.Equal(new[] { "Nurse" }, form.Instance.ParticipantRoles);
        // A new manual task starts invalid, and the node shows it.
        editor.WaitForAssertion(() => Assert.False(node.Valid));
        // Textarea 1 is the task text, textarea 0 the title, and the checkbox sets Skippable.
        await form.FindAll("textarea")[1].ChangeAsync("Ask the patient");
        await form.FindAll("textarea")[0].ChangeAsync("Check-up");
        await form.Find("input[type=checkbox]").ChangeAsync(true);
        Assert.Equal("Ask the patient", task.Task);
        Assert.True(task.Skippable);
        // The title goes into the node's single-language title and into the node's markup.
        Assert.Equal("Check-up", node.Title.Values.Single());
        Assert.Contains("Check-up", editor.Find(".workflow-node").TextContent);

        await editor.InvokeAsync(() => DiagramOf(editor).SelectModel(NodeOf(editor, template.Elements[1]), true));
        Assert.Single(editor.FindComponents<StartStepForm>());
        Assert.Empty(editor.FindComponents<ManualTaskForm>());

        // A diary task's stored diary name is what its form shows when the task is selected again.
        await ClickPalette(editor, nameof(StepTypes.DiaryTask));
        var diary = (DiaryTask)template.Elements[2];
        // The diary name is stored as the enum member's name.
        diary.DiaryName = nameof(DiaryName.Sleep);
        // Selecting another node and then the diary again makes the form read the stored name
        // afresh.
        await editor.InvokeAsync(() => DiagramOf(editor).SelectModel(NodeOf(editor, template.Elements[1]), true));
        await editor.InvokeAsync(() => DiagramOf(editor).SelectModel(NodeOf(editor, diary), true));
        Assert.Equal(DiaryName.Sleep, editor.FindComponent<EnumSelect<DiaryName, WorkflowEditorLanguageModel>>().Instance.SelectedValue);
    }

    [Fact]
    public async Task SaveWorkflow_MarksInvalidElementsAndWarns_AndRaisesTheTemplateOnlyWhenAllAreValid()
    {
        var template = new WorkflowTemplate();
        WorkflowTemplate saved = null;
        RenderProviders();
        var editor = Render<WorkflowEditor>(p => p
            .Add(x => x.WorkflowTemplate, template)
            .Add(x => x.WorkflowTemplateChanged, value => saved = value));
        await ClickPalette(editor, nameof(StepTypes.StartStep));
        await ClickPalette(editor, nameof(StepTypes.ManualTask));
        var task = (ManualTask)template.Elements[1];
        task.AssigneeRole = "Nurse";

        // The task has a role but no task text, so saving fails: only the invalid node is marked,
        // nothing is raised, and the language model's invalid-workflow text is shown.
        Assert.False(await editor.InvokeAsync(() => editor.Instance.SaveWorkflow()));
        Assert.False(NodeOf(editor, task).Valid);
        Assert.True(NodeOf(editor, template.Elements[0]).Valid);
        Assert.Null(saved);
        Assert.Contains(Snackbar.ShownSnackbars, x => x.Message == new WorkflowEditorLanguageModel().Editor.InvalidWorkflow);

        task.Task = "Ask the patient";
        // With the task text set every element is valid, so saving succeeds and raises the same
        // template instance.
        Assert.True(await editor.InvokeAsync(() => editor.Instance.SaveWorkflow()));
        Assert.True(NodeOf(editor, task).Valid);
        Assert.Same(template, saved);
    }
}
