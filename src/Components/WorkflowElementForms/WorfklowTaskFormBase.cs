/*
 * Supplies task forms with a render fragment that builds four editors for a WorkflowTask: its
 * assignee role, skippable flag, maximum length and maximum overdue length. Each editor shows the
 * current value from Component and sends edits to a private handler. That handler writes the new
 * value back onto Component and then raises PropertyChanged so the owning form can react. Derived
 * forms place WorfklowTaskFormBaseProperties in their markup. The fragment reads Component each
 * time it runs, so Component must be set before the form renders.
 */
using Velranex.Core.Shared.General;
using Velranex.Core.Views.Components.Base;
using Velranex.Core.Views.Components.General;
using Velranex.Core.Views.Components.Language;
using Velranex.Workflow.Editor.Models.Language;
using Velranex.Workflow.Editor.Views.DiagramModels.WorkflowElementNodes;
using Velranex.Workflow.Models.WorkflowElements.Template;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Velranex.Workflow.Editor.Views.Components.WorkflowElementForms
{
    public abstract class WorfklowTaskFormBase<TComponent> : WorkflowStepFormBase<TComponent> where TComponent : WorkflowTask
    {
        protected bool ShowDetails { get; set; } = false;

        /// <summary>
        /// Sequence numbers are grouped by editor (0-8, 10-15, 20-23, 30-33), so each attribute
        /// keeps a fixed position that Blazor's render-tree diffing can match across renders.
        /// </summary>
        protected RenderFragment WorfklowTaskFormBaseProperties => builder =>
        {
            builder.OpenComponent<MudSelect<string>>(0);
            builder.AddAttribute(1, "Required", true);
            builder.AddAttribute(2, "Value", Component.AssigneeRole);
            // Creating the callback with this as receiver lets Blazor re-render this form after
            // the handler's task completes.
            builder.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<string>(this, AssigneeRoleChanged));
            builder.AddAttribute(4, "Class", "my-3");
            builder.AddAttribute(5, "Label", Localization.GetString((WorkflowEditorLanguageModel x) => x.NodeElements.TaskElement.AssigneeRole));
            builder.AddAttribute(6, "Variant", Variant.Outlined);
            builder.AddAttribute(7, "Margin", Margin.Dense);
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(childBuilder =>
            {
                // When ParticipantRoles is null, the select renders with no options.
                if (ParticipantRoles != null)
                {
                    for (int i = 0; i < ParticipantRoles.Count; i++)
                    {
                        // Each role takes sequence i*10 for the item and i*10+1 for its Value; for
                        // example, the third role (i = 2) gets 20 and 21.
                        childBuilder.OpenComponent<MudSelectItem<string>>(i * 10);
                        childBuilder.AddAttribute(i * 10 + 1, "Value", ParticipantRoles.ElementAt(i));
                        childBuilder.CloseComponent();
                    }
                }
            }));
            builder.CloseComponent();

            builder.OpenComponent<MudCheckBox<bool>>(10);
            builder.AddAttribute(11, "Class", "my-3");
            builder.AddAttribute(12, "ValueChanged", EventCallback.Factory.Create<bool>(this, SkippableChanged));
            builder.AddAttribute(13, "Value", Component.Skippable);
            builder.AddAttribute(14, "Class", "my-3");
            builder.AddAttribute(15, "Label", Localization.GetString((WorkflowEditorLanguageModel x) => x.NodeElements.TaskElement.Skippable));
            builder.CloseComponent();

            builder.OpenComponent<VelranexTimeSpan>(20);
            builder.AddAttribute(21, "Label", Localization.GetString((WorkflowEditorLanguageModel x) => x.NodeElements.TaskElement.MaxLength));
            // Value and ValueChanged together form a two-way binding: the editor shows
            // Component.MaxLength and reports edits through MaxLengthChanged.
            builder.AddAttribute(22, "Value", Component.MaxLength);
            builder.AddAttribute(23, "ValueChanged", EventCallback.Factory.Create<TimeSpan>(this, MaxLengthChanged));
            builder.CloseComponent();

            builder.OpenComponent<VelranexTimeSpan>(30);
            builder.AddAttribute(31, "Label", Localization.GetString((WorkflowEditorLanguageModel x) => x.NodeElements.TaskElement.MaxOverdueLength));
            builder.AddAttribute(32, "Value", Component.MaxOverdueLength);
            builder.AddAttribute(33, "ValueChanged", EventCallback.Factory.Create<TimeSpan>(this, MaxOverdueLengthChanged));
            builder.CloseComponent();
        };

        /// <summary>
        /// All four handlers follow this order: the new value is written onto Component before
        /// PropertyChanged is awaited, so listeners already see the updated task.
        /// </summary>
        private async Task AssigneeRoleChanged(string newValue)
        {
            Component.AssigneeRole = newValue;
            await PropertyChanged.InvokeAsync();
        }

        private async Task SkippableChanged(bool newValue)
        {
            Component.Skippable = newValue;
            await PropertyChanged.InvokeAsync();
        }

        private async Task MaxLengthChanged(TimeSpan newValue)
        {
            Component.MaxLength = newValue;
            await PropertyChanged.InvokeAsync();   
        }

        private async Task MaxOverdueLengthChanged(TimeSpan newValue)
        {
            Component.MaxOverdueLength = newValue;
            await PropertyChanged.InvokeAsync();
        }
    }
}
