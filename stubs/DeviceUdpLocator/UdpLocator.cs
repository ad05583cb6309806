// Stand-in for the drive discovery library DeviceUdpLocator: answers with no drive.
using System.Collections.Generic;
using System.Net;

namespace DeviceUdpLocator
{
    public class IpAddressIdentity
    {
        public string DeviceId { get; set; }
        public IPAddress DeviceIpAddress { get; set; }
        public IPAddress NicIpAddress { get; set; }
        public string DeviceType { get; set; }
    }

    public static class UdpLocator
    {
        public static List<IpAddressIdentity> LocateGoldDrives(int timeoutMs)
        {
            return new List<IpAddressIdentity>();
        }
    }
}
