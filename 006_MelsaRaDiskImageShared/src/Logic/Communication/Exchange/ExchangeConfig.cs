/*
 * Keeps the status file name for the exchange code in one internal field.
 */
namespace MelsaRa.DiskImage.Shared.Logic.Communication.Exchange
{
    internal class ExchangeConfig
    {
        internal static string StatusFilename = "status.xml";
    }
}
