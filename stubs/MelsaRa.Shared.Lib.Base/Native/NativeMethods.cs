// Stand-in for the maker's base library: native helpers.
using System.Runtime.InteropServices;

namespace MelsaRa.Shared.Lib.Native;

public static class NativeMethods
{
    private const int VK_SHIFT = 0x10;

    [DllImport("user32.dll")]
    private static extern short GetKeyState(int nVirtKey);

    public static bool IsShiftKeyPressed => (GetKeyState(VK_SHIFT) & 0x8000) != 0;
}
