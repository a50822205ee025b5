using MelsaRa.DiskImage.Resources.Properties;
using MelsaRa.DiskImage.Shared.Logic.Scheduling;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using static MelsaRa.DiskImage.Resources.Properties.Scheduling;

namespace MelsaRa.DiskImage.WinApp.UI.Backup.Controls.SchedulingControl;

public partial class SchedulingTabControl 
{
    /// <summary>
    ///     Whether the tab is in the process of updating its controls.
    /// </summary>
    private bool _updating;

    /// <summary>
    ///     A pattern no radio button stands for (None, Hotplug): kept, so it is saved as it was.
    /// </summary>
    private Schedule.RecurrencePattern _otherRecurrencePattern = Schedule.RecurrencePattern.Once;

    /// <summary>
    ///     Initializes a new <see cref="SchedulingTabControl"/>.
    /// </summary>
    public SchedulingTabControl()
    {
        InitializeComponent();
    }

    /// <summary>
    ///     Raised whenever the schedule settings change.
    /// </summary>
    public event EventHandler? ScheduleChanged;

    /// <summary>
    ///     Sets to get a recurrence pattern from the <see cref="SchedulingTabControl"/>.
    /// </summary>
    public Schedule.RecurrencePattern ScheduleRecurrencePattern
    {
        get
        {
            // Returns the first checked button. If none is checked, it is the pattern the setter
            // was given.
            if (Schedule_Run_Daily.IsChecked == true)
            {
                return Schedule.RecurrencePattern.Daily;
            }

            if (Schedule_Run_Weekly.IsChecked == true)
            {
                return Schedule.RecurrencePattern.Weekly;
            }

            if (Schedule_Run_Once.IsChecked == true)
            {
                return Schedule.RecurrencePattern.Once;
            }

            if (Schedule_Run_Hourly.IsChecked == true)
            {
                return Schedule.RecurrencePattern.Hourly;
            }

            if (Schedule_Run_Continuous.IsChecked == true)
            {
                return Schedule.RecurrencePattern.Continuous;
            }

            return _otherRecurrencePattern;
        }

        set
        {
            switch (value)
            {
                case Schedule.RecurrencePattern.Daily:
                    Schedule_Run_Daily.IsChecked = true;
                    break;

                case Schedule.RecurrencePattern.Weekly:
                    Schedule_Run_Weekly.IsChecked = true;
                    break;

                case Schedule.RecurrencePattern.Hourly:
                    Schedule_Run_Hourly.IsChecked = true;
                    break;

                case Schedule.RecurrencePattern.Continuous:
                    Schedule_Run_Continuous.IsChecked = true;
                    break;

                default:
                    _otherRecurrencePattern = value;
                    Schedule_Run_Once.IsChecked = value == Schedule.RecurrencePattern.Once;
                    Schedule_Run_Hourly.IsChecked = Schedule_Run_Daily.IsChecked = Schedule_Run_Weekly.IsChecked = Schedule_Run_Continuous.IsChecked = false;
                    break;
            }
        }
    }

    /// <summary>
    ///     Invoked whenever the validation state of the scheduling tab changes.
    /// </summary>
    public event EventHandler<bool>? ValidationChanged;

    /// <summary>
    ///     Gets a value indicating whether the current schedule recurrence pattern is valid.
    /// </summary>
    public bool IsValid
    {
        get
        {
            // Must give the same result as the isValid value computed in UpdateSchedulingControls
            // for each pattern.
            return ScheduleRecurrencePattern switch
            {
                Schedule.RecurrencePattern.Weekly => WeeklyControl.AtLeastOneDayScheduled,
                Schedule.RecurrencePattern.Hourly => ValidateEndDate(),
                _ => true
            };
        }
    }

