/*
 * Displays one BackupSetViewModel taken from DataContext and raises BackupSetSelectedCallback with
 * Manage when clicked, unless IsReadOnly is set. A hyperlink on the recurrence pattern opens the
 * schedule dialog instead. The link handler sets ClickHandled, and the next Manage_Click skips the
 * Manage event once and clears the flag, so a schedule edit does not also open the manage view.
 * After a confirmed schedule change, the scheduled task is written, settings are saved and the
 * view model and main window are updated.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using MelsaRa.DiskImage.Shared.Configuration;
using MelsaRa.DiskImage.Shared.ViewModel;
using MelsaRa.DiskImage.WinApp.Main;
using MelsaRa.DiskImage.WinApp.UI.Backup.Controls;
using BackupSetEventCallback = System.Action<MelsaRa.DiskImage.WinApp.UI.ManageBackups.BackupSetEventEnum,
    object>;

namespace MelsaRa.DiskImage.WinApp.UI.ManageBackups
{
    /// <summary>
    /// Interaction logic for BackupSetControl.xaml
    /// </summary>
    public partial class BackupSetControl : UserControl
    {
        /// <summary>
        /// Registered without metadata, so its default is false and clicks raise Manage unless a
        /// binding sets it.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty
            = DependencyProperty.Register(
                nameof(IsReadOnly),
                typeof(bool),
                typeof(BackupSetControl));        

        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }

        /// <summary>
        /// Nothing is raised while this is unset.
        /// </summary>
        public BackupSetEventCallback? BackupSetSelectedCallback { get; set; }

        //============================================================================
        public BackupSetControl()
        {
            InitializeComponent();
        }

        #region Refresh

        //============================================================================
        public void Refresh()
        {
            // The nullable cast handles a missing DataContext. A DataContext of any other type
            // throws InvalidCastException.
            BackupSetViewModel? backupSetVm = (BackupSetViewModel?)DataContext;
            if (backupSetVm != null)
            {
                backupSetVm.Refresh();
            }
        }

        //============================================================================
        public void Reset()
        {
            // Reset has no behaviour of its own; it is the same as Refresh.
            Refresh();
        }
        #endregion

        #region Callback

        //============================================================================
        private void Button_Click(BackupSetEventEnum backupSetEventEnum)
        {
            BackupSetViewModel? backupSetVm = (BackupSetViewModel?)DataContext;
            if (backupSetVm != null)
            {
                BackupSetSelectedCallback?.Invoke(backupSetEventEnum, backupSetVm);
            }
        }

        //============================================================================
        private void Manage_Click(object sender, RoutedEventArgs e)
        {
            // Raises Manage only when the control is editable and the link did not just handle the
            // click.
            if (!IsReadOnly && !ClickHandled)
            {
                Button_Click(BackupSetEventEnum.Manage);

                e.Handled = true;
            }

            // Cleared in every case, so one link click suppresses at most one Manage event.
            ClickHandled = false;
        }

        //============================================================================
        private void RecurrencePattern_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Marking the event handled stops the link's own navigation. The flag then tells the
            // following Manage_Click to skip.
            ShowScheduleDialog();
            e.Handled = true;
            ClickHandled = true;
        }

        //============================================================================
        private bool ClickHandled = false;

        //============================================================================
        private void ShowScheduleDialog()
        {
            // A direct cast, unlike Refresh, so DataContext must already hold a BackupSetViewModel
            // here.
            var backupSetVm = (BackupSetViewModel)DataContext;

            // Settings are saved only when the dialog returns true and the task write succeeds. A
            // failed write leaves settings unsaved.
            if (SchedulingHelper.ShowScheduleDialog(backupSetVm.BackupSet, false))
            {
                if (ScheduleWriteTaskHelper.TryWriteTask(backupSetVm.BackupSet.Schedule, App.RunInBackground,
                        "BackupSetControl", backupSetVm.BackupSet?.ID))
                {
                    SharedConfig.GlobalSettings.Save(false);

                    // Runs after the save so the displayed schedule matches what was stored.
                    backupSetVm.UpdateSchedule();

                    MainWindow.Instance?.BackupsChanged();
                }
            }
        }

        #endregion        
    }
}
