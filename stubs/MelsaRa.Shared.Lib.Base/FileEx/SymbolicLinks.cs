// Stand-in for the maker's base library: where a symbolic link or junction points.
using System.IO;

namespace MelsaRa.Shared.Lib.Base.FileEx;

public static class SymbolicLinks
{
    /// <summary>The final target of a link; the path itself when it is no link.</summary>
    public static string? GetTarget(string path)
    {
        try
        {
            var info = new DirectoryInfo(path);
            return info.LinkTarget != null ? info.ResolveLinkTarget(true)?.FullName ?? path : path;
        }
        catch (Exception exc) when (exc is IOException or UnauthorizedAccessException or ArgumentException)
        {
            return path;
        }
    }
}
