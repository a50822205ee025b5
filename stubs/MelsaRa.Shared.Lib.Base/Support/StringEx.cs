// Stand-in for the maker's base library: string helpers (only the members the product calls).
using System.Text.RegularExpressions;

namespace MelsaRa.Shared.Lib.Base.Support;

public static class StringEx
{
    /// <summary>
    /// Whole-text wildcard match ('*' any run, '?' one character), case-insensitive; '\' is a plain character
    /// and '/' counts as '\', so paths match whichever separator they were built with.
    /// </summary>
    public static bool IsMatch(this string? text, string? wildcard)
    {
        if (text == null || wildcard == null)
        {
            return false;
        }
        string pattern = "^" + Regex.Escape(wildcard.Replace('/', '\\')).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
        return Regex.IsMatch(text.Replace('/', '\\'), pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
    }
}
