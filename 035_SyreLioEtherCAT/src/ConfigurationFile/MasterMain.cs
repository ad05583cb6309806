/*
 * Holds the master section of an EtherCAT configuration with defaults from the constructor, and
 * writes and reads it as XML. ToXml writes flat settings, then an Info child, an optional
 * MailboxStates child, an optional DC child filled by MasterDC, and an InitCmds child filled from
 * InitCmdsList. FromXml reads the same layout from a Master child of the node it is given. Setting
 * CycleTime recomputes EthernetFrameMaxSize. Setting CycleTime or MailboxCycleTime raises
 * MasterMainEvent for subscribers.
 */
#region Imported Types

using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;
using SyreLio.Core.Base.Enums;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.XML;
using SyreLio.EtherCAT.StaticUtility;

#endregion

#pragma warning disable 1591

namespace SyreLio.EtherCAT.ConfigurationFile
{
    public class MasterMain
    {
        #region Public Constructors

        public MasterMain()
        {
            HostName = "localhost";
            PortNumber = 5000;
            MasterName = "Master 1";
            EnableRedundancy = false;
            RedundancyCard = string.Empty;
            InitialMasterState = EtherCATState.PRE_OPERATIONAL;
            // The backing fields are assigned directly, so the setters do not run. No event fires
            // here, and the frame size from GetMaxFrameSize is not replaced by the cycle-time
            // formula.
            _cycleTime = 1000;
            _mailboxCycleTime = 5000;
            AutoRecoveryTimeout = 100;
            ProcessImageDisplayPeriod = 1000;
            StatisticsDisplayPeriod = 1000;
            EthernetFrameMaxSize = Utility.GetMaxFrameSize();
            _eoEIpStartAddress = "127.0.0.1";
            CheckPDIForAllSlaves = true;
            NetworkCard = "eth1";
            WatchdogState = WatchdogStateEnum.Enable;
            DefaultCycleTime = true;

            // startAddress has no setter here. It is only written out as StartAddr inside
            // MailboxStates.
            startAddress = 0x400000;
            MailboxStateCount = 0;
            CreateGateway = true;
            DestinationMAC = "FFFFFFFFFFFF";
            SourceMAC = "000000000000";
            EthernetType = "a488";
            // Keys are positions counted from 1, as assigned in FromXml.
            InitCmdsList = new Dictionary<int, InitCmd>();

            MasterDC = new MasterDC();
            // EthernetFrameMaxSize must already be set above because its value is passed at
            // construction. The CycleTime setter does not update this Cyclic later.
            Cyclic = new Cyclic(EthernetFrameMaxSize);
        }

        #endregion

        #region Public Delegates

        public delegate void ChangeMasterMainEvent(object sender, MasterMainEventArgs args);

        #endregion

        #region Public Events

        /// <summary>
        /// Raised through InvokeMasterMainEvent whenever CycleTime or MailboxCycleTime is set,
        /// including while FromXml is loading.
        /// </summary>
        public event ChangeMasterMainEvent MasterMainEvent;

        #endregion

        #region Constants

        /// <summary>
        /// Always written as DCUserShiftTime. FromXml never reads it back.
        /// </summary>
        private const int DcUserShiftTime = 100000;
        #endregion

        #region Fields

        private int _autoRecoveryTimeout;

        private int _processImageDisplayPeriod;

        private int _statisticsDisplayPeriod;

        private int _cycleTime;
        private int _mailboxCycleTime;

        private string _eoEIpStartAddress;

        private int startAddress;
        #endregion

        #region Properties

        public Dictionary<int, InitCmd> InitCmdsList { get; set; }
        public Cyclic Cyclic { get; set; }

        public MasterDC MasterDC { get; set; }

        public int SeparateIOUpdate { get; set; }

        public string[] NetworkCardList { get; set; }

        public string HostName { get; set; }

        public int PortNumber { get; set; }

        public string GatewayName { get; set; }

        public TypeSetEoeIpStartAddress EoeIpAddressFunc { get; set; }

        public bool CreateGateway { get; set; }

        public int MailboxStateCount { get; set; }
        public WatchdogStateEnum WatchdogState { get; set; }

        public int WatchdogCheckTime { get; set; }
        #endregion

        #region Public Properties

        public string EoEIpStartAddress
        {
            get { return _eoEIpStartAddress; }

            set
            {
                if (GetValidIP(value))
                {
                    _eoEIpStartAddress = value;
                }
            }
        }
        public string MasterName { get; set; }

        public string NetworkCard { get; set; }

        public bool EnableRedundancy { get; set; }

        public string RedundancyCard { get; set; }

        public EtherCATState InitialMasterState { get; set; }

