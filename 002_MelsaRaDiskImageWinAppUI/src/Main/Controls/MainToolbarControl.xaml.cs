/*
 * Forwards the Settings, log viewer and About clicks as ActionEventEnum values through
 * ToolbarEventCallback, and lets each screen give the Back button its own action; PreviousButton
 * hands that same button to the wizards that wire it up themselves.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MelsaRa.DiskImage.Shared.Utils;
using MelsaRa.DiskImage.WinApp.UI.Main.Support;

namespace MelsaRa.DiskImage.WinApp.UI.Main.Controls;

/// <summary>
/// The main window's toolbar. Its Back button is the wizards' shared Previous button; screens
/// without a wizard navigation take it over with SetBackButton.
/// </summary>
public partial class MainToolbarControl : UserControl
{
    public MainToolbarControl()
    {
        InitializeComponent();
    }

    public Button PreviousButton => BackButton;

    public Action<ActionEventEnum> ToolbarEventCallback { get; set; }

    /// <summary>
    /// Clears the button's earlier click handlers before adding backAction, so each call replaces
    /// the Back action; a null backAction leaves no handler added here, and the button is
    /// re-enabled in every case.
    /// </summary>
    public void SetBackButton(bool visible, Action backAction)
    {
        BackButton.RemoveRoutedEventHandlers(Button.ClickEvent);
        if (backAction != null)
        {
            BackButton.Click += (s, e) => backAction();
        }
        BackButton.IsEnabled = true;
        BackButton.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
    }

    private void SettingsButton_Click(object sender, RoutedEventArgs e) => ToolbarEventCallback?.Invoke(ActionEventEnum.Settings);

    private void LogViewerButton_Click(object sender, RoutedEventArgs e) => ToolbarEventCallback?.Invoke(ActionEventEnum.LogViewer);

    private void AboutButton_Click(object sender, RoutedEventArgs e) => ToolbarEventCallback?.Invoke(ActionEventEnum.About);
}
