/*
 * Shows an editor form for a notification template step, built by hand as a MudForm render tree
 * whose fields write their values straight into Component. OnInitializedAsync creates the
 * validator, loads the model plugins and the dialog form-field plugins, and fills plugin data for
 * a step that already has a template id. The validator is created before the first await, so it
 * exists when the first render reads its ValidateValue. Each render ends with a full form
 * validation, and the result reaches the parent through IsValidChanged, SetValid and ValidChanged.
 */
using System.Runtime.CompilerServices;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Velranex.Core.Interfaces.Plugin;
using Velranex.Core.Models.General.Popup;
using Velranex.Core.Views.Plugin;
using Velranex.Core.Views.ViewLogic;
using Velranex.Workflow.Editor.Models.Language;
using Velranex.Workflow.Editor.Validators;
using Velranex.Workflow.Editor.Views.Components.Dialogs;
using Velranex.Workflow.Models.WorkflowElements.Template;

namespace Velranex.Workflow.Editor.Views.Components.WorkflowElementForms;

public class NotificationTemplateStepForm : WorkflowStepFormBase<NotificationTemplateStep>
{
    [Inject] private IModelPluginContainer modelPluginContainer { get; set; }
    [Inject] private PopupService popupService { get; set; }

    /// <summary>
    /// Stays null until OnInitializedAsync queries it, which is why RefreshNotificationTemplate
    /// checks for null before looping.
    /// </summary>
    private IReadOnlyList<IModelPlugin<NotificationTemplateStep>> modelPlugins;
    /// <summary>
    /// Starts as an empty list so the Count check in BuildRenderTree works before initialization.
    /// While it is empty, the plain numeric template id field is shown.
    /// </summary>
    private IReadOnlyList<UIDialogFormFieldPluginBase<NotificationTemplateStep>> dataPlugins = new List<UIDialogFormFieldPluginBase<NotificationTemplateStep>>();
    private NotificationTemplateStepValidator<NotificationTemplateStep> notificationTemplateStepValidator;
    /// <summary>
    /// Set by the reference capture at the end of BuildRenderTree, so it is null until the first
    /// render has finished.
    /// </summary>
    private MudBlazor.MudForm Form;

