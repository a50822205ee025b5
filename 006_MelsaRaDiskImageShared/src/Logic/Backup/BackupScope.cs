namespace MelsaRa.DiskImage.Shared.Logic.Backup
{
    /// <summary>
    /// What a backup set takes: the whole computer, chosen drives, chosen files and folders, or all internal drives (whole PC).
    /// </summary>
    public enum BackupScope
    {
        Computer,
        Drives,
        Files,
        CombinedDisksAndFolders,
    }
}