        /// <summary>
        /// The frame size is cycle time × 12.5, capped at 1514 and truncated to int. For example,
        /// 100 gives 1250, 3 gives 37.5 and so 37, and 1000 gives 12500 and so 1514. The event
        /// fires after both values are updated.
        /// </summary>
        public int CycleTime
        {
            get { return _cycleTime; }

            set
            {
                _cycleTime = value;
                var frameSize = _cycleTime * 12.5;
                if(frameSize > 1514)
                {
                    frameSize = 1514;
                }
                EthernetFrameMaxSize = (int)frameSize;
                InvokeMasterMainEvent(new MasterMainEventArgs());
            }
        }

        public int MailboxCycleTime
        {
            get { return _mailboxCycleTime; }

            set
            {
                _mailboxCycleTime = value;
                InvokeMasterMainEvent(new MasterMainEventArgs());
            }
        }

        public int AutoRecoveryTimeout
        {
            get { return _autoRecoveryTimeout; }

            set { _autoRecoveryTimeout = value; }
        }

        public int ProcessImageDisplayPeriod
        {
            get { return _processImageDisplayPeriod; }

            set { _processImageDisplayPeriod = value; }
        }

        public int StatisticsDisplayPeriod
        {
            get { return _statisticsDisplayPeriod; }

            set { _statisticsDisplayPeriod = value; }
        }

        public int EthernetFrameMaxSize { get; set; }

        public bool CheckPDIForAllSlaves { get; set; }

        public string DestinationMAC { get; set; }

        public string SourceMAC { get; set; }

        public string EthernetType { get; set; }

