/*
 * Configures the registration wizard with this product's license, name, icon, version and its buy
 * and home page actions from SharedGlobals.
 */
using MelsaRa.License.RegWizardLib.Logic;

using MelsaRa.Shared.Lib.Base.Config;

using MelsaRa.DiskImage.Shared.Configuration;

namespace MelsaRa.DiskImage.Shared.Licensing
{
    public class AppRegWizard : RegWizard
    {
        /// <summary>
        /// The lambda ignores the bool result, and ?.Invoke allows a null callback to be passed.
        /// </summary>
        public AppRegWizard(System.Func<bool> updateLicenseInMainWindow, AppClientLicense license)
            : base(new RegWizardInfo(license)
            {
                BuyNowCallback = SharedGlobals.OpenBuyNow,
                OpenHomePageCallback = SharedGlobals.OpenHomePage,
                ProductIcon = SharedGlobals.ApplicationIcon,
                ProductName = SharedGlobals.ApplicationNameFull,
                ProductVersion = Product.VersionWithoutRevision
            }, () => { updateLicenseInMainWindow?.Invoke(); })
        {
        }
    }
}
