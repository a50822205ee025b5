using System.Collections.ObjectModel;
using MelsaRa.DiskImage.Shared.Logic.Backup;
using MelsaRa.Shared.Lib.UI.MVVM;

namespace MelsaRa.DiskImage.Shared.ViewModel
{
    /// <summary>
    /// A disk, volume or free drive letter in a selection or restore list, with the target chosen for it.
    /// </summary>
    public abstract class DiskImagePartitionBaseViewModel : ObservableObject
    {
        private bool _Enabled = true;

        /// <summary>
        /// False when it can't be chosen as a target (e.g. it is the source itself).
        /// </summary>
        public bool Enabled
        {
            get => _Enabled;
            set
            {
                if (_Enabled != value)
                {
                    _Enabled = value;
                    RaisePropertyChanged(nameof(Enabled));
                }
            }
        }

        /// <summary>
        /// The targets offered for this item; the first is "not assigned".
        /// </summary>
        public ObservableCollection<TargetItem>? TargetList { get; set; }

        public TargetItem NotAssignedTargetItem { get; } = new TargetItem { IsNotAssignedTargetItem = true };

        /// <summary>
        /// The items the targets are taken from.
        /// </summary>
        public DiskImagePartitionBaseCollectionViewModel? DiskImagePartitionCollectionVM { get; set; }

        public abstract bool? Selected { get; set; }
        public abstract bool IsDrive { get; }
        public abstract bool IsRegionHidden { get; }
        public abstract UniqueID? UniqueID { get; }
        public abstract TargetItem? SelectedTargetItem { get; set; }
        public abstract bool IsParentAsTargetSelected { get; }
        public abstract void UpdateProperties();
        public abstract void ResetTarget();
        public abstract void ResetTargetList();

        /// <summary>
        /// Offers the items of the list as targets (those not Enabled greyed out) and selects "not assigned".
        /// </summary>
        public void InitTargetList(DiskImagePartitionBaseCollectionViewModel targetList)
        {
            DiskImagePartitionCollectionVM = targetList;
            ResetTargetList();
        }
    }
}
