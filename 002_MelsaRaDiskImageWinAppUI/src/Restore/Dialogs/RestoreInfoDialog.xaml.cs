/*
 * Displays details of a disk-image backup in a dialog and can copy the selected tab's data to the
 * clipboard as plain text. One constructor takes a backup set with its view model, and the other
 * takes only a report file. Either way the display is handed to RestoreImagesInfoControl. Copying
 * starts in CopyToClipboard_Click and goes through GetActiveTabContent to a per-tab extractor.
 * Each extractor reads the rendered controls, found with FindVisualChild, and grids are turned
 * into text by FormatDataGridContent and GetCellValue. Extraction therefore needs the control to
 * be initialised and its selected tab to be present in the visual tree.
 */
using MelsaRa.DiskImage.Shared.Logic.Backup;
using MelsaRa.DiskImage.Shared.Report;
using MelsaRa.DiskImage.Shared.ViewModel;
using MelsaRa.Shared.Lib.Base.Support;
using MelsaRa.Shared.Lib.UI.Support;
using MelsaRa.Shared.Lib.UI.Windows;
using System.Windows;
using MelsaRa.DiskImage.Shared.Configuration;
using System.Windows.Media;
using System.Text;
using System.Windows.Controls;
using System.Windows.Data;
using System.Collections.Generic;
using System;
using System.Linq;
using MelsaRa.DiskImage.WinApp.UI.Shared;
using MelsaRa.DiskImage.WinApp.UI.Restore.Controls;
using MelsaRa.Shared.Lib.Base.Logging;
using MelsaRa.Shared.Lib.UI.Dialogs;
using Properties = MelsaRa.DiskImage.Resources.Properties;

namespace MelsaRa.DiskImage.WinApp.UI.Restore.Dialogs;

/// <summary>
/// Interaction logic for RestoreInfoDialog.xaml
/// </summary>
public partial class RestoreInfoDialog
{
    #region Private Fields

    /// <summary>
    /// Set only by the backup-set constructor and stays null in report-only mode, so
    /// OpenTargetFolder_Click checks it before use.
    /// </summary>
    private BackupFileViewModel? BackupFileViewModel;

    #endregion

    #region Constructors

    public RestoreInfoDialog(BackupSet backupSet, BackupFileViewModel backupFileVM, bool onlyOneWindow)
    {
        // InitializeComponent must run first, because the lines below touch named XAML elements
        // such as OpenTargetFolder and RestoreImagesInfoControl.
        InitializeComponent();
        InitWindow(onlyOneWindow);

        BackupFileViewModel = backupFileVM;

        // The folder button is removed in fortress mode or when the backup file is missing on
        // disk. Setting both Visibility and IsEnabled means it can neither be seen nor invoked.
        if (SharedConfig.IsFortressMode || !backupFileVM.BackupFile.FileExists)
        {
            OpenTargetFolder.Visibility = Visibility.Collapsed;
            OpenTargetFolder.IsEnabled = false;
        }

        RestoreImagesInfoControl.Init(backupSet, backupFileVM);
    }

    /// <summary>
    /// Report-only mode: no view model is stored, so the target-folder action has nothing to open.
    /// </summary>
    public RestoreInfoDialog(ReportFile reportFile, bool onlyOneWindow)
    {
        InitializeComponent();
        InitWindow(onlyOneWindow);


        if (SharedConfig.IsFortressMode)
        {
            OpenTargetFolder.Visibility = Visibility.Collapsed;
            OpenTargetFolder.IsEnabled = false;
        }

        RestoreImagesInfoControl.InitReportOnly(reportFile);

        // Collapses the button in every case in this mode, so the fortress-mode branch above only
        // adds IsEnabled false.
        OpenTargetFolder.Visibility = Visibility.Collapsed;

        Title = Properties.Resources.RestoreInfoDialog_ReportOnly_Title;
    }

    /// <summary>
    /// With onlyOneWindow the dialog is centred on screen and gets no Owner. Otherwise the
    /// application's main window becomes its owner.
    /// </summary>
    private void InitWindow(bool onlyOneWindow)
    {
        if (onlyOneWindow)
        {
            // only this window, so center to screen
            WindowEx.CenterWindow(this);
            return;
        }

        // set owner only when needed
        Owner = Application.Current.MainWindow;
    }
    #endregion

    #region UI Events

