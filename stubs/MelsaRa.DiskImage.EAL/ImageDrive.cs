// Stand-in for the imaging engine: a disk held in an image (or a file backup).
namespace MelsaRa.DiskImage.EAL.Lib;

public class ImageDrive
{
    internal ImageDrive(ArchiveInfo info, int index)
    {
        Info = info;
        Index = index;
    }

    internal ArchiveInfo Info { get; }

    internal int Index { get; }

    internal IEnumerable<ImageVolume> Volumes => Info.Volumes.Where(v => v.Disk == Index).Select(v => new ImageVolume(v));

    public uint GetIndex() => (uint)Index;

    public string GetModel() => Info.Volumes.FirstOrDefault(v => v.Disk == Index)?.Model ?? string.Empty;

    public ulong GetSize() => Info.Volumes.Where(v => v.Disk == Index).Aggregate(0UL, (sum, v) => sum + v.Size);

    /// <summary>Mounts the disk's volumes (extracted to a folder); null on failure.</summary>
    public Drive? MountFromImage(string imageFile, string password) => Mounter.Mount(imageFile, password, Volumes.ToList(), null);
}
