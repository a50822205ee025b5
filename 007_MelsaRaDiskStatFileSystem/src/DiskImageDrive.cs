using MelsaRa.DiskImage.EAL.Lib;
using MelsaRa.Shared.Lib.Base.FileEx;
using System;
using System.Collections.Generic;
using System.IO;

namespace MelsaRa.DiskStat.FileSystem
{
    /// <summary>
    /// One volume found inside a disk image file, with the same common properties as NativeDrive.
    /// LoadOneImage fills every entry as a ready fixed drive, so IsFixed is true for those entries.
    /// UsedSpace is TotalSize minus AvailableFreeSpace: 256 GB minus 56 GB free gives 200 GB.
    /// </summary>
    public class DiskImageDrive
    {
        #region DiskDrive Common Properties       
        /// <summary>
        /// Gets or sets the type of the drive.
        /// </summary>
        /// <value>
        /// The type of the drive.
        /// </value>
        public DriveType DriveType { get; set; }
        //======================================================================

        /// <summary>
        /// Gets or sets a value indicating whether this instance is ready.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is ready; otherwise, <c>false</c>.
        /// </value>
        public bool IsReady { get; set; }
        //======================================================================

        /// <summary>
        /// Gets or sets the total size.
        /// </summary>
        /// <value>
        /// The total size.
        /// </value>
        public long TotalSize { get; set; }
        //======================================================================

        /// <summary>
        /// Gets or sets the available free space.
        /// </summary>
        /// <value>
        /// The available free space.
        /// </value>
        public long AvailableFreeSpace { get; set; }
        //======================================================================

        /// <summary>
        /// Gets the size of the used space.
        /// </summary>
        /// <value>
        /// The size of the used space.
        /// </value>
        public long UsedSpace => TotalSize - AvailableFreeSpace;
        //======================================================================

        /// <summary>
        /// Gets a value indicating whether this instance is a fixed (internal) hard disk.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is fixed; otherwise, <c>false</c>.
        /// </value>
        public bool IsFixed => DriveType == DriveType.Fixed && !IsRemovable;
        //======================================================================

        /// <summary>
        /// Gets a value indicating whether this instance is a network drive.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is network; otherwise, <c>false</c>.
        /// </value>
        public bool IsNetwork => DriveType == DriveType.Network;
        //======================================================================

        public bool IsRemovable => DriveType == DriveType.Removable;
        //======================================================================

        /// <summary>
        /// Gets the logical disk volume.
        /// </summary>
        /// <value>
        /// The logical disk volume.
        /// </value>
        public string LogicalDiskVolume => System.IO.Path.GetPathRoot(Name).RemoveLastDirectorySeparator(); 
        //======================================================================

        public DateTime? DateCreated { get; set; } = null;

        /// <summary>
        /// LoadOneImage fills it from the volume. It stays null for instances built elsewhere.
        /// </summary>
        public DiskImageEAL.FileSystemType? FileSystem { get; set; } = null;
         
        /// <summary>
        /// All volumes from one image share the same list instance, so changing it affects every
        /// volume of that file. Null when the exclusions could not be read.
        /// </summary>
        public List<string>? ExclusionList { get; set; }
        //======================================================================
        #endregion 

        #region DiskImageDrives Custom Properties
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the name of the volume label.
        /// </summary>
        /// <value>
        /// The name of the volume label.
        /// </value>
        public string VolumeLabel { get; set; } = string.Empty; 

        /// <summary>
        /// Gets or sets the serial no.
        /// </summary>
        /// <value>
        /// The serial no.
        /// </value>
        public string SerialNo { get; set; } = string.Empty;

        /// <summary>
        /// LoadOneImage sets it to the computer that created the image, not the current machine as
        /// NativeDrive does.
        /// </summary>
        public string MachineName { get; set; } = string.Empty;

        /// <summary>
        /// Stored only. LoadOneImage does not fill these for image volumes.
        /// </summary>
        public string NetworkShare { get; set; } = string.Empty;

        public string NetworkPath { get; set; } = string.Empty;
         
        /// <summary>
        /// The image file the volume was read from, as given to LoadOneImage.
        /// </summary>
        public string ImageFilePath { get; set; } = string.Empty;

        /// <summary>
        /// Entries from LoadOneImage always hold a non-null file system, because volumes without
        /// one are skipped.
        /// </summary>
        public DiskImageFileSystem VolumeFilesystem { get; set; } = null;

        #endregion

    }
}
