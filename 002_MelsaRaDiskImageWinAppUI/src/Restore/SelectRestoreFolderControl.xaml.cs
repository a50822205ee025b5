/*
 * Lets the user pick a restore target folder, either typed into the text box or chosen with a
 * folder dialog, and shows two warnings: one for an invalid drive and one for too little free
 * space compared with RequiredSpace. Typing restarts a 500 ms debounce timer, and when that timer
 * fires or the box loses focus, UpdateStatusAsync runs the drive checks on the thread pool. Each
 * run gets a fresh CancellationTokenSource and cancels the one before it, so only the newest run
 * updates the warnings. Choosing a folder through the dialog validates at once, on the UI thread,
 * through UpdateStatus. Both paths end by invoking UpdateButtonsCallback so the host can read
 * IsTargetPathValid again.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using MelsaRa.Shared.Lib.Support;
using MelsaRa.DiskImage.Shared.UI.Support;
using MelsaRa.DiskImage.EAL.Lib;
using System.Windows.Threading;
using System.Threading;
using System.Threading.Tasks;

namespace MelsaRa.DiskImage.WinApp.UI.Restore
{
    /// <summary>
    /// SelectRestoreFolderControl
    /// </summary>
    public partial class SelectRestoreFolderControl : UserControl
    {
        /// <summary>
        /// Restarted on every edit, so validation runs only after 500 ms without typing; it is also
        /// stopped before any direct validation so that a pending tick does not run the checks a
        /// second time.
        /// </summary>
        readonly DispatcherTimer _debounceTimer;
        /// <summary>
        /// Belongs to the newest validation run; cancelling it makes an older run that is still
        /// awaiting skip its UI update.
        /// </summary>
        CancellationTokenSource? _validationCts;

        /// <summary>
        /// Erroraktualisierung
        /// </summary>
        public Action? UpdateButtonsCallback { get; set; }
        /// <summary>
        /// Ordnername aus TargetPath
        /// </summary>
        public string FolderName { get => TargetPath.Text; private set => TargetPath.Text = value; }

        /// <summary>
        /// Größe im Zielpfad
        /// </summary>
        public ulong? RequiredSpace { get; private set; }

        /// <summary>
        /// Zielpfad gültig?
        /// </summary>
        public bool IsTargetPathValid
        {
            get
            {
                try
                {
                    // Any exception from building or querying DriveInfoEx counts as an invalid
                    // path, so this getter never throws to its callers.
                    return new DriveInfoEx(FolderName).IsValid;
                }
                catch (ArgumentException)
                {
                    //"Drive" ist leer oder enthält ungültige Zeichen. 
                    return false;
                }
                catch (UnauthorizedAccessException)
                {
                    //Der Aufrufer hat nicht die erforderliche Berechtigung
                    return false;
                }
                catch (IOException)
                {
                    //Der "drive" ist nicht vorhanden, oder es ist ein Mapping nicht vorhanden. 
                    return false;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }
        private ulong FreeSpaceOnTarget
        {
            get
            {
                try
                {
                    // Returns 0 on any failure, so whenever RequiredSpace is set, an unreadable
                    // drive fails the space check.
                    return new DriveInfoEx(FolderName).AvailableFreeSpace;
                }
                catch (ArgumentException)
                {
                    //"Drive" ist leer oder enthält ungültige Zeichen. 
                    return 0;
                }
                catch (UnauthorizedAccessException)
                {
                    //Der Aufrufer hat nicht die erforderliche Berechtigung
                    return 0;
                }

                catch (IOException)
                {
                    //Der "drive" ist nicht vorhanden, oder es ist ein Mapping nicht vorhanden. 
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
                // With no required size there is no limit, so the check passes; otherwise free
                // space must be strictly larger, e.g. 10 GB free against 10 GB required gives
                // false.
                if(RequiredSpace != null)
                {
                    return FreeSpaceOnTarget > RequiredSpace!.Value && RequiredSpace != null;
                }
                return true;
            }
        }

        /// <summary>
        /// Ctor
        /// </summary>
        public SelectRestoreFolderControl()
        {
            InitializeComponent();
            _debounceTimer = new DispatcherTimer()
            {
                Interval = TimeSpan.FromMilliseconds(500) // ca. 0,5 Sekunden Pause
            };
            _debounceTimer.Tick += DebounceTimer_Tick;
        }

        /// <summary>
        /// Init
        /// </summary>
        /// <param name="foldername"></param>
        /// <param name="requiredSpace"></param>
        public void Init(string foldername = "", ulong? requiredSpace = null)
        {
            FolderName = foldername ?? string.Empty;
            RequiredSpace = requiredSpace;
        }

        private void BrowseForFolder_Click(object sender, RoutedEventArgs e)
        {
            var folderName = Browse(FolderName);
            // A null result means the dialog chose nothing, so the text and the warnings stay as
            // they were.
            if (folderName != null)
            {
                FolderName = folderName;
                UpdateStatus();
            }
        }

        private void UpdateStatus()
        {
            // Stops a pending debounced run and cancels one in flight, so an older async result
            // cannot overwrite this synchronous one.
            _debounceTimer.Stop();
            _validationCts?.Cancel();
            Restore_Target_Invalid.Visibility = IsTargetPathValid ? Visibility.Hidden : Visibility.Visible;
            // The space warning appears only for a valid path, so at most one of the two warnings
            // is visible.
            Restore_Target_NotEnoughDiskSpace.Visibility = IsTargetPathValid && !IsEnoughFreeSpaceAvailable ? Visibility.Visible : Visibility.Hidden;
            UpdateButtonsCallback?.Invoke();
        }


        private void TargetPath_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Vorherigen Timer stoppen, chancel() + Sek werden Änderungen zusammengefasst
            _debounceTimer.Stop();
            // Cancelling here, not only restarting the timer, discards a run started by an earlier
            // tick or lost focus that is still awaiting.
            _validationCts?.Cancel();
            _debounceTimer.Start();
        }

        private async void DebounceTimer_Tick(object? sender, EventArgs e)
        {
            _debounceTimer.Stop();
            await UpdateStatusAsync();
        }

        /// <summary>
        /// Ausserhalb Dispatcher
        /// </summary>
        /// <returns></returns>
        async Task UpdateStatusAsync()
        {
            // The new source is also kept in a local variable, and the checks below use that
            // local, because the field may already hold a newer run's source.
            _validationCts?.Cancel();
            _validationCts?.Dispose();
            var cts = new CancellationTokenSource();
            _validationCts = cts;
            var token = cts.Token;
            // The text is read on the UI thread before Task.Run, because the background lambdas
            // work only on this copy.
            string folderName = FolderName;

            try
            {
                // 1. Prüfung: Gültigkeit des Laufwerks
                bool isValid = await System.Threading.Tasks.Task.Run(() =>
                {
                    try
                    {
                        return new DriveInfoEx(folderName).IsValid;
                    }
                    catch { return false; }
                }, token);

                if (!isValid)
                {
                    if (cts.IsCancellationRequested) return;
                    UpdateUIAfterValidation(false, false);
                    return;
                }
                // 2. Prüfung: freier Speicher (nur, wenn die erste Option gültig ist)
                bool enoughSpace = await System.Threading.Tasks.Task.Run(() =>
                {
                    // With no required size, the space check always passes.
                    if (RequiredSpace == null) return true;
                    try
                    {
                        var info = new DriveInfoEx(folderName);
                        return info.AvailableFreeSpace > RequiredSpace.Value;
                    }
                    catch { return true; /* Fallback, Prüfung abzielen */ }
                }, token);

                // The awaits resume on the dispatcher context captured by the calling event
                // handler, so UpdateUIAfterValidation runs on the UI thread.
                if (cts.IsCancellationRequested) return;

                UpdateUIAfterValidation(isValid, enoughSpace);
            }
            catch (OperationCanceledException)
            {
                // Ob Neueingabe: nichts tun
            }
        }

        /// <summary>
        /// Validates at once instead of waiting out the rest of the debounce delay.
        /// </summary>
        private async void TargetPath_LostFocus(object sender, RoutedEventArgs e)
        {
            // Fokus bricht ab → Timer beenden und direkt validieren
            _debounceTimer.Stop();
            await UpdateStatusAsync();
        }

        /// <summary>
        /// In Dispatcher
        /// </summary>
        /// <param name="pathValid"></param>
        /// <param name="spaceAvailable"></param>
        void UpdateUIAfterValidation(bool pathValid, bool spaceAvailable)
        {
            Restore_Target_Invalid.Visibility
                = pathValid
                ? Visibility.Hidden
                : Visibility.Visible;

            // Same rule as UpdateStatus: an invalid path hides the space warning, whatever
            // spaceAvailable says.
            Restore_Target_NotEnoughDiskSpace.Visibility
                = (!pathValid || spaceAvailable)
                ? Visibility.Hidden
                : Visibility.Visible;

            UpdateButtonsCallback?.Invoke();
        }

        string? Browse(string folder)
        {
            return FileDialogs.BrowseForFolder(folder);
        }
       }
}
