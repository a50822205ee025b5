/*
 * Turns the USB disk, partition and logical-disk tree from SystemUSBDrives into flat records, one
 * per logical disk, tagged with its disk number, file system, drive type and partition size.
 * GetDrives yields them lazily.
 */
using System.Collections.Generic;
using IO = System.IO;

namespace MelsaRa.BuildPE.Core;

public class DriveInfoEx
{
    public DriveInfoEx()
    {

    }

    public string DriveFormat
    {
        get; set;
    }

    /// <summary>
    /// As Windows reports the volume: USB sticks are Removable, USB hard disks Fixed.
    /// </summary>
    public IO.DriveType DriveType
    {
        get; set;
    }

    /// <summary>Number of the disk holding the volume, as diskpart counts them.</summary>
    public int DiskIndex
    {
        get; set;
    }

    public string Name
    {
        get; set;
    }

    public long TotalSize
    {
        get; set;
    }

    /// <summary>
    /// Being an iterator, the USB query runs only when enumeration starts, and runs again on each
    /// new enumeration; showAll goes to both the constructor and the query.
    /// </summary>
    public static IEnumerable<DriveInfoEx> GetDrives(bool showAll)
    {
        SystemUSBDrives usbDrives = new SystemUSBDrives(showAll, "");
        List<SystemUSBDrives.USBDriveInfo> listUSBDrives = usbDrives.GetUSBDrivesInfo(showAll);

        foreach (SystemUSBDrives.USBDriveInfo d in listUSBDrives)
        {
            foreach (SystemUSBDrives.USBDriveInfo.Partition p in d.Partitions)
            {
                foreach (SystemUSBDrives.USBDriveInfo.LogicalDisk l in p.LogicalDisks)
                {
                    DriveInfoEx driveInfo = new DriveInfoEx();
                    driveInfo.Name = l.LogicalDiskVolume;
                    driveInfo.DriveFormat = l.FileSystem;
                    driveInfo.DriveType = l.DriveType;
                    driveInfo.DiskIndex = d.Index;
                    // The size is the partition's, not the volume's: 1000 blocks of 512 bytes give
                    // 512000.
                    driveInfo.TotalSize = (long)(p.PartitionNumberOfBlocks * p.PartitionBlockSize);
                    yield return driveInfo;
                }
            }
        }
    }
    public override string ToString()
    {
        // Returns the volume name, which is null when unset.
        return Name;
    }
}
