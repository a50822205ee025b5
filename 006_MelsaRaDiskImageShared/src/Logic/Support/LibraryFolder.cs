/*
 * Describes a user library or special folder and resolves it to a list of file-system paths at
 * construction. The GUID form looks up the known folder through SHGetKnownFolderPath, reads the
 * library's XML description, and resolves any nested known-folder references. The string form only
 * expands environment variables into a single entry. Folders stays null when no GUID or folder
 * text is given, or when resolution fails.
 */
using System.Runtime.InteropServices;
using static MelsaRa.DiskImage.Shared.Support.NativeMethods;

namespace MelsaRa.DiskImage.Shared.Logic.Support;
public class LibraryFolder
{
    public enum LibraryFolderType
    {
        Documents = 0,
        Pictures = 1,
        Videos = 2,
        Music = 3
    };

    public List<string>? Folders { get; private set; }

    public Guid ID { get; set; }
    public LibraryFolderType FolderType { get; set; }
    public string SpecialFolder { get; set; } = string.Empty;
    public string DisplayName { get; set; } = string.Empty;
    public bool IncludeSubfolders { get; set; }

    public LibraryFolder(Guid id, LibraryFolderType libraryFolderType, bool includeSubfolders)
    {
        ID = id;
        FolderType = libraryFolderType;
        IncludeSubfolders = includeSubfolders;
        if (ID != Guid.Empty)
        {
            Folders = GetLibraryFolders(ID);
        }
    }

    public LibraryFolder(string specialFolder, LibraryFolderType libraryFolderType, bool includeSubfolders)
    {
        SpecialFolder = specialFolder;
        FolderType = libraryFolderType;
        IncludeSubfolders = includeSubfolders;
        if (!string.IsNullOrEmpty(SpecialFolder))
        {
            // For example, %USERPROFILE% inside the text is replaced by its value; the resulting
            // path is not checked for existence.
            Folders = new List<string> { Environment.ExpandEnvironmentVariables(SpecialFolder) };
        }
    }

    /// <returns>!= null => list of folders, (null) => exception while collection</returns>
    static List<string>? GetLibraryFolders(Guid guid)
    {
        try
        {
            // STEP 1.: Get the path(s)
            nint intPtr = 0;
            // The returned path is read as an XML file, not listed as a folder. The native buffer
            // is freed right after it is copied into a managed string.
            SHGetKnownFolderPath(guid, 0, 0, out intPtr);
            string? result = Marshal.PtrToStringUni(intPtr);
            Marshal.FreeCoTaskMem(intPtr);

            if (result is null)
                return null;

            // STEP 2.: Parse the xml library file
            List<string> paths = new List<string>();
            using (var reader = System.Xml.XmlReader.Create(result))
            {

                // For each simpleLocation, the text of the next url element is taken as one path,
                // keeping document order.
                while (reader.ReadToFollowing("simpleLocation"))
                {
                    reader.ReadToFollowing("url");
                    paths.Add(reader.ReadElementContentAsString());
                }
            }

            // STEP 3.: Iterate for each path which exists as id
            for (int i = 0; i < paths.Count; i++)
            {
                if (paths[i].Contains("knownfolder"))
                {
                    // An entry such as knownfolder:{<guid>} is cut down to the bare GUID text,
                    // which is then resolved to its path, or to an empty string if none comes
                    // back.
                    paths[i] = paths[i].Replace("knownfolder:{", "");
                    paths[i] = paths[i].Replace("}", "");
                    SHGetKnownFolderPath(new Guid(paths[i]), 0, 0, out intPtr);
                    paths[i] = Marshal.PtrToStringUni(intPtr) ?? string.Empty;
                    Marshal.FreeCoTaskMem(intPtr);
                }
            }

            return paths;
        }
        catch
        {
            // Any failure, such as a malformed GUID or unreadable XML, discards every collected
            // path and returns null rather than a partial list.
            return null;
        }
    }
}
