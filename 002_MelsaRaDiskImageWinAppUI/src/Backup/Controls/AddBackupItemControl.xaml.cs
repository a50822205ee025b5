/*
 * Offers two buttons. Each click closes the hosting popup and then passes the choice to the owner
 * through a callback.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace MelsaRa.DiskImage.WinApp.UI.Backup.Controls;

/// <summary>
/// The Add button's popup on the file page: add a folder or files; the choice closes the popup.
/// </summary>
public partial class AddBackupItemControl : UserControl
{
    /// <summary>
    /// Set by the owner. When it is null, a click still closes the popup but does nothing else.
    /// </summary>
    public Action AddFolderCallback { get; set; }

    public Action AddFileCallback { get; set; }

    public AddBackupItemControl()
    {
        InitializeComponent();
        AddFolderButton.Content = MelsaRa.DiskImage.Resources.Properties.Resources.AddBackupItemControl_AddFolder;
        AddFileButton.Content = MelsaRa.DiskImage.Resources.Properties.Resources.AddBackupItemControl_AddFiles;
    }

    private void AddFolder_Click(object sender, RoutedEventArgs e)
    {
        ClosePopup();
        AddFolderCallback?.Invoke();
    }

    private void AddFile_Click(object sender, RoutedEventArgs e)
    {
        ClosePopup();
        AddFileCallback?.Invoke();
    }

    private void ClosePopup()
    {
        // This only closes a Popup that is the direct parent. Nested deeper, the click leaves the
        // popup open.
        if (Parent is Popup popup)
        {
            popup.IsOpen = false;
        }
    }
}
