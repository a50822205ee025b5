using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

using MelsaRa.DiskImage.Shared.Configuration;
using MelsaRa.DiskImage.WinApp.Main;
using MelsaRa.License.SharedLib;
using MelsaRa.Shared.Lib.Base;
using MelsaRa.Shared.Lib.Base.Config;
using MelsaRa.Shared.Lib.Base.Help;
using MelsaRa.Shared.Lib.Base.Logging.Internals;
using MelsaRa.Shared.Lib.Base.SystemInfo;
using MelsaRa.Shared.Lib.Base.Support;
using MelsaRa.Shared.Lib.Base.Updates;
using MelsaRa.Shared.Lib.UI.Dialogs;
using MelsaRa.Shared.Lib.UI.Support;
using MelsaRa.Shared.Lib.UI.Support.Icons;

namespace MelsaRa.DiskImage.WinApp.UI.Dialogs
{
    /// <summary>
    /// Interaction logic for AboutDialog.xaml
    /// </summary>
    public partial class AboutDialog : BaseHelpWindow
    {
        private          bool  IsAppInfoEnabled;

        public bool     ShowRegWizard       { get; private set; }
        public Action?  RevokeLicenseCallback { get; set; }

        // constructors
        public AboutDialog(OOLicenseResult? licenseResult)
        : base() {
            InitializeComponent();
            // Called before CenterWindow so the window is positioned after its content and icon
            // are in place.
            this.Icon = ImageConvert.PathToBitmapFrame(SharedGlobals.ApplicationIcon);    // cannot use assignment in XAML
            this.CenterWindow();

            Init_About(licenseResult);
            // Runs after Init_About so the support tab is filled only once the general tab is set
            // up.
            InitAppInfo();
        }

        private void OKButton_Click (object sender, RoutedEventArgs e)
        {
            this.DialogResult   = true;
            this.Close();
        }

        private void Init_About (OOLicenseResult? licenseResult)
        {
            Version.Text           = Product.VersionString;
            UpdateSysInfoInAbout();

            UpdateLicense(licenseResult);
            UpdateAppStatus();
            UpdateUpdateStatus();
        }

        private void UpdateUpdateStatus ()
        {
            // update area: update state
            bool updateAvailable = SharedConfig.GlobalSettings.UpdateCheck.IsUpdateAvailable
                            && !SharedConfig.GlobalSettings.UpdateCheck.IsProductCurrent(Product.Version);

            // The "Check for update" link shows only when an update is known and the running
            // Product.Version is not already current, so a stale flag left over from an older
            // check does not offer an update that is already installed.
            About_BrowseForUpdate.Visibility = updateAvailable ? Visibility.Visible  // only visible if update available
                                                               : Visibility.Collapsed;

            if (updateAvailable) {
                // An update can be flagged without a known version number; in that case the
                // general message is shown instead of one formatted with the version.
                if (SharedConfig.GlobalSettings.UpdateCheck.NewVersionAvailable != null) {
                    About_UpdateStatus.Text = String.Format(DiskImage.Resources.Properties.Resources.About_UpdateStatus_UpdateAvailable_Version,
                                                            SharedConfig.GlobalSettings.UpdateCheck.NewVersionAvailable.ToString());
                } else {
                    About_UpdateStatus.Text = DiskImage.Resources.Properties.Resources.About_UpdateStatus_UpdateAvailable_General;
                }
            } else {
                About_UpdateStatus.Text = DiskImage.Resources.Properties.Resources.About_UpdateStatus_Current;
            }
        }

        private void UpdateAppStatus ()
        {
            // The order of checks matters: the OOBC and fortress-mode states take precedence over
            // how the program is installed, so an installed copy running in one of those modes
            // reports the mode, not the install path.
            if (SharedConfig.IsBlueCon) {
                About_AppStatus.Text    = DiskImage.Resources.Properties.Resources.About_AppStatus_OOBC;
            } else if (SharedConfig.IsFortressMode) {
                About_AppStatus.Text    = DiskImage.Resources.Properties.Resources.About_AppStatus_FortressMode;
            } else {
                if (SharedConfig.IsInstalled) {
                    About_AppStatus.Text = string.Format(DiskImage.Resources.Properties.Resources.About_AppStatus_Installed, SharedConfig.InstallPath);
                } else if (SharedConfig.IsPortable) {
                    About_AppStatus.Text = DiskImage.Resources.Properties.Resources.About_AppStatus_Portable;
                } else {
                    About_AppStatus.Text = DiskImage.Resources.Properties.Resources.About_AppStatus_Unknown;
                }
            }
        }

