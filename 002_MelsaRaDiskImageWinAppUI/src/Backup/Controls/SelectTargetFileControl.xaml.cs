/*
 * Lets the user choose a backup target file, by typing or browsing, and shows at most one of three
 * status markers for it. Each check calls PathValidator.CheckPath with the current path and
 * RequiredSpace, then invokes UpdateButtonsCallback so the host can refresh its buttons. Init
 * should run first, since it sets the image flag, format and required space that browsing and
 * checking read. Typing restarts a 500 ms DispatcherTimer; when it fires or the box loses focus,
 * the check runs on a worker thread, while UpdateStatus checks synchronously. The timer and a
 * shared CancellationTokenSource let a newer check or keystroke discard an older check's result.
 */
using MelsaRa.DiskImage.EAL.Lib;
using MelsaRa.DiskImage.Shared.Logic.Backup;
using MelsaRa.DiskImage.Shared.Logic.Support;
using MelsaRa.DiskImage.Shared.UI.Support;
using MelsaRa.Shared.Lib.Support;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using BackupSet = MelsaRa.DiskImage.Shared.Logic.Backup.BackupSet;

namespace MelsaRa.DiskImage.WinApp.UI.Backup.Controls
{
    /// <summary>
    /// Interaction logic for SelectTargetFileControl.xaml
    /// </summary>
    public partial class SelectTargetFileControl : UserControl
    {
        /// <summary>
        /// The timer is created stopped; only PathTextBox_TextChanged starts it, and each later
        /// check stops it again.
        /// </summary>
        public SelectTargetFileControl()
        {
            InitializeComponent();
            
            // Initialize debounce timer
            _debounceTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(500)
            };
            _debounceTimer.Tick += DebounceTimer_Tick;
        }

        private bool IsImage;
        /// <summary>
        /// Nullable until Init sets it; passed to the dialog filter and to the image extension
        /// lookup.
        /// </summary>
        private DiskImageEAL.ImageFormat? ImageFormat;
        private readonly DispatcherTimer _debounceTimer;
        /// <summary>
        /// Source of the most recent asynchronous check; cancelling it marks that check's result as
        /// stale so it is never shown.
        /// </summary>
        private CancellationTokenSource? _validationCts;

        /// <summary>
        /// Assigning Path writes the text box, which raises TextChanged and starts the timer; the
        /// UpdateStatus call right after stops it and checks at once.
        /// </summary>
        public void Init(bool isImage, DiskImageEAL.ImageFormat imageFormat, string path, ulong? requiredSpace)
        {
            IsImage = isImage;
            ImageFormat = imageFormat;
            Path = path;

            UpdateStatus(requiredSpace);
        }

        public Action? UpdateButtonsCallback { get; set; }

        /// <summary>
        /// Reading returns the sanitized form of the box text, but writing stores the value as
        /// given, so the box keeps what was typed.
        /// </summary>
        public string Path
        {
            get
            {
                return SanitizeFilePath(PathTextBox.Text);
            }
            set
            {
                PathTextBox.Text = value;
            }
        }

