/*
 * A WPF control with two tabs: one lists backup sets and one lists report files, and both lists
 * are built from the backup sets in the global settings. Refresh registers the toolbar back
 * button, rebuilds both list view models and switches between the list and the empty placeholder.
 * It runs on Init and again after any import, delete, move or report delete that succeeds.
 * Selection changes in either list come back through UpdateButtons, and requests the control does
 * not handle itself go up through BackupSetSelectedCallback. The host should assign both public
 * callbacks before Init, so that the first refresh can reach its header update.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MelsaRa.DiskImage.Resources.Properties;
using MelsaRa.DiskImage.Shared.Configuration;
using MelsaRa.DiskImage.Shared.Logic.Backup;
using MelsaRa.DiskImage.Shared.UI.Support;
using MelsaRa.DiskImage.Shared.ViewModel;
using MelsaRa.DiskImage.WinApp.Main;
using MelsaRa.DiskImage.WinApp.UI.ManageBackups.Support;
using MelsaRa.DiskImage.WinApp.UI.Restore.Dialogs;

namespace MelsaRa.DiskImage.WinApp.UI.ManageBackups
{
    /// <summary>
    /// Interaction logic for BackupSetCollectionControl.xaml
    /// </summary>
    public partial class BackupSetCollectionControl : UserControl
    {
        public BackupSetCollectionControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only performs the first Refresh. The host calls it after wiring the callbacks, so the
        /// initial title and explanation update reaches the host.
        /// </summary>
        public void Init()
        {
            Refresh();
        }        

        #region Manage

        //============================================================================
        private void ManageBackupSetSelected()
        {
            // Sends the list's current selection with Manage; it may be null when nothing is
            // selected. The host only opens the detail view when the object is a
            // BackupSetViewModel.
            BackupSetSelectedCallback?.Invoke(BackupSetEventEnum.Manage, BackupListControl.SelectedItem);
        }

        //============================================================================
        private void RunBackupSetAgainSelected()
        {
            // Both the selection and its set must be non-null. The set is flagged RunImmediately
            // before the Backup event is raised, and the BackupSet itself is sent rather than its
            // view model.
            if (BackupListControl.SelectedItem?.BackupSet != null)
            {
                BackupListControl.SelectedItem.BackupSet.RunImmediately = true;
                BackupSetSelectedCallback?.Invoke(BackupSetEventEnum.Backup, BackupListControl.SelectedItem.BackupSet);
            }
        }        

        //============================================================================
        private void UpdateButtons()
        {
            // Only the button strip of the active tab shows. Hidden keeps its layout space, unlike
            // the Collapsed used for the individual buttons below.
            BackupsButtonGrid.Visibility = Tab_Backups.IsSelected ? Visibility.Visible : Visibility.Hidden;
            ReportsButtonGrid.Visibility = Tab_Reports.IsSelected ? Visibility.Visible : Visibility.Hidden;

            if (Tab_Backups.IsSelected)
            {
                // In this chained assignment, Manage and StartBackupAgain get the value and it is
                // also stored in visibility. Delete and Move then get the same value, so all four
                // appear or collapse together depending on whether any backup set exists.
                var visibility = ManageButton.Visibility =
                    StartBackupAgainButton.Visibility =
                        AreBackupsAvailable ? Visibility.Visible : Visibility.Collapsed;

                DeleteButton.Visibility = MoveButton.Visibility = visibility;

                // Delete needs any selection, Move needs a selected backup that has files, and
                // Manage and run-again need exactly one set selected.
                DeleteButton.IsEnabled = BackupListControl.AtLeastOneSelected;
                MoveButton.IsEnabled = BackupListControl.AtLeastOneSelectedBackupHasFiles;
                ManageButton.IsEnabled = BackupListControl.IsOnlyOneBackupSetSelected;
                StartBackupAgainButton.IsEnabled = BackupListControl.IsOnlyOneBackupSetSelected;
            }
            else
            {
                // All four report buttons share one rule, at least one selected report, although
                // show, save and open act only on the single SelectedItem.
                DeleteReportButton.IsEnabled = ReportListControl.AtLeastOneSelected;
                SaveReportAsButton.IsEnabled = ReportListControl.AtLeastOneSelected;
                OpenReportButton.IsEnabled = ReportListControl.AtLeastOneSelected;
                ShowReportButton.IsEnabled = ReportListControl.AtLeastOneSelected;
            }
        }

        //============================================================================
        // Callback
        protected bool FilterItem(object e)
        {
            // Accepts every item, so both lists show all their entries.
            return true;
        }

        //============================================================================
        // Callback
        private void NoItemsFoundCallback(bool value)
        {
            // The flag is ignored. Any change in a list's empty state just asks the host to
            // recompute its title and explanation.
            UpdateTitleAndExplanationCallback?.Invoke();
        }

        //============================================================================
        public void Refresh()
        {
            // The back button is re-registered on each refresh. The lambda reads
            // BackupSetSelectedCallback only when pressed, then raises ManageBackupListCancelled
            // with no object.
            MainWindow.Instance?.MainToolbarControl.SetBackButton(true,() =>
            {
                BackupSetSelectedCallback?.Invoke(
                    BackupSetEventEnum.ManageBackupListCancelled, null);
            });

            // Both lists are rebuilt from the current settings, so sets that were imported,
            // deleted or moved show up at once.
            InitBackupListControl();
            InitReportListControl();

            // Runs after both lists are rebuilt because it sets visibility and button states from
            // the same settings.
            UpdatePlaceholder();
        }

        #endregion

        #region Init
        //============================================================================
        private void InitBackupListControl()
        {
            // A new view model is built from the current BackupSets collection on every refresh,
            // replacing the previous DataContext.
            var backupSetCollectionViewModel = new BackupSetCollectionViewModel(SharedConfig.GlobalSettings.BackupSets);
            BackupListControl.DataContext = backupSetCollectionViewModel;
            BackupListControl.UpdateDataContext();

            // Gives the list ManageBackupSetSelected as its item action and UpdateButtons, so
            // button states follow the list's selection.
            BackupListControl.Init(ManageBackupSetSelected, UpdateButtons, 
                FilterItem, NoItemsFoundCallback);
        }        

        //============================================================================
        private void InitReportListControl()
        {
            // The report list is derived from the same BackupSets collection, not loaded from a
            // separate source.
            var reportFileCollectionViewModel = new ReportFileCollectionViewModel(SharedConfig.GlobalSettings.BackupSets);
            ReportListControl.DataContext = reportFileCollectionViewModel;
            ReportListControl.UpdateDataContext();

            ReportListControl.Init(ShowReport, UpdateButtons, FilterItem, 
                NoItemsFoundCallback);
        }

        #endregion

        #region Placeholder

        /// <summary>
        /// A null BackupSets gives null &gt; 0, which is false. A null collection and an empty one
        /// therefore both count as no backups.
        /// </summary>
        public bool AreBackupsAvailable => SharedConfig.GlobalSettings.BackupSets?.Count > 0;

        //============================================================================
        private void UpdatePlaceholder()
        {
            // Exactly one of the list and the NoBackupsAvailable placeholder is visible at a time.
            BackupListControl.Visibility = AreBackupsAvailable ? Visibility.Visible : Visibility.Collapsed;
            NoBackupsAvailable.Visibility = AreBackupsAvailable ? Visibility.Collapsed : Visibility.Visible;

            UpdateButtons();
            UpdateTitleAndExplanationCallback?.Invoke();
        }

        #endregion

        #region Event Handlers

        //============================================================================
        private void ImportBackup_Click(object sender, RoutedEventArgs e)
        {
            string? backupPath = FileDialogs.BrowseForBackupFile(MelsaRa.DiskImage.Resources.Properties.Resources.BrowseForFile_OpenFile_Title, 
                true, true, true);

            // Nothing happens when the browse dialog returns null.
            if (backupPath != null)
            {
                (BackupSet backupSet, BackupFile backupFile)? importedBackup = 
                    MainWindow.Instance?.LoadOrImportBackupFile(backupPath, false);
                // A null result skips everything, including when MainWindow.Instance is null.
                if (importedBackup != null)
                {
                    // Refreshes first so the imported set is already in the list, then wraps Item1
                    // (the BackupSet) in a new view model and opens it in the manage view.
                    Refresh();

                    BackupSetSelectedCallback?.Invoke(BackupSetEventEnum.Manage, 
                        new BackupSetViewModel(importedBackup.Value.Item1));
                }
            }
        }

        //============================================================================
        private void ManageButton_Click(object sender, RoutedEventArgs e)
        {
            ManageBackupSetSelected();
        }

        //============================================================================
        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            // Only a true result notifies the main window, clears the status bar and rebuilds the
            // lists.
            bool result = BackupListControl.DeleteSelectedBackups();
            if (result)
            {
                MainWindow.Instance?.BackupsChanged();
                MainWindow.Instance?.StatusBarControl.ResetStatus();
                Refresh();
            }
        }

        //============================================================================
        private void Move_Click(object sender, RoutedEventArgs e)
        {
            // Unlike delete, a successful move only rebuilds the lists, without calling
            // BackupsChanged or resetting the status.
            bool result = BackupListControl.MoveSelectedBackups();
            if (result)
            {
                Refresh();
            }
        }

        //============================================================================
        private void StartBackupAgainButton_Click(object sender, RoutedEventArgs e)
        {
            RunBackupSetAgainSelected();
        }

        //============================================================================
        private void DeleteReportButton_Click(object sender, RoutedEventArgs e)
        {
            // A successful report delete clears the status and rebuilds both lists, because the
            // report list comes from the same refresh.
            bool result = ReportListControl.DeleteSelectedReports();
            if (result)
            {
                MainWindow.Instance?.StatusBarControl.ResetStatus();
                Refresh();
            }
        }

        //============================================================================
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Changing tabs swaps which button strip is visible and re-evaluates the enable rules
            // for that tab.
            UpdateButtons();
        }

        //============================================================================
        private void ShowReportButton_Click(object sender, RoutedEventArgs e)
        {
            ShowReport();
        }

        //============================================================================
        private void ShowReport()
        {
            // Only the single SelectedItem is shown, even when several reports are selected.
            var item = ReportListControl.SelectedItem;
            if (item != null)
            {
                // Show does not wait for the dialog to close, so this handler returns at once.
                RestoreInfoDialog dialog = new(item.ReportFile, false);
                dialog.Show();
            }
        }

        //============================================================================
        private void SaveReportAsButton_Click(object sender, RoutedEventArgs e)
        {
            var item = ReportListControl.SelectedItem;
            if (item != null)
            {
                ReportFileHelper.SaveReportAs(item);
            }
        }

        //============================================================================
        private void OpenReportButton_Click(object sender, RoutedEventArgs e)
        {
            var item = ReportListControl.SelectedItem;
            if (item != null)
            {
                ReportFileHelper.OpenReport(item);
            }
        }

        //============================================================================
        #endregion

        public Action<BackupSetEventEnum, object> BackupSetSelectedCallback;
        /// <summary>
        /// Called after each placeholder update and whenever a list reports a change in its empty
        /// state. Nothing happens while it is unset.
        /// </summary>
        public Action UpdateTitleAndExplanationCallback;
    }
}
