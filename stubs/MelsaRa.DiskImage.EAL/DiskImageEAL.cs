// Stand-in for the imaging engine (native engine and its managed layer DiskImageEAL): the machine's drives
// (System.IO.DriveInfo) as disks with one volume each; images and file backups as zip archives.
//
// Disk enumeration (the API DiskImagePartitionCollection.Init/InitAsync uses):
//   DriveList drives = eal.GetDrives();              // after RescanDisks(); one Drive per ready fixed/removable drive, then the mounted images
//   foreach (Drive d in drives) { d.GetVolumes(); d.GetRegions(); d.GetSize(); d.GetModel(); d.GetDriveDeviceName(); }
//   Volume: GetDriveLetter(), GetLabel(), GetSize(), GetFreeSpace(), GetFilesystem(), IsSystemVolume()
//   Region: GetOffset(), GetSize(), GetFlags()   (the stand-in's disks have none)
// An image's disks: ImageInformation.GetDriveList().Get(i) -> ImageDrive; new ImageDriveVolumeList(drive).Get(j) -> ImageVolume.
using System.Runtime.InteropServices;

namespace MelsaRa.DiskImage.EAL.Lib;

public partial class DiskImageEAL
{
    private static volatile bool abortRequested;
    private static NtStatusErrors lastNtStatus = NtStatusErrors.InvalidCode;
    private static EngineErrors lastEngineError = EngineErrors.InvalidCode;

    private readonly List<string> ignoredFiles = [];
    private DriveList drives = [];
    private string? imageError;
    private string? backupError;
    private string? storageError;

    public DiskImageEAL(string? engineLogFile, string? engineLogRegKey)
    {
        LogFile = engineLogFile;
        RescanDisks();
        IsInitialized = true;
    }

    public bool IsInitialized { get; }

    /// <summary>The engine's own log; null when engine logging is off.</summary>
    internal string? LogFile { get; }

    /// <summary>Reads the machine's drives again (ready fixed and removable ones).</summary>
    public void RescanDisks()
    {
        var found = new DriveList();
        DriveInfo[] all = DriveInfo.GetDrives();
        for (int i = 0; i < all.Length; i++)
        {
            try
            {
                if (all[i].IsReady && all[i].DriveType is DriveType.Fixed or DriveType.Removable)
                {
                    found.Add(new Drive(all[i].RootDirectory.FullName, all[i], null));
                }
            }
            catch (Exception exc) when (exc is IOException or UnauthorizedAccessException)
            {
                // A drive that can't be read is left out.
            }
            Raise(OnInitializeStorageDisks, (ulong)((i + 1) * 100 / all.Length));
        }
        drives = found;
        Raise(OnInitializeStorageVolumes, 100);
    }

    /// <summary>The machine's disks as found by the last RescanDisks, and the mounted images.</summary>
    public DriveList GetDrives() => [.. drives, .. Mounter.Mounted];

    public void ClearIgnoredFiles() => ignoredFiles.Clear();

    /// <summary>A file or folder (with trailing separator) left out of images.</summary>
    public void SetIgnoredFile(string path) => ignoredFiles.Add(path);

    public bool HasImageErrorInformation() => imageError != null;

    public string GetImageErrorInformation() => imageError ?? string.Empty;

    public bool HasBackupErrorInformation() => backupError != null;

    public string GetBackupErrorInformation() => backupError ?? string.Empty;

    public bool HasStorageErrorInformation() => storageError != null;

    public string GetStorageErrorInformation() => storageError ?? string.Empty;

    public static NtStatusErrors? GetNTSTATUS() => lastNtStatus;

    public static EngineErrors? GetEngineError() => lastEngineError;

    /// <summary>Stops the running operation after the file it is working on.</summary>
    public static void AbortCurrentProcessing() => abortRequested = true;

    /// <summary>Connects <paramref name="uncPath"/> as <paramref name="driveLetter"/>; returns a Win32 code (0 = OK).</summary>
    public static int ConnectNetworkDrive(string driveLetter, string uncPath, string? user, string? password)
    {
        if (!OperatingSystem.IsWindows())
        {
            return (int)Support.ErrorHandling.ExitCodes.ERROR_NOT_SUPPORTED;
        }
        var resource = new NETRESOURCE { dwType = 1, lpLocalName = driveLetter.TrimEnd('\\'), lpRemoteName = uncPath };
        return WNetAddConnection2(ref resource, password, user, 0);
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct NETRESOURCE
    {
        public int dwScope;
        public int dwType;
        public int dwDisplayType;
        public int dwUsage;
        public string? lpLocalName;
        public string? lpRemoteName;
        public string? lpComment;
        public string? lpProvider;
    }

    [DllImport("mpr.dll", CharSet = CharSet.Unicode, EntryPoint = "WNetAddConnection2W")]
    private static extern int WNetAddConnection2(ref NETRESOURCE netResource, string? password, string? username, int flags);

    internal static FileSystemType? ParseFileSystem(string? format)
    {
        if (string.IsNullOrEmpty(format))
        {
            return null;
        }
        return Enum.TryParse(format.Replace("-", string.Empty), true, out FileSystemType type) ? type
            : format.StartsWith("ext", StringComparison.OrdinalIgnoreCase) ? FileSystemType.EXT : FileSystemType.OTHER;
    }

    /// <summary>Starts an operation: clears the abort flag and the error information.</summary>
    private void Begin()
    {
        abortRequested = false;
        lastNtStatus = NtStatusErrors.InvalidCode;
        lastEngineError = EngineErrors.InvalidCode;
        imageError = backupError = storageError = null;
    }
}
