/*
 * Lets the user pair source disks with target disks for cloning, using a list control fed from the
 * shared partition list with optical drives and RAM disks removed. Init clears any earlier
 * selection, connects the list's change and refresh events to this page, and fills the list. Next
 * is allowed only while the list reports a valid pairing. The pairing, its total source size and
 * its view model are read by the wizard when it moves on.
 */
using System;
using System.Linq;
using System.Windows;
using MelsaRa.DiskImage.EAL.Lib;
using MelsaRa.DiskImage.Shared.Base;
using MelsaRa.DiskImage.Shared.ViewModel;
using MelsaRa.DiskImage.Shared.Configuration;
using MelsaRa.Shared.Lib.UI.Support;

namespace MelsaRa.DiskImage.WinApp.UI.Clone
{
    /// <summary>
    /// Interaction logic for SelectDrivesForCloningControl.xaml
    /// </summary>
    public partial class SelectDrivesForCloningControl : BaseControl
    {
        public override bool IsNextEnabled()
        {
            return RestoreListControl.IsDiskSourceToTargetLinkageListValid;
        }

        public override bool IsPreviousCancel()
        {
            return true;
        }
        
        public TargetSourceLinkageList SourceToTargetLinkageList => RestoreListControl.DiskSourceToTargetLinkageList;

        public UInt64 SizeOfSourceDisks => RestoreListControl.GetSizeOfSourceDisks();

        public DiskImagePartitionCollectionViewModel SourceToTargetDIPCVM => RestoreListControl.SourceToTargetDIPCVM;

        public void Init()
        {
            // Clearing the shared selection first keeps choices from an earlier run from
            // reappearing in the new list.
            SharedGlobals.DiskImageControl.DiskImagePartitionList.UnselectAll();

            // Copies the current callback value, so it must already have been set by the owning
            // wizard before Init is called.
            RestoreListControl.UpdateCallback = UpdateButtonsCallback;

            RestoreListControl.RefreshDrivesCallback = RefreshDrivesCallback;

            UpdateDiskImagePartitionControl();
        }

        public SelectDrivesForCloningControl()
        {
            InitializeComponent();
        }

        #region Private
        private void RefreshDrivesCallback()
        {
            // The wait cursor covers both the rescan and the list rebuild, and is reset when the
            // using block ends, even if either call throws.
            using(new WaitCursor())
            {
                ((App) Application.Current).RescanDisks();

                UpdateDiskImagePartitionControl();
            }
        }
        
        private void UpdateDiskImagePartitionControl()
        {
            // A new view model is built on every call, so the list always reflects the shared
            // partition list as it is at that moment.
            DiskImagePartitionCollectionViewModel diskImagePartitionCollectionViewModel = new DiskImagePartitionCollectionViewModel(SharedGlobals.DiskImageControl.DiskImagePartitionList.Where(p => (!p.IsOptical && !p.IsRAMDISK)).ToList());
       
            RestoreListControl.Init(diskImagePartitionCollectionViewModel, false);
        }

        #endregion
    }
}
