// Stand-in for the maker's UI library: shows the wait cursor until disposed.
using System.Windows.Input;

namespace MelsaRa.Shared.Lib.UI.Support;

public sealed class WaitCursor : IDisposable
{
    private readonly Cursor? _previous;

    public WaitCursor()
    {
        _previous = Mouse.OverrideCursor;
        Mouse.OverrideCursor = Cursors.Wait;
    }

    public void Dispose()
    {
        Mouse.OverrideCursor = _previous;
    }
}
