// Stand-in for the maker's base library: whether the computer can reach the internet.
using System.Linq;
using System.Net.NetworkInformation;

namespace MelsaRa.Shared.Lib.Base.Support;

public static class InternetConnection
{
    /// <summary>True when a working network adapter, other than loopback or tunnel, has a default gateway.</summary>
    public static bool IsConnected
    {
        get
        {
            try
            {
                return NetworkInterface.GetIsNetworkAvailable() && NetworkInterface.GetAllNetworkInterfaces().Any(n =>
                    n.OperationalStatus == OperationalStatus.Up
                    && n.NetworkInterfaceType is not (NetworkInterfaceType.Loopback or NetworkInterfaceType.Tunnel)
                    && n.GetIPProperties().GatewayAddresses.Count > 0);
            }
            catch (NetworkInformationException)
            {
                return false;
            }
        }
    }
}
