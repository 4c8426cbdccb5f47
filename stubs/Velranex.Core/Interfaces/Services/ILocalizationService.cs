// Stand-in for the host platform (Velranex.Core): the localization service.
using System.Linq.Expressions;

namespace Velranex.Core.Interfaces.Services;

public interface ILocalizationService
{
    /// <summary>
    /// Reads a text of a language model: the registered instance of the model, else a new one.
    /// </summary>
    string GetString<TModel>(Expression<Func<TModel, string>> expression) where TModel : new();

    string GetEnumAsString<TModel, TEnum>(TEnum value) where TEnum : struct, Enum;

    string GetEnumAsString(Enum value);

    /// <summary>
    /// The code of the current UI language.
    /// </summary>
    string ChoseLanguage();
}