        private void Hyperlink_RequestNavigate_EULA (object sender, RequestNavigateEventArgs e)
        {
            EULADialog dialog   = new EULADialog(DiskImage.Resources.Properties.Resources.ApplicationName, viewOnly: true);
            dialog.ShowDialog();
            // Marking the event handled stops the hyperlink from trying to navigate to its "#"
            // placeholder URI.
            e.Handled           = true;
        }

        private void Hyperlink_RequestNavigate_Homepage (object sender, RequestNavigateEventArgs e)
        {
            Browser.OpenBrowser(SharedGlobals.HomePageURI);
            e.Handled           = true;
        }

        private void UpdateSysInfoInAbout ()
        {
            WindowsVersion_Edition.Text      = SystemInfo.ProductName;
            // Older Windows builds may report no release ID or codename; the label and value are
            // hidden together so no empty row remains.
            if (string.IsNullOrEmpty(SystemInfo.ReleaseId)) {
                WindowsVersion_Version_Label.Visibility = Visibility.Collapsed;
                WindowsVersion_Version.Visibility       = Visibility.Collapsed;
            } else {
                WindowsVersion_Version.Text              = SystemInfo.ReleaseId;
            }
            WindowsVersion_OSBuild.Text      = SystemInfo.OSBuildText;
            if (string.IsNullOrEmpty(SystemInfo.Codename)) {
                WindowsVersion_Codename_Label.Visibility = Visibility.Collapsed;
                WindowsVersion_Codename.Visibility       = Visibility.Collapsed;
            } else {
                WindowsVersion_Codename.Text             = SystemInfo.Codename;
            }
            WindowsVersion_SystemType.Text   = SystemInfo.SystemTypeText;
        }

        private void RevokeLicense ()
        {
            MessageBoxResult msgBoxResult = MessageBoxEx.Show(
                text:	        DiskImage.Resources.Properties.Resources.About_LicenseRevoke_Msg_Text,
                caption:        DiskImage.Resources.Properties.Resources.About_LicenseRevoke_Msg_Title,
                buttons:        MessageBoxButton.YesNo,
                icon:           MessageBoxImage.Warning);

            // Only Yes revokes; No or closing the message box leaves the license and the dialog
            // untouched.
            switch (msgBoxResult) {
                case MessageBoxResult.Yes:
                    // Logged before the callback runs, so the revoked serial number is recorded
                    // even if the callback throws.
                    Log?.Warning(DiskImage.Resources.Properties.Resources.About_LicenseRevoke_Msg_Log, About_LicenseNumber.Text);
                    // The wait cursor covers only the callback, which may block; it is restored
                    // before the dialog closes.
                    using (WaitCursor cursor = new WaitCursor()) {
                        RevokeLicenseCallback?.Invoke();
                    }                    
                    // Set before Close so the caller, reading ShowRegWizard after ShowDialog
                    // returns, knows to start the registration wizard. It is never reset, so a
                    // dialog instance reports true once any revoke was confirmed.
                    ShowRegWizard = true;
                    this.Close();
                    break;
                default:
                    break;
            }            
        }

