// Stand-in for the host platform (Velranex.Core): the language models the modules registered.
namespace Velranex.Core.Models.Language;

public static class RegisteredLanguageModels
{
    private static readonly List<object> models = new();

    public static void RegisterModel(object model)
    {
        lock (models)
            models.Add(model);
    }

    /// <summary>
    /// The last registered instance of the model type, else null.
    /// </summary>
    public static TModel? Get<TModel>()
    {
        lock (models)
            return models.OfType<TModel>().LastOrDefault();
    }
}
