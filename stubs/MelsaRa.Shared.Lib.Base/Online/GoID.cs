// Stand-in for the maker's base library: opens the maker's web pages through numbered redirect IDs.
using System.Diagnostics;

namespace MelsaRa.Shared.Lib.Base.Online;

public static class GoID
{
    public enum Page
    {
        HomePage = 0,
        BuyNow = 1,
        LiveUpdateMoreInfo = 2,
    }

    private static int baseId;

    public static string BaseUri { get; set; } = "https://www.diskvendor.example/go/";

    public static void SetBaseID(int id) => baseId = id;

    public static string GetUri(Page page) => $"{BaseUri}{baseId + (int)page}";

    public static void Open(Page page) => OpenUri(GetUri(page));

    public static void OpenLiveUpdateMoreInfoID(Version newVersion) => OpenUri($"{GetUri(Page.LiveUpdateMoreInfo)}?v={newVersion}");

    private static void OpenUri(string uri)
    {
        try
        {
            Process.Start(new ProcessStartInfo(uri) { UseShellExecute = true });
        }
        catch (Exception exc) when (exc is System.ComponentModel.Win32Exception or InvalidOperationException)
        {
            Logging.Internals.Log?.Warning($"Could not open {uri}", exc);
        }
    }
}
