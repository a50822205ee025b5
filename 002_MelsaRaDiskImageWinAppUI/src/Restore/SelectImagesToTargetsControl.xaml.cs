using System.Security;
using System.Windows;
using MelsaRa.DiskImage.Shared.Base;
using MelsaRa.DiskImage.Shared.Logic.Backup;
using MelsaRa.DiskImage.Shared.ViewModel;
using MelsaRa.Shared.Lib.UI.Dialogs;
using MelsaRa.Shared.Lib.UI.Support;

namespace MelsaRa.DiskImage.WinApp.UI.Restore
{
    /// <summary>
    /// First page of an image restore: each disk and volume of the backup is given a target
    /// among the computer's disks and volumes.
    /// </summary>
    public partial class SelectImagesToTargetsControl : BaseControl
    {
        private BackupFile BackupFile;

        public SelectImagesToTargetsControl()
        {
            InitializeComponent();
        }

        public override bool IsNextEnabled() => RestoreListControl.AtLeastOneTargetSelected;

        public override bool IsPreviousCancel() => true;

        /// <summary>
        /// False when the image's volumes can't be read; a message has told the user then.
        /// </summary>
        public bool Init(BackupFile backupFile, SecureString password = null)
        {
            if (backupFile.BackedUpVolumesInFile == null)
            {
                MessageBoxEx.Show(MelsaRa.DiskImage.Resources.Properties.Resources.SelectImagesToTargetsControl_NoVolumesInBackup_Msg, MelsaRa.DiskImage.Resources.Properties.Resources.SelectImagesToTargetsControl_NoVolumesInBackup_Title, MessageBoxButton.OK, MessageBoxImage.Exclamation, false);
                return false;
            }
            BackupFile = backupFile;
            SourceText.Text = backupFile.Filename;

            // Set before the list's Init, which hands them to its partition control.
            RestoreListControl.UpdateCallback = () => UpdateButtonsCallback?.Invoke();
            RestoreListControl.RefreshDrivesCallback = RefreshDrivesCallback;
            UpdateRestoreList();
            return true;
        }

        private void RefreshDrivesCallback()
        {
            using (new WaitCursor())
            {
                ((App)Application.Current).RescanDisks();
                UpdateRestoreList();
            }
        }

        /// <summary>
        /// A volume may go back onto the volume it was imaged from.
        /// </summary>
        private void UpdateRestoreList()
        {
            RestoreListControl.AtLeastOneSourceHasNoFittingTarget = false;
            RestoreListControl.Init(new DiskImagePartitionCollectionViewModel(BackupFile.BackedUpVolumesInFile), true);
            NoFittingTargetText.Visibility = RestoreListControl.AtLeastOneSourceHasNoFittingTarget ? Visibility.Visible : Visibility.Collapsed;
            UpdateButtonsCallback?.Invoke();
        }
    }
}
