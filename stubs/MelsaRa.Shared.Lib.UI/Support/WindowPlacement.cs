// Stand-in for the maker's UI library: a window's placement (user32) kept as a text list.
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;

namespace MelsaRa.Shared.Lib.UI.Support;

public static class WindowPlacement
{
    private const int SW_SHOWNORMAL = 1;
    private const int SW_SHOWMINIMIZED = 2;

    [StructLayout(LayoutKind.Sequential)]
    private struct WINDOWPLACEMENT
    {
        public int length, flags, showCmd, minX, minY, maxX, maxY, left, top, right, bottom;
    }

    [DllImport("user32.dll", SetLastError = true)]
    private static extern bool SetWindowPlacement(IntPtr hWnd, ref WINDOWPLACEMENT lpwndpl);

    [DllImport("user32.dll", SetLastError = true)]
    private static extern bool GetWindowPlacement(IntPtr hWnd, ref WINDOWPLACEMENT lpwndpl);

    /// <summary>Restores a placement written by GetPlacementList; a minimized window is shown normal unless minimizeWindow.</summary>
    public static void SetPlacementList(IntPtr windowHandle, string placementList, bool minimizeWindow)
    {
        if (windowHandle == IntPtr.Zero || string.IsNullOrEmpty(placementList))
        {
            return;
        }
        int[] v;
        try
        {
            v = placementList.Split(',').Select(s => int.Parse(s, CultureInfo.InvariantCulture)).ToArray();
        }
        catch (FormatException)
        {
            return;
        }
        if (v.Length != 10)
        {
            return;
        }
        var wp = new WINDOWPLACEMENT
        {
            length = Marshal.SizeOf<WINDOWPLACEMENT>(),
            flags = 0,
            showCmd = v[1] == SW_SHOWMINIMIZED && !minimizeWindow ? SW_SHOWNORMAL : v[1],
            minX = v[2], minY = v[3], maxX = v[4], maxY = v[5],
            left = v[6], top = v[7], right = v[8], bottom = v[9]
        };
        SetWindowPlacement(windowHandle, ref wp);
    }

    /// <summary>The placement as "flags,showCmd,minX,minY,maxX,maxY,left,top,right,bottom"; empty when unknown.</summary>
    public static string GetPlacementList(IntPtr windowHandle)
    {
        var wp = new WINDOWPLACEMENT { length = Marshal.SizeOf<WINDOWPLACEMENT>() };
        if (windowHandle == IntPtr.Zero || !GetWindowPlacement(windowHandle, ref wp))
        {
            return string.Empty;
        }
        int[] v = { wp.flags, wp.showCmd, wp.minX, wp.minY, wp.maxX, wp.maxY, wp.left, wp.top, wp.right, wp.bottom };
        return string.Join(",", v.Select(i => i.ToString(CultureInfo.InvariantCulture)));
    }
}
