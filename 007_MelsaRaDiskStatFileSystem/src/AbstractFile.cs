/*
 * Represents one file or folder as a node in the object tree, copying its name, times, sizes and
 * attributes from whichever source record the caller holds: a native file, a virtual file, a disk
 * image file or a disk backup file. Each source-specific constructor tags the node's AbstractType,
 * and that tag is what the Is... checks and RootVolume lookups on AbstractObject later rely on.
 * The flag properties only read bits of FileAttributes, so they are meaningful only after a
 * constructor with a non-null record has filled it.
 */
using MelsaRa.DiskImage.EAL.Lib;
using MelsaRa.Shared.Lib.Base.FileEx;
using System;

namespace MelsaRa.DiskStat.FileSystem
{
    // https://learn.microsoft.com/en-us/windows/win32/api/winbase/ns-winbase-by_handle_file_information
    // https://learn.microsoft.com/en-us/windows/win32/fileio/file-attribute-constants

    public class AbstractFile : AbstractObject
    {
        /// <summary>
        /// Times, sizes and attributes stay at their defaults (DateTime.MinValue, 0, no flags)
        /// unless a source-specific constructor receives a non-null record.
        /// </summary>
        public DateTime CreationTime { get; set; }
        public DateTime LastWriteTime { get; set; }
        public Int64 Size { get; set; }
        public Int64 SizeOnDisk { get; set; }
        public System.IO.FileAttributes FileAttributes { get; set; }

        // https://learn.microsoft.com/en-us/windows/win32/api/winbase/ns-winbase-by_handle_file_information?redirectedfrom=MSDN
        private enum Attribute
        {
            /// <summary>
            /// Bit values tested with a raw mask because System.IO.FileAttributes has no named
            /// member for them that HasFlag could take.
            /// </summary>
            FILE_ATTRIBUTE_RECALL_ON_OPEN = 0x00040000,
            FILE_ATTRIBUTE_UNPINNED = 0x00100000,
            FILE_ATTRIBUTE_PINNED = 0x00080000,
            FILE_ATTRIBUTE_RECALL_ON_DATA_ACCESS = 0x00400000
        }

        /// <summary>
        /// Each flag tests one bit of FileAttributes. With the default value every one of them is
        /// false, as it is for a node built with the two-argument constructor.
        /// </summary>
        public bool IsDirectory => FileAttributes.HasFlag(System.IO.FileAttributes.Directory);
        public bool IsReparsePoint => FileAttributes.HasFlag(System.IO.FileAttributes.ReparsePoint);
        public bool IsEncrypted => FileAttributes.HasFlag(System.IO.FileAttributes.Encrypted);
        public bool IsCompressed => FileAttributes.HasFlag(System.IO.FileAttributes.Compressed);
        public bool IsSparseFile => FileAttributes.HasFlag(System.IO.FileAttributes.SparseFile);
        /// <summary>
        /// Uses an integer mask instead of HasFlag because the bit comes from the private enum. For
        /// example, attributes 0x00400020 AND 0x00400000 gives 0x00400000, which is greater than 0,
        /// so the result is true.
        /// </summary>
        public bool IsAvailableOnlineOnly => (((int)FileAttributes & (int)Attribute.FILE_ATTRIBUTE_RECALL_ON_DATA_ACCESS) > 0);
        public bool IsHidden => FileAttributes.HasFlag(System.IO.FileAttributes.Hidden);

        // Constructor
        public AbstractFile(AbstractObjectType abstractObjectType, AbstractObject parent) :
            base(abstractObjectType, parent)
        { }

        /// <summary>
        /// The node is tagged Native before the null check. A null nativeFile therefore still
        /// yields a Native node, with default metadata and the empty Name inherited from
        /// AbstractObject.
        /// </summary>
        public AbstractFile(AbstractObjectType abstractObjectType, AbstractObject parent, NativeFile nativeFile) :
            base(abstractObjectType, parent)
        {
            this.AbstractType = AbstractType.Native;
            if (nativeFile != null)
            {
                Name = nativeFile.Name;
                LastWriteTime = nativeFile.LastWriteTime;
                CreationTime = nativeFile.CreationTime;
                FileAttributes = nativeFile.FileAttributes;
                Size = nativeFile.Size;
                SizeOnDisk = nativeFile.SizeOnDisk;
            }
        }

        /// <summary>
        /// Tagged Virtual. It copies the same six fields as the native constructor and leaves
        /// ObjectID at -1.
        /// </summary>
        public AbstractFile(AbstractObjectType abstractObjectType, AbstractObject parent, VirtualFile virtualFile) :
            base(abstractObjectType, parent)
        {
            this.AbstractType = AbstractType.Virtual;
            if (virtualFile != null)
            {
                Name = virtualFile.Name;
                LastWriteTime = virtualFile.LastWriteTime;
                CreationTime = virtualFile.CreationTime;
                FileAttributes = virtualFile.FileAttributes;
                Size = virtualFile.Size;
                SizeOnDisk = virtualFile.SizeOnDisk;
            }
        }

        /// <summary>
        /// Unlike the native and virtual constructors, this one and the backup constructor also
        /// copy ObjectID. Those nodes therefore carry the source record's identifier instead of the
        /// default -1.
        /// </summary>
        public AbstractFile(AbstractObjectType abstractObjectType, AbstractObject parent, DiskImageFile diskImageFile) :
            base(abstractObjectType, parent)
        {
            this.AbstractType = AbstractType.ImageDrive;
            if (diskImageFile != null)
            {
                Name = diskImageFile.Name;
                LastWriteTime = diskImageFile.LastWriteTime;
                CreationTime = diskImageFile.CreationTime;
                FileAttributes = diskImageFile.FileAttributes;
                Size = diskImageFile.Size;
                SizeOnDisk = diskImageFile.SizeOnDisk;
                this.ObjectID = diskImageFile.ObjectID;
            }
        }

        /// <summary>
        /// Same copy as the disk image constructor, including ObjectID, but tagged BackupDrive.
        /// </summary>
        public AbstractFile(AbstractObjectType abstractObjectType, AbstractObject parent, DiskBackupFile diskBackupFile) :
            base(abstractObjectType, parent)
        {
            this.AbstractType = AbstractType.BackupDrive;
            if (diskBackupFile != null)
            {
                Name = diskBackupFile.Name;
                LastWriteTime = diskBackupFile.LastWriteTime;
                CreationTime = diskBackupFile.CreationTime;
                FileAttributes = diskBackupFile.FileAttributes;
                Size = diskBackupFile.Size;
                SizeOnDisk = diskBackupFile.SizeOnDisk;
                this.ObjectID = diskBackupFile.ObjectID;
            }
        }
    }
}