    /// <summary>
    ///     Initializes the <see cref="SchedulingTabControl"/> with the state of the
    ///     scheduling stored in <paramref name="schedule"/>.
    /// </summary>
    /// <param name="schedule">The schedule to initialize the UI with.</param>
    public void Initialize(Schedule schedule)
    {
        // While this flag is set, RaiseScheduleChanged does nothing, so handlers fired by the
        // programmatic changes below stay quiet. ValidationChanged is still raised from
        // UpdateSchedulingControls.
        _updating = true;

        // Setting IsChecked from code does not raise Click, so the radio handler does not run
        // here. The panel layout is refreshed by the explicit UpdateSchedulingControls call below.
        ScheduleRecurrencePattern = schedule.Recurrence;

        WeeklyControl.ScheduleWeekly = schedule.ScheduleWeekly;

        InitRecurComboBox(schedule);
        InitContinuousIntervalComboBox(schedule);
        // Runs before InitEndTime, so the Checked handler of the end-date box, if it fires,
        // computes its default end from the stored start.
        InitStartTime(schedule);
        InitEndTime(schedule);
        InitWeekly();

        // Called while _updating is still true, so it sends ValidationChanged but not
        // ScheduleChanged.
        UpdateSchedulingControls();

        _updating = false;
    }

    public void ApplyToSchedule(Schedule schedule)
    {
        schedule.Recurrence = ScheduleRecurrencePattern;
        schedule.StartBoundary = GetStartTime();
        schedule.ScheduleWeekly = WeeklyControl.ScheduleWeekly;

        // The combo holds "1".."31" at indexes 0..30, so index 4 stores 5. With no selection the
        // index is -1 and this stores 0.
        schedule.RecurEvery = RecurComboBox.SelectedIndex + 1;
        schedule.EndBoundary = GetEndTime();

        // Continuous interval
        if (ContinuousIntervalComboBox.SelectedItem is ContinuousIntervalItem interval)
        {
            schedule.ContinuousInterval = interval.Seconds;
        }
        else
        {
            schedule.ContinuousInterval = 0;
        }
    }

    /// <summary>
    ///     Updates controls in the Settings_Schedule panel.
    /// </summary>
    public void UpdateSchedulingControls()
    {
        bool isValid;

        switch (ScheduleRecurrencePattern)
        {
            case Schedule.RecurrencePattern.Daily:
                WeeklyControl.Visibility = Visibility.Collapsed;
                ContinuousPanel.Visibility = Visibility.Collapsed;
                EndDatePanel.Visibility = Visibility.Collapsed;
                RecurTextBlock.Text = Schedule_Days;
                RecurPanel.Visibility = Visibility.Visible;
                isValid = true;
                break;

            case Schedule.RecurrencePattern.Hourly:
                WeeklyControl.Visibility = Visibility.Collapsed;
                ContinuousPanel.Visibility = Visibility.Collapsed;
                EndDatePanel.Visibility = Visibility.Visible;
                RecurTextBlock.Text = Schedule_Recur_Hours;
                RecurPanel.Visibility = Visibility.Visible;
                isValid = ValidateEndDate();
                break;

            case Schedule.RecurrencePattern.Weekly:
                WeeklyControl.Visibility = Visibility.Visible;
                ContinuousPanel.Visibility = Visibility.Collapsed;
                EndDatePanel.Visibility = Visibility.Collapsed;
                RecurTextBlock.Text = Schedule_Weeks;
                RecurPanel.Visibility = Visibility.Visible;
                isValid = WeeklyControl.AtLeastOneDayScheduled;
                break;

            case Schedule.RecurrencePattern.Continuous:
                WeeklyControl.Visibility = Visibility.Collapsed;
                RecurPanel.Visibility = Visibility.Collapsed;
                ContinuousPanel.Visibility = Visibility.Visible;
                EndDatePanel.Visibility = Visibility.Collapsed;
                isValid = true;
                break;

            default:
                WeeklyControl.Visibility = Visibility.Collapsed;
                ContinuousPanel.Visibility = Visibility.Collapsed;
                EndDatePanel.Visibility = Visibility.Collapsed;
                RecurPanel.Visibility = Visibility.Collapsed;
                isValid = true;
                break;
        }

        // Raised on every call, even when the validity has not changed.
        ValidationChanged?.Invoke(this, isValid);
        RaiseScheduleChanged();
    }

    /// <summary>
    ///     Fills the schedule "every N days" combobox with values 1-31.
    /// </summary>
    private void InitRecurComboBox(Schedule schedule)
    {
        RecurComboBox.Items.Clear();
        for (int i = 0; i < 31; i++)
        {
            RecurComboBox.Items.Add($"{i + 1}");
        }

        // Zero or negative values select the first entry, "1". A value of 5 selects index 4.
        RecurComboBox.SelectedIndex = schedule.RecurEvery > 0 ? schedule.RecurEvery - 1 : 0;
    }

