namespace MelsaRa.DiskStat.FileSystem
{
    /// <summary>
    /// The kind of a node of the tree. Computer, LocalDrives, NetworkDrives and LoadedAnalyses are
    /// sub-roots that group volumes.
    /// </summary>
    public enum AbstractObjectType
    {
        None,
        Root,
        Folder,
        File,
        Volume,
        Computer,
        LocalDrives,
        NetworkDrives,
        CloudRootFolder,
        LoadedAnalyses,
        LoadedImages,
        AllDrives
    }
}
