/*
 * Converts connection settings between an ICommunicationInfo object and a semicolon-separated text
 * form of Key:Value pairs, and holds them in private fields. Either constructor fills the fields:
 * from the text through ParseCommunicationInfoString, or from the object through
 * ParseCommunicationInfo. ToString writes the fields back as text, and CreateCommunicationInfo
 * builds a new ICommunicationInfo through the CommunicationInfo factory methods. The sender type
 * is read first and decides which fields are read or written in each direction. The text is read
 * by position, so ToString and the parser must list the keys in the same order.
 */
using System;
using System.IO.Ports;
using System.Text;
using SyreLio.Communication.Base;

namespace SyreLio.Target.Model
{
    public class CommunicationInfoWrapper
    {
        #region Consts
        /// <summary>
        /// Keys of the text form; ToString writes them and GetCommunicationInfoAttributeValue
        /// compares them by exact, case-sensitive match, so both sides must use the same spelling.
        /// </summary>
        private const string StrIP = "IP";
        private const string StrIPPort = "IP Port";
        private const string StrHost = "Host";
        private const string StrPort = "Port";
        private const string StrBaudRate = "Baud Rate";
        private const string StrParity = "Parity";
        private const string StrAxisName = "AxisName";
        // CAN
        private const string StrManufacturer = "Manufacturer";
        private const string StrChannel = "Channel";
        private const string StrDeviceType = "DeviceType";
        private const string StrCAN_ID = "CAN_ID";
        #endregion

        #region Local Data Members
        private SenderTypes _type;
        private string _ip = string.Empty;
        private string _host = string.Empty;
        private string _port = string.Empty;
        private ushort _ipport;
        private uint _baudRate;
        private Parity _parity;
        /// <summary>
        /// The CAN baud rate is kept as text and turned into BaudRateCAN only in
        /// CreateCommunicationInfo; the initial "0" parses there as the numeric enum value 0.
        /// </summary>
        private string _canBuadRate = "0";
        private string _canManufacturer = string.Empty;
        private int _canBoardChannel;
        private string _canDeviceType = string.Empty;
        private string _axisName = string.Empty;
        private ushort _canId;
        #endregion

        #region Properities
        public SenderTypes Type { get { return _type; } }
        public string IP { get { return _ip; } }
        public ushort IPPort { get { return _ipport; } }
        public string Host { get { return _host; } }
        public string Port { get { return _port; } }
        public uint BaudRate { get { return _baudRate; } }
        public ushort CAN_ID { get { return _canId; } }
        #endregion

        #region Constructors
        /// <summary>
        /// A null or empty string returns before Clear, leaving every field at its initializer, so
        /// Type stays 0.
        /// </summary>
        public CommunicationInfoWrapper(string strCommunicationInfo)
        {
            ParseCommunicationInfoString(strCommunicationInfo);
        }

        /// <summary>
        /// Clear runs first, so a null info leaves the cleared state, and fields the chosen type
        /// does not use keep their initial values.
        /// </summary>
        public CommunicationInfoWrapper(ICommunicationInfo info)
        {
            Clear();
            ParseCommunicationInfo(info);
        } 
        #endregion

        #region Public Methods

        /// <summary>
        /// Emits the CommunicationType label and the type name as the first segment, then the keys
        /// of that type, each segment ending in ';'. An IPSinglePeer value gives type, IP, IP Port
        /// and Host segments. A type with no case here gets only the type segment.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            string sType = Enum.GetName(typeof(SenderTypes), Type);
            sb.AppendFormat("{0}:{1};", Properties.Resources.CommunicationType, sType);

