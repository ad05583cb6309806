using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace DraleLix.Drive.EASComponents
{
    /// <summary>
    /// Drive reached by UDP datagrams: each command goes out as one datagram to the drive's address
    /// and every datagram received from it is part of the reply. The local end binds to the host
    /// address of the settings (any address when none is given).
    /// </summary>
    internal class UDPCom : IPCom
    {
        private UdpClient _client;
        private IPEndPoint _remote;

        protected override bool SocketConnet(IPAddress addr, IPAddress localAddr, ushort port)
        {
            try
            {
                _remote = new IPEndPoint(addr, port);
                _client = new UdpClient(new IPEndPoint(localAddr ?? (addr.AddressFamily == AddressFamily.InterNetworkV6 ? IPAddress.IPv6Any : IPAddress.Any), 0));
                _client.Connect(_remote);
                return true;
            }
            catch (SocketException)
            {
                InternalDisconnect();
                return false;
            }
        }

        protected override void InternalDisconnect()
        {
            if (_client != null)
                _client.Close();
            _client = null;
        }

        protected override bool WriteBinData(byte[] data, out string error, int timeout)
        {
            error = null;
            if (_client == null)
            {
                error = "Not connected";
                return false;
            }
            try
            {
                ClearSocketBuffer();
                _client.Client.SendTimeout = timeout;
                _client.Send(data, data.Length);
                return true;
            }
            catch (SocketException e)
            {
                error = e.Message;
                return false;
            }
        }

        protected override string ActuallyRead(int timeout)
        {
            var data = ActuallyReadBinary(timeout);
            return data == null ? string.Empty : Encoding.GetEncoding(28591).GetString(data);
        }

        protected override byte[] ActuallyReadBinary(int timeout)
        {
            if (_client == null)
                return null;
            try
            {
                if (!_client.Client.Poll(Math.Max(timeout, 1) * 1000, SelectMode.SelectRead))
                    return null;
                IPEndPoint from = null;
                return _client.Receive(ref from);
            }
            catch (SocketException)
            {
                return null;
            }
        }

        /// <summary>
        /// Drops datagrams left over from an earlier command.
        /// </summary>
        protected override void ClearSocketBuffer()
        {
            if (_client == null)
                return;
            while (_client.Available > 0)
            {
                IPEndPoint from = null;
                _client.Receive(ref from);
            }
        }
    }

    /// <summary>
    /// Drive reached over a TCP stream.
    /// </summary>
    internal class TCPCom : IPCom
    {
        private TcpClient _client;

        protected override bool SocketConnet(IPAddress addr, IPAddress localAddr, ushort port)
        {
            try
            {
                _client = localAddr == null ? new TcpClient(addr.AddressFamily) : new TcpClient(new IPEndPoint(localAddr, 0));
                _client.NoDelay = true;
                _client.Connect(addr, port);
                return true;
            }
            catch (SocketException)
            {
                InternalDisconnect();
                return false;
            }
        }

        protected override void InternalDisconnect()
        {
            if (_client != null)
                _client.Close();
            _client = null;
        }

        protected override bool WriteBinData(byte[] data, out string error, int timeout)
        {
            error = null;
            if (_client == null)
            {
                error = "Not connected";
                return false;
            }
            try
            {
                ClearSocketBuffer();
                var stream = _client.GetStream();
                stream.WriteTimeout = timeout;
                stream.Write(data, 0, data.Length);
                return true;
            }
            catch (Exception e)
            {
                error = e.Message;
                return false;
            }
        }

        protected override string ActuallyRead(int timeout)
        {
            var data = ActuallyReadBinary(timeout);
            return data == null ? string.Empty : Encoding.GetEncoding(28591).GetString(data);
        }

        protected override byte[] ActuallyReadBinary(int timeout)
        {
            if (_client == null)
                return null;
            try
            {
                var socket = _client.Client;
                if (!socket.Poll(Math.Max(timeout, 1) * 1000, SelectMode.SelectRead))
                    return null;
                int available = socket.Available;
                if (available == 0)
                    return null;
                var buffer = new byte[available];
                int read = _client.GetStream().Read(buffer, 0, buffer.Length);
                return buffer.Take(read).ToArray();
            }
            catch (Exception)
            {
                return null;
            }
        }

        protected override void ClearSocketBuffer()
        {
            if (_client == null)
                return;
            var socket = _client.Client;
            var buffer = new byte[1024];
            while (socket.Available > 0)
                socket.Receive(buffer);
        }
    }
}
