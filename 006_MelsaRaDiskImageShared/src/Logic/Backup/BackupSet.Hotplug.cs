using MelsaRa.DiskImage.Shared.Logic.Info;

namespace MelsaRa.DiskImage.Shared.Logic.Backup
{
    /// <summary>
    /// A set whose schedule is Hotplug runs when its drive is plugged in: the tray app asks, then
    /// writes the set's hotplug event, which starts its scheduled task.
    /// </summary>
    public partial class BackupSet
    {
        /// <summary>
        /// The drive whose arrival starts the set; kept in the set's file.
        /// </summary>
        public DriveIdentifier? HotplugDriveIdentifier { get; set; }

        public bool IsHotplug => Schedule?.IsHotplug == true;

        /// <summary>
        /// A hotplug set's drive is the one its backups go to, as it is now; null when that drive
        /// isn't ready (or is a network share).
        /// </summary>
        public void UpdateHotplugDrive()
        {
            if (IsHotplug)
                HotplugDriveIdentifier = DriveIdentifier.FromDriveLetter(Path.GetPathRoot(CreateNewBackupFile().Filename)!);
        }

        /// <summary>
        /// The drive now at the letter is the set's hotplug drive, and the set's last backup is at
        /// least the schedule's HotplugNextRunDelay ago.
        /// </summary>
        public bool ShallHotplugRun(string driveLetter)
        {
            if (!IsHotplug || HotplugDriveIdentifier == null)
                return false;
            var drive = DriveIdentifier.FromDriveLetter(driveLetter);
            if (drive == null || !HotplugDriveIdentifier.Matches(drive))
                return false;
            return LastBackupDate == null || DateTime.Now - LastBackupDate.Value >= TimeSpan.FromSeconds(Schedule!.HotplugNextRunDelay);
        }
    }
}
