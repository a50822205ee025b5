/*
 * Runs a wizard that takes a backup set through choosing drives or files, a summary and a progress
 * view, and switches tabs as the stage changes. Init picks the first stage from the run type and
 * backup scope. MoveNext and MovePrevious then act on CurrentStage, copying selections from the
 * shared global partition and file lists into the BackupSet. The child controls and the wizard
 * navigation bar are wired to the same next, previous and cancel handlers, so their buttons follow
 * the same path. At the summary, the set is either handed to StartBackupCallback to run, or stored
 * in global settings without running.
 */
using MelsaRa.DiskImage.Resources.Properties;
using MelsaRa.DiskImage.Shared.Base;
using MelsaRa.DiskImage.Shared.Configuration;
using MelsaRa.DiskImage.Shared.Logic;
using MelsaRa.DiskImage.Shared.Logic.Backup;
using MelsaRa.DiskImage.Shared.Logic.Status;
using MelsaRa.DiskImage.Shared.Logic.Support;
using MelsaRa.DiskImage.Shared.ViewModel;
using MelsaRa.DiskImage.WinApp.Main;
using MelsaRa.DiskImage.WinApp.UI.Shared;
using System;
using System.Windows;
using System.Windows.Controls;
using Logging = MelsaRa.Shared.Lib.Base.Logging;
using MelsaRa.Shared.Lib.UI.Support;
using System.Linq;
using MelsaRa.Shared.Lib.Base.Settings;

namespace MelsaRa.DiskImage.WinApp.UI.Backup;

/// <summary>
/// Interaction logic for CreateBackupControl.xaml
/// </summary>
public partial class CreateBackupControl : BaseControl
{
    /// <summary>
    /// CreateBackup starts at a selection page chosen by the scope, except for the combined scope;
    /// RunBackup reloads the set's stored partitions and opens at the summary.
    /// </summary>
    public enum RunTypeEnum
    {
        CreateBackup,
        RunBackup,
    }

    /// <summary>
    /// Invoked with the set and its new backup file when the summary step chooses to run now; the
    /// backup itself is done by whoever supplies this callback.
    /// </summary>
    public Action<BackupSet, BackupFile> StartBackupCallback { get; set; }
    /// <summary>
    /// Receives true when the user confirms cancelling outside the selection pages, and false when
    /// the wizard is closed.
    /// </summary>
    public Action<bool> FinishedCallback { get; set; }
    public BackupSet BackupSet { get; private set; }
    /// <summary>
    /// Created on first read and then reused, so the summary and StartBackupCallback get the same
    /// BackupFile instance.
    /// </summary>
    public BackupFile NewBackupFile
    {
        get
        {
            if (this._NewBackupFile == null)
                this._NewBackupFile = this.BackupSet.CreateNewBackupFile();
            return this._NewBackupFile;
        }
    }

    public RunTypeEnum RunType { get; private set; }

    private BackupFile _NewBackupFile;
    /// <summary>
    /// Null until Init sets a stage; MoveNext and MovePrevious match no case and do nothing while
    /// it is null.
    /// </summary>
    private CreateBackupStage? CurrentStage;

    /// <summary>
    /// Init must be called after construction to wire the callbacks and choose the first stage.
    /// </summary>
    public CreateBackupControl(BackupSet backupSet, RunTypeEnum runType)
    {
        this.InitializeComponent();
        this.BackupSet = backupSet;
        this.RunType = runType;
    }

