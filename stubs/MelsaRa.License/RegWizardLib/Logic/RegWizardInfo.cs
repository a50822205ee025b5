// Stand-in for the maker's registration wizard: what the wizard shows and calls back.
using MelsaRa.License.ClientLib;

namespace MelsaRa.License.RegWizardLib.Logic;

public class RegWizardInfo
{
    public RegWizardInfo(ClientLicense license)
    {
    }

    public Action? BuyNowCallback { get; set; }

    public Action? OpenHomePageCallback { get; set; }

    public string? ProductIcon { get; set; }

    public string? ProductName { get; set; }

    public string? ProductVersion { get; set; }
}
