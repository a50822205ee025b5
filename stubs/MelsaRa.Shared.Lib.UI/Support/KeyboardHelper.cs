// Stand-in for the maker's UI library: keyboard state.
using MelsaRa.Shared.Lib.Native;

namespace MelsaRa.Shared.Lib.UI.Support;

public static class KeyboardHelper
{
    public static bool IsShiftKeyPressed => NativeMethods.IsShiftKeyPressed;
}
