/*
 * Describes one backup source chosen as a file or folder path and scans it in the background to
 * count and size what a backup set would include. Setting SourcePath reclassifies it as File,
 * Folder or None by checking the disk. ScanForChangedFiles starts a BackgroundWorker. For a
 * folder, DoWork builds a FileObject tree under Root, skipping excluded paths, online-only cloud
 * files and reparse points that are not cloud folders, and reports each file through
 * ReportScanFile or the worker's progress event, where FilesCount and FilesLength are added up.
 * Any other source only has its file length read. On completion the totals are raised and the
 * stored callback is called.
 */
using System.ComponentModel;
using System.IO;
using System.Windows.Media;
using System.Xml.Serialization;

using MelsaRa.Shared.Lib.Base.FileEx;
using MelsaRa.Shared.Lib.Base.Support;
using MelsaRa.Shared.Lib.UI.MVVM;
using MelsaRa.DiskImage.Shared.Logic.Backup;
using MelsaRa.DiskImage.Shared.Support;
using MelsaRa.DiskImage.Shared.Logic.Support;
using MelsaRa.DiskImage.Shared.Logic.Info;
using MelsaRa.Shared.Lib.Base;
using MelsaRa.Shared.Lib.UI.Support;
using MelsaRa.Shared.Lib.UI.Support.Icons;
using static MelsaRa.Shared.Lib.Base.Logging.Internals;

namespace MelsaRa.DiskImage.Shared.Logic.FileObjects;

[Serializable]
public class DiskImageFileObject : ObservableObject
{
    #region Construction

    public DiskImageFileObject()
    {
    }
    #endregion
    #region Properties
    
    bool _IsEnabled = true;
    public bool IsEnabled
    {
        get { return _IsEnabled; }
        set { if (_IsEnabled != value) { _IsEnabled = value; RaisePropertyChanged(nameof(IsEnabled)); } }
    }

    public bool IsUserDefined
    {
        get;
        set;
    }
    public bool IsControlActive
    {
        get { return true; }
    }

    public bool IncludeSubfolders { get; set; } = true;

    /// <summary>
    /// Recomputed only when SourcePath changes to a different value, so it reflects the disk at
    /// that moment.
    /// </summary>
    public Type SourceType { get; set; } = Type.None;
    public string DisplayPath
    {
        get
        {
            return DefaultBackupFolders.GetDisplayName(this.SourcePath);
        }
    }

    public ImageSource? IconPath
    {
        get
        {
            return IconHelper.FindIconForFolder(this.SourcePath, IconReader.IconSize.Small, false);
        }
    }

    private string _SourcePath = @"";
    public string SourcePath
    {
        get { return _SourcePath; }
        set
        {
            if (value != _SourcePath)
            {
                _SourcePath = value;
                UpdateSourceType();
            }
        }
    }
    /// <summary>
    /// The file check runs first, and a path that is neither file nor folder becomes None.
    /// </summary>
    private void UpdateSourceType()
    {
        if (FileOps.Exists(this.SourcePath))
        { 
            SourceType = Type.File;
            return;
        }

        if (FileOps.DirectoryExists(this.SourcePath))
        {
            SourceType = Type.Folder;
            return;
        }

        SourceType = Type.None;
    }

    public FileObject? Root { get; set; } = null;

    public long? FilesCount { get; set; } = null;
    public long? FilesLength { get; set; } = null;

    [XmlIgnore]
    public bool IsScanRunning
    {
        get
        {
            return _IsScanRunning;
        }
        set
        {
            if (_IsScanRunning != value)
            {
                _IsScanRunning = value;
                RaisePropertyChanged(nameof(IsScanRunning));
            }
        }
    }

    [XmlIgnore]
    public bool IsScanFinished { get; private set; } = false;

    /// <summary>
    /// Library folders inside the user profile sort first ("0"), other library folders next ("1")
    /// and all other paths last ("2").
    /// </summary>
    [XmlIgnore]
    public string SourcePathForSorting 
    { 
        get 
        { 
            if (DefaultBackupFolders.IsLibraryFolder(SourcePath))
            { 
                return (DefaultBackupFolders.IsPathInUserProfile(SourcePath) ? @"0" : @"1") + SourcePath;
            }
            else
            { 
                return @"2" + SourcePath;
            }
        }
    }

    private bool? _Selected = false;
    /// <summary>
    /// Raises the change on every set, even when the value is unchanged.
    /// </summary>
    public bool? Selected
    {
        get
        {
            return _Selected;
        }
        set
        {
            _Selected = value;
            RaisePropertyChanged(nameof(Selected));
        }
    }

    #endregion

    #region Scanning And Selecting

    /// <summary>
    /// Replaced on each ScanForChangedFiles call, so CancelScan reaches only the most recent scan.
    /// </summary>
    BackgroundWorker Worker;
    Action<DiskImageFileObject> ScanCompletedCallback;

