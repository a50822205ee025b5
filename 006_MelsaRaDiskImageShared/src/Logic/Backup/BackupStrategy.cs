namespace MelsaRa.DiskImage.Shared.Logic.Backup
{
    /// <summary>
    /// Whether a backup is full or builds on earlier ones; the order (0, 1, 2) is stored.
    /// </summary>
    public enum BackupStrategy
    {
        Full,
        Incremental,
        Differential,
    }
}
