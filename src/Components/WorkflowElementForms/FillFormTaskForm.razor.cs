/*
 * Editor form for a fill-form workflow task, built on the shared task form base. On initialisation
 * it creates a localized validator, looks up the model plugins and dialog form-field plugins
 * registered for this task type, and loads schema data onto the task when a form schema id is set.
 * After each render it revalidates the bound form. Role pickers write straight into the edited
 * task, and validity is reported to the parent through the ValidChanged callback.
 */
using Velranex.Core.Interfaces.Plugin;
using Velranex.Core.Validators.Base;
using Velranex.Core.Views.Plugin;
using Velranex.Workflow.Editor.Models.Language;
using Velranex.Workflow.Editor.Validators;
using Velranex.Workflow.Models.WorkflowElements.Template;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velranex.Workflow.Editor.Views.Components.WorkflowElementForms;
public partial class FillFormTaskForm: WorfklowTaskFormBase<FillFormTask>
{
    [Inject]
    private IModelPluginContainer modelPluginContainer { get; set; }


    /// <summary>
    /// Left null if the container returns null; RefreshFormSchema checks for that before looping.
    /// </summary>
    private IReadOnlyList<IModelPlugin<FillFormTask>> modelPlugins;
    private IReadOnlyList<UIDialogFormFieldPluginBase<FillFormTask>> dataPlugins = new List<UIDialogFormFieldPluginBase<FillFormTask>>();
    private FillFormTaskValidator<FillFormTask> fillFormTaskValidator;
    private MudForm Form;


    protected override async Task OnInitializedAsync()
    {
        fillFormTaskValidator = new FillFormTaskValidator<FillFormTask>(Localization);

        //retrieve all registered plugins
        modelPlugins = modelPluginContainer.QueryModelPlugin<FillFormTask>();
        // A null query result becomes an empty list, so dataPlugins is never null after
        // initialisation.
        dataPlugins = UIPluginContainer.QueryUIPlugin<FillFormTask, UIDialogFormFieldPluginBase<FillFormTask>>() ?? new List<UIDialogFormFieldPluginBase<FillFormTask>>();

        //load form schema if exists
        if (Component.FormSchemaId != 0)
        {
            await RefreshFormSchema(Component);
        }

        await base.OnInitializedAsync();
    }

    protected async override Task OnAfterRenderAsync(bool firstRender)
    {
        // Form stays null until the markup binds its reference, so the first render may skip
        // validation; later renders recheck after every change.
        if (Form != null)
            await Form.Validate();

        base.OnAfterRender(firstRender);
    }

    private void AssignerRoleChanged(string role)
    {
        Component.AssignerRole = role;
    }

    private void TargetRoleChanged(string role)
    {
        Component.TargetRole = role;
    }

    private void EvaluatorRoleChanged(string role)
    {
        Component.EvaluatorRole = role;
    }

    private async Task RefreshFormSchema(FillFormTask fillFormTask)
    {
        if (modelPlugins != null)
        {
            foreach (var modelPlugin in modelPlugins)
            {
                // Each plugin gets a one-element list holding the edited task, and plugins run one
                // after another in the order the container returned them.
                await modelPlugin.AddPluginDataToModel(new List<FillFormTask> { fillFormTask });
            }
        }
    }

    protected async Task SetValid(bool valid)
    {
        await ValidChanged.InvokeAsync(valid);
    }
}
