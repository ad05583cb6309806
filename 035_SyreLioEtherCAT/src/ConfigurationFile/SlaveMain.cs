using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Xml;
using SyreLio.Core.Base.Enums;
using SyreLio.Core.XML;
using SyreLio.EtherCAT.Slave_XML;
using SyreLio.EtherCAT.StaticUtility;
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.EtherCAT.ConfigurationFile
{
    /// <summary>
    /// The identity of one slave (name, addresses, vendor, product, revision), its device
    /// description from the ESI file, its watchdog settings, its modules and slots, and its
    /// process image: the PDOs assigned to each sync manager. Written to and read from the
    /// Info and ProcessData elements of a configuration file's Slave element.
    /// </summary>
    public class SlaveMain
    {
        /// <summary>Physical addresses are given from here on: slave 1 gets 1001.</summary>
        public const int PhysicalAddressBase = 1000;

        // ESC registers (as read from RegXXXX with the number in decimal text) that hold the
        // watchdog divider, the PDI watchdog and the sync manager watchdog.
        private const int RegWatchdogDivider = 400;
        private const int RegWatchdogPdi = 410;
        private const int RegWatchdogSm = 420;

        public SlaveMain()
        {
            SlaveName = string.Empty;
            ProcessImageDictionary = new Dictionary<int, List<string>>();
            Slots = new ObservableCollection<SlaveSlot>();
            ModuleList = new Dictionary<uint, Module>();
            DetectedModuleList = new Dictionary<uint, Module>();
            WatchdogState = WatchdogStateEnum.Enable;
            WatchdogMultiplier = 2498;
            WatchdogPDI = 1000;
            WatchdogSM = 1000;
        }

        #region Properties

        public DeviceEtherCAT Device { get; set; }

        public EtherCATDriveXmlWrapper ESIWrapper { get; set; }

        public string SlaveName { get; set; }

        public string ProductName { get; set; }

        public string VendorName { get; set; }

        public string DeviceName { get; set; }

        public string DeviceType { get; set; }

        public uint VendorID { get; set; }

        public uint ProductCode { get; set; }

        public uint RevisionNumber { get; set; }

        /// <summary>Revision number reported by the slave found on the bus.</summary>
        public uint RevisionNumberReal { get; set; }

        public string VendorIDStr { get { return EtherCATDriveXmlWrapper.ToStringHex(VendorID, 8); } }

        public string ProductCodeStr { get { return EtherCATDriveXmlWrapper.ToStringHex(ProductCode, 8); } }

        public string RevisionNumberStr { get { return EtherCATDriveXmlWrapper.ToStringHex(RevisionNumber, 8); } }

        /// <summary>Auto-increment (position) address: 0 for the first slave, -1 for the second...</summary>
        public int AutoIncAddr { get; set; }

        /// <summary>The auto-increment address as the 16-bit hex word sent on the bus.</summary>
        public string AutoIncAddress
        {
            get { return EtherCATDriveXmlWrapper.ToStringHex((ushort)AutoIncAddr, 4); }
        }

        public int PhysicalAddress { get; set; }

        public DsTypeEnum DsType { get; set; }

        public WatchdogStateEnum WatchdogState { get; set; }

        public int WatchdogMultiplier { get; set; }

        public int WatchdogPDI { get; set; }

        public int WatchdogSM { get; set; }

        /// <summary>Last AL state read from the slave.</summary>
        public int SlaveState { get; set; }

        public EtherCATState RequestedState { get; set; }

        /// <summary>Sync manager number to the PDO indexes ("0x1A00") assigned to it.</summary>
        public Dictionary<int, List<string>> ProcessImageDictionary { get; set; }

        public ObservableCollection<SlaveSlot> Slots { get; set; }

        /// <summary>Modules of the ESI file by module ident.</summary>
        public Dictionary<uint, Module> ModuleList { get; set; }

        /// <summary>Modules read from the slave, by slot position.</summary>
        public Dictionary<uint, Module> DetectedModuleList { get; set; }

        public int BitStartInput { get; set; }

        public int BitStartOutput { get; set; }

        public int BitLengthInput { get; set; }

        public int BitLengthOutput { get; set; }

        /// <summary>Process data handling: 0 = process data is exchanged cyclically.</summary>
        public int ProcessDataHandling { get; set; }

        public bool IsModularDevice
        {
            get { return Device != null && Device.Slots != null && Device.Slots.SlotList != null && Device.Slots.SlotList.Count > 0; }
        }

        #endregion

        #region Initial

        /// <summary>
        /// Sets name, addresses and identity from the Device already set; number is the slave's
        /// auto-increment address (0 = first on the bus, -1 = second, ...), whose physical
        /// address is 1001, 1002, ...
        /// </summary>
        public void InitialShort(int number, string name, EtherCATDriveXmlWrapper esiWrapper)
        {
            SlaveName = name;
            AutoIncAddr = number;
            PhysicalAddress = PhysicalAddressBase + 1 - number;
            if (esiWrapper != null && esiWrapper.Vendor != null)
            {
                VendorID = esiWrapper.Vendor.Id;
                VendorName = esiWrapper.Vendor.Name;
            }
            if (Device != null)
            {
                ProductCode = Device.ProductCode;
                RevisionNumber = Device.RevisionNo;
                ProductName = Device.Name;
                DeviceName = Device.Name;
                DeviceType = Device.Type;
                DsType = (Device.Profile != null && Device.Profile.ProfileNo == 402) || Device.DeviceType == 402
                    ? DsTypeEnum.ds402
                    : DsTypeEnum.ds301;
            }
        }

        /// <summary>
        /// InitialShort, then the ESI modules and the default process image: each PDO that the
        /// ESI file assigns to a sync manager.
        /// </summary>
        public void Initial(int number, string name, EtherCATDriveXmlWrapper esiWrapper)
        {
            InitialShort(number, name, esiWrapper);
            ModuleList = esiWrapper != null && esiWrapper.ModuleList != null
                ? new Dictionary<uint, Module>(esiWrapper.ModuleList)
                : new Dictionary<uint, Module>();
            ProcessImageDictionary.Clear();
            if (Device == null)
                return;
            AddDefaultPdos(Device.RxPdoList);
            AddDefaultPdos(Device.TxPdoList);
        }

        private void AddDefaultPdos(Dictionary<long, RxTxPdoEtherCAT> pdoList)
        {
            if (pdoList == null)
                return;
            foreach (RxTxPdoEtherCAT pdo in pdoList.Values)
            {
                if (pdo.Sm < 0)
                    continue;
                List<string> list;
                if (!ProcessImageDictionary.TryGetValue(pdo.Sm, out list))
                {
                    list = new List<string>();
                    ProcessImageDictionary.Add(pdo.Sm, list);
                }
                if (!list.Contains(pdo.IndexHex))
                    list.Add(pdo.IndexHex);
            }
        }

        /// <summary>
        /// Takes the watchdog divider, PDI and SM watchdog from the ESC registers of the ESI
        /// file; the watchdog is enabled when the device has an ESC section.
        /// </summary>
        public void SetWatchdogFromESC()
        {
            if (Device == null || Device.Esc == null || !Device.Esc.IsESC)
            {
                WatchdogState = WatchdogStateEnum.Disable;
                return;
            }
            WatchdogState = WatchdogStateEnum.Enable;
            int value;
            if (Device.Esc.RegistrList.TryGetValue(RegWatchdogDivider, out value))
                WatchdogMultiplier = value;
            if (Device.Esc.RegistrList.TryGetValue(RegWatchdogPdi, out value))
                WatchdogPDI = value;
            if (Device.Esc.RegistrList.TryGetValue(RegWatchdogSm, out value))
                WatchdogSM = value;
        }

        #endregion

        #region PDO

        /// <summary>
        /// The PDO of pdoList named by its index ("0x1A00", "#x1A00" or decimal) or by its name;
        /// null when none matches.
        /// </summary>
        public static RxTxPdoEtherCAT GetPDO(string name, DeviceEtherCAT device, Dictionary<long, RxTxPdoEtherCAT> pdoList)
        {
            if (string.IsNullOrEmpty(name) || pdoList == null)
                return null;
            long index;
            if (TryParseIndex(name, out index))
            {
                RxTxPdoEtherCAT pdo;
                if (pdoList.TryGetValue(index, out pdo))
                    return pdo;
            }
            foreach (RxTxPdoEtherCAT pdo in pdoList.Values)
            {
                if (pdo != null && (name.Equals(pdo.Name) || name.Equals(pdo.IndexHex, StringComparison.OrdinalIgnoreCase)))
                    return pdo;
            }
            return null;
        }

        private static bool TryParseIndex(string text, out long index)
        {
            text = text.Trim();
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase) || text.StartsWith("#x", StringComparison.OrdinalIgnoreCase))
                return long.TryParse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out index);
            return long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out index);
        }

        private Dictionary<long, RxTxPdoEtherCAT> GetPdoList(InOutputType type)
        {
            if (Device == null)
                return null;
            return type == InOutputType.Input ? Device.TxPdoList : Device.RxPdoList;
        }

        /// <summary>The PDOs of the process image in the input (TxPDO) or output (RxPDO) direction.</summary>
        private List<RxTxPdoEtherCAT> GetProcessImagePdos(InOutputType type)
        {
            var result = new List<RxTxPdoEtherCAT>();
            Dictionary<long, RxTxPdoEtherCAT> pdoList = GetPdoList(type);
            if (pdoList == null)
                return result;
            foreach (KeyValuePair<int, List<string>> pair in ProcessImageDictionary)
            {
                foreach (string name in pair.Value)
                {
                    RxTxPdoEtherCAT pdo = GetPDO(name, Device, pdoList);
                    if (pdo != null)
                        result.Add(pdo);
                }
            }
            return result;
        }

        /// <summary>The names in the process image that are PDOs of the given direction.</summary>
        public List<string> GetInOutProcessImageList(InOutputType type)
        {
            var result = new List<string>();
            Dictionary<long, RxTxPdoEtherCAT> pdoList = GetPdoList(type);
            if (pdoList == null)
                return result;
            foreach (KeyValuePair<int, List<string>> pair in ProcessImageDictionary)
            {
                foreach (string name in pair.Value)
                {
                    if (GetPDO(name, Device, pdoList) != null)
                        result.Add(name);
                }
            }
            return result;
        }

        /// <summary>
        /// Adds this slave's process image length in bits for the direction to bitLength and
        /// keeps it in BitLengthInput or BitLengthOutput.
        /// </summary>
        public void GetBitSize(InOutputType type, ref int bitLength)
        {
            int length = 0;
            foreach (RxTxPdoEtherCAT pdo in GetProcessImagePdos(type))
            {
                foreach (EntryEtherCAT entry in pdo.EntryList.Values)
                    length += entry.BitLen;
            }
            if (type == InOutputType.Input)
                BitLengthInput = length;
            else
                BitLengthOutput = length;
            bitLength += length;
        }

        /// <summary>
        /// Writes one Variable per mapped PDO entry ("Inputs": TxPDOs, else RxPDOs) under
        /// xmlNode, from bit offset bitLength; gaps (index 0) only move the offset. bitLength
        /// ends rounded up to a whole byte, as each slave starts on a byte.
        /// </summary>
        public void ProcessImageToXml(string name, EtherCATConfigXMLWrapper xmlWrapper, XmlNode xmlNode, ref int bitLength)
        {
            InOutputType type = name == "Inputs" ? InOutputType.Input : InOutputType.Output;
            int start = bitLength;
            foreach (RxTxPdoEtherCAT pdo in GetProcessImagePdos(type))
            {
                foreach (EntryEtherCAT entry in pdo.EntryList.Values)
                {
                    if (entry.Index != 0)
                    {
                        XmlNode variable = xmlWrapper.CreateNode(XmlNodeType.Element, "Variable", null);
                        xmlWrapper.AppendNode(variable, "Name", SlaveName + "." + pdo.Name + "." + entry.Name);
                        xmlWrapper.AppendNode(variable, "DataType", entry.DataType);
                        xmlWrapper.AppendNode(variable, "BitSize", entry.BitLen);
                        xmlWrapper.AppendNode(variable, "BitOffs", bitLength);
                        xmlNode.AppendChild(variable);
                    }
                    bitLength += entry.BitLen;
                }
            }
            if (type == InOutputType.Input)
                BitLengthInput = bitLength - start;
            else
                BitLengthOutput = bitLength - start;
            bitLength = (bitLength + 7) / 8 * 8;
        }

        #endregion

        #region Slots and modules

        /// <summary>The slot (or sub-slot) at position, or null.</summary>
        public SlaveSlot GetSlotByPos(int position)
        {
            return FindSlot(Slots, position);
        }

        private static SlaveSlot FindSlot(IEnumerable<SlaveSlot> slots, int position)
        {
            if (slots == null)
                return null;
            foreach (SlaveSlot slot in slots)
            {
                if (slot == null)
                    continue;
                if (slot.Position == position)
                    return slot;
                SlaveSlot child = FindSlot(slot.Slots, position);
                if (child != null)
                    return child;
            }
            return null;
        }

        /// <summary>The ESI module with this ident, or null.</summary>
        public Module GetModuleByIdent(uint moduleIdent)
        {
            Module module;
            return ModuleList.TryGetValue(moduleIdent, out module) ? module : null;
        }

        #endregion

        #region Device info

        public DriveInfo GetDriveInfo()
        {
            ushort pdi = Device != null ? Device.PdiConfiguration : (ushort)0;
            return new DriveInfo(SlaveName, AutoIncAddr, VendorID, ProductCode, RevisionNumber, pdi);
        }

        public int GetFmmuNumber()
        {
            if (Device == null)
                return 0;
            if (Device.FmmuList != null && Device.FmmuList.Count > 0)
                return Device.FmmuList.Count;
            return Device.Fmmu != null ? Device.Fmmu.Count : 0;
        }

        public int GetSmNumber()
        {
            return Device != null && Device.SmList != null ? Device.SmList.Count : 0;
        }

        #endregion

        #region Xml

        /// <summary>
        /// Writes the Info element (name, addresses, identity) and the ProcessData element
        /// (bit start and length of the outputs sent and the inputs received, and the PDO
        /// assignment per sync manager) under the Slave element.
        /// </summary>
        public void ToXml(EtherCATConfigXMLWrapper xmlWrapper, XmlNode xmlNodeSlave, int segment, int segmentSubIndex, MaestroPIModes piModes)
        {
            XmlNode info = xmlWrapper.CreateNode(XmlNodeType.Element, "Info", null);
            xmlWrapper.AppendNode(info, "Name", SlaveName);
            xmlWrapper.AppendNode(info, "PhysAddr", PhysicalAddress);
            xmlWrapper.AppendNode(info, "AutoIncAddr", AutoIncAddr);
            xmlWrapper.AppendNode(info, "VendorId", VendorID);
            xmlWrapper.AppendNode(info, "ProductCode", ProductCode);
            xmlWrapper.AppendNode(info, "RevisionNo", RevisionNumber);
            xmlWrapper.AppendNode(info, "ProductName", ProductName);
            xmlWrapper.AppendNode(info, "VendorName", VendorName);
            xmlWrapper.AppendNode(info, "DeviceType", DeviceType);
            xmlWrapper.AppendNode(info, "DsType", (int)DsType);
            xmlWrapper.AppendNode(info, "Segment", segment);
            xmlWrapper.AppendNode(info, "SegmentSubIndex", segmentSubIndex);
            xmlNodeSlave.AppendChild(info);

            XmlNode processData = xmlWrapper.CreateNode(XmlNodeType.Element, "ProcessData", null);
            int bitLength = 0;
            GetBitSize(InOutputType.Output, ref bitLength);
            if (BitLengthOutput > 0)
            {
                XmlNode send = xmlWrapper.AppendNode(processData, "Send", null);
                xmlWrapper.AppendNode(send, "BitStart", BitStartOutput);
                xmlWrapper.AppendNode(send, "BitLength", BitLengthOutput);
            }
            bitLength = 0;
            GetBitSize(InOutputType.Input, ref bitLength);
            if (BitLengthInput > 0)
            {
                XmlNode recv = xmlWrapper.AppendNode(processData, "Recv", null);
                xmlWrapper.AppendNode(recv, "BitStart", BitStartInput);
                xmlWrapper.AppendNode(recv, "BitLength", BitLengthInput);
            }
            foreach (KeyValuePair<int, List<string>> pair in ProcessImageDictionary)
            {
                XmlNode sm = xmlWrapper.AppendNode(processData, "Sm", null);
                xmlWrapper.AppendObjectAttribute(sm, "No", pair.Key);
                foreach (string pdo in pair.Value)
                    xmlWrapper.AppendNode(sm, "Pdo", pdo);
            }
            xmlNodeSlave.AppendChild(processData);
        }

        /// <summary>Reads what ToXml writes.</summary>
        public void FromXml(XmlNode xmlNodeSlave)
        {
            XmlNode info = xmlNodeSlave.SelectSingleNode("Info");
            if (info != null)
            {
                SlaveName = info.GetNodeValue("Name");
                PhysicalAddress = info.GetNodeValueInt("PhysAddr");
                AutoIncAddr = info.GetNodeValueInt("AutoIncAddr");
                VendorID = GetUint(info.GetNodeValue("VendorId"));
                ProductCode = GetUint(info.GetNodeValue("ProductCode"));
                RevisionNumber = GetUint(info.GetNodeValue("RevisionNo"));
                ProductName = info.GetNodeValue("ProductName");
                VendorName = info.GetNodeValue("VendorName");
                DeviceType = info.GetNodeValue("DeviceType");
                DsType = (DsTypeEnum)info.GetNodeValueInt("DsType");
            }
            XmlNode processData = xmlNodeSlave.SelectSingleNode("ProcessData");
            if (processData == null)
                return;
            BitStartOutput = processData.GetNodeValueInt("Send/BitStart");
            BitLengthOutput = processData.GetNodeValueInt("Send/BitLength");
            BitStartInput = processData.GetNodeValueInt("Recv/BitStart");
            BitLengthInput = processData.GetNodeValueInt("Recv/BitLength");
            ProcessImageDictionary.Clear();
            foreach (XmlNode sm in processData.SelectNodes("Sm"))
            {
                var pdos = new List<string>();
                foreach (XmlNode pdo in sm.SelectNodes("Pdo"))
                    pdos.Add(pdo.InnerText);
                ProcessImageDictionary[sm.GetAttributeInt("No")] = pdos;
            }
        }

        private static uint GetUint(string text)
        {
            uint value = 0;
            Utility.GetHexOrDecValue(text, ref value);
            return value;
        }

        #endregion
    }
}
