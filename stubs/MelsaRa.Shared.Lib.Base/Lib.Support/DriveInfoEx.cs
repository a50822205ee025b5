// Stand-in for the maker's base library: a path together with facts about the drive it lies on.
using System.IO;
using System.Xml.Serialization;

namespace MelsaRa.Shared.Lib.Support;

[Serializable]
public class DriveInfoEx
{
    private DriveType? driveType;

    public DriveInfoEx()
    {
    }

    public DriveInfoEx(string path)
    {
        Path = path;
    }

    public string Path { get; set; } = string.Empty;

    private DriveInfo? Drive
    {
        get
        {
            try
            {
                string? root = System.IO.Path.GetPathRoot(Path);
                return string.IsNullOrEmpty(root) || root.StartsWith(@"\\", StringComparison.Ordinal) ? null : new DriveInfo(root);
            }
            catch (ArgumentException)
            {
                return null;
            }
        }
    }

    /// <summary>True for a rooted path without invalid characters.</summary>
    [XmlIgnore]
    public bool IsValid => !string.IsNullOrWhiteSpace(Path) && Path.IndexOfAny(System.IO.Path.GetInvalidPathChars()) < 0 && System.IO.Path.IsPathRooted(Path);

    /// <summary>The drive root (e.g. "D:") or the share of a network path.</summary>
    [XmlIgnore]
    public string DisplayName => (System.IO.Path.GetPathRoot(Path) ?? Path).TrimEnd('\\', '/') is { Length: > 0 } root ? root : Path;

    [XmlIgnore]
    public DriveType DriveType
    {
        get => driveType ??= Path.StartsWith(@"\\", StringComparison.Ordinal) ? DriveType.Network : Drive?.DriveType ?? DriveType.Unknown;
        set => driveType = value;
    }

    [XmlIgnore]
    public bool IsRemovable => DriveType == DriveType.Removable;

    [XmlIgnore]
    public bool IsNetwork => DriveType == DriveType.Network;

    [XmlIgnore]
    public bool IsReady => IsNetwork ? Directory.Exists(Path) : Drive?.IsReady == true;

    [XmlIgnore]
    public ulong AvailableFreeSpace => Drive is { IsReady: true } d ? (ulong)d.AvailableFreeSpace : 0;
}
