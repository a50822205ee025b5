using System.Windows;
using System.Windows.Controls;

namespace MelsaRa.DiskImage.WinApp.UI.Controls;

/// <summary>
/// The text a list shows in its place while it has no items; its host switches the two.
/// </summary>
public class HintWhenEmpty : TextBlock
{
    public static readonly DependencyProperty HintProperty = DependencyProperty.Register(nameof(Hint), typeof(string), typeof(HintWhenEmpty),
        new PropertyMetadata(null, (d, e) => ((HintWhenEmpty)d).Text = (string)e.NewValue));

    public string Hint
    {
        get => (string)GetValue(HintProperty);
        set => SetValue(HintProperty, value);
    }

    public HintWhenEmpty()
    {
        Text = MelsaRa.DiskImage.Resources.Properties.Resources.HintWhenEmpty_NoItems;
        TextWrapping = TextWrapping.Wrap;
        HorizontalAlignment = HorizontalAlignment.Center;
        VerticalAlignment = VerticalAlignment.Center;
    }
}