        /// <summary>
        /// Trims trailing spaces and dots from the name and surrounding ones from the extension;
        /// for example C:\B\disk. .obk with a trailing space gives extension ".obk " and name
        /// "disk. ", which become C:\B\disk.obk.
        /// </summary>
        private static string SanitizeFilePath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }

            try
            {
                string? directory = System.IO.Path.GetDirectoryName(path);
                string filename = System.IO.Path.GetFileName(path);

                string filenameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(filename);
                string extension = System.IO.Path.GetExtension(filename);

                filenameWithoutExtension = filenameWithoutExtension.TrimEnd(' ', '.');

                if (!string.IsNullOrEmpty(extension))
                {
                    // The leading dot is dropped before trimming, so an extension of only dots and
                    // spaces becomes empty and is left off: "name.. " ends as "name".
                    extension = extension[1..].Trim(' ', '.'); 
                    if (!string.IsNullOrEmpty(extension))
                    {
                        extension = "." + extension;
                    }
                }
                
                filename = filenameWithoutExtension + extension;

                return directory != null ? System.IO.Path.Combine(directory, filename) : filename;
            }
            catch
            {
                return path;
            }
        }

        public ulong? RequiredSpace { get; private set; }

        /// <summary>
        /// Runs a fresh synchronous check on every read instead of reusing the shown status, so it
        /// reflects the current text even while a debounced check is pending.
        /// </summary>
        public bool IsValid
        {
            get
            {
                PathCheckResult result = PathValidator.CheckPath(Path, RequiredSpace);
                
                // Valid results: path exists with write permission, path doesn't exist but will be created, or not enough disk space
                // Invalid results: all others
                return result == PathCheckResult.PathExistsAndHasWritePermission ||
                       result == PathCheckResult.PathDoesNotExistButWillBeCreated ||
                       result == PathCheckResult.NotEnoughDiskSpace;
            }
        }

        private ulong FreeSpaceOnTarget
        {
            get
            {
                try
                {
                    // Any exception while reading the drive is reported as zero free bytes.
                    return new DriveInfoEx(Path).AvailableFreeSpace;
                }
                catch (ArgumentException)
                {
                    return 0;
                }
                catch (UnauthorizedAccessException)
                {
                    return 0;
                }
                catch (System.IO.IOException)
                {
                    return 0;
                }
                catch (Exception)
                {
                    return 0;
                }
            }
        }

        private bool IsEnoughFreeSpaceAvailable
        {
            get
            {
                // True when no requirement is set; otherwise free space must strictly exceed it,
                // so 100 free bytes against 100 required gives false.
                return RequiredSpace == null || FreeSpaceOnTarget > RequiredSpace;
            }
        }

        private void BrowseForFile_Click(object sender, RoutedEventArgs e)
        {
            // The filter is built from the image flag, format and Extension; a null result leaves
            // the path and status unchanged.
            string path = FileDialogs.BrowseForBackupFileToSave(Path, FileDialogs.BuildFileDialogFilter(IsImage, ImageFormat, Extension));
            if(path != null)
            {
                Path = path;
                UpdateStatus();
            }
        }

        /// <summary>
        /// Stopping the timer and cancelling the pending check first keeps an older asynchronous
        /// result from overwriting this one.
        /// </summary>
        public void UpdateStatus(ulong? requiredSpace = null)
        {
            // Cancel any pending validation
            _debounceTimer.Stop();
            _validationCts?.Cancel();

            // A null argument keeps the stored RequiredSpace instead of clearing it, so later
            // calls without one still check against the size from Init.
            if (requiredSpace != null)
            {
                RequiredSpace = requiredSpace;
            }
            else
            {
                requiredSpace = RequiredSpace;
            }

            // Hiding all markers first leaves at most one visible after the switch; success, or
            // any result without a case, shows none.
            NotEnoughDiskSpace.Visibility = PathWillBeCreated.Visibility = InvalidPath.Visibility = Visibility.Hidden;

            PathCheckResult result = PathValidator.CheckPath(Path, requiredSpace);
            switch(result)
            {
                case PathCheckResult.NotEnoughDiskSpace:
                    NotEnoughDiskSpace.Visibility = Visibility.Visible;
                    break;
                case PathCheckResult.PathDoesNotExistButWillBeCreated:
                    PathWillBeCreated.Visibility = Visibility.Visible;
                    break;
                case PathCheckResult.PathExistsButNoDirectory:
                case PathCheckResult.PathExistsButNoWritePermission:
                case PathCheckResult.InvalidFilename:
                case PathCheckResult.InvalidPath:
                case PathCheckResult.EmptyPath:
                    InvalidPath.Visibility = Visibility.Visible;
                    break;
                case PathCheckResult.PathExistsAndHasWritePermission:
                    // All green - nothing to display
                    break;
            }

            // Call the callback if it exists
            UpdateButtonsCallback?.Invoke();
        }

        /// <summary>
        /// Every change, including assignments through Path, pushes the check back another 500 ms,
        /// so it runs only after typing pauses.
        /// </summary>
        private void PathTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Restart debounce timer on each keystroke
            _debounceTimer.Stop();
            _validationCts?.Cancel();
            _debounceTimer.Start();
        }

        private async void DebounceTimer_Tick(object? sender, EventArgs e)
        {
            // Stopping here makes the timer fire once per pause rather than repeating.
            _debounceTimer.Stop();
            await UpdateStatusAsync();
        }

        private async Task UpdateStatusAsync()
        {
            // Cancel previous validation and create new cancellation token
            _validationCts?.Cancel();
            _validationCts?.Dispose();
            
            // The local copy matters: after the await this call tests its own source, while the
            // field may already hold a newer call's source.
            var cts = new CancellationTokenSource();
            _validationCts = cts;

            // Both are read on the UI thread before the hop, because Path reads the text box,
            // which a worker thread may not touch.
            string path = Path;
            ulong? requiredSpace = RequiredSpace;

            PathCheckResult result;
            
            try
            {
                // The token only prevents a check that has not started yet; a check already
                // running completes, and the test below discards its result.
                result = await Task.Run(() => PathValidator.CheckPath(path, requiredSpace), cts.Token);
            }
            catch (OperationCanceledException)
            {
                return; // Validation was cancelled
            }

            // A newer keystroke or check cancelled this source while it ran, so its result is
            // stale and the UI is left as is.
            if (cts.IsCancellationRequested)
            {
                return;
            }

            NotEnoughDiskSpace.Visibility = PathWillBeCreated.Visibility = InvalidPath.Visibility = Visibility.Hidden;

            switch(result)
            {
                case PathCheckResult.NotEnoughDiskSpace:
                    NotEnoughDiskSpace.Visibility = Visibility.Visible;
                    break;
                case PathCheckResult.PathDoesNotExistButWillBeCreated:
                    PathWillBeCreated.Visibility = Visibility.Visible;
                    break;
                case PathCheckResult.PathExistsButNoDirectory:
                case PathCheckResult.PathExistsButNoWritePermission:
                case PathCheckResult.InvalidFilename:
                case PathCheckResult.InvalidPath:
                case PathCheckResult.EmptyPath:
                    InvalidPath.Visibility = Visibility.Visible;
                    break;
                case PathCheckResult.PathExistsAndHasWritePermission:
                    // All green - nothing to display
                    break;
            }

            // Call the callback if it exists
            UpdateButtonsCallback?.Invoke();
        }

        /// <summary>
        /// Leaving the box skips the remaining wait so the status is current before the user moves
        /// on.
        /// </summary>
        private async void PathTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Cancel debounce timer and validate immediately
            _debounceTimer.Stop();
            await UpdateStatusAsync();
        }

        private string Extension
        {
            get
            {
                // Non-image backups always use ".obk"; image backups take the extension for the
                // format set by Init.
                if(IsImage == false)
                {
                    return ".obk";
                }

                return BackupSet.GetImageFormatExtension(ImageFormat);
            }
        }
    }
}
