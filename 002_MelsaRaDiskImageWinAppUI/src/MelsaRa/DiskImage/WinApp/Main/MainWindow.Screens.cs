/*
 * Opens the screens that dashboard, toolbar and backup-set events ask for, and connects each
 * wizard to SharedGlobals.DiskImageControl. The dashboard and the manage-backups screen are kept
 * in fields and refreshed when shown again. The backup, clone and restore wizards are built anew
 * each time and passed to ShowScreen before Init. Each job gets its engine callbacks from
 * CreateParameters and reaches the wizard through Dispatcher.Invoke on the UI thread. IsJobRunning
 * is set just before a job starts and cleared in FinishProcess, and WizardFinished reads it to
 * choose between cancelling the engine and returning to the dashboard.
 */
using System;
using System.Windows;
using MelsaRa.DiskImage.EAL.Lib;
using MelsaRa.DiskImage.Shared.Configuration;
using MelsaRa.DiskImage.Shared.Logic;
using MelsaRa.DiskImage.Shared.Logic.Backup;
using MelsaRa.DiskImage.Shared.Logic.Communication;
using MelsaRa.DiskImage.Shared.Logic.FileObjects;
using MelsaRa.DiskImage.Shared.Logic.Status;
using MelsaRa.DiskImage.Shared.ViewModel;
using MelsaRa.DiskImage.WinApp.UI.Backup;
using MelsaRa.DiskImage.WinApp.UI.Clone;
using MelsaRa.DiskImage.WinApp.UI.Dashboard;
using MelsaRa.DiskImage.WinApp.UI.ManageBackups;
using MelsaRa.DiskImage.WinApp.UI.Main.Support;
using MelsaRa.DiskImage.WinApp.UI.Dialogs;
using MelsaRa.DiskImage.WinApp.UI.Restore;
using MelsaRa.DiskImage.WinApp.UI.Restore.Dialogs;
using MelsaRa.Shared.Lib.Base.Settings;
using Logging = MelsaRa.Shared.Lib.Base.Logging;
using BackupSet = MelsaRa.DiskImage.Shared.Logic.Backup.BackupSet;

namespace MelsaRa.DiskImage.WinApp.Main
{
    /// <summary>
    /// The wizard screens (backup, clone, restore, manage backups) and their jobs in DiskImageControl.
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// Both stay null until their screen is first shown; BackupsChanged, HasBeenDeleted and
        /// RefreshLicense reach them through ?. so they do nothing before that.
        /// </summary>
        private DashboardControl _dashboard;
        private ManageBackupsControl _manageBackups;

        /// <summary>
        /// The dashboard is made once and kept; returning to it shows its start page again.
        /// </summary>
        private void ShowDashboard()
        {
            // With the cancel callback cleared, Window_Closing closes the window instead of
            // turning the close into a cancel; only SetCancelCallback sets it again.
            _cancelCallback = null;
            if (_dashboard == null)
            {
                _dashboard = new DashboardControl
                {
                    DashboardEventCallback = DashboardEvent,
                    ActionClickEventCallback = (backupSetEvent, obj) => BackupSetEvent(backupSetEvent, obj)
                };
                // ShowScreen runs before Init, so the control already holds its SetTitleCallback
                // when Init runs; Init is called only on this first showing.
                ShowScreen(_dashboard);
                _dashboard.Init();
            }
            else
            {
                ShowScreen(_dashboard);
                // Later showings call Refresh instead of Init, with the two flags the other way
                // round from BackupsChanged.
                _dashboard.Refresh(false, true);
            }
        }

        public void ManageOneBackupSet(BackupSet backupSet, BackupFile backupFile)
        {
            // ShowDashboard runs first so _dashboard exists even on the first call; a null
            // backupFile passes a null ID.
            ShowDashboard();
            _dashboard.ManageOneBackupSet(new BackupSetViewModel(backupSet), backupFile?.ID);
        }

        /// <summary>
        /// Sets were added, changed or deleted: the lists on the dashboard and the manage screen are
        /// read again.
        /// </summary>
        public void BackupsChanged()
        {
            _dashboard?.Refresh(true, false);
            _manageBackups?.Refresh(true, false);
        }

