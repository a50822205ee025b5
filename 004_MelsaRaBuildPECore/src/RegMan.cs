/*
 * Parses and writes an INI-like licence file made of bracketed section headers and key=value
 * lines. ReadCFG walks the lines once and builds the current licence until the next header or the
 * end of the file closes it. WriteCFG writes the same layout back, so a list it writes reads back
 * in the same order.
 */
namespace MelsaRa.BuildPE.Core;

/// <summary>
/// Reads and writes the licence file of the registration manager (ooregman.cfg): one
/// [License] section per licence, with Product, Version, SubKey, Name, Company and Key lines.
/// </summary>
public static class RegMan
{
    public const string CfgFileName = "ooregman.cfg";

    private const string Section = "[License]";

    /// <summary>The licences of the file; none when the file does not exist.</summary>
    public static List<License> ReadCFG(string file)
    {
        var licenses = new List<License>();
        if (!File.Exists(file))
        {
            return licenses;
        }
        License? current = null;
        foreach (string raw in File.ReadAllLines(file))
        {
            string line = raw.Trim();
            if (line.StartsWith('['))
            {
                if (current != null)
                {
                    licenses.Add(current.Value);
                }
                // Headers compare case-insensitively. Any other section sets current to null, so
                // its keys are skipped until the next [License]; a [License] with no keys still
                // yields six empty strings.
                current = line.Equals(Section, StringComparison.OrdinalIgnoreCase) ? new License("", "", "", "", "", "") : null;
                continue;
            }
            int eq = line.IndexOf('=');
            // Keys before any header, lines without '=' and ';' comments are skipped. The split is
            // at the first '=', so "Key=a=b" gives "a=b".
            if (current == null || eq < 0 || line.StartsWith(';'))
            {
                continue;
            }
            // License is a value type held in a nullable, so l is a copy and edits count only once
            // written back below. Unknown keys change nothing, and a repeated key keeps its last
            // value.
            License l = current.Value;
            string value = line[(eq + 1)..].Trim();
            switch (line[..eq].Trim().ToLowerInvariant())
            {
                case "product": l.Product = value; break;
                case "version": l.Version = value; break;
                case "subkey": l.SubKey = value; break;
                case "name": l.Name = value; break;
                case "company": l.Company = value; break;
                case "key": l.Key = value; break;
            }
            current = l;
        }
        if (current != null)
        {
            licenses.Add(current.Value);
        }
        return licenses;
    }

    public static void WriteCFG(string file, IEnumerable<License> licenses)
    {
        var lines = new List<string>();
        foreach (License l in licenses)
        {
            // Values are written untrimmed, but ReadCFG trims them, so surrounding spaces are lost
            // on a round trip.
            lines.AddRange([Section, "Product=" + l.Product, "Version=" + l.Version, "SubKey=" + l.SubKey,
                "Name=" + l.Name, "Company=" + l.Company, "Key=" + l.Key, ""]);
        }
        // Creates a missing parent folder. WriteAllLines then replaces any existing file, and an
        // empty sequence leaves an empty file.
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file))!);
        File.WriteAllLines(file, lines);
    }
}
