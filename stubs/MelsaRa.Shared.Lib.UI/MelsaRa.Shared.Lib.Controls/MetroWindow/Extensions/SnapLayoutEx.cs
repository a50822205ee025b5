// Stand-in for the maker's UI library (MetroWindow extensions): a window drawing its own
// caption buttons tells Windows where its maximize button is, so Windows 11 shows the snap
// layouts over it.
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace MelsaRa.Shared.Lib.Controls.MetroWindow.Extensions;

public static class SnapLayoutEx
{
    private const int WM_NCHITTEST = 0x0084;
    private const int HTMAXBUTTON = 9;

    public static void InitSnapLayout(Window window)
    {
        HwndSource.FromHwnd(new WindowInteropHelper(window).Handle)?.AddHook((IntPtr hwnd, int msg, IntPtr w, IntPtr l, ref bool handled) =>
        {
            if (msg == WM_NCHITTEST && window.Template?.FindName("PART_MaximizeButton", window) is FrameworkElement button && button.IsVisible)
            {
                var screen = new Point((short)(l.ToInt64() & 0xffff), (short)((l.ToInt64() >> 16) & 0xffff));
                Point local = button.PointFromScreen(screen);
                if (VisualTreeHelper.HitTest(button, local) != null)
                {
                    handled = true;
                    return HTMAXBUTTON;
                }
            }
            return IntPtr.Zero;
        });
    }
}
