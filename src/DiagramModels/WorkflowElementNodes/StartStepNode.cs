/*
 * Wraps a start step in a node with one output port and keeps the step's NextId in line with the
 * outgoing link.
 */
using Blazor.Diagrams;
using Blazor.Diagrams.Core.Geometry;
using Velranex.Core.Shared.General;
using Velranex.Workflow.Models.WorkflowElements.Template;

namespace Velranex.Workflow.Editor.Views.DiagramModels.WorkflowElementNodes;

public class StartStepNode : WorkflowElementNode
{
    public new StartStep Element => (StartStep)base.Element;

    public StartStepNode(BlazorDiagram diagram, StartStep step, Point? position = null) : base(diagram, step, position)
    {
        AddPort(new OutputPort(this, Position));
    }

    public override void ConnectedToNode(WorkflowElementNode destination, WorkflowPort sourcePort, WorkflowPort destinationPort)
    {
        // Copies the destination element's ID; a null ElementId throws before base is called.
        Element.NextId = destination.Element.ElementId ?? throw new ArgumentException($"Element ID must not be null!");

        base.ConnectedToNode(destination, sourcePort, destinationPort);
    }

    public override void DisconnectedFromNode(WorkflowElementNode destination, WorkflowPort sourcePort, WorkflowPort destinationPort)
    {
        // Zero stands for no successor, reset when the link is removed.
        Element.NextId = 0;

        base.DisconnectedFromNode(destination, sourcePort, destinationPort);
    }
}
