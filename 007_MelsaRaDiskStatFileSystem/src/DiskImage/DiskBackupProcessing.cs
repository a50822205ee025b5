/*
 * Lists one level of a backup file tree through native DiskImageEAL calls and turns each native
 * FILESYSTEM_ENTRY into a DiskBackupFile. ReadFolder with -1 reads the tree's root entry and then
 * walks the root's sibling chain; any other ID reads that object's first child and walks the chain
 * from it. Entries are pushed onto a Stack, so popping returns them in reverse of the order they
 * were found. Entries whose dates fail conversion or whose HasValidDates is false are skipped, but
 * the walk continues past them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace MelsaRa.DiskStat.FileSystem.DiskImage
{
    class DiskBackupProcessing
    {
        /// <summary>
        /// ReadFolder returns an empty stack when this holder or its fileSystem pointer is null or
        /// zero.
        /// </summary>
        MelsaRa.DiskImage.EAL.Lib.DiskImageFileSystem VolumeFilesystem { get; set; } = null;

        public DiskBackupProcessing(MelsaRa.DiskImage.EAL.Lib.DiskImageFileSystem volumeFileSystem)
        {
            VolumeFilesystem = volumeFileSystem;
        }

        /// <summary>
        /// A parentObjectID of -1 selects the root level; each call returns a new stack.
        /// </summary>
        public Stack<DiskBackupFile> ReadFolder(long parentObjectID)
        {
            Stack<DiskBackupFile> fileTree = new Stack<DiskBackupFile>();

            if (VolumeFilesystem == null) return fileTree;
            if (VolumeFilesystem.fileSystem == IntPtr.Zero) return fileTree;

            if (parentObjectID == -1)
            {
                IntPtr rootEntryPtr = MelsaRa.DiskImage.EAL.Lib.DiskImageEAL.GetBackupFileTreeRootEntry(VolumeFilesystem.fileSystem);
                MelsaRa.DiskImage.EAL.Lib.DiskImageEAL.FILESYSTEM_ENTRY entry = Marshal.PtrToStructure<MelsaRa.DiskImage.EAL.Lib.DiskImageEAL.FILESYSTEM_ENTRY>(rootEntryPtr);
                // ulNameOffset is a byte offset from the start of the native entry to its UTF-16
                // name, and usNameLength counts bytes, so a length of 12 gives 6 characters.
                IntPtr namePtr = new IntPtr(rootEntryPtr.ToInt64() + entry.ulNameOffset);
                string name = Marshal.PtrToStringUni(namePtr, entry.usNameLength / 2);
                // Freed only after both the struct and the name string have been copied into
                // managed memory, since both are read through rootEntryPtr.
                MelsaRa.DiskImage.EAL.Lib.DiskImageEAL.FreeEalPointer(rootEntryPtr);

                // DateTime.FromFileTime throws for out-of-range times; the catch drops only this
                // entry, and the sibling walk below still runs.
                try
                {
                    // Size and SizeOnDisk both come from ullFileSize, so the two values are equal
                    // for backup entries.
                    DiskBackupFile backupFile = new DiskBackupFile()
                    {
                        Name = name,
                        ObjectID = entry.llObjectID,
                        CreationTime = DateTime.FromFileTime(entry.llCreationTime),
                        LastWriteTime = DateTime.FromFileTime(entry.llWriteTime),
                        Size = (long)entry.ullFileSize,
                        SizeOnDisk = (long)entry.ullFileSize,
                        FileAttributes = Map(entry.uiFileType),
                    };
                    if (backupFile.HasValidDates)
                    {
                        fileTree.Push(backupFile);
                    }
                }
                catch { }

                // The root's own ID seeds the sibling walk, so the other entries at the root level
                // are listed too.
                parentObjectID = entry.llObjectID;
                ProcessSiblings(VolumeFilesystem.fileSystem, parentObjectID, ref fileTree);
            }
            else
            {
                ProcessChildren(VolumeFilesystem.fileSystem, parentObjectID, ref fileTree);
            }
            return fileTree;
        }

        /// <summary>
        /// Returns without pushing anything when the handle is zero or the object has no children;
        /// otherwise it reads the first child and hands its ID to ProcessSiblings for the rest of
        /// that level.
        /// </summary>
        private static void ProcessChildren(IntPtr volumeFilesystem, long objectID, ref Stack<DiskBackupFile> fileTree)
        {
            if (volumeFilesystem == IntPtr.Zero) return;
            if (!MelsaRa.DiskImage.EAL.Lib.DiskImageEAL.HasChildren(volumeFilesystem, objectID)) return;

            IntPtr entryPtr = MelsaRa.DiskImage.EAL.Lib.DiskImageEAL.GetFirstChild(volumeFilesystem, objectID);
            MelsaRa.DiskImage.EAL.Lib.DiskImageEAL.FILESYSTEM_ENTRY entry = Marshal.PtrToStructure<MelsaRa.DiskImage.EAL.Lib.DiskImageEAL.FILESYSTEM_ENTRY>(entryPtr);
            IntPtr namePtr = new IntPtr(entryPtr.ToInt64() + entry.ulNameOffset);
            string name = Marshal.PtrToStringUni(namePtr, entry.usNameLength / 2);
            try
            {
                DiskBackupFile backupFile = new DiskBackupFile()
                {
                    Name = name,
                    ObjectID = entry.llObjectID,
                    CreationTime = DateTime.FromFileTime(entry.llCreationTime),
                    LastWriteTime = DateTime.FromFileTime(entry.llWriteTime),
                    Size = (long)entry.ullFileSize,
                    SizeOnDisk = (long)entry.ullFileSize,
                    FileAttributes = Map(entry.uiFileType),
                };
                if (backupFile.HasValidDates)
                {
                    fileTree.Push(backupFile);
                }
            }
            catch { }

            // Runs even when the first child was skipped, because entry was read outside the try
            // block.
            ProcessSiblings(volumeFilesystem, entry.llObjectID, ref fileTree);
        }

        /// <summary>
        /// Follows GetSibling links from the given ID, each step using the ID of the entry just
        /// read; for example, IDs 5 → 9 → 12 → zero push entries 9 and 12 after the caller's entry
        /// 5.
        /// </summary>
        private static void ProcessSiblings(IntPtr volumeFilesystem, long objectID, ref Stack<DiskBackupFile> fileTree)
        {
            long thisObjectID = objectID;
            while (true)
            {
                IntPtr entryPtr = MelsaRa.DiskImage.EAL.Lib.DiskImageEAL.GetSibling(volumeFilesystem, thisObjectID);

                // The zero pointer is the loop's only exit.
                if (entryPtr == IntPtr.Zero) return;

                MelsaRa.DiskImage.EAL.Lib.DiskImageEAL.FILESYSTEM_ENTRY entry = Marshal.PtrToStructure<MelsaRa.DiskImage.EAL.Lib.DiskImageEAL.FILESYSTEM_ENTRY>(entryPtr);
                IntPtr namePtr = new IntPtr(entryPtr.ToInt64() + entry.ulNameOffset);
                string name = Marshal.PtrToStringUni(namePtr, entry.usNameLength / 2);
                try
                {
                    DiskBackupFile backupFile = new DiskBackupFile()
                    {
                        Name = name,
                        ObjectID = entry.llObjectID,
                        CreationTime = DateTime.FromFileTime(entry.llCreationTime),
                        LastWriteTime = DateTime.FromFileTime(entry.llWriteTime),
                        Size = (long)entry.ullFileSize,
                        SizeOnDisk = (long)entry.ullFileSize,
                        FileAttributes = Map(entry.uiFileType),
                    };
                    if (backupFile.HasValidDates)
                    {
                        fileTree.Push(backupFile);
                    }
                }
                catch { }

                // Advancing here, outside the try block, keeps the walk going past entries dropped
                // for bad dates.
                thisObjectID = entry.llObjectID;
            }
        }

        /// <summary>
        /// Converts a FILETIME value and falls back to DateTime.MinValue when it is out of range.
        /// </summary>
        private static DateTime SafeFileTimeToDateTime(long fileTime)
        {
            try
            {
                return DateTime.FromFileTime(fileTime);
            }
            catch (ArgumentOutOfRangeException)
            {
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Copies each set entry-type flag into the matching FileAttributes bit, one test per flag.
        /// Flags not listed here are dropped, and 0 gives FileAttributes.None, while Directory |
        /// Hidden gives FileAttributes.Directory | FileAttributes.Hidden.
        /// </summary>
        private static System.IO.FileAttributes Map(MelsaRa.DiskImage.EAL.Lib.DiskImageEAL.FileSystemEntryType fileType)
        {
            FileAttributes fileAttributes = FileAttributes.None;
            if ((fileType & MelsaRa.DiskImage.EAL.Lib.DiskImageEAL.FileSystemEntryType.Directory) != 0)
            {
                fileAttributes |= FileAttributes.Directory;
            }
            if ((fileType & MelsaRa.DiskImage.EAL.Lib.DiskImageEAL.FileSystemEntryType.System) != 0)
            {
                fileAttributes |= FileAttributes.System;
            }
            if ((fileType & MelsaRa.DiskImage.EAL.Lib.DiskImageEAL.FileSystemEntryType.ReadOnly) != 0)
            {
                fileAttributes |= FileAttributes.ReadOnly;
            }
            if ((fileType & MelsaRa.DiskImage.EAL.Lib.DiskImageEAL.FileSystemEntryType.Hidden) != 0)
            {
                fileAttributes |= FileAttributes.Hidden;
            }
            if ((fileType & MelsaRa.DiskImage.EAL.Lib.DiskImageEAL.FileSystemEntryType.Archive) != 0)
            {
                fileAttributes |= FileAttributes.Archive;
            }
            if ((fileType & MelsaRa.DiskImage.EAL.Lib.DiskImageEAL.FileSystemEntryType.SparseFile) != 0)
            {
                fileAttributes |= FileAttributes.SparseFile;
            }
            if ((fileType & MelsaRa.DiskImage.EAL.Lib.DiskImageEAL.FileSystemEntryType.Temporary) != 0)
            {
                fileAttributes |= FileAttributes.Temporary;
            }
            if ((fileType & MelsaRa.DiskImage.EAL.Lib.DiskImageEAL.FileSystemEntryType.ReparsePoint) != 0)
            {
                fileAttributes |= FileAttributes.ReparsePoint;
            }
            if ((fileType & MelsaRa.DiskImage.EAL.Lib.DiskImageEAL.FileSystemEntryType.Compressed) != 0)
            {
                fileAttributes |= FileAttributes.Compressed;
            }
            if ((fileType & MelsaRa.DiskImage.EAL.Lib.DiskImageEAL.FileSystemEntryType.Encrypted) != 0)
            {
                fileAttributes |= FileAttributes.Encrypted;
            }
            return fileAttributes;
        }
    }
}
