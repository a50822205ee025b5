// Stand-in for the imaging engine: the information held in an image (.omg/.vhd/.vhdx, a zip archive).
using System.Security;

namespace MelsaRa.DiskImage.EAL.Lib;

public class ImageInformation
{
    private ImageInformation(string file, ArchiveInfo info)
    {
        File = file;
        Info = info;
    }

    internal string File { get; }

    internal ArchiveInfo Info { get; }

    /// <summary>Reads an image's info entry; null when the file is no image of this engine.</summary>
    public static ImageInformation? Create(string file)
    {
        var info = Archive.TryReadInfo(file);
        return info != null && !info.IsBackup ? new ImageInformation(file, info) : null;
    }

    public string GetID() => Info.Id;

    public DiskImageEAL.EncryptionTypes? GetEncryptionType() => Info.Encryption;

    public string GetCreationDate() => Info.Created;

    public string GetCreationComputer() => Info.Computer;

    public string GetCreationUser() => Info.User;

    public string GetComments() => Info.Comments;

    public DiskImageEAL.ImageTypes GetImageType() => Info.Type;

    /// <summary>The exclusions, each relative to the volume it lies on ("C:\Temp\" gives "\Temp\").</summary>
    public IEnumerable<string> GetExcludedEntries() => Info.Excluded.Select(e => Info.Volumes
        .Where(v => e.StartsWith(v.Name, StringComparison.OrdinalIgnoreCase))
        .Select(v => "\\" + e[v.Name.Length..].TrimStart('\\', '/').Replace('/', '\\')).FirstOrDefault() ?? e);

    public bool IsIncrementalImage() => Info.Parents.Count > 0;

    public IEnumerable<string> GetParentList() => Info.Parents;

    public IEnumerable<string> GetParentListIDs() => Info.ParentIds;

    public ImageDriveList GetDriveList() => new(Info);

    public ulong GetDiskCount() => GetDriveList().GetDriveCount();

    /// <summary>The file tree of one volume; null when the password does not match the one given at creation.</summary>
    public DiskImageFileSystem? GetVolumeFileSystem(int volumeId, SecureString? password)
    {
        if (!Archive.CheckPassword(Info, password) || Info.Volumes.All(v => v.Id != volumeId))
        {
            return null;
        }
        return DiskImageFileSystem.Open(File, Info, volumeId);
    }
}
