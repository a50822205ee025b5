/*
 * Models one drive, volume or region as a node in a drive-to-children tree, built on the shared
 * flags of DiskImageBase. Drives derive their used space and selection state from their children,
 * while each child reports selection changes upward by clearing its parent's stored state. A
 * cached UniqueID is built from the attached storage objects for identity checks. The restore
 * helpers compare this node with a candidate target by size, model or label, and log each
 * decision.
 */
using System;
using MelsaRa.DiskImage.EAL.Lib;
using MelsaRa.Shared.Lib.Base.FileEx;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace MelsaRa.DiskImage.Shared.Logic.Backup
{
    /// <summary>
    /// This represents a Partition or Drive, which is either selectable or visible on the GUI or CUI 
    /// It contains the Used Space Size of its volumes, if there are any
    /// </summary>
    public class DiskImagePartition : DiskImageBase
    {
        private bool? _Selected;
        private UniqueID _UniqueID;
        [XmlIgnore]
        public DiskImagePartition ParentDisk { get; set; }
        /// <summary>
        /// Neither the tree links nor the storage objects below are serialized, so a deserialized
        /// node has no parent, children or device objects until they are set again.
        /// </summary>
        [XmlIgnore]
        public DiskImagePartitionCollection Children { get; set; }
        public ulong? UsedSpaceSize
        {
            get
            {
                // A drive sums the used space of its non-ignored children, and a child with
                // unknown used space adds 0, so a drive never returns null here while Children is
                // set.
                if (IsDrive && Children != null)
                {
                    ulong totalUsedSpace = 0uL;
                    {
                        foreach (var partition in Children.Where(p => !p.IsRegionAlwaysToIgnore))
                        {
                            totalUsedSpace += partition.UsedSpaceSize ?? 0;
                        }
                        return totalUsedSpace;
                    }
                }
                // Guards the ulong subtraction below: a Free of 600 on a Size of 500 would wrap
                // around instead of giving 0.
                if (Free != null && Size <= Free)
                {
                    return 0uL;
                }
                // Example: Size 500 and Free 200 give 300; unknown Free keeps the used space
                // unknown.
                return Free == null ? null : Size - Free;
            }
        }
        /// <summary>
        /// Is used to sort a partition depending on the Name or Disk/Volume label if it is a regular partition (for backup/restore)
        /// </summary>
        public string NameForSorting
        {
            get
            {
                if (!IsDrive)
                {
                    var myVolumeLabel = VolumeLabel;
                    // If ParentDisk is null, the ?. yields null and the concatenation returns just
                    // the label.
                    return ParentDisk?.Name + myVolumeLabel;
                }
                return Model;
            }
        }

        [XmlIgnore]
        public bool? Selected
        {
            get
            {
                // A drive without an explicit value reports the aggregate of its children; a
                // non-drive never returns null, because null reads as false.
                if (IsDrive)
                {
                    if (!_Selected.HasValue)
                    {
                        return AllChildrenSelected;
                    }
                    return _Selected;
                }
                return _Selected ?? false;
            }
            set
            {
                // Compares the stored value, not the derived one, so setting a drive to the
                // aggregate its children already show still stores it.
                if (_Selected == value)
                {
                    return;
                }
                if (IsDrive)
                {
                    // Setting null on a drive clears its explicit value and makes the getter fall
                    // back to the children's aggregate.
                    if (!value.HasValue)
                    {
                        _Selected = null;
                    }
                    else if (Children != null)
                    {
                        _Selected = value;
                        // Each child setter clears its ParentDisk's stored value, so if the
                        // children point back to this drive, it ends up reporting the aggregate of
                        // children that now all match value. With Children null, a non-null value
                        // is not stored at all.
                        foreach (var item in Children.Where(p => !p.IsRegionAlwaysToIgnore))
                        {
                            item.Selected = value;
                        }
                    }
                }
                else
                {
                    _Selected = value;
                    if (ParentDisk != null)
                    {
                        // Drops the parent's explicit value so the parent recomputes its state
                        // from all children on the next read.
                        ParentDisk._Selected = null;
                    }
                }
            }
        }
        private bool? AllChildrenSelected
        {
            get
            {
                if (IsDrive)
                {
                    if (Children != null && Children.Count != 0)
                    {
                        // Children without a value are skipped; the first value seen is the
                        // reference, and any disagreement returns null. Example: true, true, false
                        // gives null, and true, true gives true.
                        bool? result = null;
                        foreach (var child in Children.Where(p => !p.IsRegionAlwaysToIgnore))
                        {
                            if (!child.Selected.HasValue)
                            {
                                continue;
                            }
                            if (!result.HasValue)
                            {
                                result = child.Selected;
                            }
                            else if (result != child.Selected)
                            {
                                return null;
                            }
                        }
                        return result;
                    }
                    // A drive with null or empty Children counts as not selected.
                    return false;
                }
                return false;
            }
        }
        [XmlIgnore]
        public string LastImage { get; set; } = string.Empty;
        [XmlIgnore]
        public string CurrentAction { get; set; } = string.Empty;
        public DiskImagePartition()
        {
        }
        public bool ExcludeTargetVolume(string path)
        {
            // Reduces the path to its root and passes it through
            // FileOps.RemoveLastDirectorySeparator so it can be compared with this node's Name.
            var myPath = FileOps.RemoveLastDirectorySeparator(System.IO.Path.GetPathRoot(path));
            // Only a drive with exactly one child delegates to that child; any other drive
            // compares its own Name, and the loop runs at most once.
            if (IsDrive && Children?.Count == 1)
            {
                for (var i = 0; i < Children?.Count; i++)
                {
                    if (Children[i].ExcludeTargetVolume(path))
                    {
                        return true;
                    }

                }
                return false;
            }
            // The comparison is ordinal and ignores case.
            return string.Compare(Name, myPath, StringComparison.OrdinalIgnoreCase) == 0;
        }
        public UniqueID UniqueID
        {
            get
            {
                // The ID is computed once and cached, so later changes to the storage objects or
                // ParentDisk are not reflected.
                if (_UniqueID == null)
                {
                    string driveDeviceName = null;
					if (IsDrive)
					{
						driveDeviceName = StorageObjectDrive?.GetDriveDeviceName();
					}
					else if (IsVolume)
					{
						driveDeviceName = StorageObjectVolume?.GetVolumeDeviceName();
					}
					else if (StorageObjectRegion != null)
					{
						if (ParentDisk != null)
						{
							driveDeviceName = ParentDisk.StorageObjectDrive?.GetDriveDeviceName();
						}
						// A region is identified by its drive's device name plus its offset and
						// size. A null ParentDisk or drive name leaves the string starting with
						// the backslash.
						driveDeviceName = driveDeviceName + @"\" + StorageObjectRegion.GetOffset().ToString() + @"\" + StorageObjectRegion.GetSize().ToString();
					}
					// The name is passed as a single value, so the ID equals this string. If no
					// case above applied, the null name joins to an empty ID.
					_UniqueID = Backup.UniqueID.GetUniqueIdentifier(driveDeviceName);
                }
                return _UniqueID;
            }
        }
        #region StorageObjects
        [XmlIgnore]
        public Drive StorageObjectDrive { get; set; }
        [XmlIgnore]
        public Volume StorageObjectVolume { get; set; }
        [XmlIgnore]
        public Region StorageObjectRegion { get; set; }
        [XmlIgnore]
        public ImageDrive ImageDrive { get; set; }
        [XmlIgnore]
        public ImageVolume ImageVolume { get; set; }
        [XmlIgnore]
        public ImageRegion ImageRegion { get; set; }
        #endregion
        #region TargetConsideration
        /// <summary>
        /// Used to determine, if the backup volume, which was backed-up on a different drive is the likely source partition if that different drive was selected to restore from.
        /// </summary>
        /// <param name="backedUpVolume">The volume that was potentially backed-up onto a different drive</param>
        /// <returns>Returns true, if the volume is the "likely" source partition</returns>
        public bool IsVeryLikelyBackedUpVolume(DiskImagePartition backedUpVolume)
        {
            // A drive matches only when the attached drive reports the same size and model as the
            // backed-up entry.
            if (IsDrive && StorageObjectDrive != null)
            {
                if (StorageObjectDrive?.GetSize() == backedUpVolume.Size)
                {
                    return StorageObjectDrive?.GetModel() == backedUpVolume.Model;
                }
                return false;
            }
            if (IsSystemVolume && StorageObjectVolume != null)
            {
                // A system volume must also be reported as a system volume by its attached storage
                // object before its size and label are compared.
                if (StorageObjectVolume?.IsSystemVolume() == true)
                {
                    if (StorageObjectVolume?.GetSize() == backedUpVolume.Size)
                    {
                        return StorageObjectVolume?.GetLabel() == backedUpVolume.VolumeLabel;
                    }
                }
                return false;
            }
            if (IsRegularVolume && StorageObjectVolume != null)
            {
                if (StorageObjectVolume?.GetSize() == backedUpVolume.Size)
                {
                    return StorageObjectVolume?.GetLabel() == backedUpVolume.VolumeLabel;
                }
            }
            // Every other kind of node, or a node without the matching storage object, never
            // counts as the likely source.
            return false;
        }
        public bool IsDriveAndHasSystemVolume
        {
            get
            {
                if (IsDrive)
                {
                    // The == true turns a null Children into false.
                    return Children?.Any(p => p.IsSystemVolume) == true;
                }
                return false;
            }
        }
        public bool IsOpticalDrive
        {
            get
            {
                if (IsDrive)
                {
                    return Children?.Any(p => p.IsCDFSVolume || p.IsUDFVolume) == true;
                }
                return false;
            }
        }
        public bool IsOpticalVolume
        {
            get
            {
                return IsVolume && (IsCDFSVolume || IsUDFVolume);
            }
        }
        public bool IsOptical
        {
            get
            {
                return IsOpticalDrive || IsOpticalVolume;
            }
        }
        /// <summary>
        /// Used to determine if this partition fits into the target partition...
        /// This method is used for Volume Restore Processes, that are trying to identify the same volume on a different drive for Restore...
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public bool IsTargetFitting(DiskImagePartition target)
        {
            // Drive restore: connected volumes can't be backed-up so no further considerations are need
            if (IsDrive && target.IsDrive)
            {
                // Drive-to-drive fitting compares only full sizes, with no margin.
                var drive_check = Size <= target.Size;
                MelsaRa.Shared.Lib.Base.Logging.Internals.Log?.Debug($"IsTargetFitting: Drive->Drive: Source={VolumeLabel ?? Model} ({FormatSize(Size)}) -> Target={target.VolumeLabel ?? target.Model} ({FormatSize(target.Size)}): {drive_check}");
                return drive_check;
            }

            // Type mismatch: can't fit drive into volume or vice versa
            if (IsDrive != target.IsDrive)
            {
                MelsaRa.Shared.Lib.Base.Logging.Internals.Log?.Debug($"IsTargetFitting: Type mismatch: Source IsDrive={IsDrive} ({VolumeLabel ?? Model}), Target IsDrive={target.IsDrive} ({target.VolumeLabel ?? target.Model}): false");
                return false;
            }

            // Volume-to-volume restore.
            // When restoring from an image, use UsedSpaceSize (actual backed-up data) instead of Size (full partition size).
            ulong requiredSize;
            // Used space up to 500,000,000,000 bytes is scaled by the margin. Larger or unknown
            // used space falls back to the full partition size.
            if (IsResidingInImage && UsedSpaceSize.HasValue && UsedSpaceSize.Value <= 500_000_000_000ul)
            {
                // Apply a 10% safety margin
                requiredSize = (ulong)Math.Ceiling(UsedSpaceSize.Value * PartitionRestoreSafetyMarginFactor);
                MelsaRa.Shared.Lib.Base.Logging.Internals.Log?.Debug($"IsTargetFitting: Image restore: Source={VolumeLabel} used={FormatSize(UsedSpaceSize.Value)}, required (with 10% margin)={FormatSize(requiredSize)}");
            }
            else if (IsResidingInImage && ImageVolume != null)
            {
                requiredSize = Size;
                MelsaRa.Shared.Lib.Base.Logging.Internals.Log?.Debug($"IsTargetFitting: Image restore (full-size for drivepath destination): Source={VolumeLabel}, required={FormatSize(requiredSize)}");
            }
            else
            {
                requiredSize = Size;
                MelsaRa.Shared.Lib.Base.Logging.Internals.Log?.Debug($"IsTargetFitting: Full size restore: Source={VolumeLabel}, IsResidingInImage={IsResidingInImage}, UsedSpaceSize.HasValue={UsedSpaceSize.HasValue}, required={FormatSize(requiredSize)}");
            }

            var result = requiredSize <= target.Size;
            MelsaRa.Shared.Lib.Base.Logging.Internals.Log?.Debug($"IsTargetFitting: Partition->Partition: Source={VolumeLabel} (required={FormatSize(requiredSize)}) -> Target={target.VolumeLabel ?? target.Model} (size={FormatSize(target.Size)}): {result}");
            return result;
        }

        /// <summary>
        /// Uses binary multiples under GB and MB labels, so 1,610,612,736 bytes print as "1.50 GB",
        /// and values below 1,048,576 print as plain bytes.
        /// </summary>
        private static string FormatSize(ulong bytes)
        {
            if (bytes >= 1_073_741_824)
                return $"{bytes / 1_073_741_824.0:F2} GB";
            if (bytes >= 1_048_576)
                return $"{bytes / 1_048_576.0:F2} MB";
            return $"{bytes} bytes";
        }
        #endregion
        #region StudioConsideration
        /// <summary>
        /// Identity rests on the cached UniqueID property of both nodes.
        /// </summary>
        public bool IsEqual(object obj)
        {
            if (obj is DiskImagePartition other)
            {
                return UniqueID == other.UniqueID;
            }
            return false;
        }
        /// <summary>
        /// Decimal keeps the 10% scaling exact before rounding up in IsTargetFitting.
        /// </summary>
        private const decimal PartitionRestoreSafetyMarginFactor = 1.10m;
        #endregion
    }
}
