/*
 * Shows one backup set's backups in ImageListControl and turns the buttons into events for the
 * host. Restores, deletion of the set and cancelling go out through ActionClickEventCallback; Back
 * and Backup now go either to that callback or, outside the dashboard, to the wizard's
 * MovePrevious and MoveNext callbacks, depending on the flag Init stores. Single backups are
 * deleted here; afterwards the main window is told and Init rebuilds the list.
 */
using System.Linq;
using System.Windows;
using MelsaRa.DiskImage.Shared.Base;
using MelsaRa.DiskImage.Shared.Configuration;
using MelsaRa.DiskImage.Shared.Logic.Backup;
using MelsaRa.DiskImage.Shared.ViewModel;
using MelsaRa.DiskImage.WinApp.Main;
using MelsaRa.DiskImage.WinApp.UI.ManageBackups.Controls;
using MelsaRa.DiskImage.WinApp.UI.ManageBackups.Dialogs;
using MelsaRa.DiskImage.WinApp.UI.Restore.Dialogs;
using MelsaRa.Shared.Lib.UI.Dialogs;
using MelsaRa.Shared.Lib.UI.Support;
using static MelsaRa.DiskImage.Shared.Logic.Backup.BackupSet;
using BackupSet = MelsaRa.DiskImage.Shared.Logic.Backup.BackupSet;

namespace MelsaRa.DiskImage.WinApp.UI.ManageBackups;

using Texts = MelsaRa.DiskImage.Resources.Properties.Resources;

/// <summary>
/// One backup set (its DataContext, a BackupSetViewModel): its status and schedule, its backups, and
/// what can be done with them: restore drives or files, details, delete, back up now.
/// </summary>
public partial class ManageOneBackupControl : BaseControl
{
    /// <summary>
    /// Receives a BackupFile for the restore events, the BackupSet for Backup, and the view model
    /// for cancelling and deletion; Init also hands it to BackupSetControl, so it must be set
    /// before Init.
    /// </summary>
    public Action<BackupSetEventEnum, object> ActionClickEventCallback { get; set; }

    /// <summary>
    /// The backup to select when the page opens, e.g. a file given on the command line.
    /// </summary>
    public Guid? SelectedBackupFileID { get; set; }

    /// <summary>
    /// On the dashboard the set's events go to the main window; in the manage screen Back and
    /// Next go to ManageBackupsControl.
    /// </summary>
    private bool FromDashboard;

    private BackupSetViewModel BackupSetViewModel => DataContext as BackupSetViewModel;

    private BackupSet BackupSet => BackupSetViewModel?.BackupSet;

    public ManageOneBackupControl()
    {
        InitializeComponent();
    }

    public override bool IsNextVisible() => false;

    /// <summary>
    /// Needs DataContext set beforehand; without a set it only stores the flag. Each call builds a
    /// new collection view model for the list, which is how a deletion here refreshes the page.
    /// </summary>
    public void Init(bool fromDashboard)
    {
        FromDashboard = fromDashboard;
        if (BackupSet == null)
            return;
        BackupSetControl.BackupSetSelectedCallback = ActionClickEventCallback;
        Title = BackupSetViewModel.DisplayBackupTitle;
        // Line breaks in the source text become commas so it fits one line.
        Explanation = BackupSetViewModel.MapBackupSourceText(BackupSet).Replace(Environment.NewLine, ", ");
        MainWindow.Instance?.MainToolbarControl.SetBackButton(true, GoBack);

        ImageListControl.DataContext = new BackupFileCollectionViewModel(BackupSet, BackupSet.BackupFiles);
        ImageListControl.UpdateDataContext();
        // Every backup passes the filter, and the empty-list report is ignored.
        ImageListControl.Init(ShowDetails, UpdateButtons, _ => true, _ => { });
        // SelectedBackupFileID must be set before Init to take effect.
        if (SelectedBackupFileID is Guid id)
            ImageListControl.SelectItem(id);
        UpdateButtons();
    }

    private void GoBack()
    {
        if (FromDashboard)
            ActionClickEventCallback?.Invoke(BackupSetEventEnum.ManageOneBackupCancelled, BackupSetViewModel);
        else
            MovePreviousCallback?.Invoke();
    }

    /// <summary>
    /// Null unless exactly one backup is selected, so restores and details work on a single backup.
    /// </summary>
    private BackupFile SelectedBackupFile => ImageListControl.IsOnlyOneBackupSelected ? ImageListControl.SelectedItem?.BackupFile : null;

