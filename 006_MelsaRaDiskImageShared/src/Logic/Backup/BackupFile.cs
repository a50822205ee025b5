/*
 * Represents one backup output file (disk image, file backup, VHD or VHDX) that a backup set
 * records and that is saved as XML with the global settings. The file type comes from the filename
 * extension unless SetType sets it, and it decides which metadata reader applies: ImageInformation
 * for images and virtual disks, BackupInformation for file backups. Update reads size, times,
 * encryption, IDs and parent chains from the file into properties and then saves the settings.
 * FileExists caches its answer per Filename and, when the file is missing, looks for it under the
 * same relative path on other drives and moves Filename there. Parent and dependency queries
 * resolve names in ParentList through the owning BackupSet, which is found by ID in
 * SharedConfig.GlobalSettings.BackupSets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

using MelsaRa.DiskImage.EAL.Lib;
using MelsaRa.DiskImage.Shared.Configuration;
using MelsaRa.DiskImage.Shared.Logic.Info;
using MelsaRa.DiskImage.Shared.Logic.Network;
using MelsaRa.DiskImage.Shared.Logic.Status;
using MelsaRa.DiskImage.Shared.Report;
using MelsaRa.Shared.Lib.Base.FileEx;
using MelsaRa.Shared.Lib.Base.Logging;
using Logging = MelsaRa.Shared.Lib.Base.Logging;

namespace MelsaRa.DiskImage.Shared.Logic.Backup
{
    /// <summary>
    /// Public read/write properties without XmlIgnore are written to the settings XML; properties
    /// marked XmlIgnore and private fields hold state for the current run only.
    /// </summary>
    [Serializable()]
    public class BackupFile
    {
        /// <summary>
        /// None means the file is not considered deleted; FileDeleted treats every other value as
        /// deleted. Delete sets the reason, and so does the TaskResult setter when a run ended
        /// without a file.
        /// </summary>
        public enum DeletionReasonType
        {
            None,
            RetentionPolicy,
            UserRequest,
            UserCancellation,
            ErrorDuringBackup,
            Error,
        }
                
        /// <summary>
        /// Starts as a fresh random Guid. Update replaces it with the image's own ID when that ID
        /// parses as a Guid. FindParent matches on this value to find the owning set.
        /// </summary>
        public  Guid    ID                          { get; set; } = Guid.NewGuid();
        public  bool    IsImageGuid                 { get; set; } = false;

        /// <summary>
        /// Full path of the backup file. It drives type detection, existence checks and every
        /// metadata read. FileExists may overwrite it with a relocated path.
        /// </summary>
        public  string  Filename                    { get; set; } = string.Empty;
        public  string? CreationComputer            { get; set; } = null;
        public  string? CreationUser                { get; set; } = null;
        public  string? Comments                    { get; set; } = null;

        public  string? Description                 { get; set; } = null;
        /// <summary>
        /// Filled by SetBaseFilename; a non-null value is what makes IsIncremental true there.
        /// </summary>
        public  string? BaseFilename                { get; set; } = null;
        public  bool    IsIncremental               { get; set; } = false;

        /// <summary>
        /// Null until Update reads it from the file, and Reset sets it back to null; IsEncrypted
        /// treats null as not encrypted.
        /// </summary>
        public  DiskImageEAL.EncryptionTypes?       Encryption                  { get; set; } = null;
        private DiskImageEAL.CompressionTypes       _Compression                = DiskImageEAL.CompressionTypes.COMP_DEFLATE;
        /// <summary>
        /// The getter reports an adjusted value. Virtual disks always report COMP_NOT_COMPRESSED,
        /// and images stored as COMP_DLL_PLUGIN report COMP_DEFLATE. Any other stored value is
        /// returned unchanged. Reading it evaluates FileType, which may run the extension check the
        /// first time.
        /// </summary>
        public  DiskImageEAL.CompressionTypes       Compression
        {
            get
            {
                if (IsVirtualDisk)
                {
                    return DiskImageEAL.CompressionTypes.COMP_NOT_COMPRESSED; // Not available
                }
                else if (IsImage && _Compression == DiskImageEAL.CompressionTypes.COMP_DLL_PLUGIN)
                {
                    return DiskImageEAL.CompressionTypes.COMP_DEFLATE; // Decompression will be performed automatically by plugin DLL, but Compression variable is set to DLL_PLUGIN --> Default to DEFLATE
                }
                else
                {
                    return _Compression;
                }
            }
            set
            {
                _Compression = value;
            }
        }

        public DeletionReasonType   DeletionReason              { get; set; } = DeletionReasonType.None;

        /// <summary>
        /// Length in bytes as last read by Update. A value of 0 makes FileStatus report Error for
        /// an existing file, and it also turns off the size check during the relocation search.
        /// </summary>
        public ulong                Size                        { get; set; }
        public DateTime?            BackupCreationTime          { get; set; }
        private DateTime?           _FileCreatedTime            = null;
        /// <summary>
        /// When no value was set, the getter falls back first to BackupCreationTime and then to the
        /// report's creation time, and it keeps whichever it finds. Update sets it directly from
        /// the file's creation time in local time. HasFileChanged and the relocation search compare
        /// against it.
        /// </summary>
        public DateTime?            FileCreatedTime
        {
            get
            {
                if (!_FileCreatedTime.HasValue)
                {
                    if (BackupCreationTime.HasValue)
                    {
                        _FileCreatedTime    = BackupCreationTime;
                    }
                    else if (Report != null)
                    {
                        _FileCreatedTime    = Report.CreationTime;
                    }
                }
                return _FileCreatedTime;
            }
            set
            {
                _FileCreatedTime = value;
            }
        }

        private string? _ReportFile = null;     
        /// <summary>
        /// The setter builds a Report object only while Report is still null; once a Report exists,
        /// a later path change keeps the existing object.
        /// </summary>
        public  string? ReportFile
        {
            get
            {
                return _ReportFile;
            }
            set
            {
                _ReportFile = value ?? null;

                if (Report == null)
                {
                    Report = new ReportFile(_ReportFile);
                }
            }
        }
        /// <summary>
        /// XmlSerializer calls ShouldSerialize&lt;Property&gt; methods by convention; this one
        /// leaves the ReportFile element out when no path is set.
        /// </summary>
        public bool ShouldSerializeReportFile()
        {
            return _ReportFile != null;
        }
        public ReportFile? Report       { get; set; } = null;       // We need reference to Report object to have instant status of result, if there is no backup window   
        /// <summary>
        /// File names, not full paths, of the parent chain. The last entry is treated as the most
        /// recent parent. HasDependingBackups compares these names with Path.GetFileName of other
        /// entries.
        /// </summary>
        public List<string>?  ParentList   { get; set; } = null;
        /// <summary>
        /// Guids parsed from the image's parent ID list by SetParentIDList; entries that fail to
        /// parse are dropped, so it can be shorter than ParentList.
        /// </summary>
        public List<Guid>?    ParentIDList { get; set; } = null;
        public List<string>?  ExclusionList { get; set; } = null;

        /// <summary>
        /// Filled only for file backups, from BackupInformation.
        /// </summary>
        public ulong?   FileAndFolderCount  { get; set; } = null;       

        private TaskResult? _TaskResult = null;
        /// <summary>
        /// Assigning a result also records why the file is absent. This happens only if no deletion
        /// reason is set yet and the file does not exist. Cancellation wins over failure. A
        /// successful result with a missing file leaves the reason at None, so FileStatus then
        /// reports Warning. The FileExists check here can start the drive search.
        /// </summary>
        public TaskResult? TaskResult 
        { 
            get { return _TaskResult; } 
            set 
            {
                _TaskResult = value;
                if ((_TaskResult != null) && (DeletionReason == DeletionReasonType.None) && !FileExists)
                {
                    if (_TaskResult.Cancelled)
                    {
                        DeletionReason = DeletionReasonType.UserCancellation;
                    }
                    else if (!_TaskResult.Success)
                    {
                        // We need this because of the log --> File deletion log will be shown at correct position before backup error log, as the error definitely occurred during backup effectively deleting the file...
                        DeletionReason = DeletionReasonType.ErrorDuringBackup;
                    }
                }
            }
        }

        /// <summary>History tracking for relocated backup files (automatically found on another drive)</summary>
        [XmlIgnore]
        public bool WasAutomaticallyRelocated { get; set; } = false;

        /// <summary>
        /// Set together with WasAutomaticallyRelocated when FileExists switches to a relocated
        /// path. Filename itself is serialized with the new path, but these two values are not.
        /// </summary>
        [XmlIgnore]
        public string? OriginalPathBeforeRelocation { get; set; } = null;
           
        /// <summary>
        /// Unknown is the first member, so GetValueOrDefault on a null FileTypeEnum? yields
        /// Unknown.
        /// </summary>
        public enum FileTypeEnum
        {
            Unknown,
            Image,
            FileBackup,
            VHD,
            VHDX
        };
        /// <summary>
        /// Null means the type has not been worked out yet. CheckFileType fills it lazily, or
        /// SetType sets it. Reset clears it, so the next read goes back to the extension.
        /// </summary>
        private FileTypeEnum?       _FileType           = null;
        
        /// <summary>
        /// Caches the result of CheckFileType. With an empty Filename that method returns null, so
        /// nothing is cached, the check runs again on each read, and Unknown is returned.
        /// </summary>
        public FileTypeEnum         FileType
        {
            get
            {
                if (_FileType == null)
                {
                    _FileType = CheckFileType();
                }
                return _FileType.GetValueOrDefault();
            }
        }
        public bool IsFileBackup
        {
            get
            {
                return (FileType == FileTypeEnum.FileBackup);
            }
        }
        public bool IsImage
        {
            get
            {
                return (FileType == FileTypeEnum.Image);
            }
        }
        public bool IsVHD
        {
            get
            {
                return (FileType == FileTypeEnum.VHD);
            }
        }
        public bool IsVHDX
        {
            get
            {
                return (FileType == FileTypeEnum.VHDX);
            }
        }
        public bool IsVirtualDisk
        {
            get
            {
                return (IsVHD || IsVHDX);
            }
        }

        /// <summary>
        /// Images and file backups share FORMAT_OMG. SetType maps FORMAT_OMG back to Image, so a
        /// file backup does not map to itself in that direction.
        /// </summary>
        public DiskImageEAL.ImageFormat ImageFormat
        {
            get
            {
                switch (FileType)
                {
                    case FileTypeEnum.Image:
                    case FileTypeEnum.FileBackup:
                        return DiskImageEAL.ImageFormat.FORMAT_OMG;
                    case FileTypeEnum.VHDX:
                        return DiskImageEAL.ImageFormat.FORMAT_VHDX;
                    case FileTypeEnum.VHD:
                        return DiskImageEAL.ImageFormat.FORMAT_VHD;
                    default:
                        return DiskImageEAL.ImageFormat.FORMAT_UNKNOWN;
                }
            }
        }

        private ImageInformation? _ImageInformation = null;                        // Contains the parsed XML image information file
        /// <summary>
        /// Once a load throws, this flag stops further attempts until Reset clears it. A missing
        /// file does not set it, so the load is tried again on a later read.
        /// </summary>
        private bool _imageInformationLoadFailed = false;                           // Track if we've tried and failed to load, to avoid repeated attempts
        /// <summary>
        /// Returns null for file backups, unknown types, missing files or a failed load. For a
        /// TypeInitializationException it logs the inner message, because that is where the cause
        /// of the failed library setup is reported.
        /// </summary>
        private ImageInformation? ImageInformation
        {
            get
            {
                if ((_ImageInformation == null) && !_imageInformationLoadFailed)
                {
                    if ((IsImage || IsVirtualDisk) && this.FileExists)
                    {
                        try
                        {
                            _ImageInformation = ImageInformation.Create(Filename);
                        }
                        catch (Exception exc)
                        {
                            _imageInformationLoadFailed = true;
                            string errorInfo = exc is TypeInitializationException tie 
                                ? $"EAL type initialization failed: {tie.InnerException?.Message ?? tie.Message}" 
                                : exc.Message;
                            Logging.Internals.Log?.Error($"Failed to load image information for '{Filename}': {errorInfo}");
                        }
                    }
                }
                return _ImageInformation;
            }
        }
        private BackupInformation? _BackupInformation = null;                      // Contains the parsed XML image information file
        /// <summary>
        /// Loaded only for existing file backups. It has no failure flag, so an exception from
        /// Create reaches the caller; inside Update, the catch at the end handles it.
        /// </summary>
        private BackupInformation? BackupInformation
        {
            get
            {
                if ((_BackupInformation == null) && IsFileBackup && this.FileExists)
                {
                    _BackupInformation  = BackupInformation.Create(Filename);
                }
                return _BackupInformation;
            }
        }
        /// <summary>
        /// Used by the relocation search as a strict bound. With a recorded time of 10:00:00, a
        /// found file created at 10:00:04 matches, but one created at 10:00:05 does not.
        /// </summary>
        private const double FileCreationTimeToleranceSeconds = 5d;
        /// <summary>
        /// Compares extensions without regard to case. "data.VHDX" does not end with ".vhd", so the
        /// earlier .vhd test does not catch it, and it falls through to VHDX.
        /// </summary>
        private FileTypeEnum? CheckFileType()
        {
            if (string.IsNullOrEmpty(Filename))
            {
                return null;
            }
            else if (Filename.EndsWith(".vhd", StringComparison.InvariantCultureIgnoreCase))
            {
                return FileTypeEnum.VHD;
            }
            else if (Filename.EndsWith(".vhdx", StringComparison.InvariantCultureIgnoreCase))
            {
                return FileTypeEnum.VHDX;
            }
            else if (Filename.EndsWith(".omg", StringComparison.InvariantCultureIgnoreCase))
            {
                return FileTypeEnum.Image;
            }
            else if (Filename.EndsWith(".obk", StringComparison.InvariantCultureIgnoreCase))
            {
                return FileTypeEnum.FileBackup;
            }
            else
            {
                return FileTypeEnum.Unknown;
            }
        }

        private BackupSet? _ParentBackupSet            = null;
        /// <summary>
        /// A null lookup result is not cached, so each read repeats the scan until the file is
        /// found in some set.
        /// </summary>
        [XmlIgnore]
        public  BackupSet? ParentBackupSet
        {
            get
            {
                if (_ParentBackupSet == null)
                {
                    _ParentBackupSet    = this.FindParent();
                }
                return _ParentBackupSet;
            }
        }
        /// <summary>
        /// Scans every set and returns the first one that holds an entry with the same ID. ToList
        /// iterates over a copy of the outer collection, but each set's BackupFiles is enumerated
        /// directly.
        /// </summary>
        private BackupSet? FindParent()
        {
            if (SharedConfig.GlobalSettings.BackupSets != null)
            {
                foreach (var backupSet in SharedConfig.GlobalSettings.BackupSets.ToList())
                {
                    if (backupSet.BackupFiles != null)
                    {
                        foreach (var backupFile in backupSet.BackupFiles)
                        {
                            if (backupFile.ID == this.ID)
                            {
                                return backupSet;
                            }
                        }
                    }
                }
            }         
            return null;
        }

        [XmlIgnore]
        private bool? _cachedFileExists = null;
        [XmlIgnore]
        private string? _lastCheckedFilename = null;
        [XmlIgnore]
        public bool FileExists
        {
            get
            {
                // Return cached result if filename hasn't changed
                if (_cachedFileExists.HasValue && _lastCheckedFilename == Filename)
                {
                    return _cachedFileExists.Value;
                }

                _lastCheckedFilename = Filename;
                _cachedFileExists = null; // Reset cache

                // Primary check: file at recorded location
                if (NetworkAwareFile.Exists(Filename))
                {
                    _cachedFileExists = true;
                    return true;
                }

                // File not found at recorded location - search other drives
                string? relocatedPath = TryFindRelocatedBackupFile();
                if (relocatedPath != null)
                {
                    Logging.Internals.Log?.Info($"Backup file found at new location: {relocatedPath} (original: {Filename})");
                    OriginalPathBeforeRelocation = Filename;
                    WasAutomaticallyRelocated = true;
                    Filename = relocatedPath;
                    // The forced Update below calls Reset, which clears these cache fields again,
                    // so the next read checks the new path directly.
                    _lastCheckedFilename = Filename; // Synchronize _lastCheckedFilename to prevent cache mismatch
                    _cachedFileExists = true;

                    // Update cached metadata for new location
                    Update(forceUpdate: true);

                    return true;
                }

                _cachedFileExists = false;
                return false;
            }
        }

        /// <summary>
        /// A null request means deleting both the backup file and the report. A backup file that is
        /// already missing counts as deleted and still records the reason. If deleting an existing
        /// file fails, the method returns false at once: the report is left in place and
        /// DeletionReason is not changed. A failed report deletion also returns false, after the
        /// file is already gone.
        /// </summary>
        public bool Delete(DeletionReasonType deletionReason, BackupSet.DeletionRequest deletionRequest = null)
        {
            if (deletionRequest == null)
            {
                deletionRequest = new() { DeleteBackups = true, DeleteReports = true };
            }

            if (deletionRequest.DeleteBackups)
            {
                if (!FileExists)
                {
                    Logging.Internals.Log?.Info($"Backup file doesn't exist (already deleted): {Filename}");

                    DeletionReason = deletionReason;
                }
                else if (!FileOps.Delete(Filename))
                {
                    Logging.Internals.Log?.Error($"Error deleting backup file: {Filename}");
                    return false;
                }
                else
                {
                    // If we deleted an incremental file, the basefile is deleted as well, log this:
                    if (this.BaseFilename != null)
                    {
                        Logging.Internals.Log?.Info($"Backup file deleted: {Filename} (base: {BaseFilename})");
                    }
                    else
                    {
                        Logging.Internals.Log?.Info($"Backup file deleted: {Filename}");
                    }

                    DeletionReason = deletionReason;
                }
            }

            if (deletionRequest.DeleteReports)
            {
                if (Report != null)
                {
                    if (!Report.Delete())
                        return false;
                }
            }

            return true;
        }

        [XmlIgnore]
        public   bool                       IsWindowsVolumeContained 
        { 
            get 
            {
                // Reports false when the volume list cannot be read, including for file backups.
                return BackedUpVolumesInFile?.IsWindowsVolumeContained ?? false;
            }
        }
        /// <summary>
        /// Null until built, and reset to null after a failed read. Unlike ImageInformation, it is
        /// tried again on every access.
        /// </summary>
        private  DiskImagePartitionCollection? _BackedUpVolumesInFile = null;
        [XmlIgnore]
        public DiskImagePartitionCollection? BackedUpVolumesInFile
        {
            get
            {
                if (_BackedUpVolumesInFile == null)
                {
                    if (ImageInformation != null)
                    {
                        if (this.FileExists)
                        {
                            try
                            {
                                _BackedUpVolumesInFile = new();
                                _BackedUpVolumesInFile.InitFromImage(ImageInformation);
                            }
                            catch (Exception exc)
                            {
                                string errorInfo = exc is TypeInitializationException tie 
                                    ? $"EAL type initialization failed: {tie.InnerException?.Message ?? tie.Message}" 
                                    : exc.Message;
                                Logging.Internals.Log?.Error($"Failed to read backed up volumes from '{Filename}': {errorInfo}");
                                _BackedUpVolumesInFile = null;
                            }
                        }
                    }
                }
                return _BackedUpVolumesInFile;
            }
        }

        [XmlIgnore]
        public bool FileDeleted
        {
            get
            {
                return (DeletionReason != DeletionReasonType.None);
            }
        }
        /// <summary>
        /// Always returns true.
        /// </summary>
        [XmlIgnore]
        public bool IsControlActive
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Each read first runs a non-forced Update, which can reload metadata and save the
        /// settings when the file changed. The mapping is: an existing file with Size 0 gives
        /// Error, a missing file with no deletion reason gives Warning, a missing file with a
        /// recorded reason gives None, and anything else gives OK.
        /// </summary>
        [XmlIgnore]
        public StatusEnum FileStatus
        {
            get
            {
                Update();

                if (FileExists && Size == 0) // Size = 0 is definitely an error!
                {
                    return StatusEnum.Error;
                }
                else if (!FileExists)
                {
                    if (!FileDeleted)
                    {
                        return StatusEnum.Warning;
                    }
                    else
                    {
                        return StatusEnum.None;
                    }
                }
                else
                {
                    return StatusEnum.OK;
                }


            }
        }

        [XmlIgnore]
        public bool IsEncrypted
        {
            get
            {
                bool result = false;

                if (Encryption != null)
                {
                    result = (Encryption != DiskImageEAL.EncryptionTypes.ENCRYPTION_OFF);
                }

                return result;
            }
        }
        /// <summary>
        /// Checks this file first, then each parent that can be resolved by name in the owning set.
        /// Parents that cannot be found are skipped, and so is a list with no set behind it.
        /// </summary>
        [XmlIgnore]
        public bool IsAnyParentBackupEncrypted
        {
            get
            {
                // check own file first:
                if (IsEncrypted)
                {
                    return true;
                }
                // Check parent files:
                var parentList = GetListOfParentBackupFiles();
                if (parentList == null)
                {
                    return false;
                }
                else if (parentList.Count == 0)
                {
                    return false;
                }
                else
                {
                    foreach (var backupFile in parentList)
                    {
                        if (backupFile.IsEncrypted)
                        {
                            return true;
                        }
                    }
                    return false;
                }                
            }
        }

        [XmlIgnore]
        public TargetPath TargetPath 
        { 
            get
            {
                return new TargetPath(Path.GetDirectoryName(Filename));
            }
        }

        /// <summary>
        /// Keeps the file name and swaps the folder. For example, Filename E:\B\a.omg with
        /// newFolder F:\Arch becomes F:\Arch\a.omg. An unchanged path returns true without checking
        /// the disk. A new path that does not exist returns false and changes nothing. Otherwise it
        /// switches to the new path and runs a forced Update, which also clears the existence
        /// cache.
        /// </summary>
        public bool UpdatePath(string newFolder)
        {
            try
            {
                string newPath  = Path.Combine(newFolder, Path.GetFileName(this.Filename));
                if (newPath != this.Filename)
                {
                    if (!File.Exists(newPath))
                    {
                        return false;
                    }
                    Filename = newPath;
                    Update(forceUpdate: true);
                }
                return true;
            }
            catch (Exception exc)
            {
                Logging.Internals.Log?.Error("Error updating backup file path to " + newFolder + ": " + exc.Message);
                return false;
            }
        }

        /// <summary>
        /// Searches all available drives for a backup file matching this backup's original path structure.
        /// Used when a backup file has been physically moved to a different drive (e.g., moved to external hard drive).
        /// Searches for files matching the relative path structure (e.g., if original was E:\Backups\data.omg,
        /// searches for D:\Backups\data.omg on all other available drives).
        /// </summary>
        /// <returns>The path to the relocated backup file if found, null if:
        /// - No relocated version exists on any other drive
        /// - The found file doesn't match expected metadata (size and creation time)
        /// </returns>
        private string? TryFindRelocatedBackupFile()
        {
            // Only the drive root is replaced, and the relative part includes the file name.
            // Drives are tried in the order DriveInfo.GetDrives returns them, and the first
            // candidate that matches is returned. If Size is 0 and no creation time is known, both
            // checks pass, so the first existing candidate is accepted.
            try
            {
                if (string.IsNullOrEmpty(Filename))
                    return null;

                string? originalPathRoot = Path.GetPathRoot(Filename);
                if (string.IsNullOrEmpty(originalPathRoot))
                    return null;

                // Extract the path portion after the drive root
                string relativeFolderPath = Filename.Substring(originalPathRoot.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                string filename = Path.GetFileName(Filename);

                Logging.Internals.Log?.Debug($"Searching for relocated backup file: {filename}");
                Logging.Internals.Log?.Debug($"Original path: {Filename}");
                Logging.Internals.Log?.Debug($"Relative path: {relativeFolderPath}");

                // Search all ready drives except the original
                foreach (var driveInfo in DriveInfo.GetDrives())
                {
                    if (!driveInfo.IsReady) continue;
                    // Drive names and path roots look like "D:\", so a case-insensitive comparison
                    // skips the drive the file was recorded on.
                    if (string.Equals(driveInfo.Name, originalPathRoot, StringComparison.OrdinalIgnoreCase))
                        continue; // Skip the original drive

                    // Errors are caught per drive, so one unreadable drive ends only its own check
                    // and the loop moves on to the next drive.
                    try
                    {
                        string candidatePath = Path.Combine(driveInfo.Name, relativeFolderPath);
                        bool candidateExists = false;
                        try
                        {
                            candidateExists = File.Exists(candidatePath);
                        }
                        catch (Exception candidateErr)
                        {
                            Logging.Internals.Log?.Debug($"Error checking existence of {candidatePath}: {candidateErr.Message}");
                            continue;
                        }

                        if (candidateExists)
                        {

                            var foundFileInfo = new FileInfo(candidatePath);

                            // Validate that found file matches expected metadata
                            // Compare file size (if known) and creation time
                            bool sizeMatches = (Size == 0) || ((long)Size == foundFileInfo.Length);
                            bool timeIsApproximate = true;
                            // FileCreatedTime is kept in local time, which is why the found file's
                            // UTC creation time is converted before the difference is taken.
                            if (FileCreatedTime.HasValue)
                            {
                                // Allow a small tolerance for creation time (disk writes might update it slightly)
                                timeIsApproximate = Math.Abs((foundFileInfo.CreationTimeUtc.ToLocalTime() - FileCreatedTime.Value).TotalSeconds) < FileCreationTimeToleranceSeconds;
                            }

                            if (sizeMatches && timeIsApproximate)
                            {
                                Logging.Internals.Log?.Info($"Found relocated backup file on drive {driveInfo.Name}: {candidatePath}");
                                return candidatePath;
                            }
                            else
                            {
                                Logging.Internals.Log?.Debug($"File found at {candidatePath} but metadata doesn't match (size: {sizeMatches}, time: {timeIsApproximate})");
                            }
                        }
                    }
                    catch (Exception driveCheckEx)
                    {
                        Logging.Internals.Log?.Debug($"Error checking drive {driveInfo.Name}: {driveCheckEx.Message}");
                        continue;
                    }
                }

                Logging.Internals.Log?.Debug($"Backup file not found on any available drive");
            }
            catch (Exception exc)
            {
                Logging.Internals.Log?.Error($"Error searching for relocated backup file: {exc.Message}");
            }

            return null;
        }

        /// <summary>
        /// Clears the cached FileExists value. Use this when you have manually updated the Filename
        /// to ensure the next FileExists check reflects the new path.
        /// </summary>
        public void ClearFileExistsCache()
        {
            _cachedFileExists = null;
            _lastCheckedFilename = null;
        }

        /// <summary>
        /// Drops every lazily loaded value so that the next reads reload from the current Filename.
        /// Encryption is cleared too, so it stays null if a later reload fails before reading it.
        /// _ParentBackupSet, BackupCreationTime and FileCreatedTime are not touched here.
        /// </summary>
        private void Reset()
        {
            _FileType           = null;
            _BackupInformation  = null;
            _ImageInformation   = null;
            _imageInformationLoadFailed = false;
            _BackedUpVolumesInFile  = null;
            Encryption          = null;
            _cachedFileExists   = null;  // Clear cache as file state may have changed
            _lastCheckedFilename = null;
        }
        /// <summary>
        /// Without forceUpdate it returns early unless the file exists and HasFileChanged reports a
        /// difference. The steps are: Reset, then size and creation time from disk, then
        /// type-specific metadata, then a save of the global settings. A forced run on a missing
        /// file fails at FileInfo.Length, and the catch below handles it.
        /// </summary>
        public void Update(bool forceUpdate = false)
        {
            try
            {
                Logging.Internals.Log?.Debug("Updating backup file information: " + Filename);

                if (!forceUpdate)
                {
                    // Reading FileExists here can run the relocation search, which itself performs
                    // a forced Update before this call continues.
                    var fileExists  = FileExists;           // Save overhead
                    var fileChanged = HasFileChanged;
                    if (!fileExists || !fileChanged)
                    {
                        Logging.Internals.Log?.Debug($"Backup file information were not updated: forceUpdate: {forceUpdate}, FileExists: {fileExists}, HasFileChanged {fileChanged}");
                        return;
                    }
                }

                Reset();

                Logging.Internals.Log?.Debug("Collecting backup file information");

                var fileInfo    = new FileInfo(Filename);
                Size            = (ulong)fileInfo.Length;
                // Stored in local time; HasFileChanged converts it back to UTC for an exact
                // comparison.
                FileCreatedTime = fileInfo.CreationTimeUtc.ToLocalTime();

                Logging.Internals.Log?.Debug($"Size: {Size}, FileCreatedTime: {FileCreatedTime}");

                if (IsImage || IsVirtualDisk)
                {
                    if (ImageInformation != null)
                    {
                        Logging.Internals.Log?.Debug(Filename + " is image backup");


                        // First use ID from file
                        try
                        {
                            // The ID is replaced only when the image's ID parses as a Guid; the
                            // empty catch keeps the current ID if reading it throws.
                            string imageID  = ImageInformation.GetID();

                            if (Guid.TryParse(imageID, out Guid guid))
                            {
                                ID = guid;
                                IsImageGuid = true;
                            }

                        }
                        catch
                        {
                        }

                        Logging.Internals.Log?.Debug("Checking encryption");
                        Encryption  = ImageInformation.GetEncryptionType();



                        
                        Logging.Internals.Log?.Debug("Checking creation date");
                        // Reset does not clear BackupCreationTime, so if parsing fails, an earlier
                        // value survives. The file creation time is used only when no value is set
                        // at all.
                        if (DateTime.TryParse(ImageInformation.GetCreationDate(), out var result))
                        {
                            BackupCreationTime = result;
                        }

                        Logging.Internals.Log?.Debug("Checking more image information");
                        if (BackupCreationTime == null)
                        {
                            BackupCreationTime      = fileInfo.CreationTimeUtc.ToLocalTime();
                        }


                        CreationComputer    = ImageInformation.GetCreationComputer();
                        CreationUser        = ImageInformation.GetCreationUser();
                        Comments            = ImageInformation.GetComments();

                        if (ParentBackupSet != null)
                        {
                            // A side effect on the owning set: its settings take the image type
                            // stored in this file.
                            ParentBackupSet.BackupSettings.ImageType = ImageInformation.GetImageType();
                        }

                        Logging.Internals.Log?.Debug("Checking, if incremental image");
                        // No (or empty) exclusionList is the norm for incremental images
                        try
                        {
                            // A failure to read the exclusions leaves ExclusionList null instead
                            // of an empty list.
                            ExclusionList = ImageInformation.GetExcludedEntries().ToList();
                        }
                        catch
                        {
                            ExclusionList = null;
                        }

                        // IsIncremental is only ever set to true here; a full image does not reset
                        // an earlier true value.
                        if (ImageInformation.IsIncrementalImage())
                        {
                            Logging.Internals.Log?.Debug("Incremental image --> checking parent files");
                            try
                            {
                                ParentList                  = ImageInformation.GetParentList().ToList();
                                SetParentIDList(ImageInformation.GetParentListIDs().ToList());
                            }
                            catch (Exception exc)
                            {
                                Logging.Internals.Log?.Error("Error reading parent list: " + exc.Message);
                            }

                            IsIncremental               = true;
                        }

                        Logging.Internals.Log?.Debug("Reading contained volumes");
                    }
                }
                else if (IsFileBackup)
                {
                    if (BackupInformation != null)
                    {
                        Logging.Internals.Log?.Debug(Filename + " is file backup");

                        Logging.Internals.Log?.Debug("Checking file backup information");
                        if (DateTime.TryParse(BackupInformation.GetBackupCreationDate(), out var result))
                        {
                            BackupCreationTime  = result;
                        }

                        Logging.Internals.Log?.Debug("Checking encryption");
                        Encryption  = BackupInformation.GetEncryptionType();

                        if (BackupCreationTime == null)
                        {
                            BackupCreationTime  = fileInfo.CreationTimeUtc.ToLocalTime();
                        }

                        Logging.Internals.Log?.Debug("Checking even more file backup information");
                        CreationComputer        = BackupInformation.GetBackupCreationComputer();
                        CreationUser            = BackupInformation.GetBackupCreationUser();
                        Comments                = BackupInformation.GetBackupComments();

                        Logging.Internals.Log?.Debug("Checking, if incremental backup");
                        if (BackupInformation.IsIncrementalBackup())
                        {
                            Logging.Internals.Log?.Debug("Incremental backup --> checking parent files");
                            try
                            {
                                // Only the file names are read for file backups; ParentIDList is
                                // not filled on this path.
                                ParentList                  = BackupInformation.GetBackupParentList().ToList();
                            }
                            catch (Exception exc)
                            {
                                Logging.Internals.Log?.Error("Error reading parent list: " + exc.Message);
                            }

                            IsIncremental               = true;
                        }

                        Logging.Internals.Log?.Debug("Checking files and folder count");
                        FileAndFolderCount = BackupInformation.GetFileAndFolderCount();
                    }
                }

                Logging.Internals.Log?.Debug("Saving updated information to file");
                // Runs for every type, including Unknown, after the metadata has been collected.
                SharedConfig.GlobalSettings.Save(force: false);

                Logging.Internals.Log?.Debug("Backup file information were updated successfully");
            }
            catch (Exception exc)
            {
                // It can happen that file is deleted in the meantime or is empty and therefore not valid --> handle this gracefully
                if (exc is FileNotFoundException)
                {
                    Logging.Internals.Log?.Debug(exc);
                }
                else
                {
                    Logging.Internals.Log?.Error(exc);
                }
            }
        }

        /// <summary>
        /// Replaces any previous list. For example, one valid Guid string and one unreadable entry
        /// produce a list with one Guid.
        /// </summary>
        public void SetParentIDList(List<string> parentListIDs)
        {
            ParentIDList   = new List<Guid>();
            foreach (var s in parentListIDs)
            {
                if (Guid.TryParse(s, out var g))
                {
                    ParentIDList.Add(g);
                }
            }
        }
        /// <summary>
        /// Reports true when the stored size or creation time differs from the file on disk. The
        /// time comparison is exact, unlike the tolerance in the relocation search. A null
        /// FileCreatedTime also counts as changed. A missing file or any exception gives false.
        /// </summary>
        [XmlIgnore]
        public bool HasFileChanged
        {
            get
            {
                try
                {
                    if (this.FileExists)
                    {
                        FileInfo f  = new(Filename);
                        if ((long)Size != f.Length)
                        {
                            return true;
                        }
                        else
                        {
                            if (FileCreatedTime?.ToUniversalTime() != f.CreationTimeUtc)
                            {
                                return true;
                            }                      
                        }
                    }
                }
                catch (Exception)
                {
                }
                return false;
            }
        }

        /// <summary>
        /// Takes the last name in ParentList and resolves it by file name in the owning set. It
        /// returns null if the file is not incremental, the list is empty, there is no owning set,
        /// or the name is not found.
        /// </summary>
        [XmlIgnore]
        public BackupFile? FindMostRecentParentBackupFile
        {
            get
            {
                if (IsIncremental && (ParentList != null && ParentList.Count > 0))
                {
                    var mostRecentParent        = ParentList.Last();
                    var mostRecentParentFile    = ParentBackupSet?.FindFileNameOnly(mostRecentParent);
                    return mostRecentParentFile;
                }
                return null;
            }
        }

        /// <summary>
        /// Returns null only when ParentList is null. Otherwise the result keeps ParentList order
        /// but leaves out names that the set cannot resolve. With no owning set, it is empty.
        /// </summary>
        public BackupFileCollection? GetListOfParentBackupFiles()
        {
            if (ParentList == null)
            {
                return null;
            }
            else
            {
                var list = new BackupFileCollection();
                foreach (var parent in ParentList)
                {
                    var backupFile  = ParentBackupSet?.FindFileNameOnly(parent);
                    if (backupFile != null)
                    {
                        list.Add(backupFile);
                    }
                }    
                return list;
            }
        }

        /// <summary>
        /// True when any entry in the same set, deleted or not, lists this file's name (without its
        /// folder, ignoring case) among its parents.
        /// </summary>
        [XmlIgnore]
        public bool HasDependingBackups
        {
            get
            {
                BackupSet? bs   = this.ParentBackupSet;
                if (bs == null)
                {
                    return false;
                }
                return bs.BackupFiles?.Any(backupFile => (backupFile.ParentList != null) && 
                                                            backupFile.ParentList.Any(filename => string.Equals(filename, System.IO.Path.GetFileName(Filename), StringComparison.InvariantCultureIgnoreCase))) == true;
            }
        }
        /// <summary>
        /// Same test as HasDependingBackups, but it ignores entries that already have a deletion
        /// reason.
        /// </summary>
        [XmlIgnore]
        public bool HasDependingAndNotDeletedBackups
        {
            get
            {
                BackupSet? bs   = this.ParentBackupSet;
                if (bs == null)
                {
                    return false;
                }
                return bs.BackupFiles?.Any(backupFile => ((backupFile.DeletionReason == DeletionReasonType.None) &&
                                                            (backupFile.ParentList != null) && 
                                                            backupFile.ParentList.Any(filename => string.Equals(filename, Path.GetFileName(Filename), StringComparison.InvariantCultureIgnoreCase)))) == true;
            }
        }
        /// <summary>
        /// The current IsIncremental value is passed as the request, and then it is overwritten by
        /// whether the set returned a base name. A null result therefore turns this into a full
        /// backup.
        /// </summary>
        public void SetBaseFilename(BackupSet backupSet, bool isScheduled)
        {
            BaseFilename                = backupSet.GetBaseFileNameBySchedule(IsIncremental, isScheduled);
            IsIncremental               = (BaseFilename != null);
        }
        /// <summary>
        /// Sets the type from the set's format, whatever the extension says. Any format other than
        /// OMG, VHD or VHDX becomes FileBackup. Reset later clears this, and detection falls back
        /// to the extension.
        /// </summary>
        public void SetType(BackupSet backupSet)
        {
            switch (backupSet.BackupSettings.ImageFormat)
            {
                case DiskImageEAL.ImageFormat.FORMAT_OMG:
                    _FileType       = FileTypeEnum.Image;
                    break;
                case DiskImageEAL.ImageFormat.FORMAT_VHD:
                    _FileType       = FileTypeEnum.VHD;
                    break;
                case DiskImageEAL.ImageFormat.FORMAT_VHDX:
                    _FileType       = FileTypeEnum.VHDX;
                    break;
                default:
                    _FileType       = FileTypeEnum.FileBackup;
                    break;
            }
        }
    }
}
