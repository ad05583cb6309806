/*
 * Runs as a single background thread that polls the workspace's maestro targets for bus health and
 * serves any active EtherCAT diagnostics tool models. Each ActuallyDoWork call first runs the tool
 * logic for the active tool models: statistics, diagnostics and PDO reads. Then, if bus
 * diagnostics are enabled and a workspace is loaded, it walks the cached maestro collection. For
 * each qualifying target it checks the fatal-error flag and marks network devices that have bus
 * errors, using the EtherCAT slave state or the CAN node list. The cache is rebuilt lazily after
 * workspace events, which are subscribed in BeforeMainLoop and removed in AfterMainLoop. While a
 * tool is active the thread uses FastTimeout and counts ticks, so the bus checks keep roughly the
 * default period.
 */
using System;
using System.Collections.Generic;
using SyreLio.Communication.Base;
using SyreLio.Communication.GMAS;
using SyreLio.Controller.Action;
using SyreLio.Core.Base.Prism;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.Base.Threading;
using SyreLio.Core.Model;
using SyreLio.ErrorProcessing;
using SyreLio.EtherCATDiagnostics.Model;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.ErrorHandling;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using SyreLio.Workspace.Model;
using SyreLio.Workspace.Model.WorkspaceTree;
using Common.Logging;

namespace SyreLio.EtherCATDiagnostics.Action
{
    public partial class BusDiagnosticThread : ThreadBase
    {
        private readonly static ILog log = LogManager.GetLogger(typeof(BusDiagnosticThread));
        /// <summary>
        /// The single instance created by GetInstance. syncRoot guards its creation so that two
        /// callers cannot create and start two threads.
        /// </summary>
        private static BusDiagnosticThread _instance;
        private static object syncRoot = new Object();
        /// <summary>
        /// Set by WorkspaceChanges and by the first access to the cache. MaestroTrgCollection
        /// clears it just before it refills the cache from the workspace.
        /// </summary>
        private bool isWorkspaceChanged = false;
        /// <summary>
        /// Cache of the workspace's maestro targets, filled in place by GetMaestroTargets and read
        /// only through MaestroTrgCollection.
        /// </summary>
        TargetModelsCollection maestroTrgCollection;
        /// <summary>
        /// Tool models registered with AddToolModel. Only those whose Active flag is set are served
        /// by the loop.
        /// </summary>
        private List<EtherCATDiagnosticsToolModel> toolModels;
        private int _fastTimeout;
        private int _defaultTimeout;

        private TargetModelsCollection MaestroTrgCollection
        {
            // The first access creates the collection and forces a fill. Later accesses refill
            // only after a relevant workspace event, so an unchanged workspace costs no lookup per
            // tick. The flag is cleared before the fill, so an event that sets it during the fill
            // causes another refill on the next access.
            get
            {
                if (maestroTrgCollection == null)
                {
                    maestroTrgCollection = new TargetModelsCollection();
                    isWorkspaceChanged = true;
                }

                if (isWorkspaceChanged)
                {
                    log.Debug("BusDiagnostic Thread - getting maestro collection");
                    isWorkspaceChanged = false;
                    MainModel.Instance.Workspace.Targets.GetMaestroTargets(ref maestroTrgCollection);
                }

                return maestroTrgCollection;
            }
        }

        /// <summary>
        /// Private constructor, so instances come only from GetInstance.
        /// </summary>
        private BusDiagnosticThread() { }
        
        public static BusDiagnosticThread Instance
        {
            get { return GetInstance(); }
        }

