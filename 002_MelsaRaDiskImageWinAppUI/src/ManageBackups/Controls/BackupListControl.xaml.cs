/*
 * Shows the backup sets of a BackupSetCollectionViewModel in a sorted, filtered grid and reports
 * selection and emptiness to its host through the callbacks given to Init. Every selection change,
 * filter refresh and new data context runs Update, which calls the host's button callback and then
 * the no-items callback. Deleting goes through DeleteBackupSets, which asks with
 * DeleteBackupDialog, removes each set with DeleteBackupSet and saves the global settings once;
 * ManageOneBackupControl uses the same path for a single set. Moving collects the existing files,
 * moves them one by one and also saves the settings once.
 */
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MelsaRa.DiskImage.Shared.Base;
using MelsaRa.DiskImage.Shared.Configuration;
using MelsaRa.DiskImage.Shared.Logic.Backup;
using MelsaRa.DiskImage.Shared.UI.Support;
using MelsaRa.DiskImage.Shared.ViewModel;
using MelsaRa.DiskImage.WinApp.UI.ManageBackups.Dialogs;
using MelsaRa.Shared.Lib.UI.Dialogs;
using MelsaRa.Shared.Lib.UI.Support;
using static MelsaRa.DiskImage.Shared.Logic.Backup.BackupSet;
using BackupSet = MelsaRa.DiskImage.Shared.Logic.Backup.BackupSet;
using Logging = MelsaRa.Shared.Lib.Base.Logging;

namespace MelsaRa.DiskImage.WinApp.UI.ManageBackups.Controls;

using Texts = MelsaRa.DiskImage.Resources.Properties.Resources;

/// <summary>
/// The backup sets of the manage-backups screen; deletes sets (with what the user chooses to go
/// with them) and moves their backup files to another folder.
/// </summary>
public partial class BackupListControl : BaseFilesControl
{
    private Action DoubleClickCallback { get; set; }

    private Action UpdateButtonsCallback2 { get; set; }

    private Action<bool> NoItemsFoundCallback { get; set; }

    public BackupSetViewModel SelectedItem => DataGrid.SelectedItem as BackupSetViewModel;

    public bool AtLeastOneSelected => DataGrid.SelectedItems.Count > 0;

    public bool IsOnlyOneBackupSetSelected => DataGrid.SelectedItems.Count == 1;

    public bool AtLeastOneSelectedBackupHasFiles => Selected.Any(p => p.BackupSet.BackupFiles.CountOfExistingBackups > 0);

    private List<BackupSetViewModel> Selected => DataGrid.SelectedItems.OfType<BackupSetViewModel>().ToList();

    public BackupListControl()
    {
        InitializeComponent();
        SortKeepingDataGrid = DataGrid;
    }

    /// <summary>
    /// Must run before the list is used: it stores the host's callbacks, hands the filter to the
    /// grid, and calls Update at once so the host's buttons and empty hint match the current items.
    /// </summary>
    public void Init(Action doubleClickCallback, Action updateButtonsCallback, Func<object, bool> filterItemCallback, Action<bool> noItemsFoundCallback)
    {
        DoubleClickCallback = doubleClickCallback;
        UpdateButtonsCallback2 = updateButtonsCallback;
        SortKeepingDataGrid.FilterItemCallback = filterItemCallback;
        NoItemsFoundCallback = noItemsFoundCallback;
        Update();
    }

    public override void UpdateDataContext()
    {
        // Any other data context is ignored and leaves the grid's items as they were.
        if (DataContext is not BackupSetCollectionViewModel backupSets)
            return;
        SetItemSource(backupSets, 2, ListSortDirection.Descending, 0, ListSortDirection.Ascending);
        Update();
    }

    public override void RefreshFilter()
    {
        base.RefreshFilter();
        Update();
    }

    public override void Update()
    {
        UpdateButtonsCallback2?.Invoke();
        // The host gets true while the grid holds at least one item and false when it is empty.
        NoItemsFoundCallback?.Invoke(DataGrid.Items.Count != 0);
    }

    protected override IEnumerable GetFileObjectCollection(IEnumerable fileObjectCollection) => fileObjectCollection;

