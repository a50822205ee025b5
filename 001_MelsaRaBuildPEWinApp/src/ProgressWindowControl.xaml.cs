/*
 * Builds a boot image on a BackgroundWorker and shows its progress in a WPF control. Start resets
 * the step labels and launches the worker. DoWork may show the expert dialog, asks for the media
 * target when not building into WinRE, loads the winre.xml profile into PEHelper and runs each
 * BuildStep in order, sending every label and progress bar update through the Dispatcher. The
 * static Canceled and Failed flags are set by the cancel button, the media dialog or a failing
 * step. RunWorkerCompleted reads them, returns to the main view and shows the matching success or
 * failure panel.
 */
using MelsaRa.BuildPE.Core;
using MelsaRa.BuildPE.WinApp.Configuration;
using MelsaRa.BuildPE.WinApp.Main;
using MelsaRa.BuildPE.WinApp.Properties;
using MelsaRa.Shared.Lib.UI.Dialogs;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Media;

namespace MelsaRa.BuildPE.WinApp
{
    /// <summary>
    /// Interaction logic for ProgressWindowControl.xaml
    /// </summary>
	public partial class ProgressWindowControl : UserControl
    {
        /// <summary>
        /// Build phases shown by the five step labels. Initialize and Prepare both highlight the
        /// prepare label, so six values map onto five labels.
        /// </summary>
        public enum ProgressCategory
        {
            Initialize,
            Prepare,
            IntegratePackets,
            IntegrateDrivers,
            SaveSettings,
            CreateMedia,
        }

        /// <summary>
        /// Static handle to the most recently constructed instance, assigned in the constructor.
        /// </summary>
        public static ProgressWindowControl _this;

        /// <summary>
        /// Chosen per run by Start. True builds into WinRE and skips the media dialog and the ISO
        /// step; false builds removable media, an ISO or a WIM.
        /// </summary>
        public bool useWinRE;

        /// <summary>
        /// Static so the completion handler can read the outcome; Start is the only place that
        /// clears both. Canceled hides every result panel, and otherwise Failed picks the failure
        /// panel over the success one.
        /// </summary>
        public static bool Canceled;
        public static bool Failed;

        /// <summary>
        /// CancelAsync on this worker only raises CancellationPending, which DoWork checks once
        /// before each step.
        /// </summary>
        private BackgroundWorker CreateWorker;

        public ProgressWindowControl()
        {
            InitializeComponent();

            _this = this;

            CreateWorker = new BackgroundWorker
            {
                WorkerSupportsCancellation = true
            };
            // DoWork runs on a pool thread, while RunWorkerCompleted is raised back on the UI
            // thread that started the worker.
            CreateWorker.DoWork += CreateWorker_DoWork;
            CreateWorker.RunWorkerCompleted += CreateWorker_RunWorkerCompleted;
        }