    public void Init()
    {
        Logging.Internals.Log?.Info("Init CreateBackupControl");

        this.InitCallbacks();

        if (this.RunType == RunTypeEnum.CreateBackup)
        {
            switch (this.BackupSet.BackupScope)
            {
                // The combined scope has no selection page: every internal drive is taken and the
                // wizard opens directly at the summary.
                case BackupScope.CombinedDisksAndFolders:
                    this.BackupSet.BackupScope = BackupScope.CombinedDisksAndFolders;
                    this.BackupSet.SelectedDrivesAndPartitions = MelsaRa.DiskImage.Shared.Configuration.SharedGlobals.DiskImageControl.DiskImagePartitionList.AllInternalDrives;
                        
                    this.SetStage(CreateBackupStage.Summary);
                    break;
                // The stage is shown before the selection control's Init, which clears any earlier
                // partition selection.
                case BackupScope.Drives:
                    this.SetStage(CreateBackupStage.SelectDrives);
                        
                    this.BackupSet.BackupScope = BackupScope.Drives;
                    this.SelectDrivesForImagingControl.Init();
                    break;
                case BackupScope.Files:
                    this.SetStage(CreateBackupStage.SelectFiles);

                    this.BackupSet.BackupScope = BackupScope.Files;

                    // An empty folder list is filled first from the user's saved settings and, if
                    // that is also empty, from the default library folders.
                    if (this.BackupSet.BackupSettings.UserDefinedFoldersToBackup.Count == 0)
                    {
                        // Do not set backup settings by reference, because else it will be changeable from another BackupSet
                        this.BackupSet.BackupSettings.UserDefinedFoldersToBackup = SettingsEx.Clone(SharedConfig.UserSettings.BackupSettings.UserDefinedFoldersToBackup);
                    }

                    if (this.BackupSet.BackupSettings.UserDefinedFoldersToBackup.Count == 0)
                        this.BackupSet.BackupSettings.UserDefinedFoldersToBackup = BackupSettings.DefaultLibraryFolders;

                    this.SelectFilesForBackupControl.Init(this.BackupSet);
                    break;
            }
        }
        else
        {
            // Select the partitions that are in the settings
            if (this.BackupSet.SelectedDrivesAndPartitions != null)
                SharedGlobals.DiskImageControl.DiskImagePartitionList.LoadSelectedPartitions(this.BackupSet.SelectedDrivesAndPartitions);
            // Run mode has no selection page, so going back from this summary leaves through
            // MovePreviousCallback.
            this.SetStage(CreateBackupStage.Summary);
        }
    }

    /// <summary>
    /// This method and the next three only delegate to BackupProgressControl, which shows the
    /// running backup's progress and result.
    /// </summary>
    public bool FinishRun(TaskResult taskResult)
    {
        return this.BackupProgressControl.FinishRun(taskResult);
    }

    public void ReportDeletionOfBackupFile(string backupFileName)
    {
        this.BackupProgressControl.ReportDeletionOfBackupFile(backupFileName);
    }

    public void StartOperation(Operation operation)
    {
        this.BackupProgressControl.StartOperation(operation);
    }

    public void FinishOperation(OperationTaskResult operationTaskResult)
    {
        this.BackupProgressControl.FinishOperation(operationTaskResult);
    }

    private void InitCallbacks()
    {
        this.InitControl(this.SelectDrivesForImagingControl);
        this.InitControl(this.SelectFilesForBackupControl);
        this.InitControl(this.SummaryBackupControl);
        this.InitControl(this.BackupProgressControl);

        this.InitWizardCallbacks();
    }

    private void InitWizardCallbacks()
    {
        this.WizardNavigation.MoveNextCallback = this.MoveNext;
        this.WizardNavigation.MovePreviousCallback = this.MovePrevious;
        this.WizardNavigation.CancelCallback = this.CancelCallback;
        this.WizardNavigation.CloseCallback = this.CloseCallback;

        // Init parent
        MainWindow.Instance?.SetCancelCallback(this.CancelCallback);
    }


    /// <summary>
    /// Each child gets the same next and previous handlers as the navigation bar, so a child that
    /// moves itself follows this control's stage logic; its button updates also refresh the finish
    /// caption.
    /// </summary>
    private void InitControl(BaseControl baseControl)
    {
        baseControl.SetTitleCallback = this.SetTitleCallback;
        baseControl.UpdateButtonsCallback = () =>
        {
            this.UpdateFinishButton();
            this.WizardNavigation.UpdateWizardButtons(baseControl);
        };
        baseControl.MoveNextCallback = this.MoveNext;
        baseControl.MovePreviousCallback = this.MovePrevious;
    }

