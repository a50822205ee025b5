using System;
using System.Globalization;
using System.Windows;

using MelsaRa.DiskImage.Resources.Properties;
using MelsaRa.DiskImage.Shared.Configuration;
using MelsaRa.DiskImage.Shared.Logic.Support;
using MelsaRa.DiskImage.Shared.Support;
using MelsaRa.Shared.Lib.Base.Config;
using MelsaRa.Shared.Lib.Base.Localization;
using MelsaRa.Shared.Lib.Base.Logging;
using MelsaRa.Shared.Lib.Base.Support;
using MelsaRa.Shared.Lib.Base.Settings;
using MelsaRa.Shared.Lib.UI.Dialogs;
using MelsaRa.Shared.Lib.UI.Support;

namespace MelsaRa.DiskImage.TrayApp
{
    /// <summary>
    /// App class
    /// </summary>
    public partial class App : Application
    {
        /// <summary>Ensure that only one instance is running at the same time (multiple AB's can be started without the TrayApp by the installer)</summary>
        readonly SingleInstance SingleInstance = new SingleInstance(SharedGlobals.TrayAppSingleInstanceGuid);

        /// <summary>resource manager instance</summary>
        private AppResourceManager _appResourceManager = new AppResourceManager();

        /// <summary>basic user settings instance</summary>
        private BasicUserSettings _basicUserSettings = new BasicUserSettings();

        /// <summary>application parameters</summary>
        private static AppParameters _params = new AppParameters();

        /// <summary>
        /// NotifyIcon Tray class
        /// </summary>
        private MainWindow _mainWnd { get; set; }

        /// <summary>
        /// Helper method to initialize the the log
        /// </summary>
        private void InitLog()
        {
            // ATTENTION: the log listeners will NOT be added later, because we cannot move this application in another location after the log listeners were added (we cannot delete the log listeners in AC and add them in PCU)! 

            bool logEnabled = GlobalSettings.CheckLogEnabledFromFile || SharedConfig.IsFortressMode;
            // Fortress mode forces logging on, whatever the log flag from the file says.
            if (logEnabled)
            {
                // Handle Fortress mode log path with validation
                if (SharedConfig.IsFortressMode)
                {
                    // The startup folder is the default log location that is validated. On failure
                    // it is also the path shown to the user.
                    var defaultLoggingPath = SharedConfig.StartupPath;
                    var validationResult = FortressModeLoggingManager.InitializeForFortressMode(
                        defaultLoggingPath, 
                        SharedGlobals.TrayAppLogFilename, 
                        SharedGlobals.EngineLogFilename);
                    
                    if (!validationResult.IsValid)
                    {
                        // Show error dialog and abort
                        ShowFortressModeLogPathError(validationResult, defaultLoggingPath);
                        // Ends the process with exit code 1 before any log is created, so nothing
                        // is written to the rejected location. The return after it is never
                        // reached.
                        Environment.Exit(1);
                        return;
                    }
                    else
                    {
                        // Update the logging path with the validated path (could be RAM disk)
                        SharedConfig.LoggingPath = validationResult.ValidatedPath ?? defaultLoggingPath;
                    }
                }
                
                // set up our log
                Internals.Log = new Log();
                Internals.Log?.Initialize(SharedConfig.TrayAppLoggingFilename, "OODINY", SharedConfig.GlobalSettings.LogLevel, false, false, true);
                
                // Log FortressMode initialization info
                if (SharedConfig.IsFortressMode)
                {
                    // Called only once Internals.Log exists, so the initialization info has
                    // somewhere to go.
                    FortressModeLoggingManager.LogInitialization();
                }
            }
        }
        /// <summary>Shows error dialog for invalid Fortress mode log path</summary>
        private void ShowFortressModeLogPathError(LogPathValidator.ValidationResult validationResult, string attemptedPath)
        {
            // Fallback so the format argument is never null.
            var errorText = validationResult.ErrorMessage ?? "Unknown error";
            
            // Format arguments: {0} line break, {1} error text, {2} path that was tried.
            var message = string.Format(
                DiskImage.Resources.Properties.Errors.FORTRESS_MODE_LOG_PATH_INVALID_MESSAGE,
                Environment.NewLine,
                errorText,
                attemptedPath);
            
            // InitLanguage has not run yet at this point, so this uses the plain MessageBox, and
            // the strings come in the culture current at process start.
            MessageBox.Show(
                message,
                DiskImage.Resources.Properties.Errors.FORTRESS_MODE_LOG_PATH_INVALID_TITLE,
                MessageBoxButton.OK,
                MessageBoxImage.Error);
        }
        /// <summary>
        /// Helper method to initialize the language of the messages based on the user settings file
        /// </summary>
        private void InitLanguage()
        {
            _basicUserSettings.Init(SharedConfig.UserSettings.GetConfigFilename());
            // A language code given on the command line overrides the stored setting. A null or
            // empty code falls back to the user settings. This is why parameters are parsed before
            // InitLanguage.
            UICulture.SetCurrentCulture(!string.IsNullOrEmpty(_params.LangCode) ? SettingsBase.ConvertLangCodeToCulture(_params.LangCode) : _basicUserSettings.LanguageCulture);

            AppResourceManager.ReplacementTexts replacementTexts = new AppResourceManager.ReplacementTexts();
            replacementTexts.AddReplacement("#APPNAME#", "Northwind DiskImage");
            replacementTexts.AddReplacement("#APPNAMEFULL#", SharedGlobals.ApplicationNameFull);
            replacementTexts.AddReplacement("#REGWIZARD#", "Northwind RegWizard");
            replacementTexts.AddReplacement("#BLUECON#", "Northwind BlueCon");
            replacementTexts.AddReplacement("#HOMEURI#", SharedGlobals.HomePageURI);
            replacementTexts.AddReplacement("#FORTRESSMODE#", DiskImage.Resources.Properties.Resources.FortressMode);
            replacementTexts.AddReplacement("#COMPANY#", "Northwind");
            replacementTexts.Finish();

            // Every replacement is added and Finish is called before the set is handed to the
            // resource manager.
            _appResourceManager.SetReplacements(replacementTexts);
        }

