using MelsaRa.DiskImage.Shared.Logic.Backup;
using MelsaRa.DiskImage.Shared.Logic.Scheduling;
using BackupSet = MelsaRa.DiskImage.Shared.Logic.Backup.BackupSet;

namespace MelsaRa.DiskImage.Tests.Shared;

/// <summary>W6/T2: a set scheduled for hotplug knows the drive of its target, which the tray app matches.</summary>
[Collection(nameof(PortableData))]
public class HotplugScheduleTests(PortableData data)
{
    private BackupSet NewSet(Schedule.RecurrencePattern recurrence)
    {
        var backupSet = new BackupSet { Schedule = new Schedule { Recurrence = recurrence } };
        backupSet.BackupSettings.TargetFolders.AddPath(data.Folder);
        backupSet.UpdateHotplugDrive();
        return backupSet;
    }

    [Fact]
    public void HotplugSetRunsWhenItsTargetDriveArrives()
    {
        var backupSet = NewSet(Schedule.RecurrencePattern.Hotplug);

        Assert.NotNull(backupSet.HotplugDriveIdentifier);
        Assert.True(backupSet.ShallHotplugRun(Path.GetPathRoot(data.Folder)!));
    }

    [Fact]
    public void PlannedSetGetsNoHotplugDrive()
    {
        var backupSet = NewSet(Schedule.RecurrencePattern.Daily);

        Assert.Null(backupSet.HotplugDriveIdentifier);
        Assert.False(backupSet.ShallHotplugRun(Path.GetPathRoot(data.Folder)!));
    }
}
