// Stand-in for the imaging engine: "mounts" image volumes by extracting their files into a folder.
namespace MelsaRa.DiskImage.EAL.Lib;

internal static class Mounter
{
    public static Drive? Mount(string imageFile, string password, List<ImageVolume> volumes, string? targetLetter) => null;
}
