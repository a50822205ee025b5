using System.Security;
using System.Windows;
using MelsaRa.Shared.Lib.UI.Support;

namespace MelsaRa.DiskImage.WinApp.UI.Dialogs;

/// <summary>
/// Asks for the password of an encrypted backup.
/// </summary>
public partial class PasswordDialog : Window
{
    public enum PasswordDialogEnum
    {
        /// <summary>The password of an existing backup, which the engine then checks.</summary>
        Verify
    }

    /// <summary>A read-only copy of the entered password; valid after ShowDialog returned true.</summary>
    public SecureString SecurePassword { get; private set; }

    public PasswordDialog(PasswordDialogEnum mode)
    {
        InitializeComponent();
        this.CenterWindow();
    }

    private void Password_PasswordChanged(object sender, RoutedEventArgs e)
    {
        OKButton.IsEnabled = Password.SecurePassword.Length > 0;
    }

    private void OKButton_Click(object sender, RoutedEventArgs e)
    {
        SecurePassword = Password.SecurePassword.Copy();
        SecurePassword.MakeReadOnly();
        DialogResult = true;
    }
}
