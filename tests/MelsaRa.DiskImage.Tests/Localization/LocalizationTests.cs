/*
 * Checks that a CustomResourceManager exports its embedded strings as a text language file, and
 * later reads an edited copy of that file back with placeholders replaced through the static
 * callback. xUnit makes a new instance for each test. The constructor therefore switches the UI
 * culture to de-AT for every test. Dispose puts the culture back, clears the static callback and
 * deletes the temporary folder. The shared Resources collection keeps these process-wide changes
 * from running alongside the other resource tests.
 */
using System.Globalization;
using MelsaRa.Shared.Localization;

namespace MelsaRa.DiskImage.Tests.Localization;

/// <summary>L1: resource strings with placeholders replaced, external language files, language export.</summary>
[Collection("Resources")]
public class LocalizationTests : IDisposable
{
    private readonly string folder = Directory.CreateTempSubdirectory("l1-").FullName;

    /// <summary>
    /// This is read by a field initializer, which runs before the constructor body changes the
    /// culture, so Dispose can restore the culture the runner had.
    /// </summary>
    private readonly CultureInfo uiCulture = CultureInfo.CurrentUICulture;

    public LocalizationTests()
    {
        CultureInfo.CurrentUICulture = new CultureInfo("de-AT");
    }

    private static CustomResourceManager NewManager() =>
        new("MelsaRa.DiskImage.Tests.Localization.LocalizationStrings", typeof(LocalizationTests).Assembly);

    public void Dispose()
    {
        // The callback is static, so leaving it set would alter string lookups in the next test of
        // the collection.
        CustomResourceManager.ReplacePlaceholdersCallback = null;
        CultureInfo.CurrentUICulture = uiCulture;
        Directory.Delete(folder, true);
    }

    [Fact]
    public void ExportedLanguageIsLoadedBackWithPlaceholdersReplaced()
    {
        var exportCulture = new CultureInfo("de");
        ExportLanguage.Write(folder, exportCulture, ExternalLanguage.ExternalLanguageType.Txt,
            [new ExportLanguage.ResourceManagerMapping(NewManager(), "de")]);

        string exported = Path.Combine(folder, "de", "LocalizationStrings.txt");
        // The expected text fixes the layout. Keys compare ordinally, so the underscore entries
        // come after the capital-letter keys. Lines are joined by bare newlines with none after
        // the last. Greeting keeps its token because no callback was set at export.
        Assert.Equal("Farewell=Goodbye\nGreeting=Welcome to #APPNAME#\n_LanguageDisplayName=" + exportCulture.DisplayName
            + "\n_LanguageTag=de", File.ReadAllText(exported));

        // A translator edits the exported file; the program loads it for "de-AT" through its primary subtag.
        File.WriteAllText(exported, File.ReadAllText(exported).Replace("Goodbye", "Auf Wiedersehen"));
        var manager = NewManager();
        // The callback is set before InitExternalLanguage. The other test in this class shows that
        // with no callback the external file is not used.
        CustomResourceManager.ReplacePlaceholdersCallback = text => text.Replace("#APPNAME#", "DiskImage");
        manager.InitExternalLanguage(ExternalLanguage.ExternalLanguageType.Txt, Path.Combine(folder, "de"));

        Assert.Equal("Auf Wiedersehen", manager.GetString("Farewell", null));
        Assert.Equal("Welcome to DiskImage", manager.GetString("Greeting", null));
    }

    [Fact]
    public void WithoutCallbackOnlyEmbeddedStringsAreUsed()
    {
        // The file is tagged with exactly the current culture, de-AT. Embedded Goodbye coming back
        // can then only be due to the unset callback.
        File.WriteAllText(Path.Combine(folder, "x.txt"), "_LanguageTag=de-AT\nFarewell=Tschuess");
        var manager = NewManager();
        manager.InitExternalLanguage(ExternalLanguage.ExternalLanguageType.Txt, folder);

        Assert.Equal("Goodbye", manager.GetString("Farewell", null));
        Assert.Equal("Welcome to #APPNAME#", manager.GetString("Greeting", null));
    }
}
