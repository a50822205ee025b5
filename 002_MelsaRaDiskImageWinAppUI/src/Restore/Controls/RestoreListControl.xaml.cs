/*
 * Builds, for each source partition of an image, the list of local partitions and drives it could
 * be restored onto, and turns the user's choices into source-to-target pairings. Init fills one
 * target list per source from the shared partition list, disabling entries that are too small, the
 * same volume, or system-related, and hands everything to the child DiskImagePartitionControl.
 * That child reports selection changes back, which are forwarded through UpdateCallback. The
 * pairing members then read the current selections through SourceToTargetDIPCVM and match drive to
 * drive, volume to volume and region to region.
 */
#region

using System;
using System.Linq;
using System.Windows.Controls;
using MelsaRa.DiskImage.EAL.Lib;
using MelsaRa.DiskImage.Shared;
using MelsaRa.DiskImage.Shared.Configuration;
using MelsaRa.DiskImage.Shared.Logic.Backup;
using MelsaRa.DiskImage.Shared.ViewModel;
using Logging = MelsaRa.Shared.Lib.Base.Logging;
using MelsaRa.DiskImage.WinApp.UI.Shared;

#endregion

namespace MelsaRa.DiskImage.WinApp.UI.Restore.Controls;

public partial class RestoreListControl
{
    #region Callbacks

    /// <summary>
    /// Raised through TargetSelectionChanged whenever the child control reports a changed target
    /// choice, so the owner can refresh its own state.
    /// </summary>
    public Action UpdateCallback { get; set; }

    /// <summary>
    /// Init copies the current value of this delegate into the child control, so it must be
    /// assigned before Init; a later assignment does not reach the child.
    /// </summary>
    public Action RefreshDrivesCallback { get; set; }

    #endregion

    #region Properties

    /// <summary>
    /// Each read builds a fresh collection holding only the sources whose selected target item has
    /// a non-null TargetPartition, so changes in selection show up on the next read.
    /// </summary>
    public DiskImagePartitionCollectionViewModel SourceToTargetDIPCVM
    {
        get
        {
            return new DiskImagePartitionCollectionViewModel(SourceImageInfoList
                ?.Where(p => p.SelectedTargetItem?.TargetPartition != null)
                .Cast<DiskImagePartitionViewModel>()
                .ToList());
        }
    }

    /// <summary>
    /// True only when the list exists and some source's selected item reports IsAssigned; a source
    /// with no selected item counts as unassigned.
    /// </summary>
    public bool AtLeastOneTargetSelected =>
        SourceImageInfoList?.Any(p => p.SelectedTargetItem?.IsAssigned ?? false) == true;

    /// <summary>
    /// Init sets this to true when any source ends up with no available target; Init never sets it
    /// back to false.
    /// </summary>
    public bool AtLeastOneSourceHasNoFittingTarget { get; set; }

    #endregion

    #region Fields

    #endregion

    /// <summary>
    /// Assigned in Init; before that, the selection-based members have no sources to work on.
    /// </summary>
    private DiskImagePartitionCollectionViewModel SourceImageInfoList;

    public RestoreListControl()
    {
        InitializeComponent();
    }

