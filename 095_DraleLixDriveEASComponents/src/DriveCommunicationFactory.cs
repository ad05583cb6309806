namespace DraleLix.Drive.EASComponents
{
    using System.Diagnostics.CodeAnalysis;
    using System.IO.Ports;
    using System.Net;

    using DraleLix.Drive.EASComponents.DriveCAN;

    /// <summary>
    /// This class represents a factory that is able to create an IDriveComponent object according to the information that passed to the factory.
    /// </summary>
    public class DriveCommunicationFactory
    {
        /// <summary>
        /// Creates drive component com base on com info.
        /// </summary>
        /// <param name="info">The drive communication info.</param>
        /// <returns>DriveComponent for com type or null.</returns>
        public static IDriveCommunication CreateCommunication(IDriveCommunicationInfo info)
        {
            // Stays null for any communication type not listed below, so such types yield null and
            // no initialization is attempted.
            IDriveCommunication retVal = null;

            // A null info throws here before any object is built.
            switch (info.CommType)
            {
                // UDP and TCP share one class; the type is passed on so it can tell the two apart.
                case CommunicationType.UDP:
                case CommunicationType.TCP:
                    {
                        retVal = new DriveIPCommunication(info.CommType);
                        break;
                    }

                case CommunicationType.RS232:
                    {
                        retVal = new DriveRS232Communication();
                        break;
                    }

                case CommunicationType.USB:
                    {
                        retVal = new DriveUSBCommunication();
                        break;
                    }

                case CommunicationType.CAN:
                    {
                        retVal = new DriveCANCommunication();
                        break;
                    }
            }

            // The result of InitCommunication is ignored, so a returned object may hold settings
            // it rejected as invalid.
            if (retVal != null)
            {
                retVal.InitCommunication(info);
            }

            return retVal;
        }

        /// <summary>
        /// Return DriveCommunicationInfo corresponding to type.
        /// </summary>
        /// <param name="type">The wanted communication type.</param>
        /// <returns>DriveCommunicationInfo.</returns>
        public static IDriveCommunicationInfo CreateCommunicationInfoByType(CommunicationType type)
        {
            // The info carries only the type; the matching IP, serial or CAN settings must be set
            // before it is used to create a communication.
            return new DriveCommunicationInfo(type);
        }

        /// <summary>
        /// Return DriveCommunicationInfo for UDP communication.
        /// </summary>
        /// <param name="address">The IP Address.</param>
        /// <param name="hostAddress">The Host IP Address (null for auto detection).</param>
        /// <returns> DriveCommunicationInfo for UDP communication.</returns>
        public static IDriveCommunicationInfo CreateUDPCommunicationInfo(IPAddress address, IPAddress hostAddress)
        {
            // Defaults the device type to "Gold" and so also to port 5001 through the overload
            // below.
            return DriveCommunicationFactory.CreateUDPCommunicationInfo(address, hostAddress, "Gold");
        }

        /// <summary>
        /// Return DriveCommunicationInfo for UDP communication.
        /// </summary>
        /// <param name="address">The IP Address.</param>
        /// <param name="hostAddress">The Host IP Address (null for auto detection).</param>
        /// <param name="deviceType">The device type, Gold/PC104.</param>
        /// <returns>DriveCommunicationInfo for UDP communication.</returns>
        public static IDriveCommunicationInfo CreateUDPCommunicationInfo(IPAddress address, IPAddress hostAddress, string deviceType)
        {
            // Port 5001 is fixed here; use the ushort overload to pick another port, which leaves
            // DeviceType unset.
            return new DriveCommunicationInfo(CommunicationType.UDP) { IPCommInfo = new IPBaseInfo(address, hostAddress, 5001), DeviceType = deviceType };
        }

        /// <summary>
        /// Return DriveCommunicationInfo for UDP communication.
        /// </summary>
        /// <param name="address">The IP Address.</param>
        /// <param name="hostAddress">The Host IP Address (null for auto detection).</param>
        /// <param name="port">The UDP port.</param>
        /// <returns>DriveCommunicationInfo for UDP communication.</returns>
        public static IDriveCommunicationInfo CreateUDPCommunicationInfo(IPAddress address, IPAddress hostAddress, ushort port)
        {
            return new DriveCommunicationInfo(CommunicationType.UDP) { IPCommInfo = new IPBaseInfo(address, hostAddress, port) };
        }

        /// <summary>
        /// Return DriveCommunicationInfo for TCP communication.
        /// </summary>
        /// <param name="address">The IP Address.</param>
        /// <param name="hostAddress">The Host IP Address (null for auto detection).</param>
        /// <param name="port">The TCP port.</param>
        /// <returns>DriveCommunicationInfo for TCP communication.</returns>
        public static IDriveCommunicationInfo CreateTCPCommunicationInfo(IPAddress address, IPAddress hostAddress, ushort port)
        {
            return new DriveCommunicationInfo(CommunicationType.TCP) { IPCommInfo = new IPBaseInfo(address, hostAddress, port) };
        }

        /// <summary>
        /// Return DriveCommunicationInfo for UDP communication.
        /// </summary>
        /// <param name="ipInfo"> The IP info. </param>
        /// <returns>DriveCommunicationInfo for UDP communication.</returns>
        public static IDriveCommunicationInfo CreateUDPCommunicationInfo(IIPBaseInfo ipInfo)
        {
            return new DriveCommunicationInfo(CommunicationType.UDP) { IPCommInfo = ipInfo };
        }

        /// <summary>
        /// Return DriveCommunicationInfo for RS232 communication.
        /// </summary>
        /// <param name="comPort">The port of RS232.</param>
        /// <param name="baudRate">The baud rate.</param>
        /// <param name="parity">The parity.</param>
        /// <returns>DriveCommunicationInfo for RS232 communication.</returns>
        public static IDriveCommunicationInfo CreateRS232CommunicationInfo(string comPort, uint baudRate, Parity parity = Parity.None)
        {
            // Stop bits and byte size are passed as 0, leaving their choice to whatever reads
            // SerialBaseInfo.
            return new DriveCommunicationInfo(CommunicationType.RS232) { SerialCommInfo = new SerialBaseInfo(comPort, baudRate, parity, 0, 0) };
        }

        /// <summary>
        /// Return DriveCommunicationInfo for RS232 communication with stop bits option.
        /// </summary>
        /// <param name="comPort">The port of RS232.</param>
        /// <param name="baudRate">The baud rate.</param>
        /// <param name="parity">The parity.</param>
        /// <param name="stopbits">The stop bits.</param>
        /// <param name="bytesize">The byte size.</param>
        /// <returns>DriveCommunicationInfo for RS232 communication.</returns>
        public static IDriveCommunicationInfo CreateRS232CommunicationInfo(string comPort, uint baudRate, Parity parity, byte stopbits, byte bytesize)
        {
            return new DriveCommunicationInfo(CommunicationType.RS232) { SerialCommInfo = new SerialBaseInfo(comPort, baudRate, parity, stopbits, bytesize) };
        }

        /// <summary>
        /// Return DriveCommunicationInfo for RS232 communication.
        /// </summary>
        /// <param name="serialInfo">The serialInfo.</param>
        /// <returns>DriveCommunicationInfo for RS232 communication.</returns>
        public static IDriveCommunicationInfo CreateRS232CommunicationInfo(ISerialBaseInfo serialInfo)
        {
            return new DriveCommunicationInfo(CommunicationType.RS232) { SerialCommInfo = serialInfo };
        }

        /// <summary>
        /// Return DriveCommunicationInfo for USB communication.
        /// </summary>
        /// <param name="comPort">The port of RS232.</param>
        /// <returns> DriveCommunicationInfo for USB communication.</returns>
        public static IDriveCommunicationInfo CreateUSBCommunicationInfo(string comPort)
        {
            // Baud rate 0 and no parity are placeholders; only the port name is supplied for USB.
            return new DriveCommunicationInfo(CommunicationType.USB) { SerialCommInfo = new SerialBaseInfo(comPort, 0u, Parity.None, 0, 0) };
        }

        /// <summary>
        /// Return DriveCommunicationInfo for USB communication.
        /// </summary>
        /// <param name="serialInfo">The serialInfo.</param>
        /// <returns>DriveCommunicationInfo for USB communication.</returns>
        public static IDriveCommunicationInfo CreateUSBCommunicationInfo(ISerialBaseInfo serialInfo)
        {
            return new DriveCommunicationInfo(CommunicationType.USB) { SerialCommInfo = serialInfo };
        }

        /// <summary>
        /// Return DriveCommunicationInfo for CAN communication.
        /// </summary>
        /// <param name="canNodeInfo">The CAN Node information (manufacturer, etc...).</param>
        /// <returns> DriveCommunicationInfo for CAN communication.</returns>
        public static IDriveCommunicationInfo CreateCANCommunicationInfo(ICANNodeInfo canNodeInfo)
        {
            return new DriveCommunicationInfo(CommunicationType.CAN) { CANNodeInfo = canNodeInfo };
        }

        /// <summary>
        /// Return DriveCommunicationInfo for CAN communication by Kvaser.
        /// </summary>
        /// <param name="boardBaudRate">The board baud rate.</param>
        /// <param name="busID">The Can Card busID.</param>
        /// <param name="nodeID">The CAN node ID.</param>
        /// <param name="nodeType">The CAN node type address.</param>
        /// <returns> DriveCommunicationInfo for CAN by Kvaser communication.</returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Constructor case.")]
        public static IDriveCommunicationInfo CreateCANKvaserCommunicationInfo(string boardBaudRate, uint busID, ushort nodeID, CANNodeType nodeType)
        {
            // Kvaser boards are addressed by bus and node ID, unlike GMAS below, which is reached
            // over IP by axis name.
            return new DriveCommunicationInfo(CommunicationType.CAN)
            {
                CANNodeInfo = new CANNodeInfo(CANBoardManufacturer.Kvaser, boardBaudRate, busID, nodeID, nodeType)
            };
        }

        /// <summary>
        /// Return DriveCommunicationInfo for CAN communication by GMAS.
        /// </summary>
        /// <param name="boardIP">The board IP.</param>
        /// <param name="boardIPHost">The host IP.</param>
        /// <param name="axisName">The axis name(Axis0-Axis7).</param>
        /// <param name="nodeType">The CAN node type address.</param>
        /// <returns>DriveCommunicationInfo for CAN by GMAS communication.</returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Constructor case.")]
        public static IDriveCommunicationInfo CreateCANGMASCommunicationInfo(IPAddress boardIP, IPAddress boardIPHost, string axisName, CANNodeType nodeType)
        {
            return new DriveCommunicationInfo(CommunicationType.CAN)
            {
                CANNodeInfo = new CANNodeInfo(CANBoardManufacturer.GMAS, boardIP, boardIPHost, axisName, nodeType)
            };
        }
    }
}
