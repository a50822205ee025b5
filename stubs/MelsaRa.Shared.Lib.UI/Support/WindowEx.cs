// Stand-in for the maker's UI library: window helpers.
using System.Windows;

namespace MelsaRa.Shared.Lib.UI.Support;

public static class WindowEx
{
    /// <summary>Centres the window on the program's main window, or on the screen when there is none.</summary>
    public static void CenterWindow(this Window window)
    {
        Window? owner = Application.Current?.MainWindow;
        if (owner != null && owner != window && owner.IsVisible)
        {
            window.Owner = owner;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }
        else
        {
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }
    }
}
