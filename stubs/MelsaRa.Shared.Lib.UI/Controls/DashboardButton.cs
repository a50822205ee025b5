// Stand-in for the maker's UI library: a dashboard tile that raises AddClick and can be marked not available.
using System.Windows;
using System.Windows.Controls;

namespace MelsaRa.Shared.Lib.UI.Controls;

public class DashboardButton : UserControl
{
    public static readonly RoutedEvent AddClickEvent =
        EventManager.RegisterRoutedEvent(nameof(AddClick), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DashboardButton));

    public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(nameof(Title), typeof(string), typeof(DashboardButton));
    public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(DashboardButton));

    private readonly Button _button = new() { MinWidth = 200, MinHeight = 64, Margin = new Thickness(4), Padding = new Thickness(8, 4, 8, 4) };

    public DashboardButton()
    {
        var title = new TextBlock { FontWeight = FontWeights.SemiBold, TextWrapping = TextWrapping.Wrap };
        var text = new TextBlock { TextWrapping = TextWrapping.Wrap, MaxWidth = 260 };
        title.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding(nameof(Title)) { Source = this });
        text.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding(nameof(Text)) { Source = this });
        _button.Content = new StackPanel { Children = { title, text } };
        Content = _button;
        _button.Click += (s, e) => RaiseEvent(new RoutedEventArgs(AddClickEvent, this));
    }

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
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
