/*
 * Renders and edits the settings of a join control in the workflow editor: the minimum number of
 * finished inputs, one row per incoming branch with a wait toggle and a remove button, a button
 * that adds a branch, and a multi-select of dependent element ids. Edits are written straight into
 * Component, while branches are added and removed through the JoinControlNode behind Node. The
 * whole tree sits inside a MudForm that validates with JoinControlValidator after each render and
 * reports its validity through ValidChanged. The validator must exist before the first render,
 * which OnInitializedAsync ensures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velranex.Workflow.Editor.Models.Language;
using Velranex.Workflow.Editor.Validators;
using Velranex.Workflow.Editor.Views.DiagramModels.WorkflowElementNodes;
using Velranex.Workflow.Editor.Views.Helpers;
using Velranex.Workflow.Editor.Views.ViewLogic;
using Velranex.Workflow.Models.WorkflowElements.Template;
using Velranex.Workflow.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Velranex.Workflow.Editor.Views.Components.WorkflowElementForms
{
    /// <summary>
    /// Builds its markup by hand in BuildRenderTree, so each sequence number is a fixed constant
    /// per call site, and the rows built in the loop all reuse the same numbers.
    /// </summary>
    public class JoinControlForm : WorkflowControlFormBase<JoinControl>
    {
        /// <summary>
        /// Created in OnInitializedAsync and dereferenced in BuildRenderTree when the form's
        /// Validation delegate is built, so rendering before initialization would throw.
        /// </summary>
        private JoinControlValidator<JoinControl> joinControlValidator;
        /// <summary>
        /// Set by the reference capture on the MudForm and used in OnAfterRenderAsync to rerun
        /// validation.
        /// </summary>
        private MudForm Form;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudForm>(0);
            builder.AddAttribute(1, "Class", "ma-0 pa-0");
            builder.AddAttribute(2, "Model", Component);
            builder.AddAttribute(3, "IsValidChanged", EventCallback.Factory.Create<bool>(this, SetValid));
            // Validation is bound to the validator's ValidateValue, and with a delay of zero every
            // value change is checked at once.
            builder.AddAttribute(4, "Validation", new Func<object, string, Task<IEnumerable<string>>>(joinControlValidator.ValidateValue));
            builder.AddAttribute(5, "ValidationDelay", 0);
            builder.AddAttribute(6, "ChildContent", new RenderFragment(formContent =>
            {
                formContent.OpenComponent<MudPaper>(7);
                formContent.AddAttribute(8, "Class", "ma-2");
                formContent.AddAttribute(9, "Elevation", 0);
                formContent.AddAttribute(10, "ChildContent", new RenderFragment(paperContent =>
                {
                    // The shared element properties from the base form are rendered above the
                    // join-specific fields.
                    paperContent.AddContent(11, WorkflowElementFormBaseProperties);

                    paperContent.OpenComponent<MudNumericField<int>>(13);
                    paperContent.AddAttribute(14, "HideSpinButtons", true);
                    paperContent.AddAttribute(15, "Min", 0);
                    // The upper bound follows the current branch count, so with three previous ids
                    // the field accepts 0 to 3.
                    paperContent.AddAttribute(16, "Max", Component.PreviousIds.Count);
                    paperContent.AddAttribute(17, "Variant", Variant.Outlined);
                    paperContent.AddAttribute(18, "Class", "my-3");
                    paperContent.AddAttribute(19, "Margin", Margin.Dense);
                    paperContent.AddAttribute(20, "Label", Localization.GetString<WorkflowEditorLanguageModel>(x => x.NodeElements.JoinControlElement.MinFinishedInutCount));
                    paperContent.AddAttribute(21, "Value", Component.MinFinishedInputCount);
                    // The new value goes straight into the model with no further check here; range
                    // errors are left to the form validation.
                    paperContent.AddAttribute(22, "ValueChanged", EventCallback.Factory.Create<int>(this, new Action<int>(value => Component.MinFinishedInputCount = value)));
                    paperContent.CloseComponent();

                    for (int i = 0; i < Component.PreviousIds.Count; i++)
                    {
                        // A per-iteration copy is needed because the lambdas below run later, and
                        // capturing the shared loop variable i would make every row see its final
                        // value, PreviousIds.Count.
                        int id = i;
                        paperContent.OpenComponent<MudStack>(23);
                        paperContent.AddAttribute(24, "Row", true);
                        paperContent.AddAttribute(25, "Justify", Justify.SpaceBetween);
                        paperContent.AddAttribute(26, "AlignItems", AlignItems.Center);
                        paperContent.AddAttribute(27, "ChildContent", new RenderFragment(stackContent =>
                        {
                            stackContent.OpenComponent<MudText>(28);
                            stackContent.AddAttribute(29, "Class", "py-2");
                            stackContent.AddAttribute(30, "ChildContent", new RenderFragment(textContent =>
                            {
                                textContent.OpenElement(31, "svg");
                                textContent.AddAttribute(32, "width", "20");
                                textContent.AddAttribute(33, "height", "20");
                                textContent.OpenElement(34, "circle");
                                textContent.AddAttribute(35, "cx", "10");
                                textContent.AddAttribute(36, "cy", "10");
                                textContent.AddAttribute(37, "r", "9");
                                textContent.AddAttribute(38, "stroke", "black");
                                textContent.AddAttribute(39, "stroke-width", "1");
                                // The row position, not the stored id, indexes BRANCH_COLORS, so
                                // the palette needs at least as many entries as there are previous
                                // ids.
                                textContent.AddAttribute(40, "fill", WorkflowDesignerSettings.BRANCH_COLORS[id]);
                                textContent.CloseElement();
                                textContent.CloseElement();
                                textContent.AddContent(42, Localization.GetString<WorkflowEditorLanguageModel>(x => x.NodeElements.ForkControlElement.Branch));
                            }));
                            stackContent.CloseComponent();

                            stackContent.OpenComponent<MudText>(44);
                            stackContent.AddAttribute(45, "ChildContent", new RenderFragment(textContent =>
                            {
                                textContent.AddContent(46, Localization.GetString<WorkflowEditorLanguageModel>(x => x.NodeElements.JoinControlElement.WaitForBranch));
                                textContent.OpenComponent<MudToggleIconButton>(48);
                                // The toggle reflects whether the previous id at this row position
                                // is in WaitForIds.
                                textContent.AddAttribute(49, "Toggled", Component.WaitForIds.Contains(Component.PreviousIds.ElementAt(id)));
                                textContent.AddAttribute(50, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 6c3.87 0 7 3.13 7 7 0 .84-.16 1.65-.43 2.4l1.52 1.52c.58-1.19.91-2.51.91-3.92 0-4.97-4.03-9-9-9-1.41 0-2.73.33-3.92.91L9.6 6.43C10.35 6.16 11.16 6 12 6zm10-.28l-4.6-3.86-1.29 1.53 4.6 3.86L22 5.72zM2.92 2.29L1.65 3.57 2.98 4.9l-1.11.93 1.42 1.42 1.11-.94.8.8C3.83 8.69 3 10.75 3 13c0 4.97 4.02 9 9 9 2.25 0 4.31-.83 5.89-2.2l2.2 2.2 1.27-1.27L3.89 3.27l-.97-.98zm13.55 16.1C15.26 19.39 13.7 20 12 20c-3.87 0-7-3.13-7-7 0-1.7.61-3.26 1.61-4.47l9.86 9.86zM8.02 3.28L6.6 1.86l-.86.71 1.42 1.42.86-.71z\"/>");
                                textContent.AddAttribute(51, "Color", Color.Warning);
                                // The toggled flag the button passes is ignored, and
                                // OnToggledChanged flips membership itself, so the model stays the
                                // only source of the state.
                                textContent.AddAttribute(52, "ToggledChanged", EventCallback.Factory.Create<bool>(this, new Action(() => OnToggledChanged(Component.PreviousIds.ElementAt(id)))));
                                textContent.AddAttribute(53, "ToggledIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M22 5.72l-4.6-3.86-1.29 1.53 4.6 3.86L22 5.72zM7.88 3.39L6.6 1.86 2 5.71l1.29 1.53 4.59-3.85zM12 4c-4.97 0-9 4.03-9 9s4.02 9 9 9c4.97 0 9-4.03 9-9s-4.03-9-9-9zm0 16c-3.87 0-7-3.13-7-7s3.13-7 7-7 7 3.13 7 7-3.13 7-7 7zm-1.46-5.47L8.41 12.4l-1.06 1.06 3.18 3.18 6-6-1.06-1.06-4.93 4.95z\"/>");
                                textContent.AddAttribute(54, "ToggledColor", Color.Success);
                                textContent.CloseComponent();
                            }));
                            stackContent.CloseComponent();

                            stackContent.OpenComponent<MudIconButton>(56);
                            stackContent.AddAttribute(57, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M16 9v10H8V9h8m-1.5-6h-5l-1 1H5v2h14V4h-3.5l-1-1zM18 7H6v12c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7z\"/>");
                            // Passes the row position, and RemoveId turns it into the stored
                            // previous id.
                            stackContent.AddAttribute(58, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(() => RemoveId(id))));
                            stackContent.AddAttribute(59, "Variant", Variant.Outlined);
                            stackContent.AddAttribute(60, "Title", Localization.GetString<WorkflowEditorLanguageModel>(x => x.NodeElements.JoinControlElement.RemoveBranch));
                            stackContent.CloseComponent();
                        }));
                        paperContent.CloseComponent();
                    }

                    paperContent.OpenElement(61, "div");
                    paperContent.AddAttribute(62, "class", "my-2");
                    paperContent.OpenComponent<MudButton>(63);
                    paperContent.AddAttribute(64, "StartIcon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M19 13h-6v6h-2v-6H5v-2h6V5h2v6h6v2z\"/>");
                    paperContent.AddAttribute(65, "Variant", Variant.Filled);
                    paperContent.AddAttribute(66, "Color", Color.Primary);
                    paperContent.AddAttribute(67, "FullWidth", true);
                    // Adding a branch goes through the node, not through Component.PreviousIds
                    // directly, so the diagram node handles the change.
                    paperContent.AddAttribute(68, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(AddPrevId)));
                    paperContent.AddAttribute(69, "DropShadow", false);
                    paperContent.AddAttribute(70, "ChildContent", new RenderFragment(buttonContent =>
                    {
                        buttonContent.AddContent(71, Localization.GetString<WorkflowEditorLanguageModel>(x => x.NodeElements.JoinControlElement.AddNewBranch));
                    }));
                    paperContent.CloseComponent();
                    paperContent.CloseElement();

                    paperContent.OpenComponent<MudSelect<int>>(73);
                    // The selection is bound to DependentIds and replaced as a whole by
                    // OnSelectedValuesChanged.
                    paperContent.AddAttribute(74, "SelectedValues", Component.DependentIds);
                    paperContent.AddAttribute(75, "SelectedValuesChanged", EventCallback.Factory.Create<IEnumerable<int>>(this, new Action<IEnumerable<int>>(OnSelectedValuesChanged)));
                    paperContent.AddAttribute(76, "MultiSelection", true);
                    paperContent.AddAttribute(77, "Clearable", true);
                    paperContent.AddAttribute(78, "Label", Localization.GetString<WorkflowEditorLanguageModel>(x => x.NodeElements.JoinControlElement.ListDependentIds));
                    paperContent.AddAttribute(79, "AnchorOrigin", Origin.BottomCenter);
                    paperContent.AddAttribute(80, "Variant", Variant.Outlined);
                    paperContent.AddAttribute(81, "Margin", Margin.Dense);
                    paperContent.AddAttribute(82, "MultiSelectionTextFunc", new Func<List<string>, string>(GetMultiSelectionText));
                    paperContent.AddAttribute(83, "ChildContent", new RenderFragment(selectContent =>
                    {
                        if (Elements.Count > 0)
                        {
                            foreach (var element in Elements)
                            {
                                // The check compares exact runtime types, so start and end steps
                                // are left out of the list, but subclasses of them would not be.
                                if (element.GetType() != typeof(StartStep) && element.GetType() != typeof(EndStep))
                                {
                                    // Elements without an id cannot be chosen, because the option
                                    // value is the id.
                                    if (element.ElementId.HasValue)
                                    {
                                        selectContent.OpenComponent<MudSelectItem<int>>(84);
                                        selectContent.AddAttribute(85, "Value", element.ElementId.Value);
                                        selectContent.AddAttribute(86, "ChildContent", new RenderFragment(itemContent =>
                                        {
                                            // The name is looked up in the chosen language,
                                            // falling back to the first one. If that gives null or
                                            // an empty string, the label falls back to the
                                            // localized step type.
                                            if (element.ElementName is not null && !string.IsNullOrEmpty(element.ElementName?.GetLanguageOrFirst(Localization.ChoseLanguage())))
                                            {
                                                itemContent.AddContent(87, element.ElementName?.GetLanguageOrFirst(Localization.ChoseLanguage()));
                                                return;
                                            }
                                            // The fallback looks up the element's runtime type in
                                            // StepTypesForElementTypes, so every listed element
                                            // type needs an entry there.
                                            itemContent.AddContent(88, Localization.GetEnumAsString<WorkflowEditorLanguageModel, StepTypes>(EditorService.StepTypesForElementTypes[element.GetType()]));
                                        }));
                                        selectContent.CloseComponent();
                                    }
                                }
                            }
                        }
                    }));
                    paperContent.CloseComponent();
                }));
                formContent.CloseComponent();
            }));
            // The reference capture is added after all attributes and before CloseComponent, as
            // the render tree builder requires.
            builder.AddComponentReferenceCapture(89, value => Form = (MudForm)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds the summary from the count alone, so 1 gives "1 state has been selected" and 3
        /// gives "3 states have been selected". Zero also takes the singular branch: "0 state has
        /// been selected".
        /// </summary>
        private string GetMultiSelectionText(List<string> selectedValues)
        {
            return $"{selectedValues.Count} state{(selectedValues.Count > 1 ? "s have" : " has")} been selected";
        }
        /// <summary>
        /// Copies the selection into a new list, replacing any previous DependentIds, so the model
        /// does not hold the select's own sequence.
        /// </summary>
        private void OnSelectedValuesChanged(IEnumerable<int> ids)
        {
            Component.DependentIds = ids.ToList();
        }

        /// <summary>
        /// The validator is created before the first await, so it is set before the component first
        /// renders.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            joinControlValidator = new JoinControlValidator<JoinControl>(Localization);

            await base.OnInitializedAsync();
        }
        /// <summary>
        /// Runs after every render, not only the first, so the displayed validity follows each
        /// edit. Form is null only until the reference capture has run.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (Form is not null)
            {
                await Form.Validate();
            }

            base.OnAfterRender(firstRender);
        }
        /// <summary>
        /// Forwards the MudForm's validity, raised through IsValidChanged, to the parent through
        /// ValidChanged.
        /// </summary>
        protected async Task SetValid(bool valid)
        {
            await ValidChanged.InvokeAsync(valid);
        }

        /// <summary>
        /// Flips membership, so an id is added only when absent and never appears twice through
        /// this method. For example, with PreviousIds [5, 8] and WaitForIds [8], toggling row 0
        /// adds 5 and toggling row 1 removes 8.
        /// </summary>
        private void OnToggledChanged(int id)
        {
            if (Component.WaitForIds.Contains(id))
            {
                Component.WaitForIds.Remove(id);
            }
            else
            {
                Component.WaitForIds.Add(id);
            }
        }

        /// <summary>
        /// Requires Node to be a JoinControlNode, or the cast throws.
        /// </summary>
        private void AddPrevId()
        {
            ((JoinControlNode)Node).AddPreviousId();
        }
        /// <summary>
        /// The argument is a row position. With PreviousIds [5, 8], RemoveId(1) looks up 8 and asks
        /// the node to remove that previous id.
        /// </summary>
        private void RemoveId(int id)
        {
            int value = Component.PreviousIds.ElementAt(id);
            ((JoinControlNode)Node).RemovePreviousId(value);
        }
    }
}
