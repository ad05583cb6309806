using System;
using System.IO.Ports;

namespace DraleLix.Drive.EASComponents
{
    /// <summary>
    /// Holds the settings of a serial (RS232 or USB) port. A baud rate, stop bits or byte size of 0
    /// leaves the choice to the transport.
    /// </summary>
    public class SerialBaseInfo : ISerialBaseInfo
    {
        public SerialBaseInfo(string comPort, uint baudrate, Parity parity, byte stopbits, byte bytesize)
        {
            ComPort = comPort;
            Baudrate = baudrate;
            Parity = parity;
            Stopbits = stopbits;
            Bytesize = bytesize;
        }

        public string ComPort { get; private set; }

        public uint Baudrate { get; private set; }

        public Parity Parity { get; private set; }

        public byte Stopbits { get; private set; }

        public byte Bytesize { get; private set; }

        /// <summary>
        /// Returns 0 only when port, baud rate, parity, stop bits and byte size all match.
        /// </summary>
        public int CompareTo(object obj)
        {
            ISerialBaseInfo info = obj as ISerialBaseInfo;
            if (info == null)
                return obj == null ? -1 : -2;
            return info.ComPort == ComPort && info.Baudrate == Baudrate && info.Parity == Parity && info.Stopbits == Stopbits && info.Bytesize == Bytesize ? 0 : 1;
        }

        public override string ToString()
        {
            return Baudrate == 0 ? ComPort : string.Format("{0} {1}", ComPort, Baudrate);
        }
    }
}
