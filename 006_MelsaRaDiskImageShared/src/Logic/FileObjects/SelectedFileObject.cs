namespace MelsaRa.DiskImage.Shared.Logic.FileObjects;

/// <summary>
/// A file or folder chosen for a file backup, as kept in the backup set.
/// </summary>
[Serializable]
public class SelectedFileObject
{
    public string SourcePath { get; set; } = string.Empty;

    public SelectedFileObject()
    {
    }

    public SelectedFileObject(string sourcePath)
    {
        SourcePath = sourcePath;
    }
}
