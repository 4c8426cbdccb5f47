/*
 * Gives control-element forms a common base that only narrows the edited element type to
 * WorkflowControl and inherits everything else from the element form base.
 */
using Velranex.Core.Views.Components.Base;
using Velranex.Core.Views.Components.Language;
using Velranex.Workflow.Editor.Models.Language;
using Velranex.Workflow.Editor.Views.DiagramModels.WorkflowElementNodes;
using Velranex.Workflow.Models.WorkflowElements.Template;
using Microsoft.AspNetCore.Components;

namespace Velranex.Workflow.Editor.Views.Components.WorkflowElementForms
{
    public class WorkflowControlFormBase<TComponent> : WorkflowElementFormBase<TComponent> where TComponent: WorkflowControl
    {
    }
}
