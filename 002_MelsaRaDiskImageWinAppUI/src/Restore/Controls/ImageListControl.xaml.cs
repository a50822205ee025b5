/*
 * Shows backup files in a data grid, together with a banner for the worst file status, a checkbox
 * to include deleted backups, and a placeholder grid when the list is empty. The host calls Init
 * with callbacks for double-click, button updates, item filtering and the empty state. It sets
 * DataContext to a backup file collection and calls UpdateDataContext, which hands the collection
 * to the base class; GetFileObjectCollection drops deleted entries unless the checkbox is enabled
 * and checked. Selection changes, filter refreshes and clicks all go through Update, which calls
 * the host's button callback and refreshes the placeholder. The status bar shows the total and
 * selected counts.
 */
using MelsaRa.DiskImage.Shared.Base;
using MelsaRa.DiskImage.Shared.Logic.Backup;
using MelsaRa.DiskImage.Shared.Logic.Status;
using MelsaRa.DiskImage.Shared.UI.Support;
using MelsaRa.DiskImage.Shared.ViewModel;
using MelsaRa.DiskImage.WinApp.Main;
using MelsaRa.DiskImage.WinApp.UI.Controls;
using MelsaRa.DiskImage.WinApp.UI.Restore.Dialogs;
using MelsaRa.DiskImage.WinApp.UI.Shared;
using MelsaRa.Shared.Lib.UI.Controls;
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Properties = MelsaRa.DiskImage.Resources.Properties;

namespace MelsaRa.DiskImage.WinApp.UI.Restore.Controls
{
    /// <summary>
    /// Interaction logic for ImageListControl.xaml
    /// </summary>
    public partial class ImageListControl : BaseFilesControl
    {
        #region Properties

        /// <summary>
        /// True for exactly one selected row. Deleted entries count too, so a single selected
        /// deleted backup also qualifies.
        /// </summary>
        public bool IsOnlyOneBackupSelected
        {
            get
            {
                return SelectedCount == 1;
            }
        }

        /// <summary>
        /// Returns the number of selected items including deleted items
        /// </summary>
        public int SelectedCount
        {
            get
            {
                // A null SelectedItems collection counts as zero.
                int nr = DataGrid.SelectedItems?.Count ?? 0;
                return nr;
            }

        }

        /// <summary>
        /// Returns the number of selected items excluding deleted items
        /// </summary>
        public int SelectedCountWithExistingFiles
        {
            // Counts only selected backup view models whose file has no deletion reason; other
            // item types are ignored. Example: three selected rows with one deleted give 3 for
            // SelectedCount and 2 here.
            get
            {
                int nr = 0;
                var items = DataGrid.SelectedItems;
                if (items != null)
                {
                    foreach (var i in items)
                    {
                        if (i is BackupFileViewModel backup)
                        {
                            if (backup.BackupFile.DeletionReason == BackupFile.DeletionReasonType.None)
                            {
                                nr++;
                            }
                        }
                    }
                }
                return nr;
            }

        }

        public BackupFileViewModel SelectedItem
        {
            get
            {
                // Null when nothing is selected or the selected item is not a backup view model.
                // With several rows selected, this is the grid's primary selected item.
                return DataGrid.SelectedItem as BackupFileViewModel;
            }
        }

