using Microsoft.Win32;
using MelsaRa.DiskImage.EAL.Lib;
using MelsaRa.DiskImage.EAL.Lib.Support;
using MelsaRa.DiskImage.Resources.Properties;
using MelsaRa.DiskImage.Shared.Logic.Backup;
using BackupSet = MelsaRa.DiskImage.Shared.Logic.Backup.BackupSet;
using MelsaRa.DiskImage.Shared.Logic.Network;
using MelsaRa.DiskImage.Shared.UI.Support;
using MelsaRa.DiskImage.WinApp.UI.Dialogs;
using MelsaRa.Shared.Lib.Base.FileEx;
using MelsaRa.Shared.Lib.Base.Logging;
using MelsaRa.Shared.Lib.UI.Dialogs;
using MelsaRa.Shared.Lib.UI.Support;
using System.Security;
using System.Threading;
using System.Windows;
using System.Windows.Controls;


namespace MelsaRa.DiskImage.WinApp.UI.Tools.ConvertToVirtualDisk
{
    using Properties = MelsaRa.DiskImage.Resources.Properties;

    /// <summary>
    /// Interaction logic for ConvertToVirtualDiskDialog.xaml
    /// </summary>
    public partial class ConvertToVirtualDiskDialog : Window
    {
        /// <summary>
        /// Create a new instance of ConvertToVirtualDiskDialog
        /// </summary>
        public ConvertToVirtualDiskDialog()
        {
            InitializeComponent();

            WindowEx.CenterWindow(this);

            UpdateButtons();
        }

        /// <summary>
        /// Handles the TextChanged event of the SourcePathTextBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="TextChangedEventArgs"/> instance containing the event data.</param>
        private void SourcePathTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Raised while this handler rewrites the target path, so the target handler does not
            // mistake that write for a user edit.
            SourcePathTextBox_Updating = true;

            // The target follows the source only until the user edits the target; after that,
            // source changes leave it alone.
            if (true != TargetPathTextBox_TextChangedByUser)
            {
                // Only the extension is swapped, so the VHDX lands next to the source, e.g.
                // "E:\Backups\disk.img" becomes "E:\Backups\disk.vhdx".
                var newTargetFile = Path.ChangeExtension(SourcePathTextBox.Text, ".vhdx");

                TargetPathTextBox.Text = newTargetFile;
            }

            UpdateButtons();

            // Cleared after UpdateButtons so every target change raised during this handler counts
            // as programmatic.
            SourcePathTextBox_Updating = false;
        }

