using System;
using System.Collections.Generic;
using System.IO;

namespace MelsaRa.DiskImage.Shared.Logic.Support;

[Serializable]
public class FileGroupCollection : List<FileGroup>
{
    /// <summary>
    /// Built lazily on the first lookup and never rebuilt, so groups or extensions added after that
    /// are not found.
    /// </summary>
    private readonly Dictionary<string, FileGroup> _ExtensionToFileGroup = [];

    /// <summary>
    /// Gets the file group that matches the extension of the given file.
    /// </summary>
    /// <param name="fileInfo">File info.</param>
    /// <returns>File group or null if no file group matches the file's extension.</returns>
    public FileGroup GetFileType(FileInfo fileInfo)
    {
        if (fileInfo == null)
        {
            throw new ArgumentNullException(nameof(fileInfo));
        }

        try
        {
            if (_ExtensionToFileGroup.Count == 0)
            {
                Init_ExtensionToFileGroup();
            }

            // FileInfo.Extension includes the leading dot, hence the "." prefix when the map is
            // built. Lookups are lowercased, so stored extensions only match if they are lowercase
            // too.
            _ = _ExtensionToFileGroup.TryGetValue(fileInfo.Extension.ToLowerInvariant(), out var fileGroup);
            return fileGroup;
        }
        catch
        {
            // Any failure, such as a duplicate extension across groups making Add throw, yields
            // null, as if nothing matched.
            return null;
        }
    }

    private void Init_ExtensionToFileGroup()
    {
        _ExtensionToFileGroup.Clear();

        foreach (var fileGroup in this)
        {
            foreach (var fileExtension in fileGroup.FileExtensions)
            {
                _ExtensionToFileGroup.Add("." + fileExtension, fileGroup);
            }
        }
    }

    public FileGroup GetFileGroup(Guid id)
    {
        return Find(p => p.ID == id);
    }

    /// <summary>
    /// Checks if the file extension matches the given file groupIDs.
    /// </summary>
    /// <param name="ids">List of FileGroup identifiers (GUID).</param>
    /// <param name="fileExtension">File extension that should be validated if it's matching the file groups.</param>
    /// <returns>true if no IDs are given or the extension matches at least one of the file groups.</returns>
    public bool IsFileExtensionMatching(List<Guid> ids, string fileExtension)
    {
        // No filter given means every extension passes.
        if (ids == null || ids.Count == 0)
        {
            return true;
        }

        foreach (var id in ids)
        {
            // Unknown IDs are skipped, not treated as a failure.
            var fileGroup = Find(p => p.ID == id);
            if (fileGroup != null)
            {
                if (fileGroup.IsFileExtensionMatching(fileExtension))
                {
                    return true;
                }
            }
        }

        return false;
    }


}
