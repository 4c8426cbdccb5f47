/*
 * Code-behind for a form that edits a RemoveUserRelationshipStep: it builds a localized validator
 * when the component initializes, validates the MudForm after each render, and reports validity
 * upward through ValidChanged.
 */
using System.Threading.Tasks;
using Velranex.Workflow.Models.WorkflowElements.Template;
using Velranex.Workflow.Editor.Validators;
using Velranex.Core.Validators.Base;
using MudBlazor;
using Velranex.Workflow.Models.Language;

namespace Velranex.Workflow.Editor.Views.Components.WorkflowElementForms
{
    public partial class RemoveUserRelationshipStepForm : WorkflowStepFormBase<RemoveUserRelationshipStep>
    {
        private RemoveUserRelationshipStepValidator<RemoveUserRelationshipStep> removeUserRelationshipStepValidator;
        private MudForm Form;

        protected override async Task OnInitializedAsync()
        {
            // The validator takes the Localization service, so its messages follow the current
            // language.
            removeUserRelationshipStepValidator = new RemoveUserRelationshipStepValidator<RemoveUserRelationshipStep>(Localization);
            await base.OnInitializedAsync();
        }

        protected async Task SetValid(bool valid)
        {
            // Forwards the form's validity to the parent component.
            await ValidChanged.InvokeAsync(valid);
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Skips validation while Form is still unset.
            if (Form != null)
                await Form.Validate();

            base.OnAfterRender(firstRender);
        }
    }
}
