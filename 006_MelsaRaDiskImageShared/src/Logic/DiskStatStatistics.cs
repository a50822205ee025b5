/*
 * Keeps per-category space totals with the UTC time they were set, and works out total and free
 * space over all non-external partitions from the shared partition list. Set copies the three
 * totals and stamps the current time; IsValid treats data as fresh for under a day. TotalSpace and
 * TotalSpaceAvailable are computed on first read by UpdateSpace and kept after that, since nothing
 * here resets them.
 */
using System.Timers;
using MelsaRa.DiskImage.Shared.Configuration;
using MelsaRa.DiskImage.Shared.Logic.Backup;

namespace MelsaRa.DiskImage.Shared.Logic;

public class DiskStatStatistics
{
    public ulong SystemSpace { get; set; }
    public ulong ProgramsSpace { get; set; }
    public ulong UsersSpace { get; set; }

    public DateTime? TimeStampUtc { get; set; }

    public DateTime Set(DiskStatStatistics other)
    {
        this.SystemSpace = other.SystemSpace;
        this.ProgramsSpace = other.ProgramsSpace;
        this.UsersSpace = other.UsersSpace;
        this.TimeStampUtc = DateTime.UtcNow;
        return this.TimeStampUtc!.Value;
    }

    public bool IsValid
    {
        get
        {
            if (TimeStampUtc.HasValue)
            {
                DateTime utc = DateTime.UtcNow;
                var diff = utc.Subtract(TimeStampUtc.Value);
                // Example: a stamp 23 hours 59 minutes old is valid, one exactly 24 hours old is
                // not. Without a stamp, the data is never valid.
                return diff.TotalMinutes < (24 * 60); // one day;
            }

            return false;
        }
    }

    private static ulong? _TotalSpace;
    public static ulong TotalSpace
    {
        get
        {
            if (_TotalSpace == null)
            {
                UpdateSpace();
            }
            return _TotalSpace.Value;
        }
    }
    private static ulong? _TotalSpaceAvailable;
    public static ulong TotalSpaceAvailable
    {
        get
        {
            if (_TotalSpaceAvailable == null)
            {
                UpdateSpace();
            }

            return _TotalSpaceAvailable.Value;
        }
    }

    /// <summary>
    /// Skips partitions flagged IsDrive and partitions on external disks. A partition with no known
    /// Free adds 0 to the free total.
    /// </summary>
    private static void UpdateSpace()
    {
        _TotalSpace = 0UL;
        _TotalSpaceAvailable = 0UL;
        List<DiskImagePartition> all_parts = SharedGlobals.DiskImageControl.DiskImagePartitionList;
        foreach (DiskImagePartition part in all_parts)
        {
            if (part.IsDrive)
                continue;
            if (part.ParentDisk?.IsExternal ?? false)
                continue;
            _TotalSpace += part.Size;
            _TotalSpaceAvailable += part.Free ?? 0;
        }
    }

    /// <summary>
    /// Example: 500 GB total and 120 GB free give 380 GB used.
    /// </summary>
    public static ulong TotalSpaceUsed => TotalSpace - TotalSpaceAvailable;
}
