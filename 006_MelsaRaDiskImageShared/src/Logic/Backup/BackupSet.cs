using System.IO;
using System.Security;
using System.Xml.Serialization;
using MelsaRa.DiskImage.EAL.Lib;
using MelsaRa.DiskImage.Shared.Configuration;
using MelsaRa.DiskImage.Shared.Logic.FileObjects;
using MelsaRa.DiskImage.Shared.Logic.Info;
using MelsaRa.DiskImage.Shared.Logic.Scheduling;
using MelsaRa.DiskImage.Shared.Report;
using MelsaRa.Shared.Lib.Base.Settings;

namespace MelsaRa.DiskImage.Shared.Logic.Backup
{
    /// <summary>
    /// A backup job: what is backed up, how, where, when, and the backups made so far. Kept as
    /// backup.cfg in its own folder, beside its reports.
    /// </summary>
    [Serializable]
    public partial class BackupSet
    {
        /// <summary>
        /// What to delete along with backup files.
        /// </summary>
        public class DeletionRequest
        {
            public bool DeleteBackups { get; set; }
            public bool DeleteReports { get; set; }
            public bool DeleteTask { get; set; }
            public bool HasScheduledTask { get; set; }
            public bool AnythingToDelete => DeleteBackups || DeleteReports || DeleteTask;
        }

        public Guid ID { get; set; } = Guid.NewGuid();
        public string Description { get; set; } = string.Empty;
        public string? Comments { get; set; }
        public BackupScope BackupScope { get; set; } = BackupScope.Drives;
        public BackupSettings BackupSettings { get; set; } = new BackupSettings();
        public BackupFileCollection BackupFiles { get; set; } = new BackupFileCollection();
        public DiskImagePartitionCollection? SelectedDrivesAndPartitions { get; set; }
        public List<SelectedFileObject>? SelectedFoldersAndFiles { get; set; }
        public Schedule? Schedule { get; set; }
        public DiskImageEAL.EncryptionTypes Encryption { get; set; } = DiskImageEAL.EncryptionTypes.ENCRYPTION_OFF;

        /// <summary>
        /// The password of a new backup; never stored.
        /// </summary>
        [XmlIgnore]
        public SecureString? SecurePassword { get; set; }

        /// <summary>
        /// The password the user gave to restore; never stored.
        /// </summary>
        [XmlIgnore]
        public SecureString? RestoreSecurePassword { get; set; }

        /// <summary>
        /// Start the backup when the wizard finishes, instead of only saving the set.
        /// </summary>
        [XmlIgnore]
        public bool RunImmediately { get; set; }

        public bool IsEncrypted => Encryption != DiskImageEAL.EncryptionTypes.ENCRYPTION_OFF;

        public bool HasRetentionPolicy => BackupSettings?.RetentionPolicy?.Enabled == true;

        public DateTime? LastBackupDate => BackupFiles?.LastBackupDate;

        /// <summary>
        /// The file extension of the set's backups, e.g. ".omg".
        /// </summary>
        public string FileExtension => BackupScope == BackupScope.Files ? SharedGlobals.FileExtension_FileBackup : GetImageFormatExtension(BackupSettings.ImageFormat);

        public bool ContainsEFIPartition => SelectedVolumes.Any(p => p.IsEFISystemPartition);

        public bool ContainsRecoveryPartition => SelectedVolumes.Any(p => p.IsRecoveryPartition);

        /// <summary>
        /// The live volumes the selection covers: the chosen ones and those of chosen drives.
        /// </summary>
        private IEnumerable<DiskImagePartition> SelectedVolumes =>
            SharedGlobals.DiskImageControl.DiskImagePartitionList.GetSelectedPartitions(SelectedDrivesAndPartitions)?
                .SelectMany(p => p.IsDrive ? (IEnumerable<DiskImagePartition>)(p.Children ?? new DiskImagePartitionCollection()) : [p]) ?? [];

        [XmlIgnore]
        public string BackupSetFolder => GetBackupSetFolder(ID);

        [XmlIgnore]
        public ReportFileCollection Reports =>
            new ReportFileCollection(Directory.Exists(BackupSetFolder) ? Directory.GetFiles(BackupSetFolder, SharedGlobals.ReportFileSearchPattern) : []);

        public static string GetBackupSetFolder(Guid id) =>
            Path.Combine(SharedConfig.GetAppDataFolder(CommonSettings.SettingsTypeEnum.BackupConfig), id.ToString());

        public static string GetImageFormatExtension(DiskImageEAL.ImageFormat? imageFormat) => imageFormat switch
        {
            DiskImageEAL.ImageFormat.VHD => SharedGlobals.FileExtension_VHDImage,
            DiskImageEAL.ImageFormat.VHDX => SharedGlobals.FileExtension_VHDXImage,
            _ => SharedGlobals.FileExtension_DiskImage,
        };

        public void CreateOrUpdateSchedule()
        {
            Schedule ??= new Schedule();
            Schedule.ID = ID;
        }

        public BackupFile? FindFileNameOnly(string filename) => BackupFiles?.FindFileNameOnly(filename);

