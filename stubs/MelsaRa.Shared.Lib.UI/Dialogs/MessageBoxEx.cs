// Stand-in for the maker's UI library: the program's message box, over the main window.
using System.Windows;

namespace MelsaRa.Shared.Lib.UI.Dialogs;

public static class MessageBoxEx
{
    /// <param name="defaultIsFirstButton">False makes No (or Cancel) the default answer.</param>
    public static MessageBoxResult Show(string text, string caption, MessageBoxButton buttons, MessageBoxImage icon, bool defaultIsFirstButton = true)
    {
        MessageBoxResult defaultResult = MessageBoxResult.None;
        if (!defaultIsFirstButton)
        {
            defaultResult = buttons is MessageBoxButton.YesNo or MessageBoxButton.YesNoCancel ? MessageBoxResult.No : MessageBoxResult.Cancel;
        }
        Window? owner = Application.Current?.MainWindow;
        return owner != null && owner.IsVisible
            ? MessageBox.Show(owner, text, caption, buttons, icon, defaultResult)
            : MessageBox.Show(text, caption, buttons, icon, defaultResult);
    }
}
