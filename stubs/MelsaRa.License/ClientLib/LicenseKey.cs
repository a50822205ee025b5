// Stand-in for the maker's licence client: licence keys are checked by the maker's licence
// service, which can't be had here, so no key is ever accepted.
namespace MelsaRa.License.ClientLib;

public static class LicenseKey
{
    /// <summary>Whether the key is a valid licence of the product: never, here.</summary>
    public static bool IsValid(string product, string key)
    {
        return false;
    }
}
