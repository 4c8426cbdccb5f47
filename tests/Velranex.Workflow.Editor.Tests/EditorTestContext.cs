/*
 * Base context for the editor's bUnit tests. It registers what a host would give the module:
 * MudBlazor, the localization and popup services, the model plug-in container, and a backend that
 * records its calls. It then adds the editor's own registration and puts JS interop in loose mode.
 * The helpers render the providers and the editor, reach into the editor's BlazorDiagram for nodes
 * and ports, drag links between ports and click palette buttons. Each test gets its own context,
 * and so its own recording backend.
 */
using Blazor.Diagrams;
using Blazor.Diagrams.Components;
using Blazor.Diagrams.Core.Events;
using Blazor.Diagrams.Core.Geometry;
using Blazor.Diagrams.Core.Models;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using MudBlazor.Services;
using Velranex.Core.Interfaces.Plugin;
using Velranex.Core.Interfaces.Services;
using Velranex.Core.Views.ViewLogic;
using Velranex.Workflow.Editor.Views.Components;
using Velranex.Workflow.Editor.Views.DiagramModels;
using Velranex.Workflow.Editor.Views.DiagramModels.WorkflowElementNodes;
using Velranex.Workflow.Editor.Views.Helpers;
using Velranex.Workflow.Interfaces;
using Velranex.Workflow.Models.ModelResults;
using Velranex.Workflow.Models.WorkflowElements.Template;

namespace Velranex.Workflow.Editor.Tests;

/// <summary>
/// The services a host gives the module, MudBlazor's providers and loose JS interop.
/// </summary>
public abstract class EditorTestContext : BunitContext, IDisposable
{
    /// <summary>
    /// Registered as the singleton backend, so a test can read what the editor sent through this
    /// property.
    /// </summary>
    protected RecordingTemplateService TemplateService { get; } = new();

    protected EditorTestContext()
    {
        // MudBlazor's popover queue renders from the thread pool, so events are awaited and waits
        // allow for a busy machine.
        DefaultWaitTimeout = TimeSpan.FromSeconds(5);
        // In loose mode a JS call a test has not set up returns a default value instead of failing
        // the render.
        JSInterop.Mode = JSRuntimeMode.Loose;
        // Gives the diagram canvas a fixed 1000 by 800 area, so node and port positions can be
        // computed.
        JSInterop.Setup<Rectangle>("ZBlazorDiagrams.getBoundingClientRect", _ => true).SetResult(new Rectangle(0, 0, 1000, 800));
        Services.AddMudServices();
        Services.AddScoped<ILocalizationService, LocalizationService>();
        Services.AddScoped<PopupService>();
        Services.AddScoped<IModelPluginContainer, ModelPluginContainer>();
        Services.AddSingleton<IWorkflowTemplateService>(TemplateService);
        Services.AddVelranexWorkflowEditor();
    }

    // MudBlazor's services are only async-disposable.
    void IDisposable.Dispose() => DisposeAsync().AsTask().GetAwaiter().GetResult();

    protected ISnackbar Snackbar => Services.GetRequiredService<ISnackbar>();

    /// <summary>
    /// Renders the popover provider before the dialog provider. The dialog provider is returned
    /// because the dialog tests search it.
    /// </summary>
    protected IRenderedComponent<MudDialogProvider> RenderProviders()
    {
        Render<MudPopoverProvider>();
        return Render<MudDialogProvider>();
    }

    protected IRenderedComponent<WorkflowEditor> RenderEditor(WorkflowTemplate template)
    {
        RenderProviders();
        return Render<WorkflowEditor>(p => p.Add(x => x.WorkflowTemplate, template));
    }

    protected static BlazorDiagram DiagramOf(IRenderedComponent<WorkflowEditor> editor) =>
        editor.FindComponent<DiagramCanvas>().Instance.BlazorDiagram;

    protected static WorkflowElementNode NodeOf(IRenderedComponent<WorkflowEditor> editor, WorkflowElement element) =>
        DiagramOf(editor).Nodes.OfType<WorkflowElementNode>().Single(x => x.Element == element);

    /// <summary>
    /// The index counts only ports of the given kind, in the node's port order.
    /// </summary>
    protected static TPort Port<TPort>(WorkflowElementNode node, int index = 0) where TPort : WorkflowPort =>
        node.Ports.OfType<TPort>().ElementAt(index);

    /// <summary>
    /// Drags a new link from one port and drops it on another, as the canvas does.
    /// </summary>
    protected static Task Drag(IRenderedComponent<WorkflowEditor> editor, PortModel from, PortModel to)
    {
        // A single press of the primary mouse button at the origin.
        var pointer = new PointerEventArgs(0, 0, 0, 1, false, false, false, 1, 1, 1, 0, 0, 0, "mouse", true);
        return editor.InvokeAsync(() =>
        {
            // A press on the source port starts a new link and the release on the target ends it;
            // the diagram's port rules decide whether the link is kept.
            DiagramOf(editor).TriggerPointerDown(from, pointer);
            DiagramOf(editor).TriggerPointerUp(to, pointer);
        });
    }

    /// <summary>
    /// Takes the first button whose trimmed text is exactly the step type's name.
    /// </summary>
    protected static Task ClickPalette(IRenderedComponent<WorkflowEditor> editor, string stepType) =>
        editor.FindAll("button").First(x => x.TextContent.Trim() == stepType).ClickAsync();
}

/// <summary>
/// Records what the editor sends to the backend.
/// </summary>
public class RecordingTemplateService : IWorkflowTemplateService
{
    /// <summary>
    /// Every template passed to Create, in call order.
    /// </summary>
    public List<WorkflowTemplate> Created { get; } = new();

    public Task Create(WorkflowTemplate template, Action<WorkflowTemplateResult> callback)
    {
        Created.Add(template);
        // Reports success at once, before returning, with the call count as the id, so the first
        // template gets 1.
        callback(new WorkflowTemplateResult { Success = true, TemplateId = Created.Count });
        return Task.CompletedTask;
    }
}
