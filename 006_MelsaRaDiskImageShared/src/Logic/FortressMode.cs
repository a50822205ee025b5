/*
 * Outside fortress mode, Incremental is turned into Differential. In fortress mode, and for any
 * other type, the requested image type is returned unchanged.
 */
using MelsaRa.DiskImage.EAL.Lib;
using MelsaRa.DiskImage.Shared.Configuration;

namespace MelsaRa.DiskImage.Shared.Logic
{
    internal static class FortressMode
    {
        internal static DiskImageEAL.ImageTypes MapImageType(DiskImageEAL.ImageTypes imageType)
        {
            if (SharedConfig.IsFortressMode)
            {
                return imageType;
            }
            return imageType == DiskImageEAL.ImageTypes.Incremental ? DiskImageEAL.ImageTypes.Differential : imageType;
        }
    }
}
