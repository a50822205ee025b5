// Stand-in for the maker's licence library: the states a licence can be in.
namespace MelsaRa.License.SharedLib;

public static class DraroRio
{
    public enum LicenseValidityEnum
    {
        NoLicense,
    }
}
