// Stand-in for the maker's licence client. The licence server can't be reached, so it always refuses:
// no stored or entered key is accepted, no licence is ever valid and no trial is granted.
using MelsaRa.License.SharedLib;

namespace MelsaRa.License.ClientLib;

public abstract class ClientLicense
{
    private OOLicenseResult? result;

    protected ClientLicense(Guid productId, bool isFortressMode, bool isBlueCon)
    {
        ProductId = productId;
        IsFortressMode = isFortressMode;
        IsBlueCon = isBlueCon;
    }

    public Guid ProductId { get; }

    public bool IsFortressMode { get; }

    public bool IsBlueCon { get; }

    public bool HasLicense => result != null;

    public bool IsLicenseValid => result != null && GetLicenseValidity() == DraroRio.LicenseValidityEnum.Valid;

    public bool IsTrial => result?.IsTrial == true;

    /// <summary>What the server said about the stored licence; null when there is none.</summary>
    public OOLicenseResult? LicenseResult => result;

    protected abstract void SaveEncryptedLicense(string license);

    protected abstract string LoadEncryptedLicense();

    protected virtual string GetLanguage() => string.Empty;

    /// <summary>Reads the stored licence; without the licence server it can't be verified, so none is accepted.</summary>
    public void ValidateLicense()
    {
        string stored = LoadEncryptedLicense();
        result = string.IsNullOrEmpty(stored) ? null : Verify(stored);
    }

    public int GetTrialDaysLeft() => result?.IsTrial == true ? Math.Max(0, (result.LicenseEndTimeLocal - DateTime.Now).Days) : 0;

    public DraroRio.LicenseValidityEnum GetLicenseValidity() =>
        result == null ? DraroRio.LicenseValidityEnum.NoLicense : DraroRio.LicenseValidityEnum.Invalid;

    public DateTime? GetLicenseEndTimeUtc() => result?.LicenseEndTimeLocal.ToUniversalTime();

    public string GetSerialNoWithDashes() => result?.SerialNoWithDashes ?? string.Empty;

    /// <summary>Checks a key the user entered; the server can't confirm it, so the result is a refusal.</summary>
    public OOLicenseResult? CheckLicenseEntered(string license) => Verify(license);

    public void RegisterLicenseEntered(string license, string email)
    {
        // Registration needs the licence server: nothing is stored.
    }

    public void RevokeLicense()
    {
        SaveEncryptedLicense(string.Empty);
        result = null;
    }

    /// <summary>Without the server no key verifies.</summary>
    private static OOLicenseResult? Verify(string license) => null;
}
