/*
 * Loads translation files from a folder and selects one for a requested language tag.
 * ExternalLanguageCollection scans the folder for files of one configured type, builds an
 * ExternalLanguage for each file and keeps those whose Read succeeds. Read parses .resx or
 * key=value text into LanguageDictionary and picks up the special tag, display name and
 * contributors entries along the way. Init then returns the language whose tag matches exactly, or
 * failing that, the one matching the primary subtag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Resources;
using System.IO;

namespace MelsaRa.Shared.Localization
{
    public class ExternalLanguage
    {
        public const string FileExtensionResX = ".resx";
        public const string FileExtensionTXT = ".txt";

        public enum ExternalLanguageType
        {
            None,
            ResX,
            Txt,
        }

        public string Filename { get; private set; }

        public string Tag { get; set; } = string.Empty;

        public string ResourceID { get; set; } = string.Empty;

        public string DisplayName { get; set; } = string.Empty;

        public string Contributors { get; set; } = string.Empty;

        public Dictionary<string, string> LanguageDictionary { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// These key names are compared ignoring case in CheckSpecialEntries. The entries are also
        /// stored in LanguageDictionary like any other key.
        /// </summary>
        public const string LanguageTag = "_LanguageTag";
        public const string LanguageDisplayName = "_LanguageDisplayName";
        private const string LanguageContributors = "_LanguageContributors";

        /// <summary>
        /// Only ReadResX uses this as its result. ReadTXT accepts a file even when the tag or
        /// display name is missing.
        /// </summary>
        public bool IsValid
        {
            get { return (string.IsNullOrEmpty(Tag) == false && string.IsNullOrEmpty(DisplayName) == false); }
        }

        public ExternalLanguage(string filename)
        {
            this.Filename = filename;
        }

        public bool Read()
        {
            switch (LanguageType)
            {
                case ExternalLanguageType.ResX:
                    return (ReadResX());
                case ExternalLanguageType.Txt:
                    return (ReadTXT());
                default:
                    return (false);
            }
        }

        /// <summary>
        /// The type comes from the file name alone: a name ending in .resx (case-sensitive) is read
        /// as ResX and any other name as text.
        /// </summary>
        private ExternalLanguageType LanguageType
        {
            get
            {
                if (Filename.EndsWith(FileExtensionResX))
                {
                    return ExternalLanguageType.ResX;
                }

                return ExternalLanguageType.Txt;
            }
        }

        private bool ReadResX()
        {
            try
            {
                ResXResourceReader resourceReader = new ResXResourceReader(Filename);

                foreach (DictionaryEntry data in resourceReader)
                {
                    string? resourceKey = data.Key?.ToString();
                    string? resourceValue = data.Value?.ToString();
                    if (resourceKey != null && resourceValue != null)
                    {
                        CheckSpecialEntries(resourceKey, resourceValue);
                        LanguageDictionary.Add(resourceKey, resourceValue);
                    }
                }

                return (IsValid);
            }
            catch (Exception e)
            {
                Lib.Base.Logging.Internals.Log?.Error(e, "Error while reading resx file");
                return (false);
            }
        }

        private bool ReadTXT()
        {
            try
            {
                // Splitting on both "\r\n" and "\n" accepts either line ending. Empty lines are
                // skipped below.
                string[] lines = File.ReadAllText(Filename).Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
                foreach (var Line in lines)
                {
                    if (string.IsNullOrEmpty(Line) == false)
                    {
                        var pos = Line.IndexOf('=');
                        // pos > 0 skips lines with no '=' and lines starting with '=', so keys are
                        // never empty. Only the first '=' splits, so for example "Title=a=b" gives
                        // key "Title" and value "a=b".
                        if (pos > 0 && Line.Length >= pos + 1)
                        {
                            var key = Line.Substring(0, pos);
                            var value = Line.Substring(pos + 1);

                            // Reverses the escaping done by ExportLanguage.WriteTXT, restoring
                            // multi-line values.
                            value = value.Replace("\\r\\n", Environment.NewLine);

                            CheckSpecialEntries(key, value);
                            // A key repeated in the file makes Add throw. The catch then returns
                            // false, and the collection drops the whole file.
                            LanguageDictionary.Add(key, value);
                        }
                    }
                }

                return (true);
            }
            catch (Exception e)
            {
                Lib.Base.Logging.Internals.Log?.Error(e, "Error while reading txt file");
                return (false);
            }
        }

        /// <summary>
        /// A later matching entry overwrites an earlier one. Keys other than the three special
        /// names are ignored here.
        /// </summary>
        private void CheckSpecialEntries(string key, string value)
        {
            if (string.Compare(key, LanguageTag, true) == 0)
            {
                Tag = value;
            }
            else if (string.Compare(key, LanguageDisplayName, true) == 0)
            {
                DisplayName = value;
            }
            else if (string.Compare(key, LanguageContributors, true) == 0)
            {
                Contributors = value;
            }
        }
    }

    /// <summary>
    /// Holds only the files whose Read returned true. Tag lookups take the first match in list
    /// order.
    /// </summary>
    public class ExternalLanguageCollection : List<ExternalLanguage>
    {
        private bool IsResX
        {
            get { return LanguageType == ExternalLanguage.ExternalLanguageType.ResX; }
        }

        private ExternalLanguage.ExternalLanguageType LanguageType;

        public ExternalLanguageCollection(ExternalLanguage.ExternalLanguageType languageType)
        {
            this.LanguageType = languageType;
        }

        /// <summary>
        /// Returns null when no loaded language matches lang, either exactly or by its primary
        /// subtag.
        /// </summary>
        public ExternalLanguage? Init(string lang, string folder)
        {
            FindExternalLanguageFiles(folder);

            ExternalLanguage? requestedExternalLanguage = FindLanguageByTag(lang);
            if (requestedExternalLanguage != null)
            {
                return requestedExternalLanguage;
            }

            return null;
        }

        /// <summary>
        /// Example: "de-AT" first looks for a file tagged "de-AT", then for one tagged "de". A file
        /// tagged "de-DE" is found for neither "de" nor "de-AT". Comparisons ignore case, and an
        /// empty or null tag returns null.
        /// </summary>
        private ExternalLanguage? FindLanguageByTag(string Tag)
        {
            if (string.IsNullOrEmpty(Tag) == true)
                return (null);

            var ExternalLanguage = this.Find(p => string.Compare(p.Tag, Tag, true) == 0);
            if (ExternalLanguage != null)
                return (ExternalLanguage);

            var splittedTag = Tag.Split('-');
            var primaryLanguageSubtag = splittedTag[0];
            var ExternalLanguageGroup = this.Find(p => string.Compare(p.Tag, primaryLanguageSubtag, true) == 0);
            if (ExternalLanguageGroup != null)
                return (ExternalLanguageGroup);

            return (null);
        }

        private void FindExternalLanguageFiles(string folder)
        {
            var translationFolder = new DirectoryInfo(folder);

            // A missing folder makes DirectoryInfo.GetFiles throw DirectoryNotFoundException,
            // which propagates out of Init.
            var langFileInfos = IsResX ? translationFolder.GetFiles("*.resx") : translationFolder.GetFiles("*.txt");

            foreach (var languageFileInfo in langFileInfos)
            {
                ExternalLanguage? externalLanguage = new ExternalLanguage(languageFileInfo.FullName);
                // Files that fail to parse, and .resx files lacking a tag or display name, are
                // left out.
                if (externalLanguage.Read())
                {
                    this.Add(externalLanguage);
                }
            }
        }
    }
}
