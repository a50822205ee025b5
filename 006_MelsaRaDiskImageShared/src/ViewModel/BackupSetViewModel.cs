/*
 * Wraps a backup set for the lists and reports. Every shown value is read from the set whenever a
 * binding asks for it, so nothing is cached here. Refresh raises a change with an empty property
 * name, which WPF bindings take to mean that all properties changed, so call it after the set is
 * edited. The static helpers turn the schedule, strategy, retention, image type, compression,
 * format and source into display text from the resources. They need no instance, so reports can
 * use them for a bare set.
 */
using DiskImageEAL = MelsaRa.DiskImage.EAL.Lib.DiskImageEAL;
using MelsaRa.DiskImage.Shared.Configuration.Settings;
using MelsaRa.DiskImage.Shared.Logic.Backup;
using MelsaRa.DiskImage.Shared.Logic.Scheduling;
using MelsaRa.Shared.Lib.UI.MVVM;

namespace MelsaRa.DiskImage.Shared.ViewModel
{
    using Resources = MelsaRa.DiskImage.Resources.Properties.Resources;

    /// <summary>
    /// A backup set as the lists and reports show it.
    /// </summary>
    public class BackupSetViewModel : ObservableObject
    {
        /// <summary>
        /// Kept as given; each property below reads it again on every get.
        /// </summary>
        public BackupSet BackupSet { get; }

        public BackupSetViewModel(BackupSet backupSet)
        {
            BackupSet = backupSet;
        }

        /// <summary>
        /// Tells the bindings that the set changed.
        /// </summary>
        public void Refresh() => RaisePropertyChanged(string.Empty);

        /// <summary>
        /// Tells the bindings that the set's schedule changed.
        /// </summary>
        public void UpdateSchedule() => Refresh();

        /// <summary>
        /// The set's description, else what it backs up.
        /// </summary>
        public string DisplayBackupTitle => !string.IsNullOrEmpty(BackupSet.Description) ? BackupSet.Description : MapBackupSourceText(BackupSet).Replace(Environment.NewLine, ", ");

        /// <summary>
        /// The file extension of the set's backups, e.g. ".omg".
        /// </summary>
        public string FileType => BackupSet.FileExtension;

        public DateTime? LastBackupDate => BackupSet.LastBackupDate;

        public long BackupCount => BackupSet.BackupFiles.CountOfExistingBackups;

        public ulong SizeOfBackups => BackupSet.BackupFiles.SizeOfBackups;

        /// <summary>
        /// The set's schedule in words, e.g. "Daily, from 05/03/2025 18:00".
        /// </summary>
        public string RecurrencePattern => GetScheduleText(BackupSet.Schedule);

        /// <summary>
        /// How many backups the set holds and when the last was made.
        /// </summary>
        public string StatusText => BackupSet.LastBackupDate is DateTime lastBackup
            ? string.Format(Resources.BackupSetViewModel_Status, BackupSet.BackupFiles.CountOfExistingBackups, lastBackup.ToString("g"))
            : Resources.BackupSetViewModel_Status_NoBackup;

        /// <summary>
        /// A null schedule and None share one text, and Hotplug has its own. Any other pattern
        /// looks up ScheduleText_ plus its name, e.g. ScheduleText_Daily, falls back to the bare
        /// enum name when that resource is missing, and adds the start in the general short
        /// date-time pattern. The null case comes first, so schedule is not null in the last arm.
        /// </summary>
        public static string GetScheduleText(Schedule? schedule) => schedule?.Recurrence switch
        {
            null or Schedule.RecurrencePattern.None => Resources.ScheduleText_None,
            Schedule.RecurrencePattern.Hotplug => Resources.ScheduleText_Hotplug,
            _ => string.Format(Resources.ScheduleText_Planned,
                Resources.ResourceManager.GetString("ScheduleText_" + schedule.Recurrence, Resources.Culture) ?? schedule.Recurrence.ToString(),
                schedule.StartBoundary.ToString("g")),
        };

        public static string GetBackupStrategyDisplayText(BackupStrategy? backupStrategy, bool isIncremental)
        {
            // A null or any other strategy gives an empty text.
            var text = backupStrategy switch
            {
                BackupStrategy.Full => Resources.BackupStrategy_Full,
                BackupStrategy.Incremental => Resources.BackupStrategy_Incremental,
                BackupStrategy.Differential => Resources.BackupStrategy_Differential,
                _ => string.Empty,
            };
            // Only Full takes isIncremental into account: Full with isIncremental true yields
            // BackupStrategy_IncrementalOf filled with the Full text, while Incremental and
            // Differential keep their own text.
            return backupStrategy == BackupStrategy.Full && isIncremental ? string.Format(Resources.BackupStrategy_IncrementalOf, text) : text;
        }

        /// <summary>
        /// Empty for a null or disabled policy; otherwise MaxBackupsToRetain is formatted into the
        /// text.
        /// </summary>
        public static string GetRetentionPolicyText(RetentionPolicy? retentionPolicy) =>
            retentionPolicy?.Enabled == true ? string.Format(Resources.RetentionPolicy_Text, retentionPolicy.MaxBackupsToRetain) : string.Empty;

        public static string GetImageTypeText(BackupSet? backupSet) => backupSet?.BackupSettings?.ImageType.ToString() ?? string.Empty;

        public static string GetCompressionTypeText(DiskImageEAL.CompressionTypes? compression) => compression?.ToString() ?? string.Empty;

        /// <summary>
        /// Only VHD and VHDX are named; every other format value shows as OMG.
        /// </summary>
        public static string GetImageFormatText(DiskImageEAL.ImageFormat? imageFormat) => imageFormat switch
        {
            null => string.Empty,
            DiskImageEAL.ImageFormat.VHD => "VHD",
            DiskImageEAL.ImageFormat.VHDX => "VHDX",
            _ => "OMG",
        };

        /// <summary>
        /// Anything but Files scope, a null set included, gets the drives label.
        /// </summary>
        public static string MapBackupSourceLabel(BackupSet? backupSet) =>
            backupSet?.BackupScope == BackupScope.Files ? Resources.BackupSource_Files : Resources.BackupSource_Drives;

        /// <summary>
        /// The backed-up files and folders, or the drives, one a line.
        /// </summary>
        public static string MapBackupSourceText(BackupSet? backupSet) => backupSet?.BackupScope == BackupScope.Files
            ? string.Join(Environment.NewLine, backupSet.SelectedFoldersAndFiles?.Select(p => p.SourcePath) ?? [])
            : string.Join(Environment.NewLine, backupSet?.SelectedDrivesAndPartitions?.Select(p => p.IsDrive ? p.Model : $"{p.Name} {p.VolumeLabel}".Trim()) ?? []);
    }
}
