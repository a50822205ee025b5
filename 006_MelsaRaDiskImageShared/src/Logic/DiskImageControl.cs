/*
 * Runs backup, clone and restore jobs against the engine object passed in through
 * DiskImageControlParameters, and lists free drive letters. Each public job method reports the job
 * through PipeClient and checks its inputs on the calling thread. It then runs the engine call on
 * a new WorkerThread while sleep is prevented, and results flow back only through the parameter
 * object's callbacks, ending in FinishProcess. When the engine, EFI/VHD or BitLocker check fails,
 * FinishProcess is called with an error result instead. Cancelled is shared between Cancel and the
 * worker: each worker clears it on start and reads it after engine calls.
 * TotalNumberOfBackupEntries is static state that RestoreBackup sets and
 * IsTotalNumberOfBackupEntriesValid tests.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

using Microsoft.Win32;

using MelsaRa;
using MelsaRa.DiskImage.EAL.Lib;
using MelsaRa.DiskImage.Resources.Properties;
using MelsaRa.DiskImage.Shared.Configuration;
using MelsaRa.DiskImage.Shared.Logic.Backup;
using MelsaRa.DiskImage.Shared.Logic.Communication.Pipe;
using MelsaRa.DiskImage.Shared.Logic.FileObjects;
using MelsaRa.DiskImage.Shared.Logic.Status;
using MelsaRa.DiskImage.Shared.Support;
using MelsaRa.DiskStat.FileSystem;
using MelsaRa.Shared.Lib.Base.FileEx;
using Log = MelsaRa.Shared.Lib.Base.Logging;
using BackupSet = MelsaRa.DiskImage.Shared.Logic.Backup.BackupSet;

namespace MelsaRa.DiskImage.Shared.Logic
{
	/// <summary>
	/// CreateDriveImage reads the partition list from SharedGlobals.DiskImageControl rather than
	/// from the instance it runs on, so partition selections are resolved against that shared
	/// instance.
	/// </summary>
	public class DiskImageControl
	{
		#region Properties
		/// <summary>
		/// Source of the partitions that CreateDriveImage selects from and that AnyDriveMounted
		/// scans.
		/// </summary>
		public DiskImagePartitionCollection DiskImagePartitionList { get; } = new DiskImagePartitionCollection();
		public DiskImageFileObjectCollection DiskImageFileObjectList { get; } = new DiskImageFileObjectCollection();

		/// <summary>
		/// These are instance fields rather than locals, so each CreateDriveImage call replaces
		/// them and the worker thread it starts reads them later when calling CreateImage.
		/// </summary>
		private DriveList DriveListToImage;
		private VolumeList VolumeListToImage;
		private RegionList RegionListToImage;

		/// <summary>
		/// ulong.MaxValue serves as the unset value; RestoreBackup stores a real count during a
		/// restore and puts MaxValue back after a whole-backup restore.
		/// </summary>
		public static ulong TotalNumberOfBackupEntries { get; set; } = ulong.MaxValue;
		#endregion

		#region Fields
		/// <summary>
		/// Holds the most recent job's thread and is overwritten by each job; Cancel and the two
		/// restore methods test IsAlive to decide whether a job is still running.
		/// </summary>
		private Thread WorkerThread;

		/// <summary>
		/// Success return value of WNetGetConnection, compared in IsNetworkMapped.
		/// </summary>
		private const int NO_ERROR = 0;
		private const int ERROR_NOT_CONNECTED = 2250;

		/// <summary>
		/// Win32 call that copies the remote name bound to a local device name such as "Z:" into
		/// remoteName; length gives the buffer size in characters, and a zero return means the
		/// device is a connected network mapping.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("mpr.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
		private static extern int WNetGetConnection(
			string localName,
			System.Text.StringBuilder remoteName,
			ref int length);
		#endregion

		#region Properies
		public static bool IsTotalNumberOfBackupEntriesValid
		{
			// Zero and MaxValue both count as no usable count, so an empty restore selection and
			// the unset state are treated alike.
			get { return (TotalNumberOfBackupEntries != 0) && (TotalNumberOfBackupEntries != ulong.MaxValue); }
		}

		/// <summary>
		/// Check if there is a backup at all.
		/// </summary>
		public bool NoBackupYet
		{
			get { return !SharedConfig.GlobalSettings.AtLeastOneBackup; }
		}

		public bool BackupTooLongAgo
		{
			get
			{
				var now = DateTime.Now;
				var diff = now - SharedConfig.GlobalSettings.LastBackupDate;
				// diff is a nullable TimeSpan here; with no last date the lifted comparison yields
				// false, so a missing date is not too long ago. A backup 7.5 days old gives true,
				// one exactly 7 days old gives false.
				return (diff?.TotalDays > 7);
			}
		}
		#endregion

		#region Cancel
		/// <summary>
		/// Gets whether the last process was cancelled.
		/// </summary>
		public bool Cancelled { get; private set; }

		/// <summary>
		/// Cancel the current process
		/// </summary>
		public void Cancel()
		{
			// is there a process at all?
			if (WorkerThread?.IsAlive == true)
			{
				// set Cancelled to indicate that the process was cancelled
				Cancelled = true;

				// call the EAL function to abort the current process
				MelsaRa.DiskImage.EAL.Lib.DiskImageEAL.AbortCurrentProcessing();
			}
		}

		/// <summary>
		/// Ends a job that could not start, so the caller is not left waiting.
		/// </summary>
		private static void Abort(DiskImageControlParameters diskImageControlParameters)
		{
			// Reports InternalError through FinishProcess without any engine call, so a caller
			// waiting for completion is released; with no FinishProcess set nothing is reported.
			diskImageControlParameters.FinishProcess?.Invoke(new TaskResult { Result = (int)TaskResult.ErrorCodes.InternalError });
		}
		#endregion

		#region StartBackup
		/// <summary>
		/// Backup
		/// </summary>
		public void StartBackup(DiskImageControlParameters diskImageControlParameters, BackupSet backupSet, BackupFile newBackupFile, bool isScheduled)
		{
			// The job is reported before any check, so jobs that abort right after are reported as
			// well.
			PipeClient.ReportJob(diskImageControlParameters);
			Log.Internals.Log?.Info($"StartBackup: ID = {backupSet.ID}");

			// The set is handed to global settings before the scope is examined, so it is
			// registered even when no job starts.
			SharedConfig.GlobalSettings.AddBackupSet(backupSet);

			switch (backupSet.BackupScope)
			{
				// Computer, Drives and CombinedDisksAndFolders scopes all lead to an image job;
				// only Files produces a file-level backup.
				case BackupScope.Computer:
					Log.Internals.Log?.Debug("CreatePCImage");
					CreateDriveImage(diskImageControlParameters, backupSet, newBackupFile, isScheduled);
					break;

				case BackupScope.Drives:
				case BackupScope.CombinedDisksAndFolders:
					Log.Internals.Log?.Debug("CreateDriveImage");
					CreateDriveImage(diskImageControlParameters, backupSet, newBackupFile, isScheduled);
					break;

				case BackupScope.Files:
					Log.Internals.Log?.Debug("CreateFileBackup");
					CreateFileBackup(diskImageControlParameters, backupSet, newBackupFile, isScheduled);
					break;

				// Any other scope starts no thread and raises no callback, so FinishProcess is not
				// called for it.
				default:
					break;
			}
		}

		#region CreateFileBackup
		/// <summary>
		/// Builds an engine backup set from the selected sources on the calling thread, then runs
		/// incremental-or-full backup, optional validation, retention and FinishProcess on
		/// WorkerThread.
		/// </summary>
		private void CreateFileBackup(DiskImageControlParameters diskImageControlParameters, BackupSet backupSet, BackupFile newBackupFile, bool isScheduled)
		{
			if (diskImageControlParameters.DiskImageEAL == null)
			{
				Log.Internals.Log?.Error("DiskImageControl.CreateFileBackup: App.DiskImageEAL == null");
				Abort(diskImageControlParameters);
				return;
			}

			if (backupSet.SelectedFoldersAndFiles == null)
			{
				Log.Internals.Log?.Error("DiskImageControl.CreateFileBackup: backupSet.FoldersAndFiles == null");
				Abort(diskImageControlParameters);
				return;
			}

			Log.Internals.Log?.Info("DiskImageControl.CreateFileBackup");
			Log.Internals.Log?.Debug($"CreateFileBackup: BackupFile='{newBackupFile.Filename}', " +
						 $"Compression={backupSet.BackupSettings.Compression}, " +
						 $"IsEncrypted={backupSet.IsEncrypted}, " +
						 $"IsScheduled={isScheduled}, " +
						 $"SelectedFilesCount={backupSet.SelectedFoldersAndFiles.Count}, " +
						 $"Comments='{newBackupFile.Comments}'");

			// The engine set is filled here, before the thread starts, so existence checks see the
			// file system as it is at call time.
			var ealBackupSet = MelsaRa.DiskImage.EAL.Lib.BackupSet.CreateBackupSet("BackupSet");

			foreach (SelectedFileObject selectedFileObject in backupSet.SelectedFoldersAndFiles)
			{
				// A source that exists as neither folder nor file is skipped without logging, so a
				// selection where nothing exists still proceeds with an empty set.
				string path = selectedFileObject.SourcePath;

				// folder: append search mask
				if (Directory.Exists(path))
				{
					// A folder becomes a wildcard criterion so its contents are included, e.g.
					// D:\Docs becomes D:\Docs\*; a file path is passed unchanged.
					path = Path.Combine(path, "*");
					Log.Internals.Log?.Info("DiskImageControl.AddBackupSetCriteria: Folder=" + path);
					ealBackupSet.AddBackupSetCriteria(path);
				}

				// file
				else if (File.Exists(path))
				{
					Log.Internals.Log?.Info("DiskImageControl.AddBackupSetCriteria: File=" + path);
					ealBackupSet.AddBackupSetCriteria(path);
				}
			}

			// The lambda captures the parameters and ealBackupSet and runs its steps in a fixed
			// order: base name, progress callbacks, engine calls, result, AddBackupFile,
			// validation, retention, FinishProcess.
			WorkerThread = new Thread(() =>
			{
				// reset Cancelled property
				Cancelled = false;

				// Prevent system sleep during backup
				using (var powerHelper = new MelsaRa.DiskImage.Shared.Support.PowerManagementHelper())
				{
					// Sleep stays blocked until the using block ends, which is after FinishProcess
					// has returned.
					powerHelper.PreventSleep();

					// set BaseFilename for incremental backup
					newBackupFile.SetBaseFilename(backupSet, isScheduled);

					diskImageControlParameters.UpdateStats?.Invoke(MelsaRa.DiskImage.Shared.Logic.Status.ProgressEnum.CreateBackup);
					// Runs after SetBaseFilename, so the callback sees the file with its base name
					// already decided.
					diskImageControlParameters.PrepareBackupProcess?.Invoke(backupSet, newBackupFile);

					// Stays -1 when no engine call runs, for example when Cancelled is already set
					// before the full-backup step and no incremental was attempted.
					int errorCode = -1;

					// create incremental backup before creating full backup that would overwrite
					if (newBackupFile.IsIncremental)
					{
						Log.Internals.Log?.Info($"Create incremental backup: base: {newBackupFile.BaseFilename}, new: {newBackupFile.Filename}, comments: {newBackupFile.Comments}");
						// A null BaseFilename is passed to the engine as an empty string.
						errorCode = diskImageControlParameters.DiskImageEAL.CreateIncrementalBackup(newBackupFile.BaseFilename ?? string.Empty, newBackupFile.Filename, newBackupFile.Comments, newBackupFile.Compression, backupSet.Encryption, backupSet.SecurePassword, SharedConfig.IsFortressMode);

						// A nonzero code that is not caused by a cancel turns this run into a full
						// backup: with IsIncremental cleared the next block writes to the same
						// Filename. A cancelled incremental keeps IsIncremental set, so no full
						// backup follows and its code becomes the result.
						if ((errorCode != 0) && !Cancelled)
						{
							// This result is only logged; the result kept on the file is built
							// after the full-backup step.
							var incrementalResult = new TaskResult(diskImageControlParameters.DiskImageEAL, errorCode, Cancelled, newBackupFile.Filename);
							Log.Internals.Log?.Info($"Incremental backup creation failed: {incrementalResult}");

							newBackupFile.IsIncremental = false;
							newBackupFile.BaseFilename = null;

							Log.Internals.Log?.Info("--> switching to full backup");
						}
					}

					// create full backup
					if (!newBackupFile.IsIncremental && !Cancelled)
					{
						Log.Internals.Log?.Info("Create full backup: " + newBackupFile.Filename + ", comments: " + newBackupFile.Comments);

						// Exclusions are added only for full backups; the incremental engine call
						// takes no set.
						AddBackupExclusionList(ealBackupSet, backupSet.BackupSettings);
						errorCode = diskImageControlParameters.DiskImageEAL.CreateBackup(ealBackupSet, newBackupFile.Filename, newBackupFile.Comments, newBackupFile.Compression, backupSet.Encryption, backupSet.SecurePassword, SharedConfig.IsFortressMode);
					}

					// Cancelled is read after the engine returns, so a cancel during the engine
					// call marks the result as cancelled.
					newBackupFile.TaskResult = new TaskResult(diskImageControlParameters.DiskImageEAL, errorCode, Cancelled, newBackupFile.Filename);
					Log.Internals.Log?.Info($"Task result: {newBackupFile.TaskResult}");

					// add backup file
					Log.Internals.Log?.Info($"Add backup file: {newBackupFile.Filename}, " +
								$"IsIncremental: {newBackupFile.IsIncremental}, " +
								$"Success: {newBackupFile.TaskResult.Success}, " +
								$"Cancelled: {Cancelled}");
					// The file is added to the set whatever the outcome, including failed and
					// cancelled runs.
					backupSet.AddBackupFile(newBackupFile);

					// validate backup
					if (!Cancelled && (newBackupFile.TaskResult.Success) && backupSet.BackupSettings.ValidateBackups)
					{
						Log.Internals.Log?.Info($"Validate backup file: {newBackupFile.Filename}");

						diskImageControlParameters.UpdateStats?.Invoke(ProgressEnum.ValidateBackup);
						diskImageControlParameters.StartOperation?.Invoke(new Operation(Operation.OperationEnum.ValidateBackup));    // currently unused since meter isn't user with validate operations
						errorCode = diskImageControlParameters.DiskImageEAL.ValidateBackup(newBackupFile.Filename, backupSet.SecurePassword);

						// On a failed or cancelled validation the result is replaced, so retention
						// and FinishProcess see the validation outcome; on success the backup
						// result stays.
						if (Cancelled || (errorCode != 0))
						{
							Log.Internals.Log?.Info($"Validation failed: {newBackupFile.Filename}");
							newBackupFile.TaskResult = new TaskResult(diskImageControlParameters.DiskImageEAL, errorCode, Cancelled, newBackupFile.Filename);
						}

						Log.Internals.Log?.Info($"Validation succeeded: {newBackupFile.Filename}");
						// FinishOperation is raised after every validation, carrying whatever
						// TaskResult the file now holds.
						diskImageControlParameters.FinishOperation?.Invoke(new OperationTaskResult(new Operation(Operation.OperationEnum.ValidateBackup), newBackupFile.TaskResult));
					}

					Log.Internals.Log?.Info("ApplyRetentionPolicy");
					var retentionStopwatch = Stopwatch.StartNew();
					// Retention gets the final result, after validation may have replaced it, and
					// always runs before FinishProcess.
					diskImageControlParameters.ApplyRetentionPolicy?.Invoke(newBackupFile.TaskResult, backupSet);
					Log.Internals.Log?.Info($"ApplyRetentionPolicy completed in {retentionStopwatch.ElapsedMilliseconds}ms");

					Log.Internals.Log?.Info($"Process finished: {newBackupFile.Filename}, Cancelled: {Cancelled}");

					// process finished
					retentionStopwatch.Restart();
					// FinishProcess is the last callback of the job; the restarted stopwatch times
					// only this call.
					diskImageControlParameters.FinishProcess?.Invoke(newBackupFile.TaskResult);
					Log.Internals.Log?.Info($"FinishProcess completed in {retentionStopwatch.ElapsedMilliseconds}ms");
				}   // using
			});

			Log.Internals.Log?.Info("Start worker thread");
			// Start returns at once; the caller learns the outcome only through the callbacks.
			WorkerThread.Start();
		}
		#endregion

		#region CreateClone
		/// <summary>
		/// A null linkage list starts nothing and raises no callback, unlike the checks inside
		/// CreateClone, which report InternalError.
		/// </summary>
		public void StartClone(DiskImageControlParameters diskImageControlParameters, TargetSourceLinkageList targetSourceLinkageList, ulong sizeOfSourceDisks)
		{
			PipeClient.ReportJob(diskImageControlParameters);
			if (targetSourceLinkageList != null)
			{
				CreateClone(diskImageControlParameters, targetSourceLinkageList, sizeOfSourceDisks);
			}
		}

		/// <summary>
		/// Re-checks engine and linkage, then runs PrepareCloneProcess and CloneDrive on
		/// WorkerThread and wraps the engine code in a TaskResult with no file name.
		/// </summary>
		private void CreateClone(DiskImageControlParameters diskImageControlParameters, TargetSourceLinkageList targetSourceLinkageList, ulong sizeOfSourceDisks)
		{
			if (diskImageControlParameters.DiskImageEAL == null)
			{
				Log.Internals.Log?.Error("DiskImageControl.CreateClone: App.DiskImageEAL == null");
				Abort(diskImageControlParameters);
				return;
			}

			if (targetSourceLinkageList == null)
			{
				Log.Internals.Log?.Error("DiskImageControl.CreateClone: targetSourceLinkageList == null");
				Abort(diskImageControlParameters);
				return;
			}

			Log.Internals.Log?.Debug($"DiskImageControl.CreateClone: LinkageCount={targetSourceLinkageList.Count}, " +
						 $"SourceDiskSize={sizeOfSourceDisks} bytes, " +
						 $"ImageType={SharedConfig.UserSettings.BackupSettings.ImageType}, " +
						 $"FortressMode={SharedConfig.IsFortressMode}");

			// Unlike the backup jobs, no validation or retention step follows a clone.
			WorkerThread = new Thread(() =>
			{
				// reset Cancelled property
				Cancelled = false;

				// Prevent system sleep during clone
				using (var powerHelper = new MelsaRa.DiskImage.Shared.Support.PowerManagementHelper())
				{
					powerHelper.PreventSleep();

					diskImageControlParameters.UpdateStats?.Invoke(MelsaRa.DiskImage.Shared.Logic.Status.ProgressEnum.Clone);

					// preparation for the clone process
					diskImageControlParameters.PrepareCloneProcess?.Invoke(sizeOfSourceDisks);

					// let EAL create the clone
					var errorCode = diskImageControlParameters.DiskImageEAL.CloneDrive(FortressMode.MapImageType(SharedConfig.UserSettings.BackupSettings.ImageType), targetSourceLinkageList);

					// process finished
					var taskResult = new TaskResult(diskImageControlParameters.DiskImageEAL, errorCode, Cancelled, null);
					// Cancelled is read after CloneDrive returns, so a cancel during cloning is
					// reflected in the result.
					diskImageControlParameters.FinishProcess?.Invoke(taskResult);
				}   // using
			});

			WorkerThread.Start();
		}
		#endregion

		#region CreateDriveImage
		/// <summary>
		/// Sorts the selected partitions into drive, volume and region lists and refuses
		/// EFI-to-VHD/VHDX and BitLocker-locked selections. It then runs the image job on
		/// WorkerThread in the same step order as CreateFileBackup.
		/// </summary>
		private void CreateDriveImage(DiskImageControlParameters diskImageControlParameters, BackupSet backupSet, BackupFile newBackupFile, bool isScheduled)
		{
			if (diskImageControlParameters.DiskImageEAL == null)
			{
				Log.Internals.Log?.Error("DiskImageControl.CreateDriveImage: App.DiskImageEAL == null");
				Abort(diskImageControlParameters);
				return;
			}

			Log.Internals.Log?.Info("CreateDriveImage");
			Log.Internals.Log?.Debug($"CreateDriveImage: BackupFile='{newBackupFile.Filename}', " +
						 $"Format={backupSet.BackupSettings.ImageFormat}, " +
						 $"Compression={backupSet.BackupSettings.Compression}, " +
						 $"IsEncrypted={backupSet.IsEncrypted}, " +
						 $"IsScheduled={isScheduled}, " +
						 $"SelectedDrivesCount={backupSet.SelectedDrivesAndPartitions?.Count ?? 0}");

			// Create DriveList to image based on selected drives collection
			DriveListToImage = [];
			// All three lists start empty on each call, so entries from an earlier job are not
			// imaged again.
			VolumeListToImage = [];
			RegionListToImage = [];

			Log.Internals.Log?.Info("Selected DiskImagePartitions");
			// Selections are resolved against the partition list of
			// SharedGlobals.DiskImageControl, not this instance; a null result leaves all three
			// lists empty.
			DiskImagePartitionCollection? selectedDiskImagePartitions = SharedGlobals.DiskImageControl.DiskImagePartitionList.GetSelectedPartitions(backupSet.SelectedDrivesAndPartitions);

			// Set once a partition lands in a list; while false no full image is attempted and the
			// result keeps the earlier code, -1 if no incremental ran.
			var validSelectedPartitions = false;
			if (selectedDiskImagePartitions != null)
			{
				foreach (var diskImagePartition in selectedDiskImagePartitions)
				{
					Log.Internals.Log?.Info("DiskImagePartition: " + diskImagePartition.ToString());

					// exclude optical and RAM disk from backup
					if (!diskImagePartition.IsOptical && !diskImagePartition.IsRAMDISK)
					{
						// check that there is really something to include in the backup (eg. disabled partitions shouldn't be added so as not to make an empty entry in the backup set)
						if (diskImagePartition.IsDrive && diskImagePartition.StorageObjectDrive != null)
						{
							// Each partition goes into one list only, tested in the order drive,
							// volume, region; optical and RAM disks, and partitions with none of
							// the three objects, are skipped.
							DriveListToImage.Add(diskImagePartition.StorageObjectDrive);
							validSelectedPartitions = true;
						}
						else if (diskImagePartition.StorageObjectVolume != null)
						{
							VolumeListToImage.AddVolume(diskImagePartition.StorageObjectVolume);
							validSelectedPartitions = true;
						}
						else if (diskImagePartition.StorageObjectRegion != null)
						{
							RegionListToImage.Add(diskImagePartition.StorageObjectRegion);
							validSelectedPartitions = true;
						}
					}
				}
			}
			Log.Internals.Log?.Debug("ValidSelectedPartitions: " + validSelectedPartitions);

			// VHD/VHDX image format is incompatible with EFI partition backup
			// VHD/VHDX creates virtual disk containers that cannot properly handle the EFI partition's
			// near-disk-start position and UEFI-specific structures, which can lead to mid-way freezes
			var selectedFormat = backupSet.BackupSettings.ImageFormat;
			// This check and the BitLocker check run on the calling thread before any thread
			// starts. They send Result -1 with an ErrorInformation code straight to FinishProcess,
			// not through Abort, and add no backup file to the set.
			var containsEFI = backupSet.ContainsEFIPartition;
			if ((selectedFormat == EAL.Lib.DiskImageEAL.ImageFormat.VHD || selectedFormat == EAL.Lib.DiskImageEAL.ImageFormat.VHDX) && containsEFI)
			{
				Log.Internals.Log?.Error("Cannot backup EFI partition to VHD/VHDX format - unsupported combination that can cause system instability");
				var taskResult = new TaskResult { Result = -1, Cancelled = false, Filename = null, ErrorInformation = Errors.ENGINE_ERROR_EFI_VHD_UNSUPPORTED };
				diskImageControlParameters.FinishProcess?.Invoke(taskResult);
				return;
			}

			// Check for BitLocker-locked volumes before starting backup
			// A locked BitLocker volume (suspended/protected) cannot be read at all
			if (selectedDiskImagePartitions != null)
			{
				foreach (var partition in selectedDiskImagePartitions)
				{
					if (partition.HasVolumeLetter && !string.IsNullOrEmpty(partition.Name))
					{
						// Only partitions with a volume letter are checked, and the first
						// character of Name is taken as the letter, e.g. a Name of C:\ tests drive
						// C.
						char rootDriveLetter = partition.Name[0];
						// The first locked volume stops the whole job; an unlocked encrypted
						// volume is only logged and is imaged normally.
						if (DiskStat.IsBitlockerLocked(rootDriveLetter))
						{
							Log.Internals.Log?.Error($"BitLocker-locked volume detected: {partition.Name} — backup cannot proceed");
							var taskResult = new TaskResult { Result = -1, Cancelled = false, Filename = null, ErrorInformation = Errors.ENGINE_ERROR_BITLOCKER_LOCKED };
							diskImageControlParameters.FinishProcess?.Invoke(taskResult);
							return;
						}
						if (DiskStat.IsBitlockerEncrypted(rootDriveLetter))
						{
							Log.Internals.Log?.Info($"BitLocker-encrypted volume included in backup: {partition.Name} (unlocked)");
						}
					}
				}
			}

			WorkerThread = new Thread(() =>
			{
				// reset Cancelled property
				Cancelled = false;

				// Prevent system sleep during backup
				using (var powerHelper = new MelsaRa.DiskImage.Shared.Support.PowerManagementHelper())
				{
					powerHelper.PreventSleep();

					// set BaseFilename for incremental backup
					newBackupFile.SetBaseFilename(backupSet, isScheduled);
					// SetBaseFilename and SetType both run before PrepareBackupProcess, so the
					// callback sees the file's base and type already set.
					newBackupFile.SetType(backupSet);

					diskImageControlParameters.UpdateStats?.Invoke(ProgressEnum.CreateImage);
					diskImageControlParameters.PrepareBackupProcess?.Invoke(backupSet, newBackupFile);

					var errorCode = -1;

					// create incremental image before creating full image that would overwrite
					if (newBackupFile.IsIncremental)
					{
						Log.Internals.Log?.Info($"Create incremental image: base: {newBackupFile.BaseFilename}, new: {newBackupFile.Filename}, comments: {newBackupFile.Comments}");
						// A null base is passed as an empty string; unlike the file-backup path,
						// the comments given to the engine here come from the backup set, not from
						// newBackupFile.
						errorCode = diskImageControlParameters.DiskImageEAL.CreateIncrementalImage(newBackupFile.BaseFilename ?? string.Empty, newBackupFile.Filename, newBackupFile.Compression, backupSet.Encryption, backupSet.Comments, backupSet.SecurePassword);

						// Same fallback as in CreateFileBackup: a failure not caused by a cancel
						// clears IsIncremental and BaseFilename, so a full image is written under
						// the same file name.
						if ((errorCode != 0) && !Cancelled)
						{
							var incrementalResult = new TaskResult(diskImageControlParameters.DiskImageEAL, errorCode, Cancelled, newBackupFile.Filename);
							Log.Internals.Log?.Error($"Incremental image creation failed: {incrementalResult}");

							newBackupFile.IsIncremental = false;
							newBackupFile.BaseFilename = null;

							Log.Internals.Log?.Info("--> switching to full image");
						}
					}

					// create full image
					if ((!newBackupFile.IsIncremental && !Cancelled) && validSelectedPartitions)
					{
						Log.Internals.Log?.Info("Create full image: " + newBackupFile.Filename + ", comments: " + newBackupFile.Comments);

						// The engine's ignored-file list is cleared and refilled before each full
						// image.
						AddImageExclusionList(diskImageControlParameters.DiskImageEAL, backupSet.BackupSettings);

						// ImageType is mapped through FortressMode.MapImageType before it reaches
						// the engine, as in CreateClone.
						errorCode = diskImageControlParameters.DiskImageEAL.CreateImage(DriveListToImage, VolumeListToImage, RegionListToImage, newBackupFile.Filename,
							newBackupFile.Compression, FortressMode.MapImageType(backupSet.BackupSettings.ImageType), backupSet.BackupSettings.ImageFormat, backupSet.Encryption, backupSet.Comments, backupSet.SecurePassword);
					}

					newBackupFile.TaskResult = new TaskResult(diskImageControlParameters.DiskImageEAL, errorCode, Cancelled, newBackupFile.Filename);
					Log.Internals.Log?.Info($"Task result: {newBackupFile.TaskResult}");

					// add backup file
					Log.Internals.Log?.Info($"Add backup file: {newBackupFile.Filename}, " +
								$"IsIncremental: {newBackupFile.IsIncremental}, " +
								$"Success: {newBackupFile.TaskResult.Success}, " +
								$"Cancelled: {newBackupFile.TaskResult.Cancelled}");
					backupSet.AddBackupFile(newBackupFile);

					// validate image
					if (!newBackupFile.TaskResult.Cancelled)
					{
						// Determine if we should validate: respect both general validation and recovery partition rules
						bool shouldValidate = newBackupFile.TaskResult.Success && backupSet.BackupSettings.ValidateBackups;

						// Skip validation for recovery partitions if configured
						if (shouldValidate && backupSet.ContainsRecoveryPartition && backupSet.BackupSettings.SkipValidationForRecoveryPartitions)
						{
							// Example: a successful image of a set whose ContainsRecoveryPartition
							// is true, with ValidateBackups and
							// SkipValidationForRecoveryPartitions both on, is not validated and
							// keeps its backup result.
							Log.Internals.Log?.Info($"Skipping validation for backup containing recovery partition: {newBackupFile.Filename}");
							shouldValidate = false;
						}

						if (shouldValidate)
						{
							Log.Internals.Log?.Info($"Validate backup file: {newBackupFile.Filename}");

							diskImageControlParameters.UpdateStats?.Invoke(ProgressEnum.ValidateImage);
							diskImageControlParameters.StartOperation?.Invoke(new Operation(Operation.OperationEnum.ValidateImage));    // currently unused since meter isn't user with validate operations
							errorCode = diskImageControlParameters.DiskImageEAL.ValidateImage(newBackupFile.Filename, backupSet.SecurePassword);

							if (Cancelled || (errorCode != 0))
							{
								Log.Internals.Log?.Info($"Validation failed: {newBackupFile.Filename}");
								// Replacing the result on a failed or cancelled validation lets
								// retention and FinishProcess act on the validation outcome.
								newBackupFile.TaskResult = new TaskResult(diskImageControlParameters.DiskImageEAL, errorCode, Cancelled, newBackupFile.Filename);
							}

							Log.Internals.Log?.Info($"Validation succeeded: {newBackupFile.Filename}");
							diskImageControlParameters.FinishOperation?.Invoke(new OperationTaskResult(new Operation(Operation.OperationEnum.ValidateImage), newBackupFile.TaskResult));
						}
					}

					Log.Internals.Log?.Info("ApplyRetentionPolicy");
					var retentionStopwatch = Stopwatch.StartNew();
					// Retention runs unconditionally here, for successful, failed and cancelled
					// images alike.
					diskImageControlParameters.ApplyRetentionPolicy?.Invoke(newBackupFile.TaskResult, backupSet);
					Log.Internals.Log?.Info($"ApplyRetentionPolicy completed in {retentionStopwatch.ElapsedMilliseconds}ms");

					Log.Internals.Log?.Info($"Process finished: {newBackupFile.Filename}, Cancelled: {Cancelled}");

					// process finished
					retentionStopwatch.Restart();
					diskImageControlParameters.FinishProcess?.Invoke(newBackupFile.TaskResult);
					Log.Internals.Log?.Info($"FinishProcess completed in {retentionStopwatch.ElapsedMilliseconds}ms");
				}   // using
			});

			Log.Internals.Log?.Info("Start worker thread");
			WorkerThread.Start();
		}
		#endregion

		/// <summary>
		/// Passes each excluded path in its trailing-backslash form to the fresh engine set;
		/// entries whose form is null are skipped.
		/// </summary>
		private void AddBackupExclusionList(MelsaRa.DiskImage.EAL.Lib.BackupSet ealBackupSet, BackupSettings backupSettings)
		{
			Log.Internals.Log?.Debug("AddBackupExclusionList");

			foreach (var folderPath in backupSettings.ExcludedFileObjects)
			{
				if (folderPath.PathWithTrailingBackslash != null)
				{
					Log.Internals.Log?.Debug("Add excluded path: " + folderPath.Path + " -> " + folderPath.PathWithTrailingBackslash);
					ealBackupSet.AddExcludedObject(folderPath.PathWithTrailingBackslash);
				}
			}
		}

		/// <summary>
		/// These exclusions live on the shared engine object rather than a fresh set, so the list
		/// is cleared first to drop entries from an earlier image job; a null engine adds nothing.
		/// </summary>
		private void AddImageExclusionList(EAL.Lib.DiskImageEAL diskImageEAL, BackupSettings backupSettings)
		{
			Log.Internals.Log?.Debug("AddImageExclusionList");

			if (diskImageEAL != null)
			{
				// clear exclusion list
				diskImageEAL.ClearIgnoredFiles();

				// add exclusions to exclusion list
				foreach (var folderPath in backupSettings.ExcludedFileObjects)
				{
					if (folderPath.PathWithTrailingBackslash != null)
					{
						Log.Internals.Log?.Debug("Add excluded path: " + folderPath.Path + " -> " + folderPath.PathWithTrailingBackslash);
						diskImageEAL.SetIgnoredFile(folderPath.PathWithTrailingBackslash);
					}
				}
			}
		}

		/// <summary>
		/// Entry of the free-letter list: either a letter, built from a char, or an item built from
		/// a bool whose DriveLetter stays '\0' and whose text comes from a resource string when the
		/// bool is true.
		/// </summary>
		public class UnusedVolume
		{
			public char DriveLetter { get; set; }

			public override string ToString()
			{
				// Letter entries print as e.g. "F:"; entries with IsDrive set print the resource
				// string.
				return !IsDrive ? $"{DriveLetter}:" : Resources.Properties.Resources.UnusedVolume_Drive;
			}

			public UniqueID UniqueID
			{
				// Computed from the ToString text each time, so entries with equal text give
				// GetUniqueIdentifier the same input.
				get { return UniqueID.GetUniqueIdentifier(ToString()); } 
			}

			public bool IsDrive { get; set; }
			public bool IsFloppyDrive
			{
				// True only for letter entries A and B, never for entries with IsDrive set.
				get { return (!IsDrive && ((DriveLetter == 'A') || (DriveLetter == 'B'))); }
			}

			public UnusedVolume(char driveLetter)
			{
				DriveLetter = driveLetter;
			}

			public UnusedVolume(bool isDrive)
			{
				IsDrive = isDrive;
			}
		}

		/// <summary>
		/// Returns a list of unused drive letters
		/// </summary>
		public static List<UnusedVolume> GetUnusedDriveLetters(bool excludeAandB = false)
		{
			var used = GetUsedDriveLetters();
			var unused = new List<UnusedVolume>();

			// Letters are walked A to Z, so the result is in alphabetical order. Example: with C,
			// D and network Z in use and excludeAandB true, the result runs from E to Y.
			for (char letter = 'A'; letter <= 'Z'; letter++)
			{
				if (excludeAandB && (letter == 'A' || letter == 'B'))
					continue;

				if (!used.Contains(letter))
					unused.Add(new UnusedVolume(letter));
			}

			return unused;
		}

		/// <summary>
		/// Returns the drive letters that currently used by local or network mapped drives
		/// Enhanced with comprehensive error handling to prevent application crashes
		/// </summary>
		private static HashSet<char> GetUsedDriveLetters()
		{
			// A set, so a letter found by more than one of the three sources below counts once.
			var used = new HashSet<char>();
			int networkDrivesFound = 0;

			try
			{
				// Get locally mapped drives with error handling
				foreach (var drive in DriveInfo.GetDrives())
				{
					if (!string.IsNullOrEmpty(drive.Name))
					{
						// DriveInfo names look like "C:\", so the upper-cased first character is
						// the letter.
						used.Add(char.ToUpperInvariant(drive.Name[0]));
					}
				}
				Log.Internals.Log?.Debug($"GetUsedDriveLetters: Found {used.Count} drives from DriveInfo");
			}
			catch (Exception ex)
			{
				// A failure here leaves only the network and registry sources to fill the set.
				Log.Internals.Log?.Warning($"GetUsedDriveLetters: Failed to enumerate DriveInfo: {ex.Message}");
				// Continue with other methods even if DriveInfo fails
			}

			// Check for any remaining network-mapped drives not listed above
			for (char letter = 'A'; letter <= 'Z'; letter++)
			{
				// Every letter A to Z is probed, including ones already found, so
				// networkDrivesFound also counts mapped letters that DriveInfo listed.
				if (IsNetworkMapped($"{letter}:"))
				{
					used.Add(letter);
					networkDrivesFound++;
				}
			}

			if (networkDrivesFound > 0)
			{
				Log.Internals.Log?.Debug($"GetUsedDriveLetters: Found {networkDrivesFound} network-mapped drives");
			}

			// Optional: check registry for persistent network mappings (with comprehensive error handling)
			try
			{
				// HKCU\Network holds one subkey per persistent mapping; only single-character
				// names A to Z in either case are taken, so a remembered mapping marks its letter
				// used even when not connected.
				using var key = Registry.CurrentUser.OpenSubKey("Network");
				if (key != null)
				{
					var subKeyNames = key.GetSubKeyNames();
					int registryDrivesFound = 0;

					foreach (var name in subKeyNames)
					{
						// Validate subkey name before processing
						if (!string.IsNullOrEmpty(name) && name.Length == 1)
						{
							char upperLetter = char.ToUpperInvariant(name[0]);
							if (upperLetter >= 'A' && upperLetter <= 'Z')
							{
								used.Add(upperLetter);
								registryDrivesFound++;
							}
						}
					}

					if (registryDrivesFound > 0)
					{
						Log.Internals.Log?.Debug($"GetUsedDriveLetters: Found {registryDrivesFound} registry-mapped drives");
					}
				}
			}
			catch (Exception ex)
			{
				// Log registry access errors but don't crash - registry check is optional
				Log.Internals.Log?.Warning($"Registry access failed when checking drive letters: {ex.Message}");
				// Continue execution - this is an optional enhancement
			}

			Log.Internals.Log?.Debug($"GetUsedDriveLetters: Total used drive letters: {used.Count}");
			return used;
		}

		/// <summary>
		/// Check if specified letter is mapped by a network
		/// </summary>
		private static bool IsNetworkMapped(string localDrive)
		{
			// 512 characters is passed as the buffer size; any return other than NO_ERROR,
			// including ERROR_NOT_CONNECTED or a buffer-size error, is read as not mapped.
			int capacity = 512;
			var remoteName = new StringBuilder(capacity);

			int result = WNetGetConnection(localDrive, remoteName, ref capacity);

			if (result == NO_ERROR)
			{
				// Drive is mapped to a network path
				return true;
			}
			else
			{
				return false;
			}
		}
		#endregion

		#region Restore Image
		public bool AnyDriveMounted
		{
			// True when any partition in this instance's list reports IsMounted; an empty list
			// gives false.
			get { return DiskImagePartitionList.Any(p => p.IsMounted); }
		}

		/// <summary>
		/// Checks the engine, refuses to start while a job runs, installs the target-size handler,
		/// then on WorkerThread sizes progress from the image file's length and hands the linkage
		/// to the engine.
		/// </summary>
		public void RestoreImage(DiskImageControlParameters diskImageControlParameters, BackupSet backupSet, BackupFile backupFileToRestore, TargetSourceLinkageList linkage)
		{
			PipeClient.ReportJob(diskImageControlParameters);
			#region Check input parameters
			if (diskImageControlParameters.DiskImageEAL == null)
			{
				Log.Internals.Log?.Error("DiskImageControl.RestoreImage: App.DiskImageEAL == null");
				Abort(diskImageControlParameters);
				return;
			}
			#endregion

			Log.Internals.Log?.Debug($"DiskImageControl.RestoreImage: BackupFile='{backupFileToRestore.Filename}', " +
						 $"LinkageCount={linkage?.Count ?? 0}, " +
						 $"HasPassword={backupSet.RestoreSecurePassword != null}");

			// reset the previous process
			if (WorkerThread?.IsAlive == true)
			{
				// A running job is aborted in the engine and this request ends with InternalError;
				// it is not queued to run later.
				DiskImageEAL.AbortCurrentProcessing();
				Abort(diskImageControlParameters);
				return;
			}

			// Set on the static StatusImageRestore before the thread starts, so the handler is in
			// place for the whole restore.
			StatusImageRestore.DefineTargetVolumeSizeHandler = diskImageControlParameters.OnDefineTargetVolumeSize;
			WorkerThread = new Thread(() =>
			{
				// reset Cancelled property
				Cancelled = false;

				// Prevent system sleep during restore
				using (var powerHelper = new MelsaRa.DiskImage.Shared.Support.PowerManagementHelper())
				{
					powerHelper.PreventSleep();

					// Get FileInfo of selected backup
					var backupFileInfo = new FileInfo(backupFileToRestore.Filename);

					diskImageControlParameters.UpdateStats?.Invoke(ProgressEnum.RestoreImage);

					// preparation for the restore process
					diskImageControlParameters.PrepareRestoreProcess?.Invoke(backupSet, backupFileToRestore, (ulong)backupFileInfo.Length, null);

					// let EAL restore the image
					var errorCode = linkage != null ? diskImageControlParameters.DiskImageEAL.RestoreImage(linkage, backupFileToRestore.Filename, backupSet.RestoreSecurePassword) : -1;

					// process finished
					var taskResult = new TaskResult(diskImageControlParameters.DiskImageEAL, errorCode, Cancelled, backupFileToRestore.Filename);
					// With a null linkage the engine was not called and the result carries code
					// -1.
					diskImageControlParameters.FinishProcess?.Invoke(taskResult);
				}   // using
			});

			WorkerThread.Start();
		}
		#endregion

		#region Restore Backup
		/// <summary>
		/// Restores from a file backup either in one engine call for the whole backup or item by
		/// item through each object's volume file system with per-file progress; both paths run on
		/// WorkerThread.
		/// </summary>
		public void RestoreBackup(DiskImageControlParameters diskImageControlParameters, BackupSet backupSet, BackupFile backupFileToRestore, BackupFileObject rootObject, string target, bool restoreAllFiles)
		{
			PipeClient.ReportJob(diskImageControlParameters);
			#region Check input parameters
			if (diskImageControlParameters.DiskImageEAL == null)
			{
				Log.Internals.Log?.Error("DiskImageControl.RestoreBackup: App.DiskImageEAL == null");
				Abort(diskImageControlParameters);
				return;
			}
			#endregion

			Log.Internals.Log?.Debug($"DiskImageControl.RestoreBackup: BackupFile='{backupFileToRestore.Filename}', " +
						 $"Target='{target}', " +
						 $"RestoreAllFiles={restoreAllFiles}, " +
						 $"RootObjectType={rootObject?.GetType().Name ?? "null"}, " +
						 $"HasPassword={backupSet.RestoreSecurePassword != null}");

			// reset the previous process
			if (WorkerThread?.IsAlive == true)
			{
				DiskImageEAL.AbortCurrentProcessing();
				Abort(diskImageControlParameters);
				return;
			}

			// Unlike the other jobs, the progress stage is set on the calling thread, before the
			// worker starts.
			diskImageControlParameters.UpdateStats?.Invoke(MelsaRa.DiskImage.Shared.Logic.Status.ProgressEnum.RestoreBackup);

			WorkerThread = new Thread(() =>
			{
				// reset Cancelled property
				Cancelled = false;

				// Prevent system sleep during restore
				using (var powerHelper = new MelsaRa.DiskImage.Shared.Support.PowerManagementHelper())
				{
					powerHelper.PreventSleep();

					// Stays -1 when rootObject is null or the item list is empty, so those cases
					// finish as failures.
					int errorCode = -1;

					// Get size of selected backup objects
					var length = rootObject?.AllSelectedChildren.Sum(p => p.Length) ?? 0L;

					// preparation for the restore process
					diskImageControlParameters.PrepareRestoreProcess?.Invoke(backupSet, backupFileToRestore, (ulong)length, target);

					// The one-call path needs a root, restoreAllFiles and a file backup; any other
					// combination with a root goes item by item.
					if ((rootObject != null) && restoreAllFiles && backupFileToRestore.IsFileBackup)                       // Restore whole backup... faster: no windows attributes are loaded
					{
						Log.Internals.Log?.Debug("DiskImageControl.RestoreBackup: AreAllChildrenSelected");

						// The backup's own entry count, or MaxValue when it has none, bounds
						// progress while the engine restores.
						TotalNumberOfBackupEntries = backupFileToRestore.FileAndFolderCount ?? ulong.MaxValue;
						string targetAndRoot = target;

						// add root to target, then restore
						var volume = rootObject.GetFirstVolumeInChildren;
						if (volume != null)
						{
							// The first volume's FullPath is joined under target with
							// Path.Combine; when the root holds no volume the engine restores
							// straight into target.
							targetAndRoot = Path.Combine(targetAndRoot, volume.FullPath);
						}

						if (targetAndRoot != null)
						{
							if (!FileOps.DirectoryExists(targetAndRoot))
							{
								FileOps.CreateDirectory(targetAndRoot);
								Log.Internals.Log?.Debug($"DiskImageControl.RestoreBackup: {targetAndRoot} created");
							}

							// The engine receives the folder with a trailing separator; a null
							// result skips the engine and leaves -1.
							var sourceAndTargetWithTrailingBackslash = FileOps.AddMissingDirectorySeparator(targetAndRoot);
							if (sourceAndTargetWithTrailingBackslash != null)
							{
								errorCode = diskImageControlParameters.DiskImageEAL.RestoreBackup(backupFileToRestore.Filename, sourceAndTargetWithTrailingBackslash, backupSet.RestoreSecurePassword);
							}
						}

						// reset maximum number of entries, so the meter works properly on its own 
						TotalNumberOfBackupEntries = ulong.MaxValue;
					}
					else if (rootObject != null)                                                                            // Restore selected objects
					{
						Log.Internals.Log?.Debug($"DiskImageControl.RestoreBackup: AreAllChildrenSelected: {restoreAllFiles}");

						List<AbstractObject>? abstractObjectsToRestore;
						// restoreAllFiles can be true here only for a non-file backup; then
						// InitRoot rebuilds the root and every child is restored, otherwise only
						// the selection is.
						if (restoreAllFiles)
						{
							rootObject.InitRoot(backupFileToRestore.Filename, backupSet.RestoreSecurePassword); // reinit root, so next time not all children are loaded before restoring
							abstractObjectsToRestore = rootObject.AllChildrenAbstractObjects;                   // restore all
						}
						else
						{
							abstractObjectsToRestore = rootObject.AllSelectedChildrenAbstractObjects;           // use selection for restoring
						}

						// The start event is raised only on this path, while the matching end
						// event further down is raised on every path.
						DiskImageEAL.OnStartEALGlobalProcessing?.Invoke(new DiskImageEALStatus());

						// Check number of selected root items
						if (abstractObjectsToRestore.Count > 0)
						{
							// The total counts folders and files, but processedCount rises only
							// for files; e.g. 2 folders and 3 files give a total of 5 and a final
							// count of 3.
							DiskImageControl.TotalNumberOfBackupEntries = (ulong)abstractObjectsToRestore.Count;
							ulong processedCount = 0;

							// Loop through all items
							foreach (var abstractObject in abstractObjectsToRestore)
							{
								if (abstractObject != null)
								{
									// A folder restores to its own path, a file to its parent
									// directory as returned by FileOps.GetDirectoryName.
									string queryPath = abstractObject.IsFolder ? abstractObject.FullPath : FileOps.GetDirectoryName(abstractObject.FullPath);

									// Append query path to destination folder ("C:\RestoredFilesAndFolders"); the
									// volume "C:\" becomes its folder "C", as in the whole-backup restore above.
									queryPath = Path.Combine(target, queryPath.Replace(":", string.Empty).TrimStart('\\', '/'));

									// must be directory
									if (queryPath != null)
									{
										// Example: folder C:\Users with target D:\Restored loses
										// its colon and leading slashes to become C\Users, then
										// D:\Restored\C\Users, which is created if missing.
										if (!FileOps.DirectoryExists(queryPath))
										{
											FileOps.CreateDirectory(queryPath);
											Log.Internals.Log?.Debug($"DiskImageControl.RestoreBackup: {queryPath} created");
										}
									}

									if ((queryPath != null) && (abstractObject != null) && abstractObject.IsFile)
									{
										// Size and name are read before extraction and reported
										// twice, with true before ExtractFile and false after a
										// successful one.
										var sizeBeforeExtract = (ulong)(((abstractObject as AbstractFile)?.Size) ?? 0L);
										var queuedFile = ((abstractObject as AbstractFile)?.FullPath) ?? string.Empty;

										processedCount++;
										diskImageControlParameters.UpdateStatusControlRestore?.Invoke(queuedFile, sizeBeforeExtract, processedCount, true);  // current file details
										// If any link in this chain is null the result is null and
										// GetValueOrDefault turns it into 1, so a missing volume
										// or file system stops the loop like a failed extraction.
										var restoreResult = abstractObject?.RootVolume?.VolumeFilesystem?.ExtractFile(abstractObject.ObjectID, queryPath);
										errorCode = (int)(restoreResult.GetValueOrDefault(1u));
										// The first failing file ends the loop and its code
										// becomes the job result; later items are not restored.
										if (errorCode != 0)
										{
											break;
										}
										diskImageControlParameters.UpdateStatusControlRestore?.Invoke(queuedFile, sizeBeforeExtract, processedCount, false);
									}
								}

								// Cancelled is checked only between items, after the current item
								// has been handled.
								if (Cancelled)
								{
									break;
								}
							}
						}
					}

					// Cancelled is read after the loop, so a cancel during the last item still
					// marks the result as cancelled.
					var taskResult = new TaskResult(diskImageControlParameters.DiskImageEAL, errorCode, Cancelled, backupFileToRestore.Filename);

					DiskImageEAL.OnEndEALGlobalProcessing?.Invoke(new DiskImageEALStatus());

					// process finished
					diskImageControlParameters.FinishProcess?.Invoke(taskResult);
				}   // using
			});

			WorkerThread.Start();
		}
		#endregion
	}
}
