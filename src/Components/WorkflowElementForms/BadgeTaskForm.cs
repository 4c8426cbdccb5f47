/*
 * Renders the editing form for a badge task, binding a MudForm to the task model and placing a
 * badge id input among the shared fields supplied by the base classes. The validator is built
 * before the first render reads it. The form instance is captured after each render and validated
 * again, and the resulting validity reaches the parent through SetValid and ValidChanged.
 */
namespace Velranex.Workflow.Editor.Views.Components.WorkflowElementForms
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Velranex.Core.Validators.Base;
    using Velranex.Workflow.Editor.Models.Language;
    using Velranex.Workflow.Editor.Validators;
    using Velranex.Workflow.Models.WorkflowElements.Template;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using MudBlazor;

    public class BadgeTaskForm
        : WorfklowTaskFormBase<BadgeTask>
    {
        /// <summary>
        /// Created in OnInitializedAsync. BuildRenderTree hands its ValidateValue to the form as
        /// the form-wide validation function, so it has to exist before the first render.
        /// </summary>
        private BadgeTaskValidator<BadgeTask> badgeTaskValidator;
        /// <summary>
        /// Filled by the reference capture at the end of BuildRenderTree. It stays null until the
        /// first render completes, which is why OnAfterRenderAsync checks it.
        /// </summary>
        private MudForm Form;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudForm>(0);
            builder.AddAttribute(1, nameof(MudForm.Class), "ma-0 pa-0");
            builder.AddAttribute(2, nameof(MudForm.Model), Component);
            // Every change in form validity goes through SetValid, so the parent sees the outcome
            // of each validation pass.
            builder.AddAttribute(3, nameof(MudForm.IsValidChanged), EventCallback.Factory.Create<bool>(this, SetValid));
            builder.AddAttribute(4, nameof(MudForm.Validation), (Func<object, string, Task<IEnumerable<string>>>)badgeTaskValidator.ValidateValue);
            builder.AddAttribute(5, nameof(MudForm.ValidationDelay), 0);
            builder.AddAttribute(6, nameof(MudForm.ChildContent), (RenderFragment)(formBuilder =>
            {
                formBuilder.OpenComponent<MudPaper>(7);
                formBuilder.AddAttribute(8, nameof(MudPaper.Class), "ma-2");
                formBuilder.AddAttribute(9, nameof(MudPaper.Elevation), 0);
                formBuilder.AddAttribute(10, nameof(MudPaper.ChildContent), (RenderFragment)(paperBuilder =>
                {
                    // Each shared fragment is inserted as its own region, so the sequence numbers
                    // used inside the base-class fragments do not clash with the numbers in this
                    // tree.
                    paperBuilder.AddContent(11, WorkflowElementFormBaseProperties);
                    paperBuilder.AddMarkupContent(12, "\r\n\r\n        ");

                    paperBuilder.OpenComponent<MudNumericField<int>>(13);
                    paperBuilder.AddAttribute(14, nameof(MudNumericField<int>.Required), true);
                    paperBuilder.AddAttribute(15, nameof(MudNumericField<int>.Min), 0);
                    paperBuilder.AddAttribute(16, nameof(MudNumericField<int>.Variant), Variant.Outlined);
                    // Immediate pushes the value on every keystroke, so the model and validation
                    // follow typing instead of waiting for the field to lose focus.
                    paperBuilder.AddAttribute(17, nameof(MudNumericField<int>.Immediate), true);
                    paperBuilder.AddAttribute(18, nameof(MudNumericField<int>.HideSpinButtons), true);
                    paperBuilder.AddAttribute(19, nameof(MudNumericField<int>.Margin), Margin.Dense);
                    paperBuilder.AddAttribute(20, nameof(MudNumericField<int>.Label), Localization.GetString<WorkflowEditorLanguageModel>(x => x.NodeElements.BadgeTaskElement.BadgeId));
                    paperBuilder.AddAttribute(21, nameof(MudNumericField<int>.Class), "py-3");
                    paperBuilder.AddAttribute(22, nameof(MudNumericField<int>.Value), Component.BadgeId);
                    // Writes the id straight into the bound model. Because the callback targets
                    // this component, the component re-renders afterwards and the form is
                    // validated again.
                    paperBuilder.AddAttribute(23, nameof(MudNumericField<int>.ValueChanged), EventCallback.Factory.Create<int>(this, value => { Component.BadgeId = value; }));
                    paperBuilder.CloseComponent();

                    paperBuilder.AddMarkupContent(24, "\r\n\r\n        ");
                    paperBuilder.AddContent(25, WorkflowStepFormBaseProperties);
                    paperBuilder.AddMarkupContent(26, "\r\n\r\n        ");
                    paperBuilder.AddContent(27, WorfklowTaskFormBaseProperties);
                }));
                formBuilder.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(28, value => Form = (MudForm)value);
            builder.CloseComponent();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (this.Form != null)
            {
                // Runs after every render, not only the first, so any edit is checked again and
                // IsValidChanged can report the new state.
                await this.Form.Validate();
            }

            base.OnAfterRender(firstRender);
        }

        protected override async Task OnInitializedAsync()
        {
            this.badgeTaskValidator = new BadgeTaskValidator<BadgeTask>(this.Localization);
            await base.OnInitializedAsync();
        }

        protected async Task SetValid(bool valid)
        {
            await this.ValidChanged.InvokeAsync(valid);
        }
    }
}
