// Stand-in for the host platform (Velranex.Core): plug-ins that add fields to a module's forms.
using Microsoft.AspNetCore.Components;

namespace Velranex.Core.Views.Plugin;

public abstract class UIDialogFormFieldPluginBase<T>
{
    /// <summary>
    /// Raised by the plug-in when the model's plug-in data must be loaded again.
    /// </summary>
    public EventCallback<T> RefreshData { get; set; }

    public abstract RenderFragment FormFieldRenderer((T Model, bool ReadOnly) context);
}

public static class UIPluginContainer
{
    private static readonly List<object> plugins = new();

    public static void RegisterUIPlugin(object plugin)
    {
        lock (plugins)
            plugins.Add(plugin);
    }

    /// <summary>
    /// The registered plug-ins of the given type.
    /// </summary>
    public static IReadOnlyList<TPlugin> QueryUIPlugin<TModel, TPlugin>()
    {
        lock (plugins)
            return plugins.OfType<TPlugin>().ToList();
    }
}
