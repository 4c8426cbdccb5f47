namespace Velranex.Workflow.Editor.Models.UI;

/// <summary>
/// The editor's UI settings; it has none yet.
/// </summary>
public class WorkflowEditorUiSettingsModel
{
}
