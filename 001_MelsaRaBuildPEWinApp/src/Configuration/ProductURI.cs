/*
 * Exposes the product EULA address, fetched from shared product configuration on every read.
 */
namespace MelsaRa.BuildPE.WinApp.Configuration
{
    public static class ProductURI
    {
        public static string ProductEULA { get { return MelsaRa.Shared.Lib.Base.Config.Product.GetURI(91425); } }
    }
}
