// Stand-in for the maker's base library: the base of all settings classes (language codes, view modes).
using System.Globalization;

namespace MelsaRa.Shared.Lib.Base.Settings;

public abstract class SettingsBase
{
    public enum AppViewModeEnum
    {
        DarkColor,
        LightColor,
    }

    /// <summary>"de" gives "de-DE"; a full culture name is kept; empty or unknown codes give "".</summary>
    public static string ConvertLangCodeToCulture(string? langCode)
    {
        if (string.IsNullOrWhiteSpace(langCode))
        {
            return string.Empty;
        }
        try
        {
            var culture = CultureInfo.GetCultureInfo(langCode.Trim());
            return culture.IsNeutralCulture ? CultureInfo.CreateSpecificCulture(culture.Name).Name : culture.Name;
        }
        catch (CultureNotFoundException)
        {
            return string.Empty;
        }
    }
}
