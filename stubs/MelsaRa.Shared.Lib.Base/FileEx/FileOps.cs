// Stand-in for the maker's base library: path, file and folder helpers that report failure instead of throwing.
using System.IO;

namespace MelsaRa.Shared.Lib.Base.FileEx;

public static class FileOps
{
    /// <summary>"C:\Data\" gives "C:\Data", "C:\" gives "C:"; a lone separator stays.</summary>
    public static string? RemoveLastDirectorySeparator(this string? path)
        => path is { Length: > 1 } && (path.EndsWith('\\') || path.EndsWith('/')) ? path[..^1] : path;

    /// <summary>True for a full or relative path whose folder and file name hold no invalid characters.</summary>
    public static bool IsValidPathOrFilename(string? path)
    {
        if (string.IsNullOrWhiteSpace(path) || path.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
        {
            return false;
        }
        string name = Path.GetFileName(path);
        return name.Length > 0 && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
    }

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

    /// <summary>A UNC path, e.g. "\\server\share\folder".</summary>
    public static bool IsNetworkPath(this string? path) => path != null && (path.StartsWith(@"\\") || path.StartsWith("//"));

    /// <summary>A path on a mapped network drive (a drive letter the system reports as network).</summary>
    public static bool IsNetworkDrive(string? path)
    {
        try
        {
            string? root = string.IsNullOrEmpty(path) || path.IsNetworkPath() ? null : Path.GetPathRoot(path);
            return !string.IsNullOrEmpty(root) && new DriveInfo(root).DriveType == DriveType.Network;
        }
        catch (ArgumentException)
        {
            return false;
        }
    }

    public static bool Exists(string? path) => !string.IsNullOrEmpty(path) && File.Exists(path);

    public static bool DirectoryExists(string? path) => !string.IsNullOrEmpty(path) && Directory.Exists(path);

    public static bool CreateDirectory(string? path)
    {
        try
        {
            Directory.CreateDirectory(path!);
            return true;
        }
        catch (Exception exc) when (exc is IOException or UnauthorizedAccessException or ArgumentException or NotSupportedException)
        {
            return false;
        }
    }

    /// <summary>True when the folder of <paramref name="path"/> (a file path) exists or could be made below an existing, writable folder.</summary>
    public static bool? CanDirectoryBeCreated(string path)
    {
        try
        {
            string? folder = Path.GetDirectoryName(Path.GetFullPath(path));
            while (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
            {
                if (File.Exists(folder))
                {
                    return false;
                }
                folder = Path.GetDirectoryName(folder);
            }
            if (string.IsNullOrEmpty(folder))
            {
                return false;
            }
            string probe = Path.Combine(folder, Path.GetRandomFileName());
            Directory.CreateDirectory(probe);
            Directory.Delete(probe);
            return true;
        }
        catch (Exception exc) when (exc is IOException or UnauthorizedAccessException or ArgumentException or NotSupportedException)
        {
            return false;
        }
    }

    public static bool Delete(string? path)
    {
        try
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            return true;
        }
        catch (Exception exc) when (exc is IOException or UnauthorizedAccessException or ArgumentException)
        {
            return false;
        }
    }

    /// <summary>Deletes a folder only if it holds nothing.</summary>
    public static bool DeleteEmptyFolder(string? path)
    {
        try
        {
            if (!Directory.Exists(path) || Directory.EnumerateFileSystemEntries(path).Any())
            {
                return false;
            }
            Directory.Delete(path);
            return true;
        }
        catch (Exception exc) when (exc is IOException or UnauthorizedAccessException or ArgumentException)
        {
            return false;
        }
    }

    public static string? GetDirectoryName(string? path) => string.IsNullOrEmpty(path) ? null : Path.GetDirectoryName(path);

    public static string? RemoveMaxPathPrefix(string? path) =>
        path != null && path.StartsWith(@"\\?\", StringComparison.Ordinal) ? path[4..] : path;
}
