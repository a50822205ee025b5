/*
 * Shows the backups of one set in a list and lets the user pick exactly one to restore. Init must
 * run first: it binds the list to the set's files and registers the handlers for double-click
 * info, button updates and filtering. The Next and Restore Info buttons, and both selection
 * getters, follow IsOnlyOneBackupSelected.
 */
#nullable disable
using MelsaRa.DiskImage.Shared.Base;
using MelsaRa.DiskImage.Shared.Logic.Backup;
using MelsaRa.DiskImage.Shared.ViewModel;
using MelsaRa.DiskImage.WinApp.UI.Restore.Dialogs;
using System;
using System.Windows;
namespace MelsaRa.DiskImage.WinApp.UI.Restore
{
  public partial class SelectBackupToRestoreControl : BaseControl
  {
    private BackupSet BackupSet;
    public override bool IsNextEnabled() => this.ImageListControl.IsOnlyOneBackupSelected;

    public SelectBackupToRestoreControl()
    {
      this.InitializeComponent();
    }

    public void Init(BackupSet backupSet)
    {
      this.BackupSet = backupSet;
      // The DataContext is set before UpdateDataContext and Init, so the list is bound to this
      // set's files when its handlers are attached.
      this.ImageListControl.DataContext = new BackupFileCollectionViewModel(this.BackupSet, this.BackupSet.BackupFiles);
      this.ImageListControl.UpdateDataContext();
      this.ImageListControl.Init(this.OpenRestoreInfoDialog, this.UpdateButtons, this.FilterItem, this.NoItemsFoundCallback);
    }

    private void NoItemsFoundCallback(bool value)
    {
    }

    private void UpdateButtons()
    {
      this.UpdateButtonsCallback?.Invoke();
      this.RestoreInfo.IsEnabled = this.ImageListControl.IsOnlyOneBackupSelected;
    }

    /// <summary>
    /// Lets every item pass the list filter.
    /// </summary>
    protected bool FilterItem(object e) => true;

    private void ShowPartitions_Click(object sender, RoutedEventArgs e) => this.ImageListControl?.RefreshFilter();

    private void RestoreInfo_Click(object sender, RoutedEventArgs e) => this.OpenRestoreInfoDialog();

    private void OpenRestoreInfoDialog()
    {
      // Opens the info dialog only when the set has files and exactly one item is selected.
      if (this.BackupSet == null || this.BackupSet?.BackupFiles == null || !this.ImageListControl.IsOnlyOneBackupSelected || this.ImageListControl.SelectedItem == null)
        return;
      new RestoreInfoDialog(this.BackupSet, this.ImageListControl.SelectedItem, true).Show();
    }

    /// <summary>
    /// Returns null unless the set has a file list and exactly one backup is selected.
    /// </summary>
    public BackupFileViewModel GetSelectedBackupFileViewModel => this.BackupSet?.BackupFiles == null || !this.ImageListControl.IsOnlyOneBackupSelected || this.ImageListControl.SelectedItem == null ? null : this.ImageListControl.SelectedItem;

    public BackupFile GetSelectedBackupFile => this.GetSelectedBackupFileViewModel?.BackupFile;
  }
}
