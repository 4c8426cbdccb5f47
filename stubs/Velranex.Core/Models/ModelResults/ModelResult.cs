// Stand-in for the host platform (Velranex.Core): the result a backend service hands its callback.
namespace Velranex.Core.Models.ModelResults;

public class ModelResult
{
    public bool Success { get; set; }

    public string? ErrorMessage { get; set; }
}
