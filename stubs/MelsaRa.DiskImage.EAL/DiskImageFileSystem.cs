// Stand-in for the imaging engine: the file tree of one image volume, or of a whole file backup,
// reachable by the native-style handle in fileSystem.
using System.Runtime.InteropServices;

namespace MelsaRa.DiskImage.EAL.Lib;

public class DiskImageFileSystem
{
    private static readonly Dictionary<IntPtr, WeakReference<DiskImageFileSystem>> Open_ = [];
    private static long nextHandle;

    private readonly string file;
    private readonly ArchiveInfo info;
    private readonly List<Node> nodes = [null!];
    private readonly List<Node> top = [];
    private readonly Dictionary<long, IntPtr> owned = [];

    /// <summary>The native handle the engine's tree functions take.</summary>
    public IntPtr fileSystem;

    private DiskImageFileSystem(string file, ArchiveInfo info, int? volumeId)
    {
        this.file = file;
        this.info = info;
        var folders = new Dictionary<string, Node>(StringComparer.OrdinalIgnoreCase);
        foreach (var entry in info.Entries.Where(e => volumeId == null || e.Volume == volumeId).OrderBy(e => e.Path, StringComparer.Ordinal))
        {
            string[] parts = entry.Path.Split('/');
            Node? parent = null;
            for (int i = 0; i < parts.Length; i++)
            {
                string key = string.Join('/', parts, 0, i + 1);
                bool last = i == parts.Length - 1;
                if (!last || entry.IsDirectory)
                {
                    if (folders.TryGetValue(key, out var folder))
                    {
                        folder.Entry ??= last ? entry : null;
                        parent = folder;
                        continue;
                    }
                }
                var node = Add(parts[i], last ? entry : null, parent);
                if (!last || entry.IsDirectory)
                {
                    folders[key] = node;
                }
                parent = node;
            }
        }
        lock (Open_)
        {
            fileSystem = (IntPtr)(++nextHandle);
            Open_[fileSystem] = new WeakReference<DiskImageFileSystem>(this);
        }
    }

    ~DiskImageFileSystem()
    {
        lock (Open_)
        {
            Open_.Remove(fileSystem);
        }
        foreach (IntPtr p in owned.Values)
        {
            Marshal.FreeHGlobal(p);
        }
    }

    internal static DiskImageFileSystem Open(string file, ArchiveInfo info, int? volumeId) => new(file, info, volumeId);

    internal static DiskImageFileSystem? Find(IntPtr handle)
    {
        lock (Open_)
        {
            return Open_.TryGetValue(handle, out var weak) && weak.TryGetTarget(out var fs) ? fs : null;
        }
    }

    /// <summary>Writes the file (or the folder with all below it) <paramref name="objectId"/> into <paramref name="targetDirectory"/>; 0 = OK.</summary>
    public uint ExtractFile(long objectId, string targetDirectory)
    {
        if (objectId <= 0 || objectId >= nodes.Count)
        {
            return (uint)DiskImageEAL.EngineErrors.InvalidParameter;
        }
        var node = nodes[(int)objectId];
        var entries = node.Entry?.IsDirectory == false ? [node.Entry] : Below(node).ToList();
        string prefix = node.Parent == null ? string.Empty : PathOf(node.Parent) + "/";
        try
        {
            using var reader = new Archive.Reader(file, info);
            Archive.Extract(reader, entries, e => Path.Combine(targetDirectory, e.Path[prefix.Length..].Replace('/', Path.DirectorySeparatorChar)));
            return 0;
        }
        catch (EngineException exc)
        {
            return (uint)exc.Error;
        }
        catch (Exception exc) when (exc is IOException or UnauthorizedAccessException or InvalidDataException)
        {
            return (uint)DiskImageEAL.EngineErrors.ImageFileTarget;
        }
    }

    internal IntPtr RootEntry() => top.Count == 0 ? IntPtr.Zero : Write(top[0]);

    internal bool HasChildren(long id) => id > 0 && id < nodes.Count && nodes[(int)id].Children.Count > 0;

    internal IntPtr FirstChild(long id) => HasChildren(id) ? Owned(nodes[(int)id].Children[0]) : IntPtr.Zero;

    internal IntPtr Sibling(long id)
    {
        if (id <= 0 || id >= nodes.Count)
        {
            return IntPtr.Zero;
        }
        var node = nodes[(int)id];
        var level = node.Parent?.Children ?? top;
        int next = level.IndexOf(node) + 1;
        return next < level.Count ? Owned(level[next]) : IntPtr.Zero;
    }

    private Node Add(string name, ArchiveInfo.EntryInfo? entry, Node? parent)
    {
        var node = new Node(nodes.Count, name, entry, parent);
        nodes.Add(node);
        (parent?.Children ?? top).Add(node);
        return node;
    }

    private IEnumerable<ArchiveInfo.EntryInfo> Below(Node node)
    {
        if (node.Entry != null)
        {
            yield return node.Entry;
        }
        foreach (var child in node.Children)
        {
            foreach (var entry in Below(child))
            {
                yield return entry;
            }
        }
    }

    private static string PathOf(Node node) => node.Parent == null ? node.Name : PathOf(node.Parent) + "/" + node.Name;

    private IntPtr Owned(Node node)
    {
        lock (owned)
        {
            if (!owned.TryGetValue(node.Id, out IntPtr p))
            {
                owned[node.Id] = p = Write(node);
            }
            return p;
        }
    }

    private static IntPtr Write(Node node)
    {
        int header = Marshal.SizeOf<DiskImageEAL.FILESYSTEM_ENTRY>();
        var entry = new DiskImageEAL.FILESYSTEM_ENTRY
        {
            ulNameOffset = (uint)header,
            usNameLength = (ushort)(node.Name.Length * 2),
            llObjectID = node.Id,
            llCreationTime = node.Entry?.Created ?? 0,
            llWriteTime = node.Entry?.Written ?? 0,
            ullFileSize = node.Entry?.Size ?? 0,
            uiFileType = (DiskImageEAL.FileSystemEntryType)(node.Entry?.Attributes ?? 0)
                | (node.Entry?.IsDirectory != false ? DiskImageEAL.FileSystemEntryType.Directory : 0),
        };
        IntPtr p = Marshal.AllocHGlobal(header + node.Name.Length * 2 + 2);
        Marshal.StructureToPtr(entry, p, false);
        Marshal.Copy((node.Name + "\0").ToCharArray(), 0, p + header, node.Name.Length + 1);
        return p;
    }

    private sealed class Node(long id, string name, ArchiveInfo.EntryInfo? entry, Node? parent)
    {
        public long Id { get; } = id;

        public string Name { get; } = name;

        public ArchiveInfo.EntryInfo? Entry { get; set; } = entry;

        public Node? Parent { get; } = parent;

        public List<Node> Children { get; } = [];
    }
}
