/*
 * Base node of a tree of grouping nodes, volumes, folders and files, linked upward through Parent.
 * Paths and the owning volume are not stored; they are derived on every access by walking that
 * chain. Changing a Parent or Name therefore changes them for all descendants. AbstractType
 * records where a node's data comes from, while AbstractObjectType records its role in the tree.
 */
using MelsaRa.Shared.Lib.Base.FileEx;
using System;
using System.IO;

namespace MelsaRa.DiskStat.FileSystem
{
    public abstract class AbstractObject
    {
        public AbstractObject? Parent { get; set; }

        public Boolean IsVirtual => this.AbstractType == AbstractType.Virtual;
        public Boolean IsImageDriveOrContainer => ((this.AbstractType == AbstractType.ImageDrive) || (this.AbstractType == AbstractType.ImageContainer));
        public Boolean IsBackupDriveOrContainer => ((this.AbstractType == AbstractType.BackupDrive) || (this.AbstractType == AbstractType.BackupContainer));
        public Boolean IsDiskImageContainer => ((this.AbstractType == AbstractType.ImageContainer) || (this.AbstractType == AbstractType.BackupContainer));

        public String ParentPath => this.Parent?.FullPath;
        /// <summary>
        /// Root and sub-root nodes are left out of paths. Trace: a volume named C:\ with no parent
        /// gives C:\, a folder Docs under it gives C:\Docs, and a file a.txt under that gives
        /// C:\Docs\a.txt. A node whose parent is a sub-root returns just its own Name.
        /// </summary>
        public String FullPath => ((this.Parent != null) && !this.Parent.IsSubRoot && !this.Parent.IsRoot) ? Path.Combine(this.Parent.FullPath, this.Name) : this.Name;
        /// <summary>
        /// Null when FullPath is null; for C:\Docs, Path.GetPathRoot gives C:\. LogicalDiskVolume
        /// then passes that root through FileOps.RemoveLastDirectorySeparator.
        /// </summary>
        public String RootPath => FullPath == null ? null : Path.GetPathRoot(FullPath);
        public String LogicalDiskVolume => RootPath == null ? null : FileOps.RemoveLastDirectorySeparator(RootPath);
        /// <summary>
        /// Returns this node if it is a volume, otherwise the nearest volume ancestor, or null when
        /// there is none. The as cast also yields null if a Volume-typed node is not an
        /// AbstractVolume.
        /// </summary>
        public AbstractVolume RootVolume => (this.IsVolume ? this : this.Parent?.RootVolume) as AbstractVolume;

        public AbstractType AbstractType { get; set; } = AbstractType.Native;
        public AbstractObjectType AbstractObjectType { get; set; } = AbstractObjectType.None;
        public Boolean IsRoot => (this.AbstractObjectType == AbstractObjectType.Root);
        public Boolean IsFolder => (this.AbstractObjectType == AbstractObjectType.Folder);
        public Boolean IsFile => (this.AbstractObjectType == AbstractObjectType.File);
        public Boolean IsVolume => (this.AbstractObjectType == AbstractObjectType.Volume);
        public Boolean IsComputer => (this.AbstractObjectType == AbstractObjectType.Computer);
        public Boolean IsLocalDrives => (this.AbstractObjectType == AbstractObjectType.LocalDrives);
        public Boolean IsNetworkDrives => (this.AbstractObjectType == AbstractObjectType.NetworkDrives);
        public Boolean IsCloudRootFolder => (this.AbstractObjectType == AbstractObjectType.CloudRootFolder);
        public Boolean IsLoadedDrives => (this.AbstractObjectType == AbstractObjectType.LoadedAnalyses);
        public Boolean IsLoadedImages => (this.AbstractObjectType == AbstractObjectType.LoadedImages);
        /// <summary>
        /// These grouping types, together with Root, are the ones FullPath skips. CloudRootFolder
        /// is not among them.
        /// </summary>
        public Boolean IsSubRoot => (this.IsComputer || this.IsLocalDrives || this.IsNetworkDrives || this.IsLoadedDrives || this.IsLoadedImages);

        public String Name { get; set; } = String.Empty;
        /// <summary>
        /// -1 means no identifier was copied from a source record. Disk image and backup file nodes
        /// overwrite it.
        /// </summary>
        public Int64 ObjectID { get; set; } = -1;

        // Constructor
        public AbstractObject(AbstractObjectType abstractObjectType, AbstractObject? parent)
        {
            this.AbstractObjectType = abstractObjectType;
            this.Parent = parent;
        }
    }

}
