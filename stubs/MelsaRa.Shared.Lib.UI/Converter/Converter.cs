// Stand-in for the maker's UI library: values turned into display text.
using System.Globalization;

namespace MelsaRa.Shared.Lib.UI.Converter;

public static class Converter
{
    private static readonly string[] Units = ["B", "KB", "MB", "GB", "TB", "PB"];

    /// <summary>A byte count as text, e.g. 1536 with 2 decimals gives "1.50 KB" (binary units); without <paramref name="withUnit"/> only the number.</summary>
    public static string ConvertBytes(ulong bytes, int decimals, bool withUnit)
    {
        double value = bytes;
        int unit = 0;
        while (value >= 1024 && unit < Units.Length - 1)
        {
            value /= 1024;
            unit++;
        }
        string number = value.ToString(unit == 0 ? "0" : "N" + decimals, CultureInfo.CurrentCulture);
        return withUnit ? $"{number} {Units[unit]}" : number;
    }

    /// <summary>A byte count in units with 2 decimals, e.g. "1.50 KB".</summary>
    public static string ConvertBytes(long bytes) => ConvertBytes((ulong)Math.Max(0, bytes), 2, true);

    /// <summary>The exact byte count, e.g. "1,536 bytes".</summary>
    public static string ConvertBytesPlain(ulong bytes) => $"{bytes.ToString("N0", CultureInfo.CurrentCulture)} bytes";
}
