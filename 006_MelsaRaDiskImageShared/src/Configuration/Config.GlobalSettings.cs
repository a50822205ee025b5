using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using MelsaRa.DiskImage.Shared.Configuration.Settings;
using MelsaRa.DiskImage.Shared.Logic;
using MelsaRa.DiskImage.Shared.Logic.Backup;
using MelsaRa.License.SharedLib.Data;
using MelsaRa.Shared.Lib.Base.Logging;
using MelsaRa.Shared.Lib.Base.Settings;

namespace MelsaRa.DiskImage.Shared.Configuration
{
    /// <summary>
    /// Holds all the values for the global settings that affects the whole software.
    /// </summary>
    [Serializable]
    [XmlRoot("Settings")]
    public class GlobalSettings : CommonSettings
    {
        #region Configuration

        /// <summary>
        /// File path to the main application
        /// </summary>
        public string MainAppPath { get; set; }
        /// <summary>
        /// Defines if log is being created or not.
        /// </summary>
        public bool LogEnabled { get; set; }
        /// <summary>
        /// Defines if log is being created or not.
        /// </summary>
        public static bool CheckLogEnabledFromFile
        {
            get
            {
                // Reads the file fresh on every access instead of the in-memory instance; a
                // missing or unreadable file gives false.
                return ((GlobalSettings)Load(typeof(GlobalSettings), SharedConfig.GlobalSettings.GetConfigFilename()))?.LogEnabled ?? false;
            }
        }
        /// <summary>
        /// Defines if log is being created or not.
        /// </summary>
        public static bool CheckLogEngineEnabledFromFile
        {
            get
            {
                // Same fresh read as CheckLogEnabledFromFile, for LogEngineEnabled; false when the
                // file cannot be loaded.
                return ((GlobalSettings)Load(typeof(GlobalSettings), SharedConfig.GlobalSettings.GetConfigFilename()))?.LogEngineEnabled ?? false;
            }
        }
        /// <summary>
        /// Deprecated. But still added to files in order to support backward compatability.
        /// </summary>
        public int LogLevel { get { return 20; } }
        /// <summary>
        /// Defines if log is being created or not. New engine.
        /// </summary>
        public bool LogEngineEnabled { get; set; }
        /// <summary>
        /// Defines if the element should be serialized or not.
        /// </summary>
        public bool ShouldSerializeLogEngineEnabled()
        {
            // XmlSerializer calls this by naming convention; false is left out of the file, and on
            // reading an absent element stays false.
            return LogEngineEnabled;
        }

        /// <summary>
        /// The legacy license
        /// </summary>
        public string License { get; set; }
        /// <summary>
        /// The new license format.
        /// </summary>
        public string License2 { get; set; }

        /// <summary>
        /// The last time we checked for available updates
        /// </summary>
        public UpdateCheck UpdateCheck { get; set; } = new UpdateCheck();

        
        /// <summary>
        /// Reload backup files when restoring.
        /// </summary>
        public bool ReloadBackupFiles { get; set; }
        /// <summary>
        /// Defines if the element should be serialized or not.
        /// </summary>
        public bool ShouldSerializeReloadBackupFiles()
        {
            // Written only when true and SaveAdvancedSettings is set; otherwise the element is
            // omitted and reads back as false.
            return ReloadBackupFiles && SaveAdvancedSettings;
        }
        /// <summary>
        /// Defines if user settings should be reset or not the next time the app is started.
        /// </summary>
        public bool ResetUserSettings { get; set; }
        /// <summary>
        /// Defines if the element should be serialized or not.
        /// </summary>
        public bool ShouldSerializeResetUserSettings()
        {
            // Same rule as ReloadBackupFiles: a true value is only saved while
            // SaveAdvancedSettings is on.
            return ResetUserSettings && SaveAdvancedSettings;
        }
        /// <summary>
        /// Static and ignored by XML, so it is process-wide and never read from or written to the
        /// file.
        /// </summary>
        [XmlIgnore]
        /// <summary>
        /// Defines if the element should be serialized or not.
        /// </summary>
        public static bool SaveAdvancedSettings { get; set; }

        
        #endregion

        #region Used when the application is being launched

        #region Exclusive Mode

        /// <summary>
        /// Application launch setting where backups are changing the current active profile.
        /// </summary>
        public string ExclusiveModeIdentifier { get; set; }
        /// <summary>
        /// Application launch setting where backups are changing the current active profile.
        /// </summary>
        public string ExclusiveModeVersion { get; set; }

        #endregion Exclusive Mode

        #region Statistics

        /// <summary>
        /// Settings related to the DiskStat engine for tracking free space.
        /// </summary>
        [XmlIgnore]
        public DiskStatStatistics DiskStatStatistics { get; set; }
        
        #endregion Statistics

        #endregion

        #region Backup sets

        /// <summary>
        /// List of all backup sets for the current configuration.
        /// </summary>
        [XmlIgnore]
        public BackupSetCollection BackupSets { get; set; } = new BackupSetCollection();

