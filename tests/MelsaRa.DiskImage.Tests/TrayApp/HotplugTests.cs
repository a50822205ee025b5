using MelsaRa.DiskImage.Shared.Logic.Backup;
using MelsaRa.DiskImage.Shared.Logic.Info;
using MelsaRa.DiskImage.Shared.Logic.Scheduling;

namespace MelsaRa.DiskImage.Tests.Tray;

/// <summary>T2: a drive that became ready is matched to the hotplug set it belongs to, as the tray's drive watcher asks.</summary>
public class HotplugTests
{
    // A folder stands for the plugged-in drive: on Linux every path is a drive to DriveInfo (named
    // without a trailing separator, as Linux takes the name for the label).
    private static readonly DriveIdentifier Drive = DriveIdentifier.FromDriveLetter(Path.TrimEndingDirectorySeparator(Path.GetTempPath()))!;

    private static BackupSet NewSet(Schedule.RecurrencePattern recurrence, DriveIdentifier drive) =>
        new BackupSet { Schedule = new Schedule { Recurrence = recurrence }, HotplugDriveIdentifier = drive };

    [Fact]
    public void ArrivedDriveStartsItsHotplugSet()
    {
        var daily = NewSet(Schedule.RecurrencePattern.Daily, Drive);
        var hotplug = NewSet(Schedule.RecurrencePattern.Hotplug, Drive);
        var sets = new BackupSetCollection { daily, hotplug };

        Assert.Same(hotplug, sets.Find(b => b.ShallHotplugRun(Drive.DriveLetter)));
    }

    [Fact]
    public void AnotherVolumeUnderTheSameLetterStartsNothing()
    {
        var otherVolume = new DriveIdentifier { DriveLetter = Drive.DriveLetter, VolumeLabel = "OTHER", DriveFormat = Drive.DriveFormat, TotalSize = Drive.TotalSize + 1 };
        var set = NewSet(Schedule.RecurrencePattern.Hotplug, otherVolume);

        Assert.False(set.ShallHotplugRun(Drive.DriveLetter));
        Assert.False(NewSet(Schedule.RecurrencePattern.Hotplug, Drive).ShallHotplugRun("not-a-drive-" + Guid.NewGuid()));
    }

    [Fact]
    public void SetBackedUpWithinTheNextRunDelayWaits()
    {
        var set = NewSet(Schedule.RecurrencePattern.Hotplug, Drive);
        set.BackupFiles.Add(new BackupFile { BackupCreationTime = DateTime.Now.AddHours(-1) });
        Assert.False(set.ShallHotplugRun(Drive.DriveLetter));

        set.Schedule!.HotplugNextRunDelay = 1800;
        Assert.True(set.ShallHotplugRun(Drive.DriveLetter));
    }
}
