/*
 * Reads and edits the workspace XML document, whose Workspace root holds one Targets element with
 * a Target element per target. GetTargetsNumber and GetTarget find Target nodes by XPath.
 * GetTarget turns one node into a TargetModel through XmlNode2Target, which picks a model class
 * from the Type attribute, fills parameters from attributes with per-field defaults, and then
 * attaches a CommunicationInfo through CreateCommunication. FindTarget, RemoveTarget and
 * RemoveAllTargets edit the document in place, matching targets only by their Name attribute. Any
 * exception while one target is being built is caught in GetTarget, logged, and returned as null.
 */
using System;
using System.Collections.Generic;
using SyreLio.Core.Base.Strings;
using System.Xml;

using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using Common.Logging;
using SyreLio.Communication.Base;
using SyreLio.Communication.GMAS;
using System.Net;
using SyreLio.Core.XML;
using System.IO.Ports;

namespace SyreLio.Workspace.Model
{
    public class WorkspaceModelXmlWrapper : XmlDocumentWrapper
    {
        private const string XML_Workspace = "Workspace";
        private const string XML_Targets = "Targets";
        /// <summary>
        /// Both target paths are evaluated from the document node, so they only match when the root
        /// element is named Workspace; a document rooted at WorkspaceModel yields no targets
        /// through them.
        /// </summary>
        private const string XML_TargetPath = "Workspace/Targets/Target";
        private const string XML_TargetsPath = "Workspace/Targets";
        /// <summary>
        /// Relative path, evaluated from a single Target node to reach its axis entries.
        /// </summary>
        private const string XML_AxisPath = "Axes/Axis";
        private const string XML_Type = "Type";
        private const string XML_ID = "ID";
        private const string XML_Product = "Product";
        private const string XML_Revision = "Revision";
        private const string XML_Name = "Name";
        private const string XML_Port = "Port";
        private const string XML_NumberAxis = "NumberAxis";
        private const string XML_CAN_ID = "CAN_ID";
        private const string XML_Host = "Host";
        private const string XML_CommunicationType = "CommunicationType";
        private const string XML_NC_AXIS = "NC_AXIS";
        private const string XML_CycleTimeDivider = "CycleTimeDivider";
        private const string XML_CycleTimeModulo = "CycleTimeModulo";
        private const string XML_HbtSupport = "HbtSupport";
        private const string XML_DoutSupport = "DoutSupport";
        private const string XML_Functionality = "Functionality";
        private const string XML_IOModuleType = "IOModuleType";
        private const string XML_DiInputCount = "DiInputCount";
        private const string XML_DiOutputCount = "DiOutputCount";
        private const string XML_AnInputCount = "AnInputCount";
        private const string XML_AnOutputCount = "AnOutputCount";
        private const string XML_DeviceType = "DeviceType";
        private const string XML_IP = "IP";
        private const string XML_IPPort = "IPPort";
        private const string XML_BaudrateCAN = "BaudrateCAN";
        private static readonly ILog log = LogManager.GetLogger(typeof(WorkspaceModelXmlWrapper));


        public WorkspaceModel Workspace { get; set; }

        /// <summary>
        /// True only when the document's root element is named WorkspaceModel; a document built by
        /// MakeDefault has a Workspace root and reports false.
        /// </summary>
        public bool IsNewVersion
        {
            get
            {
                var newNode = this.SelectSingleNode("WorkspaceModel");
                if (newNode != null)
                    return true;
                else
                    return false;
            }
        }

        public WorkspaceModelXmlWrapper()
            : base()
        {

        }

        public WorkspaceModelXmlWrapper(string path)
            : base(path)
        {

        }

        protected override XmlElement CreateXmlRoot()
        {
            return this.CreateElement(WorkspaceModelXmlWrapper.XML_Workspace);
        }

        /// <summary>
        /// Builds the empty document: the header first, so it precedes the root element, then the
        /// Workspace root holding an empty Targets element that later Target nodes are added under.
        /// </summary>
        protected override XmlElement MakeDefault()
        {

            XmlProcessingInstruction nodeHeader = CreateXMLHeader();

            this.AppendChild(nodeHeader);

            XmlElement root = this.CreateXmlRoot();
            this.AppendChild(root);

            XmlElement xmlTargets = this.CreateElement(WorkspaceModelXmlWrapper.XML_Targets);
            root.AppendChild(xmlTargets);

            return root;
        }