            switch (Type)
            {
                case SenderTypes.IPSinglePeer:
                case SenderTypes.IPSingleGw:
                    sb.AppendFormat("{0}:{1};", StrIP, _ip);
                    sb.AppendFormat("{0}:{1};", StrIPPort, _ipport);
                    sb.AppendFormat("{0}:{1};", StrHost, _host);
                    break;
                case SenderTypes.IPMulti:
                    sb.AppendFormat("{0}:{1};", StrIP, _ip);
                    sb.AppendFormat("{0}:{1};", StrHost, _host);
                    break;
                case SenderTypes.USBSinglePeer:
                case SenderTypes.USBMulti:
                case SenderTypes.USBSingleGw:
                    sb.AppendFormat("{0}:{1};", StrPort, _port);
                    break;
                case SenderTypes.SerialSinglePeer:
                case SenderTypes.SerialSingleGw:
                case SenderTypes.SerialMulti:
                    sb.AppendFormat("{0}:{1};", StrPort, _port);
                    sb.AppendFormat("{0}:{1};", StrBaudRate, _baudRate);
                    sb.AppendFormat("{0}:{1};", StrParity, _parity);
                    break;
                case SenderTypes.GMASTCPCAN:
                case SenderTypes.GMASTCPCAN_NG:
                    sb.AppendFormat("{0}:{1};", StrAxisName, _axisName);
                    sb.AppendFormat("{0}:{1};", StrIP, _ip);
                    sb.AppendFormat("{0}:{1};", StrHost, _host);
                    break;
                case SenderTypes.CAN:
                    sb.AppendFormat("{0}:{1};", StrManufacturer, _canManufacturer);
                    sb.AppendFormat("{0}:{1};", StrChannel, _canBoardChannel);
                    sb.AppendFormat("{0}:{1};", StrBaudRate, _canBuadRate);
                    sb.AppendFormat("{0}:{1};", StrDeviceType, _canDeviceType);
                    sb.AppendFormat("{0}:{1};", StrCAN_ID, _canId);
                    break;
            }
            return sb.ToString();
        }


        /// <summary>
        /// Resets only the type, addresses, ports, baud rate and CAN id; parity, axis name and the
        /// other CAN fields keep their values.
        /// </summary>
        public void Clear()
        {
            _type = 0;
            _ip = string.Empty;
            _ipport = 0;
            _host = string.Empty;
            _port = string.Empty;
            _baudRate = 0;
            _canId = 0;
        }

        /// <summary>
        /// Builds a new ICommunicationInfo from the fields through the matching CommunicationInfo
        /// factory. Only single-peer USB and serial, the three IP types, the two GMASTCPCAN types
        /// and CAN have a case; USBMulti, USBSingleGw, SerialSingleGw and SerialMulti fall through
        /// to null.
        /// </summary>
        public ICommunicationInfo CreateCommunicationInfo()
        {
            switch (_type)
            {
                case SenderTypes.USBSinglePeer:
                    return CommunicationInfo.CreateUSBCommunicationInfo(_port);

                case SenderTypes.SerialSinglePeer:
                    return CommunicationInfo.CreateSerialCommunicationInfo(_port, _baudRate.ToString(), _parity);

                case SenderTypes.IPSinglePeer:
                    return CommunicationInfo.CreateIPCommunicationInfo(_ip, _host, _ipport.ToString());

                case SenderTypes.IPMulti:
                    return CommunicationInfo.CreateIPMultiCommunicationInfo(_ip, _host);

                case SenderTypes.IPSingleGw:
                    return CommunicationInfo.CreateIPGWCommunicationInfo(_ip, _host, _ipport.ToString());

                case SenderTypes.GMASTCPCAN:
                    // Any null here, such as the three nulls set by the parser's catch, makes the
                    // result null.
                    if (_axisName == null || _ip == null || _host == null) return null;
                    return  CommunicationInfo.CreateIPtoCANCommunicationInfo(_ip, _host, _axisName);

                case SenderTypes.GMASTCPCAN_NG:
                    if (_axisName == null || _ip == null || _host == null) return null;
                    return CommunicationInfo.CreateIPtoCAN_NG_CommunicationInfo(_ip, _host, _axisName);

                case SenderTypes.CAN:

                    // Manufacturer and baud rate text go through ParseEnum, so unknown or empty
                    // text becomes enum value 0 and does not throw; the channel and id are passed
                    // as already parsed.
                    return CommunicationInfo.CreateDriveCANKvaserCommunication(_canDeviceType,
                                                                               (CANCards)ParseEnum(typeof(CANCards), _canManufacturer),
                                                                               _canBoardChannel,
                                                                               (BaudRateCAN)ParseEnum(typeof(BaudRateCAN), _canBuadRate),
                                                                               _canId);
            }
            return null;
        }

        /// <summary>
        /// Enum.Parse accepts a member name or a number and is case-sensitive; any exception,
        /// including the ones for null or empty text, yields the enum's 0 value.
        /// </summary>
        private object ParseEnum(Type enumType, string value)
        {
            try
            {
                return Enum.Parse(enumType, value);
            }
            catch
            {
                return Enum.ToObject(enumType, 0);
            }
        }

