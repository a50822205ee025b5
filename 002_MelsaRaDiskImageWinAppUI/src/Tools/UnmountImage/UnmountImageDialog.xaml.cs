/*
 * Lets the user pick mounted disk images or volumes and unmount them. The dialog is built from the
 * currently mounted partitions, and the Unmount button is enabled only while at least one entry is
 * ticked. Clicking it starts a worker thread that unmounts the selection one entry at a time and
 * stops at the first failure. The worker reports a single success flag through a Progress<bool>
 * created on the UI thread. That callback shows the result message and closes the dialog with a
 * matching DialogResult.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using MelsaRa.DiskImage.Shared.Configuration;
using MelsaRa.DiskImage.Shared.Logic.Backup;
using MelsaRa.DiskImage.Shared.ViewModel;
using MelsaRa.DiskImage.WinApp.UI.Main;
using MelsaRa.Shared.Lib.Base.Logging;
using Logging = MelsaRa.Shared.Lib.Base.Logging;
using MelsaRa.Shared.Lib.UI.Dialogs;
using MelsaRa.Shared.Lib.UI.Support;

namespace MelsaRa.DiskImage.WinApp.UI.Tools.UnmountImage
{
    /// <summary>
    /// Interaction logic for UnmountImageDialog.xaml
    /// </summary>
    public partial class UnmountImageDialog : Window
    {
        private Thread WorkerThread;
        /// <summary>
        /// Set by the Closed handler. The worker can finish after the user has already closed the
        /// window, and the progress callback then skips setting DialogResult and calling Close.
        /// </summary>
        private bool IsClosed;

        public UnmountImageDialog()
        {
            InitializeComponent();

            WindowEx.CenterWindow(this);

            Closed += (s, e) => IsClosed = true;

            Init();
        }

        private void Init()
        {
            // Only partitions that are mounted are offered, since there is nothing to unmount for
            // the rest.
            var diskImagePartitionList =
                SharedGlobals.DiskImageControl.DiskImagePartitionList.Where(p => p.IsMounted).ToList();

            if (diskImagePartitionList.Count > 0)
            {
                var sourceImageInfoList = new DiskImagePartitionCollectionViewModel(diskImagePartitionList);
                // Assigned before Init, because Init copies the callback into the inner control.
                UnmountImageControl.UpdateButtonsCallback = UpdateButtons;
                UnmountImageControl.Init(sourceImageInfoList);
                UnmountImageControl.Visibility = Visibility.Visible;
            }
            else
            {
                // With nothing mounted, the list is hidden and the control is never initialised,
                // so UpdateButtons below leaves Unmount disabled.
                UnmountImageControl.Visibility = Visibility.Collapsed;
            }

            UpdateButtons();
        }

        /// <summary>
        /// Runs once at start-up and again through the callback whenever the selection changes.
        /// Focus moves to whichever button the user can act on.
        /// </summary>
        private void UpdateButtons()
        {
            if (UnmountImageControl.AtLeastOneDriveSelected)
            {
                UnmountButton.IsEnabled = true;
                UnmountButton.Focus();
            }
            else
            {
                UnmountButton.IsEnabled = false;
                CancelButton.Focus();
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void UnmountImage()
        {
            Logging.Internals.Log?.Info("Prepare unmounting drives");

            // Progress<T> captures the UI thread's synchronization context here, so this handler
            // runs on the UI thread even though Report is called from the worker.
            var progress = new Progress<bool>(success =>
            {
                var message = string.Format(
                    success
                        ? global::MelsaRa.DiskImage.Resources.Properties.Resources.UnmountImageDialog_Msg_UnmountingSucceeded
                        : global::MelsaRa.DiskImage.Resources.Properties.Resources.UnmountImageDialog_Msg_UnmountingFailed, "");
                var msgCaption = success
                    ? global::MelsaRa.DiskImage.Resources.Properties.Resources.UnmountImageDialog_Msg_UnmountingSucceeded_Title
                    : global::MelsaRa.DiskImage.Resources.Properties.Resources.UnmountImageDialog_Msg_UnmountingFailed_Title;
                MessageBoxEx.Show(message, msgCaption, MessageBoxButton.OK,
                    success ? MessageBoxImage.Information : MessageBoxImage.Error, false);

                if (IsClosed)
                    return;
                DialogResult = success;
                Close();
            });

            // A new Thread is a foreground thread by default, so an unmount in progress keeps the
            // process alive until it finishes.
            WorkerThread = new Thread(() => { DoProcessing(progress); });
            WorkerThread.Start();
        }

        /// <summary>
        /// Runs on the worker thread. Every exit path, including the exception path, ends with a
        /// call to progress.Report, so the dialog always gets a result.
        /// </summary>
        private void DoProcessing(IProgress<bool> progress)
        {
            try
            {
                Logging.Internals.Log?.Info("Unmounting drives");

                // Check DiskImageEAL
                if (App.DiskImageEAL is null)
                {
                    Logging.Internals.Log?.Error("DiskImageEAL invalid");
                    progress.Report(false);
                    return;
                }

                // Builds a new collection from the ticked entries at this moment.
                var drivesToUnmount = UnmountImageControl.SelectedDrives;
                if (drivesToUnmount is null || drivesToUnmount.Count == 0)
                {
                    Logging.Internals.Log?.Error("No drives selected for unmounting");
                    progress.Report(false);
                    return;
                }

                bool success = true;

                foreach (var drive in drivesToUnmount.Cast<DiskImagePartitionViewModel>())
                {
                    // Starting at 0 means an entry that is already unmounted, or that is neither a
                    // drive nor a volume with a known parent, counts as success.
                    uint? result = 0; // Unmount always succeeds even if the drive was not mounted

                    if (drive.IsDrive && drive.DiskImagePartition.StorageObjectDrive is not null)
                    {
                        if (drive.DiskImagePartition.StorageObjectDrive.IsMounted())
                        {
                            Logging.Internals.Log?.Info($"Unmounting drive: {drive.DisplayName}");
                            result = drive.DiskImagePartition.StorageObjectDrive.Unmount();
                        }
                        else
                        {
                            Logging.Internals.Log?.Info($"Drive is not mounted, skipping unmount: {drive.DisplayName}");
                        }

                    }
                    else if (drive.IsVolume)
                    {
                        // The parent drive must be unmounted and not the volume directly, otherwise C# receives IntPtrZero
                        // where it expects a valid handle, and a crash occurs
                        if (drive.DiskImagePartition.ParentDisk?.StorageObjectDrive is not null)
                        {
                            if (drive.DiskImagePartition.ParentDisk.StorageObjectDrive.IsMounted())
                            {
                                Logging.Internals.Log?.Info($"Unmounting parent drive of volume: {drive.DisplayName}");
                                // Two selected volumes on the same disk unmount the disk only
                                // once. The first volume unmounts the parent, and the second finds
                                // it not mounted and keeps result 0.
                                result = drive.DiskImagePartition.ParentDisk.StorageObjectDrive.Unmount();
                            }
                            else
                            {
                                Logging.Internals.Log?.Info($"Parent drive of volume is not mounted, skipping unmount: {drive.DisplayName}");
                            }
                        }
                    }

                    // Unmount always succeeds even if the drive was not mounted
                    if (result != 0)
                    {
                        Logging.Internals.Log?.Error($"Unmounting drive failed: {drive.DisplayName}, ErrorCode: {result}");
                        success = false;
                        // Stops at the first failure. For example, with three entries where the
                        // second returns 5, the first stays unmounted, the third is never tried,
                        // and false is reported.
                        break;
                    }

                    Logging.Internals.Log?.Info($"Unmounting drive succeeded: {drive.DisplayName}");
                }

                if (success)
                {
                    Logging.Internals.Log?.Info("Unmount succeeded");
                }

                progress.Report(success);
            }
            catch (Exception ex)
            {
                // Any exception is logged and turned into a failure report, so the dialog does not
                // wait forever for a result.
                Logging.Internals.Log?.Error($"Unexpected error during unmount: {ex.Message}", ex);
                progress.Report(false);
            }
        }

        private void UnmountButton_Click(object sender, RoutedEventArgs e)
        {
            // Disabled first so a second click cannot start another worker while one is running.
            UnmountButton.IsEnabled = false;
            UnmountImage();
        }
    }
}
