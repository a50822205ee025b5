using MelsaRa.DiskImage.EAL.Lib;
using MelsaRa.DiskImage.EAL.Lib.Support;
using MelsaRa.DiskImage.Resources.Properties;
using MelsaRa.Shared.Lib.Base.Help;
using MelsaRa.Shared.Lib.Base.Logging;
using MelsaRa.Shared.Lib.UI.Dialogs;
using MelsaRa.Shared.Lib.UI.Support;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace MelsaRa.DiskImage.WinApp.UI.Tools.ConnectNetworkDrive
{
    using Properties = MelsaRa.DiskImage.Resources.Properties;

    /// <summary>
    /// Interaction logic for ConnectNetworkDriveDialog.xaml
    /// </summary>
    public partial class ConnectNetworkDriveDialog : BaseHelpWindow
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectNetworkDriveDialog"/> class.
        /// </summary>
        public ConnectNetworkDriveDialog()
        {
            InitializeComponent();

            WindowEx.CenterWindow(this);

            Init();
        }

        /// <summary>
        /// Initializes the window.
        /// </summary>
        private void Init()
        {
            EnableUserPassword.IsChecked = false;

            InitDriveLetters();

            UpdateButtons();
        }

        /// <summary>
        /// Initializes available drive letters.
        /// </summary>
        private void InitDriveLetters()
        {
            DriveLetter.Items.Clear();

            // Each free letter is shown with a colon, e.g. "E:", and that text is later passed to
            // the connect call.
            foreach (string letter in GetAvailableDriveLetters())
            {
                DriveLetter.Items.Add(letter + ":");
            }

            // Default: last item
            if (DriveLetter.Items.Count > 0)
            {
                // The highest free letter is preselected, e.g. "Z:" when Z is unused.
                DriveLetter.SelectedIndex = DriveLetter.Items.Count - 1;
            }
        }

        /// <summary>
        /// Gets the available drive letters.
        /// </summary>
        /// <returns></returns>
        public static List<string> GetAvailableDriveLetters()
        {
            // 65 to 90 are the character codes of 'A' to 'Z'.
            var allLetters = Enumerable.Range(65, 26).Select(i => (char)i);
            // Drive names start with their letter (e.g. "C:\"), so the first character,
            // upper-cased, identifies the letter in use. Example: with C and D in use the result
            // is A, B, E, F, and so on through Z.
            var usedLetters = DriveInfo.GetDrives().Select(d => char.ToUpper(d.Name[0])).ToHashSet();
            return allLetters.Where(letter => !usedLetters.Contains(letter)).Select(letter => letter.ToString()).ToList();
        }

        /// <summary>
        /// Handles the Click event of the ButtonOK control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            // On failure the dialog stays open so the user can correct the input after the error
            // message.
            if (ConnectNetworkDrive())
            {
                DialogResult = true;

                Close();
            }
        }

        /// <summary>
        /// Connects the network drive.
        /// </summary>
        /// <returns></returns>
        private bool ConnectNetworkDrive()
        {
            if (IsInputValid)
            {
                // Credentials are sent only when the box is checked and a user name is given;
                // otherwise both user and password are null. The password may be empty.
                var result = HasUserCredentials ?
                                   DiskImageEAL.ConnectNetworkDrive(DriveLetter.Text, UNCPath.Text, User.Text, Password.SecurePassword.ConvertToString() ?? string.Empty)
                                   : DiskImageEAL.ConnectNetworkDrive(DriveLetter.Text, UNCPath.Text, null, null);

                // Successful?
                if (ErrorHandling.IsSuccess(result))
                {
                    MessageBoxEx.Show(Properties.Tools.ConnectNetworkDrive_Connect_Success, Properties.Tools.ConnectNetworkDrive_Connect_Success_Title, MessageBoxButton.OK, MessageBoxImage.Information);
                    return true;
                }

                // Define well-known error messages
                Internals.Log?.Error($"Error connecting network drive: {result}");

                string? errorText;
                var errorMappings = new Dictionary<ErrorHandling.ExitCodes, string>
                {
                    { ErrorHandling.ExitCodes.ERROR_ACCESS_DENIED, Properties.Tools.ConnectNetworkDrive_Error_AccessDenied },
                    { ErrorHandling.ExitCodes.ERROR_BAD_NET_NAME, Properties.Tools.ConnectNetworkDrive_Error_BadNetName },
                    { ErrorHandling.ExitCodes.ERROR_BAD_USERNAME, Properties.Tools.ConnectNetworkDrive_Error_BadUserName },
                    { ErrorHandling.ExitCodes.ERROR_INVALID_PASSWORD, Properties.Tools.ConnectNetworkDrive_Error_InvalidPassword }
                };

                // The result is cast through int to look it up; unmapped codes fall back to a
                // generic text that includes the raw code.
                if (!errorMappings.TryGetValue((ErrorHandling.ExitCodes)(int)result, out errorText))
                {
                    errorText = Properties.Tools.ConnectNetworkDrive_Error_Undefined + $" ({result})";
                }

                // Add additional content
                errorText += Environment.NewLine + Environment.NewLine + Properties.Tools.ConnectNetworkDrive_Error_Hint;

                // Report error message
                MessageBoxEx.Show(errorText, Properties.Tools.ConnectNetworkDrive_Error_Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // This is also reached when the input is invalid, without showing any message.
            return false;
        }

        /// <summary>
        /// Handles the Click event of the ButtonCancel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;

            Close();
        }

        /// <summary>
        /// Handles the PasswordChanged event of the Password control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void Password_PasswordChanged(object sender, RoutedEventArgs e)
        {
            UpdateButtons();
        }

        /// <summary>
        /// Update buttons.
        /// </summary>
        private void UpdateButtons()
        {
            // The user and password fields are editable only while the checkbox is checked.
            User.IsEnabled = Password.IsEnabled = EnableUserPassword.IsChecked == true;

            ButtonOK.IsEnabled = IsInputValid;
        }

        /// <summary>
        /// Window has been loaded.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            UNCPath.Focus();
        }

        /// <summary>
        /// Handles the TextChanged event of the UNCPath control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="TextChangedEventArgs"/> instance containing the event data.</param>
        private void UNCPath_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateButtons();
        }

        /// <summary>
        /// Handles the SelectionChanged event of the DriveLetter control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void DriveLetter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateButtons();
        }

        /// <summary>
        /// Handles the TextChanged event of the User control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="TextChangedEventArgs"/> instance containing the event data.</param>
        private void User_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateButtons();
        }

        /// <summary>
        /// User-password toggle button has been clicked.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void EnableUserPassword_Click(object sender, RoutedEventArgs e)
        {
            UpdateButtons();
        }

        /// <summary>
        /// Gets a value indicating whether [has user credentials].
        /// </summary>
        /// <value>
        /// <c>true</c> if [has user credentials]; otherwise, <c>false</c>.
        /// </value>
        private bool HasUserCredentials
        {
            get
            {
                // Only a non-empty user name is required; an empty password is still accepted.
                return EnableUserPassword.IsChecked == true && User.Text.Length > 0;
            }
        }

        /// <summary>
        /// Gets a value indicating whether input is valid.
        /// </summary>
        /// <value>
        /// <c>true</c> if [is input valid]; otherwise, <c>false</c>.
        /// </value>
        private bool IsInputValid
        {
            get
            {
                // A non-empty folder path is always required, and a user name is also required
                // once the checkbox is checked.
                return (UNCPath.Text.Length > 0 && (EnableUserPassword.IsChecked == false || HasUserCredentials));
            }
        }

    }
}
