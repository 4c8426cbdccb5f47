/*
 * Shows an end step element in a MudBlazor form that holds only the inherited step property block.
 * Unlike the other element forms, it binds no model or validation function, captures no form
 * reference and overrides no lifecycle methods. As a result, this class itself never reports
 * validity through ValidChanged.
 */
using Velranex.Workflow.Models.WorkflowElements.Template;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace Velranex.Workflow.Editor.Views.Components.WorkflowElementForms
{
    /// <summary>
    /// EndStep form
    /// </summary>
    public class EndStepForm : WorkflowStepFormBase<EndStep>
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudForm>(0);
            builder.AddAttribute(1, "Class", "ma-0 pa-0");
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(formBuilder =>
            {
                formBuilder.OpenComponent<MudPaper>(3);
                formBuilder.AddAttribute(4, "Class", "ma-2");
                formBuilder.AddAttribute(5, "Elevation", 0);
                formBuilder.AddAttribute(6, "ChildContent", (RenderFragment)(paperBuilder =>
                {
                    paperBuilder.AddContent(7, WorkflowStepFormBaseProperties);
                }));
                formBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