        /// <summary>
        /// Counts Target nodes under Workspace/Targets; gives 0 when the XPath query returns null.
        /// </summary>
        public int GetTargetsNumber()
        {
            var nodes = SelectNodes(XML_TargetPath);
            if (nodes != null)
                return nodes.Count;
            else
                return 0;
        }

        /// <summary>
        /// Returns the target at the given zero-based document position, or null when the index is
        /// past the end or when building the model throws. For example, with three Target nodes,
        /// index 3 gives null without any parsing. Failures such as a missing required number or
        /// enum attribute are logged as fatal instead of being thrown.
        /// </summary>
        public TargetModel GetTarget(int index)
        {
            var nodes = SelectNodes(XML_TargetPath);
            if (nodes != null && nodes.Count > index)
            {
                try
                {
                    return XmlNode2Target(nodes.Item(index));
                }
                catch (Exception ex)
                {
                    log.Fatal("Exception in read node from xml file, ex = " + ex);
                }
            }
            return null;
        }

        /// <summary>
        /// Get Table of axes names, and numbers
        /// </summary>
        public Dictionary<string, int> GetAxesList(XmlNode xmlNode)
        {
            // Maps each axis Name to its NumberAxis value. It returns null rather than an empty
            // dictionary when the node has no Axes/Axis children, and callers must check for that.
            Dictionary<string, int> axes = new Dictionary<string, int>();
            var nodes = xmlNode.SelectNodes(XML_AxisPath);
            if (nodes == null || nodes.Count == 0)
                return null;

            foreach (XmlNode node in nodes)
            {
                string name = string.Empty;
                string axis = string.Empty;
                if (node.Attributes != null)
                {
                    // Scans every attribute instead of doing a direct lookup; if an attribute name
                    // repeats, the last one wins.
                    foreach (XmlAttribute atr in node.Attributes)
                    {
                        if (atr.Name == XML_Name)
                            name = atr.InnerText;
                        if (atr.Name == XML_NumberAxis)
                            axis = atr.InnerText;
                    }
                }
                // Axes without a Name are skipped. A repeated name makes Dictionary.Add throw,
                // which fails the whole target when called from XmlNode2Target.
                if (!name.Equals(string.Empty))
                {
                    int iAxis;
                    // The parse result is not checked, so an unparsable NumberAxis stores whatever
                    // value the helper leaves in the out parameter.
                    StringHelper.TryParseInt32(axis, out iAxis);
                    axes.Add(name, iAxis);
                }
            }
            return axes;
        }


        /// <summary>
        /// Returns the first Target node whose Name attribute equals the model's Name (ordinal,
        /// case-sensitive string comparison), or null. Other fields of the model are not compared.
        /// </summary>
        public XmlNode FindTarget(TargetModel value)
        {
            var nodes = this.SelectNodes(XML_TargetPath);
            if (nodes != null)
            {
                foreach (XmlNode node in nodes)
                {
                    if (node.Attributes != null)
                        foreach (XmlAttribute atr in node.Attributes)
                        {
                            if (atr.Name == WorkspaceModelXmlWrapper.XML_Name && atr.InnerText == value.Name)
                                return node;
                        }
                }
            }
            return null;
        }

        /// <summary>
        /// Removes only the first node matched by name; if several Target nodes share that name,
        /// the rest stay. Does nothing when no node matches.
        /// </summary>
        public void RemoveTarget(TargetModel value)
        {
            var node = FindTarget(value);
            if (node != null && node.ParentNode != null)
            {
                node.ParentNode.RemoveChild(node);
            }
        }

        public void RemoveAllTargets()
        {
            var nodes = this.SelectNodes(XML_TargetPath);
            if (nodes != null)
            {
                // Copies the matched nodes into a list first, so that removing them cannot disturb
                // the enumeration of the XPath result.
                var snapshot = new List<XmlNode>();
                foreach (XmlNode node in nodes)
                    snapshot.Add(node);
                foreach (XmlNode node in snapshot)
                {
                    if (node.ParentNode != null)
                    {
                        node.ParentNode.RemoveChild(node);
                    }
                }
            }
        }

