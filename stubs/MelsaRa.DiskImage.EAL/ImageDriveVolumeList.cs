// Stand-in for the imaging engine: the volumes of one disk held in an image (the same list as a backup's).
namespace MelsaRa.DiskImage.EAL.Lib;

public class ImageDriveVolumeList(ImageDrive drive) : BackupDriveVolumeList(drive)
{
}
