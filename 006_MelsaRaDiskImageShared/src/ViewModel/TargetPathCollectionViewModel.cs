using System.Collections.ObjectModel;
using MelsaRa.DiskImage.Shared.Logic.Info;

namespace MelsaRa.DiskImage.Shared.ViewModel
{
    /// <summary>
    /// The target folders of the settings in their order of preference.
    /// </summary>
    public class TargetPathCollectionViewModel : ObservableCollection<TargetPathViewModel>
    {
        public TargetPathCollectionViewModel()
        {
        }

        /// <summary>
        /// Indexes follow the order of the folders, starting at 0.
        /// </summary>
        public TargetPathCollectionViewModel(TargetPathCollection targetPaths)
        {
            var counter = 0;
            foreach (var targetPath in targetPaths ?? new TargetPathCollection())
            {
                Add(new TargetPathViewModel(targetPath, counter++));
            }
        }

        /// <summary>
        /// True when a folder with this path is listed, whatever its case.
        /// </summary>
        public bool Exists(string path)
        {
            return this.Any(p => string.Equals(p.Path, path, StringComparison.OrdinalIgnoreCase));
        }

        public void MoveDown(int index)
        {
            if (0 <= index && index < Count - 1)
            {
                Move(index, index + 1);
                RefreshIndex();
            }
        }

        public void MoveUp(int index)
        {
            if (0 < index && index < Count)
            {
                Move(index, index - 1);
                RefreshIndex();
            }
        }

        public void RefreshIndex()
        {
            foreach (var p in this)
            {
                p.Index = IndexOf(p);
            }
        }
    }
}
