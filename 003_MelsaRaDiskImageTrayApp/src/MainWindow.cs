using System.Windows;
using MelsaRa.DiskImage.Shared.Configuration;
using MelsaRa.DiskImage.Shared.Logic.Backup;
using MelsaRa.DiskImage.Shared.Logic.Communication;
using MelsaRa.DiskImage.Shared.Logic.Scheduling;
using MelsaRa.DiskImage.Shared.Logic.Status;
using MelsaRa.DiskImage.TrayApp.Logic;
using MelsaRa.DiskImage.TrayApp.UI.Dialogs;
using MelsaRa.Shared.Lib.Base.Settings;
using MelsaRa.Shared.Lib.UI.Dialogs;
using static MelsaRa.Shared.Lib.Base.Logging.Internals;
using Forms = System.Windows.Forms;
using Texts = MelsaRa.DiskImage.Resources.Properties.Resources;
using TrayTexts = MelsaRa.DiskImage.Resources.Properties.TrayApp;

namespace MelsaRa.DiskImage.TrayApp
{
    /// <summary>
    /// The tray app's icon in the notification area: its tip shows the main app's running job (sent
    /// over the pipe), else the last backup; its menu opens the main app or ends the tray app. It
    /// asks before a hotplug backup and reloads the settings when their files change.
    /// </summary>
    public class MainWindow
    {
        public static MainWindow? _mainWindow;

        private Forms.NotifyIcon NotifyIcon = null!;
        private readonly DriveWatcher DriveWatcher = new DriveWatcher();
        private readonly Server Server = new Server();
        private readonly List<SettingsWatcher> SettingsWatchers = new List<SettingsWatcher>();
        private readonly Dictionary<string, System.Drawing.Icon> Icons = new Dictionary<string, System.Drawing.Icon>();

        /// <summary>
        /// The main app's job and its progress, null when none runs.
        /// </summary>
        private string? JobText;

        /// <summary>
        /// /BACKGROUND is the autorun start at logon (App only keeps it quiet); /BACKUP:&lt;id&gt;
        /// starts that set's backup the tray app's way, through its hotplug event.
        /// </summary>
        public void Start(bool runInBackground, bool runBackupInBackground, Guid backupId)
        {
            _mainWindow = this;
            Log?.Info($"Tray icon started (background: {runInBackground})");

            var menu = new Forms.ContextMenuStrip();
            var openItem = menu.Items.Add(Texts.ApplicationName, null, (s, e) => AppManagement.ShowOrLaunchWinApp());
            openItem.Font = new System.Drawing.Font(openItem.Font, System.Drawing.FontStyle.Bold);
            menu.Items.Add(new Forms.ToolStripSeparator());
            menu.Items.Add(TrayTexts.MsgBox_ExitApp_Title, null, (s, e) => Exit());
            NotifyIcon = new Forms.NotifyIcon { ContextMenuStrip = menu };
            NotifyIcon.DoubleClick += (s, e) => AppManagement.ShowOrLaunchWinApp();
            ShowStatus();
            NotifyIcon.Visible = true;
            Application.Current.Exit += (s, e) => NotifyIcon.Dispose();

            DriveWatcher.Init();
            Server.Start(UpdateProgress);
            SettingsWatchers.Add(new SettingsWatcher(ReloadSettings, SharedConfig.GlobalSettings.GetConfigFilename(), false));
            SettingsWatchers.Add(new SettingsWatcher(ReloadSettings, SharedConfig.GetAppDataFolder(CommonSettings.SettingsTypeEnum.BackupConfig), true));

            if (runBackupInBackground)
            {
                HotplugEvent.WriteEvent(backupId);
            }
        }

        /// <summary>
        /// Called by the drive watcher's timer, inside its lock: the dialog is shown modeless, so
        /// the timer isn't re-entered while it counts down.
        /// </summary>
        public void RunHotplug(BackupSet backupSet)
        {
            Log?.Info($"Hotplug drive of backup set {backupSet.ID} plugged in");
            NotifyIcon.Icon = GetIcon(SharedGlobals.OverlayHotplugIcon);
            var dialog = new HotplugDialog(backupSet);
            dialog.Closed += (s, e) =>
            {
                ShowStatus();
                if (dialog.RunBackup)
                {
                    // The set's scheduled task has this event as its trigger and starts the main
                    // app with /BACKGROUND /BACKUP:<id>.
                    HotplugEvent.WriteEvent(backupSet.ID);
                }
            };
            dialog.Show();
        }

        private void UpdateProgress(StatusMessage message)
        {
            JobText = new ActionStatus(message.Progress) { GlobalProgress = message.GlobalProgress }.Text;
            ShowStatus();
        }

        private void ReloadSettings()
        {
            Log?.Info("Settings changed: reloading");
            SharedConfig.Load(true);
            ShowStatus();
        }

        private void ShowStatus()
        {
            string status = JobText ?? (SharedConfig.GlobalSettings.LastBackupDate is DateTime lastBackup
                ? string.Format(TrayTexts.StatusText_Template, lastBackup)
                : TrayTexts.StatusText_Default);
            NotifyIcon.Text = Texts.ApplicationName + Environment.NewLine + status;
            NotifyIcon.Icon = GetIcon(JobText != null ? SharedGlobals.OverlayRunningIcon : SharedGlobals.OverlayOKIcon);
        }

        private System.Drawing.Icon GetIcon(string uri)
        {
            if (!Icons.TryGetValue(uri, out var icon))
            {
                Icons[uri] = icon = new System.Drawing.Icon(Application.GetResourceStream(new Uri(uri)).Stream);
            }
            return icon;
        }

        private void Exit()
        {
            if (MessageBoxEx.Show(TrayTexts.MsgBox_ExitApp, TrayTexts.MsgBox_ExitApp_Title, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                Server.Stop();
                ((App)Application.Current).SafeShutdown();
            }
        }
    }
}
