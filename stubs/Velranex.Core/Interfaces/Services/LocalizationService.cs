// Stand-in for the host platform (Velranex.Core): the localization service. It holds no
// translations, so an enum member is shown by its name.
using System.Globalization;
using System.Linq.Expressions;
using Velranex.Core.Models.Language;

namespace Velranex.Core.Interfaces.Services;

public class LocalizationService : ILocalizationService
{
    public string GetString<TModel>(Expression<Func<TModel, string>> expression) where TModel : new()
    {
        var model = RegisteredLanguageModels.Get<TModel>() ?? new TModel();
        return expression.Compile()(model);
    }

    public string GetEnumAsString<TModel, TEnum>(TEnum value) where TEnum : struct, Enum => GetEnumAsString(value);

    public string GetEnumAsString(Enum value) => value.ToString();

    /// <summary>
    /// The current UI culture's language; English where the culture is the invariant one.
    /// </summary>
    public string ChoseLanguage() => CultureInfo.CurrentUICulture.Equals(CultureInfo.InvariantCulture) ? "en" : CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
}
