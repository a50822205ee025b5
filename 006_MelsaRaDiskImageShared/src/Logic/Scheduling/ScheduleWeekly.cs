using Microsoft.Win32.TaskScheduler;

namespace MelsaRa.DiskImage.Shared.Logic.Scheduling
{
    /// <summary>
    /// The weekdays of a weekly schedule; a day without a strategy has no run.
    /// </summary>
    [Serializable]
    public class ScheduleWeekly
    {
        public ScheduledBackupStrategy? Sunday { get; set; }
        public ScheduledBackupStrategy? Monday { get; set; }
        public ScheduledBackupStrategy? Tuesday { get; set; }
        public ScheduledBackupStrategy? Wednesday { get; set; }
        public ScheduledBackupStrategy? Thursday { get; set; }
        public ScheduledBackupStrategy? Friday { get; set; }
        public ScheduledBackupStrategy? Saturday { get; set; }

        /// <summary>
        /// The strategy for a day, 0 = Sunday as DayOfWeek counts.
        /// </summary>
        public ScheduledBackupStrategy? GetStrategyForDay(int dayOfWeek) => dayOfWeek switch
        {
            0 => Sunday, 1 => Monday, 2 => Tuesday, 3 => Wednesday, 4 => Thursday, 5 => Friday, 6 => Saturday,
            _ => null,
        };

        /// <summary>
        /// The days with a run, for the task's weekly trigger; Sunday when none is chosen.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public DaysOfTheWeek Convert2DaysOfTheWeek
        {
            get
            {
                DaysOfTheWeek days = 0;
                for (int i = 0; i < 7; i++)
                {
                    if (GetStrategyForDay(i).HasValue)
                        days |= (DaysOfTheWeek)(1 << i);
                }
                return days == 0 ? DaysOfTheWeek.Sunday : days;
            }
        }

        public ScheduleWeekly Clone() => (ScheduleWeekly)MemberwiseClone();
    }
}
