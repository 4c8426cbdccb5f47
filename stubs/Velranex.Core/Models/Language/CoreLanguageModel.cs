// Stand-in for the host platform (Velranex.Core): the platform's own texts.
namespace Velranex.Core.Models.Language;

public class CoreLanguageModel
{
    public GeneralTexts General { get; set; } = new();

    public class GeneralTexts
    {
        public string Save { get; set; } = "Save";
        public string Cancel { get; set; } = "Cancel";
        public string Close { get; set; } = "Close";
    }
}
