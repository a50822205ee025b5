/*
 * Fills a detail view for one backup file: a label/value grid of its properties, a list of the
 * backups it depends on, its backed-up partitions and the text of its report, each on its own tab.
 * Init must run first. It stores the backup set in a field that the grid builder and the
 * double-click handler both read, then hides the tabs that have nothing to show. InitReportOnly is
 * the other entry point: it shows only the report tab, without a tab header. Double-clicking an
 * entry in the parent list opens a further detail dialog for that entry.
 */
using MelsaRa.DiskImage.EAL.Lib;
using Properties = MelsaRa.DiskImage.Resources.Properties;
using MelsaRa.DiskImage.Shared.Base;
using MelsaRa.DiskImage.Shared.Logic.Backup;
using MelsaRa.DiskImage.Shared.Report;
using MelsaRa.DiskImage.Shared.ViewModel;
using MelsaRa.DiskImage.WinApp.UI.Restore.Dialogs;
using MelsaRa.DiskImage.WinApp.UI.Shared;
using MelsaRa.Shared.Lib.UI.Converter;
using MelsaRa.Shared.Lib.UI.Support;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BackupSet = MelsaRa.DiskImage.Shared.Logic.Backup.BackupSet;

namespace MelsaRa.DiskImage.WinApp.UI.Restore.Controls
{
    /// <summary>
    /// Interaktionslogik für ImageBackupInfoControl.xaml
    /// </summary>
    public partial class ImageBackupInfoControl : BaseControl
    {
        #region Field

        /// <summary>
        /// Set by Init and read by InitMainGrid and OpenRestoreInfoDialog. It stays null when only
        /// InitReportOnly is called, so the dialog never opens and the rows that depend on the set
        /// are hidden.
        /// </summary>
        private BackupSet BackupSet;

        #endregion

        #region Constructor

        public ImageBackupInfoControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Public Methods

        public void Init(BackupSet backupSet, BackupFileViewModel backupFileVM)
        {
            // Stored before InitMainGrid runs, because the strategy, image type and image format
            // rows read this field.
            BackupSet = backupSet;

            var parentList = backupFileVM.ListOfParentBackupFiles;

            // A null or empty parent list hides the parent tab. Otherwise the list is wrapped in a
            // collection view model, bound to the list control and pushed into its grid.
            if ((parentList == null) || (parentList.Count == 0))
                Tab_ParentBackups.Visibility = Visibility.Collapsed;
            else
            {
                var parentListViewModel = new BackupFileCollectionViewModel(backupSet, parentList);
                ImageListControl.DataContext = parentListViewModel;
                ImageListControl.UpdateDataContext();
            }

            //Event: DoubleClick
            ImageListControl.Init(OpenRestoreInfoDialog, UpdateButtons, FilterItemImageListControl, null);

            // Without volume data the partition control is left uninitialised, and InitTabControl
            // hides the content tab under the same condition.
            if (backupFileVM.BackedUpVolumesInFile != null)
            {
                DiskImagePartitionControl.Init(new DiskImagePartitionCollectionViewModel(backupFileVM.BackedUpVolumesInFile), false);
            }

            InitTabControl(backupFileVM);

            InitMainGrid(backupFileVM);

            InitReport(backupFileVM.BackupFile.Report);
        }

