/*
 * Edits one path. The box starts with the given entry's path, or empty when the entry is null. OK
 * stays disabled while the text is blank or whitespace, and confirming stores the trimmed text in
 * Path.
 */
using System.Windows;
using System.Windows.Controls;
using MelsaRa.DiskImage.Shared.Configuration.Settings;
using MelsaRa.DiskImage.Shared.UI.Support;
using MelsaRa.Shared.Lib.UI.Support;

namespace MelsaRa.DiskImage.WinApp.UI.Settings.Dialogs;

/// <summary>
/// Adds or edits one entry of the excluded files and folders.
/// </summary>
public partial class EditDialog : Window
{
    /// <summary>The path entered; null until the dialog was confirmed.</summary>
    public string? Path { get; private set; }

    public EditDialog(FileFolderObject? folder)
    {
        InitializeComponent();
        PathTextBox.Text = folder?.Path ?? string.Empty;
        OKButton.IsEnabled = !string.IsNullOrWhiteSpace(PathTextBox.Text);
        this.CenterWindow();
    }

    private void PathTextBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        OKButton.IsEnabled = !string.IsNullOrWhiteSpace(PathTextBox.Text);
    }

    private void Browse_Click(object sender, RoutedEventArgs e)
    {
        string folder = FileDialogs.BrowseForFolder(PathTextBox.Text);
        // An empty result, such as a cancelled browse, keeps the path already typed.
        if (!string.IsNullOrEmpty(folder))
        {
            PathTextBox.Text = folder;
        }
    }

    private void OKButton_Click(object sender, RoutedEventArgs e)
    {
        // Trimming keeps surrounding spaces out of the stored entry.
        Path = PathTextBox.Text.Trim();
        DialogResult = true;
    }
}
