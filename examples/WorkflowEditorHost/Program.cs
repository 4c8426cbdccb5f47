/*
 * Configures and starts an interactive server-side Blazor host for the workflow editor. It
 * registers MudBlazor, localization, popups, the plugin container and a local-user authentication
 * scheme. It registers one template service, built on the folder that the WorkflowTemplateFolder
 * setting names under the content root, and then the editor's own services. It then adds
 * authentication, authorization and antiforgery middleware before mapping the Razor components,
 * including those of the editor library.
 */
using Microsoft.AspNetCore.Authentication;
using MudBlazor.Services;
using Velranex.Core.Authentication;
using Velranex.Core.Interfaces.Plugin;
using Velranex.Core.Interfaces.Services;
using Velranex.Core.Views.ViewLogic;
using Velranex.Workflow.Backend;
using Velranex.Workflow.Editor.Views.Helpers;
using Velranex.Workflow.Editor.Views.Pages;
using Velranex.Workflow.Interfaces;
using WorkflowEditorHost.Components;

var builder = WebApplication.CreateBuilder(args);
// Serves the static web assets of referenced libraries, which include the JS module that
// WorkflowEditor imports from _content.
builder.WebHost.UseStaticWebAssets();

builder.Services.AddRazorComponents().AddInteractiveServerComponents();
builder.Services.AddMudServices();

// The host platform's services (stand-ins).
builder.Services.AddScoped<ILocalizationService, LocalizationService>();
builder.Services.AddScoped<PopupService>();
builder.Services.AddScoped<IModelPluginContainer, ModelPluginContainer>();
// Registered as the default scheme, so UseAuthentication runs this handler for requests.
builder.Services.AddAuthentication(LocalUserAuthenticationHandler.SchemeName)
    .AddScheme<AuthenticationSchemeOptions, LocalUserAuthenticationHandler>(LocalUserAuthenticationHandler.SchemeName, null);
builder.Services.AddAuthorization();
builder.Services.AddCascadingAuthenticationState();

// The workflow backend (stand-in).
builder.Services.AddSingleton<IWorkflowTemplateService>(new JsonWorkflowTemplateService(
    Path.Combine(builder.Environment.ContentRootPath, builder.Configuration["WorkflowTemplateFolder"]!)));

builder.Services.AddVelranexWorkflowEditor();

var app = builder.Build();

// Authentication runs before authorization so that the authorization step sees the user.
app.UseAuthentication();
app.UseAuthorization();
app.UseAntiforgery();
app.MapStaticAssets();
// AddAdditionalAssemblies lets the router find the routable pages in the assembly of
// WorkflowEditorPage.
app.MapRazorComponents<App>()
    .AddInteractiveServerRenderMode()
    .AddAdditionalAssemblies(typeof(WorkflowEditorPage).Assembly);

app.Run();
