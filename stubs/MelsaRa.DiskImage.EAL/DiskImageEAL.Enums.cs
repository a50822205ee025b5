// Stand-in for the imaging engine: the engine's enums and its native file-tree entry.
// Several naming generations of the engine are in use; aliases share values.
using System.Runtime.InteropServices;

namespace MelsaRa.DiskImage.EAL.Lib;

public partial class DiskImageEAL
{
    public enum ImageFormat
    {
        DiskImage = 0, FORMAT_OMG = 0,
        VHD = 1, FORMAT_VHD = 1,
        VHDX = 2, FORMAT_VHDX = 2,
        FORMAT_UNKNOWN = -1,
    }

    public enum ImageTypes
    {
        UsedSectorsOnly = 0, Folder = 0,
        ForensicShadowy = 1, ForensicFile = 1,
        ForensicDirect = 2, ForensicFolder = 2,
        Incremental = 3,
        Differential = 4,
    }

    public enum CompressionTypes
    {
        None = 0, CompressNone = 0, COMP_NOT_COMPRESSED = 0,
        Low = 1,
        Normal = 2, CompressStandard = 2, COMP_DEFLATE = 2,
        Extreme = 3,
        Recovery = 4,
        High = 5,
        Maximum = 6,
        COMP_DLL_PLUGIN = 7,
    }

    public enum EncryptionTypes
    {
        ENCRYPTION_OFF = 0,
        ENCRYPTION_AES128 = 1,
        ENCRYPTION_AES256 = 2,
    }

    public enum FileSystemType
    {
        RAW = 0, FAT = 1, FAT32 = 2, EXFAT = 3, NTFS = 4, REFS = 5, CDFS = 6, UDF = 7, EXT = 8, OTHER = 9,
    }

    public enum NtStatusErrors
    {
        InvalidCode = 0, NeedCredentials, AccessDenied, LogonFailure, AccountRestriction, InvalidLogonHours,
        PasswordExpired, InvalidParameter, AccountDisbaled, AccountLockedOut, ObjectName, ObjectPath,
        ObjectCollision, DiskFull, ServiceBusy, MailNotExpectedAnswer,
    }

    public enum EngineErrors
    {
        InvalidCode = 0, Internal, NeedData, NotEnoughMemory, DeviceOpen, VolumeLock, DriveLayoutInvalid,
        DiskTypeInvalid, OSInvalid, ImageFileInvalid, InvalidParameter, PasswordInvalid, ImageFileSource,
        ImageFileTarget, ImageFileMount, InvalidBackupChain, TargetPrepare, TargetSize, SplitFileInvalid,
        NestedMount, ScriptFileInvalid, Conversion, EncryptionInvalid, CompressionInvalid, CheckSumInvalid,
        DeviceInvalid, AppEdition, ServiceBusy, MailNotExpectedAnswer, VersionRestoreRestrictionConflict,
        PreProcessing, PostProcessing, NeedCredentials, InvalidImagePath,
    }

    [Flags]
    public enum FileSystemEntryType : uint
    {
        None = 0, Directory = 0x1, System = 0x2, ReadOnly = 0x4, Hidden = 0x8, Archive = 0x10,
        SparseFile = 0x20, Temporary = 0x40, ReparsePoint = 0x80, Compressed = 0x100, Encrypted = 0x200,
    }

    /// <summary>One entry of the native file tree; the UTF-16 name lies ulNameOffset bytes after the entry's start.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct FILESYSTEM_ENTRY
    {
        public uint ulNameOffset;
        public ushort usNameLength;
        public long llObjectID;
        public long llCreationTime;
        public long llWriteTime;
        public ulong ullFileSize;
        public FileSystemEntryType uiFileType;
    }

    public delegate DiskImageEALStatus.ResultEnum StatusCallback(DiskImageEALStatus status);

    public delegate DiskImageEALStatus.ResultEnum BufferCallback(string bufferToShow, ref string bufferToFill);
}
