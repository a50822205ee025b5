using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using System.Xml.Serialization;
using MelsaRa.DiskImage.EAL.Lib;
using MelsaRa.DiskImage.Shared.Configuration.Settings;
using MelsaRa.DiskImage.Shared.Logic.Backup;
using MelsaRa.DiskImage.Shared.Logic.Info;
using MelsaRa.DiskImage.Shared.Logic.Support;
using MelsaRa.DiskImage.Shared.Support;
using static MelsaRa.DiskImage.EAL.Lib.DiskImageEAL;

namespace MelsaRa.DiskImage.Shared.Configuration
{
    /// <summary>
    /// Holds all the values for the backup settings of a profile.
    /// </summary>
    [Serializable]
    public class BackupSettings
    {
        /// <summary>
        /// Null means "use TargetPath.DefaultTemplatePath"; the setter stores null when given the
        /// default so the default is never written as an explicit value.
        /// </summary>
        private string _TemplatePath;
        private string _TemplateFileName;

        /// <summary>
        /// Lazily built caches shared by every instance; once filled they are never rebuilt, so
        /// later changes to drives or mode flags are not picked up.
        /// </summary>
        private static FileFolderObjectCollection _DefaultExcludedFolders;
        private static TargetPathCollection _DefaultTargetFolders;
        private static FileFolderObjectCollection _DefaultLibraryFolders;

        /// <summary>
        /// Validate the backup after it has been created.
        /// </summary>
        public bool ValidateBackups { get; set; } = false;
        /// <summary>
        /// Skip validating any windows recovery
        /// partitions. Validating these drives can lead to
        /// errors at times.
        /// </summary>
        public bool SkipValidationForRecoveryPartitions { get; set; }

        /// <summary>
        /// Is the image type a forensic one.
        /// </summary>
        public bool IsForensic { get { return ImageType == ImageTypes.ForensicFile || ImageType == ImageTypes.ForensicFolder; } }
        /// <summary>
        /// True for every compression type except CompressNone, including CompressStandard, the
        /// default.
        /// </summary>
        public bool IsCompressed { get { return Compression != CompressionTypes.CompressNone; } }

        /// <summary>
        /// The strategy used for the backup.
        /// </summary>
        public BackupStrategy BackupStrategy { get; set; } = BackupStrategy.Incremental;
        /// <summary>
        /// Defines what state the image is stored (forensic or not).
        /// </summary>
        public ImageTypes ImageType { get; set; } = DiskImageEAL.ImageTypes.Folder;
        /// <summary>
        /// The format of the final image.
        /// </summary>
        public ImageFormat ImageFormat { get; set; } = ImageFormat.DiskImage;
        /// <summary>
        /// The compression used for the backup image.
        /// </summary>
        public DiskImageEAL.CompressionTypes Compression { get; set; } = DiskImageEAL.CompressionTypes.CompressStandard;
        /// <summary>
        /// The path where the template is stored.
        /// </summary>
        public string TemplatePath
        {
            // An empty string counts as unset as well as null, so assigning "" also yields the
            // default path.
            get { return !string.IsNullOrEmpty(_TemplatePath) ? _TemplatePath : TargetPath.DefaultTemplatePath; }
            // Assigning the current default clears the field, so a later change of the default
            // still applies to this profile.
            set { _TemplatePath = value == TargetPath.DefaultTemplatePath ? null : value; }
        }
        /// <summary>
        /// The file name of the template
        /// </summary>
        public string TemplateFileName
        {
            // Same rule as TemplatePath: null or empty reads back as
            // TargetPath.DefaultTemplateFileName.
            get { return !string.IsNullOrEmpty(_TemplateFileName) ? _TemplateFileName : TargetPath.DefaultTemplateFileName; }
            // Storing the default as null keeps it tracking TargetPath.DefaultTemplateFileName
            // rather than pinning today's value.
            set { _TemplateFileName = value == TargetPath.DefaultTemplateFileName ? null : value; }
        }
        
        /// <summary>
        /// List of folders the user selected to backup.
        /// </summary>
        public FileFolderObjectCollection UserDefinedFoldersToBackup { get; set; } = new FileFolderObjectCollection();
        /// <summary>
        /// List of folders to exclude. 
        /// </summary>
        public FileFolderObjectCollection ExcludedFileObjects { get; set; } = new FileFolderObjectCollection();
        /// <summary>
        /// All the target paths where the backup is stored.
        /// </summary>
        public TargetPathCollection TargetFolders { get; set; } = new TargetPathCollection();
        /// <summary>
        /// The target paths, falling back to the user settings and then to the defaults.
        /// </summary>
        [XmlIgnore]
        public TargetPathCollection GetTargetFoldersSave
        {
            get
            {
                // Order of fallback: this profile's own targets, then the user-level defaults,
                // then the detected drives. An empty collection counts as unset at each step.
                if (TargetFolders.Count > 0)
                {
                    return TargetFolders;
                }
                else if (SharedConfig.UserSettings.BackupSettings.TargetFolders.Count > 0)
                {
                    // When this instance is itself SharedConfig.UserSettings.BackupSettings, this
                    // branch is only reached when it is empty, so it falls through to the
                    // defaults.
                    return SharedConfig.UserSettings.BackupSettings.TargetFolders;
                }
                // The returned collection is the shared static cache, so adding to it changes the
                // defaults for every caller.
                return DefaultTargetFolders;
            }
        }
        /// <summary>
        /// All the paths to folders that should be backuped to the cloud
        /// </summary>
        public CloudFolderCollection CloudFolders { get; set; } = new CloudFolderCollection();

