using System.Windows;
using MelsaRa.DiskImage.Shared.Base;
using MelsaRa.DiskImage.Shared.Configuration;
using MelsaRa.DiskImage.Shared.Logic.Backup;
using MelsaRa.DiskImage.Shared.ViewModel;
using MelsaRa.DiskImage.WinApp.UI.ManageBackups;
using MelsaRa.Shared.Lib.UI.Converter;
using BackupSet = MelsaRa.DiskImage.Shared.Logic.Backup.BackupSet;

namespace MelsaRa.DiskImage.WinApp.UI.Restore
{
    /// <summary>
    /// Last page before a restore starts: what is restored and where to. Drives need the data
    /// loss accepted, files a valid target folder.
    /// </summary>
    public partial class SummaryRestoreControl : BaseControl
    {
        private bool IsRestoreDrives;

        public SummaryRestoreControl()
        {
            InitializeComponent();
            SelectRestoreFolderControl.UpdateButtonsCallback = () => UpdateButtonsCallback?.Invoke();
        }

        /// <summary>
        /// The folder the files go to. Read when the restore starts, it becomes the last restore
        /// path that the next file restore offers.
        /// </summary>
        public string TargetFolderName
        {
            get
            {
                SharedConfig.UserSettings.LastRestorePath = SelectRestoreFolderControl.FolderName;
                return SelectRestoreFolderControl.FolderName;
            }
        }

        public void Update(BackupFile backupFile, BackupSet backupSet, string targetFolder, ulong estimatedDataSize, BackupSetEventEnum backupSetEventEnum, DiskImagePartitionCollectionViewModel sourceToTargetList)
        {
            IsRestoreDrives = backupSetEventEnum == BackupSetEventEnum.RestoreDrives;

            BackupSetText.Text = backupSet != null ? new BackupSetViewModel(backupSet).DisplayBackupTitle : string.Empty;
            BackupFileText.Text = backupFile.Filename;
            CreatedText.Text = backupFile.FileCreatedTime?.ToString() ?? string.Empty;
            SizeText.Text = Converter.ConvertBytes(estimatedDataSize, 2, true);

            // The data-loss box is cleared on every entry, so changed targets need a new consent.
            AcceptDataDeletionCheckBox.IsChecked = false;
            AcceptDataDeletionCheckBox.Visibility = IsRestoreDrives ? Visibility.Visible : Visibility.Collapsed;
            DiskImagePartitionControl.Visibility = IsRestoreDrives ? Visibility.Visible : Visibility.Collapsed;
            RestoreFolderPanel.Visibility = IsRestoreDrives ? Visibility.Collapsed : Visibility.Visible;

            if (IsRestoreDrives)
            {
                if (sourceToTargetList != null)
                {
                    DiskImagePartitionControl.Init(sourceToTargetList, false);
                }
            }
            else
            {
                SelectRestoreFolderControl.Init(targetFolder, estimatedDataSize);
            }
            UpdateButtonsCallback?.Invoke();
        }

        public override bool IsFinishVisible() => true;

        public override bool IsNextEnabled()
        {
            return IsRestoreDrives ? AcceptDataDeletionCheckBox.IsChecked.GetValueOrDefault() : SelectRestoreFolderControl.IsTargetPathValid;
        }

        private void AcceptDataDeletionCheckBox_Click(object sender, RoutedEventArgs e)
        {
            UpdateButtonsCallback?.Invoke();
        }
    }
}
