/*
 * Exports the strings of ResourceManagers for a culture into translation files, either .resx or
 * key=value text, which ExternalLanguage can read back. For each mapping it extracts the resource
 * set, stamps the special language entries with the target culture, sorts the entries by key
 * ignoring case and writes a new file. Existing files are never overwritten.
 */
using System.Collections;
using System.Globalization;
using System.Resources;
using MelsaRa.Shared.Lib.Base.Logging;

namespace MelsaRa.Shared.Localization;

public class ExportLanguage
{
    public class ResourceManagerMapping
    {
        public ResourceManager ResourceManager { get; set; }

        /// <summary>
        /// Example: BaseName "App.Resources.Strings" with Folder "ui" gives "ui/Strings". Only the
        /// segment after the last dot is kept.
        /// </summary>
        public string BaseFilename
        {
            get { return Path.Combine(Folder, GetLastPart(ResourceManager.BaseName)); }
        }

        private string Folder { get; set; }

        public ResourceManagerMapping(ResourceManager resourceManager, string folder)
        {
            ResourceManager = resourceManager;
            Folder = folder;
        }

        /// <summary>
        /// A name without dots comes back whole. A trailing dot yields an empty last part.
        /// </summary>
        private static string GetLastPart(string input)
        {
            // Validate input to ensure it's not null or empty
            if (string.IsNullOrEmpty(input))
            {
                throw new ArgumentException("Input cannot be null or empty", nameof(input));
            }

            // Split the input string by the '.' character
            string[] parts = input.Split('.');

            // Return the last element in the parts array
            return parts[parts.Length - 1];
        }
    }

    public static void Write(string folder, CultureInfo cultureInfo, ExternalLanguage.ExternalLanguageType languageType,
        List<ResourceManagerMapping> resourceManagerMappings, string? langugageInFilename = null)
    {
        // The try surrounds the whole loop, so a failure in one mapping, such as WriteTXT finding
        // an existing file, skips all the remaining mappings too.
        try
        {
            foreach (var resourceManagerMapping in resourceManagerMappings)
            {
                var resourceItems = ExtractResourceItems(cultureInfo, resourceManagerMapping.ResourceManager,
                    resourceManagerMapping.BaseFilename);

                // Both special keys are matched ignoring case and overwritten with the target
                // culture's values, so the file names the target culture even when the entries
                // came from a fallback resource set.
                ResourceItem? languageTag = resourceItems.Find((p => (string.Compare(p.Key, "_LanguageTag", true) == 0)));
                if (languageTag != null)
                {
                    languageTag.Value = cultureInfo.Name;
                }

                var languageDisplayName =
                    resourceItems.Find((p => (string.Compare(p.Key, "_LanguageDisplayName", true) == 0)));
                if (languageDisplayName != null)
                {
                    languageDisplayName.Value = cultureInfo.DisplayName;
                }

                resourceItems.Sort((x, y) => (string.Compare(x.Key, y.Key, StringComparison.OrdinalIgnoreCase)));

                // Example: folder "out", BaseFilename "ui/Strings" and langugageInFilename "de-DE"
                // give "out/ui/Strings.de-DE". The format's extension is appended below, and any
                // type other than ResX produces text.
                string filename = Path.Combine(folder,
                    resourceManagerMapping.BaseFilename + (langugageInFilename != null ? "." + langugageInFilename : string.Empty));

                var directory = Path.GetDirectoryName(filename);
                if (directory != null && !Path.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                if (languageType == ExternalLanguage.ExternalLanguageType.ResX)
                {
                    WriteResX(filename + ExternalLanguage.FileExtensionResX, resourceItems);
                }
                else
                {
                    WriteTXT(filename + ExternalLanguage.FileExtensionTXT, resourceItems);
                }
            }
        }
        catch (Exception e)
        {
            Internals.Log?.Error(e, e.Message);
        }
    }

    public class ResourceItem
    {
        public string Key { get; set; } = string.Empty;

        public string Value { get; set; } = string.Empty;

        public string? Comment { get; set; }
    }

    private static List<ResourceItem> ExtractResourceItems(CultureInfo cultureInfo, ResourceManager resourceManager,
        string? comment = null)
    {
        // With tryParents set, a culture without its own resources yields a parent culture's set
        // instead.
        var rs = resourceManager.GetResourceSet(cultureInfo, true, true);

        if (rs == null)
        {
            Internals.Log?.Debug("Resource set is null; no data will be written");
            return new List<ResourceItem>();
        }

        List<ResourceItem> resourceItems = new();
        foreach (DictionaryEntry resource in rs)
        {
            // Keys containing "OEM" (case-sensitive) are left out, as are entries whose key or
            // value is null. Each item carries the comment passed in, which Write sets to the
            // mapping's BaseFilename.
            if (resource.Key?.ToString()?.Contains("OEM") != true)
            {
                string? resourceKey = resource.Key?.ToString();
                string? resourceValue = resource.Value?.ToString();
                if (resourceKey != null && resourceValue != null)
                {
                    resourceItems.Add(new ResourceItem()
                    {
                        Key = resourceKey,
                        Value = resourceValue,
                        Comment = comment
                    });
                }
            }
        }

        return resourceItems;
    }

    /// <summary>
    /// Returns false without writing when the file exists, whereas WriteTXT throws in that case.
    /// </summary>
    public static bool WriteResX(string filename, List<ResourceItem> resourceItems)
    {
        if (File.Exists(filename))
        {
            Internals.Log?.Debug("Resource file already exists; no data will be written");
            return false;
        }

        var directory = Path.GetDirectoryName(filename);
        if (directory != null && !Path.Exists(directory))
        {
            Directory.CreateDirectory(directory);
        }

        Internals.Log?.Debug("Writing resource file");

        using (ResXResourceWriter writer = new(filename))
        {
            foreach (var resourceItem in resourceItems)
            {
                writer.AddResource(new ResXDataNode(resourceItem.Key, resourceItem.Value) { Comment = resourceItem.Comment });
            }
        }

        return true;
    }

    /// <summary>
    /// Writes one key=value line per item, separated by a bare "\n" with no trailing newline.
    /// ReadTXT splits on either line ending.
    /// </summary>
    private static void WriteTXT(string filename, List<ResourceItem> resourceItems)
    {
        if (File.Exists(filename))
        {
            throw new Exception($"File '{filename}' already exists; will not be overwritten.");
        }

        using (StreamWriter writer = new(filename))
        {
            bool first = true;
            foreach (var resourceItem in resourceItems)
            {
                if (!first)
                {
                    writer.Write("\n");
                }

                // Environment.NewLine inside a value becomes the literal characters \r\n so the
                // value stays on one line. For example, Hello + NewLine + World is written as
                // Hello\r\nWorld, and ReadTXT turns it back.
                string line = string.Format("{0}={1}", resourceItem.Key,
                    resourceItem.Value.Replace(Environment.NewLine, "\\r\\n"));
                writer.Write(line);
                first = false;
            }
        }

        return;
    }
}
