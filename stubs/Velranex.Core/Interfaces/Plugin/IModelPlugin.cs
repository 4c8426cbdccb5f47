// Stand-in for the host platform (Velranex.Core): plug-ins that add data to a module's models.
using Microsoft.Extensions.DependencyInjection;

namespace Velranex.Core.Interfaces.Plugin;

public interface IModelPlugin<T>
{
    Task AddPluginDataToModel(List<T> models);
}

public interface IModelPluginContainer
{
    IReadOnlyList<IModelPlugin<T>> QueryModelPlugin<T>();
}

/// <summary>
/// Answers with the model plug-ins registered in the host's services.
/// </summary>
public class ModelPluginContainer(IServiceProvider services) : IModelPluginContainer
{
    public IReadOnlyList<IModelPlugin<T>> QueryModelPlugin<T>() => services.GetServices<IModelPlugin<T>>().ToList();
}
