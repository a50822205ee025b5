/*
 * Lets the user pick months, days of the month, week positions and weekdays, each as a combo box
 * filled with check boxes whose first item is a select-all box. Init fills all four boxes from
 * integer lists via DateListConverter, and the four properties read the current check states back
 * into lists. Each check box's Checked and Unchecked events go to ComboChanged, which spreads a
 * select-all change and then has UpdateComboBox recompute the select-all state and the summary
 * text. A radio button chooses between the day list and the week grid.
 */
using MelsaRa.DiskImage.Resources.Properties;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;


namespace MelsaRa.DiskImage.WinApp.UI.Backup.Controls;

public partial class MonthsControl : UserControl
{
    #region Fields (1) 

    /// <summary>
    /// Shared re-entrancy guard for all four combo boxes. Setting IsChecked inside ComboChanged
    /// raises Checked or Unchecked again, and this flag makes those nested calls return at once
    /// instead of recursing.
    /// </summary>
    private bool MonthChangedUpdating = false;

    #endregion Fields 

    #region Properties (4) 

    /// <summary>
    /// Each of the four properties reads the live check boxes of its combo box on every access, so
    /// it reflects the user's current edits, not the lists passed to Init.
    /// </summary>
    public List<int> DaysOfMonth
    {
        get
        {
            return DateListConverter.GetDaysOfMonth(DaysComboBox);
        }
    }

    public List<int> MonthsOfYear
    {
        get
        {
            return DateListConverter.GetMonthsOfYear(MonthsComboBox);
        }
    }

    public List<int> WhichWeeks
    {
        get
        {
            return DateListConverter.GetWeeks(OnEveryComboBox);
        }
    }

    public List<int> WhichWeekDays
    {
        get
        {
            return DateListConverter.GetWeekDays(OnWeekDayComboBox);
        }
    }

    #endregion Properties 

    #region Constructors (1) 

    public MonthsControl()
    {
        InitializeComponent();
    }

    #endregion Constructors 

    #region Methods (14) 

    // Public Methods (1) 

    public void Init(List<int> months, List<int> days, List<int> everyWeek, List<int> weekDays)
    {
        // The boxes are filled first; UpdateDaysGroup comes last so the enabled state matches the
        // radio buttons after loading.
        InitMonths(months);
        InitDays(days);
        InitEvery(everyWeek);
        InitWeekDay(weekDays);
        UpdateDaysGroup();
    }

    // Private Methods (13) 

    private void InitMonths(List<int> months)
    {
        MonthsComboBox.Items.Clear();

        DateListConverter converter = new DateListConverter(months, DateListConverter.DateListEnum.Months);
        MonthsComboBox.Items.Add(NewCheckBox(MonthChanged, DateListConverter.SelectAll, converter.AllSelected));
        foreach (int i in DateListConverter.MonthsIndex)
        {
            MonthsComboBox.Items.Add(NewCheckBox(MonthChanged, converter.GetMonthText(i), converter.IsMonthSelected(i)));
        }

        UpdateComboBox(MonthsComboBox);
    }

    private void InitDays(List<int> days)
    {
        DaysComboBox.Items.Clear();

        DateListConverter converter = new DateListConverter(days, DateListConverter.DateListEnum.Days);
        DaysComboBox.Items.Add(NewCheckBox(DayChanged, DateListConverter.SelectAll, converter.AllSelected));
        foreach (int i in DateListConverter.DaysIndex)
        {
            DaysComboBox.Items.Add(NewCheckBox(DayChanged, converter.GetDayText(i), converter.IsDaySelected(i)));
        }
        // After the DaysIndex items, one more entry for LastDayIndex is appended at the end of the
        // list.
        DaysComboBox.Items.Add(NewCheckBox(DayChanged, converter.GetDayText(DateListConverter.LastDayIndex), converter.IsDaySelected(DateListConverter.LastDayIndex)));
        UpdateComboBox(DaysComboBox);
    }

    private void InitEvery(List<int> everyWeek)
    {
        OnEveryComboBox.Items.Clear();

        DateListConverter converter = new DateListConverter(everyWeek, DateListConverter.DateListEnum.EveryWeek);
        OnEveryComboBox.Items.Add(NewCheckBox(OnEveryChanged, DateListConverter.SelectAll, converter.AllSelected));
        foreach (int i in DateListConverter.EveryWeekIndex)
        {
            OnEveryComboBox.Items.Add(NewCheckBox(OnEveryChanged, converter.GetEveryWeekText(i), converter.IsEveryWeekSelected(i)));
        }
        OnEveryComboBox.Items.Add(NewCheckBox(OnEveryChanged, converter.GetEveryWeekText(DateListConverter.LastWeekIndex), converter.IsEveryWeekSelected(DateListConverter.LastWeekIndex)));
        UpdateComboBox(OnEveryComboBox);
    }