        /// <summary>
        /// Must be called on the UI thread while the worker is idle, since RunWorkerAsync throws
        /// while a run is in progress. Every label goes back to black light text so colours from a
        /// previous run do not carry over.
        /// </summary>
        public void Start(bool _useWinRE)
        {
            Canceled = false;
            Failed = false;
            useWinRE = _useWinRE;
            // Re-enables the control, which Cancel_Click leaves disabled after a confirmed cancel.
            IsEnabled = true;

            PrepareStep.Foreground = Brushes.Black;
            PrepareStep.FontWeight = System.Windows.FontWeights.Light;
            IntegratePackagesStep.Foreground = Brushes.Black;
            IntegratePackagesStep.FontWeight = System.Windows.FontWeights.Light;
            IntegrateDriversStep.Foreground = Brushes.Black;
            IntegrateDriversStep.FontWeight = System.Windows.FontWeights.Light;
            SaveSettingsStep.Foreground = Brushes.Black;
            SaveSettingsStep.FontWeight = System.Windows.FontWeights.Light;
            CreateMediaStep.Foreground = Brushes.Black;
            CreateMediaStep.FontWeight = System.Windows.FontWeights.Light;

            CreateWorker?.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on the UI thread after the worker ends. The main view is always brought back; on
        /// cancel no result panel is shown. An error that ended the worker counts as a failure.
        /// </summary>
        private void CreateWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
                Failed = true;
            // Without the main window there is nowhere to show the result, so nothing is switched.
            if (MainWindow.Instance == null)
                return;
            
            MainWindow.Instance.MainWindowControl.Visibility = System.Windows.Visibility.Visible;
            MainWindow.Instance.ProgressWindowControl.Visibility = System.Windows.Visibility.Hidden;
            // All result panels are hidden first so an earlier result does not stay visible.
            MainWindow.Instance.MainWindowControl.WinRESuccess.Visibility = System.Windows.Visibility.Hidden;
            MainWindow.Instance.MainWindowControl.MediaSuccess.Visibility = System.Windows.Visibility.Hidden;
            MainWindow.Instance.MainWindowControl.WinREFailed.Visibility = System.Windows.Visibility.Hidden;
            MainWindow.Instance.MainWindowControl.MediaFailed.Visibility = System.Windows.Visibility.Hidden;
            
            // A cancelled run, even one that also failed, shows none of the four panels.
            if (!Canceled)
            {
                if (useWinRE)
                {
                    // After a WinRE build the reset link is hidden whatever the result.
                    MainWindow.Instance.MainWindowControl.ResetLink.Visibility = System.Windows.Visibility.Hidden;
                    if (!Failed)
                    {
                        MainWindow.Instance.MainWindowControl.WinRESuccess.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        MainWindow.Instance.MainWindowControl.WinREFailed.Visibility = System.Windows.Visibility.Visible;
                    }
                }
                else
                {
                    if (!Failed)
                        MainWindow.Instance.MainWindowControl.MediaSuccess.Visibility = System.Windows.Visibility.Visible;
                    else
                        MainWindow.Instance.MainWindowControl.MediaFailed.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }

        public void SetProgressCategory(ProgressCategory category)
        {
            // Both brushes are created on every call. The one held in orange marks the active
            // phase, and the one in green marks a finished phase.
            SolidColorBrush orange = new SolidColorBrush(System.Windows.Media.Color.FromRgb(71, 151, 194));
            SolidColorBrush green = new SolidColorBrush(System.Windows.Media.Color.FromRgb(122, 201, 67));

            // Each case marks the previous phase's label as finished and makes its own label
            // active and bold; labels are never reset here. For example, moving from
            // IntegratePackets to IntegrateDrivers leaves prepare green, turns packages green and
            // makes drivers bold in the active colour.
            switch (category)
            {
                case ProgressCategory.Initialize:
                case ProgressCategory.Prepare:
                    PrepareStep.Foreground = orange;
                    PrepareStep.FontWeight = System.Windows.FontWeights.Bold;
                    break;
                case ProgressCategory.IntegratePackets:
                    PrepareStep.Foreground = green;
                    IntegratePackagesStep.Foreground = orange;
                    IntegratePackagesStep.FontWeight = System.Windows.FontWeights.Bold;
                    break;
                case ProgressCategory.IntegrateDrivers:
                    IntegratePackagesStep.Foreground = green;
                    IntegrateDriversStep.Foreground = orange;
                    IntegrateDriversStep.FontWeight = System.Windows.FontWeights.Bold;
                    break;
                case ProgressCategory.SaveSettings:
                    IntegrateDriversStep.Foreground = green;
                    SaveSettingsStep.Foreground = orange;
                    SaveSettingsStep.FontWeight = System.Windows.FontWeights.Bold;
                    break;
                case ProgressCategory.CreateMedia:
                    SaveSettingsStep.Foreground = green;
                    CreateMediaStep.Foreground = orange;
                    CreateMediaStep.FontWeight = System.Windows.FontWeights.Bold;
                    break;
            }
            // Every phase call also resets the percentage, which later step and copy progress
            // events raise again.
            StatusPercent.Text = " (0%) ";
        }

        /// <summary>
        /// A maximum of zero or less, as with an empty step list, leaves the bar untouched. Maximum
        /// is set before Value because WPF coerces Value into the current range.
        /// </summary>
        private void SetProgressBar(int value, int maximum)
        {
            if (maximum > 0)
            {
                ProgressBar.Maximum = maximum;
                ProgressBar.Value = value;
            }
        }

        /// <summary>
        /// Runs on the worker thread, so every UI touch goes through the Dispatcher. An exception
        /// thrown outside the per-step try (config load, PEHelper setup) ends the worker with an
        /// error, which RunWorkerCompleted shows as a failed build.
        /// </summary>
        private void CreateWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The worker thread does not take the UI culture, so it is set here for resource
            // strings read on this thread, such as the step error message and the contents text.
            Thread.CurrentThread.CurrentUICulture = Constants.GetCurrentCultureInfo();

            // Counts only steps that actually run, so a skipped ISO step does not advance it. It
            // feeds both the bar value and the step counter text.
            int iCurrentProgress = 0;

            // Invoke waits until the expert dialog closes, so the worker is blocked while it is
            // open.
            this.Dispatcher.Invoke(() =>
            {
                if (Settings.Default.ExpertMode)
                {
                    new ExpertWindow().ShowDialog();
                }
            });

            // Invoke waits for the media dialog, so StartMedia is set before the ISO step check.
            this.Dispatcher.Invoke(() =>
            {
                // This returns only from the lambda. A cancel made while the expert dialog was
                // open is picked up by the CancellationPending check before the first step.
                if (Canceled)
                {
                    return;
                }
                SetProgressBar(iCurrentProgress, PEHelper.Steps.Count());
                StatusText.Text = Properties.Resources.Initialization;
                StatusStep.Text = "";
                SetProgressCategory(ProgressCategory.Prepare);
                if (!useWinRE)
                {
                    MediaCreationDialog mediaDialog = new MediaCreationDialog();
                    mediaDialog.ShowDialog();
                    // Cancelling the media dialog cancels the whole build, just as the cancel
                    // button does. IsBusy is true here because this code runs inside DoWork.
                    if (MediaCreationDialog.Canceled)
                    {
                        if (CreateWorker?.IsBusy ?? false)
                        {
                            this.IsEnabled = false;
                            CreateWorker.CancelAsync();
                            Canceled = true;
                        }
                    }
                }
            });
                       

            
            System.Xml.XmlDocument xmlCFG = new System.Xml.XmlDocument();
            // The step list comes from winre.xml in the Profiles folder beside the program, for
            // WinRE and media builds alike. A missing or malformed file throws here and fails the
            // run.
            xmlCFG.Load(Path.Combine(Constants.EntryAssemblyLocation, "Profiles", "winre.xml"));


            // License entries from the root, en and de copies of the cfg file are appended to
            // PEHelper.CfgLicenses before CreateRegmanCFG runs.
            PEHelper.CfgLicenses.AddRange(RegMan.ReadCFG(Path.Combine(Constants.EntryAssemblyLocation, "ooregman.cfg")));
            PEHelper.CfgLicenses.AddRange(RegMan.ReadCFG(Path.Combine(Constants.EntryAssemblyLocation, "en", "ooregman.cfg")));
            PEHelper.CfgLicenses.AddRange(RegMan.ReadCFG(Path.Combine(Constants.EntryAssemblyLocation, "de", "ooregman.cfg")));
            // FillConfigVars and FillAll start from empty vars and steps, so the step list always
            // comes from this profile, and the packages loaded at startup stay.
            PEHelper.FillConfigVars(Constants.EntryAssemblyLocation, "test.iso");
            PEHelper.FillAll(xmlCFG);
            PEHelper.CreateRegmanCFG(Constants.EntryAssemblyLocation);


            // True from a mount until finalize, so a failure or cancel in between discards the
            // mounted image instead of leaving it mounted.
            bool bMounted = false;
            foreach (BuildStep s in PEHelper.Steps)
            {
                
                try
                {
                    // Checked before each step. A cancel therefore lets the running step finish
                    // and stops before the next one, and the cleanup after the loop still runs.
                    if (CreateWorker?.CancellationPending ?? false)
                    {
                        break;
                    }
                    {
                        // The ISO step runs only for a media build where the dialog chose ISO.
                        // Skipping it with continue also leaves the progress count unchanged.
                        if (s.Name == Constants.CREATE_WINPE_ISO)
                        {
                            if (useWinRE || !MediaCreationDialog.StartMedia.Equals("ISO"))
                                continue;
                        }

                        // Percentages reported by the step reach the percent text through
                        // S_BuildStepStatusChangedEvent.
                        s.BuildStepStatusChangedEvent += S_BuildStepStatusChangedEvent;
                        iCurrentProgress++;
                        // Invoke is synchronous, so the labels show the step before it starts
                        // running.
                        this.Dispatcher.Invoke(() =>
                        {
                            SetProgressBar(iCurrentProgress, PEHelper.Steps.Count());
                            // Each known step name maps to a status text and a phase. An unknown
                            // name keeps the previous text and phase while the counters still
                            // update.
                            switch (s.Name)
                            {
                                case Constants.CLEANUP_BUILD:
                                    StatusText.Text = Properties.Resources.CleanupBuild;
                                    SetProgressCategory(ProgressCategory.Initialize);
                                    break;
                                case Constants.PREPARE_IMAGE:
                                    StatusText.Text = Properties.Resources.CacheWinRE;
                                    SetProgressCategory(ProgressCategory.Prepare);
                                    break;
                                case Constants.EXPORT_SYSTEM_DRIVERS:
                                    StatusText.Text = Properties.Resources.ExportDrivers;
                                    SetProgressCategory(ProgressCategory.Prepare);
                                    break;
                                case Constants.CREATE_WINPE_WIM:
                                    StatusText.Text = Properties.Resources.CreateOOBCImage;
                                    SetProgressCategory(ProgressCategory.Prepare);
                                    break;
                                case Constants.USE_WINRE:
                                    StatusText.Text = Properties.Resources.CopyWinRE;
                                    SetProgressCategory(ProgressCategory.Prepare);
                                    break;
                                case Constants.MOUNT_WINPE_WIM:
                                    StatusText.Text = Properties.Resources.MountOOBCImage;
                                    SetProgressCategory(ProgressCategory.Prepare);
                                    break;
                                case Constants.ADD_WINPE_PCKG:
                                    StatusText.Text = Properties.Resources.AddSystemPackage;
                                    SetProgressCategory(ProgressCategory.IntegratePackets);
                                    break;
                                case Constants.ADD_OO_PCKG:
                                    StatusText.Text = Properties.Resources.AddProgramPackage;
                                    SetProgressCategory(ProgressCategory.IntegratePackets);
                                    break;
                                case Constants.COPY_SYSTEM_DRIVERS:
                                    StatusText.Text = Properties.Resources.ImportDrivers;
                                    SetProgressCategory(ProgressCategory.IntegrateDrivers);
                                    break;
                                case "IMPORT_SYSTEM_DRIVERS":
                                    StatusText.Text = Properties.Resources.ImportDrivers;
                                    SetProgressCategory(ProgressCategory.IntegrateDrivers);
                                    break;
                                case Constants.COPY_FILE:
                                    StatusText.Text = Properties.Resources.CopySystemFile;
                                    SetProgressCategory(ProgressCategory.SaveSettings);
                                    break;
                                case Constants.SET_WINPE_LANGUAGE:
                                    StatusText.Text = Properties.Resources.SetLanguage;
                                    SetProgressCategory(ProgressCategory.SaveSettings);
                                    break;
                                case Constants.FINALIZE_WINPE_WIM:
                                    StatusText.Text = Properties.Resources.SaveChanges;
                                    SetProgressCategory(ProgressCategory.SaveSettings);
                                    break;
                                case Constants.CLEANUP_WINPE_WIM:
                                    StatusText.Text = Properties.Resources.Cleanup;
                                    SetProgressCategory(ProgressCategory.CreateMedia);
                                    break;
                                case Constants.CREATE_WINPE_ISO:
                                    StatusText.Text = Properties.Resources.PrepareMedia;
                                    SetProgressCategory(ProgressCategory.CreateMedia);
                                    break;
                                case Constants.CREATE_WINPE_MEDIA:
                                    StatusText.Text = Properties.Resources.CreateMedia;
                                    SetProgressCategory(ProgressCategory.CreateMedia);
                                    break;
                            }
                            // With 12 steps, the fourth step that runs shows the localized words
                            // for Step 4 of 12. The total counts every step in the list, including
                            // a skipped ISO step.
                            StatusStep.Text = $"{Properties.Resources.Step} {iCurrentProgress} {Properties.Resources.Of} {PEHelper.Steps.Count}";
                        });

                        // An ExpectedReturn of -1 accepts any result; otherwise a mismatch throws,
                        // and the catch below handles it like any other failure. For example,
                        // ExpectedReturn 0 with a result of 1 fails the build.
                        if (s.RunStep() != s.ExpectedReturn && s.ExpectedReturn != -1)
                            throw new ArgumentException(String.Format(Core.Properties.Strings.CreatePeBuildProcError, s.Name, s.ExpectedReturn));

                        if (s.Name == Constants.ADD_OO_PCKG)
                        {
                            // After the program package step, the TempHive key loaded under
                            // HKEY_LOCAL_MACHINE is unloaded and PEHelper records that no hive is
                            // loaded.
                            NativeMethods.RegUnLoadKey(NativeMethods.HKEY_LOCAL_MACHINE, "TempHive");
                            PEHelper.currentLoadedHive = null;
                        }

                        if (s.Name == Constants.CLEANUP_BUILD)
                        {
                            // The one-time cleanup unmounts every mounted DISM image without
                            // committing changes, removes stale mount points and empties the
                            // program data folder. Each failure is only logged, so the build
                            // continues.
                            if (Settings.Default.PreBuildCleanup)
                            {
                                try
                                {
                                    foreach (Microsoft.Dism.DismMountedImageInfo info in Microsoft.Dism.DismApi.GetMountedImages())
                                    {
                                        Microsoft.Dism.DismApi.UnmountImage(info.MountPath, false);
                                    }
                                    Microsoft.Dism.DismApi.CleanupMountpoints();
                                }
                                catch (Exception ex)
                                {
                                    LogClass.LogException(ex);
                                }
                                // Entries are deleted one at a time, so a locked file stops only
                                // its own deletion.
                                foreach (string item in Directory.GetFileSystemEntries(LogClass.ProgramDataFolder))
                                {
                                    try
                                    {
                                        if (Directory.Exists(item))
                                        {
                                            Directory.Delete(item, true);
                                        }
                                        if (File.Exists(item))
                                        {
                                            File.Delete(item);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        LogClass.LogException(ex);
                                    }
                                }
                                // Clearing and saving the setting makes this cleanup run once, not
                                // on every build.
                                Settings.Default.PreBuildCleanup = false;
                                Settings.Default.Save();
                            }
                            // The contents file is written at every cleanup step, whether or not
                            // the one-time cleanup ran.
                            PEHelper.CreateContentTxt(Core.Properties.Strings.ContentsTxtStart, Core.Properties.Strings.ContentsTxtEnd, Globals.ProductName, Globals.ProductVersion);
                        }
                        if (s.Name == Constants.MOUNT_WINPE_WIM)
                            bMounted = true;
                        if (s.Name == Constants.FINALIZE_WINPE_WIM)
                            bMounted = false;

                        if (s.Name == Constants.CREATE_WINPE_MEDIA)
                        {
                            // A WinRE build first removes the entry from the previous run, found
                            // by the GUID stored in settings unless it is None. It then prepares a
                            // new one and stores its GUID so the next run can remove it.
                            if (useWinRE)
                            {
                                if (!Settings.Default.LastBlueConGuid.Equals("None"))
                                {
                                    PEHelper.CleanupWinRE(Guid.Parse(Settings.Default.LastBlueConGuid));
                                }
                                Guid guid = PEHelper.PrepareWinRE(Globals.ProductName, Globals.ProductVersion);
                                Settings.Default.LastBlueConGuid = guid.ToString();
                                Settings.Default.Save();
                            }
                            else
                            {
                                // For a media build, the target chosen in the dialog decides the
                                // output. ISO or WIM copies that file over StartMediaPath, a USB
                                // target with a device is partitioned and filled from the media
                                // folder, and any other value copies nothing.
                                if (MediaCreationDialog.StartMedia == "ISO")
                                {
                                    File.Copy("test.iso", MediaCreationDialog.StartMediaPath, true);
                                }
                                if (MediaCreationDialog.StartMedia == "WIM")
                                {
                                    File.Copy(PEHelper.Vars["WIM_FILE"], MediaCreationDialog.StartMediaPath, true);
                                }
                                if (MediaCreationDialog.StartMedia == "USB" && MediaCreationDialog.StartMediaDevice != null)
                                {
                                    BurnMedia(Path.Combine(PEHelper.Vars[Constants.PATH_PE_SOURCE], "media"), MediaCreationDialog.StartMediaDevice);
                                }
                            }
                            // test.iso is resolved against the current directory and removed after
                            // this step, in WinRE builds as well.
                            if (File.Exists("test.iso"))
                            {
                                File.Delete("test.iso");
                            }
                        }
                    }
                }
                catch (Exception exe)
                {
                    // Any step failure marks the run failed and logs it, then discards a mounted
                    // image and deletes the PE source folder. Errors from both cleanups are
                    // swallowed so the original failure stands, and returning skips the normal
                    // cleanup after the loop.
                    Failed = true;
                    LogClass.LogException(exe);
                    try 
                    { 
                        if (bMounted) 
                            PEHelper.Fcts[Constants.DISCARD_WINPE_WIM].RunStep(); 
                    }
                    catch(Exception) { }
                    try
                    {
                        Directory.Delete(PEHelper.Vars[Constants.PATH_PE_SOURCE], true);
                    }
                    catch (Exception) { }
                    return;
                }
            }
            // Reached after the last step or after a cancel. A cancel between mount and finalize
            // leaves bMounted true, so the image is discarded here; an exception from that discard
            // is not caught and ends the worker with an error.
            if (bMounted)
                PEHelper.Fcts[Constants.DISCARD_WINPE_WIM].RunStep();
            try
            {
                // The PE source folder is also deleted after a finished or cancelled run, and a
                // failure to delete it is only logged.
                Directory.Delete(PEHelper.Vars[Constants.PATH_PE_SOURCE], true);
            }
            catch (Exception exe)
            {
                LogClass.LogException(exe);
            }
        }

        /// <summary>
        /// Raised by the running step on the worker thread, so the text update goes through the UI
        /// thread. Invoke blocks the step until the text is set.
        /// </summary>
        private void S_BuildStepStatusChangedEvent(object sender, ProgressChangedEventArgs args)
        {
            this.Dispatcher.Invoke(() =>
            {
                StatusPercent.Text = " (" + args.ProgressPercentage + "%) ";
            });
        }

        /// <summary>
        /// Prepares the drive with DiskpartMedia, then copies the folder at isoPath to the drive
        /// root named by info.Name while reporting percentages. Any failure is logged and reported
        /// as false rather than thrown.
        /// </summary>
        private bool BurnMedia(string isoPath, DriveInfoEx info)
        {
            try
            {
                PEHelper.DiskpartMedia(8589934592, info);
                DirectoryCopy dc = new DirectoryCopy();
                dc.CopyStatusChangedEvent += Dc_CopyStatusChangedEvent;
                LogClass.WriteToLog("Copy " + isoPath + " to " + info.Name);
                dc.CopyFolder(isoPath, info.Name, false);
            }
            catch (Exception exe)
            {
                LogClass.LogException(exe);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Shares the percent text with step progress, so during a USB write that text shows copy
        /// progress.
        /// </summary>
        private void Dc_CopyStatusChangedEvent(object sender, ProgressChangedEventArgs args)
        {
            this.Dispatcher.Invoke(() =>
            {
                StatusPercent.Text = " (" + args.ProgressPercentage + "%) ";
            });
        }

        /// <summary>
        /// The control stays disabled while the question is open so a second click cannot start
        /// another cancel; it is enabled again when the user answers No, or by the next Start.
        /// </summary>
        private void Cancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.IsEnabled = false;
            if (MessageBoxEx.Show(Properties.Resources.CancelCreation, Properties.Resources.Cancel, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question, false) == System.Windows.MessageBoxResult.Yes)
            {
                // Canceled is set so RunWorkerCompleted shows no result panel. The current step
                // still runs to its end before the loop stops.
                CreateWorker?.CancelAsync();
                Canceled = true;
            }
            else
                this.IsEnabled = true;
        }
    }
}
