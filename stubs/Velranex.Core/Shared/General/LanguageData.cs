// Stand-in for the host platform (Velranex.Core): a supported language.
namespace Velranex.Core.Shared.General;

public class LanguageData
{
    public string Code { get; set; } = string.Empty;
}
