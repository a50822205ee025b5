/*
 * Adapts the client licensing base class to this program: the encrypted license text is read from
 * and written to the shared global settings, and the language reported to the licensing code comes
 * from the current UI culture.
 */
using System;
using MelsaRa.DiskImage.Resources;
using System.Diagnostics.CodeAnalysis;
using MelsaRa.DiskImage.Shared.Configuration;
using MelsaRa.License.ClientLib;
using MelsaRa.Shared.Lib.UI.Support;

namespace MelsaRa.DiskImage.Shared.Licensing;

public class LicenseWrapper : ClientLicense
{
    public LicenseWrapper() : base(SharedGlobals.ProductID, SharedConfig.IsFortressMode, SharedConfig.IsBlueCon)
    {
    }

    protected override void SaveEncryptedLicense(string license)
    {
        // The settings are saved right after the assignment rather than left only in memory.
        SharedConfig.GlobalSettings.License = license;
        SharedConfig.GlobalSettings.Save(false);
    }

    protected override string LoadEncryptedLicense()
    {
        return SharedConfig.GlobalSettings.License;
    }

    [SuppressMessage("Design", "CA1031:Do not catch general exception types",
                    Justification = "We catch general exceptions because exceptions are unlikely to occur here and we want to ignore all errors.")]
    protected override string GetLanguage()
    {
        try
        {
            string[] langCode = UICulture.CurrentLangCode.Split('-');
            if (langCode.Length > 0)
            {
                return langCode[0];
            }
        }
        catch
        {
        }

        return string.Empty;
    }

}
