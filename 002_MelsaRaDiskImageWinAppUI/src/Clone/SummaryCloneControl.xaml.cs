/*
 * Shows the planned source-to-target layout before cloning and blocks Next until the user ticks
 * the data-deletion checkbox. The wizard calls Update each time this page is entered. Update
 * clears the checkbox, so consent has to be given again after every return from drive selection.
 * Clicking the checkbox asks the wizard to re-evaluate its buttons through UpdateButtonsCallback.
 */
using System.Windows;
using System.Windows.Controls;
using MelsaRa.DiskImage.Shared.ViewModel;
using MelsaRa.Shared.Lib.UI.Support;
using ToggleButton = System.Windows.Controls.Primitives.ToggleButton;
using MelsaRa.DiskImage.Shared.Base;

namespace MelsaRa.DiskImage.WinApp.UI.Clone
{
    /// <summary>
    /// Interaction logic for SummaryCloneControl.xaml
    /// </summary>
    public partial class SummaryCloneControl : BaseControl
    {
        public SummaryCloneControl()
        {
            InitializeComponent();
        }

        #region Private

        // Update the state of the buttons of the wizard navigation control
        private void UpdateButtons()
        {
            UpdateButtonsCallback?.Invoke();
        }
               
        public void Update(DiskImagePartitionCollectionViewModel sourceToTargetList)
        {
            // The checkbox is reset even when the list is null, so Next stays disabled until the
            // box is ticked again.
            AcceptDataDeletionCheckBox.IsChecked = false;

            if (sourceToTargetList != null)
            {
                // With a null list, the previously shown layout stays in place.
                DiskImagePartitionControl.Init(sourceToTargetList, false);
            }
        }
        #endregion

        #region Override Pages
        public override bool IsFinishVisible()
        {
            return true;
        }
        
        public override bool IsNextEnabled()
        {
            // An unset (null) check state counts as not accepted.
            return AcceptDataDeletionCheckBox.IsChecked.GetValueOrDefault();
        }
        #endregion
        #region Private Events
        private void ChangeBackupSettings_Click(object sender, RoutedEventArgs e)
        {
        }

        private void BackupStrategy_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
       
       
     
        private void AcceptDataDeletionCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Without this refresh, the Next button would keep its previous state after the box is
            // toggled.
            UpdateButtons();
        }
        #endregion
    }
}
