using System.Collections.ObjectModel;
using MelsaRa.DiskImage.Shared.Logic.Backup;
using MelsaRa.DiskImage.Shared.Logic.Status;

namespace MelsaRa.DiskImage.Shared.ViewModel
{
    /// <summary>
    /// The backup files of a set (or a part of them) as a list shows them.
    /// </summary>
    public class BackupFileCollectionViewModel : ObservableCollection<BackupFileViewModel>
    {
        public BackupFileCollectionViewModel()
        {
        }

        public BackupFileCollectionViewModel(BackupSet backupSet, BackupFileCollection? backupFiles)
        {
            foreach (var backupFile in backupFiles ?? [])
            {
                Add(new BackupFileViewModel(backupFile));
            }
        }

        public bool AtLeastOneFileWasDeleted => this.Any(p => p.BackupFile.FileDeleted);

        public bool AtLeastOneFileWasRelocated => this.Any(p => p.BackupFile.WasAutomaticallyRelocated);

        /// <summary>
        /// The size of the backups not deleted.
        /// </summary>
        public ulong SizeOfBackups => this.Where(p => !p.BackupFile.FileDeleted).Aggregate(0UL, (size, p) => size + p.Size);

        /// <summary>
        /// Error if any file has one, else Warning if any has one, else OK (also when empty).
        /// </summary>
        public StatusEnum WorstFileStatus
        {
            get
            {
                var result = StatusEnum.OK;
                foreach (var item in this)
                {
                    var status = item.BackupFile.FileStatus;
                    if (status == StatusEnum.Error)
                    {
                        return StatusEnum.Error;
                    }
                    if (status == StatusEnum.Warning)
                    {
                        result = StatusEnum.Warning;
                    }
                }
                return result;
            }
        }

        public string DisplayCount => Count switch
        {
            0 => Resources.Properties.Resources.BackupFileCollectionViewModel_Count_0,
            1 => Resources.Properties.Resources.BackupFileCollectionViewModel_Count_1,
            _ => string.Format(Resources.Properties.Resources.BackupFileCollectionViewModel_Count_N, Count),
        };
    }
}
