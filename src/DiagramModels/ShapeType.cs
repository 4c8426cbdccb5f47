namespace Velranex.Workflow.Editor.Views.DiagramModels;

/// <summary>
/// The shapes a port can be drawn as.
/// </summary>
public enum ShapeType
{
    Rectangle,
    Ellipse
}
