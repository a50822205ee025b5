/*
 * Holds the attributes and the UTC creation and last-write times of a file, taken either from
 * native find data or from the managed File APIs for a path.
 */
using System;
using System.IO;
using MelsaRa.Shared.Lib.Base.FileEx;

namespace MelsaRa.DiskStat.FileSystem;

public readonly struct NativeFsInfo
{
    private enum Attribute
    {
        FILE_ATTRIBUTE_RECALL_ON_OPEN = 0x00040000,
        FILE_ATTRIBUTE_UNPINNED = 0x00100000,
        FILE_ATTRIBUTE_PINNED = 0x00080000,
        FILE_ATTRIBUTE_RECALL_ON_DATA_ACCESS = 0x00400000
    }
        
    public FileAttributes FileAttributes { get; init; }

    public DateTime CreationTime { get; init; }

    public DateTime LastWriteTime { get; init; }

    public NativeFsInfo(in NativeMethods.Win32FindData findData)
    {
        FileAttributes = findData.dwFileAttributes;

        long fileTime = findData.ftLastWriteTime.dwHighDateTime;
        fileTime <<= 32;
        // The low half is cast to uint so that a set top bit is not sign-extended. With high 1 and
        // low 0 the value is 4294967296 ticks of 100 ns counted from 1601.
        LastWriteTime = DateTime.FromFileTimeUtc(fileTime + (uint)findData.ftLastWriteTime.dwLowDateTime);
        fileTime = findData.ftCreationTime.dwHighDateTime;
        fileTime <<= 32;
        CreationTime = DateTime.FromFileTimeUtc(fileTime + (uint)findData.ftCreationTime.dwLowDateTime);
    }

    /// <summary>
    /// Each File call queries the file system separately, so the three values are read at slightly
    /// different moments.
    /// </summary>
    public NativeFsInfo(string path)
    {
        FileAttributes = File.GetAttributes(path);
        CreationTime = File.GetCreationTimeUtc(path);
        LastWriteTime = File.GetLastWriteTimeUtc(path);
    }
}
