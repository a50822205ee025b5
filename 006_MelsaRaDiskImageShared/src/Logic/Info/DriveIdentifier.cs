namespace MelsaRa.DiskImage.Shared.Logic.Info;

/// <summary>
/// A ready drive as a hotplug set knows it: its letter and the volume on it (label, file system, size),
/// so another volume under the same letter is told apart. Stored with the set.
/// </summary>
[Serializable]
public class DriveIdentifier
{
    /// <summary>
    /// The drive name without a trailing separator, e.g. "E:".
    /// </summary>
    public string DriveLetter { get; set; } = string.Empty;
    public string VolumeLabel { get; set; } = string.Empty;
    public string DriveFormat { get; set; } = string.Empty;
    public long TotalSize { get; set; }

    /// <summary>
    /// The drive at a letter or root ("E:" or "E:\"); null when it isn't ready or can't be read.
    /// </summary>
    public static DriveIdentifier? FromDriveLetter(string driveLetter)
    {
        try
        {
            var drive = new DriveInfo(driveLetter);
            if (!drive.IsReady)
                return null;
            return new DriveIdentifier
            {
                DriveLetter = driveLetter.TrimEnd('\\', '/'),
                VolumeLabel = drive.VolumeLabel,
                DriveFormat = drive.DriveFormat,
                TotalSize = drive.TotalSize,
            };
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or ArgumentException)
        {
            return null;
        }
    }

    /// <summary>
    /// The same letter with the same volume on it.
    /// </summary>
    public bool Matches(DriveIdentifier other) =>
        string.Equals(DriveLetter, other.DriveLetter, StringComparison.OrdinalIgnoreCase)
        && VolumeLabel == other.VolumeLabel && DriveFormat == other.DriveFormat && TotalSize == other.TotalSize;

    /// <summary>
    /// E.g. "BACKUP (E:)", or only the letter for a volume without a label.
    /// </summary>
    public string GetDescription() => string.IsNullOrEmpty(VolumeLabel) ? DriveLetter : $"{VolumeLabel} ({DriveLetter})";
}
