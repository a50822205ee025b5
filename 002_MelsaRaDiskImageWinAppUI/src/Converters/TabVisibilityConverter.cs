using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace MelsaRa.DiskImage.WinApp.UI.Converters;

/// <summary>
/// A stage tab's header shows only while the tab is selected, so a screen's tabs act as pages.
/// </summary>
public class TabVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
        value is true ? Visibility.Visible : Visibility.Collapsed;

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
