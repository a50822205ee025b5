// Stand-in for the imaging engine: the selection of a file backup (files, "folder\*" masks, exclusions).
namespace MelsaRa.DiskImage.EAL.Lib;

public class BackupSet
{
    private BackupSet()
    {
    }

    internal List<string> Criteria { get; } = [];

    internal List<string> Excluded { get; } = [];

    public static BackupSet CreateBackupSet(string name) => new();

    /// <summary>A file, or a folder as "folder\*" (everything below it).</summary>
    public void AddBackupSetCriteria(string pathOrMask) => Criteria.Add(pathOrMask);

    /// <summary>A file or folder (with trailing separator) left out of the backup.</summary>
    public void AddExcludedObject(string path) => Excluded.Add(path);
}
