/*
 * Supplies size and label figures for a volume, and a length for a file, without the caller having
 * to check the source. Loaded volumes and virtual files return the values already cached on the
 * node, while the others query the live file system.
 */
using MelsaRa.Shared.Lib.Base.FileEx;
using System;
using System.IO;

namespace MelsaRa.DiskStat.FileSystem
{
    public class AbstractDriveInfo
    {
        public String VolumeLabel { get; } = String.Empty;
        public Int64 TotalSize { get; }
        public Int64 AvailableFreeSpace { get; }

        /// <summary>
        /// A native volume is looked up by its logical disk volume string. If that string is empty
        /// or the drive is not ready, the values stay 0 and empty, as they do for a null volume.
        /// </summary>
        public AbstractDriveInfo(AbstractVolume volume)
        {
            if (volume != null)
            {
                if (volume.IsVirtual || volume.IsImageDriveOrContainer || volume.IsBackupDriveOrContainer)
                {
                    TotalSize = volume.TotalSize;
                    AvailableFreeSpace = volume.AvailableFreeSpace;
                    VolumeLabel = volume.VolumeLabel;
                }
                else if(!String.IsNullOrEmpty(volume.LogicalDiskVolume))
                {
                    DriveInfo? di = new DriveInfo(volume.LogicalDiskVolume);
                    if (di.IsReady)
                    {
                        TotalSize = di.TotalSize;
                        AvailableFreeSpace = di.AvailableFreeSpace;
                        VolumeLabel = di.VolumeLabel;
                    }
                }
            }
        }
    }
    public class AbstractFileInfo
    {
        public Int64 Length { get; }
        public AbstractFileInfo(AbstractFile file)
        {
            // IsVirtual holds only for AbstractType.Virtual, so image and backup files also take
            // the FileInfo path here. Any exception, such as for a missing file, gives length 0.
            // The path is first passed through FileOps.PrependMaxPathPrefix.
            if (!file.IsVirtual)
            {
                try
                {
                    FileInfo? fi = new FileInfo(FileOps.PrependMaxPathPrefix(file.FullPath));
                    Length = fi.Length;
                }
                catch
                {
                    Length = 0;
                }
            }
            else
            {
                Length = file.Size;
            }
        }
    }
}
