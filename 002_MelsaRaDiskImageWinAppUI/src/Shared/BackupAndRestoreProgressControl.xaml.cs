/*
 * Drives the progress page of a backup, restore or clone. One of the Init methods creates the
 * matching status object through Start, which resets the page and binds it. The engine then
 * forwards operation events into that object, while a one-second dispatcher timer refreshes the
 * phase, detail and time texts from it. FinishRun stops the timer, finishes the status, saves the
 * report unless the set turns reports off, and swaps Cancel for Close. The Init methods write
 * their source and target texts after Start, because Start clears them.
 */
using System.Windows;
using System.Windows.Threading;
using MelsaRa.DiskImage.Shared.Base;
using MelsaRa.DiskImage.Shared.Configuration;
using MelsaRa.DiskImage.Shared.Logic;
using MelsaRa.DiskImage.Shared.Logic.Backup;
using MelsaRa.DiskImage.Shared.Logic.Status;
using MelsaRa.DiskImage.Shared.Report;
using MelsaRa.DiskImage.Shared.ViewModel;
using MelsaRa.DiskImage.WinApp.UI.ManageBackups;
using MelsaRa.Shared.Lib.UI.Dialogs;
using BackupSet = MelsaRa.DiskImage.Shared.Logic.Backup.BackupSet;
using Logging = MelsaRa.Shared.Lib.Base.Logging;

namespace MelsaRa.DiskImage.WinApp.UI.Shared;

using Texts = MelsaRa.DiskImage.Resources.Properties.Resources;
using ReportTexts = MelsaRa.DiskImage.Resources.Properties.Report;

/// <summary>
/// The last page of the backup, restore and clone wizards: the running job's progress from the
/// engine's callbacks (through its Status object), then its result; the job's report is saved when
/// it ends. Cancel is offered while it runs, Close when it is done.
/// </summary>
public partial class BackupAndRestoreProgressControl : BaseControl
{
    private StatusBase Status;
    private BackupSet BackupSet;
    private BackupFile NewBackupFile;
    private string BackupFilename;
    private bool IsFinished;
    /// <summary>
    /// A DispatcherTimer ticks on the UI thread, so UpdateTexts can set controls directly.
    /// </summary>
    private readonly DispatcherTimer Timer = new() { Interval = TimeSpan.FromSeconds(1) };

    public BackupAndRestoreProgressControl()
    {
        InitializeComponent();
        Timer.Tick += (s, e) => UpdateTexts();
    }

    public override bool IsPreviousVisible() => false;

    public override bool IsNextVisible() => false;

    public override bool IsCancelVisible() => !IsFinished;

    public override bool IsCloseVisible() => IsFinished;

    public void InitBackup(BackupSet backupSet, BackupFile newBackupFile)
    {
        if (backupSet.BackupScope == BackupScope.Files)
            Start(new StatusFileBackup(backupSet.ID, 0) { TargetFilename = newBackupFile.Filename }, backupSet, newBackupFile.Filename);
        else
            Start(new StatusImageBackup(backupSet.ID, 0) { TargetFilename = newBackupFile.Filename, ImageFormat = backupSet.BackupSettings.ImageFormat }, backupSet, newBackupFile.Filename);
        // This must follow Start, which resets NewBackupFile to null.
        NewBackupFile = newBackupFile;
        SourceText.Text = $"{BackupSetViewModel.MapBackupSourceLabel(backupSet)}: {BackupSetViewModel.MapBackupSourceText(backupSet).Replace(Environment.NewLine, ", ")}";
        TargetText.Text = newBackupFile.Filename;
        StrategyText.Text = $"{Texts.BackupAndRestoreProgressControl_BackupStrategy}: {BackupSetViewModel.GetBackupStrategyDisplayText(backupSet.BackupSettings.BackupStrategy, newBackupFile.IsIncremental)}";
    }

    public void InitRestore(BackupSet backupSet, BackupFile backupFileToRestore, ulong estimatedSizeToProcess, BackupSetEventEnum restoreEvent, string targetFolder)
    {
        if (restoreEvent == BackupSetEventEnum.RestoreFiles)
            Start(new StatusFileRestore(backupSet.ID, estimatedSizeToProcess) { BackupFilenameToRestoreFrom = backupFileToRestore.Filename, TargetFolder = targetFolder }, backupSet, backupFileToRestore.Filename);
        else
            Start(new StatusImageRestore(backupSet.ID, estimatedSizeToProcess) { BackupFilenameToRestoreFrom = backupFileToRestore.Filename, TargetFolder = targetFolder }, backupSet, backupFileToRestore.Filename);
        SourceText.Text = $"{Texts.BackupAndRestoreProgressControl_Source}: {backupFileToRestore.Filename}";
        TargetText.Text = targetFolder ?? string.Empty;
    }

    public void InitClone(ulong sizeOfSourceDisks)
    {
        // There is no backup set or file name here; FinishRun's report check treats a missing set
        // as reports enabled.
        Start(new StatusClone(sizeOfSourceDisks), null, null);
    }