    private void ButtonClose_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }

    private void OpenTargetFolder_Click(object sender, RoutedEventArgs e)
    {
        // Does nothing in report-only mode, where the view model is null.
        if (BackupFileViewModel != null)
        {
            BrowseFolder.Open(BackupFileViewModel.BackupFile.Filename);
        }
    }

    /// <summary>
    /// An empty result (null from any extractor on failure) and a thrown exception show the same
    /// failure message. They differ only in log level and message-box icon.
    /// </summary>
    private void CopyToClipboard_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            // Get the content from the currently active tab
            var content = GetActiveTabContent();

            if (string.IsNullOrEmpty(content))
            {
                Internals.Log?.Warning("RestoreInfoDialog.CopyToClipboard_Click: No content to copy");
                _ = MessageBoxEx.Show(
                    Properties.Resources.RestoreInfoDialog_CopyToClipboard_Failed,
                    Properties.Resources.ApplicationName,
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return;
            }

            // Any exception thrown while copying falls to the catch below instead of escaping the
            // click handler.
            ClipboardEx.CopyTo(content);
        }
        catch (Exception ex)
        {
            Internals.Log?.Error("RestoreInfoDialog.CopyToClipboard_Click: Exception: {0}", ex.Message);
            _ = MessageBoxEx.Show(
                Properties.Resources.RestoreInfoDialog_CopyToClipboard_Failed,
                Properties.Resources.ApplicationName,
                MessageBoxButton.OK,
                MessageBoxImage.Error);
        }
    }

    private string? GetActiveTabContent()
    {
        // Takes the first TabControl found depth-first under RestoreImagesInfoControl.
        var tabControl = FindVisualChild<TabControl>(RestoreImagesInfoControl);
        if (tabControl == null)
        {
            Internals.Log?.Warning("RestoreInfoDialog.GetActiveTabContent: TabControl not found");
            return null;
        }

        var selectedTab = tabControl.SelectedItem as TabItem;
        if (selectedTab == null)
        {
            Internals.Log?.Warning("RestoreInfoDialog.GetActiveTabContent: No tab selected");
            return null;
        }

        var activeTab = selectedTab.Name;
        Internals.Log?.Debug("RestoreInfoDialog.GetActiveTabContent: Active tab is {0}", activeTab);

        // Dispatches on the selected TabItem's Name, so these strings must match the tab names in
        // the XAML. A renamed tab logs "Unknown tab" and the copy reports failure.
        switch (activeTab)
        {
            case "Tab_Overview":
                return GetOverviewTabContent();
            case "Tab_Content":
                return GetContentTabContent();
            case "Tab_ParentBackups":
                return GetParentBackupsTabContent();
            case "Tab_Report":
                return GetReportTabContent();
            default:
                Internals.Log?.Warning("RestoreInfoDialog.GetActiveTabContent: Unknown tab {0}", activeTab);
                return null;
        }
    }

    /// <summary>
    /// Formats the overview grid as aligned "label value" lines. Column-0 TextBlocks are labels and
    /// column-1 TextBlocks are values. Only direct Grid children count, so TextBlocks nested inside
    /// other panels are ignored.
    /// </summary>
    private string? GetOverviewTabContent()
    {
        try
        {
            var infoGrid = FindVisualChild<Grid>(RestoreImagesInfoControl, "InfoMainGrid");
            if (infoGrid == null)
            {
                Internals.Log?.Warning("RestoreInfoDialog.GetOverviewTabContent: InfoMainGrid not found");
                return null;
            }

            StringBuilder content = new();
            
            // Determine maximum width of label column for alignment
            var maxLabelWidth = 0;
            // First pass: finds the longest label in characters, not rendered width, so the
            // alignment holds only in a monospaced font.
            foreach (var child in infoGrid.Children)
            {
                if (child is TextBlock tb && Grid.GetColumn(tb) == 0 && tb.Text.Length > maxLabelWidth)
                {
                    maxLabelWidth = tb.Text.Length;
                }
            }

            // Extract all TextBlocks and their values
            for (int row = 0; row < infoGrid.RowDefinitions.Count; row++)
            {
                TextBlock? label = null;
                TextBlock? value = null;

                // Second pass: rescans all children for each row. If a row has several TextBlocks
                // in the same column, the last one wins.
                foreach (UIElement child in infoGrid.Children)
                {
                    if (Grid.GetRow(child) == row)
                    {
                        if (child is TextBlock tb)
                        {
                            if (Grid.GetColumn(tb) == 0)
                            {
                                label = tb;
                            }
                            else if (Grid.GetColumn(tb) == 1)
                            {
                                value = tb;
                            }
                        }
                    }
                }

                // Rows missing either a label or a value are skipped.
                if (label != null && value != null)
                {
                    string labelText = label.Text;
                    string valueText = value.Text;
                    // Pads every label to the longest label's length, then adds one separating
                    // space. With labels "Size" and "Created", "Size" gets 3 pad spaces: "Size
                    // 100 GB".
                    int padding = Math.Max(0, maxLabelWidth - labelText.Length);
                    content.AppendLine($"{labelText}{new string(' ', padding)} {valueText}");
                }
            }

            return content.ToString();
        }
        catch (Exception ex)
        {
            Internals.Log?.Error("RestoreInfoDialog.GetOverviewTabContent: Exception: {0}", ex.Message);
            return null;
        }
    }

    private string? GetContentTabContent()
    {
        try
        {
            // Takes the first partition control, then the first DataGrid inside it. A missing or
            // empty grid returns null, which the caller reports as a copy failure.
            var partitionControl = FindVisualChild<DiskImagePartitionControl>(RestoreImagesInfoControl);
            if (partitionControl == null)
            {
                Internals.Log?.Warning("RestoreInfoDialog.GetContentTabContent: DiskImagePartitionControl not found");
                return null;
            }

            var dataGrid = FindVisualChild<DataGrid>(partitionControl);
            if (dataGrid == null || dataGrid.Items.Count == 0)
            {
                Internals.Log?.Warning("RestoreInfoDialog.GetContentTabContent: DataGrid not found or empty");
                return null;
            }

            return FormatDataGridContent(dataGrid, "Partition Information:");
        }
        catch (Exception ex)
        {
            Internals.Log?.Error("RestoreInfoDialog.GetContentTabContent: Exception: {0}", ex.Message);
            return null;
        }
    }

    private string? GetParentBackupsTabContent()
    {
        try
        {
            // Same pattern as the content tab, but searches the image list control.
            var imageListControl = FindVisualChild<ImageListControl>(RestoreImagesInfoControl);
            if (imageListControl == null)
            {
                Internals.Log?.Warning("RestoreInfoDialog.GetParentBackupsTabContent: ImageListControl not found");
                return null;
            }

            var dataGrid = FindVisualChild<DataGrid>(imageListControl);
            if (dataGrid == null || dataGrid.Items.Count == 0)
            {
                Internals.Log?.Warning("RestoreInfoDialog.GetParentBackupsTabContent: DataGrid not found or empty");
                return null;
            }

            return FormatDataGridContent(dataGrid, "Parent Backups:");
        }
        catch (Exception ex)
        {
            Internals.Log?.Error("RestoreInfoDialog.GetParentBackupsTabContent: Exception: {0}", ex.Message);
            return null;
        }
    }

    /// <summary>
    /// Builds tab-separated text: the title, a blank line, a header row, then one line per item.
    /// With visible columns Name and Size the header line is "Name\tSize". The header row is
    /// written only when at least one column is visible. Hidden columns are left out of both
    /// headers and rows.
    /// </summary>
    private string FormatDataGridContent(DataGrid dataGrid, string title)
    {
        StringBuilder content = new();
        content.AppendLine(title);
        content.AppendLine();

        // Get visible columns
        var visibleColumns = dataGrid.Columns.Where(c => c.Visibility == Visibility.Visible).ToList();
        
        // Add column headers
        if (visibleColumns.Count > 0)
        {
            var headers = new List<string>();
            foreach (var column in visibleColumns)
            {
                string header = GetColumnHeaderText(column);
                headers.Add(header);
            }
            content.AppendLine(string.Join("\t", headers));
        }

        // Add rows
        foreach (var item in dataGrid.Items)
        {
            // Skips the placeholder item a DataGrid adds when it allows new rows, since it carries
            // no data.
            if (item == CollectionView.NewItemPlaceholder)
                continue;

            var rowValues = new List<string>();
            foreach (var column in visibleColumns)
            {
                string cellValue = GetCellValue(item, column);
                rowValues.Add(cellValue);
            }
            
            // Only add if there's actual content
            if (rowValues.Any(v => !string.IsNullOrWhiteSpace(v)))
            {
                content.AppendLine(string.Join("\t", rowValues));
            }
        }

        return content.ToString();
    }

    /// <summary>
    /// Resolves header text in order: a plain string header, then the first TextBlock inside a
    /// FrameworkElement header, then Header.ToString(). Objects that don't override ToString yield
    /// their type name, and a null header yields an empty string.
    /// </summary>
    private string GetColumnHeaderText(DataGridColumn column)
    {
        // Try to get header text directly
        if (column.Header is string headerStr)
            return headerStr;

        // For template columns, try to extract from header template
        if (column.Header is FrameworkElement headerElement)
        {
            var textBlock = FindVisualChild<TextBlock>(headerElement);
            if (textBlock != null && !string.IsNullOrEmpty(textBlock.Text))
                return textBlock.Text;
        }

        // Fallback: string representation of the header
        return column.Header?.ToString() ?? string.Empty;
    }

    /// <summary>
    /// Reads a cell from the data item by reflection instead of from the rendered cell. Any
    /// exception is logged and an empty string returned, so one bad cell does not abort the whole
    /// copy.
    /// </summary>
    private string GetCellValue(object item, DataGridColumn column)
    {
        try
        {
            // Handle standard bound columns
            if (column is DataGridBoundColumn boundColumn)
            {
                if (boundColumn.Binding is Binding binding)
                {
                    // GetProperty looks up a single property name. A dotted or indexed path finds
                    // nothing, and because a bound column is not a template column, the cell then
                    // ends up empty.
                    var propertyInfo = item.GetType().GetProperty(binding.Path.Path);
                    if (propertyInfo != null)
                    {
                        var value = propertyInfo.GetValue(item);
                        // The converter runs only for non-null values, with string as the target
                        // type and the current culture. Null values become an empty string.
                        if (binding.Converter != null && value != null)
                        {
                            value = binding.Converter.Convert(value, typeof(string), binding.ConverterParameter, System.Globalization.CultureInfo.CurrentCulture);
                        }
                        return value?.ToString() ?? string.Empty;
                    }
                }
            }

            // Handle template columns
            if (column is DataGridTemplateColumn)
            {
                // Generic approach: try to extract value based on column's sort property or header
                // Try different common patterns based on column header
                string headerText = GetColumnHeaderText(column);
                
                // For "Name" column - typically has DisplayName property
                if (headerText.Contains("Name") || headerText.Contains("Namen"))
                {
                    var displayNameProp = item.GetType().GetProperty("DisplayName");
                    if (displayNameProp != null)
                    {
                        var value = displayNameProp.GetValue(item);
                        if (!string.IsNullOrEmpty(value?.ToString()))
                            return value?.ToString() ?? string.Empty;
                    }
                }
                
                // For dependency column - typically has DependencyNumber property
                if (!string.IsNullOrEmpty(column.SortMemberPath) && column.SortMemberPath == "DependencyNumber")
                {
                    var depNumberProp = item.GetType().GetProperty("DependencyNumber");
                    var showDepProp = item.GetType().GetProperty("ShowBackupDependency");
                    if (depNumberProp != null)
                    {
                        var value = depNumberProp.GetValue(item);
                        var showDep = showDepProp?.GetValue(item);
                        if (value != null)
                        {
                            return $"↓ {value}";
                        }
                        if (showDep is bool && (bool)showDep)
                        {
                            return "←";
                        }
                    }
                    return string.Empty;
                }
                
                // Fallback: try to get value by sort member path
                if (!string.IsNullOrEmpty(column.SortMemberPath))
                {
                    var propertyInfo = item.GetType().GetProperty(column.SortMemberPath);
                    if (propertyInfo != null)
                    {
                        var value = propertyInfo.GetValue(item);
                        return value?.ToString() ?? string.Empty;
                    }
                }
            }

            return string.Empty;
        }
        catch (Exception ex)
        {
            // Log but don't throw - return empty string to continue processing
            var headerText = column.Header?.ToString() ?? "unknown";
            Internals.Log?.Warning("RestoreInfoDialog.GetCellValue: Failed to get value for column \"{0}\": {1}", headerText, ex.Message);
            return string.Empty;
        }
    }

    private string? GetReportTabContent()
    {
        try
        {
            // Requires both the TextBox type and the name "ReportTextBlock", and returns its full
            // text unchanged.
            var textBox = FindVisualChild<TextBox>(RestoreImagesInfoControl, "ReportTextBlock");
            if (textBox == null)
            {
                Internals.Log?.Warning("RestoreInfoDialog.GetReportTabContent: ReportTextBlock not found");
                return null;
            }

            return textBox.Text;
        }
        catch (Exception ex)
        {
            Internals.Log?.Error("RestoreInfoDialog.GetReportTabContent: Exception: {0}", ex.Message);
            return null;
        }
    }

    /// <summary>
    /// Depth-first, pre-order search that returns the first match. When a name is given, the
    /// element must also be a FrameworkElement with exactly that Name. Only elements currently
    /// realised in the visual tree can be found. A null parent returns null.
    /// </summary>
    private static T? FindVisualChild<T>(DependencyObject? parent, string? name = null) where T : DependencyObject
    {
        if (parent == null) return null;

        for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
        {
            DependencyObject? child = VisualTreeHelper.GetChild(parent, i);

            if (child is T typedChild)
            {
                if (name == null)
                {
                    return typedChild;
                }

                if (child is FrameworkElement frameworkElement && frameworkElement.Name == name)
                {
                    return typedChild;
                }
            }

            // Recurses into every child, including a T whose name did not match, so a match nested
            // inside it can still be found.
            T? childOfChild = FindVisualChild<T>(child, name);
            if (childOfChild != null)
                return childOfChild;
        }

        return null;
    }

    #endregion
}
