// Stand-in for the imaging engine: a disk of the machine. Each drive of System.IO.DriveInfo is one disk
// with one volume; a mounted image is a disk whose files lie in a folder.
namespace MelsaRa.DiskImage.EAL.Lib;

public class Drive
{
    private readonly string? mountFolder;

    /// <summary>A disk whose single volume is the folder or drive root <paramref name="rootPath"/>.</summary>
    public Drive(string rootPath) : this(rootPath, null, null)
    {
    }

    internal Drive(string rootPath, DriveInfo? info, string? mountFolder)
    {
        this.mountFolder = mountFolder;
        Volume = new Volume(this, rootPath, info);
    }

    internal Volume Volume { get; }

    public string GetDriveDeviceName() => @"\\.\Disk:" + Volume.Root;

    public string GetModel() => mountFolder != null ? "Mounted image" : "Disk " + Volume.Root;

    public ulong GetSize() => Volume.GetSize();

    internal ulong GetFreeSpace() => Volume.GetFreeSpace();

    public bool IsRemovable() => Volume.DriveType == DriveType.Removable;

    public VolumeList GetVolumes() => [Volume];

    /// <summary>The stand-in's disks have no regions outside their volume.</summary>
    public RegionList GetRegions() => [];

    public bool IsMounted() => mountFolder != null && Directory.Exists(mountFolder);

    /// <summary>Removes a mounted image's folder, and the disk from the list of mounted ones; 0 = OK.</summary>
    public uint? Unmount()
    {
        try
        {
            if (IsMounted())
            {
                Directory.Delete(mountFolder!, true);
            }
            Mounter.Unmounted(this);
            return 0;
        }
        catch (Exception exc) when (exc is IOException or UnauthorizedAccessException)
        {
            return (uint)DiskImageEAL.EngineErrors.VolumeLock;
        }
    }
}
