// Stand-in for the imaging engine: a region held in an image (the stand-in's images hold none).
namespace MelsaRa.DiskImage.EAL.Lib;

public class ImageRegion
{
}
