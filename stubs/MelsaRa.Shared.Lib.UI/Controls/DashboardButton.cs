// Stand-in for the maker's UI library: a dashboard tile that raises AddClick and can be marked not available.
using System.Windows;
using System.Windows.Controls;

namespace MelsaRa.Shared.Lib.UI.Controls;

public class DashboardButton : UserControl
{
    public static readonly RoutedEvent AddClickEvent =
        EventManager.RegisterRoutedEvent(nameof(AddClick), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DashboardButton));

    private readonly Button _button = new() { MinWidth = 160, MinHeight = 60, Margin = new Thickness(4) };

    public DashboardButton()
    {
        Content = _button;
        _button.Click += (s, e) => RaiseEvent(new RoutedEventArgs(AddClickEvent, this));
        // The tile shows its name until the host gives it content of its own.
        Loaded += (s, e) => _button.Content ??= Name;
    }

    public event RoutedEventHandler AddClick
    {
        add => AddHandler(AddClickEvent, value);
        remove => RemoveHandler(AddClickEvent, value);
    }

    /// <summary>False marks a function the licence does not include; the tile stays clickable so it can say so.</summary>
    public bool IsAvailable { get; private set; } = true;

    public void SetAvailability(bool available)
    {
        IsAvailable = available;
        _button.Opacity = available ? 1.0 : 0.5;
    }
}
