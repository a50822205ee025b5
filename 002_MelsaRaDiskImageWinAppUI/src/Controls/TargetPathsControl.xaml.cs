/*
 * Lets the user edit an ordered list of target folders through a data grid of TargetPathViewModel
 * rows. Update wraps TargetPathList in a new TargetPathCollectionViewModel and makes it the grid's
 * ItemsSource; every later add, edit, remove, reorder or reset works on that view model and not on
 * TargetPathList. ChangedTargetPathList reads the edited result back, ordered by each row's Index.
 * Adding and editing both go through BrowseFolder, which rejects a path that is already in the
 * list. Each change sets HasChanged and then calls UpdateButtons, which re-sorts the grid and
 * works out which buttons are enabled.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using MelsaRa.DiskImage.WinApp.UI.Controls;
using MelsaRa.DiskImage.Shared.Logic.Info;
using MelsaRa.DiskImage.Shared.ViewModel;
using MelsaRa.DiskImage.Shared.UI.Support;
using MelsaRa.DiskImage.Shared.Configuration;
using MelsaRa.Shared.Lib.UI.Dialogs;

using DiskImageResources = MelsaRa.DiskImage.Resources.Properties.Resources;

namespace MelsaRa.DiskImage.WinApp.UI.Controls
{
    /// <summary>
    /// Interaction logic for TargetPathsControl.xaml
    /// </summary>
    public partial class TargetPathsControl : System.Windows.Controls.UserControl
    {
        public bool HasChanged { get; private set; }

        /// <summary>
        /// Read only by Update; edits made in the grid never write back to this collection.
        /// </summary>
        public TargetPathCollection TargetPathList { get; set; } = new();

        /// <summary>
        /// Needs Update or Reset to have set ItemsSource first; while ItemsSource is still null,
        /// OrderBy throws.
        /// </summary>
        public TargetPathCollection ChangedTargetPathList
        {
            get
            {
                var changedTargetPathList = new TargetPathCollection();

                foreach (var folder in ((TargetPathCollectionViewModel)DataGrid.ItemsSource).OrderBy(p => p.Index))
                {
                    changedTargetPathList.Add(folder.TargetPath);
                }

                return changedTargetPathList;
            }
        }

        public TargetPathsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A null folder means adding a row, and the browser then starts from an empty path.
        /// </summary>
        private void BrowseFolder(TargetPathViewModel folder)
        {
            var newPath = FileDialogs.BrowseForFolder(folder?.Path ?? string.Empty);

            // An empty result means the dialog was cancelled.
            if (string.IsNullOrEmpty(newPath))
            {
                return;
            }

            if (folder?.Path == newPath)
            {
                return;
            }

            // A duplicate path is reported to the user and nothing changes, whether the path came
            // from an add or an edit.
            if (((TargetPathCollectionViewModel)DataGrid.ItemsSource).Exists(newPath))
            {
                MessageBoxEx.Show(string.Format(DiskImageResources.FoldersControl_Msg_AddFolder_AlreadyExists, newPath),
                                DiskImageResources.FoldersControl_Msg_AddFolder_AlreadyExists_Title,
                                MessageBoxButton.OK,
                                MessageBoxImage.Information);

                return;
            }

            if (folder is null)
            {
                // The new row's index is the current row count, so with 3 rows it gets index 3 and
                // lands at the end.
                folder = new TargetPathViewModel(new TargetPath(newPath), DataGrid.Items.Count);
                ((TargetPathCollectionViewModel)DataGrid.ItemsSource).Add(folder);
            }
            else
            {
                folder.Path = newPath;
            }

            HasChanged = true;
            UpdateButtons();
        }

        private void AddFolder_Click(object sender,
                                     RoutedEventArgs e)
        {
            BrowseFolder(null);
        }

        private void Edit_Click(object sender,
                                RoutedEventArgs e)
        {
            ShowEditDialog();
        }

        private void ShowEditDialog()
        {
            if (DataGrid.SelectedItem is not null)
            {
                BrowseFolder((TargetPathViewModel)DataGrid.SelectedItem);
            }
        }

        private void Remove_Click(object sender,
                                  RoutedEventArgs e)
        {
            var msg = (DataGrid.SelectedItems.Count == 1)
                      ? DiskImageResources.FoldersControl_Remove_1Item_Msg
                      : string.Format(DiskImageResources.FoldersControl_Remove_nItems_Msg, DataGrid.SelectedItems.Count);

            if (MessageBoxEx.Show(msg,
                                  DiskImageResources.FoldersControl_Remove_Items_Title,
                                  MessageBoxButton.YesNo,
                                  MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                // The selected rows are copied first, because removing rows from ItemsSource
                // changes SelectedItems while it is being enumerated.
                var deletelist = new TargetPathCollectionViewModel();

                foreach (TargetPathViewModel folder in DataGrid.SelectedItems)
                {
                    deletelist.Add(folder);
                }

                foreach (TargetPathViewModel folder in deletelist.Cast<TargetPathViewModel>().ToList())
                {
                    if (folder is not null)
                    {
                        ((TargetPathCollectionViewModel)DataGrid.ItemsSource).Remove(folder);
                        HasChanged = true;
                    }
                }

                ((TargetPathCollectionViewModel)DataGrid.ItemsSource).RefreshIndex();

                UpdateButtons();
            }
        }

        private void DataGrid_SelectionChanged(object sender,
                                               SelectionChangedEventArgs e)
        {
            UpdateButtons();
        }


        public void Update()
        {
            // A new view model is built on every call, which drops any unsaved grid edits.
            DataGrid.ItemsSource = new TargetPathCollectionViewModel(TargetPathList);

            UpdateButtons();
        }

        private void UpdateButtons()
        {
            // The grid is sorted on column 0 before the selection is read.
            DataGrid.Sort(0, ListSortDirection.Ascending);

            var selectCount = DataGrid.SelectedItems.Count;

            MoveUp.IsEnabled = selectCount == 1 && DataGrid.SelectedIndex > 0;
            // With 4 rows, a selected index of 3 disables MoveDown, and an index of 0 disables
            // MoveUp.
            MoveDown.IsEnabled = selectCount == 1 && DataGrid.SelectedIndex < DataGrid.Items.Count - 1;
            // Unlike Remove, Edit needs exactly one selected row.
            Edit.IsEnabled = selectCount == 1;
            Remove.IsEnabled = selectCount >= 1;
            AddFolder.IsEnabled = true;
        }

        private void Reset_Click(object sender,
                                 RoutedEventArgs e)
        {
            if (MessageBoxEx.Show(DiskImageResources.FoldersControl_Reset_Msg,
                                  DiskImageResources.FoldersControl_Reset_Title,
                                  MessageBoxButton.YesNo,
                                  MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                // Only the grid's view model is replaced; TargetPathList keeps its entries, and
                // the defaults reach callers through ChangedTargetPathList.
                DataGrid.ItemsSource = new TargetPathCollectionViewModel(BackupSettings.DefaultTargetFolders);

                HasChanged = true;
                UpdateButtons();
            }
        }

        private void DataGrid_MouseDoubleClick(object sender,
                                               MouseButtonEventArgs e)
        {
            ShowEditDialog();
        }

        private void MoveUp_Click(object sender,
                                  RoutedEventArgs e)
        {
            // The index is valid here only because MoveUp is enabled just for a single selection
            // with an index above 0.
            var index = DataGrid.SelectedIndex;
            ((TargetPathCollectionViewModel)DataGrid.ItemsSource).MoveUp(index);

            HasChanged = true;
            UpdateButtons();
        }

        private void MoveDown_Click(object sender,
                                    RoutedEventArgs e)
        {
            var index = DataGrid.SelectedIndex;
            ((TargetPathCollectionViewModel)DataGrid.ItemsSource).MoveDown(index);

            HasChanged = true;
            UpdateButtons();
        }
    }
}
