/*
 * Hosts the dashboard's actions, recent-backup and single-set management tabs, with CurrentStage
 * choosing the selected tab and whether Previous is shown. Init wires child callbacks and then
 * resets to the Start stage. Manage events from the backups list are handled here by switching to
 * the ManageOneBackup stage; every other event is forwarded to ActionClickEventCallback. That
 * callback is copied into the manage control when ManageOneBackupSet runs, so it should be
 * assigned before then.
 */
using MelsaRa.DiskImage.Shared.Base;
using MelsaRa.DiskImage.Shared.ViewModel;
using MelsaRa.DiskImage.WinApp.UI.ManageBackups;
using MelsaRa.DiskImage.WinApp.UI.Main.Support;
using MelsaRa.DiskImage.WinApp.UI.Shared;
using System;
using System.Windows;
using System.Windows.Controls;

namespace MelsaRa.DiskImage.WinApp.UI.Dashboard
{
    public partial class DashboardControl : BaseControl
    {
        public enum DashboardStage
        {
            Start,
            ManageOneBackup,
        }
        /// <summary>
        /// Stays null until the first SetStage call. Refresh(false, false) before that point
        /// changes no tab.
        /// </summary>
        private DashboardStage? CurrentStage = null;

        public Action<BackupSetEventEnum, object> ActionClickEventCallback { get; set; }
        private Action<ActionEventEnum> _DashboardEventCallback;
        /// <summary>
        /// The setter pushes the value straight into ActionsControl, so the buttons pick it up
        /// without a separate wiring step.
        /// </summary>
        public Action<ActionEventEnum> DashboardEventCallback
        {
            get => _DashboardEventCallback;
            set
            {
                _DashboardEventCallback = value;
                this.ActionsControl.DashboardEventCallback = value;
            }
        }

        /// <summary>
        /// Previous is shown only while managing one set; a null stage or Start returns false.
        /// </summary>
        public override bool IsPreviousVisible()
        {
            switch (CurrentStage)
            {
                case DashboardStage.ManageOneBackup:
                    return true;

                default:
                    return false;
            }
        }

        public override bool IsNextVisible()
        {
            return false;
        }

        public DashboardControl()
        {
            InitializeComponent();
        }


        #region Public Methods

        public void Init()
        {
            // Assigned before BackupsControl.Init because Init copies the callback into its child
            // control.
            this.BackupsControl.BackupSetSelectedCallback = BackupSetSelectedCallback;
            this.BackupsControl.Init();

            this.ManageBackupSetControl.SetTitleCallback = SetTitleCallback;

            // Refresh runs BackupsControl.Init again and then selects the Start tab.
            Refresh(false, true);
        }

        private void BackupSetSelectedCallback(BackupSetEventEnum backupSetEventEnum, object obj)
        {
            // A Manage event whose payload is not a BackupSetViewModel is dropped without being
            // forwarded.
            if (backupSetEventEnum == BackupSetEventEnum.Manage)
            {
                if (obj is BackupSetViewModel backupSetViewModel)
                {
                    ManageOneBackupSet(backupSetViewModel);
                }
            }
            else
            {
                ActionClickEventCallback?.Invoke(backupSetEventEnum, obj);
            }
        }

        public void ManageOneBackupSet(BackupSetViewModel backupSetViewModel, Guid? selectedBackupFileID = null)
        {
            this.ManageBackupSetControl.DataContext = backupSetViewModel;
            // Copied at call time; a later change to ActionClickEventCallback reaches the child
            // only on the next call.
            this.ManageBackupSetControl.ActionClickEventCallback = ActionClickEventCallback;
            this.ManageBackupSetControl.SelectedBackupFileID = selectedBackupFileID;

            SetStage(DashboardStage.ManageOneBackup);
        }

        public void Refresh(bool refreshBackupsOnly, bool returnToStart)
        {
            // Backups are refreshed even when refreshBackupsOnly is true; the stage is left
            // untouched in that case.
            this.BackupsControl.Refresh();

            if (refreshBackupsOnly)
                return;

            // Example: Refresh(false, false) while in ManageOneBackup calls
            // SetStage(ManageOneBackup) again, which re-inits the manage control with its current
            // DataContext.
            if (returnToStart)
            {
                SetStage(DashboardStage.Start);
            }
            else if (CurrentStage.HasValue)
            { 
                SetStage(CurrentStage.Value);
            }
        }

        public void ManagedBackupWasDeleted()
        {
            // Records the stage without switching tabs; the next Refresh(false, false) then
            // selects the Start tab.
            this.CurrentStage = 
                DashboardStage.Start;
        }

        public void RefreshLicense()
        {
            this.ActionsControl.RefreshLicense();
        }

        #endregion

        #region Stages

        private void SetStage(DashboardStage stage)
        {
            this.CurrentStage = stage;

            switch (stage)
            {
                case DashboardStage.Start:
                    // Also refreshes the license so Clone availability is current, and hides the
                    // wizard's Previous button.
                    this.StartTab.IsSelected = true;
                    this.RefreshLicense();

                    this.SetSelected(true);
                    WizardNavigation.SetPreviousButtonVisibility(false);
                    break;

                case DashboardStage.ManageOneBackup:
                    {
                        this.ManageOneBackupSetTab.IsSelected = true;
                        // Re-initialized every time this stage is set, including re-entries from
                        // Refresh.
                        this.ManageBackupSetControl.Init(true);
                        this.ManageBackupSetControl.SetSelected(false);
                    }
                    break;
            }
        }
        
        #endregion
    }
}
