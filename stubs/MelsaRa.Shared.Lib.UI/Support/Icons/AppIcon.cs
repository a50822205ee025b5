// Stand-in for the maker's UI library: a program's icon (pack or file path) as a WPF image.
using System.Windows.Media;

namespace MelsaRa.Shared.Lib.UI.Support.Icons;

public static class AppIcon
{
    public static ImageSource GetIcon(string path) => ImageConvert.PathToBitmapFrame(path);
}
