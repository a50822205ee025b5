/*
 * Runs the three-stage clone wizard (drive selection, summary, clone progress) by switching tabs
 * and routing navigation between the pages. Init wires every page and the navigation bar to this
 * control's MoveNext and MovePrevious, selects the first stage and only then initializes the drive
 * page. This order matters because that page copies its button-update callback during its own
 * Init. CurrentStage is the shared state that decides what Next, Back and Cancel do. Leaving the
 * summary starts the clone through StartCloneCallback. Progress and completion are then handled by
 * CloneProgressControl, through PrepareClone and FinishRun.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MelsaRa.DiskImage.EAL.Lib;
using MelsaRa.DiskImage.Resources;
using MelsaRa.DiskImage.Shared.Base;
using MelsaRa.DiskImage.Shared.Logic.Status;
using MelsaRa.DiskImage.Shared.ViewModel;
using MelsaRa.DiskImage.WinApp.Main;
using MelsaRa.DiskImage.WinApp.UI.Restore.Controls;
using MelsaRa.DiskImage.WinApp.UI.Shared;
using MelsaRa.DiskImage.Shared.Configuration;
using MelsaRa.Shared.Lib.UI.Support;

// ReSharper disable InconsistentNaming

namespace MelsaRa.DiskImage.WinApp.UI.Clone
{
    /// <summary>
    /// Interaction logic for CreateCloneControl.xaml
    /// </summary>
    public partial class CreateCloneControl : BaseControl
    {
        #region Private
        /// <summary>
        /// Receives the chosen source-to-target pairs and the total source size when the user moves
        /// past the summary page.
        /// </summary>
        public Action<TargetSourceLinkageList, UInt64> StartCloneCallback { get; set; }

        /// <summary>
        /// Invoked with true after a cancel the user confirms during cloning, and with false on
        /// close.
        /// </summary>
        public Action<bool> FinishedCallback { get; set; }

        public enum CreateCloneStage
        {
            SelectDrives,
            Summary,
            Clone
        }

        /// <summary>
        /// Stays null until Init runs, and MoveNext, MovePrevious and the stage-specific branch of
        /// CancelCallback do nothing useful before then.
        /// </summary>
        private CreateCloneStage? CurrentStage;
        #endregion
        public CreateCloneControl()
        {
            InitializeComponent();
        }
        public void Init()
        {
            // Callbacks must be in place before the drive page's Init, because that Init copies
            // UpdateButtonsCallback, which is null until InitControl assigns it.
            InitCallbacks();

            SetStage(CreateCloneStage.SelectDrives);

            SelectDrivesForCloningControl.Init();
        }

        public bool FinishRun(TaskResult taskResult)
        {
            return CloneProgressControl.FinishRun(taskResult);
        }

        private void InitCallbacks()
        {
            InitControl(SelectDrivesForCloningControl);
            InitControl(SummaryCloneControl);
            InitControl(CloneProgressControl);

            InitWizardCallbacks();           
        }

        private void InitWizardCallbacks()
        {
            WizardNavigation.MoveNextCallback = MoveNext;
            WizardNavigation.MovePreviousCallback = MovePrevious;
            WizardNavigation.CancelCallback = CancelCallback;
            WizardNavigation.CloseCallback = CloseCallback;

            // The main window's cancel action goes through the same handler as the wizard's Cancel
            // button, so it follows the same stage rules; this is skipped when no main window
            // instance exists.
            MainWindow.Instance?.SetCancelCallback(CancelCallback);
        }
       

        private void InitControl(BaseControl baseControl)
        {
            baseControl.SetTitleCallback = SetTitleCallback;
            // The delegate captures this page, so a refresh requested by a page is evaluated
            // against that page's own Next/Previous state.
            baseControl.UpdateButtonsCallback = delegate { WizardNavigation.UpdateWizardButtons(baseControl); };
            baseControl.MoveNextCallback = MoveNext;
            baseControl.MovePreviousCallback = MovePrevious;
        }

        public void PrepareClone(UInt64 sizeOfSourceDisks)
        {
            CloneProgressControl.InitClone(sizeOfSourceDisks);
        }
       
        private void MoveNext()
        {
            // In the Clone stage neither branch matches, so Next has no effect once cloning has
            // started.
            if (CurrentStage != null)
            {
                switch ((CreateCloneStage)CurrentStage)
                {
                    case CreateCloneStage.SelectDrives:
                        SetStage(CreateCloneStage.Summary);
                        break;

                    case CreateCloneStage.Summary:
                        {
                            // The stage switches to the progress tab before the callback fires,
                            // even when the linkage list is null and no clone is started.
                            SetStage(CreateCloneStage.Clone);

                            TargetSourceLinkageList sourceToTargetLinkageList = SelectDrivesForCloningControl.SourceToTargetLinkageList;

                            if (sourceToTargetLinkageList != null)
                            {
                                StartCloneCallback?.Invoke(sourceToTargetLinkageList, SelectDrivesForCloningControl.SizeOfSourceDisks);
                            }

                            break;
                        }
                }
            }
        }

        private void MovePrevious()
        {
            if (CurrentStage != null)
            {
                switch ((CreateCloneStage)CurrentStage)
                {
                    case CreateCloneStage.SelectDrives:
                        // Back on the first page leaves the wizard entirely through this control's
                        // own MovePreviousCallback.
                        MovePreviousCallback?.Invoke();
                        break;

                    case CreateCloneStage.Summary:
                        SetStage(CreateCloneStage.SelectDrives);
                        break;
                }
            }
        }

        private void SetStage(CreateCloneStage stage)
        {
            // Stored before the tab changes so any handler run by the selection already sees the
            // new stage.
            CurrentStage = stage;

            switch (stage)
            {
                case CreateCloneStage.SelectDrives:
                    SelectDrivesForCloningControlTab.IsSelected = true;
                    SelectDrivesForCloningControl.SetSelected(false);
                    break;

                case CreateCloneStage.Summary:
                    SummaryCloneControlTab.IsSelected = true;
                    // The summary is rebuilt from the drive page's current selection on every
                    // entry, so going back and changing drives is reflected here.
                    SummaryCloneControl.Update(SelectDrivesForCloningControl.SourceToTargetDIPCVM);
                    SummaryCloneControl.SetSelected(false);
                    break;

                case CreateCloneStage.Clone:
                    CloneProgressControlTab.IsSelected = true;
                    CloneProgressControl.SetSelected(false);
                    break;    
            }
        }
        
        private void CancelCallback()
        {
            // Before cloning, Cancel acts like Back: on the summary it returns to drive selection,
            // and on the first page it leaves the wizard.
            if (CurrentStage == CreateCloneStage.SelectDrives | CurrentStage == CreateCloneStage.Summary)
            {
                MovePrevious();
                return;
            }

            // Disabled while the confirmation is shown so a second click cannot start another
            // cancel request.
            WizardNavigation.EnableCancelButton(false);

            // If the user agrees to cancel, we are done
            if (CloneProgressControl.AskUserForCancel())
            {
                FinishedCallback?.Invoke(true);

                return;
            }

            // Reset the cancel button if the user did not agree to cancel
            WizardNavigation.EnableCancelButton(true);
        }

        private void CloseCallback()
        {
           FinishedCallback?.Invoke(false);
        }
    }

}
