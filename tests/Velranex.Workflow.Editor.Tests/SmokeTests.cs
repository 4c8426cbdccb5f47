using Bunit;
using Velranex.Workflow.Editor.Views.Components;
using Velranex.Workflow.Models.WorkflowElements.Template;
using Velranex.Workflow.Shared;
using Xunit;

namespace Velranex.Workflow.Editor.Tests;

public class SmokeTests : EditorTestContext
{
    [Fact]
    public void EveryFormRenders()
    {
        var template = new WorkflowTemplate();
        var editor = RenderEditor(template);
        foreach (var stepType in Enum.GetValues<StepTypes>())
        {
            ClickPalette(editor, stepType.ToString());
            editor.Render();
        }
        Assert.Equal(17, template.Elements.Count);
    }
}
