/*
 * Shows the registration wizard and connects its callbacks to a given license. LaunchRegWizard
 * stores the license and an optional refresh callback in fields before building the wizard,
 * because the private callback methods read those fields whenever the wizard calls them. Checking
 * and registering an entered key go to the stored license. Closing the wizard invokes the refresh
 * callback, if one was given.
 */
using System;
using System.Drawing;
using MelsaRa.DiskImage.Shared.Configuration;
using MelsaRa.License.ClientLib;
using MelsaRa.License.SharedLib;
using MelsaRa.License.RegWizardLib.Logic;
using MelsaRa.Shared.Lib.Base.Config;
using MelsaRa.Shared.Lib.Base.Support.Converting;
using MelsaRa.Shared.Lib.UI.Support;
using MelsaRa.Shared.Lib.UI.Support.Icons;

namespace MelsaRa.DiskImage.Shared.Licensing;

public class RegWizardWrapper
{
    private LicenseWrapper License;
    private Func<bool>? UpdateLicenseInMainWindow;

    public void LaunchRegWizard(Func<bool>? updateLicenseInMainWindow, LicenseWrapper license)
    {
        UpdateLicenseInMainWindow = updateLicenseInMainWindow;
        License = license;
        RegWizardInfo regWizardInfo = new RegWizardInfo()
        {
            GetLicenseCallback = GetLicense,
            CheckLicenseCallback = CheckLicenseEntered,
            RegisterLicenseCallback = RegisterLicenseEntered,
            BuyNowCallback = SharedGlobals.OpenBuyNow,
            OpenHomePageCallback = SharedGlobals.OpenHomePage,
            ProductImage = ImageConvert.PathToIconSource(SharedGlobals.ApplicationIcon, new Size(48, 48)),
            ProductName = SharedGlobals.ApplicationNameFull,
            ProductVersion = Product.VersionWithoutRevision,
        };

        RegWizard regWizard = new RegWizard
        {
            RegWizardInfo = regWizardInfo,
            CloseCallback = CloseControl
        };
        // The wizard's callbacks may run during this call, so both fields must already be assigned
        // above.
        regWizard.ShowDialog();
    }

    private ClientLicense GetLicense()
    {
        return License;
    }

    private void CloseControl()
    {
        // The bool returned by the refresh callback is ignored.
        UpdateLicenseInMainWindow?.Invoke();
    }

    private OOLicenseResult CheckLicenseEntered(string license)
    {
        // Returns null when no license has been stored.
        return License?.CheckLicenseEntered(license);
    }

    private void RegisterLicenseEntered(string license, string email)
    {
        // Does nothing when no license has been stored.
        License?.RegisterLicenseEntered(license, email);
    }
}