        private void UpdateLicense (OOLicenseResult? licenseResult)
        {
            if (licenseResult != null) {
                LicenseGrid.Visibility = Visibility.Visible;
                // license type
                if (licenseResult.IsPerpetual) {
                    // hide license type
                    About_LicenseType.Visibility            = Visibility.Collapsed;
                    About_LicenseType_Label.Visibility      = Visibility.Collapsed;
                } else {
                    // show license type
                    About_LicenseType.Visibility            = Visibility.Visible;
                    About_LicenseType_Label.Visibility      = Visibility.Visible;
                    // A non-perpetual license that is neither subscription nor trial falls through
                    // to the "none" text rather than leaving the field empty.
                    About_LicenseType.Text                  = licenseResult.IsSubscription
                                                                ? DiskImage.Resources.Properties.Resources.About_LicenseType_Subscription
                                                                : licenseResult.IsTrial ? DiskImage.Resources.Properties.Resources.About_LicenseType_Trial
                                                                                        : DiskImage.Resources.Properties.Resources.About_LicenseType_None;
                }
                // license end time
                if (licenseResult.IsPerpetual) {
                    // hide license end time
                    About_LicenseEndTime_Label.Visibility   = Visibility.Collapsed;
                    About_LicenseEndTime.Visibility         = Visibility.Collapsed;
                } else {
                    // show license end time
                    About_LicenseEndTime_Label.Visibility   = Visibility.Visible;
                    About_LicenseEndTime.Visibility         = Visibility.Visible;
                    // "D" with the current culture gives the long date pattern, e.g. an end time
                    // in en-US shows as "Friday, March 1, 2024".
                    About_LicenseEndTime.Text               = licenseResult.LicenseEndTimeLocal.ToString("D", CultureInfo.CurrentCulture);
                }
                // license number (serial no.)
                if (licenseResult.IsTrial) {
                    // hide license number
                    About_LicenseNumber_Label.Visibility        = Visibility.Collapsed;
                    About_LicenseNumber_Panel.Visibility        = Visibility.Collapsed;
                } else {
                    // show license number
                    About_LicenseNumber_Label.Visibility        = Visibility.Visible;
                    About_LicenseNumber_Panel.Visibility        = Visibility.Visible;
                }
                // Set even for trial licenses where the panel is hidden, because RevokeLicense
                // logs this text.
                About_LicenseNumber.Text                = licenseResult.SerialNoWithDashes;
                // revoke license
                //     always shown
            } else {
                // A null license result hides the whole grid, which also hides version, update and
                // app status rows placed inside it.
                LicenseGrid.Visibility = Visibility.Collapsed;
            }            
        }

        private void About_LicenseRevoke_RequestNavigate (object sender, RequestNavigateEventArgs e)
        {
            RevokeLicense();
        }

        private void About_BrowseForUpdate_RequestNavigate (object sender, RequestNavigateEventArgs e)
        {
            // Instance may be null when the main window does not exist, in which case the link
            // does nothing.
            MainWindow.Instance?.DoUpdateCheck(true);
        }

        private void InitAppInfo ()
        {
            // Shift is sampled once while the dialog is constructed; pressing it later has no
            // effect on this instance.
            IsAppInfoEnabled = KeyboardHelper.IsShiftKeyPressed;

            if (IsAppInfoEnabled) {
                LoadAppInfo();
            }
        }

        private void LoadAppInfo ()
        {
            // The tab strip is only given a visible style when the support tab is enabled;
            // otherwise the single General tab is shown without tab chrome.
            TabControl.Style                            = (Style)FindResource("DefaultTabControlStyle");
            // Adds the gap below the tab headers that the borderless default layout does not need.
            Tab_General_Grid.Margin                     = new Thickness(0, 10, 0, 0);
            Tab_Support.Visibility                      = Visibility.Visible;
            Tab_Support.IsEnabled                       = true;

            About_AppInfo_StartupPath.Text              = SharedConfig.StartupPath;
            About_AppInfo_LocalAppData.Text             = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            About_AppInfo_CommonAppData.Text            = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            About_AppInfo_RedirectedLocalAppData.Text   = SharedConfig.LocalApplicationData;
            About_AppInfo_RedirectedCommonAppData.Text  = SharedConfig.CommonApplicationData;
            About_AppInfo_UserSettingsPath.Text         = SharedConfig.UserSettings.GetConfigFilename();
            About_AppInfo_GlobalSettingsPath.Text       = SharedConfig.GlobalSettings.GetConfigFilename();
        }

        private void BaseHelpWindow_Loaded (object sender, RoutedEventArgs e)
        {
            // The window sizes itself to content once at load, then switches to manual so the
            // layout is not re-measured and the window does not resize when the user drags it or
            // content changes.
            this.SizeToContent = SizeToContent.Manual;
        }
    }
}
