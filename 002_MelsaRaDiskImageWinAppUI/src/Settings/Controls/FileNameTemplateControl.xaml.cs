/*
 * Holds the folder and file name template boxes and a combo box filled with every placeholder
 * string. The insert button puts the chosen placeholder into whichever box last had keyboard
 * focus.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MelsaRa.DiskImage.Shared.Logic.Info;

namespace MelsaRa.DiskImage.WinApp.UI.Settings.Controls;

/// <summary>
/// Edits the folder and file name templates of new backups; placeholders such as {ComputerName}
/// are put in at the caret of the box last used.
/// </summary>
public partial class FileNameTemplateControl : UserControl
{
    private TextBox _lastTextBox;

    public FileNameTemplateControl()
    {
        InitializeComponent();
        // This default target lets insertion work before either box has had focus.
        _lastTextBox = TemplateFileNameTextBox;
        foreach (PlaceholderEnum placeholder in Enum.GetValues<PlaceholderEnum>())
        {
            PlaceholderComboBox.Items.Add(TargetPath.GetPlaceholderString(placeholder));
        }
        // Preselecting the first entry makes sure the insert button always has a placeholder to
        // insert.
        PlaceholderComboBox.SelectedIndex = 0;
    }

    public string TemplatePath
    {
        get => TemplatePathTextBox.Text;
        set => TemplatePathTextBox.Text = value ?? string.Empty;
    }

    public string TemplateFileName
    {
        get => TemplateFileNameTextBox.Text;
        set => TemplateFileNameTextBox.Text = value ?? string.Empty;
    }

    private void TextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        _lastTextBox = (TextBox)sender;
    }

    private void InsertPlaceholder_Click(object sender, RoutedEventArgs e)
    {
        if (PlaceholderComboBox.SelectedItem is string placeholder)
        {
            int caret = _lastTextBox.CaretIndex;
            _lastTextBox.Text = _lastTextBox.Text.Insert(caret, placeholder);
            // The caret moves past the inserted text: caret 7 plus a 14-character placeholder
            // gives 21. Focus then returns from the button to the box.
            _lastTextBox.CaretIndex = caret + placeholder.Length;
            _lastTextBox.Focus();
        }
    }
}
