using System.Windows;
using MelsaRa.DiskImage.Shared.Configuration;

namespace MelsaRa.DiskImage.WinApp.UI.Dialogs;

/// <summary>
/// Asks what to do with the backup file given on the command line (/FILE: or a bare path).
/// </summary>
public partial class ChooseOptionDialog : Window
{
    public ChooseOptionDialog()
    {
        InitializeComponent();
        FileName.Text = App.Params.Filename;
    }

    public AppParameters.FileOpenAction SelectedOption { get; private set; } = AppParameters.FileOpenAction.ShowOpenDialog;

    private void OKButton_Click(object sender, RoutedEventArgs e)
    {
        SelectedOption = Option_Mount.IsChecked == true ? AppParameters.FileOpenAction.CreateVirtualDrive
            : Option_Restore.IsChecked == true ? AppParameters.FileOpenAction.OpenFindSehuerDevicesDialog
            : AppParameters.FileOpenAction.OpenBackupOptions;
        DialogResult = true;
    }
}
