/*
 * Holds the settings for one drive connection: a communication type fixed at construction, plus
 * settable IP, serial and CAN info objects. The IsValidFor methods check that the type matches and
 * that the info object for that type holds the fields a connection needs. Equals compares only the
 * fields that belong to this instance's type.
 */
using DraleLix.Drive.EASComponents.DriveCAN;

namespace DraleLix.Drive.EASComponents
{
    #region Communication Types

    public class DriveCommunicationInfo : IDriveCommunicationInfo
    {
        #region Definitions and Constructor


        private readonly CommunicationType _commType;
        private IIPBaseInfo _ipCommInfo;
        private ISerialBaseInfo _serialCommInfo;
        private ICANNodeInfo _canNodeInfo;
        private bool _isOverEOE;

        /// <summary>
        /// Only code in the same assembly can create these. The type set here cannot change later,
        /// while the info objects are assigned afterwards through properties.
        /// </summary>
        internal DriveCommunicationInfo(CommunicationType Type)
        {
            _commType = Type;
        }
        #endregion

        #region Communication Member Methods

        public CommunicationType CommType
        {
            get { return _commType; }
        }

        public IIPBaseInfo IPCommInfo
        {
            get { return _ipCommInfo; }
            set { _ipCommInfo = value; }
        }

        public ISerialBaseInfo SerialCommInfo
        {
            get { return _serialCommInfo; }
            set { _serialCommInfo = value; }
        }

        public ICANNodeInfo CANNodeInfo
        {
            get { return _canNodeInfo; }
            set { _canNodeInfo = value; }
        }

        public bool IsOverEOE
        {
            get { return _isOverEOE; }
            set { _isOverEOE = value; }
        }

        public string DeviceType {get; set;}
        #endregion

        #region Public Methods

        /// <summary>
        /// Only UDP counts as an IP connection here; for example, UDP info with port 0 returns
        /// false.
        /// </summary>
        public bool IsValidForIPBaseConnection()
        {
            if (_commType != CommunicationType.UDP || _ipCommInfo == null)
            {
                return false;
            }

            if (_ipCommInfo.Address == null || _ipCommInfo.Port == 0)
            {
                return false;
            }

            return true;
        }

        public bool IsValidForUSBConnection()
        {
            if ((_commType != CommunicationType.USB) || (_serialCommInfo == null))
            {
                return false;
            }
            if (string.IsNullOrEmpty(_serialCommInfo.ComPort))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// USB and RS232 both need serial info with a non-empty COM port; they differ only in the
        /// type checked.
        /// </summary>
        public bool IsValidForRS232Connection()
        {
            if ((_commType != CommunicationType.RS232) || (_serialCommInfo == null))
            {
                return false;
            }
            if (string.IsNullOrEmpty(_serialCommInfo.ComPort))
            {
                return false;
            }
            return true;
        }

        public bool IsValidForCANConnection()
        {
            if ((_commType != CommunicationType.CAN) || (_canNodeInfo == null))
            {
                return false;
            }

            // Kvaser nodes need an id from 1 to 127, so 0 and 128 both fail. GMAS nodes need a
            // non-blank axis name. Any other manufacturer is never valid.
            if (_canNodeInfo.Manufacturer == CANBoardManufacturer.Kvaser)
            {
                return (_canNodeInfo.CANNodeID > 0 && _canNodeInfo.CANNodeID < 128);
            }

            if (_canNodeInfo.Manufacturer == CANBoardManufacturer.GMAS)
            {
                return (!string.IsNullOrWhiteSpace(_canNodeInfo.CANNodeAxisName));
            }

            return false;
        }

        public override string ToString()
        {
            // Gives just the type name, or the type name followed by a space and the IP info's own
            // text when IP info is set.
            var result = CommType.ToString();

            if (_ipCommInfo != null)
            {
                result = result + " " + _ipCommInfo;
            }

            return result;
        }

        public bool Equals(IDriveCommunicationInfo commInfo)
        {
            // Only this instance's type picks the fields to compare; the CommType of commInfo is
            // not checked. commInfo and its matching info object must be non-null because they are
            // read directly. CAN and any other type always return false.
            switch (_commType)
            {
                case CommunicationType.RS232:
                    // RS232 matches on both port and baud rate, while USB matches on port alone.
                    return SerialCommInfo.ComPort == commInfo.SerialCommInfo.ComPort &&
                        SerialCommInfo.Baudrate == commInfo.SerialCommInfo.Baudrate;
     
                case CommunicationType.USB:
                    return SerialCommInfo.ComPort == commInfo.SerialCommInfo.ComPort;
                case CommunicationType.UDP:
                    // Addresses are compared by value, so two separate IPAddress objects with
                    // the same value compare equal.
                    return object.Equals(IPCommInfo.Address, commInfo.IPCommInfo.Address) && 
                        object.Equals(IPCommInfo.HostAddress, commInfo.IPCommInfo.HostAddress) &&
                        IPCommInfo.Port == commInfo.IPCommInfo.Port;
                default:
                    return false;
            }
        }
        #endregion
    }

    #endregion
}
