// Stand-in for the maker's base library: the few user settings a program needs before its own settings are loaded.
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace MelsaRa.Shared.Lib.Base.Settings;

public class BasicUserSettings : SettingsBase
{
    public string Language { get; private set; } = string.Empty;

    public string LanguageCulture => ConvertLangCodeToCulture(Language);

    public string WindowPosition { get; private set; } = string.Empty;

    /// <summary>Reads Language and WindowPosition from the user settings file; a missing or broken file leaves them empty.</summary>
    public void Init(string filename)
    {
        try
        {
            if (!File.Exists(filename))
            {
                return;
            }
            XElement root = XDocument.Load(filename).Root;
            Language = root?.Element(nameof(Language))?.Value ?? string.Empty;
            WindowPosition = root?.Element(nameof(WindowPosition))?.Value ?? string.Empty;
        }
        catch (Exception exc) when (exc is IOException or UnauthorizedAccessException or XmlException)
        {
            Logging.Internals.Log?.Error($"User settings could not be read: {filename}", exc);
        }
    }
}
