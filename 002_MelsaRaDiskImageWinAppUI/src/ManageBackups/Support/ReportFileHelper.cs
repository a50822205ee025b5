/*
 * Writes a report's text into a small HTML page inside a pre element, either to a file the user
 * picks or to the temp folder before opening it in the browser. Both paths share Write, which logs
 * and shows failures and returns false.
 */
using System.Text;
using System.Windows;
using MelsaRa.DiskImage.Shared.ViewModel;
using MelsaRa.Shared.Lib.Base.Support;
using MelsaRa.Shared.Lib.UI.Dialogs;
using Microsoft.Win32;
using Logging = MelsaRa.Shared.Lib.Base.Logging;

namespace MelsaRa.DiskImage.WinApp.UI.ManageBackups.Support;

using Texts = MelsaRa.DiskImage.Resources.Properties.Resources;

/// <summary>
/// A report as an HTML page (its headings in bold, as ReportFile.Read gives them for markup):
/// saved where the user chooses, or opened in the default browser.
/// </summary>
internal static class ReportFileHelper
{
    internal static bool SaveReportAs(ReportFileViewModel item)
    {
        var dialog = new SaveFileDialog
        {
            Filter = "HTML (*.html)|*.html",
            FileName = $"{item.DisplayBackupTitle} {item.ReportCreatedTime:yyyy-MM-dd HHmmss}.html",
        };
        return dialog.ShowDialog() == true && Write(item, dialog.FileName);
    }

    internal static void OpenReport(ReportFileViewModel item)
    {
        // Named after the report file, so opening the same report again overwrites the same temp
        // file.
        string file = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(item.ReportFile.Filename) + ".html");
        if (Write(item, file))
            Browser.OpenBrowser(file);
    }

    private static bool Write(ReportFileViewModel item, string file)
    {
        string text = item.ReportFile.Read(false);
        try
        {
            // A report that cannot be read becomes an IOException, so it takes the same
            // log-and-message path as a failed write.
            if (text == null)
                throw new IOException("Report could not be read: " + item.ReportFile.Filename);
            File.WriteAllText(file, $"<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>{item.DisplayBackupTitle}</title></head>\n<body><pre>\n{text}</pre></body></html>\n", Encoding.UTF8);
            return true;
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            Logging.Internals.Log?.Error("Report could not be written: " + file, ex);
            MessageBoxEx.Show(string.Format(Texts.ReportFileHelper_Failed, file), Texts.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            return false;
        }
    }
}