        /// <summary>
        /// Set by Init; any of them may be null, and each is invoked through the null-conditional
        /// operator.
        /// </summary>
        Action DoubleClickCallback { get; set; }
        Action UpdateButtonsCallback2 { get; set; }
        Action<bool> NoItemsFoundCallback { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor for ImageListControl
        /// </summary>
        public ImageListControl()
        {
            InitializeComponent();
            // Registers the grid with the base class. Init goes through this reference to install
            // the item filter.
            SortKeepingDataGrid = DataGrid;
        }

        #endregion
        #region Public Methods

        public void Init(Action doubleClickCallback, Action updateButtonsCallback, Func<object, bool> filterItemCallback, Action<bool> noItemsFoundCallback)
        {
            DoubleClickCallback = doubleClickCallback;
            UpdateButtonsCallback2 = updateButtonsCallback;

            if (SortKeepingDataGrid != null)
            {
                SortKeepingDataGrid.FilterItemCallback = filterItemCallback;
            }

            NoItemsFoundCallback = noItemsFoundCallback;

            // Update runs the button callback and refreshes the placeholder.
            // UpdateInfoPanelControl must run before the block below: it enables the deleted-files
            // checkbox, and GetFileObjectCollection includes deleted entries only while that
            // checkbox is both enabled and checked.
            Update();
            UpdateInfoPanelControl();

            // When some backups were deleted and the collection reports a total size of zero, the
            // checkbox is checked and the item source rebuilt, so the deleted entries show instead
            // of an empty list.
            if (((DataContext as BackupFileCollectionViewModel)?.AtLeastOneFileWasDeleted ?? false) && (DataContext as BackupFileCollectionViewModel)?.SizeOfBackups == 0)
            {
                //A backup was deleted. Show a checkbox that shows deleted backup as well. Initially "show deleted" is checked.
                ShowDeletedBackupFiles.IsChecked = true;
                UpdateDataContext();
            }
        }


        /// <summary>
        /// Searches for the given backup file and selects it if it exists.
        /// </summary>
        /// <param name="backupFileID"></param>
        public void SelectItem(Guid backupFileID)
        {
            // Walks the items the grid currently shows, so a deleted backup that has been filtered
            // out cannot be selected. The first match wins, and no match leaves the selection
            // unchanged. Each item is cast to BackupFileViewModel, so any other item type throws.
            foreach (BackupFileViewModel i in DataGrid.Items)
            {
                if (i.BackupFile.ID == backupFileID)
                {
                    DataGrid.SelectedItem = i;
                    break;
                }
            }
        }

        private void UpdateInfoPanelControl()
        {
            // Banner priority is Failed, then Warning, then relocated files, and only one message
            // is shown. With none of these, or with a DataContext of another type, the banner is
            // collapsed.
            if ((DataContext as BackupFileCollectionViewModel)?.WorstFileStatus == StatusEnum.Failed)
            {
                InfoPanelControl.Status = InfoPanelStatus.Error;
                InfoPanelControl.Text = Properties.Resources.BackupListControl_Backup_Error;
                InfoPanelControl.Visibility = Visibility.Visible;
            }
            else if ((DataContext as BackupFileCollectionViewModel)?.WorstFileStatus == StatusEnum.Warning)
            {
                InfoPanelControl.Status = InfoPanelStatus.Warning;
                InfoPanelControl.Text = Properties.Resources.BackupListControl_Backup_Warning;
                InfoPanelControl.Visibility = Visibility.Visible;
            }
            else if ((DataContext as BackupFileCollectionViewModel)?.AtLeastOneFileWasRelocated ?? false)
            {
                InfoPanelControl.Status = InfoPanelStatus.Information;
                InfoPanelControl.Text = Properties.Resources.BackupListControl_Backup_Relocated;
                InfoPanelControl.Visibility = Visibility.Visible;
            }
            else
            {
                InfoPanelControl.Visibility = Visibility.Collapsed;
            }

            // The checkbox is usable only while the collection contains deleted files. Disabling
            // it also makes GetFileObjectCollection drop deleted entries even if the box stays
            // checked.
            if ((DataContext as BackupFileCollectionViewModel)?.AtLeastOneFileWasDeleted ?? false)
            {
                ShowDeletedBackupFiles.IsEnabled = true;
                ShowDeletedBackupFiles.Visibility = Visibility.Visible;
            }
            else
            {
                ShowDeletedBackupFiles.IsEnabled = false;
                ShowDeletedBackupFiles.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Row was double clicked. View the detail data
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            DoubleClickCallback?.Invoke();
            // Marking the event handled stops this routed double-click from reaching handlers
            // further up the tree.
            e.Handled = true;
        }

        protected override IEnumerable GetFileObjectCollection(IEnumerable fileObjectCollection)
        {
            // Collections of any other type pass through unchanged. An unset (null) check state
            // counts as unchecked.
            if (fileObjectCollection is not BackupFileCollectionViewModel || (ShowDeletedBackupFiles.IsEnabled && (ShowDeletedBackupFiles.IsChecked ?? false)))
                return fileObjectCollection;

            // Keeps only entries whose file has no deletion reason.
            return ((BackupFileCollectionViewModel)fileObjectCollection).Where<BackupFileViewModel>(p => p.BackupFile.DeletionReason == BackupFile.DeletionReasonType.None);
        }

        /// <summary>
        /// Specify UI upates that may be affected by filtering
        /// </summary>
        void UpdateButtons()
        {
            UpdateButtonsCallback2?.Invoke();
            UpdatePlaceholder();
        }

        #endregion

        #region BaseFileControl Implementation

        /// <summary>
        /// Override RefreshFilter button to also call the local Update (instead of Base.Updtae)
        /// </summary>
        public override void RefreshFilter()
        {
            // The base refresh runs first, so the placeholder check in Update sees the filtered
            // item count.
            base.RefreshFilter();
            Update();
        }

        public override void UpdateDataContext()
        {
            // Any other DataContext is ignored, which also keeps the cast in UpdateStatusBar valid
            // on this path.
            if ((DataContext == null) || !(DataContext is BackupFileCollectionViewModel))
            {
                return;
            }

            // Called after DataContext changes and on every click of the deleted-files checkbox,
            // so the item source always reflects the current checkbox state.
            SetItemSource(DataContext as BackupFileCollectionViewModel, 1, ListSortDirection.Descending, -1, ListSortDirection.Ascending);

            Update();
            UpdateStatusBar();
        }

        #endregion


        #region Events

        private void DataGridRow_MouseRightButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Checks if the data grid is currently empty and thus the pplaceholder must be shown.
        /// </summary>
        void UpdatePlaceholder()
        {
            // The callback gets true when the grid has rows. Hidden, unlike Collapsed, keeps the
            // layout space of whichever grid is not shown.
            var listIsNotEmpty = DataGrid.Items.Count != 0;
            NoItemsFoundCallback?.Invoke(listIsNotEmpty);

            RestoreControlGrid.Visibility = listIsNotEmpty ? Visibility.Visible : Visibility.Hidden;
            RestoreControlGrid_Empty.Visibility = listIsNotEmpty ? Visibility.Hidden : Visibility.Visible;
        }

        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes refresh both the host's buttons and the selected count in the
            // status bar.
            Update();
            UpdateStatusBar();
        }

        private void ShowDeletedBackupFiles_Click(object sender, RoutedEventArgs e)
        {
            UpdateDataContext();
        }

        #endregion

        #region Private Methods

        public override void Update()
        {
            UpdateButtons();
        }

        /// <summary>
        /// Updates the status bar based count of backups and the selected count.
        /// </summary>
        private void UpdateStatusBar()
        {
            var selected = GetSelected();

            // The total comes from the whole DataContext collection. The selected figure is passed
            // only when at least one row is selected, otherwise null. The cast requires
            // DataContext to be a BackupFileCollectionViewModel.
            MainWindow.Instance?.StatusBarControl.UpdateBackupStats(((BackupFileCollectionViewModel)DataContext).DisplayCount, selected.Count > 0 ? selected.DisplayCount : null);
        }

        public BackupFileCollectionViewModel GetSelected()
        {
            // Copies the selected rows into a new collection, so changes to it leave the grid's
            // selection untouched. Every selected item is cast to BackupFileViewModel.
            var list = new BackupFileCollectionViewModel();
            if (DataGrid.SelectedItems != null)
            {
                foreach (var i in DataGrid.SelectedItems.Cast<BackupFileViewModel>())
                {
                    list.Add(i);
                }
            }
            return list;
        }

        private void DataGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Update runs only when the click left a backup view model selected.
            if (DataGrid.SelectedItem is BackupFileViewModel backupFile)
            {
                Update();
            }
        }

        #endregion
    }
}
