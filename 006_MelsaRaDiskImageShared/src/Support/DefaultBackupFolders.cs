/*
 * Builds the LibraryFolder list for the four Libraries rows once and caches it; the lookups match
 * a path against the folders of those entries. Each row first yields a LibraryFolder built from
 * its GUID. When that has no folders, it is replaced by one built from the row's Environment
 * special folder path. Every entry's DisplayName is then set to its type name. The cache is never
 * rebuilt, so changes to the libraries after the first call are not seen.
 */
using MelsaRa.DiskImage.Shared.Logic.Support;

namespace MelsaRa.DiskImage.Shared.Support
{
    /// <summary>
    /// The user's libraries (documents, pictures, videos, music) that a file backup takes by default.
    /// </summary>
    public static class DefaultBackupFolders
    {
        /// <summary>
        /// Null until the first GetLibraryFolders call, then reused by every lookup.
        /// </summary>
        private static List<LibraryFolder>? _LibraryFolders;

        /// <summary>
        /// Each row pairs a library GUID with its type and the special folder used when the library
        /// yields no folders.
        /// </summary>
        private static readonly (Guid Id, LibraryFolder.LibraryFolderType Type, Environment.SpecialFolder Folder)[] Libraries =
        [
            (new Guid("7B0DB17D-9CD2-4A93-9733-46CC89022E7C"), LibraryFolder.LibraryFolderType.Documents, Environment.SpecialFolder.MyDocuments),
            (new Guid("A990AE9F-A03B-4E80-94BC-9912D7504104"), LibraryFolder.LibraryFolderType.Pictures, Environment.SpecialFolder.MyPictures),
            (new Guid("491E922F-5643-4AF4-A7EB-4E7A138D8174"), LibraryFolder.LibraryFolderType.Videos, Environment.SpecialFolder.MyVideos),
            (new Guid("2112AB0A-C86A-4FFE-A368-0DE96E47012E"), LibraryFolder.LibraryFolderType.Music, Environment.SpecialFolder.MyMusic),
        ];

        /// <summary>
        /// Each library with its folders; where the library can't be read, its known folder.
        /// </summary>
        public static List<LibraryFolder> GetLibraryFolders()
        {
            if (_LibraryFolders == null)
            {
                _LibraryFolders = [];
                foreach (var (id, type, folder) in Libraries)
                {
                    var library = new LibraryFolder(id, type, true);
                    // The fallback applies when the library gives no folder list or an empty one.
                    if (library.Folders == null || library.Folders.Count == 0)
                    {
                        var path = Environment.GetFolderPath(folder);
                        library = new LibraryFolder(path, type, true);
                    }
                    // Overwrites the name for both kinds of entry, so the display name is always
                    // the enum name.
                    library.DisplayName = type.ToString();
                    _LibraryFolders.Add(library);
                }
            }
            return _LibraryFolders;
        }

        public static bool IsLibraryFolder(string path) => FindLibrary(path) != null;

        /// <summary>
        /// The library's name for one of its folders, else the path itself.
        /// </summary>
        public static string GetDisplayName(string path) => FindLibrary(path)?.DisplayName ?? path;

        /// <summary>
        /// False when either the profile or the path is empty. Otherwise it is a textual prefix
        /// test that ignores case.
        /// </summary>
        public static bool IsPathInUserProfile(string path)
        {
            var profile = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            return !string.IsNullOrEmpty(profile) && !string.IsNullOrEmpty(path) && path.StartsWith(profile, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Trailing slashes and backslashes are trimmed on both sides and case is ignored, so
        /// "C:\Docs\" matches a folder "c:\docs", but a subfolder of a library does not match. The
        /// first library in Libraries order wins.
        /// </summary>
        private static LibraryFolder? FindLibrary(string path) =>
            GetLibraryFolders().FirstOrDefault(l => l.Folders?.Any(f => string.Equals(f.TrimEnd('\\', '/'), path?.TrimEnd('\\', '/'), StringComparison.OrdinalIgnoreCase)) == true);
    }
}
