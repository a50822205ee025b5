/*
 * Record of one file or folder as stored in an analysis database; FullPath, RootPath and
 * LogicalDiskVolume are recomputed from ParentFolderFullname and Name on each access.
 */
using System;
using System.IO;
using MelsaRa.Shared.Lib.Base.FileEx;

namespace MelsaRa.DiskStat.FileSystem;

public class VirtualFile
{
    public string ParentFolderFullname { get; set; } = string.Empty;

    public string Name { get; set; } = string.Empty;

    public DateTime LastWriteTime { get; set; }

    public DateTime CreationTime { get; set; }

    public string FullPath => Path.Combine(ParentFolderFullname, Name);

    public string RootPath => Path.GetPathRoot(FullPath)!;

    public string LogicalDiskVolume => FileOps.RemoveLastDirectorySeparator(RootPath);

    public long Size { get; set; }

    public long SizeOnDisk { get; set; }

    public FileAttributes FileAttributes { get; set; }

    public bool IsDirectory => FileAttributes.HasFlag(FileAttributes.Directory);
}
