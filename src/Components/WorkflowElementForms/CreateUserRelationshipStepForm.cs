/*
 * Renders the editing form for a step that creates a user relationship. The form binds a MudForm
 * to the step model and shows the shared element and step fields, then a numeric type id, then two
 * role pickers filled from ParticipantRoles, then a text block. The step validator is built in
 * OnInitializedAsync before the first render uses it. After each render the captured form is
 * validated again, and its validity is forwarded to the parent through SetValid.
 */
namespace Velranex.Workflow.Editor.Views.Components.WorkflowElementForms
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Velranex.Core.Validators.Base;
    using Velranex.Workflow.Editor.Models.Language;
    using Velranex.Workflow.Editor.Validators;
    using Velranex.Workflow.Models.Language;
    using Velranex.Workflow.Models.WorkflowElements.Template;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using MudBlazor;

    public class CreateUserRelationshipStepForm
        : WorkflowStepFormBase<CreateUserRelationshipStep>
    {
        /// <summary>
        /// Constructed with the component's Localization in OnInitializedAsync. Its ValidateValue
        /// becomes the form-level validation delegate in BuildRenderTree, so the order of
        /// initialization before rendering matters.
        /// </summary>
        private CreateUserRelationshipStepValidator<CreateUserRelationshipStep> createUserRelationshipStepValidator;
        /// <summary>
        /// Holds the MudForm instance captured during rendering. It is null before the first render
        /// finishes, so OnAfterRenderAsync guards against that.
        /// </summary>
        private MudForm Form;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudForm>(0);
            builder.AddAttribute(1, nameof(MudForm.Class), "ma-0 pa-0");
            builder.AddAttribute(2, nameof(MudForm.Model), Component);
            // Validity changes raised by the form go to SetValid, which passes them on through
            // ValidChanged.
            builder.AddAttribute(3, nameof(MudForm.IsValidChanged), EventCallback.Factory.Create<bool>(this, SetValid));
            builder.AddAttribute(4, nameof(MudForm.Validation), (Func<object, string, Task<IEnumerable<string>>>)createUserRelationshipStepValidator.ValidateValue);
            // With a delay of zero, validation runs as soon as any bound value changes.
            builder.AddAttribute(5, nameof(MudForm.ValidationDelay), 0);
            builder.AddAttribute(6, nameof(MudForm.ChildContent), (RenderFragment)(formBuilder =>
            {
                formBuilder.OpenComponent<MudPaper>(7);
                formBuilder.AddAttribute(8, nameof(MudPaper.Class), "ma-2");
                formBuilder.AddAttribute(9, nameof(MudPaper.Elevation), 0);
                formBuilder.AddAttribute(10, nameof(MudPaper.ChildContent), (RenderFragment)(paperBuilder =>
                {
                    // The shared element fields come first and the shared step fields (delay and
                    // weight) follow; each is its own region, so its internal sequence numbers
                    // stay separate from this tree.
                    paperBuilder.AddContent(11, WorkflowElementFormBaseProperties);
                    paperBuilder.AddMarkupContent(12, "\r\n\r\n        ");
                    paperBuilder.AddContent(13, WorkflowStepFormBaseProperties);
                    paperBuilder.AddMarkupContent(14, "\r\n\r\n        ");

                    // This field does not set Immediate, so its value is committed when the field
                    // loses focus or Enter is pressed, not on each keystroke.
                    paperBuilder.OpenComponent<MudNumericField<int>>(15);
                    paperBuilder.AddAttribute(16, nameof(MudNumericField<int>.Required), true);
                    paperBuilder.AddAttribute(17, nameof(MudNumericField<int>.Min), 0);
                    paperBuilder.AddAttribute(18, nameof(MudNumericField<int>.Variant), Variant.Outlined);
                    paperBuilder.AddAttribute(19, nameof(MudNumericField<int>.Class), "my-3");
                    paperBuilder.AddAttribute(20, nameof(MudNumericField<int>.Margin), Margin.Dense);
                    paperBuilder.AddAttribute(21, nameof(MudNumericField<int>.Label), "TODO: Type Id");
                    paperBuilder.AddAttribute(22, nameof(MudNumericField<int>.Value), Component.TypeId);
                    // Stores the entered number directly on the model's TypeId; the callback's
                    // receiver is this component, so it re-renders afterwards.
                    paperBuilder.AddAttribute(23, nameof(MudNumericField<int>.ValueChanged), EventCallback.Factory.Create<int>(this, value => { Component.TypeId = value; }));
                    paperBuilder.CloseComponent();

                    paperBuilder.AddMarkupContent(24, "\r\n\r\n        ");

                    // The div only wraps the select to give it vertical spacing through the my-2
                    // class.
                    paperBuilder.OpenElement(25, "div");
                    paperBuilder.AddAttribute(26, "class", "my-2");
                    paperBuilder.OpenComponent<MudSelect<string>>(27);
                    paperBuilder.AddAttribute(28, nameof(MudSelect<string>.Label), Localization.GetString<WorkflowLanguageModel>(x => x.WorkflowStepComponent.UpperRole));
                    paperBuilder.AddAttribute(29, nameof(MudSelect<string>.Required), true);
                    paperBuilder.AddAttribute(30, nameof(MudSelect<string>.Variant), Variant.Outlined);
                    paperBuilder.AddAttribute(31, nameof(MudSelect<string>.Margin), Margin.Dense);
                    paperBuilder.AddAttribute(32, nameof(MudSelect<string>.Class), "py-3");
                    // The select shows whatever UpperRole currently holds and writes the chosen
                    // role back on change.
                    paperBuilder.AddAttribute(33, nameof(MudSelect<string>.Value), Component.UpperRole);
                    paperBuilder.AddAttribute(34, nameof(MudSelect<string>.ValueChanged), EventCallback.Factory.Create<string>(this, value => { Component.UpperRole = value; }));
                    paperBuilder.AddAttribute(35, nameof(MudSelect<string>.ChildContent), (RenderFragment)(selectBuilder =>
                    {
                        // When ParticipantRoles is null, or holds no entries, the select renders
                        // with no options.
                        if (ParticipantRoles != null)
                        {
                            foreach (var role in ParticipantRoles)
                            {
                                // Reusing sequence number 36 on each loop pass is allowed; the
                                // items carry no keys, so they are matched by position when the
                                // list is diffed.
                                selectBuilder.OpenComponent<MudSelectItem<string>>(36);
                                selectBuilder.AddAttribute(37, nameof(MudSelectItem<string>.Value), role);
                                selectBuilder.AddAttribute(38, nameof(MudSelectItem<string>.ChildContent), (RenderFragment)(itemBuilder =>
                                {
                                    // The role string serves both as the stored value and as the
                                    // visible option text.
                                    itemBuilder.AddContent(39, role);
                                }));
                                selectBuilder.CloseComponent();
                            }
                        }
                    }));
                    paperBuilder.CloseComponent();
                    paperBuilder.CloseElement();

                    paperBuilder.AddMarkupContent(40, "\r\n        ");

                    paperBuilder.OpenElement(41, "div");
                    paperBuilder.AddAttribute(42, "class", "my-2");
                    // Built the same way as the upper-role select, from the same ParticipantRoles
                    // list, but bound to LowerRole.
                    paperBuilder.OpenComponent<MudSelect<string>>(43);
                    paperBuilder.AddAttribute(44, nameof(MudSelect<string>.Label), Localization.GetString<WorkflowLanguageModel>(x => x.WorkflowStepComponent.LowerRole));
                    paperBuilder.AddAttribute(45, nameof(MudSelect<string>.Required), true);
                    paperBuilder.AddAttribute(46, nameof(MudSelect<string>.Variant), Variant.Outlined);
                    paperBuilder.AddAttribute(47, nameof(MudSelect<string>.Margin), Margin.Dense);
                    paperBuilder.AddAttribute(48, nameof(MudSelect<string>.Class), "py-3");
                    paperBuilder.AddAttribute(49, nameof(MudSelect<string>.Value), Component.LowerRole);
                    // Assigns the chosen role to LowerRole. Together with the upper-role select,
                    // this sets the two roles of the relationship.
                    paperBuilder.AddAttribute(50, nameof(MudSelect<string>.ValueChanged), EventCallback.Factory.Create<string>(this, value => { Component.LowerRole = value; }));
                    paperBuilder.AddAttribute(51, nameof(MudSelect<string>.ChildContent), (RenderFragment)(selectBuilder =>
                    {
                        // Uses the same null guard as the upper select, so both pickers are empty
                        // together whenever no roles are supplied.
                        if (ParticipantRoles != null)
                        {
                            foreach (var role in ParticipantRoles)
                            {
                                selectBuilder.OpenComponent<MudSelectItem<string>>(52);
                                selectBuilder.AddAttribute(53, nameof(MudSelectItem<string>.Value), role);
                                selectBuilder.AddAttribute(54, nameof(MudSelectItem<string>.ChildContent), (RenderFragment)(itemBuilder =>
                                {
                                    itemBuilder.AddContent(55, role);
                                }));
                                selectBuilder.CloseComponent();
                            }
                        }
                    }));
                    paperBuilder.CloseComponent();
                    paperBuilder.CloseElement();

                    paperBuilder.AddMarkupContent(56, "\r\n\r\n        ");

                    paperBuilder.OpenComponent<MudText>(57);
                    paperBuilder.AddAttribute(58, nameof(MudText.ChildContent), (RenderFragment)(textBuilder =>
                    {
                        textBuilder.AddContent(59, "TODO: TagIds");
                    }));
                    paperBuilder.CloseComponent();
                }));
                formBuilder.CloseComponent();
            }));
            // Captures the rendered MudForm so OnAfterRenderAsync can call Validate on it.
            builder.AddComponentReferenceCapture(60, value => Form = (MudForm)value);
            builder.CloseComponent();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (this.Form != null)
            {
                // Validating after every render rechecks the whole model after any change to the
                // type id or roles, and it raises IsValidChanged when the result differs.
                await this.Form.Validate();
            }

            base.OnAfterRender(firstRender);
        }

        protected override async Task OnInitializedAsync()
        {
            // The validator is assigned before awaiting the base initialization. That assignment
            // finishes synchronously, so the validator is already set when the first render builds
            // the form.
            this.createUserRelationshipStepValidator = new CreateUserRelationshipStepValidator<CreateUserRelationshipStep>(this.Localization);

            await base.OnInitializedAsync();
        }

        protected async Task SetValid(bool valid)
        {
            // Passes the form's validity to whichever parent handler is bound to ValidChanged.
            await this.ValidChanged.InvokeAsync(valid);
        }
    }
}
