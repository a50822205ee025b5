using System.IO;

namespace MelsaRa.DiskImage.Shared.Configuration.Settings
{
    /// <summary>
    /// A file, folder or mask (e.g. "*.tmp") chosen for a backup or left out of it.
    /// </summary>
    [Serializable]
    public class FileFolderObject
    {
        public string Path { get; set; } = string.Empty;

        /// <summary>
        /// Folders end in a separator, as the engine expects for exclusions; null for an empty entry.
        /// </summary>
        public string? PathWithTrailingBackslash =>
            string.IsNullOrEmpty(Path) ? null : Directory.Exists(Path) && !System.IO.Path.EndsInDirectorySeparator(Path) ? Path + System.IO.Path.DirectorySeparatorChar : Path;

        public FileFolderObject()
        {
        }

        public FileFolderObject(string path)
        {
            Path = path;
        }

        public override string ToString() => Path;
    }
}