        /// <summary>
        /// Used instead of Init when only a report is available. If Read returns null, InitReport
        /// also collapses the report tab, and no tab is left visible.
        /// </summary>
        public void InitReportOnly(ReportFile reportFile)
        {
            InitReport(reportFile);

            TabControl.SelectedItem = Tab_Report;
            TabControlEx.ShowHeader(TabControl, false);

            Tab_Content.Visibility = Visibility.Collapsed;
            Tab_Overview.Visibility = Visibility.Collapsed;
            Tab_ParentBackups.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Specify UI upates that may be affected by filtering
        /// </summary>
        public void UpdateButtons()
        {
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Filter handed to the list control; it accepts every item, so this filter removes nothing
        /// from the parent list.
        /// </summary>
        protected bool FilterItemImageListControl(object e)
        {
            return true;  
        }


        #endregion

        #region Events

        #region ListView Commands

        /**
         * The view commands displays a dialog window with a detailed view of the selected backup
         */
        void OpenRestoreInfoDialog()
        {
            // Needs BackupSet from Init and exactly one selected row; with several rows selected,
            // nothing opens.
            if ((BackupSet != null) && (ImageListControl.IsOnlyOneBackupSelected) && (ImageListControl.SelectedItem != null))
            {
                var d = new RestoreInfoDialog(BackupSet, ImageListControl.SelectedItem, false);
                d.Show();
            }
        }

        #endregion

        #endregion

        #region Private Methods

        /// <summary>
        /// The content tab is hidden for file backups, for backups whose file no longer exists and
        /// when no volume data is known. In those cases the header is also hidden unless the backup
        /// is incremental, so a non-incremental backup shows its remaining tabs without a header.
        /// </summary>
        void InitTabControl(BackupFileViewModel backupFileVM)
        {
            if (backupFileVM.IsFileBackup || !backupFileVM.BackupFile.FileExists || (backupFileVM.BackedUpVolumesInFile == null))
            {
                Tab_Content.Visibility = Visibility.Collapsed;

                if (!backupFileVM.IsIncremental)
                {
                    //For incremental backups the files order should be displayed and the tab header should be visible.
                    TabControlEx.ShowHeader(TabControl, false);
                }
            }
        }

        void InitMainGrid(BackupFileViewModel backupFileVM)
        {
            // Each entry carries a visibility flag, a label and a value. Entries built without
            // arguments are the ones the loop below treats as separators. Size is shown as "plain
            // (converted)" only when it is above zero.
            List<BackupInfo> backupInfos = new()
            {
                new BackupInfo(true, Properties.Resources.RestoreImagesControl_Path, backupFileVM.Filename),
                new BackupInfo(true, Properties.Resources.RestoreImagesControl_CreationTime, (backupFileVM.FileCreatedTime?.ToString()) ?? string.Empty),
                new BackupInfo(true, Properties.Resources.RestoreImagesControl_Size, backupFileVM.Size > 0 ? $"{Converter.ConvertBytesPlain(backupFileVM.Size)} ({Converter.ConvertBytes((long)backupFileVM.Size)})" : string.Empty),

                new BackupInfo(),
                new BackupInfo(BackupSet?.BackupSettings != null, Properties.Resources.BackupAndRestoreProgressControl_BackupStrategy, BackupSetViewModel.GetBackupStrategyDisplayText(BackupSet?.BackupSettings?.BackupStrategy, backupFileVM.IsIncremental)),
                new BackupInfo(backupFileVM.ParentList != null, Properties.Resources.RestoreImagesControl_DependingOn, (backupFileVM.ParentList != null) ? string.Join("\n", backupFileVM.ParentList) : string.Empty),
                
                new BackupInfo(),
                new BackupInfo(!backupFileVM.IsFileBackup && (BackupSet != null), Properties.Resources.ImageType_Label, BackupSetViewModel.GetImageTypeText(BackupSet)),
                new BackupInfo(!backupFileVM.IsVirtualDisk, Properties.Resources.ManageOneBackupControl_Compression, BackupSetViewModel.GetCompressionTypeText(backupFileVM.Compression)),
                new BackupInfo(!backupFileVM.IsFileBackup && (BackupSet?.BackupSettings != null), Properties.Resources.ImageFormat_Label, BackupSetViewModel.GetImageFormatText(BackupSet?.BackupSettings?.ImageFormat)),
                new BackupInfo(!backupFileVM.IsVirtualDisk, Properties.Resources.ManageOneBackupControl_Encryption, backupFileVM.IsEncrypted ? Properties.Resources.Yes : Properties.Resources.No),
            };

            // The grid is rebuilt from scratch, so a second Init does not leave old rows behind.
            InfoMainGrid.Children.Clear();
            InfoMainGrid.RowDefinitions.Clear();

            var row = 0;
            bool lastElementWasSeparator = false;
            foreach (var i in backupInfos.Where(p => p.IsVisible))
            {
                var rowDefinition = new RowDefinition();
                rowDefinition.Height = System.Windows.GridLength.Auto;

                InfoMainGrid.RowDefinitions.Add(rowDefinition);

#pragma warning disable CS0618 // Typ oder Element ist veraltet
                MelsaRa.Shared.Lib.Base.Logging.Internals.Log?.Debug("Showing element '{0}'", i.Label);
#pragma warning restore CS0618 // Typ oder Element ist veraltet

                // A separator is drawn only after at least one real row, and never directly after
                // another separator. Entries with empty text are skipped without resetting the
                // flag. Example: path, separator, empty strategy, empty parent list, separator,
                // image type gives path, one line, image type; the second separator takes the else
                // branch and is dropped when its Info is empty.
                if (i.IsSeparator && !lastElementWasSeparator)
                {
                    if (row != 0)
                    {
                        var separator = GetSeparator();
                        InfoMainGrid.Children.Add(separator);
                        Grid.SetRow(separator, row);
                        Grid.SetColumn(separator, 0);
                        // Spans both columns so the line runs under both the label and the value.
                        Grid.SetColumnSpan(separator, 2);
                        row++;
                        lastElementWasSeparator = true;
                    }
                }
                else
                {
                    // Rows with a null or empty value are left out, for example the size row when
                    // Size is 0 or the creation time when it is unknown.
                    if (string.IsNullOrEmpty(i.Info))
                        continue;

                    UIElement label = new TextBlock() { Text = i.Label, Style = FindResource("LabelTextBlock") as Style };
                    UIElement value = new TextBlock() { Text = i.Info, Style = FindResource("InfoTextBlock") as Style};

                    InfoMainGrid.Children.Add(label);
                    InfoMainGrid.Children.Add(value);
                    
                    Grid.SetRow(label, row);
                    Grid.SetColumn(label, 0);
                    Grid.SetRow(value, row);
                    Grid.SetColumn(value, 1);
                    
                    row++;
                    lastElementWasSeparator = false;
                }
            }
        }

        /// <summary>
        /// The style is looked up through the control's resources, and FindResource throws if the
        /// key cannot be found.
        /// </summary>
        private Border GetSeparator()
        {
            Border border = new Border();

            border.Style = this.FindResource("InfoSeparator") as Style;
            return border;
        }

        /// <summary>
        /// The report tab stays visible only when a report file exists and Read returns non-null
        /// text; otherwise the tab is collapsed.
        /// </summary>
        private void InitReport(ReportFile reportFile)
        {
            if (reportFile != null)
            {
                var txt = reportFile.Read();

                if (txt != null)
                {
                    ReportTextBlock.Text = txt;
                    return;
                }
            }

            Tab_Report.Visibility = Visibility.Collapsed;
        }

        #endregion
    }
}
