// Stand-in for the maker's base library: opens a web address in the default browser.
namespace MelsaRa.Shared.Lib.Base.Support;

public static class Browser
{
    public static void OpenBrowser(string uri) => ProcessManager.StartProcess(uri, null);
}