        /// <summary>
        /// Copies only the fields the sender type uses, reading SerialInfo or IpInfo from the
        /// interface; GMASTCPCAN and CAN details come only from a concrete CommunicationInfo whose
        /// DriveCommunicationInfo.CANNodeInfo is set.
        /// </summary>
        private void ParseCommunicationInfo(ICommunicationInfo info)
        {
            if (info != null)
            {
                _type = info.Type;
                switch (info.Type)
                {
                    case SenderTypes.USBSinglePeer:
                    case SenderTypes.USBMulti:
                    case SenderTypes.USBSingleGw:
                        _port = info.SerialInfo.ComPort;
                        break;

                    case SenderTypes.SerialSinglePeer:
                    case SenderTypes.SerialSingleGw:
                    case SenderTypes.SerialMulti:
                        _port = info.SerialInfo.ComPort;
                        _baudRate = info.SerialInfo.Baudrate;
                        _parity = info.SerialInfo.Parity;
                        break;

                    case SenderTypes.IPSinglePeer:
                    case SenderTypes.IPSingleGw:
                        // A missing address leaves _ip null, which ToString writes as an empty
                        // value.
                        _ip = (info.IpInfo.Address == null) ? null : info.IpInfo.Address.ToString();
                        _ipport = info.IpInfo.Port;
                        _host = (info.IpInfo.HostAddress == null) ? null : info.IpInfo.HostAddress.ToString();
                        break;

                    case SenderTypes.IPMulti:
                        _ip = (info.IpInfo.Address == null) ? null : info.IpInfo.Address.ToString();
                        _host = (info.IpInfo.HostAddress == null) ? null : info.IpInfo.HostAddress.ToString();
                        break;

                    case SenderTypes.GMASTCPCAN:
                    case SenderTypes.GMASTCPCAN_NG:
                        // Anything other than a CommunicationInfo, or one without drive or node
                        // info, leaves the axis name, IP and host as they were.
                        if (!(info is CommunicationInfo) ||
                            (info as CommunicationInfo).DriveCommunicationInfo == null ||
                            (info as CommunicationInfo).DriveCommunicationInfo.CANNodeInfo == null) break;

                        _axisName = (info as CommunicationInfo).DriveCommunicationInfo.CANNodeInfo.CANNodeAxisName;
                        // The axis name is already stored at this point; a missing board address
                        // or host stops here with _ip and _host still empty from Clear.
                        if ((info as CommunicationInfo).DriveCommunicationInfo.CANNodeInfo.CANBoardIP == null ||
                            (info as CommunicationInfo).DriveCommunicationInfo.CANNodeInfo.CANBoardIPHost == null) break;
                        _ip = (info as CommunicationInfo).DriveCommunicationInfo.CANNodeInfo.CANBoardIP.ToString();
                        _host = (info as CommunicationInfo).DriveCommunicationInfo.CANNodeInfo.CANBoardIPHost.ToString();
                        break;
                    case SenderTypes.CAN:

                        DraleLix.Drive.EASComponents.DriveCAN.ICANNodeInfo info2 = null;
                        if (info is CommunicationInfo && (info as CommunicationInfo).DriveCommunicationInfo != null)
                        info2 = (info as CommunicationInfo).DriveCommunicationInfo.CANNodeInfo;

                        if (info2 != null)
                        {
                            // The manufacturer is stored as its enum name so that ParseEnum can
                            // turn it back into CANCards, and CANBusID is cast to int for the
                            // channel.
                            _canDeviceType = info2.CANNodeType.ToString() ;
                            _canId = info2.CANNodeID;
                            _canBuadRate = info2.CANBoardBaudRate;
                            _canBoardChannel = (int)info2.CANBusID;
                            _canManufacturer = info2.Manufacturer.ToString();
                        }
                        break;
                }
            }
        }

