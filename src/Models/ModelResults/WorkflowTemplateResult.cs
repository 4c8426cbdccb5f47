using Velranex.Core.Models.ModelResults;

namespace Velranex.Workflow.Models.ModelResults;

/// <summary>
/// The backend's answer to a saved template.
/// </summary>
public class WorkflowTemplateResult : ModelResult
{
    public int? TemplateId { get; set; }
}
