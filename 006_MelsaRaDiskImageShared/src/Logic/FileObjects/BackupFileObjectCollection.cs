/*
 * An observable list of BackupFileObject nodes; FindFiles adds one node per entry that
 * AbstractFiles yields for the given folder, each with that folder as its Parent, and disposes the
 * enumerator afterwards.
 */
using System.Collections.ObjectModel;

using MelsaRa.DiskStat.FileSystem;

namespace MelsaRa.DiskImage.Shared.Logic.FileObjects
{
    public class BackupFileObjectCollection : ObservableCollection<BackupFileObject>
    {
        public BackupFileObjectCollection() : base() { }

        public BackupFileObjectCollection(IEnumerable<BackupFileObject> collection) : base(collection) { }

        public void FindFiles(BackupFileObject folder)
        {
            using (var allFiles = new AbstractFiles(folder.AbstractObject, false, false))
            {
                AbstractFile? nextFile;
                while ((nextFile = allFiles.Find()) != null)
                {
                    var item = new BackupFileObject(nextFile, folder);
                    Add(item);
                }
            }
        }
    }
}
