// Stand-in for the drive discovery library DeviceUdpLocator: sends the query "LOCATE" by UDP to the
// drives' address and port (settings; this machine and port 5001 by default) and lists every
// drive that answers "DRIVE;<serial number>;<device type>" within the timeout -- the drive
// stand-in (stubs/DriveStandIn) answers so.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;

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
        /// <summary>Environment variable naming the address the query goes to (one drive's, or a broadcast address); it wins over the app setting.</summary>
        public const string AddressVariable = "DRIVE_LOCATOR_ADDRESS";
        /// <summary>Environment variable naming the drives' UDP port.</summary>
        public const string PortVariable = "DRIVE_LOCATOR_PORT";
        public const string AddressSetting = "DeviceUdpLocator.Address";
        public const string PortSetting = "DeviceUdpLocator.Port";

        private const string Query = "LOCATE";
        private const string AnswerTag = "DRIVE";
        private const int DefaultPort = 5001;

        public static List<IpAddressIdentity> LocateGoldDrives(int timeoutMs)
        {
            var drives = new List<IpAddressIdentity>();
            var target = new IPEndPoint(DrivesAddress(), DrivesPort());
            using (var client = new UdpClient(target.AddressFamily))
            {
                client.EnableBroadcast = true;
                byte[] query = Encoding.ASCII.GetBytes(Query);
                client.Send(query, query.Length, target);
                var clock = Stopwatch.StartNew();
                while (true)
                {
                    long left = timeoutMs - clock.ElapsedMilliseconds;
                    if (left <= 0 || !client.Client.Poll((int)left * 1000, SelectMode.SelectRead))
                        break;
                    IPEndPoint from = null;
                    byte[] answer;
                    try
                    {
                        answer = client.Receive(ref from);
                    }
                    catch (SocketException)
                    {
                        continue; // no drive at a unicast address
                    }
                    string[] fields = Encoding.ASCII.GetString(answer).Split(';');
                    if (fields.Length != 3 || fields[0] != AnswerTag)
                        continue;
                    drives.Add(new IpAddressIdentity
                    {
                        DeviceId = fields[1],
                        DeviceType = fields[2],
                        DeviceIpAddress = from.Address,
                        NicIpAddress = LocalAddressTowards(from),
                    });
                }
            }
            return drives;
        }

        private static IPAddress DrivesAddress()
        {
            IPAddress address;
            return IPAddress.TryParse(Setting(AddressVariable, AddressSetting) ?? string.Empty, out address) ? address : IPAddress.Loopback;
        }

        private static int DrivesPort()
        {
            int port;
            return int.TryParse(Setting(PortVariable, PortSetting), out port) ? port : DefaultPort;
        }

        private static string Setting(string variable, string key)
        {
            string value = Environment.GetEnvironmentVariable(variable);
            return string.IsNullOrEmpty(value) ? ConfigurationManager.AppSettings[key] : value;
        }

        /// <summary>This machine's address on the route to the drive (a UDP connect sends nothing).</summary>
        private static IPAddress LocalAddressTowards(IPEndPoint drive)
        {
            using (var socket = new Socket(drive.AddressFamily, SocketType.Dgram, ProtocolType.Udp))
            {
                socket.Connect(drive);
                return ((IPEndPoint)socket.LocalEndPoint).Address;
            }
        }
    }
}
