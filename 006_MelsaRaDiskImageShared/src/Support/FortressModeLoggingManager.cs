/*
 * InitializeForFortressMode validates a log folder and remembers it with two file names.
 * CopyLogsOnExit later copies those files, plus the shared app and engine logs, from that folder
 * into the global app-data folder. Until a validation succeeds, _LogFolder stays null and the copy
 * does nothing. A failed copy of one file is logged as a warning, and the loop goes on with the
 * next file.
 */
using System.IO;
using MelsaRa.DiskImage.Shared.Configuration;
using Logging = MelsaRa.Shared.Lib.Base.Logging;

namespace MelsaRa.DiskImage.Shared.Support
{
    /// <summary>
    /// In FortressMode the program runs from a RAM disk: logs are written there and copied to the data folder on exit.
    /// </summary>
    public static class FortressModeLoggingManager
    {
        /// <summary>
        /// Set only by a successful validation; a failed one leaves earlier values in place.
        /// </summary>
        private static string? _LogFolder;
        private static string[] _LogFiles = [];

        public static LogPathValidator.ValidationResult InitializeForFortressMode(string path, string logFilename, string engineLogFilename)
        {
            var result = LogPathValidator.Validate(path);
            if (result.IsValid)
            {
                _LogFolder = result.ValidatedPath;
                // Names relative to _LogFolder; CopyLogsOnExit combines them with it.
                _LogFiles = [logFilename, engineLogFilename];
            }
            return result;
        }

        public static void LogInitialization()
        {
            Logging.Internals.Log?.Info($"FortressMode: logging to {_LogFolder}");
        }

        /// <summary>
        /// Copies the log files to the program's data folder, which survives the RAM disk.
        /// </summary>
        public static void CopyLogsOnExit()
        {
            if (_LogFolder == null)
                return;
            var target = SharedConfig.GetAppDataFolder(MelsaRa.Shared.Lib.Base.Settings.CommonSettings.SettingsTypeEnum.Global);
            // Distinct drops the shared names when they equal the ones passed in, so no file is
            // copied twice.
            foreach (var file in _LogFiles.Append(SharedGlobals.AppLogFilename).Append(SharedGlobals.EngineLogFilename).Distinct())
            {
                var source = Path.Combine(_LogFolder, file);
                try
                {
                    // Skips missing files and the case where the target resolves to the log folder
                    // itself, which would copy a file onto itself.
                    if (File.Exists(source) && !string.Equals(Path.GetFullPath(target), _LogFolder, StringComparison.OrdinalIgnoreCase))
                    {
                        Directory.CreateDirectory(target);
                        // Overwrite is on, so copies from an earlier exit are replaced.
                        File.Copy(source, Path.Combine(target, file), true);
                    }
                }
                catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
                {
                    // Only IO and access errors are caught here; any other exception leaves the
                    // method.
                    Logging.Internals.Log?.Warning($"FortressMode: log {source} not copied: {ex.Message}");
                }
            }
        }
    }
}
