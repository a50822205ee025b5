/*
 * Extends ResourceManager so string lookups can be passed through a static placeholder callback
 * and, once initialized, served from external translation files. InitExternalLanguage loads the
 * files for the current UI language code, and GetString then prefers their entries and falls back
 * to the compiled resources.
 */
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace MelsaRa.Shared.Localization;

public class CustomResourceManager(string baseName, Assembly assembly) : ResourceManager(baseName, assembly)
{
    public ExternalLanguageCollection? ExternalLanguages { get; set; }

    /// <summary>
    /// Shared by every instance. When it is null, GetString returns the base lookup unchanged and
    /// loaded translations are not consulted.
    /// </summary>
    public static Func<string, string>? ReplacePlaceholdersCallback;

    public override string? GetString(string name, CultureInfo? culture)
    {
        if (ReplacePlaceholdersCallback != null)
        {
            if (!HasExternalLanguages)
            {
                return ReplacePlaceholdersCallback(base.GetString(name, culture)!);
            }

            return ReplacePlaceholdersCallback(GetStringWithLoadedTranslation(name, culture)!);
        }

        return base.GetString(name, culture);
    }

    private ExternalLanguage? CurrentExternalLanguage;

    private bool IsInitialized;

    private ExternalLanguage.ExternalLanguageType LanguageType;

    private bool HasExternalLanguages
    {
        get { return LanguageType != ExternalLanguage.ExternalLanguageType.None && ExternalLanguages?.Count > 0; }
    }

    /// <summary>
    /// Only the first call has any effect. IsInitialized is set before the folder is scanned, so
    /// later calls are ignored even if loading throws.
    /// </summary>
    public void InitExternalLanguage(ExternalLanguage.ExternalLanguageType externalLanguageType, string folder)
    {
        if (IsInitialized == false)
        {
            IsInitialized = true;
            LanguageType = externalLanguageType;

            if (LanguageType != ExternalLanguage.ExternalLanguageType.None)
            {
                ExternalLanguages = new ExternalLanguageCollection(LanguageType);
                CurrentExternalLanguage = ExternalLanguages.Init(Lib.UI.Support.UICulture.CurrentLangCode, folder);
            }
        }
    }

    private string? GetStringWithLoadedTranslation(string name, CultureInfo? culture)
    {
        string? value;

        // A key missing from the selected language, or no selected language at all, falls back to
        // the compiled resource for the given culture.
        if (CurrentExternalLanguage != null && CurrentExternalLanguage.LanguageDictionary.TryGetValue(name, out value))
        {
            return value;
        }

        return base.GetString(name, culture);
    }
}
