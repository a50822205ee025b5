/*
 * Adapts the licensing client to this product. It passes the product ID and the current mode flags
 * to the base class and keeps the encrypted license text in the global settings. Fortress mode has
 * its own slot, License2, and reads the primary License slot while License2 is still empty;
 * outside fortress mode only License is used. Each save is written out at once.
 */
using MelsaRa.License.ClientLib;

using MelsaRa.Shared.Lib.Base.Logging;

using MelsaRa.DiskImage.Shared.Configuration;

namespace MelsaRa.DiskImage.Shared.Licensing
{
    public class AppClientLicense : ClientLicense
    {
        /// <summary>
        /// The mode flags are read once, when the instance is built, and passed to the base class
        /// as plain values.
        /// </summary>
        public AppClientLicense()
            : base(SharedGlobals.ProductID, SharedConfig.IsFortressMode, SharedConfig.IsBlueCon)
        {
        }

        protected override void SaveEncryptedLicense(string license)
        {
            // FortressMode uses separate storage to prevent license deactivation when switching modes
            if (SharedConfig.IsFortressMode)
            {
                Internals.Log?.Debug("FortressMode: saving license to FortressMode-specific storage (License2)");
                SharedConfig.GlobalSettings.License2 = license;
            }
            else
            {
                Internals.Log?.Debug("Saving license to primary storage");
                SharedConfig.GlobalSettings.License = license;
            }

            // Save license immediately to ensure it's persisted
            SharedConfig.GlobalSettings.Save(false);
        }

        protected override string LoadEncryptedLicense()
        {
            // FortressMode uses separate storage to prevent license deactivation when switching modes
            if (SharedConfig.IsFortressMode)
            {
                string fortressLicense = SharedConfig.GlobalSettings.License2;
                // Example: in fortress mode with License2 empty and License filled, the primary
                // license is returned. This keeps working until the first fortress-mode save fills
                // License2.
                if (!string.IsNullOrEmpty(fortressLicense))
                {
                    Internals.Log?.Debug("FortressMode: loading license from FortressMode-specific storage (License2)");
                    return fortressLicense;
                }
                else
                {
                    // No FortressMode-specific license yet, fall back to the primary license
                    Internals.Log?.Debug("FortressMode: no FortressMode-specific license found, falling back to primary license");
                    return SharedConfig.GlobalSettings.License;
                }
            }

            Internals.Log?.Debug("Loading license from primary storage");
            return SharedConfig.GlobalSettings.License;
        }
    }
}
