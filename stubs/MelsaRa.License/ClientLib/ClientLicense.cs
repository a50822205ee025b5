// Stand-in for the maker's licence client. The licence server can't be reached, so it always refuses:
// no stored or entered key is accepted, no licence is ever valid and no trial is granted.
using MelsaRa.License.SharedLib;

namespace MelsaRa.License.ClientLib;

public abstract class ClientLicense
{
    protected ClientLicense(Guid productId, bool isFortressMode, bool isBlueCon)
    {
    }

    public bool HasLicense => false;

    public bool IsLicenseValid => false;

    public bool IsTrial => false;

    /// <summary>What the server said about the stored licence: nothing, without the server.</summary>
    public OOLicenseResult? LicenseResult => null;

    protected abstract void SaveEncryptedLicense(string license);

    protected abstract string LoadEncryptedLicense();

    protected virtual string GetLanguage() => string.Empty;

    /// <summary>Reads the stored licence; without the licence server it can't be verified, so none is accepted.</summary>
    public void ValidateLicense() => LoadEncryptedLicense();

    public int GetTrialDaysLeft() => 0;

    public DraroRio.LicenseValidityEnum GetLicenseValidity() => DraroRio.LicenseValidityEnum.NoLicense;

    public DateTime? GetLicenseEndTimeUtc() => null;

    public string GetSerialNoWithDashes() => string.Empty;

    public void RevokeLicense() => SaveEncryptedLicense(string.Empty);
}
