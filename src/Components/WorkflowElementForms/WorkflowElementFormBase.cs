/*
 * Base for workflow element editor forms. It receives the element being edited as Component, along
 * with context such as participant roles, other elements, supported languages and the diagram
 * node, and gets localization and popup services by injection. WorkflowElementFormBaseProperties
 * renders a localized name input bound to Component.ElementName. A name edit updates Component,
 * then raises PropertyChanged, then raises OnElementNameChange with the new name.
 */
using Velranex.Core.Interfaces.Services;
using Velranex.Core.Shared.General;
using Velranex.Core.Views.Components.Base;
using Velranex.Core.Views.Components.Language;
using Velranex.Core.Views.ViewLogic;
using Velranex.Workflow.Editor.Models.Language;
using Velranex.Workflow.Editor.Views.DiagramModels.WorkflowElementNodes;
using Velranex.Workflow.Models.WorkflowElements.Template;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Velranex.Workflow.Editor.Views.Components.WorkflowElementForms
{
    public class WorkflowElementFormBase<TComponent> : FendaRaComponentBase where TComponent : WorkflowElement
    {
        /// <summary>
        /// EditorRequired only makes the Razor compiler warn when Component is omitted; Component
        /// is then still null at runtime, and the render fragment dereferences it.
        /// </summary>
        [Parameter, EditorRequired]
        public TComponent Component { get; set; }

        [Parameter]
        public List<string> ParticipantRoles { get; set; }
        [Parameter]
        public List<WorkflowElement> Elements { get; set; } = new List<WorkflowElement>();

        [Inject]
        protected ILocalizationService Localization { get; set; }

        [Inject]
        protected PopupService PopupService { get; set; }

        [Parameter]
        public EventCallback PropertyChanged { get; set; }

        [Parameter]
        public HashSet<LanguageData> SupportedLanguages { get; set; } = new HashSet<LanguageData>();

        [Parameter]
        public EventCallback<bool> ValidChanged { get; set; }

        [Parameter]
        public EventCallback<LocalizedString> OnElementNameChange { get; set; }

        [Parameter]
        public WorkflowElementNode Node { get; set; }

        protected bool ShowDetails { get; set; } = false;

        protected RenderFragment WorkflowElementFormBaseProperties => builder =>
        {
            builder.OpenComponent<LocalizedStringInput>(0);
            builder.AddAttribute(1, "Lines", 2);
            builder.AddAttribute(2, "Margin", Margin.Dense);
            builder.AddAttribute(3, "Variant", Variant.Outlined);
            builder.AddAttribute(4, "Label", Localization.GetString((WorkflowEditorLanguageModel x) => x.NodeElements.Element.ElementName));
            builder.AddAttribute(5, "Value", Component.ElementName);
            builder.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create<LocalizedString>(this, ElementNameChanged));
            builder.CloseComponent();
        };

        private async Task ElementNameChanged(LocalizedString elementName)
        {
            Component.ElementName = elementName;
            await PropertyChanged.InvokeAsync();
            // PropertyChanged is awaited first, so general change listeners finish before the
            // name-specific listener receives the new value.
            await OnElementNameChange.InvokeAsync(elementName);
        }
    }
}
