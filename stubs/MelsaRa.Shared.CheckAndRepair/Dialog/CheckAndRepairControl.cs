// Stand-in for the maker's check-and-repair tool: pick a drive, and Windows' chkdsk checks and repairs it.
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MelsaRa.Shared.CheckAndRepair.Library;

namespace MelsaRa.Shared.CheckAndRepair.Dialog;

public static class CheckAndRepairControl
{
    public static bool? ShowDialog(CheckAndRepairParameters parameters)
    {
        var drives = new ComboBox { Margin = new Thickness(0, 0, 0, 10) };
        foreach (DriveInfo drive in DriveInfo.GetDrives().Where(d => d.DriveType == DriveType.Fixed && d.IsReady))
        {
            drives.Items.Add(drive.Name.TrimEnd('\\'));
        }
        drives.SelectedIndex = drives.Items.Count > 0 ? 0 : -1;
        var repair = new CheckBox { Content = "Repair errors (the drive may be checked at the next start)", Margin = new Thickness(0, 0, 0, 10) };
        var start = new Button { Content = "Check", MinWidth = 80, IsDefault = true, IsEnabled = drives.Items.Count > 0 };
        var window = new Window
        {
            Title = $"{parameters.ProductName} - Check and repair",
            SizeToContent = SizeToContent.WidthAndHeight,
            ResizeMode = ResizeMode.NoResize,
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
            Owner = Application.Current?.MainWindow is { IsVisible: true } main ? main : null,
            Content = new StackPanel { Margin = new Thickness(10), Children = { drives, repair, start } }
        };
        start.Click += (s, e) =>
        {
            string args = $"/k chkdsk {drives.SelectedItem}{(repair.IsChecked == true ? " /f" : " /scan")}";
            try
            {
                Process.Start(new ProcessStartInfo("cmd.exe", args) { UseShellExecute = true, Verb = "runas" });
                window.DialogResult = true;
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                MessageBox.Show(window, ex.Message, window.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        };
        return window.ShowDialog();
    }
}
