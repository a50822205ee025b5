using System.Collections.ObjectModel;
using System.IO;
using MelsaRa.DiskImage.Shared.Configuration.Settings;
using MelsaRa.DiskImage.Shared.Logic.Backup;

namespace MelsaRa.DiskImage.Shared.Logic.FileObjects;

/// <summary>
/// The files and folders offered for a file backup, each counted by a background scan; the checked ones make the selection.
/// </summary>
public class DiskImageFileObjectCollection : ObservableCollection<DiskImageFileObject>
{
    private BackupSet? _BackupSet;
    private Action<DiskImageFileObject>? _ScanCompletedCallback;

    /// <summary>
    /// Takes the set's folders (<paramref name="load"/>) checked as the set selected them, and counts them (<paramref name="scan"/>).
    /// </summary>
    public void Init(BackupSet backupSet, Action<DiskImageFileObject> scanCompletedCallback, bool load, bool scan)
    {
        _BackupSet = backupSet;
        _ScanCompletedCallback = scanCompletedCallback;
        if (load)
        {
            Clear();
            AddRange(backupSet.BackupSettings.UserDefinedFoldersToBackup);
            if (backupSet.SelectedFoldersAndFiles != null)
            {
                foreach (var item in this)
                    item.Selected = backupSet.SelectedFoldersAndFiles.Any(p => string.Equals(p.SourcePath, item.SourcePath, StringComparison.OrdinalIgnoreCase));
            }
        }
        if (scan)
        {
            foreach (var item in this.ToList())
                item.ScanForChangedFiles(backupSet, scanCompletedCallback);
        }
    }

    /// <summary>
    /// Adds the folders, checked.
    /// </summary>
    public void AddRange(FileFolderObjectCollection folders)
    {
        foreach (var folder in folders)
        {
            if (FindExistingFileObject(folder.Path) == null)
                Add(new DiskImageFileObject { SourcePath = folder.Path, Selected = true });
        }
    }

    public void AddFileToBackup(string path) => AddUserDefined(path);

    public void AddFolderToBackup(string path) => AddUserDefined(path);

    private void AddUserDefined(string path)
    {
        var item = new DiskImageFileObject { SourcePath = path, IsUserDefined = true, Selected = true };
        Add(item);
        if (_BackupSet != null)
            item.ScanForChangedFiles(_BackupSet, _ScanCompletedCallback ?? (_ => { }));
    }

    public DiskImageFileObject? FindExistingFileObject(string path) =>
        this.FirstOrDefault(p => string.Equals(p.SourcePath, path, StringComparison.OrdinalIgnoreCase));

    public List<SelectedFileObject> SelectedFileObjects => this.Where(p => p.Selected == true).Select(p => new SelectedFileObject(p.SourcePath)).ToList();

    public FileFolderObjectCollection AllFilesAndFolders
    {
        get
        {
            var result = new FileFolderObjectCollection();
            result.AddRange(this.Select(p => new FileFolderObject(p.SourcePath)));
            return result;
        }
    }

    /// <summary>
    /// True when all are checked, false when none, else null.
    /// </summary>
    public bool? Selected => this.All(p => p.Selected == true) ? true : this.All(p => p.Selected != true) ? false : null;

    public bool AnySelectedAndAnalysisCompleted => this.Any(p => p.Selected == true) && this.Where(p => p.Selected == true).All(p => !p.IsScanRunning);

    /// <summary>
    /// The drives the checked files and folders lie on, e.g. "C:\".
    /// </summary>
    public List<string> VolumesWithSelectedFileObjects =>
        this.Where(p => p.Selected == true).Select(p => Path.GetPathRoot(p.SourcePath) ?? string.Empty).Where(p => p.Length > 0).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
}
