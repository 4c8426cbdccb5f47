/*
 * Links a WorkflowTemplate to a Blazor.Diagrams canvas. On init it builds the diagram, gives every
 * node type the same widget, subscribes to link, node and selection events, and draws the existing
 * elements with links taken from their id fields. From then on the diagram is the editing surface.
 * Link events call the connect and disconnect hooks on both end nodes, node removal drops the
 * element from the template, and selection sets which element's form receives FormParameters.
 * SaveWorkflow validates every node's element and raises WorkflowTemplateChanged only when all of
 * them pass.
 */
using Blazor.Diagrams;
using Blazor.Diagrams.Core.Anchors;
using Blazor.Diagrams.Core.Geometry;
using Blazor.Diagrams.Core.Models;
using Blazor.Diagrams.Core.Models.Base;
using Blazor.Diagrams.Options;
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Velranex.Core.Interfaces.Services;
using Velranex.Core.Models.General.Popup;
using Velranex.Core.Shared.General;
using Velranex.Core.Views.ViewLogic;
using Velranex.Workflow.Editor.Models.Language;
using Velranex.Workflow.Editor.Views.Components.Diagram;
using Velranex.Workflow.Editor.Views.Components.Dialogs;
using Velranex.Workflow.Editor.Views.DiagramModels;
using Velranex.Workflow.Editor.Views.DiagramModels.WorkflowElementNodes;
using Velranex.Workflow.Editor.Views.Helpers;
using Velranex.Workflow.Editor.Views.ViewLogic;
using Velranex.Workflow.Models.WorkflowElements.Template;
using Velranex.Workflow.Shared;

namespace Velranex.Workflow.Editor.Views.Components;

/// <summary>
/// Draws a workflow template as a diagram: a palette of element types, the participant roles, the
/// canvas and the form of the selected element. The links keep the elements' ids through the
/// node hooks.
/// </summary>
public partial class WorkflowEditor
{
    /// <summary>
    /// Edited in place by the diagram hooks and forms; only SaveWorkflow raises the change
    /// callback, and it passes this same instance.
    /// </summary>
    [Parameter]
    public WorkflowTemplate WorkflowTemplate { get; set; }

    [Parameter]
    public EventCallback<WorkflowTemplate> WorkflowTemplateChanged { get; set; }

    [Inject]
    private ILocalizationService Localization { get; set; }

    [Inject]
    private PopupService PopupService { get; set; }

    [Inject]
    private IJSRuntime JSRuntime { get; set; }

    /// <summary>
    /// Created and subscribed to in OnInitialized, so it is not null for anything that runs after
    /// init.
    /// </summary>
    private BlazorDiagram Diagram { get; set; }

    /// <summary>
    /// The node whose form is shown; it is cleared when that node is deselected or removed.
    /// </summary>
    private WorkflowElementNode selectedNode;

    /// <summary>
    /// The element that the JS module watches until its animations end.
    /// </summary>
    private ElementReference canvasArea;

    /// <summary>
    /// Stays false until the first render has waited for the animations in OnAfterRenderAsync.
    /// </summary>
    private bool canvasShown;

    protected override void OnInitialized()
    {
        // A null template becomes an empty one whose role dictionary and element list start empty,
        // so the code below never meets a null collection.
        WorkflowTemplate ??= new WorkflowTemplate();

        // With multi-selection off, at most one node is selected, which is what OnSelectionChanged
        // relies on when it keeps a single selectedNode.
        Diagram = new BlazorDiagram(new BlazorDiagramOptions
        {
            GridSize = WorkflowDesignerSettings.GRID_SIZE,
            AllowMultiSelection = false,
        });
        // Every node type is drawn by the same widget.
        Diagram.RegisterComponent<StartStepNode, WorkflowElementNodeWidget>();
        Diagram.RegisterComponent<EndStepNode, WorkflowElementNodeWidget>();
        Diagram.RegisterComponent<WorkflowStepNode, WorkflowElementNodeWidget>();
        Diagram.RegisterComponent<ForkControlNode, WorkflowElementNodeWidget>();
        Diagram.RegisterComponent<JoinControlNode, WorkflowElementNodeWidget>();

        // These are subscribed before DrawTemplate, so the links it adds also raise Added and go
        // through the same node hooks as links the user draws.
        Diagram.Links.Added += OnLinkAdded;
        Diagram.Links.Removed += OnLinkRemoved;
        Diagram.Nodes.Removed += OnNodeRemoved;
        Diagram.SelectionChanged += OnSelectionChanged;

        DrawTemplate();
    }

