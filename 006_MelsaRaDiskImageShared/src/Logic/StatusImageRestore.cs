/*
 * Tracks an image restore: the constructor assigns DiskImageEAL callbacks that copy engine status
 * into the inherited phase, drive, progress and byte fields and forward them to Report. Two
 * callbacks also answer engine questions through a ref string reply buffer. The target-size
 * question is parsed here and, when a real choice is needed, passed to the static
 * DefineTargetVolumeSizeHandler; if that handler is unset, the request is cancelled. A separate
 * per-file path goes through UpdateStatus, which accumulates written bytes and entry counts that
 * FilesRestored turns into a formatted text.
 */
using MelsaRa.DiskImage.Resources.Properties;
using MelsaRa.DiskImage.Shared.Logic.Status;
using MelsaRa.Shared.Lib.UI.Converter;
using MelsaRa.Shared.Lib.Base;
using Logging = MelsaRa.Shared.Lib.Base.Logging;
using static MelsaRa.DiskImage.EAL.Lib.DiskImageEALStatus;
using System;
using System.Collections.Generic;
using static MelsaRa.DiskImage.EAL.Lib.DiskImageEAL;
using MelsaRa.DiskImage.EAL.Lib;
namespace MelsaRa.DiskImage.Shared.Logic;

public class StatusImageRestore : StatusBase
{
    public string FilesRestored
    {
        get
        {
            // Returns an empty string while DiskImageControl reports no valid total, so no count
            // is shown against an unknown total.
            if (!DiskImageControl.IsTotalNumberOfBackupEntriesValid)
            {
                return string.Empty;
            }

            // The text is recomputed on every read from the processed count and the total. A
            // byte-size suffix is added only when RestoreBytesWritten is above zero; otherwise the
            // third format argument is empty.
            return string.Format(Resources.Properties.Resources.ProgressControl_NumberOfBackupEntries,
                ProcessedNumberOfBackupEntries,
                DiskImageControl.TotalNumberOfBackupEntries,
                RestoreBytesWritten > 0
                    ? string.Format(Resources.Properties.Resources.ProgressControl_RestoreBytesWritten_Template,
                        Converter.ConvertBytes(RestoreBytesWritten, 2, true))
                    : "");
        }
    }

    private string _BackupFilenameToRestoreFrom = string.Empty;

    public string BackupFilenameToRestoreFrom
    {
        get => _BackupFilenameToRestoreFrom;
        set
        {
            if (value != _BackupFilenameToRestoreFrom)
            {
                _BackupFilenameToRestoreFrom = value;
                RaisePropertyChanged("BackupFilenameToRestoreFrom");
            }
        }
    }

    private ulong _ThroughputReadingInBytesPerSecond;

    public ulong ThroughputReadingInBytesPerSecond
    {
        get => _ThroughputReadingInBytesPerSecond;
        set
        {
            // As with the other throughput properties, equal values and ulong.MaxValue are skipped
            // and raise no PropertyChanged.
            if (value != _ThroughputReadingInBytesPerSecond && value < ulong.MaxValue)
            {
                _ThroughputReadingInBytesPerSecond = value;
                RaisePropertyChanged("ThroughputReadingInBytesPerSecond");
            }
        }
    }

    /// <summary>
    /// Event handler delegate for defining target volume size.
    /// Parameters: (sizeMin, sizeMax)
    /// Returns: null if user cancelled, or selected size in bytes
    /// </summary>
    public static Func<ulong, ulong, ulong?>? DefineTargetVolumeSizeHandler { get; set; }

    public StatusImageRestore(Guid backupSetID, ulong totalBytesToProcess)
        : base(new Operation(Operation.OperationEnum.ImageRestore), backupSetID, totalBytesToProcess)
    {
        PrepareImageRestoreCallbacks();
    }

