/*
 * Lets the user pick a backup image and mount the drives or volumes chosen inside it, with
 * progress, a cancel button and a time limit. A path change loads a backup file and fills
 * MountImageControl with its volumes. The Mount button then asks for a password if the file is
 * encrypted, locks the inputs and calls MountImageAsync. MountImageAsync copies the selection into
 * MountVolumeInfo objects and runs DoProcessing on a pool thread. Results come back through a
 * Progress callback on the UI thread, which shows the outcome and closes the window. The two
 * threads share _cancellationTokenSource, the _closing flag and the
 * DiskImageEAL.OnWaitForMountedDevice hook.
 */
using System.Security;
using System.Windows;

using MelsaRa.DiskImage.EAL.Lib;
using MelsaRa.DiskImage.Resources.Properties;
using MelsaRa.DiskImage.Shared.Logic.Backup;
using BackupSet = MelsaRa.DiskImage.Shared.Logic.Backup.BackupSet;
using MelsaRa.DiskImage.Shared.Logic.Network;
using MelsaRa.DiskImage.Shared.Logic.Support;
using MelsaRa.DiskImage.Shared.UI.Support;
using MelsaRa.DiskImage.Shared.ViewModel;
using MelsaRa.DiskImage.WinApp.UI.Dialogs;
using static MelsaRa.Shared.Lib.Base.Logging.Internals;
using MelsaRa.Shared.Lib.UI.Dialogs;

namespace MelsaRa.DiskImage.WinApp.UI.Tools.MountImage;

using Shared = MelsaRa.Shared;

public partial class MountImageDialog : Window
{
    /// <summary>
    /// Created fresh by each MountImageAsync run that gets past the volume check. While it is null
    /// or already cancelled, the Cancel button closes the dialog instead of asking for
    /// cancellation.
    /// </summary>
    private CancellationTokenSource? _cancellationTokenSource;

    /// <summary>
    /// Joined with the user token into one linked token, so DoProcessing cannot tell the two apart.
    /// MountImageAsync separates them afterwards by checking the user source on its own.
    /// </summary>
    private const int MountOperationTimeoutSeconds = 300; // 5 minutes

    // Set by the report that closes the dialog; reports queued behind it find the window closed.
    private bool _closing;

    /// <summary>
    /// Only checks that the text names an existing file, local or on the network. Whether the file
    /// is a readable backup is decided later by BackupSet.CreateNewBackupFileFromFile.
    /// </summary>
    private bool IsValid => NetworkAwareFile.Exists(PathTextBox.Text);

    /// <summary>
    /// Null when the dialog opens without a file and no valid path has been entered yet;
    /// MountButton_Click then does nothing.
    /// </summary>
    private BackupFile? BackupFile { get; set; }

    /// <summary>
    /// Mount Image Dialog Constructor
    /// </summary>
    public MountImageDialog(BackupFile? backupFile = null)
    {
        // Must run before UpdateBackupFile, which writes to the named controls this call creates.
        InitializeComponent();
        BackupFile = backupFile;
        UpdateBackupFile();
    }

    /// <summary>
    /// Refreshes the current backup file and pushes its description, path and volume list into the
    /// controls, then re-evaluates the Mount button. Writing PathTextBox.Text here raises
    /// TextChanged, but the handler sees the same filename and does not reload.
    /// </summary>
    private void UpdateBackupFile()
    {
        if (BackupFile != null)
        {
            // Update Backup File to gain extra information
            BackupFile.Update(true);

            // do we have a description?
            if (!string.IsNullOrEmpty(BackupFile.Description))
            {
                DescriptionText.Text = BackupFile.Description;
                DescriptionGrid.Visibility = Visibility.Visible;
            }
            else
            {
                DescriptionGrid.Visibility = Visibility.Collapsed;
            }

            // update path from backup file
            PathTextBox.Text = BackupFile.Filename;

            // update included volumes
            if (BackupFile.BackedUpVolumesInFile != null)
            {
                // Handed over so that selection changes inside the control re-evaluate the Mount
                // button; it is set before Init fills the control.
                MountImageControl.UpdateButtonsCallback = UpdateButtons;
                MountImageControl.Init(new DiskImagePartitionCollectionViewModel(BackupFile.BackedUpVolumesInFile, true));
                MountImageControl.Visibility = Visibility.Visible;
            }
            else
            {
                // A backup without a volume list hides the selector, so nothing can be selected
                // and MountImageAsync stops at its empty-selection check.
                MountImageControl.Visibility = Visibility.Collapsed;
            }
        }
        else
        {
            MountImageControl.Visibility = Visibility.Collapsed;
        }

        // Runs on every branch, so the Mount button always matches the path shown after a load.
        UpdateButtons();
    }

