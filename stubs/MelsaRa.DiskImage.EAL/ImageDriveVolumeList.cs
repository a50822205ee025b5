// Stand-in for the imaging engine: the volumes of one disk held in an image.
namespace MelsaRa.DiskImage.EAL.Lib;

public class ImageDriveVolumeList
{
    private readonly List<ImageVolume> volumes;

    public ImageDriveVolumeList(ImageDrive drive)
    {
        volumes = drive.Volumes.ToList();
    }

    public uint GetCount() => (uint)volumes.Count;

    public ImageVolume Get(uint index) => volumes[(int)index];
}
