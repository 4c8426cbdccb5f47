/*
 * Top-aligned circular input port, sized from PORT_SIZE, using one color whether connected or not.
 */
using Blazor.Diagrams.Core.Geometry;
using Blazor.Diagrams.Core.Models;
using Blazor.Diagrams.Core.Models.Base;
using Velranex.Workflow.Editor.Views.Helpers;

namespace Velranex.Workflow.Editor.Views.DiagramModels;

public class InputPort : WorkflowPort
{
    public InputPort(NodeModel parent, Point position, string colorCode = WorkflowDesignerSettings.INPUT_PORT_COLOR) 
        : base(parent, PortAlignment.Top, position, new Size(WorkflowDesignerSettings.PORT_SIZE, WorkflowDesignerSettings.PORT_SIZE), ShapeType.Ellipse, colorCode, colorCode) { }

    /// <summary>
    /// Refuses every attachment request made on this port; OutputPort decides whether it may link
    /// to an input.
    /// </summary>
    public override bool CanAttachTo(ILinkable other) => false;
}
