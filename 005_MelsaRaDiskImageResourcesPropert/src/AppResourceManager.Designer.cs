using MelsaRa.Shared.Localization;
using Config = MelsaRa.Shared.Lib.Base.Config;
using System;

namespace MelsaRa.DiskImage.Resources.Properties
{
    public class AppResourceManager
    {
        #region --- Public Properties ---

        #region --- Constructors ---

        public AppResourceManager()
        {
            Shared.Localization.CustomResourceManager.ReplacePlaceholdersCallback = ReplacePlaceholders;
        }

        #endregion

        #region --- Methods ---

        public void SetReplacements(ReplacementTexts names)
        {
            Replacements = names;
        }

        public void UpdateFortressMode(string fortressMode)
        {
            Replacements.FortressMode = fortressMode;
        }

        #endregion

        #endregion

        #region --- Private Properties ---

        private static ReplacementTexts Replacements = new ReplacementTexts();

        public class ReplacementTexts
        {
            public string Application { get; set; }
            public string Company { get; set; }
            public string RegWizard { get; set; }
            public string BlueCon { get; set; }
            public string HomeURI { get; set; }
            public string FortressMode { get; set; }

            private readonly Dictionary<string, string> _replacements = new Dictionary<string, string>();

            public void AddReplacement(string placeholder, string text)
            {
                _replacements[placeholder] = text;
            }

            /// <summary>
            /// Resolves the placeholders that the added texts hold themselves (e.g. #APPNAME# in a
            /// text read before the replacements were set).
            /// </summary>
            public void Finish()
            {
                foreach (string placeholder in _replacements.Keys.ToList())
                {
                    _replacements[placeholder] = ReplacePlaceholders(_replacements[placeholder]);
                }
            }

            public string ReplacePlaceholders(string textWithPlaceholders)
            {
                if (textWithPlaceholders == null)
                {
                    return string.Empty;
                }
                textWithPlaceholders = Replace(textWithPlaceholders, "#APPNAME#", Application);
                textWithPlaceholders = Replace(textWithPlaceholders, "#REGWIZARD#", RegWizard);
                textWithPlaceholders = Replace(textWithPlaceholders, "#BLUECON#", BlueCon);
                textWithPlaceholders = Replace(textWithPlaceholders, "#HOMEURI#", HomeURI);
                textWithPlaceholders = Replace(textWithPlaceholders, "#FORTRESSMODE#", FortressMode);
                textWithPlaceholders = Replace(textWithPlaceholders, "#COMPANY#", Company);
                foreach (KeyValuePair<string, string> replacement in _replacements)
                {
                    textWithPlaceholders = Replace(textWithPlaceholders, replacement.Key, replacement.Value);
                }
                return textWithPlaceholders;
            }

            private string Replace(string text, string placeholder, string replacement)
            {
                if (replacement == null || !text.Contains(placeholder))
                {
                    return text;
                }
                else
                {
                    return text.Replace(placeholder, replacement);
                }
            }
        }

        #endregion

        #region --- Helper Functions ---
        public string ReplacePlaceholders(string textWithPlaceholders)
        {
            if (textWithPlaceholders == null)
            {
                return string.Empty;
            }
            textWithPlaceholders = textWithPlaceholders.Replace("#MAJORVERSION#", Config.Product.MajorString);
            textWithPlaceholders = textWithPlaceholders.Replace("#APPVERSION#", Config.Product.VersionString);
            textWithPlaceholders = textWithPlaceholders.Replace("#APPEXE#", Config.Product.ExecutableFile);
            textWithPlaceholders = textWithPlaceholders.Replace("#COPYRIGHT#", Config.Product.Copyright);

            textWithPlaceholders = Replacements.ReplacePlaceholders(textWithPlaceholders);

            return textWithPlaceholders;
        }

        #endregion
    }
}
