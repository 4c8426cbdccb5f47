/*
 * Abstract diagram node that ties a WorkflowElement to a fixed-size node restricted to
 * WorkflowPort ports. Subclasses add their ports in their constructors and override the four link
 * hooks to copy element IDs between linked elements.
 */
using Blazor.Diagrams;
using Blazor.Diagrams.Core.Geometry;
using Blazor.Diagrams.Core.Models;
using Velranex.Core.Shared.General;
using Velranex.Workflow.Editor.Views.Helpers;
using Velranex.Workflow.Models.WorkflowElements.Template;

namespace Velranex.Workflow.Editor.Views.DiagramModels.WorkflowElementNodes;

public abstract class WorkflowElementNode : NodeModel
{
    /// <summary>
    /// Builds a new list on each read, so callers get a snapshot of the current ports.
    /// </summary>
    public IReadOnlyList<WorkflowPort> Ports => base.Ports.Cast<WorkflowPort>().ToList();
    protected BlazorDiagram Diagram { get; }

    public WorkflowElement Element { get; set; }
    public LocalizedString Title { get; set; }

    public bool Valid { get; set; }

    protected WorkflowElementNode(BlazorDiagram diagram,
                                  WorkflowElement element,
                                  Point? position = null,
                                  LocalizedString title = null) : base(position)
    {
        Diagram = diagram;
        Element = element;

        Title = title;
        Valid = true;

        // Every node gets the same size from NODE_WIDTH and NODE_HEIGHT, 200 by 100.
        Size = new Size(WorkflowDesignerSettings.NODE_WIDTH, WorkflowDesignerSettings.NODE_HEIGHT);
    }

    public new PortModel AddPort(PortModel port)
    {
        // Rejects other port types so ports added through this method never break the cast in
        // Ports.
        if (port is not WorkflowPort)
            throw new ArgumentException($"Only WorkflowPort elements may be added!");

        return AddPort((port as WorkflowPort)!);
    }

    public new WorkflowPort AddPort(WorkflowPort port)
    {
        return (WorkflowPort)base.AddPort(port);
    }

    /// <summary>
    /// Empty by default; subclasses set PreviousId, NextId or their list entries here and then call
    /// base.
    /// </summary>
    public virtual void NodeConnectedToMe(WorkflowElementNode source, WorkflowPort sourcePort, WorkflowPort destinationPort) { }
    public virtual void ConnectedToNode(WorkflowElementNode destination, WorkflowPort sourcePort, WorkflowPort destinationPort) { }
    public virtual void NodeDisconnectedFromMe(WorkflowElementNode source, WorkflowPort sourcePort, WorkflowPort destinationPort) { }
    public virtual void DisconnectedFromNode(WorkflowElementNode destination, WorkflowPort sourcePort, WorkflowPort destinationPort) { }
}
