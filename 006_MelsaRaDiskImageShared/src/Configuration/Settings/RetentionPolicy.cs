namespace MelsaRa.DiskImage.Shared.Configuration.Settings
{
    /// <summary>
    /// How many backups of a set are kept; older ones are deleted after a new backup.
    /// </summary>
    [Serializable]
    public class RetentionPolicy
    {
        public bool Enabled { get; set; }
        public int MaxBackupsToRetain { get; set; } = 5;
    }
}
