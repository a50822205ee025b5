/*
 * Lets the user pick a backup, image or virtual disk file and validate it on a worker thread,
 * showing progress and the outcome in this dialog. The Validate button builds a backup description
 * from the path and asks for a password if the file is encrypted. Validate then creates a
 * cancellation source and starts DoProcessing on a new thread. The worker hooks a static
 * DiskImageEAL status callback and relays each status value as a percentage through a Progress<T>
 * to the UI. A report that carries a result state ends the run. The CancellationTokenSource field
 * doubles as the "run in progress" flag that UpdateButtons and CancelButton_Click switch on.
 */
using System;
using System.Security;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using MelsaRa.DiskImage.EAL.Lib;
using MelsaRa.DiskImage.Resources.Properties;
using MelsaRa.DiskImage.Shared.Logic.Backup;
using BackupSet = MelsaRa.DiskImage.Shared.Logic.Backup.BackupSet;
using MelsaRa.DiskImage.Shared.UI.Support;
using MelsaRa.DiskImage.WinApp.UI.Dialogs;
using Logging = MelsaRa.Shared.Lib.Base.Logging;
using MelsaRa.Shared.Lib.UI.Dialogs;
using MelsaRa.Shared.Lib.UI.Support;
using MessageBoxImage = System.Windows.MessageBoxImage;
using DiskImageResources = MelsaRa.DiskImage.Resources.Properties;
using UIResources = MelsaRa.Shared.Lib.UI.Properties.Resources;

namespace MelsaRa.DiskImage.WinApp.UI.Tools.Validate;

public partial class ValidateDialog
{
    /// <summary>
    /// Non-null only while a run is active: it is set in Validate and cleared by
    /// UpdateButtons(true) after the final result has been shown.
    /// </summary>
    private CancellationTokenSource? CancellationTokenSource;
    /// <summary>
    /// Cancel only acts while this thread is alive.
    /// </summary>
    private Thread? WorkerThread;
    /// <summary>
    /// Evaluated on every read, so each UpdateButtons call checks for the file again using the
    /// current path text.
    /// </summary>
    private bool IsValid => MelsaRa.DiskImage.Shared.Logic.Network.NetworkAwareFile.Exists(PathTextBox.Text);

    public ValidateDialog()
    {
        InitializeComponent();
        WindowEx.CenterWindow(this);

        // Sets the Validate button and the Close caption for the initial path before any text
        // change has fired.
        UpdateButtons();
    }


    /// <summary>
    /// Each edit rechecks whether the typed path exists.
    /// </summary>
    private void PathTextBox_TextChanged(object sender, TextChangedEventArgs e)
        => UpdateButtons();

    private void BrowseForFile_Click(object sender, RoutedEventArgs e)
    {
        string? filename = FileDialogs.BrowseForBackupFile(DiskImageResources.Tools.BrowseForFile_ValidateFile_Title, true, true, true);
        // A null result means the browse was dismissed, and the current path is left as it is.
        if (filename == null)
        {
            return;
        }

        PathTextBox.Text = filename;
        UpdateButtons();
    }

    private void EnableProgressGrid(bool enable)
    {
        // Hidden rather than Collapsed, so the layout keeps the grid's space. The path inputs are
        // locked during a run, so the text still names the file being validated.
        ProgressGrid.Visibility = enable ? Visibility.Visible : Visibility.Hidden;
        ValidateButton.IsEnabled = !enable;
        PathTextBox.IsEnabled = !enable;
        BrowseForFile.IsEnabled = !enable;
    }

    /// <summary>
    /// A reset is done only after a run's final report. It drops the token, re-enables Cancel
    /// (which is disabled while a cancel is pending) and hides the progress area.
    /// </summary>
    private void UpdateButtons(bool reset = false)
    {
        if (reset)
        {
            CancellationTokenSource = null;
            CancelButton.IsEnabled = true;
            EnableProgressGrid(false);
        }

        // Validate is only offered for an existing path when no run is active; a non-null token
        // means a run is in progress. Focus stays in the path box while the user types into it.
        if (IsValid && CancellationTokenSource == null)
        {
            ValidateButton.IsEnabled = true;
            if (!PathTextBox.IsKeyboardFocused)
            {
                ValidateButton.Focus();
            }
        }
        else
        {
            ValidateButton.IsEnabled = false;
            if (!PathTextBox.IsKeyboardFocused)
            {
                CancelButton.Focus();
            }
        }

        // The same button cancels during a run and closes the dialog otherwise.
        CancelButton.Content = CancellationTokenSource != null ? UIResources.Button_Cancel : UIResources.Button_Close;
    }

    private void CancelButton_Click(object sender, RoutedEventArgs e)
    {
        if (CancellationTokenSource != null)
        {
            // Disabling the button stops repeated cancel requests while the worker winds down.
            // UpdateButtons(true) enables it again.
            CancelButton.IsEnabled = false;
            Cancel();
        }
        else
        {
            DialogResult = false;
            Close();
        }
    }

    private void ValidateButton_Click(object sender, RoutedEventArgs e)
    {
        // A null result means the path can't be read as a backup, and the whole dialog closes
        // after the error message.
        var backupFile = BackupSet.CreateNewBackupFileFromFile(PathTextBox.Text);
        if (backupFile == null)
        {
            //No valid file selected..
            MessageBoxEx.Show(DiskImageResources.Tools.ValidateDialog_Msg_InvalidFile, DiskImageResources.Tools.ValidateDialog_Msg_InvalidFile_Title,
                MessageBoxButton.OK, MessageBoxImage.Error);
            Close();
            return;
        }

        SecureString? password = null;
        if (backupFile.IsEncrypted)
        {
            password = GetPassword();
            // Declining the password prompt returns to the dialog without starting a run.
            if (password == null)
            {
                return;
            }
        }

        Validate(backupFile, password);
    }

