// Stand-in for the maker's UI library: text put on the clipboard.
using System.Windows;

namespace MelsaRa.Shared.Lib.UI.Support;

public static class ClipboardEx
{
    public static void CopyTo(string text)
    {
        Clipboard.SetText(text);
    }
}
