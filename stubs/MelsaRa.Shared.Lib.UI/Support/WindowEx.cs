// Stand-in for the maker's UI library: window helpers.
using System.Windows;

namespace MelsaRa.Shared.Lib.UI.Support;

public static class WindowEx
{
    /// <summary>Opens the window centred on the program's main window, or on the screen.</summary>
    public static void CenterWindow(this Window window)
    {
        Window? main = Application.Current?.MainWindow;
        if (main != null && main != window && main.IsVisible)
        {
            window.Owner = main;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }
        else
        {
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }
    }
}
