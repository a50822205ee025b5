// Stand-in for the maker's base library: opens the maker's web pages through numbered links of its link service.
using MelsaRa.Shared.Lib.Base.Config;
using MelsaRa.Shared.Lib.Base.Support;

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

    public static void SetBaseID(int id) => baseId = id;

    public static void Open(Page page) => Browser.OpenBrowser(GetUri(page));

    public static void OpenLiveUpdateMoreInfoID(Version newVersion) => Browser.OpenBrowser($"{GetUri(Page.LiveUpdateMoreInfo)}&v={newVersion}");

    private static string GetUri(Page page) => Product.GetURI(baseId + (int)page);
}
