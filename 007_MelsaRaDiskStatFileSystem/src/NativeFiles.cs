/*
 * Enumerates the entries of one directory with FindFirstFileEx and FindNextFile and returns them
 * one at a time as NativeFile objects. The first Find call opens the search handle and later calls
 * continue it, so one instance walks one directory once and must be disposed to close the handle.
 * A static helper looks up a single path with its own short-lived handle.
 */
using System;
using System.ComponentModel;
using System.IO;
using MelsaRa.Shared.Lib.Base.FileEx;

namespace MelsaRa.DiskStat.FileSystem;

public class NativeFiles : IDisposable
{
    /// <summary>
    /// Search handle from FindFirstFileEx, reused by every later FindNextFile call and closed in
    /// Dispose.
    /// </summary>
    private nint FindHandle;

    private readonly string? Path = null;
    private bool IsHandleOpened = false;

    private bool UseGetFileInformationByHandleEx = false;

    public NativeFiles(string? path, bool useGetFileInformationByHandleEx)
    {
        // A null path leaves Path unset, which makes Find return null at once.
        if (path != null)
        {
            Path = FileOps.AddMissingDirectorySeparator(path);
        }

        UseGetFileInformationByHandleEx = useGetFileInformationByHandleEx;
    }

    ~NativeFiles()
    {
        Dispose(disposing: false);
    }

    public NativeFile? Find()
    {
        if (Path == null)
        {
            return null;
        }

        if (!IsHandleOpened)
        {
            // Set before the native call so that every later call takes the FindNextFile branch.
            IsHandleOpened = true;

            string spec = FileOps.PrependMaxPathPrefix(Path);
            // Path already ends in a separator, so appending * gives a wildcard that matches every
            // entry of the folder.
            spec += "*";
            var findHandle = NativeMethods.FindFirstFileEx(spec,
                NativeMethods.FindexInfoLevels.FindExInfoBasic,
                out NativeMethods.Win32FindData findData,
                NativeMethods.FindexSearchOps.FindExSearchNameMatch,
                IntPtr.Zero,
                0);

            FindHandle = findHandle;

            if (findHandle == NativeMethods.INVALID_HANDLE_VALUE)
            {
                // FindFirstFileEx is imported with SetLastError, so the parameterless
                // Win32Exception carries its error code.
                throw new Win32Exception();
            }

            // skip the "." and ".." entries
            return (findData.cFileName == "." || findData.cFileName == "..") ? Find() : new NativeFile(in findData, Path, UseGetFileInformationByHandleEx);
        }

        var found =
            NativeMethods.FindNextFile(
                FindHandle,
                out NativeMethods.Win32FindData nextFindData);

        if (!found)
        {
            return null;
        }

        // Dot entries are skipped by recursing, which reads the next entry; a false result from
        // FindNextFile ends the enumeration with null.
        return (nextFindData.cFileName == "." || nextFindData.cFileName == "..") ? Find() : new NativeFile(in nextFindData, Path, UseGetFileInformationByHandleEx);
    }

    /// <summary>
    /// Uses the path itself, without a wildcard, as the search spec so the match is that one entry.
    /// The handle is closed right after the find data is turned into a NativeFile, and null is
    /// returned when nothing matches.
    /// </summary>
    public static NativeFile? FindOneFile(string fullPath, bool useGetFileInformationByHandleEx)
    {
        string spec = FileOps.PrependMaxPathPrefix(fullPath);

        var findHandle = NativeMethods.FindFirstFileEx(spec,
            NativeMethods.FindexInfoLevels.FindExInfoBasic,
            out NativeMethods.Win32FindData findData,
            NativeMethods.FindexSearchOps.FindExSearchNameMatch,
            IntPtr.Zero,
            0);

        if (findHandle != NativeMethods.INVALID_HANDLE_VALUE)
        {
            var file = new NativeFile(in findData, System.IO.Path.GetDirectoryName(fullPath), useGetFileInformationByHandleEx);
            NativeMethods.FindClose(findHandle);
            return file;
        }

        return null;
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    private bool Disposed = false;
    protected virtual void Dispose(bool disposing)
    {
        if (Disposed) return;

        if (disposing)
        {
            // Only the disposing path closes the find handle; a call from the finalizer just marks
            // the object disposed.
            if (IsHandleOpened)
            {
                NativeMethods.FindClose(FindHandle);
            }
        }

        Disposed = true;
    }
}
