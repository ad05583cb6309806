/*
 * Models the module slots of an EtherCAT slave and reads their definitions from device-description
 * XML. SlotsEtherCAT.FromXml reads a "Slots" element into SlotEtherCAT definitions, module PDO
 * groups keyed by order, and slot selections. Each SlotEtherCAT reads its instance limits,
 * optional increments, allowed module idents and classes, and an icon name. SlaveSlot wraps one
 * such definition as a bindable tree node that holds an assigned Module and child slots, accepts
 * dragged modules through its SlaveConfig, and writes itself back to XML. SlaveVisiting holds a
 * slave's vendor, product code and revision for display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using System.Xml;
using Common.Logging;
using SyreLio.Controller.Command;
using SyreLio.Core.Base;
using SyreLio.Core.UI.WPF.Behaviors;
using SyreLio.Core.XML;
using SyreLio.EtherCAT.Slave_XML;
using SyreLio.EtherCAT.StaticUtility;

namespace SyreLio.EtherCAT.ConfigurationFile
{
    /// <summary>
    /// A node in the slot tree. A container slot lists child slots and shows their fill count,
    /// while an ordinary slot shows its assigned module. It is also a drag-and-drop target for
    /// module view models.
    /// </summary>
    public class SlaveSlot : ObservableObjectWithImage, IDropTarget
    {
        #region Fields
        /// <summary>
        /// Used only by the Module setter to log each change of assignment.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(SlaveSlot));

        /// <summary>
        /// The owning slave configuration; while it is null, CanDrop returns None and Drop does
        /// nothing.
        /// </summary>
        private SlaveConfig _slaveConfig;
        /// <summary>
        /// The slot definition this node presents; the constructor checks it for null only before
        /// copying its image name.
        /// </summary>
        private SlotEtherCAT _slotEtherCAT;

        private uint _position;
        private Module _module;

        /// <summary>
        /// Child slots. ToXML writes them and AssignedSlotCount counts them.
        /// </summary>
        private ObservableCollection<SlaveSlot> _slots;
        #endregion

        /// <summary>
        /// Slots is created before anything else, because Name and ToXML read it without a null
        /// check.
        /// </summary>
        public SlaveSlot(SlotEtherCAT slotEtherCAT, bool isContainerSlot, SlaveConfig slaveConfig)
        {
            IsContainerSlot = isContainerSlot;
            _slotEtherCAT = slotEtherCAT;
            Slots = new ObservableCollection<SlaveSlot>();
            // _module is already null here, so the setter's inequality check skips the
            // notifications and the debug log during construction.
            Module = null;
            Position = 0;

            // This sets the base image name, which the ImageName override falls back to when the
            // assigned module has no image of its own.
            if (_slotEtherCAT != null)
                ImageName = _slotEtherCAT.ImageName;

            SlaveConfig = slaveConfig;
        }

        #region Properties

        public SlaveConfig SlaveConfig
        {
            get { return _slaveConfig; }
            private set
            {
                _slaveConfig = value;
            }
        }
        public SlotEtherCAT SlotEtherCAT
        {
            get { return _slotEtherCAT; }
        }

        /// <summary>
        /// Worked cases: a container "IO" with MinInstances 0, MaxInstances 4 and two children
        /// holding modules gives "IO (modules 0&lt;=2&lt;=4)". A slot at position 3 holding a
        /// module whose DisplayName is "AI8" gives "Module 3 [AI8]". An empty slot at position 3
        /// gives "Position 3".
        /// </summary>
        public string Name
        {
            get
            {
                // The container format wins even if this slot has a Module assigned.
                if (IsContainerSlot)
                    return string.Format("{0} (modules {1}<={2}<={3})",
                        _slotEtherCAT.Name,
                        SlotEtherCAT.MinInstances,
                        AssignedSlotCount,
                        SlotEtherCAT.MaxInstances);
                if (Module != null && _slotEtherCAT != null)
                    return string.Format("Module {0} [{1}]", Position, Module.DisplayName);
                return string.Format("Position {0}", Position);
            }
        }

        public uint Position
        {
            get { return _position; }
            set
            {
                _position = value;
                RaisePropertyChanged("Position");
            }
        }

        public Module Module
        {
            get { return _module; }
            set
            {
                // Assigning the module that is already held raises no notifications and writes no
                // log entry.
                if (_module != value)
                {
                    _module = value;

                    RaisePropertyChanged("Module");

                    // notify that slot name is updated
                    RaisePropertyChanged("Name");
                    // Name and ImageName are both computed from Module, so bound views must
                    // re-read them after each change.
                    RaisePropertyChanged("ImageName");

                    var identStr = "none";
                    var name = "none";

                    if (Module != null)
                    {
                        // Lowercase hex with a "#x" prefix, for example 6699 gives "#x1a2b"; ToXML
                        // writes the same ident in uppercase.
                        identStr = string.Format("#x{0:x}", Module.ModuleIdent.Ident);
                        name = Module.Name;

                    }
                    log.Debug(string.Format("Slot on position {0} is assigned module [{1}]->'{2}'", Position, identStr, name));
                }
            }
        }

        public ObservableCollection<SlaveSlot> Slots
        {
            get { return _slots; }
            set
            {
                _slots = value;
                RaisePropertyChanged("Slots");
            }
        }

        /// <summary>
        /// Counts only children that are non-null and hold a module; it feeds the middle number of
        /// a container's Name.
        /// </summary>
        private int AssignedSlotCount
        {
            get
            {
                int count = 0;
                foreach (var s in Slots.Where(s => s != null && s.Module != null))
                    count++;

                return count;
            }
        }

        public bool IsContainerSlot { get; private set; }


        /// <summary>
        /// Fallback order: with no module, the fixed slot icon is returned even if the base holds a
        /// slot image. Otherwise the module's image is used, then the base image copied from the
        /// slot definition, and null if neither is set.
        /// </summary>
        public override string ImageName
        {
            get
            {
                if (Module == null)
                {
                    return "22x16/Slot.png";
                }
                if (!string.IsNullOrEmpty(Module.ImageName))
                {
                    return Module.ImageName;
                }
                if (!string.IsNullOrEmpty(base.ImageName))
                {
                    return base.ImageName;
                }
                return null;
            }
        }
        #endregion

        /// <summary>
        /// Builds a detached "Slot" element, and the caller appends it. Min and max instances are
        /// written only for containers, the name only when it is not empty, ModuleIdent only when a
        /// module is assigned, and Position always. Children are serialized recursively, but only
        /// those holding a module, so empty positions leave no element. A "Slots" element is still
        /// added whenever Slots has any entries, even if none of them holds a module. xmlNodeSlave
        /// is passed down the recursion unchanged.
        /// </summary>
        internal XmlNode ToXML(EtherCATConfigXMLWrapper xmlWrapper, XmlNode xmlNodeSlave)
        {
            XmlNode xmlNodeSlot = xmlWrapper.CreateNode(XmlNodeType.Element, "Slot", null);

            if (IsContainerSlot)
            {
                xmlWrapper.AppendObjectAttribute(xmlNodeSlot, "MinInstances", SlotEtherCAT.MinInstances);
                xmlWrapper.AppendObjectAttribute(xmlNodeSlot, "MaxInstances", SlotEtherCAT.MaxInstances);
            }
            if (!string.IsNullOrEmpty(SlotEtherCAT.Name))
                xmlWrapper.AppendObjectAttribute(xmlNodeSlot, "Name", SlotEtherCAT.Name);

            if (Module != null)
            {
                // Uppercase hex, for example 6699 gives "#x1A2B".
                xmlWrapper.AppendObjectAttribute(xmlNodeSlot, "ModuleIdent", string.Format("#x{0:X}", Module.ModuleIdent.Ident));
            }

            xmlWrapper.AppendObjectAttribute(xmlNodeSlot, "Position", Position);
            // create slots node
            if (Slots.Count > 0)
            {
                XmlNode xmlNodeSlots = xmlWrapper.CreateNode(XmlNodeType.Element, "Slots", null);
                xmlNodeSlot.AppendChild(xmlNodeSlots);

                foreach (var slaveSlot in Slots)
                {
                    if (slaveSlot.Module != null)
                    {
                        XmlNode xmlNode = slaveSlot.ToXML(xmlWrapper, xmlNodeSlave);
                        xmlNodeSlots.AppendChild(xmlNode);
                    }
                }

            }

            return xmlNodeSlot;
        }


        //IDropTarget
        #region IDropTarget members
        public DragDropEffects CanDrop(Core.UI.WPF.Behaviors.IDragSource dragObject)
        {
            // Only drag sources that are IModuleViewModel and carry a Module qualify. Whether the
            // ident fits is decided by Utility.IsValidModuleForSlot from this slot's definition
            // and the slave's SlaveMain. A fitting module yields Link, and every other case yields
            // None.
            var moduleViewModel = dragObject as IModuleViewModel;
            if (moduleViewModel != null && moduleViewModel.Module != null)
            {
                uint ident = moduleViewModel.Module.ModuleIdent.Ident;
                if (SlaveConfig != null && SyreLio.EtherCAT.StaticUtility.Utility.IsValidModuleForSlot(ident, SlotEtherCAT, SlaveConfig.SlaveMain))
                    return DragDropEffects.Link;
            }
            return DragDropEffects.None;
        }
        public void Drop(Core.UI.WPF.Behaviors.IDragSource data, DragDropEffects dragDropEffects)
        {
            // CanDrop is checked again here, so a drop made without a prior CanDrop call still
            // cannot assign a module that does not fit.
            if (CanDrop(data) == DragDropEffects.None)
                return;

            var moduleViewModel = data as IModuleViewModel; ;
            if (moduleViewModel != null && SlaveConfig != null)
            {
                // The assignment goes through SlaveConfig.AssignModuleToSlot rather than setting
                // Module on this slot directly.
                SlaveConfig.AssignModuleToSlot(this, moduleViewModel.Module);
            }
        }
        #endregion
    }

    /// <summary>
    /// Display record of one slave's identity. The Browsable(false) members are hidden from
    /// property grids, leaving Vendor, ProductCode and RevisionNumber shown.
    /// </summary>
    public class SlaveVisiting
    {
        private long _productCode;
        private long _revisionNumber;
        public long Vendor { get; set; }
        [System.ComponentModel.Browsable(false)]
        public long ProductCodeLong { get { return _productCode; } set { _productCode = value; } }
        [System.ComponentModel.Browsable(false)]
        public long RevisionNumberLong { get { return _revisionNumber; } set { _revisionNumber = value; } }
        [System.ComponentModel.Browsable(false)]
        public int AutoIncAddr { get; set; }
        [System.ComponentModel.Browsable(false)]
        public DeviceEtherCAT Device { get; set; }
        [System.ComponentModel.Browsable(false)]
        public EtherCATDriveXmlWrapper DriveXmlWrapper { get; set; }
        /// <summary>
        /// Hex text from ToStringHex with a width argument of 8, then two spaces and the decimal
        /// value in parentheses; for 4660 the text ends in "  (4660)".
        /// </summary>
        public string ProductCode
        {
            get
            {
                string strRetDisplay = SyreLio.EtherCAT.Slave_XML.EtherCATDriveXmlWrapper.ToStringHex(_productCode, 8);
                strRetDisplay = strRetDisplay + @"  (" + _productCode + @")";

                return strRetDisplay;
            }
        }
        public string RevisionNumber
        {
            get
            {
                string strRetDisplay = SyreLio.EtherCAT.Slave_XML.EtherCATDriveXmlWrapper.ToStringHex(_revisionNumber, 8);
                strRetDisplay = strRetDisplay + @"  (" + _revisionNumber + @")";

                return strRetDisplay;
            }
        }


        /// <summary>
        /// device is dereferenced before the null test on wr, so it must not be null. The stored
        /// Device is the result of device.Clone(), not the argument itself.
        /// </summary>
        public SlaveVisiting(DeviceEtherCAT device,EtherCATDriveXmlWrapper wr)
        {
            DriveXmlWrapper = wr;
            Device = device.Clone();
            //fill all the fealds
            if (wr != null)
            {
                // Only the vendor comes from the wrapper; product code and revision are read from
                // the device.
                Vendor = wr.Vendor.Id;
                _productCode = device.ProductCode;
                _revisionNumber = device.RevisionNo;
            }
            else
            {
                // Without a wrapper, all three identity values stay zero, so the display strings
                // show zero.
                Vendor = 0;
                _productCode = 0;
                _revisionNumber = 0;
            }
        }

        /// <summary>
        /// Leaves every member at its default: zeros and null references.
        /// </summary>
        public SlaveVisiting()
        {
        }

        public object Clone()
        {
            // MemberwiseClone is shallow, so a copy shares the same Device and DriveXmlWrapper
            // objects with the original.
            return MemberwiseClone();
        }

    }

    

    //slot Xml data
    public class SlotsEtherCAT
    {
        public int MaxSlotCount { get; set; }
        public int MaxSlotGroupCount { get; set; }
        public uint? SlotPdoIncrement { get; set; }
        public uint? SlotGroupPdoIncrement { get; set; }
        public uint? SlotIndexIncrement { get; set; }
        public uint? SlotGroupIndexIncrement { get; set; }
        public string IdentifyModuleBy { get; set; }
        public bool DownloadModuleIdentList { get; set; }
        public bool DownloadModuleAddressList { get; set; }
        public List<SlotEtherCAT> SlotList;
        public Dictionary<int, ModulePdoGroupEtherCAT> ModulePdoGroupsDictionary;

        public List<SlotSelectionsEtherCAT> SlotSelectionsList { get; private set; }

        /// <summary>
        /// The lists and dictionary start empty, so a description without a "Slots" element still
        /// gives usable empty collections.
        /// </summary>
        public SlotsEtherCAT()
        {
            SlotList = new List<SlotEtherCAT>();
            ModulePdoGroupsDictionary = new Dictionary<int, ModulePdoGroupEtherCAT>();
            SlotSelectionsList = new List<SlotSelectionsEtherCAT>();
        }
        
        /// <summary>
        /// Returns at once when there is no "Slots" child, leaving every value at its default. Each
        /// increment stays null unless its attribute is present and GetHexOrDecValue returns true,
        /// so an absent increment can be told apart from a zero one. Call this once per instance: a
        /// second call appends to the lists and reuses dictionary keys from 0, and Dictionary.Add
        /// throws ArgumentException on a duplicate key.
        /// </summary>
        public virtual void FromXml(XmlNode xmlConfigEtherCATConfig)
        {
            XmlNode xmlSlots = xmlConfigEtherCATConfig.SelectSingleNode("Slots");
            if (xmlSlots == null) return;

            MaxSlotCount = XmlUtils.GetAttributeInt(xmlSlots, "MaxSlotCount");
            MaxSlotGroupCount = XmlUtils.GetAttributeInt(xmlSlots, "MaxSlotGroupCount");
            string sVal = String.Empty;
            uint val = 0;
            sVal = XmlUtils.GetAttributeText(xmlSlots, "SlotPdoIncrement");
            if (!string.IsNullOrEmpty(sVal) && SyreLio.EtherCAT.StaticUtility.Utility.GetHexOrDecValue(sVal, ref val))
                SlotPdoIncrement = val;
            sVal = XmlUtils.GetAttributeText(xmlSlots, "SlotGroupPdoIncrement");
            if (!string.IsNullOrEmpty(sVal) && SyreLio.EtherCAT.StaticUtility.Utility.GetHexOrDecValue(sVal, ref val))
                SlotGroupPdoIncrement = val;
            sVal = XmlUtils.GetAttributeText(xmlSlots, "SlotIndexIncrement");
            if (!string.IsNullOrEmpty(sVal) && SyreLio.EtherCAT.StaticUtility.Utility.GetHexOrDecValue(sVal, ref val))
                SlotIndexIncrement = val;
            sVal = XmlUtils.GetAttributeText(xmlSlots, "SlotGroupIndexIncrement");
            if (!string.IsNullOrEmpty(sVal) && SyreLio.EtherCAT.StaticUtility.Utility.GetHexOrDecValue(sVal, ref val))
                SlotGroupIndexIncrement = val;
            IdentifyModuleBy = XmlUtils.GetAttributeText(xmlSlots, "IdentifyModuleBy");
            DownloadModuleIdentList = XmlUtils.GetAttributeBool(xmlSlots, "DownloadModuleIdentList", false);
            DownloadModuleAddressList = XmlUtils.GetAttributeBool(xmlSlots, "DownloadModuleAddressList", false);

            
            // Slot definitions are kept in document order.
            var xmlSlotList = xmlSlots.SelectNodes("Slot");
            if (xmlSlotList != null)
                foreach (XmlNode xmlSlotItem in xmlSlotList)
                {
                    SlotEtherCAT InSlot = new SlotEtherCAT();
                    InSlot.FromXml(xmlSlotItem);
                    SlotList.Add(InSlot);
                }

            // Keys are the zero-based position of each ModulePdoGroup element, so the third group
            // read gets key 2.
            int slotIndex = 0;
            var xmlModulePdoGroupList = xmlSlots.SelectNodes("ModulePdoGroup");
            if (xmlModulePdoGroupList != null)
                foreach (XmlNode xmlModulePdoGroupItem in xmlModulePdoGroupList)
                {
                    ModulePdoGroupEtherCAT InModulePdoGroup = new ModulePdoGroupEtherCAT();
                    InModulePdoGroup.FromXml(xmlModulePdoGroupItem);
                    ModulePdoGroupsDictionary.Add(slotIndex++, InModulePdoGroup);
                }

            var xmlSlotSelectionsList = xmlSlots.SelectNodes("SlotSelections");
            if (xmlSlotSelectionsList != null)
                foreach (XmlNode xmlSlotSelections in xmlSlotSelectionsList)
                {
                    var slotSelections = new SlotSelectionsEtherCAT();
                    slotSelections.FromXML(xmlSlotSelections);
                    SlotSelectionsList.Add(slotSelections);
                }
        }
    }

    public class SlotEtherCAT
    {
        /// <summary>
        /// MinInstances and MaxInstances give the bounds shown in a container SlaveSlot's Name and
        /// written by its ToXML.
        /// </summary>
        public int MinInstances { get; set; }
        public int MaxInstances { get; set; }
        public uint? SlotGroup { get; set; }

        public uint? SlotPdoIncrement { get; set; }
        public uint? SlotIndexIncrement { get; set; }

        public uint? SlotGroupPdoIncrement { get; set; }
        public uint? SlotGroupIndexIncrement { get; set; }

        public string Name { get; set; }
        public string ImageName { get; private set; }

        public List<ModuleIdentEtherCAT> ModuleIdentList { get; set; }
        public Dictionary<string, ModuleClassEtherCAT> ModuleClassList { get; set; }

        public SlotEtherCAT()
        {
            ModuleIdentList = new List<ModuleIdentEtherCAT>();
            ModuleClassList = new Dictionary<string, ModuleClassEtherCAT>();

        }
        /// <summary>
        /// Reads one Slot element. Each optional increment and SlotGroup stays null unless its
        /// attribute is present and parses, as in SlotsEtherCAT.FromXml.
        /// </summary>
        public virtual void FromXml(XmlNode xmlSlot)
        {
            string sVal = String.Empty;
            uint val = 0;
            MinInstances = XmlUtils.GetAttributeInt(xmlSlot, "MinInstances");
            MaxInstances = XmlUtils.GetAttributeInt(xmlSlot, "MaxInstances");
            sVal = XmlUtils.GetAttributeText(xmlSlot, "SlotGroup");
            if (!string.IsNullOrEmpty(sVal) && SyreLio.EtherCAT.StaticUtility.Utility.GetHexOrDecValue(sVal, ref val))
                SlotGroup = val;
            sVal = XmlUtils.GetAttributeText(xmlSlot, "SlotPdoIncrement");
            if (!string.IsNullOrEmpty(sVal) && SyreLio.EtherCAT.StaticUtility.Utility.GetHexOrDecValue(sVal, ref val))
                SlotPdoIncrement = val;
            sVal = XmlUtils.GetAttributeText(xmlSlot, "SlotGroupPdoIncrement");
            if (!string.IsNullOrEmpty(sVal) && SyreLio.EtherCAT.StaticUtility.Utility.GetHexOrDecValue(sVal, ref val))
                SlotGroupPdoIncrement = val;
            sVal = XmlUtils.GetAttributeText(xmlSlot, "SlotIndexIncrement");
            if (!string.IsNullOrEmpty(sVal) && SyreLio.EtherCAT.StaticUtility.Utility.GetHexOrDecValue(sVal, ref val))
                SlotIndexIncrement = val;
            sVal = XmlUtils.GetAttributeText(xmlSlot, "SlotGroupIndexIncrement");
            if (!string.IsNullOrEmpty(sVal) && SyreLio.EtherCAT.StaticUtility.Utility.GetHexOrDecValue(sVal, ref val))
                SlotGroupIndexIncrement = val;
            
            Name = XmlUtils.GetEnglishName(xmlSlot); 
            var xmlModuleIdentList = xmlSlot.SelectNodes("ModuleIdent");
            if (xmlModuleIdentList != null)
                foreach (XmlNode xmlIdentNode in xmlModuleIdentList)
                {
                    // Default="1" marks an ident as default, and so does any value other than
                    // exactly "0"; Default="0" or no attribute leaves it false.
                    uint ident = 0;
                    bool isDefault = false;
                    if (xmlIdentNode is XmlElement)
                    {
                        var ident_element=xmlIdentNode as XmlElement;
                        if (ident_element!=null && ident_element.HasAttribute("Default"))
                        {
                            var attr = ident_element.GetAttribute("Default");
                            if (attr != "0")
                                isDefault = true;
                        }
                    }
                    var data = xmlIdentNode.InnerText;
                    // The return value is not checked, so the entry is added whatever
                    // GetHexOrDecValue reports.
                    SyreLio.EtherCAT.StaticUtility.Utility.GetHexOrDecValue(data, ref ident);
                    ModuleIdentList.Add(new ModuleIdentEtherCAT() { Ident = ident, IsDefault = isDefault});
                }

            var xmlModuleClassList = xmlSlot.SelectNodes("ModuleClass");
            if (xmlModuleClassList != null)
                foreach (XmlNode xmlClassItem in xmlModuleClassList)
                {
                    ModuleClassEtherCAT InClass = new ModuleClassEtherCAT();
                    InClass.FromXml(xmlClassItem);
                    // Keyed by Class, so two ModuleClass entries with the same Class make
                    // Dictionary.Add throw ArgumentException.
                    ModuleClassList.Add(InClass.Class, InClass);
                }

            // This default stays unless ImageData16x14 is present and the owner document is an
            // EtherCATDriveXmlWrapper. In that case the name becomes vendor name + ".Slot." + slot
            // Name, passed through ToValidFileName; vendor "VendorA" and slot "Slot1" give
            // "VendorA.Slot.Slot1".
            ImageName = "22x16/Slot.png";
            var data16x14 = XmlUtils.GetNodeValue(xmlSlot, "ImageData16x14");
            if (!string.IsNullOrEmpty(data16x14))
            {
                var wr = xmlSlot.OwnerDocument as EtherCATDriveXmlWrapper;
                string vendorName = @"NoVendor";
                if (wr != null)
                {
                    vendorName = wr.Vendor.Name;

                    var name = vendorName + @".Slot." + Name;
                    var fileName = SyreLio.Core.Base.Utils.FileUtils.ToValidFileName(name);
                    // The return value is discarded; ImageName is set to the file name passed in.
                    SyreLio.Core.Base.Utils.ImageUtils.GetIconFileName(data16x14, fileName);
                    ImageName = fileName;
                }
            }
        }

        /// <summary>
        /// Returns the first ident marked default, in document order, and null when none is marked;
        /// later defaults are ignored.
        /// </summary>
        public ModuleIdentEtherCAT GetDefaultModule()
        {
            foreach (var ident in ModuleIdentList)
                if (ident.IsDefault)
                    return ident;
            return null;
        }
    }

    public class ModulePdoGroupEtherCAT
    {
        public int Alignment { get; set; }
        public string RxPdo { get; set; }
        public string TxPdo { get; set; }

        /// <summary>
        /// Attribute values are stored as read, with no further parsing of the PDO texts.
        /// </summary>
        public virtual void FromXml(XmlNode xmlNode)
        {
            Alignment = XmlUtils.GetAttributeInt(xmlNode, "Alignment");
            RxPdo = XmlUtils.GetAttributeText(xmlNode, "RxPdo");
            TxPdo = XmlUtils.GetAttributeText(xmlNode, "TxPdo");
        }

    }

    public class ModuleClassEtherCAT
    {
        public int Vendorid { get; set; }
        public string Name { get; set; }
        public string Class { get; set; }
        public int ModuleIdent { get; set; }

        /// <summary>
        /// ModuleIdent and Class come from child elements, not attributes. The icon file is named
        /// after Class, with the fixed module-class icon used when no image data is given.
        /// </summary>
        public virtual void FromXml(XmlNode xmlModuleClass)
        {
            ModuleIdent = XmlUtils.GetNodeValueInt(xmlModuleClass, "ModuleIdent");
            Class = XmlUtils.GetNodeValue(xmlModuleClass, "Class");
            Name = XmlUtils.GetEnglishName(xmlModuleClass); 

            var data16x14 = XmlUtils.GetNodeValue(xmlModuleClass, "ImageData16x14");
            if (!string.IsNullOrEmpty(data16x14))
            {
                var fileName = SyreLio.Core.Base.Utils.FileUtils.ToValidFileName(Class);
                SyreLio.Core.Base.Utils.ImageUtils.GetIconFileName(data16x14, fileName);
                ImageName = fileName;
            }
            else
            {
                ImageName = "22x16/ModuleClass.png";
            }
        }

        public string ImageName { get; set; }
    }

    /// <summary>
    /// One allowed module ident, as read from a Slot or SlotSelections element.
    /// </summary>
    public class ModuleIdentEtherCAT
    {
        public ModuleIdentEtherCAT()
        {
            IsDefault = false;
        }
        public uint Ident { get; set; }
        public bool IsDefault { get; set; }

        public string IdentHexStr
        {
            get
            {
                // Prefix "0x" in lowercase hex, for example 255 gives "0xff", unlike the "#x" form
                // SlaveSlot uses.
                return string.Format("0x{0:x}", Ident);
            }
        }
    }

    /// <summary>
    /// Named group of module idents read from a SlotSelections element. A change is raised only
    /// when a property is replaced; adding to ModuleIdentList raises nothing, because it is a plain
    /// List.
    /// </summary>
    public class SlotSelectionsEtherCAT : Core.Base.ObservableObject
    {
        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged("Name");
            }
        }
        private List<ModuleIdentEtherCAT> _moduleIdentList;
        public List<ModuleIdentEtherCAT> ModuleIdentList
        {
            get { return _moduleIdentList; }
            set
            {
                _moduleIdentList = value;
                RaisePropertyChanged("ModuleIdentList");
            }
        }

        public SlotSelectionsEtherCAT()
        {
            ModuleIdentList = new List<ModuleIdentEtherCAT>();
        }

        /// <summary>
        /// A null node is ignored. Name is the inner text of the "Name" child, and it is left
        /// unchanged when that child is absent.
        /// </summary>
        internal void FromXML(XmlNode xmlNode)
        {
            if (xmlNode != null)
            {
                var data = xmlNode.SelectSingleNode("Name");
                if (data != null)
                {
                    Name = data.InnerText;
                }

                var identList = xmlNode.SelectNodes("ModuleIdent");
                foreach (XmlNode identInfo in identList)
                {
                    var nodeIdent = identInfo.InnerText;
                    uint ident =0u;
                    // As in SlotEtherCAT, the parse result is not checked. IsDefault stays false
                    // for every ident here because no Default attribute is read.
                    SyreLio.EtherCAT.StaticUtility.Utility.GetHexOrDecValue(nodeIdent, ref ident);
                    ModuleIdentList.Add(new ModuleIdentEtherCAT() { Ident = ident });
                }
            }
        }
    }
}
