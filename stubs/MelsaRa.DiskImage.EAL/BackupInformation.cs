// Stand-in for the imaging engine: the information held in a file backup (.obk, a zip archive).
using System.Security;

namespace MelsaRa.DiskImage.EAL.Lib;

public class BackupInformation
{
    private BackupInformation(string file, ArchiveInfo info)
    {
        File = file;
        Info = info;
    }

    internal string File { get; }

    internal ArchiveInfo Info { get; }

    /// <summary>Reads a backup's info entry; null when the file is no file backup of this engine.</summary>
    public static BackupInformation? Create(string file)
    {
        var info = Archive.TryReadInfo(file);
        return info != null && info.IsBackup ? new BackupInformation(file, info) : null;
    }

    public string GetBackupCreationDate() => Info.Created;

    public DiskImageEAL.EncryptionTypes? GetEncryptionType() => Info.Encryption;

    public string GetBackupCreationComputer() => Info.Computer;

    public string GetBackupCreationUser() => Info.User;

    public string GetBackupComments() => Info.Comments;

    public bool IsIncrementalBackup() => Info.Parents.Count > 0;

    public IEnumerable<string> GetBackupParentList() => Info.Parents;

    public ulong? GetFileAndFolderCount() => (ulong)Info.Entries.Count;

    public ImageDriveList GetBackupDriveList() => new(Info);

    /// <summary>The backup's whole file tree; null when the password does not match the one given at creation.</summary>
    public DiskImageFileSystem? GetFileSystem(SecureString? password)
    {
        return Archive.CheckPassword(Info, password) ? DiskImageFileSystem.Open(File, Info, null) : null;
    }
}
