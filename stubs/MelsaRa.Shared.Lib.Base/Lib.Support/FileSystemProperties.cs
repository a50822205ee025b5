// Stand-in for the maker's base library: size and free space of a drive, read without hanging on a dead network drive.
using System.IO;

namespace MelsaRa.Shared.Lib.Support;

public class FileSystemProperties
{
    public long FreeBytes { get; private set; }

    /// <summary>Null when the drive isn't ready or doesn't answer within <paramref name="timeoutMilliseconds"/>.</summary>
    public static FileSystemProperties? GetProperties(string driveRoot, int timeoutMilliseconds)
    {
        var read = Task.Run(() =>
        {
            var drive = new DriveInfo(driveRoot);
            return drive.IsReady ? new FileSystemProperties { FreeBytes = drive.AvailableFreeSpace } : null;
        });
        try
        {
            return read.Wait(timeoutMilliseconds) ? read.Result : null;
        }
        catch (AggregateException)
        {
            return null;
        }
    }
}