        private void ParseCommunicationInfoString(string strCommunicationInfo)
        {
            if (string.IsNullOrEmpty(strCommunicationInfo))
                return;

            Clear();

            // Segments are positional: param[0] holds the type and param[1] onward hold the keys
            // in ToString's order. For a USB string ending ";Port:COM3;" the split yields the type
            // segment, "Port:COM3" and a trailing empty entry.
            string[] param = strCommunicationInfo.Split(';');

            if (param.Length > 0)
            {
                _type = ParseCommunicationInfoType(param);
                switch (_type)
                {
                    // For every type except the two GMASTCPCAN types, a string with too few
                    // segments makes this indexing throw out of the constructor.
                    case SenderTypes.USBSinglePeer:
                    case SenderTypes.USBMulti:
                    case SenderTypes.USBSingleGw:
                        {
                            _port = GetCommunicationInfoAttributeValue(param[1], StrPort);
                        }
                        break;

                    case SenderTypes.SerialSinglePeer:
                    case SenderTypes.SerialSingleGw:
                    case SenderTypes.SerialMulti:
                        {
                            _port = GetCommunicationInfoAttributeValue(param[1], StrPort);
                            var sBaudRate = GetCommunicationInfoAttributeValue(param[2], StrBaudRate);
                            try
                            {
                                // Empty text from a missing or misnamed key throws here and is
                                // caught, so the baud rate becomes 0.
                                _baudRate = UInt32.Parse(sBaudRate);
                            }
                            catch (Exception)
                            {
                                _baudRate = 0;
                            }
                            var sParity = GetCommunicationInfoAttributeValue(param[3], StrParity);
                            SetLocalParity(sParity);
                        }
                        break;

                    case SenderTypes.IPSinglePeer:
                    case SenderTypes.IPSingleGw:
                        {
                            _ip = GetCommunicationInfoAttributeValue(param[1], StrIP);
                            var sipPort = GetCommunicationInfoAttributeValue(param[2], StrIPPort);
                            try
                            {
                                // UInt16.Parse also throws on overflow, so "70000" and an empty
                                // value both leave the port at 0.
                                _ipport = UInt16.Parse(sipPort);
                            }
                            catch (Exception)
                            {
                                _ipport = 0;
                            }
                            _host = GetCommunicationInfoAttributeValue(param[3], StrHost);
                        }
                        break;

                    case SenderTypes.IPMulti:
                        {
                            _ip = GetCommunicationInfoAttributeValue(param[1], StrIP);
                            _host = GetCommunicationInfoAttributeValue(param[2], StrHost);
                        }
                        break;

                    case SenderTypes.GMASTCPCAN:
                    case SenderTypes.GMASTCPCAN_NG:
                        {
                            // Only this branch guards the indexing; a short string nulls all three
                            // fields, which makes CreateCommunicationInfo return null.
                            try
                            {
                                _axisName = GetCommunicationInfoAttributeValue(param[1], StrAxisName);
                                _ip = GetCommunicationInfoAttributeValue(param[2], StrIP);
                                _host = GetCommunicationInfoAttributeValue(param[3], StrHost);
                            }
                            catch (Exception)
                            {
                                _axisName = _ip = _host = null;
                            }
                        }
                        break;

                    case SenderTypes.CAN:
                        {
                            _canManufacturer = GetCommunicationInfoAttributeValue(param[1], StrManufacturer);
                            var sChannel = GetCommunicationInfoAttributeValue(param[2], StrChannel);
                            try
                            {
                                _canBoardChannel = Int32.Parse(sChannel);
                            }
                            catch (Exception)
                            {
                                _canBoardChannel = 0;
                            }
                            // Kept as text; it is checked only when ParseEnum runs.
                            _canBuadRate = GetCommunicationInfoAttributeValue(param[3], StrBaudRate);
                            _canDeviceType = GetCommunicationInfoAttributeValue(param[4], StrDeviceType);
                            var sCAN_ID = GetCommunicationInfoAttributeValue(param[5], StrCAN_ID);
                            if(!UInt16.TryParse(sCAN_ID, out _canId))
                            {
                                _canId = 0;
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Enum.TryParse takes a name or a number and, on failure, leaves its out value at default,
        /// which is Parity.None; "Even" or "2" gives Even, and empty text gives None.
        /// </summary>
        private void SetLocalParity(string sParity)
        {
            Parity parity;
            Enum.TryParse<Parity>(sParity, out parity);
            _parity = parity;
        }

        /// <summary>
        /// Reads the type from the first segment; a missing key, an empty value or an unknown or
        /// differently cased name all give SenderTypes 0.
        /// </summary>
        private static SenderTypes ParseCommunicationInfoType(string[] values)
        {
            SenderTypes type = 0;
            string sType = GetCommunicationInfoAttributeValue(values[0], Properties.Resources.CommunicationType);
            if (!string.IsNullOrEmpty(sType))
            {
                try
                {
                    type = (SenderTypes)Enum.Parse(typeof(SenderTypes), sType);
                }
                catch (Exception)
                {
                    type = 0;
                }
            }
            return type;
        }

        /// <summary>
        /// Splits one segment on ':' and returns the value only if there are exactly two parts and
        /// the key matches exactly; otherwise it returns empty. "Port:COM3" asked for "Port" gives
        /// "COM3", but a value holding ':' splits into three parts and reads as empty.
        /// </summary>
        private static string GetCommunicationInfoAttributeValue(string strAttribute, string attributeName)
        {
            string[] param = strAttribute.Split(':');
            if (param.Length == 2 && param[0].Equals(attributeName))
            {
                return param[1];
            }
            return string.Empty;
        }

        #endregion
    }
}