        /// <summary>
        /// Actions with no case here, which DashboardEvent may still send, pass through without any
        /// effect.
        /// </summary>
        private void ShowWizard(ActionEventEnum actionEvent)
        {
            switch (actionEvent)
            {
                case ActionEventEnum.ManageBackups:
                    ShowManageBackups();
                    break;
                case ActionEventEnum.CreatePCBackup:
                    // The three create actions differ only in the scope of the new set;
                    // CreateBackup mode takes a set from NewBackupSet, while RunBackup
                    // (BackupSetEvent and the scheduled run) takes a set passed in.
                    ShowCreateBackup(NewBackupSet(BackupScope.CombinedDisksAndFolders), CreateBackupControl.RunTypeEnum.CreateBackup);
                    break;
                case ActionEventEnum.CreateDrivesBackup:
                    ShowCreateBackup(NewBackupSet(BackupScope.Drives), CreateBackupControl.RunTypeEnum.CreateBackup);
                    break;
                case ActionEventEnum.CreateFilesBackup:
                    ShowCreateBackup(NewBackupSet(BackupScope.Files), CreateBackupControl.RunTypeEnum.CreateBackup);
                    break;
                case ActionEventEnum.CloneDisks:
                    ShowCreateClone();
                    break;
            }
        }

        /// <summary>
        /// A new set starts with a copy of the user's backup settings (format, validation, retention,
        /// targets, ...), which the set then keeps as its own.
        /// </summary>
        private static BackupSet NewBackupSet(BackupScope backupScope)
        {
            // Because of the clone, editing the new set's settings leaves
            // SharedConfig.UserSettings.BackupSettings unchanged, and ShowSettings later replacing
            // those does not reach sets made earlier.
            return new BackupSet { BackupScope = backupScope, BackupSettings = SettingsEx.Clone(SharedConfig.UserSettings.BackupSettings) };
        }

        /// <summary>
        /// The events of the backup-set screens: Manage and Backup carry the set (or its view model),
        /// the restore events the backup file.
        /// </summary>
        private void BackupSetEvent(BackupSetEventEnum backupSetEvent, object obj)
        {
            Logging.Internals.Log?.Info("Backup set event: " + backupSetEvent);
            // obj may be a BackupSet, a BackupSetViewModel or a BackupFile; for a BackupFile both
            // casts give null, so Manage and Backup then do nothing.
            BackupSet backupSet = obj as BackupSet ?? (obj as BackupSetViewModel)?.BackupSet;
            switch (backupSetEvent)
            {
                case BackupSetEventEnum.Manage:
                    if (backupSet != null)
                    {
                        ManageOneBackupSet(backupSet, null);
                    }
                    break;
                case BackupSetEventEnum.Backup:
                    if (backupSet != null)
                    {
                        ShowCreateBackup(backupSet, CreateBackupControl.RunTypeEnum.RunBackup);
                    }
                    break;
                case BackupSetEventEnum.RestorePC:
                case BackupSetEventEnum.RestoreDrives:
                case BackupSetEventEnum.RestoreFiles:
                    // A restore needs the file's parent set; a file without one is ignored and the
                    // current screen stays.
                    if (obj is BackupFile backupFile && backupFile.ParentBackupSet != null)
                    {
                        ShowCreateRestore(backupFile.ParentBackupSet, backupFile, backupSetEvent);
                    }
                    break;
                case BackupSetEventEnum.HasBeenDeleted:
                case BackupSetEventEnum.ManageOneBackupCancelled:
                    // HasBeenDeleted shares the cancel case: after a deletion the dashboard is
                    // told through ManagedBackupWasDeleted and both lists are read again, then
                    // both events continue below.
                    if (backupSetEvent == BackupSetEventEnum.HasBeenDeleted)
                    {
                        _dashboard?.ManagedBackupWasDeleted();
                        BackupsChanged();
                    }
                    // A reference comparison with the cached control: while the manage list is on
                    // screen it stays and is refreshed, otherwise the dashboard is shown.
                    if (ScreenHost.Content == _manageBackups)
                    {
                        _manageBackups.Refresh(false, true);
                    }
                    else
                    {
                        ShowDashboard();
                    }
                    break;
                case BackupSetEventEnum.ManageBackupListCancelled:
                    ShowDashboard();
                    break;
            }
        }

