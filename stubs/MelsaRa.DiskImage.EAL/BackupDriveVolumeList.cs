// Stand-in for the imaging engine: the volumes of one disk, or of all disks, held in a file backup.
namespace MelsaRa.DiskImage.EAL.Lib;

public class BackupDriveVolumeList
{
    private readonly List<ImageVolume> volumes;

    public BackupDriveVolumeList(ImageDrive drive)
    {
        volumes = drive.Volumes.ToList();
    }

    public BackupDriveVolumeList(BackupInformation backupInformation)
    {
        volumes = backupInformation.Info.Volumes.Select(v => new ImageVolume(v)).ToList();
    }

    public uint GetCount() => (uint)volumes.Count;

    public ImageVolume Get(uint index) => volumes[(int)index];
}
