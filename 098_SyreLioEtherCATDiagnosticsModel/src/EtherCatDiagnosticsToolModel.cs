/*
 * Holds the EtherCAT diagnostics tool's view of one master and its slaves, and copies controller
 * data into it. InitiateMasterTarget leads to InitializeMaster. That method looks up the target's
 * ConfigXml in TargetsConfigXmlDictionary and fills in the master's host and cycle times from the
 * target. It then calls InitializeSlaves, which places each configured slave into
 * MasterModel.SlavesList. StCommstatisticsEx, StCommstatisticsEx2 and StMmcCommdiagnostics are
 * assigned from outside. GetStatistic copies the statistics into MasterModel and raises its change
 * event. GetDiagnostic walks ConfigurationSlaveNumber slaves and reads state, diagnostic state and
 * identity through the id-routing Get methods, so slaves must be initialized and the structures
 * assigned before it gives results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DraleLix.GMAS.MMCLibDotNET;
using Common.Logging;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using System.IO;
using SyreLio.EtherCAT.ConfigurationFile;
using SyreLio.Tools.Model;
using SyreLio.Core.UI.ContextMenus;
using System.Xml.Serialization;
using SyreLio.Settings.Model;
using SyreLio.Settings.Model.ToolSettings;
using SyreLio.Core.Model;
using SyreLio.Main.Model;


namespace SyreLio.EtherCATDiagnostics.Model
{
    public class EtherCATDiagnosticsToolModel : ToolModel
    {
        /// <summary>
        /// XmlIgnore keeps this field out of XmlSerializer output, so a deserialized model holds
        /// the initializer value DiagnosticAndStatistics.
        /// </summary>
        [XmlIgnore]
        public ThreadActionType ActionType = ThreadActionType.DiagnosticAndStatistics;

        private static readonly ILog Log = LogManager.GetLogger(typeof(EtherCATDiagnosticsToolModel));


        /// <summary>
        /// Created with the model, so MasterModel is non-null until a caller assigns null through
        /// the setter.
        /// </summary>
        private MasterModel _masterModel = new MasterModel();

        private EtherCATConfigToolSettingsModel settingsModel = null;

        /// <summary>
        /// StMmcCommdiagnostics is created here, so GetDiagnostic finds a non-null structure unless
        /// a caller replaces it.
        /// </summary>
        public EtherCATDiagnosticsToolModel()
        {
            StMmcCommdiagnostics = new MmcCommdiagnostics();
            LockSendCommand = new object();
        }

        #region IToolModel Members
        public override ToolSettingsModel SettingsModel
        {
            get
            {
                // Resolved lazily on first read. An existing entry under this tool's ID in the
                // current project settings is reused. Otherwise a new settings model is created
                // with folders reset from the user-file settings, then stored back so later
                // lookups get the same instance. If the stored entry is of another type, the as
                // cast gives null and the lookup repeats on the next read.
                if (settingsModel == null)
                {
                    SettingsModel projectSettings = EASApplicationContext.Instance.CurrentSettingsModel;
                    if (projectSettings.ToolSettings.ContainsKey(this.ID))
                    {
                        settingsModel = projectSettings.ToolSettings[this.ID] as EtherCATConfigToolSettingsModel;
                    }
                    else
                    {
                        settingsModel = new EtherCATConfigToolSettingsModel();
                        settingsModel.ResetFolders(projectSettings.UserFilesSettings);
                        projectSettings.ToolSettings[this.ID] = settingsModel;
                    }
                }
                return settingsModel;
            }
            set
            {
                // A value of another type becomes null here, which makes the next get resolve the
                // settings from the project again.
                settingsModel = value as EtherCATConfigToolSettingsModel;
            }
        }
        public event EventHandler UpdateRibbonPanel;

        /// <summary>
        /// Fire methhod to UpdateRibbonPanel
        /// </summary>
        /// <param name="args">none</param>
        public void InvokeUpdateRibbonPanelEvent(EventArgs args)
        {
            // Copying the delegate to a local means a handler removed on another thread between
            // the check and the call cannot leave a null to invoke.
            EventHandler handler = UpdateRibbonPanel;
            if (handler != null)
            {
                handler(this, args);
            }
        }
        #endregion

        /// <summary>
        /// Gets and sets the target master, which holds all the slaves.
        /// </summary>
        public MasterModel MasterModel
        {
            get { return _masterModel; }
            set
            {
                _masterModel = value;
                OnPropertyChanged("MasterModel");
            }
        }
        public MmcResetNetworkDiagnostic ResetNetworkDiagnostic { get; set; }

        public MmcResetNetworkStatistic ResetNetworkStatistic { get; set; }

        public MMCComStatisticsEx StCommstatisticsEx { get; set; }

        public MMCComStatisticsEx StCommstatisticsEx2 { get; set; }

        /// <summary>
        /// Activates the target.<br />
        /// </summary>
        /// <param name="target">The target.</param>
        /// <returns>bool- if succeed then true, otherwise false</returns>
        public Boolean InitiateMasterTarget(TargetModel target)
        {
            try
            {
                if (target == null)
                {
                    return false;
                }
                Log.Debug("InitiateMasterTarget , target name=  " + target.Name);
                ShowedErrorInBus = false;
                // The as cast yields null for a target that is not a MaestroTargetModel, and
                // InitializeMaster then returns early. InitializeMaster also catches its own
                // exceptions, so true here only means that no exception escaped.
                InitializeMaster(target as MaestroTargetModel);
                InvokeUpdateRibbonPanelEvent(new EventArgs());
                return true;
            }
            catch
            {
                Log.Error("InitiateMasterTarget raise an Exception");
                return false;
            }
        }
        private string SetMaestroResourcetDirectory(string targetName)
        {
            // Example: a workspace path of ws\proj gives parent ws and the result
            // ws\Targets\<targetName>\Resources.
            string workspacePath = MainModel.GetInstance().Workspace.Path; //get current workspace directory
            string workspaceParent = Path.GetDirectoryName(workspacePath);
            // GetDirectoryName returns null for a root path, and the method then returns null
            // instead of a directory.
            if (workspaceParent == null)
            {
                Log.Error("ERROR: Workspace Directory");
                return null;
            }
            string masterResourceDirectory = Path.Combine(workspaceParent, "Targets");
            masterResourceDirectory = Path.Combine(masterResourceDirectory, targetName);
            masterResourceDirectory = Path.Combine(masterResourceDirectory, "Resources");
            return masterResourceDirectory;
        }

        private void InitializeMaster(MaestroTargetModel maestroTarget)
        {
            try
            {
                Log.Debug("InitializeMaster");
                if (maestroTarget == null)
                {
                    return;
                }
                // Targets without an entry in TargetsConfigXmlDictionary are left uninitialized.
                ConfigXml config = GetTargetConfigXml(maestroTarget.Name);
                if (config == null)
                {
                    return;
                }

                // load PI file for reading gallerex PI variables
                if (!maestroTarget.GallerexPILoaded)
                {
                    // The GallerexPILoaded flag limits loading the PI file to once per target
                    // object, and the file is loaded before the master is configured.
                    maestroTarget.LoadGallerexPI(MainModel.Instance.Workspace.Path);
                }
                if (config != null && config.Master != null)
                {
                    if (maestroTarget.CommunicationInfo != null && maestroTarget.CommunicationInfo.IpInfo != null)
                    {
                        // Host name and cycle times are written into the ConfigXml object held in
                        // the dictionary, so the stored configuration keeps the target's values
                        // after this call.
                        config.Master.HostName = maestroTarget.CommunicationInfo.IpInfo.Address.ToString();
                    }
                    if (maestroTarget.Parameters != null)
                    {
                        // The explicit int casts narrow the target's cycle-time values to fit the
                        // configuration fields.
                        config.Master.CycleTime = (int)maestroTarget.Parameters.CycleTime;
                        config.Master.MailboxCycleTime = (int)maestroTarget.Parameters.MBCycleTime;
                    }

                    if (MasterModel != null)
                    {
                        // Diagnostic info is reset and the target assigned before InitializeSlaves
                        // runs, because it reads MasterModel.Target to link each slave to its
                        // network child.
                        MasterModel.InitDiagnosticInfo();
                        MasterModel.Target = maestroTarget;
                        MasterModel.SetMasterStateInfo(config.Master);
                        InitializeSlaves(config.SlaveConfigList);
                    }
                }

            }
            catch
            {
                // Only the method name is logged and nothing is rethrown, so callers cannot tell a
                // failed initialization from a successful one.
                Log.Error("InitializeMaster");
            }
        }

        public ConfigXml GetTargetConfigXml(string targetName)
        {
            ConfigXml config;
            // TryGetValue throws ArgumentNullException for a null name, and InitializeMaster
            // catches that.
            if (TargetsConfigXmlDictionary.TryGetValue(targetName, out config))
            {
                return config;
            }
            return null;
        }
        private Dictionary<string, ConfigXml> _targetsConfigDictionary = new Dictionary<string, ConfigXml>();
        /// <summary>
        /// Gets or sets the configuration files by target name.
        /// </summary>
        /// <value>
        /// The configuration files.
        /// </value>	
        public Dictionary<string, ConfigXml> TargetsConfigXmlDictionary
        {
            get
            {
                return _targetsConfigDictionary;
            }
            set
            {
                // Compares references only; no change notification is raised in either case.
                if (_targetsConfigDictionary != value)
                {
                    _targetsConfigDictionary = value;
                }
            }
        }

        public void InitializeSlaves(List<SlaveConfig> slaveNumberConfig)
        {
            try
            {
                Log.Debug("InitializeSlaves");
                if (slaveNumberConfig == null)
                {
                    return;
                }
                // The slave list is sized from the config count before any slave is placed, and
                // ConfigurationSlaveNumber then bounds the loop in GetDiagnostic.
                uint numOfSlaves = (uint)slaveNumberConfig.Count;
                MasterModel.NumberOfSlaves = numOfSlaves;
                MasterModel.InitSlaves((int)MasterModel.NumberOfSlaves);
                ConfigurationSlaveNumber = (short)slaveNumberConfig.Count;
                MasterModel.NumberOfSlaves = (byte)slaveNumberConfig.Count;

                int autoIncAddr;
                foreach (SlaveConfig slave in slaveNumberConfig)
                {
                    // EtherCAT auto-increment addresses count down from 0, so negating one gives
                    // the slave's position; an address of -2 becomes index 2. Indexes past the
                    // sized list are skipped. A positive address gives a negative index, which
                    // throws and ends the loop through the catch below.
                    autoIncAddr = -slave.SlaveMain.AutoIncAddr;
                    if (MasterModel.SlavesList.Count > autoIncAddr)
                    {
                        MasterModel.SlavesList[autoIncAddr].slaveNum = autoIncAddr;
                        if (MasterModel.Target != null)
                        {
                            // Links the slave to the workspace's network child at the same
                            // position under the master's target name; the as cast leaves null for
                            // a child of another type.
                            MasterModel.SlavesList[autoIncAddr].TargetModel = MainModel.Instance.Workspace.Targets.GetMaestroNetworkChild(MasterModel.Target.Name, autoIncAddr) as GMASNetworkTargetModel;
                        }
                        MasterModel.SlavesList[autoIncAddr].SetSlaveStateList(slave.SlaveMain);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error("InitializeSlaves ", e);
            }
        }

        public bool SetNumberOfSlaves(TargetModel target)
        {
            // Applies the same error-ID checks as GetStatistic and records the slave count without
            // touching MasterModel. A missing second structure is accepted; only a non-zero error
            // ID in either structure rejects.
            if (StCommstatisticsEx == null) { return false; }
            if (StCommstatisticsEx.usErrorID != 0)
            {
                Log.Error("GetStatistic() ErrorID=" + StCommstatisticsEx.usErrorID);
                return false;
            }
            if (StCommstatisticsEx2 != null && StCommstatisticsEx2.usErrorID != 0)
            {
                Log.Error("StCommstatistics() ErrorID=" + StCommstatisticsEx2.usErrorID);
                return false;
            }
            slaveNumberDiagnostic = StCommstatisticsEx.usNumOfSlaves;
            return true;
        }
        /// <summary>
        /// Slave count last reported by StCommstatisticsEx, written by SetNumberOfSlaves and
        /// GetStatistic.
        /// </summary>
        int slaveNumberDiagnostic = 0;

        /// <summary>
        /// Passes the read statistics to the master model.
        /// </summary>
        public bool GetStatistic()
        {
            try
            {
                if (StCommstatisticsEx == null) { return false; }
                if (StCommstatisticsEx.usErrorID != 0)
                {
                    Log.Error("GetStatistic() ErrorID=" + StCommstatisticsEx.usErrorID);
                    return false;
                }
                if (StCommstatisticsEx2 != null && StCommstatisticsEx2.usErrorID != 0)
                {
                    Log.Error("StCommstatistics() ErrorID=" + StCommstatisticsEx2.usErrorID);
                    return false;
                }
                slaveNumberDiagnostic = StCommstatisticsEx.usNumOfSlaves;
                // Master state, slave count and both structures are copied before the change event
                // fires, so handlers read the new values.
                MasterModel.MasterState = StCommstatisticsEx.ucMasterState;
                MasterModel.NumberOfSlaves = (byte)slaveNumberDiagnostic;
                MasterModel.StCommstatisticsEx = StCommstatisticsEx;
                MasterModel.StCommstatisticsEx2 = StCommstatisticsEx2;
                MasterModel.FireMasterDiagnosticStateChangedEvent();
                return true;
            }
            catch (Exception e)
            {
                Log.Error("GetStatistic raise an exception ", e);
                return false;
            }
        }

        private List<ContextMenusListModel> treeContextMenus;
        public virtual List<ContextMenusListModel> TreeContextMenus
        {
            get { return treeContextMenus; }
            set { treeContextMenus = value; }
        }
        /// <summary>
        /// Passes the read diagnostics to the slaves.
        /// </summary>
        public bool GetDiagnostic()
        {
            try
            {
                if (StMmcCommdiagnostics.usErrorID != 0)
                {
                    Log.Error("StMmcCommdiagnostics() ErrorID=" + StMmcCommdiagnostics.usErrorID);
                    return false;
                }
                if (MasterModel == null || MasterModel.SlavesList == null) { return false; }
                // The loop runs up to the ConfigurationSlaveNumber set by InitializeSlaves, and
                // each index is also the id passed to the routing helpers, so ids of 76 and above
                // read from StCommstatisticsEx2. A null structure or an array index out of range
                // throws and ends the pass with false, and slaves already processed keep their new
                // values.
                for (int i = 0; i < ConfigurationSlaveNumber; i++)
                {
                    if (MasterModel.SlavesList.Count > i)
                    {
                        SlaveModel slave = MasterModel.SlavesList[i];
                        if (slave != null)
                        {
                            byte state;
                            Communication.Base.EcatSlaveState stateEnum;
                            // The ushort argument converts to int, so this calls the
                            // three-argument overload that splits ids at 76; only the raw byte is
                            // kept in SlaveState.
                            GetAxisState((ushort)i, out state, out stateEnum);
                            slave.SlaveState = state;
                            if (slave.TargetModel != null)
                            {
                                // Compares the whole byte with the operational value, so any extra
                                // bit set next to the operational bit also counts as a bus error.
                                slave.TargetModel.BusError = (state != (byte)Communication.Base.EcatSlaveState.EcatStateOper);
                                MMCNode node = slave.TargetModel.MmcNode;
                                if (node != null)
                                {
                                    // DiagnosticBuff is passed by ref to receive the node's memory
                                    // starting at MMCNodeInfo.CurrentOffset for
                                    // MMCNodeInfo.TotalSize.
                                    node.EthercatReadMemoryRange((ushort)MMCNodeInfo.CurrentOffset, MMCNodeInfo.TotalSize, ref slave.DiagnosticBuff);
                                }
                            }
                            byte diagState;
                            GetAxisDiagnosticState((ushort)i, out diagState);
                            slave.SlaveDiagnostic = diagState;
                            ulong vendorID, productCode, revisionNum, serialNum;
                            // All four identity values are read, but only the vendor ID is stored
                            // on the slave.
                            GetDrivePropertiesByDriveID((ushort)i, out vendorID, out productCode, out revisionNum, out serialNum);
                            slave.VendorID.SetValue((long)vendorID);
                            // The diagnostics array is indexed by the same position i as the
                            // statistics arrays.
                            slave.MmcEtherCatDiagInfo = StMmcCommdiagnostics.DiagnosticsSlavesArr[i];

                        }
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                Log.Error("GetDiagnostic raise an exception ", e);
                return false;
            }
        }
        /// <summary>
        /// Ids are routed to one of two statistics structures. Ids below 76 index
        /// StCommstatisticsEx directly. Ids from 76 up to CAN_ID_MAX + 1 index StCommstatisticsEx2
        /// at id - 76, so id 80 reads element 4. Larger ids index StCommstatisticsEx2 at id -
        /// CAN_ID_MAX. No bounds are checked, so an id past either array throws rather than
        /// returning false.
        /// </summary>
        public bool GetDrivePropertiesByDriveID(int id, out ulong vendorID, out ulong productCode,
            out ulong revisionNum, out ulong serialNum)
        {
            if (id <= MMCNetwork.CAN_ID_MAX + 1) // id is not from CANMotion, so it is the node (SlaveTargetIDOrCANID_SlaveCount) and not the Can ID
            {
                if (id < 76)
                {
                    vendorID = StCommstatisticsEx.pstSII_Content[id].ulVendorId;
                    productCode = StCommstatisticsEx.pstSII_Content[id].ulProductCode;
                    revisionNum = StCommstatisticsEx.pstSII_Content[id].ulRevisionNo;
                    serialNum = StCommstatisticsEx.pstSII_Content[id].ulSerialNo;
                }
                else // The id in the second network. So, we have to decrease the first network amount of nodes from the id 
                {
                    vendorID = StCommstatisticsEx2.pstSII_Content[id - 76].ulVendorId;
                    productCode = StCommstatisticsEx2.pstSII_Content[id - 76].ulProductCode;
                    revisionNum = StCommstatisticsEx2.pstSII_Content[id - 76].ulRevisionNo;
                    serialNum = StCommstatisticsEx2.pstSII_Content[id - 76].ulSerialNo;
                }
            }
            else
            {
                id -= MMCNetwork.CAN_ID_MAX;
                vendorID = StCommstatisticsEx2.pstSII_Content[id].ulVendorId;
                productCode = StCommstatisticsEx2.pstSII_Content[id].ulProductCode;
                revisionNum = StCommstatisticsEx2.pstSII_Content[id].ulRevisionNo;
                serialNum = StCommstatisticsEx2.pstSII_Content[id].ulSerialNo;

            }
            return true;
        }
        /// <summary>
        /// Uses the same three-way id routing for pucAxesDiagnosticState; the result is true on
        /// every path, and failures surface only as exceptions.
        /// </summary>
        public bool GetAxisDiagnosticState(int id, out byte axisDiagnosticState)
        {
            if (id <= MMCNetwork.CAN_ID_MAX + 1) // id is not from CANMotion, , so it is the node (SlaveTargetIDOrCANID_SlaveCount) and not the Can ID
            {
                if (id < 76)
                {
                    axisDiagnosticState = StCommstatisticsEx.pucAxesDiagnosticState[id];
                }
                else // The id in the second network. So, we have to decrease the first network amount of nodes from the id 
                {
                    axisDiagnosticState = StCommstatisticsEx2.pucAxesDiagnosticState[id - 76];
                }
            }
            else
            {
                id -= MMCNetwork.CAN_ID_MAX;
                axisDiagnosticState = StCommstatisticsEx2.pucAxesDiagnosticState[id];

            }
            return true;
        }
        /// <summary>
        /// Uses the same three-way routing for pucAxesState, then decodes the byte into an
        /// EcatSlaveState.
        /// </summary>
        public bool GetAxisState(int id, out byte axisState, out Communication.Base.EcatSlaveState state)
        {
            state = Communication.Base.EcatSlaveState.EcatStateNotSet;
            if (id <= MMCNetwork.CAN_ID_MAX + 1) // id is not from CANMotion, so it is the node (SlaveTargetIDOrCANID_SlaveCount) and not the Can ID
            {
                if (id < 76)
                {
                    axisState = StCommstatisticsEx.pucAxesState[id];
                }
                else // The id in the second network. So, we have to decrease the first network amount of nodes from the id 
                {
                    axisState = StCommstatisticsEx2.pucAxesState[id - 76];
                }
            }
            else
            {
                id -= MMCNetwork.CAN_ID_MAX;
                axisState = StCommstatisticsEx2.pucAxesState[id];

            }
            // The bits are tested in a fixed priority order and the first set bit wins, so a byte
            // with both INIT and OP bits reports INIT. A byte with none of these bits leaves
            // EcatStateNotSet.
            if ((axisState & (byte)Communication.Base.EcatSlaveState.EcatStateInit) != 0)
            {
                state = Communication.Base.EcatSlaveState.EcatStateInit;
            }
            else if ((axisState & (byte)Communication.Base.EcatSlaveState.EcatStatePreop) != 0)
            {
                state = Communication.Base.EcatSlaveState.EcatStatePreop;
            }
            else if ((axisState & (byte)Communication.Base.EcatSlaveState.EcatStateBoot) != 0)
            {
                state = Communication.Base.EcatSlaveState.EcatStateBoot;
            }
            else if ((axisState & (byte)Communication.Base.EcatSlaveState.EcatStateSafe) != 0)
            {
                state = Communication.Base.EcatSlaveState.EcatStateSafe;
            }
            else if ((axisState & (byte)Communication.Base.EcatSlaveState.EcatStateOper) != 0)
            {
                state = Communication.Base.EcatSlaveState.EcatStateOper;
            }
            else if ((axisState & (byte)Communication.Base.EcatSlaveState.EcatStateErrorFlag) != 0)
            {
                state = Communication.Base.EcatSlaveState.EcatStateErrorFlag;
            }
            return true;
        }
        /// <summary>
        /// Unlike the three-argument overload, all ids up to CAN_ID_MAX + 1 index
        /// StCommstatisticsEx with no switch at 76. Only larger ids go to StCommstatisticsEx2, at
        /// id - CAN_ID_MAX.
        /// </summary>
        public bool GetAxisState(ushort id, out byte axisState)
        {   
            if (id <= MMCNetwork.CAN_ID_MAX + 1) // id is not from CANMotion, so it is the node (SlaveTargetIDOrCANID_SlaveCount) and not the Can ID
            {
                axisState = StCommstatisticsEx.pucAxesState[id];
            }
            else
            {
                int canId = id - MMCNetwork.CAN_ID_MAX;
                axisState = StCommstatisticsEx2.pucAxesState[canId];

            }
            return true;
        }
        public bool ShouldActivateDiagnosticThread { get; set; }

        /// <summary>
        /// Set by InitializeSlaves from the configuration count and used as the loop bound in
        /// GetDiagnostic.
        /// </summary>
        public short ConfigurationSlaveNumber { get; set; }
        /// <summary>
        /// Gets and sets the diagnostic structure.
        /// </summary>
        public MmcCommdiagnostics StMmcCommdiagnostics { get; set; }

        public object LockSendCommand { get; set; }

        public bool ShowedErrorInBus { get; set; }

        public override string HelpKey
        {
            get
            {
                if (IsFloating)
                    return "FloatingEthrecatDiagnosticsToolModel";
                return "EtherCATDiagnosticsToolModel";

            }
        }

        public List<string> NonEditableAliasesList = new List<string>();
        public EventHandler EtherCATDiagnosticsFloatingToolOpened;
        public void OnEtherCATDiagnosticsFloatingToolOpened()
        {
            // Raised with EventArgs.Empty only when a handler is attached.
            if (EtherCATDiagnosticsFloatingToolOpened != null)
                EtherCATDiagnosticsFloatingToolOpened(this, EventArgs.Empty);
        }
    }
}
