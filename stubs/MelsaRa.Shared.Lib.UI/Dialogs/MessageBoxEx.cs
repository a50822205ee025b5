// Stand-in for the maker's UI library: a message box owned by the program's active window.
using System.Linq;
using System.Windows;

namespace MelsaRa.Shared.Lib.UI.Dialogs;

public static class MessageBoxEx
{
    /// <summary>Shows the box; with ownedByActiveWindow it is centred on the active window of the program.</summary>
    public static MessageBoxResult Show(string text, string caption = "", MessageBoxButton buttons = MessageBoxButton.OK,
        MessageBoxImage icon = MessageBoxImage.None, bool ownedByActiveWindow = true)
    {
        Window? owner = ownedByActiveWindow
            ? Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive && w.IsVisible)
            : null;
        return owner != null
            ? MessageBox.Show(owner, text, caption, buttons, icon)
            : MessageBox.Show(text, caption, buttons, icon);
    }
}
