/*
 * Bundles an optional DiskImageEAL instance with the callbacks a run uses to report progress,
 * start and finish operations and the whole process, apply retention to a backup set, prepare
 * backup, restore and clone work, update restore status and pick a target volume size. Any
 * callback left unassigned stays null.
 */
using MelsaRa.DiskImage.EAL.Lib;
using MelsaRa.DiskImage.Shared.Logic.Backup;
using MelsaRa.DiskImage.Shared.Logic.Status;
using BackupSet = MelsaRa.DiskImage.Shared.Logic.Backup.BackupSet;

namespace MelsaRa.DiskImage.Shared.Logic;

public class DiskImageControlParameters
{
    public DiskImageEAL? DiskImageEAL { get; set; }
    public Action<ProgressEnum> UpdateStats { get; set; }
    public Action<Status.Operation> StartOperation { get; set; }
    public Action<OperationTaskResult> FinishOperation { get; set; }
    public Action<TaskResult> FinishProcess { get; set; }
    public Action<TaskResult, BackupSet> ApplyRetentionPolicy { get; set; }
    public Action<BackupSet, BackupFile> PrepareBackupProcess { get; set; }
    public Action<BackupSet, BackupFile, ulong, string> PrepareRestoreProcess { get; set; }
    public Action<string, ulong, ulong, bool> UpdateStatusControlRestore { get; set; }
    public Action<ulong> PrepareCloneProcess { get; set; }
    public Func<ulong, ulong, ulong?> OnDefineTargetVolumeSize { get; set; }
}
