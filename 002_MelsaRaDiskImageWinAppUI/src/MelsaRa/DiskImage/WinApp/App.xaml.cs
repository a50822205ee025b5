/*
 * Drives the WPF application's startup, shutdown and global error handling. Application_Startup
 * runs a fixed sequence: it initializes shared globals and logging, then parses the command line.
 * One-shot maintenance modes (prepare uninstall or update, cleanup, remove all tasks) each end the
 * process early. Otherwise it enforces a single interactive instance, sets the language and
 * resolves any file-open action. It then builds DiskImageEAL on a worker thread and joins that
 * thread before loading configuration and opening MainWindow. Shutdown or restart requests are
 * kept in the static _PendingPowerAction and run at the end of OnExit, after logs are closed. The
 * file also exposes disk rescans and virtual disk driver install and check helpers.
 */
using MelsaRa.Shared.Lib.Base.Config;
using MelsaRa.Shared.Lib.Base.Localization;
using MelsaRa.Shared.Lib.Base.Logging;
using Logging = MelsaRa.Shared.Lib.Base.Logging;
using MelsaRa.Shared.Lib.Base.Settings;
using MelsaRa.Shared.Lib.Base.Support;
using MelsaRa.DiskImage.Shared.Configuration;
using MelsaRa.DiskImage.Shared.Configuration.Settings;
using MelsaRa.Shared.Lib.UI;
using MelsaRa.Shared.Lib.UI.Support;
using MelsaRa.Shared.Lib.UI.Windows;
using MelsaRa.Shared.Lib.UI.Dialogs;
using MelsaRa.DiskImage.WinApp.UI.Dialogs;
using MelsaRa.DiskImage.WinApp.Main;
using MelsaRa.DiskImage.Resources.Properties;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using System.IO;
using MelsaRa.DiskImage.Shared.Support;
using MelsaRa.DiskImage.Shared.Logic.Scheduling;
using MelsaRa.DiskImage.Shared.Logic.Network;
using MelsaRa.Shared.Lib.Base.Localization.Resources;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Threading;
using Microsoft.Win32;

