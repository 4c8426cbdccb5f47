/*
 * Builds a localized validator when the form initializes, validates the form again after every
 * render, and passes each validity result to the parent through ValidChanged by way of SetValid.
 */
using Velranex.Workflow.Models.WorkflowElements.Template;
using Velranex.Workflow.Editor.Validators;
using Microsoft.AspNetCore.Components;
using System.Threading.Tasks;
using Velranex.Workflow.Editor.Models.Language;


namespace Velranex.Workflow.Editor.Views.Components.WorkflowElementForms
{
    public partial class ManualTaskForm
    {
        /// <summary>
        /// Created in OnInitializedAsync, so it already exists when the first render happens.
        /// </summary>
        private ManualTaskValidator<ManualTask> manualTaskValidator;

        private MudBlazor.MudForm Form { get; set; }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Form is null until it has been assigned, so validation is skipped until then.
            if (Form != null)
            {
                await Form.Validate();
            }

            base.OnAfterRender(firstRender);
        }

        protected override async Task OnInitializedAsync()
        {
            manualTaskValidator = new ManualTaskValidator<ManualTask>(Localization);

            await base.OnInitializedAsync();
        }

        protected async Task SetValid(bool valid)
        {
            await ValidChanged.InvokeAsync(valid);
        }
    }
}
