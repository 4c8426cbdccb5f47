/*
 * Checks a notification step: a validator is built from Localization when the component
 * initializes, the form is validated again after each render, and SetValid passes the result on to
 * the ValidChanged callback.
 */
using Velranex.Workflow.Models.WorkflowElements.Template;
using Velranex.Workflow.Editor.Validators;
using Velranex.Workflow.Editor.Models.Language;
using Microsoft.AspNetCore.Components;
using System.Threading.Tasks;
using MudBlazor;


namespace Velranex.Workflow.Editor.Views.Components.WorkflowElementForms
{
    public partial class NotificationStepForm
    {
        /// <summary>
        /// Assigned in OnInitializedAsync, which runs before rendering, so it is ready for the
        /// first render.
        /// </summary>
        private NotificationStepValidator<NotificationStep> notificationStepValidator;

        private MudForm Form { get; set; }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (Form != null)
            {
                await Form.Validate();
            }

            base.OnAfterRender(firstRender);
        }

        protected override async Task OnInitializedAsync()
        {
            notificationStepValidator = new NotificationStepValidator<NotificationStep>(Localization);

            await base.OnInitializedAsync();
        }

        protected async Task SetValid(bool valid)
        {
            // Awaiting the callback lets the parent's handler finish before SetValid completes.
            await ValidChanged.InvokeAsync(valid);
        }
    }
}
