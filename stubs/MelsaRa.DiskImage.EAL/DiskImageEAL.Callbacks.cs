// Stand-in for the imaging engine: the static progress callbacks, raised as the engine works through files.
namespace MelsaRa.DiskImage.EAL.Lib;

public partial class DiskImageEAL
{
    public static StatusCallback? OnStartEALGlobalProcessing;
    public static StatusCallback? OnEndEALGlobalProcessing;
    public static StatusCallback? OnAllProgress;
    public static StatusCallback? OnInitializeStorageDisks;
    public static StatusCallback? OnInitializeOpticalDisks;
    public static StatusCallback? OnInitializeFloppyDisks;
    public static StatusCallback? OnInitializeStorageVolumes;
    public static StatusCallback? OnProcessUsedSectors;
    public static StatusCallback? OnProcessForensicSectors;
    public static StatusCallback? OnDataThroughputWriting;
    public static StatusCallback? OnDataThroughputReading;
    public static StatusCallback? OnReadSectors;
    public static StatusCallback? OnScanForNamedFilesAndFolders;
    public static StatusCallback? OnScanForFileRecordEntries;
    public static StatusCallback? OnCreateBackup;
    public static StatusCallback? OnProcessInitializeBackupFile;
    public static StatusCallback? OnProcessCurrentFile;
    public static StatusCallback? OnReadDataFromBackup;
    public static StatusCallback? OnValidateBackupFile;
    public static StatusCallback? OnValidateImagefile;
    public static StatusCallback? OnProcessValidatePartitionSectors;
    public static StatusCallback? OnProcessValidateSystemSectors;
    public static StatusCallback? OnStartImageRestore;
    public static StatusCallback? OnProcessImageRestore;
    public static StatusCallback? OnReadDataFromImage;
    public static StatusCallback? OnWaitForMountedDevice;
    public static BufferCallback? OnTargetDeviceFullNonRemovable;
    public static BufferCallback? OnCreateTargetDriveIdenticalWithSource;
    public static BufferCallback? OnDefineTargetVolumeSize;

    public static void ResetAllCallbacks()
    {
        OnStartEALGlobalProcessing = OnEndEALGlobalProcessing = OnAllProgress = null;
        OnInitializeStorageDisks = OnInitializeOpticalDisks = OnInitializeFloppyDisks = OnInitializeStorageVolumes = null;
        OnProcessUsedSectors = OnProcessForensicSectors = OnDataThroughputWriting = OnDataThroughputReading = null;
        OnReadSectors = OnScanForNamedFilesAndFolders = OnScanForFileRecordEntries = OnCreateBackup = null;
        OnProcessInitializeBackupFile = OnProcessCurrentFile = OnReadDataFromBackup = null;
        OnValidateBackupFile = OnValidateImagefile = OnProcessValidatePartitionSectors = OnProcessValidateSystemSectors = null;
        OnStartImageRestore = OnProcessImageRestore = OnReadDataFromImage = OnWaitForMountedDevice = null;
        OnTargetDeviceFullNonRemovable = OnCreateTargetDriveIdenticalWithSource = OnDefineTargetVolumeSize = null;
    }

    /// <summary>Raises one callback; false when it asks to stop.</summary>
    internal static bool Raise(StatusCallback? callback, ulong status, ulong largeValue = 0, string variable = "", bool isGlobal = false)
    {
        if (callback == null)
        {
            return true;
        }
        var result = callback(new DiskImageEALStatus { Status = status, LargeValue = largeValue, Variable = variable, IsGlobalStatus = isGlobal });
        return result == DiskImageEALStatus.ResultEnum.Success;
    }
}
