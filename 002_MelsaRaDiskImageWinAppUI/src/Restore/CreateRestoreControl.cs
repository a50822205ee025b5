/*
 * Runs a restore wizard as a set of tabbed stages: first a drive step or a file step, depending on
 * the mode given to Init, then a summary, then a progress view. Init must run before any
 * navigation, because it stores the mode, connects each child control and the navigation bar to
 * MoveNext and MovePrevious, and selects the first stage. Moving past the summary shows the
 * progress tab and passes the user's choices to RestoreImageCallback or RestoreBackupCallback. The
 * owner then sends PrepareRestore, UpdateStatus and FinishRun on to the progress control, and the
 * wizard ends through FinishedCallback.
 */
#nullable disable
using MelsaRa.DiskImage.EAL.Lib;
using MelsaRa.DiskImage.Shared.Base;
using MelsaRa.DiskImage.Shared.Configuration;
using MelsaRa.DiskImage.Shared.Logic.Backup;
using MelsaRa.DiskImage.Shared.Logic.FileObjects;
using MelsaRa.DiskImage.Shared.Logic.Status;
using MelsaRa.DiskImage.Shared.ViewModel;
using MelsaRa.DiskImage.WinApp.Main;
using System;
using System.Linq;
using BackupSet = MelsaRa.DiskImage.Shared.Logic.Backup.BackupSet;
namespace MelsaRa.DiskImage.WinApp.UI.Restore
{
  public partial class CreateRestoreControl : BaseControl
  {
    private BackupSet BackupSet;
    private BackupFile SelectedBackupFile;
    /// <summary>
    /// Stays null until Init selects a first stage, and MoveNext and MovePrevious do nothing while
    /// it is null.
    /// </summary>
    private CreateRestoreControl.CreateRestoreStage? CurrentStage;
    /// <summary>
    /// Holds the restore mode passed to Init. Only RestoreDrives and RestoreFiles lead anywhere;
    /// any other value makes Init return false.
    /// </summary>
    private ManageBackups.BackupSetEventEnum? BackupSetEventEnum;

    /// <summary>
    /// Receives the set, the file and the source-to-target pairs when a drive restore is confirmed
    /// on the summary.
    /// </summary>
    public Action<BackupSet, BackupFile, TargetSourceLinkageList> RestoreImageCallback { get; set; }

    /// <summary>
    /// Receives the set, the file, the selected file tree, the target folder from the summary, and
    /// whether every file is restored.
    /// </summary>
    public Action<BackupSet, BackupFile, BackupFileObject, string, bool> RestoreBackupCallback { get; set; }

    /// <summary>
    /// Receives true after the user confirms a cancel, and false on close.
    /// </summary>
    public Action<bool> FinishedCallback { get; set; }

    private bool IsRestoreDrives
    {
      get
      {
        return this.BackupSetEventEnum == ManageBackups.BackupSetEventEnum.RestoreDrives;
      }
    }

    private bool IsRestoreFiles
    {
      get
      {
        return this.BackupSetEventEnum == ManageBackups.BackupSetEventEnum.RestoreFiles;
      }
    }

    public CreateRestoreControl(BackupSet backupSet, BackupFile backupFile)
    {
      this.InitializeComponent();
      this.BackupSet = backupSet;
      this.SelectedBackupFile = backupFile;
    }

    /// <summary>
    /// Returns false when the mode is neither drives nor files, or when the child selection
    /// control's Init fails. Callbacks are connected in either case.
    /// </summary>
    public bool Init(
      ManageBackups.BackupSetEventEnum backupSetEventEnum)
    {
      this.BackupSetEventEnum = backupSetEventEnum;
      this.InitCallbacks();
      if (this.IsRestoreDrives)
      {
        if (this.SelectImagesToTargetsControl.Init(this.SelectedBackupFile, this.BackupSet.RestoreSecurePassword))
        {
          this.SetStage(CreateRestoreControl.CreateRestoreStage.SelectImagesToTargets);
          return true;
        }
      }
      else if (this.IsRestoreFiles && this.SelectFilesToRestoreFromBackupControl.Init(this.SelectedBackupFile, this.BackupSet.RestoreSecurePassword))
      {
        this.SetStage(CreateRestoreControl.CreateRestoreStage.SelectFilesToRestoreFromBackup);
        return true;
      }
      return false;
    }

