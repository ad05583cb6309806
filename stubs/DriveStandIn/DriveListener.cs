// Stand-in for a servo drive (a device): the drive's UDP port. Each datagram is one text command
// ending in a carriage return, answered by Drive; during a binary download (after "DL") a datagram
// ending in the packet terminator 0x1234 is a download packet. The discovery query of the
// DeviceUdpLocator stand-in ("LOCATE") is answered with "DRIVE;<serial number>;<device type>".
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace DriveStandIn
{
    public sealed class DriveListener : IDisposable
    {
        /// <summary>The port the program's UDP drive communication uses.</summary>
        public const int DefaultPort = 5001;
        public const string DefaultSerialNumber = "1";
        public const string LocateQuery = "LOCATE";
        public const string DeviceType = "Gold";

        private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
        private readonly UdpClient _socket;
        private volatile bool _closed;

        public DriveListener(int port, string serialNumber)
        {
            Drive = new Drive(serialNumber);
            _socket = new UdpClient(new IPEndPoint(IPAddress.Any, port));
            new Thread(Serve) { IsBackground = true, Name = "Drive stand-in" }.Start();
        }

        public Drive Drive { get; private set; }

        public int Port
        {
            get { return ((IPEndPoint)_socket.Client.LocalEndPoint).Port; }
        }

        private void Serve()
        {
            while (!_closed)
            {
                IPEndPoint from = null;
                try
                {
                    byte[] datagram = _socket.Receive(ref from);
                    byte[] reply = Latin1.GetBytes(Answer(datagram));
                    _socket.Send(reply, reply.Length, from);
                }
                catch (SocketException)
                {
                    // A caller that went away (or the socket closing): wait for the next datagram.
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
            }
        }

        private string Answer(byte[] datagram)
        {
            int n = datagram.Length;
            if (Drive.Downloading && n >= 8 && datagram[n - 2] == 0x34 && datagram[n - 1] == 0x12)
                return Drive.AnswerPacket(datagram);
            string command = Latin1.GetString(datagram).TrimEnd('\r', '\n');
            if (command == LocateQuery)
                return "DRIVE;" + Drive.SerialNumber + ";" + DeviceType;
            return Drive.Answer(command);
        }

        public void Dispose()
        {
            _closed = true;
            _socket.Close();
        }
    }
}
