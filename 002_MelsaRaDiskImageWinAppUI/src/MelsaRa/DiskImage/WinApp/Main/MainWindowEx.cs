/*
 * Adds extension methods on a WPF Window that take its native handle and pass it to
 * WindowPlacement to apply a placement string or read one back.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using MelsaRa.Shared.Lib.UI.Support;

namespace MelsaRa.DiskImage.WinApp.Main;

/// <summary>
/// Extension methods for saving and restoring the placement of a window
/// </summary>
public static class MainWindowEx
{
    public static void SetPlacement(this Window window, string placementList, bool minimizeWindow)
    {
        // The handle is IntPtr.Zero until the window's native source exists, so placement calls
        // belong at or after SourceInitialized.
        IntPtr windowHandle = new WindowInteropHelper(window).Handle;
        WindowPlacement.SetPlacementList(windowHandle, placementList, minimizeWindow);
    }

    public static string GetPlacement(this Window window)
    {
        IntPtr windowHandle = new WindowInteropHelper(window).Handle;
        return WindowPlacement.GetPlacementList(windowHandle);
    }
}
