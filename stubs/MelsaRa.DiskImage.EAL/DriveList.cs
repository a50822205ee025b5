// Stand-in for the imaging engine: a list of disks.
namespace MelsaRa.DiskImage.EAL.Lib;

public class DriveList : List<Drive>
{
}