        private void ShowManageBackups()
        {
            _cancelCallback = null;
            if (_manageBackups == null)
            {
                _manageBackups = new ManageBackupsControl
                {
                    ActionClickEventCallback = (backupSetEvent, obj) => BackupSetEvent(backupSetEvent, obj),
                    MovePreviousCallback = () => ShowDashboard()
                };
                ShowScreen(_manageBackups);
                _manageBackups.Init();
            }
            else
            {
                ShowScreen(_manageBackups);
                _manageBackups.Refresh(false, true);
            }
        }

        #region Backup

        private void ShowCreateBackup(BackupSet backupSet, CreateBackupControl.RunTypeEnum runType)
        {
            // The control is captured by the lambdas below, so the job started from it reports to
            // this same instance.
            var control = new CreateBackupControl(backupSet, runType) { MovePreviousCallback = () => ShowDashboard() };
            control.StartBackupCallback = (set, file) => StartBackup(control, set, file);
            control.FinishedCallback = cancelled => WizardFinished(cancelled);
            ShowScreen(control);
            control.Init();
        }

        /// <summary>
        /// backupStarted turns true only if RunBackupImmediately calls StartBackupCallback before
        /// it returns; otherwise false goes back to RunBackupInBackground, which then shuts the
        /// program down. No Previous or Finished callbacks are set here; the run ends through
        /// FinishProcess.
        /// </summary>
        private bool StartScheduledBackup(BackupSet backupSet)
        {
            bool backupStarted = false;
            var control = new CreateBackupControl(backupSet, CreateBackupControl.RunTypeEnum.RunBackup);
            control.StartBackupCallback = (set, file) =>
            {
                backupStarted = true;
                StartBackup(control, set, file);
            };
            ShowScreen(control);
            control.Init();
            control.RunBackupImmediately();
            return backupStarted;
        }

        private void StartBackup(CreateBackupControl control, BackupSet backupSet, BackupFile newBackupFile)
        {
            // After the control shows the result, BackupsChanged reads the backup lists again so
            // they reflect the run.
            var parameters = CreateParameters(taskResult =>
            {
                control.FinishRun(taskResult);
                BackupsChanged();
            });
            // Dispatcher.Invoke runs each call on the UI thread and blocks the calling thread
            // until it returns, so the engine may call these from any thread and goes on only
            // after the control was updated.
            parameters.StartOperation = operation => Dispatcher.Invoke(() => control.StartOperation(operation));
            parameters.FinishOperation = result => Dispatcher.Invoke(() => control.FinishOperation(result));
            parameters.PrepareBackupProcess = (set, file) => Dispatcher.Invoke(() => control.PrepareBackup(set, file));
            // The retention policy itself runs on the engine's calling thread; only the report for
            // each file in the returned list goes to the UI, one Invoke per file. Example: two
            // files in the list give two ReportDeletionOfBackupFile calls.
            parameters.ApplyRetentionPolicy = (taskResult, set) => set.ApplyRetentionPolicy(taskResult).ForEach(file => Dispatcher.Invoke(() => control.ReportDeletionOfBackupFile(file)));
            // Set before the start so a cancel or close during the job already sees it;
            // FinishProcess clears it.
            IsJobRunning = true;
            SharedGlobals.DiskImageControl.StartBackup(parameters, backupSet, newBackupFile, App.Params.RunBackupInBackground);
        }

        #endregion

        #region Clone and restore

        private void ShowCreateClone()
        {
            var control = new CreateCloneControl { MovePreviousCallback = () => ShowDashboard() };
            control.StartCloneCallback = (linkage, size) =>
            {
                // A clone's finished callback only updates the control; the backup lists are not
                // read again, unlike after a backup.
                var parameters = CreateParameters(taskResult => control.FinishRun(taskResult));
                parameters.PrepareCloneProcess = sizeOfSourceDisks => Dispatcher.Invoke(() => control.PrepareClone(sizeOfSourceDisks));
                IsJobRunning = true;
                SharedGlobals.DiskImageControl.StartClone(parameters, linkage, size);
            };
            control.FinishedCallback = cancelled => WizardFinished(cancelled);
            ShowScreen(control);
            control.Init();
        }

