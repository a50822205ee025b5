/*
 * Tracks the progress of disk-image operations such as cloning and file backup. It installs
 * handlers on the static DiskImageEAL callbacks, turns each callback's status values into
 * observable properties for bound views, and forwards them to a ReportCreator. StatusBase's
 * constructor first resets every EAL callback, then installs the shared handlers, creates the
 * report and records the first operation. Derived constructors add their own handlers only after
 * that. An operation list holds the base operation as its first entry and the current one as its
 * last, and a TimeLog times the work from global start to global end.
 */
using MelsaRa.DiskImage.EAL.Lib;
using MelsaRa.Shared.Lib.UI.MVVM;
using System;
using System.Collections.Generic;
using System.Linq;


namespace MelsaRa.DiskImage.Shared.Logic
{
    public class StatusBase : ObservableObject
    {
        /// <summary>
        /// Nullable backing fields whose public getters return 0 while null; setting null resets
        /// them, so the next reported value, even 0, still counts as a change (null != 0) and
        /// raises notification.
        /// </summary>
        private ulong? _AllPhasesProgress;
        private ulong? _CurrentPhaseProgress;
        private ulong? _CurrentBytesProcessed;
        private ulong? _BytesProcessed;
        private string _CurrentFile;
        private string _CurrentDrive;
        /// <summary>
        /// Created in the constructor; InitiationSource, TargetFolder and ReportFile all pass
        /// straight through to it.
        /// </summary>
        protected DiskImage.Shared.Report.ReportCreator Report;
        /// <summary>
        /// One-entry cache for TranslateDrive: the last drive string that matched a partition and
        /// the view model built for it.
        /// </summary>
        private ViewModel.DiskImagePartitionViewModel LastDiskImagePartition = null;
        private string LastDrive = null;

        public Support.TimeLog TimeLog { get; set; }
        public Status.PhaseEnum? Phase     { get; set; }
        /// <summary>
        /// Exposes the first operation in a context, useful for identifying if the context was started as B&restore or Clone/Import
        /// </summary>
        public Status.Operation BaseOperation
        {
            get
            {
                // Never throws after construction, because the constructor's Start call always
                // adds the first entry.
                return Operations[0].Operation;
            }
        }

        /// <summary>
        /// Exposes an ongoing operation that may be different from the base operation (e.g. import image needed to clone)
        /// </summary>
        public Status.Operation CurrentOperation
        {
            get
            {
                // StartOperation appends, so the most recently started operation becomes current;
                // FinishOperation never removes entries, so a finished operation stays current
                // until another is added.
                return Operations[Operations.Count-1].Operation;
            }
        }

        public ulong? AllPhasesProgress
        {
            // Readers never see null here, even though the type is nullable.
            get => _AllPhasesProgress ?? 0;
            set
            {
                // Both the change notification and the pipe update are sent only when the stored
                // value actually changes.
                if (_AllPhasesProgress != value)
                {
                    _AllPhasesProgress = value;
                    RaisePropertyChanged("AllPhasesProgress");
                    // A null value is pushed through the pipe client as 0.
                    Communication.Pipe.PipeClient.SendUpdate(value ?? 0);
                }
            }
        }

        public ulong? CurrentPhaseProgress
        {
            get => _CurrentPhaseProgress ?? 0;
            set
            {
                if (_CurrentPhaseProgress != value)
                {
                    _CurrentPhaseProgress = value;
                    RaisePropertyChanged("CurrentPhaseProgress");
                }
            }
        }

        /// <summary>
        /// Set once by the constructor from its argument.
        /// </summary>
        protected ulong TotalBytesToProcess { get; private set; }
        public ulong CurrentBytesProcessed        
        {
            get => _CurrentBytesProcessed ?? 0;
            // Unlike CurrentFile or the progress setters, this notifies on every assignment, even
            // when the value is unchanged.
            protected set {
                _CurrentBytesProcessed = value;
                RaisePropertyChanged("CurrentBytesProcessed");
            }
        }

        public ulong BytesProcessed
        {
            get => _BytesProcessed ?? 0;
            protected set
            {
                _BytesProcessed = value;
                RaisePropertyChanged("BytesProcessed");
            }
        }

        public string CurrentFile
        {
            // A null file name reads as an empty string, so bindings and report calls get a
            // non-null value.
            get => _CurrentFile ?? string.Empty;
            set
            {
                if (_CurrentFile != value)
                {
                    _CurrentFile = value;
                    RaisePropertyChanged("CurrentFile");
                }
            }
        }
        public string CurrentDrive
        {
            get => _CurrentDrive ?? string.Empty;
            set
            {
                if (_CurrentDrive != value)
                {
                    _CurrentDrive = value;
                    RaisePropertyChanged("CurrentDrive");
                }
            }
        }
        public Report.InitiationSource InitiationSource
        {
            get => Report.InitiationSource;
            set => Report.InitiationSource = value;
        }
        /// <summary>
        /// Entries pair an operation with its result; the field initializer runs before the
        /// constructor body, so the list exists when Start adds to it.
        /// </summary>
        private List<OperationTaskResult> Operations = new List<OperationTaskResult>();