    /// <summary>
    ///     Populates the ContinuousIntervalComboBox with common time intervals.
    /// </summary>
    private void InitContinuousIntervalComboBox(Schedule schedule)
    {
        ContinuousIntervalComboBox.Items.Clear();

        // Add common intervals (in seconds)
        ContinuousIntervalComboBox.Items.Add(new ContinuousIntervalItem(0, Recurrence_Continuous_Immediate_Short));
        // Values are seconds and must agree with their labels, e.g. 300 = 5 × 60. Item 0 must stay
        // a ContinuousIntervalItem, because the closest-match search below casts it without a
        // check.
        ContinuousIntervalComboBox.Items.Add(new ContinuousIntervalItem(300, string.Format(Interval_Minutes, 5)));
        ContinuousIntervalComboBox.Items.Add(new ContinuousIntervalItem(600, string.Format(Interval_Minutes, 10)));
        ContinuousIntervalComboBox.Items.Add(new ContinuousIntervalItem(900, string.Format(Interval_Minutes, 15)));
        ContinuousIntervalComboBox.Items.Add(new ContinuousIntervalItem(1800, string.Format(Interval_Minutes, 30)));
        ContinuousIntervalComboBox.Items.Add(new ContinuousIntervalItem(3600, Interval_OneHour));
        ContinuousIntervalComboBox.Items.Add(new ContinuousIntervalItem(7200, string.Format(Interval_Hours, 2)));
        ContinuousIntervalComboBox.Items.Add(new ContinuousIntervalItem(14400, string.Format(Interval_Hours, 4)));
        ContinuousIntervalComboBox.Items.Add(new ContinuousIntervalItem(28800, string.Format(Interval_Hours, 8)));
        ContinuousIntervalComboBox.Items.Add(new ContinuousIntervalItem(43200, string.Format(Interval_Hours, 12)));
        ContinuousIntervalComboBox.Items.Add(new ContinuousIntervalItem(86400, string.Format(Interval_Hours, 24)));

        // Select the appropriate interval based on schedule's ContinuousInterval
        int currentInterval = schedule.ContinuousInterval;
        bool found = false;

        for (int i = 0; i < ContinuousIntervalComboBox.Items.Count; i++)
        {
            if (ContinuousIntervalComboBox.Items[i] is ContinuousIntervalItem item && item.Seconds == currentInterval)
            {
                ContinuousIntervalComboBox.SelectedIndex = i;
                found = true;
                break;
            }
        }

        // If exact match not found, select closest
        if (!found)
        {
            if (currentInterval == 0)
            {
                ContinuousIntervalComboBox.SelectedIndex = 0; // Immediate
            }
            else
            {
                // Find closest value
                int closestIndex = 0;
                // The search is seeded from item 0 and replaces it only on a strictly smaller
                // difference, so ties keep the shorter interval. For example, 450 s is 150 from
                // both 300 and 600 and selects 5 minutes. 100000 s selects 24 hours, and negative
                // values select immediate.
                int closestDiff = Math.Abs(((ContinuousIntervalItem)ContinuousIntervalComboBox.Items[0]).Seconds - currentInterval);

                for (int i = 1; i < ContinuousIntervalComboBox.Items.Count; i++)
                {
                    if (ContinuousIntervalComboBox.Items[i] is ContinuousIntervalItem item)
                    {
                        int diff = Math.Abs(item.Seconds - currentInterval);
                        if (diff < closestDiff)
                        {
                            closestDiff = diff;
                            closestIndex = i;
                        }
                    }
                }
                ContinuousIntervalComboBox.SelectedIndex = closestIndex;
            }
        }
    }

