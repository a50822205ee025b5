// Stand-in for the imaging engine: a region held in an image (the stand-in's images hold none).
namespace MelsaRa.DiskImage.EAL.Lib;

public class ImageRegion
{
    public ImageRegion(ulong offset, ulong size, Region.RegionFlags flags)
    {
        Offset = offset;
        Size = size;
        Flags = flags;
    }

    private ulong Offset { get; }

    private ulong Size { get; }

    private Region.RegionFlags Flags { get; }

    public ulong GetOffset() => Offset;

    public ulong GetSize() => Size;

    public Region.RegionFlags GetFlags() => Flags;
}
