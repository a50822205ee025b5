/*
 * Code-behind for a wizard step where the user chooses which files and folders go into a backup.
 * The grid is bound to a collection owned by SharedGlobals.DiskImageControl, so selections made
 * here are visible to any other code that reads that collection. Init must be called with a
 * BackupSet before the add, edit, remove or reset actions can save anything. Each of those actions
 * changes the collection and then calls UpdateScan, which re-initialises the collection, copies
 * the resulting list into the backup set and the user settings, saves them, and refreshes the
 * buttons. UpdateButtons keeps the header checkbox, the empty-list placeholder and the folder
 * buttons in step with the list.
 */
using MelsaRa.DiskImage.Shared.Configuration;
using MelsaRa.DiskImage.Shared.Logic.Backup;
using MelsaRa.DiskImage.Shared.Logic.FileObjects;
using MelsaRa.DiskImage.Shared.Logic.Support;
using MelsaRa.DiskImage.Shared.UI.Support;
using MelsaRa.DiskImage.Shared.Base;
using MelsaRa.DiskImage.WinApp.UI.Backup.Controls;
using MelsaRa.DiskImage.WinApp.UI.Controls;
using MelsaRa.Shared.Lib.Base.FileEx;
using MelsaRa.Shared.Lib.Base.Settings;
using MelsaRa.Shared.Lib.UI.Controls;
using MelsaRa.Shared.Lib.UI.Support;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace MelsaRa.DiskImage.WinApp.UI.Backup
{
    public partial class SelectFilesForBackupControl : BaseFilesControl
    {
        /// <summary>
        /// Set by Init. While it is null, UpdateScan skips re-initialising the collection and
        /// persisting the list, and only refreshes the buttons.
        /// </summary>
        BackupSet BackupSet;

        /// <summary>
        /// Read through the shared global on every access rather than stored, so this control
        /// always works on the current shared collection.
        /// </summary>
        DiskImageFileObjectCollection DiskImageFileObjectList => SharedGlobals.DiskImageControl.DiskImageFileObjectList;

        public override bool IsNextEnabled()
        {
            // The wizard can move on only when the collection reports at least one selected entry
            // and completed analysis.
            return DiskImageFileObjectList.AnySelectedAndAnalysisCompleted;
        }

        public override bool IsPreviousCancel()
        {
            return true;
        }

        public SelectFilesForBackupControl()
        {
            InitializeComponent();
            SortKeepingDataGrid = DataGrid;
            // Every item passes this filter, so RefreshFilter redraws the grid without hiding any
            // rows.
            SortKeepingDataGrid.FilterItemCallback = FilterItem;
        }


        public void Init(BackupSet backupSet)
        {
            // The popup callbacks are wired first. DataContext must be set before
            // UpdateDataContext, which returns early unless DataContext is the collection. This
            // call passes true for both flags, whereas UpdateScan passes false for both.
            InitAddBackupItemControl();

            BackupSet = backupSet;
            DataContext = DiskImageFileObjectList;
            UpdateDataContext();

            DiskImageFileObjectList.Init(BackupSet, ScanCompletedCallback, true, true);

            UpdateFoldersButtons();
        }

        /// <summary>
        /// Passed to the collection's Init. The object argument is ignored and only the button
        /// state is refreshed, so Next enablement follows the scan as it finishes.
        /// </summary>
        private void ScanCompletedCallback(DiskImageFileObject diskImageFileObject)
        {
            Refresh();
        }

        public void Refresh()
        {
            UpdateButtons();
        }

        public override void UpdateDataContext()
        {
            if (DataContext == null || (!(DataContext is DiskImageFileObjectCollection)))
            {
                return;
            }

            UpdateButtons();
        }

        void UpdateButtons()
        {
            // The header checkbox mirrors the collection's overall Selected value.
            DataGrid_MarkAllCheckBox.IsChecked = DiskImageFileObjectList.Selected;

            //buttons
            UpdateButtonsCallback?.Invoke();

            // An empty list hides the grid and shows the placeholder instead. Any entry reverses
            // this.
            if (DiskImageFileObjectList.Count == 0)
            {
                DataGrid.Visibility = Visibility.Hidden;
                NoFilesAndFoldersAvailable.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                DataGrid.Visibility = Visibility.Visible; ;
                NoFilesAndFoldersAvailable.Visibility = System.Windows.Visibility.Hidden;
            }

            UpdateFoldersButtons();
        }

        protected override IEnumerable GetFileObjectCollection(IEnumerable fileObjectCollection)
        {
            // Returns the input unchanged, so the base class sees the collection exactly as it is.
            return fileObjectCollection;
        }

        protected bool FilterItem(object e)
        {
            return true;
        }

        private void DiskImagePartitions_MarkedHeader_Checked(object sender, RoutedEventArgs e)
        {
            SelectAll(true);
        }

        private void DiskImagePartitions_MarkedHeader_Unchecked(object sender, RoutedEventArgs e)
        {
            SelectAll(false);
        }

        /// <summary>
        /// Sets Selected on every entry under a wait cursor. If DataContext is not the collection,
        /// nothing changes, but the buttons are still refreshed.
        /// </summary>
        void SelectAll(bool value)
        {
            if (DataContext is DiskImageFileObjectCollection dataSource)
            {
                using (new WaitCursor())
                {
                    foreach (DiskImageFileObject diskImageFileObject in dataSource)
                    {
                        diskImageFileObject.Selected = value;
                    }
                }
            }

            UpdateButtons();
        }

        private void ShowPartitions_Click(object sender, RoutedEventArgs e)
        {
            SortKeepingDataGrid?.RefreshFilter();
        }

        private void SelectStep(TabItem tabItem)
        {
            tabItem.IsSelected = true;
        }

        List<string> GetListOfBackupDrives()
        {
            // Turns a null result from the collection into an empty list so callers can enumerate
            // it without a null check.
            return DiskImageFileObjectList.VolumesWithSelectedFileObjects ?? new List<string>();
        }

        private void DataGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var selectedItem = DataGrid.SelectedItem as DiskImageFileObject;
            if (selectedItem != null)
            {
                
               // A left-button release on a row flips that row's Selected flag, so clicking
               // anywhere on a row toggles it.
               selectedItem.Selected = ! selectedItem.Selected;
                UpdateButtons();
            }
        }

        protected void DataGrid_SelectedCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Only refreshes the buttons when a row is current.
            if (DataGrid.SelectedItem is DiskImageFileObject)
            {
                UpdateButtons();
            }
        }

        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            ShowEditDialog();
        }

        private void ShowEditDialog()
        {
            if (DataGrid.SelectedItem is not null)
            {
                var item = (DiskImageFileObject)DataGrid.SelectedItem;

                // Folder entries open the folder dialog. Every other source type opens the file
                // dialog, in both cases replacing the edited entry.
                if(item.SourceType == DiskImageFileObject.Type.Folder)
                {
                    BrowseForFolder(item);
                    return;
                }

                BrowseForFiles(item);
            }
        }

        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateFoldersButtons();
        }

        void UpdateScan()
        {
            if (BackupSet != null)
            {
                DiskImageFileObjectList.Init(BackupSet, ScanCompletedCallback, false, false);
                // The backup set and the user settings each receive their own clone of the list,
                // so a later change to one does not show up in the other. The user settings are
                // saved right away.
                BackupSet.BackupSettings.UserDefinedFoldersToBackup = SettingsEx.Clone(DiskImageFileObjectList.AllFilesAndFolders);

                SharedConfig.UserSettings.BackupSettings.UserDefinedFoldersToBackup = SettingsEx.Clone(DiskImageFileObjectList.AllFilesAndFolders);
                SharedConfig.UserSettings.Save(false);
            }

            UpdateButtons();
        }



        private void UpdateFoldersButtons()
        {
            // True for one or more selected rows. Edit then acts only on DataGrid.SelectedItem,
            // while Remove acts on all of them.
            var oneSelected = DataGrid.SelectedItems.Count > 0;

            Edit.IsEnabled = oneSelected;
            Remove.IsEnabled = oneSelected;
            AddFolder.IsEnabled = true;
            // Reset stays enabled while the list has entries or default library folders exist to
            // restore.
            Reset.IsEnabled = DiskImageFileObjectList.Count > 0 || BackupSettings.DefaultLibraryFolders.Count > 0;
        }

        private void Remove_Click(object sender, RoutedEventArgs e)
        {
            // Exactly one selected row gets the singular message. Otherwise the count is formatted
            // into the plural text, for example 3.
            var result = MelsaRa.Shared.Lib.UI.Dialogs.MessageBoxEx.Show(DataGrid.SelectedItems.Count == 1 ? MelsaRa.DiskImage.Resources.Properties.Resources.FoldersControl_Remove_1Item_Msg : string.Format(MelsaRa.DiskImage.Resources.Properties.Resources.FoldersControl_Remove_nItems_Msg, DataGrid.SelectedItems.Count), MelsaRa.DiskImage.Resources.Properties.Resources.FoldersControl_Remove_Items_Title, MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                // The selection is copied with ToList first, because removing items from the bound
                // collection can change SelectedItems during the loop.
                foreach (var item in DataGrid.SelectedItems.Cast<DiskImageFileObject>().ToList())
                {
                    if (item != null)
                    {
                        RemoveFileObject(item);
                    }
                }

                // The list is rescanned and saved once, after all removals.
                UpdateScan();
            }
        }

        private void RemoveFileObject(DiskImageFileObject fileObject)
        {
            DiskImageFileObjectList.Remove(fileObject);
        }

        private void BrowseForFiles(DiskImageFileObject fileObject)
        {
            // A null fileObject means adding new files. A non-null one means replacing that entry.
            var pathList = FileDialogs.BrowseForFiles(fileObject?.SourcePath);
            // An empty pick returns here. A null pathList passes this check but is skipped by the
            // null test below.
            if (pathList?.Count < 1)
            {
                return;
            }

            if (pathList?.Count == 1)
            {
                // Picking the same single file as the edited entry changes nothing.
                if (fileObject?.SourcePath == pathList[0])
                {
                    return;
                }
            }

            if (pathList != null)
            {
                // Every path is checked before anything is modified. The first duplicate or
                // network path shows a message and cancels the whole batch, with nothing added or
                // removed.
                foreach (string path in pathList)
                {
                    if (DiskImageFileObjectList.FindExistingFileObject(path) != null)
                    {
                        MelsaRa.Shared.Lib.UI.Dialogs.MessageBoxEx.Show(string.Format(MelsaRa.DiskImage.Resources.Properties.Resources.FoldersControl_Msg_AddFile_AlreadyExists, path), MelsaRa.DiskImage.Resources.Properties.Resources.FoldersControl_Msg_AddFile_AlreadyExists_Title, MessageBoxButton.OK, MessageBoxImage.Information);
                        return;
                    }

                    if (path.IsNetworkPath() || FileOps.IsNetworkDrive(path))
                    {
                        MelsaRa.Shared.Lib.UI.Dialogs.MessageBoxEx.Show(string.Format(MelsaRa.DiskImage.Resources.Properties.Resources.FoldersControl_Msg_AddFile_NetworkPath, path), MelsaRa.DiskImage.Resources.Properties.Resources.FoldersControl_Msg_AddFile_NetworkPath_Title, MessageBoxButton.OK, MessageBoxImage.Information);
                        return;
                    }

                }

                // The edited entry is removed only after validation, so a rejected pick leaves it
                // in place.
                if(! string.IsNullOrEmpty(fileObject?.SourcePath))
                {
                    RemoveFileObject(fileObject);
                }

                foreach (string path in pathList)
                {
                    DiskImageFileObjectList.AddFileToBackup(path);
                }

                UpdateScan();
            }
        }

        private void BrowseForFolder(DiskImageFileObject fileObject)
        {
            // When adding, there is no source path, so the dialog starts from an empty path.
            string path = FileDialogs.BrowseForFolder(fileObject?.SourcePath ?? string.Empty);
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            if (fileObject?.SourcePath == path)
            {
                return;
            }

            // Folders follow the same rules as files: no duplicates and no network locations.
            if (DiskImageFileObjectList.FindExistingFileObject(path) != null)
            {
                MelsaRa.Shared.Lib.UI.Dialogs.MessageBoxEx.Show(string.Format(MelsaRa.DiskImage.Resources.Properties.Resources.FoldersControl_Msg_AddFolder_AlreadyExists, path), MelsaRa.DiskImage.Resources.Properties.Resources.FoldersControl_Msg_AddFolder_AlreadyExists_Title, MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            if (path.IsNetworkPath() || FileOps.IsNetworkDrive(path))
            {
                MelsaRa.Shared.Lib.UI.Dialogs.MessageBoxEx.Show(string.Format(MelsaRa.DiskImage.Resources.Properties.Resources.FoldersControl_Msg_AddFolder_NetworkPath, path), MelsaRa.DiskImage.Resources.Properties.Resources.FoldersControl_Msg_AddFolder_NetworkPath_Title, MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // When editing, the old entry is replaced by the new folder.
            if (!string.IsNullOrEmpty(fileObject?.SourcePath))
            {
                RemoveFileObject(fileObject);
            }

            DiskImageFileObjectList.AddFolderToBackup(path);

            UpdateScan();
        }

        private void Reset_Click(object sender, RoutedEventArgs e)
        {
            var result = MelsaRa.Shared.Lib.UI.Dialogs.MessageBoxEx.Show(MelsaRa.DiskImage.Resources.Properties.Resources.SelectFilesForBackupControl_Reset_Msg, MelsaRa.DiskImage.Resources.Properties.Resources.SelectFilesForBackupControl_Reset_Title, MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                using (new WaitCursor())
                {
                    // The list is replaced with the default library folders, and UpdateScan then
                    // saves that as the user's list.
                    DiskImageFileObjectList.Clear();
                    DiskImageFileObjectList.AddRange(BackupSettings.DefaultLibraryFolders);

                    UpdateScan();
                }
            }
        }

        private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ShowEditDialog();
        }


        bool AddFolderPopupChangedList { get; set; }

        bool IsAddFolderPopupOpen => BackupJobItem_Popup.IsOpen;

        public void InitAddBackupItemControl()
        {
            // The popup's add buttons reuse the browse methods with a null entry, meaning add
            // rather than replace.
            BackupJobItem_AddFolderControl.AddFolderCallback = AddFolderCallback;
            BackupJobItem_AddFolderControl.AddFileCallback = AddFileCallback;
        }

        private void AddFolder_Click(object sender, RoutedEventArgs e)
        {
            // The same button opens the popup or closes it if it is already open.
            if (!IsAddFolderPopupOpen)
            {
                BackupJobItem_Popup.IsOpen = true;
            }
            else
            {
                BackupJobItem_Popup.IsOpen = false;
            }
        }

        private void BackupJobItem_Popup_Closed(object sender, EventArgs e)
        {
            // Only ever cleared here when the popup closes.
            if (AddFolderPopupChangedList)
            {
                AddFolderPopupChangedList = false;
            }
        }

        private void AddFolderCallback()
        {

            // Null marks this as an addition, so no existing entry is removed.
            BrowseForFolder(null);
        }

        private void AddFileCallback()
        {

            BrowseForFiles(null);
        }
    }
}
