// Stand-in for the maker's UI library: keyboard state.
using System.Windows.Input;

namespace MelsaRa.Shared.Lib.UI.Support;

public static class KeyboardHelper
{
    public static bool IsShiftKeyPressed => Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
}
