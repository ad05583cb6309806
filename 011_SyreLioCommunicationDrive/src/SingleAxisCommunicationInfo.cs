/*
 * Holds communication settings for a single axis addressed by a CAN identifier, and parses them
 * from XML. The parser reads the TYPE child first. For the two GMAS TCP-to-CAN types it scans the
 * remaining elements for CAN_ID and builds the result through CreateTCPtoCANCommunication. Every
 * other type is passed to the base CommunicationInfo parser. CompareTo checks type first and, for
 * GMASTCPCAN only, the CAN data and base fields.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using SyreLio.Communication.Base;
using EMCBaseStrings = SyreLio.Core.Base.Strings;

namespace SyreLio.Communication.Drive
{
    public interface ISingleAxisCommunicationInfo : ICommunicationInfo, IComparable
    {
        IIPCANBaseInfo IpCanInfo { get; }
    }

    public class SingleAxisCommunicationInfo : CommunicationInfo, ISingleAxisCommunicationInfo
    {
        /// <summary>
        /// Set in the constructor to a new object that receives only the passed info's CAN
        /// identifier, so later changes to that passed object's _canid do not reach this one.
        /// </summary>
        private IPCANBaseInfo ipcanInfo;

        /// <summary>
        /// Kept out of XML serialization and exposed read-only through the interface type.
        /// </summary>
        [XmlIgnore]
        public IIPCANBaseInfo IpCanInfo
        {
            get { return this.ipcanInfo; }
        }

        /// <summary>
        /// _sType and _cmdPrefix are base-class fields, and the prefix receives the device string.
        /// info must not be null, because its _canid is read.
        /// </summary>
        public SingleAxisCommunicationInfo(SenderTypes type, IPCANBaseInfo info, string prefix)
        {
            _sType = type;
            _cmdPrefix = prefix;
            ipcanInfo = new IPCANBaseInfo();
            ipcanInfo._canid = info._canid;
        }

        /// <summary>
        /// Creates a communication info used by the communications used by PC-side drive
        /// </summary>
        /// <param name="device">Physical Device</param>
        /// <param name="type">Type of communication</param>
        /// <param name="CanID">User defined CAN-ID</param>
        public static ICommunicationInfo CreateTCPtoCANCommunication(string device, SenderTypes type,  ushort CanID)
        {
            IPCANBaseInfo info = new IPCANBaseInfo();
            info._canid = CanID;
            return new SingleAxisCommunicationInfo(type, info, device);
        }

        /// <summary>
        /// Creates a SingleAxisCommunicationInfo object from an xml string.
        /// </summary>
        /// <param name="xmlStr">
        /// xml String that contains the communcation info
        /// </param>
        public new static ICommunicationInfo CreateCommunicationInfo(string xmlStr)
        {
            TextReader tr = new StringReader(xmlStr);
            XmlReader reader = XmlReader.Create(tr);
            reader.MoveToContent();
            // Ends up holding the TYPE value when the first child is TYPE. Otherwise it holds that
            // child's name or stays empty, and unless it matches a case label below, the base
            // parser is used.
            string node = "";
            string pStationNumMSB = string.Empty, 
                   pStationNumLSB = string.Empty, 
                   ip = string.Empty, 
                   port = string.Empty;
            // Stays 0 when no CAN_ID element is found.
            ushort canid = 0;
            
            // These calls step past the root element into its first child; TYPE must be that
            // first child or the type is not recognised.
            reader.Read();
            //XmlNodeType.None is for the root node
            reader.MoveToContent();
            //XmlNodeType.Element is for the sub-tree node
            if (reader.NodeType == XmlNodeType.Element)
            {
                node = reader.Name;
                //First element is type, check type
                if (node == "TYPE")
                {
                    // Moves onto the text node inside TYPE, whose Value is the type name; for
                    // example, <TYPE>GMAS_TCPCAN</TYPE> gives node = "GMAS_TCPCAN".
                    reader.Read();
                    node = reader.Value;
                }
            }

            switch (node)
            {
                case "GMAS_TCPCAN":
                    // Reads every remaining node to the end of the document, matching elements by
                    // name at any depth.
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            node = reader.Name;
                            switch (node)
                            {
                                case "IP_ADDRESS":
                                    reader.Read();
                                    ip = reader.Value;
                                    break;
                                case "PORT":
                                    reader.Read();
                                    EMCBaseStrings.StringHelper.ParseUint16(reader.Value);
                                    break;
                                case "CAN_ID":
                                    reader.Read();
                                    // Parses the element's text node as a 16-bit unsigned value;
                                    // if CAN_ID appears more than once, the last value wins.
                                    canid = EMCBaseStrings.StringHelper.ParseUint16(reader.Value);
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    // Infos built from XML get an empty command prefix.
                    return CreateTCPtoCANCommunication("", SenderTypes.GMASTCPCAN, canid);
                case "GMAS_TCPCAN_NG":
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            node = reader.Name;
                            switch (node)
                            {
                                case "IP_ADDRESS":
                                    reader.Read();
                                    ip = reader.Value;
                                    break;
                                case "PORT":
                                    reader.Read();
                                    EMCBaseStrings.StringHelper.ParseUint16(reader.Value);
                                    break;
                                case "CAN_ID":
                                    reader.Read();
                                    canid = EMCBaseStrings.StringHelper.ParseUint16(reader.Value);
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    // Same as the branch above, but the resulting info carries the NG sender type.
                    return CreateTCPtoCANCommunication("", SenderTypes.GMASTCPCAN_NG, canid);
            }

            //If this point was reached, an unknown communication
            //Try creating regular commmunication info
            return CommunicationInfo.CreateCommunicationInfo(xmlStr);
        }

        /// <summary>
        /// The result marks where two infos differ: -1 for null, -2 for an object that is not a
        /// single-axis info, 1 for different types, 4 for different CAN data, and 0 or the base
        /// result otherwise.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
                return -1;
            ISingleAxisCommunicationInfo iObj = obj as ISingleAxisCommunicationInfo;
            if (iObj == null)
                return -2;
            if (this.Type != iObj.Type)
                return 1;

            // Only GMASTCPCAN compares CAN data and base fields; infos of any other type compare
            // equal once their types match.
            if (this.Type == SenderTypes.GMASTCPCAN)
            {
                if (this.IpCanInfo.CompareTo(iObj.IpCanInfo) != 0)
                    return 4;
                // Passes the original object, so the base comparison performs its own checks on
                // it.
                return base.CompareTo(obj);
            }

            return 0;
        }
    }
}
