// Stand-in for the host platform (Velranex.Core): how a module tells the platform what it is.
using Microsoft.Extensions.DependencyInjection;

namespace Velranex.Core.Views.Helpers;

public class VelranexModuleDescriptor
{
    public string Name { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public int MajorVersion { get; set; }
    public int MinorVersion { get; set; }
    public int PatchVersion { get; set; }
    public List<Type> LanguageModelTypes { get; set; } = new();
    public Type? UiSettingsModelType { get; set; }
}

public static class VelranexModuleServiceCollectionExtensions
{
    /// <summary>
    /// Registers the module's descriptor, so the platform can list the loaded modules.
    /// </summary>
    public static IServiceCollection AddVelranexModule(this IServiceCollection services, VelranexModuleDescriptor descriptor)
    {
        return services.AddSingleton(descriptor);
    }
}
