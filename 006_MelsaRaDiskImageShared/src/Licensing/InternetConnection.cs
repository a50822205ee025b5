using System.Net.NetworkInformation;

namespace MelsaRa.DiskImage.Shared.Licensing
{
    public static class InternetConnection
    {
        /// <summary>
        /// True when a network adapter other than loopback or a tunnel is up and has a gateway, i.e.
        /// the computer can reach beyond its own network.
        /// </summary>
        public static bool IsConnected
        {
            get
            {
                try
                {
                    return NetworkInterface.GetAllNetworkInterfaces().Any(n =>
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
}
