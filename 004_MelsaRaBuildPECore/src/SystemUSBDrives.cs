/*
 * Lists physical disks through WMI, walking from each Win32_DiskDrive to its related partitions
 * and from each partition to its logical disks. The results are copied into a plain tree of
 * USBDriveInfo, Partition and LogicalDisk objects. The constructor settings choose which disks and
 * volumes are read, and the withEmptyDisks argument decides whether disks left without volumes are
 * kept.
 */
using System.Management;
using IO = System.IO;

namespace MelsaRa.BuildPE.Core;

/// <summary>
/// The disks of the machine (USB ones, or all), with their partitions and volumes, read by WMI.
/// </summary>
public class SystemUSBDrives
{
    private readonly bool allInterfaces;
    private readonly string driveLetter;

    /// <param name="allInterfaces">Also disks not connected by USB.</param>
    /// <param name="driveLetter">Only volumes with this letter; empty for all.</param>
    public SystemUSBDrives(bool allInterfaces, string driveLetter)
    {
        this.allInterfaces = allInterfaces;
        this.driveLetter = driveLetter;
    }

    /// <param name="withEmptyDisks">Also disks that hold no volume.</param>
    public List<USBDriveInfo> GetUSBDrivesInfo(bool withEmptyDisks)
    {
        var drives = new List<USBDriveInfo>();
        // Without allInterfaces, the WQL filter keeps only disks whose InterfaceType is 'USB'.
        string query = "SELECT * FROM Win32_DiskDrive" + (allInterfaces ? "" : " WHERE InterfaceType='USB'");
        using var searcher = new ManagementObjectSearcher(query);
        foreach (ManagementObject disk in searcher.Get())
        {
            var drive = new USBDriveInfo { Index = Convert.ToInt32(disk["Index"]) };
            foreach (ManagementObject part in disk.GetRelated("Win32_DiskPartition"))
            {
                var partition = new USBDriveInfo.Partition
                {
                    PartitionNumberOfBlocks = Convert.ToUInt64(part["NumberOfBlocks"]),
                    PartitionBlockSize = Convert.ToUInt64(part["BlockSize"]),
                };
                foreach (ManagementObject volume in part.GetRelated("Win32_LogicalDisk"))
                {
                    // WMI gives names like "E:". Adding the backslash makes a root path "E:\", so
                    // a filter of "E", "E:" or "E:\" matches by case-insensitive prefix.
                    string name = volume["Name"] + @"\";
                    if (driveLetter.Length > 0 && !name.StartsWith(driveLetter, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    // WMI's numeric DriveType codes use the same values as System.IO.DriveType (2
                    // removable, 3 fixed, 5 CD), so the cast keeps their meaning.
                    partition.LogicalDisks.Add(new USBDriveInfo.LogicalDisk
                    {
                        LogicalDiskVolume = name,
                        FileSystem = volume["FileSystem"] as string,
                        DriveType = (IO.DriveType)Convert.ToInt32(volume["DriveType"]),
                    });
                }
                // Partitions are added even when the letter filter removed all their volumes, so a
                // kept disk still lists every partition.
                drive.Partitions.Add(partition);
            }
            // With a letter filter and withEmptyDisks false, only the disk that holds that volume
            // is returned.
            if (withEmptyDisks || drive.Partitions.Any(p => p.LogicalDisks.Count > 0))
            {
                drives.Add(drive);
            }
        }
        return drives;
    }

    public class USBDriveInfo
    {
        /// <summary>Disk number, as diskpart counts them.</summary>
        public int Index { get; init; }

        public List<Partition> Partitions { get; } = new();

        public class Partition
        {
            /// <summary>
            /// Multiplied by PartitionBlockSize, this gives the size in bytes, e.g. 2,000,000
            /// blocks × 512 = 1,024,000,000.
            /// </summary>
            public ulong PartitionNumberOfBlocks { get; init; }

            public ulong PartitionBlockSize { get; init; }

            public List<LogicalDisk> LogicalDisks { get; } = new();
        }

        public class LogicalDisk
        {
            /// <summary>Root of the volume, e.g. "E:\".</summary>
            public string LogicalDiskVolume { get; init; } = string.Empty;

            public string? FileSystem { get; init; }

            public IO.DriveType DriveType { get; init; }
        }
    }
}