    /// <summary>
    /// Sequence numbers are fixed per source position, and Blazor diffs on them. Items emitted
    /// inside a loop reuse one number per iteration, and any new element needs its own unused
    /// number.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudForm>(0);
        builder.AddAttribute(1, "Class", "ma-0 pa-0");
        builder.AddAttribute(2, "Model", Component);
        builder.AddAttribute(3, "IsValidChanged", EventCallback.Factory.Create<bool>(this, SetValid));
        // MudForm calls this delegate for each field with the model and the property name. With
        // ValidationDelay 0, messages update on every change without waiting.
        builder.AddAttribute(4, "Validation", (Func<object, string, Task<IEnumerable<string>>>)notificationTemplateStepValidator.ValidateValue);
        builder.AddAttribute(5, "ValidationDelay", 0);
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(formBuilder =>
        {
            formBuilder.OpenComponent<MudPaper>(7);
            formBuilder.AddAttribute(8, "Class", "ma-2");
            formBuilder.AddAttribute(9, "Elevation", 0);
            formBuilder.AddAttribute(10, "ChildContent", (RenderFragment)(paperBuilder =>
            {
                // The base class fragment renders the shared element fields first, and
                // WorkflowStepFormBaseProperties closes the form at the end.
                paperBuilder.AddContent(11, WorkflowElementFormBaseProperties);

                paperBuilder.OpenElement(12, "div");
                paperBuilder.AddAttribute(13, "class", "my-2");
                paperBuilder.OpenComponent<MudSelect<string>>(14);
                paperBuilder.AddAttribute(15, "Class", "py-2");
                paperBuilder.AddAttribute(16, "Label", Localization.GetString<WorkflowEditorLanguageModel>(x => x.NodeElements.NotificationTemplateStepElement.TargetRole));
                // The target role is required, while the subject role select below is optional and
                // clearable, so clearing it sets SubjectRole through ValueChanged.
                paperBuilder.AddAttribute(17, "Required", true);
                paperBuilder.AddAttribute(18, "Variant", Variant.Outlined);
                paperBuilder.AddAttribute(19, "Margin", Margin.Dense);
                paperBuilder.AddAttribute(20, "Value", Component.TargetRole);
                paperBuilder.AddAttribute(21, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Component.TargetRole = value));
                paperBuilder.AddAttribute(22, "ChildContent", (RenderFragment)(selectBuilder =>
                {
                    // When ParticipantRoles is null, the select renders with no items, so the user
                    // cannot choose any role.
                    if (ParticipantRoles != null)
                    {
                        foreach (var role in ParticipantRoles)
                        {
                            selectBuilder.OpenComponent<MudSelectItem<string>>(23);
                            selectBuilder.AddAttribute(24, "Value", role);
                            selectBuilder.AddAttribute(25, "ChildContent", (RenderFragment)(itemBuilder => itemBuilder.AddContent(26, role)));
                            selectBuilder.CloseComponent();
                        }
                    }
                }));
                paperBuilder.CloseComponent();
                paperBuilder.CloseElement();

                paperBuilder.OpenElement(27, "div");
                paperBuilder.AddAttribute(28, "class", "my-2");
                paperBuilder.OpenComponent<MudSelect<string>>(29);
                paperBuilder.AddAttribute(30, "Class", "py-2");
                paperBuilder.AddAttribute(31, "Label", Localization.GetString<WorkflowEditorLanguageModel>(x => x.NodeElements.NotificationTemplateStepElement.SubjectRole));
                paperBuilder.AddAttribute(32, "Variant", Variant.Outlined);
                paperBuilder.AddAttribute(33, "Margin", Margin.Dense);
                paperBuilder.AddAttribute(34, "Clearable", true);
                paperBuilder.AddAttribute(35, "Value", Component.SubjectRole);
                paperBuilder.AddAttribute(36, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Component.SubjectRole = value));
                paperBuilder.AddAttribute(37, "ChildContent", (RenderFragment)(selectBuilder =>
                {
                    if (ParticipantRoles != null)
                    {
                        foreach (var role in ParticipantRoles)
                        {
                            selectBuilder.OpenComponent<MudSelectItem<string>>(38);
                            selectBuilder.AddAttribute(39, "Value", role);
                            selectBuilder.AddAttribute(40, "ChildContent", (RenderFragment)(itemBuilder => itemBuilder.AddContent(41, role)));
                            selectBuilder.CloseComponent();
                        }
                    }
                }));
                paperBuilder.CloseComponent();
                paperBuilder.CloseElement();

                // With no data plugins the template id is typed as a number. With two plugins, for
                // example, each one renders its own field instead, and the numeric field is not
                // shown.
                if (dataPlugins.Count == 0)
                {
                    paperBuilder.OpenComponent<MudNumericField<int>>(42);
                    paperBuilder.AddAttribute(43, "Class", "py-2");
                    paperBuilder.AddAttribute(44, "Label", Localization.GetString<WorkflowEditorLanguageModel>(x => x.NodeElements.NotificationTemplateStepElement.TemplateId));
                    paperBuilder.AddAttribute(45, "Required", true);
                    paperBuilder.AddAttribute(46, "Margin", Margin.Dense);
                    paperBuilder.AddAttribute(47, "Variant", Variant.Outlined);
                    paperBuilder.AddAttribute(48, "HideSpinButtons", true);
                    paperBuilder.AddAttribute(49, "Value", Component.TemplateId);
                    paperBuilder.AddAttribute(50, "ValueChanged", EventCallback.Factory.Create<int>(this, value => Component.TemplateId = value));
                    paperBuilder.CloseComponent();
                }
                else
                {
                    foreach (var dataPlugin in dataPlugins)
                    {
                        // Reassigned on every render so that each plugin can ask this form to
                        // reload plugin data into the step after its field changes.
                        dataPlugin.RefreshData = EventCallback.Factory.Create<NotificationTemplateStep>(this, RefreshNotificationTemplate);
                        paperBuilder.AddContent(51, dataPlugin.FormFieldRenderer((Component, false)));
                    }
                }

                paperBuilder.OpenComponent<MudField>(52);
                paperBuilder.AddAttribute(53, "Class", "py-2");
                paperBuilder.AddAttribute(54, "Label", Localization.GetString<WorkflowEditorLanguageModel>(x => x.NodeElements.NotificationTemplateStepElement.ManualParameters));
                paperBuilder.AddAttribute(55, "Variant", Variant.Outlined);
                paperBuilder.AddAttribute(56, "ChildContent", (RenderFragment)(fieldBuilder =>
                {
                    // A null or empty dictionary skips the list, and only the add prompt below is
                    // shown.
                    if (Component.ManualParameters != null && Component.ManualParameters.Count > 0)
                    {
                        foreach (var param in Component.ManualParameters.Keys)
                        {
                            fieldBuilder.OpenComponent<MudField>(57);
                            fieldBuilder.AddAttribute(58, "Class", "py-2");
                            fieldBuilder.AddAttribute(59, "Variant", Variant.Outlined);
                            // The field shows the dictionary value as its label and the key as its
                            // content. The delete icon removes the entry by that key.
                            fieldBuilder.AddAttribute(60, "Label", Component.ManualParameters[param].ToString());
                            fieldBuilder.AddAttribute(61, "Adornment", Adornment.End);
                            fieldBuilder.AddAttribute(62, "AdornmentIcon", Icons.Material.Filled.Delete);
                            fieldBuilder.AddAttribute(63, "AdornmentColor", Color.Primary);
                            fieldBuilder.AddAttribute(64, "Margin", Margin.Dense);
                            // The foreach variable is captured fresh on each iteration, so each
                            // delete button removes its own key and not the last one in the loop.
                            fieldBuilder.AddAttribute(65, "OnAdornmentClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RemoveManualParameterAsync(param)));
                            fieldBuilder.AddAttribute(66, "ChildContent", (RenderFragment)(paramBuilder => paramBuilder.AddContent(67, param)));
                            fieldBuilder.CloseComponent();
                        }
                    }

                    // The add prompt is rendered whether or not any parameters exist.
                    fieldBuilder.OpenComponent<MudText>(68);
                    fieldBuilder.AddAttribute(69, "Align", Align.Center);
                    fieldBuilder.AddAttribute(70, "Class", "rounded-lg border-2 border-dashed mud-border-lines-default pa-0 ma-0");
                    fieldBuilder.AddAttribute(71, "ChildContent", (RenderFragment)(textBuilder =>
                    {
                        textBuilder.AddContent(72, Localization.GetString<WorkflowEditorLanguageModel>(x => x.NodeElements.NotificationTemplateStepElement.AddManualParameters));
                        textBuilder.OpenComponent<MudIconButton>(73);
                        textBuilder.AddAttribute(74, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddManualParameterAsync));
                        textBuilder.AddAttribute(75, "Icon", Icons.Material.Filled.Add);
                        textBuilder.CloseComponent();
                    }));
                    fieldBuilder.CloseComponent();
                }));
                paperBuilder.CloseComponent();

                paperBuilder.AddContent(76, WorkflowStepFormBaseProperties);
            }));
            formBuilder.CloseComponent();
        }));
        // Stores the rendered MudForm instance so that OnAfterRenderAsync can trigger validation
        // on it.
        builder.AddComponentReferenceCapture(77, value => Form = (MudForm)value);
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        notificationTemplateStepValidator = new NotificationTemplateStepValidator<NotificationTemplateStep>(Localization);
        
        modelPlugins = modelPluginContainer.QueryModelPlugin<NotificationTemplateStep>();
        dataPlugins = UIPluginContainer.QueryUIPlugin<NotificationTemplateStep, UIDialogFormFieldPluginBase<NotificationTemplateStep>>() ?? new List<UIDialogFormFieldPluginBase<NotificationTemplateStep>>();
        // A TemplateId of 0 counts as no template chosen, so plugin data is loaded only for a step
        // that already names one.
        if (Component.TemplateId != 0)
        {
            await RefreshNotificationTemplate(Component);
        }
        await base.OnInitializedAsync();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // This runs after every render, not only the first, so the validity sent through SetValid
        // follows the latest edits.
        if (Form is not null)
        {
            await Form.Validate();
        }
        base.OnAfterRender(firstRender);
    }

    private async Task AddManualParameterAsync()
    {
        // The dialog receives this same step instance as a parameter named
        // NotificationTemplateStep. The dialog result is not read here.
        var parameters = new Dictionary<string, object> { { nameof(NotificationTemplateStep), Component } };
        await popupService.ShowDialog<ManualParametersDialog>(null, parameters);
    }

    private async Task RemoveManualParameterAsync(string role)
    {
        // Only an explicit Cancel stops the removal. Any other dialog result goes on to delete the
        // entry.
        var result = await popupService.ShowMessageDialog(DialogType.RemoveConfirm);
        if (result == PopupDialogResult.Cancel)
        {
            return;
        }

        // A missing dictionary or a key that is no longer present makes this a no-op instead of an
        // error. The role argument is the parameter key shown in the field.
        if (Component.ManualParameters != null
            && Component.ManualParameters.ContainsKey(role))
        {
            Component.ManualParameters.Remove(role);
        }
    }
    
    /// <summary>
    /// Runs the model plugins in turn, each given the step wrapped in a one-element list, so every
    /// plugin can add its data to the same instance.
    /// </summary>
    private async Task RefreshNotificationTemplate(NotificationTemplateStep notificationTemplateStep)
    {
        if (modelPlugins is not null)
        {
            foreach (var modelPlugin in modelPlugins)
            {
                await modelPlugin.AddPluginDataToModel(new List<NotificationTemplateStep> { notificationTemplateStep });
            }
        }
    }
    
    /// <summary>
    /// Forwards the form's validity flag to the parent through the ValidChanged callback.
    /// </summary>
    protected async Task SetValid(bool valid)
    {
        await ValidChanged.InvokeAsync(valid);
    }
    
}
