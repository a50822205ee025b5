/*
 * Turns dashboard button clicks into ActionEventEnum values handed to a callback set by the owner,
 * so this control performs no action of its own. The clone button is gated on trial state in two
 * places. RefreshLicense sets the button's availability, and the click handler checks again and
 * shows a modal dialog instead of raising the event. When no callback is set, every click except a
 * trial-mode clone click does nothing.
 */
using MelsaRa.DiskImage.Shared.Configuration;
using MelsaRa.DiskImage.WinApp.UI.Main.Support;
using MelsaRa.Shared.Lib.UI.Controls;
using MelsaRa.Shared.Lib.UI.Dialogs;
using System;
using System.Windows;
using System.Windows.Controls;

namespace MelsaRa.DiskImage.WinApp.UI.Dashboard
{
    public partial class ActionsControl : UserControl
    {
        /// <summary>
        /// DashboardControl's DashboardEventCallback setter forwards its value here. While this is
        /// null, the null-conditional invokes below skip silently.
        /// </summary>
        public Action<ActionEventEnum> DashboardEventCallback { get; set; }

        public ActionsControl()
        {
            InitializeComponent();
        }

        public void RefreshLicense()
        {
            // Availability is only recomputed when this is called, so it must run again after the
            // trial state changes.
            this.Clone.SetAvailability(!SharedConfig.IsTrial);
        }

        #region Buttons

        private void ManageBackups_Click(object sender, RoutedEventArgs e)
        {
            DashboardEventCallback?.Invoke(ActionEventEnum.ManageBackups);
        }

        private void Tools_AddClick(object sender, RoutedEventArgs e)
        {
            DashboardEventCallback?.Invoke(ActionEventEnum.Tools);
        }

        private void BackupPC_AddClick(object sender, RoutedEventArgs e)
        {
            DashboardEventCallback?.Invoke(ActionEventEnum.CreatePCBackup);
        }

        private void BackupDrives_AddClick(object sender, RoutedEventArgs e)
        {
            DashboardEventCallback?.Invoke(ActionEventEnum.CreateDrivesBackup);
        }

        private void BackupFiles_AddClick(object sender, RoutedEventArgs e)
        {
            DashboardEventCallback?.Invoke(ActionEventEnum.CreateFilesBackup);
        }

        private void ManageBackups_AddClick(object sender, RoutedEventArgs e)
        {
            DashboardEventCallback?.Invoke(ActionEventEnum.ManageBackups);
        }

        private void Clone_AddClick(object sender, RoutedEventArgs e)
        {
            // Rechecked at click time, so an outdated availability state still cannot raise
            // CloneDisks in trial mode; the return skips the callback after the modal dialog
            // closes.
            if (SharedConfig.IsTrial)
            {
                var trialDlg = new NotAvailableInTrialDialog(SharedGlobals.OpenBuyNow);
                trialDlg.ShowDialog();
                return;
            }

            DashboardEventCallback?.Invoke(ActionEventEnum.CloneDisks);
        }

        #endregion
    }
}
