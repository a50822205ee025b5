/*
 * Handles the start screen. Create and Integrate record whether WinRE is targeted and start a
 * background worker. The worker disables the control and shows the license dialog; if the license
 * is accepted, it swaps the main view for the progress view and starts it. A reset link appears
 * only when a previous entry's GUID is stored, and it removes that entry.
 */
using Microsoft.Win32;
using MelsaRa.BuildPE.Core;
using MelsaRa.BuildPE.WinApp.Main;
using MelsaRa.BuildPE.WinApp.Properties;
using MelsaRa.Shared.Lib.UI.Dialogs;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using MelsaRa.BuildPE.WinApp.UI.Support;

namespace MelsaRa.BuildPE.WinApp
{
    public partial class MainWindowControl : UserControl
    {

        private BackgroundWorker ProgressWorker = null;

        public MainWindowControl()
        {
            InitializeComponent();

            ProgressWorker = new BackgroundWorker();
            ProgressWorker.DoWork += ProgressWorker_DoWork;

            // "None" marks that no entry is recorded; any other value shows the reset link.
            if (!Settings.Default.LastBlueConGuid.Equals("None"))
                ResetLink.Visibility = Visibility.Visible;

        }

        public bool UseWinRE { get; set; }
        private void Create_Click(object sender, RoutedEventArgs e)
        {
            UseWinRE = false;
            ProgressWorker?.RunWorkerAsync();
        }

        private void Integrate_Click(object sender, RoutedEventArgs e)
        {
            UseWinRE = true;
            ProgressWorker?.RunWorkerAsync();
        }

        private void ProgressWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // DoWork runs off the UI thread, so each UI access goes through Dispatcher.Invoke,
            // which blocks the worker until the delegate returns. The modal license dialog
            // therefore holds the worker until it is closed.
            Dispatcher.Invoke(() => IsEnabled = false);
            try
            {
                Dispatcher.Invoke(() => LicenseCheck());
            }
            finally
            {
                // Runs even when LicenseCheck throws, so the control is never left disabled.
                Dispatcher.Invoke(() => IsEnabled = true);
            }
        }

        private void LicenseCheck()
        {
            LicenseWindow license = new LicenseWindow() { };
            license.ShowDialog();
            if (license.CanContinue)
            {
                if (MainWindow.Instance != null)
                {
                    MainWindow.Instance.MainWindowControl.Visibility = Visibility.Hidden;
                    MainWindow.Instance.ProgressWindowControl.Visibility = Visibility.Visible;
                }
                ProgressWindowControl._this?.Start(UseWinRE);
            }
        }

        private void ResetLink_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxEx.Show(Properties.Resources.RemoveFromBootMenu, Properties.Resources.Reset, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // Guid.Parse throws on a non-GUID string. Cleanup runs before the setting is
                // cleared, so a failure leaves both the link and the stored GUID in place.
                PEHelper.CleanupWinRE(Guid.Parse(Settings.Default.LastBlueConGuid));
                Settings.Default.LastBlueConGuid = "None";
                Settings.Default.Save();
                ResetLink.Visibility = Visibility.Hidden;
            }
        }

        private void AdvancedSettings_Click(object sender, RoutedEventArgs e)
        {
            AdvancedSettingsWindow advanced = new AdvancedSettingsWindow();
            advanced.ShowDialog();
        }
    }
}
