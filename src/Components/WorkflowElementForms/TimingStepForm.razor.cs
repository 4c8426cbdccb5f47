/*
 * Renders the editor form for a timing step and binds each input directly to a property of the
 * edited TimingStep held in Component: target step, timing source, offset, period alignment,
 * period offset, and a read-only list of parameters. The surrounding MudForm checks fields through
 * timingStepFormValidator with no delay. It passes its overall validity to ValidChanged by way of
 * SetValid. OnInitializedAsync creates that validator before the first render needs it, and
 * OnAfterRenderAsync revalidates the captured form after each render. Parameters are edited in a
 * separate dialog, opened from the parameter field's adornment, which receives the same TimingStep
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velranex.Core.Validators.Base;
using Velranex.Core.Views.Components.General;
using Velranex.Core.Views.Components.General.EnumSelect;
using Velranex.Workflow.Editor.Models.Language;
using Velranex.Workflow.Editor.Validators;
using Velranex.Workflow.Editor.Views.Components.Dialogs;
using Velranex.Workflow.Models.ModelResults;
using Velranex.Workflow.Models.WorkflowElements.Template;
using Velranex.Workflow.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Velranex.Workflow.Editor.Views.Components.WorkflowElementForms;

public class TimingStepForm : WorkflowStepFormBase<TimingStep>
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are literal constants so Blazor's diffing can match frames between
        // renders. A new frame needs its own number that keeps the order increasing through this
        // method, including inside the nested lambdas.
        builder.OpenComponent<MudForm>(0);
        builder.AddAttribute(1, "Class", "ma-0 pa-0");
        builder.AddAttribute(2, "Model", this.Component);
        // Each change in the form's overall validity goes through SetValid to the parent's
        // ValidChanged callback.
        builder.AddAttribute(3, "IsValidChanged", EventCallback.Factory.Create<bool>(this, this.SetValid));
        // A delegate is made from timingStepFormValidator here, so the field must already have
        // been set by OnInitializedAsync before the first render.
        builder.AddAttribute(4, "Validation", (Func<object, string, Task<IEnumerable<string>>>)this.timingStepFormValidator.ValidateValue);
        // With a delay of zero, validation runs right after each input change rather than after a
        // pause.
        builder.AddAttribute(5, "ValidationDelay", 0);
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(formBuilder =>
        {
            formBuilder.OpenComponent<MudPaper>(7);
            formBuilder.AddAttribute(8, "Class", "ma-2");
            formBuilder.AddAttribute(9, "Elevation", 0);
            formBuilder.AddAttribute(10, "ChildContent", (RenderFragment)(paperBuilder =>
            {
                // The shared element fields come first, and the step fields from the base form
                // come last at the bottom of the paper.
                paperBuilder.AddContent(11, this.WorkflowElementFormBaseProperties);
                paperBuilder.AddMarkupContent(12, "\r\n\r\n        ");
                paperBuilder.OpenElement(13, "div");
                paperBuilder.AddAttribute(14, "class", "my-2");
                paperBuilder.OpenComponent<MudSelect<int>>(15);
                paperBuilder.AddAttribute(16, "Label", "Target ID");
                paperBuilder.AddAttribute(17, "AnchorOrigin", Origin.BottomCenter);
                paperBuilder.AddAttribute(18, "Variant", Variant.Outlined);
                paperBuilder.AddAttribute(19, "Margin", Margin.Dense);
                // Value and ValueChanged together form a two-way binding: a selection writes
                // TargetStepId on the model directly, and the next render feeds that value back
                // in.
                paperBuilder.AddAttribute(20, "Value", this.Component.TargetStepId);
                paperBuilder.AddAttribute(21, "ValueChanged", EventCallback.Factory.Create<int>(this, value => this.Component.TargetStepId = value));
                paperBuilder.AddAttribute(22, "ChildContent", (RenderFragment)(selectBuilder =>
                {
                    if (this.Elements.Any())
                    {
                        foreach (var element in this.Elements)
                        {
                            // Only elements with an id qualify, and start, end, join and fork
                            // elements are skipped. The check compares exact runtime types, so a
                            // subclass of any of those four would still be listed.
                            if (element.ElementId.HasValue && element.GetType() != typeof(StartStep) && element.GetType() != typeof(EndStep) && element.GetType() != typeof(JoinControl) && element.GetType() != typeof(ForkControl))
                            {
                                // The step being edited is left out so it cannot target itself.
                                // If this step has no id, nothing is excluded, because every
                                // element here has one.
                                if (element.ElementId != Component.ElementId)
                                {
                                    selectBuilder.OpenComponent<MudSelectItem<int>>(23);
                                    selectBuilder.AddAttribute(24, "Value", element.ElementId.Value);
                                    selectBuilder.AddAttribute(25, "ChildContent", (RenderFragment)(itemBuilder =>
                                    {
                                        // The item label is the element's name in the chosen
                                        // language, or its first translation. When there is no
                                        // name, or it resolves to empty, the localized name of the
                                        // element's step type is shown instead.
                                        if (element.ElementName != null && !string.IsNullOrEmpty(element.ElementName?.GetLanguageOrFirst(Localization.ChoseLanguage())))
                                        {
                                            itemBuilder.AddContent(26, element.ElementName?.GetLanguageOrFirst(Localization.ChoseLanguage()));
                                        }
                                        else
                                        {
                                            // This lookup needs the element's runtime type to be a
                                            // key in StepTypesForElementTypes.
                                            itemBuilder.AddContent(27, Localization.GetEnumAsString(ViewLogic.EditorService.StepTypesForElementTypes[element.GetType()]));
                                        }
                                    }));
                                    selectBuilder.CloseComponent();
                                }
                            }
                        }
                    }
                }));
                paperBuilder.CloseComponent();
                paperBuilder.CloseElement();
                paperBuilder.AddMarkupContent(28, "\r\n\r\n        ");
                paperBuilder.OpenElement(29, "div");
                paperBuilder.AddAttribute(30, "class", "my-2");
                paperBuilder.OpenComponent<EnumSelect<TimingSource, WorkflowEditorLanguageModel>>(31);
                paperBuilder.AddAttribute(32, "Disabled", false);
                paperBuilder.AddAttribute(33, "Label", Localization.GetString((WorkflowEditorLanguageModel x) => x.NodeElements.TimingStepElement.TimingSource));
                paperBuilder.AddAttribute(34, "Variant", Variant.Outlined);
                paperBuilder.AddAttribute(35, "SelectedValue", this.Component.Source);
                // Source is a plain TimingSource, so this select always writes back a concrete
                // value, unlike the nullable periodicity select below.
                paperBuilder.AddAttribute(36, "SelectedValueChanged", EventCallback.Factory.Create<TimingSource>(this, value => this.Component.Source = value));
                paperBuilder.CloseComponent();
                paperBuilder.CloseElement();
                paperBuilder.AddMarkupContent(37, "\r\n\r\n        ");
                paperBuilder.OpenComponent<VelranexTimeSpan>(38);
                paperBuilder.AddAttribute(39, "Label", Localization.GetString((WorkflowEditorLanguageModel x) => x.NodeElements.TimingStepElement.Offset));
                paperBuilder.AddAttribute(40, "Value", this.Component.Offset);
                // The chosen TimeSpan is written straight onto the model's Offset.
                paperBuilder.AddAttribute(41, "ValueChanged", EventCallback.Factory.Create<TimeSpan>(this, value => this.Component.Offset = value));
                paperBuilder.CloseComponent();
                paperBuilder.AddMarkupContent(42, "\r\n\r\n        ");
                paperBuilder.OpenComponent<NullableEnumSelect<Periodicity, WorkflowEditorLanguageModel>>(43);
                paperBuilder.AddAttribute(44, "Disabled", false);
                paperBuilder.AddAttribute(45, "Label", Localization.GetString((WorkflowEditorLanguageModel x) => x.NodeElements.TimingStepElement.Periodicity));
                paperBuilder.AddAttribute(46, "Variant", Variant.Outlined);
                paperBuilder.AddAttribute(47, "Class", "my-3");
                // AlignToPeriodStart is a nullable Periodicity, so this select both shows and
                // writes back null as a distinct state.
                paperBuilder.AddAttribute(48, "SelectedValue", this.Component.AlignToPeriodStart);
                paperBuilder.AddAttribute(49, "SelectedValueChanged", EventCallback.Factory.Create<Periodicity?>(this, value => this.Component.AlignToPeriodStart = value));
                paperBuilder.CloseComponent();
                paperBuilder.AddMarkupContent(50, "\r\n\r\n        ");
                paperBuilder.OpenComponent<VelranexTimeSpan>(51);
                paperBuilder.AddAttribute(52, "Label", Localization.GetString((WorkflowEditorLanguageModel x) => x.NodeElements.TimingStepElement.PeriodOffset));
                paperBuilder.AddAttribute(53, "Value", this.Component.PeriodOffset);
                // PeriodOffset is edited the same way as Offset, through a direct write on the
                // model.
                paperBuilder.AddAttribute(54, "ValueChanged", EventCallback.Factory.Create<TimeSpan>(this, value => this.Component.PeriodOffset = value));
                paperBuilder.CloseComponent();
                paperBuilder.AddMarkupContent(55, "\r\n\r\n        ");
                paperBuilder.OpenComponent<MudField>(56);
                paperBuilder.AddAttribute(57, "Label", Localization.GetString((WorkflowEditorLanguageModel x) => x.NodeElements.TimingStepElement.Parameters));
                paperBuilder.AddAttribute(58, "Variant", Variant.Outlined);
                paperBuilder.AddAttribute(59, "AdornmentIcon", @"<path d=""M0 0h24v24H0z"" fill=""none""/><path d=""M12 4.5C7 4.5 2.73 7.61 1 12c1.73 4.39 6 7.5 11 7.5s9.27-3.11 11-7.5c-1.73-4.39-6-7.5-11-7.5zM12 17c-2.76 0-5-2.24-5-5s2.24-5 5-5 5 2.24 5 5-2.24 5-5 5zm0-8c-1.66 0-3 1.34-3 3s1.34 3 3 3 3-1.34 3-3-1.34-3-3-3z""/>");
                paperBuilder.AddAttribute(60, "Adornment", Adornment.End);
                // Clicking the adornment opens the parameters dialog. The list rendered below only
                // displays values and cannot be edited in place.
                paperBuilder.AddAttribute(61, "OnAdornmentClick", EventCallback.Factory.Create<MouseEventArgs>(this, this.EditParameterAsync));
                paperBuilder.AddAttribute(62, "ChildContent", (RenderFragment)(fieldBuilder =>
                {
                    // A null or empty Parameters dictionary shows the localized AddNewParameter
                    // prompt instead of an empty field.
                    if (this.Component.Parameters != null && this.Component.Parameters.Count > 0)
                    {
                        // One nested read-only field is rendered per key, labelled with the key
                        // and showing the value's ToString text.
                        foreach (var param in this.Component.Parameters.Keys)
                        {
                            fieldBuilder.OpenComponent<MudField>(63);
                            fieldBuilder.AddAttribute(64, "Class", "py-2");
                            fieldBuilder.AddAttribute(65, "Variant", Variant.Outlined);
                            fieldBuilder.AddAttribute(66, "Label", param);
                            fieldBuilder.AddAttribute(67, "AdornmentColor", Color.Primary);
                            fieldBuilder.AddAttribute(68, "Margin", Margin.Dense);
                            fieldBuilder.AddAttribute(69, "ChildContent", (RenderFragment)(textBuilder =>
                            {
                                textBuilder.AddContent(70, this.Component.Parameters[param].ToString());
                            }));
                            fieldBuilder.CloseComponent();
                        }
                    }
                    else
                    {
                        fieldBuilder.OpenComponent<MudText>(71);
                        fieldBuilder.AddAttribute(72, "ChildContent", (RenderFragment)(textBuilder =>
                        {
                            textBuilder.AddContent(73, Localization.GetString((WorkflowEditorLanguageModel x) => x.NodeElements.TimingStepElement.AddNewParameter));
                        }));
                        fieldBuilder.CloseComponent();
                    }
                }));
                paperBuilder.CloseComponent();
                paperBuilder.AddMarkupContent(74, "\r\n\r\n        ");
                paperBuilder.AddContent(75, this.WorkflowStepFormBaseProperties);
            }));
            formBuilder.CloseComponent();
        }));
        // The reference is captured only once the form has been built, which is why validation is
        // triggered from OnAfterRenderAsync and not during initialization.
        builder.AddComponentReferenceCapture(76, value => this.Form = (MudForm)value);
        builder.CloseComponent();
    }


    /// <summary>
    /// Validation runs after every render, not just the first, so field errors refresh whenever the
    /// model changes and the form redraws.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (this.Form != null)
        {
            await this.Form.Validate();
        }
        
        base.OnAfterRender(firstRender);

    }

    protected override async Task OnInitializedAsync()
    {
        // The validator is created before awaiting the base, so it exists by the time
        // BuildRenderTree turns ValidateValue into a delegate.
        this.timingStepFormValidator = new(this.Localization);
        await base.OnInitializedAsync();
    }

    private async Task EditParameterAsync()
    {
        // The dialog gets the edited TimingStep itself under the key TimingStep, so changes made
        // there act on the same model this form renders.
        Dictionary<string, object> parameters = new Dictionary<string, object>() { ["TimingStep"] = this.Component };
        await this.PopupService.ShowDialog<TimingStepParametersDialog>(null, parameters);
    }

    /// <summary>
    /// Relays the form's validity unchanged to the parent.
    /// </summary>
    protected async Task SetValid(bool valid)
    {
        await this.ValidChanged.InvokeAsync(valid);
    }

    /// <summary>
    /// Created per component instance in OnInitializedAsync with the current localization.
    /// </summary>
    TimingStepFormValidator<TimingStep>? timingStepFormValidator;
    /// <summary>
    /// Set by the reference capture in BuildRenderTree, and null until the form has rendered once.
    /// </summary>
    MudForm? Form;
}
