using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SyreLio.Communication.Base;
using SyreLio.Communication.Drive;
using Xunit;

namespace SyreLio.Tests.Communication
{
    public class DriveParameterTests
    {
        /// <summary>A drive on loopback: keeps what "XX=value" writes and answers "XX" reads; refuses unknown names.</summary>
        sealed class LoopbackDrive
        {
            readonly UdpClient _socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            readonly Dictionary<string, string> _values = new Dictionary<string, string> { { "PX", "0" } };
            public int Port => ((IPEndPoint)_socket.Client.LocalEndPoint).Port;

            public LoopbackDrive() { new Thread(Serve) { IsBackground = true }.Start(); }

            void Serve()
            {
                var from = new IPEndPoint(IPAddress.Any, 0);
                while (true)
                {
                    string command = Encoding.ASCII.GetString(_socket.Receive(ref from)).TrimEnd('\r');
                    string[] parts = command.Split('=');
                    string reply;
                    if (!_values.ContainsKey(parts[0])) reply = command + "\r5?;";
                    else if (parts.Length == 2) { _values[parts[0]] = parts[1]; reply = command + "\r;"; }
                    else reply = command + "\r" + _values[parts[0]] + ";";
                    byte[] bytes = Encoding.ASCII.GetBytes(reply);
                    _socket.Send(bytes, bytes.Length, from);
                }
            }
        }

        [Fact]
        public void WritesADriveParameterAndReadsItBack()
        {
            var drive = new LoopbackDrive();
            var info = CommunicationInfo.CreateIPGWCommunicationInfo("127.0.0.1", "127.0.0.1", drive.Port.ToString());
            var comm = (ISingleAxisCommunication)SingleAxisCommunicationFactory.GetInstance().CreateCommunication(info);
            try
            {
                Assert.True(comm.IsOnline());
                Assert.True(comm.SendCommandCheckErr("PX=1234", out string response, out string error, 1000));
                Assert.True(comm.SendCommandCheckErr("PX", out response, out error, 1000));
                Assert.Equal("1234", response);
                Assert.False(comm.SendCommandCheckErr("UM", out response, out error, 1000));
                Assert.False(string.IsNullOrEmpty(error));
            }
            finally { comm.Dispose(); }
        }
    }
}
