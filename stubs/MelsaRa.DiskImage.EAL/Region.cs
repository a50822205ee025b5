// Stand-in for the imaging engine: an unformatted region of a disk (the stand-in's disks have none).
namespace MelsaRa.DiskImage.EAL.Lib;

public class Region
{
    [Flags]
    public enum RegionFlags
    {
        Unknown = 0,
        MBRPartition = 0x1,
        GPTPartition = 0x2,
        LDMPartition = 0x4,
        SONYBlock = 0x8,
        MicrosoftReserved = 0x10,
        BASICDATAPARTITION = 0x20,
        MicrosoftRecovery = 0x40,
        MicrosoftLDMMetadata = 0x80,
    }

    public Region(ulong offset, ulong size, RegionFlags flags)
    {
        Offset = offset;
        Size = size;
        Flags = flags;
    }

    private ulong Offset { get; }

    private ulong Size { get; }

    private RegionFlags Flags { get; }

    public ulong GetOffset() => Offset;

    public ulong GetSize() => Size;

    public RegionFlags GetFlags() => Flags;
}
