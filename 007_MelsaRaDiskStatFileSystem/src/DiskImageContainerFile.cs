using MelsaRa.DiskImage.EAL.Lib;
using MelsaRa.Shared.Lib.Base.FileEx;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;

namespace MelsaRa.DiskStat.FileSystem
{
    /// <summary>
    /// Represents a Diskstat Image container file
    /// </summary>
    public class DiskImageContainerFile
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

        /// <summary>
        /// Null when the file system type is not known.
        /// </summary>
        public DiskImageEAL.FileSystemType ? FileSystem { get; set; } = null;

        /// <summary>
        /// Null means no exclusion list is available, which is distinct from an empty list.
        /// </summary>
        public List<string> ? ExclusionList { get; set; }
          
        #region DiskImageDrive Custom Properties

        /// <summary>
        /// Name, label and the other text fields default to empty strings, never null, unless a
        /// caller assigns null.
        /// </summary>
        public string Name { get; set; } = string.Empty;

        public string VolumeLabel { get; set; } = string.Empty; 

        public string SerialNo { get; set; } = string.Empty;

        /// <summary>
        /// These are stored values only. Nothing here looks them up from the machine or the
        /// network.
        /// </summary>
        public string MachineName { get; set; } = string.Empty;

        public string NetworkShare { get; set; } = string.Empty;

        public string NetworkPath { get; set; } = string.Empty;

        /// <summary>
        /// Path of the image file this volume was read from.
        /// </summary>
        public string ImageFilePath { get; set; } = string.Empty;

        /// <summary>
        /// Null until assigned. Any code walking the volume has to treat null as nothing to read.
        /// </summary>
        public DiskImageFileSystem VolumeFilesystem { get; set; } = null;

        #endregion

    }
}