    public bool FinishRun(TaskResult taskResult) => this.RestoreProgressControl.FinishRun(taskResult);

    private void InitCallbacks()
    {
      this.InitControl(this.SelectImagesToTargetsControl);
      this.InitControl(this.SelectFilesToRestoreFromBackupControl);
      this.InitControl(this.SummaryRestoreControl);
      this.InitControl(this.RestoreProgressControl);
      this.InitWizardCallbacks();
    }

    private void InitWizardCallbacks()
    {
      this.WizardNavigation.MoveNextCallback = this.MoveNext;
      this.WizardNavigation.MovePreviousCallback = this.MovePrevious;
      this.WizardNavigation.CancelCallback = this.CancelCallback;
      this.WizardNavigation.CloseCallback = this.CloseCallback;
      // Also routes the main window's cancel to the same confirmation, when a main window instance
      // exists.
      MainWindow.Instance?.SetCancelCallback(this.CancelCallback);
    }

    private void InitControl(BaseControl baseControl)
    {
      baseControl.SetTitleCallback = this.SetTitleCallback;
      // The lambda captures this child, so the navigation buttons are updated for the control that
      // reported the change.
      baseControl.UpdateButtonsCallback = () => this.WizardNavigation.UpdateWizardButtons(baseControl);
      baseControl.MoveNextCallback = this.MoveNext;
      baseControl.MovePreviousCallback = this.MovePrevious;
    }

    public void PrepareRestore(
      BackupSet backupSet,
      BackupFile backupFileToRestore,
      ulong estimatedSizeToProcess,
      string targetFolder)
    {
      // Without a mode from Init, the progress control is left uninitialised.
      if (!this.BackupSetEventEnum.HasValue)
        return;
      this.RestoreProgressControl.InitRestore(backupSet, backupFileToRestore, estimatedSizeToProcess, this.BackupSetEventEnum.Value, targetFolder);
    }

    public void UpdateStatus(
      string filename,
      ulong fileSize,
      ulong filesRestored,
      bool start)
    {
      this.RestoreProgressControl.UpdateRestoreStatus(filename, fileSize, filesRestored, start);
    }

    private void MoveNext()
    {
      CreateRestoreControl.CreateRestoreStage? currentStage = this.CurrentStage;
      if (currentStage.HasValue)
      {
        switch (currentStage.GetValueOrDefault())
        {
          case CreateRestoreControl.CreateRestoreStage.SelectImagesToTargets:
            this.SetStage(CreateRestoreControl.CreateRestoreStage.Summary);
            return;
          case CreateRestoreControl.CreateRestoreStage.SelectFilesToRestoreFromBackup:
            this.SetStage(CreateRestoreControl.CreateRestoreStage.Summary);
            return;
          // The Restore tab is selected before the callback runs, so progress is visible while the
          // restore starts. If the pair list or the file tree is null, no callback is invoked and
          // the wizard stays on the Restore tab.
          case CreateRestoreControl.CreateRestoreStage.Summary:
            this.SetStage(CreateRestoreControl.CreateRestoreStage.Restore);
            if (this.IsRestoreDrives)
            {
              TargetSourceLinkageList sourceToTargetLinkageList = this.SelectImagesToTargetsControl.RestoreListControl.GetImageSourceToTargetLinkageList();
              if (sourceToTargetLinkageList == null)
                break;
              this.RestoreImageCallback?.Invoke(this.BackupSet, this.SelectedBackupFile, sourceToTargetLinkageList);
              break;
            }
            if (!this.IsRestoreFiles)
              break;
            BackupFileObject diskBackupDrives = this.SelectFilesToRestoreFromBackupControl.DiskBackupDrives;
            string targetFolderName = this.SummaryRestoreControl.TargetFolderName;
            bool doRestoreAllFiles = this.SelectFilesToRestoreFromBackupControl.DoRestoreAllFiles;
            if (diskBackupDrives == null)
              break;
            this.RestoreBackupCallback?.Invoke(this.BackupSet, this.SelectedBackupFile, diskBackupDrives, targetFolderName, doRestoreAllFiles);
            break;
        }
      }
    }

