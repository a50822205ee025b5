// Stand-in for the maker's base library: what every settings file of the programs shares.
using System.Globalization;

namespace MelsaRa.Shared.Lib.Base.Settings;

public abstract class SettingsBase
{
    /// <summary>Colour scheme of the windows.</summary>
    public enum AppViewModeEnum
    {
        DarkColor,
        WhiteColor,
        LessAero,
    }

    /// <summary>The specific culture of a language code ("de" gives "de-DE"); empty when unknown.</summary>
    public static string ConvertLangCodeToCulture(string langCode)
    {
        if (string.IsNullOrWhiteSpace(langCode))
        {
            return string.Empty;
        }
        try
        {
            return CultureInfo.CreateSpecificCulture(langCode.Trim()).Name;
        }
        catch (CultureNotFoundException)
        {
            return string.Empty;
        }
    }
}