        /// <summary>
        /// The folder a restore writes to; the report names it as the target.
        /// </summary>
        public string? TargetFolder { set => Report.TargetFolder = value; }

        /// <summary>
        /// The order matters: callbacks left from an earlier status object are cleared before the
        /// common handlers are installed, and Report must exist before Start calls Report.Start.
        /// </summary>
        public StatusBase(Status.Operation operation, Guid backupSetID, ulong totalBytesToProcess)
        {
            TotalBytesToProcess = totalBytesToProcess;
            DiskImageEAL.ResetAllCallbacks();
            PrepareCommonCallbacks();
            Report = new DiskImage.Shared.Report.ReportCreator(backupSetID);
            Start(operation);
        }

        /// <summary>
        /// The first call creates and starts a TimeLog; later calls continue the same one, so one
        /// log spans several global processing runs, with the gaps between an end and the next
        /// start left paused.
        /// </summary>
        private void StartTimer()
        {
            if (TimeLog == null)
            {
                // The log reads AllPhasesProgress as bytes copied against a fixed total of 100, so
                // progress is timed as a percentage; at 25 it sees 25 of 100.
                TimeLog = new Support.TimeLog() { GetByteCopiedCallback = GetCurrentBytesProcessed, GetTotalBytesToBeCopiedCallback = GetTotalBytesToBeProcessed };
                TimeLog.Start();
            }
            else
            {
                TimeLog?.Continue();
            }
        }

        public void StopTimer()
        {
            TimeLog?.Stop();
        }
        private void Start(Status.Operation operation)
        {
            // Used only by the constructor; later operations go through StartOperation, which
            // calls Report.StartOperation instead of Report.Start.
            Operations.Add(new OperationTaskResult(operation));
            Report.Start(operation);
        }

        public void Finish(Status.TaskResult taskResult)
        {
            // Passes this status object itself so the report can read its state when finishing.
            Report.Finish(this, taskResult);
        }

        public void StartOperation(Status.Operation operation)
        {
            Operations.Add(new OperationTaskResult(operation));
            Report.StartOperation(operation);
        }

        public void ReportDeletionOfBackupFile(string deletedBackupFile)
        {
            Report.ReportDeletionOfBackupFile(deletedBackupFile);
        }
        /// <summary>
        /// Matches the finished operation by reference, not by value, against the stored entries.
        /// </summary>
        public void FinishOperation(OperationTaskResult operationTaskResult)
        {
            OperationTaskResult startedOperation = Operations.Find(p => ReferenceEquals(p.Operation, operationTaskResult.Operation));
            if (startedOperation != null)
            {
                // On a match, only the result is copied into the existing entry, and that entry is
                // what the report receives.
                startedOperation.TaskResult = operationTaskResult.TaskResult;
                Report.FinishOperation(startedOperation);
            }
            else
            {
                // An operation that was never started is appended, which also makes it
                // CurrentOperation.
                Operations.Add(operationTaskResult);
                Report.FinishOperation(operationTaskResult);
            }
        }

        public bool SaveReport(Status.Operation operation, string backupFilename)
        {
            return Report.SaveReport(operation, backupFilename);
        }

        public string ReportFile => Report?.Filename;

        public void ContinueTimer()
        {
            TimeLog?.Continue();
        }

        private long GetCurrentBytesProcessed()
        {
            // The cast cannot meet null, because the getter maps null to 0.
            return (long) AllPhasesProgress;
        }
        private long GetTotalBytesToBeProcessed()
        {
            return 100;
        }

