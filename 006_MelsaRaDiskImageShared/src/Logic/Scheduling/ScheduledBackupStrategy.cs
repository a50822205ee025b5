namespace MelsaRa.DiskImage.Shared.Logic.Scheduling
{
    /// <summary>
    /// The strategy of a scheduled run on one weekday: the set's own, or a fixed one.
    /// </summary>
    public enum ScheduledBackupStrategy
    {
        UsePredefined,
        Full,
        Incremental,
        Differential,
    }
}
