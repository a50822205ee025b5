// Stand-in for the imaging engine: a volume held in an image (or a file backup).
namespace MelsaRa.DiskImage.EAL.Lib;

public class ImageVolume
{
    internal ImageVolume(ArchiveInfo.VolumeInfo volume)
    {
        Data = volume;
    }

    internal ArchiveInfo.VolumeInfo Data { get; }

    public uint GetID() => (uint)Data.Id;

    public string GetLabel() => Data.Label;

    /// <summary>The root the volume was taken from, e.g. "C:\".</summary>
    public string GetName() => Data.Name;

    public ulong GetSize() => Data.Size;

    public ulong GetFreeSpace() => Data.Free;

    public DiskImageEAL.FileSystemType? GetFilesystem() => Data.FileSystem;

    public bool IsSystemVolume() => Data.IsSystem;

    /// <summary>Mounts the volume (extracted to a folder) under <paramref name="targetLetter"/>; null on failure.</summary>
    public Drive? MountFromImage(string imageFile, string password, string targetLetter) => Mounter.Mount(imageFile, password, [this], targetLetter);
}
