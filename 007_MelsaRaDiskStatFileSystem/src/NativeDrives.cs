using MelsaRa.Shared.Lib.Base.FileEx;
using System.Collections.Generic;
using System.IO;

namespace MelsaRa.DiskStat.FileSystem
{
    /// <summary>
    /// Lists the local machine's drives as NativeDrive entries, filtered by the two flags.
    /// </summary>
    public class NativeDrives
    {
        /// <summary>
        /// Gets all drives.
        /// </summary>
        /// <param name="allowRemovableDrives">if set to <c>true</c> [allow removable drives].</param>
        /// <param name="hideDrivesNotReady">if set to <c>true</c> [hide drives not ready].</param>
        /// <returns></returns>
        public static List<NativeDrive> GetAllDrives(bool allowRemovableDrives, bool hideDrivesNotReady)
        {
            List<NativeDrive> drives = new List<NativeDrive>();

            // Each NativeDrive reads its size and label in its constructor, so listing queries
            // every drive.
            foreach (DriveInfo driveInfo in DriveInfo.GetDrives())
            {
                NativeDrive drive = new NativeDrive(driveInfo);

                // CD-ROM drives are treated like removable drives: both are skipped unless
                // allowRemovableDrives is set. Drives that are not ready are skipped only when
                // hideDrivesNotReady is set.
                if ((!allowRemovableDrives && (drive.IsRemovable || drive.DriveType == DriveType.CDRom)) || (hideDrivesNotReady && !drive.IsReady))
                {
                    continue;
                }

                drives.Add(drive);
            }
            return drives;
        }

    }
}
