/*
 * Holds the connection settings for one drive link, which are a sender type plus USB/serial, IP or
 * CAN details, and builds, prints, parses and compares them. Static factories turn raw settings
 * into an IDriveCommunicationInfo through DriveCommunicationFactory. They wrap it, with the sender
 * type and a device name, in a new CommunicationInfo whose serial and IP sub-infos are read from
 * it at construction. ToXMLString writes the settings as flat XML elements, and
 * CreateCommunicationInfo reads such elements back, dispatching on the TYPE value to the same
 * factories. The sender type set at construction decides which sub-info the printing, XML and
 * comparison methods use.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.IO.Ports;
using DraleLix.Drive.EASComponents;
using DraleLix.Drive.EASComponents.DriveCAN;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.XPath;
using System.IO;
using SyreLio.Core.Base.Strings;

namespace SyreLio.Communication.Base
{

    /// <summary>
    /// Communication info for serial communication
    /// </summary>
    [Serializable]
    public class CommunicationInfo : ICommunicationInfo, IComparable
    {
        /// <summary>
        /// Set only by the constructors; there is no setter, so an instance keeps its sender type
        /// for life.
        /// </summary>
        protected SenderTypes _sType;
        private string _lasterror;

        /// <summary>
        /// Device name given to the constructor; CommandPrefix and DeviceName both read it, and the
        /// gateway XML types carry it through DEV_NAME. The parameterless constructor does not
        /// assign it.
        /// </summary>
        protected string _cmdPrefix;

        /// <summary>
        /// Null for instances built from an IPBaseInfo. The drive constructor takes _serialInfo and
        /// _ipInfo from it, while the IP constructor sets _ipInfo directly and leaves _serialInfo
        /// null.
        /// </summary>
        private IDriveCommunicationInfo _driveCommunicationInfo;
        private ISerialBaseInfo _serialInfo;
        private IIPBaseInfo _ipInfo;

        #region Constructor
        /// <summary>
        /// Offline, with no connection details; all three info fields stay null.
        /// </summary>
        public CommunicationInfo()
        {
            _sType = SenderTypes.Offline;
        }
        /// <summary>
        /// Ctor for DOT::NET related communications (IP DOTNET and USB DOTNET)
        /// </summary>
        /// <param name="type">Sender type (IP DOTNET or USB DOTNET)</param>
        /// <param name="info">IP or serial information</param>
        public CommunicationInfo(SenderTypes type, IDriveCommunicationInfo info, string prefix)
        {
            _sType = type;
            _cmdPrefix = prefix;
            _driveCommunicationInfo = info;
            // A null info leaves both sub-infos null, so readers of SerialInfo or IpInfo see null
            // in that case.
            if (null != info)
            {
                _serialInfo = info.SerialCommInfo;
                _ipInfo = info.IPCommInfo;
            }
        }
        /// <summary>
        /// Used by CreateGmasTCPCommunication: no drive info is built, so DriveCommunicationInfo
        /// and SerialInfo stay null and only IpInfo is set.
        /// </summary>
        public CommunicationInfo(SenderTypes type, IPBaseInfo info, string prefix)
        {
            _sType = type;
            _cmdPrefix = prefix;
            _ipInfo = info;
        }

        #endregion
        #region ICommunicationInfo Members

        [XmlAttributeAttribute()]
        public SenderTypes Type
        {
            get { return _sType; }
        }
        [XmlIgnore()]
        public string LastError
        {
            get { return _lasterror; }
            set { _lasterror = value; }
        }
        [XmlIgnore()]
        public string CommandPrefix
        {
            get
            {
                // Adds a dot separator only when a prefix exists: "Axis1" yields "Axis1." and an
                // empty prefix yields an empty string, so the result can be put straight in front
                // of a command.
                if (_cmdPrefix.Length == 0)
                    return _cmdPrefix;
                return _cmdPrefix + ".";
            }
        }
        [XmlIgnore()]
        public string DeviceName//For Network Gw
        {
            // Unlike CommandPrefix, returns the prefix without the dot; this is the value
            // ToXMLString writes as DEV_NAME.
            get { return _cmdPrefix; }
        }
        [XmlIgnore()]
        public IDriveCommunicationInfo DriveCommunicationInfo
        {
            get { return _driveCommunicationInfo; }

        }
        [XmlIgnore()]
        public ISerialBaseInfo SerialInfo
        {
            get { return _serialInfo; }
        }
        [XmlIgnore()]
        public IIPBaseInfo IpInfo
        {
            get { return _ipInfo; }
        }


        #region Helper functions
        /// <summary>
        /// Only the two single-drive USB types count; USBMulti is not included.
        /// </summary>
        public bool IsUSBCommunication()
        {
            return ((_sType == SenderTypes.USBSingleGw) || (_sType == SenderTypes.USBSinglePeer));
        }
        public bool IsRS232Communication()
        {
            return ((_sType == SenderTypes.SerialSingleGw) || (_sType == SenderTypes.SerialSinglePeer));
        }
        /// <summary>
        /// All three IP sender types count, including IPMulti; the CAN-over-GMAS types do not.
        /// </summary>
        public bool IsUDPCommunication()
        {
            return ((_sType == SenderTypes.IPSingleGw) || (_sType == SenderTypes.IPSinglePeer) || (_sType == SenderTypes.IPMulti));
        }
        public string InfoToString()
        {
            string str = String.Empty;
            // Offline, CAN, the GMAS types and the multi USB/serial types reach default and yield
            // an empty string.
            switch (_sType)
            {
                default:
                    break;
                case SenderTypes.IPSinglePeer:
                case SenderTypes.IPSingleGw:
                case SenderTypes.IPMulti:
                    str += IPInfoToString();
                    break;
                case SenderTypes.USBSinglePeer:
                case SenderTypes.USBSingleGw:
                    // The actual type is passed on: USBSinglePeer prints only the COM port, while
                    // USBSingleGw matches no case in SerialInfoToString and prints nothing.
                    str += SerialInfoToString(_sType);
                    break;
                case SenderTypes.SerialSinglePeer:
                case SenderTypes.SerialSingleGw:
                    // Both RS-232 types print the full line settings, because the parameterless
                    // overload uses the SerialSinglePeer format.
                    str += SerialInfoToString();
                    break;
            }
            return str;
        }
        public string IPInfoToString()
        {
            string str = String.Empty;
            // Reads IpInfo directly, so it needs an instance whose IP info is set; the text has
            // the form "[ IP_ADDRESS = a PORT = p ]".
            str += "[ IP_ADDRESS = " + _ipInfo.Address + " ";
            str += "PORT = " + _ipInfo.Port.ToString() + " ]";
            return str;
        }

        public string SerialInfoToString()
        {
            return SerialInfoToString(SenderTypes.SerialSinglePeer);
        }

        /// <summary>
        /// Only SerialSinglePeer and USBSinglePeer produce text; any other type returns an empty
        /// string. The serial form lists port, baud rate, parity, stop bits and byte size in one
        /// bracketed line.
        /// </summary>
        public string SerialInfoToString(SenderTypes st)
        {
            string str = String.Empty;
            switch (st)
            {
                case SenderTypes.SerialSinglePeer:
                    str += "[ COM_PORT = " + _serialInfo.ComPort + " ";
                    str += "BAUDRATE = " + _serialInfo.Baudrate.ToString() + " ";
                    str += "PARITY = " + _serialInfo.Parity.ToString() + " ";
                    str += "STOPBITS = " + _serialInfo.Stopbits.ToString() + " ";
                    str += "BYTESIZE = " + _serialInfo.Bytesize.ToString() + " ]";
                    break;
                case SenderTypes.USBSinglePeer:
                    str += "[ COM_PORT = " + _serialInfo.ComPort + " ]";
                    break;
                default:
                    break;
            }
            return str;
        }
        /// <summary>
        /// Builds a flat run of sibling elements with no enclosing root: TYPE first, then the
        /// matching detail elements, then DEV_NAME. For example, a USBSinglePeer on COM3 with an
        /// empty prefix starts
        /// &lt;TYPE&gt;USB_SINGLE_PEER&lt;/TYPE&gt;&lt;COM_PORT&gt;COM3&lt;/COM_PORT&gt; and ends
        /// &lt;DEV_NAME&gt;&lt;/DEV_NAME&gt;.
        /// </summary>
        public string ToXMLString()
        {
            string str = String.Empty;
            switch (_sType)
            {
                case SenderTypes.IPSingleGw:
                    str += @"<TYPE>IP_SINGLE_GW</TYPE>";
                    str += IPToXMLString();
                    break;
                case SenderTypes.IPSinglePeer:
                    str += @"<TYPE>IP_SINGLE_PEER</TYPE>";
                    str += IPToXMLString();
                    break;
                case SenderTypes.USBSinglePeer:
                    str += @"<TYPE>USB_SINGLE_PEER</TYPE>";
                    // USB types write every serial field, but CreateCommunicationInfo reads back
                    // only COM_PORT for them, plus DEV_NAME for the gateway.
                    str += SerialInfoToXMLString();
                    break;
                case SenderTypes.USBSingleGw:
                    str += @"<TYPE>USB_SINGLE_GW</TYPE>";
                    str += SerialInfoToXMLString();
                    break;
                case SenderTypes.SerialSinglePeer:
                    str += @"<TYPE>SERIAL_SINGLE_PEER</TYPE>";
                    str += SerialInfoToXMLString();
                    break;
                case SenderTypes.SerialSingleGw:
                    str += @"<TYPE>SERIAL_SINGLE_GW</TYPE>";
                    str += SerialInfoToXMLString();
                    break;
                // IPMulti, Offline, CAN, the GMAS types and the multi types write no TYPE element,
                // so only DEV_NAME is emitted for them.
                default:
                    break;
            }
            str += "<DEV_NAME>" + DeviceName + @"</DEV_NAME>";
            return str;
        }
        public string IPToXMLString()
        {
            string str = String.Empty;
            str += "<IP_ADDRESS>" + _ipInfo.Address + @"</IP_ADDRESS>";
            str += "<PORT>" + _ipInfo.Port.ToString() + @"</PORT>";
            return str;

        }
        public string SerialInfoToXMLString()
        {
            string str = String.Empty;
            str += "<COM_PORT>" + _serialInfo.ComPort + @"</COM_PORT>";
            str += "<BAUDRATE>" + _serialInfo.Baudrate.ToString() + @"</BAUDRATE>";
            str += "<PARITY>" + _serialInfo.Parity.ToString() + @"</PARITY>";
            str += "<STOPBITS>" + _serialInfo.Stopbits.ToString() + @"</STOPBITS>";
            str += "<BYTESIZE>" + _serialInfo.Bytesize.ToString() + @"</BYTESIZE>";
            return str;
        }

        /// <summary>
        /// Parses the ToXMLString element layout back into a new instance. The elements must sit
        /// inside one outer element, and TYPE must be its first child node. Unknown TYPE values,
        /// USB_MULTI and SERIAL_MULTI return null. Other elements may come in any order, unknown
        /// ones are skipped, and missing ones keep the defaults set below.
        /// </summary>
        public static ICommunicationInfo CreateCommunicationInfo(string xmlStr)
        {
            ICommunicationInfo _sI = null;
            TextReader sr = new StringReader(xmlStr);
            XmlReader reader = XmlReader.Create(sr);
            // Positions the reader on the outer element, so the next Read lands on its first
            // child.
            reader.MoveToContent();
            string type = "";
            string str_comPort = String.Empty;
            string ip = String.Empty;
            string host_ip = String.Empty;
            string devName = string.Empty;
            // Defaults when an element is absent: port 0, baud rate 0, parity None, stop bits 0,
            // byte size 8 and empty strings for the text values.
            UInt16 port = 0;

            UInt32 baudrate = 0;
            Parity parity = Parity.None;
            byte stopbits = 0;
            byte bytesize = 8;


            reader.Read();
            // If the first child is not an element, for example a whitespace node before TYPE,
            // type stays empty and the switch returns null. If it is an element other than TYPE,
            // its name becomes the type and matches no case.
            if (reader.NodeType == XmlNodeType.Element)
            {
                type = reader.Name;
                if (type == "TYPE")
                {
                    // Steps from the TYPE start tag onto its text node, whose Value is the sender
                    // type name.
                    reader.Read();
                    type = reader.Value;
                }
            }
            switch (type)
            {
                case "USB_SINGLE_PEER":
                    // Reads to the end of the input. Each recognised start tag is followed by one
                    // Read onto its text, so an element with nothing between its tags yields an
                    // empty value. DEV_NAME is not read for the peer type, which is built with an
                    // empty device name.
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            string elementName = reader.Name;
                            switch (elementName)
                            {
                                case "COM_PORT":
                                    reader.Read();
                                    str_comPort = reader.Value;
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    _sI = CreateUSBCommunication(String.Empty, SenderTypes.USBSinglePeer, str_comPort);
                    break;
                case "USB_SINGLE_GW":
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            string elementName = reader.Name;
                            switch (elementName)
                            {
                                case "COM_PORT":
                                    reader.Read();
                                    str_comPort = reader.Value;
                                    break;
                                case "DEV_NAME":
                                    reader.Read();
                                    devName = reader.Value;
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    _sI = CreateUSBCommunication(devName, SenderTypes.USBSingleGw, str_comPort);
                    break;
                case "USB_MULTI":
                    return null;
                // Same loop as the USB cases, plus the line settings; DEV_NAME is read only in the
                // gateway variant below.
                case "SERIAL_SINGLE_PEER":
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            string elementName = reader.Name;
                            switch (elementName)
                            {
                                case "COM_PORT":
                                    reader.Read();
                                    str_comPort = reader.Value;
                                    break;
                                case "BAUDRATE":
                                    reader.Read();
                                    baudrate = StringHelper.ParseUint32(reader.Value);
                                    break;
                                case "PARITY":
                                    reader.Read();
                                    // Enum.IsDefined matches member names exactly, so "Even" sets
                                    // Parity.Even, while "even" or a numeric string falls back to
                                    // None.
                                    if (Enum.IsDefined(typeof(Parity), reader.Value))
                                        parity = (Parity)Enum.Parse(typeof(Parity), reader.Value);
                                    else
                                        parity = Parity.None;
                                    break;
                                case "STOPBITS":
                                    reader.Read();
                                    stopbits = StringHelper.ParseByte(reader.Value);
                                    break;
                                case "BYTESIZE":
                                    reader.Read();
                                    bytesize = StringHelper.ParseByte(reader.Value);
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    _sI = CreateRS232Communication(string.Empty, SenderTypes.SerialSinglePeer, str_comPort, baudrate, parity, stopbits, bytesize);
                    break;
                case "SERIAL_SINGLE_GW":
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            string elementName = reader.Name;
                            switch (elementName)
                            {
                                case "COM_PORT":
                                    reader.Read();
                                    str_comPort = reader.Value;
                                    break;
                                case "DEV_NAME":
                                    reader.Read();
                                    devName = reader.Value;
                                    break;
                                case "BAUDRATE":
                                    reader.Read();
                                    baudrate = StringHelper.ParseUint32(reader.Value);
                                    break;
                                case "PARITY":
                                    reader.Read();
                                    if (Enum.IsDefined(typeof(Parity), reader.Value))
                                        parity = (Parity)Enum.Parse(typeof(Parity), reader.Value);
                                    else
                                        parity = Parity.None;
                                    break;
                                case "STOPBITS":
                                    reader.Read();
                                    stopbits = StringHelper.ParseByte(reader.Value);
                                    break;
                                case "BYTESIZE":
                                    reader.Read();
                                    bytesize = StringHelper.ParseByte(reader.Value);
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    _sI = CreateRS232Communication(devName, SenderTypes.SerialSingleGw, str_comPort, baudrate, parity, stopbits, bytesize);
                    break;
                case "SERIAL_MULTI":
                    return null;
                // Addresses that fail to parse become the loopback address later in
                // CreateDriveUDPCommunication; DEV_NAME is not read for the peer type.
                case "IP_SINGLE_PEER":
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            string elementName = reader.Name;
                            switch (elementName)
                            {
                                case "IP_ADDRESS":
                                    reader.Read();
                                    ip = reader.Value;
                                    break;
                                case "HOST_IP_ADDRESS":
                                    reader.Read();
                                    host_ip = reader.Value;
                                    break;
                                case "PORT":
                                    reader.Read();
                                    port = StringHelper.ParseUint16(reader.Value);
                                    break;
                                default:
                                    break;

                            }
                        }
                    }
                    _sI = CreateDriveUDPCommunication(string.Empty, SenderTypes.IPSinglePeer, ip, host_ip, port);
                    break;
                case "IP_SINGLE_GW":
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            string elementName = reader.Name;
                            switch (elementName)
                            {
                                case "IP_ADDRESS":
                                    reader.Read();
                                    ip = reader.Value;
                                    break;
                                case "HOST_IP_ADDRESS":
                                    reader.Read();
                                    host_ip = reader.Value;
                                    break;
                                case "PORT":
                                    reader.Read();
                                    port = StringHelper.ParseUint16(reader.Value);
                                    break;
                                case "DEV_NAME":
                                    reader.Read();
                                    devName = reader.Value;
                                    break;
                                default:
                                    break;

                            }
                        }
                    }
                    _sI = CreateDriveUDPCommunication(devName, SenderTypes.IPSingleGw, ip, host_ip, port);
                    break;
                // IP_MULTI ignores DEV_NAME and goes through CreateGmasTCPCommunication, which
                // holds a plain IPBaseInfo instead of a drive info.
                case "IP_MULTI":
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            string elementName = reader.Name;
                            switch (elementName)
                            {
                                case "IP_ADDRESS":
                                    reader.Read();
                                    ip = reader.Value;
                                    break;
                                case "HOST_IP_ADDRESS":
                                    reader.Read();
                                    host_ip = reader.Value;
                                    break;
                                case "PORT":
                                    reader.Read();
                                    port = StringHelper.ParseUint16(reader.Value);
                                    break;
                                default:
                                    break;

                            }
                        }
                    }
                    _sI = CreateGmasTCPCommunication(string.Empty, SenderTypes.IPMulti, ip, host_ip, port);
                    break;
                default:
                    // Covers an empty or unrecognised type, including an outer element whose first
                    // child is not TYPE.
                    _sI = null;
                    break;
            }
            return _sI;
        }

        /// <summary>
        /// Factory method for creating USB/Serial Comm info
        /// </summary>
        /// <param name="device">Device name</param>
        /// <param name="type">SenderTypes.USBSinglePeer, SenderTypes.USBSingleGw</param>
        /// <param name="comPort">COM port to be connected</param>
        /// <returns></returns>
        protected static ICommunicationInfo CreateUSBCommunication(string device, SenderTypes type, string comPort)
        {
            // DriveCommunicationFactory builds the drive-level info, and the device name becomes
            // the command prefix of the new instance.
            IDriveCommunicationInfo driveCommInfo = DriveCommunicationFactory.CreateUSBCommunicationInfo(comPort);
            return new CommunicationInfo(type, driveCommInfo, device);
        }

        /// <summary>
        /// Passes the line settings to DriveCommunicationFactory unchanged, with no range checks at
        /// this level.
        /// </summary>
        protected static ICommunicationInfo CreateRS232Communication(string device, SenderTypes type, string comPort, UInt32 baudrate, Parity parity, byte stopbits, byte bytesize)
        {
            IDriveCommunicationInfo driveCommInfo = DriveCommunicationFactory.CreateRS232CommunicationInfo(comPort, baudrate, parity, stopbits, bytesize);
            return new CommunicationInfo(type, driveCommInfo, device);
        }


        /// <summary>
        /// Factory method for creating Drive IP Gw Comm info
        /// </summary>
        /// <param name="device">Device name</param>
        /// <param name="type">SenderTypes.IPSinglePeer or SenderTypes.IPSingleGw</param>
        /// <param name="ip">Device's IP Address</param>
        /// <param name="host_ip">IP Address of remote host</param>
        /// <param name="port">Device's Port Addrtess</param>
        /// <returns></returns>
        public static ICommunicationInfo CreateDriveUDPCommunication(string device, SenderTypes type, string ip, string host_ip, UInt16 port)
        {
            IPAddress _ip;
            // An unparsable or empty device address becomes the loopback address instead of
            // failing, and the host address gets the same treatment below.
            if (!IPAddress.TryParse(ip, out _ip))
                _ip = IPAddress.Parse("127.0.0.1");
            IPAddress _hostIp;
            if (!IPAddress.TryParse(host_ip, out _hostIp))
                _hostIp = IPAddress.Parse("127.0.0.1");
            IDriveCommunicationInfo driveCommInfo = DriveCommunicationFactory.CreateUDPCommunicationInfo(_ip, _hostIp, port);
            return new CommunicationInfo(type, driveCommInfo, device);
        }
        /// <summary>
        /// No fallback here: the given addresses go straight to the factory.
        /// </summary>
        public static ICommunicationInfo CreateDriveUDPCommunication(string device, SenderTypes type, IPAddress ip, IPAddress host_ip, UInt16 port)
        {
            IDriveCommunicationInfo driveCommInfo = DriveCommunicationFactory.CreateUDPCommunicationInfo(ip, host_ip, port);
            return new CommunicationInfo(type, driveCommInfo, device);
        }
        /// <summary>
        /// Uses the same loopback fallback as the string UDP overload, but the result holds only an
        /// IPBaseInfo, so DriveCommunicationInfo and SerialInfo are null.
        /// </summary>
        public static ICommunicationInfo CreateGmasTCPCommunication(string device, SenderTypes type, string ip, string host_ip, UInt16 port)
        {
            IPAddress _ip;
            if (!IPAddress.TryParse(ip, out _ip))
                _ip = IPAddress.Parse("127.0.0.1");
            IPAddress _hostIp;
            if (!IPAddress.TryParse(host_ip, out _hostIp))
                _hostIp = IPAddress.Parse("127.0.0.1");
            var _ipInfo = new IPBaseInfo(_ip, _hostIp, port);
            return new CommunicationInfo(type, _ipInfo, device);
        }
        #endregion
        #region static convert to cycle time
        /// <summary>
        /// Multiplies a per-axis base of 250 by the axis count and by 1000 divided by the baud rate
        /// in kbit/s (8, 4, 2, 1.25 or 1), then clamps to 10..100000. For example, 125 kbit/s with
        /// 4 axes gives 250 × 4 × 8 = 8000, and 800 kbit/s with 3 axes gives 937.5, truncated to
        /// 937. Zero axes or an unlisted baud rate leave 0, which the clamp raises to 10.
        /// </summary>
        public static uint GetMinCycleTimeForMaestro(BaudRateCAN baudRate, uint ncAxesNum)
        {
            uint ret = 0;
            switch (baudRate)
            {
                case BaudRateCAN.KbitPerSecond125:
                    ret = 250u * ncAxesNum * 8u;
                    break;
                case BaudRateCAN.KbitPerSecond250:
                    ret = 250u * ncAxesNum * 4u;
                    break;
                case BaudRateCAN.KbitPerSecond500:
                    ret = 250u * ncAxesNum * 2u;
                    break;
                case BaudRateCAN.KbitPerSecond800:
                    ret = (uint)(250u * ncAxesNum * 1.25);
                    break;
                case BaudRateCAN.KbitPerSecond1000:
                    ret = 250u * ncAxesNum;
                    break;
            }
            ret = Math.Min(100000, Math.Max(10, ret));
            return ret;
        }
        #endregion

        #region factory methods for 1st generation Drives (non-DN)
        public static ICommunicationInfo CreateUSBCommunicationInfo(int portNumber)
        {
            // Port number 3 becomes "COM3"; the result is a single-drive USB link with an empty
            // device name.
            return CreateUSBCommunication(string.Empty, SenderTypes.USBSinglePeer, string.Format("COM{0}", portNumber));
        }

        public static ICommunicationInfo CreateUSBCommunicationInfo(string port)
        {
            return CreateUSBCommunication(string.Empty, SenderTypes.USBSinglePeer, port);
        }

        public static ICommunicationInfo CreateSerialCommunicationInfo(int portNumber, uint baudRate)
        {
            // Fixed line defaults of parity None, stop bits 0 and byte size 8, the same values
            // CreateCommunicationInfo assumes when those elements are missing.
            return CreateRS232Communication(string.Empty, SenderTypes.SerialSinglePeer, string.Format("COM{0}", portNumber), baudRate, Parity.None, 0, 8);
        }

        public static ICommunicationInfo CreateSerialCommunicationInfo(string port, string baudRate, Parity parity = Parity.None)
        {
            // StringHelper.ParseUint32 parses the baud rate text; the other settings use the same
            // fixed defaults as the int overload.
            return CreateRS232Communication(string.Empty, SenderTypes.SerialSinglePeer, port, StringHelper.ParseUint32(baudRate), parity, 0, 8);
        }
        public static ICommunicationInfo CreateSerialCommunicationInfo(string port, BaudRate baudRate, Parity parity = Parity.None)
        {
            // The numeric value of the BaudRate enum member is passed as the baud rate itself.
            return CreateRS232Communication(string.Empty, SenderTypes.SerialSinglePeer, port, (UInt32)baudRate, parity, 0, 8);
        }

        public static ICommunicationInfo CreateIPMultiCommunicationInfo(string ip, string host_ip)
        {
            // Uses port 4000 when no port is given.
            return CreateGmasTCPCommunication(string.Empty, SenderTypes.IPMulti, ip, host_ip, 4000);
        }

        public static ICommunicationInfo CreateIPMultiCommunicationInfo(string ip, string host_ip, string port)
        {
            return CreateGmasTCPCommunication(string.Empty, SenderTypes.IPMulti, ip, host_ip, SyreLio.Core.Base.Strings.StringHelper.ParseUint16(port));
        }

        public static ICommunicationInfo CreateIPtoCANCommunicationInfo(string ip, string host_ip, string axisName)
        {
            // IPAddress.Parse throws on an invalid or null address. The catch turns that, or any
            // failure while building the CAN info, into a null result, unlike the UDP factories,
            // which fall back to loopback.
            try
            {
                var gmasIp = IPAddress.Parse(ip);
                var gmasHostIp = IPAddress.Parse(host_ip);
                return CreateDriveCANGMASCommunication(gmasIp, gmasHostIp, axisName, "SIMPLIQ");
            }
            catch
            {
                return null;
            }
        }

        public static ICommunicationInfo CreateIPtoCAN_NG_CommunicationInfo(string ip, string host_ip, string axisName)
        {
            try
            {
                var gmasIp = IPAddress.Parse(ip);
                var gmasHostIp = IPAddress.Parse(host_ip);
                // "GOLD" is not "SIMPLIQ", so this path always yields a non-SimpliQ node and the
                // GMASTCPCAN_NG sender type.
                return CreateDriveCANGMASCommunication(gmasIp, gmasHostIp, axisName, "GOLD");
            }
            catch
            {
                return null;
            }
        }

        public static ICommunicationInfo CreateIPCommunicationInfo(string ip, string host_ip, string port)
        {
            // Builds a single-drive peer over IP: the port text goes through ParseUint16, and bad
            // addresses become loopback.
            return CreateDriveUDPCommunication(string.Empty, SenderTypes.IPSinglePeer, ip, host_ip, SyreLio.Core.Base.Strings.StringHelper.ParseUint16(port));
        }
        public static ICommunicationInfo CreateIPGWCommunicationInfo(string ip, string host_ip, string port)
        {
            return CreateDriveUDPCommunication(string.Empty, SenderTypes.IPSingleGw, ip, host_ip, SyreLio.Core.Base.Strings.StringHelper.ParseUint16(port));
        }
        public static ICommunicationInfo CreateIPGWCommunicationInfo(IPAddress ip, IPAddress host_ip, UInt16 port)
        {
            return CreateDriveUDPCommunication(string.Empty, SenderTypes.IPSingleGw, ip, host_ip, port);
        }
        /// <summary>
        /// The card baud rate is passed as the decimal text of the enum's numeric value. Only the
        /// exact string "SIMPLIQ" selects a SimpliQ node; the result has sender type CAN and an
        /// empty prefix.
        /// </summary>
        public static ICommunicationInfo CreateDriveCANKvaserCommunication(string deviceType, CANCards cardManufacture, int cardBusId, BaudRateCAN cardBaudRate, int nodeId)
        {
            IDriveCommunicationInfo driveCommInfo = DriveCommunicationFactory.CreateCANKvaserCommunicationInfo(
                    ((int)cardBaudRate).ToString(),
                        (uint)cardBusId,
                        (ushort)nodeId,
                        deviceType == "SIMPLIQ"
                        ? CANNodeType.Simpliq : CANNodeType.NonSimpliQ);
            return new CommunicationInfo(SenderTypes.CAN, driveCommInfo, string.Empty);
        }

        public static ICommunicationInfo CreateDriveCANGMASCommunication(IPAddress gmasIP, IPAddress gmasHostIP, string axisName, string deviceType)
        {
            // The match is exact and case-sensitive, so "simpliq" or null select NonSimpliQ.
            CANNodeType newType = deviceType == "SIMPLIQ" ?
                CANNodeType.Simpliq : CANNodeType.NonSimpliQ;
            IDriveCommunicationInfo driveCommInfo = DriveCommunicationFactory.CreateCANGMASCommunicationInfo(gmasIP, gmasHostIP, axisName, newType);

            // This selects the SenderTypes member for SimpliQ versus non-SimpliQ CAN over GMAS.
            var type = newType == CANNodeType.Simpliq ? SenderTypes.GMASTCPCAN : SenderTypes.GMASTCPCAN_NG;
            return new CommunicationInfo(type, driveCommInfo, string.Empty);
        }
        #endregion

        #endregion
        #region IComparable Members

        /// <summary>
        /// Returns a result code rather than an ordering. 0 means the same type with equal details
        /// for the checked types; -1 means null, -2 not an ICommunicationInfo, 1 a different sender
        /// type, 2 different serial details and 3 different IP details. Two instances of different
        /// types each report 1 against the other.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
                return -1;
            ICommunicationInfo commInfo = obj as ICommunicationInfo;
            if (commInfo == null)
                return -2;

            if (Type != commInfo.Type)
                return 1;

            switch (Type)
            {
                // Gateway and multi serial or USB types are compared by type alone, so two of
                // them with different ports compare equal.
                case SenderTypes.USBSinglePeer:
                case SenderTypes.SerialSinglePeer:
                    // Calls into SerialInfo, which is set for instances made by the USB and RS-232
                    // factories.
                    if (0 != SerialInfo.CompareTo(commInfo.SerialInfo))
                        return 2;
                    break;
                case SenderTypes.IPSinglePeer:
                case SenderTypes.IPSingleGw:
                case SenderTypes.IPMulti:
                    // IP peers, gateways and multi links are equal only when their IpInfo compares
                    // equal.
                    if (0 != IpInfo.CompareTo(commInfo.IpInfo))
                        return 3;
                    break;
                case SenderTypes.USBMulti:
                case SenderTypes.USBSingleGw:
                case SenderTypes.SerialMulti:
                case SenderTypes.SerialSingleGw:
                default:
                    break;
            }

            return 0;
        }
        #endregion

    }
}