    private SecureString? GetPassword()
    {
        PasswordDialog passwordDlg = new(PasswordDialog.PasswordDialogEnum.Verify);
        // ShowDialog returns a nullable bool, and a null result counts as declined.
        if (passwordDlg.ShowDialog().GetValueOrDefault())
        {
            return passwordDlg.SecurePassword;
        }

        return null;
    }

    public void Cancel()
    {
        // Does nothing when no run is active. Setting the token is what DoProcessing checks after
        // the engine call returns, and the abort asks the engine to stop its current work.
        if (WorkerThread?.IsAlive == true)
        {
            CancellationTokenSource?.Cancel();
            DiskImageEAL.AbortCurrentProcessing();
        }
    }
    private void Validate(BackupFile backupFile, SecureString? password = null)
    {
        Logging.Internals.Log?.Info($"Prepare validating file: {backupFile.Filename}, Type: {backupFile.FileType}");
        // Creating the token marks the run as active before UpdateButtons below disables Validate
        // and relabels the button Cancel.
        CancellationTokenSource = new CancellationTokenSource();
        // Progress<T> captures the UI thread's context here, so this handler can touch controls. A
        // null resultState is a progress-only report, while a value is the final outcome.
        var progress = new Progress<(int Percent, bool? resultState)>(progressState =>
        {
            ProgressBar.Value = progressState.Percent;
            ProgressBarText.Text = $"{progressState.Percent}%";

            // A cancelled run arrives as (100, false). Checking the token first shows the
            // cancelled message instead of the failure message.
            if (progressState.resultState.HasValue && CancellationTokenSource?.IsCancellationRequested == true)
            {
                MessageBoxEx.Show(DiskImageResources.Tools.ValidateDialog_Msg_ValidationCancelled,
                    DiskImageResources.Tools.ValidateDialog_Msg_ValidationCancelled_Title,
                    MessageBoxButton.OK, MessageBoxImage.Information);

                UpdateButtons(true);
            }
            else if (progressState.resultState.HasValue)
            {
                var succeeded = progressState.resultState.Value;
                var message = string.Format(succeeded ? DiskImageResources.Tools.ValidateDialog_Msg_ValidationSucceeded : DiskImageResources.Tools.ValidateDialog_Msg_ValidationFailed,
                    PathTextBox.Text);

                var title = succeeded ? DiskImageResources.Tools.ValidateDialog_Msg_ValidationSucceeded_Title : DiskImageResources.Tools.ValidateDialog_Msg_ValidationFailed_Title;

                MessageBoxEx.Show(message, title, MessageBoxButton.OK, succeeded ? MessageBoxImage.Information : MessageBoxImage.Error);
                UpdateButtons(true);
            }
        });

        EnableProgressGrid(true);

        UpdateButtons();

        WorkerThread = new Thread(() => DoProcessing(progress, backupFile, password));
        WorkerThread.Start();
    }
    /// <summary>
    /// Every path out of this method, the catch included, reports a final (100, result) tuple, so
    /// the dialog always leaves the running state.
    /// </summary>
    private void DoProcessing(IProgress<(int Percent, bool? resultState)> progress, BackupFile backupFile, SecureString? password)
    {
        try
        {
            Logging.Internals.Log?.Info($"Validate file: {backupFile.Filename}, Type: {backupFile.FileType}");

            if (App.DiskImageEAL == null)
            {
                Logging.Internals.Log?.Error("DiskImageEAL invalid");
                progress.Report((100, false));
                return;
            }

            int result;
            if (backupFile.IsFileBackup)
            {
                Logging.Internals.Log?.Info("Validating as file backup: " + backupFile.Filename);
                // The engine's status value is passed straight through as the percent. Returning
                // OK lets the engine carry on, and the static hook is cleared afterwards so that
                // later operations don't report into this dialog.
                DiskImageEAL.OnValidateBackupFile = diskImageEALStatus =>
                {
                    progress.Report(((int) diskImageEALStatus.Status, null));
                    return DiskImageEALStatus.ResultEnum.OK;
                };

                result = App.DiskImageEAL.ValidateBackup(backupFile.Filename, password);

                DiskImageEAL.OnValidateBackupFile = null;
            }
            else if (backupFile.IsImage || backupFile.IsVirtualDisk)
            {
                Logging.Internals.Log?.Info("Validating as image: " + backupFile.Filename);

                DiskImageEAL.OnValidateImagefile = diskImageEALStatus =>
                {
                    progress.Report(((int) diskImageEALStatus.Status, null));
                    return DiskImageEALStatus.ResultEnum.OK;
                };

                // Images and virtual disks share the image validation entry point.
                result = App.DiskImageEAL.ValidateImage(backupFile.Filename, password);

                DiskImageEAL.OnValidateImagefile = null;
            }
            else
            {
                Logging.Internals.Log?.Error($"Unknown file type: {backupFile.FileType}");
                progress.Report((100, false));
                return;
            }

            // A non-zero engine result means failure. A requested cancel is also reported as
            // false, and the progress handler turns that into the cancelled message.
            if (CancellationTokenSource?.IsCancellationRequested == true || result != 0)
            {
                Logging.Internals.Log?.Info("Validation failed: " + backupFile.Filename);
                progress.Report((100, false));
            }
            else
            {
                Logging.Internals.Log?.Info("Validation succeeded: " + backupFile.Filename);
                progress.Report((100, true));
            }
        }
        catch (Exception)
        {
            // Any exception, including one from the engine call, ends the run as a failed
            // validation.
            progress.Report((100, false));
        }
    }
}
