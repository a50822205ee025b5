// Stand-in for the maker's UI library: the sizes of shell icons.
namespace MelsaRa.Shared.Lib.UI.Support.Icons;

public static class IconReader
{
    public enum IconSize
    {
        Small = 1,
    }
}