    private void MovePrevious()
    {
      CreateRestoreControl.CreateRestoreStage? currentStage1 = this.CurrentStage;
      if (currentStage1.HasValue)
      {
        CreateRestoreControl.CreateRestoreStage? currentStage2 = this.CurrentStage;
        // From either first stage, Back leaves this wizard through the owner's
        // MovePreviousCallback. From Summary it returns to the selection stage of the current
        // mode. From Restore it does nothing.
        if ((currentStage2.GetValueOrDefault() != CreateRestoreControl.CreateRestoreStage.SelectImagesToTargets ? 0 : (currentStage2.HasValue ? 1 : 0)) != 0 || this.CurrentStage.Value == CreateRestoreControl.CreateRestoreStage.SelectFilesToRestoreFromBackup)
        {
          this.MovePreviousCallback?.Invoke();
        }
        else
        {
          currentStage2 = this.CurrentStage;
          if ((currentStage2.GetValueOrDefault() != CreateRestoreControl.CreateRestoreStage.Summary ? 0 : (currentStage2.HasValue ? 1 : 0)) != 0)
          {
            if (this.IsRestoreDrives)
            {
              this.SetStage(CreateRestoreControl.CreateRestoreStage.SelectImagesToTargets);
            }
            else
            {
              if (!this.IsRestoreFiles)
                return;
              this.SetStage(CreateRestoreControl.CreateRestoreStage.SelectFilesToRestoreFromBackup);
            }
          }
        }
      }
    }

    private void SetStage(CreateRestoreControl.CreateRestoreStage stage)
    {
      this.CurrentStage = stage;
      switch (stage)
      {
        case CreateRestoreControl.CreateRestoreStage.SelectImagesToTargets:
          this.SelectImagesToTargetsControlTab.IsSelected = true;
          this.SelectImagesToTargetsControl.SetSelected(false);
          break;
        case CreateRestoreControl.CreateRestoreStage.SelectFilesToRestoreFromBackup:
          this.SelectFilesToRestoreFromBackupControlTab.IsSelected = true;
          this.SelectFilesToRestoreFromBackupControl.SetSelected(false);
          break;
        case CreateRestoreControl.CreateRestoreStage.Summary:
          this.SummaryRestoreTab.IsSelected = true;
          // Estimated size: a drive restore, or restoring all files, uses the whole backup file's
          // Size. Otherwise it is the sum of Length over the selected children, or 0 when the tree
          // is null; for example, selected files of 100 and 250 bytes give 350. Only a drive
          // restore passes a partition view model.
          ulong estimatedDataSize = 0;
          DiskImagePartitionCollectionViewModel imgViewModel = null;
          if (this.IsRestoreDrives)
          {
            estimatedDataSize = this.SelectedBackupFile.Size;
            imgViewModel = this.SelectImagesToTargetsControl.RestoreListControl.SourceToTargetDIPCVM;
          }
          else if (this.IsRestoreFiles)
            estimatedDataSize = !this.SelectFilesToRestoreFromBackupControl.DoRestoreAllFiles ? (ulong) (this.SelectFilesToRestoreFromBackupControl.DiskBackupDrives?.AllSelectedChildren?.Sum(p => p.Length)).GetValueOrDefault() : this.SelectedBackupFile.Size;
          ManageBackups.BackupSetEventEnum? backupSetEventEnum = this.BackupSetEventEnum;
          // With no mode, the summary tab is shown but its content is not refreshed.
          if (!backupSetEventEnum.HasValue)
            break;
          this.SummaryRestoreControl.SetSelected(false);
          this.SummaryRestoreControl.Update(this.SelectedBackupFile, this.BackupSet, SharedConfig.UserSettings.LastRestorePath, estimatedDataSize, backupSetEventEnum.Value, imgViewModel);
          break;
        case CreateRestoreControl.CreateRestoreStage.Restore:
          this.RestoreTab.IsSelected = true;
          this.RestoreProgressControl.SetSelected(false);
          break;
      }
    }

    private void CancelCallback()
    {
      // The cancel button stays disabled while the user is asked, which blocks repeated requests.
      // It is enabled again only if the user declines.
      this.WizardNavigation.EnableCancelButton(false);
      if (this.RestoreProgressControl.AskUserForCancel())
      {
        this.FinishedCallback?.Invoke(true);
      }
      else
        this.WizardNavigation.EnableCancelButton(true);
    }

    private void CloseCallback()
    {
      this.FinishedCallback?.Invoke(false);
    }

    public enum CreateRestoreStage
    {
      SelectImagesToTargets,
      SelectFilesToRestoreFromBackup,
      Summary,
      Restore,
    }
  }
}
