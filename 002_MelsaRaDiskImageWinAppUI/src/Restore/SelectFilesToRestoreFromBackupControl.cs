/*
 * Lets the user restore either every file in a backup or a chosen subset, and exposes that choice
 * as DoRestoreAllFiles and DiskBackupDrives for the wizard. Init checks the backup, stores the
 * password, clears the selection and sets the "all files" option. The subset is edited in
 * RestoreSelectFilesDialog, which works on the shared DiskBackupDrives tree. After each change,
 * UpdateButtons refreshes the status text and the navigation buttons.
 */
#nullable disable
using MelsaRa.DiskImage.Shared.Base;
using MelsaRa.DiskImage.Shared.Logic.Backup;
using MelsaRa.DiskImage.Shared.Logic.FileObjects;
using MelsaRa.DiskImage.Shared.Support;
using MelsaRa.DiskImage.WinApp.UI.Restore.Dialogs;
using MelsaRa.Shared.Lib.UI.Dialogs;
using MelsaRa.Shared.Lib.UI.Support;
using System;
using System.Security;
using System.Windows;
namespace MelsaRa.DiskImage.WinApp.UI.Restore
{
  public partial class SelectFilesToRestoreFromBackupControl : BaseControl
  {
    private SecureString Password;
    /// <summary>
    /// The root of the selectable file tree. It is replaced, not cleared, on reset, so callers
    /// should read it only after the selection is final.
    /// </summary>
    public BackupFileObject DiskBackupDrives;

    private BackupFile BackupFile { get; set; }

    public override bool IsNextEnabled()
    {
      // Next is allowed with the "all files" option checked, or when at least one file is selected
      // in the tree.
      return this.SelectFiles_AllFiles.IsChecked.GetValueOrDefault() || (this.DiskBackupDrives?.AtLeastOneChildSelected ?? false);
    }

    private string SelectedPath { get; set; } = string.Empty;

    public bool DoRestoreAllFiles
    {
      get
      {
        return this.SelectFiles_AllFiles.IsChecked.GetValueOrDefault();
      }
    }

    public SelectFilesToRestoreFromBackupControl() => this.InitializeComponent();

    public bool Init(BackupFile backupFile, SecureString password = null)
    {
      // For an image or a virtual disk without a volume list, the user is warned and false is
      // returned before any state changes.
      if (backupFile.IsImage || backupFile.IsVirtualDisk)
      {
        if (backupFile.BackedUpVolumesInFile == null)
        {
          MessageBoxEx.Show(MelsaRa.DiskImage.Resources.Properties.Resources.SelectImagesToTargetsControl_NoVolumesInBackup_Msg, MelsaRa.DiskImage.Resources.Properties.Resources.SelectImagesToTargetsControl_NoVolumesInBackup_Title, MessageBoxButton.OK, MessageBoxImage.Exclamation, false);
          return false;
        }
      }
      this.BackupFile = backupFile;
      this.Password = password;
      this.ResetDiskBackupDrives();
      this.SelectFiles_AllFiles.IsChecked = true;
      if (!string.IsNullOrEmpty(this.BackupFile.Description))
      {
        this.DescriptionText.Text = this.BackupFile.Description;
      }
      else
      {
        this.DescriptionLabel.Visibility = this.DescriptionText.Visibility = Visibility.Collapsed;
      }
      this.SourceText.Text = this.BackupFile.Filename;
      this.UpdateButtons();
      return true;
    }

    private void ResetDiskBackupDrives()
    {
      // Builds a fresh AllDrives root with empty children, so no file is selected.
      this.DiskBackupDrives = new BackupFileObject(new MelsaRa.DiskStat.FileSystem.AbstractFile(MelsaRa.DiskStat.FileSystem.AbstractObjectType.AllDrives, null), null);
      this.DiskBackupDrives.CreateEmptyChildren();
    }

    private void UpdateButtons()
    {
      TextBlockHelper.SetFormattedText(this.RestoreDialog_SelectFiles_Status, StatsHelper.GetStatsString(this.DiskBackupDrives));
      this.UpdateButtonsCallback?.Invoke();
    }

    private void SelectFiles_Group_ApplyChanged(object sender, RoutedEventArgs e) => this.UpdateDataGridStatus();

    private void UpdateDataGridStatus()
    {
      // The file grid is editable only while the "only selected files" option is checked.
      this.GridSelectFiles.IsEnabled = this.SelectFiles_OnlySelectedFiles.IsChecked.GetValueOrDefault();
      this.UpdateButtons();
    }

    private void ButtonSelectFiles_Click(object sender, RoutedEventArgs e)
    {
      if (this.BackupFile == null)
        return;
      RestoreSelectFilesDialog selectFilesDialog = new RestoreSelectFilesDialog(this.BackupFile, this.DiskBackupDrives, this.Password);
      bool keepSelection = selectFilesDialog.ShowDialog().GetValueOrDefault();
      // The selection is reset only when the dialog returns false and its scan was cancelled. A
      // plain false result without a cancelled scan keeps the edited tree.
      if (!keepSelection && !selectFilesDialog.ScanWasCancelled)
        keepSelection = !keepSelection;
      if (!keepSelection)
        this.ResetDiskBackupDrives();
      this.UpdateButtons();
    }
  }
}
