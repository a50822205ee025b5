// Stand-in for the maker's UI library (MetroWindow extensions): the first instance's window
// comes to the front when a second instance starts (see SingleInstance).
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using MelsaRa.Shared.Lib.Base.Support;

namespace MelsaRa.Shared.Lib.Controls.MetroWindow.Extensions;

public static class SingleInstanceEx
{
    [DllImport("user32", CharSet = CharSet.Unicode)]
    private static extern int RegisterWindowMessage(string message);

    public static void InitSingleInstance(Window window)
    {
        if (SingleInstance.ActivationMessage == null)
        {
            return;
        }
        int message = RegisterWindowMessage(SingleInstance.ActivationMessage);
        HwndSource.FromHwnd(new WindowInteropHelper(window).Handle)?.AddHook((IntPtr hwnd, int msg, IntPtr w, IntPtr l, ref bool handled) =>
        {
            if (msg == message)
            {
                if (window.WindowState == WindowState.Minimized)
                {
                    window.WindowState = WindowState.Normal;
                }
                window.Activate();
                handled = true;
            }
            return IntPtr.Zero;
        });
    }
}