    private void UpdateButtons()
    {
        var backupFile = SelectedBackupFile;
        // Restores need a file that exists and is not marked deleted, and a file backup can only
        // restore files. Details work on any single selection, and delete needs at least one
        // selected backup with an existing file.
        bool exists = backupFile is { FileExists: true, FileDeleted: false };
        RestoreDrivesButton.IsEnabled = exists && !backupFile.IsFileBackup;
        RestoreFilesButton.IsEnabled = exists;
        DetailsButton.IsEnabled = backupFile != null;
        DeleteButton.IsEnabled = ImageListControl.SelectedCountWithExistingFiles > 0;
        UpdateButtonsCallback?.Invoke();
    }

    private void RestoreDrivesButton_Click(object sender, RoutedEventArgs e)
    {
        // A whole-PC set is restored as the PC; the main window maps that to its drives.
        Restore(BackupSet.BackupScope == BackupScope.CombinedDisksAndFolders ? BackupSetEventEnum.RestorePC : BackupSetEventEnum.RestoreDrives);
    }

    private void RestoreFilesButton_Click(object sender, RoutedEventArgs e)
    {
        Restore(BackupSetEventEnum.RestoreFiles);
    }

    private void Restore(BackupSetEventEnum restoreEvent)
    {
        if (SelectedBackupFile != null)
            ActionClickEventCallback?.Invoke(restoreEvent, SelectedBackupFile);
    }

    private void DetailsButton_Click(object sender, RoutedEventArgs e)
    {
        ShowDetails();
    }

    private void ShowDetails()
    {
        if (ImageListControl.SelectedItem != null)
            new RestoreInfoDialog(BackupSet, ImageListControl.SelectedItem, true).Show();
    }

    private void BackupNowButton_Click(object sender, RoutedEventArgs e)
    {
        // Set before either route so the set is backed up now rather than only saved.
        BackupSet.RunImmediately = true;
        if (FromDashboard)
            ActionClickEventCallback?.Invoke(BackupSetEventEnum.Backup, BackupSet);
        else
            MoveNextCallback?.Invoke();
    }

    private void DeleteSetButton_Click(object sender, RoutedEventArgs e)
    {
        // The set goes through the same dialogs as in the backup list; HasBeenDeleted follows any
        // confirmed deletion, even when some files failed.
        if (BackupListControl.DeleteBackupSets([BackupSet]))
            ActionClickEventCallback?.Invoke(BackupSetEventEnum.HasBeenDeleted, BackupSetViewModel);
    }

    /// <summary>
    /// Deletes the selected backups that still exist, after asking whether their reports go too.
    /// </summary>
    private void DeleteButton_Click(object sender, RoutedEventArgs e)
    {
        // Backups already marked deleted are left out; if none remain, nothing is asked.
        var backupFiles = ImageListControl.GetSelected().Select(p => p.BackupFile).Where(p => !p.FileDeleted).ToList();
        if (backupFiles.Count == 0)
            return;
        // Files and reports are preselected; with no scheduled task the task choice stays hidden
        // and off.
        var dialog = new DeleteBackupDialog(backupFiles.Count, new DeletionRequest { DeleteBackups = true, DeleteReports = true });
        if (dialog.ShowDialog() != true)
            return;
        // If another backup still depends on one of these, a second Yes is needed; any other
        // answer cancels.
        if (backupFiles.Any(p => p.HasDependingAndNotDeletedBackups) &&
            MessageBoxEx.Show(Texts.ManageOneBackupControl_DeleteDependingBackups_Msg, Texts.BackupSetManageControl_DeleteExistingBackups_Title,
                MessageBoxButton.YesNo, MessageBoxImage.Warning, false) != MessageBoxResult.Yes)
            return;

        bool success = true;
        using (new WaitCursor())
        {
            foreach (var backupFile in backupFiles)
                success &= backupFile.Delete(BackupFile.DeletionReasonType.UserRequest, dialog.WhatShallBeDeleted);
            SharedConfig.GlobalSettings.Save(false);
        }
        MessageBoxEx.Show(success ? Texts.BackupSetManageControl_DeleteBackup_Success_Text : Texts.BackupSetManageControl_DeleteBackup_Error_Text,
            success ? Texts.BackupSetManageControl_DeleteBackup_Success_Title : Texts.BackupSetManageControl_DeleteBackup_Error_Title,
            MessageBoxButton.OK, success ? MessageBoxImage.Information : MessageBoxImage.Error);
        // The main window is told before Init rebuilds this page from the changed set.
        MainWindow.Instance?.BackupsChanged();
        Init(FromDashboard);
    }
}
