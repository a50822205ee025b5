// Stand-in for the maker's UI library: a hint line with an information, warning or error mark.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MelsaRa.Shared.Lib.UI.Controls;

public class InfoPanelControl : UserControl
{
    private readonly TextBlock _text = new() { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(4) };
    private InfoPanelStatus _status = InfoPanelStatus.Information;

    public InfoPanelControl()
    {
        Content = new Border { BorderThickness = new Thickness(1), Child = _text };
        Status = InfoPanelStatus.Information;
    }

    public string Text
    {
        get => _text.Text;
        set => _text.Text = value;
    }

    public InfoPanelStatus Status
    {
        get => _status;
        set
        {
            _status = value;
            ((Border)Content).BorderBrush = value switch
            {
                InfoPanelStatus.Error => Brushes.Red,
                InfoPanelStatus.Warning => Brushes.Orange,
                _ => Brushes.SteelBlue
            };
        }
    }
}
