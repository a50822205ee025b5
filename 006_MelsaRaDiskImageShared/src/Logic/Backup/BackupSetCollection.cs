/*
 * Keeps the backup sets in memory and mirrors each one to an XML file named
 * SharedGlobals.BackupSetFilename, anywhere below the backup configuration folder. Load empties
 * the list and rebuilds it from every such file. Save writes each set into its own
 * BackupSetFolder, then deletes the stored files of sets that are gone from the list. An I/O,
 * access or XML error on one file is logged and that file is skipped, so the other files are still
 * handled. The queries look up sets and backup files and summarize the backup dates.
 */
using System.IO;
using System.Xml.Serialization;
using MelsaRa.DiskImage.Shared.Configuration;
using MelsaRa.Shared.Lib.Base.Settings;
using Logging = MelsaRa.Shared.Lib.Base.Logging;

namespace MelsaRa.DiskImage.Shared.Logic.Backup
{
    /// <summary>
    /// All backup sets; each is kept as backup.cfg in its folder below the backup configuration folder.
    /// </summary>
    public class BackupSetCollection : List<BackupSet>
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(BackupSet));

        public BackupSet? FindByID(Guid id) => Find(p => p.ID == id);

        /// <summary>
        /// The backup file of any set with this path, or null.
        /// </summary>
        public BackupFile? FindBackupFile(string filename) =>
            this.Select(p => p.BackupFiles?.FindFile(filename)).FirstOrDefault(p => p != null);

        /// <summary>
        /// Sets with no backup date are left out, so this is null until some set has been backed
        /// up.
        /// </summary>
        public BackupSet? MostRecentBackupSet => this.Where(p => p.LastBackupDate.HasValue).OrderByDescending(p => p.LastBackupDate).FirstOrDefault();

        /// <summary>
        /// LINQ's Max over nullable dates skips nulls, so this is null for an empty list or when no
        /// set has a date.
        /// </summary>
        public DateTime? LastBackupDate => this.Max(p => p.LastBackupDate);

        /// <summary>
        /// A set whose BackupFiles is null gives null &gt; 0, which is false, so it counts as
        /// having no backup.
        /// </summary>
        public bool AtLeastOneBackup => this.Any(p => p.BackupFiles?.Count > 0);

        /// <summary>
        /// Reads every set's file; a file that can't be read is logged and skipped.
        /// </summary>
        public void Load()
        {
            // The list is emptied before the folder check, so a missing folder leaves it empty
            // rather than stale.
            Clear();
            var folder = SharedConfig.GetAppDataFolder(CommonSettings.SettingsTypeEnum.BackupConfig);
            if (!Directory.Exists(folder))
                return;
            foreach (var file in Directory.GetFiles(folder, SharedGlobals.BackupSetFilename, SearchOption.AllDirectories))
            {
                try
                {
                    using var stream = File.OpenRead(file);
                    // A second file with an ID already loaded is ignored, so the file enumerated
                    // first wins.
                    if (Serializer.Deserialize(stream) is BackupSet backupSet && FindByID(backupSet.ID) == null)
                        Add(backupSet);
                }
                catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or InvalidOperationException)
                {
                    Logging.Internals.Log?.Error($"Backup set could not be read: {file}", ex);
                }
            }
        }

        /// <summary>
        /// Writes every set's file and removes the files of sets no longer in the list.
        /// </summary>
        public void Save()
        {
            foreach (var backupSet in this.ToList())
            {
                var file = Path.Combine(backupSet.BackupSetFolder, SharedGlobals.BackupSetFilename);
                try
                {
                    Directory.CreateDirectory(backupSet.BackupSetFolder);
                    using var stream = File.Create(file);
                    Serializer.Serialize(stream, backupSet);
                }
                catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or InvalidOperationException)
                {
                    Logging.Internals.Log?.Error($"Backup set could not be written: {file}", ex);
                }
            }
            var folder = SharedConfig.GetAppDataFolder(CommonSettings.SettingsTypeEnum.BackupConfig);
            if (!Directory.Exists(folder))
                return;
            foreach (var file in Directory.GetFiles(folder, SharedGlobals.BackupSetFilename, SearchOption.AllDirectories))
            {
                // For ...\{guid}\backup.cfg the parent folder name is the GUID; files in folders
                // not named as a GUID are never deleted.
                if (Guid.TryParse(Path.GetFileName(Path.GetDirectoryName(file)), out var id) && FindByID(id) == null)
                    File.Delete(file);
            }
        }
    }
}
