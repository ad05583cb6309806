// Stand-in for the motion controller library (DraleLix.GMAS.MMCLibDotNET.Locator): finding
// controllers on the network. The stand-in finds its one in-memory controller, at the address the
// stand-in setting names (this machine by default).
using System.Collections.Generic;
using System.Net;

namespace DraleLix.GMAS.MMCLibDotNET.Locator
{
    public class MMCConnectionInfo
    {
        public IPAddress DeviceIpAddress { get; set; }
        /// <summary>Address of this machine's network card that reaches the device.</summary>
        public IPAddress NicIpAddress { get; set; }
        public uint DeviceId { get; set; }

        public static string MakeTargetName(uint deviceId)
        {
            return "G-MAS " + deviceId;
        }
    }

    public static class MMCLocator
    {
        public static IList<MMCConnectionInfo> GetGmasConnectionInfo()
        {
            var host = StandInSettings.Host;
            var bytes = host.GetAddressBytes();
            return new List<MMCConnectionInfo>
            {
                new MMCConnectionInfo { DeviceIpAddress = host, NicIpAddress = IPAddress.IsLoopback(host) ? host : IPAddress.Any, DeviceId = bytes[bytes.Length - 1] },
            };
        }

        /// <summary>The stand-in controller is a G-MAS; no P-MAS answers.</summary>
        public static IList<MMCConnectionInfo> GetPmasConnectionInfo()
        {
            return new List<MMCConnectionInfo>();
        }
    }
}
