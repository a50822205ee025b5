using MelsaRa.Shared.Lib.Base.Support;

namespace MelsaRa.DiskImage.Shared.Configuration.Settings
{
    [Serializable]
    public class FileFolderObjectCollection : List<FileFolderObject>
    {
        /// <summary>
        /// True when <paramref name="path"/> is one of the entries or matches one of their masks.
        /// </summary>
        public bool Exists(string path) => this.Any(p => path.IsMatch(p.Path));

        /// <summary>
        /// Removes the entries with this path (any case).
        /// </summary>
        public void RemoveFolder(string path) => RemoveAll(p => string.Equals(p.Path, path, StringComparison.OrdinalIgnoreCase));

        public List<string> AsStringList => this.Select(p => p.Path).ToList();

        /// <summary>
        /// Replaces the entries by copies of <paramref name="other"/>'s.
        /// </summary>
        public void Copy(FileFolderObjectCollection other)
        {
            Clear();
            AddRange(other.Select(p => new FileFolderObject(p.Path)));
        }
    }
}
