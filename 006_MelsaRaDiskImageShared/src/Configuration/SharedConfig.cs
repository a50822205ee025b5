using System.IO;
using MelsaRa.Shared.Lib.Base.Config;
using MelsaRa.Shared.Lib.Base.Settings;
using Logging = MelsaRa.Shared.Lib.Base.Logging;

namespace MelsaRa.DiskImage.Shared.Configuration
{
    /// <summary>
    /// The program's settings, the mode it runs in and where it keeps its files.
    /// </summary>
    public static class SharedConfig
    {
        static SharedConfig()
        {
            CommonSettings.ConfigFilenameProvider = type => Path.Combine(GetAppDataFolder(type), SharedGlobals.AppConfigFilename);
        }

        public static GlobalSettings GlobalSettings { get; private set; } = new GlobalSettings();
        public static UserSettings UserSettings { get; set; } = new UserSettings();

        /// <summary>
        /// Started from the recovery environment's boot medium (see SharedGlobals.WinREProductStartPath).
        /// </summary>
        public static bool IsFortressMode => string.Equals(Path.GetDirectoryName(StartupPath.TrimEnd('\\')), Path.GetDirectoryName(SharedGlobals.WinREProductStartPath), StringComparison.OrdinalIgnoreCase)
            || string.Equals(StartupPath.TrimEnd('\\'), Path.GetDirectoryName(SharedGlobals.WinREProductStartPath), StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Started by the BlueCon tool set; it names itself in the environment.
        /// </summary>
        public static bool IsBlueCon => string.Equals(Environment.GetEnvironmentVariable("BLUECON"), SharedGlobals.BlueConName, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// The volume-licence edition: a ValnoLio marker file beside the program.
        /// </summary>
        public static bool IsValnoLio => File.Exists(Path.Combine(StartupPath, "ValnoLio"));

        /// <summary>
        /// A portable copy keeps its files in the Data folder beside the program.
        /// </summary>
        public static bool IsPortable => !IsFortressMode && Directory.Exists(Path.Combine(StartupPath, SharedGlobals.PortableDataFolder));

        public static bool IsInstalled => !IsPortable && !IsFortressMode;
        public static string InstallPath => StartupPath;

        public static bool IsTrial { get; set; }
        public static bool IsTrialExpired { get; set; }

        public static bool AreEmptyRegionsAllowed => UserSettings?.BackupSettings?.AreEmptyRegionsAllowed == true;

        public static int DiskEnumerationTimeoutSeconds => 120;

        /// <summary>
        /// The program's folder; a portable copy keeps its data in the Data folder below it.
        /// </summary>
        public static string StartupPath { get; set; } = Product.ExecutableFolder;

        public static string LocalApplicationData => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        public static string CommonApplicationData => Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

        /// <summary>
        /// Where logs are written; the global data folder unless set (e.g. in FortressMode).
        /// </summary>
        public static string LoggingPath
        {
            get => _LoggingPath ?? GetAppDataFolder(CommonSettings.SettingsTypeEnum.Global);
            set => _LoggingPath = value;
        }
        private static string? _LoggingPath;

        public static string WinAppLoggingFilename => Path.Combine(LoggingPath, SharedGlobals.AppLogFilename);
        public static string TrayAppLoggingFilename => Path.Combine(LoggingPath, SharedGlobals.TrayAppLogFilename);
        public static string EngineLoggingFilename => Path.Combine(LoggingPath, SharedGlobals.EngineLogFilename);
        public static string EngineLoggingRegKey => SharedGlobals.BaseRegKey;

        /// <summary>
        /// Settings of all users and the backup sets go to the common data folder, a user's own settings
        /// to the local one; a portable copy or FortressMode keep everything in the Data folder beside the program.
        /// </summary>
        public static string GetAppDataFolder(CommonSettings.SettingsTypeEnum settingsType)
        {
            var root = IsPortable || IsFortressMode ? Path.Combine(StartupPath, SharedGlobals.PortableDataFolder)
                : Path.Combine(settingsType == CommonSettings.SettingsTypeEnum.User ? LocalApplicationData : CommonApplicationData, SharedGlobals.ProductGlobalDataDirectory);
            return settingsType switch
            {
                CommonSettings.SettingsTypeEnum.User when IsPortable || IsFortressMode => Path.Combine(root, "User"),
                CommonSettings.SettingsTypeEnum.BackupConfig => Path.Combine(root, "BackupSets"),
                _ => root,
            };
        }

        /// <summary>
        /// Files are restored to a folder of the user's documents unless the user picks another.
        /// </summary>
        public static string GetDefaultRestoreFolder() =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), SharedGlobals.FolderApplicationName, "Restore");

        /// <summary>
        /// True for a drive root or a system folder, which are no place to restore files into.
        /// </summary>
        public static bool IsRestoreFolderGeneric(string path)
        {
            var full = Path.TrimEndingDirectorySeparator(path);
            return Path.GetPathRoot(path) is string root && Path.TrimEndingDirectorySeparator(root) == full
                || new[] { Environment.SpecialFolder.Windows, Environment.SpecialFolder.ProgramFiles, Environment.SpecialFolder.ProgramFilesX86, Environment.SpecialFolder.UserProfile }
                    .Select(Environment.GetFolderPath).Any(p => !string.IsNullOrEmpty(p) && string.Equals(Path.TrimEndingDirectorySeparator(p), full, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Loads the global and user settings (defaults where there are no files) and the backup sets.
        /// The tray app (<paramref name="isTrayApp"/>) only reads: it writes no defaults.
        /// </summary>
        public static bool Load(bool isTrayApp)
        {
            try
            {
                GlobalSettings = GlobalSettings.Load(GlobalSettings.GetConfigFilename()) ?? NewGlobalSettings();
                var userSettings = UserSettings.Load(UserSettings.GetConfigFilename());
                UserSettings = userSettings == null || GlobalSettings.ResetUserSettings ? new UserSettings() : userSettings;
                if (!isTrayApp)
                {
                    GlobalSettings.ResetUserSettings = false;
                    if (userSettings == null)
                        UserSettings.Save(true);
                    GlobalSettings.Save(false);
                }
                return true;
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or InvalidOperationException)
            {
                Logging.Internals.Log?.Error("Configuration could not be loaded", ex);
                return false;
            }
        }

        private static GlobalSettings NewGlobalSettings()
        {
            var settings = new GlobalSettings();
            settings.InitBackupSets();
            return settings;
        }

        /// <summary>
        /// Records where the main app is, so the tray app can start it; with ReloadBackupFiles every backup file is read again.
        /// </summary>
        public static void UpdatePaths()
        {
            if (!IsFortressMode && GlobalSettings.MainAppPath != Product.ExecutablePath)
            {
                GlobalSettings.MainAppPath = Product.ExecutablePath;
                GlobalSettings.Save(false);
            }
            if (GlobalSettings.ReloadBackupFiles)
            {
                GlobalSettings.ForceUpdateAllBackupFiles();
                GlobalSettings.ReloadBackupFiles = false;
                GlobalSettings.Save(false);
            }
        }
    }
}
