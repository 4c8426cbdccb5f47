/*
 * A Blazor dialog, with its render tree built by hand, that collects a parameter name and
 * description and adds them as one entry to the ManualParameters dictionary of the given
 * NotificationTemplateStep. The two text fields write back into ParameterName and
 * ParameterDescription, and the form reports its validity into IsValid, so Submit reads the latest
 * input. OnInitialized turns off the escape key, backdrop click and close button, so this
 * component offers only Save and Cancel as ways out. A name already in the dictionary raises a
 * warning toast and leaves the dialog open with nothing added.
 */
using Velranex.Core.Interfaces.Services;
using Velranex.Core.Models.General.Popup;
using Velranex.Core.Models.Language;
using Velranex.Core.Views.Components.General;
using Velranex.Core.Views.ViewLogic;
using Velranex.Workflow.Models.WorkflowElements.Template;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System;
using System.Linq;
using Velranex.Workflow.Editor.Models.Language;

namespace Velranex.Workflow.Editor.Views.Components.Dialogs
{
    public class ManualParametersDialog : ComponentBase
    {
        /// <summary>
        /// Cascaded by the enclosing dialog; the initializer only gives a non-null value until the
        /// cascade sets it, and this instance receives SetOptions, Close and Cancel.
        /// </summary>
        [CascadingParameter] private MudDialogInstance MudDialog { get; set; } = new();
        /// <summary>
        /// Submit changes this object in place, so the caller that passed it in sees the new entry
        /// through the same reference.
        /// </summary>
        [Parameter] public NotificationTemplateStep NotificationTemplateStep { get; set; } = null!;
        public string ParameterName { get; set; } = string.Empty;
        public string ParameterDescription { get; set; } = string.Empty;
        /// <summary>
        /// Filled by the reference capture in the content fragment, so it is null until the first
        /// render completes.
        /// </summary>
        private MudForm? form;
        /// <summary>
        /// Mirrors the form's validity through the IsValid and IsValidChanged attribute pair.
        /// </summary>
        private bool IsValid;

        [Inject] private ILocalizationService Localization { get; set; } = null!;
        [Inject] private PopupService popupService { get; set; } = null!;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers must stay constant for each call site so the renderer can diff
            // between renders; new calls need their own unique numbers.
            builder.OpenComponent<MudDialog>(0);
            builder.AddAttribute(1, "TitleContent", (RenderFragment)(titleBuilder =>
            {
                titleBuilder.OpenComponent<ContentHeader>(2);
                titleBuilder.AddAttribute(3, "HeaderText", Localization.GetString<WorkflowEditorLanguageModel>(x => x.NodeElements.NotificationTemplateStepElement.ManualParameters));
                titleBuilder.CloseComponent();
            }));
            builder.AddAttribute(4, "DialogContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.OpenComponent<MudForm>(5);
                contentBuilder.AddAttribute(6, "IsValid", IsValid);
                // Copies each validity change from the form into IsValid, which Submit checks
                // before changing the step.
                contentBuilder.AddAttribute(7, "IsValidChanged", EventCallback.Factory.Create<bool>(this, value => { IsValid = value; }));
                contentBuilder.AddAttribute(8, "ChildContent", (RenderFragment)(formBuilder =>
                {
                    formBuilder.OpenComponent<MudTextField<string>>(9);
                    formBuilder.AddAttribute(10, "Label", Localization.GetString<WorkflowEditorLanguageModel>(x => x.NodeElements.NotificationTemplateStepElement.ParameterName));
                    // With Required set, an empty name makes the form invalid, so IsValid stays
                    // false until both fields hold text.
                    formBuilder.AddAttribute(11, "Required", true);
                    formBuilder.AddAttribute(12, "Text", ParameterName);
                    formBuilder.AddAttribute(13, "TextChanged", EventCallback.Factory.Create<string>(this, value => { ParameterName = value; }));
                    formBuilder.CloseComponent();
                    formBuilder.AddMarkupContent(14, "\r\n\r\n            ");
                    formBuilder.OpenComponent<MudTextField<string>>(15);
                    formBuilder.AddAttribute(16, "Label", Localization.GetString<WorkflowEditorLanguageModel>(x => x.NodeElements.NotificationTemplateStepElement.ParameterDescription));
                    formBuilder.AddAttribute(17, "Required", true);
                    formBuilder.AddAttribute(18, "Text", ParameterDescription);
                    formBuilder.AddAttribute(19, "TextChanged", EventCallback.Factory.Create<string>(this, value => { ParameterDescription = value; }));
                    formBuilder.CloseComponent();
                }));
                // Captures the MudForm instance so Submit can ask it to validate.
                contentBuilder.AddComponentReferenceCapture(20, value => { form = (MudForm)value; });
                contentBuilder.CloseComponent();
            }));
            builder.AddAttribute(21, "DialogActions", (RenderFragment)(actionsBuilder =>
            {
                actionsBuilder.OpenComponent<MudButton>(22);
                actionsBuilder.AddAttribute(23, "Variant", Variant.Filled);
                actionsBuilder.AddAttribute(24, "Color", Color.Primary);
                actionsBuilder.AddAttribute(25, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
                actionsBuilder.AddAttribute(26, "ChildContent", (RenderFragment)(buttonBuilder =>
                {
                    buttonBuilder.AddContent(27, Localization.GetString<CoreLanguageModel>(x => x.General.Save));
                }));
                actionsBuilder.CloseComponent();
                actionsBuilder.AddMarkupContent(28, "\r\n\r\n        ");
                actionsBuilder.OpenComponent<MudButton>(29);
                actionsBuilder.AddAttribute(30, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                actionsBuilder.AddAttribute(31, "ChildContent", (RenderFragment)(buttonBuilder =>
                {
                    buttonBuilder.AddContent(32, Localization.GetString<CoreLanguageModel>(x => x.General.Cancel));
                }));
                actionsBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        protected override void OnInitialized()
        {
            var options = new DialogOptions()
            {
                CloseOnEscapeKey = false,
                BackdropClick = false,
                Position = DialogPosition.TopCenter,
                CloseButton = false,
                MaxWidth = MaxWidth.Small
            };

            // Applies the options to the surrounding dialog instance when the component first
            // initializes.
            MudDialog.SetOptions(options);
        }
        private void Submit()
        {
            // Runs the Required checks, so fields the user never touched also count as invalid;
            // the result reaches IsValid through IsValidChanged.
            form?.Validate();
            if (IsValid)
            {
                // Creates the dictionary on first use, so a step with no parameters can still take
                // one.
                if (NotificationTemplateStep.ManualParameters == null)
                {
                    NotificationTemplateStep.ManualParameters = new();
                }

                // Names are the dictionary keys; if "Name" is already present and "Name" is
                // entered again, the warning toast is shown and the step is left unchanged.
                if (!NotificationTemplateStep.ManualParameters.Keys.Contains(ParameterName))
                {
                    NotificationTemplateStep.ManualParameters.Add(ParameterName, ParameterDescription);
                    // Closes only after the entry has been added.
                    MudDialog?.Close();
                }
                else
                {
                    popupService.ShowToast(ToastType.Warning);
                }
            }
        }
        
        /// <summary>
        /// Closes the dialog as canceled without changing the step.
        /// </summary>
        private void Cancel() => MudDialog?.Cancel();
    }
}
