// Stand-in for the maker's UI library: the user interface culture of the program.
using System.Globalization;

namespace MelsaRa.Shared.Lib.UI.Support;

public static class UICulture
{
    /// <summary>The language tag in use, e.g. "en" or "de-AT".</summary>
    public static string CurrentLangCode => CultureInfo.CurrentUICulture.Name;
}
