using MelsaRa.Shared.Lib.Base.FileEx;
using System;
using System.IO;

namespace MelsaRa.DiskStat.FileSystem
{
    /// <summary>
    /// One file or folder inside a disk image volume. IsDirectory depends only on the Directory
    /// flag in FileAttributes.
    /// </summary>
    public class DiskImageFile
    {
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
        /// For example, parent "D:\Docs" and name "a.txt" give "D:\Docs\a.txt". A rooted Name
        /// replaces the parent.
        /// </summary>
        public string FullPath => Path.Combine(ParentFolderFullname, Name);

        /// <summary>
        /// Empty when the parent folder is relative.
        /// </summary>
        public string RootPath => System.IO.Path.GetPathRoot(FullPath);

        /// <summary>
        /// Gets the logical disk volume.
        /// </summary>
        /// <value>
        /// The logical disk volume.
        /// </value>
        public string LogicalDiskVolume => RootPath.RemoveLastDirectorySeparator();

        public long Size { get; set; }

        /// <summary>
        /// Allocated size. It can be above Size when rounded up to whole clusters, or below it for
        /// compressed or sparse data.
        /// </summary>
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
        #endregion 

        #region DiskFileS Custom Properties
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
