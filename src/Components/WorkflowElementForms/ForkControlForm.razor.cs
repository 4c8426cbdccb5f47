using Velranex.Core.Models.General.Popup;
using Velranex.Core.Views.ViewLogic;
using Velranex.Workflow.Editor.Models.Language;
using Velranex.Workflow.Editor.Validators;
using Velranex.Workflow.Editor.Views.DiagramModels.WorkflowElementNodes;
using Velranex.Workflow.Editor.Views.Helpers;
using Velranex.Workflow.Editor.Views.ViewLogic;
using Velranex.Workflow.Models.WorkflowElements.Template;
using Velranex.Workflow.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Velranex.Workflow.Editor.Views.Components.WorkflowElementForms;

/// <summary>
/// Form for the <see cref="ForkControl"/> workflow element to configure the properties of a workflow element
/// </summary>
public partial class ForkControlForm
{
    #region Parameters & Services

    /// <summary>
    /// Service for displaying toast notifications
    /// </summary>
    [Inject]
    private PopupService PopupService { get; set; } = null!;

    #endregion

    #region Fields

    /// <summary>
    /// The default next step branch of the <see cref="ForkControl"/> workflow element
    /// </summary>
    private BranchCondition DefaultNextBranch = null!;

    /// <summary>
    /// The validator class for the <see cref="ForkControl"/> workflow element
    /// </summary>
    private ForkControlValidator<ForkControl> forkControlValidator = null!;

    /// <summary>
    /// Reference to the <see cref="MudForm"/> component
    /// </summary>
    private MudForm Form = null!;

    #endregion

    #region Methods

    /// <summary>
    /// Method called when the default next node ID changes. 
    /// </summary>
    /// <param name="branch">The newly selected default next element Id.</param>
    protected void DefaultNextIdChanged(BranchCondition branch)
    {
        DefaultNextBranch = branch;
        // Only the NextElementId is stored on the component; the branch object is kept so the
        // select can show the current choice.
        this.Component.DefaultNextId = branch.NextElementId;
    }

    #endregion

    #region Lifecycle

    /// <summary>
    /// Method called after the component has been rendered.
    /// </summary>
    /// <param name="firstRender">Indicates if it is the first time the component is being rendered.</param>
    /// <returns>A Task representing the asynchronous operation.</returns>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Validates on every render, not just the first, so validity follows branch edits live.
        // Form is null until the first render assigns the reference.
        if (Form is not null)
            await Form.Validate();

        base.OnAfterRender(firstRender);
    }

    /// <summary>
    /// Method called when the component is initialized.
    /// </summary>
    /// <returns>A Task representing the asynchronous operation.</returns>
    protected override async Task OnInitializedAsync()
    {
        // Picks the branch whose NextElementId matches the stored DefaultNextId so the select
        // shows the current choice. The result is null when no branch matches or the list is
        // empty, despite the null-forgiving operator.
        DefaultNextBranch = this.Component.Branches.FirstOrDefault(x => x.NextElementId == this.Component.DefaultNextId)!;
        forkControlValidator = new ForkControlValidator<ForkControl>(Localization);

        await base.OnInitializedAsync();
    }

    /// <summary>
    /// Sets the validation value and triggers the ValidChanged event callback.
    /// </summary>
    /// <param name="valid">The validation value.</param>
    protected async Task SetValid(bool valid)
    {
        // Forwards each validity change from the MudForm to the parent through ValidChanged.
        await this.ValidChanged.InvokeAsync(valid);
    }

    #endregion

    #region UI

    /// <summary>
    /// Method for adding a branch to the <see cref="ForkControlNode"/>.
    /// </summary>
    private void AddBranch()
    {
        ((ForkControlNode)Node).AddBranch(new BranchCondition());
    }

    /// <summary>
    /// Remove a branch from the node.
    /// </summary>
    /// <param name="branch">The branch to remove</param>
    private void RemoveBranch(BranchCondition branch)
    {
        // A branch whose NextElementId equals DefaultNextId cannot be removed, so the default next
        // step never points at a branch that no longer exists. Branches sharing that NextElementId
        // are also blocked.
        if (this.Component.DefaultNextId != branch.NextElementId)
        {
            ((ForkControlNode)Node).RemoveBranch(branch);
        }
        else
        {
            // The warning text is provided only under the "hu" key.
            PopupService.ShowToast(ToastType.Warning, new()
            {
                { "hu", "Alapértelmezett ágként van kiválasztva! Nem törölhető!" }
            });
        }
    }

    #endregion
}
