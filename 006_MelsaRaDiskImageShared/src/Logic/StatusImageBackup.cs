/*
 * Tracks the progress of an image backup by assigning handlers to the DiskImageEAL callbacks while
 * the instance is built. Each handler copies values from the passed DiskImageEALStatus into the
 * inherited Phase, progress, drive and byte fields. It then forwards them to Report and returns
 * ResultEnum.Continue. Handlers are stored by plain assignment, so any handler already held in the
 * same slot is replaced. The two extra properties raise PropertyChanged only on a real change, so
 * bound views refresh once per new value.
 */
using MelsaRa.DiskImage.Shared.Logic.Status;
using static MelsaRa.DiskImage.EAL.Lib.DiskImageEALStatus;
using MelsaRa.DiskImage.EAL.Lib;

namespace MelsaRa.DiskImage.Shared.Logic;
public class StatusImageBackup : StatusBase
{
    public DiskImageEAL.ImageFormat ImageFormat { get; set; }

    private string _TargetFilename = string.Empty;

    public string TargetFilename
    {
        get => _TargetFilename;
        set
        {
            if (value != _TargetFilename)
            {
                _TargetFilename = value;
                RaisePropertyChanged("TargetFilename");
            }
        }
    }
    
    private ulong _ThroughputWritingInBytesPerSecond;

    public ulong ThroughputWritingInBytesPerSecond
    {
        get => _ThroughputWritingInBytesPerSecond;
        set
        {
            // Equal values and ulong.MaxValue are both ignored. For example, a reading of 5 after
            // 5 raises no event, and MaxValue never replaces the last reading.
            if (value != _ThroughputWritingInBytesPerSecond && value < ulong.MaxValue)
            {
                _ThroughputWritingInBytesPerSecond = value;
                RaisePropertyChanged("ThroughputWritingInBytesPerSecond");
            }
        }
    }

    public StatusImageBackup(Guid backupSetID, ulong totalBytesToProcess)
        : base(new Operation(Operation.OperationEnum.ImageBackup), backupSetID, totalBytesToProcess)
    {
        // Wiring happens here so that every instance has its callbacks assigned before the
        // constructor returns.
        PrepareImageBackupCallbacks();
    }

    private void PrepareImageBackupCallbacks()
    {
        DiskImageEAL.OnScanForNamedFilesAndFolders = (diskImageEALStatus) =>
        {
            Phase = Status.PhaseEnum.ScanForExcludedFilesAndFolders;
            CurrentPhaseProgress = diskImageEALStatus.Status;
            Report.Info(Phase);
            Report.Progress(CurrentPhaseProgress);
            return ResultEnum.Continue;
        };
        
        DiskImageEAL.OnReadSectors = (diskImageEALStatus) =>
        {
            Phase = Status.PhaseEnum.ReadSectors;
            CurrentPhaseProgress = diskImageEALStatus.Status;
            Report.Info(Phase);
            Report.Progress(CurrentPhaseProgress);
            return ResultEnum.Continue;
        };
        
        DiskImageEAL.OnProcessUsedSectors = (diskImageEALStatus) =>
        {
            Phase = Status.PhaseEnum.ProcessUsedSectors;
            CurrentPhaseProgress = diskImageEALStatus.Status;
            // Variable is passed through TranslateDrive before it is stored and reported, while
            // LargeValue becomes the processed byte count.
            CurrentDrive = TranslateDrive(diskImageEALStatus.Variable);
            BytesProcessed = diskImageEALStatus.LargeValue;
            Report.CurrentDrive(CurrentDrive);
            Report.Info(Phase);
            Report.Progress(CurrentPhaseProgress, BytesProcessed);
            return ResultEnum.Continue;
        };
        
        DiskImageEAL.OnProcessForensicSectors = (diskImageEALStatus) =>
        {
            Phase = Status.PhaseEnum.ProcessForensicSectors;
            CurrentPhaseProgress = diskImageEALStatus.Status;
            CurrentDrive = TranslateDrive(diskImageEALStatus.Variable);
            BytesProcessed = diskImageEALStatus.LargeValue;
            Report.CurrentDrive(CurrentDrive);
            Report.Info(Phase);
            Report.Progress(CurrentPhaseProgress, BytesProcessed);
            return ResultEnum.Continue;
        };
        
        DiskImageEAL.OnDataThroughputWriting = (diskImageEALStatus) =>
        {
            // Only the rate is stored and no Report call is made, so the value reaches observers
            // solely through the PropertyChanged raised by the setter.
            ThroughputWritingInBytesPerSecond = diskImageEALStatus.Status;
            return ResultEnum.Continue;
        };

        DiskImageEAL.OnValidateImagefile = (diskImageEALStatus) =>
        {
            Phase = Status.PhaseEnum.ValidateImagefile;
            // This callback sets the overall progress that the two sector-validation callbacks
            // below report, while those callbacks store their own Status only in
            // CurrentPhaseProgress.
            AllPhasesProgress = diskImageEALStatus.Status;
            Report.Info(Phase);
            return ResultEnum.Continue;
        };
        
        DiskImageEAL.OnProcessValidatePartitionSectors = (diskImageEALStatus) =>
        {
            Phase = Status.PhaseEnum.ValidateImagefile;
            BytesProcessed = diskImageEALStatus.LargeValue;
            CurrentPhaseProgress = diskImageEALStatus.Status;
            Report.Info(Phase);
            // Reports AllPhasesProgress as last set by OnValidateImagefile, not the Status just
            // received, paired with the new byte count.
            Report.Progress(AllPhasesProgress, BytesProcessed);
            return ResultEnum.Continue;
        };
        
        DiskImageEAL.OnProcessValidateSystemSectors = (diskImageEALStatus) =>
        {
            Phase = Status.PhaseEnum.ValidateImagefile;
            BytesProcessed = diskImageEALStatus.LargeValue;
            CurrentPhaseProgress = diskImageEALStatus.Status;
            Report.Info(Phase);
            Report.Progress(AllPhasesProgress, BytesProcessed);
            return ResultEnum.Continue;
        };
    }
}
