using System;
using System.Linq;
using System.Xml.Serialization;
using MelsaRa.DiskImage.Shared.Configuration.Settings;
using MelsaRa.Shared.Lib.Base.Logging;
using MelsaRa.Shared.Lib.Base.Settings;

namespace MelsaRa.DiskImage.Shared.Configuration
{
    /// <summary>
    /// Holds all the values for the user settings that affects the whole software.
    /// </summary>
    [Serializable]
    [XmlRoot("Settings")]
    public class UserSettings : CommonSettings
    {
        #region Localization

        /// <summary>
        /// The current selected language code
        /// </summary>
        public string Language { get; set; } = string.Empty;

        #endregion Localization

        #region Configuration
        /// <summary>
        /// Defines if the welcome dialog is shown.
        /// </summary>
        public bool ShowWelcomeDialog { get; set; } = true;

        /// <summary>
        /// The window position when the window was closed (x,y).
        /// </summary>
        public string WindowPosition
        {
            get
            {
                // In FortressMode or BlueCon the position always reads as empty, whatever is
                // stored.
                return (SharedConfig.IsFortressMode || SharedConfig.IsBlueCon) ? string.Empty : _WindowPosition;
            }
            set
            {
                // In those modes writes are dropped, so the value from before the mode is kept
                // unchanged.
                if (!SharedConfig.IsFortressMode && !SharedConfig.IsBlueCon) _WindowPosition = value;
            }
        }
        /// <summary>
        /// The application view mode (as in how much does the app show)
        /// </summary>
        public AppViewModeEnum AppViewMode { get; set; }

        /// <summary>
        /// Show only the recent backups.
        /// </summary>
        public bool ShowOnlyRecentBackups { get; set; } = true;
        #endregion Configuration

        #region Backup settings

        /// <summary>
        /// All the settings used as defaults when doing a backup.
        /// </summary>
        public BackupSettings BackupSettings { get; set; } = new BackupSettings();

        #endregion Backup settings

        #region Used when the application is being launched

        /// <summary>
        /// Show more information when loading a new page
        /// </summary>
        public bool ShowMoreInformation { get; set; }

        

        /// <summary>
        /// The path to where we the profiles are stored.
        /// </summary>
        public string GlobalConfigPath { get; set; }

        /// <summary>
        /// The last used folder when we are trying to restore a file from the backup.
        /// </summary>
        public string LastRestorePath
        {
            get
            {
                // Null, empty or generic folders fall back to
                // SharedConfig.GetDefaultRestoreFolder; the stored value is left untouched.
                return (_LastRestorePath == null || string.IsNullOrEmpty(_LastRestorePath) || SharedConfig.IsRestoreFolderGeneric(_LastRestorePath) ? SharedConfig.GetDefaultRestoreFolder() : _LastRestorePath);
            }
            set { _LastRestorePath = value; }
        }

        /// <summary>
        /// ALways add a type of subpath to the target path when using and <see cref="ProfileTypes.UnattendedBackup"/> target.
        /// </summary>
        public bool AddPathToTargetDevice { get; set; } = true;
        #endregion Used when the application is being launched

        #region Not used yet

        /// <summary>
        /// Warning level for when the free space is to low
        /// </summary>
        public double FillLevelForWarningInPercent { get; set; } = 85.0d;
        /// <summary>
        /// Critical level for when the free space is to low
        /// </summary>
        public double FillLevelForCriticalInPercent { get; set; } = 90.0d;

        /// <summary>
        /// The path that the user searched for the last time he searched.
        /// </summary>
        public string RecentSearchPath { get; set; } = string.Empty;

        /// <summary>
        /// Don't show a message box when the user tries to close the app.
        /// </summary>
        public bool DoNotShowCloseHint { get; set; }

        /// <summary>
        /// Don't show the user a message box when using the advanced user interface.
        /// </summary>
        public bool DoNotCheckForProfessionalEdition { get; set; }
        #endregion Not used yet

        #region Config classes

        /// <summary>
        /// Store information related to the window position when the window is closed.
        /// </summary>
        private string _WindowPosition = string.Empty;
        #endregion

        #region Runtime values

        #region Folders

        /// <summary>
        /// Store information related to the last used path for restore actions.
        /// </summary>
        private string _LastRestorePath;

        #endregion Folders
        #endregion Runtime values

        #region Creating

        public UserSettings() : base(SettingsTypeEnum.User)
        {
        }

        #endregion

        #region Loading/Saving/Exporting

        public static UserSettings Load(string filename)
        {
            // A null result means the file could not be loaded; SaveState runs only on success.
            UserSettings userSettings = ((UserSettings)Load(typeof(UserSettings), filename));
            if (userSettings != null)
            {
                userSettings.SaveState();
            }
            return userSettings;
        }
        #endregion

        /// <summary>
        /// Converts the Language code on every read; Language defaults to an empty string.
        /// </summary>
        public string LanguageCulture { get { return ConvertLangCodeToCulture(Language); } }
    }
}
