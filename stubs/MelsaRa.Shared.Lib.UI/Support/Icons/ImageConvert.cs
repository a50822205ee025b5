// Stand-in for the maker's UI library: images from pack or file paths.
using System.Windows.Media.Imaging;

namespace MelsaRa.Shared.Lib.UI.Support.Icons;

public static class ImageConvert
{
    public static BitmapFrame PathToBitmapFrame(string path) => BitmapFrame.Create(new Uri(path, UriKind.RelativeOrAbsolute));
}
