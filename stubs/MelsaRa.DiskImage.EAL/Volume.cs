// Stand-in for the imaging engine: a volume of the machine, the root folder of one System.IO.DriveInfo.
namespace MelsaRa.DiskImage.EAL.Lib;

public class Volume
{
    internal Volume(Drive drive, string root, DriveInfo? info)
    {
        Drive = drive;
        Root = root;
        Info = info;
    }

    internal Drive Drive { get; }

    internal string Root { get; }

    /// <summary>The machine's drive behind this volume; null for a folder.</summary>
    private DriveInfo? Info { get; }

    internal DriveType DriveType => Info?.DriveType ?? DriveType.Fixed;

    public string GetVolumeDeviceName() => @"\\.\Volume:" + Root;

    /// <summary>"C:" for a lettered drive, else empty.</summary>
    public string GetDriveLetter() => Root.Length >= 2 && Root[1] == ':' ? Root[..2] : string.Empty;

    public string GetLabel()
    {
        try
        {
            return Info?.IsReady == true ? Info.VolumeLabel : Path.GetFileName(Root.TrimEnd('/', '\\'));
        }
        catch (Exception exc) when (exc is IOException or UnauthorizedAccessException)
        {
            return string.Empty;
        }
    }

    public ulong GetSize()
    {
        var info = Info;
        if (info?.IsReady == true)
        {
            return (ulong)info.TotalSize;
        }
        return Directory.Exists(Root) ? (ulong)new DirectoryInfo(Root).EnumerateFiles("*", SearchOption.AllDirectories).Sum(f => f.Length) : 0;
    }

    /// <summary>The room left; a folder has the room of the drive that holds it.</summary>
    public ulong GetFreeSpace()
    {
        var info = Info ?? (Directory.Exists(Root) ? new DriveInfo(Path.GetPathRoot(Path.GetFullPath(Root))!) : null);
        return info?.IsReady == true ? (ulong)info.AvailableFreeSpace : 0;
    }

    public DiskImageEAL.FileSystemType? GetFilesystem() => DiskImageEAL.ParseFileSystem(Info?.IsReady == true ? Info.DriveFormat : null);

    /// <summary>True for the volume holding the operating system.</summary>
    public bool IsSystemVolume()
    {
        string system = Path.GetPathRoot(Environment.SystemDirectory) ?? "/";
        return string.Equals(Path.GetFullPath(Root).TrimEnd('/', '\\'), system.TrimEnd('/', '\\'), StringComparison.OrdinalIgnoreCase);
    }
}