        /// <summary>
        /// Store unallocated disk space too.
        /// </summary>
        public bool AreEmptyRegionsAllowed { get { return ImageType == DiskImageEAL.ImageTypes.ForensicFile || ImageType == DiskImageEAL.ImageTypes.ForensicFolder; } }
        /// <summary>
        /// Defines when the backup is executed.
        /// </summary>
        public ExecutionPolicy ExecutionPolicy = new ExecutionPolicy();
        /// <summary>
        /// Keep the backupcount for that amount of days.
        /// </summary>
        public RetentionPolicy RetentionPolicy = new RetentionPolicy();
        /// <summary>
        /// Defines if a report is created.
        /// </summary>
        public bool ReportEnabled { get; set; } = true;
        /// <summary>
        /// List of folders and files to exclude.
        /// </summary>
        public static FileFolderObjectCollection DefaultExcludedFolders
        {
            get
            {
                // Built once and handed out by reference; callers that modify it alter the
                // defaults for everyone.
                if (_DefaultExcludedFolders == null)
                {
                    _DefaultExcludedFolders = new FileFolderObjectCollection()
                    {
                        new FileFolderObject(@"\pagefile.sys"),
                        new FileFolderObject(@"\hiberfil.sys"),
                        new FileFolderObject(@"\System Volume Information\"),
                        new FileFolderObject("*.~"),
                        new FileFolderObject("*.tmp"),
                        new FileFolderObject("*.omg"),
                        new FileFolderObject("*.obk"),
                        new FileFolderObject("*.vhd"),   // Hyper-V
                        new FileFolderObject("*.avhd"),  // Hyper-V
                        new FileFolderObject("*.vhdx"),  // Hyper-V
                        new FileFolderObject("*.avhdx"), // Hyper-V
                    };
                }
                return _DefaultExcludedFolders;
            }
        }
        /// <summary>
        /// The default target locations if non is selected.
        /// </summary>
        public static TargetPathCollection DefaultTargetFolders
        {
            get
            {
                if (_DefaultTargetFolders == null)
                {
                    // Assigned before filling, so a second thread entering here can see a partly
                    // filled list; there is no locking.
                    _DefaultTargetFolders = new TargetPathCollection();

                    // Any of all target paths
                    TargetPathCollection Targets = new TargetPathCollection();
                    // Targets.Init populates the candidate paths; Recommendation decides the group
                    // each falls into.
                    Targets.Init();

                    // First check Removable
                    foreach (TargetPath p in Targets.Where(p => p.Recommendation == RecommendationType.Removable).ToList() ?? new List<TargetPath>())
                    {
                        // A new TargetPath is created from the path only, so other properties of
                        // the detected entry are not carried over.
                        _DefaultTargetFolders.Add(new TargetPath(p.Path));
                    }
                    // Second check Network
                    foreach (TargetPath p in Targets.Where(p => p.Recommendation == RecommendationType.Network).ToList() ?? new List<TargetPath>())
                    {
                        // Network targets are appended after all removable ones, so removable
                        // drives come first in the list.
                        _DefaultTargetFolders.Add(new TargetPath(p.Path));
                    }
                    // Third check Fixed
                    foreach (TargetPath p in Targets.Where(p => p.Recommendation == RecommendationType.Fixed).ToList() ?? new List<TargetPath>())
                    {
                        // Fixed drives come last; a drive whose Recommendation is none of the
                        // three kinds is left out.
                        _DefaultTargetFolders.Add(new TargetPath(p.Path));
                    }
                }
                return _DefaultTargetFolders;
            }
        }
        /// <summary>
        /// The default library folders to backup.
        /// </summary>
        public static FileFolderObjectCollection DefaultLibraryFolders
        {
            get
            {
                if (_DefaultLibraryFolders == null)
                {
                    _DefaultLibraryFolders = new FileFolderObjectCollection();
                    // In FortressMode or BlueCon the cache stays an empty collection and, being
                    // cached, stays empty for the rest of the process.
                    if (!SharedConfig.IsFortressMode && !SharedConfig.IsBlueCon)
                    {
                        foreach (LibraryFolder libraryFolder in DefaultBackupFolders.GetLibraryFolders())
                        {
                            // Library entries with a null Folders list are skipped rather than
                            // failing.
                            if (libraryFolder.Folders != null)
                            {
                                foreach (string item in libraryFolder.Folders)
                                {
                                    _DefaultLibraryFolders.Add(new FileFolderObject(item));
                                }
                            }
                        }
                    }
                }
                return _DefaultLibraryFolders;
            }
        }
    }
}
