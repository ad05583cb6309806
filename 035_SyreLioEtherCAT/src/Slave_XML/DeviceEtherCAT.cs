/*
 * Models one device description: its identity (type text, product code, revision), profile, FMMUs,
 * sync managers, receive and transmit PDOs, mailbox, slots, distributed clock, ESC and EEPROM
 * settings. FromXml fills all of these from a Device node. It must run before Clone,
 * GetFirstSmNumber, ToXml or the module PDO methods, because they read objects that FromXml
 * creates. InfoFromXml and the two-argument FromXml read only the identity; the two-argument
 * FromXml also matches it against a list of drives. PDOs whose OSMin and OSMax are both set are
 * expanded into numbered copies by SwitchCase, and ToXml and the AsModule methods write the device
 * and its PDOs back out.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using SyreLio.Core.XML;
using SyreLio.EtherCAT.ConfigurationFile;
using SyreLio.EtherCAT.StaticUtility;

namespace SyreLio.EtherCAT.Slave_XML
{
    public class DeviceEtherCAT
    {

        private ushort _pdiConfiguration;
        /// <summary>
        /// Keyed "SM 0", "SM 1" and so on by position among the Sm elements; null until FromXml
        /// runs.
        /// </summary>
        public Dictionary<string, SmEtherCAT> SmList;

        /// <summary>
        /// Receive and transmit PDOs, keyed by PDO index, including the numbered copies that
        /// FromXml generates.
        /// </summary>
        public Dictionary<long, RxTxPdoEtherCAT> RxPdoList;
        public Dictionary<long, RxTxPdoEtherCAT> TxPdoList;

        public string Physics { get; set; }

        public uint ProductCode { get; private set; }

        public uint RevisionNo { get; private set; }

        public ushort PdiConfiguration { get { return _pdiConfiguration; } set { _pdiConfiguration = value; } }

        /// <summary>
        /// Stays null unless the Type element has a ModulePdoGroup attribute that parses.
        /// </summary>
        public uint? ModulePdoGroup { get; set; }

        public List<HideType> HideTypeList { get; set; }

        public string Name { get; set; }

        public string Type { get; set; }

        public int LcId { get; set; }

        public string GroupType { get; set; }

        public ProfileEtherCAT Profile { get; set; }

        public List<string> Fmmu { get; set; }

        public string Su { get; set; }

        public bool FmmuInputs { get; set; }

        public bool FmmuOutputs { get; set; }
        public bool FmmuMBoxState { get; set; }

        public MailboxEtherCAT Mailbox { get; set; }

        public SlotsEtherCAT Slots { get; set; }

        public DcEtherCAT Dc { get; set; }

        /// <summary>
        /// True when the last FromXml call found a Dc element. Dc itself is created either way.
        /// </summary>
        public bool IsDc { get; set; }

        public EepromEtherCAT Eeprom { get; set; }

        public ESCEtherCAT Esc { get; set; }

        /// <summary>
        /// The product code and the revision, each formatted by ToStringHexX with width 8, joined
        /// by a comma.
        /// </summary>
        public string DeviceKey
        {
            get
            {
                return EtherCATDriveXmlWrapper.ToStringHexX(ProductCode, 8) + "," + EtherCATDriveXmlWrapper.ToStringHexX(RevisionNo, 8);
            }
        }

        public long DeviceType { get; set; }

        public List<FmmuEtherCAT> FmmuList { get; set; }

        public string ImageData { get; set; }

        public string IconName { get; set; }

        public DeviceEtherCAT()
        {
            DeviceType = 0;
            // FmmuList is created only here. FromXml appends to it without clearing it, so a
            // second FromXml call adds its FMMUs after those from the first call.
            FmmuList = new List<FmmuEtherCAT>();
        }

        public DeviceEtherCAT Clone()
        {
            // MemberwiseClone makes a shallow copy, so the copy shares every list, dictionary and
            // child object with this instance. The only exception is Dc, which gets its own
            // Dc.Clone(). Dc must already be set, as FromXml ensures, or this line throws
            // NullReferenceException.
            var deviceEtherCATCloned = (DeviceEtherCAT)MemberwiseClone();
            deviceEtherCATCloned.Dc = Dc.Clone();
            return deviceEtherCATCloned;
        }

        public int GetFirstSmNumber(FmmuType fmmuType)
        {
            // Returns NumSm of the first sync manager, in SmList enumeration order, whose Name
            // equals the name of the enum member. For example, a member named Inputs matches an SM
            // named "Inputs". Returns -1 when nothing matches. SmList must already be filled by
            // FromXml.
            foreach (var item in SmList.Values)
            {
                if (item.Name.Equals(fmmuType.ToString()))
                {
                    return item.NumSm;
                }
            }
            return -1;
        }

        /// <summary>
        /// Reads only the Type text and its ProductCode and RevisionNo attributes, and leaves every
        /// other member as it was. If an attribute fails to parse, the earlier code is kept.
        /// </summary>
        public void InfoFromXml(XmlNode node)
        {
            var xmlNodeType = node.SelectSingleNode("Type");
            if (xmlNodeType != null)
            {
                Type = xmlNodeType.InnerText;
                Type = Type.Trim();

                uint value = 0;
                if (Utility.GetHexOrDecValue(xmlNodeType.GetAttributeText("ProductCode"), ref value))
                    ProductCode = value;

                value = 0;
                if (Utility.GetHexOrDecValue(xmlNodeType.GetAttributeText("RevisionNo"), ref value))
                    RevisionNo = value;
            }
        }

        /// <summary>
        /// Does the same identity read as InfoFromXml, then reports whether any drive in driveList
        /// has the same product and revision. Without a Type element it returns false and changes
        /// nothing.
        /// </summary>
        public bool FromXml(XmlNode node, List<DriveInfo> driveList)
        {
            var xmlNodeType = node.SelectSingleNode("Type");
            if (xmlNodeType != null)
            {
                Type = xmlNodeType.InnerText;
                Type = Type.Trim();

                uint value = 0;
                if (Utility.GetHexOrDecValue(xmlNodeType.GetAttributeText("ProductCode"), ref value))
                    ProductCode = value;

                value = 0;
                if (Utility.GetHexOrDecValue(xmlNodeType.GetAttributeText("RevisionNo"), ref value))
                    RevisionNo = value;
                // Both values must match the same entry. A product match with a different revision
                // gives false.
                return driveList.Any(driveInfo => (ProductCode == driveInfo.Product) && (RevisionNo == driveInfo.Revision));
            }
            return false;
        }

        public void FromXml(XmlNode node)
        {
            uint resultValue = 0;
            Physics = node.GetAttributeText("Physics");
            var xmlNodeName = node.SelectSingleNode("Name");
            if (xmlNodeName != null)
            {
                Name = xmlNodeName.InnerText;
                LcId = XmlUtils.GetInt(xmlNodeName.GetAttributeText("LcId"));
            }

            var xmlNodeType = node.SelectSingleNode("Type");
            if (xmlNodeType != null)
            {
                Type = xmlNodeType.InnerText;
                Type = Type.Trim();

                uint value = 0;
                if (Utility.GetHexOrDecValue(xmlNodeType.GetAttributeText("ProductCode"), ref value))
                    ProductCode = value;

                value = 0;
                if (Utility.GetHexOrDecValue(xmlNodeType.GetAttributeText("RevisionNo"), ref value))
                    RevisionNo = value;


                var xmlModulePdoGroup = xmlNodeType.GetAttributeText("ModulePdoGroup");
                if (!string.IsNullOrEmpty(xmlModulePdoGroup) && Utility.GetHexOrDecValue(xmlModulePdoGroup, ref resultValue))
                    ModulePdoGroup = resultValue;


            }

            // From here on, HideTypeList, Profile, SmList, both PDO lists, Mailbox, Slots, Dc, Esc
            // and Eeprom get new instances on each call. A repeat call therefore does not keep
            // their earlier contents.
            HideTypeList = new List<HideType>();
            var xmlNodeListHideTypes = node.SelectNodes("HideType");
            if (xmlNodeListHideTypes != null)
            {
                foreach (XmlNode xmlNodeHideType in xmlNodeListHideTypes)
                {
                    var hideType = new HideType();
                    hideType.FromXml(xmlNodeHideType);
                    HideTypeList.Add(hideType);
                }
            }
            var xmlNodeGroupType = node.SelectSingleNode("GroupType");
            if (xmlNodeGroupType != null)
            {
                GroupType = xmlNodeGroupType.InnerText;
            }

            // Profile is created even when there is no Profile element, so ToXml can still call
            // Profile.ToXml.
            Profile = new ProfileEtherCAT();
            var xmlNodeProfile = node.SelectSingleNode("Profile");
            if (xmlNodeProfile != null)
            {
                Profile.FromXml(xmlNodeProfile);
            }

            // The flags are reset first so that only the Fmmu elements of this node set them. Each
            // Fmmu node is also parsed into an FmmuEtherCAT and appended to FmmuList.
            FmmuInputs = false;
            FmmuOutputs = false;
            FmmuMBoxState = false;
            var xmlNodeListFmmu = node.SelectNodes("Fmmu");
            if (xmlNodeListFmmu != null)
            {

                foreach (XmlNode xmlNodeFmmu in xmlNodeListFmmu)
                {
                    var fmmu = xmlNodeFmmu.InnerText;
                    if (fmmu.Equals("Outputs"))
                    {
                        FmmuOutputs = true;
                    }
                    if (fmmu.Equals("Inputs"))
                    {
                        FmmuInputs = true;
                    }
                    if (fmmu.Equals("MBoxState"))
                    {
                        FmmuMBoxState = true;
                    }
                    var fmmuEtherCAT = new FmmuEtherCAT();
                    fmmuEtherCAT.FromXml(xmlNodeFmmu);
                    FmmuList.Add(fmmuEtherCAT);
                }
            }

            SmList = new Dictionary<string, SmEtherCAT>();
            var xmlNodeListSm = node.SelectNodes("Sm");
            if (xmlNodeListSm != null)
            {
                // number counts every Sm element and supplies both the SM key and NumSm.
                // fmmuNumber counts only Inputs and Outputs SMs whose Fmmu flag is set. Example:
                // with both flags set and the Sm order being two mailbox SMs, then Outputs, then
                // Inputs, SM 2 gets NumFmmu 0 and SM 3 gets NumFmmu 1.
                var number = 0;
                var fmmuNumber = 0;
                foreach (XmlNode xmlNodeSm in xmlNodeListSm)
                {
                    var sm = new SmEtherCAT();
                    sm.FromXml(xmlNodeSm);
                    if (sm.NameType == SmType.Inputs)
                    {
                        if (FmmuInputs)
                        {
                            sm.NumFmmu = fmmuNumber;
                            fmmuNumber++;
                        }
                    }

                    if (sm.NameType == SmType.Outputs)
                    {
                        if (FmmuOutputs)
                        {
                            sm.NumFmmu = fmmuNumber;
                            fmmuNumber++;
                        }
                    }
                    string headLine = "SM " + number;
                    sm.NumSm = number;
                    if (!SmList.ContainsKey(headLine))
                        SmList.Add(headLine, sm);
                    number++;
                }
            }

            var xmlNodeSu = node.SelectSingleNode("Su");
            if (xmlNodeSu != null)
            {
                Su = xmlNodeSu.InnerText;
            }


            RxPdoList = new Dictionary<long, RxTxPdoEtherCAT>();
            var xmlNodeListRxPdo = node.SelectNodes("RxPdo");
            if (xmlNodeListRxPdo != null)
            {
                foreach (XmlNode xmlNodeRxPdo in xmlNodeListRxPdo)
                {
                    var rxPdo = new RxTxPdoEtherCAT();
                    rxPdo.FromXml(xmlNodeRxPdo);
                    // The first PDO read with a given index is kept, and later PDOs with the same
                    // index are ignored.
                    if (!RxPdoList.ContainsKey(rxPdo.Index))
                        RxPdoList.Add(rxPdo.Index, rxPdo);
                    // A PDO with both OSMin and OSMax set stays in the list as read and also
                    // produces one clone for each i from OSMin to OSMax - 1. Example: index 0x1600
                    // with OSMin 1 and OSMax 4 gives clones 0x1601, 0x1602 and 0x1603, named with
                    // suffixes 1, 2 and 3. With OSMin 0, the first clone has the base index and is
                    // dropped.
                    if ((rxPdo.OSMin != -1) && (rxPdo.OSMax != -1))
                    {
                        for (var i = rxPdo.OSMin; i < rxPdo.OSMax; i++)
                        {
                            var clonedRxPdo = rxPdo.Clone();
                            // For receive PDOs, a clone loses its Sm when i - OSMin > OSFac.
                            // Example: with OSMin 0 and OSFac 2, i = 0, 1 and 2 keep their Sm, and
                            // i = 3 onward get -1.
                            SwitchCase(rxPdo, i, clonedRxPdo, i - rxPdo.OSMin > rxPdo.OSFac, RxPdoList);
                        }
                    }
                }
            }

            TxPdoList = new Dictionary<long, RxTxPdoEtherCAT>();
            var xmlNodeListTxPdo = node.SelectNodes("TxPdo");
            if (xmlNodeListTxPdo != null)
            {
                foreach (XmlNode xmlNodeTxPdo in xmlNodeListTxPdo)
                {
                    var txPdo = new RxTxPdoEtherCAT();
                    txPdo.FromXml(xmlNodeTxPdo);
                    if (!TxPdoList.ContainsKey(txPdo.Index))
                        TxPdoList.Add(txPdo.Index, txPdo);
                    if ((txPdo.OSMin != -1) && (txPdo.OSMax != -1))
                    {
                        for (var i = txPdo.OSMin; i < txPdo.OSMax; i++)
                        {
                            var clonedTxPdo = txPdo.Clone();
                            // For transmit PDOs, the test is i - OSMin + 1 >= OSFac. Example: with
                            // OSMin 0 and OSFac 2, only i = 0 keeps its Sm, and i = 1 onward get
                            // -1.
                            SwitchCase(txPdo, i, clonedTxPdo, i - txPdo.OSMin + 1 >= txPdo.OSFac, TxPdoList);
                        }
                    }
                }
            }

            Mailbox = new MailboxEtherCAT();
            var xmlNodeMailbox = node.SelectSingleNode("Mailbox");
            if (xmlNodeMailbox != null)
            {
                Mailbox.FromXml(xmlNodeMailbox);
            }

            Slots = new SlotsEtherCAT();
            // Slots reads from the whole Device node, not from a child element.
            Slots.FromXml(node);

            Dc = new DcEtherCAT();
            var xmlNodeDc = node.SelectSingleNode("Dc");
            if (xmlNodeDc != null)
            {
                IsDc = true;
                Dc.FromXml(xmlNodeDc);
            }
            else
            {
                IsDc = false;
            }

            Esc = new ESCEtherCAT();
            var xmlNodeESC = node.SelectSingleNode("ESC");
            if (xmlNodeESC != null)
            {
                Esc.FromXml(xmlNodeESC);
            }

            Eeprom = new EepromEtherCAT();
            var xmlNodeEeprom = node.SelectSingleNode("Eeprom");
            if (xmlNodeEeprom != null)
            {
                Eeprom.FromXml(xmlNodeEeprom);
            }
            // Only the ImageData16x14 child is read. ImageData stays as it was when that child is
            // missing.
            var xmlNodeImageData = node.SelectSingleNode("ImageData16x14");
            if (xmlNodeImageData != null)
            {
                ImageData = xmlNodeImageData.InnerText;
            }

        }

        /// <summary>
        /// Turns a clone into copy number i - OSMin + 1. It shifts the clone's index by i, appends
        /// the copy number to the clone's name and to the name of each entry, and moves each entry
        /// index by i * OSIndexInc. It then rebuilds the entry dictionary under new keys and adds
        /// the clone unless its index is already taken.
        /// </summary>
        private static void SwitchCase(RxTxPdoEtherCAT pdoEtherCAT, int i, RxTxPdoEtherCAT clonedPdoEtherCAT, bool isBeyondFactor, Dictionary<long, RxTxPdoEtherCAT> pdoList)
        {
            clonedPdoEtherCAT.Index = pdoEtherCAT.Index + i;
            clonedPdoEtherCAT.Name = clonedPdoEtherCAT.Name + " " + (i - pdoEtherCAT.OSMin + 1).ToString(CultureInfo.InvariantCulture);

            if (isBeyondFactor)
            {
                clonedPdoEtherCAT.Sm = -1;
            }

            var clonedDictionaryEntryList = new Dictionary<string, EntryEtherCAT>();

            foreach (var item in clonedPdoEtherCAT.EntryList)
            {
                var entryEtherCAT = item.Value.Clone();
                // Example: entry 0x7000 with OSIndexInc 0x10 and i = 2 becomes 0x7020.
                entryEtherCAT.Index += (i * pdoEtherCAT.OSIndexInc);
                entryEtherCAT.Name = entryEtherCAT.Name + " " + (i - pdoEtherCAT.OSMin + 1).ToString(CultureInfo.InvariantCulture);
                // The new key is the shifted index formatted by ToStringHexX with width 4,
                // followed by the old key from its seventh character on. A key shorter than six
                // characters makes Substring throw ArgumentOutOfRangeException, and two entries
                // that map to the same key make Add throw.
                string key = EtherCATDriveXmlWrapper.ToStringHexX(entryEtherCAT.Index, 4) + item.Key.Substring(6);
                clonedDictionaryEntryList.Add(key, entryEtherCAT);
            }
            clonedPdoEtherCAT.EntryList = clonedDictionaryEntryList;
            if (!pdoList.ContainsKey(clonedPdoEtherCAT.Index))
            {
                pdoList.Add(clonedPdoEtherCAT.Index, clonedPdoEtherCAT);
            }
        }

        public void ToXml(EtherCATDriveXmlWrapper xmlWrapper, XmlNode xmlNodeDevices)
        {
            // Builds a Device element with the Physics attribute, then Type with ProductCode and
            // RevisionNo attributes, Name with LcId, GroupType and the profile, and appends it to
            // xmlNodeDevices. The Fmmu, Su, SM and PDO nodes follow, each handed xmlNodeDevices as
            // the parent.
            var xmlNodeDevice = xmlWrapper.CreateNode(XmlNodeType.Element, "Device", null);
            xmlWrapper.AppendObjectAttribute(xmlNodeDevice, "Physics", Physics);


            var xmlNodeType = xmlWrapper.CreateNode(XmlNodeType.Element, "Type", null);
            xmlNodeType.InnerText = Type;
            xmlWrapper.AppendObjectAttribute(xmlNodeType, "ProductCode", ProductCode);
            xmlWrapper.AppendObjectAttribute(xmlNodeType, "RevisionNo", RevisionNo);
            xmlNodeDevice.AppendChild(xmlNodeType);

            var xmlNodeName = xmlWrapper.AppendNode(xmlNodeDevice, "Name", Name);
            xmlWrapper.AppendObjectAttribute(xmlNodeName, "LcId", LcId);

            xmlWrapper.AppendNode(xmlNodeDevice, "GroupType", GroupType);

            Profile.ToXml(xmlWrapper, xmlNodeDevice);

            xmlNodeDevices.AppendChild(xmlNodeDevice);

            // The Fmmu values are the fixed texts Outputs and Inputs, and Su is the fixed text
            // Drives. This method does not consult the parsed FmmuList, the Fmmu flags or the Su
            // property.
            var xmlNodeFmmu = xmlWrapper.AppendNode(xmlNodeDevice, "Fmmu", "Outputs");
            xmlNodeDevices.AppendChild(xmlNodeFmmu);

            var xmlNodeFmmu1 = xmlWrapper.AppendNode(xmlNodeDevice, "Fmmu", "Inputs");
            xmlNodeDevices.AppendChild(xmlNodeFmmu1);

            // SmList, RxPdoList and TxPdoList are null until FromXml or outside code sets them.
            foreach (var item in SmList.Values)
            {
                item.ToXml(xmlWrapper, xmlNodeDevices);
            }
            var xmlNodeSu = xmlWrapper.AppendNode(xmlNodeDevice, "Su", "Drives");
            xmlNodeDevices.AppendChild(xmlNodeSu);

            RxPdoToXml(xmlWrapper, xmlNodeDevices);
            TxPdoToXml(xmlWrapper, xmlNodeDevices);

        }

        public void RxPdoToXml(EtherCATDriveXmlWrapper xmlWrapper, XmlNode xmlNodeDevices)
        {
            foreach (var item in RxPdoList.Values)
            {
                item.ToXmlOut(xmlWrapper, xmlNodeDevices, "RxPdo");
            }
        }

        public void TxPdoToXml(EtherCATDriveXmlWrapper xmlWrapper, XmlNode xmlNodeDevices)
        {
            foreach (var item in TxPdoList.Values)
            {
                item.ToXmlOut(xmlWrapper, xmlNodeDevices, "TxPdo");
            }
        }

        /// <summary>
        /// Writes each receive PDO in module form under the given node, tagged RxPdo.
        /// TxToXmlAsModule does the same for transmit PDOs, tagged TxPdo.
        /// </summary>
        public void RxToXmlAsModule(EtherCATConfigXMLWrapper xmlWrapper, XmlNode xmlNodeDevices)
        {
            foreach (var item in RxPdoList.Values)
            {
                item.ToXmlAsModule(xmlWrapper, xmlNodeDevices, "RxPdo");
            }

        }

        public void TxToXmlAsModule(EtherCATConfigXMLWrapper xmlWrapper, XmlNode xmlNodeDevices)
        {
            foreach (var item in TxPdoList.Values)
            {
                item.ToXmlAsModule(xmlWrapper, xmlNodeDevices, "TxPdo");
            }
        }

        /// <summary>
        /// Parses one RxPdo in module form from the given node. It adds the PDO only when
        /// FromXmlAsModule reports success and the index is not yet in RxPdoList. TxFromXmlAsModule
        /// does the same for TxPdo.
        /// </summary>
        public void RxFromXmlAsModule(EtherCATConfigXMLWrapper xmlWrapper, XmlNode xmlNodeDevices)
        {
            var rxTxPdoEtherCAT = new RxTxPdoEtherCAT();
            if (rxTxPdoEtherCAT.FromXmlAsModule(xmlNodeDevices, "RxPdo"))
            {
                if (!RxPdoList.ContainsKey(rxTxPdoEtherCAT.Index))
                    RxPdoList.Add(rxTxPdoEtherCAT.Index, rxTxPdoEtherCAT);
            }
        }

        public void TxFromXmlAsModule(EtherCATConfigXMLWrapper xmlWrapper, XmlNode xmlNodeDevices)
        {
            var rxTxPdoEtherCAT = new RxTxPdoEtherCAT();
            if (rxTxPdoEtherCAT.FromXmlAsModule(xmlNodeDevices, "TxPdo"))
            {
                if (!TxPdoList.ContainsKey(rxTxPdoEtherCAT.Index))
                    TxPdoList.Add(rxTxPdoEtherCAT.Index, rxTxPdoEtherCAT);
            }
        }

    }
}
