using System.Collections.ObjectModel;
using MelsaRa.DiskImage.Shared.Logic.Backup;

namespace MelsaRa.DiskImage.Shared.ViewModel
{
    /// <summary>
    /// The backup sets as the manage-backups list shows them.
    /// </summary>
    public class BackupSetCollectionViewModel : ObservableCollection<BackupSetViewModel>
    {
        public BackupSetCollectionViewModel(BackupSetCollection? backupSets)
        {
            foreach (var backupSet in backupSets ?? [])
            {
                Add(new BackupSetViewModel(backupSet));
            }
        }
    }
}
