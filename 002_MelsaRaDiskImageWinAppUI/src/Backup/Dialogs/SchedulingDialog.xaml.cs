/*
 * Edits a clone of the given schedule. The radio buttons pick the schedule kind,
 * ScheduleKind_Click copies that kind into the tab's pattern, and the tab's values go into the
 * clone only on OK.
 */
using System.Windows;
using MelsaRa.DiskImage.Shared.Logic.Scheduling;
using MelsaRa.Shared.Lib.UI.Support;

namespace MelsaRa.DiskImage.WinApp.UI.Backup.Dialogs;

/// <summary>
/// When a backup set runs: never on its own, at the planned times of SchedulingTabControl, or when
/// its target drive is plugged in. NewSchedule holds the choice after OK; the given schedule stays
/// as it was.
/// </summary>
public partial class SchedulingDialog : Window
{
    public Schedule? NewSchedule { get; private set; }

    public bool RunImmediately { get; private set; }

    public SchedulingDialog(Schedule schedule, DateTime? lastBackupDate, bool allowRunImmediately, bool runImmediately)
    {
        InitializeComponent();
        // The main window becomes the owner only if it is visible.
        Owner = Application.Current?.MainWindow is { IsVisible: true } owner ? owner : null;
        this.CenterWindow();

        NewSchedule = schedule.Clone();
        LastBackupText.Text = string.Format(MelsaRa.DiskImage.Resources.Properties.Resources.SchedulingDialog_LastBackup,
            lastBackupDate?.ToString("g") ?? MelsaRa.DiskImage.Resources.Properties.Resources.SchedulingDialog_LastBackup_Never);
        RunImmediatelyCheckBox.Visibility = allowRunImmediately ? Visibility.Visible : Visibility.Collapsed;
        RunImmediatelyCheckBox.IsChecked = runImmediately;

        // Subscribed before Initialize, so any validation change raised during loading already
        // reaches OK.
        SchedulingTabControl.ValidationChanged += (s, isValid) => OKButton.IsEnabled = isValid || PlannedRadioButton.IsChecked != true;
        SchedulingTabControl.Initialize(NewSchedule);
        // Setting IsChecked in code does not raise Click, so UpdateControls is called once here
        // instead.
        NoScheduleRadioButton.IsChecked = schedule.Recurrence == Schedule.RecurrencePattern.None;
        HotplugRadioButton.IsChecked = schedule.IsHotplug;
        PlannedRadioButton.IsChecked = schedule.IsPlanned;
        UpdateControls();
    }

    /// <summary>
    /// Example: switching from Hotplug to Planned finds Hotplug in the tab and sets Once. A planned
    /// pattern the tab already holds is kept.
    /// </summary>
    private void ScheduleKind_Click(object sender, RoutedEventArgs e)
    {
        // The tab keeps None and Hotplug as its pattern, so ApplyToSchedule saves the kind chosen here.
        if (NoScheduleRadioButton.IsChecked == true)
            SchedulingTabControl.ScheduleRecurrencePattern = Schedule.RecurrencePattern.None;
        else if (HotplugRadioButton.IsChecked == true)
            SchedulingTabControl.ScheduleRecurrencePattern = Schedule.RecurrencePattern.Hotplug;
        else if (SchedulingTabControl.ScheduleRecurrencePattern is Schedule.RecurrencePattern.None or Schedule.RecurrencePattern.Hotplug)
            SchedulingTabControl.ScheduleRecurrencePattern = Schedule.RecurrencePattern.Once;
        UpdateControls();
    }

    private void UpdateControls()
    {
        SchedulingTabControl.IsEnabled = PlannedRadioButton.IsChecked == true;
        SchedulingTabControl.UpdateSchedulingControls();
        // None and Hotplug have nothing to validate, so OK stays enabled for them.
        OKButton.IsEnabled = PlannedRadioButton.IsChecked != true || SchedulingTabControl.IsValid;
    }

    private void OKButton_Click(object sender, RoutedEventArgs e)
    {
        SchedulingTabControl.ApplyToSchedule(NewSchedule!);
        // If the box is hidden, this returns the value that was passed to the constructor.
        RunImmediately = RunImmediatelyCheckBox.IsChecked == true;
        DialogResult = true;
    }
}
