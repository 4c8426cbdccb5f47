/*
 * Registers the workflow editor as a module: it adds the module descriptor to the service
 * collection, then registers its language model and UI settings type with static registries, and
 * returns the same collection for chaining.
 */
using Velranex.Core.Interfaces.Services;
using Velranex.Core.Models.Language;
using Velranex.Core.Views.Helpers;
using Velranex.Workflow.Editor.Models.Language;
using Velranex.Workflow.Editor.Models.UI;
using Microsoft.Extensions.DependencyInjection;

namespace Velranex.Workflow.Editor.Views.Helpers;

public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Version numbers handed to the module descriptor.
    /// </summary>
    public static int MajorVersion { get; } = 1;
    public static int MinorVersion { get; } = 0;
    public static int PatchVersion { get; } = 0;

    public const string URL_WORKFLOWEDITOR = "/workfloweditor";


    public static IServiceCollection AddVelranexWorkflowEditor(this IServiceCollection services)
    {
        // The descriptor lists the language model and UI settings types; the two calls below also
        // register them directly.
        services.AddVelranexModule(new VelranexModuleDescriptor()
        {
            Name = "WorkflowEditor",
            Description = "WorkflowEditor module",
            MajorVersion = MajorVersion,
            MinorVersion = MinorVersion,
            PatchVersion = PatchVersion,
            LanguageModelTypes = new List<Type>()
            {
                typeof(WorkflowEditorLanguageModel)
            },
            UiSettingsModelType = typeof(WorkflowEditorUiSettingsModel),
        });

        RegisteredLanguageModels.RegisterModel(new WorkflowEditorLanguageModel());
        IUiService.AddUiModel(typeof(WorkflowEditorUiSettingsModel));

        return services;
    }
}
