/*
 * Wraps an end step in a node with one input port and keeps the step's PreviousId in line with the
 * incoming link.
 */
using Blazor.Diagrams;
using Blazor.Diagrams.Core.Geometry;
using Velranex.Core.Shared.General;
using Velranex.Workflow.Models.WorkflowElements.Template;

namespace Velranex.Workflow.Editor.Views.DiagramModels.WorkflowElementNodes;

public class EndStepNode : WorkflowElementNode
{
    public new EndStep Element => (EndStep)base.Element;

    public EndStepNode(BlazorDiagram diagram, EndStep step, Point? position = null) : base(diagram, step, position)
    {
        AddPort(new InputPort(this, Position));
    }

    public override void NodeConnectedToMe(WorkflowElementNode source, WorkflowPort sourcePort, WorkflowPort destinationPort)
    {
        // Copies the source element's ID; a null ElementId throws before anything is recorded or
        // base is called.
        Element.PreviousId = source.Element.ElementId ?? throw new ArgumentException($"Element ID must not be null!");

        base.NodeConnectedToMe(source, sourcePort, destinationPort);
    }

    public override void NodeDisconnectedFromMe(WorkflowElementNode source, WorkflowPort sourcePort, WorkflowPort destinationPort)
    {
        // Zero stands for no predecessor.
        Element.PreviousId = 0;

        base.NodeDisconnectedFromMe(source, sourcePort, destinationPort);
    }
}