    public void Init(DiskImagePartitionCollectionViewModel sourceImageInfoList, bool sameVolumeAsTargetAllowed)
    {
        DiskImagePartitionControl.TargetSelectionChangedCallback = TargetSelectionChanged;
        DiskImagePartitionControl.RefreshDrivesCallback = RefreshDrivesCallback;
        SourceImageInfoList = sourceImageInfoList;
        foreach (DiskImagePartitionViewModel diskImagePartitionViewModel in SourceImageInfoList)
        {
            // A new list per source, so the same physical target appears as a separate view model
            // for every source, and its Enabled flag is decided per source.
            DiskImagePartitionCollectionViewModel fittingTargetList = [];
            //init target list
            foreach (DiskImagePartition target in SharedGlobals.DiskImageControl.DiskImagePartitionList)
            {
                DiskImagePartitionViewModel targetItem = new(target, fittingTargetList);
                // Optical and RAM disks are left out of the list entirely, unlike the other
                // rejected targets, which stay in the list but are disabled.
                if (target.IsOptical || target.IsRAMDISK)
                {
                    Logging.Internals.Log?.Debug("RestoreTarget: Skipping optical/RAMDISK: " +
                                                 (target.VolumeLabel ?? target.Model));
                    continue;
                }

                // Blocks restoring a partition onto the very volume it came from unless the caller
                // allows it.
                if (!sameVolumeAsTargetAllowed &&
                    diskImagePartitionViewModel.DiskImagePartition.IsSame(target))
                {
                    targetItem.Enabled = false;
                    Logging.Internals.Log?.Debug("RestoreTarget: Same volume not allowed: " +
                                                 target.VolumeLabel);
                }

                // A target that does not fit is disabled in the else branch, so the system checks
                // below apply only to fitting targets.
                if (diskImagePartitionViewModel.DiskImagePartition.IsTargetFitting(target))
                {
                    // In fortress mode the system, Windows and system-drive checks are skipped, so
                    // those targets stay enabled if they fit.
                    if (!SharedConfig.IsFortressMode)
                    {
                        if (target.IsSystemVolume || target.IsWindowsVolume)
                        {
                            targetItem.Enabled = false;
                            Logging.Internals.Log?.Debug("RestoreTarget: System/Windows volume blocked: " +
                                                         target.VolumeLabel);
                        }

                        if (target.IsDriveAndHasSystemVolume)
                        {
                            targetItem.Enabled = false;
                            Logging.Internals.Log?.Debug("RestoreTarget: Drive with system volume blocked: " +
                                                         target.Model);
                        }
                    }
                }
                else
                {
                    targetItem.Enabled = false;
                    Logging.Internals.Log?.Debug("RestoreTarget: Not fitting: Target=" +
                                                 (target.VolumeLabel ?? target.Model));
                }

                fittingTargetList.Add(targetItem);
            }

            // IsTargetAvailable is read only after the list is handed over, since it reflects that
            // list.
            diskImagePartitionViewModel.InitTargetList(fittingTargetList);
            if (!diskImagePartitionViewModel.IsTargetAvailable)
            {
                AtLeastOneSourceHasNoFittingTarget = true;
            }
        }

        DiskImagePartitionControl.Init(SourceImageInfoList, false);
    }

    private void TargetSelectionChanged()
    {
        UpdateCallback?.Invoke();
    }

    public TargetSourceLinkageList GetImageSourceToTargetLinkageList()
    {
        if (SourceToTargetDIPCVM == null)
            return null;

        TargetSourceLinkageList linkageList = [];
        foreach (DiskImagePartitionViewModel source in SourceToTargetDIPCVM)
        {
            // Skips sources whose selected target is not a partition view model; the pattern also
            // binds it as target.
            if (source.SelectedTargetItem?.TargetPartition is not DiskImagePartitionViewModel target) continue;
            if (target.IsOptical) continue;

            // Pairs the target's storage object with the source's image object, trying drive, then
            // volume, then region. Pairs of mismatched kinds, or with a missing object, are
            // dropped silently, so the result can be an empty list.
            if (source.IsDrive && target.IsDrive &&
                target.DiskImagePartition.StorageObjectDrive != null && source.DiskImagePartition.ImageDrive != null)
            {
                linkageList.Add(target.DiskImagePartition.StorageObjectDrive, source.DiskImagePartition.ImageDrive);
                continue;
            }

            if (source.IsVolume && target.IsVolume &&
                target.DiskImagePartition.StorageObjectVolume != null &&
                source.DiskImagePartition.ImageVolume != null)
            {
                linkageList.Add(target.DiskImagePartition.StorageObjectVolume, source.DiskImagePartition.ImageVolume);
                continue;
            }

            if (source.IsRegionOnly && target.IsRegionOnly &&
                target.DiskImagePartition.StorageObjectRegion != null &&
                source.DiskImagePartition.ImageRegion != null)
            {
                linkageList.Add(target.DiskImagePartition.StorageObjectRegion, source.DiskImagePartition.ImageRegion);
                continue;
            }
        }

        return linkageList;
    }

