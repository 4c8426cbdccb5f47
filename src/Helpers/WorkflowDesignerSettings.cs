using Velranex.Workflow.Editor.Views.DiagramModels;

namespace Velranex.Workflow.Editor.Views.Helpers;

/// <summary>
/// Defines layout properties of the workflow elements in the workflow editor
/// </summary>
public static class WorkflowDesignerSettings
{
    /// <summary>
    /// The grid size for element placement
    /// </summary>
    public const int GRID_SIZE = 1;

    /// <summary>
    /// The width of a workflow element
    /// </summary>
    public const int NODE_WIDTH = 200;
    /// <summary>
    /// The height of a workflow element
    /// </summary>
    public const int NODE_HEIGHT = 100;

    /// <summary>
    /// The default shape of the input ports
    /// </summary>
    public const ShapeType INPUT_PORT_SHAPE = ShapeType.Ellipse;
    /// <summary>
    /// The default shape of the output ports
    /// </summary>
    public const ShapeType OUTPUT_PORT_SHAPE = ShapeType.Ellipse;
    /// <summary>
    /// The default color of an input port (HTML color)
    /// </summary>
    public const string INPUT_PORT_COLOR = "white";
    /// <summary>
    /// The default color of an output port (HTML color)
    /// </summary>
    public const string OUTPUT_PORT_COLOR = "wheat";
    /// <summary>
    /// The default maximum number of ports a branching element may have
    /// </summary>
    public const int MAX_PORT_NUMBER = 5;
    /// <summary>
    /// The size (width and height) of a port
    /// </summary>
    public const int PORT_SIZE = 25;
    /// <summary>
    /// The port border line width in pixels. The port is drawn using a form of solid line.
    /// </summary>
    public const int PORT_BORDER_WIDTH = 1;

    /// <summary>
    /// The color code list for coloring the different ports connected to a branching element.
    /// </summary>
    public static readonly List<string> BRANCH_COLORS = new()
    {
        "#f44336",
        "#ff912a",
        "#f1cc32",
        "#50af50",
        "#0b5394"
    };
}
