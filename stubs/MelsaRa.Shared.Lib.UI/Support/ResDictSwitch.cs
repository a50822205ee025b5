// Stand-in for the maker's UI library: swaps the colour dictionary of an element
// (<folder><AppViewMode>.xaml) when the colour scheme changes.
using System.Windows;
using MelsaRa.Shared.Lib.Base.Settings;

namespace MelsaRa.Shared.Lib.UI.Support;

public class ResDictSwitch
{
    private readonly FrameworkElement element;
    private readonly string folderUri;
    private ResourceDictionary? current;

    public ResDictSwitch(FrameworkElement element, string folderUri)
    {
        this.element = element;
        this.folderUri = folderUri;
    }

    public void ToggleResourceSheme(SettingsBase.AppViewModeEnum mode)
    {
        var dictionary = new ResourceDictionary { Source = new Uri(folderUri + mode + ".xaml", UriKind.RelativeOrAbsolute) };
        if (current != null)
        {
            element.Resources.MergedDictionaries.Remove(current);
        }
        element.Resources.MergedDictionaries.Add(dictionary);
        current = dictionary;
    }
}
