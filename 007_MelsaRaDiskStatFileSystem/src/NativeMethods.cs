/*
 * Declares the Win32 interop used by the disk scanner, together with the structures and flag enums
 * these calls marshal. It covers directory search, file handle queries, compressed size, free
 * space, volume information and UNC name resolution. Find data flows from FindFirstFileEx and
 * FindNextFile into Win32FindData, which NativeFile and NativeFsInfo read, and FindClose ends each
 * search. Struct layouts and enum values must match the native definitions exactly, because they
 * are passed by position and by bit pattern.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using Microsoft.Win32.SafeHandles;

namespace MelsaRa.DiskStat.FileSystem;

public static class NativeMethods
{
    #region Structures

    /// <summary>
    /// Output of GetFileInformationByHandleEx for the FileStandardInfo class. AllocationSize is the
    /// number of bytes allocated on disk and EndOfFile is the logical length.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct FILE_STANDARD_INFO
    {
        internal LargeInteger AllocationSize;
        internal LargeInteger EndOfFile;
        internal uint NumberOfLinks;
        internal bool DeletePending;
        internal bool Directory;
    }

    /// <summary>
    /// Low and High overlay the first and second four bytes of QuadPart, so the same 8 bytes can be
    /// read as one 64-bit value or as two halves.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    internal struct LargeInteger
    {
        [FieldOffset(0)]
        internal int Low;
        [FieldOffset(4)]
        internal int High;
        [FieldOffset(0)]
        internal long QuadPart;

        internal long ToInt64()
        {
            // Low is cast to uint before the OR so that its sign bit does not spill into the high
            // word; Low -1 with High 0 gives 4294967295, not -1.
            return ((long)High << 32) | (uint)Low;
        }

        internal static LargeInteger FromInt64(long value)
        {
            // Splits a 64-bit value into its halves: 4294967301 yields Low 5 and High 1.
            return new LargeInteger
            {
                Low = (int)(value),
                High = (int)(value >> 32)
            };
        }
    }

    #endregion

    #region Enums

    /// <summary>
    /// Members take implicit values from 0 upward, so their order must follow the native
    /// enumeration; FileStandardInfo is therefore 1.
    /// </summary>
    internal enum FILE_INFO_BY_HANDLE_CLASS
    {
        FileBasicInfo,
        FileStandardInfo,
        FileNameInfo,
        FileRenameInfo,
        FileDispositionInfo,
        FileAllocationInfo,
        FileEndOfFileInfo,
        FileStreamInfo,
        FileCompressionInfo,
        FileAttributeTagInfo,
        FileIdBothDirectoryInfo,
        FileIdBothDirectoryRestartInfo,
        FileIoPriorityHintInfo,
        FileRemoteProtocolInfo,
        FileFullDirectoryInfo,
        FileFullDirectoryRestartInfo,
        FileStorageInfo,
        FileAlignmentInfo,
        FileIdInfo,
        FileIdExtdDirectoryInfo,
        FileIdExtdDirectoryRestartInfo,
        MaximumFileInfoByHandlesClass
    }                

    /// <summary>
    /// dwFlagsAndAttributes
    /// </summary>
    [Flags]
    internal enum EFileAttributes : uint
    {
        /// <summary>
        /// Mixes attribute bits in the low word with CreateFile flag bits in the high bits, because
        /// both are passed in the single dwFlagsAndAttributes argument.
        /// </summary>
        Readonly = 0x00000001,
        Hidden = 0x00000002,
        System = 0x00000004,
        Directory = 0x00000010,
        Archive = 0x00000020,
        Device = 0x00000040,
        Normal = 0x00000080,
        Temporary = 0x00000100,
        SparseFile = 0x00000200,
        ReparsePoint = 0x00000400,
        Compressed = 0x00000800,
        Offline = 0x00001000,
        NotContentIndexed = 0x00002000,
        Encrypted = 0x00004000,
        Write_Through = 0x80000000,
        Overlapped = 0x40000000,
        NoBuffering = 0x20000000,
        RandomAccess = 0x10000000,
        SequentialScan = 0x08000000,
        DeleteOnClose = 0x04000000,
        BackupSemantics = 0x02000000,
        PosixSemantics = 0x01000000,
        OpenReparsePoint = 0x00200000,
        OpenNoRecall = 0x00100000,
        FirstPipeInstance = 0x00080000
    }

    /// <summary>
    /// dwDesiredAccess
    /// </summary>
    [Flags]
    internal enum EFileAccess : uint
    {
        //
        // Standart Section
        //

        AccessSystemSecurity = 0x1000000,   // AccessSystemAcl access type
        MaximumAllowed = 0x2000000,     // MaximumAllowed access type

        Delete = 0x10000,
        ReadControl = 0x20000,
        WriteDAC = 0x40000,
        WriteOwner = 0x80000,
        Synchronize = 0x100000,

        StandardRightsRequired = 0xF0000,
        StandardRightsRead = ReadControl,
        StandardRightsWrite = ReadControl,
        StandardRightsExecute = ReadControl,
        StandardRightsAll = 0x1F0000,
        SpecificRightsAll = 0xFFFF,

        /// <summary>
        /// Several names share one value because the same bit means different rights for files,
        /// directories and pipes; for example, FILE_READ_DATA and FILE_LIST_DIRECTORY are both 1.
        /// </summary>
        FILE_READ_DATA = 0x0001,        // file & pipe
        FILE_LIST_DIRECTORY = 0x0001,       // directory

        FILE_WRITE_DATA = 0x0002,       // file & pipe
        FILE_ADD_FILE = 0x0002,         // directory

        FILE_APPEND_DATA = 0x0004,      // file
        FILE_ADD_SUBDIRECTORY = 0x0004,     // directory
        FILE_CREATE_PIPE_INSTANCE = 0x0004, // named pipe

        FILE_READ_EA = 0x0008,          // file & directory
        FILE_WRITE_EA = 0x0010,         // file & directory

        FILE_EXECUTE = 0x0020,          // file
        FILE_TRAVERSE = 0x0020,         // directory

        FILE_DELETE_CHILD = 0x0040,     // directory

        FILE_READ_ATTRIBUTES = 0x0080,      // all

        FILE_WRITE_ATTRIBUTES = 0x0100,     // all

        //
        // Generic Section
        //

        GenericRead = 0x80000000,
        GenericWrite = 0x40000000,
        GenericExecute = 0x20000000,
        GenericAll = 0x10000000,

        SPECIFIC_RIGHTS_ALL = 0x00FFFF,
        /// <summary>
        /// Evaluates to 0xF0000 | 0x100000 | 0x1FF = 0x1F01FF.
        /// </summary>
        FILE_ALL_ACCESS =
        StandardRightsRequired |
        Synchronize |
        0x1FF,

        /// <summary>
        /// Evaluates to 0x20000 | 0x1 | 0x80 | 0x8 | 0x100000 = 0x120089.
        /// </summary>
        FILE_GENERIC_READ =
        StandardRightsRead |
        FILE_READ_DATA |
        FILE_READ_ATTRIBUTES |
        FILE_READ_EA |
        Synchronize,

        /// <summary>
        /// StandardRightsWrite equals ReadControl, so this is 0x20000 | 0x2 | 0x100 | 0x10 | 0x4 |
        /// 0x100000 = 0x120116.
        /// </summary>
        FILE_GENERIC_WRITE =
        StandardRightsWrite |
        FILE_WRITE_DATA |
        FILE_WRITE_ATTRIBUTES |
        FILE_WRITE_EA |
        FILE_APPEND_DATA |
        Synchronize,

        /// <summary>
        /// Evaluates to 0x20000 | 0x80 | 0x20 | 0x100000 = 0x1200A0.
        /// </summary>
        FILE_GENERIC_EXECUTE =
        StandardRightsExecute |
          FILE_READ_ATTRIBUTES |
          FILE_EXECUTE |
          Synchronize
    }

    /// <summary>
    /// dwShareMode
    /// </summary>
    [Flags]
    internal enum EFileShare : uint
    {
        /// <summary>
        /// Combined with | to let other opens of the same file proceed while this handle is held;
        /// None denies all sharing.
        /// </summary>
        None = 0x00000000,
        Read = 0x00000001,
        Write = 0x00000002,
        Delete = 0x00000004
    }

    /// <summary>
    /// dwCreationDisposition
    /// </summary>
    internal enum ECreationDisposition : uint
    {
        New = 1,
        CreateAlways = 2,
        /// <summary>
        /// OpenExisting fails instead of creating a file when the path does not exist.
        /// </summary>
        OpenExisting = 3,
        OpenAlways = 4,
        TruncateExisting = 5
    }

    internal enum FindexInfoLevels
    {
        FindExInfoStandard = 0,
        /// <summary>
        /// The Basic level leaves cAlternateFileName empty, which skips the short-name lookup.
        /// </summary>
        FindExInfoBasic = 1
    }

    internal enum FindexSearchOps
    {
        /// <summary>
        /// NameMatch is the plain search that both find calls in this program use.
        /// </summary>
        FindExSearchNameMatch = 0,
        FindExSearchLimitToDirectories = 1,
        FindExSearchLimitToDevices = 2
    }

    public enum InfoLevel
    {
        /// <summary>
        /// Levels for WNetGetUniversalName; UniversalName fills a UNIVERSAL_NAME_INFO.
        /// </summary>
        UniversalName = 1,
        RemoteName = 2
    }

    #endregion Enums

    #region P/Invokes

    #region FindFirstFileEx

    /// <summary>
    /// Returns INVALID_HANDLE_VALUE on failure, and the error stays readable because SetLastError
    /// is set. On success the first match is already in lpFindFileData.
    /// </summary>
    [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    internal static extern IntPtr FindFirstFileEx(
    string lpFileName,
    FindexInfoLevels fInfoLevelId,
    out Win32FindData lpFindFileData,
    FindexSearchOps fSearchOp,
    IntPtr lpSearchFilter,
    int dwAdditionalFlags);

    #endregion FindFirstFileEx

    #region FindNextFile

    /// <summary>
    /// Continues the search started by FindFirstFileEx on the same handle, and returns false when
    /// no further entry exists or on error.
    /// </summary>
    [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
    internal static extern bool FindNextFile(IntPtr hFindFile,
        out Win32FindData lpFindFileData);
    #endregion FindNextFile

    #region FindClose

    /// <summary>
    /// Releases a search handle from FindFirstFileEx; each opened handle needs one call.
    /// </summary>
    [DllImport("kernel32.dll")]
    internal static extern bool FindClose(IntPtr hChangeHandle);

    #endregion FindClose

    #region GetFileInformationByHandleEx

    /// <summary>
    /// This signature fits only the FileStandardInfo class, because the output is typed as
    /// FILE_STANDARD_INFO; dwBufferSize must be that struct's marshaled size.
    /// </summary>
    [DllImport("kernel32.dll", SetLastError = true)]
    internal static extern bool GetFileInformationByHandleEx(IntPtr hFile, FILE_INFO_BY_HANDLE_CLASS infoClass,
        out FILE_STANDARD_INFO dirInfo, uint dwBufferSize);
    #endregion GetFileInformationByHandleEx

    #region CreateFile

    /// <summary>
    /// Returns a SafeFileHandle, so the handle closes when it is disposed. Failure yields an
    /// invalid handle instead of an exception.
    /// </summary>
    [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
    internal static extern SafeFileHandle CreateFile(
    string lpFileName,
    [MarshalAs(UnmanagedType.U4)] EFileAccess dwDesiredAccess,
    [MarshalAs(UnmanagedType.U4)] EFileShare dwShareMode,
    IntPtr lpSecurityAttributes,
    [MarshalAs(UnmanagedType.U4)] ECreationDisposition dwCreationDisposition,
    [MarshalAs(UnmanagedType.U4)] EFileAttributes dwFlagsAndAttributes,
    IntPtr hTemplateFile);
    #endregion CreateFile

    /// <summary>
    /// ruft die aktuell belegten Plattenbloecke / Cluster ab.
    /// </summary>
    /// <param name="lpFileName"></param>
    /// <param name="lpFileSizeHigh"></param>
    /// <returns></returns>
    [DllImport("kernel32.dll")]
    [return: MarshalAs(UnmanagedType.U4)]
    public static extern uint GetCompressedFileSizeW(
        [In] [MarshalAs(UnmanagedType.LPWStr)] string lpFileName,
        [Out] [MarshalAs(UnmanagedType.U4)] out uint lpFileSizeHigh);

    /// <summary>
    /// Returns nonzero on success. Cluster size in bytes is sectors per cluster times bytes per
    /// sector, for example 8 × 512 = 4096.
    /// </summary>
    [DllImport("kernel32.dll", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.I4)]
    public static extern int GetDiskFreeSpaceW
    (
        [In] [MarshalAs(UnmanagedType.LPWStr)] string lpRootPathName,
        out uint lpSectorsPerCluster,
        out uint lpBytesPerSector,
        out uint lpNumberOfFreeClusters,
        out uint lpTotalNumberOfClusters);

    /// <summary>
    /// The integer after each StringBuilder tells the API how many characters that buffer can take,
    /// so it must not exceed the builder's capacity.
    /// </summary>
    [DllImport("kernel32.dll", SetLastError = true)]
    public static extern bool GetVolumeInformation(
       string vol,
       StringBuilder name, // name of the volume (i.e. Local Disk etc)
       int nameSize, // size of the volume buffer (i.e. name.length)
       out uint serialNum, // Volume Serial Number
       out uint maxNameLen, // max length of any filename
       out uint flags, // various flags of the volume
       StringBuilder fileSysName, // what type of file system the volume uses
       int fileSysNameSize // length of fileSysNameSize
    );

    #region WNetGetUniversalName

    /// <summary>
    /// Form for when the result fits in the struct itself; lpBufferSize receives the required size
    /// when the buffer is too small.
    /// </summary>
    [DllImport("mpr.dll", CharSet = CharSet.Auto)]
    public static extern int WNetGetUniversalName(
        string lpLocalPath, InfoLevel dwInfoLevel, ref UNIVERSAL_NAME_INFO lpBuffer, ref int lpBufferSize);

    /// <summary>
    /// Form that takes a caller-allocated buffer, for when the returned string is written after the
    /// struct inside the same block of memory.
    /// </summary>
    [DllImport("mpr.dll", CharSet = CharSet.Auto)]
    public static extern int WNetGetUniversalName(
        string lpLocalPath, InfoLevel dwInfoLevel, IntPtr lpBuffer, ref int lpBufferSize);

    #endregion WNetGetUniversalName

    #endregion P/Invokes

    /// <summary>
    /// Handle value -1 that the find APIs return on failure; search results are compared against
    /// it.
    /// </summary>
    internal static IntPtr INVALID_HANDLE_VALUE = new(-1);

    /// <summary>
    /// Mirrors WIN32_FIND_DATA field by field. cFileName holds up to 260 characters and
    /// cAlternateFileName 14, and CharSet.Auto must match the imports that fill the struct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct Win32FindData
    {
        [MarshalAs(UnmanagedType.U4)] internal FileAttributes dwFileAttributes;
        internal FILETIME ftCreationTime;
        internal FILETIME ftLastAccessTime;
        internal FILETIME ftLastWriteTime;
        /// <summary>
        /// The size is split into two 32-bit halves, which NativeFile.Size recombines.
        /// </summary>
        internal uint nFileSizeHigh;
        internal uint nFileSizeLow;
        internal uint dwReserved0;
        internal uint dwReserved1;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        internal string cFileName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 14)]
        internal string cAlternateFileName;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct UNIVERSAL_NAME_INFO
    {
        /// <summary>
        /// Marshaled as a pointer to a string in native memory.
        /// </summary>
        [MarshalAs(UnmanagedType.LPTStr)]
        public string lpUniversalName;
    }

}
