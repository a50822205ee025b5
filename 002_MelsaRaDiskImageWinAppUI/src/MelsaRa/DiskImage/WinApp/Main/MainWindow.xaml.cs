/*
 * Sets up the main window and starts the program in one of two ways: a hidden scheduled backup
 * that ends the program when done, or the dashboard with an optional file from the command line.
 * Dashboard and toolbar events arrive in DashboardEvent, which opens tools, settings, about, the
 * log or fortress mode and passes the rest to the wizard code. Screens call back through the
 * public members to refresh lists, import or mount backup files and register a cancel callback,
 * which Window_Closing uses while a job runs. Closing saves the placement of a visible window, and
 * the closed window shuts the application down.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using MelsaRa.DiskImage.Shared.Base;
using MelsaRa.DiskImage.Shared.Configuration;
using MelsaRa.DiskImage.Shared.Logic.Backup;
using MelsaRa.DiskImage.Shared.Logic.Communication;
using MelsaRa.DiskImage.Shared.Logic.Communication.Pipe;
using MelsaRa.DiskImage.Shared.Logic.Status;
using MelsaRa.DiskImage.WinApp.Licensing;
using MelsaRa.DiskImage.WinApp.UI.Dialogs;
using MelsaRa.DiskImage.WinApp.UI.ManageBackups;
using MelsaRa.DiskImage.WinApp.UI.Main.Support;
using MelsaRa.DiskImage.WinApp.UI.Shared;
using MelsaRa.DiskImage.WinApp.UI.Tools;
using MelsaRa.DiskImage.WinApp.UI.Tools.MountImage;
using MelsaRa.Shared.Lib.UI.Dialogs;
using MelsaRa.Shared.Lib.UI.Support;
using MelsaRa.Shared.Lib.UI.Support.Icons;
using Logging = MelsaRa.Shared.Lib.Base.Logging;

namespace MelsaRa.DiskImage.WinApp.Main
{
    using DiskImageResources = MelsaRa.DiskImage.Resources.Properties.Resources;
    using ToolsResources = MelsaRa.DiskImage.Resources.Properties.Tools;

    /// <summary>
    /// The main window: hosts the dashboard and switches to the screen each dashboard, toolbar or
    /// backup-set event asks for. The dashboard and the wizard screens are in MainWindow.Screens.cs.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Set in the constructor, so it holds the window built last and is null before one exists.
        /// </summary>
        public static MainWindow Instance { get; private set; }

        private AppLicensing _appLicensing;
        /// <summary>
        /// Set through SetCancelCallback and cleared whenever the dashboard or the manage list is
        /// shown; Window_Closing calls it only while IsJobRunning is true.
        /// </summary>
        private Action _cancelCallback;
        /// <summary>
        /// Built on the first ShowTools and kept; RefreshLicense reaches it only after that.
        /// </summary>
        private ToolsControl _tools;

        /// <summary>
        /// Set while DiskImageControl runs a job for a wizard; the job's end clears it.
        /// </summary>
        private bool IsJobRunning { get; set; }

        public MainWindow()
        {
            InitializeComponent();
            Instance = this;
            Title = SharedGlobals.ApplicationNameFull;
            Icon = ImageConvert.PathToBitmapFrame(SharedGlobals.ApplicationIcon);

            // The toolbar's Back button is the Previous button all wizard pages share.
            WizardNavigation.PreviousButton = MainToolbarControl.PreviousButton;
            // Toolbar and dashboard both end in DashboardEvent, so an action is handled the same
            // way from either.
            MainToolbarControl.ToolbarEventCallback = DashboardEvent;
        }

        /// <summary>
        /// Runs the scheduled backup of /BACKUP:&lt;guid&gt; without a window, or shows the dashboard
        /// and acts on a file given on the command line; the licence check runs in both cases.
        /// The drive list is read first: every screen and the scheduled run take their drives from it.
        /// </summary>
        public async void Start()
        {
            App app = (App)Application.Current;
            // RefreshLicense is passed in so AppLicensing can make the tools and dashboard screens
            // call their own RefreshLicense.
            _appLicensing = new AppLicensing(this, TrialBarControl, RefreshLicense);
            // Start is async void: its caller goes on at this await, and the rest runs once the
            // rescan completes.
            await app.RescanDisksAsync();

            if (App.Params.RunBackupInBackground)
            {
                // The background path never calls Show, so the window stays hidden and
                // Window_Closing does not save its placement.
                app.CloseSplashScreen();
                _appLicensing.Init();
                RunBackupInBackground(App.Params.BackupID);
                return;
            }

            // The dashboard is placed in the window before Show, so it is the first screen seen;
            // the splash screen closes only after the window is up.
            ShowDashboard();
            Show();
            app.CloseSplashScreen();
            _appLicensing.Init();

            // Queued behind the licence check, which AppLicensing defers to Background priority.
            if (!string.IsNullOrEmpty(App.Params.Filename))
            {
                Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(OpenFileFromCommandLine));
            }
        }

        #region Screens

        private void ShowScreen(BaseControl screen)
        {
            // The previous screen's title is cleared before the new screen gets the callback, so a
            // screen that sets no title shows an empty header.
            SetTitle(null, null);
            screen.SetTitleCallback = SetTitle;
            ScreenHost.Content = screen;
        }

        private void SetTitle(string title, string explanation)
        {
            ScreenTitle.Text = title;
            ScreenExplanation.Text = explanation;
            // Collapsed takes no room in the layout, so an empty explanation leaves no gap below
            // the title.
            ScreenExplanation.Visibility = string.IsNullOrEmpty(explanation) ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// The scheduled run of /BACKUP:&lt;guid&gt;: the set's backup without a window; the program
        /// ends when it is done, or at once when it can't start. Without a licence nothing runs.
        /// </summary>
        private void RunBackupInBackground(Guid backupID)
        {
            // A null BackupSets list and an unknown ID both give null and are logged as not found.
            BackupSet backupSet = SharedConfig.GlobalSettings.BackupSets?.FindByID(backupID);
            bool started = false;
            if (backupSet == null || SharedConfig.IsTrialExpired)
            {
                Logging.Internals.Log?.Error(backupSet == null ? $"Backup set {backupID} not found" : "No valid licence: scheduled backup not run");
            }
            else
            {
                Logging.Internals.Log?.Info("Scheduled backup of " + backupSet.Description);
                started = StartScheduledBackup(backupSet);
            }
            // Without a started job no FinishProcess will run, so the program ends here; a started
            // job ends it from FinishProcess.
            if (!started)
            {
                ((App)Application.Current).ShutdownApp();
            }
        }

        private void ShowTools()
        {
            // The control is made once, but its callback is set and Init runs on every showing,
            // while the dashboard calls Init only once.
            _tools ??= new ToolsControl();
            _tools.MovePreviousCallback = () => ShowDashboard();
            ShowScreen(_tools);
            _tools.Init();
        }

        private void DashboardEvent(ActionEventEnum actionEvent)
        {
            Logging.Internals.Log?.Info("Main window action: " + actionEvent);
            // Every action without its own case, the manage, create and clone actions among them,
            // goes to ShowWizard.
            switch (actionEvent)
            {
                case ActionEventEnum.Tools:
                    ShowTools();
                    break;
                case ActionEventEnum.FortressMode:
                    StartFortressMode();
                    break;
                case ActionEventEnum.Settings:
                    ShowSettings();
                    break;
                case ActionEventEnum.About:
                    ShowAbout();
                    break;
                case ActionEventEnum.LogViewer:
                    ShowLog();
                    break;
                default:
                    ShowWizard(actionEvent);
                    break;
            }
        }

        #endregion

        #region Members the screens call

        public void SetCancelCallback(Action cancelCallback)
        {
            _cancelCallback = cancelCallback;
        }

        public void UpdateStats(ProgressEnum progress)
        {
            // DoneOverview clears the progress status and shows the count of backup files from the
            // global settings, cast to int; any other value is shown as the current status.
            if (progress == ProgressEnum.DoneOverview)
            {
                StatusBarControl.ResetStatus();
                StatusBarControl.UpdateBackupStats((int)SharedConfig.GlobalSettings.CountOfBackupFiles, null);
            }
            else
            {
                StatusBarControl.UpdateStatus(new ActionStatus { Status = progress });
            }
        }

        /// <summary>
        /// The backup wizard ended: saved without running, closed or cancelled.
        /// </summary>
        public void CreateBackupFinished(bool cancelled)
        {
            Logging.Internals.Log?.Info($"Backup wizard finished (cancelled: {cancelled})");
            ShowDashboard();
        }

        /// <summary>
        /// The set that holds the file, or a new set made for it and added to the settings; null
        /// when the file is no backup. With refreshBackups the backup lists are read again.
        /// </summary>
        public (BackupSet, BackupFile)? LoadOrImportBackupFile(string fileName, bool refreshBackups)
        {
            Logging.Internals.Log?.Info("Load or import backup file: " + fileName);
            BackupSet backupSet;
            BackupFile backupFile;
            using (new WaitCursor())
            {
                // The file is first looked for among the known sets; a match with a parent set is
                // returned as it is and nothing is added.
                backupFile = SharedConfig.GlobalSettings.BackupSets.FindBackupFile(fileName);
                backupSet = backupFile?.ParentBackupSet;
                if (backupSet == null)
                {
                    // Only when no set holds it is the file read as a new backup; a file that
                    // can't be read gives null and no set is created.
                    backupFile = BackupSet.CreateNewBackupFileFromFile(fileName);
                    if (backupFile != null)
                    {
                        backupSet = BackupSet.CreateFromBackupFile(backupFile);
                        // The new set joins the global settings here, before the caller does
                        // anything with it.
                        SharedConfig.GlobalSettings.AddBackupSet(backupSet);
                    }
                }
            }
            // The using block has ended by now, so the wait cursor is gone before the error box
            // appears.
            if (backupSet == null)
            {
                Logging.Internals.Log?.Error("Not a backup file: " + fileName);
                MessageBoxEx.Show(string.Format(DiskImageResources.MainWindow_ImportBackup_Failed, fileName), DiskImageResources.MainWindow_ImportBackup_Failed_Title,
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
            // OpenFileFromCommandLine passes true so an imported set appears in the dashboard and
            // manage lists.
            if (refreshBackups)
            {
                BackupsChanged();
            }
            return (backupSet, backupFile);
        }

        /// <summary>
        /// Mounting needs the virtual disk driver: it is installed first when missing.
        /// </summary>
        public void MountOneBackupFile()
        {
            // Passes null for the file, while OpenFileFromCommandLine passes the file it has read.
            MountBackupFile(null);
        }

        private void MountBackupFile(BackupFile backupFile)
        {
            if (!App.IsVirtualDiskDriverInstalled())
            {
                if (MessageBoxEx.Show(ToolsResources.MountImage_VirtualDiskDriverNotInstalled, ToolsResources.MountImage_VirtualDiskDriverNotInstalled_Title,
                        MessageBoxButton.OKCancel, MessageBoxImage.Warning) != MessageBoxResult.OK)
                {
                    return;
                }
                uint result;
                using (new WaitCursor())
                {
                    result = App.InstallVirtualDiskDriver();
                }
                Logging.Internals.Log?.Info($"Virtual disk driver installation returned {result}");
                // Any result other than 0 counts as failure and ends here without mounting; on
                // success the mount dialog opens in the same call.
                if (result != 0)
                {
                    MessageBoxEx.Show(ToolsResources.MountImage_InstallVirtualDiskDriver_Failed, ToolsResources.MountImage_InstallVirtualDiskDriver_Failed_Title,
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                MessageBoxEx.Show(ToolsResources.MountImage_InstallVirtualDiskDriver_Succeeded, ToolsResources.MountImage_InstallVirtualDiskDriver_Succeeded_Title,
                    MessageBoxButton.OK, MessageBoxImage.Information);
            }

            // Reached only with the driver present or just installed.
            var dialog = new MountImageDialog(backupFile) { Owner = this };
            if (dialog.ShowDialog() == true)
            {
                // The mounted drives join the partition list, which Unmount reads.
                using (new WaitCursor())
                {
                    ((App)Application.Current).RescanDisks();
                }
            }
        }

        /// <summary>
        /// Fortress mode is the program started in the Windows recovery environment: the next start
        /// of the computer goes there (reagentc /boottore), and the computer restarts.
        /// </summary>
        public void StartFortressMode()
        {
            if (MessageBoxEx.Show(DiskImageResources.MainWindow_StartFortressMode_Msg, ToolsResources.FortressMode_Title,
                    MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return;
            }

            // -1 stays when reagentc could not be started, so that case fails the same way as a
            // non-zero exit code.
            int exitCode = -1;
            try
            {
                using Process process = Process.Start(new ProcessStartInfo("reagentc.exe", "/boottore") { UseShellExecute = false, CreateNoWindow = true });
                // Waits on the calling thread until reagentc ends.
                process.WaitForExit();
                exitCode = process.ExitCode;
            }
            catch (Exception ex) when (ex is Win32Exception || ex is InvalidOperationException)
            {
                Logging.Internals.Log?.Error("reagentc /boottore could not be run", ex);
            }
            Logging.Internals.Log?.Info($"reagentc /boottore returned {exitCode}");

            if (exitCode != 0)
            {
                MessageBoxEx.Show(DiskImageResources.MainWindow_StartFortressMode_Failed, ToolsResources.FortressMode_Title, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // The restart is requested only after reagentc returned 0.
            App.RequestPowerAction(true);
        }

        public void DoUpdateCheck(bool force)
        {
            // Does nothing before Start has created _appLicensing.
            _appLicensing?.DoUpdateCheck(force);
        }

        private void RefreshLicense()
        {
            _tools?.RefreshLicense();
            _dashboard?.RefreshLicense();
        }

        #endregion

        #region Toolbar actions

        private void ShowSettings()
        {
            var dialog = new SettingsDialog(new SettingsDialog.SettingsParameter
            {
                UserSettings = SharedConfig.UserSettings,
                BackupSettings = SharedConfig.UserSettings.BackupSettings
            })
            { Owner = this };

            if (dialog.ShowDialog() != true)
            {
                return;
            }

            // Only the language, view mode and backup settings are taken from the dialog, and the
            // user settings are saved only when they changed.
            if (dialog.HaveSettingsChanged)
            {
                SharedConfig.UserSettings.Language = dialog.NewUserSettings.Language;
                SharedConfig.UserSettings.AppViewMode = dialog.NewUserSettings.AppViewMode;
                SharedConfig.UserSettings.BackupSettings = dialog.NewBackupSettings;
                SharedConfig.UserSettings.Save(false);
            }
            // The log switch lives in the global settings.
            SharedConfig.GlobalSettings.Save(false);

            // The restart comes after both saves.
            if (dialog.RestartApp)
            {
                ((App)Application.Current).RestartApp();
            }
        }

        private void ShowAbout()
        {
            // Without _appLicensing the dialog gets a null licence result and revoking does
            // nothing.
            var dialog = new AboutDialog(_appLicensing?.LicenseResult)
            {
                Owner = this,
                RevokeLicenseCallback = () => _appLicensing?.RevokeLicense()
            };
            dialog.ShowDialog();

            // Read once the dialog is closed, so the registration wizard starts only after About
            // is gone.
            if (dialog.ShowRegWizard)
            {
                _appLicensing?.ShowRegWizardForced();
            }
        }

        /// <summary>
        /// The program's log file, opened with the program Windows has for it.
        /// </summary>
        private void ShowLog()
        {
            string logFile = SharedConfig.WinAppLoggingFilename;
            if (!File.Exists(logFile))
            {
                MessageBoxEx.Show(DiskImageResources.MainWindow_LogNotFound, DiskImageResources.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            try
            {
                // UseShellExecute opens the file with the program associated with its type; a
                // Win32Exception, for instance with no association, is only logged.
                Process.Start(new ProcessStartInfo(logFile) { UseShellExecute = true });
            }
            catch (Win32Exception ex)
            {
                Logging.Internals.Log?.Error("Log file could not be opened", ex);
            }
        }

        #endregion

        #region Command line file

        private void OpenFileFromCommandLine()
        {
            // Start queues this only with a non-empty Filename; any action other than the two
            // cases below imports the file if needed and opens its set for managing.
            string fileName = App.Params.Filename;
            Logging.Internals.Log?.Info($"Open {fileName}: {App.Params.OpenAction}");
            switch (App.Params.OpenAction)
            {
                case AppParameters.FileOpenAction.CreateVirtualDrive:
                    // Mounting reads the file directly and does not add it to the settings, unlike
                    // the other two actions.
                    BackupFile backupFile = BackupSet.CreateNewBackupFileFromFile(fileName);
                    if (backupFile == null)
                    {
                        MessageBoxEx.Show(DiskImageResources.MountImageDialog_Msg_InvalidFile, DiskImageResources.MountImageDialog_Msg_InvalidFile_Title,
                            MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    MountBackupFile(backupFile);
                    break;

                case AppParameters.FileOpenAction.OpenFindSehuerDevicesDialog:
                    var toRestore = LoadOrImportBackupFile(fileName, true);
                    if (toRestore != null)
                    {
                        // File backups open the file restore and all others the drive restore;
                        // BackupSetEvent ignores the file when it has no parent set.
                        BackupSetEvent(toRestore.Value.Item2.IsFileBackup ? BackupSetEventEnum.RestoreFiles : BackupSetEventEnum.RestoreDrives,
                            toRestore.Value.Item2);
                    }
                    break;

                default:
                    var toManage = LoadOrImportBackupFile(fileName, true);
                    if (toManage != null)
                    {
                        ManageOneBackupSet(toManage.Value.Item1, toManage.Value.Item2);
                    }
                    break;
            }
        }

        #endregion

        #region Window

        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            // SourceInitialized comes before the window is first shown, so it appears at the saved
            // place.
            this.SetPlacement(SharedConfig.UserSettings.WindowPosition, false);
            // A second start of the program brings this window to the front.
            MelsaRa.Shared.Lib.Controls.MetroWindow.Extensions.SingleInstanceEx.InitSingleInstance(this);
        }

        /// <summary>
        /// While the engine works, closing asks the running wizard to cancel instead.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // With a job running but no cancel callback the window closes as usual; when both
            // hold, the close is cancelled and the window stays open.
            if (IsJobRunning && _cancelCallback != null)
            {
                e.Cancel = true;
                _cancelCallback();
                return;
            }

            // In the hidden scheduled run IsVisible is false, so the position saved by an
            // interactive run is kept.
            if (IsVisible)
            {
                SharedConfig.UserSettings.WindowPosition = this.GetPlacement();
                SharedConfig.UserSettings.Save(false);
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Closing the main window ends the application, after CheckForLiveUpdateAfterExit has
            // run.
            _appLicensing?.CheckForLiveUpdateAfterExit();
            ((App)Application.Current).ShutdownApp();
        }

        #endregion
    }
}
