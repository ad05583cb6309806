/*
 * Holds one EtherCAT slave's mailbox configuration: the send and receive areas, which mailbox
 * protocols are on, the EoE init data and four keyed collections of CoE init commands. InitialNew
 * and InitialNewBlanc build the EoE data from ConfigXml's address settings through
 * CreateBlankData, then reload the ESI commands from the device description. ToXml writes the
 * state as a Mailbox element, and FromXml rebuilds it from one, filing each CoE command into a
 * collection by its IndexType. UpdateCoE and UpdateUser set the Active flags from the uncheck
 * lists, and ToXml writes only active commands.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Common.Logging;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.XML;
using SyreLio.EtherCAT.Slave_XML;

namespace SyreLio.EtherCAT.ConfigurationFile
{
    #region Slave mailbox class

    public class SlaveMailbox
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(SlaveMailbox));
        /// <summary>
        /// Timeout given to every init command this class creates or reads, and written into the
        /// EoE init command.
        /// </summary>
        public const int Timeout = 10000;
        /// <summary>
        /// Length in hex characters that InitialNew pads or cuts EoEData to.
        /// </summary>
        public const int SizeData = 116;
        private Dictionary<string, InitCmdsMailbox> _initCmdsListUser;

        #region Properties.

        /// <summary>
        /// Check mail box for Init Command
        /// </summary>
        public bool EnableCheck { get; set; }

        public bool CoEProtocol { get; set; }
        public bool EoEProtocol { get; set; }
        public bool ExistsEoE { get; set; }
        public bool EoEIp { get; set; }
        public bool EoEMac { get; set; }
        public bool FoEProtocol { get; set; }

        /// <summary>
        /// Read from Recv/PollTime by FromXml and written back there by ToXml, unless the device's
        /// FmmuMBoxState is set.
        /// </summary>
        public int CycleTime { get; set; }        

        public string EoEData { get; set; }

        /// <summary>
        /// Written in place of CycleTime, under Recv/StatusBitAddr, when the device's FmmuMBoxState
        /// is set. FromXml does not read it.
        /// </summary>
        public int StatusBitAddr { get; set; }

        /// <summary>
        /// Keyed by the index as four hex digits, ":" and the subindex, except for commands whose
        /// Data is "00", which use ":00".
        /// </summary>
        public Dictionary<string, InitCmdsMailbox> InitCmdsListStudioGn { get; set; }

        /// <summary>
        /// Keyed like the studio-generated list. A repeated object gets "#2", "#3" and so on
        /// appended, so every write is kept in order.
        /// </summary>
        public Dictionary<string, InitCmdsMailbox> InitCmdsListESI { get; set; }

        /// <summary>
        /// ToXml writes its active commands whatever the device's PdoAssign flag is.
        /// </summary>
        public Dictionary<string, InitCmdsMailbox> InitCmdsListOther { get; set; }

        /// <summary>
        /// Keyed by each command's GetKeyUser value.
        /// </summary>
        public Dictionary<string, InitCmdsMailbox> InitCmdsListUser { get => _initCmdsListUser; set => _initCmdsListUser = value; }

        /// <summary>
        /// Set by CreateBlankData to the computed last octet of the slave's address.
        /// </summary>
        public int GatewayNumber { get; set; }

        /// <summary>
        /// Start of send PDO
        /// </summary>
        public int StartSend { get; set; }

        /// <summary>
        /// Length of sned PDO
        /// </summary>
        public int SendLength { get; set; }

        /// <summary>
        /// Start of recive PDo
        /// </summary>
        public int StartRecv { get; set; }

        /// <summary>
        /// Length of recive PDO
        /// </summary>
        public int RecvLength { get; set; }

        /// <summary>
        /// Holds Comment strings. UpdateCoE makes studio-generated commands with a listed comment
        /// inactive.
        /// </summary>
        public List<string> SlaveCoEUncheckInitList { get; set; }

        /// <summary>
        /// Holds Comment strings. UpdateUser makes user-added commands with a listed comment
        /// inactive.
        /// </summary>
        public List<string> SlaveUserUncheckInitList { get; set; }
        #endregion //Properties

        #region C'tor

        /// <summary>
        /// Class CTOR
        /// </summary>
        public SlaveMailbox()
        {
            // Default values.
            EnableCheck = true;
            // All three protocols start on. FromXml resets them to false and turns on only those
            // that it finds listed.
            CoEProtocol = true;
            EoEProtocol = true;
            FoEProtocol = true;
            // The collections are created here, so ToXml, FromXml and the Update methods never
            // meet a null collection.
            InitCmdsListStudioGn = new Dictionary<string, InitCmdsMailbox>();
            InitCmdsListESI = new Dictionary<string, InitCmdsMailbox>();
            InitCmdsListUser = new Dictionary<string, InitCmdsMailbox>();
            InitCmdsListOther = new Dictionary<string, InitCmdsMailbox>();
            EoEData = string.Empty;
            SlaveCoEUncheckInitList = new List<string>();
            SlaveUserUncheckInitList = new List<string>();
        }
        #endregion //C'tor

        #region Methodes

        /// <summary>
        /// New format of slave mailbox
        /// </summary>
        /// <param name="device"></param>
        /// <param name="number"></param>
        /// <param name="configXml"></param>
        public void InitialNew(DeviceEtherCAT device, int number, ConfigXml configXml)
        {
            string[] spliter;
            int value;
            string data;

            // CreateBlankData returns true when StartIPAddress does not split into four parts.
            // EoEData and the ESI list are then left as they were.
            if (CreateBlankData(number, configXml, out spliter, out value, out data))
            {
                return;
            }

            // Replaces the start address's last octet with the computed value. For example,
            // a.b.c.10 with number 3, and no matching gateway, becomes a.b.c.13.
            spliter[3] = value.ToString(CultureInfo.InvariantCulture);
            // Each address adds eight hex characters with its octets reversed.
            data += IpToData(String.Join(".", spliter));
            data += IpToData(configXml.SubnetMask);
            data += IpToData(configXml.DefaultGateway);
            // The prefix from CreateBlankData is 20 characters and the three addresses add 24. The
            // resulting 44 characters are then padded with "0" up to SizeData (116). Longer data
            // is cut first, which leaves nothing to pad.
            if (data.Length != SizeData)
            {
                if (data.Length > SizeData)
                {
                    data = data.Substring(0, SizeData);
                }
                int blankCount = SizeData - data.Length;
                for (int i = 0; i < blankCount; i++)
                {
                    data += "0";
                }
            }
            EoEData = data;

            // The ESI commands are rebuilt after the EoE data, even though they do not depend on
            // it.
            CreateInitCmdsListESI(device);
        }

        /// <summary>
        /// Returns true only when the start address does not have four parts. Otherwise it sets
        /// GatewayNumber and hands back the address parts, the computed octet and the 20-character
        /// EoE data prefix. EoEProtocol is turned on even when it fails.
        /// </summary>
        private bool CreateBlankData(int number, ConfigXml configXml, out string[] spliter, out int value, out string data)
        {
            EoEProtocol = true;
            value = 0;
            data = string.Empty;
            char[] split = { '.' };            
            
            spliter = configXml.StartIPAddress.ToUpper().Split(split);
            string[] gatewaySpliter = configXml.DefaultGateway.ToUpper().Split(split);

            if (spliter.Length != 4)
            {
                Log.Error("Start IP Address corrupted: " + configXml.StartIPAddress);
                return true;
            }
            
            StringHelper.TryParseInt32(spliter[3], out value);
            // spliterGateway is taken from the start address's third octet, not from the
            // gateway's.
            StringHelper.TryParseInt32(spliter[2], out int spliterGateway);
            int gatewayEnd = 0;
            if (gatewaySpliter.Length == 4)
            {
                StringHelper.TryParseInt32(gatewaySpliter[3], out gatewayEnd);
            }

            // If the gateway shares the start address's first three octets and start+number would
            // land on the gateway's last octet, the slave takes start−2 instead, with 0 becoming
            // 254. For example, start .10, number 5 and gateway .15 give 8.
            if (gatewaySpliter.Length == 4 && gatewaySpliter[0].Equals(spliter[0]) &&
                gatewaySpliter[1].Equals(spliter[1]) && gatewaySpliter[2].Equals(spliter[2]) && (value + number) == gatewayEnd)
            {
                // If config is bad, Device can be found by subnet
                value -= 2;
                if (value == 0) { value = 254;}
            }
            else
            {
                value = value + number;
            }

            // Results above 254 wrap once: start .250 with number 10 gives 260, then 6.
            if (value > 254)
            {
                value = value - 254;
            }

            // Only for Blank file creation
            GatewayNumber = value;            

            // The two values are formatted as at least two hex digits each. For example, third
            // octet 1 and value 13 give "010D".
            string ipMacBaseNodes = string.Format("{0:X2}{1:X2}", spliterGateway, value);

            // This fixed 16-character header, plus those four characters, makes a 20-character
            // prefix when both numbers fit in two hex digits.
            data = "3F000000";
            data += "10189EFF" + ipMacBaseNodes;
            return false;
        }

        /// <summary>
        /// New format of slave mailbox
        /// </summary>
        /// <param name="device"></param>
        /// <param name="number"></param>
        /// <param name="configXml"></param>
        public void InitialNewBlanc(DeviceEtherCAT device, int number, ConfigXml configXml)
        {
            if (CreateBlankData(number, configXml, out string[] spliter, out int value, out string data))
            {
                return;
            }
            // Appends 96 zeros in place of the three address blocks. With the 20-character prefix,
            // the data reaches 116 characters, the same as SizeData.
            for (int i = 0; i < 48 * 2; i++)
            {
                data += "0";
            }
            EoEData = data;

            CreateInitCmdsListESI(device);
        }

        /// <summary>
        /// Replaces InitCmdsListESI with one command per entry of the device's mailbox InitCmdList.
        /// A null device or a null list leaves the current ESI commands in place.
        /// </summary>
        private void CreateInitCmdsListESI(DeviceEtherCAT device)
        {
            if (device == null)
            {
                return;
            }
            if(device.Mailbox.InitCmdList == null)
            {
                return;
            }

            // The old commands are disposed before the collection is cleared, because Clear alone
            // would drop them without disposing.
            foreach (var entry in InitCmdsListESI)
            {
                entry.Value.Dispose();
            }
            InitCmdsListESI.Clear();            

            foreach (var item in device.Mailbox.InitCmdList)
            {
                // Each command is labelled "ESI", marked as having data, given CompleteAccess 0
                // and the class Timeout, and given its single transition.
                var initCmd = new InitCmdsMailbox("ESI")
                {
                    Index = (int)item.Value.Index,
                    SubIndex = item.Value.SubIndex,
                    Comment = item.Value.Comment,
                    Data = item.Value.Data,
                    DataExists = true,
                    CompleteAccess = 0,
                    Timeout = Timeout
                };
                initCmd.Transitions.Add(item.Value.Transition);

                // Key is the index as 4 hex digits, then ":", then the subindex. An object written
                // more than once (such as a PDO assignment's count, cleared before its entries and
                // set after them) keeps every command, in order, the later ones keyed "#2", "#3"...
                string key = EtherCATDriveXmlWrapper.ToStringHex(initCmd.Index, 4) + ":" + initCmd.SubIndex;
                string indexKey = key;
                for (int n = 2; InitCmdsListESI.ContainsKey(key); n++)
                    key = indexKey + "#" + n;

                InitCmdsListESI.Add(key, initCmd);
            }
        }

        public static string IpToData(string ip)
        {
            string ipToData = "00000000";
            char[] split = { '.' };
            string[] ipSplit = ip.Split(split);
            if (ipSplit.Length >= 4)
            {

                ipToData = string.Empty;
                for (int i = 3; i >= 0; i--)
                {
                    StringHelper.TryParseInt32(ipSplit[i], out int ipPart);
                    ipToData += ToStringHex2(ipPart);
                }
            }
            return ipToData;
        }

        public static string ToStringHex2(int value)
        {
            // Values above 255 are clamped to "FF". Other values are formatted as at least two
            // uppercase hex digits.
            if(value > 255) { return "FF"; }
            return string.Format("{0:X2}", value);
        }

        /// <summary>
        /// Turns EoE off, so ToXml writes no EoE init command. A device that reports EoE still gets
        /// an empty EoE element.
        /// </summary>
        public void NoneEoE()
        {
            EoEProtocol = false;
        }

        /// <summary>
        /// Save to xml file.
        /// </summary>
        /// <param name="xmlWrapper">Xml wrraper</param>
        /// <param name="xmlNode">Xml node</param>
        public void ToXml(EtherCATConfigXMLWrapper xmlWrapper, XmlNode xmlNode, SlaveMain slaveMain)
        {
            //XmlNode Save to xml file for EtherCAt.
            var mailbox = xmlWrapper.CreateNode(XmlNodeType.Element, "Mailbox", null);

            // With FmmuMBoxState set, Recv gets StatusBitAddr under that name instead of CycleTime
            // under PollTime.
            string statusBase = "PollTime";
            int cycleTime = CycleTime;
            if (slaveMain.Device.FmmuMBoxState)
            {
                statusBase = "StatusBitAddr";
                cycleTime = StatusBitAddr;
            } 

            //<Send>
            var send = xmlWrapper.CreateNode(XmlNodeType.Element, "Send", null);

            xmlWrapper.AppendNode(send, "Start", StartSend);
            xmlWrapper.AppendNode(send, "Length", SendLength);

            mailbox.AppendChild(send);
            //</Send>

            //<Recv>
            var recv = xmlWrapper.CreateNode(XmlNodeType.Element, "Recv", null);

            xmlWrapper.AppendNode(recv, "Start", StartRecv);
            xmlWrapper.AppendNode(recv, "Length", RecvLength);
            xmlWrapper.AppendNode(recv, statusBase, cycleTime);

            mailbox.AppendChild(recv);
            //</Recv>

            //If EoE exists
            if (slaveMain.Device.Mailbox.ExistsEoE)
            {
                xmlWrapper.AppendNode(mailbox, "Protocol", "EoE");
            }
            //FoE in device
            if (FoEProtocol)
            {
                xmlWrapper.AppendNode(mailbox, "Protocol", "FoE");
            }
            //CoE in device
            if (CoEProtocol)
            {
                xmlWrapper.AppendNode(mailbox, "Protocol", "CoE");
            }

            //<EoE>
            if (EoEProtocol && ExistsEoE && EoEIp)
            {
                var eoe = xmlWrapper.CreateNode(XmlNodeType.Element, "EoE", null);
                var eoeInitCmds = xmlWrapper.CreateNode(XmlNodeType.Element, "InitCmds", null);
                var eoeInitCmd = xmlWrapper.CreateNode(XmlNodeType.Element, "InitCmd", null);

                xmlWrapper.AppendNode(eoeInitCmd, "Transition", "PS");
                xmlWrapper.AppendNode(eoeInitCmd, "Comment", "<![CDATA[EoE init command, ip settings]]>");
                xmlWrapper.AppendNode(eoeInitCmd, "Timeout", Timeout);
                xmlWrapper.AppendNode(eoeInitCmd, "Data", EoEData);
                xmlWrapper.AppendNode(eoeInitCmd, "Disabled", 0);

                eoeInitCmds.AppendChild(eoeInitCmd);
                eoe.AppendChild(eoeInitCmds);

                mailbox.AppendChild(eoe);
                //</EoE>
            }
            else if (slaveMain.Device.Mailbox.ExistsEoE)
            {
                //<EoE>
                var eoe = xmlWrapper.CreateNode(XmlNodeType.Element, "EoE", null);

                mailbox.AppendChild(eoe);
                //</EoE>
            }

            //<FoE>
            if (FoEProtocol)
            {
                var foe = xmlWrapper.CreateNode(XmlNodeType.Element, "FoE", null);

                mailbox.AppendChild(foe);
            }
            //</FoE>

            //<CoE>
            if (CoEProtocol)
            {
                var coe = xmlWrapper.CreateNode(XmlNodeType.Element, "CoE", null);

                var coeInitCmds = xmlWrapper.CreateNode(XmlNodeType.Element, "InitCmds", null);

                // Studio-generated and ESI commands are written only when the device's mailbox has
                // PdoAssign set. The count check, which also looks at the user list, only decides
                // whether the two loops run.
                if (slaveMain.Device.Mailbox.PdoAssign)
                {
                    if (InitCmdsListStudioGn.Count > 0 || InitCmdsListESI.Count > 0 || InitCmdsListUser.Count > 0)
                    {
                        foreach (var entry in InitCmdsListStudioGn)
                        {
                            if (entry.Value.Active)
                            {
                                entry.Value.ToXml(xmlWrapper, coeInitCmds);
                            }
                        }

                        foreach (var entry in InitCmdsListESI)
                        {
                            if (entry.Value.Active)
                            {
                                entry.Value.ToXml(xmlWrapper, coeInitCmds);
                            }
                        }
                    }
                }

                // Other and user commands follow regardless of PdoAssign. Output order is
                // studio-generated, ESI, other, user, each in the order its dictionary enumerates.
                if (InitCmdsListOther.Count > 0)
                {
                    foreach (var entry in InitCmdsListOther)
                    {
                        if (entry.Value.Active)
                        {
                            entry.Value.ToXml(xmlWrapper, coeInitCmds);
                        }
                    }
                }

                if (InitCmdsListUser.Count > 0)
                {
                    foreach (var entry in InitCmdsListUser)
                    {
                        if (entry.Value.Active)
                        {
                            entry.Value.ToXml(xmlWrapper, coeInitCmds);
                        }
                    }
                }

                // The InitCmds element is attached even when no command was written.
                coe.AppendChild(coeInitCmds);
                mailbox.AppendChild(coe);
            }
            //</CoE>

            xmlNode.AppendChild(mailbox);//Save Mailbox.
        }

        /// <summary>
        /// Read from xml file.
        /// </summary>
        /// <param name="xmlNode">Xml node</param>
        public SlaveMailbox FromXml(XmlNode xmlNode)
        {
            // With no Mailbox node, all three protocol flags stay false and nothing else changes.
            CoEProtocol = false;
            EoEProtocol = false;
            FoEProtocol = false;
            //Get Mailbox node.
            XmlNode mailbox = xmlNode.SelectSingleNode("Mailbox");
            if (mailbox == null)
            {
                return this;
            }

            //Get Send node.
            XmlNode send = mailbox.SelectSingleNode("Send");

            //Get Recv node.
            XmlNode recv = mailbox.SelectSingleNode("Recv");

            //Read poll time from xml (it exists only if _mailbox exists.)
            if (recv != null)
            {
                CycleTime = XmlUtils.GetNodeValueInt(recv, "PollTime");
            }

            //Get Protocol list.
            XmlNodeList protocolList = mailbox.SelectNodes("Protocol");
            if (protocolList != null)
            {
                foreach (XmlNode protocol in protocolList)
                {
                    // Protocol texts other than CoE, EoE and FoE are ignored.
                    switch (protocol.InnerText)
                    {
                        case "CoE":
                            CoEProtocol = true;
                            break;
                        case "EoE":
                            EoEProtocol = true;
                            break;
                        case "FoE":
                            FoEProtocol = true;
                            break;
                    }
                }
            }

            //EoE
            if (EoEProtocol)
            {
                // EoE data is read only if an EoE protocol was listed. Finding InitCmds sets
                // ExistsEoE, EoEIp and EoEMac together, so ToXml writes the EoE command back.
                XmlNode eoe = mailbox.SelectSingleNode("EoE");
                if (eoe != null)
                {
                    XmlNode eoeInitCmds = eoe.SelectSingleNode("InitCmds");
                    if (eoeInitCmds != null)
                    {
                        var eoeInitCmd = eoeInitCmds.SelectSingleNode("InitCmd");
                        // Only the first InitCmd is read.
                        EoEData = XmlUtils.GetNodeValue(eoeInitCmd, "Data");

                        ExistsEoE = true;
                        
                        EoEIp = true;
                        EoEMac = true;
                    }
                }
            }
            //CoE
            if (CoEProtocol)
            {
                // Commands are added to the existing collections, which are not cleared first.
                XmlNode coe = mailbox.SelectSingleNode("CoE");
                if (coe != null)
                {
                    XmlNode coeInitCmds = coe.SelectSingleNode("InitCmds");
                    if (coeInitCmds != null)
                    {
                        XmlNodeList initCmdList = coeInitCmds.SelectNodes("InitCmd");

                        if (initCmdList != null)
                        {
                            for (int i = 0; i < initCmdList.Count; i++)
                            {
                                var initCmdXml = initCmdList[i];
                                if (initCmdXml != null)
                                {
                                    // The command starts with an empty label. The switch below
                                    // files it by the IndexType it has after reading the XML.
                                    var initCmd = new InitCmdsMailbox(string.Empty)
                                    {
                                        Timeout = Timeout
                                    };
                                    initCmd.FromXml(initCmdXml);

                                    string key = EtherCATDriveXmlWrapper.ToStringHex(initCmd.Index, 4) + ":" + initCmd.SubIndex;

                                    switch (initCmd.IndexType)//interface "ESI", "Studio generated" or "User added"
                                    {
                                        case "Studio generated":
                                            // A studio-generated command whose Data is "00" is
                                            // keyed with ":00", so index 1C12 becomes "1C12:00".
                                            if (initCmd.Data.Equals("00"))
                                            {
                                                InitCmdsListStudioGn.Add(EtherCATDriveXmlWrapper.ToStringHex(initCmd.Index, 4)  + ":00", initCmd);
                                            }
                                            else if (!InitCmdsListStudioGn.ContainsKey(key))
                                            {
                                                InitCmdsListStudioGn.Add(key, initCmd);
                                            }
                                            else
                                            {
                                                Log.Error("Error duplicate key -" + key);
                                            }
                                            break;
                                        case "ESI":
                                            // A repeated object is kept in order, as when it was
                                            // read from the device description.
                                            for (int n = 2; InitCmdsListESI.ContainsKey(key); n++)
                                                key = EtherCATDriveXmlWrapper.ToStringHex(initCmd.Index, 4) + ":" + initCmd.SubIndex + "#" + n;
                                            InitCmdsListESI.Add(key, initCmd);
                                            break;
                                        // When two user commands share a key, the first is kept
                                        // and the second is logged and dropped.
                                        case "User added":
                                            
                                            var userKey = initCmd.GetKeyUser();
                                            if (!InitCmdsListUser.ContainsKey(userKey))
                                            {
                                                InitCmdsListUser.Add(userKey, initCmd);
                                            }
                                            else
                                            {
                                                Log.Error(String.Format("Error duplicate key for Init Command - {0}", userKey));
                                            }
                                            
                                            break;
                                        // Commands with any other IndexType, including an empty
                                        // one, are not stored.
                                        default:
                                            break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return this;
        }

        /// <summary>
        /// Disposes each command in the studio-generated, ESI and user collections and then empties
        /// them.
        /// </summary>
        public void Dispose()
        {
            foreach (var entry in InitCmdsListStudioGn)
            {
                entry.Value.Dispose();
            }
            InitCmdsListStudioGn.Clear();

            foreach (var entry in InitCmdsListESI)
            {
                entry.Value.Dispose();
            }
            InitCmdsListESI.Clear();

            foreach (var entry in InitCmdsListUser)
            {
                entry.Value.Dispose();
            }
            InitCmdsListUser.Clear();
        }

        /// <summary>
        /// Matching is by Comment, so every studio-generated command that shares an unchecked
        /// comment goes inactive. All others are set active again.
        /// </summary>
        public void UpdateCoE()
        {
            foreach (var initCmd in InitCmdsListStudioGn.Values)
            {
                initCmd.Active = !SlaveCoEUncheckInitList.Contains(initCmd.Comment);
            }
        }

        /// <summary>
        /// Matching is by Comment. User commands not in SlaveUserUncheckInitList are set active.
        /// </summary>
        public void UpdateUser()
        {
            foreach (var initCmd in InitCmdsListUser.Values)
            {
                initCmd.Active = !SlaveUserUncheckInitList.Contains(initCmd.Comment);
            }
        }

        #endregion //Methodes
    }
    #endregion //Slave mailbox class
}