    /// <summary>
    ///     Fills the <see cref="StartDate"/> and <see cref="StartTime"/> with the current
    ///     start date/time value of <paramref name="schedule"/>.
    /// </summary>
    /// <param name="schedule"></param>
    private void InitStartTime(Schedule schedule)
    {
        StartDate.BlackoutDates.Clear();
        StartDate.SelectedDate = schedule.StartBoundary.Date;
        // The cut-off is the earlier of the stored start date and now. A past stored start stays
        // selectable, while days before it are blocked. A future start blocks only days before
        // today. The selected start date itself is therefore never inside the blacked-out range.
        DateTime maxStart = schedule.StartBoundary.Date;
        if (maxStart > DateTime.Now)
        {
            maxStart = DateTime.Now;
        }

        StartDate.BlackoutDates.Add(new CalendarDateRange(DateTime.MinValue, maxStart.AddDays(-1)));
        StartTime.Init(schedule.StartBoundary);
    }

    /// <summary>
    ///     Initializes the end-bounds controls using the end boundary from <paramref name="schedule"/>.
    /// </summary>
    private void InitEndTime(Schedule schedule)
    {
        if (schedule.EndBoundary != null)
        {
            // Checking the box raises EnableEndDate_Checked, which sets the end to start + 24 h.
            // The two lines after it must follow so that the stored end overwrites that default.
            EnableEndDateCheckBox.IsChecked = true;
            EndDate.SelectedDate = schedule.EndBoundary.Value.Date;
            EndTime.Init(schedule.EndBoundary.Value);
        }
        else
        {
            EnableEndDateCheckBox.IsChecked = false;
            EndDate.SelectedDate = null;
            // Only a preset for the time picker. While the box is unchecked, GetEndTime ignores
            // it, and checking the box replaces it with start + 24 h.
            EndTime.Init(DateTime.Now.Date.AddHours(18)); // 6 PM
        }

        UpdateEndDateBlackoutDates();
        UpdateEndDateControlsEnabled();
    }

    /// <summary>
    ///     Initializes the weekly calendar control.
    /// </summary>
    private void InitWeekly()
    {
        WeeklyControl.Init();
    }

    /// <summary>
    ///     Gets the scheduled start time.
    /// </summary>
    public DateTime GetStartTime()
    {
        // A missing date falls back to today, and a missing time falls back to midnight. For
        // example, a selected day with 14:30 gives that day at 14:30.
        return StartDate.SelectedDate != null
            ? StartDate.SelectedDate.Value + StartTime.SelectedTime.GetValueOrDefault()
            : DateTime.Now.Date + StartTime.SelectedTime.GetValueOrDefault();
    }

    /// <summary>
    ///     Gets the scheduled end time, or <see langword="null"/> if no end date is scheduled.
    /// </summary>
    public DateTime? GetEndTime()
    {
        // Null unless the box is checked and a date is picked. A missing time counts as midnight
        // of the end date.
        return EnableEndDateCheckBox.IsChecked != true || EndDate.SelectedDate == null
            ? null
            : EndDate.SelectedDate.Value + EndTime.SelectedTime.GetValueOrDefault();
    }

    /// <summary>
    ///     Updates enabled state of the end-related controls.
    /// </summary>
    private void UpdateEndDateControlsEnabled()
    {
        bool isChecked = EnableEndDateCheckBox.IsChecked == true;
        // The panel is hidden and its pickers disabled together, so a hidden end cannot be edited.
        EndDateSchedulePanel.Visibility = isChecked ? Visibility.Visible : Visibility.Collapsed;
        EndDate.IsEnabled = isChecked;
        EndTime.IsEnabled = isChecked;
    }

    /// <summary>
    ///     Sets blackout dates for the end date control based on the start date.
    /// </summary>
    private void UpdateEndDateBlackoutDates()
    {
        // Cleared first because this runs on every start-date change, and ranges would otherwise
        // accumulate. End dates before the start date, or before today if no start is picked, are
        // blocked.
        EndDate.BlackoutDates.Clear();
        DateTime minEnd = StartDate.SelectedDate ?? DateTime.Now.Date;
        // A selected end date that would fall inside the blocked range is moved to the first allowed day.
        if (EndDate.SelectedDate < minEnd)
        {
            EndDate.SelectedDate = minEnd;
        }
        EndDate.BlackoutDates.Add(new CalendarDateRange(DateTime.MinValue, minEnd.AddDays(-1)));
    }

