/*
 * Validates the application license and keeps the shared trial flags, the trial bar, and the main
 * window's enabled state and title in line with the result. In background mode, Init validates
 * once, sets SharedConfig.IsTrial and IsTrialExpired, and updates the window without any dialog.
 * Otherwise Init queues LicenseUpdate and an update check on the dispatcher. LicenseUpdate runs
 * _LicenseUpdate, which may show the registration wizard and validate again, then
 * UpdateLicenseInMainWindow, which validates once more and applies the result. On the startup
 * path, a false result shuts the app down.
 */
using System;
using System.Windows;
using MelsaRa.DiskImage.Resources.Properties;
using MelsaRa.DiskImage.Shared.Configuration;
using MelsaRa.DiskImage.Shared.Licensing;
using MelsaRa.DiskImage.WinApp.Main;
using MelsaRa.DiskImage.WinApp.UI.Main.Controls;
using MelsaRa.License.ClientLib;
using MelsaRa.License.RegWizardLib.Logic;
using MelsaRa.License.SharedLib;
using MelsaRa.Shared.Lib.Base;
using MelsaRa.Shared.Lib.Base.Logging;
using Logging = MelsaRa.Shared.Lib.Base.Logging;
using MelsaRa.Shared.Lib.Base.Support;
using MelsaRa.Shared.Lib.UI.Dialogs;
using MelsaRa.Shared.Lib.UI.Support;

using System.Windows.Threading;

namespace MelsaRa.DiskImage.WinApp.Licensing
{
    using Resources = MelsaRa.DiskImage.Resources.Properties.Resources;

    internal class AppLicensing
    {
        /// <summary>
        /// Field initializers run before this body, so _liveUpdate receives the same _license
        /// instance that this class validates.
        /// </summary>
        internal AppLicensing(MainWindow mainWindow, TrialBarControl trialBarControl, Action refreshLicenseCallback)
        {
            this._mainWindow = mainWindow;
            this._trialBarControl = trialBarControl;
            this._refreshLicenseCallback = refreshLicenseCallback;
            _liveUpdate = new AppLiveUpdate(_license);
        }

        /// <summary>
        /// The single license object that every validation in this class reads and refreshes.
        /// </summary>
        private readonly AppClientLicense _license = new AppClientLicense();
        private TrialBarControl _trialBarControl;
        private MainWindow _mainWindow;
        private readonly AppLiveUpdate _liveUpdate;
        /// <summary>
        /// Invoked only when a license exists, before the trial bar and title are updated.
        /// </summary>
        private Action _refreshLicenseCallback;

        #region Init

