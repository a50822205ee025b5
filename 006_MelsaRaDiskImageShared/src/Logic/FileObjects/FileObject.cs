using System.IO;

namespace MelsaRa.DiskImage.Shared.Logic.FileObjects;

/// <summary>
/// A file or folder found when a backup source is scanned; a tree through Parent and Children.
/// </summary>
public class FileObject
{
    public string Name { get; set; } = string.Empty;
    public bool IsFolder { get; set; }
    public FileObject? Parent { get; set; }
    public List<FileObject> Children { get; } = new List<FileObject>();
    public long Length { get; set; }
    public DateTime LastWriteTime { get; set; }

    /// <summary>
    /// The path from the root; the root's Name is its full path.
    /// </summary>
    public string FullPath => Parent == null ? Name : Path.Combine(Parent.FullPath, Name);

    public FileObject()
    {
    }

    /// <summary>
    /// A single file, named by its full path.
    /// </summary>
    public FileObject(string path)
    {
        Name = path;
        var info = new FileInfo(path);
        if (info.Exists)
        {
            Length = info.Length;
            LastWriteTime = info.LastWriteTime;
        }
    }
}