    /// <summary>
    /// Limits the totals' change notifications during a scan to roughly one every 100 ms.
    /// </summary>
    private DateTime lastReportProgress = DateTime.Now;
    private bool _IsScanRunning;

    public void ResetChangedFiles()
    {
        this.IsScanRunning = false;

        RaisePropertyChanged(nameof(FilesLength));
        RaisePropertyChanged(nameof(FilesCount));
    }
    /// <summary>
    /// A new worker and new handler subscriptions are created on each call, and the backup set
    /// travels as the worker argument.
    /// </summary>
    public void ScanForChangedFiles(BackupSet backupSet, Action<DiskImageFileObject> scanCompletedCallback)
    {
        this.ScanCompletedCallback = scanCompletedCallback;

        Worker = new BackgroundWorker();
        Worker.DoWork += ScanForChangedItems_DoWork;
        Worker.RunWorkerCompleted += ScanForChangedItems_RunWorkerCompleted;
        Worker.WorkerReportsProgress = true;
        Worker.ProgressChanged += ScanForChangedItems_ReportProgress;
        Worker.WorkerSupportsCancellation = true;
        Worker.RunWorkerAsync(backupSet);
    }
    public void CancelScan()
    {
        if (Worker != null)
        {
            this.Worker.CancelAsync();
        }
    }
    /// <summary>
    /// Counts start at 0 for folders so that the progress handler's increments begin from zero. Any
    /// exception from scanning, including InvalidSourceException, is swallowed here, so
    /// IsScanRunning is always reset.
    /// </summary>
    private void ScanForChangedItems_DoWork(object? sender, DoWorkEventArgs e)
    {
        if (this.SourceType == Type.Folder)
        {
            this.FilesCount = 0;
            this.FilesLength = 0;

            this.IsScanRunning = true;

            try
            {
                if (e.Argument != null)
                {
                    ScanBackupItems((BackupSet)e.Argument);
                }
            }
            catch
            {
            }

            this.IsScanRunning = false;
        }
        else
        {
            // A file source has no count, and its length comes from FileInfo; a missing path or
            // any error leaves the length null.
            this.FilesCount = null;
            try
            {
                var fileInfo = new FileInfo(this.SourcePath);
                this.FilesLength = fileInfo.Length;
            }
            catch
            {
                this.FilesLength = null;
            }
        }
    }

    /// <summary>
    /// Raises both totals regardless of the throttle, so the final values show even when the last
    /// progress update was skipped.
    /// </summary>
    private void ScanForChangedItems_RunWorkerCompleted(object? sender, RunWorkerCompletedEventArgs e)
    {
        this.IsScanFinished = true;
        RaisePropertyChanged(nameof(FilesLength));
        RaisePropertyChanged(nameof(FilesCount));

        if (this.ScanCompletedCallback != null)
            this.ScanCompletedCallback(this);
    }

    /// <summary>
    /// UserState carries the FileObject that was found; for example, a 2048-byte file adds 1 to
    /// FilesCount and 2048 to FilesLength. The null-able sums stay null if they started null.
    /// </summary>
    private void ScanForChangedItems_ReportProgress(object sender, ProgressChangedEventArgs e)
    {
        FileObject? item = (FileObject)e.UserState;
        if (item == null)
            return;

        this.FilesCount++;
        this.FilesLength += item.Length;

        if ((DateTime.Now - lastReportProgress).TotalMilliseconds > 100)
        {
            lastReportProgress = DateTime.Now;
            RaisePropertyChanged(nameof(FilesLength));
            RaisePropertyChanged(nameof(FilesCount));
        }
    }

    /// <summary>
    /// IsEnabled is cleared before the throw, so a source that has vanished stays disabled after
    /// DoWork swallows the exception.
    /// </summary>
    private void ScanBackupItems(BackupSet backupSet)
    {
        if (FileOps.Exists(this.SourcePath))
        {
            Log?.Debug("Scanning file: {0}", this.SourcePath);

            ScanSourceFile(this.SourcePath);
        }
        else
        if (FileOps.DirectoryExists(this.SourcePath))
        {
            Log?.Debug("Scanning folder: {0}", this.SourcePath);

            ScanSourceFolder(backupSet);
        }
        else
        {
            this.IsEnabled = false;
            throw new InvalidSourceException(this.SourcePath);
        }
    }
    /// <summary>
    /// Wraps the single file under a synthetic folder named after its path; the file is not
    /// reported, so no progress events come from this path.
    /// </summary>
    private void ScanSourceFile(string sourcePath)
    {
        FileObject file = new FileObject(sourcePath);

        Root = new FileObject()
        {
            Name = sourcePath,
            IsFolder = true,
        };
        Root.Children.Add(file);
    }
    private void ScanSourceFolder(BackupSet backupSet)
    {
        // Root's Name is whatever GetTarget returns for SourcePath, or empty when it returns null,
        // and the recursive scan starts from Root's FullPath.
        var linkTarget = SymbolicLinks.GetTarget(this.SourcePath);

        Root = new FileObject()
        {
            Parent = null,
            Name = linkTarget ?? string.Empty,
            IsFolder = true,
        };

        ScanSourceFolder(Root, backupSet);
    }