        /// <summary>
        /// After a good backup only the newest MaxBackupsToRetain backups of the set stay; an older
        /// one that a kept backup builds on stays as well. Returns the files deleted.
        /// </summary>
        public List<string> ApplyRetentionPolicy(Status.TaskResult? taskResult)
        {
            var deleted = new List<string>();
            if (taskResult?.Success != true || !HasRetentionPolicy)
                return deleted;
            // Reversed first, so of two made in the same second the one added later counts as newer.
            var existing = BackupFiles.Where(p => p.FileExists && p.DeletionReason == BackupFile.DeletionReasonType.None).Reverse().OrderByDescending(p => p.FileCreatedTime).ToList();
            foreach (var backupFile in existing.Skip(BackupSettings.RetentionPolicy.MaxBackupsToRetain))
            {
                if (!backupFile.HasDependingAndNotDeletedBackups && backupFile.Delete(BackupFile.DeletionReasonType.RetentionPolicy))
                    deleted.Add(backupFile.Filename);
            }
            if (deleted.Count > 0)
                SharedConfig.GlobalSettings.Save(false);
            return deleted;
        }

        /// <summary>
        /// Adds a made backup to the set, reads its facts and saves the settings.
        /// </summary>
        public void AddBackupFile(BackupFile backupFile)
        {
            if (!BackupFiles.Contains(backupFile))
                BackupFiles.Add(backupFile);
            if (File.Exists(backupFile.Filename))
                backupFile.Update(forceUpdate: true);
            else
                SharedConfig.GlobalSettings.Save(false);
        }

        /// <summary>
        /// The next backup of the set, named by the set's target templates; not yet made. It never takes
        /// the name of an existing file: while the name exists, a counter is added ("name_2.ext", ...).
        /// </summary>
        public BackupFile CreateNewBackupFile()
        {
            var extension = FileExtension;
            var defaultPath = TargetPath.GetDefaultTargetPath(BackupSettings.GetTargetFoldersSave).Path;
            var folder = TargetPath.ReplacePlaceholders(BackupSettings.TemplatePath, defaultPath, extension) ?? defaultPath;
            var name = TargetPath.ReplacePlaceholders(BackupSettings.TemplateFileName, defaultPath, extension) ?? Path.GetRandomFileName() + extension;
            var filename = Path.Combine(folder, name);
            for (int counter = 2; Network.NetworkAwareFile.Exists(filename); counter++)
                filename = Path.Combine(folder, $"{Path.ChangeExtension(name, null)}_{counter}{Path.GetExtension(name)}");
            return new BackupFile
            {
                Filename = filename,
                Description = Description,
                Comments = Comments,
                Compression = BackupSettings.Compression,
                Encryption = Encryption,
                IsIncremental = BackupSettings.BackupStrategy != BackupStrategy.Full,
            };
        }

        /// <summary>
        /// A backup file outside any set (e.g. opened in a tool); null when it is missing or of no known type.
        /// </summary>
        public static BackupFile? CreateNewBackupFileFromFile(string filename)
        {
            var backupFile = new BackupFile { Filename = filename };
            if (!File.Exists(filename) || backupFile.FileType == BackupFile.FileTypeEnum.Unknown)
                return null;
            backupFile.Update(forceUpdate: true);
            return backupFile;
        }

        /// <summary>
        /// A new set for a backup file made elsewhere (an import): its kind, format, compression and
        /// encryption are the file's, and the file is its first backup.
        /// </summary>
        public static BackupSet CreateFromBackupFile(BackupFile backupFile)
        {
            var backupSet = new BackupSet
            {
                Description = !string.IsNullOrEmpty(backupFile.Description) ? backupFile.Description : Path.GetFileNameWithoutExtension(backupFile.Filename),
                Comments = backupFile.Comments,
                BackupScope = backupFile.IsFileBackup ? BackupScope.Files : BackupScope.Drives,
                Encryption = backupFile.Encryption ?? DiskImageEAL.EncryptionTypes.ENCRYPTION_OFF,
            };
            backupSet.BackupSettings.Compression = backupFile.Compression;
            if (!backupFile.IsFileBackup)
                backupSet.BackupSettings.ImageFormat = backupFile.ImageFormat;
            backupSet.BackupFiles.Add(backupFile);
            return backupSet;
        }

        /// <summary>
        /// The file the next backup builds on, or null for a full backup: by the set's strategy (or the
        /// schedule's for today), unless the execution policy asks for a full backup now.
        /// </summary>
        public string? GetBaseFileNameBySchedule(bool isIncremental, bool isScheduled)
        {
            var strategy = isIncremental ? BackupSettings.BackupStrategy : BackupStrategy.Full;
            if (isScheduled)
            {
                strategy = Schedule?.GetBackupStrategyForToday() switch
                {
                    ScheduledBackupStrategy.Full => BackupStrategy.Full,
                    ScheduledBackupStrategy.Incremental => BackupStrategy.Incremental,
                    ScheduledBackupStrategy.Differential => BackupStrategy.Differential,
                    _ => BackupSettings.BackupStrategy,
                };
            }
            if (strategy == BackupStrategy.Full)
                return null;
            var policy = BackupSettings.ExecutionPolicy;
            if (policy.FullEveryNIncrementalEnabled && BackupFiles.CountOfIncrementalImagesSinceLastFullBackup >= policy.FullEveryNIncrementalCount)
                return null;
            return BackupFiles.GetBaseFilename(strategy);
        }
    }
}
