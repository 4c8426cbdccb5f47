/*
 * Wraps a join control in a node with one output port plus one input port for each PreviousIds
 * entry added through AddPreviousId. Element.PreviousIds and inputPorts stay index-aligned, so the
 * connect and disconnect hooks find the entry to change from the input port's position. Unlinked
 * entries hold distinct negative placeholder IDs, and NextId follows the single outgoing link.
 */
using Blazor.Diagrams;
using Blazor.Diagrams.Core.Geometry;
using Blazor.Diagrams.Core.Models;
using Velranex.Core.Shared.General;
using Velranex.Workflow.Editor.Views.Helpers;
using Velranex.Workflow.Models.WorkflowElements.Template;
using Velranex.Workflow.Shared;

namespace Velranex.Workflow.Editor.Views.DiagramModels.WorkflowElementNodes;

public class JoinControlNode : WorkflowElementNode
{
    private const int PORT_GAP_SIZE = WorkflowDesignerSettings.PORT_SIZE * 2;

    public new JoinControl Element => (JoinControl)base.Element;
    /// <summary>
    /// Input port IDs in PreviousIds order: entry i belongs to PreviousIds[i].
    /// </summary>
    private readonly List<string> inputPorts = new();

    public JoinControlNode(BlazorDiagram diagram, JoinControl control, Point? position = null) : base(diagram, control, position)
    {
        AddPort(new OutputPort(this, Position));
    }

    public void AddPreviousId()
    {
        if (Element.PreviousIds.Count >= WorkflowDesignerSettings.MAX_PORT_NUMBER)
            return;

        // negative ID assignment starting from -1
        int negId = -1;
        // With PreviousIds 12 and -1 the new entry gets -2; if none is negative it gets -1.
        if (Element.PreviousIds.Count > 0 && Element.PreviousIds.Min() < 0)
            negId = Element.PreviousIds.Min() - 1;

        Element.PreviousIds.Add(negId);

        // First color no input port uses yet; RespacePorts recolors by position right after.
        var selectedColor = WorkflowDesignerSettings.BRANCH_COLORS.First(c => !Ports
            .Where(p => p is InputPort)
            .Cast<InputPort>()
            .Select(p => p.Color)
            .Contains(c));

        var newPort = AddPort(new InputPort(this, Position, selectedColor));
        inputPorts.Add(newPort.Id);

        RespacePorts();

        this.RefreshLinks();
        this.RefreshAll();
    }

    /// <summary>
    /// Removes the entry equal to id, its input port and that port's links; ignored while fewer
    /// than three entries exist.
    /// </summary>
    public void RemovePreviousId(int id)
    {
        // we need at least two branches
        if (Element.PreviousIds.Count < 3)
            return;

        // For a duplicated id, IndexOf and Remove both take the first occurrence, so the entry and
        // its port still match; an absent id gives -1 and the indexer throws.
        int idx = Element.PreviousIds.IndexOf(id);
        var portToDelete = (InputPort)Ports.First(x => x.Id == this.inputPorts[idx]);

        Diagram.Links.Remove(portToDelete.Links.ToList());


        this.RemovePort(portToDelete);
        this.inputPorts.RemoveAt(idx);

        this.Element.PreviousIds.Remove(id);
        this.RespacePorts();
        this.RefreshAll();
    }

    public void RespacePorts()
    {
        // Same centring as the fork: 3 ports (2 inputs) give -25, so the inputs sit at -25 and 25.
        int _verticalOffset = (int)((this.Ports.Count - 1 - 1) * PORT_GAP_SIZE / -2f);
        int _index = 0;
        foreach (WorkflowPort port in Ports.Where(x => x is InputPort))
        {
            port.VerticalOffset = _verticalOffset;
            port.Color = WorkflowDesignerSettings.BRANCH_COLORS[_index++];
            port.ConnectedColor = port.Color;

            _verticalOffset += PORT_GAP_SIZE;
        }
    }

    public override void NodeConnectedToMe(WorkflowElementNode source, WorkflowPort sourcePort, WorkflowPort destinationPort)
    {
        // The destination port's index in inputPorts selects which PreviousIds entry takes the
        // source's ID.
        this.Element.PreviousIds[inputPorts.IndexOf(destinationPort.Id)] = source.Element.ElementId
            ?? throw new ArgumentException($"Element ID must not be null!");

        base.NodeConnectedToMe(source, sourcePort, destinationPort);
    }

    public override void ConnectedToNode(WorkflowElementNode destination, WorkflowPort sourcePort, WorkflowPort destinationPort)
    {
        Element.NextId = destination.Element.ElementId ?? throw new ArgumentException($"Element ID must not be null!");

        base.ConnectedToNode(destination, sourcePort, destinationPort);
    }

    public override void NodeDisconnectedFromMe(WorkflowElementNode source, WorkflowPort sourcePort, WorkflowPort destinationPort)
    {
        // fresh node while disconnecting must not have a zero ID! Set a new unique negativ ID.
        int negId = Element.PreviousIds.Min();
        // With PreviousIds 6, -3 and 8, disconnecting the third entry sets it to -4.
        if (negId > 0)
            negId = -1;
        else
            negId--;
        Element.PreviousIds[inputPorts.IndexOf(destinationPort.Id)] = negId;

        base.NodeDisconnectedFromMe(source, sourcePort, destinationPort);
    }

    public override void DisconnectedFromNode(WorkflowElementNode destination, WorkflowPort sourcePort, WorkflowPort destinationPort)
    {
        // Zero stands for no successor.
        Element.NextId = 0;

        base.DisconnectedFromNode(destination, sourcePort, destinationPort);
    }
}
