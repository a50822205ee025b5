// Stand-in for the maker's licence library: the result of the last update check, kept in the settings file.
using System.Xml.Serialization;

namespace MelsaRa.License.SharedLib.Data;

public class UpdateCheck
{
    public DateTime? LastCheck { get; set; }

    /// <summary>The newest version the update server named; empty while none was found.</summary>
    public string NewVersion { get; set; } = string.Empty;

    [XmlIgnore]
    public Version? NewVersionAvailable => Version.TryParse(NewVersion, out Version? v) ? v : null;

    [XmlIgnore]
    public bool IsUpdateAvailable => NewVersionAvailable != null;

    public bool IsProductCurrent(Version productVersion) => NewVersionAvailable == null || productVersion >= NewVersionAvailable;
}