    /// <summary>
    ///     Validates end-bound against the start-bound.
    /// </summary>
    /// <returns>True if the end date is valid or end date is unset; otherwise false.</returns>
    private bool ValidateEndDate()
    {
        if (EnableEndDateCheckBox.IsChecked != true)
        {
            return true;
        }
        // An enabled end with no date yet counts as valid. GetEndTime would return null for it, so
        // the schedule is stored without an end.
        if (EndDate.SelectedDate == null)
        {
            // Let user pick date; treat as valid until chosen
            return true;
        }

        DateTime? start = GetStartTime();
        DateTime? end = GetEndTime();

        if (start == null || end == null)
        {
            return false;
        }

        // Strictly later: an end equal to the start is invalid.
        return end > start;
    }

    /// <summary>
    ///     Raises the ScheduleChanged event unless the controls are being updated.
    /// </summary>
    private void RaiseScheduleChanged()
    {
        if (_updating)
            return;
        ScheduleChanged?.Invoke(this, EventArgs.Empty);
    }

    #region Event Handlers

    /// <summary>
    ///     Updates when any of the scheduling radio buttons are clicked.
    /// </summary>
    private void Scheduling_CheckBoxChanged(object sender, RoutedEventArgs e)
    {
        UpdateSchedulingControls();
    }

    private void StartDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
    {
        // The end-date blackout is refreshed before validating, so it always tracks the current
        // start date.
        UpdateEndDateBlackoutDates();
        // Only the hourly pattern shows the end date, so only there do start and end values affect
        // validity.
        if (ScheduleRecurrencePattern == Schedule.RecurrencePattern.Hourly)
        {
            ValidationChanged?.Invoke(this, ValidateEndDate());
        }
        RaiseScheduleChanged();
    }

    private void StartTime_SelectionChanged(object sender, RoutedEventArgs e)
    {
        if (ScheduleRecurrencePattern == Schedule.RecurrencePattern.Hourly)
        {
            ValidationChanged?.Invoke(this, ValidateEndDate());
        }
        RaiseScheduleChanged();
    }

    private void EndDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
    {
        if (ScheduleRecurrencePattern == Schedule.RecurrencePattern.Hourly)
        {
            ValidationChanged?.Invoke(this, ValidateEndDate());
        }
        RaiseScheduleChanged();
    }

    private void EndTime_SelectionChanged(object sender, RoutedEventArgs e)
    {
        if (ScheduleRecurrencePattern == Schedule.RecurrencePattern.Hourly)
        {
            ValidationChanged?.Invoke(this, ValidateEndDate());
        }
        RaiseScheduleChanged();
    }

    private void EnableEndDate_Checked(object sender, RoutedEventArgs e)
    {
        DateTime start = GetStartTime();
        // For example, a start of 22:00 gives an end of 22:00 on the next day. The date and time
        // pickers are set separately from the same value.
        DateTime defaultEnd = start.AddHours(24);
        EndDate.SelectedDate = defaultEnd.Date;
        EndTime.Init(defaultEnd);
        UpdateEndDateControlsEnabled();
        if (ScheduleRecurrencePattern == Schedule.RecurrencePattern.Hourly)
        {
            ValidationChanged?.Invoke(this, ValidateEndDate());
        }
        RaiseScheduleChanged();
    }

    private void EnableEndDate_Unchecked(object sender, RoutedEventArgs e)
    {
        // Clearing the date makes GetEndTime return null. The end time picker keeps its last
        // value.
        EndDate.SelectedDate = null;
        UpdateEndDateControlsEnabled();
        if (ScheduleRecurrencePattern == Schedule.RecurrencePattern.Hourly)
        {
            ValidationChanged?.Invoke(this, ValidateEndDate());
        }
        RaiseScheduleChanged();
    }

    private void RecurComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        RaiseScheduleChanged();
    }

    private void WeeklyControl_SelectionChanged(object sender, RoutedEventArgs e)
    {
        if (ScheduleRecurrencePattern == Schedule.RecurrencePattern.Weekly)
        {
            ValidationChanged?.Invoke(this, WeeklyControl.AtLeastOneDayScheduled);
        }
        RaiseScheduleChanged();
    }

    private void ContinuousInterval_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        RaiseScheduleChanged();
    }
    #endregion Event Handlers
}
