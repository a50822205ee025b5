// Stand-in for the maker's licence client: the public key that signed licences are checked against.
namespace MelsaRa.License.ClientLib.Crypto;

public static class CryptoClient
{
    public static string? PK { get; set; }
}
