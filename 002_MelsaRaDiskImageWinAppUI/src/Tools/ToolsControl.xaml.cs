/*
 * Hosts the tools list in a wizard-style container. It wires the list's title, button-update and
 * back callbacks so that any back request bubbles up to this control's own MovePreviousCallback.
 * Init must be called before use: it wires the callbacks first, then selects the list's tab and
 * item.
 */
using System.Windows;
using System.Windows.Controls;
using MelsaRa.DiskImage.Shared.Base;

namespace MelsaRa.DiskImage.WinApp.UI.Tools;

/// <summary>
/// Interaction logic for ToolsControl.xaml
/// </summary>
public partial class ToolsControl : BaseControl
{
    public ToolsControl()
    {
        InitializeComponent();
    }

    public void Init()
    {
        InitCallbacks();

        ToolsListControlTab.IsSelected = true;
        ToolsListControl.SetSelected();
    }

    public void RefreshLicense()
    {
        ToolsListControl.Refresh();
    }

    /// <summary>
    /// InitControl runs before ToolsListControl.Init, which sets MovePreviousCallback again to the
    /// same method and then refreshes tool availability.
    /// </summary>
    private void InitCallbacks()
    {
        InitControl(ToolsListControl);
        ToolsListControl.Init(MovePrevious);

        InitWizardCallbacks();
    }

    private void InitWizardCallbacks()
    {
        WizardNavigation.MovePreviousCallback = MovePrevious;
    }

    private void InitControl(BaseControl baseControl)
    {
        baseControl.SetTitleCallback = SetTitleCallback;
        // The delegate captures baseControl, so each button update acts on the control that was
        // registered here.
        baseControl.UpdateButtonsCallback = delegate { WizardNavigation.UpdateWizardButtons(baseControl); };
        baseControl.MovePreviousCallback = MovePrevious;
    }

    /// <summary>
    /// Forwards to the callback set by this control's owner; if that is null, the request is
    /// dropped.
    /// </summary>
    private void MovePrevious()
    {
        MovePreviousCallback?.Invoke();
    }
}
