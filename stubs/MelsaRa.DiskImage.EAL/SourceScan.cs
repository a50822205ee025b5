// Stand-in for the imaging engine: gathers the files and folders of a volume or a backup selection.
using System.Text.RegularExpressions;

namespace MelsaRa.DiskImage.EAL.Lib;

/// <remarks>
/// For an image (<paramref name="keepExcludedFolders"/>) an excluded folder stays listed, empty, as the file system
/// of a sector image still lists it; a file backup leaves it out.
/// </remarks>
internal class SourceScan(IReadOnlyCollection<string> excluded, string archiveFile, bool keepExcludedFolders)
{
    private static readonly StringComparer PathComparer = OperatingSystem.IsWindows() ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal;

    private readonly Dictionary<(int, string), (ArchiveInfo.EntryInfo Entry, string Source)> found = [];
    private readonly string archive = Path.GetFullPath(archiveFile);

    public List<(ArchiveInfo.EntryInfo Entry, string Source)> Items => found.Values.OrderBy(i => i.Entry.Volume).ThenBy(i => i.Entry.Path, PathComparer).ToList();

    /// <summary>Everything below <paramref name="folder"/> (the folder itself too unless it is the root).</summary>
    public void AddFolder(int volume, string root, string folder)
    {
        AddAncestors(volume, root, folder);
        var options = new EnumerationOptions { RecurseSubdirectories = true, IgnoreInaccessible = true, AttributesToSkip = FileAttributes.ReparsePoint };
        foreach (var item in new DirectoryInfo(folder).EnumerateFileSystemInfos("*", options))
        {
            Add(volume, root, item);
        }
    }

    /// <summary>One file, with the folders above it.</summary>
    public void AddFile(int volume, string root, string file)
    {
        AddAncestors(volume, root, Path.GetDirectoryName(file)!);
        Add(volume, root, new FileInfo(file));
    }

    private void AddAncestors(int volume, string root, string folder)
    {
        for (var dir = new DirectoryInfo(folder); dir != null && Relative(root, dir.FullName).Length > 0; dir = dir.Parent)
        {
            Add(volume, root, dir);
        }
    }

    private void Add(int volume, string root, FileSystemInfo item)
    {
        string full = item.FullName;
        bool keep = keepExcludedFolders && item is DirectoryInfo && excluded.Contains(full + Path.DirectorySeparatorChar, StringComparer.OrdinalIgnoreCase);
        if ((IsExcluded(full) && !keep) || full.StartsWith(archive, StringComparison.OrdinalIgnoreCase))
        {
            return;
        }
        string path = Relative(root, full);
        found[(volume, path)] = (new ArchiveInfo.EntryInfo
        {
            Volume = volume,
            Path = path,
            IsDirectory = item is DirectoryInfo,
            Size = item is FileInfo file ? (ulong)file.Length : 0,
            Created = item.CreationTimeUtc.ToFileTimeUtc(),
            Written = item.LastWriteTimeUtc.ToFileTimeUtc(),
            Attributes = (uint)Map(item.Attributes),
            Stored = true,
        }, full);
    }

    /// <summary>A file named exactly, anything below a folder given with a trailing separator, or a wildcard pattern.</summary>
    private bool IsExcluded(string full)
    {
        foreach (string pattern in excluded)
        {
            if (pattern.IndexOfAny(['*', '?']) >= 0 ? Regex.IsMatch(full, "^" + Regex.Escape(pattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase)
                : pattern.EndsWith('\\') || pattern.EndsWith('/') ? (full + Path.DirectorySeparatorChar).StartsWith(pattern, StringComparison.OrdinalIgnoreCase)
                : string.Equals(full, pattern, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }
        return false;
    }

    private static string Relative(string root, string full)
    {
        string relative = Path.GetRelativePath(root, full).Replace('\\', '/');
        return relative == "." ? string.Empty : relative;
    }

    private static DiskImageEAL.FileSystemEntryType Map(FileAttributes attributes)
    {
        var type = DiskImageEAL.FileSystemEntryType.None;
        foreach (var (from, to) in new[]
        {
            (FileAttributes.Directory, DiskImageEAL.FileSystemEntryType.Directory), (FileAttributes.System, DiskImageEAL.FileSystemEntryType.System),
            (FileAttributes.ReadOnly, DiskImageEAL.FileSystemEntryType.ReadOnly), (FileAttributes.Hidden, DiskImageEAL.FileSystemEntryType.Hidden),
            (FileAttributes.Archive, DiskImageEAL.FileSystemEntryType.Archive), (FileAttributes.SparseFile, DiskImageEAL.FileSystemEntryType.SparseFile),
            (FileAttributes.Temporary, DiskImageEAL.FileSystemEntryType.Temporary), (FileAttributes.ReparsePoint, DiskImageEAL.FileSystemEntryType.ReparsePoint),
            (FileAttributes.Compressed, DiskImageEAL.FileSystemEntryType.Compressed), (FileAttributes.Encrypted, DiskImageEAL.FileSystemEntryType.Encrypted),
        })
        {
            if (attributes.HasFlag(from))
            {
                type |= to;
            }
        }
        return type;
    }
}
