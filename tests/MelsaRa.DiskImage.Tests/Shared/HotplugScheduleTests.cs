using MelsaRa.DiskImage.Shared.Logic.Scheduling;
using BackupSet = MelsaRa.DiskImage.Shared.Logic.Backup.BackupSet;

namespace MelsaRa.DiskImage.Tests.Shared;

/// <summary>W6/T2: a set scheduled for hotplug knows the drive of its target, which the tray app matches.</summary>
[Collection(nameof(PortableData))]
public class HotplugScheduleTests(PortableData data)
{
    [Fact]
    public void HotplugSetRunsWhenItsTargetDriveArrives()
    {
        var backupSet = new BackupSet { Schedule = new Schedule { Recurrence = Schedule.RecurrencePattern.Hotplug } };
        backupSet.BackupSettings.TargetFolders.AddPath(data.Folder);

        backupSet.UpdateHotplugDrive();

        Assert.NotNull(backupSet.HotplugDriveIdentifier);
        Assert.True(backupSet.ShallHotplugRun(Path.GetPathRoot(data.Folder)!));
    }
}