        /// <inheritdoc cref="BackupSetCollection.MostRecentBackupSet"/>
        public BackupSet MostRecentBackupSet { get { return BackupSets?.MostRecentBackupSet; } }

        /// <summary>
        /// Return the date for when the latest backup was made for the current device.
        /// </summary>
        public DateTime? LastBackupDate { get { return BackupSets?.LastBackupDate; } }
        /// <summary>
        /// Has the software ever done a backup?
        /// </summary>
        public bool AtLeastOneBackup { get { return BackupSets?.AtLeastOneBackup ?? false; } }
        /// <summary>
        /// Return the number of days since the last backup was made.
        /// </summary>
        public double DaysSinceLastBackup
        {
            get
            {
                // -1 marks "no backup yet"; any real value is 0 or more unless the stored date
                // lies in the future.
                if (!LastBackupDate.HasValue) return -1;
                // Local time; for example a backup 36 hours ago gives 1.5.
                DateTime now = DateTime.Now;
                DateTime dateOld = LastBackupDate.Value;
                TimeSpan time = now.Subtract(dateOld);
                return time.TotalDays;
            }
        }
        /// <summary>
        /// Is the list of known backup files empty?
        /// </summary>
        public bool BackupWasNeverCreated { get { return (BackupSets == null || BackupSets.Count == 0); } }
        /// <summary>
        /// Is the list of known backup file containing one or more entries?
        /// </summary>
        public bool BackupSetExists { get { return (BackupSets != null && BackupSets.Count > 0); } }
        /// <summary>
        /// Is the list of known backup file containing zero entries?
        /// </summary>
        public bool NoBackupSetExists { get { return (!BackupSetExists); } }
        /// <summary>
        /// Count the number of backup files for a selected configuration.
        /// </summary>
        public long CountOfBackupFiles
        {
            get
            {
                long count = 0;
                if (BackupSets != null)
                {
                    // ToList takes a snapshot so the loop is not broken by the collection changing
                    // during the count.
                    foreach (BackupSet item in BackupSets.ToList())
                    {
                        count += (item.BackupFiles?.Count ?? 0);
                    }
                }
                return count;
            }
        }
        #endregion Backup sets

        #region Runtime values

        public void AddBackupSet(BackupSet backupSet)
        {
            // A set whose ID is already present is not added again, but the settings are still
            // saved.
            if (BackupSets.FindByID(backupSet.ID) == null)
            {
                BackupSets.Add(backupSet);
            }
            // Saves both the settings file and the backup sets, under SaveLock.
            Save(false);
        }

        #endregion Runtime values

        public GlobalSettings() : base(SettingsTypeEnum.Global)
        {
        }
        #region Loading/Saving/Exporting

        /// <summary>
        /// Monitor when we are saving to not cause recursively problems.
        /// </summary>
        private readonly object SaveLock = new object();

        public static GlobalSettings Load(string filename)
        {
            // A null result from the base loader is passed back as is, without loading backup
            // sets.
            GlobalSettings result = ((GlobalSettings)Load(typeof(GlobalSettings), filename));
            if (result == null)
            {
                return result;
            }
            result.InitBackupSets();
            return result;
        }
        public void InitBackupSets()
        {
            // SaveState runs before the backup sets are loaded, so the recorded state does not
            // include them.
            SaveState();
            Internals.Log?.Info("Loading backup sets");
            BackupSets.Load();
        }

        /// <summary>
        /// Save the non application specific settings to file.
        /// </summary>
        public void Save(bool force = false)
        {
            // Serialises concurrent saves on this instance; the backup sets are written after the
            // settings file.
            lock (SaveLock)
            {
                Internals.Log?.Info("Saving globals settings");
                base.Save(force);
                BackupSets.Save();
            }
        }
        #endregion
        #region Backup set check

        /// <summary>
        /// Checks if any existing backup file has changed.
        /// </summary>
        public bool UpdateAllBackupSets()
        {
            Internals.Log?.Info("Updating backup sets");
            // ToList takes a snapshot; with BackupSets null the ?. gives null and the foreach
            // throws.
            foreach (BackupSet backupSet in BackupSets?.ToList())
            {
                int count = backupSet.BackupFiles?.Count ?? 0;
                // Walks files from last to first and stops at the first existing file that has
                // changed.
                while (count > 0)
                {
                    count--;
                    BackupFile backupFile = backupSet.BackupFiles[count];
                    if (backupFile?.FileExists == true && backupFile?.HasFileChanged == true)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Force all backup sets to be updated
        /// </summary>
        public void ForceUpdateAllBackupFiles()
        {
            Internals.Log?.Info("Forcing update of backup sets");
            foreach (BackupSet backupSet in BackupSets?.ToList())
            {
                int count = backupSet.BackupFiles?.Count ?? 0;
                while (count > 0)
                {
                    count--;
                    // Files are walked from last to first, and null entries are skipped.
                    BackupFile backupFile = backupSet.BackupFiles?[count];
                    // Update(true) is applied to every file; there is no early exit.
                    backupFile?.Update(true);
                }
            }
        }

        #endregion
    }
}
