/*
 * Hosts manage backups as two stages on tabs: the collection of all backup sets and the detail
 * view of one set. CurrentStage records which stage is showing, selects its tab and drives back
 * navigation: from the detail view it returns to the list, and from the list it defers to the
 * host's MovePreviousCallback. Manage events from the collection switch to the detail stage, while
 * every other event, and Next from the detail control, goes out through ActionClickEventCallback.
 * ActionClickEventCallback must be assigned before Init, because InitCallbacks copies it into the
 * detail control at that moment.
 */
using MelsaRa.DiskImage.Resources.Properties;
using MelsaRa.DiskImage.Shared.Base;
using MelsaRa.DiskImage.Shared.ViewModel;
using MelsaRa.DiskImage.WinApp.Main;
using BackupSetEventCallback = System.Action<MelsaRa.DiskImage.WinApp.UI.ManageBackups.BackupSetEventEnum,
    object>;

namespace MelsaRa.DiskImage.WinApp.UI.ManageBackups
{
    /// <summary>
    /// Interaction logic for ManageBackupsControl.xaml
    /// </summary>
    public partial class ManageBackupsControl : BaseControl
    {
        public enum ManageBackupsStage
        {
            ManageBackups,
            ManageOneBackup
        }

        /// <summary>
        /// Null until the first SetStage. While it is null, IsPreviousCancel returns false and
        /// MovePrevious does nothing.
        /// </summary>
        private ManageBackupsStage? CurrentStage = null;
        public BackupSetEventCallback? ActionClickEventCallback { get; set; }

        //============================================================================
        public override bool IsNextVisible()
        {
            // This control never shows Next. The detail control's next action is routed through
            // MoveNext instead.
            return false;
        }

        //============================================================================
        public override bool IsPreviousCancel()
        {
            // Previous acts as Cancel only on the list stage. In the detail stage it goes back to
            // the list.
            return CurrentStage == ManageBackupsStage.ManageBackups;
        }

        //============================================================================
        public ManageBackupsControl()
        {
            InitializeComponent();
        }

        #region Refresh

        //============================================================================
        public void Refresh(bool refreshBackupsOnly, bool returnToStart)
        {
            // The collection is refreshed in every case, and the flags only decide the stage.
            // (true, any) stops there, (false, true) returns to the list, and (false, false)
            // reapplies the current stage, which re-inits the detail control if it is showing.
            BackupSetCollectionControl.Refresh();

            if (refreshBackupsOnly)
            {
                return;
            }

            if (returnToStart)
            {
                SetStage(ManageBackupsStage.ManageBackups);
                return;
            }

            if (CurrentStage != null)
            {
                SetStage(CurrentStage.Value);
            }
        }

        //============================================================================
        private void UpdateTitleAndExplanation()
        {
            Title = MelsaRa.DiskImage.Resources.Properties.Resources.ManageBackupsControl_Title;

            // The explanation is blank when there are no backups, since the placeholder shows
            // instead.
            Explanation = BackupSetCollectionControl.AreBackupsAvailable
                          ? MelsaRa.DiskImage.Resources.Properties.Resources.ManageBackupsControl_Explanation
                          : string.Empty;
        }

        #endregion

        #region Callback

        //============================================================================
        public void BackupSetSelectedCallback(BackupSetEventEnum
                                                  backupSetEventEnum, object obj)
        {
            // Both conditions are needed. A Manage event with a null or non-view-model object
            // falls to the else branch and is forwarded to the host.
            if (backupSetEventEnum == BackupSetEventEnum.Manage &&
                obj is BackupSetViewModel backupSetViewModel)
            {
                // DataContext is set before SetStage, which calls ManageBackupSetControl.Init for
                // the newly chosen set.
                ManageBackupSetControl.DataContext = backupSetViewModel;

                SetStage(ManageBackupsStage.ManageOneBackup);
            }
            else
            {
                ActionClickEventCallback?.Invoke(backupSetEventEnum, obj);
            }
        }

        //============================================================================
        #endregion

        #region Init

        //============================================================================
        public void Init()
        {
            // Order matters here. Callbacks are wired before the collection's Init so that its
            // first refresh reaches UpdateTitleAndExplanation, and Refresh(false, true) then
            // starts on the list stage.
            InitCallbacks();

            BackupSetCollectionControl.Init();

            Refresh(false, true);
        }

        //============================================================================
        private void InitCallbacks()
        {
            UpdateButtonsCallback = () => { UpdateButtons(); };

            InitControl(ManageBackupSetControl);

            // Copies the current value. Assigning ActionClickEventCallback after Init does not
            // reach the detail control.
            ManageBackupSetControl.ActionClickEventCallback = ActionClickEventCallback;

            // The collection's events land in this control's BackupSetSelectedCallback, which
            // decides whether to switch stage or forward them.
            BackupSetCollectionControl.BackupSetSelectedCallback = BackupSetSelectedCallback;
            BackupSetCollectionControl.UpdateTitleAndExplanationCallback = UpdateTitleAndExplanation;
        }

        //============================================================================
        private void InitControl(BaseControl baseControl)
        {
            // The detail control reports titles, button updates and navigation through this
            // control rather than straight to the host.
            baseControl.SetTitleCallback = SetTitleCallback;
            baseControl.UpdateButtonsCallback = () => { UpdateButtons(); };
            baseControl.MoveNextCallback = MoveNext;
            baseControl.MovePreviousCallback = MovePrevious;
        }

        //============================================================================
        private void UpdateButtons()
        {
        }

        #endregion

        #region Navigation

        //============================================================================
        private void MoveNext()
        {
            // Sends the BackupSet rather than its view model with Backup, the same shape the
            // collection uses for run-again. The cast relies on DataContext having been set when
            // the detail stage opened.
            ActionClickEventCallback?.Invoke(BackupSetEventEnum.Backup,
                ((BackupSetViewModel)ManageBackupSetControl.DataContext).BackupSet);
        }

        //============================================================================
        private void MovePrevious()
        {
            // A null CurrentStage matches neither case, so nothing happens.
            switch (CurrentStage)
            {
                case ManageBackupsStage.ManageBackups:
                    MovePreviousCallback?.Invoke();
                    break;

                case ManageBackupsStage.ManageOneBackup:
                    SetStage(ManageBackupsStage.ManageBackups);
                    break;
            }
        }

        //============================================================================
        private void SetStage(ManageBackupsStage stage)
        {
            // Stored before the tab switch so IsPreviousCancel reflects the new stage.
            CurrentStage = stage;

            switch (stage)
            {
                case ManageBackupsStage.ManageBackups:
                    BackupSetsTab.IsSelected = true;

                    SetSelected(false);
                    break;

                case ManageBackupsStage.ManageOneBackup:
                    ManageOneBackupSetTab.IsSelected = true;

                    // Entering the detail stage re-runs the detail control's Init each time, so it
                    // picks up the DataContext assigned just before.
                    ManageBackupSetControl.SetSelected(false);
                    ManageBackupSetControl.Init(false);
                    break;
            }
        }

        //============================================================================
        #endregion
    }
}