    private void PathTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
    {
        // Half-typed paths fail IsValid and change nothing, so BackupFile keeps the last good file
        // until a complete existing path is entered.
        if (PathTextBox.Text != null)
        {
            // check if valid
            if (IsValid)
            {
                // Stops a reload when the text already matches the loaded file, which happens when
                // UpdateBackupFile writes the path itself.
                if (BackupFile?.Filename != PathTextBox.Text)
                {
                    // Create new BF out of this file and see if we can update the respective volumes
                    var backupFile = BackupSet.CreateNewBackupFileFromFile(PathTextBox.Text);

                    // invalid?
                    if (backupFile == null)
                    {
                        // An existing file that is not a usable backup ends the whole dialog
                        // rather than just rejecting the path.
                        Shared.Lib.UI.Dialogs.MessageBoxEx.Show(MelsaRa.DiskImage.Resources.Properties.Resources.MountImageDialog_Msg_InvalidFile, MelsaRa.DiskImage.Resources.Properties.Resources.MountImageDialog_Msg_InvalidFile_Title, MessageBoxButton.OK, MessageBoxImage.Error);

                        Close();

                        return;
                    }

                    // The new file replaces the old one before UpdateBackupFile rebuilds the
                    // volume list, so earlier selections are dropped.
                    BackupFile = backupFile;
                    UpdateBackupFile();
                }
            }
        }
    }

    private void BrowseForFile_Click(object sender, RoutedEventArgs e)
    {
        // Returns null when the user dismisses the file picker, leaving the current path and file
        // untouched.
        var filename = FileDialogs.BrowseForBackupFile(MelsaRa.DiskImage.Resources.Properties.Resources.BrowseForFile_MountImageFile_Title, true, false, true);
        if (filename != null)
        {
            // Setting the text raises TextChanged, which loads the chosen backup before the button
            // state is checked below.
            PathTextBox.Text = filename;
            UpdateButtons();
        }
    }


    /// <summary>
    /// Enables Mount and focuses it when the path exists; otherwise disables it and moves focus to
    /// Cancel. An empty volume selection is not checked here but in MountImageAsync.
    /// </summary>
    private void UpdateButtons()
    {
        if (IsValid)
        {
            MountButton.IsEnabled = true;
            MountButton.Focus();
        }
        else
        {
            MountButton.IsEnabled = false;
            CancelButton.Focus();
        }
    }

    private void CancelButton_Click(object sender, RoutedEventArgs e)
    {
        // True only while a run's token source exists and has not been cancelled yet. The button
        // disables itself so a second click cannot fire again while the cancel request is handled.
        if (_cancellationTokenSource is { IsCancellationRequested: false })
        {
            CancelButton.IsEnabled = false;
            CancelButton.Content = MelsaRa.DiskImage.Resources.Properties.Resources.MountImageDialog_Msg_Cancelling;
            Cancel();
        }
        else
        {
            // Closes with a false result when no run is active or a cancel was already requested.
            DialogResult = false;
            Close();
        }
    }

    /// <summary>
    /// An async void handler, so errors from the mount are handled inside MountImageAsync rather
    /// than surfacing here.
    /// </summary>
    private async void MountButton_Click(object sender, RoutedEventArgs e)
    {
        if (BackupFile != null)
        {
            SecureString? password = null;
            if (BackupFile.IsEncrypted)
            {
                // The password is asked for before any controls are locked, so dismissing the
                // prompt leaves the dialog exactly as it was.
                password = GetPassword();
                if (password == null)
                {
                    return;
                }
            }

            // visual update state - show progress bar
            ProgressGrid.Visibility = Visibility.Visible;
            // Stops a second mount or a path change during a run. RestoreUIState turns these back
            // on for the failure paths that keep the dialog open.
            MountButton.IsEnabled = false;
            PathTextBox.IsEnabled = false;
            BrowseForFile.IsEnabled = false;

            // Passes the SecureString on unchanged; it is only turned into plain text right before
            // each mount call inside DoProcessing.
            await MountImageAsync(BackupFile.Filename, password);
        }
    }

