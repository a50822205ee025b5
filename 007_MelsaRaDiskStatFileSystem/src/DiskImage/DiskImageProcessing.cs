/*
 * Lists one level of a disk image's file system through native DiskImageEAL calls, building a
 * DiskImageFile for each native entry. Entries whose path matches either a fixed set of
 * file-system metadata names or the caller's exclusion list are filtered out. ReadFolder stores
 * the parent path in ParentFolder, and every entry built during that call takes it as its
 * ParentFolderFullname. With -1 it reads the root entry and walks its siblings; otherwise it reads
 * the given object's first child and walks that child's sibling chain. Results come back on a
 * Stack with the last entry found on top.
 */
using MelsaRa.DiskImage.EAL.Lib;
using MelsaRa.Shared.Lib.Base.Support;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace MelsaRa.DiskStat.FileSystem.DiskImage
{
    class DiskImageProcessing
    {
        /// <summary>
        /// ReadFolder returns an empty stack when this is null.
        /// </summary>
        MelsaRa.DiskImage.EAL.Lib.DiskImageFileSystem VolumeFilesystem { get; set; } = null;

        /// <summary>
        /// Caller-supplied patterns, checked after BaseExclusionList; when null, only the base list
        /// applies.
        /// </summary>
        private List<string> ExclusionList { get; set; } = null;

        /// <summary>
        /// Rewritten by every ReadFolder call and read by the helper methods while that call runs.
        /// </summary>
        private string ParentFolder { get; set; } = string.Empty;

        /// <summary>
        /// "\$Extend\" ends with a backslash and so gains a trailing '*' in IsIgnored; the other
        /// names are passed on unchanged.
        /// </summary>
        private readonly List<string> BaseExclusionList = new List<string>()
        {
            @"\$Extend\", @"$MFT", @"$LogFile", @"$Volume", @"$AttrDef", @"$BadClus", @"$Secure", @"$UpCase", @"$Bitmap", @"$Boot", @"$MFTMirr",
        };


        public DiskImageProcessing(MelsaRa.DiskImage.EAL.Lib.DiskImageFileSystem volumeFileSystem, List<string> exclusionList)
        {
            VolumeFilesystem = volumeFileSystem;
            ExclusionList = exclusionList;
        }

        /// <summary>
        /// -1 selects the root level; parentFolder defaults to empty, which is the parent path
        /// root-level entries receive.
        /// </summary>
        public Stack<DiskImageFile> ReadFolder(long parentObjectID, string parentFolder = "")
        {
            Stack<DiskImageFile> fileTree = new Stack<DiskImageFile>();
            // Exclusion patterns are paths, so each entry is matched with its folder in the volume.
            ParentFolder = parentFolder;

            if (VolumeFilesystem == null) return fileTree;

            if (parentObjectID == -1)
            {
                IntPtr rootEntryPtr = MelsaRa.DiskImage.EAL.Lib.DiskImageEAL.GetFileSystemRootEntry(VolumeFilesystem.fileSystem);

                MelsaRa.DiskImage.EAL.Lib.DiskImageEAL.FILESYSTEM_ENTRY entry = Marshal.PtrToStructure<MelsaRa.DiskImage.EAL.Lib.DiskImageEAL.FILESYSTEM_ENTRY>(rootEntryPtr);

                // ulNameOffset is a byte offset from the start of the native entry, and
                // usNameLength counts bytes, so dividing by 2 gives UTF-16 characters; for
                // example, 16 bytes give 8 characters.
                IntPtr namePtr = new IntPtr(rootEntryPtr.ToInt64() + entry.ulNameOffset);
                string name = Marshal.PtrToStringUni(namePtr, entry.usNameLength / 2);
                // Freed once the struct and the name have been copied out, as both were read
                // through this pointer.
                MelsaRa.DiskImage.EAL.Lib.DiskImageEAL.FreeEalPointer(rootEntryPtr);

                // DateTime.FromFileTime throws for negative or out-of-range times. The catch
                // drops only that entry, and the sibling walk still runs.
                try
                {
                    DiskImageFile file = new DiskImageFile()
                    {
                        Name = name,
                        ParentFolderFullname = ParentFolder,
                        ObjectID = entry.llObjectID,
                        CreationTime = DateTime.FromFileTime(entry.llCreationTime),
                        LastWriteTime = DateTime.FromFileTime(entry.llWriteTime),
                        Size = (long)entry.ullFileSize,
                        SizeOnDisk = (long)entry.ullFileSize,
                        FileAttributes = Map(entry.uiFileType),
                    };
                    // Ignored entries are left out of the result, but their IDs still drive the
                    // sibling walk below.
                    if (!IsIgnored(file.FullPath, file.IsDirectory))
                    {
                        fileTree.Push(file);
                    }
                }
                catch (ArgumentOutOfRangeException) { }

                // Starting the sibling walk from the root's ID lists the rest of the root level.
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
        /// The fixed list is checked first; an entry is ignored if any pattern in either list
        /// matches.
        /// </summary>
        private bool IsIgnored(string filename, bool isDirectory)
        {
            if (IsIgnored(filename, isDirectory, BaseExclusionList)) { return true; }
            if (IsIgnored(filename, isDirectory, ExclusionList)) { return true; }

            return false;
        }

        private bool IsIgnored(string filename, bool isDirectory, List<string> exclusionList)
        {
            // A null or empty path counts as ignored whatever the list holds, so nameless entries
            // never reach the result.
            if (string.IsNullOrEmpty(filename)) { return true; }

            if (exclusionList != null)
            {
                // Directory paths are wrapped in backslashes so that directory patterns can match
                // them; a directory path "$Extend" becomes "\$Extend\".
                if (isDirectory)
                {
                    if (!filename.StartsWith(@"\"))
                    {
                        filename = @"\" + filename;
                    }
                    if (!filename.EndsWith(@"\"))
                    {
                        filename = filename + @"\";
                    }
                }

                foreach (string s in exclusionList)
                {
                    string exclusion = s;

                    // A leading backslash gains a '*' before it and a trailing one gains a '*'
                    // after it, so "\$Extend\" becomes "*\$Extend\*", while "$MFT" is used as is.
                    // The padding starts again from s on every call, so the lists themselves are
                    // never changed.
                    if (exclusion.StartsWith(@"\")) { exclusion = @"*" + exclusion; }
                    if (exclusion.EndsWith(@"\")) { exclusion = exclusion + @"*"; }

                    // IsMatch is the string extension from the Support namespace; the first
                    // matching pattern ends the check.
                    if (filename.IsMatch(exclusion))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// An instance method because the filters and ParentFolder live on the instance; it returns
        /// without pushing anything when the handle is zero or the object has no children.
        /// </summary>
        private void ProcessChildren(IntPtr volumeFilesystem, long objectID, ref Stack<DiskImageFile> fileTree)
        {
            if (volumeFilesystem == IntPtr.Zero) return;
            if (!MelsaRa.DiskImage.EAL.Lib.DiskImageEAL.HasChildren(volumeFilesystem, objectID)) return;

            IntPtr entryPtr = MelsaRa.DiskImage.EAL.Lib.DiskImageEAL.GetFirstChild(volumeFilesystem, objectID);
            MelsaRa.DiskImage.EAL.Lib.DiskImageEAL.FILESYSTEM_ENTRY entry = Marshal.PtrToStructure<MelsaRa.DiskImage.EAL.Lib.DiskImageEAL.FILESYSTEM_ENTRY>(entryPtr);
            IntPtr namePtr = new IntPtr(entryPtr.ToInt64() + entry.ulNameOffset);
            string name = Marshal.PtrToStringUni(namePtr, entry.usNameLength / 2);

            // Only ArgumentOutOfRangeException is caught here; any other exception propagates out
            // of ReadFolder, and the stack built so far is lost.
            try
            {
                DiskImageFile file = new DiskImageFile()
                {
                    Name = name,
                    ParentFolderFullname = ParentFolder,
                    ObjectID = entry.llObjectID,
                    CreationTime = DateTime.FromFileTime(entry.llCreationTime),
                    LastWriteTime = DateTime.FromFileTime(entry.llWriteTime),
                    Size = (long)entry.ullFileSize,
                    SizeOnDisk = (long)entry.ullFileSize,
                    FileAttributes = Map(entry.uiFileType),
                };
                if (!IsIgnored(file.FullPath, file.IsDirectory))
                {
                    fileTree.Push(file);
                }
            }
            catch (ArgumentOutOfRangeException) { }

            // Runs whether or not the first child was kept, since entry was read before the try
            // block.
            ProcessSiblings(volumeFilesystem, entry.llObjectID, ref fileTree);
        }

        /// <summary>
        /// Follows GetSibling links until the pointer is zero, each step using the ID of the entry
        /// just read; for example, IDs 3 → 7 → zero push entry 7 after the caller's entry 3, unless
        /// the filter drops it.
        /// </summary>
        private void ProcessSiblings(IntPtr volumeFilesystem, long objectID, ref Stack<DiskImageFile> fileTree)
        {
            long thisObjectID = objectID;
            while (true)
            {
                IntPtr entryPtr = MelsaRa.DiskImage.EAL.Lib.DiskImageEAL.GetSibling(volumeFilesystem, thisObjectID);

                if (entryPtr == IntPtr.Zero) return;

                MelsaRa.DiskImage.EAL.Lib.DiskImageEAL.FILESYSTEM_ENTRY entry = Marshal.PtrToStructure<MelsaRa.DiskImage.EAL.Lib.DiskImageEAL.FILESYSTEM_ENTRY>(entryPtr);
                IntPtr namePtr = new IntPtr(entryPtr.ToInt64() + entry.ulNameOffset);
                string name = Marshal.PtrToStringUni(namePtr, entry.usNameLength / 2);

                try
                {
                    DiskImageFile file = new DiskImageFile()
                    {
                        Name = name,
                        ParentFolderFullname = ParentFolder,
                        ObjectID = entry.llObjectID,
                        CreationTime = DateTime.FromFileTime(entry.llCreationTime),
                        LastWriteTime = DateTime.FromFileTime(entry.llWriteTime),
                        Size = (long)entry.ullFileSize,
                        SizeOnDisk = (long)entry.ullFileSize,
                        FileAttributes = Map(entry.uiFileType),
                    };

                    if (!IsIgnored(file.FullPath, file.IsDirectory))
                    {
                        fileTree.Push(file);
                    }
                }
                catch (ArgumentOutOfRangeException) { }

                // Advanced outside the try block, so entries dropped by the catch or the filter do
                // not stop the walk.
                thisObjectID = entry.llObjectID;
            }
        }

        /// <summary>
        /// Copies each recognised entry-type flag into the matching FileAttributes bit. Unlisted
        /// flags are dropped and 0 gives FileAttributes.None, while Directory | ReadOnly gives
        /// FileAttributes.Directory | FileAttributes.ReadOnly.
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
