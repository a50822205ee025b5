// Stand-in for the imaging engine: the disks held in an image or file backup.
namespace MelsaRa.DiskImage.EAL.Lib;

public class ImageDriveList
{
    private readonly List<ImageDrive> drives;

    internal ImageDriveList(ArchiveInfo info)
    {
        drives = info.Volumes.Select(v => v.Disk).Distinct().Order().Select(d => new ImageDrive(info, d)).ToList();
    }

    public ulong GetDriveCount() => (ulong)drives.Count;

    public ImageDrive Get(uint index) => drives[(int)index];
}
