// Stand-in for the imaging engine: a list of regions.
namespace MelsaRa.DiskImage.EAL.Lib;

public class RegionList : List<Region>
{
}
