using MelsaRa.DiskImage.EAL.Lib;
using MelsaRa.Shared.Lib.Base.FileEx;
using System;
using System.IO;
using System.Security;

namespace MelsaRa.DiskStat.FileSystem
{
    /// <summary>
    /// Represents a Diskstat Backup container file
    /// </summary>
    public class DiskBackupContainerFile 
    {
        //======================================================================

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
        //======================================================================


        #region DiskBackupDrive Custom Properties
         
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
        /// Text properties default to empty strings rather than null, so display and comparisons
        /// need no null test unless a caller assigns null.
        /// </summary>
        public string MachineName { get; set; } = string.Empty;

        /// <summary>
        /// Plain stored values. Nothing here queries the network for them on first read, as
        /// NativeDrive does.
        /// </summary>
        public string NetworkShare { get; set; } = string.Empty;

        public string NetworkPath { get; set; } = string.Empty;

        /// <summary>
        /// Full path of the container file the volume was read from, so the volume can be traced
        /// back to its file.
        /// </summary>
        public string ImageFilePath { get; set; } = string.Empty;

        /// <summary>
        /// Null until assigned. Any code walking the volume has to treat null as nothing to read.
        /// </summary>
        public DiskImageFileSystem VolumeFilesystem { get; set; } = null;

        #endregion

    }
}
