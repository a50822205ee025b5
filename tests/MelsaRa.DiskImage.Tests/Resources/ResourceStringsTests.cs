/*
 * Installs the placeholder replacements, then reads every public static string property of the
 * listed resource classes through reflection. A text fails if it is empty, whitespace or still
 * holds a #NAME# token. SetReplacementsAsTheApps must run at the start of each test: it fills a
 * replacement table, calls Finish and hands the table to one AppResourceManager. Dispose clears
 * the static CustomResourceManager callback so replacements do not reach other tests of the
 * Resources collection.
 */
using System.Reflection;
using System.Text.RegularExpressions;
using MelsaRa.DiskImage.Resources.Properties;
using MelsaRa.Shared.Lib.Base.Localization.Resources;
using MelsaRa.Shared.Localization;
using DiskImageResources = MelsaRa.DiskImage.Resources.Properties.Resources;
using UIResources = MelsaRa.Shared.Lib.UI.Properties.Resources;

namespace MelsaRa.DiskImage.Tests.Resources;

using TrayApp = MelsaRa.DiskImage.Resources.Properties.TrayApp;

/// <summary>L2: every resource class reads its strings, with the placeholders the apps add replaced.</summary>
[Collection("Resources")]
public class ResourceStringsTests : IDisposable
{
    private readonly AppResourceManager appResourceManager = new();

    public void Dispose() => CustomResourceManager.ReplacePlaceholdersCallback = null;

    /// <summary>As 002's App.InitLanguage, plus the names only 001 adds.</summary>
    private void SetReplacementsAsTheApps()
    {
        var replacements = new AppResourceManager.ReplacementTexts();
        replacements.AddReplacement("#APPNAME#", ResourceAppNames.ApplicationName);
        // This value contains #APPNAME# itself, so replacement must also resolve tokens inside
        // replacement texts; the last test checks exactly that.
        replacements.AddReplacement("#APPNAMEFULL#", "#APPNAME# 1 Professional Edition");
        replacements.AddReplacement("#REGWIZARD#", ResourceAppNames.ApplicationName_RegWizard);
        replacements.AddReplacement("#BLUECON#", ResourceAppNames.ApplicationName_BlueCon);
        replacements.AddReplacement("#HOMEURI#", "https://www.northwind.example/");
        replacements.AddReplacement("#FORTRESSMODE#", DiskImageResources.FortressMode);
        replacements.AddReplacement("#COMPANY#", ResourceAppNames.Company);
        replacements.AddReplacement("#DISKCOMMANDER#", ResourceAppNames.ApplicationName_DiskCommander);
        replacements.AddReplacement("#SYSPECTRNAME#", "Northwind Syspectr");
        replacements.AddReplacement("#PRODUCTNAME#", "Northwind BuildPE");
        replacements.Finish();
        appResourceManager.SetReplacements(replacements);
    }

    [Fact]
    public void EveryKeyOfEveryResourceClassReadsWithPlaceholdersReplaced()
    {
        SetReplacementsAsTheApps();
        Type[] classes = [typeof(DiskImageResources), typeof(Errors), typeof(Report), typeof(Tools), typeof(TrayApp),
            typeof(Scheduling), typeof(ResourceAppNames), typeof(UIResources)];
        // Faults are collected rather than asserted one by one, so a failing run lists every bad
        // key at once.
        var faults = new List<string>();
        foreach (Type type in classes)
        {
            // Only string-typed properties are read, which skips the ResourceManager and Culture
            // properties that generated resource classes also expose.
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Static)
                         .Where(p => p.PropertyType == typeof(string)))
            {
                string? text = (string?)property.GetValue(null);
                // The pattern matches a token of uppercase letters between hashes, such as
                // #COMPANY#, left in the text after replacement.
                if (string.IsNullOrWhiteSpace(text) || Regex.IsMatch(text, "#[A-Z]+#"))
                {
                    faults.Add($"{type.Name}.{property.Name}: '{text}'");
                }
            }
        }

        Assert.Empty(faults);
        // One concrete value confirms that the replacement produced the expected words, not just
        // some text free of tokens.
        Assert.Equal("Exit Northwind DiskImage", TrayApp.MsgBox_ExitApp_Title);
    }

    [Fact]
    public void NamesTheAppsAddAreReplacedAlsoInsideEachOther()
    {
        SetReplacementsAsTheApps();

        // Worked case: #APPNAMEFULL# becomes "#APPNAME# 1 Professional Edition", and the inner
        // #APPNAME# is then replaced by the application name.
        Assert.Equal("Northwind DiskImage 1 Professional Edition, Northwind DiskCommander, Northwind Syspectr, Northwind BuildPE",
            appResourceManager.ReplacePlaceholders("#APPNAMEFULL#, #DISKCOMMANDER#, #SYSPECTRNAME#, #PRODUCTNAME#"));
    }
}