    /// <summary>
    /// The caption shows whether finishing the summary starts the backup now or only saves it.
    /// </summary>
    private void UpdateFinishButton()
    {
        this.WizardNavigation.SetFinishText(this.BackupSet?.RunImmediately == true ? MelsaRa.DiskImage.Resources.Properties.Resources.Button_StartBackup : MelsaRa.DiskImage.Resources.Properties.Resources.Button_SaveBackup);
    }

    /// <summary>
    /// Gives the progress control the set and file before the backup is run.
    /// </summary>
    public void PrepareBackup(BackupSet backupSet, BackupFile newBackupFile)
    {
        this.BackupProgressControl.InitBackup(backupSet, newBackupFile);
    }


    /// <summary>
    /// Leaving a selection page copies the current selection from the shared global lists into the
    /// set. At Summary the set is run or saved, and at Backup nothing happens.
    /// </summary>
    private void MoveNext()
    {
        switch (this.CurrentStage)
        {
            case CreateBackupStage.SelectDrives:
                this.BackupSet.SelectedDrivesAndPartitions = SharedGlobals.DiskImageControl.DiskImagePartitionList.SelectedPartitions;
                this.SetStage(CreateBackupStage.Summary);
                break;
            case CreateBackupStage.SelectFiles:
                this.BackupSet.SelectedFoldersAndFiles = SharedGlobals.DiskImageControl.DiskImageFileObjectList.SelectedFileObjects;
                this.SetStage(CreateBackupStage.Summary);
                break;
            case CreateBackupStage.Summary:
                this._RunBackup();
                break;
            case CreateBackupStage.Backup:
                break;
        }
    }

    /// <summary>
    /// Reads the summary's edits into the set first. It then either shows the progress tab and
    /// hands off to StartBackupCallback, or stores the set.
    /// </summary>
    private void _RunBackup()
    {
        Logging.Internals.Log?.Info("Run backup");

        // Update the values from Summary
        this.SummaryBackupControl.UpdateBackupSetAndBackupFile();

        if (this.BackupSet?.RunImmediately == true)
        {
            // The run-now flag is used once: it is cleared before the Backup stage is shown and
            // the callback is invoked.
            this.BackupSet.RunImmediately = false;

            Logging.Internals.Log?.Info("Set stage for backup");
            this.SetStage(CreateBackupStage.Backup);

            Logging.Internals.Log?.Info("Save backup and execute");
            this.SaveBackupAndRunExecution();
        }
        else
        {
            this.SaveBackupWithoutExecution();
        }
    }

    /// <summary>
    /// Forces RunImmediately so that _RunBackup takes the run path; if BackupSet is null, the save
    /// branch runs instead and only reports the wizard as finished.
    /// </summary>
    public void RunBackupImmediately()
    {
        Logging.Internals.Log?.Info("Run backup immediately");

        // Log more info for background mode to help diagnose issues
        if (App.RunInBackground)
        {
            Logging.Internals.Log?.Info("=== BACKGROUND MODE: RunBackupImmediately called ===");
            if (this.BackupSet != null)
            {
                Logging.Internals.Log?.Info("BackupSet: " + this.BackupSet.Description);
                Logging.Internals.Log?.Info($"BackupScope: {this.BackupSet.BackupScope}");
            }
            else
            {
                Logging.Internals.Log?.Error("BackupSet is null - cannot run backup!");
            }
        }

        if (this.BackupSet != null)
            this.BackupSet.RunImmediately = true;
        this._RunBackup();
    }

    private void SaveBackupAndRunExecution()
    {
        this.StartBackupCallback?.Invoke(this.BackupSet, this.NewBackupFile);
    }

