using Microsoft.Win32;
using MelsaRa.DiskImage.Shared.Configuration;
using MelsaRa.Shared.Lib.Base.Support;
using MelsaRa.Shared.Lib.Support;

namespace MelsaRa.DiskImage.Shared.Logic.Info;

/// <summary>
///     Contains references to a set of target paths
/// </summary>
public class TargetPathCollection : List<TargetPath>
{
    /// <summary>
    ///     Checks if a string exists in the list
    /// </summary>
    /// <param name="filePath">the path in question</param>
    /// <returns>
    ///     <c>true</c> if the string exists in the list, <c>false</c>
    ///     otherwise.
    /// </returns>
    public bool Exists(string filePath)
    {
        if(string.IsNullOrWhiteSpace(filePath))
        {
            return false;
        }

        return this.Any(p => StringEx.IsMatch(filePath, p.Path));
    }

    /// <summary>
    ///     True when <paramref name="other" /> holds the same paths in the same order.
    /// </summary>
    public bool IsIdentical(TargetPathCollection? other) =>
        other != null && Count == other.Count && this.Zip(other).All(p => string.Equals(p.First.Path, p.Second.Path, StringComparison.OrdinalIgnoreCase));

    /// <summary>
    ///     Adds the path.
    /// </summary>
    /// <param name="item">an existing <see cref="TargetPath" /> instance.</param>
    public new void Add(TargetPath item)
    {
        if(item != null)
        {
            // if the location is already contained, skip it, because we
            // don't want multiple folders of that kind
            if(Exists(item.Path))
            {
                return;
            }

            base.Add(item);
        }
    }

    /// <summary>
    ///     Adds the given path.
    /// </summary>
    /// <param name="path">Path.</param>
    public void AddPath(string path)
    {
        TargetPath t;
        if((t = new TargetPath(path)) != null)
        {
            Add(t);
        }
    }

    /// <summary>
    ///     Removes the given path.
    /// </summary>
    /// <returns>The path could be removed.</returns>
    /// <param name="path">Path.</param>
    public bool RemovePath(string path)
    {
        TargetPath? p;
        if((p = Find(x => x.Path == path)) != null)
        {
            _ = Remove(p);
            return true;
        }

        return false;
    }

    /// <summary>
    ///     Edits the path.
    /// </summary>
    /// <returns>The path could be replaced.</returns>
    /// <param name="oldPath">Old path.</param>
    /// <param name="newPath">New path.</param>
    public bool EditPath(string oldPath, string newPath)
    {
        TargetPath? p;
        if((p = Find(x => x.Path == oldPath)) != null)
        {
            p.Path = newPath;
            return true;
        }

        return false;
    }

    /// <summary>
    ///     Copies the specified folder list.
    /// </summary>
    /// <param name="folderList">Folder list.</param>
    public void Copy(TargetPathCollection folderList)
    {
        Clear();

        foreach(TargetPath tp in folderList)
        {
            Add(new TargetPath(tp.Path));
        }
    }

    /// <summary>
    ///     Scans all logical drives, if they make sense as a target folder, and
    ///     the mapped network shares of the current user and puts them into the
    ///     list via Add Path
    /// </summary>
    public void Init()
    {
        Clear();
        AddDefaultPaths();
        AddUNCPathFromRegistry();
    }

    private void AddDefaultPaths()
    {
        List<DriveInfo> possiblePaths = DriveInfo.GetDrives().Where(p => p.IsReady).ToList()
            .OrderByDescending(p => p.AvailableFreeSpace).ToList().Where(p =>
                p.DriveType == DriveType.Network || p.DriveType == DriveType.Fixed ||
                p.DriveType == DriveType.Removable).ToList();
        foreach(DriveInfo driveInfo in possiblePaths)
        {
            if(SharedConfig.IsFortressMode && driveInfo.Name.Equals("X:\\", StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }

            AddPath(driveInfo.Name);
        }
    }

    private void AddUNCPathFromRegistry()
    {
        using(RegistryKey? key = Registry.CurrentUser.OpenSubKey("Network"))
        {
            if(key == null)
            {
                return;
            }

            string? remotePath;
            foreach(string sharename in key.GetSubKeyNames())
            {
                using(RegistryKey? subkey = key.OpenSubKey(sharename))
                {
                    if(subkey != null && (remotePath = subkey.GetValue("RemotePath") as string) != null)
                    {
                        AddPath(remotePath);
                    }
                }
            }
        }
    }
}
