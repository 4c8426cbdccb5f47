using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velranex.Core.Validators.Base;
using Velranex.Workflow.Editor.Validators;
using Velranex.Workflow.Editor.Views.Components.Dialogs;
using Velranex.Workflow.Models.ModelResults;
using Velranex.Workflow.Models.WorkflowElements.Template;
using Velranex.Workflow.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Velranex.Workflow.Editor.Views.Components.WorkflowElementForms;

/// <summary>
/// Form for a timing step: the target step, the time source, the offset, period alignment, the
/// period offset and the parameters. It is shown between the shared element fields and the shared
/// step fields.
/// </summary>
public class TimingStepForm : WorkflowStepFormBase<TimingStep>
{
    /// <summary>
    /// Sequence numbers must stay fixed per call site so the renderer can diff between renders.
    /// Each loop reuses its own numbers for every item.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<MudForm>(0);
        __builder.AddAttribute(1, "Class", "ma-0 pa-0");
        // The edited step is the form model, so the validator gets this step as the object passed
        // to ValidateValue.
        __builder.AddAttribute(2, "Model", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<object>(this.Component));
        __builder.AddAttribute(3, "IsValidChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<bool>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<bool>(this, this.SetValid)));
        // The validator is created in OnInitializedAsync, which runs before the first render reads
        // this field.
        __builder.AddAttribute(4, "Validation", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<object>((Func<object, string, Task<IEnumerable<string>>>)this.timingStepFormValidator.ValidateValue));
        // A delay of zero makes validation run as soon as a value changes, so validity is reported
        // without a pause.
        __builder.AddAttribute(5, "ValidationDelay", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(0));
        __builder.AddAttribute(6, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder2 =>
        {
            __builder2.OpenComponent<MudPaper>(7);
            __builder2.AddAttribute(8, "Class", "ma-2");
            __builder2.AddAttribute(9, "Elevation", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(0));
            __builder2.AddAttribute(10, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder3 =>
            {
                __builder3.AddContent(11, this.WorkflowElementFormBaseProperties);
                __builder3.AddMarkupContent(12, "\r\n\r\n        ");
                __builder3.OpenElement(13, "div");
                __builder3.AddAttribute(14, "class", "my-2");
                __builder3.OpenComponent<MudSelect<int>>(15);
                __builder3.AddAttribute(16, "Label", "Target ID");
                __builder3.AddAttribute(17, "AnchorOrigin", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Origin>(MudBlazor.Origin.BottomCenter));
                __builder3.AddAttribute(18, "Variant", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Variant>(MudBlazor.Variant.Outlined));
                __builder3.AddAttribute(19, "Margin", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Margin>(MudBlazor.Margin.Dense));
                __builder3.AddAttribute(20, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(this.Component.TargetStepId));
                __builder3.AddAttribute(21, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<int>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<int>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => this.Component.TargetStepId = __value, this.Component.TargetStepId))));
                __builder3.AddAttribute(22, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder4 =>
                {
                    // Options for the target. The list stays empty when there are no elements.
                    if (this.Elements.Any())
                    {
                        foreach (var element in this.Elements)
                        {
                            // Only elements with an id can be targets. Start, end, join and fork
                            // elements are never offered.
                            if (element.ElementId.HasValue && element.GetType() != typeof(StartStep) && element.GetType() != typeof(EndStep) && element.GetType() != typeof(JoinControl) && element.GetType() != typeof(ForkControl))
                            {
                                int? elementId = element.ElementId;
                                // The step being edited is left out so it cannot target itself.
                                int? elementId2 = (Component as WorkflowElement).ElementId;
                                // This comparison matches only when both ids hold the same value.
                                // If this step has no id, nothing is excluded, because every
                                // element here has one.
                                if (!(elementId.GetValueOrDefault() == elementId2.GetValueOrDefault() & elementId.HasValue == elementId2.HasValue))
                                {
                                    __builder4.OpenComponent<MudSelectItem<int>>(23);
                                    // HasValue was checked above, so Value is present here.
                                    __builder4.AddAttribute(24, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(element.ElementId.Value));
                                    __builder4.AddAttribute(25, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder5 =>
                                    {
                                        // The localized name is used when it is not empty.
                                        // Otherwise the label falls back to the step type's name.
                                        if (element.ElementName != null && !string.IsNullOrEmpty(element.ElementName?.GetLanguageOrFirst(Localization.ChoseLanguage())))
                                        {
                                            __builder5.AddContent(26, element.ElementName?.GetLanguageOrFirst(Localization.ChoseLanguage()));
                                        }
                                        else
                                        {
                                            // StepTypesForElementTypes needs an entry for every
                                            // element type that reaches this point.
                                            __builder5.AddContent(27, Localization.GetEnumAsString(ViewLogic.EditorService.StepTypesForElementTypes[element.GetType()]));
                                        }
                                    }));
                                    __builder4.CloseComponent();
                                }
                            }
                        }
                    }
                }));
                __builder3.CloseComponent();
                __builder3.CloseElement();
                __builder3.AddMarkupContent(28, "\r\n\r\n        ");
                __builder3.OpenElement(29, "div");
                __builder3.AddAttribute(30, "class", "my-2");
                __builder3.OpenComponent<Velranex.Core.Views.Components.General.EnumSelect.EnumSelect<TimingSource, Velranex.Workflow.Editor.Models.Language.WorkflowEditorLanguageModel>>(31);
                __builder3.AddAttribute(32, "Disabled", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(false));
                __builder3.AddAttribute(33, "Label", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Localization.GetString((Velranex.Workflow.Editor.Models.Language.WorkflowEditorLanguageModel x) => x.NodeElements.TimingStepElement.TimingSource)));
                __builder3.AddAttribute(34, "Variant", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Variant>(MudBlazor.Variant.Outlined));
                // Source always holds a value, so the plain enum select is used.
                __builder3.AddAttribute(35, "SelectedValue", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<TimingSource>(this.Component.Source));
                __builder3.AddAttribute(36, "SelectedValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<TimingSource>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<TimingSource>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => this.Component.Source = __value, this.Component.Source))));
                __builder3.CloseComponent();
                __builder3.CloseElement();
                __builder3.AddMarkupContent(37, "\r\n\r\n        ");
                __builder3.OpenComponent<Velranex.Core.Views.Components.General.VelranexTimeSpan>(38);
                __builder3.AddAttribute(39, "Label", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Localization.GetString((Velranex.Workflow.Editor.Models.Language.WorkflowEditorLanguageModel x) => x.NodeElements.TimingStepElement.Offset)));
                __builder3.AddAttribute(40, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<TimeSpan>(this.Component.Offset));
                __builder3.AddAttribute(41, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<TimeSpan>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<TimeSpan>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => this.Component.Offset = __value, this.Component.Offset))));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(42, "\r\n\r\n        ");
                __builder3.OpenComponent<Velranex.Core.Views.Components.General.EnumSelect.NullableEnumSelect<Periodicity, Velranex.Workflow.Editor.Models.Language.WorkflowEditorLanguageModel>>(43);
                __builder3.AddAttribute(44, "Disabled", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(false));
                __builder3.AddAttribute(45, "Label", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Localization.GetString((Velranex.Workflow.Editor.Models.Language.WorkflowEditorLanguageModel x) => x.NodeElements.TimingStepElement.Periodicity)));
                __builder3.AddAttribute(46, "Variant", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Variant>(MudBlazor.Variant.Outlined));
                __builder3.AddAttribute(47, "Class", "my-3");
                // AlignToPeriodStart is nullable, so this select also accepts no value.
                __builder3.AddAttribute(48, "SelectedValue", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Periodicity?>(this.Component.AlignToPeriodStart));
                __builder3.AddAttribute(49, "SelectedValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Periodicity?>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Periodicity?>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => this.Component.AlignToPeriodStart = __value, this.Component.AlignToPeriodStart))));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(50, "\r\n\r\n        ");
                __builder3.OpenComponent<Velranex.Core.Views.Components.General.VelranexTimeSpan>(51);
                __builder3.AddAttribute(52, "Label", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Localization.GetString((Velranex.Workflow.Editor.Models.Language.WorkflowEditorLanguageModel x) => x.NodeElements.TimingStepElement.PeriodOffset)));
                __builder3.AddAttribute(53, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<TimeSpan>(this.Component.PeriodOffset));
                __builder3.AddAttribute(54, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<TimeSpan>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<TimeSpan>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => this.Component.PeriodOffset = __value, this.Component.PeriodOffset))));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(55, "\r\n\r\n        ");
                __builder3.OpenComponent<MudField>(56);
                __builder3.AddAttribute(57, "Label", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Localization.GetString((Velranex.Workflow.Editor.Models.Language.WorkflowEditorLanguageModel x) => x.NodeElements.TimingStepElement.Parameters)));
                __builder3.AddAttribute(58, "Variant", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Variant>(MudBlazor.Variant.Outlined));
                __builder3.AddAttribute(59, "AdornmentIcon", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>((@"<path d=""M0 0h24v24H0z"" fill=""none""/><path d=""M12 4.5C7 4.5 2.73 7.61 1 12c1.73 4.39 6 7.5 11 7.5s9.27-3.11 11-7.5c-1.73-4.39-6-7.5-11-7.5zM12 17c-2.76 0-5-2.24-5-5s2.24-5 5-5 5 2.24 5 5-2.24 5-5 5zm0-8c-1.66 0-3 1.34-3 3s1.34 3 3 3 3-1.34 3-3-1.34-3-3-3z""/>")));
                __builder3.AddAttribute(60, "Adornment", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Adornment>(MudBlazor.Adornment.End));
                // The adornment opens the parameter dialog. The field below only displays the
                // entries and cannot edit them.
                __builder3.AddAttribute(61, "OnAdornmentClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<MouseEventArgs>(this, this.EditParameterAsync)));
                __builder3.AddAttribute(62, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder4 =>
                {
                    // A null or empty parameter collection shows a prompt to add parameters
                    // instead of an empty field.
                    if (this.Component.Parameters != null && this.Component.Parameters.Count > 0)
                    {
                        // There is one read-only field per key. The label is the key and the
                        // content is the value's text.
                        foreach (var param in this.Component.Parameters.Keys)
                        {
                            __builder4.OpenComponent<MudField>(63);
                            __builder4.AddAttribute(64, "Class", "py-2");
                            __builder4.AddAttribute(65, "Variant", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Variant>(MudBlazor.Variant.Outlined));
                            __builder4.AddAttribute(66, "Label", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(param));
                            __builder4.AddAttribute(67, "AdornmentColor", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Color>(MudBlazor.Color.Primary));
                            __builder4.AddAttribute(68, "Margin", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Margin>(MudBlazor.Margin.Dense));
                            __builder4.AddAttribute(69, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder5 =>
                            {
                                __builder5.AddContent(70, this.Component.Parameters[param].ToString());
                            }));
                            __builder4.CloseComponent();
                        }
                    }
                    else
                    {
                        __builder4.OpenComponent<MudText>(71);
                        __builder4.AddAttribute(72, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder5 =>
                        {
                            __builder5.AddContent(73, Localization.GetString((Velranex.Workflow.Editor.Models.Language.WorkflowEditorLanguageModel x) => x.NodeElements.TimingStepElement.AddNewParameter));
                        }));
                        __builder4.CloseComponent();
                    }
                }));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(74, "\r\n\r\n        ");
                // The shared step fields come last, after the timing-specific fields.
                __builder3.AddContent(75, this.WorkflowStepFormBaseProperties);
            }));
            __builder2.CloseComponent();
        }));
        // The captured form reference lets OnAfterRenderAsync run validation after rendering.
        __builder.AddComponentReferenceCapture(76, __value => this.Form = (MudForm)__value);
        __builder.CloseComponent();
    }


    /// <summary>
    /// Validation runs after every render, not just the first one, so the parent always gets the
    /// current validity through SetValid.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // The reference is set during rendering, so the check guards any call that comes before
        // the capture.
        if (this.Form != null)
        {
            await this.Form.Validate();
        }
        
        base.OnAfterRender(firstRender);

    }

    protected override async Task OnInitializedAsync()
    {
        // The validator needs the localization service. It is built before base initialization so
        // it exists before the first render.
        this.timingStepFormValidator = new(this.Localization);
        await base.OnInitializedAsync();
    }

    private async Task EditParameterAsync()
    {
        // The dialog gets this step object under the key "TimingStep" and edits the parameters on
        // that step.
        Dictionary<string, object> parameters = new Dictionary<string, object>() { ["TimingStep"] = this.Component };
        await this.PopupService.ShowDialog<TimingStepParametersDialog>(null, parameters);
    }

    /// <summary>
    /// Passes the form's validity on to the parent through ValidChanged.
    /// </summary>
    protected async Task SetValid(bool valid)
    {
        await this.ValidChanged.InvokeAsync(valid);
    }

    TimingStepFormValidator<TimingStep>? timingStepFormValidator;
    MudForm? Form;
}
