// Stand-in for the imaging engine: the native-style walk over an image's or backup's file tree.
// Entries are FILESYSTEM_ENTRY structs in unmanaged memory with the UTF-16 name right after the struct.
// The root entry belongs to the caller (free it with FreeEalPointer or Marshal.FreeHGlobal);
// GetFirstChild/GetSibling entries belong to the file system and live as long as it does.
namespace MelsaRa.DiskImage.EAL.Lib;

public partial class DiskImageEAL
{
    /// <summary>The first entry at the top of a volume's tree (its siblings follow through GetSibling).</summary>
    public static IntPtr GetFileSystemRootEntry(IntPtr fileSystem) => DiskImageFileSystem.Find(fileSystem)?.RootEntry() ?? IntPtr.Zero;

    public static IntPtr GetBackupFileTreeRootEntry(IntPtr fileSystem) => GetFileSystemRootEntry(fileSystem);

    public static bool HasChildren(IntPtr fileSystem, long objectId) => DiskImageFileSystem.Find(fileSystem)?.HasChildren(objectId) == true;

    public static IntPtr GetFirstChild(IntPtr fileSystem, long objectId) => DiskImageFileSystem.Find(fileSystem)?.FirstChild(objectId) ?? IntPtr.Zero;

    public static IntPtr GetSibling(IntPtr fileSystem, long objectId) => DiskImageFileSystem.Find(fileSystem)?.Sibling(objectId) ?? IntPtr.Zero;

    public static void FreeEalPointer(IntPtr pointer)
    {
        if (pointer != IntPtr.Zero)
        {
            System.Runtime.InteropServices.Marshal.FreeHGlobal(pointer);
        }
    }
}
