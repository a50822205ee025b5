/*
 * Collects the ReportItems of one operation: callers log Info and Error entries, progress, and the
 * current drive or file, and Finish closes the report by storing the status, the result and the
 * elapsed time. Every entry passes through Add, which drops a phase entry without parameters when
 * it equals the last item. Progress, CurrentDrive and the two file methods each remember their
 * last value and skip repeats. CurrentFile and CurrentFileProgress share _LastFile, so a file
 * logged by one is not logged again by the other. Duration counts from construction or from the
 * latest Start, never from StartOperation.
 */
using MelsaRa.DiskImage.Shared.Logic;
using MelsaRa.DiskImage.Shared.Logic.Status;

namespace MelsaRa.DiskImage.Shared.Report
{
    using Report = global::MelsaRa.DiskImage.Resources.Properties.Report;

    /// <summary>
    /// Collects the log lines and the outcome of one operation for its report file.
    /// </summary>
    public class ReportBase
    {
        /// <summary>
        /// Set at construction and reset by Start; Finish measures Duration from it.
        /// </summary>
        private DateTime _StartTime = DateTime.Now;
        /// <summary>
        /// The last ten-percent bucket that was logged, compared by Progress before it adds a line.
        /// </summary>
        private ulong? _LastProgressStep;
        private string? _LastDrive;
        private string? _LastFile;

        public Guid BackupSetID { get; }
        public ReportItemCollection ReportItems { get; } = new ReportItemCollection();
        public StatusBase? ProgressStatus { get; private set; }
        public TaskResult? TaskResult { get; private set; }
        public TimeSpan Duration { get; private set; }
        public InitiationSource InitiationSource { get; set; } = InitiationSource.Manual;

        /// <summary>
        /// Where a restore writes to; shown as the report's target.
        /// </summary>
        public string? TargetFolder { get; set; }

        public ReportBase(Guid backupSetID)
        {
            BackupSetID = backupSetID;
        }

        public void Info(PhaseEnum? phase, params object[] parameters) => Add(ReportItem.ReportItemType.Info, phase, parameters);

        public void Error(PhaseEnum? phase, params object[] parameters) => Add(ReportItem.ReportItemType.Error, phase, parameters);

        /// <summary>
        /// Logs the progress in steps of 10 %.
        /// </summary>
        public void Progress(ulong? percent, ulong? bytes = null)
        {
            // Integer division buckets the percent: 38 gives 3 and 45 gives 4, so going from 38 to
            // 45 logs once, and 41 after 45 is skipped because both give 4.
            var step = percent / 10;
            if (step == _LastProgressStep)
                return;
            _LastProgressStep = step;
            if (percent.HasValue && bytes.HasValue)
                Add(ReportItem.ReportItemType.Info, null, [string.Format(Report.Report_ProgressWithBytes, percent, ConvertBytesDual(bytes))]);
            else if (percent.HasValue)
                Add(ReportItem.ReportItemType.Info, null, [string.Format(Report.Report_Progress, percent)]);
            else if (bytes.HasValue)
                Add(ReportItem.ReportItemType.Info, null, [string.Format(Report.Report_ProgressBytesOnly, ConvertBytesDual(bytes))]);
        }

        /// <summary>
        /// Logs only when the drive differs from the previous one, so repeated calls for one drive
        /// give a single line.
        /// </summary>
        public void CurrentDrive(string drive)
        {
            if (drive == _LastDrive)
                return;
            _LastDrive = drive;
            Add(ReportItem.ReportItemType.Info, null, [string.Format(Report.Report_CurrentDrive, drive)]);
        }

        /// <summary>
        /// Only the file name is compared, so a later call for the same file with a different size
        /// adds nothing.
        /// </summary>
        public void CurrentFile(string file, ulong bytes)
        {
            if (file == _LastFile)
                return;
            _LastFile = file;
            Add(ReportItem.ReportItemType.Info, null, [string.Format(Report.Report_CurrentFile_WithBytes, file, ConvertBytesDual(bytes))]);
        }

