using MelsaRa.Shared.Lib.Base.FileEx;
using System;
using System.IO;

namespace MelsaRa.DiskStat.FileSystem
{
    /// <summary>
    /// Disk backup file
    /// </summary>
    public class DiskBackupFile
    {
        /// <summary>
        /// 1601-01-01 UTC is the zero point of Windows FILETIME. A timestamp equal to it comes from
        /// a zero FILETIME and is treated as no date.
        /// </summary>
        private static readonly DateTime FileTimeEpochUtc = new DateTime(1601, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        #region Common File Properties 

        /// <summary>
        /// Gets or sets the last write time.
        /// </summary>
        /// <value>
        /// The last write time.
        /// </value>
        public DateTime LastWriteTime { get; set; }

        /// <summary>
        /// Gets or sets the creation time.
        /// </summary>
        /// <value>
        /// The creation time.
        /// </value>
        public DateTime CreationTime { get; set; }
         
        /// <summary>
        /// For example, parent "C:\Data" and name "a.txt" give "C:\Data\a.txt". A rooted Name
        /// replaces the parent, and an empty Name gives the parent alone.
        /// </summary>
        public string FullPath => Path.Combine(ParentFolderFullname, Name);

        /// <summary>
        /// Empty when FullPath has no root, for example when the parent folder is relative.
        /// </summary>
        public string RootPath => System.IO.Path.GetPathRoot(FullPath);

        /// <summary>
        /// Gets the logical disk volume.
        /// </summary>
        /// <value>
        /// The logical disk volume.
        /// </value>
        public string LogicalDiskVolume => RootPath.RemoveLastDirectorySeparator();

        /// <summary>
        /// Logical length in bytes. It is kept apart from SizeOnDisk, which holds allocated space
        /// and can be larger or smaller.
        /// </summary>
        public long Size { get; set; }

        public long SizeOnDisk { get; set; }
        //======================================================================

        public FileAttributes FileAttributes { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is a directory.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is directory; otherwise, <c>false</c>.
        /// </value>
        public bool IsDirectory => FileAttributes.HasFlag(FileAttributes.Directory);

        /// <summary>
        /// Gets a value indicating whether the entry has usable timestamps.
        /// </summary>
        /// <value>
        ///   <c>true</c> if both timestamps are present and valid; otherwise, <c>false</c>.
        /// </value>
        public bool HasValidDates => !IsPlaceholder(LastWriteTime) && !IsPlaceholder(CreationTime);

        /// <summary>
        /// Both timestamps have to differ from the epoch for HasValidDates to be true.
        /// </summary>
        private bool IsPlaceholder(DateTime timestamp)
        {
            // Local and unspecified times are converted to UTC first, so a local time that maps to
            // the epoch also counts as a placeholder.
            DateTime normalized = timestamp.Kind == DateTimeKind.Utc ? timestamp : timestamp.ToUniversalTime();
            return normalized == FileTimeEpochUtc;
        }
        #endregion 

        #region DiskBackupFileS Custom Properties
        public string ParentFolderFullname { get; set; } = string.Empty;

        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the object identifier. File or folder
        /// </summary>
        /// <value>
        /// The object identifier.
        /// </value>
        public long ObjectID {  get; set; } = -1;
        #endregion

    }
}
