// Stand-in for the workflow backend: writes each created template as a JSON file into a folder.
using System.Text.Json;
using System.Text.Json.Serialization;
using Velranex.Workflow.Interfaces;
using Velranex.Workflow.Models.ModelResults;
using Velranex.Workflow.Models.WorkflowElements.Template;

namespace Velranex.Workflow.Backend;

public class JsonWorkflowTemplateService(string folder) : IWorkflowTemplateService
{
    private static readonly JsonSerializerOptions jsonOptions = new()
    {
        WriteIndented = true,
        Converters = { new JsonStringEnumConverter() }
    };

    /// <summary>
    /// Writes template-{id}.json, each element with its own type's properties, and hands the
    /// callback the new id; a write that fails hands it a failed result.
    /// </summary>
    public async Task Create(WorkflowTemplate template, Action<WorkflowTemplateResult> callback)
    {
        WorkflowTemplateResult result;
        try
        {
            Directory.CreateDirectory(folder);
            var id = Directory.GetFiles(folder, "template-*.json").Length + 1;
            var json = JsonSerializer.Serialize(new
            {
                Id = id,
                template.ParticipantRoles,
                Elements = template.Elements.Select(x => new { Type = x.GetType().Name, Element = (object)x })
            }, jsonOptions);
            await File.WriteAllTextAsync(Path.Combine(folder, $"template-{id}.json"), json);
            result = new WorkflowTemplateResult { Success = true, TemplateId = id };
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException)
        {
            result = new WorkflowTemplateResult { Success = false, ErrorMessage = e.Message };
        }
        callback(result);
    }
}