        /// <summary>
        /// Because _LastFile is shared, only the first percent reported for a file reaches the
        /// report.
        /// </summary>
        public void CurrentFileProgress(string file, ulong percent)
        {
            if (file == _LastFile)
                return;
            _LastFile = file;
            Add(ReportItem.ReportItemType.Info, null, [string.Format(Report.Report_CurrentFile_Progress, file, percent)]);
        }

        /// <summary>
        /// Unlike StartOperation, this also restarts the clock that Finish uses for Duration.
        /// </summary>
        public void Start(Operation operation)
        {
            _StartTime = DateTime.Now;
            Info(PhaseEnum.Start, operation.ToString());
        }

        public void StartOperation(Operation operation) => Info(PhaseEnum.Start, operation.ToString());

        /// <summary>
        /// Logs the end of a single operation without setting TaskResult or Duration. A failure
        /// that is not a cancellation becomes an Error with the error text; success, cancellation
        /// or a null result becomes an Info.
        /// </summary>
        public void FinishOperation(OperationTaskResult operationTaskResult)
        {
            var result = operationTaskResult.TaskResult;
            var phase = FinalPhase(result);
            if (result?.Success == false && !result.Cancelled)
                Error(phase, operationTaskResult.Operation.ToString(), result.ErrorInformation ?? string.Empty);
            else
                Info(phase, operationTaskResult.Operation.ToString());
        }

        public void ReportDeletionOfBackupFile(string deletedBackupFile) => Info(PhaseEnum.DeleteBackup, deletedBackupFile);

        /// <summary>
        /// Ends the report: the duration, the result and the final phase of <paramref name="status"/>.
        /// </summary>
        public void Finish(StatusBase status, TaskResult taskResult)
        {
            ProgressStatus = status;
            TaskResult = taskResult;
            Duration = DateTime.Now - _StartTime;
            // This overwrites the caller's status object, so its Phase afterwards shows Finished,
            // Cancelled or FinishedWithErrors.
            status.Phase = FinalPhase(taskResult);
            // A result with Success false and Cancelled true is logged as an Info under the
            // Cancelled phase, not as an Error.
            if (taskResult?.Success == false && !taskResult.Cancelled)
                Error(status.Phase, taskResult.ErrorInformation ?? taskResult.ToString());
            else
                Info(status.Phase);
        }

        /// <summary>
        /// A null result counts as Finished. Success false with Cancelled true gives Cancelled, and
        /// Success false alone gives FinishedWithErrors.
        /// </summary>
        private static PhaseEnum FinalPhase(TaskResult? taskResult) =>
            taskResult == null || taskResult.Success ? PhaseEnum.Finished : taskResult.Cancelled ? PhaseEnum.Cancelled : PhaseEnum.FinishedWithErrors;

        private void Add(ReportItem.ReportItemType type, PhaseEnum? phase, object[]? parameters)
        {
            // An empty parameter array is stored as null, so Info(phase) and a call with no
            // arguments produce the same item.
            var item = new ReportItem { Type = type, Phase = phase, Parameters = parameters is { Length: > 0 } ? parameters : null };
            // Only phase entries without parameters are deduplicated, and only against the last
            // item. Two Info(Finished) calls in a row give one entry, while progress lines have no
            // phase and always pass.
            if (phase.HasValue && item.Parameters == null && ReportItems.LastItemIdentical(item))
                return;
            ReportItems.Add(item);
        }

        /// <summary>
        /// A size in both forms, e.g. "1.50 GB (1,610,612,736 bytes)"; empty for null.
        /// </summary>
        protected static string ConvertBytesDual(ulong? bytes)
        {
            if (!bytes.HasValue)
                return string.Empty;
            // The shared converter supplies the short size, and N0 adds the exact count with the
            // current culture's group separators.
            return $"{MelsaRa.Shared.Lib.UI.Converter.Converter.ConvertBytes(bytes.Value, 2, true)} ({bytes.Value:N0} bytes)";
        }
    }
}
