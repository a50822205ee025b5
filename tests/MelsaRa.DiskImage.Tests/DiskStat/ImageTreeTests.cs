/*
 * Builds a small source folder, makes a file backup or disk image of it with DiskImageEAL, and
 * opens the result with AbstractVolumes.InitDiskImageFiles. Each test then compares the tree it
 * can browse with the source on disk, as maps from a "/"-joined relative path to a size, with -1
 * for a folder. The tests cover a file backup reached by walking the source's path parts, an
 * AES-256 image that only opens once its password is stored, and an image with an ignored folder.
 */
using System.Security;
using MelsaRa.DiskImage.EAL.Lib;
using MelsaRa.DiskStat.FileSystem;
using MelsaRa.DiskStat.FileSystem.Security;

namespace MelsaRa.DiskImage.Tests.DiskStat;

/// <summary>L3: the tree of an image or file backup made by the engine stand-in, browsed through 007.</summary>
public class ImageTreeTests : IDisposable
{
    private readonly string folder = Directory.CreateTempSubdirectory("j1-").FullName;

    private readonly string source;

    public ImageTreeTests()
    {
        source = Path.Combine(folder, "src");
        // There are two folders named deep, sub/deep and deep, so the exclusion test can show that
        // only the one at the ignored path goes. The empty folder must still appear in the trees.
        Directory.CreateDirectory(Path.Combine(source, "sub", "deep"));
        Directory.CreateDirectory(Path.Combine(source, "deep"));
        Directory.CreateDirectory(Path.Combine(source, "empty"));
        File.WriteAllText(Path.Combine(source, "a.txt"), "hello");
        File.WriteAllBytes(Path.Combine(source, "sub", "b.bin"), new byte[1234]);
        File.WriteAllText(Path.Combine(source, "sub", "deep", "c.txt"), "xyz");
        File.WriteAllText(Path.Combine(source, "deep", "d.txt"), "top");
    }

    public void Dispose() => Directory.Delete(folder, true);

    /// <summary>
    /// Copies the text into a SecureString one character at a time, for the image password and for
    /// the stored password.
    /// </summary>
    private static SecureString Secure(string text)
    {
        var secure = new SecureString();
        foreach (char c in text)
        {
            secure.AppendChar(c);
        }
        return secure;
    }

    private static List<AbstractFile> Children(AbstractObject parent)
    {
        using var files = new AbstractFiles(parent, false, false);
        var children = new List<AbstractFile>();
        for (var file = files.Find(); file != null; file = files.Find())
        {
            children.Add(file);
        }
        return children;
    }

    /// <summary>Name -> size (-1 for folders) of everything below the node, by path.</summary>
    private static SortedDictionary<string, long> Tree(AbstractObject node, string prefix = "")
    {
        // The ordinal comparer gives both trees the same, culture-independent key order.
        var tree = new SortedDictionary<string, long>(StringComparer.Ordinal);
        foreach (var child in Children(node))
        {
            string path = prefix + child.Name;
            tree[path] = child.IsFolder ? -1 : child.Size;
            // A folder recurses with its path plus "/", giving keys like "sub/deep/c.txt", the
            // form Tree(string) builds.
            if (child.IsFolder)
            {
                foreach (var entry in Tree(child, path + "/"))
                {
                    tree[entry.Key] = entry.Value;
                }
            }
        }
        return tree;
    }

    private static SortedDictionary<string, long> Tree(string directory)
    {
        var tree = new SortedDictionary<string, long>(StringComparer.Ordinal);
        // AllDirectories also yields the empty folder, which maps to -1 like any folder.
        foreach (var info in new DirectoryInfo(directory).EnumerateFileSystemInfos("*", SearchOption.AllDirectories))
        {
            // On Windows, "sub\deep\c.txt" becomes "sub/deep/c.txt" with length 3, so its keys
            // match those from the image.
            tree[Path.GetRelativePath(directory, info.FullName).Replace('\\', '/')] = info is FileInfo file ? file.Length : -1;
        }
        return tree;
    }

