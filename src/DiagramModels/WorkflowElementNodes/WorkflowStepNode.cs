/*
 * Wraps a plain workflow step in a node with one input and one output port, keeping PreviousId and
 * NextId in line with the links on either side.
 */
using Blazor.Diagrams;
using Blazor.Diagrams.Core.Geometry;
using Velranex.Core.Shared.General;
using Velranex.Workflow.Models.WorkflowElements.Template;

namespace Velranex.Workflow.Editor.Views.DiagramModels.WorkflowElementNodes;

public class WorkflowStepNode : WorkflowElementNode
{
    public new WorkflowStep Element => (WorkflowStep)base.Element;

    public WorkflowStepNode(BlazorDiagram diagram, WorkflowStep step, Point? position = null) : base(diagram, step, position)
    {
        AddPort(new InputPort(this, Position));
        AddPort(new OutputPort(this, Position));
    }

    public override void NodeConnectedToMe(WorkflowElementNode source, WorkflowPort sourcePort, WorkflowPort destinationPort)
    {
        // Incoming link: the source element's ID becomes PreviousId; a null ID throws.
        Element.PreviousId = source.Element.ElementId
            ?? throw new ArgumentException($"Element ID must not be null!");

        base.NodeConnectedToMe(source, sourcePort, destinationPort);
    }

    public override void ConnectedToNode(WorkflowElementNode destination, WorkflowPort sourcePort, WorkflowPort destinationPort)
    {
        // Outgoing link: the destination's ID becomes NextId, with the same null check.
        Element.NextId = destination.Element.ElementId
            ?? throw new ArgumentException($"Element ID must not be null!");

        base.ConnectedToNode(destination, sourcePort, destinationPort);
    }

    public override void NodeDisconnectedFromMe(WorkflowElementNode source, WorkflowPort sourcePort, WorkflowPort destinationPort)
    {
        // Zero stands for no predecessor, as 0 for NextId below stands for no successor.
        Element.PreviousId = 0;

        base.NodeDisconnectedFromMe(source, sourcePort, destinationPort);
    }

    public override void DisconnectedFromNode(WorkflowElementNode destination, WorkflowPort sourcePort, WorkflowPort destinationPort)
    {
        Element.NextId = 0;

        base.DisconnectedFromNode(destination, sourcePort, destinationPort);
    }
}
