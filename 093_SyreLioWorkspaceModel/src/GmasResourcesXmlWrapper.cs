using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using SyreLio.Core.XML;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.Workspace.Model
{
    /// <summary>
    /// A controller's resource file (MMCResources.gxml): its global parameters, the devices of
    /// its network and its groups (virtual objects) with their axes.
    /// <code>
    /// &lt;MMCResources&gt;
    ///   &lt;GlobalParams&gt;&lt;Param Name="CYCLE_TIME" Value="1000"/&gt;...&lt;/GlobalParams&gt;
    ///   &lt;Devices&gt;&lt;Device Name=".." ID=".." TargetType=".." Type=".." .../&gt;&lt;/Devices&gt;
    ///   &lt;VirtualObjects&gt;&lt;Group Name=".." ID=".."&gt;&lt;Axis Number="0" Name=".."/&gt;&lt;/Group&gt;&lt;/VirtualObjects&gt;
    /// &lt;/MMCResources&gt;
    /// </code>
    /// </summary>
    public class GmasResourcesXmlWrapper : XmlDocumentWrapper
    {
        private const string XML_Root = "MMCResources";
        private const string XML_GlobalParams = "GlobalParams";
        private const string XML_Param = "Param";
        private const string XML_Devices = "Devices";
        private const string XML_Device = "Device";
        private const string XML_VirtualObjects = "VirtualObjects";
        private const string XML_Group = "Group";
        private const string XML_Axis = "Axis";
        private const string XML_Name = "Name";
        private const string XML_Value = "Value";
        private const string XML_Number = "Number";

        /// <summary>
        /// One device or group entry; every value is kept as the text of the file.
        /// </summary>
        public class GmasAttribute
        {
            public string Name { get; set; }
            public string ID { get; set; }
            public TargetType TargetType { get; set; }
            public string Type { get; set; }
            public string SubType { get; set; }
            public string Modulo { get; set; }
            public string Divider { get; set; }
            public string NcAxis { get; set; }
            public string Functionality { get; set; }
            public string HbtSupport { get; set; }
            public string DoutSupport { get; set; }
            public string IOModuleType { get; set; }
            public string DiInputCount { get; set; }
            public string DiOutputCount { get; set; }
            public string AnInputCount { get; set; }
            public string AnOutputCount { get; set; }
            public string IP { get; set; }
        }

        /// <summary>
        /// The axes of one group: axis number to axis name.
        /// </summary>
        public class GmasVirtualMember
        {
            public GmasVirtualMember()
            {
                Axis = new Dictionary<int, string>();
            }

            public Dictionary<int, string> Axis { get; private set; }
        }

        public GmasResourcesXmlWrapper()
            : base()
        {
        }

        protected override XmlElement CreateXmlRoot()
        {
            return CreateElement(XML_Root);
        }

        /// <summary>
        /// The value of a global parameter; empty when the file does not hold it.
        /// </summary>
        public string GetGlobalParams(string name)
        {
            XmlNode node = SelectSingleNode(string.Format("{0}/{1}/{2}[@{3}='{4}']", XML_Root, XML_GlobalParams, XML_Param, XML_Name, name));
            return node == null ? string.Empty : XmlUtils.GetAttributeInnerText(node, XML_Value);
        }

        /// <summary>
        /// The devices of the controller's network, in file order.
        /// </summary>
        public List<GmasAttribute> GetDevices(string maestroId)
        {
            var devices = new List<GmasAttribute>();
            XmlNodeList nodes = SelectNodes(string.Format("{0}/{1}/{2}", XML_Root, XML_Devices, XML_Device));
            if (nodes != null)
            {
                foreach (XmlNode node in nodes)
                {
                    devices.Add(ReadAttribute(node));
                }
            }
            return devices;
        }

        /// <summary>
        /// The groups of the controller, in file order; members gets each group's axes by group
        /// name.
        /// </summary>
        public List<GmasAttribute> GetVirtualObjects(string maestroName, out Dictionary<string, GmasVirtualMember> members)
        {
            var groups = new List<GmasAttribute>();
            members = new Dictionary<string, GmasVirtualMember>();
            XmlNodeList nodes = SelectNodes(string.Format("{0}/{1}/{2}", XML_Root, XML_VirtualObjects, XML_Group));
            if (nodes == null)
            {
                return groups;
            }
            foreach (XmlNode node in nodes)
            {
                GmasAttribute group = ReadAttribute(node);
                groups.Add(group);

                var member = new GmasVirtualMember();
                foreach (XmlNode axis in node.SelectNodes(XML_Axis))
                {
                    int number;
                    if (int.TryParse(XmlUtils.GetAttributeInnerText(axis, XML_Number), NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                    {
                        member.Axis[number] = XmlUtils.GetAttributeInnerText(axis, XML_Name);
                    }
                }
                members[group.Name] = member;
            }
            return groups;
        }

        /// <summary>
        /// Builds the resource file of a controller from it and the targets under it: groups go to
        /// VirtualObjects, group axes into their group, the rest to Devices.
        /// </summary>
        public static GmasResourcesXmlWrapper Create(TargetModel maestro, IEnumerable<TargetModel> children)
        {
            var doc = new GmasResourcesXmlWrapper();
            XmlElement root = doc.MakeDefault();
            XmlElement globals = doc.CreateElement(XML_GlobalParams);
            XmlElement devices = doc.CreateElement(XML_Devices);
            XmlElement groups = doc.CreateElement(XML_VirtualObjects);
            root.AppendChild(globals);
            root.AppendChild(devices);
            root.AppendChild(groups);

            TargetParameters parameters = maestro.Parameters ?? new TargetParameters();
            doc.AppendParam(globals, "NET_TYPE", maestro.IsEthercatMaestro() ? "ETHERCAT" : "CAN");
            doc.AppendParam(globals, "CYCLE_TIME", parameters.CycleTime);
            doc.AppendParam(globals, "SYNC_DELAY_TIME", parameters.SyncDelayTime);
            doc.AppendParam(globals, "MB_CYCLE_TIME", parameters.MBCycleTime);
            doc.AppendParam(globals, "BG_CYCLE_TIME", parameters.BGCycleTime);
            doc.AppendParam(globals, "BAUDRATE", (int)parameters.BaudRateCAN);
            doc.AppendParam(globals, "ENQUIRE_FB_STATUS", parameters.ReceiveFBstatus ? 1 : 0);
            doc.AppendParam(globals, "RES_ID", parameters.ResID ?? string.Empty);

            foreach (TargetModel child in children)
            {
                if (child is GMASGroupsReferenceTargetModel)
                {
                    continue;
                }
                var group = child as GMASGroupTargetModel;
                if (group != null)
                {
                    XmlElement node = doc.CreateElement(XML_Group);
                    doc.WriteAttribute(node, child);
                    if (group.Axes != null)
                    {
                        foreach (GMASGroupsReferenceTargetModel axis in group.Axes.Values)
                        {
                            XmlElement axisNode = doc.CreateElement(XML_Axis);
                            doc.AppendAttributeToXMLNode(axisNode, XML_Number, axis.NumberAxis);
                            doc.AppendAttributeToXMLNode(axisNode, XML_Name, axis.Name);
                            node.AppendChild(axisNode);
                        }
                    }
                    groups.AppendChild(node);
                }
                else
                {
                    XmlElement node = doc.CreateElement(XML_Device);
                    doc.WriteAttribute(node, child);
                    devices.AppendChild(node);
                }
            }
            return doc;
        }

        private void AppendParam(XmlElement globals, string name, object value)
        {
            XmlElement node = CreateElement(XML_Param);
            AppendAttributeToXMLNode(node, XML_Name, name);
            AppendAttributeToXMLNode(node, XML_Value, Convert.ToString(value, CultureInfo.InvariantCulture));
            globals.AppendChild(node);
        }

        private void WriteAttribute(XmlElement node, TargetModel target)
        {
            TargetParameters parameters = target.Parameters ?? new TargetParameters();
            var network = target as GMASNetworkTargetModel;
            string ip = target.CommunicationInfo != null && target.CommunicationInfo.IpInfo != null && target.CommunicationInfo.IpInfo.Address != null
                ? target.CommunicationInfo.IpInfo.Address.ToString()
                : string.Empty;

            AppendAttributeToXMLNode(node, "Name", target.Name ?? string.Empty);
            AppendAttributeToXMLNode(node, "ID", target.ID);
            AppendAttributeToXMLNode(node, "TargetType", target.TargetType.ToString());
            AppendAttributeToXMLNode(node, "Type", target.DeviceType.ToString());
            AppendAttributeToXMLNode(node, "SubType", network != null && network.SubType != null ? network.SubType : string.Empty);
            AppendAttributeToXMLNode(node, "Modulo", parameters.CycleTimeModulo);
            AppendAttributeToXMLNode(node, "Divider", (int)parameters.CycleTimeDivider);
            AppendAttributeToXMLNode(node, "NcAxis", (int)parameters.Nnc);
            AppendAttributeToXMLNode(node, "Functionality", parameters.Functionality ?? string.Empty);
            AppendAttributeToXMLNode(node, "HbtSupport", parameters.HbtSupport ? 1 : 0);
            AppendAttributeToXMLNode(node, "DoutSupport", parameters.DoutSupport ? 1 : 0);
            AppendAttributeToXMLNode(node, "IOModuleType", parameters.IOModuleType);
            AppendAttributeToXMLNode(node, "DiInputCount", parameters.DiInputCount);
            AppendAttributeToXMLNode(node, "DiOutputCount", parameters.DiOutputCount);
            AppendAttributeToXMLNode(node, "AnInputCount", parameters.AnInputCount);
            AppendAttributeToXMLNode(node, "AnOutputCount", parameters.AnOutputCount);
            AppendAttributeToXMLNode(node, "IP", ip);
        }

        private static GmasAttribute ReadAttribute(XmlNode node)
        {
            TargetType targetType;
            Enum.TryParse(XmlUtils.GetAttributeInnerText(node, "TargetType"), out targetType);
            return new GmasAttribute
            {
                Name = XmlUtils.GetAttributeInnerText(node, "Name"),
                ID = XmlUtils.GetAttributeInnerText(node, "ID"),
                TargetType = targetType,
                Type = XmlUtils.GetAttributeInnerText(node, "Type"),
                SubType = XmlUtils.GetAttributeInnerText(node, "SubType"),
                Modulo = XmlUtils.GetAttributeInnerText(node, "Modulo"),
                Divider = XmlUtils.GetAttributeInnerText(node, "Divider"),
                NcAxis = XmlUtils.GetAttributeInnerText(node, "NcAxis"),
                Functionality = XmlUtils.GetAttributeInnerText(node, "Functionality"),
                HbtSupport = XmlUtils.GetAttributeInnerText(node, "HbtSupport"),
                DoutSupport = XmlUtils.GetAttributeInnerText(node, "DoutSupport"),
                IOModuleType = XmlUtils.GetAttributeInnerText(node, "IOModuleType"),
                DiInputCount = XmlUtils.GetAttributeInnerText(node, "DiInputCount"),
                DiOutputCount = XmlUtils.GetAttributeInnerText(node, "DiOutputCount"),
                AnInputCount = XmlUtils.GetAttributeInnerText(node, "AnInputCount"),
                AnOutputCount = XmlUtils.GetAttributeInnerText(node, "AnOutputCount"),
                IP = XmlUtils.GetAttributeInnerText(node, "IP")
            };
        }
    }
}
