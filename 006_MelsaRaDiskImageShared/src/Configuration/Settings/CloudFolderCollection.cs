namespace MelsaRa.DiskImage.Shared.Configuration.Settings
{
    /// <summary>
    /// Folders kept in the cloud; their files are left out of file backups.
    /// </summary>
    [Serializable]
    public class CloudFolderCollection
    {
        public FileFolderObjectCollection ExcludedFileObjects { get; set; } = new FileFolderObjectCollection();
    }
}
