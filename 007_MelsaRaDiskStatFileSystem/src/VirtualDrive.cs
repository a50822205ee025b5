/*
 * Plain data holder describing a drive or volume as recorded in an analysis database, with
 * network, label and storage details set by the code that loads it.
 */
using System;
using System.IO;
using MelsaRa.Shared.Lib.Base.FileEx;

namespace MelsaRa.DiskStat.FileSystem;

public class VirtualDrive
{
    public DriveType DriveType { get; set; }
        
    public bool IsReady { get; set; }

    public long TotalSize { get; set; }

    public long AvailableFreeSpace { get; set; }

    /// <summary>
    /// Derived on each read: a total of 500 with 120 free gives 380 used.
    /// </summary>
    public long UsedSpace => TotalSize - AvailableFreeSpace;

    public bool IsFixed => DriveType == DriveType.Fixed && !IsRemovable;

    public bool IsNetwork => DriveType == DriveType.Network;

    public bool IsRemovable => DriveType == DriveType.Removable;

    public string LogicalDiskVolume => FileOps.RemoveLastDirectorySeparator(Path.GetPathRoot(Name));

    public DateTime? DateCreated { get; set; }

    public string Name { get; set; } = string.Empty;

    public string VolumeLabel { get; set; } = string.Empty;

    public string SerialNo { get; set; } = string.Empty;

    public string MachineName { get; set; } = string.Empty;

    public string NetworkShare { get; set; } = string.Empty;

    public string NetworkPath { get; set; } = string.Empty;

    public string DatabasePath { get; set; } = string.Empty;
}