        private void PrepareCommonCallbacks()
        {
            // A full non-removable target is answered with TerminateCallback at once, without
            // writing anything to bufferToFill.
            DiskImageEAL.OnTargetDeviceFullNonRemovable = (string bufferToShow, ref string bufferToFill) => DiskImageEALStatus.ResultEnum.TerminateCallback;
            DiskImageEAL.OnStartEALGlobalProcessing = d => {
                // An assignment expression yields the assigned value, so both progress properties
                // become null here and then read as 0 for the new run.
                CurrentPhaseProgress = AllPhasesProgress = null;
                StartTimer();
                return DiskImageEALStatus.ResultEnum.Success;
            };
            
            DiskImageEAL.OnAllProgress = d =>
            {
                // Statuses not marked global are ignored, so only overall progress moves
                // AllPhasesProgress.
                if (d.IsGlobalStatus)
                {
                    AllPhasesProgress = d.Status;
                }
                return DiskImageEALStatus.ResultEnum.Success;
            };

            DiskImageEAL.OnInitializeStorageDisks = d =>
            {
                // This and the next three handlers follow one pattern: set the phase, store the
                // phase progress, and log the phase to the report.
                Phase = Status.PhaseEnum.InitializeStorageDisks;
                CurrentPhaseProgress = d.Status;
                Report.Info(Phase);
                return DiskImageEALStatus.ResultEnum.Success;
            };

            DiskImageEAL.OnInitializeOpticalDisks = d =>
            {
                Phase = Status.PhaseEnum.InitializeOpticalDisks;
                CurrentPhaseProgress = d.Status;
                Report.Info(Phase);
                return DiskImageEALStatus.ResultEnum.Success;
            };

            DiskImageEAL.OnInitializeFloppyDisks = d =>
            {
                Phase = Status.PhaseEnum.InitializeFloppyDisks;
                CurrentPhaseProgress = d.Status;
                Report.Info(Phase);
                return DiskImageEALStatus.ResultEnum.Success;
            };

            DiskImageEAL.OnInitializeStorageVolumes = d =>
            {
                Phase = Status.PhaseEnum.InitializeStorageVolumes;
                CurrentPhaseProgress = d.Status;
                Report.Info(Phase);
                return DiskImageEALStatus.ResultEnum.Success;
            };

            DiskImageEAL.OnEndEALGlobalProcessing = d => {
                // Only pauses the log; the next global start continues it rather than making a new
                // one.
                StopTimer();
                return DiskImageEALStatus.ResultEnum.Success;
            };
        }

        /// <summary>
        /// Maps a drive string to a partition display name, returning an empty string for null and
        /// the input unchanged when no partition matches.
        /// </summary>
        protected string TranslateDrive(string drive)
        {
            if (drive == null)
                return string.Empty;

            // A case-insensitive repeat of the last matched drive returns the cached name without
            // searching the list.
            if (LastDiskImagePartition != null && LastDrive != null && LastDrive.Equals(drive, StringComparison.InvariantCultureIgnoreCase))
                return LastDiskImagePartition.DisplayName;

            // Takes the first partition whose Path is a case-insensitive suffix of drive; for
            // example, a partition with Path "D:" matches "\\.\D:". The length check stops an
            // empty Path from matching every drive, since any string ends with "".
            Logic.Backup.DiskImagePartition diskImagePartition= Configuration.SharedGlobals.DiskImageControl.DiskImagePartitionList.FirstOrDefault(p => p.Path.Length>0 && drive.EndsWith(p.Path, StringComparison.InvariantCultureIgnoreCase));
            if (diskImagePartition != null)
            {
                // Only hits are cached, so a drive that matches nothing is searched again on every
                // call.
                LastDiskImagePartition = new ViewModel.DiskImagePartitionViewModel(diskImagePartition, null);
                LastDrive = drive;
                return LastDiskImagePartition.DisplayName;
            }
            return drive;
        }
    }

    public class StatusClone : StatusBase
    {

        private ulong _ThroughputWritingInBytesPerSecond;
        /// <summary>
        /// Raises a change notification only when the reported rate differs from the stored one.
        /// </summary>
        public ulong ThroughputWritingInBytesPerSecond
        {
            get => _ThroughputWritingInBytesPerSecond;
                set
                {
                    if (value != _ThroughputWritingInBytesPerSecond)
                    {
                        _ThroughputWritingInBytesPerSecond = value;
                        RaisePropertyChanged("ThroughputWritingInBytesPerSecond");
                    }
                }
        }

        /// <summary>
        /// Clone reports use the shared clone ID as their backup set ID.
        /// </summary>
        public StatusClone(ulong totalBytesToProcess) : base(new Status.Operation(Status.Operation.OperationEnum.CloneDisk), Configuration.SharedGlobals.CloneID, totalBytesToProcess)
        {
            PrepareCloneCallbacks();
        }

        private void PrepareCloneCallbacks()
        {
            DiskImageEAL.OnProcessUsedSectors = d =>
            {
                Phase = Status.PhaseEnum.CloneProcessUsedSectors;
                CurrentPhaseProgress = d.Status;
                // The drive is translated before Report.CurrentDrive is called, so the report
                // receives the display name rather than the raw device string.
                CurrentDrive = TranslateDrive(d.Variable);
                BytesProcessed= d.LargeValue;
                Report.CurrentDrive(CurrentDrive);
                Report.Info(Phase);
                Report.Progress(CurrentPhaseProgress, BytesProcessed);
                return DiskImageEALStatus.ResultEnum.Success;
            };


            DiskImageEAL.OnDataThroughputWriting = d => 
            { 
                ThroughputWritingInBytesPerSecond = d.Status; 
                return DiskImageEALStatus.ResultEnum.Success; 
            };
        }
    }

