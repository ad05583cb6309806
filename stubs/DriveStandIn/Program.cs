// Stand-in for a servo drive (a device): starts the drive on this machine.
// Usage: DriveStandIn.exe [port (default 5001)] [serial number (default 1)]
using System;
using System.Globalization;
using System.Threading;

namespace DriveStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = DriveListener.DefaultPort;
            if (args.Length > 0 && !int.TryParse(args[0], NumberStyles.None, CultureInfo.InvariantCulture, out port))
            {
                Console.Error.WriteLine("Usage: DriveStandIn.exe [port] [serial number]");
                return 1;
            }
            string serialNumber = args.Length > 1 ? args[1] : DriveListener.DefaultSerialNumber;
            using (var listener = new DriveListener(port, serialNumber))
            {
                Console.WriteLine("Drive stand-in, serial number {0}, listening on UDP port {1}", serialNumber, listener.Port);
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
