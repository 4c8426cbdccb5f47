/*
 * Port model that carries its own drawing data, namely colors, border, vertical offset and shape,
 * and gives the diagram a rectangle or ellipse outline to match.
 */
using Blazor.Diagrams.Core.Geometry;
using Blazor.Diagrams.Core.Models;
using Velranex.Workflow.Editor.Views.Helpers;

namespace Velranex.Workflow.Editor.Views.DiagramModels;

public class WorkflowPort : PortModel
{
    public string Color { get; set; }
    public string ConnectedColor { get; set; }
    public string BorderColor { get; set; }

    /// <summary>
    /// Set by the fork and join nodes to spread several ports on one side apart.
    /// </summary>
    public int VerticalOffset { get; set; }
    public int BorderWidth { get; set; }

    public ShapeType ShapeType { get; set; }

    public WorkflowPort(NodeModel parent,
                        PortAlignment alignment,
                        Point position,
                        Size size, 
                        ShapeType shapeType = ShapeType.Ellipse,
                        string colorCode = "#FFFFFF",
                        string connectedColorCode = null,
                        string borderColorCode = "#000000",
                        int borderWidth = WorkflowDesignerSettings.PORT_BORDER_WIDTH)
        : base(parent, alignment, position, size)
    {
        this.ShapeType = shapeType;
        this.Color = colorCode;
        // Without a connected color the port keeps its normal color when linked.
        this.ConnectedColor = connectedColorCode ?? colorCode;
        this.BorderColor = borderColorCode;
        this.BorderWidth = borderWidth;
    }

    public override IShape GetShape()
    {
        // Only Rectangle and Ellipse are handled; any other ShapeType value throws.
        return ShapeType switch
        {
            ShapeType.Rectangle => Blazor.Diagrams.Core.Geometry.Shapes.Rectangle(this),
            ShapeType.Ellipse => Blazor.Diagrams.Core.Geometry.Shapes.Ellipse(this),
            _ => throw new Exception("ShapeType is invalid."),
        };
    }
}