    /// <summary>
    /// The diagram measures its canvas, and the ports against it, when the canvas first renders;
    /// measured while an opening dialog around the editor still scales it, every link would be
    /// drawn off its ports. So the canvas is shown once those animations have ended.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // The JS wait and the showing of the canvas happen once, after the first render.
        if (!firstRender)
            return;
        // await using disposes the module reference once the wait is over.
        await using var module = await JSRuntime.InvokeAsync<IJSObjectReference>("import", "./_content/Velranex.Workflow.Editor/Components/WorkflowEditor.razor.js");
        await module.InvokeVoidAsync("animationsFinished", canvasArea);
        // OnAfterRenderAsync does not re-render by itself, so StateHasChanged is needed for the
        // markup to show the canvas.
        canvasShown = true;
        StateHasChanged();
    }

    /// <summary>
    /// Draws the template's elements and links them as their ids say.
    /// </summary>
    private void DrawTemplate()
    {
        // Read before the nodes exist: creating a fork or join node renews its placeholder ids.
        var links = new List<(WorkflowElement Source, int Output, int TargetId)>();
        // Each entry is (source element, output port index, target id). A fork gives one entry per
        // branch, using the branch's position as its output index. Steps and joins use output 0.
        foreach (var element in WorkflowTemplate.Elements)
        {
            // Controls are not WorkflowSteps, so each element matches at most one branch; elements
            // of any other type add no links.
            if (element is ForkControl fork)
                links.AddRange(fork.Branches.Select((branch, i) => (element, i, branch.NextElementId)));
            else if (element is WorkflowStep step)
                links.Add((element, 0, step.NextId));
            else if (element is JoinControl join)
                links.Add((element, 0, join.NextId));
        }
        // These lists are copied before the nodes exist. A link into a join uses the position of
        // the source's id as its input port; for example, with PreviousIds [4, 7], a link from
        // element 7 goes to input 1.
        var joinInputs = WorkflowTemplate.Elements.OfType<JoinControl>().ToDictionary(x => x, x => x.PreviousIds.ToList());

        // Nodes are added in element order, so a node's place in the list matches its element's
        // place in Elements.
        var nodes = WorkflowTemplate.Elements.Select((element, i) => Diagram.Nodes.Add(EditorService.CreateNode(Diagram, element, NextPosition(i)))).ToList();

        // Target ids of 0 (none) or below (unlinked placeholders) draw no link.
        foreach (var (source, output, targetId) in links.Where(x => x.TargetId > 0))
        {
            var sourceNode = nodes.First(x => x.Element == source);
            // An id that points at no element is skipped rather than failing.
            var targetNode = nodes.FirstOrDefault(x => x.Element.ElementId == targetId);
            if (targetNode is null)
                continue;
            var input = targetNode.Element is JoinControl join ? joinInputs[join].IndexOf(source.ElementId!.Value) : 0;
            // Ports are picked by index among the node's output ports and among its input ports.
            Diagram.Links.Add(new LinkModel(sourceNode.Ports.OfType<OutputPort>().ElementAt(output), targetNode.Ports.OfType<InputPort>().ElementAt(input)));
        }
    }

    /// <summary>
    /// Lays the nodes out in three columns 260 apart and rows 170 apart, starting at (50, 50);
    /// index 4 gives column 1, row 1, which is (310, 220).
    /// </summary>
    private static Point NextPosition(int index) => new(50 + index % 3 * 260, 50 + index / 3 * 170);

    /// <summary>
    /// Adds an element of the step type with a new unique positive id, and selects its node.
    /// </summary>
    private void AddElement(StepTypes stepType)
    {
        var element = EditorService.CreateElement(stepType);
        // Max over nullable ints skips nulls and gives null for an empty list, so the first
        // element gets id 1, and ids 3, null and 5 give 6.
        element.ElementId = (WorkflowTemplate.Elements.Max(x => x.ElementId) ?? 0) + 1;
        WorkflowTemplate.Elements.Add(element);

        // The new element is last in the list, so its index picks the next free grid slot.
        var node = Diagram.Nodes.Add(EditorService.CreateNode(Diagram, element, NextPosition(WorkflowTemplate.Elements.Count - 1)));
        // Selecting the node raises SelectionChanged, which makes it selectedNode and shows its
        // form.
        Diagram.SelectModel(node, true);
    }

    private async Task AddParticipantRole()
    {
        // The dialog gets this same template instance, not a copy, under the parameter name
        // WorkflowTemplate.
        await PopupService.ShowDialog<AddNewParticipantRoleDialog>(null, new Dictionary<string, object> { { nameof(WorkflowTemplate), WorkflowTemplate } });
    }

    /// <summary>
    /// Each callback refreshes the node so its widget redraws. The role names are copied as a list
    /// at call time, so roles added later appear only when these parameters are built again.
    /// </summary>
    private Dictionary<string, object> FormParameters(WorkflowElementNode node) => new()
    {
        { "Component", node.Element },
        { "Node", node },
        { "Elements", WorkflowTemplate.Elements },
        { "ParticipantRoles", WorkflowTemplate.ParticipantRoles.Keys.ToList() },
        { "PropertyChanged", EventCallback.Factory.Create(this, node.Refresh) },
        { "ValidChanged", EventCallback.Factory.Create<bool>(this, valid => { node.Valid = valid; node.Refresh(); }) },
        { "OnElementNameChange", EventCallback.Factory.Create<LocalizedString>(this, name => { node.Title = name; node.Refresh(); }) },
    };

    /// <summary>
    /// Runs for both selection and deselection. A newly selected node replaces selectedNode,
    /// deselecting the current node clears it, and deselecting any other node leaves it as it is.
    /// </summary>
    private void OnSelectionChanged(SelectableModel model)
    {
        if (model is WorkflowElementNode node && node.Selected)
            selectedNode = node;
        else if (model == selectedNode)
            selectedNode = null;
        // InvokeAsync brings the re-render onto the component's dispatcher, because the event can
        // be raised outside it.
        InvokeAsync(StateHasChanged);
    }

    private void OnNodeRemoved(NodeModel node)
    {
        // Removing a node removes its element from the template, so the element is gone from what
        // SaveWorkflow passes out.
        WorkflowTemplate.Elements.Remove(((WorkflowElementNode)node).Element);
        if (node == selectedNode)
            selectedNode = null;
        InvokeAsync(StateHasChanged);
    }

    private void OnLinkAdded(BaseLinkModel link)
    {
        // A link dragged from a port is added before it has a target; it is connected only once
        // TargetChanged reports that it is attached.
        if (link.IsAttached)
            Connect(link);
        else
            link.TargetChanged += OnLinkTargetChanged;
    }

    private void OnLinkTargetChanged(BaseLinkModel link, Anchor oldTarget, Anchor newTarget)
    {
        if (link.IsAttached)
            Connect(link);
    }

    private void OnLinkRemoved(BaseLinkModel link)
    {
        // This always unsubscribes; removing a handler that was never added has no effect in C#.
        link.TargetChanged -= OnLinkTargetChanged;
        // A link that never attached never reached Connect, so there is nothing to undo.
        if (!link.IsAttached)
            return;
        var (source, sourcePort, destination, destinationPort) = Ends(link);
        // Both ends are told, source first, in the same order as Connect.
        source.DisconnectedFromNode(destination, sourcePort, destinationPort);
        destination.NodeDisconnectedFromMe(source, sourcePort, destinationPort);
        InvokeAsync(StateHasChanged);
    }

    private void Connect(BaseLinkModel link)
    {
        var (source, sourcePort, destination, destinationPort) = Ends(link);
        source.ConnectedToNode(destination, sourcePort, destinationPort);
        destination.NodeConnectedToMe(source, sourcePort, destinationPort);
        InvokeAsync(StateHasChanged);
    }

    private static (WorkflowElementNode, WorkflowPort, WorkflowElementNode, WorkflowPort) Ends(BaseLinkModel link)
    {
        // Both anchors must be single-port anchors on WorkflowPorts whose parents are
        // WorkflowElementNodes; any other anchor throws InvalidCastException here.
        var sourcePort = (WorkflowPort)((SinglePortAnchor)link.Source).Port;
        var destinationPort = (WorkflowPort)((SinglePortAnchor)link.Target).Port;
        return ((WorkflowElementNode)sourcePort.Parent, sourcePort, (WorkflowElementNode)destinationPort.Parent, destinationPort);
    }

    /// <summary>
    /// Validates every element with its validator and marks the invalid nodes; raises
    /// WorkflowTemplateChanged only when all are valid.
    /// </summary>
    public async Task<bool> SaveWorkflow()
    {
        // Every node is validated, even after one fails, so all invalid nodes get marked.
        foreach (var node in Diagram.Nodes.OfType<WorkflowElementNode>())
        {
            // A new validator is made for each element from its type. ValidationContext<object>
            // lets this one call validate any element type, and the result replaces any validity
            // flag the form set earlier.
            node.Valid = EditorService.CreateValidator(node.Element, Localization).Validate(new ValidationContext<object>(node.Element)).IsValid;
            node.Refresh();
        }

        if (Diagram.Nodes.OfType<WorkflowElementNode>().Any(x => !x.Valid))
        {
            // The warning is localized only for the language chosen at this moment.
            PopupService.ShowToast(ToastType.Warning, new LocalizedString
            {
                { Localization.ChoseLanguage(), Localization.GetString<WorkflowEditorLanguageModel>(x => x.Editor.InvalidWorkflow) }
            });
            return false;
        }

        // The callback gets the same instance that the diagram edited in place.
        await WorkflowTemplateChanged.InvokeAsync(WorkflowTemplate);
        return true;
    }
}