    private void InitWeekDay(List<int> weekDays)
    {
        OnWeekDayComboBox.Items.Clear();

        DateListConverter converter = new DateListConverter(weekDays, DateListConverter.DateListEnum.WeekDays);
        OnWeekDayComboBox.Items.Add(NewCheckBox(OnWeekDayChanged, DateListConverter.SelectAll, converter.AllSelected));

        foreach (int i in DateListConverter.WeekDaysIndex)
        {
            OnWeekDayComboBox.Items.Add(NewCheckBox(OnWeekDayChanged, converter.GetWeekDayText(i), converter.IsWeekDaySelected(i)));
        }

        UpdateComboBox(OnWeekDayComboBox);
    }


    /// <summary>
    /// The same text becomes both Tag and Content; ComboChanged tests the Tag to detect the
    /// select-all box.
    /// </summary>
    private CheckBox NewCheckBox(RoutedEventHandler routedEventHandler, string day, bool isChecked)
    {
        CheckBox checkBox = new CheckBox
        {
            Tag = day,
            Content = day
        };
        checkBox.Checked += routedEventHandler;
        checkBox.Unchecked += routedEventHandler;
        // The handlers are attached before IsChecked is set, so a box created checked already runs
        // ComboChanged and UpdateComboBox on the partly filled list; the final UpdateComboBox in
        // each Init method settles the state.
        checkBox.IsChecked = isChecked;
        // FindResource throws if no resource with this key is reachable from the control.
        checkBox.Style = (Style)FindResource("NewCheckBoxStyleCircleSmall");
        return checkBox;
    }

    private void OnWeekDayChanged(object sender, RoutedEventArgs e)
    {
        var checkBox = (CheckBox)sender;
        ComboChanged(OnWeekDayComboBox, checkBox);
    }

    private void OnEveryChanged(object sender, RoutedEventArgs e)
    {
        var checkBox = (CheckBox)sender;
        ComboChanged(OnEveryComboBox, checkBox);
    }

    private void DayChanged(object sender, RoutedEventArgs e)
    {
        var checkBox = (CheckBox)sender;
        ComboChanged(DaysComboBox, checkBox);
    }

    private void MonthChanged(object sender, RoutedEventArgs e)
    {
        var checkBox = (CheckBox)sender;
        ComboChanged(MonthsComboBox, checkBox);
    }

    private void ComboChanged(ComboBox comboBox, CheckBox checkBox)
    {
        if (MonthChangedUpdating)
            return;

        MonthChangedUpdating = true;

        if (checkBox.Tag is string value)
        {
            // A select-all change is copied to every other item. Otherwise, unchecking a single
            // item clears the select-all box, and checking one leaves it for UpdateComboBox to
            // decide.
            if (value == Scheduling.SelectAll)
            {
                // Starts at 1 because item 0 is the select-all box itself.
                for (int i = 1; i < comboBox.Items.Count; i++)
                    ((CheckBox)comboBox.Items[i]).IsChecked = checkBox.IsChecked;
            }
            else if (checkBox.IsChecked == false)
            {
                ((CheckBox)comboBox.Items[0]).IsChecked = false;
            }

            UpdateComboBox(comboBox);
        }

        MonthChangedUpdating = false;
    }

    private void UpdateComboBox(ComboBox comboBox)
    {
        if (comboBox.Items.Count == 0)
            return;

        // Tri-state result: true or false when all items agree, null when they differ. For items
        // true, true, false, the first item sets true, the third differs, so the result is null
        // and select-all shows as indeterminate. With only the select-all box present, it stays
        // null.
        bool? allChecked = null;
        for (int i = 1; i < comboBox.Items.Count; i++)
        {
            if (allChecked == null)
            {
                allChecked = ((CheckBox)comboBox.Items[i]).IsChecked;
                continue;
            }

            if (((CheckBox)comboBox.Items[i]).IsChecked != allChecked)
            {
                allChecked = null;
                break;
            }
        }

        ((CheckBox)comboBox.Items[0]).IsChecked = allChecked;

        // Checked items are joined with ", ", and the trailing separator is trimmed, so "A, B, "
        // becomes "A, B". With nothing checked, a prompt text is shown instead.
        string text = string.Empty;
        for (int i = 1; i < comboBox.Items.Count; i++)
        {
            if (((CheckBox)comboBox.Items[i]).IsChecked == true)
            {
                text += ((CheckBox)comboBox.Items[i]).Content + ", ";
            }
        }

        comboBox.Text = string.IsNullOrEmpty(text) ? Scheduling.PleaseSelectItems : text.TrimEnd(' ', ',');
    }

    private void DaysGroup_Changed(object sender, RoutedEventArgs e)
    {
        UpdateDaysGroup();
    }

    private void UpdateDaysGroup()
    {
        // A null radio state counts as unchecked, so exactly one of the day list and the week grid
        // is enabled.
        DaysComboBox.IsEnabled = DaysRadioButton.IsChecked ?? false;
        EveryGrid.IsEnabled = !(DaysRadioButton.IsChecked ?? false);
    }

    #endregion Methods 
}
