/*
 * Reads the PDO, PDO entry, mailbox, init-command and ESC register parts of an EtherCAT slave
 * description from XML nodes, and writes PDO data back out as XML. RxTxPdoEtherCAT.FromXml reads a
 * PDO's attributes and child elements and builds one EntryEtherCAT per Entry child, keyed by
 * index, subindex and position, while summing their bit lengths. ToXml and GetBitSize take a ref
 * counter that the caller carries across several PDOs, so entries get consecutive bit offsets in
 * call order. MailboxEtherCAT reads EoE and CoE flags and builds an InitCmdEtherCAT per InitCmd
 * element, and ESCEtherCAT turns register elements into a number-to-value map. Optional numeric
 * attributes with empty text are stored as -1.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;
using Common.Logging; 
using SyreLio.Core.Base.Strings;
using SyreLio.Core.XML;
using SyreLio.EtherCAT.ConfigurationFile;
using SyreLio.EtherCAT.StaticUtility;

// ReSharper disable once CheckNamespace
namespace SyreLio.EtherCAT.Slave_XML
{
    /// <summary>
    /// Debugger view shows the hex index, sync manager and summed entry bit size, which together
    /// identify a PDO while stepping through parsing.
    /// </summary>
    [DebuggerDisplay("PDO={IndexHex},SM={Sm},BitSize={BitSize}")]
    public class RxTxPdoEtherCAT
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(RxTxPdoEtherCAT));
        public int Fixed { get; set; }
        public int Sm { get; set; }
        public int SelectInSm { get; set; }
        public int AssignetToSm { get; set; }
        public long Index { get; set; }
        /// <summary>
        /// Read-only view of Index as four-digit hex text, recomputed on each read, so it always
        /// follows later changes to Index such as the slot shift in CloneAndIncrease.
        /// </summary>
        public string IndexHex { get { return EtherCATDriveXmlWrapper.ToStringHex(Index, 4); } }
        public string Name { get; set; }
        public int Mandatory { get; set; }
        public List<int> ExcludeList { get; set; }
        /// <summary>
        /// Keyed by hex index, subindex and 1-based position within the PDO, for example the first
        /// entry with Index 0x6040 and SubIndex 0 gets the hex text, "0" and "1" joined by dots.
        /// </summary>
        public Dictionary<string, EntryEtherCAT> EntryList { get; set; }

        /// <summary>
        /// Sum of the BitLen of every parsed Entry element; FromXml resets it to 0 before summing.
        /// </summary>
        public int BitSize { get; set; }
        public int Su { get; set; }
        public int OSFac { get; set; }
        public int OSMin { get; set; }
        public int OSMax { get; set; }
        public int OSIndexInc { get; set; }
        public bool OverwrittenByModule { get; set; }
        public bool DependOnSlot { get; set; }
        public bool DependOnSlotGroup { get; set; }

        /// <summary>
        /// Defaults of -1 mark Sm, Su and the OS values as not given, matching what FromXml stores
        /// for empty attribute text.
        /// </summary>
        public RxTxPdoEtherCAT()
        {
            ExcludeList = new List<int>();
            EntryList = new Dictionary<string, EntryEtherCAT>();
            Sm = -1;
            Su = -1;
            OSFac = -1;
            OSMin = -1;
            OSMax = -1;
            OverwrittenByModule = false;
            DependOnSlot = false;
            DependOnSlotGroup = false;
        }

        /// <summary>
        /// Overwrites every parsed member, including both lists, so calling it twice on one object
        /// does not merge the results.
        /// </summary>
        public void FromXml(XmlNode node)
        {
            Fixed = XmlUtils.GetInt(XmlUtils.GetAttributeText(node, "Fixed"));
            string sm = XmlUtils.GetAttributeText(node, "Sm");
            // Empty attribute text is stored as -1 rather than parsed, so Sm stays distinguishable
            // from sync manager 0.
            if (sm.Equals(String.Empty))
            {
                Sm = -1;
            }
            else
            {
                Sm = XmlUtils.GetInt(sm);
            }

            // SelectInSm starts out equal to the Sm read from the file, -1 included.
            SelectInSm = Sm;
            string su = XmlUtils.GetAttributeText(node, "Su");
            if (su.Equals(String.Empty))
            {
                Su = -1;
            }
            else
            {
                Su = XmlUtils.GetInt(su);
            }
            Mandatory = XmlUtils.GetInt(XmlUtils.GetAttributeText(node, "Mandatory"));

            XmlNode indexNode = node.SelectSingleNode("Index");
            if (indexNode != null)
            {
                uint index = 0;
                // Index is only assigned when the text parses; otherwise it keeps its previous
                // value (0 on a new object).
                if (Utility.GetHexOrDecValue(indexNode.InnerText, ref index))
                {
                    Index = index;
                }
                DependOnSlot = XmlUtils.GetAttributeBool(indexNode, "DependOnSlot", false);
                DependOnSlotGroup = XmlUtils.GetAttributeBool(indexNode, "DependOnSlotGroup", false);
            }
            XmlNode nameNode = node.SelectSingleNode("Name");
            if (nameNode != null)
            {
                Name = nameNode.InnerText;
            }

  
            // The same empty-means-minus-one rule is applied to the four OS attributes, reusing
            // one local for all of them.
            string osFac = XmlUtils.GetAttributeText(node, "OSFac");
            if (osFac.Equals(String.Empty))
            {
                OSFac = -1;
            }
            else
            {
                OSFac = XmlUtils.GetInt(osFac);
            }
            osFac = XmlUtils.GetAttributeText(node, "OSMin");
            if (osFac.Equals(String.Empty))
            {
                OSMin = -1;
            }
            else
            {
                OSMin = XmlUtils.GetInt(osFac);
            }
            osFac = XmlUtils.GetAttributeText(node, "OSMax");
            if (osFac.Equals(String.Empty))
            {
                OSMax = -1;
            }
            else
            {
                OSMax = XmlUtils.GetInt(osFac);
            }
            osFac = XmlUtils.GetAttributeText(node, "OSIndexInc");
            if (osFac.Equals(String.Empty))
            {
                OSIndexInc = -1;
            }
            else
            {
                OSIndexInc = XmlUtils.GetInt(osFac);
            }

            OverwrittenByModule = XmlUtils.GetAttributeBool(node, "OverwrittenByModule", false);

            // Exclude texts have their first two characters dropped and the rest parsed as hex,
            // and the values are kept in document order.
            ExcludeList = new List<int>();
            XmlNodeList excludeNodeList = node.SelectNodes("Exclude");
            if (excludeNodeList != null)
            {
                foreach (XmlNode excludeNode in excludeNodeList)
                {
                    int exclude = StringHelper.ParseHexInt32(excludeNode.InnerText.Substring(2));
                    ExcludeList.Add(exclude);
                }
            }

            BitSize = 0;
            EntryList = new Dictionary<string, EntryEtherCAT>();
            XmlNodeList entryNodeList = node.SelectNodes("Entry");
            if (entryNodeList != null)
            {
                // numeric counts entries from 1 and is passed to EntryEtherCAT.FromXml before the
                // key is built, so an alignment entry's name and subindex use the same number as
                // its key position.
                int numeric = 0;
                foreach (XmlNode entryNode in entryNodeList)
                {
                    EntryEtherCAT e = new EntryEtherCAT();
                    e.FromXml(entryNode, ++numeric);
                    string key = EtherCATDriveXmlWrapper.ToStringHex(e.Index, 4) + "." + e.SubIndex + "." + numeric;
                    if (!EntryList.ContainsKey(key))
                    {
                        EntryList.Add(key, e);
                    }
                    else
                    {
                        Log.Debug("Dublicate SubIndex: " + e.Name);
                    }

                    // BitSize grows by every parsed entry's BitLen, for example entries of 16, 8
                    // and 8 bits give 32.
                    BitSize += e.BitLen;
                }
            }
        }

        /// <summary>
        /// Adds to the caller's value instead of resetting it, so one counter can total several
        /// PDOs: starting at 8 with entries of 16 and 32 bits leaves 56.
        /// </summary>
        public void GetBitSize(ref int bitSize)
        {
            foreach (EntryEtherCAT entry in EntryList.Values)
            {
                bitSize += entry.BitLen;
            }
        }

        /// <summary>
        /// Appends one Variable element per entry under xmlNode; bitSize is both the first offset
        /// used and, on return, the offset after the last entry.
        /// </summary>
        public void ToXml(
            EtherCATConfigXMLWrapper xmlWrapper, XmlNode xmlNode, string slaveName, string name, ref int bitSize)
        {
            foreach (EntryEtherCAT entry in EntryList.Values)
            {
                XmlNode nodeVariable = xmlWrapper.CreateNode(XmlNodeType.Element, "Variable", null);
                xmlWrapper.AppendObjectAttribute(nodeVariable, "slave_name", slaveName);
                xmlNode.AppendChild(nodeVariable);
                // Variable names join slave, PDO name and entry name with dots.
                string entryName = slaveName + "." + name + "." + entry.Name;
                xmlWrapper.AppendNode(nodeVariable, "Name", entryName);
                string dataType = entry.DataType;
                // BIT2 entries are written with the BITARR data type; all other data types are
                // copied unchanged.
                if (dataType.Equals("BIT2"))
                {
                    dataType = "BITARR";
                }
                xmlWrapper.AppendNode(nodeVariable, "DataType", dataType);
                xmlWrapper.AppendNode(nodeVariable, "BitSize", entry.BitLen);
                // Offset is taken before the increment: starting at 16 with entries of 8 and 16
                // bits, offsets are 16 and 24 and bitSize returns as 40.
                xmlWrapper.AppendNode(nodeVariable, "BitOffs", bitSize);
                bitSize += entry.BitLen;
            }
        }

        /// <summary>
        /// Writes a PDO element named by rxpdo with Fixed and Sm attributes, the Index, Name and
        /// each exclude in hex, but no Entry children.
        /// </summary>
        public void ToXmlOut(EtherCATDriveXmlWrapper xmlWrapper, XmlNode xmlNodeDevices, string rxpdo)
        {
            XmlNode nodeRxPdo = xmlWrapper.CreateNode(XmlNodeType.Element, rxpdo, null);
            xmlWrapper.AppendObjectAttribute(nodeRxPdo, "Fixed", Fixed);
            xmlWrapper.AppendObjectAttribute(nodeRxPdo, "Sm", Sm);
            xmlWrapper.AppendNode(nodeRxPdo, "Index", EtherCATDriveXmlWrapper.ToStringHexX(Index, 4));
            xmlWrapper.AppendNode(nodeRxPdo, "Name", Name);
            foreach (int exclude in ExcludeList)
            {
                xmlWrapper.AppendNode(nodeRxPdo, "Exclude", EtherCATDriveXmlWrapper.ToStringHexX(exclude, 4));
            }
            xmlNodeDevices.AppendChild(nodeRxPdo);
        }

        /// <summary>
        /// Writes the full PDO including its entries, marking the PDO index and every entry index
        /// with DependOnSlot set to 1; FromXmlAsModule reads this shape back.
        /// </summary>
        public void ToXmlAsModule(EtherCATConfigXMLWrapper xmlWrapper, XmlNode xmlNode, string rxpdo)
        {
            XmlNode nodeRxPdo = xmlWrapper.CreateNode(XmlNodeType.Element, rxpdo, null);
            xmlWrapper.AppendObjectAttribute(nodeRxPdo, "Fixed", Fixed);
            xmlWrapper.AppendObjectAttribute(nodeRxPdo, "Sm", Sm);
            XmlNode nodeIndex = xmlWrapper.AppendNode(nodeRxPdo, "Index", EtherCATDriveXmlWrapper.ToStringHexX(Index, 4));
            xmlWrapper.AppendObjectAttribute(nodeIndex, "DependOnSlot", 1);
            xmlWrapper.AppendNode(nodeRxPdo, "Name", Name);  
            foreach (EntryEtherCAT entry in EntryList.Values)
            {
                XmlNode nodeEntry = xmlWrapper.CreateNode(XmlNodeType.Element, "Entry", null);
                nodeIndex = xmlWrapper.AppendNode(nodeEntry, "Index", EtherCATDriveXmlWrapper.ToStringHexX(entry.Index, 4));
                xmlWrapper.AppendObjectAttribute(nodeIndex, "DependOnSlot", 1);
                xmlWrapper.AppendNode(nodeEntry, "SubIndex", entry.SubIndex);
                xmlWrapper.AppendNode(nodeEntry, "BitLen", entry.BitLen);
                xmlWrapper.AppendNode(nodeEntry, "Name", entry.Name);
                xmlWrapper.AppendNode(nodeEntry, "DataType", entry.DataType); 
                nodeRxPdo.AppendChild(nodeEntry);
            }
            xmlNode.AppendChild(nodeRxPdo);
        }

        /// <summary>
        /// Returns false when the rxpdo child or its Index element is absent; in the second case
        /// Fixed and Sm have already been overwritten.
        /// </summary>
        public bool FromXmlAsModule(XmlNode xmlNode, string rxpdo)
        {
            XmlNode node = xmlNode.SelectSingleNode(rxpdo);
            if (node == null)
            {
                return false;
            }

            // Module form reads Fixed and Sm through XmlUtils.GetAttributeInt, without the
            // empty-means-minus-one handling of FromXml.
            Fixed = XmlUtils.GetAttributeInt(node, "Fixed");
            Sm = XmlUtils.GetAttributeInt(node, "Sm");

            XmlNode indexNode = node.SelectSingleNode("Index");
            if (indexNode == null)
            {
                return false;
            }

                uint index = 0;
                if (Utility.GetHexOrDecValue(indexNode.InnerText, ref index))
                {
                    Index = index;
                }

            XmlNode nameNode = node.SelectSingleNode("Name");
            if (nameNode != null)
            {
                Name = nameNode.InnerText;
            }

            EntryList = new Dictionary<string, EntryEtherCAT>();
            XmlNodeList entryNodeList = node.SelectNodes("Entry");
            // Entry keys and alignment numbering follow the same position scheme as FromXml, so
            // both readers give matching keys for the same entries.
            int numeric = 0;
            if (entryNodeList != null)
            {
                foreach (XmlNode entryNode in entryNodeList)
                {
                    EntryEtherCAT e = new EntryEtherCAT();
                    e.FromXml(entryNode, ++numeric);
                    string key = EtherCATDriveXmlWrapper.ToStringHex(e.Index, 4) + "." + e.SubIndex + "." + numeric;
                    if (!EntryList.ContainsKey(key))
                    {
                        EntryList.Add(key, e);
                    }
                    else
                    {
                        Log.Debug("Dublicate SubIndex: " + e.Name);
                    }
                    // BitSize is added onto its current value here; unlike FromXml, this method
                    // does not set it to 0 first.
                    BitSize += e.BitLen; 
                }
            }

            return true;
        }

        /// <summary>
        /// MemberwiseClone copies every scalar member; both collections are then rebuilt so adding
        /// or removing items in the clone leaves the original untouched, while the EntryEtherCAT
        /// objects themselves are shared by both.
        /// </summary>
        public RxTxPdoEtherCAT Clone()
        {
            RxTxPdoEtherCAT cloneObj = (RxTxPdoEtherCAT)MemberwiseClone();
            cloneObj.ExcludeList = new List<int>();
            cloneObj.EntryList = new Dictionary<string, EntryEtherCAT>();
            foreach (KeyValuePair<string, EntryEtherCAT> keyValuePair in EntryList)
            {
                cloneObj.EntryList.Add(keyValuePair.Key, keyValuePair.Value);    
            }

            foreach (int exclude in ExcludeList)
            {
                cloneObj.ExcludeList.Add(exclude);
            }
            return cloneObj;
        }

        /// <summary>
        /// Copies the PDO for a slot: the PDO index is raised by slotPdoIncrement, for example
        /// 0x1600 plus 0x10 gives 0x1610, and each entry is cloned separately and shifted by its
        /// own increment.
        /// </summary>
        public RxTxPdoEtherCAT CloneAndIncrease(SlaveSlot slot, uint slotPdoIncrement)
        {
            RxTxPdoEtherCAT cloneObj = (RxTxPdoEtherCAT)MemberwiseClone();
            cloneObj.Index += slotPdoIncrement;  
            cloneObj.ExcludeList = new List<int>();
            cloneObj.EntryList = new Dictionary<string, EntryEtherCAT>();
            int numeric = 0;
            uint increment = 0;
            foreach (KeyValuePair<string, EntryEtherCAT> keyValuePair in EntryList)
            {
                EntryEtherCAT entry = keyValuePair.Value.Clone();
                // The entry increment comes from the slot together with the entry's own
                // DependOnSlot and DependOnSlotGroup flags, so entries in one PDO can be shifted
                // differently.
                increment = EtherCATUtility.GetSlotIndexIncrement(slot, entry.DependOnSlot, entry.DependOnSlotGroup);
                entry.Index += increment;
                numeric++;
                // Keys are rebuilt from the shifted index with positions counted again from 1, so
                // they stay consistent with the entry's new Index.
                string key = EtherCATDriveXmlWrapper.ToStringHex(entry.Index, 4) + "." + entry.SubIndex + "." + numeric;           
                cloneObj.EntryList.Add(key, entry);
            }

            foreach (int exclude in ExcludeList)
            {
                cloneObj.ExcludeList.Add(exclude);
            }
            return cloneObj; 
        }
    }

    /// <summary>
    /// One mapped object inside a PDO: index, subindex, bit length, name and data type, plus
    /// slot-dependence flags read from the Index element's attributes.
    /// </summary>
    public class EntryEtherCAT
    {
        public int BitLen { get; set; }
        public int SubIndex { get; set; }
        public long Index { get; set; }
        public string Name { get; set; }
        public string DataType { get; set; }

        public FlagsEtherCAT Flag { get; set; }

        public bool DependOnSlot { get; set; }

        public bool DependOnSlotGroup { get; set; }

        public EntryEtherCAT()
        {
            Flag = new FlagsEtherCAT();
            DependOnSlot = false;
            DependOnSlotGroup = false;
        }

        /// <summary>
        /// numeric is the entry's 1-based position in its PDO and only matters when the entry turns
        /// out to be padding.
        /// </summary>
        public void FromXml(XmlNode node, int numeric)
        {
            XmlNode indexNode = node.SelectSingleNode("Index");
            if (indexNode != null)
            {
                uint index = 0;
                if (Utility.GetHexOrDecValue(indexNode.InnerText, ref index))
                {
                    Index = index;
                }
                DependOnSlot = XmlUtils.GetAttributeBool(indexNode, "DependOnSlot", false);
                DependOnSlotGroup = XmlUtils.GetAttributeBool(indexNode, "DependOnSlotGroup", false);
            }
            XmlNode subIndexNode = node.SelectSingleNode("SubIndex");
            if (subIndexNode != null)
            {
                string subIndexStr = subIndexNode.InnerText;
                // A subindex whose text starts with # is parsed by Utility.GetHexOrDecValue; any
                // other text goes through XmlUtils.GetInt.
                if (subIndexStr.Substring(0,1).Equals("#"))
                {
                    uint subIndex = 0;
                    if (Utility.GetHexOrDecValue(subIndexStr, ref subIndex))
                    {
                        SubIndex = (int) subIndex;
                    }
                }
                else
                {
                    SubIndex = XmlUtils.GetInt(subIndexNode.InnerText);
                }
                
            }
            XmlNode bitLenNode = node.SelectSingleNode("BitLen");
            if (bitLenNode != null)
            {
                BitLen = XmlUtils.GetInt(bitLenNode.InnerText);
            }
            XmlNode nameNode = node.SelectSingleNode("Name");
            if (nameNode != null)
            {
                Name = nameNode.InnerText;
            }
            XmlNode dataTypeNode = node.SelectSingleNode("DataType");
            if (dataTypeNode != null)
            {
                DataType = dataTypeNode.InnerText;
            }
            // An index of 0, parsed or left at its default, marks a padding gap: the third entry
            // becomes __Alignment_3 with SubIndex 3 and type BITARR, replacing any name, type or
            // subindex read above.
            if (Index == 0)
            {
                Name = "__Alignment_" + numeric;
                DataType = "BITARR";
                SubIndex = numeric;
            }
        }

        /// <summary>
        /// Parses the same child elements with the same rules as the overload above, including the
        /// alignment handling for index 0.
        /// </summary>
        public void FromXml(EtherCATConfigXMLWrapper wrapper, XmlNode node, int numeric)
        {
            XmlNode indexNode = node.SelectSingleNode("Index");
            if (indexNode != null)
            {
                uint index = 0;
                if (Utility.GetHexOrDecValue(indexNode.InnerText, ref index))
                {
                    Index = (int)index;
                }
                DependOnSlot = XmlUtils.GetAttributeBool(indexNode, "DependOnSlot", false);
                DependOnSlotGroup = XmlUtils.GetAttributeBool(indexNode, "DependOnSlotGroup", false);
            }
            XmlNode subIndexNode = node.SelectSingleNode("SubIndex");
            if (subIndexNode != null)
            {
                string subIndexStr = subIndexNode.InnerText;
                if (subIndexStr.Substring(0, 1).Equals("#"))
                {
                    uint subIndex = 0;
                    if (Utility.GetHexOrDecValue(subIndexStr, ref subIndex))
                    {
                        SubIndex = (int)subIndex;
                    }
                }
                else
                {
                    SubIndex = XmlUtils.GetInt(subIndexNode.InnerText);
                }

            }
            XmlNode bitLenNode = node.SelectSingleNode("BitLen");
            if (bitLenNode != null)
            {
                BitLen = XmlUtils.GetInt(bitLenNode.InnerText);
            }
            XmlNode nameNode = node.SelectSingleNode("Name");
            if (nameNode != null)
            {
                Name = nameNode.InnerText;
            }
            XmlNode dataTypeNode = node.SelectSingleNode("DataType");
            if (dataTypeNode != null)
            {
                DataType = dataTypeNode.InnerText;
            }
            if (Index == 0)
            {
                Name = "__Alignment_" + numeric;
                DataType = "BITARR";
                SubIndex = numeric;
            }
        }

        /// <summary>
        /// Shallow copy; every member is a value or a string except Flag, whose FlagsEtherCAT
        /// object stays shared between copy and original.
        /// </summary>
        public EntryEtherCAT Clone()
        {
            return (EntryEtherCAT)MemberwiseClone();
        }

    }

    /// <summary>
    /// InitCmdList is a public field rather than a property; FromXml only adds to it and never
    /// clears it.
    /// </summary>
    public class MailboxEtherCAT
    {
        public Dictionary<long, InitCmdEtherCAT> InitCmdList;
        public bool SdoInfo { get; set; }
        public bool PdoAssign { get; set; }
        public bool PdoConfig { get; set; }
        public bool PdoUpload { get; set; }
        public bool CompleteAccess { get; set; }
        public bool Exists { get; set; }
        public bool ExistsEoE { get; set; }
        public bool EoEIp { get; set; }
        public bool EoEMac { get; set; }

        public MailboxEtherCAT()
        {
            InitCmdList = new Dictionary<long, InitCmdEtherCAT>();
            Exists = false;
            ExistsEoE = false;
            EoEIp = false;
            EoEMac = false;
        }

        /// <summary>
        /// EoE is read before the CoE check, so its flags are kept even when the node has no CoE
        /// element and the method returns early.
        /// </summary>
        public void FromXml(XmlNode node)
        {
            XmlNode eoeNode = node.SelectSingleNode("EoE");
            if (eoeNode != null)
            {
                ExistsEoE = true;
                EoEIp = GetBoolValue(eoeNode, "IP");
                EoEMac = GetBoolValue(eoeNode, "MAC");
            }
            XmlNode coeNode = node.SelectSingleNode("CoE");
            if (coeNode == null)
            {
                return;
            }

            SdoInfo = GetBoolValue(coeNode, "SdoInfo");
            PdoAssign = GetBoolValue(coeNode, "PdoAssign");
            PdoConfig = GetBoolValue(coeNode, "PdoConfig");
            PdoUpload = GetBoolValue(coeNode, "PdoUpload");
            CompleteAccess = GetBoolValue(coeNode, "CompleteAccess");

            XmlNodeList initCmdNodeList = coeNode.SelectNodes("InitCmd");

            if (initCmdNodeList != null)
            {
                foreach (XmlNode nodeInitCmd in initCmdNodeList)
                {
                    InitCmdEtherCAT initCmd = new InitCmdEtherCAT();
                    initCmd.FromXml(nodeInitCmd);
                    // The key packs Index and SubIndex into one number, for example Index 0x1C12
                    // (7186) and SubIndex 1 give 718601. Two commands with the same Index and
                    // SubIndex give the same packed number; a later one is then stored under that
                    // number shifted up in steps of 2^32, above every packed key.
                    long key = initCmd.Index * 100 + initCmd.SubIndex;
                    while (InitCmdList.ContainsKey(key))
                    {
                        key += 1L << 32;
                    }
                    InitCmdList.Add(key, initCmd);
                }
            }

            // Exists becomes true only when a CoE element was found and its init commands were
            // read.
            Exists = true;
        }

        /// <summary>
        /// Case-insensitive TRUE or the exact text 1 count as true; any other text, for example yes
        /// or 0, gives false.
        /// </summary>
        private static bool GetBoolValue(XmlNode xmlCoE, string attrName)
        {
            string value = XmlUtils.GetAttributeText(xmlCoE, attrName);
            return value.ToUpper().Equals("TRUE") || value.Equals("1");
        }
    }

    /// <summary>
    /// One CoE command to run during a state transition: target index and subindex, the transition
    /// text, comment and data text, plus slot-dependence flags.
    /// </summary>
    public class InitCmdEtherCAT
    {
        public InitCmdEtherCAT()
        {
            DependOnSlot = false;
            DependOnSlotGroup = false;
        }

        public int SubIndex { get; set; }
        public long Index { get; set; }
        public string Comment { get; set; }
        public string Transition { get; set; }
        public string Data { get; set; }
        public bool DependOnSlot { get; set; }
        public bool DependOnSlotGroup { get; set; }

        public void FromXml(XmlNode node)
        {
            XmlNode transitionNode = node.SelectSingleNode("Transition");
            if (transitionNode != null)
            {
                Transition = transitionNode.InnerText;
            }
            XmlNode indexNode = node.SelectSingleNode("Index");
            if (indexNode != null)
            {
                uint index = 0;
                if (Utility.GetHexOrDecValue(indexNode.InnerText, ref index))
                {
                    // The parsed unsigned index is cast to int before being stored in the long
                    // Index.
                    Index = (int)index;
                }
                DependOnSlot = XmlUtils.GetAttributeBool(indexNode, "DependOnSlot", false);
                DependOnSlotGroup = XmlUtils.GetAttributeBool(indexNode, "DependOnSlotGroup", false);
            }
            XmlNode subIndexNode = node.SelectSingleNode("SubIndex");
            if (subIndexNode != null)
            {
                // SubIndex here always goes through XmlUtils.GetInt, without the # branch used for
                // PDO entries.
                SubIndex = XmlUtils.GetInt(subIndexNode.InnerText);
            }
            XmlNode commentNode = node.SelectSingleNode("Comment");
            if (commentNode != null)
            {
                Comment = commentNode.InnerText;
            }
            XmlNode dataNode = node.SelectSingleNode("Data");
            if (dataNode != null)
            {
                Data = dataNode.InnerText;
            }
        }
    }

    /// <summary>
    /// IsESC only becomes true once FromXml runs, so a default instance means no ESC section was
    /// read.
    /// </summary>
    public class ESCEtherCAT
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ESCEtherCAT));
        public bool IsESC { get; private set; }
        /// <summary>
        /// Maps the register number taken from the element name to its value, for example an
        /// element Reg0010 gives key 10.
        /// </summary>
        public Dictionary<int, int> RegistrList { get; private set; }

        public ESCEtherCAT()
        {
            RegistrList = new Dictionary<int, int>();
            IsESC = false;
        }

        public void FromXml(XmlNode node)
        {
            IsESC = true;

            // Every child is visited; only names beginning with REG in any letter case are stored,
            // all others are logged at debug level.
            foreach (XmlNode xmlNode in node.ChildNodes)
            {
                string name = xmlNode.Name;
                string data = xmlNode.InnerText;
                if (name.ToUpper().Substring(0, 3).Equals("REG"))
                {
                    string reg = name.Substring(3);

                    int iReg;
                    // The name after its first three characters is read as a decimal number; if it
                    // does not parse, TryParse leaves the key at 0.
                    int.TryParse(reg, out iReg);
                    uint uiData = 0;
                    Utility.GetHexOrDecValue(data, ref uiData);
                    // Dictionary.Add throws ArgumentException when two elements give the same
                    // register number, so each register may appear only once.
                    RegistrList.Add(iReg, (int)uiData);
                }
                else
                {
                    Log.Debug("undefined ESC element-" + name);
                }
            }
        }
    }
}
