// Stand-in for the maker's UI library: the user interface culture of the program.
using System.Globalization;

namespace MelsaRa.Shared.Lib.UI.Support;

public static class UICulture
{
    /// <summary>The language tag in use, e.g. "en" or "de-AT".</summary>
    public static string CurrentLangCode => CultureInfo.CurrentUICulture.Name;

    /// <summary>Sets the UI culture of this and every later thread; an empty or unknown name keeps the system's.</summary>
    public static void SetCurrentCulture(string cultureName)
    {
        if (string.IsNullOrEmpty(cultureName))
        {
            return;
        }
        CultureInfo culture;
        try
        {
            culture = CultureInfo.GetCultureInfo(cultureName);
        }
        catch (CultureNotFoundException)
        {
            return;
        }
        CultureInfo.CurrentUICulture = culture;
        CultureInfo.DefaultThreadCurrentUICulture = culture;
    }
}
