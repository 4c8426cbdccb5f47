/*
 * Code-behind for the form that edits an evaluate-form task. It builds a localized validator when
 * initialized, revalidates the MudForm after each render, copies the evaluator role and fill-form
 * task id into the bound Component, and reports validity through ValidChanged.
 */
using Velranex.Workflow.Editor.Validators;
using Velranex.Workflow.Models.WorkflowElements.Template;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Velranex.Workflow.Editor.Views.Components.WorkflowElementForms
{
    public partial class EvaluateFormTaskForm : WorfklowTaskFormBase<EvaluateFormTask>
    {
        private EvaluateFormTaskValidator<EvaluateFormTask> evaluateFormTaskValidator;

        private MudForm Form;

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Validation runs after every render, so the reported validity stays current; while
            // Form is null this step is skipped.
            if(Form != null)
            {
                await Form.Validate();
            }

            base.OnAfterRender(firstRender);
        }

        protected override async Task OnInitializedAsync()
        {
            // The validator is created here because it needs Localization.
            this.evaluateFormTaskValidator = new EvaluateFormTaskValidator<EvaluateFormTask>(this.Localization);
            await base.OnInitializedAsync();
        }

        private void EvaluatorRoleChanged(string role)
        {
            this.Component.EvaluatorRole = role;
        }

        private void FillFormTaskIdChanged(int taskId)
        {
            this.Component.FillFormTaskId = taskId;
        }

        protected async Task SetValid(bool valid)
        {
            // Forwards the validity to whoever listens on ValidChanged.
            await this.ValidChanged.InvokeAsync(valid);
        }
    }
}
