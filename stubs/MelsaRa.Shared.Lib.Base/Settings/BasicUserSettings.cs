// Stand-in for the maker's base library: the few user settings a program needs before its own
// settings are loaded (language and colour scheme), read from a program's user settings file.
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace MelsaRa.Shared.Lib.Base.Settings;

public class BasicUserSettings : SettingsBase
{
    public string Language { get; private set; } = string.Empty;

    public AppViewModeEnum AppViewMode { get; private set; }

    public string WindowPosition { get; private set; } = string.Empty;

    public string LanguageCulture => ConvertLangCodeToCulture(Language);

    /// <summary>The user settings file of a program, e.g. "DiskImage": %LOCALAPPDATA%\MelsaRa\OO DiskImage\OODiskImage.cfg.</summary>
    public string GetConfigFilename(string baseApplicationName)
    {
        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MelsaRa",
            "OO " + baseApplicationName, "OO" + baseApplicationName + ".cfg");
    }

    /// <summary>Reads the file; false when it is missing or no settings file.</summary>
    public bool Init(string filename)
    {
        if (!File.Exists(filename))
        {
            return false;
        }
        try
        {
            XElement root = XDocument.Load(filename).Root!;
            Language = (string?)root.Element("Language") ?? string.Empty;
            WindowPosition = (string?)root.Element("WindowPosition") ?? string.Empty;
            if (Enum.TryParse((string?)root.Element("AppViewMode"), out AppViewModeEnum mode))
            {
                AppViewMode = mode;
            }
            return true;
        }
        catch (XmlException)
        {
            return false;
        }
    }
}
