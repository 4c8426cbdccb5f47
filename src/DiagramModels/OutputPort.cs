/*
 * Bottom-aligned circular output port that accepts a new link only to a free InputPort.
 */
using Blazor.Diagrams.Core.Geometry;
using Blazor.Diagrams.Core.Models;
using Blazor.Diagrams.Core.Models.Base;
using Velranex.Workflow.Editor.Views.Helpers;

namespace Velranex.Workflow.Editor.Views.DiagramModels;

public class OutputPort : WorkflowPort
{
    public OutputPort(NodeModel parent, Point position, string colorCode = WorkflowDesignerSettings.OUTPUT_PORT_COLOR) 
        : base(parent, PortAlignment.Bottom, position, new Size(WorkflowDesignerSettings.PORT_SIZE, WorkflowDesignerSettings.PORT_SIZE), ShapeType.Ellipse, colorCode, colorCode) { }

    public override bool CanAttachTo(ILinkable other)
    {
        // A link still being dragged is not yet attached, so only a completed link blocks this
        // port; any link already on the target blocks it too.
        if (this.Links.Any(x => x.IsAttached) || other.Links.Count > 0)
            return false;
        if (!base.CanAttachTo(other))
            return false;

        return other is InputPort;
    }
}