        //read node from xml file
        private TargetModel XmlNode2Target(XmlNode xmlNode)
        {
            // Every attribute a target type might need is read up front. Those used only by some
            // types are simply ignored by the others.
            string name = XmlUtils.GetAttributeInnerText(xmlNode, XML_Name);
            string targetType = XmlUtils.GetAttributeInnerText(xmlNode, XML_Type);
            string gmas = XmlUtils.GetAttributeInnerText(xmlNode, "ParentGMAS");
            string comType = XmlUtils.GetAttributeInnerText(xmlNode, XML_CommunicationType);
            string ip = XmlUtils.GetAttributeInnerText(xmlNode, XML_IP);
            string port = XmlUtils.GetAttributeInnerText(xmlNode, XML_Port);
            string baudRate = XmlUtils.GetAttributeInnerText(xmlNode, "BaudRate");
            string ipPort = XmlUtils.GetAttributeInnerText(xmlNode, XML_IPPort);
            string canID = XmlUtils.GetAttributeInnerText(xmlNode, XML_CAN_ID);
            string commHost = XmlUtils.GetAttributeInnerText(xmlNode, XML_Host);
            string maestroStartIPAddress = XmlUtils.GetAttributeInnerText(xmlNode, "StartIPAddress");
            string maestroSubnetMask = XmlUtils.GetAttributeInnerText(xmlNode, "SubnetMask");
            string maestroDefaultGateway = XmlUtils.GetAttributeInnerText(xmlNode, "DefaultGateway");

            // Selects the concrete model from the Type attribute. Any type not handled by the
            // switch leaves ret null, so no communication is created and null is returned.
            TargetType tType = (TargetType)StringHelper.ParseEnum(typeof(TargetType), targetType);

            int retVal;
            TargetModel ret = null;
            switch (tType)
            {
                case Target.Model.TargetType.EASSingleAxis:
                case Target.Model.TargetType.EASMultiAxis:
                    // EAS targets get a single-axis model created with -1 as its second argument.
                    // They set no ParentGMASName and read no parameters.
                    var single = new SingleAxisTargetModel(name, -1);
                    single.TargetType = tType;
                    ret = single;
                    break;

                case Target.Model.TargetType.Maestro_ALM:
                case Target.Model.TargetType.Maestro_CAN:
                case Target.Model.TargetType.Maestro_CAN_ALM:
                case Target.Model.TargetType.Maestro_MB:
                    ret = new MaestroTargetModel(name);
                    ret.TargetType = tType;
                    // ID falls back to 1 when the attribute is not an integer. The Maestro-only
                    // network settings below are copied as raw strings with no validation.
                    ret.ID = StringHelper.TryParseInt32(XmlUtils.GetAttributeInnerText(xmlNode, XML_ID), out retVal) ? retVal : 1;
                    ((MaestroTargetModel)ret).StartIPAddress = maestroStartIPAddress;
                    ((MaestroTargetModel)ret).SubnetMask = maestroSubnetMask;
                    ((MaestroTargetModel)ret).DefaultGateway = maestroDefaultGateway;
                    ret.ConnectWithGateway = ParseBoolean(XmlUtils.GetAttributeInnerText(xmlNode, "ConnectWithGateway"));
                    ret.Parameters.ReceiveFBstatus = ParseBoolean(XmlUtils.GetAttributeInnerText(xmlNode, "ReceiveFBstatus"));
                    // CycleTime is mandatory: uint.Parse throws on an empty or non-numeric value,
                    // which makes GetTarget return null for this target.
                    ret.Parameters.CycleTime = uint.Parse(XmlUtils.GetAttributeInnerText(xmlNode, "CycleTime"));

                    try
                    {
                        // SyncDelayTime is optional; any parse failure is caught and becomes 0.
                        ret.Parameters.SyncDelayTime = uint.Parse(XmlUtils.GetAttributeInnerText(xmlNode, "SyncDelayTime"));
                    }
                    catch
                    {
                        ret.Parameters.SyncDelayTime = 0;
                    }

                    var baudRateCAN = XmlUtils.GetAttributeInnerText(xmlNode, XML_BaudrateCAN);
                    // The CAN baud rate is set only when the attribute is non-empty; otherwise the
                    // model keeps the value it already holds.
                    if (!baudRateCAN.Equals(string.Empty))
                    {
                        ret.Parameters.BaudRateCAN = (BaudRateCAN)StringHelper.ParseEnum(typeof(BaudRateCAN), baudRateCAN);
                    }

                    // Only MB and ALM variants read the two background cycle times. Each one falls
                    // back to 5000 on its own when missing or not a valid uint. For example,
                    // MB_CYCLE_TIME "abc" with BG_CYCLE_TIME "2000" gives 5000 and 2000.
                    if (tType == Target.Model.TargetType.Maestro_MB || tType == Target.Model.TargetType.Maestro_ALM)
                    {
                        uint mbCycleTime;
                        if (!uint.TryParse(XmlUtils.GetAttributeInnerText(xmlNode, "MB_CYCLE_TIME"), out mbCycleTime))
                            mbCycleTime = 5000;

                        ret.Parameters.MBCycleTime = mbCycleTime;

                        uint bgCycleTime;
                        if (!uint.TryParse(XmlUtils.GetAttributeInnerText(xmlNode, "BG_CYCLE_TIME"), out bgCycleTime))
                            bgCycleTime = 5000;

                        ret.Parameters.BGCycleTime = bgCycleTime;
                    }

                    // The CAN flag follows the type alone: true for Maestro_CAN and
                    // Maestro_CAN_ALM, false for Maestro_ALM and Maestro_MB.
                    ret.Parameters.CAN = tType == Target.Model.TargetType.Maestro_CAN_ALM || tType == Target.Model.TargetType.Maestro_CAN;
                    ret.Parameters.ResID = XmlUtils.GetAttributeInnerText(xmlNode, "RES_ID");

                    // A target saved without RES_ID is given a freshly generated one from
                    // WorkspaceModel.
                    if (ret.Parameters.ResID.Equals(string.Empty))
                    {
                        ret.Parameters.ResID = WorkspaceModel.GetResID();
                    }
                    log.Debug(string.Format("XmlNode2Target {0} - {1}", ret.Name, ret.Parameters.ResID));
                    break;
                // GMAS network nodes default ID, Product and Revision to 1. DeviceType,
                // CycleTimeDivider, CycleTimeModulo and NC_AXIS are parsed strictly with
                // Enum.Parse and int.Parse, so a missing or invalid value throws and the target is
                // dropped by GetTarget.
                case Target.Model.TargetType.GMAS_Network:
                    var gmasNetwork = new GMASNetworkTargetModel(name);
                    gmasNetwork.TargetType = tType;
                    gmasNetwork.ParentGMASName = gmas;
                    gmasNetwork.ID = StringHelper.TryParseInt32(XmlUtils.GetAttributeInnerText(xmlNode, XML_ID), out retVal) ? retVal : 1;
                    gmasNetwork.Product = StringHelper.TryParseInt32(XmlUtils.GetAttributeInnerText(xmlNode, XML_Product), out retVal) ? retVal : 1;
                    gmasNetwork.Revision = StringHelper.TryParseInt32(XmlUtils.GetAttributeInnerText(xmlNode, XML_Revision), out retVal) ? retVal : 1;
                    gmasNetwork.DeviceType = (DeviceTypeEnum)(Enum.Parse(typeof(DeviceTypeEnum), XmlUtils.GetAttributeInnerText(xmlNode, XML_DeviceType)));
                    ret = gmasNetwork;
                    ret.Parameters.CycleTimeDivider = (TimeDivider)Enum.Parse(typeof(TimeDivider), XmlUtils.GetAttributeInnerText(xmlNode, XML_CycleTimeDivider));
                    ret.Parameters.CycleTimeModulo = int.Parse(XmlUtils.GetAttributeInnerText(xmlNode, XML_CycleTimeModulo));
                    ret.Parameters.Nnc = (NNC)Enum.Parse(typeof(NNC), XmlUtils.GetAttributeInnerText(xmlNode, XML_NC_AXIS));

                    // Functionality is kept as text. The two support flags use the lenient
                    // ParseBoolean, so an absent or unrecognised value reads as false.
                    ret.Parameters.Functionality = XmlUtils.GetAttributeInnerText(xmlNode, XML_Functionality);
                    ret.Parameters.HbtSupport = ParseBoolean(XmlUtils.GetAttributeInnerText(xmlNode, XML_HbtSupport));
                    ret.Parameters.DoutSupport = ParseBoolean(XmlUtils.GetAttributeInnerText(xmlNode, XML_DoutSupport));
                    break;
                // KOMBI nodes use the same model class and the same strict parameter parsing as
                // GMAS_Network. They differ from it only in the TargetType assigned.
                case Target.Model.TargetType.GMAS_KOMBI:
                    GMASNetworkTargetModel gmasKombi = new GMASNetworkTargetModel(name);
                    gmasKombi.TargetType = tType;
                    gmasKombi.ParentGMASName = gmas;
                    gmasKombi.ID = StringHelper.TryParseInt32(XmlUtils.GetAttributeInnerText(xmlNode, XML_ID), out retVal) ? retVal : 1;
                    gmasKombi.DeviceType = (DeviceTypeEnum)(Enum.Parse(typeof(DeviceTypeEnum), XmlUtils.GetAttributeInnerText(xmlNode, XML_DeviceType)));
                    gmasKombi.Product = StringHelper.TryParseInt32(XmlUtils.GetAttributeInnerText(xmlNode, XML_Product), out retVal) ? retVal : 1;
                    gmasKombi.Revision = StringHelper.TryParseInt32(XmlUtils.GetAttributeInnerText(xmlNode, XML_Revision), out retVal) ? retVal : 1;

                    ret = gmasKombi;
                    ret.Parameters.CycleTimeDivider = (TimeDivider)Enum.Parse(typeof(TimeDivider), XmlUtils.GetAttributeInnerText(xmlNode, XML_CycleTimeDivider));
                    ret.Parameters.CycleTimeModulo = int.Parse(XmlUtils.GetAttributeInnerText(xmlNode, XML_CycleTimeModulo));
                    ret.Parameters.Nnc = (NNC)Enum.Parse(typeof(NNC), XmlUtils.GetAttributeInnerText(xmlNode, XML_NC_AXIS));
                    ret.Parameters.Functionality = XmlUtils.GetAttributeInnerText(xmlNode, XML_Functionality);
                    ret.Parameters.HbtSupport = ParseBoolean(XmlUtils.GetAttributeInnerText(xmlNode, XML_HbtSupport));
                    ret.Parameters.DoutSupport = ParseBoolean(XmlUtils.GetAttributeInnerText(xmlNode, XML_DoutSupport));
                    break;
                // IO nodes use the same model without Product or Revision. In addition, they
                // require the module type and all four channel counts as unsigned integers; any
                // missing one throws.
                case Target.Model.TargetType.GMAS_IO:
                    GMASNetworkTargetModel gmasIO = new GMASNetworkTargetModel(name);
                    gmasIO.TargetType = tType;
                    gmasIO.ParentGMASName = gmas;
                    gmasIO.ID = StringHelper.TryParseInt32(XmlUtils.GetAttributeInnerText(xmlNode, XML_ID), out retVal) ? retVal : 1;
                    gmasIO.DeviceType = (DeviceTypeEnum)(Enum.Parse(typeof(DeviceTypeEnum), XmlUtils.GetAttributeInnerText(xmlNode, XML_DeviceType)));

                    ret = gmasIO;
                    ret.Parameters.CycleTimeDivider = (TimeDivider)Enum.Parse(typeof(TimeDivider), XmlUtils.GetAttributeInnerText(xmlNode, XML_CycleTimeDivider));
                    ret.Parameters.CycleTimeModulo = int.Parse(XmlUtils.GetAttributeInnerText(xmlNode, XML_CycleTimeModulo));
                    ret.Parameters.Nnc = (NNC)Enum.Parse(typeof(NNC), XmlUtils.GetAttributeInnerText(xmlNode, XML_NC_AXIS));
                    ret.Parameters.Functionality = XmlUtils.GetAttributeInnerText(xmlNode, XML_Functionality);
                    ret.Parameters.HbtSupport = ParseBoolean(XmlUtils.GetAttributeInnerText(xmlNode, XML_HbtSupport));
                    ret.Parameters.DoutSupport = ParseBoolean(XmlUtils.GetAttributeInnerText(xmlNode, XML_DoutSupport));
                    ret.Parameters.IOModuleType = uint.Parse(XmlUtils.GetAttributeInnerText(xmlNode, XML_IOModuleType));
                    ret.Parameters.DiInputCount = uint.Parse(XmlUtils.GetAttributeInnerText(xmlNode, XML_DiInputCount));
                    ret.Parameters.DiOutputCount = uint.Parse(XmlUtils.GetAttributeInnerText(xmlNode, XML_DiOutputCount));
                    ret.Parameters.AnInputCount = uint.Parse(XmlUtils.GetAttributeInnerText(xmlNode, XML_AnInputCount));
                    ret.Parameters.AnOutputCount = uint.Parse(XmlUtils.GetAttributeInnerText(xmlNode, XML_AnOutputCount));
                    break;
                // CAN and Serial GMAS children become single-axis models that record only their
                // parent GMAS name, with no parameters read.
                case Target.Model.TargetType.GMAS_CAN:
                    var target = new SingleAxisTargetModel(name, -1);
                    target.TargetType = tType;
                    target.ParentGMASName = gmas;
                    ret = target;
                    break;
                case Target.Model.TargetType.GMAS_Serial:
                    SingleAxisTargetModel singleAxis = new SingleAxisTargetModel(name, -1);
                    singleAxis.TargetType = tType;
                    singleAxis.ParentGMASName = gmas;
                    ret = singleAxis;
                    break;
                case Target.Model.TargetType.GMAS_COE:
                    // CoE groups turn each named axis into a group reference keyed by the axis
                    // name. When the node has no axes, GetAxesList returns null and the group gets
                    // an empty collection.
                    Dictionary<string, int> axes = GetAxesList(xmlNode);

                    var axesCollection = new GMASGroupAxesCollection();
                    if (axes != null)
                    {
                        foreach (var axis in axes)
                        {
                            var grp = new GMASGroupsReferenceTargetModel(axis.Key) { NumberAxis = axis.Value };
                            axesCollection.Add(axis.Key, grp);
                        }
                    }
                    GMASGroupTargetModel coeTarget = new GMASGroupTargetModel(name);
                    coeTarget.TargetType = tType;
                    coeTarget.ParentGMASName = gmas;
                    coeTarget.Axes = axesCollection;
                    coeTarget.ID = StringHelper.TryParseInt32(XmlUtils.GetAttributeInnerText(xmlNode, XML_ID), out retVal) ? retVal : 1;
                    ret = coeTarget;
                    break;
            }

            // Communication is attached only to targets that were actually built, after all
            // type-specific fields are set.
            if (ret != null)
            {
                CreateCommunication(ret, commHost, comType, port, baudRate, ip, ipPort, canID);
            }

            return ret;
        }