    /// <summary>
    /// Only a file restore tracks single files; for any other status the call is ignored.
    /// </summary>
    public void UpdateRestoreStatus(string filename, ulong fileSize, ulong filesRestored, bool start)
    {
        (Status as StatusFileRestore)?.UpdateStatus(filename, fileSize, filesRestored, start);
    }

    /// <summary>
    /// Before any Init call Status is null, so these forwarding calls do nothing.
    /// </summary>
    public void StartOperation(Operation operation) => Status?.StartOperation(operation);

    public void FinishOperation(OperationTaskResult operationTaskResult) => Status?.FinishOperation(operationTaskResult);

    public void ReportDeletionOfBackupFile(string backupFileName) => Status?.ReportDeletionOfBackupFile(backupFileName);

    /// <summary>
    /// The job ended: the result is shown and written to the job's report; true when it succeeded.
    /// </summary>
    public bool FinishRun(TaskResult taskResult)
    {
        // The timer is stopped first so no tick refreshes the texts while the result is written.
        // IsFinished then swaps Cancel for Close.
        Timer.Stop();
        IsFinished = true;
        if (Status != null)
        {
            Status.StopTimer();
            Status.Finish(taskResult);
            // With no set, as in a clone, null != false holds and the report is saved; only an
            // explicit false skips it.
            if (BackupSet?.BackupSettings.ReportEnabled != false)
            {
                if (!Status.SaveReport(Status.BaseOperation, BackupFilename))
                {
                    Logging.Internals.Log?.Error("Report could not be saved: " + Status.ReportFile);
                }
                else if (NewBackupFile != null)
                {
                    // The backup knows its report, so both can be shown and deleted together.
                    NewBackupFile.ReportFile = Status.ReportFile;
                    SharedConfig.GlobalSettings.Save(false);
                }
            }
            UpdateTexts();
        }
        // Without a status, the result comes from taskResult alone, and a null taskResult reads as
        // finished with errors.
        ResultText.Text = Status != null ? Phase.MapStatus(Status.Phase, Status.BaseOperation) : taskResult?.Success == true ? ReportTexts.Phase_Finished : ReportTexts.Phase_FinishedWithErrors;
        // Errors appear only for a failure that was not cancelled. Empty parts are dropped, so
        // with no error text but an error code only the code line remains.
        ErrorText.Text = taskResult?.Success == false && !taskResult.Cancelled
            ? string.Join(Environment.NewLine, new[] { taskResult.ErrorInformation, taskResult.HasErrorCode ? $"{Texts.ProgressControl_ErrorCode}: {taskResult.ErrorCode}" : null }.Where(p => !string.IsNullOrEmpty(p)))
            : string.Empty;
        UpdateButtonsCallback?.Invoke();
        // A null taskResult returns false.
        return taskResult?.Success == true;
    }

    /// <summary>
    /// Asks whether the running job shall be stopped; a finished job needs no asking.
    /// </summary>
    public bool AskUserForCancel()
    {
        // The check short-circuits, so a finished job closes without a prompt.
        return IsFinished || MessageBoxEx.Show(Texts.ProgressControl_Cancel_Msg, Texts.ProgressControl_Cancel_Title,
            MessageBoxButton.YesNo, MessageBoxImage.Question, false) == MessageBoxResult.Yes;
    }

    private void Start(StatusBase status, BackupSet backupSet, string backupFilename)
    {
        Status = status;
        BackupSet = backupSet;
        NewBackupFile = null;
        BackupFilename = backupFilename;
        IsFinished = false;
        DataContext = status;
        OperationText.Text = status.BaseOperation.ToString();
        // All job texts are cleared so nothing from an earlier run remains; the callers fill them
        // in afterwards.
        SourceText.Text = TargetText.Text = StrategyText.Text = DetailText.Text = ResultText.Text = ErrorText.Text = string.Empty;
        UpdateTexts();
        Timer.Start();
        UpdateButtonsCallback?.Invoke();
    }

    private void UpdateTexts()
    {
        PhaseText.Text = Phase.MapPhase(Status?.Phase);
        // Only restores report a file count; other jobs show an empty detail line.
        DetailText.Text = (Status as StatusFileRestore)?.FilesRestored ?? (Status as StatusImageRestore)?.FilesRestored ?? string.Empty;
        var timeLog = Status?.TimeLog;
        // The elapsed time shows whenever there is a time log. The remaining time is added only
        // while the job runs and the status offers an estimate.
        TimeText.Text = timeLog == null ? string.Empty
            : $"{Texts.ProgressControl_Duration}: {timeLog.Elapsed:hh\\:mm\\:ss}" +
              (!IsFinished && timeLog.EstimateRemainingTime is TimeSpan remaining ? $", {Texts.ProgressControl_RemainingTime}: {remaining:hh\\:mm\\:ss}" : string.Empty);
    }
}
