/*
 * Tracks a file restore's progress for display. The constructor assigns callbacks on DiskImageEAL
 * that set the phase, current file, byte counts and throughput, and pass them to Report.
 * UpdateStatus is called once when a file starts and once when it finishes; the finishing call
 * advances the entry count, byte total and percentages. Most setters raise a change notification
 * only when the value actually changes. FilesRestored combines the processed count, the total from
 * DiskImageControl and the bytes written into one display string.
 */
using System;
using MelsaRa.DiskImage.EAL.Lib;
using MelsaRa.DiskImage.Resources.Properties;
using MelsaRa.DiskImage.Shared.Logic.Status;
using MelsaRa.Shared.Lib.UI.Converter;

namespace MelsaRa.DiskImage.Shared.Logic;

public class StatusFileRestore : StatusBase
{
    private string _BackupFilenameToRestoreFrom = string.Empty;
    private ulong _ThroughputReadingInBytesPerSecond;

    /// <summary>
    /// Stays null until a count is first set; the ProcessedNumberOfBackupEntries getter reads null
    /// as 0.
    /// </summary>
    public ulong? _ProcessedNumberOfBackupEntries;

    public StatusFileRestore(Guid backupSetID, ulong totalBytesToProcess) :
        base(new Operation(Operation.OperationEnum.FileRestore), backupSetID, totalBytesToProcess)
    {
        PrepareCallbackForRestore();
    }

    public string FilesRestored
    {
        get
        {
            // Shows nothing when the total is not valid, so no count is displayed against a
            // meaningless total.
            if (!DiskImageControl.IsTotalNumberOfBackupEntriesValid)
            {
                return string.Empty;
            }

            // With 3 of 10 entries processed, the template receives 3 and 10. The bytes-written
            // text is filled in only when RestoreBytesWritten is above zero; otherwise an empty
            // string takes its place.
            return string.Format(Resources.Properties.Resources.ProgressControl_NumberOfBackupEntries,
                ProcessedNumberOfBackupEntries, DiskImageControl.TotalNumberOfBackupEntries,
                RestoreBytesWritten > 0 ? string.Format(Resources.Properties.Resources.ProgressControl_RestoreBytesWritten_Template,
                    Converter.ConvertBytes(RestoreBytesWritten, 2, true)) : "");
        }
    }

    public string BackupFilenameToRestoreFrom
    {
        get => _BackupFilenameToRestoreFrom;
        set
        {
            if (value != _BackupFilenameToRestoreFrom)
            {
                _BackupFilenameToRestoreFrom = value;
                RaisePropertyChanged();
            }
        }
    }

    public ulong ThroughputReadingInBytesPerSecond
    {
        get => _ThroughputReadingInBytesPerSecond;
        set
        {
            if (value != _ThroughputReadingInBytesPerSecond)
            {
                _ThroughputReadingInBytesPerSecond = value;
                RaisePropertyChanged();
            }
        }
    }

    public ulong CurrentObjectSizeInBytes { get; set; }

    public ulong RestoreBytesWritten { get; set; }

    public ulong ProcessedNumberOfBackupEntries
    {
        get => _ProcessedNumberOfBackupEntries ?? 0;
        set
        {
            if (_ProcessedNumberOfBackupEntries != value)
            {
                _ProcessedNumberOfBackupEntries = value;
                RaisePropertyChanged();
            }
        }
    }

    private void PrepareCallbackForRestore()
    {
        // Each handler is assigned with '=', so it replaces whatever handler was set before.
        DiskImageEAL.OnProcessInitializeBackupFile = diskImageEALStatus =>
        {
            Phase = PhaseEnum.InitializeBackupFile;
            CurrentBytesProcessed = diskImageEALStatus.Status;
            CurrentFile = diskImageEALStatus.Variable;

            Report.Info(Phase);
            Report.CurrentFile(CurrentFile, CurrentBytesProcessed);

            return DiskImageEALStatus.ResultEnum.Processed;
        };

        // Leaves CurrentBytesProcessed unchanged, so the report repeats the value from the
        // previous callback.
        DiskImageEAL.OnProcessCurrentFile = diskImageEALStatus =>
        {
            Phase = PhaseEnum.RestoreCurrentFile;
            CurrentFile = diskImageEALStatus.Variable;

            Report.Info(Phase);
            Report.CurrentFile(CurrentFile, CurrentBytesProcessed);

            return DiskImageEALStatus.ResultEnum.Processed;
        };

        DiskImageEAL.OnReadDataFromBackup = diskImageEALStatus =>
        {
            Phase = PhaseEnum.ReadDataFromBackup;
            CurrentFile = diskImageEALStatus.Variable;
            CurrentBytesProcessed = diskImageEALStatus.Status;

            Report.Info(Phase);
            Report.CurrentFile(CurrentFile, CurrentBytesProcessed);

            return DiskImageEALStatus.ResultEnum.Processed;
        };

        // Only stores the reading; the setter raises a change notification when the value differs.
        DiskImageEAL.OnDataThroughputReading = diskImageEALStatus =>
        {
            ThroughputReadingInBytesPerSecond = diskImageEALStatus.Status;

            return DiskImageEALStatus.ResultEnum.Processed;
        };

        // Fills the reply buffer with "IDENTICAL", logs the error under the current phase and
        // returns Ok rather than Processed.
        DiskImageEAL.OnCreateTargetDriveIdenticalWithSource = (string bufferToShow, ref string bufferToFill) =>
        {
            bufferToFill = "IDENTICAL";

            Report.Error(Phase, Resources.Properties.Report.Error_TargetDriveIdenticalWithSource);

            return DiskImageEALStatus.ResultEnum.Ok;
        };
    }

    public void UpdateStatus(string filename, ulong fileSize, ulong filesRestored, bool start)
    {
        CurrentFile = filename;
        CurrentObjectSizeInBytes = fileSize;

        // A start call only records the file name and size. The finishing call adds that size to
        // BytesProcessed, so each file should be reported with start set before it is reported
        // without.
        if (start == false)
        {
            ProcessedNumberOfBackupEntries = filesRestored;
            BytesProcessed += CurrentObjectSizeInBytes;

            // Integer arithmetic truncates the result: 7 of 9 entries gives 700 / 9 = 77 percent.
            // The same value is used for both the current phase and all phases.
            var progress = filesRestored * 100ul / DiskImageControl.TotalNumberOfBackupEntries;
            CurrentPhaseProgress = progress;
            AllPhasesProgress = progress;
        }
    }
}
