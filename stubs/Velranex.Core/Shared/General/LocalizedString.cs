// Stand-in for the host platform (Velranex.Core): a text in several languages.
namespace Velranex.Core.Shared.General;

/// <summary>
/// Language code -> text.
/// </summary>
public class LocalizedString : Dictionary<string, string>
{
    /// <summary>
    /// The text of the given language, else the first text, else null.
    /// </summary>
    public string? GetLanguageOrFirst(string language)
    {
        return TryGetValue(language, out var text) ? text : Values.FirstOrDefault();
    }
}