    /// <summary>
    /// Stores the set in global settings and notifies the main window, then reports the wizard as
    /// finished with false.
    /// </summary>
    private void SaveBackupWithoutExecution()
    {
        if (this.BackupSet != null)
        {
            // Add Backupset
            SharedConfig.GlobalSettings.AddBackupSet(this.BackupSet);
            MainWindow.Instance?.BackupsChanged();
        }

        MainWindow.Instance?.CreateBackupFinished(false);
    }

    /// <summary>
    /// From Summary in create mode, goes back to the selection page that matches the scope. The
    /// combined scope and run mode had no selection page, so they exit through
    /// MovePreviousCallback, as selection pages do.
    /// </summary>
    private void MovePrevious()
    {
        switch (this.CurrentStage)
        {
            case CreateBackupStage.Summary:
                if (this.RunType == RunTypeEnum.CreateBackup)
                {
                    switch (this.BackupSet.BackupScope)
                    {
                        case BackupScope.CombinedDisksAndFolders:
                            this.MovePreviousCallback?.Invoke();
                            break;
                        case BackupScope.Drives:
                            this.SetStage(CreateBackupStage.SelectDrives);
                            break;
                        case BackupScope.Files:
                            this.SetStage(CreateBackupStage.SelectFiles);
                            break;
                    }
                }
                else
                {
                    this.MovePreviousCallback?.Invoke();
                }
                break;
            case CreateBackupStage.SelectFiles:
            case CreateBackupStage.SelectDrives:
                this.MovePreviousCallback?.Invoke();
                break;
        }
    }

    /// <summary>
    /// Records the stage, selects its tab and calls SetSelected(false) on the matching child. The
    /// summary stage also rebinds the finish-text hook and refreshes the summary with the set and
    /// the backup file.
    /// </summary>
    private void SetStage(CreateBackupStage stage)
    {
        this.CurrentStage = stage;

        switch (stage)
        {
            case CreateBackupStage.SelectDrives:
                this.SelectDrivesForImagingTab.IsSelected = true;
                this.SelectDrivesForImagingControl.SetSelected(false);
                break;
            case CreateBackupStage.SelectFiles:
                this.SelectFilesForBackupTab.IsSelected = true;
                this.SelectFilesForBackupControl.SetSelected(false);
                break;
            case CreateBackupStage.Summary:
                this.SummaryBackupTab.IsSelected = true;
                this.SummaryBackupControl.SetFinishTextCallback = this.WizardNavigation.SetFinishText;
                this.SummaryBackupControl.Update(this.BackupSet, this.NewBackupFile);
                this.SummaryBackupControl.SetSelected(false);
                break;
            case CreateBackupStage.Backup:
                this.BackupTab.IsSelected = true;
                this.BackupProgressControl.SetSelected(false);
                break;
        }
    }

    /// <summary>
    /// On selection pages, cancel acts like Previous. Otherwise the progress control asks the user,
    /// and only a yes fires FinishedCallback(true).
    /// </summary>
    private void CancelCallback()
    {
        if (this.CurrentStage == CreateBackupStage.SelectDrives || this.CurrentStage == CreateBackupStage.SelectFiles)
        {
            this.MovePrevious();
        }
        else
        {
            // Disable cancel while we ask
            this.WizardNavigation.EnableCancelButton(false);
            // The cancel button stays disabled while the prompt is open and is enabled again only
            // if the user declines.
            if (this.BackupProgressControl.AskUserForCancel())
                this.FinishedCallback?.Invoke(true);
            else
                this.WizardNavigation.EnableCancelButton(true);
        }
    }


    private void CloseCallback()
    {
        this.FinishedCallback?.Invoke(false);
    }


    /// <summary>
    /// Declaration order does not drive navigation; every transition is written out in MoveNext and
    /// MovePrevious.
    /// </summary>
    public enum CreateBackupStage
    {
        SelectFiles,
        SelectDrives,
        Summary,
        Backup
    }
}