        /// <summary>
        /// A whole-PC restore is a restore of the image's drives. An encrypted backup asks for its
        /// password first; without it the dashboard is shown again.
        /// </summary>
        private void ShowCreateRestore(BackupSet backupSet, BackupFile backupFile, BackupSetEventEnum restoreEvent)
        {
            // The entered password is kept on the set as RestoreSecurePassword before the wizard
            // is built; a dialog that is not confirmed builds no wizard.
            if (backupFile.IsAnyParentBackupEncrypted)
            {
                var passwordDialog = new PasswordDialog(PasswordDialog.PasswordDialogEnum.Verify) { Owner = this };
                if (passwordDialog.ShowDialog() != true)
                {
                    ShowDashboard();
                    return;
                }
                backupSet.RestoreSecurePassword = passwordDialog.SecurePassword;
            }

            var control = new CreateRestoreControl(backupSet, backupFile) { MovePreviousCallback = () => ShowDashboard() };
            control.RestoreImageCallback = (set, file, linkage) =>
            {
                var parameters = CreateParameters(taskResult => control.FinishRun(taskResult));
                parameters.PrepareRestoreProcess = (s, f, size, target) => Dispatcher.Invoke(() => control.PrepareRestore(s, f, size, target));
                // The engine asks for a target size between sizeMin and sizeMax; Dispatcher.Invoke
                // hands the dialog's answer back to it, the chosen size or null when the dialog is
                // not confirmed.
                parameters.OnDefineTargetVolumeSize = (sizeMin, sizeMax) => Dispatcher.Invoke(() =>
                {
                    var sizeDialog = new DefineTargetVolumeSizeDialog(sizeMin, sizeMax) { Owner = this };
                    return sizeDialog.ShowDialog() == true ? sizeDialog.SelectedSize : (ulong?)null;
                });
                IsJobRunning = true;
                SharedGlobals.DiskImageControl.RestoreImage(parameters, set, file, linkage);
            };
            // RestoreBackupCallback passes root, target and all unchanged to RestoreBackup; its
            // progress reaches the control through UpdateStatusControlRestore, which the image
            // restore does not set.
            control.RestoreBackupCallback = (set, file, root, target, all) =>
            {
                var parameters = CreateParameters(taskResult => control.FinishRun(taskResult));
                parameters.PrepareRestoreProcess = (s, f, size, folder) => Dispatcher.Invoke(() => control.PrepareRestore(s, f, size, folder));
                parameters.UpdateStatusControlRestore = (name, size, count, start) => Dispatcher.Invoke(() => control.UpdateStatus(name, size, count, start));
                IsJobRunning = true;
                SharedGlobals.DiskImageControl.RestoreBackup(parameters, set, file, root, target, all);
            };
            control.FinishedCallback = cancelled => WizardFinished(cancelled);
            ShowScreen(control);
            // Init gets RestoreDrives for RestorePC; when Init returns false, the wizard already
            // on screen is replaced by the dashboard.
            if (!control.Init(restoreEvent == BackupSetEventEnum.RestorePC ? BackupSetEventEnum.RestoreDrives : restoreEvent))
            {
                ShowDashboard();
            }
        }

        #endregion

        #region Jobs

        /// <summary>
        /// The callbacks every job shares; finished is run on the UI thread when the engine is done.
        /// In the scheduled run the program ends then.
        /// </summary>
        private DiskImageControlParameters CreateParameters(Action<TaskResult> finished)
        {
            // The order inside FinishProcess matters: IsJobRunning is cleared before finished
            // runs, so a WizardFinished or window close that follows no longer takes the cancel
            // path; in the scheduled run the program shuts down only after the control has
            // received the result.
            return new DiskImageControlParameters
            {
                DiskImageEAL = App.DiskImageEAL,
                UpdateStats = progress => Dispatcher.Invoke(() => UpdateStats(progress)),
                FinishProcess = taskResult => Dispatcher.Invoke(() =>
                {
                    IsJobRunning = false;
                    StatusBarControl.ResetStatus();
                    finished(taskResult);
                    if (App.Params.RunBackupInBackground)
                    {
                        ((App)Application.Current).ShutdownApp();
                    }
                })
            };
        }

        /// <summary>
        /// A wizard was closed or cancelled; a cancel stops the engine's job first.
        /// </summary>
        private void WizardFinished(bool cancelled)
        {
            // A cancel during a job only tells the engine and stays on the wizard; the job's
            // FinishProcess later gives the control its result. A close, or a cancel with no job,
            // returns to the dashboard.
            if (cancelled && IsJobRunning)
            {
                SharedGlobals.DiskImageControl.Cancel();
                return;
            }
            ShowDashboard();
        }

        #endregion
    }
}