    /// <summary>
    /// Shows the PasswordDialog in Verify mode; cancelling it or closing it yields null, which
    /// aborts the mount.
    /// </summary>
    private SecureString? GetPassword()
    {
        var passwordDialog = new PasswordDialog(PasswordDialog.PasswordDialogEnum.Verify);
        return passwordDialog.ShowDialog() == true ? passwordDialog.SecurePassword : null;
    }

    /// <summary>
    /// External triggered cancellation of image mounting operation
    /// </summary>
    public void Cancel()
    {
        // tell ourselves to cancell the operation
        _cancellationTokenSource?.Cancel();

        // Cancelling the token first means progress reports that arrive after the abort already
        // take the cancelled branch. The abort call reaches work inside the disk library that does
        // not watch the token.
        DiskImageEAL.AbortCurrentProcessing();
    }

    /// <summary>
    /// Mount image async
    /// </summary>
    private async Task MountImageAsync(string filename, SecureString? password = null)
    {
        // how many volumes were selected to mount?
        Log?.Info($"Prepare mounting file: {filename}");

        // Read here on the UI thread, before any background work starts, because it comes from a
        // UI control.
        var volumes = MountImageControl.SelectedDrivesWithTargets;
        // Returns before a token source is created, so afterwards the Cancel button still closes
        // the dialog.
        if (volumes == null || volumes.Count == 0)
        {
            Log?.Error($"No drives selected for mounting file: {filename}");

            await Dispatcher.InvokeAsync(() =>
            {
                Shared.Lib.UI.Dialogs.MessageBoxEx.Show(MelsaRa.DiskImage.Resources.Properties.Resources.MountImageDialog_Msg_NoVolumeSelected, MelsaRa.DiskImage.Resources.Properties.Resources.MountImageDialog_Msg_MountingFailed_Title, MessageBoxButton.OK, MessageBoxImage.Error);

                // Restore UI state
                RestoreUIState(false);
            });

            return;
        }

        // Create a copy of selected volumes list to avoid threading issues
        // since we're accessing UI objects from the background task
        var volumesToMount = new List<MountVolumeInfo>();
        // For example, a selected drive with two selected partitions yields one drive entry,
        // because both partitions report their parent as selected.
        foreach (DiskImagePartitionViewModel volume in volumes)
        {
            // Skip volumes whose parent is already selected as target
            if (!volume.IsParentAsTargetSelected)
            {
                volumesToMount.Add(new MountVolumeInfo
                {
                    IsDrive = volume.IsDrive,
                    IsVolume = volume.IsVolume,
                    ImageDrive = volume.DiskImagePartition.ImageDrive,
                    ImageVolume = volume.DiskImagePartition.ImageVolume,
                    TargetLetter = volume.SelectedTargetItem?.ToString() ?? string.Empty,
                    VolumeName = volume.Name ?? MelsaRa.DiskImage.Resources.Properties.Resources.MountImageDialog_Msg_UnknownVolume
                });
            }
        }

        // Replaces the source from any earlier run, so Cancel and the progress callback only see
        // the current attempt.
        _cancellationTokenSource = new CancellationTokenSource();

        // Created on the UI thread, so each report is posted back to it in order. The first report
        // that decides the outcome sets _closing, and any reports still queued behind it return at
        // once.
        var progress = new Progress<(int percentage, bool? ok, string? description)>(state =>
        {
            if (_closing)
            {
                return;
            }
            // During mounting, the percentage is the library status cast to int by the wait hook
            // in DoProcessing.
            ProgressBar.Value = state.percentage;
            ProgressBarText.Text = $"{state.percentage}%";

            // check if we have been cancelled
            if (_cancellationTokenSource?.IsCancellationRequested == true)
            {
                // Cancellation is checked before the outcome, so a success report that arrives
                // after the user cancelled still shows the cancelled message. The catch block in
                // MountImageAsync sends (100, null, null) to reach this branch.
                _closing = true;
                // notify user for operation cancelled
                Shared.Lib.UI.Dialogs.MessageBoxEx.Show(MelsaRa.DiskImage.Resources.Properties.Resources.MountImageDialog_Msg_MountingCancelled, MelsaRa.DiskImage.Resources.Properties.Resources.MountImageDialog_Msg_MountingCancelled_Title, MessageBoxButton.OK, MessageBoxImage.Information);

                DialogResult = false;
                Close();
                return;
            }

            // did we succeed or did we fail?
            if (state.ok != null)
            {
                // A null ok marks a plain progress update; any true or false value ends the
                // dialog.
                _closing = true;
                var ok = state.ok.Value;

                // For example, ok=false with an empty description gives the generic failure text
                // with the path filled in, while ok=false with "Access denied" shows that text as
                // it is.
                var message = ok ? string.Format(MelsaRa.DiskImage.Resources.Properties.Resources.MountImageDialog_Msg_MountingSucceeded, PathTextBox.Text) : string.IsNullOrEmpty(state.description) ? string.Format(MelsaRa.DiskImage.Resources.Properties.Resources.MountImageDialog_Msg_MountingFailed, PathTextBox.Text) : state.description;
                var title = ok ? MelsaRa.DiskImage.Resources.Properties.Resources.MountImageDialog_Msg_MountingSucceeded_Title : MelsaRa.DiskImage.Resources.Properties.Resources.MountImageDialog_Msg_MountingFailed_Title;
                // Display final status update and indicate completion
                Shared.Lib.UI.Dialogs.MessageBoxEx.Show(message, title, MessageBoxButton.OK, ok ? MessageBoxImage.Information : MessageBoxImage.Error);

                // Passes the outcome to whoever opened the dialog: true only when every listed
                // entry was mounted or skipped.
                DialogResult = ok;
                Close();
            }
        });

        try
        {
            // Add timeout to the task
            using var timeoutCts = new CancellationTokenSource(TimeSpan.FromSeconds(MountOperationTimeoutSeconds));
            // Becomes cancelled when either the user cancels or the five-minute timer runs out. It
            // is disposed once the task ends, which is why DoProcessing clears the wait hook on
            // its way out.
            using var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(_cancellationTokenSource.Token, timeoutCts.Token);

            // DoProcessing only throws OperationCanceledException from its check between volumes;
            // other failures come back as false progress reports.
            await Task.Run(() => DoProcessing(progress, filename, password, volumesToMount, linkedCts.Token));
        }
        catch (OperationCanceledException) when (_cancellationTokenSource.IsCancellationRequested)
        {
            // Reached only when the user asked for cancellation. The final report below goes
            // through the callback's cancelled branch, which shows the message and closes.
            Log?.Info($"Mount operation cancelled by user: {filename}");

            await Dispatcher.InvokeAsync(() =>
            {
                ((IProgress<(int percentage, bool? ok, string? description)>)progress).Report((100, null, null));
            });
        }
        catch (OperationCanceledException)
        {
            // Cancellation without a user request means the timer fired. The dialog stays open
            // with its inputs unlocked so the user can try again.
            Log?.Error($"Mount operation timed out after {MountOperationTimeoutSeconds} seconds: {filename}");

            await Dispatcher.InvokeAsync(() =>
            {
                Shared.Lib.UI.Dialogs.MessageBoxEx.Show(MelsaRa.DiskImage.Resources.Properties.Resources.MountImageDialog_Msg_MountingTimeout, MelsaRa.DiskImage.Resources.Properties.Resources.MountImageDialog_Msg_MountingFailed_Title, MessageBoxButton.OK, MessageBoxImage.Error);

                // Restore UI state
                RestoreUIState(false);
            });
        }
        catch (Exception ex)
        {
            // Covers exceptions that escape DoProcessing's own handlers and shows them with the
            // generic failure text plus the exception message.
            Log?.Error($"Unexpected error during mount preparation: {ex.Message}", ex);

            await Dispatcher.InvokeAsync(() =>
            {
                Shared.Lib.UI.Dialogs.MessageBoxEx.Show(string.Format(MelsaRa.DiskImage.Resources.Properties.Resources.MountImageDialog_Msg_MountingFailed, filename) + "\n\n" + ex.Message,
                                MelsaRa.DiskImage.Resources.Properties.Resources.MountImageDialog_Msg_MountingFailed_Title,
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);

                // Restore UI state
                RestoreUIState(false);
            });
        }
    }

