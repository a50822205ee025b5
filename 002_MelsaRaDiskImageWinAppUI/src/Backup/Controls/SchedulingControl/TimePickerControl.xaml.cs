using System.Windows;
using System.Windows.Controls;

namespace MelsaRa.DiskImage.WinApp.UI.Backup.Controls.SchedulingControl;

/// <summary>
/// A time of day as hour and minute; SelectionChanged bubbles when the user picks another time.
/// </summary>
public partial class TimePickerControl : UserControl
{
    public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent("SelectionChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TimePickerControl));

    public event RoutedEventHandler SelectionChanged
    {
        add { AddHandler(SelectionChangedEvent, value); }
        remove { RemoveHandler(SelectionChangedEvent, value); }
    }

    private bool _updating;

    public TimePickerControl()
    {
        InitializeComponent();
        for (int i = 0; i < 60; i++)
        {
            if (i < 24)
                HourComboBox.Items.Add(i.ToString("00"));
            MinuteComboBox.Items.Add(i.ToString("00"));
        }
    }

    /// <summary>
    /// Null until a time is set; the date part of Init's value is ignored.
    /// </summary>
    public TimeSpan? SelectedTime =>
        HourComboBox.SelectedIndex < 0 ? null : new TimeSpan(HourComboBox.SelectedIndex, Math.Max(MinuteComboBox.SelectedIndex, 0), 0);

    public void Init(DateTime time)
    {
        _updating = true;
        HourComboBox.SelectedIndex = time.Hour;
        MinuteComboBox.SelectedIndex = time.Minute;
        _updating = false;
    }

    private void Time_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        e.Handled = true;
        if (!_updating)
            RaiseEvent(new RoutedEventArgs(SelectionChangedEvent));
    }
}
