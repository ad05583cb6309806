/*
 * Holds the identity of one CAN node, built either for a bus-based board (bus number, baud rate
 * text, node id) or for an IP-based board (board and host addresses, axis name). CompareTo gives
 * nodes an order by comparing these fields one after another.
 */
using System;
using System.Net;

namespace DraleLix.Drive.EASComponents.DriveCAN
{
    public class CANNodeInfo : ICANNodeInfo, IComparable
    {
        /// <summary>
        /// Used for boards addressed by bus number; the IP fields and the axis name stay null.
        /// </summary>
        public CANNodeInfo(CANBoardManufacturer manufacturer, string boardBaudRate, uint busID, ushort nodeID, CANNodeType nodeType)
        {
            Manufacturer = manufacturer;
            CANBoardBaudRate = boardBaudRate;
            CANBusID = busID;
            CANNodeID = nodeID;
            CANNodeType = nodeType;
        }

        /// <summary>
        /// Used for boards reached over IP; CANNodeID, CANBusID and CANBoardBaudRate keep their
        /// defaults of 0, 0 and null.
        /// </summary>
        public CANNodeInfo(CANBoardManufacturer manufacturer, IPAddress boardIP, IPAddress boardIPHost, string axisName, CANNodeType nodeType)
        {
            Manufacturer = manufacturer;
            CANBoardIP = boardIP;
            CANBoardIPHost = boardIPHost;
            CANNodeAxisName = axisName;
            CANNodeType = nodeType;
        }
        

        public ushort CANNodeID { get; protected set; }
        public CANNodeType CANNodeType { get; protected set; }
        public CANBoardManufacturer Manufacturer { get; protected set; }
        public uint CANBusID { get; protected set; }
        public string CANBoardBaudRate { get; protected set; }
        public IPAddress CANBoardIP { get; protected set; }
        public IPAddress CANBoardIPHost { get; protected set; }
        public string CANNodeAxisName { get; set; }

        /// <summary>
        /// Returns the first nonzero difference in field order. Null, or an object of another type,
        /// gives 1, so this instance sorts after it.
        /// </summary>
        public int CompareTo(object obj)
        {
            var info = obj as CANNodeInfo;
            if (info == null)
            {
                return 1;
            }

            // Both ushort values are widened to int before subtracting, so the result cannot
            // overflow: node 5 against node 12 gives -7.
            int result = CANNodeID - info.CANNodeID;
            if (result != 0)
            {
                return result;
            }

            result = CANNodeType - info.CANNodeType;
            if (result != 0)
            {
                return result;
            }

            result = Manufacturer - info.Manufacturer;
            if (result != 0)
            {
                return result;
            }

            // CANBoardBaudRate may be null here; null orders first. Instances built with the IP constructor
            // leave it null. The comparison is textual, so "1000" orders before "250".
            result = string.Compare(CANBoardBaudRate, info.CANBoardBaudRate);
            if (result != 0)
            {
                return result;
            }


            // The last key depends only on this instance's manufacturer. Kvaser compares bus
            // numbers, GMAS needs both addresses equal by value or returns -1, and any other
            // manufacturer counts as equal here.
            if (Manufacturer == CANBoardManufacturer.Kvaser)
            {
                result = (int)CANBusID - (int)info.CANBusID;
                if (result != 0)
                {
                    return result;
                }
            }
            else if (Manufacturer == CANBoardManufacturer.GMAS)
            {
                // For GMAS nodes, CANBoardIP and CANBoardIPHost must be non-null on this instance,
                // because Equals is called on them directly.
                if (!CANBoardIP.Equals(info.CANBoardIP))
                {
                    return -1;
                }

                if (!CANBoardIPHost.Equals(info.CANBoardIPHost))
                {
                    return -1;
                }
            }
            return 0;
        }

    }
}
