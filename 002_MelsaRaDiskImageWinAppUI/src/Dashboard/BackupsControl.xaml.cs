/*
 * Shows the most recent backup set from global settings in a single BackupSetControl, or collapses
 * that control when no set exists, then toggles an info text and reports DoneOverview to the main
 * window. BackupSetSelectedCallback is copied into the child only during Init. A callback assigned
 * later does not reach the child until the next Init or Refresh.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MelsaRa.DiskImage.Shared.Configuration;
using MelsaRa.DiskImage.Shared.Logic.Backup;
using MelsaRa.DiskImage.Shared.Logic.Status;
using MelsaRa.DiskImage.Shared.ViewModel;
using MelsaRa.DiskImage.WinApp.Main;
using MelsaRa.DiskImage.WinApp.UI.ManageBackups;

namespace MelsaRa.DiskImage.WinApp.UI.Dashboard
{
    public partial class BackupsControl : UserControl
    {
        /// <summary>
        /// Copied into BackupSetControl only when Init finds a backup set.
        /// </summary>
        public Action<BackupSetEventEnum, object> BackupSetSelectedCallback { get; set; }

        public BackupsControl()
        {
            InitializeComponent();
        }

        public void Init()
        {
            var backupSet = SharedConfig.GlobalSettings.MostRecentBackupSet;

            if (backupSet != null)
            {
                // A fresh view model is built on every Init, so the display follows the current
                // settings rather than an earlier snapshot.
                var backupSetViewModel = new BackupSetViewModel(backupSet);
                this.BackupSetControl.DataContext = backupSetViewModel;
                this.BackupSetControl.BackupSetSelectedCallback = BackupSetSelectedCallback;
                this.BackupSetControl.Visibility = Visibility.Visible;
            }
            else
            {
                this.BackupSetControl.Visibility = Visibility.Collapsed;
            }

            UpdateNotification();
        }

        private void UpdateNotification()
        {
            // Either flag being true hides the text; it is visible only when a backup was created
            // and a set exists.
            this.InfoText.Visibility = 
                (SharedConfig.GlobalSettings.BackupWasNeverCreated || SharedConfig.GlobalSettings.NoBackupSetExists) ? Visibility.Collapsed : Visibility.Visible;

            // When MainWindow.Instance is null, the stats update is skipped.
            MainWindow.Instance?.UpdateStats(ProgressEnum.DoneOverview);
        }

        public void Refresh()
        {
            // A refresh is a full re-Init, including a rebuilt view model and the callback copied
            // again.
            Init();
        }
    }
}
