using System.Collections.ObjectModel;
using MelsaRa.DiskImage.Shared.Logic.Info;
using MelsaRa.Shared.Lib.Base.Support;

namespace MelsaRa.DiskImage.Shared.ViewModel
{
    /// <summary>
    /// The target folders of the settings list; the list order is the order of preference.
    /// </summary>
    public class TargetPathCollectionViewModel : ObservableCollection<TargetPathViewModel>
    {
        public TargetPathCollectionViewModel()
        {
        }

        public TargetPathCollectionViewModel(TargetPathCollection? targetPaths)
        {
            foreach (var targetPath in targetPaths ?? [])
            {
                Add(new TargetPathViewModel(targetPath, Count));
            }
        }

        public bool Exists(string path) => this.Any(p => StringEx.IsMatch(path, p.Path));

        /// <summary>
        /// Numbers the folders again in list order, e.g. after some were removed.
        /// </summary>
        public void RefreshIndex()
        {
            for (int i = 0; i < Count; i++)
            {
                this[i].Index = i;
            }
        }

        public void MoveUp(int index)
        {
            Move(index, index - 1);
            RefreshIndex();
        }

        public void MoveDown(int index)
        {
            Move(index, index + 1);
            RefreshIndex();
        }
    }
}
