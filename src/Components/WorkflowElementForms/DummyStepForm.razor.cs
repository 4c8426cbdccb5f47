/*
 * Edits a dummy step element in a MudBlazor form. The form shows only the inherited element and
 * step property blocks and adds no fields of its own. A validator created in OnInitializedAsync is
 * bound as the form's validation function on the first render. The captured form is validated
 * after every render so its errors show at once, and changes in validity reach the parent through
 * SetValid and ValidChanged.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velranex.Workflow.Editor.Validators;
using Velranex.Workflow.Models.WorkflowElements.Template;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace Velranex.Workflow.Editor.Views.Components.WorkflowElementForms
{
    /// <summary>
    /// Dummy step form
    /// </summary>
    public class DummyStepForm : WorkflowStepFormBase<DummyStep>
    {
        /// <summary>
        /// Created before the await in OnInitializedAsync, ahead of the first BuildRenderTree that
        /// binds its ValidateValue method.
        /// </summary>
        private DummyStepValidator<DummyStep> dummyStepValidator = default!;
       
        private MudForm Form = default!;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudForm>(0);
            builder.AddAttribute(1, "Class", "ma-0 pa-0");
            builder.AddAttribute(2, "Model", Component);
            builder.AddAttribute(3, "IsValidChanged", EventCallback.Factory.Create<bool>(this, SetValid));
            builder.AddAttribute(4, "Validation", (Func<object, string, Task<IEnumerable<string>>>)dummyStepValidator.ValidateValue);
            // A delay of 0 lets the form validate right after a change.
            builder.AddAttribute(5, "ValidationDelay", 0);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(formBuilder =>
            {
                formBuilder.OpenComponent<MudPaper>(7);
                formBuilder.AddAttribute(8, "Class", "ma-2");
                formBuilder.AddAttribute(9, "Elevation", 0);
                formBuilder.AddAttribute(10, "ChildContent", (RenderFragment)(paperBuilder =>
                {
                    paperBuilder.AddContent(11, WorkflowElementFormBaseProperties);
                    paperBuilder.AddMarkupContent(12, "\r\n\r\n        ");
                    paperBuilder.AddContent(13, WorkflowStepFormBaseProperties);
                }));
                formBuilder.CloseComponent();
            }));
            // Fills Form only after rendering, which is why OnAfterRenderAsync checks it for null.
            builder.AddComponentReferenceCapture(14, form => Form = (MudForm)form);
            builder.CloseComponent();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            //validate after each render to show validation errors.
            if (Form is not null)
                await Form.Validate();
            base.OnAfterRender(firstRender);
        }

        protected override async Task OnInitializedAsync()
        {
            dummyStepValidator = new DummyStepValidator<DummyStep>(Localization);
            await base.OnInitializedAsync();
        }

        protected async Task SetValid(bool valid)
        {
            // Passes the form's validity up to the parent.
            await ValidChanged.InvokeAsync(valid);
        }
    }
}