    /// <summary>
    /// Always hides progress and resets the Cancel button. The inputs are unlocked only when
    /// success is false, which is the value every call here passes.
    /// </summary>
    private void RestoreUIState(bool success)
    {
        // visual update state - hide progress bar and restore UI
        ProgressGrid.Visibility = Visibility.Hidden;
        if (!success)
        {
            MountButton.IsEnabled = true;
            PathTextBox.IsEnabled = true;
            BrowseForFile.IsEnabled = true;
        }

        CancelButton.IsEnabled = true;
        CancelButton.Content = Shared.Lib.UI.Properties.Resources.Button_Cancel;
    }

    /// <summary>
    /// Actual Mount Processing, executed in a background task
    /// </summary>
    private void DoProcessing(IProgress<(int percentage, bool? ok, string? description)> progress,
                              string filename,
                              SecureString? password,
                              List<MountVolumeInfo> volumesToMount,
                              CancellationToken cancellationToken)
    {
        // Runs on a pool thread and talks to the UI only through progress. Every exit except
        // cancellation sends one report with ok set. If every entry is skipped, the loop still
        // ends in a success report.
        try
        {
            Log?.Info($"Starting mount operation for file: {filename}, volumes to mount: {volumesToMount.Count}");

            // Validate preconditions
            if (App.DiskImageEAL == null)
            {
                Log?.Error("DiskImageEAL is not initialized");

                progress.Report((100, false, MelsaRa.DiskImage.Resources.Properties.Resources.MountImageDialog_Msg_EALNotInitialized));
                return;
            }

            // Checked again because the file may have gone between the UI check and the start of
            // background work.
            if (!NetworkAwareFile.Exists(filename))
            {
                Log?.Error($"Backup file does not exist: {filename}");

                progress.Report((100, false, MelsaRa.DiskImage.Resources.Properties.Resources.MountImageDialog_Msg_FileNotFound));
                return;
            }

            // Set up progress monitoring
            DiskImageEAL.OnWaitForMountedDevice = delegate (DiskImageEALStatus diskImageEALStatus)
            {
                // Check for cancellation
                if (cancellationToken.IsCancellationRequested)
                {
                    // The hook is how the library learns that a cancel was requested while it
                    // waits for a mounted device.
                    return DiskImageEALStatus.ResultEnum.Cancelled;
                }

                progress.Report(((int)diskImageEALStatus.Status, null, null));
                return DiskImageEALStatus.ResultEnum.Ok;
            };

            // Process each volume
            int processedCount = 0;
            foreach (var volume in volumesToMount)
            {
                // Counted before the checks, so log lines number entries from one; the first of
                // three reads 1/3.
                processedCount++;

                // Check for cancellation before each volume
                if (cancellationToken.IsCancellationRequested)
                {
                    Log?.Info($"Mount operation cancelled before mounting volume {processedCount}/{volumesToMount.Count}");
                    // MountImageAsync tells a user cancel from the timeout.
                    cancellationToken.ThrowIfCancellationRequested();
                }

                bool success = false;
                string volumeDescription = volume.VolumeName;

                try
                {
                    // A drive entry needs only its ImageDrive. A volume entry also needs a target
                    // letter; without one it falls through to the skip branch.
                    if (volume.IsDrive && volume.ImageDrive != null)
                    {
                        Log?.Info($"Mounting drive {processedCount}/{volumesToMount.Count}: {volumeDescription}");

                        string? passwordStr = null;
                        try
                        {
                            // A missing password turns into an empty string, so unencrypted images
                            // mount with "".
                            passwordStr = SecureStringEx.ConvertToString(password) ?? string.Empty;
                            var driveResult = volume.ImageDrive.MountFromImage(filename, passwordStr);
                            // A null result from MountFromImage is the only failure signal for the
                            // call; it is handled after the try block.
                            success = driveResult != null;
                        }
                        finally
                        {
                            passwordStr = null;
                        }

                        if (!success)
                        {
                            Log?.Error($"Failed to mount drive: {volumeDescription}");
                        }
                        else
                        {
                            Log?.Info($"Successfully mounted drive: {volumeDescription}");
                        }
                    }
                    else if (volume.IsVolume && volume.ImageVolume != null && !string.IsNullOrEmpty(volume.TargetLetter))
                    {
                        Log?.Info($"Mounting volume {processedCount}/{volumesToMount.Count}: {volumeDescription} to {volume.TargetLetter}");

                        string? passwordStr = null;
                        try
                        {
                            passwordStr = SecureStringEx.ConvertToString(password) ?? string.Empty;
                            var volumeResult = volume.ImageVolume.MountFromImage(filename, passwordStr, volume.TargetLetter);
                            success = volumeResult != null;
                        }
                        finally
                        {
                            passwordStr = null;
                        }

                        if (!success)
                        {
                            Log?.Error($"Failed to mount volume: {volumeDescription} to {volume.TargetLetter}");
                        }
                        else
                        {
                            Log?.Info($"Successfully mounted volume: {volumeDescription} to {volume.TargetLetter}");
                        }
                    }
                    else
                    {
                        Log?.Warning($"Skipping volume {processedCount}/{volumesToMount.Count} - invalid configuration: " +
                                   $"IsDrive={volume.IsDrive}, IsVolume={volume.IsVolume}, HasTarget={!string.IsNullOrEmpty(volume.TargetLetter)}");
                        // Skips the result check below, so an entry with a bad setup neither fails
                        // nor stops the run.
                        continue;
                    }
                }
                catch (UnauthorizedAccessException ex)
                {
                    // Any exception on one entry stops the whole run and sends one failure report.
                    // Entries mounted earlier in the loop are left as they are.
                    Log?.Error($"Access denied while mounting {volumeDescription}: {ex.Message}", ex);
                    progress.Report((100, false, MelsaRa.DiskImage.Resources.Properties.Resources.MountImageDialog_Msg_AccessDenied));
                    return;
                }
                catch (IOException ex)
                {
                    Log?.Error($"IO error while mounting {volumeDescription}: {ex.Message}", ex);
                    progress.Report((100, false, string.Format(MelsaRa.DiskImage.Resources.Properties.Resources.MountImageDialog_Msg_IOError, ex.Message)));
                    return;
                }
                catch (Exception ex)
                {
                    Log?.Error($"Error mounting {volumeDescription}: {ex.Message}", ex);
                    progress.Report((100, false, string.Format(MelsaRa.DiskImage.Resources.Properties.Resources.MountImageDialog_Msg_MountError, volumeDescription, ex.Message)));
                    return;
                }

                // Check result after mounting
                if (!success)
                {
                    // Stops at the first entry that returned null; later entries are not tried.
                    Log?.Error($"Mount failed for volume: {volumeDescription}");
                    progress.Report((100, false, string.Format(MelsaRa.DiskImage.Resources.Properties.Resources.MountImageDialog_Msg_VolumeMountFailed, volumeDescription)));
                    return;
                }
            }

            // Cleared before the success report so the library stops calling a hook that reports
            // into a dialog about to close.
            DiskImageEAL.OnWaitForMountedDevice = null;

            Log?.Info($"Mount operation completed successfully for file: {filename}");
            progress.Report((100, true, null));
        }
        catch (OperationCanceledException)
        {
            Log?.Info($"Mount operation cancelled: {filename}");

            DiskImageEAL.OnWaitForMountedDevice = null;

            // Rethrown so MountImageAsync can tell a user cancel from a timeout and react to each.
            throw; // Re-throw to be handled by outer catch
        }
        catch (Exception ex)
        {
            Log?.Error($"Unexpected error during mount processing: {ex.Message}", ex);

            DiskImageEAL.OnWaitForMountedDevice = null;

            // Sends the raw exception message as the description, which the callback shows in
            // place of the generic failure text.
            progress.Report((100, false, ex.Message));
        }
    }

    // Helper class to store volume information for processing
    private class MountVolumeInfo
    {
        /// <summary>
        /// A plain snapshot of each selected view model entry, built on the UI thread so the
        /// background loop does not read the view models.
        /// </summary>
        public bool IsDrive { get; set; }
        public bool IsVolume { get; set; }
        public ImageDrive? ImageDrive { get; set; }
        public ImageVolume? ImageVolume { get; set; }
        /// <summary>
        /// Empty when no target was chosen; DoProcessing then skips a volume entry, while a drive
        /// entry does not need a letter.
        /// </summary>
        public string TargetLetter { get; set; } = string.Empty;
        public string VolumeName { get; set; } = string.Empty;
    }
}