        /// <summary>
        /// Startup event handler
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Hook up global exception handler
            this.Dispatcher.UnhandledException += OnDispatcherUnhandledException;

            // Any exception from here on, including from MainWindow.Start, ends in the catch below
            // with a message and a shutdown.
            try
            {
                // Runs first so later failures can be logged. In Fortress mode it may end the
                // process on its own.
                InitLog();
                // Internals.Log stays null when logging is disabled, hence the ?. on every log
                // call.
                Internals.Log?.Info("{0} Version {1} started", "Northwind DiskImageNotify", Product.VersionString);

                // Parse application parameters
                bool validParameters = _params.ParseParameters(e.Args);

                // Init language for app messages into the MessageBoxEx dialog
                InitLanguage();

                // Load applications configuration
                if (!SharedConfig.Load(true)) // asserts if "/enablelogs" is used without administrator priviliges
                {
                    Internals.Log?.Error("Application configuration failed to initialize: application will be shut down");
                    // In background mode failures are only logged and no dialog blocks the
                    // unattended run.
                    if (!_params.RunApplicationInBackground)
                    {
                        _ = MessageBoxEx.Show(DiskImage.Resources.Properties.Resources.Error_ConfigurationCouldNotBeLoaded_Msg, DiskImage.Resources.Properties.Resources.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Error);
                    }

                    SafeShutdown();
                    return; // that's all
                }

                // Check OS version
                if (!OSVersionChecker.IsWindowsDesktop)
                {
                    Internals.Log?.Error("Wrong operating system - only Windows Desktop allowed");
                    if (!_params.RunApplicationInBackground)
                    {
                        _ = MessageBoxEx.Show(DiskImage.Resources.Properties.Resources.Error_WrongOSVersion_Msg, DiskImage.Resources.Properties.Resources.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    SafeShutdown();
                    return; // that's all
                }

                // The parse result is acted on only after the config and OS checks. Parsing itself
                // ran early because LangCode and RunApplicationInBackground were already needed.
                if (!validParameters)
                {
                    // Guards against null Args so Join always gets an array.
                    Internals.Log?.Error("Wrong or invalid parameters: " + String.Join(" ", e.Args ?? Array.Empty<string>()));
                    if (!_params.RunApplicationInBackground)
                    {
                        _ = MessageBoxEx.Show(string.Format(CultureInfo.CurrentCulture, DiskImage.Resources.Properties.Resources.App_Msg_WrongParameter, System.Environment.CommandLine, DiskImage.Resources.Properties.Resources.App_CommandLine_Usage), DiskImage.Resources.Properties.Resources.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Error);
                    }

                    SafeShutdown();
                    return; // that's all
                }

                // A background run waits up to 12 hours for the other instance to close. The GUI
                // path gives up at once.
                if (_params.RunApplicationInBackground)
                {
                    // do not start the GUI, but run a task in the background and then exit
                    if (!SingleInstance.IsFirstInstanceOfApplicationWait(TimeSpan.FromHours(12))) // wait until the next instance is closed
                    {
                        // Reached when the 12-hour wait runs out.
                        Internals.Log?.Warning("Another instance of this application is running; task cannot be run in the background");
                        SafeShutdown();
                        return; // that's all
                    }
                }
                else
                { // show GUI

                    // Is another instance running? Then this one will be shut down.
                    if (!SingleInstance.IsFirstInstanceOfApplication(true))
                    {
                        Internals.Log?.Warning("Another instance of this application is running: this instance will be shut down");
                        SafeShutdown();
                        return; // that's all
                    }
                }

                // Runs only after the single-instance check has passed, so a rejected duplicate
                // never touches autorun.
                CheckAutoRun();

                // Create the MainWnd class object
                _mainWnd = new MainWindow();

                // Show main window
                _mainWnd.Start(_params.RunApplicationInBackground, _params.RunBackupInBackground, _params.BackupID);
            }
            catch (Exception exc)
            {
                var errMsg = $"Startup failed with exception: {exc.GetType().Name} - {exc.Message}";
                Internals.Log?.Error(errMsg, exc);
                if (!_params.RunApplicationInBackground)
                {
                    _ = MessageBoxEx.Show(String.Format(CultureInfo.CurrentCulture, DiskImage.Resources.Properties.TrayApp.Error_ApplicationStartupFailed, exc.Message), $"Northwind DiskImage {Product.VersionStringComplete}", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                SafeShutdown();
            }
        }

        /// <summary>
        /// Check whether autorun is enabled and enable it if it is disabled
        /// </summary>
        private void CheckAutoRun()
        {
            // Written only when disabled, so an already enabled setting is left alone.
            if (!Autorun.IsEnabled)
            {
                Internals.Log?.Error("Autorun is not enabled -> enabling it!");
                Autorun.IsEnabled = true;
            }
        }

        /// <summary>
        /// Event handler for unhandled exceptions
        /// </summary>
        private void OnDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // Check if this is a quota exhaustion error (0x800704C4)
            if (QuotaExhaustionDetector.IsQuotaExhaustion(e.Exception))
            {
                // HResult is printed as 8 uppercase hex digits, e.g. 0x800704C4.
                Internals.Log?.Error($"Quota exhaustion detected (0x{e.Exception.HResult:X8}): {e.Exception.Message}", e.Exception);
                
                // Show user-friendly message
                if (!_params.RunApplicationInBackground)
                {
                    var quotaCaption = $"Northwind DiskImage {Product.VersionStringComplete}";
                    MessageBox.Show(
                        DiskImage.Resources.Properties.Resources.App_QuotaExhaustion_Error_Msg,
                        quotaCaption,
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning
                    );
                }
                
                // Marking it handled keeps the dispatcher running after a quota error.
                e.Handled = true; // Prevent crash - let app continue gracefully
                return;
            }

            // Log the unhandled exception for debugging
            var errMsg = string.Format(DiskImage.Resources.Properties.Resources.Main_UnhandledException, e.Exception.Message, e.Exception.HResult);
            Internals.Log?.Error(errMsg, e.Exception);

            // Show the error message to the user
            var errorCaption = $"Northwind DiskImage {Product.VersionStringComplete}";
            // Unlike the quota branch, this dialog is shown in background mode too. e.Handled
            // stays false, so WPF still treats the exception as unhandled afterwards.
            MessageBox.Show(errMsg, errorCaption, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// Application is exited here
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            try
            {
                // Logged before DeInitialize, while the log is still open.
                Internals.Log?.Info("{0} Version {1} finished", "Northwind DiskImageNotify", Product.VersionString);
                
                // Announce copying the logs from RAM disk before deinitializing log
                if (SharedConfig.IsFortressMode)
                {
                    // This has to be logged before DeInitialize, because the copy step has no open
                    // log to write to.
                    Internals.Log?.Info("FortressMode detected - preparing to copy logs from RAM disk");
                }
                
                // Deinitializing first flushes and closes the log files, so the copy that follows
                // sees the complete content. Nothing can be logged after this call.
                Internals.Log?.DeInitialize();
                
                // Copy logs after log is deinitialized to ensure all data is flushed
                if (SharedConfig.IsFortressMode)
                {
                    // In Fortress mode the logs may sit on a RAM disk, so they are copied only
                    // now, after the log is closed.
                    FortressModeLoggingManager.CopyLogsOnExit();
                }
            }
            catch
            {

            }
            // Always runs, even when log teardown or the copy throws, because the catch above
            // swallows every exception so that exit can finish.
            base.OnExit(e);
        }

        /// <summary>
        /// DeInirializes anything and shutdown the application typ safe
        /// </summary>
        public void SafeShutdown()
        {
            // Release the mutex lock
            SingleInstance.DeInitialize();
            // But in the end we must close the application
            Shutdown();
        }
    }
}