        public bool DefaultCycleTime
        {
            get;
            set;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Appends children to the given node in a fixed order. FromXml expects those children
        /// under a Master element.
        /// </summary>
        public void ToXml(EtherCATConfigXMLWrapper xmlWrapper, XmlNode xmlNode)
        {
            xmlWrapper.AppendNode(xmlNode, "NIC", NetworkCard);
            xmlWrapper.AppendNode(xmlNode, "RNIC", RedundancyCard);
            xmlWrapper.AppendNode(xmlNode, "MaxFrameSize", StringHelper.ToString(EthernetFrameMaxSize));
            xmlWrapper.AppendNode(xmlNode, "SeparateIOUpdate", SeparateIOUpdate);
            xmlWrapper.AppendNode(xmlNode, "CycleTime", CycleTime);
            xmlWrapper.AppendNode(xmlNode, "MBCycleTime", MailboxCycleTime);
            // The state is written as its numeric byte value. FromXml casts the integer back to
            // EtherCATState.
            xmlWrapper.AppendNode(xmlNode, "InitialMasterState", (byte) InitialMasterState);
            xmlWrapper.AppendNode(xmlNode, "AutoRecoveryTimeout", AutoRecoveryTimeout);
            xmlWrapper.AppendNode(xmlNode, "ProcessImageUpdatePeriod", ProcessImageDisplayPeriod);
            xmlWrapper.AppendNode(xmlNode, "StatisticsUpdatePeriod", StatisticsDisplayPeriod);
            xmlWrapper.AppendNode(xmlNode, "DCUserShiftTime", DcUserShiftTime);

            var xmlInfo = xmlWrapper.CreateNode(XmlNodeType.Element, "Info", null);
            xmlWrapper.AppendNode(xmlInfo, "Name", MasterName);
            xmlWrapper.AppendNode(xmlInfo, "Destination", DestinationMAC);
            xmlWrapper.AppendNode(xmlInfo, "Source", SourceMAC);
            xmlWrapper.AppendNode(xmlInfo, "EtherType", EthernetType);
            xmlNode.AppendChild(xmlInfo);

            // MailboxStateCount defaults to 0, so this element is omitted unless a count is set.
            if (MailboxStateCount > 0)
            {
                var xmlWdState = xmlWrapper.CreateNode(XmlNodeType.Element, "MailboxStates", null);
                xmlWrapper.AppendNode(xmlWdState, "StartAddr", startAddress);
                xmlWrapper.AppendNode(xmlWdState, "Count", MailboxStateCount);
                xmlNode.AppendChild(xmlWdState);
            }
            // DC is written only when enabled. FromXml treats a missing DC element as disabled, so
            // the flag round-trips through its presence.
            if(MasterDC.Enable)
            {
                var xmlDc = xmlWrapper.CreateNode(XmlNodeType.Element, "DC", null);
                MasterDC.ToXml(xmlWrapper, xmlDc);
                xmlNode.AppendChild(xmlDc);
            }
            // InitCmds is always written, even when the list is empty. Each InitCmd appends itself
            // to it.
            var initCmds = xmlWrapper.CreateNode(XmlNodeType.Element, "InitCmds", null);
            foreach (var item in InitCmdsList.Values)
            {
                item.ToXml(xmlWrapper, initCmds);
            }
            xmlNode.AppendChild(initCmds);

        }

        /// <summary>
        /// Fills this instance from the Master child of xmlConfig and returns this instance. If
        /// there is no Master child, it returns null and changes nothing.
        /// </summary>
        public MasterMain FromXml(EtherCATConfigXMLWrapper xmlWrapper, XmlNode xmlConfig)
        {
            var xmlMaster = xmlConfig.SelectSingleNode("Master");
            if(xmlMaster == null)
            {
                return null;
            }
            NetworkCard = XmlUtils.GetNodeValue(xmlMaster, "NIC");
            RedundancyCard = XmlUtils.GetNodeValue(xmlMaster, "RNIC");
            EthernetFrameMaxSize = XmlUtils.GetNodeValueInt(xmlMaster, "MaxFrameSize");

            SeparateIOUpdate = XmlUtils.GetNodeValueInt(xmlMaster, "SeparateIOUpdate");
            // Setting CycleTime recomputes EthernetFrameMaxSize. The MaxFrameSize value read above
            // is therefore replaced by the derived one, and swapping these lines would change
            // which value wins.
            CycleTime = XmlUtils.GetNodeValueInt(xmlMaster, "CycleTime");
            MailboxCycleTime = XmlUtils.GetNodeValueInt(xmlMaster, "MBCycleTime");
            InitialMasterState = (EtherCATState)XmlUtils.GetNodeValueInt(xmlMaster, "InitialMasterState");
            AutoRecoveryTimeout = XmlUtils.GetNodeValueInt(xmlMaster, "AutoRecoveryTimeout");
            ProcessImageDisplayPeriod = XmlUtils.GetNodeValueInt(xmlMaster, "ProcessImageUpdatePeriod");
            StatisticsDisplayPeriod = XmlUtils.GetNodeValueInt(xmlMaster, "StatisticsUpdatePeriod");

            // Without Info, the method returns early. Name, MAC addresses, EtherType, DC and init
            // commands then keep their previous values.
            var xmlInfo = xmlMaster.SelectSingleNode("Info");
            if(xmlInfo == null)
            {
                return this;
            }
            MasterName = XmlUtils.GetNodeValue(xmlInfo, "Name");
            DestinationMAC = XmlUtils.GetNodeValue(xmlInfo, "Destination");
            SourceMAC = XmlUtils.GetNodeValue(xmlInfo, "Source");
            EthernetType = XmlUtils.GetNodeValue(xmlInfo, "EtherType");

            var xmlDc = xmlMaster.SelectSingleNode("DC");
            if (xmlDc == null)
            {
                MasterDC.Enable = false;      
            }
            else
            {
                MasterDC.Enable = true;
                MasterDC.FromXml(xmlWrapper, xmlDc);
            }

            XmlNode xmlInitCmds = xmlMaster.SelectSingleNode("InitCmds");
            if (xmlInitCmds != null)
            {
                var xmlInitCmdList = xmlInitCmds.SelectNodes("InitCmd");
                // Keys are rebuilt from 1 in document order, so they follow element order, not any
                // value stored in the commands.
                var i = 1;
                if (xmlInitCmdList != null)
                {
                    // The list is cleared only when InitCmds is present. Without that element,
                    // existing entries remain.
                    InitCmdsList.Clear();
                    foreach (XmlNode xmlInitCmd in xmlInitCmdList)
                    {
                        if (xmlInitCmd == null)
                        {
                            continue;
                        }
                        var initCmd = new InitCmd();
                        initCmd.FromXml(xmlInitCmd); 
                        InitCmdsList.Add(i, initCmd);
                        i++;
                    }
                }
            }
            
            return this;
        }

        /// <summary>
        /// Forwards directly to IsValidIP.
        /// </summary>
        public static bool GetValidIP(string ip)
        {
            if (IsValidIP(ip))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static bool IsValidIP(string addr)
        {
            if (string.IsNullOrEmpty(addr))
            {
                return false;
            }
            //Regular Expression
            var regex =
                new Regex(
                    "^([1-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])(\\.([0-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])){3}$");
            var validSize = (addr != string.Empty) && regex.IsMatch(addr);

            return validSize;
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// With no subscribers, nothing happens. Otherwise handlers run synchronously on the
        /// calling thread before the setter returns.
        /// </summary>
        public void InvokeMasterMainEvent(MasterMainEventArgs args)
        {
            if (MasterMainEvent != null)
            {
                MasterMainEvent(this, args);
            }
        }

        #endregion
        
    }

    /// <summary>
    /// Carries no data. The internal constructor means only this assembly creates instances.
    /// </summary>
    public class MasterMainEventArgs
    {
        #region Constructors and Destructors

        internal MasterMainEventArgs()
        {
        }

        #endregion
    }
}
