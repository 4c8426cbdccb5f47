/*
 * Wraps a fork control in a node with one input port plus one output port for each branch added
 * through AddBranch. Element.Branches and outputPorts are kept index-aligned: AddBranch and
 * RemoveBranch change both, and the connect and disconnect hooks use a port's position in
 * outputPorts to find the branch whose NextElementId to set. Unlinked branches hold distinct
 * negative placeholder IDs, while PreviousId follows the single incoming link.
 */
using Blazor.Diagrams;
using Blazor.Diagrams.Core.Geometry;
using Blazor.Diagrams.Core.Models;
using Velranex.Core.Shared.General;
using Velranex.Workflow.Editor.Views.Helpers;
using Velranex.Workflow.Models.WorkflowElements.Template;
using Velranex.Workflow.Shared;

namespace Velranex.Workflow.Editor.Views.DiagramModels.WorkflowElementNodes;

public class ForkControlNode : WorkflowElementNode
{
    /// <summary>
    /// Vertical gap between neighbouring output ports, 50 for a PORT_SIZE of 25.
    /// </summary>
    private const int PORT_GAP_SIZE = WorkflowDesignerSettings.PORT_SIZE * 2;

    public new ForkControl Element => (ForkControl)base.Element;
    /// <summary>
    /// Output port IDs in branch order: entry i belongs to Element.Branches[i].
    /// </summary>
    private readonly List<string> outputPorts = new();

    public ForkControlNode(BlazorDiagram diagram, ForkControl control, Point? position = null) : base(diagram, control, position)
    {
        AddPort(new InputPort(this, Position));
    }

    public void AddBranch(BranchCondition branch)
    {
        // Silently ignored once MAX_PORT_NUMBER branches exist.
        if (Element.Branches.Count >= WorkflowDesignerSettings.MAX_PORT_NUMBER)
            return;

        // negative ID assignment starting from -1
        int negId = -1;
        if (Element.Branches.Count > 0)
        {
            // With NextElementIds 7 and -2 the new branch gets -3; with only positive or zero IDs
            // it gets -1.
            int minId = Element.Branches.Select(x => x.NextElementId).Min();
            if (minId < 0)
                negId = Element.Branches.Select(x => x.NextElementId).Min() - 1;
        }

        branch.NextElementId = negId;
        this.Element.Branches.Add(branch);

        // First BRANCH_COLORS entry no output port uses yet; RespacePorts then recolors all output
        // ports by position.
        var selectedColor = WorkflowDesignerSettings.BRANCH_COLORS.First(c => !Ports
            .Where(p => p is OutputPort)
            .Cast<OutputPort>()
            .Select(p => p.Color)
            .Contains(c));

        var newPort = AddPort(new OutputPort(this, Position, selectedColor));
        outputPorts.Add(newPort.Id);

        RespacePorts();

        this.RefreshAll();
    }

    public void RemoveBranch(BranchCondition branch)
    {
        // we need at least two branches
        if (Ports.Where(x => x is OutputPort).Count() < 3)
            return;

        int index = this.Element.Branches.IndexOf(branch);
        // A branch not in the list gives index -1, and the outputPorts indexer throws.
        var portToDelete = (OutputPort)Ports.First(x => x.Id == this.outputPorts[index]);

        // Every link on the port is deleted from the diagram before the port itself is removed.
        Diagram.Links.Remove(portToDelete.Links.ToList());

        this.RemovePort(portToDelete);
        this.outputPorts.RemoveAt(index);

        this.Element.Branches.Remove(branch);
        this.RespacePorts();
        this.RefreshAll();
    }

    public void RespacePorts()
    {
        // Ports.Count minus the input port minus one gives the gap count to centre on: 4 ports
        // give -50, so the outputs sit at -50, 0 and 50.
        int _verticalOffset = (int)((this.Ports.Count - 1 - 1) * PORT_GAP_SIZE / -2f);
        int _index = 0;
        foreach (WorkflowPort port in Ports.Where(x => x is OutputPort))
        {
            port.VerticalOffset = _verticalOffset;
            port.Color = WorkflowDesignerSettings.BRANCH_COLORS[_index++];
            port.ConnectedColor = port.Color;

            _verticalOffset += PORT_GAP_SIZE;
        }
    }

    public override void NodeConnectedToMe(WorkflowElementNode source, WorkflowPort sourcePort, WorkflowPort destinationPort)
    {
        Element.PreviousId = source.Element.ElementId ?? throw new ArgumentException($"Element ID must not be null!");

        base.NodeConnectedToMe(source, sourcePort, destinationPort);
    }

    public override void ConnectedToNode(WorkflowElementNode destination, WorkflowPort sourcePort, WorkflowPort destinationPort)
    {
        // The source port's index in outputPorts chooses the branch that receives the
        // destination's ID.
        this.Element.Branches[outputPorts.IndexOf(sourcePort.Id)]
            .NextElementId = destination.Element.ElementId ?? throw new ArgumentException($"Element ID must not be null!");

        base.ConnectedToNode(destination, sourcePort, destinationPort);
    }

    public override void NodeDisconnectedFromMe(WorkflowElementNode source, WorkflowPort sourcePort, WorkflowPort destinationPort)
    {
        Element.PreviousId = 0;

        base.NodeDisconnectedFromMe(source, sourcePort, destinationPort);
    }

    public override void DisconnectedFromNode(WorkflowElementNode destination, WorkflowPort sourcePort, WorkflowPort destinationPort)
    {
        // fresh node while disconnecting must not have a zero ID! Set a new unique negativ ID.
        int negId = Element.Branches.Select(x => x.NextElementId).Min();
        // Picks one below the smallest NextElementId, or -1 if all are positive: with 4, -1 and 9
        // the freed branch gets -2.
        if (negId > 0)
            negId = -1;
        else
            negId--;
        Element.Branches[outputPorts.IndexOf(sourcePort.Id)].NextElementId = negId;

        base.DisconnectedFromNode(destination, sourcePort, destinationPort);
    }
}
