/*
 * Names the outcomes and requests a backup-set view reports, including cancels and restores.
 */
namespace MelsaRa.DiskImage.WinApp.UI.ManageBackups
{
    public enum BackupSetEventEnum { ManageOneBackupCancelled, ManageBackupListCancelled, HasBeenDeleted, Backup, RestorePC, RestoreDrives, RestoreFiles, Manage }
}