    private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        DoubleClickCallback?.Invoke();
        e.Handled = true;
    }

    private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        Update();
    }

    /// <summary>
    /// Deletes the selected sets after asking what goes with them; true when the user confirmed
    /// and the deletion was tried.
    /// </summary>
    public bool DeleteSelectedBackups()
    {
        return DeleteBackupSets(Selected.Select(p => p.BackupSet).ToList());
    }

    internal static bool DeleteBackupSets(List<BackupSet> selected)
    {
        // An empty selection asks nothing and counts as not confirmed.
        if (selected.Count == 0)
            return false;
        // The first choice keeps the backup files and deletes the reports; the task is offered
        // only if some set has a planned schedule or is a hotplug set, and then deleting it is
        // preselected.
        var request = new DeletionRequest
        {
            DeleteBackups = false,
            DeleteReports = true,
            HasScheduledTask = selected.Any(p => p.Schedule?.IsPlanned == true || p.IsHotplug),
        };
        request.DeleteTask = request.HasScheduledTask;
        var dialog = new DeleteBackupDialog(selected.Count, request);
        if (dialog.ShowDialog() != true)
            return false;
        var order = dialog.WhatShallBeDeleted;
        // Deleting backup files needs a second Yes; any other answer cancels the whole deletion
        // and nothing is removed.
        if (order.DeleteBackups && MessageBoxEx.Show(Texts.BackupSetManageControl_DeleteExistingBackups_Msg, Texts.BackupSetManageControl_DeleteExistingBackups_Title,
                MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            return false;

        bool success = true;
        using (new WaitCursor())
        {
            foreach (var backupSet in selected)
            {
                // &= still calls DeleteBackupSet for every set after a failure: with three sets
                // where the second fails, all three are handled and success ends false.
                success &= DeleteBackupSet(backupSet, order);
            }
            SharedConfig.GlobalSettings.Save(false);
        }
        MessageBoxEx.Show(success ? Texts.BackupSetManageControl_DeleteBackup_Success_Text : Texts.BackupSetManageControl_DeleteBackup_Error_Text,
            success ? Texts.BackupSetManageControl_DeleteBackup_Success_Title : Texts.BackupSetManageControl_DeleteBackup_Error_Title,
            MessageBoxButton.OK, success ? MessageBoxImage.Information : MessageBoxImage.Error);
        // True even when a set failed, since the user confirmed and the deletion was tried; the
        // message above tells the outcome.
        return true;
    }

    /// <summary>
    /// The set leaves the list; its backup files, reports and task go as the order says. False when
    /// a file could not be deleted.
    /// </summary>
    private static bool DeleteBackupSet(BackupSet backupSet, DeletionRequest order)
    {
        Logging.Internals.Log?.Info($"Delete backup set {backupSet.ID} (backups: {order.DeleteBackups}, reports: {order.DeleteReports}, task: {order.DeleteTask})");
        bool success = true;
        if (order.DeleteBackups)
        {
            // Files already marked deleted are skipped; each other file gets the same order, and
            // one failing file makes the result false without stopping the rest.
            foreach (var backupFile in backupSet.BackupFiles.Where(p => !p.FileDeleted))
                success &= backupFile.Delete(BackupFile.DeletionReasonType.UserRequest, order);
        }
        if (order.DeleteReports)
            success &= backupSet.Reports.Delete();
        if (order.DeleteTask)
            backupSet.Schedule?.DeleteTask();
        // The set is removed from the settings whether or not its files went; the caller saves the
        // settings afterwards.
        SharedConfig.GlobalSettings.BackupSets.Remove(backupSet);
        return success;
    }

    /// <summary>
    /// Moves the existing backup files of the selected sets into a folder the user picks; true when
    /// a file was moved.
    /// </summary>
    public bool MoveSelectedBackups()
    {
        // Only files that exist and are not marked deleted are moved; with none, no folder dialog
        // is shown and the method returns false. The dialog starts in the folder of the first
        // file.
        var backupFiles = Selected.SelectMany(p => p.BackupSet.BackupFiles).Where(p => p.FileExists && !p.FileDeleted).ToList();
        string folder = backupFiles.Count > 0 ? FileDialogs.BrowseForFolder(Path.GetDirectoryName(backupFiles[0].Filename)) : null;
        if (string.IsNullOrEmpty(folder))
            return false;

        bool moved = false;
        var failed = new List<string>();
        using (new WaitCursor())
        {
            foreach (var backupFile in backupFiles)
            {
                try
                {
                    string target = Path.Combine(folder, Path.GetFileName(backupFile.Filename));
                    // A file already in the chosen folder (paths compared ignoring case) is not
                    // moved, but UpdatePath still runs for it.
                    if (!string.Equals(target, backupFile.Filename, StringComparison.OrdinalIgnoreCase))
                        File.Move(backupFile.Filename, target);
                    // moved turns true as soon as one file's path was updated, even if others
                    // fail.
                    if (backupFile.UpdatePath(folder))
                        moved = true;
                    else
                        failed.Add(backupFile.Filename);
                }
                catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
                {
                    Logging.Internals.Log?.Error("Backup file could not be moved: " + backupFile.Filename, ex);
                    failed.Add(backupFile.Filename);
                }
            }
            SharedConfig.GlobalSettings.Save(false);
        }
        if (failed.Count > 0)
        {
            // All failed paths are shown in one message, one per line.
            MessageBoxEx.Show(string.Format(Texts.BackupListControl_Move_Failed, string.Join(Environment.NewLine, failed)), Texts.Error, MessageBoxButton.OK, MessageBoxImage.Error);
        }
        return moved;
    }
}
