/*
 * Wraps one directory entry returned by the native find APIs and exposes its name, size,
 * timestamps and attribute flags. Attributes and times come from a NativeFsInfo built from the
 * same find data. Full path, root path and size on disk are computed lazily on first access. Size
 * on disk comes from FileSizeOnDisk.Get, so that extra disk query runs only for entries whose
 * allocation is actually read.
 */
using System;
using System.IO;
using MelsaRa.Shared.Lib.Base.FileEx;

namespace MelsaRa.DiskStat.FileSystem;

public class NativeFile
{
    /// <summary>
    /// Bits of the native attribute word that FileAttributes has no named member for; only
    /// RECALL_ON_DATA_ACCESS is read here.
    /// </summary>
    private enum Attribute
    {
        FILE_ATTRIBUTE_RECALL_ON_OPEN = 0x00040000,
        FILE_ATTRIBUTE_UNPINNED = 0x00100000,
        FILE_ATTRIBUTE_PINNED = 0x00080000,
        FILE_ATTRIBUTE_RECALL_ON_DATA_ACCESS = 0x00400000
    }

    private readonly Lazy<string> _fullPath;
    private readonly Lazy<string> _rootPath;
    private readonly Lazy<long> _sizeOnDisk;

    private readonly NativeMethods.Win32FindData FindData;

    private readonly NativeFsInfo NativeFsInfo;

    private const long MAXDWORD = 0xffffffff;

    public string ParentFolderFullname { get; set; }

    public string Name => FindData.cFileName;

    public DateTime LastWriteTime => NativeFsInfo.LastWriteTime;

    public DateTime CreationTime => NativeFsInfo.CreationTime;

    public string FullPath => _fullPath.Value;

    public string RootPath => _rootPath.Value;

    public string LogicalDiskVolume => FileOps.RemoveLastDirectorySeparator(RootPath);

    /// <summary>
    /// Joins the two 32-bit halves, and MAXDWORD is a long so the multiplication is done in 64
    /// bits: with nFileSizeHigh 1 and nFileSizeLow 5 the size is 4294967296 + 5 = 4294967301.
    /// </summary>
    public long Size => FindData.nFileSizeHigh * (MAXDWORD + 1) + FindData.nFileSizeLow;

    public long SizeOnDisk => _sizeOnDisk.Value;

    public FileAttributes FileAttributes => NativeFsInfo.FileAttributes;

    /// <summary>
    /// True when the recall-on-data-access bit of the raw attribute word is set.
    /// </summary>
    public bool IsAvailableOnlineOnly => ((int)FileAttributes & (int)Attribute.FILE_ATTRIBUTE_RECALL_ON_DATA_ACCESS) > 0L;

    public bool IsEncrypted => FileAttributes.HasFlag(FileAttributes.Encrypted);

    public bool IsCompressed => FileAttributes.HasFlag(FileAttributes.Compressed);

    public bool IsSparseFile => FileAttributes.HasFlag(FileAttributes.SparseFile);

    public bool IsDirectory => FileAttributes.HasFlag(FileAttributes.Directory);

    private readonly bool UseGetFileInformationByHandleEx;

    public NativeFile(in NativeMethods.Win32FindData findData, string parentFolderFullname,
        bool useGetFileInformationByHandleEx)
    {
        ParentFolderFullname = parentFolderFullname;

        FindData = findData;

        NativeFsInfo = new NativeFsInfo(in findData);
        UseGetFileInformationByHandleEx = useGetFileInformationByHandleEx;

        // The lambdas read ParentFolderFullname only when first forced, so changing that settable
        // property after FullPath or RootPath has been read does not change their values.
        _fullPath = new Lazy<string>(() => Path.Combine(ParentFolderFullname, Name));
        _rootPath = new Lazy<string>(() => Path.GetPathRoot(ParentFolderFullname));
        _sizeOnDisk = new Lazy<long>(() => FileSizeOnDisk.Get(this, UseGetFileInformationByHandleEx));
    }
}