    public class StatusFileBackup : StatusBase
    {

        /// <summary>
        /// Starts as an empty string and notifies only on a real change.
        /// </summary>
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
        private string _TargetFilename = string.Empty;

        public StatusFileBackup(Guid backupSetID, ulong totalBytesToProcess) : base(new Status.Operation(Status.Operation.OperationEnum.FileBackup), backupSetID, totalBytesToProcess)
        {
            PrepareCallbackForFileBackup();
        }

        private string ReplaceSlashes(string text)
        {
            // Turns forward slashes into backslashes, so "a/b" becomes "a\b"; null gives an empty
            // string.
            return text?.Replace("/", "\\") ?? string.Empty;
        }

        private void PrepareCallbackForFileBackup()
        {
    
            DiskImageEAL.OnCreateBackup = d =>
            {
                Phase = Status.PhaseEnum.CreateBackup;
                CurrentPhaseProgress = d.Status;
                // The file name is normalised before it is stored, so both the bound property and
                // the report get the backslash form.
                CurrentFile = ReplaceSlashes(d.Variable);
                Report.Info(Phase);
                Report.CurrentFileProgress(CurrentFile, CurrentPhaseProgress ?? 0);
                return DiskImageEALStatus.ResultEnum.Success;
            };

            DiskImageEAL.OnScanForNamedFilesAndFolders = d =>
            {
                Phase = Status.PhaseEnum.ScanForNamedFilesAndFolders;
                CurrentPhaseProgress = d.Status;
                Report.Info(Phase);
                Report.Progress(CurrentPhaseProgress, null);
                return DiskImageEALStatus.ResultEnum.Success;
            };

            DiskImageEAL.OnProcessInitializeBackupFile = d =>
            {
                Phase = Status.PhaseEnum.InitializeBackupFile;
                CurrentPhaseProgress = d.Status;
                // Unlike CreateBackup, this stores Variable without replacing slashes.
                CurrentFile = d.Variable;
                Report.Info(Phase);
                Report.CurrentFileProgress(CurrentFile?? string.Empty, CurrentPhaseProgress?? 0);
                return DiskImageEALStatus.ResultEnum.Success;
            };

            DiskImageEAL.OnProcessCurrentFile = d =>
            {
                Phase = Status.PhaseEnum.BackupCurrentFile;
                CurrentPhaseProgress = d.Status;
                Report.Info(Phase);
                // These progress-only phases send no byte count to the report, only the phase
                // percentage.
                Report.Progress(CurrentPhaseProgress, null);
                return DiskImageEALStatus.ResultEnum.Success;
            };

            DiskImageEAL.OnScanForFileRecordEntries = d =>
            {
                Phase = Status.PhaseEnum.ScanForFileRecordEntries;
                CurrentPhaseProgress = d.Status;
                Report.Info(Phase);
                Report.Progress(CurrentPhaseProgress, null);
                return DiskImageEALStatus.ResultEnum.Success;
            };

            DiskImageEAL.OnReadSectors = d =>
            {
                Phase = Status.PhaseEnum.ReadSectors;
                CurrentPhaseProgress = d.Status;
                Report.Info(Phase);
                Report.Progress(CurrentPhaseProgress, null);
                return DiskImageEALStatus.ResultEnum.Success;
            };

            DiskImageEAL.OnValidateBackupFile = d =>
            {
                Phase = Status.PhaseEnum.ValidateBackupFile;
                // Validation progress goes to AllPhasesProgress rather than the phase value, so it
                // also reaches the pipe client and the TimeLog.
                AllPhasesProgress = d.Status;
                Report.Info(Phase);
                return DiskImageEALStatus.ResultEnum.Success;
            };

            // Partition and system sector validation both report as the ValidateBackupFile phase,
            // and they send the overall progress together with the byte count to the report, not
            // the phase progress they have just stored.
            DiskImageEAL.OnProcessValidatePartitionSectors = d =>
            {
                Phase = Status.PhaseEnum.ValidateBackupFile;
                BytesProcessed = d.LargeValue;
                CurrentPhaseProgress = d.Status;
                Report.Info(Phase);
                Report.Progress(AllPhasesProgress, BytesProcessed);
                return DiskImageEALStatus.ResultEnum.Success;
            } ;
    
            DiskImageEAL.OnProcessValidateSystemSectors = d =>
            {
                Phase = Status.PhaseEnum.ValidateBackupFile;
                BytesProcessed = d.LargeValue;
                CurrentPhaseProgress = d.Status;
                Report.Info(Phase);
                Report.Progress(AllPhasesProgress, BytesProcessed);
                return DiskImageEALStatus.ResultEnum.Success;
            };
        }
    }
}
