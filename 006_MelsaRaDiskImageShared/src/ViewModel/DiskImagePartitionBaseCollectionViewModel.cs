/*
 * Holds the partition items that InitTargetList offers as targets.
 */
using System.Collections.ObjectModel;

namespace MelsaRa.DiskImage.Shared.ViewModel
{
    public class DiskImagePartitionBaseCollectionViewModel : ObservableCollection<DiskImagePartitionBaseViewModel>
    {
    }
}
