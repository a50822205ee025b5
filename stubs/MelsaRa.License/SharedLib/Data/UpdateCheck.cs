// Stand-in for the maker's licence library: the result of the last update check, kept in the settings file.
// The update server can't be reached, so no newer version is ever known.
namespace MelsaRa.License.SharedLib.Data;

public class UpdateCheck
{
    public Version? NewVersionAvailable => null;

    public bool IsUpdateAvailable => false;

    public bool IsProductCurrent(Version productVersion) => true;
}
