// Stand-in for the maker's base library: opens a web address in the default browser.
using System.Diagnostics;

namespace MelsaRa.Shared.Lib.Base.Support;

public static class Browser
{
    public static void OpenBrowser(string uri)
    {
        try
        {
            Process.Start(new ProcessStartInfo(uri) { UseShellExecute = true });
        }
        catch (System.ComponentModel.Win32Exception e)
        {
            Logging.Internals.Log?.Error($"Could not open {uri}", e);
        }
    }
}
