using MelsaRa.DiskImage.Resources.Properties;
using MelsaRa.DiskImage.Shared.Configuration;
using MelsaRa.DiskImage.Shared.Logic.Backup;
using MelsaRa.Shared.Lib.Base;
using Logging = MelsaRa.Shared.Lib.Base.Logging;
using MelsaRa.Shared.Lib.Base.FileEx;
using MelsaRa.Shared.Lib.Support;

namespace MelsaRa.DiskImage.Shared.Logic.Info;

/// <summary>
///     Contains details about a target path and checks also if a drive is a
///     removable drive, it includes drives that are not recognized as
///     such by the system (e.g. external disks).
/// </summary>
[Serializable]
public class TargetPath : DriveInfoEx
{
    /// <inheritdoc />
    public TargetPath() { }


    /// <inheritdoc />
    /// <summary>
    ///     Initializes a new instance for the given path.
    /// </summary>
    /// <param name="path">The path.</param>
    public TargetPath(string path) : base(path) { }

    /// <summary>
    ///     Gets a value indicating whether this instance is removable.
    /// </summary>
    /// <value>
    ///     <c>true</c> if this instance is removable; otherwise, <c>false</c>.
    /// </value>
    /// <remarks>
    ///     If the path belongs to an external partition or disk, it is treated as
    ///     removable.
    /// </remarks>
    public new bool IsRemovable
    {
        get
        {
            if(base.IsRemovable)
            {
                return true;
            }

            // this drive is listed in the disk images partitions: if it is
            // external, it is always treated as removable
            DiskImagePartition? partition = SharedGlobals.DiskImageControl.DiskImagePartitionList.FindByName(DisplayName);
            if(partition != null)
            {
                if(partition.IsExternal || partition.ParentDisk?.IsExternal == true)
                {
                    DriveType = System.IO.DriveType.Removable;
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Gets the recommendation for this target (Fixed / Removable / Network).
    /// </summary>
    public RecommendationType Recommendation
    {
        get
        {
            if(IsRemovable)
            {
                return RecommendationType.Removable;
            }

            return IsNetwork ? RecommendationType.Network : RecommendationType.Fixed;
        }
    }

    /// <summary>Get the default path</summary>
    /// <param name="folders">the list of target paths to search within</param>
    /// <param name="minimumSpaceRequired">minimum space in bytes to determine whether it fits in</param>
    /// <returns>the default path</returns>
    public static TargetPath GetDefaultTargetPath(TargetPathCollection folders, ulong minimumSpaceRequired = 0)
    {
        return GetBestFittingTargetPath(folders, minimumSpaceRequired);
    }

    /// <summary>
    ///     Checks if path lies on the same drive as a selected partition of the
    ///     disk image partition list
    /// </summary>
    /// <returns><c>true</c>, if drive is in backup, <c>false</c> otherwise.</returns>
    /// <param name="targetPath">the path in question</param>
    private static bool CheckIfDriveIsInBackup(string targetPath)
    {
        DiskImagePartitionCollection? partitions = SharedGlobals.DiskImageControl.DiskImagePartitionList;
        if(partitions != null)
        {
            foreach(DiskImagePartition dip in partitions)
            {
                if(dip == null || dip.IsDrive)
                {
                    continue;
                }

                try
                {
                    // temporarily create a DriveInfoEx just to test-access the path,
                    // so a malformed DIP entry cannot crash the whole collection scan.
                    _ = new DriveInfoEx(dip.Name);
                    if(dip.Selected == true
                       && ArePathsOnSameDisk(targetPath, dip.Name))
                    {
                        return true;
                    }
                }
                // Expected recoverable exceptions when scanning DIP partitions / drive roots:
                // malformed path or unavailable drive (I/O or device not ready).
                catch(ArgumentException)
                {
                    Logging.Internals.Log?.Warning($"Skipping invalid partition name: '{dip.Name}'");
                    continue;
                }
                catch(UnauthorizedAccessException)
                {
                    Logging.Internals.Log?.Warning($"Access denied to partition: '{dip.Name}'");
                    continue;
                }
                catch(System.IO.IOException)
                {
                    Logging.Internals.Log?.Warning($"I/O error accessing partition: '{dip.Name}'");
                    continue;
                }
                catch(Exception)
                {
                    Logging.Internals.Log?.Warning($"Error accessing partition: '{dip.Name}'");
                    continue;
                }
            }
        }

        return false;
    }

    /// <summary>
    ///     Checks if two paths share the same root drive.
    /// </summary>
    private static bool ArePathsOnSameDisk(string path1, string path2)
    {
        if(string.IsNullOrEmpty(path1) || string.IsNullOrEmpty(path2))
        {
            return false;
        }

        string? drive1 = FileOps.RemoveLastDirectorySeparator(System.IO.Path.GetPathRoot(path1));
        string? drive2 = FileOps.RemoveLastDirectorySeparator(System.IO.Path.GetPathRoot(path2));

        return drive1 != null && drive2 != null && drive1 == drive2;
    }

    /// <summary>
    ///     Gets (tries to find) the best value for <see cref="T:TargetPath" />
    /// </summary>
    /// <returns><see cref="T:TargetPath" />, which will never be <see langword="null" /></returns>
    /// <param name="folders">the list of <see cref="T:TargetPath" /> instances</param>
    /// <param name="requiredSize">required size</param>
    private static TargetPath GetBestFittingTargetPath(TargetPathCollection folders, ulong requiredSize)
    {
        foreach(TargetPath folder in folders)
        {
            try
            {
                if(folder.IsReady && folder.AvailableFreeSpace >= requiredSize)
                {
                    Logging.Internals.Log?.Debug($"Best fitting target path: {folder.Path}");
                    Logging.Internals.Log?.Debug($"Space available: {folder.AvailableFreeSpace} Bytes");

                    return folder;
                }
            }
            // Expected recoverable exceptions when probing Folder.IsReady / AvailableFreeSpace:
            // malformed resolved path (DriveInfoEx can throw out of base ctor from SubstituteValues),
            // ACL gaps, transient I/O errors, or disconnected media.
            catch(ArgumentException)
            {
                Logging.Internals.Log?.Warning($"Skipping invalid target path: '{folder.Path}'");
                continue;
            }
            catch(UnauthorizedAccessException)
            {
                Logging.Internals.Log?.Warning($"Access denied to target path: '{folder.Path}'");
                continue;
            }
            catch(System.IO.IOException)
            {
                Logging.Internals.Log?.Warning($"I/O error accessing target path: '{folder.Path}'");
                continue;
            }
            catch(Exception)
            {
                Logging.Internals.Log?.Warning($"Error accessing target path: '{folder.Path}'");
                continue;
            }
        }

        Logging.Internals.Log?.Debug("No fitting path found - defaulting to MyDocuments");
        string? result = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        if(string.IsNullOrEmpty(result))
        {
            Logging.Internals.Log?.Debug("MyDocuments is empty - defaulting to Windows drive");
            result = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
            result = Directory.GetDirectoryRoot(result);
        }

        return new TargetPath(result);
    }

    #region placeholder

    /// <summary>Get the default template path</summary>
    public static string? DefaultTemplatePath => Settings.DefaultTemplatePath;

    /// <summary>Get the default template file name</summary>
    public static string? DefaultTemplateFileName => Settings.DefaultTemplateFileName;

    /// <summary>
    ///     Gets the placeholder string for <see cref="T:PlaceholderEnum" />
    /// </summary>
    /// <returns>The placeholder string.</returns>
    /// <param name="placeholder">Placeholder.</param>
    public static string GetPlaceholderString(PlaceholderEnum placeholder)
    {
        return '{' + placeholder.ToString() + '}';
    }

    /// <summary>
    ///     Replaces the placeholders.
    /// </summary>
    /// <returns>The placeholders.</returns>
    /// <param name="pathWithPlaceholders">Path with placeholders.</param>
    /// <param name="defaultPath">Default path.</param>
    /// <param name="extension">the file extension</param>
    public static string? ReplacePlaceholders(string? pathWithPlaceholders, string? defaultPath, string? extension)
    {
        if(string.IsNullOrEmpty(pathWithPlaceholders))
        {
            return pathWithPlaceholders;
        }

        if(defaultPath != null)
        {
            defaultPath = FileOps.RemoveLastDirectorySeparator(defaultPath);
        }

        pathWithPlaceholders = ReplaceOnePlaceholder(pathWithPlaceholders, PlaceholderEnum.DefaultPath, defaultPath ?? string.Empty);
        pathWithPlaceholders = ReplaceOnePlaceholder(pathWithPlaceholders, PlaceholderEnum.ComputerName, Environment.MachineName);
        pathWithPlaceholders = ReplaceOnePlaceholder(pathWithPlaceholders, PlaceholderEnum.UserName, Environment.UserName);
        pathWithPlaceholders = ReplaceOnePlaceholder(pathWithPlaceholders, PlaceholderEnum.Year, DateTime.Now.Year.ToString());
        pathWithPlaceholders = ReplaceOnePlaceholder(pathWithPlaceholders, PlaceholderEnum.Month, DateTime.Now.Month.ToString("00"));
        pathWithPlaceholders = ReplaceOnePlaceholder(pathWithPlaceholders, PlaceholderEnum.Day, DateTime.Now.Day.ToString("00"));
        pathWithPlaceholders = ReplaceOnePlaceholder(pathWithPlaceholders, PlaceholderEnum.Hours, DateTime.Now.Hour.ToString("00"));
        pathWithPlaceholders = ReplaceOnePlaceholder(pathWithPlaceholders, PlaceholderEnum.Minutes, DateTime.Now.Minute.ToString("00"));
        pathWithPlaceholders = ReplaceOnePlaceholder(pathWithPlaceholders, PlaceholderEnum.Seconds, DateTime.Now.Second.ToString("00"));
        pathWithPlaceholders = ReplaceOnePlaceholder(pathWithPlaceholders, PlaceholderEnum.Weekday, DateTime.Now.DayOfWeek.ToString());
        pathWithPlaceholders = ReplaceOnePlaceholder(pathWithPlaceholders, PlaceholderEnum.CalendarWeek, GetWeekOfYear(DateTime.Now).ToString("00"));
        pathWithPlaceholders = ReplaceOnePlaceholder(pathWithPlaceholders, PlaceholderEnum.Extension, extension);

        return pathWithPlaceholders;
    }

    private static int GetWeekOfYear(DateTime date)
    {
        System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.CurrentCulture;
        System.Globalization.Calendar cal = ci.Calendar;
        System.Globalization.DateTimeFormatInfo fi = ci.DateTimeFormat;

        return cal.GetWeekOfYear(date, fi.CalendarWeekRule, fi.FirstDayOfWeek);
    }

    /// <summary>
    ///     Replaces the one placeholder.
    /// </summary>
    /// <returns>The one placeholder.</returns>
    /// <param name="pathWithPlaceholders">Path with placeholders.</param>
    /// <param name="placeholder">Placeholder.</param>
    /// <param name="replacement">Replacement.</param>
    private static string ReplaceOnePlaceholder(string pathWithPlaceholders, PlaceholderEnum placeholder, string replacement)
    {
        return pathWithPlaceholders.Replace(GetPlaceholderString(placeholder), replacement, StringComparison.InvariantCultureIgnoreCase);
    }
}

#endregion
