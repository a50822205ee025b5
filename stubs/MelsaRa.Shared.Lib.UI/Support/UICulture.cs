// Stand-in for the maker's UI library: the user interface culture of the program.
using System.Globalization;

namespace MelsaRa.Shared.Lib.UI.Support;

public static class UICulture
{
    /// <summary>The language tag in use, e.g. "en" or "de-AT".</summary>
    public static string CurrentLangCode => CultureInfo.CurrentUICulture.Name;

    /// <summary>
    /// Uses the culture for this thread and every thread started later; an empty or unknown name
    /// keeps the system's culture.
    /// </summary>
    public static void SetCurrentCulture(string cultureName)
    {
        CultureInfo culture = CultureInfo.CurrentUICulture;
        if (!string.IsNullOrWhiteSpace(cultureName))
        {
            try
            {
                culture = CultureInfo.GetCultureInfo(cultureName);
            }
            catch (CultureNotFoundException)
            {
            }
        }
        CultureInfo.CurrentUICulture = culture;
        CultureInfo.DefaultThreadCurrentUICulture = culture;
    }
}