        /// <summary>
        /// Setting communication variables for current target
        /// </summary>
        private void CreateCommunication(TargetModel target, string commIPHost, string communicationType,
            string port, string baudRate, string ip, string ipPort, string canID)
        {
            string hostName; IPAddress[] localIPsArray;


            // An empty host is replaced by this machine's first local address after
            // GMASDataLoader.Filter, or by loopback when the filter leaves none. The DNS lookup
            // runs for every communication type, including USB and serial, which never use the
            // host.
            if (commIPHost == string.Empty)
            {
                hostName = Dns.GetHostName();
                localIPsArray = GMASDataLoader.Filter(Dns.GetHostAddresses(hostName));
                commIPHost = localIPsArray.Length > 0 ? localIPsArray[0].ToString() : "127.0.0.1";
            }

            switch (communicationType)
            {
                case "USB Peer":
                    target.CommunicationInfo = CommunicationInfo.CreateUSBCommunicationInfo(port);
                    break;

                case "Serial Peer":
                    // Serial links are always created with no parity; the stored baud rate string
                    // is passed through as is.
                    target.CommunicationInfo = CommunicationInfo.CreateSerialCommunicationInfo(port, baudRate, Parity.None);
                    break;

                case "IP Peer":
                    // IP Peer and IP Gateway pass the IP port. IP Multi uses only the device IP
                    // and the host.
                    target.CommunicationInfo = CommunicationInfo.CreateIPCommunicationInfo(ip, commIPHost, ipPort);
                    break;

                case "IP Multi":
                    target.CommunicationInfo = CommunicationInfo.CreateIPMultiCommunicationInfo(ip, commIPHost);
                    break;

                case "IP Gateway":
                    target.CommunicationInfo = CommunicationInfo.CreateIPGWCommunicationInfo(ip, commIPHost, ipPort);
                    break;
            }
        }

        /// <summary>
        /// Parsing string to boolean
        /// </summary>
        private bool ParseBoolean(string value)
        {
            var ret = false;
            switch (value)
            {
                case "0":
                    return false;
                case "1":
                    return true;
                default:
                    try
                    {
                        ret = bool.Parse(value);
                    }
                    catch
                    {
                        ret = false;
                    }
                    break;
            }
            return ret;
        }
    }
}
