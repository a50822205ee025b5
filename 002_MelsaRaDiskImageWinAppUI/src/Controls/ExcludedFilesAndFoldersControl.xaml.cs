/*
 * Lets the user keep a list of excluded folder paths in a data grid and edit that list in place.
 * The grid is bound once, in the constructor, to the FileFolderList instance. Add, Edit, Remove
 * and Reset change that collection and set HasChanged. Each of them then calls Update, which
 * refreshes the button states and calls RefreshFilter on the grid. Edit and Remove act on the
 * grid's current selection, and both Remove and Reset ask the user to confirm first.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using MelsaRa.DiskImage.Shared.Logic.Support;
using MelsaRa.DiskImage.WinApp.UI.Settings.Dialogs;
using MelsaRa.DiskImage.Shared.Configuration;
using MelsaRa.DiskImage.Shared.Configuration.Settings;
using MelsaRa.Shared.Lib.UI.Dialogs;

using DiskImageResources = MelsaRa.DiskImage.Resources.Properties.Resources;

namespace MelsaRa.DiskImage.WinApp.UI.Controls
{
    /// <summary>
    /// Interaction logic for ExcludedFileFoldersControl.xaml
    /// </summary>
    public partial class ExcludedFilesAndFoldersControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Set to true by any add, edit, remove or reset that goes through; nothing in this control
        /// sets it back to false.
        /// </summary>
        public bool HasChanged { get; private set; }

        /// <summary>
        /// The grid keeps the instance that is present when the constructor runs, so hosting code
        /// should fill this collection rather than assign a new one.
        /// </summary>
        public FileFolderObjectCollection FileFolderList { get; set; } = new();

        public ExcludedFilesAndFoldersControl()
        {
            InitializeComponent();

            ExcludedFoldersDataGrid.ItemsSource = FileFolderList;
        }

        private void AddFolder_Click(object sender,
                                     RoutedEventArgs e)
        {
            var dlg = new EditDialog(null);

            if (dlg.ShowDialog() == true)
            {
                // A confirmed dialog with a null Path adds nothing and leaves HasChanged as it
                // was.
                if (dlg.Path is not null)
                {
                    FileFolderList.Add(new FileFolderObject(dlg.Path));
                    HasChanged = true;
                    Update();
                }
            }
        }

        private void Edit_Click(object sender,
                                RoutedEventArgs e)
        {
            ShowEditDialog();
        }

        private void ShowEditDialog()
        {
            // With several rows selected, SelectedItem gives only one of them, so Edit changes a
            // single folder.
            if (ExcludedFoldersDataGrid.SelectedItem is FileFolderObject folder)
            {
                var dlg = new EditDialog(folder);

                if (dlg.ShowDialog() == true)
                {
                    // Cancelling, or confirming with the same path, leaves the list and HasChanged
                    // untouched.
                    if (dlg.Path is not null && folder.Path != dlg.Path)
                    {
                        folder.Path = dlg.Path;
                        HasChanged = true;
                        Update();
                    }
                }
            }
        }

        private void Remove_Click(object sender,
                                  RoutedEventArgs e)
        {
            // With one row selected the fixed message is used; with three selected, 3 is formatted
            // into the plural message.
            var msg = (ExcludedFoldersDataGrid.SelectedItems.Count == 1)
                      ? DiskImageResources.Remove_1Item_Msg
                      : string.Format(DiskImageResources.Remove_nItems_Msg, ExcludedFoldersDataGrid.SelectedItems.Count);

            if (MessageBoxEx.Show(msg,
                                  DiskImageResources.Remove_Items_Title,
                                  MessageBoxButton.YesNo,
                                  MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                // The selection is copied with ToList first, because removing rows changes
                // SelectedItems while it is being enumerated.
                foreach (FileFolderObject folder in ExcludedFoldersDataGrid.SelectedItems.Cast<FileFolderObject>().ToList())
                {
                    if (folder.Path is not null)
                    {
                        // Rows are removed by path through RemoveFolder, so a row with a null path
                        // stays in the list.
                        FileFolderList.RemoveFolder(folder.Path);
                    }
                }

                HasChanged = true;
                Update();
            }
        }

        private void ExcludedFoldersDataGrid_SelectionChanged(object sender,
                                                              SelectionChangedEventArgs e)
        {
            UpdateFoldersButtons();
        }


        /// <summary>
        /// Public, so hosting code can call it after filling FileFolderList from outside.
        /// </summary>
        public void Update()
        {
            UpdateFoldersButtons();
            ExcludedFoldersDataGrid.RefreshFilter();
        }

        private void UpdateFoldersButtons()
        {
            var selectCount = ExcludedFoldersDataGrid.SelectedItems.Count;

            // Edit and Remove are enabled for any non-empty selection, even though Edit acts on
            // one row only.
            Edit.IsEnabled = selectCount >= 1;
            Remove.IsEnabled = selectCount >= 1;
            AddFolder.IsEnabled = true;
        }

        private void Reset_Click(object sender,
                                 RoutedEventArgs e)
        {
            if (MessageBoxEx.Show(DiskImageResources.ExcludedFolders_Reset_Msg,
                                  DiskImageResources.ExcludedFolders_Reset_Title,
                                  MessageBoxButton.YesNo,
                                  MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                // The list is cleared before the defaults are added, so the defaults replace the
                // entries instead of being appended to them.
                FileFolderList.Clear();
                FileFolderList.AddRange(BackupSettings.DefaultExcludedFolders);

                HasChanged = true;
                Update();
            }
        }

        private void ExcludedFoldersDataGrid_MouseDoubleClick(object sender,
                                                              MouseButtonEventArgs e)
        {
            ShowEditDialog();
        }
    }
}