    /// <summary>
    /// Returns false at once if any selected pair involves optical media or a target that is not a
    /// partition view model. Otherwise it needs at least one matching pair with storage objects on
    /// both sides; for example, drive→drive plus volume→drive gives a count of 1, so the result is
    /// true.
    /// </summary>
    public bool IsDiskSourceToTargetLinkageListValid
    {
        get
        {
            if (SourceToTargetDIPCVM == null)
                return false;

            var count = 0;
            foreach (DiskImagePartitionViewModel source in SourceToTargetDIPCVM)
            {
                var target = source.SelectedTargetItem?.TargetPartition as DiskImagePartitionViewModel;

                // A null target yields true through the null-coalescing operator here, so the loop
                // exits with false before the dereferences below.
                if ((source?.IsOptical ?? true) || (target?.IsOptical ?? true)) return false;

                if (source.IsDrive && target.IsDrive &&
                    target.DiskImagePartition.StorageObjectDrive != null && source.DiskImagePartition.StorageObjectDrive != null)
                {
                    count++;
                    continue;
                }

                if (source.IsVolume && target.IsVolume &&
                    target.DiskImagePartition.StorageObjectVolume != null &&
                    source.DiskImagePartition.StorageObjectVolume != null)
                {
                    count++;
                    continue;
                }

                if (source.IsRegionOnly && target.IsRegionOnly &&
                    target.DiskImagePartition.StorageObjectRegion != null &&
                    source.DiskImagePartition.StorageObjectRegion != null)
                {
                    count++;
                }
            }

            return count > 0;
        }
    }

    /// <summary>
    /// Unlike GetImageSourceToTargetLinkageList, this pairs the storage objects of both sides,
    /// skips optical pairs instead of failing, and logs each pair it adds.
    /// </summary>
    public TargetSourceLinkageList DiskSourceToTargetLinkageList
    {
        get
        {
            if (SourceToTargetDIPCVM == null)
                return null;

            TargetSourceLinkageList linkageList = [];
            foreach (DiskImagePartitionViewModel source in SourceToTargetDIPCVM)
            {
                if (source.SelectedTargetItem?.TargetPartition is not DiskImagePartitionViewModel target)
                    continue;

                if (source?.IsOptical == true || target?.IsOptical == true) continue;

                if (source.IsDrive && target.IsDrive &&
                    target.DiskImagePartition.StorageObjectDrive != null &&
                    source.DiskImagePartition.StorageObjectDrive != null)
                {
                    Logging.Internals.Log?.Info("Source2Target: Drive -> Drive: " + source + " -> " + target);
                    linkageList.Add(target.DiskImagePartition.StorageObjectDrive,
                        source.DiskImagePartition.StorageObjectDrive);
                    continue;
                }

                if (source.IsVolume && target.IsVolume &&
                    target.DiskImagePartition.StorageObjectVolume != null &&
                    source.DiskImagePartition.StorageObjectVolume != null)
                {
                    Logging.Internals.Log?.Info("Source2Target: Volume -> Volume: " + source + " -> " + target);
                    linkageList.Add(target.DiskImagePartition.StorageObjectVolume,
                        source.DiskImagePartition.StorageObjectVolume);
                    continue;
                }

                if (source.IsRegionOnly && target.IsRegionOnly &&
                    target.DiskImagePartition.StorageObjectRegion != null &&
                    source.DiskImagePartition.StorageObjectRegion != null)
                {
                    Logging.Internals.Log?.Info("Source2Target: Region -> Region: " + source + " -> " + target);
                    linkageList.Add(target.DiskImagePartition.StorageObjectRegion,
                        source.DiskImagePartition.StorageObjectRegion);
                    continue;
                }
            }

            // An empty result becomes null, so callers must check for null rather than for an
            // empty list.
            return linkageList.Count != 0 ? linkageList : null;
        }
    }

    /// <summary>
    /// Sums the Size of every source that has a selected partition target, whatever its kind and
    /// even if no linkage would be built for it; for example, sources of 100 and 50 bytes with
    /// targets give 150. Returns 0 when nothing is selected.
    /// </summary>
    public ulong GetSizeOfSourceDisks()
    {
        if (SourceToTargetDIPCVM == null)
            return 0;

        ulong sizeOfSourceDisksInBytes = 0;
        foreach (DiskImagePartitionViewModel source in SourceToTargetDIPCVM)
        {
            if (source?.SelectedTargetItem?.TargetPartition is not DiskImagePartitionViewModel target) continue;
            sizeOfSourceDisksInBytes += source.Size;
        }

        return sizeOfSourceDisksInBytes;
    }
}
