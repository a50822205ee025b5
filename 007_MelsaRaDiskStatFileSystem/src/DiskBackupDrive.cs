using MelsaRa.DiskImage.EAL.Lib;
using MelsaRa.Shared.Lib.Base.FileEx;
using System;
using System.IO;

namespace MelsaRa.DiskStat.FileSystem
{
    /// <summary>
    /// One volume found inside a backup file, with the same common properties as NativeDrive.
    /// ReadVolumeList fills every entry as a ready fixed drive, so IsFixed is true for those
    /// entries. UsedSpace is TotalSize minus AvailableFreeSpace: 500 GB total with 120 GB free
    /// gives 380 GB.
    /// </summary>
    public class DiskBackupDrive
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
        //======================================================================
        #endregion 

        #region DiskBackupDrives Custom Properties
         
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
        /// ReadVolumeList does not set it, so for backup volumes it stays empty.
        /// </summary>
        public string MachineName { get; set; } = string.Empty;

        /// <summary>
        /// These are stored values with no lookup behind them, unlike the lazy getters in
        /// NativeDrive. They stay empty unless a caller sets them.
        /// </summary>
        public string NetworkShare { get; set; } = string.Empty;

        public string NetworkPath { get; set; } = string.Empty;
         
        /// <summary>
        /// Path of the backup file the volume came from, as passed to LoadOneBackup.
        /// </summary>
        public string ImageFilePath { get; set; } = string.Empty;

        /// <summary>
        /// ReadVolumeList only builds entries after GetFileSystem returned non-null, so its entries
        /// always carry a file system. The null default applies only to instances made elsewhere.
        /// </summary>
        public DiskImageFileSystem VolumeFilesystem { get; set; } = null;

        #endregion



    }
}
