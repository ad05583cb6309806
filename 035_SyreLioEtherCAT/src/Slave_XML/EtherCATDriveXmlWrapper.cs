/*
 * Loads an EtherCAT slave description document and keeps only the devices that match drives found
 * on the bus. FromXml reads the vendor, groups, devices and modules in that order. It stops early
 * with false when the vendor is absent from the drive list or a required section is missing.
 * Devices are stored under a key built from product code and revision, and each takes an icon from
 * itself, its group or the vendor. GetDriveInfo later matches a drive against them. Modules come
 * from the document or, when InfoReference names a file, from the derived wrapper that reads that
 * file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Common.Logging;
using SyreLio.Core.XML;
using SyreLio.EtherCAT.ConfigurationFile;
using SyreLio.EtherCAT.StaticUtility;

namespace SyreLio.EtherCAT.Slave_XML
{

    public class EtherCATDriveXmlWrapper : XmlDocumentWrapperEx
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(EtherCATDriveXmlWrapper));

        public string RootString = "EtherCATInfo";
        public string ESIFileName { get; set; }
        public string InfoReference { get; set; }

        public VendorEtherCAT Vendor { get; set; }
        public List<GroupEtherCAT> GroupList { get; set; }
        public Dictionary<string, DeviceEtherCAT> DeviceList;
        public Dictionary<uint, Module> ModuleList;

        public EtherCATDriveXmlWrapper(string path)
            : base(path)
        {
            GroupList = new List<GroupEtherCAT>();
            DeviceList = new Dictionary<string, DeviceEtherCAT>();
            ModuleList = new Dictionary<uint, Module>();
            InfoReference = string.Empty;
        }

        protected override XmlElement CreateXmlRoot()
        {
            return CreateElement(RootString);
        }

        /// <summary>
        /// True when at least one drive on the bus reports this vendor ID; an empty list gives
        /// false.
        /// </summary>
        private bool IsVendorIdInDriveList(long vendorId, List<DriveInfo> driveList)
        {
            return driveList.Any(driveInfo => driveInfo.VendorId == vendorId);
        }

        /// <summary>
        /// Based on a drive's vendor, product code and revision, retrieves the respective ESI device.
        /// </summary>
        /// <param name="driveInfo"></param>
        /// <param name="deviceOut"></param>
        /// <returns>Bool if retrieving succeeded.</returns>
        public bool GetDriveInfo(DriveInfo driveInfo, out DeviceEtherCAT deviceOut)
        {
            deviceOut = null;

            // Vendor is set by FromXml, which must run first. A drive from another vendor never
            // matches.
            if (driveInfo.VendorId != Vendor.Id)
                return false;

            // ReSharper disable LoopCanBeConvertedToQuery
            foreach (var device in DeviceList.Values)
            {
                // Prefers a device whose product code and revision are both exact; the first such
                // device wins.
                if (driveInfo.Product == device.ProductCode && driveInfo.Revision == device.RevisionNo)
                {
                    deviceOut = device;
                    return true;
                }
            }
            // Otherwise accept a device added with the same product code, whatever its revision.
            foreach (var device in DeviceList.Values)
            {
                if (driveInfo.Product == device.ProductCode)
                {
                    deviceOut = device;
                    return true;
                }
            }
            // ReSharper restore LoopCanBeConvertedToQuery

            return false;
        }

        public bool FromXml(List<DriveInfo> driveList)
        {
            // Vendor is replaced before the root check, so even a failed load leaves a fresh empty
            // vendor. GroupList, DeviceList and ModuleList are not cleared, so a second call adds
            // to what the first call loaded.
            Vendor = new VendorEtherCAT();
            var xmlRoot = SelectSingleNode(RootString);
            if (xmlRoot == null)
            {
                return false;
            }

            var infoReference = xmlRoot.SelectSingleNode("InfoReference");
            if (infoReference != null)
            {
                InfoReference = infoReference.InnerText;
            }

            Vendor.FromXml(xmlRoot);

            // Make sure that the vendor tag of this documant is found in the device list.
            if (IsVendorIdInDriveList(Vendor.Id, driveList) == false)
                return false;

            var nodeDesc = xmlRoot.SelectSingleNode("Descriptions");
            if (nodeDesc == null)
            {
                return false;
            }
            var nodeGroups = nodeDesc.SelectSingleNode("Groups");
            if (nodeGroups == null)
            {
                return false;
            }

            var nodeList = nodeGroups.SelectNodes("Group");
            // This ends up holding the last group parsed, and the fallback pass below uses it for
            // every device's image.
            GroupEtherCAT group = null;

            if (nodeList != null)
                foreach (XmlNode node in nodeList)
                {
                    group = new GroupEtherCAT();
                    group.FromXml(node);
                    GroupList.Add(group);
                }
            var devicesNode = nodeDesc.SelectSingleNode("Devices");
            if (devicesNode == null)
            {
                return false;
            }

            var ret = false;

            var deviceNodes = devicesNode.SelectNodes("Device");

            if (deviceNodes != null)
            {
                foreach (XmlNode deviceXml in deviceNodes)
                {
                    var device = new DeviceEtherCAT();
                    // A device that this overload rejects against the drive list is skipped in the
                    // first pass.
                    if (!device.FromXml(deviceXml, driveList))
                        continue;

                    device.InfoFromXml(deviceXml);
                    // A device whose product code and revision are both zero is skipped here.
                    if (device.ProductCode == 0 && device.RevisionNo == 0)
                        continue;

                    // Devices that share product code and revision get the same key. The first one
                    // in document order is kept, and later ones are not parsed further.
                    var slaveKey = Utility.GetSlaveKey(device.ProductCode, device.RevisionNo);

                    if (!DeviceList.ContainsKey(slaveKey))
                    {
                        // The full parse runs only for devices that will be stored.
                        device.FromXml(deviceXml);
                        // When the document's vendor equals Utility's vendor constant and
                        // Utility.IsGoldDrive accepts the product code, mailbox CompleteAccess is
                        // turned on, whatever the description says.
                        if (Vendor.Id == Utility.GallerexVendorID && Utility.IsGoldDrive(device.ProductCode))
                        {
                            device.Mailbox.CompleteAccess = true;
                            Log.Info("Forcing mailbox CompleteAccess for Gold drives");
                        }

                        var isGroupFind = false;
                        // The first group whose Type equals the device's GroupType supplies the
                        // image. With no such group, GetImageData falls back to the vendor image.
                        foreach (var groupInfo in GroupList)
                        {
                            if (device.GroupType == groupInfo.Type)
                            {
                                GetImageData(device, groupInfo);
                                isGroupFind = true;
                                break;
                            }
                        }
                        if (isGroupFind == false)
                            GetImageData(device, null);
                        DeviceList.Add(slaveKey, device);
                        ret = true;
                    }
                }
                // The fallback pass runs only when the first pass stored nothing. Each device
                // whose product code appears on a drive of this vendor is taken without the first
                // filter and regardless of revision.
                if (!ret)
                {
                    foreach (XmlNode deviceXml in deviceNodes)
                    {
                        var device = new DeviceEtherCAT();
                        device.InfoFromXml(deviceXml);
                        foreach (var driveInfo in driveList)
                        {
                            if (driveInfo.VendorId == Vendor.Id && driveInfo.Product == device.ProductCode)
                            {
                                var slaveKey = Utility.GetSlaveKey(device.ProductCode, device.RevisionNo);
                                // A later drive with the same product code finds the key already
                                // present, so each device is added at most once.
                                if (DeviceList.ContainsKey(slaveKey))
                                    continue;
                                device.FromXml(deviceXml);
                                GetImageData(device, group);
                                DeviceList.Add(slaveKey, device);
                                ret = true;
                            }
                        }
                    }
                }
            }

            //for known modules
            var nodeModules = nodeDesc.SelectSingleNode("Modules");
            if (nodeModules != null)
            {
                nodeList = nodeModules.SelectNodes("Module");
                if (nodeList != null)
                    foreach (XmlNode node in nodeList)
                    {
                        var module = new Module();
                        module.FromXml(this, node);
                        // Modules are keyed by ModuleIdent.Ident. On a duplicate, the first module
                        // stays and the clash is logged.
                        if (!ModuleList.ContainsKey(module.ModuleIdent.Ident))
                            ModuleList.Add(module.ModuleIdent.Ident, module);
                        else { Log.Error("Key duplicat - " + module.ModuleIdent); }
                    }
            }

            //get list Modules from the referenced modules file
            if (!string.IsNullOrEmpty(InfoReference))
            {
                // Only the last backslash-separated part is used as a file name, and it is looked
                // up in the folder of Path. For example, InfoReference "Sub\Mods.xml" beside
                // "C:\Esi\Dev.xml" gives "C:\Esi\Mods.xml".
                var arrStr = InfoReference.Split('\\');
                var modulesFileName = arrStr[arrStr.Length - 1];
                var pathFolder = System.IO.Path.GetDirectoryName(Path);
                if (pathFolder != null)
                {
                    var modulePath = System.IO.Path.Combine(pathFolder, modulesFileName);
                    var wrapper = new EtherCATDriveModulesXmlWrapper(modulePath) { ESIModulesFileName = System.IO.Path.GetFileName(modulePath), VendorDeviceId = Vendor.Id};
                    if (wrapper.ModulesFromXml())
                    {
                        // A successful load replaces ModuleList outright and drops the modules
                        // read from this document. A failed load or a vendor mismatch keeps them.
                        ModuleList = wrapper.ListModules;
                    }
                }
            }
            // The result reflects only whether devices were stored; modules do not affect it.
            return ret;
        }

        private void GetImageData(DeviceEtherCAT device, GroupEtherCAT ecatGroup)
        {
            // A device with its own image keeps it and is labelled with its Type. Otherwise the
            // group image wins over the vendor image. With neither, the device stays without an
            // image or icon name.
            if (device.ImageData == null)
            {
                if (ecatGroup != null && ecatGroup.ImageData != null)
                {
                    device.ImageData = ecatGroup.ImageData;
                    device.IconName = ecatGroup.Name;
                    return;
                }
                if (Vendor != null && Vendor.ImageData != null)
                {
                    device.ImageData = Vendor.ImageData;
                    device.IconName = Vendor.Name;
                }
            }
            else
            {
                device.IconName = device.Type;
            }
        }

        public static string ToStringHexX(long value, int size)
        {
            // size is the minimum digit count, so the value is padded with zeros but never cut.
            // For example, 255 with size 4 gives "#x00FF", and 70000 with size 2 gives "#x11170".
            var format = "{0:X" + size + "}";
            return "#x" + string.Format(format, value);
        }

        public static string ToStringHex(long value, int size)
        {
            var format = "{0:X" + size + "}";
            // This uses the same formatting with the 0x prefix, so 255 with size 4 gives "0x00FF".
            return "0x" + string.Format(format, value);
        }
    }

    /// <summary>
    /// Reuses the base document loading but fills ListModules through ModulesFromXml from a file
    /// whose root is EtherCATModule.
    /// </summary>
    class EtherCATDriveModulesXmlWrapper : EtherCATDriveXmlWrapper
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(EtherCATDriveModulesXmlWrapper));

        public string RootStringModules = "EtherCATModule";
        public string ESIModulesFileName { get; set; }
        public uint VendorDeviceId { get; set; }
        public VendorEtherCAT VendorModules { get; set; }
        public Dictionary<uint, Module> ListModules;

        public EtherCATDriveModulesXmlWrapper(string path) :
            base(path)
        {
            ListModules = new Dictionary<uint, Module>();
        }

        protected override XmlElement CreateXmlRoot()
        {
            return CreateElement(RootStringModules);
        }

        public bool ModulesFromXml()
        {
            VendorModules = new VendorEtherCAT();
            var xmlRoot = SelectSingleNode(RootStringModules);
            if (xmlRoot == null)
            {
                return false;
            }
            VendorModules.FromXml(xmlRoot);
            // The file's vendor must equal VendorDeviceId, which the caller sets from the device
            // document; otherwise nothing is read.
            if (VendorModules.Id != VendorDeviceId)
            {
                return false;
            }
            var nodeModules = xmlRoot.SelectSingleNode("Modules");
            // A file without a Modules element still returns true, and the caller then adopts the
            // empty ListModules.
            if (nodeModules != null)
            {
                var nodeList = nodeModules.SelectNodes("Module");
                if (nodeList != null)
                    foreach (XmlNode node in nodeList)
                    {
                        var myModule = new Module();
                        myModule.FromXml(this, node);
                        // As in the base class, the first module with a given Ident wins and
                        // duplicates are logged.
                        if (!ListModules.ContainsKey(myModule.ModuleIdent.Ident))
                            ListModules.Add(myModule.ModuleIdent.Ident, myModule);
                        else { Log.Error("Key duplicat - " + myModule.ModuleIdent); }
                    }
            }
            return true;
        }
    }
}
