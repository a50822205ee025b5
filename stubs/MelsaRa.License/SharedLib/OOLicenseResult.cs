// Stand-in for the maker's licence library: what the licence server says about a key.
namespace MelsaRa.License.SharedLib;

public class OOLicenseResult
{
    public bool IsPerpetual { get; set; }

    public bool IsSubscription { get; set; }

    public bool IsTrial { get; set; }

    public DateTime LicenseEndTimeLocal { get; set; }

    public string SerialNoWithDashes { get; set; } = string.Empty;
}
