// Stand-in for the host platform (Velranex.Core): the registry of the modules' UI settings models.
namespace Velranex.Core.Interfaces.Services;

public interface IUiService
{
    static List<Type> UiModelTypes { get; } = new();

    static void AddUiModel(Type uiModelType) => UiModelTypes.Add(uiModelType);
}