        /// <summary>
        /// In interactive mode the check is queued at Background priority, so it runs after
        /// higher-priority dispatcher work. The trial bar stays collapsed until a result is known.
        /// </summary>
        internal void Init()
        {
            // Headless background mode: perform minimal validation without UI or update check
            if (App.RunInBackground)
            {
                Logging.Internals.Log?.Info("Background mode detected - skipping interactive license validation and update check");
                
                try
                {
                    using (new WaitCursor())
                    {
                        _license.ValidateLicense();
                    }
                    
                    Logging.Internals.Log?.Info($"License validation result: Valid={_license.IsLicenseValid}, Trial={_license.IsTrial}, HasLicense={_license.HasLicense}");
                    
                    // Set global trial flag for background logic based on license
                    if (_license.IsTrial)
                    {
                        // A count of zero or less marks the trial as expired, so 0 days left gives
                        // IsTrialExpired = true.
                        var daysLeft = _license.GetTrialDaysLeft();
                        Logging.Internals.Log?.Info($"Trial license: {daysLeft} days remaining");
                        SharedConfig.IsTrial = true;
                        SharedConfig.IsTrialExpired = daysLeft <= 0;
                    }
                    // Ensure full version flag is set even if UI isn't showing
                    else if (_license.HasLicense)
                    {
                        SharedConfig.IsTrial = false;
                        SharedConfig.IsTrialExpired = false;
                    }
                    // No license at all counts as an expired trial, as in _LicenseUpdate.
                    else
                    {
                        SharedConfig.IsTrial = SharedConfig.IsTrialExpired = true;
                    }
                    
                    // The result is ignored here, so background mode never shuts down over the
                    // license.
                    UpdateLicenseInMainWindow();
                }
                catch (Exception ex)
                {
                    // Only logged; the shared flags keep whatever was set before the exception.
                    Logging.Internals.Log?.Warning($"License validation failed in background mode: {ex.Message}");
                }
                
                return; // Skip update check and UI interactions
            }

            // The trial bar's button forces the wizard but passes shutDownApp = false, so a failed
            // registration from there leaves the app running.
            _trialBarControl.LaunchRegWizardCallback = () =>
            {
                LicenseUpdate(true, false);
            };
            _trialBarControl.Visibility = Visibility.Collapsed;

            // Startup passes shutDownApp = true, so a failed license check closes the app.
            _mainWindow.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                LicenseUpdate(false, true);
                if (!App.RunInBackground)
                {
                    DoUpdateCheck(false);
                }
            }));
        }

        public void DoUpdateCheck(Boolean force)
        {
            // ApplicationIdle waits until the dispatcher has no other pending work. The
            // AppLiveUpdate result, which is false for editions without update checks, is
            // discarded.
            _mainWindow.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                _liveUpdate.DoUpdateCheck(force);
            }));
        }

        public Boolean CheckForLiveUpdateAfterExit()
        {
            return _liveUpdate.CheckForLiveUpdateAfterExit();
        }

        /// <summary>
        /// The app shuts down only when the update fails and shutDownApp is true.
        /// </summary>
        private void LicenseUpdate(Boolean forceShowRegWizard, Boolean shutDownApp)
        {
            if (!_LicenseUpdate(forceShowRegWizard) && shutDownApp)
            {

                ((App)Application.Current).ShutdownApp();
            }
        }

        /// <summary>
        /// Returns true only when a license exists, is valid or still has trial days, and the
        /// window update succeeds. For example, a trial with 5 days left forces the wizard,
        /// disables the window, and validates again. It then sets IsTrialExpired = false, passes
        /// the validity test because 5 &gt; 0, and lets UpdateLicenseInMainWindow re-enable the
        /// window.
        /// </summary>
        private bool _LicenseUpdate(bool forceShowRegWizard)
        {
            try
            {
                using (new WaitCursor())
                {
                    this._license.ValidateLicense();
                }

                // A trial forces the wizard even when its license is valid.
                forceShowRegWizard = forceShowRegWizard || !_license.IsLicenseValid || _license.IsTrial;

                if (forceShowRegWizard)
                {
                    // The window stays disabled until _UpdateLicenseInMainWindow enables it again,
                    // so every early false return leaves it disabled.
                    EnableMainWindow(false);
                }

                if (!App.RunInBackground && forceShowRegWizard)
                {
                    // In these editions an offline user only sees an error and gets false, which
                    // on the startup path shuts the app down.
                    if ((SharedConfig.IsFortressMode || SharedConfig.IsValnoLio) && !InternetConnection.IsConnected)
                    {
                        MessageBoxEx.Show(Resources.MainWindow_InvalidLicenseNoInternet_Text, Resources.MainWindow_InvalidLicenseNoInternet_Title, MessageBoxButton.OK, MessageBoxImage.Error, false);
                        return false;
                    }
                }

                if (forceShowRegWizard && !App.RunInBackground)
                {
                    ShowRegWizard();
                    using (new WaitCursor())
                    {
                        // Validating again lets the checks below see any license the wizard just
                        // registered.
                        _license.ValidateLicense();
                    }
                }

                // No license at all is treated as an expired trial.
                if (!_license.HasLicense)
                {
                    SharedConfig.IsTrial = SharedConfig.IsTrialExpired = true;
                    return false;
                }

                if (_license.IsTrial)
                {
                    SharedConfig.IsTrial = true;
                    SharedConfig.IsTrialExpired = _license.GetTrialDaysLeft() <= 0;
                }
                else
                {
                    SharedConfig.IsTrial = false;
                    SharedConfig.IsTrialExpired = false;
                }
                // An invalid license still passes while trial days remain.
                if (!_license.IsLicenseValid && _license.GetTrialDaysLeft() <= 0)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any exception counts as failure.
                Logging.Internals.Log?.Debug(ex);
                return false;
            }

            if (!UpdateLicenseInMainWindow())
            {
                return false;
            }

            return true;
        }

        private void ShowRegWizard()
        {
            // The wizard receives UpdateLicenseInMainWindow so it can refresh the window itself.
            RegWizard regWizard = new AppRegWizard(UpdateLicenseInMainWindow, _license);
            regWizard.ShowDialog();
        }

        /// <summary>
        /// Validates before every UI update, and turns an exception into false after logging it.
        /// </summary>
        private bool UpdateLicenseInMainWindow()
        {
            try
            {
                using (new WaitCursor())
                {
                    _license.ValidateLicense();
                }
                return _UpdateLicenseInMainWindow();
            }
            catch (Exception ex)
            {
                Logging.Internals.Log?.Debug(ex);
                return false;
            }
        }   

        /// <summary>
        /// Returns false without touching the UI when no license exists. A trial with under one day
        /// left marks the bar expired and disables the window. Any other trial enables the window
        /// and shows the days left, and both trial cases get the unregistered-trial title. A full
        /// license enables the window, hides the bar and uses the plain title.
        /// </summary>
        private bool _UpdateLicenseInMainWindow()
        {
            if (!_license.HasLicense)
            {
                return false;
            }
            _refreshLicenseCallback?.Invoke();

            if (_license.IsTrial)
            {
                _trialBarControl.Visibility = Visibility.Visible;
                if (_license.GetTrialDaysLeft() < 1)
                {
                    _trialBarControl.HasExpired = true;
                    EnableMainWindow(false);
                }
                else
                {
                    EnableMainWindow(true);
                    _trialBarControl.SetDaysLeft(_license.GetTrialDaysLeft());
                }
                _mainWindow.Title = string.Format(Resources.App_Title_UnregisteredTrial, ApplicationTitle);
            }
            else
            {
                EnableMainWindow(true);
                _trialBarControl.Visibility = Visibility.Collapsed;
                _mainWindow.Title = ApplicationTitle;
            }
            return true;
        }

        /// <summary>
        /// Appends the fortress-mode suffix only when fortress mode is on.
        /// </summary>
        public string ApplicationTitle => SharedGlobals.ApplicationNameFull + (SharedConfig.IsFortressMode ? Resources.ApplicationName_FortressMode : string.Empty);

        #endregion

        private void EnableMainWindow(bool value)
        {
            // Writes IsEnabled only on a change, and does nothing without a main window.
            if (_mainWindow != null && _mainWindow.IsEnabled != value)
            {
                _mainWindow.IsEnabled = value;
            }
        }

        public void ShowRegWizardForced()
        {
            // Forces the wizard and shuts the app down if the license still fails afterwards.
            LicenseUpdate(true,true);
        }

        public void RevokeLicense()
        {
            _license.RevokeLicense();
        }

        public DraroRio.LicenseValidityEnum GetLicenseValidity => _license.GetLicenseValidity();

        public DateTime? GetLicenseEndTimeUtc => _license.GetLicenseEndTimeUtc();

        public string GetSerialNoWithDashes => _license.GetSerialNoWithDashes();

        public OOLicenseResult LicenseResult => _license.LicenseResult;
    }
}
