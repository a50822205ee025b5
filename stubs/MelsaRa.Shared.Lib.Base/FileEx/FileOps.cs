// Stand-in for the maker's base library: path helpers (only the members the product calls).
using System.IO;

namespace MelsaRa.Shared.Lib.Base.FileEx;

public static class FileOps
{
    /// <summary>"C:\Data\" gives "C:\Data", "C:\" gives "C:"; a lone separator stays.</summary>
    public static string? RemoveLastDirectorySeparator(this string? path)
        => path is { Length: > 1 } && (path.EndsWith('\\') || path.EndsWith('/')) ? path[..^1] : path;

    /// <summary>"C:\Data" gives "C:\Data\"; null stays null.</summary>
    public static string? AddMissingDirectorySeparator(string? path)
        => path == null || path.EndsWith('\\') || path.EndsWith('/') ? path : path + Path.DirectorySeparatorChar;

    /// <summary>Adds the Windows long-path prefix (\\?\ or \\?\UNC\) to a full path; other systems need none.</summary>
    public static string PrependMaxPathPrefix(string path)
    {
        if (!OperatingSystem.IsWindows() || path.StartsWith(@"\\?\") || !Path.IsPathFullyQualified(path))
        {
            return path;
        }
        return path.StartsWith(@"\\") ? @"\\?\UNC\" + path[2..] : @"\\?\" + path;
    }
}
