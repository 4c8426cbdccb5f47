/*
 * Edits a dispense task workflow element in a MudBlazor form. The form holds the inherited base
 * property blocks, a required patient role picker filled from ParticipantRoles and a multi-line
 * condition field. Both fields write their values straight into the inherited Component.
 * OnInitializedAsync creates the validator before the first render binds its ValidateValue method
 * to the form. After every render the captured form is validated again, and changes in validity
 * reach the parent through SetValid and ValidChanged.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velranex.Workflow.Editor.Models.Language;
using Velranex.Workflow.Editor.Validators;
using Velranex.Workflow.Models.WorkflowElements.Template;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace Velranex.Workflow.Editor.Views.Components.WorkflowElementForms
{
    /// <summary>
    /// Dispense task element form
    /// </summary>
    public class DispenseMdpWfTaskForm : WorfklowTaskFormBase<DispenseMdpWfTask>
    {

        /// <summary>
        /// Set before the await in OnInitializedAsync, so it exists even if Blazor renders while
        /// the base initialization is still pending.
        /// </summary>
        private DispenseMdpWfTaskValidator<DispenseMdpWfTask> dispenseMdpWfTaskValidator = default!;

        /// <summary>
        /// Null until the reference capture runs after the first render; OnAfterRenderAsync skips
        /// validation while it is null.
        /// </summary>
        private MudForm Form = default!;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudForm>(0);
            builder.AddAttribute(1, "Class", "ma-0 pa-0");
            builder.AddAttribute(2, "Model", Component);
            builder.AddAttribute(3, "IsValidChanged", EventCallback.Factory.Create<bool>(this, SetValid));
            // MudForm calls this with the model and a property name and shows the returned strings
            // as that field's errors.
            builder.AddAttribute(4, "Validation", (Func<object, string, Task<IEnumerable<string>>>)dispenseMdpWfTaskValidator.ValidateValue);
            // A delay of 0 validates immediately after each change.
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

                    paperBuilder.OpenComponent<MudSelect<string>>(13);
                    paperBuilder.AddAttribute(14, "Class", "py-3");
                    paperBuilder.AddAttribute(15, "Label", Localization.GetString<WorkflowEditorLanguageModel>(x => x.NodeElements.DispenseMdpWfTaskElement.PatientRole));
                    // Required lets MudForm flag an empty role on its own, in addition to whatever
                    // the validator checks.
                    paperBuilder.AddAttribute(16, "Required", true);
                    paperBuilder.AddAttribute(17, "Variant", Variant.Outlined);
                    paperBuilder.AddAttribute(18, "Margin", Margin.Dense);
                    paperBuilder.AddAttribute(19, "Value", Component.PatientRole);
                    paperBuilder.AddAttribute(20, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { Component.PatientRole = value; }));
                    paperBuilder.AddAttribute(21, "ChildContent", (RenderFragment)(selectBuilder =>
                    {
                        // With ParticipantRoles null the select is rendered without any items to
                        // choose from.
                        if (ParticipantRoles != null)
                        {
                            foreach (var role in ParticipantRoles)
                            {
                                // Every role reuses sequence number 22; Blazor expects one fixed
                                // number per source position inside a loop, and with no key set,
                                // items are matched by their order.
                                selectBuilder.OpenComponent<MudSelectItem<string>>(22);
                                selectBuilder.AddAttribute(23, "Value", role);
                                // The role string serves as both the stored value and the visible
                                // label.
                                selectBuilder.AddAttribute(24, "ChildContent", (RenderFragment)(itemBuilder => itemBuilder.AddContent(25, role)));
                                selectBuilder.CloseComponent();
                            }
                        }
                    }));
                    paperBuilder.CloseComponent();
                    paperBuilder.AddMarkupContent(26, "\r\n\r\n        ");

                    paperBuilder.OpenComponent<MudTextField<string>>(27);
                    paperBuilder.AddAttribute(28, "Label", Localization.GetString<WorkflowEditorLanguageModel>(x => x.NodeElements.DispenseMdpWfTaskElement.Condition));
                    paperBuilder.AddAttribute(29, "InputType", InputType.Text);
                    paperBuilder.AddAttribute(30, "Margin", Margin.Dense);
                    paperBuilder.AddAttribute(31, "Variant", Variant.Outlined);
                    paperBuilder.AddAttribute(32, "Lines", 4);
                    paperBuilder.AddAttribute(33, "Class", "my-3");
                    paperBuilder.AddAttribute(34, "Value", Component.Condition);
                    // Writes the condition text straight into the model for the next validation
                    // pass.
                    paperBuilder.AddAttribute(35, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { Component.Condition = value; }));
                    paperBuilder.CloseComponent();
                    paperBuilder.AddMarkupContent(36, "\r\n\r\n        ");

                    paperBuilder.AddContent(37, WorkflowStepFormBaseProperties);
                    paperBuilder.AddMarkupContent(38, "\r\n\r\n        ");
                    paperBuilder.AddContent(39, WorfklowTaskFormBaseProperties);
                }));
                formBuilder.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(40, form => Form = (MudForm)form);
            builder.CloseComponent();
        }

        /// <summary>
        /// Raising IsValidChanged re-renders this component because it is the callback's receiver,
        /// so validation runs again after that render.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            //validate after each render to show validation errors.
            if (Form is not null)
                await Form.Validate();
            base.OnAfterRender(firstRender);
        }

        protected override async Task OnInitializedAsync()
        {
            dispenseMdpWfTaskValidator = new DispenseMdpWfTaskValidator<DispenseMdpWfTask>(Localization);
            await base.OnInitializedAsync();
        }

        protected async Task SetValid(bool valid)
        {
            // Passes the form's validity up to the parent through the inherited ValidChanged
            // callback.
            await ValidChanged.InvokeAsync(valid);
        }
    }
}