    /// <summary>
    /// When set, this replaces the worker's progress event, so FilesCount and FilesLength are not
    /// updated by this class.
    /// </summary>
    public Action<FileObject> ReportScanFile { get; set; }

    /// <summary>
    /// Returns false only on cancellation, and every level passes that up to stop the whole walk;
    /// an excluded folder returns true so its siblings still get scanned. Errors while listing a
    /// folder are logged and skipped, while UserCanceledException is rethrown.
    /// </summary>
    private bool ScanSourceFolder(FileObject currentItem, BackupSet backupSet)
    {
        DirectoryInfo dir = new (FileOps.PrependMaxPathPrefix(currentItem.FullPath));

        // this should be handled before this method is called!!
        if (IsFileObjectExcluded(backupSet, FileOps.AddMissingDirectorySeparator(dir.FullName)))
            return true;

        try
        {
            // first find all files so that all files will be backed up before going into sub-folders

            foreach (var file in dir.GetFiles())
            {
                if ((Worker != null) && (Worker.CancellationPending))
                    return false;

                if (IsFileObjectExcluded(backupSet, file.FullName))
                    continue;

                // Files that exist only online are skipped, so they are neither added to the tree
                // nor counted.
                var cloudInfo = new CloudFileInfo(file);
                if (cloudInfo.IsAvailableOnlineOnly)
                    continue;

                var item = new FileObject()
                {
                    Parent = currentItem,
                    Name = file.Name,
                    IsFolder = false,
                    Length = file.Length,
                    LastWriteTime = file.LastWriteTime,
                };
                currentItem.Children.Add(item);

                // ReportProgress works here because ScanForChangedFiles sets
                // WorkerReportsProgress; without it the call throws InvalidOperationException.
                if (ReportScanFile != null)
                {
                    ReportScanFile?.Invoke(item);
                }
                else
                { 
                    Worker?.ReportProgress(0, item);
                }
            }
        }
        catch(UserCanceledException)
        {
            throw;
        }
        catch (Exception ex)
        {
            Log?.Debug(ex);
        }

        try
        {
            foreach (var subDir in dir.GetDirectories())
            {
                if ((Worker != null) && (Worker.CancellationPending))
                    return false;

                // Reparse points such as links and junctions are not descended unless the path is
                // listed among the cloud folders.
                if (!subDir.Attributes.HasFlag(FileAttributes.ReparsePoint) || IsCloudFolder(backupSet, subDir.FullName))
                {
                    var item = new FileObject()
                    {
                        Parent = currentItem,
                        Name = subDir.Name,
                        IsFolder = true,
                        LastWriteTime = subDir.LastWriteTime,
                    };
                    currentItem.Children.Add(item);

                    if (!ScanSourceFolder(item, backupSet))
                        return false;
                }
            }
        }
        catch (UserCanceledException)
        {
            throw;
        }
        catch (Exception ex)
        {
            Log?.Debug(ex);

        }

        return true;
    }


    /// <summary>
    /// A null path counts as excluded, but a null after removing the long-path prefix counts as not
    /// excluded. The checks run in order: the set's exclusions, then the cloud-folder exclusions,
    /// then an optional match on "targetPath\*".
    /// </summary>
    private bool IsFileObjectExcluded(BackupSet backupSet, string filePath, string? targetPath = null)
    {
        if (filePath == null) return true;

        filePath = FileOps.RemoveMaxPathPrefix(filePath);
        if (filePath == null) return false;

        if (backupSet.BackupSettings.ExcludedFileObjects.Exists(filePath))
            return true;

        if (backupSet.BackupSettings.CloudFolders.ExcludedFileObjects.Exists(filePath))
            return true;

        if (string.IsNullOrEmpty(targetPath) == false)
        { 
            if (filePath.IsMatch(Path.Combine(targetPath, "*")))
                return true;
        }
        return false;
    }
    public static bool IsCloudFolder(BackupSet backupSet, string path)
    {
        // The trailing separator puts the path in folder form before it is looked up.
        string? folderPath = FileOps.AddMissingDirectorySeparator(FileOps.RemoveMaxPathPrefix(path));
        if (folderPath == null) return false;
        else
        {
            return backupSet.BackupSettings.CloudFolders.ExcludedFileObjects.Exists(folderPath);
        }
    }
    #endregion

    #region Export
    /// <summary>
    /// Built from the type name and the path, so it changes whenever SourcePath or its
    /// File/Folder/None classification changes.
    /// </summary>
    public UniqueID UniqueID
    {
        get
        {
            return UniqueID.GetUniqueIdentifier(this.SourceType.ToString(), this.SourcePath);
        }
    }


    #endregion

    #region Enums
    public enum Type
    {
        None,
        File,
        Folder
    }
    #endregion
}
