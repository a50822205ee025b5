/*
 * Lets the user pick backup entries to restore. On load, the root is scanned on a worker thread
 * unless it already has children. The grid then lists one folder's children at a time.
 * Double-clicks move down into a folder or up through the ".." row, and column clicks re-sort the
 * list. Check box clicks and folder changes recompute the status line and the OK button from the
 * whole root, not just the shown folder. Closing the window during the scan only raises
 * ScanWasCancelled, which the load handler checks after its await so that it leaves the grid
 * alone.
 */
using System.ComponentModel;
using System.Linq;
using System.Security;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using MelsaRa.DiskImage.Shared.Logic.Backup;
using MelsaRa.DiskImage.Shared.Logic.FileObjects;
using MelsaRa.DiskImage.Shared.Support;
using MelsaRa.DiskImage.WinApp.UI.Restore.Support;
using MelsaRa.Shared.Lib.UI.Support;

namespace MelsaRa.DiskImage.WinApp.UI.Restore.Dialogs
{
    /// <summary>
    /// Browses the tree of an image or file backup one folder at a time and marks the files and
    /// folders to restore in the given root. The backup is read the first time only.
    /// </summary>
    public partial class RestoreSelectFilesDialog : Window
    {
        private readonly BackupFile BackupFile;
        private readonly BackupFileObject Root;
        private readonly SecureString Password;
        private BackupFileObject CurrentFolder;
        private bool IsScanning;
        /// <summary>
        /// The current grid sort starts ascending by FullPath and survives folder changes, because
        /// ShowFolder applies it again to every new list.
        /// </summary>
        private ListSortDirection SortDirection = ListSortDirection.Ascending;
        private string SortColumn = "FullPath";

        /// <summary>
        /// True when the user stopped the reading of the backup; the root is then incomplete.
        /// </summary>
        public bool ScanWasCancelled { get; private set; }

        public RestoreSelectFilesDialog(BackupFile backupFile, BackupFileObject root, SecureString password)
        {
            InitializeComponent();
            this.CenterWindow();
            BackupFile = backupFile;
            Root = root;
            Password = password;
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // A null Children list makes the comparison false, so a root without a child list is
            // scanned as well.
            if (Root.Children?.Count > 0)
            {
                ShowFolder(Root);
                return;
            }

            IsScanning = true;
            ScanPanel.Visibility = Visibility.Visible;
            FileGrid.Visibility = Visibility.Hidden;
            // InitRoot runs off the UI thread so the window stays responsive while the backup is
            // read, and the await resumes on the UI thread.
            await Task.Run(() => Root.InitRoot(BackupFile.Filename, Password));
            // Window_Closing sets this while the scan runs; the window is closing then, so none of
            // its controls are updated.
            if (ScanWasCancelled)
            {
                return;
            }
            IsScanning = false;
            ScanPanel.Visibility = Visibility.Collapsed;
            FileGrid.Visibility = Visibility.Visible;
            ShowFolder(Root);
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (IsScanning)
            {
                ScanWasCancelled = true;
            }
        }

        /// <summary>
        /// Lists the folder's children, below a ".." entry when it has a parent.
        /// </summary>
        private void ShowFolder(BackupFileObject folder)
        {
            using (new WaitCursor())
            {
                CurrentFolder = folder;
                PathText.Text = folder.IsRoot ? BackupFile.Filename : folder.FullPath;

                var items = new List<BackupFileObjectViewModel>();
                if (!folder.IsRoot)
                {
                    // The ".." row wraps a new object that is not part of the tree;
                    // double-clicking it goes to the current folder's parent.
                    items.Add(new BackupFileObjectViewModel { BackupFileObject = new BackupFileObject { IsSpecialParentFolder = true } });
                }
                if (folder.Children != null)
                {
                    items.AddRange(folder.Children.Select(p => new BackupFileObjectViewModel { BackupFileObject = p }));
                }
                FileGrid.ItemsSource = items;
                // A new ItemsSource gets a new default view without the custom comparer, so the
                // sort has to be set again.
                ApplySort();
            }
            UpdateStatus();
        }

        private void ApplySort()
        {
            if (CollectionViewSource.GetDefaultView(FileGrid.ItemsSource) is ListCollectionView view)
            {
                view.CustomSort = Comparer<BackupFileObjectViewModel>.Create(new BackupFileObjectVMComparer(SortDirection, SortColumn).Compare);
            }
            foreach (var column in FileGrid.Columns)
            {
                // Only the column being sorted shows a sort arrow; the arrows of all other columns
                // are cleared.
                column.SortDirection = column.SortMemberPath == SortColumn ? SortDirection : null;
            }
        }

        private void FileGrid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            // Marking the event handled stops the grid's own sort, which would replace the custom
            // comparer. Clicking the sorted column while it is ascending makes it descending, and
            // any other click sorts ascending. For example, clicking Size after FullPath
            // descending gives Size ascending.
            e.Handled = true;
            SortDirection = e.Column.SortMemberPath == SortColumn && SortDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
            SortColumn = e.Column.SortMemberPath;
            ApplySort();
        }

        private void FileGridRow_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if ((sender as DataGridRow)?.DataContext is not BackupFileObjectViewModel item)
            {
                return;
            }
            if (item.IsSpecialParentFolder)
            {
                // A folder without a parent falls back to the root.
                ShowFolder(CurrentFolder.Parent ?? Root);
            }
            else if (item.IsFolder)
            {
                ShowFolder(item.BackupFileObject);
            }
            e.Handled = true;
        }

        private void SelectCheckBox_Click(object sender, RoutedEventArgs e)
        {
            UpdateStatus();
        }

        private void UpdateStatus()
        {
            // The statistics and the OK state cover the whole root, so selections made in other
            // folders still count.
            TextBlockHelper.SetFormattedText(StatusText, StatsHelper.GetStatsString(Root));
            OKButton.IsEnabled = Root.AtLeastOneChildSelected;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
