/*
 * Loads drive descriptions from analysis database files, one VirtualDrive per file, and tags each
 * drive with the path of the file it came from.
 */
using System;
using System.Collections.Generic;
using MelsaRa.DiskStat.FileSystem.Database;
using MelsaRa.Shared.Lib.Base.Logging;

namespace MelsaRa.DiskStat.FileSystem;

public class VirtualDrives
{
    public static List<VirtualDrive> GetAllDrives(List<string> analysisFilePaths)
    {
        var virtualDrives = new List<VirtualDrive>();
        try
        {
            Internals.Log?.Debug("GetAllDrives");

            // A failing file is skipped silently, so one bad database does not drop the drives
            // already loaded.
            foreach (var analysisFilePath in analysisFilePaths)
            {
                try
                {
                    var vd = LoadOneDrive(analysisFilePath);
                    if (vd != null)
                    {
                        virtualDrives.Add(vd);
                    }
                }
                catch
                {
                    // ignored
                }
            }
        }
        catch (Exception e)
        {
            Internals.Log?.Error(nameof(GetAllDrives), e);
        }

        return virtualDrives;
    }

    public static VirtualDrive? LoadOneDrive(string fullPath)
    {
        Internals.Log?.Debug("FileDatabase: " + fullPath);
        try
        {
            // Only the first volume the database lists is returned, and the using block disposes
            // the database even when returning from inside the loop. No volume, or an exception,
            // gives null; an exception is logged first.
            using (var fileDatabase = new FileDatabase(fullPath))
            {
                var vdList = fileDatabase.FindVolumes();

                foreach (var vd in vdList)
                {
                    Internals.Log?.Debug($"VirtualDriveList: DateCreated={vd.DateCreated}");
                    vd.DatabasePath = fullPath;
                    return vd;
                }
            }
        }
        catch (Exception e)
        {
            Internals.Log?.Error(nameof(FileDatabase), e);
        }

        return null;
    }
}
