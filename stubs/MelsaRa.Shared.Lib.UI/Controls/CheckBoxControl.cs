// Stand-in for the maker's UI library: a check box whose changes are raised as CheckBoxChanged.
using System.Windows;
using System.Windows.Controls;

namespace MelsaRa.Shared.Lib.UI.Controls;

public class CheckBoxControl : UserControl
{
    public static readonly RoutedEvent CheckBoxChangedEvent =
        EventManager.RegisterRoutedEvent(nameof(CheckBoxChanged), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CheckBoxControl));

    private readonly CheckBox _checkBox = new();

    public CheckBoxControl()
    {
        Content = _checkBox;
        _checkBox.Checked += (s, e) => RaiseEvent(new RoutedEventArgs(CheckBoxChangedEvent, this));
        _checkBox.Unchecked += (s, e) => RaiseEvent(new RoutedEventArgs(CheckBoxChangedEvent, this));
    }

    public string Text
    {
        get => _checkBox.Content as string;
        set => _checkBox.Content = value;
    }

    public event RoutedEventHandler CheckBoxChanged
    {
        add => AddHandler(CheckBoxChangedEvent, value);
        remove => RemoveHandler(CheckBoxChangedEvent, value);
    }

    public bool? IsChecked
    {
        get => _checkBox.IsChecked;
        set => _checkBox.IsChecked = value;
    }
}
