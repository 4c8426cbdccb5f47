/*
 * Edits the ElementId, FixedTime and TimeSelector entries of a TimingStep's Parameters dictionary
 * inside a MudBlazor dialog. OnInitialized copies any existing entries into three bound
 * properties, and the input fields write back into those properties through their ValueChanged
 * callbacks. Submit then rebuilds Parameters from the properties and closes the dialog. Cancel
 * closes without touching Parameters, so anything typed into the fields is discarded. The three
 * properties are the only state shared between loading, editing and saving.
 */
using Velranex.Core.Interfaces.Services;
using Velranex.Core.Models.Language;
using Velranex.Core.Views.Components.General;
using Velranex.Core.Views.ViewLogic;
using Velranex.Workflow.Models.WorkflowElements.Template;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velranex.Workflow.Editor.Views.Components.Dialogs;

public class TimingStepParametersDialog : ComponentBase
{
    /// <summary>
    /// The integer passed to each Open/Add call is a sequence number that Blazor's diff uses to
    /// match frames between renders, so each call site keeps its own constant; reusing or
    /// reordering them would make updates land on the wrong elements.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddAttribute(1, "TitleContent", (RenderFragment)(titleBuilder =>
        {
            titleBuilder.OpenComponent<ContentHeader>(2);
            titleBuilder.AddAttribute(3, "HeaderText", "TODO: Manual parameters settings");
            titleBuilder.CloseComponent();
        }
        ));
        builder.AddAttribute(4, "DialogContent", (RenderFragment)(contentBuilder =>
        {
            contentBuilder.OpenComponent<MudNumericField<int?>>(5);
            contentBuilder.AddAttribute(6, "Label", "TODO: ElementId");
            contentBuilder.AddAttribute(7, "Clearable", true);
            // Value and ValueChanged together form a two-way binding: each edit stores the number
            // in ElementId and re-renders with it, and clearing the field stores null.
            contentBuilder.AddAttribute(8, "Value", ElementId);
            contentBuilder.AddAttribute(9, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => ElementId = value));
            contentBuilder.CloseComponent();
            contentBuilder.AddMarkupContent(10, "\r\n\r\n        ");
            contentBuilder.OpenComponent<MudTextField<string>>(11);
            contentBuilder.AddAttribute(12, "Value", TimeSelector);
            // Edits go through TimeSelectorChanged rather than a direct assignment, so an emptied
            // field becomes null and Submit leaves the key out.
            contentBuilder.AddAttribute(13, "ValueChanged", EventCallback.Factory.Create<string>(this, TimeSelectorChanged));
            contentBuilder.AddAttribute(14, "Label", "TODO: TimeSelector");
            contentBuilder.AddAttribute(15, "Clearable", true);
            contentBuilder.CloseComponent();
            contentBuilder.AddMarkupContent(16, "\r\n\r\n        ");
            contentBuilder.OpenComponent<MudTextField<string>>(17);
            contentBuilder.AddAttribute(18, "Value", FixedTime);
            contentBuilder.AddAttribute(19, "ValueChanged", EventCallback.Factory.Create<string>(this, FixedTimeChanged));
            contentBuilder.AddAttribute(20, "Label", "TODO: FixedTime");
            contentBuilder.AddAttribute(21, "Clearable", true);
            contentBuilder.CloseComponent();
        }
        ));
        builder.AddAttribute(22, "DialogActions", (RenderFragment)(actionsBuilder =>
        {
            actionsBuilder.OpenComponent<MudButton>(23);
            actionsBuilder.AddAttribute(24, "Variant", Variant.Filled);
            actionsBuilder.AddAttribute(25, "Color", Color.Primary);
            // Submit is the only path that writes Parameters back to the TimingStep.
            actionsBuilder.AddAttribute(26, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
            actionsBuilder.AddAttribute(27, "ChildContent", (RenderFragment)(buttonBuilder =>
            {
                buttonBuilder.AddContent(28, Localization.GetString<CoreLanguageModel>(x => x.General.Save));
            }
            ));
            actionsBuilder.CloseComponent();
            actionsBuilder.AddMarkupContent(29, "\r\n\r\n        ");
            actionsBuilder.OpenComponent<MudButton>(30);
            actionsBuilder.AddAttribute(31, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            actionsBuilder.AddAttribute(32, "ChildContent", (RenderFragment)(buttonBuilder =>
            {
                buttonBuilder.AddContent(33, Localization.GetString<CoreLanguageModel>(x => x.General.Cancel));
            }
            ));
            actionsBuilder.CloseComponent();
        }
        ));
        builder.CloseComponent();
    }

    [CascadingParameter]
    private MudDialogInstance MudDialog { get; set; } = new MudDialogInstance();

    public int? ElementId { get; set; }

    public string FixedTime { get; set; }

    public string TimeSelector { get; set; }

    [Inject]
    private ILocalizationService Localization { get; set; }

    [Inject]
    private PopupService popupService { get; set; }

    [Parameter]
    public TimingStep TimingStep { get; set; }

    protected override void OnInitialized()
    {
        // Escape, backdrop clicks and the corner close button are all disabled, so the dialog can
        // only end through the Save or Cancel buttons.
        MudDialog.SetOptions(new DialogOptions
        {
            CloseOnEscapeKey = false,
            BackdropClick = false,
            Position = DialogPosition.TopCenter,
            CloseButton = false,
            MaxWidth = MaxWidth.Small
        });
        // Requires TimingStep to be set and, when Parameters is not null, to be a
        // Dictionary<string, object>; any other type throws InvalidCastException. ElementId must
        // be stored as a boxed int or null, because unboxing another numeric type such as long to
        // int? throws. A missing key leaves its property at null.
        if (TimingStep.Parameters != null)
        {
            if (((Dictionary<string, object>)TimingStep.Parameters).Keys.Contains("ElementId"))
            {
                ElementId = (int?)((Dictionary<string, object>)TimingStep.Parameters)["ElementId"];
            }
            if (((Dictionary<string, object>)TimingStep.Parameters).Keys.Contains("FixedTime"))
            {
                FixedTime = (string)((Dictionary<string, object>)TimingStep.Parameters)["FixedTime"];
            }
            if (((Dictionary<string, object>)TimingStep.Parameters).Keys.Contains("TimeSelector"))
            {
                TimeSelector = (string)((Dictionary<string, object>)TimingStep.Parameters)["TimeSelector"];
            }
        }
    }

    private void TimeSelectorChanged(string timeSelector)
    {
        // Maps both null and "" to null so a cleared field and an untouched one look the same to
        // Submit.
        if (string.IsNullOrEmpty(timeSelector))
        {
            TimeSelector = null;
        }
        else
        {
            TimeSelector = timeSelector;
        }
    }

    private void FixedTimeChanged(string fixedTime)
    {
        if (string.IsNullOrEmpty(fixedTime))
        {
            FixedTime = null;
        }
        else
        {
            FixedTime = fixedTime;
        }
    }

    private void Submit()
    {
        // A new dictionary replaces the old one, so entries cleared in the dialog and any keys
        // other than these three are dropped. Example: ElementId cleared and FixedTime set to
        // "abc" leaves Parameters holding only FixedTime = "abc".
        TimingStep.Parameters = new Dictionary<string, object>();
        if (ElementId.HasValue)
        {
            ((Dictionary<string, object>)TimingStep.Parameters).Add("ElementId", ElementId);
        }
        if (FixedTime != null)
        {
            ((Dictionary<string, object>)TimingStep.Parameters).Add("FixedTime", FixedTime);
        }
        if (TimeSelector != null)
        {
            ((Dictionary<string, object>)TimingStep.Parameters).Add("TimeSelector", TimeSelector);
        }
        // Closing rather than cancelling lets the caller tell a saved result from a cancelled one
        // and read the updated TimingStep.
        MudDialog?.Close();
    }

    private void Cancel()
    {
        // Parameters stays exactly as it was when the dialog opened.
        MudDialog?.Cancel();
    }
}
