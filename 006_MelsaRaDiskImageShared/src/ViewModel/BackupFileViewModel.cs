using MelsaRa.DiskImage.EAL.Lib;
using MelsaRa.DiskImage.Shared.Logic.Backup;
using MelsaRa.Shared.Lib.UI.MVVM;

namespace MelsaRa.DiskImage.Shared.ViewModel
{
    /// <summary>
    /// One backup file as the backup lists and the backup details show it.
    /// </summary>
    public class BackupFileViewModel : ObservableObject
    {
        public BackupFile BackupFile { get; }

        public BackupFileViewModel(BackupFile backupFile)
        {
            BackupFile = backupFile;
        }

        public string Filename => BackupFile.Filename;

        public DateTime? FileCreatedTime => BackupFile.FileCreatedTime;

        public ulong Size => BackupFile.Size;

        public bool IsFileBackup => BackupFile.IsFileBackup;

        public bool IsIncremental => BackupFile.IsIncremental;

        public bool IsVirtualDisk => BackupFile.IsVirtualDisk;

        public bool IsEncrypted => BackupFile.IsEncrypted;

        public DiskImageEAL.CompressionTypes Compression => BackupFile.Compression;

        /// <summary>
        /// The file names of the backups this one builds on.
        /// </summary>
        public List<string>? ParentList => BackupFile.ParentList;

        /// <summary>
        /// The backups this one builds on, as far as its set still holds them.
        /// </summary>
        public BackupFileCollection? ListOfParentBackupFiles => BackupFile.GetListOfParentBackupFiles();

        public DiskImagePartitionCollection? BackedUpVolumesInFile => BackupFile.BackedUpVolumesInFile;
    }
}