        /// <summary>
        /// On the first call, creates, names and starts the thread under syncRoot. Every later call
        /// returns the same instance, so even reading Instance starts polling.
        /// </summary>
        public static BusDiagnosticThread GetInstance()
        {
            lock (syncRoot)
            {
                if (_instance == null)
                {
                    _instance = new BusDiagnosticThread();
                    _instance.Name = "Bus Diagnostic Thread";
                    _instance.Start();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Created lazily, so callers never get null. AddToolModel and RemoveToolModel edit this
        /// same list in place.
        /// </summary>
        public List<EtherCATDiagnosticsToolModel> ToolModels
        {
            get
            {
                if (toolModels == null)
                {
                    toolModels = new List<EtherCATDiagnosticsToolModel>();
                }
                return toolModels;
            }
        }

        /// <summary>
        /// Timeout used while any tool model is active. It also divides DefaultTimeout in
        /// TimeoutIteration, so it must be nonzero before a tool becomes active.
        /// </summary>
        public int FastTimeout
        {
            get { return _fastTimeout; }
            set
            {
                _fastTimeout = value;
            }
        }

        /// <summary>
        /// Timeout used while no tool model is active.
        /// </summary>
        public int DefaultTimeout
        {
            get { return _defaultTimeout; }
            set
            {
                _defaultTimeout = value;
            }
        }

        /// <summary>
        /// Number of fast ticks per bus-check round; for example, DefaultTimeout 1000 and
        /// FastTimeout 250 give 4. The integer division rounds down, and the modulo in
        /// ActuallyDoWork needs a result of at least 1, so DefaultTimeout must not be below
        /// FastTimeout.
        /// </summary>
        private int TimeoutIteration
        {
            get { return DefaultTimeout / FastTimeout; }
        }

        /// <summary>
        /// Fast-tick counter, kept in 0..TimeoutIteration-1 by the modulo in ActuallyDoWork. It
        /// keeps its value while the thread runs at DefaultTimeout.
        /// </summary>
        private int CurrentIteration = 0;

        #region GUI
        /// <summary>
        /// add tool model to container list
        /// </summary>
        /// <param name="toolModel">
        /// diagnostic tool model
        /// </param>
        public void AddToolModel(EtherCATDiagnosticsToolModel toolModel)
        {
            // The Contains check stops a model from being listed twice, which would serve it twice
            // per tick.
            if (!ToolModels.Contains(toolModel))
            {
                ToolModels.Add(toolModel);
            }
        }

        /// <summary>
        /// Remove tool model from container list
        /// </summary>
        /// <param name="toolModel">
        /// diagnostic tool model
        /// </param>
        public void RemoveToolModel(EtherCATDiagnosticsToolModel toolModel)
        {
            if (ToolModels.Contains(toolModel))
            {
                ToolModels.Remove(toolModel);
            }
        }
        #endregion

        #region Threading
        /// <summary>
        /// Handler for the add, remove, rename and loaded-changed workspace events. Target events
        /// request a refresh only when the target is a maestro. The OR-assignment keeps a later
        /// non-maestro event from cancelling a refresh that is still pending. Any other argument
        /// type always requests a refresh.
        /// </summary>
        private void WorkspaceChanges(object sender, EventArgs args)
        {
            if (args is TargetModelEventArgs)
            {
                isWorkspaceChanged |= ((args as TargetModelEventArgs).Target.IsMaestro());
            }
            else if (args is TargetModelNameChangedEventArgs)
            {
                isWorkspaceChanged |= ((args as TargetModelNameChangedEventArgs).Target.IsMaestro());
            }
            else
            {
                isWorkspaceChanged = true;
            }
        }

        /// <summary>
        /// Removes the four subscriptions made in BeforeMainLoop, using the same handler, so
        /// WorkspaceChanges is no longer invoked after the loop ends.
        /// </summary>
        protected override void AfterMainLoop()
        {
            MainModel.Instance.Workspace.RemoveTargetEvent -= WorkspaceChanges;
            MainModel.Instance.Workspace.TargetNameChanged -= WorkspaceChanges;
            MainModel.Instance.Workspace.LoadedChanged -= WorkspaceChanges;
            MainModel.Instance.Workspace.AddTargetEvent -= WorkspaceChanges;
        }

        /// <summary>
        /// Subscribes before polling starts, so workspace edits made during the loop mark the
        /// maestro cache stale.
        /// </summary>
        protected override void BeforeMainLoop()
        {
            MainModel.Instance.Workspace.RemoveTargetEvent += WorkspaceChanges;
            MainModel.Instance.Workspace.TargetNameChanged += WorkspaceChanges;
            MainModel.Instance.Workspace.LoadedChanged += WorkspaceChanges;
            MainModel.Instance.Workspace.AddTargetEvent += WorkspaceChanges;
        }

        /// <summary>
        /// One polling tick. Tool models are served on every tick, before and regardless of the
        /// bus-diagnostic setting and the workspace-loaded check. The per-target bus checks follow.
        /// Any exception is logged and the rest of the tick is skipped.
        /// </summary>
        protected override void ActuallyDoWork()
        {
            try
            {
                if (IsEthercatDiagnosticToolActive())
                {
                    // Timeout is written only when it differs. The tick counter below compares its
                    // value against FastTimeout.
                    if (Timeout != FastTimeout)
                    {
                        Timeout = FastTimeout;
                    }
                    foreach (EtherCATDiagnosticsToolModel toolModel in GetActiveToolModel())
                    {
                        EthercatDiagnosticToolLogic(toolModel);
                    }
                }
                else
                {
                    if (Timeout != DefaultTimeout)
                    {
                        Timeout = DefaultTimeout;
                    }
                }

                // Bus checks stop here when they are disabled in settings or no workspace is
                // loaded; the tool logic above has already run.
                if (!EASApplicationContext.Instance.CurrentSettingsModel.GeneralSettings.IsBusDiagnosticEnable) return;

                if (!MainModel.Instance.Workspace.Loaded) return;

                // Makes CurrentIteration advance only once per call, however many targets qualify.
                bool tickCounted = false;
                foreach (TargetModel trg in MaestroTrgCollection)
                {
                    var target = trg as MaestroTargetModel;

                    // A target qualifies when it is connected, is not in the middle of connecting,
                    // and is either in operational mode or has any active tool.
                    if (trg.Connected &&
                        !target.IsEstablishingConnection &&
                        (target.IsOperationalMode || IsEthercatDiagnosticToolActive())){

                        // This target is skipped; the targets after it are still polled.
                        if (target.DisablePollingThreads && !IsEthercatDiagnosticToolActive())
                        {
                            continue;
                        }

                        // At the fast rate, the per-target checks run only every TimeoutIteration
                        // ticks, keeping their period near the default one. A tick is counted once
                        // per cycle, so every target is checked on the same tick.
                        if (Timeout == FastTimeout && !tickCounted)
                        {
                            tickCounted = true;
                            CurrentIteration++;
                            CurrentIteration %= TimeoutIteration;
                            if (CurrentIteration != 0)
                            {
                                // Returns from the whole call, so on a skipped tick no target is
                                // checked. With TimeoutIteration 4, the counter runs 1, 2, 3 (each
                                // returns), then 0 (checks run), so checks happen every fourth
                                // fast tick. The counter advances only on calls where some target
                                // qualifies.
                                return;
                            }
                        }

                        // A target whose connection reports FWInProcess or DlResFileInProcess is
                        // skipped for this tick. A null connection does not stop the checks.
                        var connection = MMCConnection.GetConnection(((IGMASCommunication)trg.Communication).ConnectionHandle);
                        if (connection != null)
                        {
                            if (connection.FWInProcess
                             || connection.DlResFileInProcess)
                            {
                                continue;
                            }
                        }

                        if (!(target.DisablePollingThreads && !IsEthercatDiagnosticToolActive()))
                        {
                            // The fatal-state check runs for every qualifying target, whether
                            // EtherCAT or CAN.
                            CheckMaestroInFatalState(target);

                            // EtherCAT maestros get the slave-state check and update each active
                            // tool's slave count. Other maestros get the CAN node-list check.
                            if (trg.IsEthercatMaestro())
                            {
                                EthercatDiagnostic(trg);

                                foreach (EtherCATDiagnosticsToolModel toolModel in GetActiveToolModel())
                                {
                                    EthercatDiagnosticToolConnectionLogic(toolModel, trg);
                                }
                            }
                            else
                            {
                                CANDiagnostic(target);
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                log.Error(" Exception= ", ex);
            }
        }

        /// <summary>
        /// Reads the link layer state of the EtherCAT maestro's network devices, whose IDs are their
        /// slave positions, and marks each one that is not in OP state as having a bus error. The
        /// states are asked for in requests of at most 76 slave IDs each.
        /// </summary>
        private void EthercatDiagnostic(TargetModel trg)
        {
            var networkDevices = new TargetModelsCollection();
            MainModel.Instance.Workspace.Targets.GetMaestroNetworkTargets(trg.Name, ref networkDevices);
            if (networkDevices.Count == 0)
            {
                return;
            }

            MMCNetwork network = ((IGMASCommunication)trg.Communication).GetMMCNetworkInterface();
            // Device IDs are slave positions, so the whole range 0..max ID is scanned even when
            // IDs are sparse. For example, IDs 3 and 80 give slaveCount 81 and two requests: IDs
            // 0..75, then 76..80 (count 5).
            int slaveCount = GetMaxID(networkDevices) + 1;
            for (int first = 0; first < slaveCount; first += 76)
            {
                int count = Math.Min(76, slaveCount - first);
                ushort[] slaveIDs = new ushort[count];
                for (int i = 0; i < count; i++)
                {
                    slaveIDs[i] = (ushort)(first + i);
                }

                MMCComStatisticsEx statistics = new MMCComStatisticsEx();
                try
                {
                    // A nonzero return or error ID ends the method. Devices in this chunk and in
                    // later chunks keep their previous BusError.
                    if (network.GetNetworkInfoEx(slaveIDs, (byte)count, ref statistics) != 0 || statistics.usErrorID != 0)
                    {
                        log.Error("BusDiagnostic Thread - GetNetworkInfoEx ErrorID=" + statistics.usErrorID + ", target=" + trg.Name);
                        return;
                    }
                }
                catch (MMCException ex)
                {
                    log.Error("BusDiagnostic Thread - GetNetworkInfoEx, target=" + trg.Name, ex);
                    return;
                }

                foreach (TargetModel device in networkDevices)
                {
                    var networkTarget = device as GMASNetworkTargetModel;
                    // Only devices whose ID falls in this chunk are updated. The index into
                    // pucAxesState is relative to the chunk start, so ID 80 in the chunk starting
                    // at 76 reads entry 4.
                    if (networkTarget != null && device.ID >= first && device.ID < first + count)
                    {
                        networkTarget.BusError = statistics.pucAxesState[device.ID - first] != (byte)EcatSlaveState.EcatStateOper;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the node list of the CAN maestro's network and marks each network device whose ID
        /// is missing from it, or whose node is not on the network (state not 0), as having a bus
        /// error.
        /// </summary>
        private void CANDiagnostic(MaestroTargetModel target)
        {
            var networkDevices = new TargetModelsCollection();
            MainModel.Instance.Workspace.Targets.GetMaestroNetworkTargets(target.Name, ref networkDevices);
            if (networkDevices.Count == 0)
            {
                return;
            }

            MmcNetworkInfo networkInfo = new MmcNetworkInfo();
            try
            {
                // A failed read or an exception returns before any device is touched, so every
                // BusError keeps its previous value.
                int error = ((IGMASCommunication)target.Communication).GetMMCNetworkInterface().GetNetworkInfo(ref networkInfo);
                if (error != 0)
                {
                    log.Error("BusDiagnostic Thread - GetNetworkInfo error num = " + error + ", target=" + target.Name);
                    return;
                }
            }
            catch (MMCException ex)
            {
                log.Error("BusDiagnostic Thread - GetNetworkInfo, target=" + target.Name, ex);
                return;
            }

            foreach (TargetModel device in networkDevices)
            {
                var networkTarget = device as GMASNetworkTargetModel;
                if (networkTarget == null)
                {
                    continue;
                }

                // A device is clear only if some node with its ID reports state 0. If several
                // entries share that ID, any one of them in state 0 is enough.
                bool onNetwork = false;
                foreach (MMC_NODE_INFO node in networkInfo.NodesInfo)
                {
                    if (node.ucNodeID == device.ID && node.ucNodeState == 0)
                    {
                        onNetwork = true;
                        break;
                    }
                }
                networkTarget.BusError = !onNetwork;
            }
        }

        /// <summary>
        /// Returns the largest device ID. It returns 0 for an empty collection or when no ID is
        /// above 0; EthercatDiagnostic has already returned on empty input.
        /// </summary>
        private int GetMaxID(SyreLio.Target.Model.TargetModelsCollection networkDevices)
        {
            int maxId = 0;
            foreach (TargetModel trg in networkDevices)
            {
                if (trg.ID > maxId)
                {
                    maxId = trg.ID;
                }
            }
            return maxId;
        }

        /// <summary>
        /// Called once per active tool for each qualifying EtherCAT maestro, so a tool receives
        /// every such target, not only its SelectedTarget.
        /// </summary>
        private void EthercatDiagnosticToolConnectionLogic(EtherCATDiagnosticsToolModel toolModel, TargetModel target)
        {
            toolModel.SetNumberOfSlaves(target);
        }

        /// <summary>
        /// if EtherCAT Diagnostic Tool is active, will run this function to get statistics and PDO Read counter values.
        /// </summary>
        /// <param name="toolModel">
        /// EtherCATDiagnosticsToolModel used for that instance of the Diagnostic tool
        /// </param>
        private void EthercatDiagnosticToolLogic(EtherCATDiagnosticsToolModel toolModel)
        {
            // The guards below run in order. Any one that fails skips this tool for the tick
            // without touching its data or its error state.
            if (toolModel.SelectedTarget == null)
            {
                return;
            }

            if (!toolModel.SelectedTarget.Connected)
            {
                return;
            }
            if (toolModel.ActionType == ThreadActionType.None)
            {
                return;
            }
            var target = (MaestroTargetModel)toolModel.SelectedTarget;
            if (target == null)
            {
                return;
            }
            if (target.GMASEtherCATConfigMode)
            {
                return;
            }
            if (target.DisablePollingThreads || target.IsEstablishingConnection)
            {
                return;
            }
            
            // The same firmware and resource-file busy check as in the bus loop, applied to the
            // tool's own target.
            var connection = MMCConnection.GetConnection(((IGMASCommunication)target.Communication).ConnectionHandle);
            if (connection != null)
            {
                if (connection.FWInProcess
                    || connection.DlResFileInProcess)
                {
                    return;
                }
            }
            // Get communications statistics
            var action = (EtherCATStatisticsAction)ActionsRepository.GetInstance().GetIAction(typeof(EtherCATStatisticsAction));
            action.Execute(toolModel);

            //if communication statistics contain a non-zero error id, show the error panel and exit.
            if (toolModel.StCommstatisticsEx == null)
            {
                // ShowedErrorInBus latches after the first report, so an error that persists shows
                // one message rather than one per tick.
                if (!toolModel.ShowedErrorInBus && !target.GMASEtherCATConfigMode)
                {
                    toolModel.ShowedErrorInBus = true;
                    MessageIsStop(toolModel, 0);
                }
                return;
            }

            if (toolModel.StCommstatisticsEx.usErrorID != 0)
            {
                if (!toolModel.ShowedErrorInBus && !target.GMASEtherCATConfigMode)
                {
                    toolModel.ShowedErrorInBus = true;
                    MessageIsStop(toolModel, toolModel.StCommstatisticsEx.usErrorID);
                }
                return;
            }

            //Get Communication Diagnostics
            var diagnosticsAction = (EtherCATDiagnosticsAction)ActionsRepository.GetInstance().GetIAction(typeof(EtherCATDiagnosticsAction));
            diagnosticsAction.Execute(toolModel);


            if (toolModel.StMmcCommdiagnostics.usErrorID != 0)
            {
                if (!toolModel.ShowedErrorInBus && !target.GMASEtherCATConfigMode)
                {
                    toolModel.ShowedErrorInBus = true;
                    MessageIsStop(toolModel, toolModel.StMmcCommdiagnostics.usErrorID);
                }
                return;
            }
            // Reached only after both reads succeed. Clearing the flag allows the next error to be
            // reported again.
            toolModel.ShowedErrorInBus = false;
            toolModel.GetStatistic();
            toolModel.GetDiagnostic();

            // The PDO bulk read runs only in PDORead mode, after the statistics and diagnostics
            // have been taken.
            if (toolModel.SelectedTarget is MaestroTargetModel && toolModel.ActionType == ThreadActionType.PDORead)
            {
                //get Bulk PDO read data
                var bulkAction = (EtherCATPIBulkReadAction)ActionsRepository.GetInstance().GetIAction(typeof(EtherCATPIBulkReadAction));
                bulkAction.Execute(toolModel.SelectedTarget as MaestroTargetModel);
            }
        }

        //return if the Ethercat Diagnostic Tool is active
        private bool IsEthercatDiagnosticToolActive()
        {

            // Quick exit when no tool model is registered. Otherwise the active list is rebuilt,
            // so each call scans every tool model.
            if (ToolModels.Count == 0) return false;

            return GetActiveToolModel().Count > 0;
        }

        /// <summary>
        /// this function checks all tool models and returns the active ones
        /// </summary>
        /// <returns>
        /// List of active tool models
        /// </returns>
        private List<EtherCATDiagnosticsToolModel> GetActiveToolModel()
        {

            // Returns a new list on each call. Callers iterate this copy, not ToolModels itself.
            List<EtherCATDiagnosticsToolModel> toolModelList = new List<EtherCATDiagnosticsToolModel>();
            foreach (var toolModel in ToolModels)
            {
                if (toolModel.Active)
                {
                    toolModelList.Add(toolModel);
                }
            }
            return toolModelList;
        }


        /// <summary>
        /// Turns the error code into a message, using the target's version, and shows it when a
        /// message could be built. Returns true on both paths.
        /// </summary>
        private bool MessageIsStop(EtherCATDiagnosticsToolModel toolModel, int error)
        {

            DeviceErrorMessage errorMessage;

            if (DeviceErrorProcessor.Instance.CreateErrorFromMaestroPersonality(error, toolModel.SelectedTarget.Version, out errorMessage))
            {
                ErrorProcessing.ErrorDispatchingService.Instance.ShowErrorMessage(errorMessage);
            }
            if (!toolModel.SelectedTarget.Connected)
            {
                return true;
            }

            return true;
        }

        /// <summary>
        /// Polls the controller's fatal-error flag on versions from
        /// GmaslowestVersionSupportFatalError up, and acts only when it differs from
        /// trg.IsFatalError. On entering the fatal state, it also reads the last system error into
        /// LastErrorMessage. On any change, it updates the flag, publishes UpdateToolModelUIEvent
        /// and refreshes the tree tooltip. It returns false when the version is older, the
        /// communication is not GMAS, or the read threw before assignment.
        /// </summary>
        private bool CheckMaestroInFatalState(MaestroTargetModel trg)
        {
            bool isFatalError = false;
            try
            {
                if (trg.GetComparableVersion() >= NotationConventions.GmaslowestVersionSupportFatalError)
                {
                    var communication = trg.Communication as IGMASCommunication;
                    if (communication != null)
                    {
                        uint val;
                        var err = new GMAS_ERROR();
                        communication.ReadGlobalBoolParameter(MMC_BOOLEAN_PARAMETER_LIST_ENUM.MMC_BOOLEAN_PARAMETER_IS_FATAL_ERROR, 0, out val, ref err);

                        // The flag counts as set only when the parameter reads exactly 1.
                        isFatalError = val == 1;

                        if (isFatalError != trg.IsFatalError)
                        {
                            if (isFatalError)
                            {
                                communication.ReadGlobalBoolParameter(MMC_BOOLEAN_PARAMETER_LIST_ENUM.MMC_BOOLEAN_PARAMETER_LAST_SYSTEM_ERROR, 0, out val, ref err);
                                
                                DeviceErrorMessage errorMessage;

                                if (DeviceErrorProcessor.Instance.CreateErrorFromMaestroPersonality((int)val, trg.Version, out errorMessage))
                                {
                                    trg.LastErrorMessage = errorMessage;
                                }
                            }

                            trg.IsFatalError = isFatalError;

                            Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(null);
                            RefreshToolTip(trg);
                        }
                    }
                }

                return isFatalError;
            }
            catch (Exception ex)
            {
                log.Error(ex);
                return isFatalError;
            }
        }

        /// <summary>
        /// Refreshes the tooltip of the target's node in the current toolset's first tree model.
        /// This happens only if that model is a WorkspaceTreeModel and holds a node for the target;
        /// any missing link in the chain ends the call.
        /// </summary>
        private static void RefreshToolTip(MaestroTargetModel trg)
        {
            //update tooltip in tree by uri
            if (MainModel.Instance != null && MainModel.Instance.CurrentActivity != null
                && MainModel.Instance.CurrentActivity.CurrentToolset != null
                && MainModel.Instance.CurrentActivity.CurrentToolset.TreeModels != null)
            {
                var workspaceTreeModel = MainModel.Instance.CurrentActivity.CurrentToolset.TreeModels[0] as Workspace.ViewModel.WorkspaceTreeModel;
                if (workspaceTreeModel != null)
                {
                    var treeNode = workspaceTreeModel.GetTreeNode(trg);
                    if (treeNode != null)
                    {
                        treeNode.RefreshToolTip();
                    }
                }
            }
        }
        #endregion
    }
}