    [Fact]
    public void FileBackupTreeShowsTheSourceFolder()
    {
        var eal = new DiskImageEAL(null, null);
        var set = MelsaRa.DiskImage.EAL.Lib.BackupSet.CreateBackupSet("BackupSet");
        // The criterion takes everything inside the source folder.
        set.AddBackupSetCriteria(Path.Combine(source, "*"));
        string backup = Path.Combine(folder, "files.obk");
        // CreateBackup returns 0 on success.
        Assert.Equal(0, eal.CreateBackup(set, backup, "test", DiskImageEAL.CompressionTypes.Normal, null, null, false));

        var volumes = new AbstractVolumes();
        volumes.InitDiskImageFiles([backup]);
        // The backup appears as a volume whose tree holds the source's full path below the root.
        AbstractObject node = Assert.Single(volumes, v => v.IsBackupDriveOrContainer);
        string root = Path.GetPathRoot(source)!;
        // For example, C:\Temp\j1-x\src gives the root C:\ and the parts Temp, j1-x and src. Each
        // part must be exactly one child folder of the node before it.
        foreach (string part in Path.GetRelativePath(root, source).Split(Path.DirectorySeparatorChar))
        {
            node = Assert.Single(Children(node), c => c.Name == part && c.IsFolder);
        }

        Assert.Equal(Tree(source), Tree(node));
    }

    [Fact]
    public void EncryptedImageOpensWithThePasswordStoredForIt()
    {
        var eal = new DiskImageEAL(null, null);
        string image = Path.Combine(folder, "disk.omg");
        // The whole source drive is imaged with AES-256 and the password "secret".
        Assert.Equal(0, eal.CreateImage([new Drive(source)], [], [], image, DiskImageEAL.CompressionTypes.Low, DiskImageEAL.ImageTypes.UsedSectorsOnly,
            DiskImageEAL.ImageFormat.DiskImage, DiskImageEAL.EncryptionTypes.ENCRYPTION_AES256, null, Secure("secret")));

        var locked = new AbstractVolumes();
        locked.InitDiskImageFiles([image]);
        // Without a stored password, the image yields no ImageDrive.
        Assert.DoesNotContain(locked, v => v.AbstractType == AbstractType.ImageDrive);

        // The password is stored for the image path, and a new AbstractVolumes reads the image
        // again.
        DiskImagePasswordManager.Instance.StorePassword(image, Secure("secret"));
        var opened = new AbstractVolumes();
        opened.InitDiskImageFiles([image]);
        var drive = Assert.Single(opened, v => v.AbstractType == AbstractType.ImageDrive);
        Assert.Equal(Tree(source), Tree(drive));
    }

    [Fact]
    public void ImageExclusionHidesOnlyTheFolderAtItsPath()
    {
        var eal = new DiskImageEAL(null, null);
        // The ignored path ends with a separator and names sub/deep only.
        eal.SetIgnoredFile(Path.Combine(source, "sub", "deep") + Path.DirectorySeparatorChar);
        string image = Path.Combine(folder, "disk.omg");
        // This time the first volume of the drive is imaged, not the drive itself.
        Assert.Equal(0, eal.CreateImage([], [new Drive(source).GetVolumes()[0]], [], image, DiskImageEAL.CompressionTypes.None,
            DiskImageEAL.ImageTypes.UsedSectorsOnly, DiskImageEAL.ImageFormat.DiskImage, null, null, null));
        // Deleting sub/deep from the source afterwards makes Tree(source) the expected content of
        // the image.
        Directory.Delete(Path.Combine(source, "sub", "deep"), true);

        var volumes = new AbstractVolumes();
        volumes.InitDiskImageFiles([image]);
        var drive = Assert.Single(volumes, v => v.AbstractType == AbstractType.ImageDrive);
        var tree = Tree(drive);
        Assert.Equal(Tree(source), tree);
        // deep/d.txt at the top level survives, so only the folder at the ignored path was left
        // out.
        Assert.Contains("deep/d.txt", tree.Keys);
    }
}
