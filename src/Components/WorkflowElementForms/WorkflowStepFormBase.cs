/*
 * Adds step-level editing to the element form base for any WorkflowStep model. It exposes a
 * fragment with a delay picker and a weight field that derived forms insert into their own render
 * trees. Each edit is written to the model and then announced through PropertyChanged.
 */
namespace Velranex.Workflow.Editor.Views.Components.WorkflowElementForms
{
    using System;
    using System.Threading.Tasks;
    using Velranex.Core.Views.Components.General;
    using Velranex.Workflow.Editor.Models.Language;
    using Velranex.Workflow.Models.WorkflowElements.Template;
    using Microsoft.AspNetCore.Components;
    using MudBlazor;

    public class WorkflowStepFormBase<TComponent> : WorkflowElementFormBase<TComponent>
        where TComponent : WorkflowStep
    {
        protected bool ShowDetails { get; set; } = false;

        /// <summary>
        /// A property rather than a method, so derived forms can pass it to AddContent as a
        /// RenderFragment. It reads Component on each render, so the fields always show current
        /// model values.
        /// </summary>
        protected RenderFragment WorkflowStepFormBaseProperties => builder =>
        {
            builder.OpenComponent<VelranexTimeSpan>(140);
            builder.AddAttribute(150, nameof(VelranexTimeSpan.Label), Localization.GetString<WorkflowEditorLanguageModel>(x => x.NodeElements.StepElement.Delay));
            builder.AddAttribute(160, nameof(VelranexTimeSpan.Value), Component.Delay);
            builder.AddAttribute(170, nameof(VelranexTimeSpan.ValueChanged), EventCallback.Factory.Create<TimeSpan>(this, DelayChanged));
            builder.CloseComponent();

            builder.OpenComponent<MudNumericField<int>>(200);
            builder.AddAttribute(210, nameof(MudNumericField<int>.Value), Component.Weight);
            builder.AddAttribute(220, nameof(MudNumericField<int>.ValueChanged), EventCallback.Factory.Create<int>(this, WeightChanged));
            builder.AddAttribute(230, nameof(MudNumericField<int>.Class), "my-3");
            builder.AddAttribute(240, nameof(MudNumericField<int>.Label), Localization.GetString<WorkflowEditorLanguageModel>(x => x.NodeElements.StepElement.Weight));
            builder.AddAttribute(250, nameof(MudNumericField<int>.Variant), Variant.Outlined);
            builder.AddAttribute(260, nameof(MudNumericField<int>.Margin), Margin.Dense);
            // Bounds the weight input to the range 0 through 1000.
            builder.AddAttribute(265, nameof(MudNumericField<int>.Min), 0);
            builder.AddAttribute(266, nameof(MudNumericField<int>.Max), 1000);
            builder.CloseComponent();
        };

        private async Task WeightChanged(int newValue)
        {
            Component.Weight = newValue;
            // Notifies listeners after the model is updated, so handlers see the new weight;
            // DelayChanged follows the same order for Delay.
            await this.PropertyChanged.InvokeAsync();
        }

        private async Task DelayChanged(TimeSpan newValue)
        {
            Component.Delay = newValue;
            await this.PropertyChanged.InvokeAsync();
        }
    }
}
