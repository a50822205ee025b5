using System;
using MelsaRa.DiskImage.EAL.Lib;
using MelsaRa.DiskImage.Shared.Configuration;

namespace MelsaRa.DiskImage.Shared.Logic.Backup
{
    public class DiskImageBase
    {
        public long DiskIndex { get; set; }
        public string Name { get; set; } = string.Empty;
        public string Path { get; set; } = string.Empty;
        public ulong Size { get; set; }
        public string VolumeLabel { get; set; } = string.Empty;
        public string Model { get; set; } = string.Empty;
        /// <summary>
        /// Returns the correct partition offset or 0, if the offset is unknown
        /// </summary>
        public ulong Offset
        {
            get
            {
                // The region offset wins over the volume offset when both are set; 0 is ambiguous
                // with a real offset at the start of the disk.
                return RegionOffset ?? VolumeOffset ?? 0;
            }
        }
        public bool IsDrive { get; set; }
        public bool IsExternal { get; set; }
        public bool HasVolumeLetter
        {
            get
            {
                return !string.IsNullOrEmpty(Name);
            }
        }
        public bool HasFileSystem
        {
            get
            {
                // A RAW file system counts as no file system, so raw volumes never satisfy
                // HasFileSystem.
                return FileSystem.HasValue && !IsRawVolume;
            }
        }
        public bool IsEFISystemPartition
        {
            get
            {
                // Workaround: Windows does not handle the formatted label of the EFI System Partition correctly. Instead it will display the file system type if the label EFI System is read, so use the "SYSTEM" string here...
                return FileSystem == DiskImageEAL.FileSystemType.FAT32 &&
                       string.Equals(VolumeLabel, "SYSTEM", StringComparison.InvariantCultureIgnoreCase);
            }
        }
        public bool IsRecoveryPartition
        {
            get
            {
                // Volumes with a FileSystem on disk image: Were already recognized and the Recovery Partition will need to be filled later-on based on the External Recovery Partition or after all disks are recognized and the correct Recovery Partition is processed
                if (IsDrive || !HasFileSystem)
                {
                    return false;
                }
                // The volume has no volume letter assigned
                if (HasVolumeLetter)
                {
                    return false;
                }
                // Instead of checking the correct volume label for a Recovery Partition, we will check the file system type FAT32 or NTFS, because the internal Recovery Volume and the disk image Recovery Volume typically meets those restrictions.
                if (FileSystem != DiskImageEAL.FileSystemType.FAT32 &&
                    FileSystem != DiskImageEAL.FileSystemType.NTFS)
                {
                    return false;
                }
                // Early-reject volumes outside the documented recovery-partition size range (300 MiB .. 20 GiB).
                const ulong minSize = 300ul * 1024ul * 1024ul;          // 300 MiB
                const ulong maxSize = 20ul * 1024ul * 1024ul * 1024ul;  // 20 GiB
                // Example: a 250 MiB volume is rejected, while 300 MiB up to exactly 20 GiB
                // passes.
                if (Size < minSize || Size > maxSize)
                {
                    return false;
                }
                // With no label, any unlettered FAT32 or NTFS volume inside the size range counts
                // as recovery.
                var myVolumeLabel = VolumeLabel ?? string.Empty;
                if (string.IsNullOrEmpty(myVolumeLabel))
                {
                    return true;
                }
                else
                {
                    return RecoveryPartitionLabels.IsRecoveryPartitionLabel(myVolumeLabel, false);
                }
            }
        }
        public bool IsRegularVolume
        {
            get
            {
                // Regular means a formatted non-drive volume that is neither flagged as system nor
                // the EFI partition.
                return !IsDrive && HasFileSystem && !IsSystemVolume && !IsEFISystemPartition;
            }
        }
        /// <summary>
        /// A raw volume are all the other non recognized and empty volumes with a visible/available space (Free!=null) that are candidates for overlapping backups
        /// </summary>
        public bool IsRawVolume
        {
            get
            {
                return FileSystem == DiskImageEAL.FileSystemType.RAW;
            }
        }
        public bool IsSystemVolume { get; set; }
        public bool IsWindowsVolume
        {
            get
            {
                // Prefix match of the volume name against the system directory, e.g. a name of
                // "C:" matches "C:\Windows\system32".
                return IsRegularVolume && HasVolumeLetter && Environment.SystemDirectory.StartsWith(Name, StringComparison.InvariantCultureIgnoreCase);
            }
        }
        public bool IsCDFSVolume
        {
            get
            {
                return FileSystem == DiskImageEAL.FileSystemType.CDFS;
            }
        }
        public bool IsUDFVolume
        {
            get
            {
                return FileSystem == DiskImageEAL.FileSystemType.UDF;
            }
        }
        public bool IsRAMDISK
        {
            get
            {
                return Model != null && Model.Contains("RAMDISK", StringComparison.InvariantCultureIgnoreCase);
            }
        }
        public bool IsMounted { get; set; }
        public bool IsUSBDrive { get; set; }
        public bool IsEmptyRegion { get; set; }
        public Region.RegionFlags RegionFlags { get; set; }
        public ulong? RegionOffset { get; set; }
        public ulong? VolumeOffset { get; set; }
        public bool IsVolume
        {
            get
            {
                // Raw volumes count as volumes here even though they have no file system, so they
                // are not empty space.
                return IsRegularVolume || IsSystemVolume || IsEFISystemPartition || IsRawVolume;
            }
        }
        public bool IsRegionOnly
        {
            get
            {
                return IsEmptySpace;
            }
        }
        public bool IsEmptySpace
        {
            get
            {
                // Everything that is neither a drive nor any kind of volume is treated as an
                // unformatted region.
                return !IsDrive && !IsVolume;
            }
        }
        public bool IsRegionAlwaysToIgnore
        {
            get
            {
                // Reserved, MSR and SB Partitions are excluded from being backed-up and selectable, because they typically do not provide the option to restore in place (e.g. and appropriate UI which is empty and contains no data or properties to be restored)
                return RegionFlags == Region.RegionFlags.Unknown || RegionFlags.HasFlag(Region.RegionFlags.SONYBlock) || RegionFlags.HasFlag(Region.RegionFlags.MicrosoftReserved);
            }
        }
        public bool IsRegionWithFileSystem
        {
            get
            {
                // The Microsoft basic data partition is only considerer as a volume, if we CAN recognize it. Otherwise it will appear as a region only in the backup screen.
                return RegionFlags.HasFlag(Region.RegionFlags.BASICDATAPARTITION) || RegionFlags.HasFlag(Region.RegionFlags.MicrosoftRecovery) || RegionFlags.HasFlag(Region.RegionFlags.MicrosoftLDMMetadata);
            }
        }
        public bool IsRegionHidden
        {
            get
            {
                if (IsDrive)
                {
                    return false;
                }
                // With empty regions disallowed, ignored regions and recognizable-type regions
                // without a file system are hidden; a formatted recognizable region is hidden only
                // when its free space is unknown.
                if (!SharedConfig.AreEmptyRegionsAllowed)
                {
                    if (!IsRegionAlwaysToIgnore && (!IsRegionWithFileSystem || HasFileSystem))
                    {
                        return IsRegionWithFileSystem && !Free.HasValue;
                    }
                    return true;
                }
                // With empty regions allowed, only the always-ignored regions stay hidden.
                return IsRegionAlwaysToIgnore;
            }
        }
        public bool IsInImageContained { get; set; }
        public bool IsResidingInImage { get; set; }
        /// <summary>
        /// Is used to identify already processed volumes
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool IsSame(DiskImageBase other)
        {
            // Identity is by device path only; other properties may differ.
            return Path == other.Path;
        }
        public ulong? Free { get; set; }
        public DiskImageEAL.FileSystemType? FileSystem { get; set; }
        public int EmptySpaceIndex { get; set; }
    }
}
