using MelsaRa.DiskImage.Shared.Logic.Backup;

namespace MelsaRa.DiskImage.Shared.ViewModel
{
    /// <summary>
    /// The disks and volumes of a selection or restore list; each item tells the list when its selection changes.
    /// </summary>
    public class DiskImagePartitionCollectionViewModel : DiskImagePartitionBaseCollectionViewModel
    {
        /// <summary>
        /// Called after the user changed the selection of an item.
        /// </summary>
        public Action? SelectionChangedCallback { get; set; }

        public DiskImagePartitionCollectionViewModel()
        {
        }

        public DiskImagePartitionCollectionViewModel(IEnumerable<DiskImagePartition>? diskImagePartitions, bool isUnusedVolume = false)
        {
            foreach (var p in diskImagePartitions ?? [])
                Add(new DiskImagePartitionViewModel(p, this, isUnusedVolume));
        }

        public DiskImagePartitionCollectionViewModel(IEnumerable<DiskImagePartitionViewModel>? viewModels)
        {
            foreach (var p in viewModels ?? [])
                Add(new DiskImagePartitionViewModel(p, this));
        }

        public DiskImagePartitionViewModel? GetViewModel(DiskImagePartition? diskImagePartition) =>
            diskImagePartition == null ? null : this.OfType<DiskImagePartitionViewModel>().FirstOrDefault(p => ReferenceEquals(p.DiskImagePartition, diskImagePartition));
    }
}
