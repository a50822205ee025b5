namespace MelsaRa.DiskStat.FileSystem
{
    /// <summary>
    /// Where a node of the tree comes from: the live system, a saved analysis, or an image or backup
    /// file (the container file itself, or a drive held in it).
    /// </summary>
    public enum AbstractType
    {
        Native,
        Virtual,
        ImageDrive,
        ImageContainer,
        BackupDrive,
        BackupContainer
    }
}
