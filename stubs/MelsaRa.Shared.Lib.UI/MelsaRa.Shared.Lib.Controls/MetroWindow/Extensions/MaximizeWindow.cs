// Stand-in for the maker's UI library (MetroWindow extensions): a maximized window without
// system frame keeps to the work area, so it does not cover the taskbar.
using System.Windows;

namespace MelsaRa.Shared.Lib.Controls.MetroWindow.Extensions;

public static class MaximizeWindow
{
    public static void InitMaximizeWindow(Window window)
    {
        window.StateChanged += (s, e) =>
        {
            if (window.WindowStyle == WindowStyle.None && window.WindowState == WindowState.Maximized)
            {
                window.MaxWidth = SystemParameters.WorkArea.Width;
                window.MaxHeight = SystemParameters.WorkArea.Height;
            }
        };
    }
}
