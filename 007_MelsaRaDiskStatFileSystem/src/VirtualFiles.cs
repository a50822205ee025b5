/*
 * Enumerates the children of one folder from an analysis database, returning one VirtualFile per
 * Find call. Without read-ahead, the first call reads the whole folder from the file database into
 * a stack. With read-ahead, it uses a per-volume in-memory copy that is shared by all instances
 * and kept until ReleaseMemoryDatabase removes it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using MelsaRa.DiskStat.FileSystem.Database;

namespace MelsaRa.DiskStat.FileSystem;

public class VirtualFiles : IDisposable
{
    private readonly AbstractObject Parent;
    private readonly bool ReadAhead;

    /// <summary>
    /// Shared by all instances and keyed by volume, so each volume's database is loaded into memory
    /// once.
    /// </summary>
    private static ConcurrentDictionary<AbstractVolume, MemoryDatabase> MemoryDatabases =
        new ConcurrentDictionary<AbstractVolume, MemoryDatabase>(); // temporär speicherung im Memory

    private static readonly object MemoryDatabasesLock = new object();

    private Stack<VirtualFile> VirtualFileList = null;
    private long FolderID = -1;
    private int FileIndex = 0;

    public VirtualFiles(AbstractObject parent, bool readAhead)
    {
        Parent = parent;
        ReadAhead = readAhead;
    }

    ~VirtualFiles()
    {
        Dispose(disposing: false);
    }

    public VirtualFile? Find()
    {
        return ReadAhead ? FindMemoryDatabase() : FindFileDatabase();
    }

    private VirtualFile? FindFileDatabase()
    {
        // The folder is read only on the first call, and later calls just pop; an empty or unread
        // list makes Find return null.
        if (VirtualFileList == null
            && Parent is { RootVolume: not null }
            && !string.IsNullOrEmpty(Parent.RootVolume.DatabasePath))
        {
            using var fileDatabase = new FileDatabase(Parent.RootVolume.DatabasePath);
            VirtualFileList = fileDatabase.ReadFolder(Parent.FullPath);
        }

        VirtualFile? file = null;
        if (VirtualFileList?.Count > 0)
        {
            // Pop returns the most recently pushed item, so files come back in the reverse of the
            // order in which ReadFolder pushed them.
            file = VirtualFileList.Pop();
        }

        return file;
    }

    public static VirtualFile? FindOneFile(string fullPath, AbstractObject? parent)
    {
        if (parent is { RootVolume: not null }
            && !string.IsNullOrEmpty(parent.RootVolume.DatabasePath))
        {
            using var fileDatabase = new FileDatabase(parent.RootVolume.DatabasePath);
            return fileDatabase.FindOneFile(fullPath);
        }

        return null;
    }

    private VirtualFile? FindMemoryDatabase()
    {
        MemoryDatabase memoryDatabase = null;

        // The lock makes the check, load and add a single step, so two threads cannot both load
        // the same volume.
        lock (MemoryDatabasesLock)
        {
            if (Parent?.RootVolume != null)
            {
                if (!MemoryDatabases.TryGetValue(Parent.RootVolume, out memoryDatabase))
                {
                    memoryDatabase = new MemoryDatabase(Parent.RootVolume);
                    memoryDatabase.ReadToMemory();
                    MemoryDatabases.TryAdd(Parent.RootVolume, memoryDatabase);
                }
            }
        }

        // A FolderID of -1 marks a folder not yet resolved, so the lookup runs once per instance.
        if (memoryDatabase != null && FolderID < 0)
        {
            FolderID = memoryDatabase.ReadFolder(Parent?.FullPath);
            FileIndex = 0;
        }

        // The post-increment reads index 0 first, then 1, 2 and so on.
        return memoryDatabase?.ReadFile(FolderID, FileIndex++);
    }

    public static void ReleaseMemoryDatabase(AbstractVolume abstractVolume)
    {
        lock (MemoryDatabasesLock)
        {
            // Removed under the same lock the loading code uses, then disposed; a later read-ahead
            // Find for that volume loads it again.
            if (MemoryDatabases.TryRemove(abstractVolume, out var memoryDatabase))
            {
                memoryDatabase?.Dispose();
            }
        }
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
            // Dispose only drops the stack; the shared memory database stays until
            // ReleaseMemoryDatabase is called.
            if (VirtualFileList != null)
            {
                VirtualFileList = null;
            }
        }

        Disposed = true;
    }
}
