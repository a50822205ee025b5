namespace MelsaRa.DiskImage.Shared.Report
{
    /// <summary>
    /// What started an operation.
    /// </summary>
    public enum InitiationSource
    {
        Manual,
        ScheduledTask,
        HotplugEvent,
    }
}
