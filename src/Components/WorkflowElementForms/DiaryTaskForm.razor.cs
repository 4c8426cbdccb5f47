/*
 * Edits a diary task workflow element in a MudBlazor form. The form holds the inherited base
 * property blocks, a diary picker built from the DiaryName enum and a multi-line condition field.
 * The condition field writes straight into the inherited Component. The diary is kept as an enum
 * in selectedDiary and stored on Component.DiaryName as its name string. OnInitializedAsync must
 * create the validator and read the stored diary before the first render, because BuildRenderTree
 * binds the validator's method into the form. After every render the captured form is validated,
 * and its validity is passed to the parent through SetValid.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velranex.Core.Views.Components.General.EnumSelect;
using Velranex.Workflow.Editor.Models.Language;
using Velranex.Workflow.Editor.Validators;
using Velranex.Workflow.Models.WorkflowElements.Template;
using Velranex.Workflow.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace Velranex.Workflow.Editor.Views.Components.WorkflowElementForms
{
    /// <summary>
    /// Diary task element form
    /// </summary>
    public class DiaryTaskForm : WorfklowTaskFormBase<DiaryTask>
    {
        /// <summary>
        /// Assigned before the await in OnInitializedAsync, so it already exists even if Blazor
        /// renders while the base initialization is still running; the first BuildRenderTree binds
        /// its ValidateValue method.
        /// </summary>
        private DiaryTaskValidator<DiaryTask> diaryTaskValidator = default!;

        /// <summary>
        /// Read from Component.DiaryName in OnInitializedAsync; stays at the enum's default when no
        /// diary name is stored yet.
        /// </summary>
        private DiaryName selectedDiary { get; set; }

        /// <summary>
        /// Null until the reference capture in BuildRenderTree runs after the first render, which
        /// is why OnAfterRenderAsync checks it before validating.
        /// </summary>
        private MudForm Form = default!;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudForm>(0);
            builder.AddAttribute(1, "Class", "ma-0 pa-0");
            builder.AddAttribute(2, "Model", Component);
            builder.AddAttribute(3, "IsValidChanged", EventCallback.Factory.Create<bool>(this, SetValid));
            // The cast gives the method group the delegate type that MudForm's Validation
            // parameter takes, so the form can call it with the model and a property name and show
            // the messages it returns.
            builder.AddAttribute(4, "Validation", (Func<object, string, Task<IEnumerable<string>>>)diaryTaskValidator.ValidateValue);
            // A delay of 0 makes the form validate right after each change instead of waiting for
            // a pause in input.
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

                    paperBuilder.OpenComponent<EnumSelect<DiaryName, WorkflowEditorLanguageModel>>(13);
                    paperBuilder.AddAttribute(14, "Class", "py-3");
                    paperBuilder.AddAttribute(15, "SelectedValue", selectedDiary);
                    // Routed through RefreshSelectedDiary so the enum field and the stored string
                    // on the model always change together.
                    paperBuilder.AddAttribute(16, "SelectedValueChanged", EventCallback.Factory.Create<DiaryName>(this, (DiaryName diary) => RefreshSelectedDiary(diary)));
                    paperBuilder.AddAttribute(17, "Label", Localization.GetString<WorkflowEditorLanguageModel>(x => x.NodeElements.DiaryTaskElement.DiaryName));
                    paperBuilder.AddAttribute(18, "Variant", Variant.Outlined);
                    paperBuilder.AddAttribute(19, "Margin", Margin.Dense);
                    paperBuilder.CloseComponent();
                    paperBuilder.AddMarkupContent(20, "\r\n\r\n        ");

                    paperBuilder.OpenComponent<MudTextField<string>>(21);
                    paperBuilder.AddAttribute(22, "Label", Localization.GetString<WorkflowEditorLanguageModel>(x => x.NodeElements.DiaryTaskElement.Condition));
                    paperBuilder.AddAttribute(23, "InputType", InputType.Text);
                    paperBuilder.AddAttribute(24, "Margin", Margin.Dense);
                    paperBuilder.AddAttribute(25, "Variant", Variant.Outlined);
                    paperBuilder.AddAttribute(26, "Lines", 4);
                    paperBuilder.AddAttribute(27, "Class", "my-3");
                    paperBuilder.AddAttribute(28, "Value", Component.Condition);
                    // Writes the text straight into the model, so the next validation pass sees
                    // the new condition.
                    paperBuilder.AddAttribute(29, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { Component.Condition = value; }));
                    paperBuilder.CloseComponent();
                    paperBuilder.AddMarkupContent(30, "\r\n\r\n        ");

                    paperBuilder.AddContent(31, WorkflowStepFormBaseProperties);
                    paperBuilder.AddMarkupContent(32, "\r\n\r\n        ");
                    paperBuilder.AddContent(33, WorfklowTaskFormBaseProperties);
                }));
                formBuilder.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(34, form => Form = (MudForm)form);
            builder.CloseComponent();
        }

        /// <summary>
        /// The IsValidChanged callback has this component as receiver, so raising it re-renders the
        /// component, and the following OnAfterRenderAsync validates again.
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
            diaryTaskValidator = new DiaryTaskValidator<DiaryTask>(Localization);
            // TryParse is case-sensitive here and also accepts numeric strings; a null or
            // unmatched DiaryName returns false and leaves selectedDiary at the enum default,
            // while the model string stays unchanged until the user picks a diary.
            if (Enum.TryParse(Component.DiaryName, out DiaryName diary))
                selectedDiary = diary;
            await base.OnInitializedAsync();
        }

        private void RefreshSelectedDiary(DiaryName diary)
        {
            this.selectedDiary = diary;
            // ToString writes the member name, the same form that TryParse reads back in
            // OnInitializedAsync when the form is opened again.
            Component.DiaryName = diary.ToString();
        }

        protected async Task SetValid(bool valid)
        {
            // Forwards the form's validity to the ValidChanged callback inherited from the base
            // form, so the parent learns whether this element is valid.
            await ValidChanged.InvokeAsync(valid);
        }
    }
}