    private void PrepareImageRestoreCallbacks()
    {
        DiskImageEAL.OnStartImageRestore = (diskImageEALStatus) =>
        {
            Phase = Status.PhaseEnum.StartImageRestore;
            // The drive reported here stays in CurrentDrive until UpdateStatus overwrites it with
            // a filename.
            CurrentDrive = TranslateDrive(diskImageEALStatus.Variable);
            Report.CurrentDrive(CurrentDrive);
            Report.Info(Phase);
            return ResultEnum.Continue;
        };
        
        DiskImageEAL.OnProcessImageRestore = (diskImageEALStatus) =>
        {
            Phase = Status.PhaseEnum.ProcessImageRestore;
            CurrentPhaseProgress = diskImageEALStatus.Status;
            BytesProcessed = diskImageEALStatus.LargeValue;
            Report.Info(Phase);
            Report.Progress(CurrentPhaseProgress, BytesProcessed);
            return ResultEnum.Continue;
        };
        
        DiskImageEAL.OnDataThroughputReading = (diskImageEALStatus) =>
        {
            ThroughputReadingInBytesPerSecond = diskImageEALStatus.Status;
            return ResultEnum.Continue;
        };

        DiskImageEAL.OnCreateTargetDriveIdenticalWithSource = (string bufferToShow, ref string bufferToFill) =>
        {
            // Always declines: writes IDENTICAL into the reply buffer, records an error for the
            // current phase and returns Cancel, so a target equal to the source is never accepted
            // here.
            bufferToFill = "IDENTICAL";
            Report.Error(Phase, Resources.Properties.Report.Error_TargetDriveIdenticalWithSource);
            return ResultEnum.Cancel;
        };

        DiskImageEAL.OnDefineTargetVolumeSize = (string bufferToShow, ref string bufferToFill) =>
        {
            try
            {
                // bufferToShow is expected as min@max in decimal bytes, e.g. 1000@5000 gives
                // sizeMin 1000 and sizeMax 5000. Inputs such as 1000 or 1@2@3 split into a part
                // count other than two and cancel.
                string[] parts = bufferToShow.Split('@');
                if (parts.Length != 2)
                {
                    Logging.Internals.Log?.Error("StatusImageRestore.OnDefineTargetVolumeSize: Invalid buffer format: " + bufferToShow);
                    Report.Error(Phase, "Invalid size parameters received");
                    return ResultEnum.Cancel;
                }

                // If either part fails TryParse, as in 10@abc, the request is cancelled and both
                // raw parts are logged.
                if (!ulong.TryParse(parts[0], out ulong sizeMin) || !ulong.TryParse(parts[1], out ulong sizeMax))
                {
                    Logging.Internals.Log?.Error("StatusImageRestore.OnDefineTargetVolumeSize: Could not parse sizes: min=" + parts[0] + ", max=" + parts[1]);
                    Report.Error(Phase, "Could not parse size parameters");
                    return ResultEnum.Cancel;
                }

                Logging.Internals.Log?.Info($"StatusImageRestore.OnDefineTargetVolumeSize: min={sizeMin}, max={sizeMax}");

                // If sizeMin >= sizeMax (e.g. for file-based restore), use sizeMax directly without UI
                if (sizeMin >= sizeMax && sizeMax > 0)
                {
                    // Example: 5000@5000 answers 5000 with no dialog, whereas 0@0 fails sizeMax >
                    // 0 and falls through to the handler.
                    Logging.Internals.Log?.Info($"StatusImageRestore.OnDefineTargetVolumeSize: min >= max ({sizeMin} >= {sizeMax}), auto-selecting max size for file-based restore");
                    bufferToFill = sizeMax.ToString();
                    return ResultEnum.Continue;
                }

                // Use event handler delegate to show the size selector dialog
                if (DefineTargetVolumeSizeHandler == null)
                {
                    // The handler is a static property, so it is shared by all instances and must
                    // be assigned before the engine asks for a size.
                    Logging.Internals.Log?.Warning("StatusImageRestore.OnDefineTargetVolumeSize: Handler not set, cancelling");
                    Report.Error(Phase, "Cannot define target volume size: handler not configured");
                    return ResultEnum.Cancel;
                }

                // Invoke the handler to show the dialog and get user selection
                ulong? selectedSize = DefineTargetVolumeSizeHandler(sizeMin, sizeMax);

                // A null result is the handler's cancel signal and returns Cancel without an error
                // report. Any value is written back as a decimal string without a range check
                // against sizeMin or sizeMax.
                if (selectedSize.HasValue)
                {
                    bufferToFill = selectedSize.Value.ToString();
                    Logging.Internals.Log?.Info($"StatusImageRestore.OnDefineTargetVolumeSize: User selected size: {selectedSize.Value} bytes");
                    return ResultEnum.Continue;
                }
                else
                {
                    Logging.Internals.Log?.Info("StatusImageRestore.OnDefineTargetVolumeSize: User cancelled");
                    return ResultEnum.Cancel;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown by the handler or by Split on a null
                // bufferToShow, ends in Cancel with the message logged and reported.
                Logging.Internals.Log?.Error("StatusImageRestore.OnDefineTargetVolumeSize: Exception: " + ex.Message);
                Report.Error(Phase, "Error defining target volume size: " + ex.Message);
                return ResultEnum.Cancel;
            }
        };
    }

    /// <summary>
    /// CurrentObjectSizeInBytes holds the size of the last file passed to UpdateStatus. That size
    /// is added to RestoreBytesWritten, which only grows here and feeds the suffix in
    /// FilesRestored.
    /// </summary>
    public ulong CurrentObjectSizeInBytes { get; set; }
    public ulong RestoreBytesWritten { get; set; }

    /// <summary>
    /// Null until first set and read as 0, so the first assignment raises PropertyChanged even when
    /// it is 0, because null differs from 0.
    /// </summary>
    public ulong? _ProcessedNumberOfBackupEntries;
    public ulong ProcessedNumberOfBackupEntries
    {
        get => _ProcessedNumberOfBackupEntries.GetValueOrDefault();
        set
        {
            if (_ProcessedNumberOfBackupEntries != value)
            {
                _ProcessedNumberOfBackupEntries = value;
                RaisePropertyChanged("ProcessedNumberOfBackupEntries");
            }
        }
    }
    
    /// <summary>
    /// Called per restored file, with CurrentDrive reused to hold the filename. Progress is an
    /// integer percentage of entries, e.g. 25 of 200 gives 2500 / 200 = 12, truncated from 12.5,
    /// and is written to both progress fields.
    /// </summary>
    public void UpdateStatus(string filename, ulong fileSize, ulong filesRestored)
    {
        CurrentDrive = filename;
        CurrentObjectSizeInBytes = fileSize;
        RestoreBytesWritten += CurrentObjectSizeInBytes;
        
        ProcessedNumberOfBackupEntries = filesRestored;
        ulong progress = filesRestored * 100 / DiskImageControl.TotalNumberOfBackupEntries;
        CurrentPhaseProgress = progress;
        AllPhasesProgress = progress;
    }
}