namespace MelsaRa.DiskImage.WinApp
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Native entry point called only through InstallVirtualDiskDriver. CharSet.Unicode
        /// marshals infFile as a UTF-16 string, and the uint status is returned to the caller
        /// unchanged.
        /// </summary>
        [DllImport("oodiinst.dll", EntryPoint = "InstallVDDriver", CharSet = CharSet.Unicode)]
        private static extern uint InstallVDDriver(string infFile);

        /// <summary>
        /// Assigned only as the last step of Application_Startup, where it also becomes
        /// Current.MainWindow. On every early-exit path in startup it stays unassigned.
        /// </summary>
        public MainWindow MainWnd { get; set; }

        // command line argument parser
        public static AppParameters Params { get; private set; } = new AppParameters();

        // only one running instance is allowed
        readonly SingleInstance _singleInstance = new SingleInstance(DiskImage.Shared.Configuration.SharedGlobals.WinAppSingleInstanceGuid);
        // application settings
        private BasicUserSettings _basicUserSettings = new BasicUserSettings();

        // language manager
        private AppResourceManager _appResourceManager = new AppResourceManager();

        // splash window
        static SplashWindow _staticSplash;

        // initialization in a separate thread to speed up startup process
        Thread _diskImageInitThread;

        /// <summary>
        /// True if either background flag was parsed from the command line. Startup uses it to skip
        /// the single-instance check and to suppress error message boxes, so those failures are
        /// only logged. OnExit uses it to write extra log lines.
        /// </summary>
        public static bool RunInBackground => Params.RunApplicationInBackground || Params.RunBackupInBackground;
        public static bool ShutDownAfterProcess { get; set; }
        /// <summary>
        /// Constructed on the worker thread started by InitThread. UI-thread code should read it
        /// only after WaitForEngineToInitialize has joined that thread. The rescan methods guard
        /// against a null or uninitialized engine with IsInitialized.
        /// </summary>
        public static EAL.Lib.DiskImageEAL DiskImageEAL { get; set; }
        
        /// <summary>
        /// Null until RequestPowerAction stores a delegate. The exception handler treats a non-null
        /// value as "shutting down" and suppresses its dialogs. OnExit invokes it as the very last
        /// step. A second request overwrites the first.
        /// </summary>
        static Action _PendingPowerAction;

        /// <summary>
        /// Only RunBackupInBackground suppresses the splash; RunApplicationInBackground still shows
        /// it. The saved window position is read from _basicUserSettings, which InitLanguage loads
        /// earlier in startup.
        /// </summary>
        private void ShowSplashScreen()
        {
            if (!Params.RunBackupInBackground)
            {
                _staticSplash = new SplashWindow(SharedGlobals.SplashWindowSettings, _basicUserSettings.WindowPosition);
                _staticSplash.Show();
            }
        }

        /// <summary>
        /// Public so other code can close the splash once the main UI is ready. Clearing the static
        /// field makes repeated calls do nothing.
        /// </summary>
        public void CloseSplashScreen()
        {
            if (_staticSplash != null)
            {
                _staticSplash.Close();
                _staticSplash = null;
            }
        }

        /// <summary>
        /// The thread is kept in _diskImageInitThread so WaitForEngineToInitialize can join it
        /// later. Startup can do other work, such as showing the splash and hooking the exception
        /// handler, while the engine is being constructed.
        /// </summary>
        private void InitThread()
        {
            _diskImageInitThread = new Thread(delegate ()
            {
                Logging.Internals.Log?.Info("Initializing DiskImage EAL...");
                // A log file name is passed only when engine logging is enabled by file or
                // fortress mode is active; otherwise null is passed. The registry key name is
                // passed in both cases.
                DiskImageEAL = new EAL.Lib.DiskImageEAL((GlobalSettings.CheckLogEngineEnabledFromFile || SharedConfig.IsFortressMode) ? 
                    SharedConfig.EngineLoggingFilename : null, SharedConfig.EngineLoggingRegKey);
                Logging.Internals.Log?.Info("Initializing DiskImage EAL...success.");
            });

            _diskImageInitThread.Start();
        }

        private void WaitForEngineToInitialize()
        {
            // Returns at once if the thread was never started or has already finished. Otherwise
            // the calling UI thread blocks in Join until the constructor call on the worker thread
            // returns.
            if ((_diskImageInitThread != null) && (_diskImageInitThread.IsAlive))
            {
                Logging.Internals.Log?.Info("Waiting for DiskImage EAL to be initialized...");
                _diskImageInitThread.Join();
                Logging.Internals.Log?.Info("DiskImage EAL is initialized.");
            }
        }

        public void RescanDisks()
        {
            // The null-conditional makes a null engine compare unequal to true, so nothing happens
            // before construction or initialization. The partition list is rebuilt only after the
            // engine's own rescan, so it reflects the rescanned disks.
            if (DiskImageEAL?.IsInitialized == true)
            {
                Logging.Internals.Log?.Info("Rescanning disks");
                DiskImageEAL?.RescanDisks();

                Logging.Internals.Log?.Info("Updating partitions");
                SharedGlobals.DiskImageControl.DiskImagePartitionList.Init(DiskImageEAL);
            }
        }

        public async Task RescanDisksAsync()
        {
            // Unlike RescanDisks, this path does not call DiskImageEAL.RescanDisks; it only
            // rebuilds the partition list through InitAsync with a time-limited token.
            if (DiskImageEAL?.IsInitialized == true)
            {
                Logging.Internals.Log?.Info("Rescanning disks asynchronously");
                
                // The countdown starts here and covers the whole InitAsync call. For example, with
                // DiskEnumerationTimeoutSeconds set to 30, the token is cancelled 30 seconds after
                // this line. The using declaration disposes the source when the method returns,
                // after the await has finished.
                using var cts = new CancellationTokenSource();
                cts.CancelAfter(TimeSpan.FromSeconds(SharedConfig.DiskEnumerationTimeoutSeconds));
                
                // Both cancellation and any other exception are logged and swallowed. The returned
                // task therefore completes normally, and callers cannot tell success from timeout
                // or error.
                try
                {
                    await SharedGlobals.DiskImageControl.DiskImagePartitionList.InitAsync(DiskImageEAL, cts.Token);
                    Logging.Internals.Log?.Info("Disk rescan completed successfully");
                }
                catch (OperationCanceledException)
                {
                    Logging.Internals.Log?.Error($"Disk rescan timed out after {SharedConfig.DiskEnumerationTimeoutSeconds} seconds");
                }
                catch (Exception ex)
                {
                    Logging.Internals.Log?.Error("Error during disk rescan", ex);
                }
            }
        }

        private void InitLog()
        {
            // When neither condition holds, no Log instance is assigned here. Every logging call
            // in this class uses ?. so that it tolerates a missing logger.
            if (GlobalSettings.CheckLogEnabledFromFile || SharedConfig.IsFortressMode)
            {
                // FortressMode logging path validation
                if (SharedConfig.IsFortressMode)
                {
                    // In fortress mode the startup path is checked as the log location before any
                    // logger is created. The check is given the two log file names the app and
                    // engine use.
                    string attemptedPath = SharedConfig.StartupPath;
                    var validationResult = FortressModeLoggingManager.InitializeForFortressMode(
                        attemptedPath, 
                        "RalleTor.log",
                        "RalleTorEngine.log");
                    
                    // A failed check ends the process with exit code 1 after showing the dialog.
                    // Startup never continues with an unvalidated log path.
                    if (!validationResult.IsValid)
                    {
                        ShowFortressModeLogPathError(validationResult, attemptedPath);
                        
                        // Hard fail - application cannot continue without proper logging path
                        Environment.Exit(1);
                        return;
                    }
                    
                    // Update SharedConfig to use validated logging path
                    SharedConfig.LoggingPath = validationResult.ValidatedPath ?? attemptedPath;
                }

                // Created only after the fortress-mode path check has passed, so in that mode no
                // logger is ever created for a rejected location.
                Logging.Internals.Log = new Log();
                Logging.Internals.Log?.Initialize(SharedConfig.WinAppLoggingFilename, "OODI",
                    MelsaRa.DiskImage.Shared.Configuration.SharedConfig.GlobalSettings.LogLevel);
                
                // FortressMode: Handle log file initialization conflicts
                if (SharedConfig.IsFortressMode)
                {
                    // Called only after Initialize on the new logger, and only in fortress mode.
                    FortressModeLoggingManager.LogInitialization();
                }
            }
        }
        
        /// <summary>
        /// Shows user-friendly error dialog for FortressMode logging path validation failures
        /// </summary>
        /// <param name="validationResult">Validation result containing error details</param>
        /// <param name="attemptedPath">Path that was attempted</param>
        private void ShowFortressModeLogPathError(LogPathValidator.ValidationResult validationResult, string attemptedPath)
        {
            // Show dialog regardless of user interface mode for critical startup errors
            // This is a fatal error that prevents application startup
            
            string errorDetails = validationResult.ErrorMessage ?? "Unknown error";
            // Placeholders are filled as {0} = newline, {1} = error detail ("Unknown error" when
            // the validator gave none), {2} = the attempted path. It runs inside InitLog, before
            // any window exists.
            string message = string.Format(Errors.FORTRESS_MODE_LOG_PATH_INVALID_MESSAGE, 
                Environment.NewLine, errorDetails, attemptedPath);
                
            MessageBoxEx.Show(
                message,
                Errors.FORTRESS_MODE_LOG_PATH_INVALID_TITLE,
                MessageBoxButton.OK, 
                MessageBoxImage.Error
            );
        }

        /// <summary>
        /// A command-line language code overrides the saved setting, and null or empty counts as
        /// absent. The fallback reads _basicUserSettings, which holds loaded values only after
        /// InitLanguage has run.
        /// </summary>
        public string LangCode
        {
            get
            {
                if (string.IsNullOrEmpty(Params.LangCode))
                {
                    return _basicUserSettings.Language;
                }
                else
                {
                    return Params.LangCode;
                }
            }
        }

        private void InitLanguage()
        {
            // Loads the user settings file first. The culture fallback below depends on it, and so
            // do ShowSplashScreen's window position and the LangCode property.
            _basicUserSettings.Init(SharedConfig.UserSettings.GetConfigFilename());
            // Uses the same precedence as LangCode: the parsed command-line code is converted to a
            // culture; otherwise the culture from the saved settings is used.
            UICulture.SetCurrentCulture(!string.IsNullOrEmpty(Params.LangCode) ?
                SettingsBase.ConvertLangCodeToCulture(Params.LangCode) : _basicUserSettings.LanguageCulture);

            // Builds the placeholder table for localized texts: each #TOKEN# is mapped to a name,
            // URI or resource string. Finish is called after the last addition and before the
            // table is handed to the resource manager.
            AppResourceManager.ReplacementTexts replacements = new AppResourceManager.ReplacementTexts();
            replacements.AddReplacement("#APPNAME#", ResourceAppNames.ApplicationName);
            replacements.AddReplacement("#APPNAMEFULL#", SharedGlobals.ApplicationNameFull);
            replacements.AddReplacement("#REGWIZARD#", ResourceAppNames.ApplicationName_RegWizard);
            replacements.AddReplacement("#BLUECON#", ResourceAppNames.ApplicationName_BlueCon);
            replacements.AddReplacement("#HOMEURI#", SharedGlobals.HomePageURI);
            replacements.AddReplacement("#FORTRESSMODE#", DiskImage.Resources.Properties.Resources.FortressMode);
            replacements.AddReplacement("#COMPANY#", ResourceAppNames.Company);
            replacements.AddReplacement("#DISKCOMMANDER#", ResourceAppNames.ApplicationName_DiskCommander);
            replacements.Finish();
            _appResourceManager.SetReplacements(replacements);
        }

        /// <summary>
        /// The order is significant. Logging starts before parameter parsing, and the parse result
        /// is acted on only after the engine, configuration and OS checks. Maintenance modes exit
        /// before the single-instance check and before the engine thread is started. Each early
        /// exit goes through ShutdownApp and then returns, so no later step runs.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // init shared config in the process of starting the application
            SharedGlobals.Init();

            InitLog();

            Logging.Internals.Log?.Info("{0} Version {1} started", ResourceAppNames.ApplicationName, Product.VersionString);

            // The maintenance flags below are read whatever this result is. An invalid parse is
            // reported only further down, once configuration has loaded.
            bool parameterResult = Params.ParseParameters(e.Args);
            
            // Log all parameters in background mode for debugging
            if (Params.RunBackupInBackground || Params.RunApplicationInBackground)
            {
                // Written only for background runs, so an automated execution can be traced to its
                // backup ID, account, machine and exact command line.
                Logging.Internals.Log?.Info("=== BACKGROUND MODE: Application started for automated execution ===");
                Logging.Internals.Log?.Info($"RunBackupInBackground: {Params.RunBackupInBackground}");
                Logging.Internals.Log?.Info($"RunApplicationInBackground: {Params.RunApplicationInBackground}");
                Logging.Internals.Log?.Info($"Backup ID: {Params.BackupID}");
                Logging.Internals.Log?.Info($"User: {Environment.UserName}");
                Logging.Internals.Log?.Info($"Machine: {Environment.MachineName}");
                Logging.Internals.Log?.Info($"Command line: {Environment.CommandLine}");
            }

            // handle prepare operations early (before init takes too long)
            if (Params.PrepareUninstall || Params.PrepareUpdate)
            {
                // Language is set first so the localized log texts are resolved. Because this runs
                // before the single-instance check, prepare operations proceed even while another
                // instance is open.
                InitLanguage();
                HandlePrepareOperations();
                ShutdownApp();
                return;
            }

            // handle cleanup (dangerous operation)
            if (Params.Cleanup)
            {
                // Language is needed before HandleCleanup because it shows a localized Yes/No
                // confirmation. Like the prepare path, this runs ahead of the single-instance
                // check.
                InitLanguage();
                HandleCleanup();
                ShutdownApp();
                return;
            }

            // start application only if there is no other instance running
            if (!RunInBackground && !_singleInstance.IsFirstInstanceOfApplication())
            {
                // Reached only for interactive runs; background runs never test the
                // single-instance lock, so they can run beside an open window.
                Logging.Internals.Log?.Warning("Another instance of this application is running: this instance will be shut down");
                ShutdownApp();
                return;
            }

            // set language
            InitLanguage();

            // file open action
            if (Params.IsFileOpen)
            {
                Logging.Internals.Log?.Info("Opening image file from command line: " + Params.Filename);
                // While the chooser dialog is the only window, closing it must not end the
                // application; OnLastWindowClose is restored once a valid option is chosen.
                ShutdownMode = ShutdownMode.OnExplicitShutdown;
                ChooseOptionDialog dlg = new ChooseOptionDialog();
                if (dlg.ShowDialog() == true)
                {
                    // Only the three listed options are accepted, each copied into
                    // Params.OpenAction. Any other value, like a cancelled dialog, shuts the app
                    // down.
                    switch (dlg.SelectedOption)
                    {
                        case AppParameters.FileOpenAction.OpenBackupOptions:
                            Params.OpenAction = AppParameters.FileOpenAction.OpenBackupOptions;
                            break;

                        case AppParameters.FileOpenAction.OpenFindSehuerDevicesDialog:
                            Params.OpenAction = AppParameters.FileOpenAction.OpenFindSehuerDevicesDialog;
                            break;

                        case AppParameters.FileOpenAction.CreateVirtualDrive:
                            Params.OpenAction = AppParameters.FileOpenAction.CreateVirtualDrive;
                            break;

                        default:
                            Logging.Internals.Log?.Info("No valid option selected: application will be shut down");
                            ShutdownApp();
                            return;
                    }
                }
                else
                {
                    Logging.Internals.Log?.Info("File open action cancelled by user: application will be shut down");
                    ShutdownApp();
                    return;
                }
                
                ShutdownMode = ShutdownMode.OnLastWindowClose;
            }
            
            // Runs for any filename on the command line, whether or not the chooser dialog was
            // shown. The existence check goes through NetworkAwareFile so network paths are
            // accepted.
            if (!string.IsNullOrEmpty(Params.Filename))
            {
                Logging.Internals.Log?.Info("File open action selected: " + Params.OpenAction);
                
                // Validate file exists (supports network paths via NetworkAwareFile)
                if (!NetworkAwareFile.Exists(Params.Filename))
                {
                    Logging.Internals.Log?.Error("File to open does not exist: " + Params.Filename);
                    
                    // Display error message to user
                    MessageBoxEx.Show(
                        string.Format(DiskImage.Resources.Properties.Resources.MainWindow_FileNotFound, Params.Filename),
                        DiskImage.Resources.Properties.Resources.MainWindow_FileNotFound_Title,
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                    
                    ShutdownApp();
                    return;
                }
                
                // for backward compatibility: set open action to open backup options if .cfg file is loaded
                if (Params.OpenAction == AppParameters.FileOpenAction.ShowOpenDialog)
                {
                    // A filename with the default ShowOpenDialog action, such as a bare .cfg path,
                    // is treated as a request to open backup options.
                    Params.OpenAction = AppParameters.FileOpenAction.OpenBackupOptions;
                }
            }

            // The splash appears only after any file-open dialog and file check. From here the
            // engine thread, the crypto key assignment and the exception handler registration
            // overlap with engine construction. WaitForEngineToInitialize is the join point before
            // configuration is loaded.
            ShowSplashScreen();

            // note: multiple instances of DiskImageEAL would mean trouble -> only one instance per user session will be created here
            InitThread();

            // init cryptor
            MelsaRa.License.ClientLib.Crypto.CryptoClient.PK = SharedGlobals.PK;

            // dispatcher unhandled exception
            Dispatcher.UnhandledException += OnDispatcherUnhandledException;

            // wait until engine is initialized
            WaitForEngineToInitialize();

            // check if configuration is valid (parameters must be set)
            if (!SharedConfig.Load(false))
            {
                // Configuration is loaded only after the engine thread has been joined; on failure
                // the dialog is shown only in interactive mode.
                Logging.Internals.Log?.Error("Application configuration failed to initialize: application will be shut down");
                if (!RunInBackground)
                {
                    MessageBoxEx.Show(DiskImage.Resources.Properties.Resources.Error_ConfigurationCouldNotBeLoaded_Msg, DiskImage.Resources.Properties.Resources.ApplicationName, 
                        MessageBoxButton.OK, MessageBoxImage.Error);
                }
                ShutdownApp();
                return;
            }
            // Called only after a successful Load.
            SharedConfig.UpdatePaths();

            // check if current OS version is allowed to run this application
            if (!OSVersionChecker.IsWindowsDesktop)
            {
                // Checked after the engine has been built and configuration loaded, so even a
                // disallowed OS goes through engine initialization before exiting.
                Logging.Internals.Log?.Error("Wrong operating system - only Windows Desktop allowed");
                if (!RunInBackground)
                {
                    MessageBoxEx.Show(DiskImage.Resources.Properties.Resources.Error_WrongOSVersion_Msg, DiskImage.Resources.Properties.Resources.ApplicationName, 
                        MessageBoxButton.OK, MessageBoxImage.Error);
                }
                ShutdownApp();
                return;
            }

            // early exit: wrong parameters -> quit
            if (!parameterResult)
            {
                // The dialog shows the full command line alongside the usage text, formatted with
                // the current culture.
                Logging.Internals.Log?.Error("Wrong or invalid parameters: " + Params.ToString());
                if (!RunInBackground)
                {
                    MessageBoxEx.Show(string.Format(System.Globalization.CultureInfo.CurrentCulture, DiskImage.Resources.Properties.Resources.App_Msg_WrongParameter,
                        Environment.CommandLine, DiskImage.Resources.Properties.Resources.App_CommandLine_Usage), DiskImage.Resources.Properties.Resources.ApplicationName, 
                        MessageBoxButton.OK, MessageBoxImage.Error);
                }
                ShutdownApp();
                return;
            }

            Logging.Internals.Log?.Info("Parameters: " + Params.ToString());

            // handle remove all tasks
            if (Params.RemoveAllTasks)
            {
                // Return codes are handled as follows: greater than zero is the number of tasks
                // removed (3 logs the success text formatted with 3), zero means none found, -1
                // logs the fortress-mode warning, and any other negative value logs a failure.
                Logging.Internals.Log?.Info(DiskImage.Resources.Properties.Resources.App_RemoveTasks_Description);

                try
                {
                    int result = Schedule.RemoveAllApplicationTasks();
                    if (result >= 0)
                    {
                        if (result > 0)
                        {
                            Logging.Internals.Log?.Info(string.Format(DiskImage.Resources.Properties.Resources.App_RemoveTasks_Success, result));
                        }
                        else
                        {
                            Logging.Internals.Log?.Info(DiskImage.Resources.Properties.Resources.App_RemoveTasks_NoTasksFound);
                        }
                    }
                    else if (result == -1)
                    {
                        Logging.Internals.Log?.Warning(DiskImage.Resources.Properties.Resources.App_RemoveTasks_FortressMode);
                    }
                    else
                    {
                        Logging.Internals.Log?.Error(DiskImage.Resources.Properties.Resources.App_RemoveTasks_Failed);
                    }
                }
                catch (Exception ex)
                {
                    Logging.Internals.Log?.Error(DiskImage.Resources.Properties.Resources.App_RemoveTasks_Failed, ex);
                }

                // The app exits after task removal whatever the outcome, including a caught
                // exception; the main window is never created in this mode.
                ShutdownApp();
                return;
            }

            // start main window
            MainWnd = new MainWindow();
            // Registering it as Current.MainWindow makes it WPF's main window before Start is
            // called.
            Current.MainWindow = MainWnd;

            MainWnd.Start();
        }

        /// <summary>
        /// The three checks run in order, and each marks the exception handled and returns:
        /// clipboard CLIPBRD_E_CANT_OPEN, quota exhaustion, and type initialization failure. The
        /// clipboard check comes first, so such a COMException never reaches the quota test. All
        /// other exceptions are logged and shown but left unhandled, so WPF's default termination
        /// applies. Dialogs are skipped whenever a power action is pending.
        /// </summary>
        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // handle specific clipboard exceptions
            if (e.Exception is System.Runtime.InteropServices.COMException comEx && 
                comEx.HResult == (int)MelsaRa.DiskImage.Shared.Support.QuotaExhaustionDetector.WindowsHResults.CLIPBRD_E_CANT_OPEN)
            {
                Logging.Internals.Log?.Warning($"Clipboard operation failed with CLIPBRD_E_CANT_OPEN: {e.Exception.Message}");
                
                // show user-friendly error message
                if (_PendingPowerAction == null)  // not shutting down
                {
                    MessageBoxEx.Show(
                        DiskImage.Resources.Properties.Resources.App_ClipboardCannotBeOpened_Error_Msg,
                        SharedGlobals.ApplicationName,
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                }
                
                e.Handled = true;  // prevent crash
                return;
            }

            // handle quota exhaustion
            if (QuotaExhaustionDetector.IsQuotaExhaustion(e.Exception))
            {
                // The HResult is printed as eight hex digits; for example, -2147467259 is written
                // as 0x80004005.
                Logging.Internals.Log?.Error($"Quota exhaustion detected (0x{e.Exception.HResult:X8}): {e.Exception.Message}", e.Exception);

                // show user-friendly error message
                if (_PendingPowerAction == null)  // not shutting down
                {
                    string quotaTitleText = string.Format("{0} {1}", SharedGlobals.ApplicationName, Product.VersionStringComplete);
                    MessageBoxEx.Show(
                        DiskImage.Resources.Properties.Resources.App_QuotaExhaustion_Error_Msg,
                        quotaTitleText,
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                }

                e.Handled = true;  // prevent crash
                return;
            }
            
            // handle TypeInitializationException - indicates static initialization failure
            if (e.Exception is TypeInitializationException typeInitEx)
            {
                // The inner exception's message is preferred because it carries the actual
                // static-constructor failure; the outer message is used only when there is no
                // inner one.
                Logging.Internals.Log?.Error($"Type initialization failed for '{typeInitEx.TypeName}': {typeInitEx.InnerException?.Message ?? typeInitEx.Message}", typeInitEx);
                
                // show user-friendly error message
                if (_PendingPowerAction == null)  // not shutting down
                {
                    string titleText = string.Format("{0} {1}", SharedGlobals.ApplicationName, Product.VersionStringComplete);
                    MessageBoxEx.Show(
                        DiskImage.Resources.Properties.Resources.App_TypeInitializationFailed_Error_Msg,
                        titleText,
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                }
                
                e.Handled = true;  // attempt to continue execution
                return;
            }
            
            // The localized format receives the message as {0} and the numeric HResult as {1}.
            string msg = String.Format(DiskImage.Resources.Properties.Resources.Main_UnhandledException, e.Exception.Message, e.Exception.HResult);
            Logging.Internals.Log?.Error(msg, e.Exception);

            // show unhandled error message
            if (_PendingPowerAction == null)  // do not show this dialog if shutting down
            {
                string windowCaption = string.Format("{0} {1}", SharedGlobals.ApplicationName, Product.VersionStringComplete);
                MessageBoxEx.Show(msg, windowCaption, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Builds the delegate now but runs it only in OnExit, after logs are flushed. Restart
        /// takes priority over shutdown, and fortress mode or BlueCon uses the WinRE shutdown
        /// variant. Dispatcher.Invoke marshals Shutdown to the UI thread, so this can be called
        /// from any thread, which blocks until the call runs.
        /// </summary>
        public static void RequestPowerAction(bool restart, bool force = false)
        {
            _PendingPowerAction = () =>
            {
                if (restart)
                    ProcessManager.Restart(force);
                else if (SharedConfig.IsFortressMode || SharedConfig.IsBlueCon)
                    ProcessManager.ShutdownWinRE(force);
                else
                    ProcessManager.Shutdown(force);
            };

            // close app
            Current.Dispatcher.Invoke(() => { Current.Shutdown(); });
        }

        /// <summary>
        /// Logging runs in this order: final lines are written, the logger is de-initialized, and
        /// then in fortress mode the logs are copied. Any exception in that block is swallowed, so
        /// base.OnExit and the pending power action still run.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            try
            {
                // Background execution logging
                if (RunInBackground)
                {
                    Logging.Internals.Log?.Info("=== BACKGROUND MODE: Application exiting ===");
                    Logging.Internals.Log?.Info($"Exit code: {e.ApplicationExitCode}");
                }

                Logging.Internals.Log?.Info("{0} Version {1} finished", ResourceAppNames.ApplicationName, Product.VersionString);

                // FortressMode: Ensure complete log flush for copy operation
                if (SharedConfig.IsFortressMode)
                {
                    Logging.Internals.Log?.Info("FortressMode detected - preparing to copy logs from RAM disk");
                }
                
                // The logger is de-initialized before the fortress-mode copy, so the copy starts
                // only after the logger has been released.
                Logging.Internals.Log?.DeInitialize();
                
                // FortressMode: Copy all logs from RAM disk to permanent storage location (UAC enabled)
                if (SharedConfig.IsFortressMode)
                {
                    FortressModeLoggingManager.CopyLogsOnExit();
                }
            }
            catch { }    // do not await exceptions

            base.OnExit(e);

            // Runs last, after all application exit processing, because restart or shutdown may
            // end this process.
            _PendingPowerAction?.Invoke();
        }

        /// <summary>
        /// Used by every early-exit path in startup, before any window exists. The single-instance
        /// registration is released before WPF shuts down.
        /// </summary>
        public void ShutdownApp()
        {
            Logging.Internals.Log?.Info("Initiating safe app shutdown");

            _singleInstance.DeInitialize();
           
            Shutdown();
        }

        /// <summary>
        /// Each step is wrapped separately and its failures are logged only at Debug level, so the
        /// prepare operation always reaches ShutdownApp. Scheduled tasks are removed only for
        /// uninstall, and the removal's return value is ignored here.
        /// </summary>
        private void HandlePrepareOperations()
        {
            if (Params.PrepareUninstall)
            {
                Logging.Internals.Log?.Info(DiskImage.Resources.Properties.Resources.App_PrepareUninstall_Description);
            }
            else
            {
                Logging.Internals.Log?.Info(DiskImage.Resources.Properties.Resources.App_PrepareUpdate_Description);
            }

            // terminate tray notification app
            try
            {
                TerminateTrayApp();
            }
            catch (Exception ex)
            {
                Logging.Internals.Log?.Debug($"TerminateTrayApp: {ex.Message}");
            }

            // remove scheduled tasks (uninstall only)
            if (Params.PrepareUninstall)
            {
                try
                {
                    Schedule.RemoveAllApplicationTasks();
                }
                catch (Exception ex)
                {
                    Logging.Internals.Log?.Debug($"RemoveAllApplicationTasks: {ex.Message}");
                }
            }
        }

        private void HandleCleanup()
        {
            // Nothing is deleted unless the user answers Yes. An exception from the deletion is
            // logged at Debug and the app still shuts down normally.
            Logging.Internals.Log?.Info(DiskImage.Resources.Properties.Resources.App_Cleanup_Description);

            var result = MessageBoxEx.Show(
                DiskImage.Resources.Properties.Resources.App_Cleanup_Confirmation,
                DiskImage.Resources.Properties.Resources.ApplicationName,
                MessageBoxButton.YesNo,
                MessageBoxImage.Warning);

            if (result != MessageBoxResult.Yes)
            {
                Logging.Internals.Log?.Info("Cleanup cancelled by user");
                return;
            }

            try
            {
                DeleteAllBackupConfigurations();
            }
            catch (Exception ex)
            {
                Logging.Internals.Log?.Debug($"DeleteAllBackupConfigurations: {ex.Message}");
            }
        }

        private static void TerminateTrayApp()
        {
            // Every process with the tray app's base name is terminated. One failing process is
            // logged and the loop moves on to the rest.
            var processes = System.Diagnostics.Process.GetProcessesByName(SharedGlobals.TrayAppBaseName);
            foreach (var proc in processes)
            {
                try
                {
                    if (!proc.HasExited)
                    {
                        proc.Kill();
                        // Waits at most 5000 ms per process, so several stuck processes can delay
                        // the prepare operation by that much each.
                        proc.WaitForExit(5000);
                    }
                }
                catch (Exception ex)
                {
                    Logging.Internals.Log?.Debug($"TerminateTrayApp: Could not terminate process {proc.Id}: {ex.Message}");
                }
                finally
                {
                    // Each Process object is disposed whether or not termination succeeded.
                    proc.Dispose();
                }
            }
        }

        private static void DeleteAllBackupConfigurations()
        {
            // A missing folder means there is nothing to delete, so the method returns without
            // error.
            string dataFolder = SharedConfig.GetAppDataFolder(CommonSettings.SettingsTypeEnum.BackupConfig);
            if (!Directory.Exists(dataFolder))
            {
                return;
            }

            // Recursively collects every file named exactly backup.cfg; other files and the
            // directories themselves stay. An exception while enumerating ends the whole method
            // and is caught in HandleCleanup, while a failed single delete is only logged.
            var backupConfigFiles = Directory.GetFiles(dataFolder, "backup.cfg", SearchOption.AllDirectories);
            foreach (var configFile in backupConfigFiles)
            {
                try
                {
                    File.Delete(configFile);
                }
                catch (Exception ex)
                {
                    Logging.Internals.Log?.Debug($"DeleteAllBackupConfigurations: Could not delete {configFile}: {ex.Message}");
                }
            }
        }

        public void RestartApp()
        {
            // Nothing happens if the executable path is unknown, and the current app then keeps
            // running.
            if (Product.ExecutablePath != null)
            {
                Logging.Internals.Log?.Info("Restarting app");

                // The new process gets the original arguments and is started without elevation;
                // this instance shuts down only after the start call returns.
                ProcessManager.StartProcess(Product.ExecutablePath, new ProcessManager.Parameters()
                {
                    RunAsAdmin = false,
                    Args = Params.Args
                });

                ShutdownApp();
            }
        }

        public static uint InstallVirtualDiskDriver()
        {
            // The INF file is resolved next to the application binaries.
            return InstallVDDriver(Path.Combine(AppContext.BaseDirectory, "install-oodivd.inf"));
        }

        public static bool IsVirtualDiskDriverInstalled()
        {
            bool installed = false;
            try
            {
                // Both service keys must exist under HKLM for a true result; the services' state
                // is not checked. Any exception, such as missing registry access, is reported as
                // not installed.
                using (RegistryKey driverKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\OODIVD"))
                using (RegistryKey helperKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\OODIVDH"))
                {
                    // both driver services must be registered
                    if (driverKey != null && helperKey != null)
                    {
                        installed = true;
                    }
                }
            }
            catch
            {
                installed = false;
            }
            return installed;
        }
    }
}