        /// <summary>
        /// Handles the TextChanged event of the TargetPathTextBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="TextChangedEventArgs"/> instance containing the event data.</param>
        private void TargetPathTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only edits outside a source update mark the target as chosen by the user.
            if (SourcePathTextBox_Updating != true)
            {
                TargetPathTextBox_TextChangedByUser = true;

                UpdateButtons();
            }
        }

        /// <summary>
        /// Reports that the SourceBrowseForFile control was clicked.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void SourceBrowseForFile_Click(object sender, RoutedEventArgs e)
        {
            string filename = FileDialogs.BrowseForBackupFile(Properties.Tools.BrowseForFile_ConvertFile_Source_Title, true, true, false);

            if (filename != null)
            {
                SourcePathTextBox.Text = filename;
                UpdateButtons();
            }
        }

        /// <summary>
        /// Reports that the TargetBrowseForFile control was clicked.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void TargetBrowseForFile_Click(object sender, RoutedEventArgs e)
        {
            string filter = FileDialogs.BuildFileDialogFilter(true, DiskImageEAL.ImageFormat.VHDX, BackupSet.GetImageFormatExtension(DiskImageEAL.ImageFormat.VHDX));

            string? filename = FileDialogs.BrowseForBackupFileToSave(TargetPathTextBox.Text, filter);

            if (filename != null)
            {
                TargetPathTextBox.Text = filename;
                UpdateButtons();
            }
        }

        /// <summary>
        /// Enable "Progress-grid" or "File-Path-Entry"
        /// </summary>
        /// <param name="enable">TRUE = "Progress-grid", FALSE = "File-Path-Entry"</param>
        private void EnableProgressGrid(bool enable)
        {
            // Hidden rather than Collapsed keeps the reserved row, so the window height does not
            // jump when progress appears.
            ProgressGrid.Visibility = enable ? Visibility.Visible : Visibility.Hidden;

            ConvertButton.IsEnabled = !enable;
            SourcePathTextBox.IsEnabled = !enable;
            SourceBrowseForFile.IsEnabled = !enable;
            TargetPathTextBox.IsEnabled = !enable;
            TargetBrowseForFile.IsEnabled = !enable;
        }

        /// <summary>
        /// Updates all buttons.
        /// </summary>
        /// <param name="reset">If TRUE, it resets the token and restore the GUI.</param>
        private void UpdateButtons(bool reset = false)
        {
            // A reset drops the finished run's token, which turns Cancel back into Close and lets
            // Convert be enabled again.
            if (reset)
            {
                // Remove CancellationTokenSource
                CancellationTokenSource = null;

                // Recover button-state
                CancelButton.IsEnabled = true;
                // CancelButton was disabled by a cancel request and is re-enabled here with the
                // rest of the input controls.
                EnableProgressGrid(false);
            }

            // Convert is offered only when the paths are valid and no conversion is running (token
            // is null). Focus stays in a path box while the user types into it.
            bool typingPath = SourcePathTextBox.IsKeyboardFocused || TargetPathTextBox.IsKeyboardFocused;
            if (IsValid && CancellationTokenSource == null)
            {
                ConvertButton.IsEnabled = true;
                if (!typingPath)
                {
                    ConvertButton.Focus();
                }
            }
            else
            {
                ConvertButton.IsEnabled = false;
                if (!typingPath)
                {
                    CancelButton.Focus();
                }
            }

            // While a run is active the same button cancels it; otherwise it closes the dialog.
            CancelButton.Content = CancellationTokenSource != null ? MelsaRa.Shared.Lib.UI.Properties.Resources.Button_Cancel : MelsaRa.Shared.Lib.UI.Properties.Resources.Button_Close;
        }

        /// <summary>
        /// Gets a value indicating whether [is valid].
        /// </summary>
        /// <value><c>true</c> if [is valid]; otherwise, <c>false</c>.</value>
        private bool IsValid
        {
            get
            {
                // The source must already exist, while the target only needs to be a well-formed
                // path because it is created by the conversion.
                return NetworkAwareFile.Exists(SourcePathTextBox.Text) && FileOps.IsValidPathOrFilename(TargetPathTextBox.Text);
            }
        }

        /// <summary>
        /// Handles the Click event of the message-box controls.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Window is busy and do not want to get killed?
            if (CancellationTokenSource != null)
            {
                // Disabled so repeated clicks cannot cancel twice; UpdateButtons(reset: true)
                // enables it again once the outcome is shown.
                CancelButton.IsEnabled = false;

                Cancel();
            }
            else
            {
                DialogResult = false;

                Close();
            }
        }

        /// <summary>
        /// Convert the image to VHDX file format.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ConvertButton_Click(object sender, RoutedEventArgs e)
        {
            // A null result means the source could not be opened as a backup, which is handled
            // just below.
            var backupFile = BackupSet.CreateNewBackupFileFromFile(SourcePathTextBox.Text);

            var targetFile = TargetPathTextBox.Text;

            if (null == backupFile)
            {
                // File seems unavailable or invalid
                MessageBoxEx.Show(Properties.Tools.ConvertToVirtualDiskDialog_Msg_InvalidFile, Properties.Tools.ConvertToVirtualDiskDialog_Msg_InvalidFile_Title, MessageBoxButton.OK, MessageBoxImage.Error);

                // The dialog closes after an unusable source rather than letting the user pick
                // another file.
                Close();

                return;
            }

            // Need password
            SecureString? password = null;

            // Only encrypted images ask for a password; plain images pass null.
            if (backupFile.IsEncrypted)
            {
                password = GetPassword();

                // Null means the password dialog was dismissed, so the user stays in the dialog
                // and nothing starts.
                if (null == password)
                {
                    return;
                }
            }

            Convert(backupFile.Filename, targetFile, password);
        }

        /// <summary>
        /// Gets the password.
        /// </summary>
        /// <returns></returns>
        private SecureString? GetPassword()
        {
            var passwordDialog = new PasswordDialog(PasswordDialog.PasswordDialogEnum.Verify);

            // Show dialog
            if (passwordDialog.ShowDialog() == true)
            {
                // Password entered
                return passwordDialog.SecurePassword;
            }

            // Password missing
            return null;
        }

        /// <summary>
        /// Cancel the conversion process.
        /// </summary>
        public void Cancel()
        {
            // Acts only while the worker runs; the token marks the run as cancelled, and the
            // backend abort makes the blocking conversion call return early.
            if (WorkerThread?.IsAlive == true)
            {
                // Mark worker-thread as cancelled
                CancellationTokenSource?.Cancel(false);

                // Abort data-gathering
                DiskImageEAL.AbortCurrentProcessing();
            }
        }

        /// <summary>
        /// Control the conversion process.
        /// </summary>
        /// <param name="sourceFilename"></param>
        /// <param name="targetFilename"></param>
        /// <param name="password"></param>
        private void Convert(string sourceFilename, string targetFilename, SecureString? password = null)
        {
            Internals.Log?.Info("Prepare validating file: " + sourceFilename);

            // Created before UpdateButtons so Convert is disabled and the cancel button reads
            // "Cancel" for the whole run.
            CancellationTokenSource = new CancellationTokenSource();

            // Manage result
            var progressResult = new Progress<(    // Tuple
                int percentDone,                                // Field
                bool? conversionResult                      // Field
                )>(progressState =>                                // Action block of tuple
                {
                    // Progress<T> is built here on the UI thread, so this callback runs there and
                    // may touch controls even though reports come from the worker thread.
                    ProgressBar.Value = progressState.percentDone;
                    ProgressBarText.Text = $"{progressState.percentDone}%";

                    // Cancellation is checked first, so a cancelled run shows the cancelled
                    // message instead of a success or failure message.
                    if (progressState.conversionResult != null && CancellationTokenSource?.IsCancellationRequested == true)
                    {
                        // - Confirm outcome with a message-box
                        MessageBoxEx.Show(Properties.Tools.ConvertToVirtualDiskDialog_Msg_ConversionCancelled, Properties.Tools.ConvertToVirtualDiskDialog_Msg_ConversionCancelled_Title, MessageBoxButton.OK, MessageBoxImage.Information);

                        // Recover button-state
                        UpdateButtons(reset: true);
                    }
                    else if (progressState.conversionResult != null)
                    {
                        // A null conversionResult marks an ordinary progress tick; only a true or
                        // false ends the run.
                        var isSuccessful = progressState.conversionResult ?? false;

                        var resultText = (isSuccessful ? string.Format(Properties.Tools.ConvertToVirtualDiskDialog_Msg_ConversionSucceeded, sourceFilename, targetFilename) :
                                                         string.Format(Properties.Tools.ConvertToVirtualDiskDialog_Msg_ConversionFailed, sourceFilename));

                        var resultCaption = isSuccessful ? Properties.Tools.ConvertToVirtualDiskDialog_Msg_ConversionSucceeded_Title : Properties.Tools.ConvertToVirtualDiskDialog_Msg_ConversionFailed_Title;

                        // - Confirm outcome with a message-box
                        MessageBoxEx.Show(resultText, resultCaption, MessageBoxButton.OK, isSuccessful ? MessageBoxImage.Information : MessageBoxImage.Error);

                        // Recover button-state
                        UpdateButtons(reset: true);
                    }
                }
            );

            // The input fields are locked before the worker starts so the paths cannot change
            // mid-run.
            EnableProgressGrid(true);
            UpdateButtons();

            // The conversion blocks, so it runs on its own thread to keep the window responsive
            // and cancellable.
            WorkerThread = new Thread(() => { DoProcessing(progressResult, sourceFilename, password, targetFilename); });
            WorkerThread.Start();
        }

        /// <summary>
        /// Request the actual conversion process from the EAL-Backend.
        /// </summary>
        /// <param name="progress"></param>
        /// <param name="sourceFilename"></param>
        /// <param name="password"></param>
        /// <param name="targetFilename"></param>
        private void DoProcessing(IProgress<(int percentDone, bool? conversionResult)> progress, string sourceFilename, SecureString? password, string targetFilename)
        {
            try
            {
                Internals.Log?.Info("Convert file: " + sourceFilename);

                // EAL-Backend available?
                if (App.DiskImageEAL == null)
                {
                    Internals.Log?.Error("DiskImageEAL invalid");

                    // Every exit path reports a final true or false so the GUI leaves the busy
                    // state.
                    progress.Report((100, false));
                    return;
                }

                // Inform GUI about progress
                DiskImageEAL.OnReadDataFromImage = (DiskImageEALStatus diskImageEALStatus) =>
                {
                    // The backend status is cast to int and used directly as the percentage; null
                    // keeps this report a plain progress tick.
                    progress.Report(((int)diskImageEALStatus.Status, null));

                    // SUCCEEDED is returned so the backend keeps going; stopping is left to
                    // AbortCurrentProcessing.
                    return DiskImageEALStatus.ResultEnum.SUCCEEDED;
                };

                // The backend takes the password as a plain string, and an empty string when the
                // image has none.
                int result = App.DiskImageEAL.ConvertToVHDX(sourceFilename, password?.ConvertToString() ?? string.Empty, targetFilename, string.Empty);

                // Inform GUI about successful result-state
                DiskImageEAL.OnReadDataFromImage = null;

                // Evaluate EAL-result
                if (CancellationTokenSource?.IsCancellationRequested == true || (0 != result))
                {
                    Internals.Log?.Info("Conversion failed: " + sourceFilename);

                    progress.Report((100, false));
                    return;
                }

                Internals.Log?.Info("Conversion succeeded: " + sourceFilename);

                progress.Report((100, true));
            }

            catch
            {
                // Any exception is reported as a failure so the dialog still restores its buttons.
                progress.Report((100, false));
            }
        }

        // Private
        private bool SourcePathTextBox_Updating = false;
        private bool TargetPathTextBox_TextChangedByUser = false;
        private CancellationTokenSource? CancellationTokenSource;
        private Thread? WorkerThread;

    }
}
