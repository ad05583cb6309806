/*
 * Runs one background worker that polls Maestro controllers through the MMC bulk-read API and
 * passes the decoded status to the device error processor. Workspace events mark the cached
 * Maestro list stale, and the next pass reloads it. Each pass walks that list, checks each
 * controller's operation mode and configures its status buffer once, keyed by name in
 * _maestroTargets. It then performs the reads and decodes the words according to the target's
 * bulk-read working mode. Registered motion tools decide which axes and parameters the second
 * buffer reads, and they also switch the thread's timeout. Communication disconnects or failures
 * drop a controller's configured state so it is set up again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Logging;
using SyreLio.Communication.Base;
using SyreLio.Communication.GMAS;
using SyreLio.Controller.Action;
using SyreLio.Core.Base.Collections;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Base.Prism;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.Base.Threading;
using SyreLio.Core.Model;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.ErrorHandling;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using SyreLio.Workspace.Model;

namespace SyreLio.Workspace.Action.ErrorHandling
{
    /// <summary>
    /// Singleton worker built on ThreadBase; all per-target bulk-read state lives in the target
    /// models and in _maestroTargets.
    /// </summary>
    public class MaestroBulkReadingThread : ThreadBase
    {
        #region Constructors (1)

        /// <summary>
        /// Private so that GetInstance is the only way to create the thread, and it creates it at
        /// most once.
        /// </summary>
        private MaestroBulkReadingThread()
        {
            // Both parameter arrays are filled before the thread starts, because
            // NewMaestroInitAndConfig passes them straight to Init.
            InitBulkReadArrayParam();
            InitBulkReadArrayParamStatus();
            // The communication subscription lasts as long as the singleton and is never removed
            // in this class.
            Messenger.Instance.GetEvent<CommunicationEvent>()
                .Subscribe(MaestroCommunicationEventHandler);
        }

        #endregion Constructors

        #region Properties (6)

        /// <summary>
        /// Creates and starts the thread on first access, like GetInstance.
        /// </summary>
        public static MaestroBulkReadingThread Instance
        {
            get { return GetInstance(); }
        }

        /// <summary>
        /// Timeout applied when no motion tool is registered; RemoveToolModel switches back to it
        /// when the last tool leaves.
        /// </summary>
        public int DefaultTimeout
        {
            get { return _defaultTimeout; }
            set { _defaultTimeout = value; }
        }

        /// <summary>
        /// Timeout applied as soon as AddToolModel registers a tool.
        /// </summary>
        public int FastTimeout
        {
            get { return _fastTimeout; }
            set { _fastTimeout = value; }
        }

        /// <summary>
        /// Must be set before a Maestro reaches analysis; otherwise the call throws, the per-target
        /// catch logs it and the target is dropped from _maestroTargets.
        /// </summary>
        public DeviceErrorProcessor ErrorProcessor
        {
            get { return errorProcessor; }
            set { errorProcessor = value; }
        }

        /// <summary>
        /// Optional per-Maestro action that runs after analysis while tools are registered; a null
        /// value skips the refresh.
        /// </summary>
        public IActionBaseExt<MaestroTargetModel> MaestroRefreshAction
        {
            get { return _maestroRefreshAction; }
            set { _maestroRefreshAction = value; }
        }

        /// <summary>
        /// Lazily built list of Maestro targets. It is reloaded from the workspace only when
        /// WorkspaceChanges has raised isWorkspaceChanged, or when the list is first created.
        /// </summary>
        private TargetModelsCollection GmasTrgCollection
        {
            get
            {
                if (maestroTrgCollection == null)
                {
                    maestroTrgCollection = new TargetModelsCollection();
                    // Forces a load on first use, because a new collection starts out empty.
                    isWorkspaceChanged = true;
                }

                if (isWorkspaceChanged)
                {
                    log.Debug("BulkReading Thread - getting maestro collection");
                    // The flag is cleared before the reload, so a workspace event arriving during
                    // GetMaestroTargets marks the list stale again for the next pass.
                    isWorkspaceChanged = false;
                    MainModel.Instance.Workspace.Targets.GetMaestroTargets(ref maestroTrgCollection);
                }
                return maestroTrgCollection;
            }
        }

        #endregion Properties

        #region Methods

        // Public Methods 

        public static MaestroBulkReadingThread GetInstance()
        {
            // Double-checked creation is not used; every call takes the lock, so only one instance
            // is ever constructed and started.
            lock (syncRoot)
            {
                if (_instance == null)
                {
                    MaestroBulkReadingThread bulkReadingThread = new MaestroBulkReadingThread();
                    bulkReadingThread.Name = "Maestro Bulk Reading Thread";
                    _instance = bulkReadingThread;
                    // Start runs only once, inside the lock, for the single instance.
                    _instance.Start();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Combines a couple of uint parameters to a single double parameter. 
        /// </summary>
        /// <param name="hi">High portion of the double value</param>
        /// <param name="lo">Low portion of the double value</param>
        /// <returns>A combined double value</returns>
        public static double CombineDouble(uint hi, uint lo)
        {
            // Joins the two words into one 64-bit pattern and reinterprets its bits as an IEEE 754
            // double. BitConverter uses the machine byte order on both sides. For example,
            // hi=0x3FF00000 and lo=0 give bits 0x3FF0000000000000, which is 1.0.
            return BitConverter.ToDouble(BitConverter.GetBytes((((ulong) (hi)) << 32) | lo), 0);
        }

        /// <summary>
        /// Registering a tool is idempotent. Any registered tool keeps ActuallyDoWork polling even
        /// when the bulk-reading setting is off.
        /// </summary>
        public void AddToolModel(ToolModel model)
        {
            if (MaestroMotionTools.Contains(model))
                return;
            MaestroMotionTools.Add(model);
            Timeout = _fastTimeout;
        }

        /// <summary>
        /// Removing an unknown tool is a no-op. Otherwise the tool is removed, the timeout is
        /// restored once the list is empty, and the tool's Maestro is flagged so
        /// CheckAndReconfigIfNeed rebuilds the motion buffer without the tool's axes.
        /// </summary>
        public void RemoveToolModel(ToolModel model)
        {
            if (!MaestroMotionTools.Contains(model))
                return;
            MaestroMotionTools.Remove(model);
            if (MaestroMotionTools.Count == 0)
                Timeout = _defaultTimeout;

            MaestroTargetModel maestro = model.SelectedTarget as MaestroTargetModel;
            if (maestro != null)
                maestro.IsBulkReadNeedBeConfigured = true;
        }

        // Protected Methods 

        protected override void AfterMainLoop()
        {
            // Mirrors BeforeMainLoop, detaching the same four workspace handlers so the stopped
            // thread no longer marks the list stale.
            MainModel.Instance.Workspace.RemoveTargetEvent -= WorkspaceChanges;
            MainModel.Instance.Workspace.TargetNameChanged -= WorkspaceChanges;
            MainModel.Instance.Workspace.LoadedChanged -= WorkspaceChanges;
            MainModel.Instance.Workspace.AddTargetEvent -= WorkspaceChanges;
        }

        /// <summary>
        /// All four workspace events route to WorkspaceChanges, which only sets the staleness flag
        /// read by GmasTrgCollection.
        /// </summary>
        protected override void BeforeMainLoop()
        {
            MainModel.Instance.Workspace.RemoveTargetEvent += WorkspaceChanges;
            MainModel.Instance.Workspace.TargetNameChanged += WorkspaceChanges;
            MainModel.Instance.Workspace.LoadedChanged += WorkspaceChanges;
            MainModel.Instance.Workspace.AddTargetEvent += WorkspaceChanges;
        }

        /// <summary>
        /// One polling pass over every Maestro. Each target goes through a chain of guards and
        /// reads, and any failing step skips only that target. An exception also removes the target
        /// from _maestroTargets, so the next pass initialises it again.
        /// </summary>
        protected override void ActuallyDoWork()
        {
            // With no tools and the setting disabled, nothing is read. The configured set is
            // cleared so every Maestro is set up again once polling resumes.
            if (MaestroMotionTools.Count == 0 &&
                !EASApplicationContext.Instance.CurrentSettingsModel.GeneralSettings.IsBulkReadingThreadEnable)
            {
                if (_maestroTargets.Count > 0)
                {
                    _maestroTargets.Clear();
                }
                return;
            }
            // Reading waits until the workspace reports Loaded.
            if (!MainModel.Instance.Workspace.Loaded)
                return;

            foreach (var target in GmasTrgCollection)
            {
                MaestroTargetModel gamsmaestro = target as MaestroTargetModel;
                try
                {
                    // Targets are skipped in order: not readable, firmware version below the
                    // bulk-read minimum, or no axes.
                    if (!MaestroTargetHelper.CanPerformReading(gamsmaestro))
                        continue;

                    if (gamsmaestro.GetComparableVersion() < NotationConventions.GmaslowestVersionSupportBulkRead)
                        continue;

                    if (gamsmaestro.AxisRefs == null || gamsmaestro.AxisRefs.Length == 0)
                        continue;

                    // A failed op-mode query counts as a communication fault and disconnects the
                    // target. A successful query that reports a non-operational mode only skips
                    // it.
                    if (!RefreshOpMode(gamsmaestro))
                    {
                        DisconnectAnyTarget(gamsmaestro);
                        log.Error(string.Format("target {0} disconnected due to communication fault", gamsmaestro.Name));
                        continue;
                    }

                    if (!gamsmaestro.IsOperationalMode)
                        continue;

                    // Each communication object exposes two readers: BulkReader for the status
                    // buffer and BulkReaderEX for the motion buffer.
                    MMCBulkRead bulkReadStatus = ((IGMASCommunication)gamsmaestro.Communication).BulkReader;
                    MMCBulkRead bulkReadMotion = ((IGMASCommunication)gamsmaestro.Communication).BulkReaderEX;

                    // First contact with a Maestro, or contact after it was removed, initialises
                    // and configures the status buffer. Success adds it to _maestroTargets, so
                    // later passes skip this step.
                    if (!_maestroTargets.ContainsKey(gamsmaestro.Name) &&
                        !NewMaestroInitAndConfig(gamsmaestro, bulkReadStatus))
                        continue;

                    // A failed status read ends this target's pass before any motion read or
                    // analysis.
                    if (!BulkReadStatusPerform(bulkReadStatus, gamsmaestro))
                        continue;

                    if (gamsmaestro.GMASBulkReadWorkingMode == GmasBulkReadModes.TwoBuffers)
                    {
                        // In TwoBuffers mode the motion buffer is read only while some registered
                        // tool targets this Maestro. Otherwise its BulkReadConfig is cleared.
                        if (IsMotionPollingNeeded(gamsmaestro))
                        {
                            if (!BulkReadMotionPerform(gamsmaestro, bulkReadMotion))
                                continue;
                        }
                        else
                            gamsmaestro.BulkReadConfig = null;
                    }

                    // Decoding and analysis run only after the required reads succeeded.
                    SaveAndAnalyzeData(gamsmaestro, bulkReadStatus, bulkReadMotion);

                    if (MaestroMotionTools.Count > 0 && _maestroRefreshAction != null)
                    {
                        // In TwoBuffers mode, tools are not refreshed until the motion buffer is
                        // configured.
                        if (gamsmaestro.GMASBulkReadWorkingMode == GmasBulkReadModes.TwoBuffers && !gamsmaestro.IsBulkReadConfigured)
                            continue;
                        log.Trace(string.Format("Mestro {0} refresh action started", gamsmaestro.Name));

                        _maestroRefreshAction.Execute(gamsmaestro);
                    }
                }
                catch (Exception e)
                {
                    // The exception is logged once for every failure. The second, per-target
                    // message appears only if the target was registered.
                    log.Error(string.Format("Exception when trying to bulk read {0}", e));
                    if (_maestroTargets.ContainsKey(gamsmaestro.Name))
                    {
                        _maestroTargets.Remove(gamsmaestro.Name);
                        log.Error(string.Format("{0} was disconnected due to Exception= {1}", gamsmaestro.Name, e));
                    }
                }
            }

            // Raised once per pass after all targets, whatever their individual outcomes.
            if (ReadingChangeEvent != null)
            {
                ReadingChangeEvent();
            }
        }

        // Private Methods 

        private void SaveAndAnalyzeData(MaestroTargetModel currentMaestro, MMCBulkRead bulkReadStatus,
            MMCBulkRead bulkReadMotion)
        {
            // Chooses the decoding by working mode. TwoBuffers copies status words into node
            // models and analyses motion results only once the EX buffer is configured.
            // DynamicPreset decodes the fixed nine-word layout. Any other mode hands the raw
            // reader straight to the analyzers.
            if (currentMaestro.GMASBulkReadWorkingMode == GmasBulkReadModes.TwoBuffers)
            {
                SaveBulkReadStatusResults(currentMaestro, bulkReadStatus);

                if (currentMaestro.IsBulkReadConfiguredEx)
                {
                    SaveBulkMotionReadResults(currentMaestro, bulkReadMotion);
                    ErrorProcessor.AnalyzeMaestroAxisErrorCode(currentMaestro, currentMaestro.BulkReadResults);
                    ErrorProcessor.AnalyzeMaestroGroupsErrorCode(currentMaestro, currentMaestro.BulkReadResults);
                    ErrorProcessor.AnalyzeMaestroStatus(currentMaestro);
                }
            }
            else if (currentMaestro.GMASBulkReadWorkingMode == GmasBulkReadModes.DynamicPreset)
            {
                SaveBulkReadResults(currentMaestro, bulkReadStatus);
                ErrorProcessor.AnalyzeMaestroAxisErrorCode(currentMaestro, currentMaestro.BulkReadResults);
                ErrorProcessor.AnalyzeMaestroGroupsErrorCode(currentMaestro, currentMaestro.BulkReadResults);
                ErrorProcessor.AnalyzeMaestroStatus(currentMaestro);
            }
            else
            {
                ErrorProcessor.AnalyzeMaestroAxisErrorCode(currentMaestro, bulkReadStatus);
                ErrorProcessor.AnalyzeMaestroGroupsErrorCode(currentMaestro, bulkReadStatus);
                ErrorProcessor.AnalyzeMaestroStatus(currentMaestro);
            }
        }

        /// <summary>
        /// Decodes the DynamicPreset buffer, where each node uses a fixed stride whose offsets 0 to
        /// 8 follow the order in InitBulkReadArrayParam. For example, if the stride is 9, node 2
        /// starts at word 18 and its torque is word 20.
        /// </summary>
        private static void SaveBulkReadResults(MaestroTargetModel currentMaestro, MMCBulkRead bulkRead)
        {
            uint[] readResult = bulkRead.ReadResult;

            List<NC_BULKREAD_CUSTOM_MOTION_PRESET> resList =
                new List<NC_BULKREAD_CUSTOM_MOTION_PRESET>();
            // The node count comes from the reader, so the result list matches what was actually
            // initialised. That may be fewer than the target's refs after truncation.
            for (int i = 0; i < bulkRead.nodeNum; i++)
            {
                var resNew = new NC_BULKREAD_CUSTOM_MOTION_PRESET
                {
                    aPos = readResult[i * NC_BULKREAD_CUSTOM_MOTION_PRESET.DataSizeWithoutUserUnits + 0],
                    aVel = readResult[i * NC_BULKREAD_CUSTOM_MOTION_PRESET.DataSizeWithoutUserUnits + 1],
                    aTorque = (int)readResult[i * NC_BULKREAD_CUSTOM_MOTION_PRESET.DataSizeWithoutUserUnits + 2],
                    ulAxisStatus = readResult[i * NC_BULKREAD_CUSTOM_MOTION_PRESET.DataSizeWithoutUserUnits + 3],
                    uiInputs = readResult[i * NC_BULKREAD_CUSTOM_MOTION_PRESET.DataSizeWithoutUserUnits + 4],
                    eOpMode = (OPM402)(int)readResult[i * NC_BULKREAD_CUSTOM_MOTION_PRESET.DataSizeWithoutUserUnits + 5],
                    uiStatusRegister = readResult[i * NC_BULKREAD_CUSTOM_MOTION_PRESET.DataSizeWithoutUserUnits + 6],
                    usLastEmcyErrorCode = { ulVar = readResult[i * NC_BULKREAD_CUSTOM_MOTION_PRESET.DataSizeWithoutUserUnits + 7] },
                    ucCommError = { ulVar = readResult[i * NC_BULKREAD_CUSTOM_MOTION_PRESET.DataSizeWithoutUserUnits + 8] }
                };
                resList.Add(resNew);
            }
            // The list is replaced wholesale, so the analyzers never see a mix of old and new
            // nodes.
            currentMaestro.BulkReadResults = resList;
        }
        /// <summary>
        /// Decodes the TwoBuffers motion buffer, whose per-node layout is given by the target's
        /// BulkReadParams.
        /// </summary>
        private static void SaveBulkMotionReadResults(MaestroTargetModel currentMaestro, MMCBulkRead bulkRead)
        {
            uint[] readResult = bulkRead.ReadResult;
            List<NC_BULKREAD_CUSTOM_MOTION_PRESET> resList = new List<NC_BULKREAD_CUSTOM_MOTION_PRESET>();

            // Per-node stride in 32-bit words. It must equal the layout that BulkReadMotionPerform
            // configured from the same parameter list.
            int stride = BulkReadClientHelper.GetParamsSize(currentMaestro.BulkReadParams);
            for (int i = 0; i < currentMaestro.BulkReadConfig.Count; i++)
            {
                var node = currentMaestro.BulkReadConfig[i];
                var resNew = new NC_BULKREAD_CUSTOM_MOTION_PRESET_EX(BulkReadClientHelper.ToNC_BULKREAD_PARAM_LIST(currentMaestro.BulkReadParams));

                // Word offset inside the current node. Each parameter advances it by its
                // ParamSize, so two-word _L values take two slots.
                int paramPosition = 0;
                foreach (var item in currentMaestro.BulkReadParams)
                {
                    // Entries without ParamLow are skipped and do not advance the offset.
                    if (item.ParamLow != null)
                    {
                        #region switch case
                        switch (item.ParamLow)
                        {
                            case NC_PARAM_NAMES_ENUM.mcapGp_ActPos_L:
                            case NC_PARAM_NAMES_ENUM.mcapGp_CommandedPos_L:
                                // An _L value spans two words, and IsBigEndians decides which word
                                // is the high half. For example, with stride 5, node 1 and
                                // ActPos_L first, the words are 5 and 6, and the next parameter
                                // starts at word 7.
                                if (currentMaestro.IsBigEndians())
                                    resNew.aPos =
                                        CombineDouble(readResult[i * stride + paramPosition + 0], readResult[i * stride + paramPosition + 1]);
                                else
                                    resNew.aPos =
                                        CombineDouble(readResult[i * stride + paramPosition + 1], readResult[i * stride + paramPosition + 0]);
                                break;
                            case NC_PARAM_NAMES_ENUM.mcapGp_ActPos:
                            case NC_PARAM_NAMES_ENUM.mcapGp_CommandedPos:
                                resNew.aPos =
                                    readResult[i * stride + paramPosition + 0];
                                break;
                            case NC_PARAM_NAMES_ENUM.mcapGp_ActVel_L:
                                if (currentMaestro.IsBigEndians())
                                    resNew.aVel = CombineDouble(readResult[i * stride + paramPosition + 0],
                                        readResult[i * stride + paramPosition + 1]);
                                else
                                    resNew.aVel = CombineDouble(readResult[i * stride + paramPosition + 1],
                                        readResult[i * stride + paramPosition + 0]);
                                break;

                            case NC_PARAM_NAMES_ENUM.mcapGp_ActVel:
                                resNew.aVel = readResult[i * stride + paramPosition + 0];
                                break;

                            case NC_PARAM_NAMES_ENUM.mcapGp_ActTorque_L:
                                if (currentMaestro.IsBigEndians())
                                    resNew.tTorque = CombineDouble(readResult[i * stride + paramPosition + 0],
                                        readResult[i * stride + paramPosition + 1]);
                                else
                                    resNew.tTorque = CombineDouble(readResult[i * stride + paramPosition + 1],
                                        readResult[i * stride + paramPosition + 0]);
                                break;
                            case NC_PARAM_NAMES_ENUM.mcapGp_ActTorque:
                                resNew.aTorque = (int)readResult[i * stride + paramPosition + 0];
                                break;
                            case NC_PARAM_NAMES_ENUM.mcapGp_uiInputs:
                                resNew.uiInputs = readResult[i * stride + paramPosition + 0];
                                break;
                            case NC_PARAM_NAMES_ENUM.mcapGp_uiOutputs:
                                resNew.uiOutputs = readResult[i * stride + paramPosition + 0];
                                break;

                            case NC_PARAM_NAMES_ENUM.mcapGp_faInputs:
                                resNew.faInputs = readResult[i * stride + paramPosition + 0];
                                break;

                            case NC_PARAM_NAMES_ENUM.mcapGp_uControlWord:
                                resNew.uControlWord = readResult[i * stride + paramPosition + 0];
                                break;
                            case NC_PARAM_NAMES_ENUM.mcapGp_uStatusWord:
                                resNew.uStatusWord = readResult[i * stride + paramPosition + 0];
                                break;

                            case NC_PARAM_NAMES_ENUM.mcapGp_uiStatusRegister:
                                resNew.uiStatusRegister = readResult[i * stride + paramPosition + 0];
                                break;

                            case NC_PARAM_NAMES_ENUM.mcapGp_ulAxisStatus:
                                resNew.ulAxisStatus = readResult[i * stride + paramPosition + 0];
                                break;

                            case NC_PARAM_NAMES_ENUM.mcapGp_eActualOpMode:
                                resNew.eOpMode = (OPM402)(int)readResult[i * stride + paramPosition + 0];
                                break;

                            case NC_PARAM_NAMES_ENUM.mcapGp_LastEmcyErrorCode:
                                resNew.usLastEmcyErrorCode.ulVar = readResult[i * stride + paramPosition + 0];
                                break;

                            case NC_PARAM_NAMES_ENUM.mcapGp_CommError:
                                resNew.ucCommError.ulVar = readResult[i * stride + paramPosition + 0];
                                break;
                        }
                        #endregion
                        // The offset advances even for parameter names the switch does not handle,
                        // so the fields that follow stay aligned.
                        paramPosition += item.ParamSize;

                    }
                }
                resList.Add(resNew);
            }
            currentMaestro.BulkReadResults = resList;
        }
        /// <summary>
        /// Copies status words into the node models. Every node uses exactly three words, matching
        /// the three entries of bulkParmasToReadStatus.
        /// </summary>
        private static void SaveBulkReadStatusResults(MaestroTargetModel currentMaestro, MMCBulkRead bulkRead)
        {
            uint[] readResult = bulkRead.ReadResult;
            List<TargetModel> targetModularList = new List<TargetModel>();
            // The walk order is ds402 axes, then groups, then the other axes, and the buffer
            // layout is taken to follow that order.
            targetModularList.AddRange(currentMaestro.Axes.Where(x => x.DeviceType == DeviceTypeEnum.ds402));
            targetModularList.AddRange(currentMaestro.Groups);
            targetModularList.AddRange(currentMaestro.Axes.Where(x => x.DeviceType != DeviceTypeEnum.ds402));

            // Running word index into readResult. Each branch below advances it by exactly 3.
            int resCnt = 0;
            for (int i = 0; i < targetModularList.Count(); i++)
            {
                TargetModel nodeElement = targetModularList[i];
                if (nodeElement is GMASNetworkTargetModel)
                {
                    var node = nodeElement as GMASNetworkTargetModel;
                    // Drive-IO network nodes take only the axis status and skip the other two
                    // words.
                    if (node.TargetType == TargetType.DriveIOGMASNetwork)
                    {
                        node.AxisStatus = readResult[resCnt++];
                        resCnt += 2;
                    }
                    else
                    {
                        // Words are read in the order of bulkParmasToReadStatus: axis status,
                        // status register, op mode.
                        node.AxisStatus = readResult[resCnt++];
                        node.StatusRegister = readResult[resCnt++];
                        node.MotionMode = (OPM402)(int)readResult[resCnt++];
                    }
                }
                else if (nodeElement is GMASGroupTargetModel)
                {
                    var node = nodeElement as GMASGroupTargetModel;
                    node.CurrentStatus.StatusRegister = readResult[resCnt++];
                    // Groups use only the first word as the status register. For example, with two
                    // ds402 axes before one group, the group reads word 6 and skips 7 and 8.
                    resCnt += 2;
                }
                else
                {
                    // Unknown node types still use three words so later nodes keep their offsets.
                    resCnt += 3;
                }
            }
        }

        /// <summary>
        /// Reads the motion buffer. When CheckAndReconfigIfNeed reports a change, Init and Config
        /// run first on write buffer 3, using the axes and parameters from the target's bulk-read
        /// configuration.
        /// </summary>
        private bool BulkReadMotionPerform(MaestroTargetModel currentMaestro, MMCBulkRead bulkRead)
        {
            if (CheckAndReconfigIfNeed(currentMaestro))
            {
                try
                {
                    ushort[] axisRefs = MaestroTargetHelper.GetAxisRefsFromBulkReadConfig(currentMaestro);

                    // Without axis refs there is nothing to initialise, so the pass for this
                    // target ends.
                    if (axisRefs == null)
                    {
                        log.Trace(string.Format("GetAxisRefsFromBulkReadConfig() return null, target name = {0}",
                                                currentMaestro.Name));

                        return false;
                    }
                    uint paramNumPerAxis;
                    uint[] paramsToRead = MaestroTargetHelper.GetBulkReadParamsArray(currentMaestro, out paramNumPerAxis);

                    if (!bulkRead.Init(paramsToRead, NC_BULKREAD_CONFIG_ENUM.NC_BULK_WRITE_BUFFER_3, axisRefs,
                                      (ushort)axisRefs.Length))
                    {
                        log.Warn(string.Format("bulkRead.Init() return false, target name = {0}",
                                               currentMaestro.Name));

                        return false;
                    }
                    log.Trace(
                        string.Format(
                            "bulkRead.Init() was Performed, target name = {0}, parameters per axis = {1}, axes number = {2}",
                            currentMaestro.Name, paramNumPerAxis, axisRefs.Length));
                }
                catch
                {
                    log.Error(string.Format("bulkRead.Init() return false, target name= {0}",
                                            currentMaestro.Name));
                }
                try
                {
                    if (!bulkRead.Config())
                    {
                        log.Error(string.Format("bulkRead.Config return false, target name= {0}, Exception= {1}",
                                                currentMaestro.Name, bulkRead.GetException()));
                        return false;
                    }
                    // Cleared only after Config succeeds, so a failed configuration is tried again
                    // on the next pass.
                    currentMaestro.IsBulkReadNeedBeConfigured = false;
                }
                catch
                {
                    log.Error(
                        string.Format("bulkRead.Config (Motion status) return false, target name= {0}, Exception= {1}",
                                      currentMaestro.Name, bulkRead.GetException()));
                }
            }

            // Perform runs on every call, whether or not reconfiguration happened.
            if (!bulkRead.Perform())
            {
                // Clearing BulkReadConfig makes the next pass build the motion buffer
                // configuration again.
                currentMaestro.BulkReadConfig = null;
                var ex = bulkRead.GetException();
                log.Error(string.Format("bulkReadEX.Perform return false, target name= {0} MMCException= {1} MMCError= {2}",
                                         currentMaestro.Name, ex, ex.MMCError));
                // Only this one MMC error code leads to a disconnect. Other read errors just skip
                // the target for this pass.
                if ((int)ex.MMCError == MachineCommErrorId)
                {
                    DisconnectAnyTarget(currentMaestro);
                    log.Error(string.Format("target {0} disconnected due to communication fault", currentMaestro.Name));
                }
                return false;
            }

            return true;
        }
        /// <summary>
        /// Performs the status read. On failure it logs the MMC error, disconnects the target on
        /// the communication error code, and returns false so the caller skips the target.
        /// </summary>
        private bool BulkReadStatusPerform(MMCBulkRead bulkReadStatus, MaestroTargetModel currentMaestro)
        {
            if (!bulkReadStatus.Perform())
            {
                var ex = bulkReadStatus.GetException();
                log.Error(string.Format("bulkRead.Perform return false, target name= {0} MMCException= {1} MMCError= {2}",
                                        currentMaestro.Name, ex, ex.MMCError));
                if ((int)ex.MMCError == MachineCommErrorId)
                {
                    DisconnectAnyTarget(currentMaestro);
                    log.Error(string.Format("target {0} disconnected due to communication fault", currentMaestro.Name));
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// First-time setup of the status reader for a Maestro. The refs are capped to what the
        /// buffer can hold, Init runs for the target's working mode, and then Config runs. The
        /// Maestro is registered in _maestroTargets only if every step succeeds.
        /// </summary>
        private bool NewMaestroInitAndConfig(MaestroTargetModel currentMaestro, MMCBulkRead bulkRead)
        {

            ushort[] axisRefs = GetAllRefs(currentMaestro);

            if (currentMaestro.GMASBulkReadWorkingMode == GmasBulkReadModes.TwoBuffers)
            {
                // The node cap is floor(350 / words per node). For example, a per-node size of 3
                // gives 116 nodes, and any refs beyond that are dropped from the end.
                int axesAllowedMax = (int) Math.Floor(350.0/NC_BULKREAD_CUSTOM_Status_PRESET.DataSize);
                if (axisRefs.Count() > axesAllowedMax)
                {
                    log.Warn(string.Format("Maestro status buffer max size is: {0} number of axes is: {1}",
                        axesAllowedMax, axisRefs.Count()));
                    axisRefs = axisRefs.Take(axesAllowedMax).ToArray();
                }

                // TwoBuffers reads only the three status parameters, into write buffer 2. Motion
                // data goes through the separate EX reader.
                if (!bulkRead.Init(bulkParmasToReadStatus, NC_BULKREAD_CONFIG_ENUM.NC_BULK_WRITE_BUFFER_2, axisRefs,
                                   (ushort) axisRefs.Length))
                {
                    log.Warn(String.Format("bulkRead.Init() (Status buffer , buffer 3) return false, target name= {0}",
                                           currentMaestro.Name));
                    return false;
                }
                log.Trace(String.Format("bulkRead.Init() (Status buffer, buffer 3) was Performed, gamsName= {0}",
                                        currentMaestro.Name));
            }
            else if (currentMaestro.GMASBulkReadWorkingMode == GmasBulkReadModes.DynamicPreset)
            {
                // DynamicPreset caps by the nine-word custom layout, and its BulkReadConfig is
                // built from the same truncated refs that Init receives.
                int axesAllowedMax = (int)Math.Floor(350.0 / NC_BULKREAD_CUSTOM_MOTION_PRESET.DataSizeWithoutUserUnits);
                if (axisRefs.Count() > axesAllowedMax)
                {
                    log.Warn(
                        string.Format("No space in Maestro buffer, reading only the {0} first nodes", axesAllowedMax));
                    axisRefs = axisRefs.Take(axesAllowedMax).ToArray();
                }
                currentMaestro.BulkReadConfig = MaestroTargetHelper.CreateBulkReadConfig(currentMaestro, axisRefs);

                // Uses the custom nine-parameter array, whose order SaveBulkReadResults depends
                // on.
                if (!bulkRead.Init(bulkParmasToRead, NC_BULKREAD_CONFIG_ENUM.NC_BULK_WRITE_BUFFER_0, axisRefs,
                                   (ushort) axisRefs.Length))
                {
                    log.Warn(String.Format(
                        "bulkRead.Init() (DynamicBulkread, buffer 1) return false, target name= {0}", currentMaestro.Name));
                    return false;
                }
                log.Trace(String.Format("bulkRead.Init() (DynamicBulkread, buffer 1) was Performed, gamsName= {0}",
                                        currentMaestro.Name));
            }
            else
            {
                // Any other mode uses the library's preset 5 with the same node cap, and the raw
                // reader is analysed directly.
                int axesAllowedMax =  (int)Math.Floor(350.0 / NC_BULKREAD_CUSTOM_MOTION_PRESET.DataSizeWithoutUserUnits);
                if (axisRefs.Count() > axesAllowedMax)
                {
                    log.Warn(
                        string.Format("No space in Maestro buffer, reading only the {0} first nodes", axesAllowedMax));
                    axisRefs = axisRefs.Take(axesAllowedMax).ToArray();
                }
                currentMaestro.BulkReadConfig = MaestroTargetHelper.CreateBulkReadConfig(currentMaestro, axisRefs);

                if (
                    !bulkRead.Init(NC_BULKREAD_PRESET_ENUM.NC_BULKREAD_PRESET_5, NC_BULKREAD_CONFIG_ENUM.NC_BULK_WRITE_BUFFER_0, axisRefs,
                                   (ushort) axisRefs.Length))
                {
                    log.Warn(String.Format("bulkRead.Init() (using PRESET_5, buffer 1) return false, target name= {0}",
                                           currentMaestro.Name));
                    return false;
                }
                log.Trace(String.Format("bulkRead.Init() (using PRESET_5, buffer 1) was Performed, gamsName= {0}",
                                        currentMaestro.Name));
            }
            // Config failure returns before registration, so the same target goes through full
            // initialisation again on the next pass.
            if (!bulkRead.Config())
            {
                log.Warn(string.Format("bulkRead.Config return false, target name= {0}, Exception= {1}",
                                       currentMaestro.Name, bulkRead.GetException()));
                return false;
            }
            // In TwoBuffers this flag stays set so the motion buffer is configured later by
            // CheckAndReconfigIfNeed. Other modes are fully configured here.
            if (currentMaestro.GMASBulkReadWorkingMode != GmasBulkReadModes.TwoBuffers)
                currentMaestro.IsBulkReadNeedBeConfigured = false;
            log.Trace(String.Format("bulkRead.Config was Performed, gamsName= {0}", currentMaestro.Name));
            // Add would throw on a duplicate name; the caller only calls this after a ContainsKey
            // check.
            _maestroTargets.Add(currentMaestro.Name, currentMaestro);
            return true;
        }

        /// <summary>
        /// Disconnects through the shared repository action. It does nothing when the action is not
        /// registered or has another type.
        /// </summary>
        private void DisconnectAnyTarget(MaestroTargetModel maestro)
        {
            var action = ActionsRepository.Instance.GetIAction(typeof(DisconnectAnyTargetAction)) as
                IActionBaseExt<TargetModel>;

            if (action != null)
                action.Execute(maestro);
        }

        /// <summary>
        /// Marks the Maestro list stale. Target events count only when they concern a Maestro, and
        /// other argument types, such as LoadedChanged, always count.
        /// </summary>
        private void WorkspaceChanges(object sender, EventArgs args)
        {
            bool isMaestroChanged;
            if (args is TargetModelEventArgs)
                isMaestroChanged = (args as TargetModelEventArgs).Target.IsMaestro();
            else if (args is TargetModelNameChangedEventArgs)
                isMaestroChanged = (args as TargetModelNameChangedEventArgs).Target.IsMaestro();
            else
                isMaestroChanged = true;

            // The flag is only ever raised here, never cleared. Only GmasTrgCollection clears it,
            // so a later non-Maestro event cannot undo an earlier Maestro change.
            if (!isWorkspaceChanged)
                isWorkspaceChanged = isMaestroChanged;
        }

        /// <summary>
        /// Reacts to connection changes of Maestro targets and ignores every other target type.
        /// </summary>
        private void MaestroCommunicationEventHandler(CommunicationEventData data)
        {
            if (data.TargetModel == null)
                return;

            MaestroTargetModel targetModel = (data.TargetModel as MaestroTargetModel);
            if (targetModel == null)
                return;
            switch (data.CommunicationEventType)
            {
                case CommunicationEventType.Connect:
                    // The working mode is chosen on connect, before the first pass initialises the
                    // buffers for it.
                    targetModel.SetBulkReadWorkingMode();
                    break;
                case CommunicationEventType.Disconnect:
                case CommunicationEventType.Failure:
                    // Dropping the entry makes the next pass run NewMaestroInitAndConfig again
                    // after reconnection.
                    if (_maestroTargets.ContainsKey(targetModel.Name))
                    {
                        _maestroTargets.Remove(targetModel.Name);
                        log.Trace(string.Format("{0} was disconnected from MaestroBulkReadingThread due to CommunicationEvent={1}", targetModel.Name, data.CommunicationEventType));
                    }
                    break;
            }
        }

        /// <summary>
        /// Queries the controller's operation mode. A value of 0 means operational, and any other
        /// value means not operational. The property is written only when its value changes.
        /// </summary>
        private bool RefreshOpMode(MaestroTargetModel maestro)
        {
            var comm = maestro.Communication as IGMASCommunication;
            var err = new GMAS_ERROR();
            int opm;
            var opRes = comm.GetGMASOperationMode(out opm, ref err);
            if (opRes == COMMAND_RESULT.COMMAND_OK)
            {
                if (opm == 0)
                {
                    if (!maestro.IsOperationalMode)
                        maestro.IsOperationalMode = true;
                }
                else
                {
                    if (maestro.IsOperationalMode)
                        maestro.IsOperationalMode = false;
                }
                // True means the query worked, whatever mode it reported; false means a
                // communication failure, and the caller then disconnects.
                return true;
            }
            log.Error(string.Format("comm.GetGMASOperationMode() failed COMMAND_RESULT={0}", opRes));
            return false;
        }

        /// <summary>
        /// Builds the ref list in the order axes, groups, then general devices. General devices are
        /// included only in TwoBuffers mode. For example, 3 axes, 1 group and 2 devices give 6 refs
        /// in TwoBuffers, with the group at index 3, but only 4 refs in other modes.
        /// </summary>
        private ushort[] GetAllRefs(MaestroTargetModel currentMaestro)
        {
            int axes = (currentMaestro.AxisRefs != null) ? currentMaestro.AxisRefs.Length : 0;
            int groups = (currentMaestro.GroupsRefs != null) ? currentMaestro.GroupsRefs.Length : 0;
            // General devices are only read in TwoBuffers mode.
            int generalDeviceNum = (currentMaestro.GeneralDeviceRefs != null &&
                                    currentMaestro.GMASBulkReadWorkingMode ==
                                    GmasBulkReadModes.TwoBuffers)
                                       ? currentMaestro.GeneralDeviceRefs.Length : 0;
            int length = axes + groups + generalDeviceNum;

            ushort[] result = new ushort[length];
            if (currentMaestro.AxisRefs != null && axes > 0)
            {
                currentMaestro.AxisRefs.CopyTo(result, 0);
            }
            if (currentMaestro.GroupsRefs != null && groups > 0)
            {
                currentMaestro.GroupsRefs.CopyTo(result, axes);
            }
            if (currentMaestro.GeneralDeviceRefs != null && generalDeviceNum > 0)
            {
                currentMaestro.GeneralDeviceRefs.CopyTo(result, axes + groups);
            }
            return result;
        }

        /// <summary>
        /// Fills the first nine of the 32 slots and leaves the rest zero. SaveBulkReadResults reads
        /// offsets 0 to 8 in exactly this order, so the two must change together.
        /// </summary>
        private void InitBulkReadArrayParam()
        {
            Array.Clear(bulkParmasToRead, 0, bulkParmasToRead.Length);
            /*1*/bulkParmasToRead[0] = Convert.ToUInt32(NC_PARAM_NAMES_ENUM.mcapGp_ActPos);
            /*2*/bulkParmasToRead[1] = Convert.ToUInt32(NC_PARAM_NAMES_ENUM.mcapGp_ActVel);
            /*3*/bulkParmasToRead[2] = Convert.ToUInt32(NC_PARAM_NAMES_ENUM.mcapGp_ActTorque);
            /*4*/bulkParmasToRead[3] = Convert.ToUInt32(NC_PARAM_NAMES_ENUM.mcapGp_ulAxisStatus);
            /*5*/bulkParmasToRead[4] = Convert.ToUInt32(NC_PARAM_NAMES_ENUM.mcapGp_uiInputs); // input
            /*6*/bulkParmasToRead[5] = Convert.ToUInt32(NC_PARAM_NAMES_ENUM.mcapGp_eActualOpMode);
            /*7*/bulkParmasToRead[6] = Convert.ToUInt32(NC_PARAM_NAMES_ENUM.mcapGp_uiStatusRegister);
            /*8*/bulkParmasToRead[7] = Convert.ToUInt32(NC_PARAM_NAMES_ENUM.mcapGp_LastEmcyErrorCode);
            /*9*/bulkParmasToRead[8] = Convert.ToUInt32(NC_PARAM_NAMES_ENUM.mcapGp_CommError);
        }

        /// <summary>
        /// Three status parameters, in the order SaveBulkReadStatusResults reads them for each
        /// node.
        /// </summary>
        private void InitBulkReadArrayParamStatus()
        {
            Array.Clear(bulkParmasToReadStatus, 0, bulkParmasToReadStatus.Length);
            //1
            bulkParmasToReadStatus[0] = Convert.ToUInt32(NC_PARAM_NAMES_ENUM.mcapGp_ulAxisStatus);
            bulkParmasToReadStatus[1] = Convert.ToUInt32(NC_PARAM_NAMES_ENUM.mcapGp_uiStatusRegister);
            bulkParmasToReadStatus[2] = Convert.ToUInt32(NC_PARAM_NAMES_ENUM.mcapGp_eActualOpMode);
        }

        /// <summary>
        /// Returns true when the motion buffer must be initialised and configured again. It then
        /// has already stored a new BulkReadConfig and BulkReadParams on the target. When the
        /// helper finds no change, the flag is cleared and the result is false.
        /// </summary>
        private bool CheckAndReconfigIfNeed(MaestroTargetModel maestro)
        {
            if (!maestro.IsBulkReadNeedBeConfigured) return false;

            HashSet<ushort> axes = GetAxesFromTools(maestro);
            List<BulkReadParam> paramList = GetParamsFromTools(maestro);

            if (MaestroTargetHelper.IsBulkReadNeedBeConfigured(maestro, axes, paramList))
            {
                // Axis cap is floor(350 / words per node for the combined tool parameters). For
                // example, a parameter size of 50 allows 7 axes.
                int paramsPerAxisMax = (int)Math.Floor(350.0 / BulkReadClientHelper.GetParamsSize(paramList));
                ushort[] allRefs = GetAllRefs(maestro);
                log.Trace(
                    string.Format("Reconfig Motion buffer for Maestro {0} - {1}",
                                  maestro.Name, string.Join(",", allRefs)));

                // When tools want more axes than fit, only the first ones in set order are kept,
                // and no padding takes place.
                if (axes.Count() > paramsPerAxisMax)
                {
                    log.Fatal(string.Format("Trying to config reading {0} axes from Maestro {1}, but Maestro buffer size allows reading only {2}",
                             axes.Count(), maestro.Name, paramsPerAxisMax));

                    maestro.BulkReadConfig = MaestroTargetHelper.CreateBulkReadConfig(maestro, axes.Take(paramsPerAxisMax).ToArray());
                    maestro.BulkReadParams = paramList;
                    maestro.FreeAxesNumForBulkRead = MaestroTargetHelper.GetFreeAxesNumForBulkRead(maestro);

                    return true;
                }

                // Otherwise free slots are padded with the controller's other refs up to the cap.
                // For example, with cap 7, tool axes {4,1} and refs 1 to 10, the refs 2, 3, 5, 6
                // and 7 are added.
                foreach (var item in allRefs)
                {
                    if (axes.Count( ) == paramsPerAxisMax)
                        break;
                    if (!axes.Contains(item))
                        axes.Add(item);
                }

                // Sorting gives the buffer an ascending axis order.
                maestro.BulkReadConfig = MaestroTargetHelper.CreateBulkReadConfig(
                    maestro, axes.OrderBy(x => x).ToArray());
                maestro.BulkReadParams = paramList;
                maestro.FreeAxesNumForBulkRead = MaestroTargetHelper.GetFreeAxesNumForBulkRead(maestro);
                return true;
            }

            // Clearing the flag stops further checks until RemoveToolModel or
            // NewMaestroInitAndConfig in TwoBuffers mode leaves it set.
            maestro.IsBulkReadNeedBeConfigured = false;
            return false;
        }

        /// <summary>
        /// Collects the distinct axis references requested by registered tools on this Maestro,
        /// matched by target name. Tools that are not IBulkReadDesigner, or that have no
        /// configuration, add nothing.
        /// </summary>
        private HashSet<ushort> GetAxesFromTools(MaestroTargetModel maestro)
        {
            HashSet<ushort> axes = new HashSet<ushort>();
            foreach (var item in MaestroMotionTools)
            {
                if (item.SelectedTarget == null || item.SelectedTarget.Name != maestro.Name) continue;
                IBulkReadDesigner bulkDesigner = item as IBulkReadDesigner;
                if (bulkDesigner == null || bulkDesigner.BulkReadConfig == null) continue;

                foreach (var node in bulkDesigner.BulkReadConfig)
                {
                    IGmasNodeModel axis = node as IGmasNodeModel;
                    if (axis == null) continue;
                    if (!axes.Contains(axis.AxisReference))
                        axes.Add(axis.AxisReference);
                }
            }
            return axes;
        }

        /// <summary>
        /// Merges the parameters requested by this Maestro's tools through
        /// BulkReadClientHelper.AddParam. Collection stops as soon as the list holds 32 entries.
        /// </summary>
        private List<BulkReadParam> GetParamsFromTools(MaestroTargetModel maestro)
        {
            List<BulkReadParam> paramList = new List<BulkReadParam>();
            foreach (var item in MaestroMotionTools)
            {

                if (item.SelectedTarget == null || item.SelectedTarget.Name != maestro.Name) continue;
                IBulkReadDesigner bulkDesigner = item as IBulkReadDesigner;
                if (bulkDesigner == null || bulkDesigner.BulkReadParams == null) continue;

                foreach (var param in bulkDesigner.BulkReadParams)
                {
                    if (paramList.Count == 32)
                        return paramList;
                    BulkReadClientHelper.AddParam(paramList, param);
                }
            }
            return paramList;
        }

        /// <summary>
        /// Checks whether any motion tool reads from the given Maestro
        /// </summary>
        /// <param name="maestro"></param>
        /// <returns>true if motion polling is needed</returns>
        private bool IsMotionPollingNeeded(MaestroTargetModel maestro)
        {
            // Matches tools by target name, the same test that GetAxesFromTools and
            // GetParamsFromTools use.
            return MaestroMotionTools.Any(v => v.SelectedTarget != null && (v.SelectedTarget.Name == maestro.Name));
        }
        #endregion Methods

        #region Fields

        /// <summary>
        /// Raised once at the end of each ActuallyDoWork pass that gets past the early returns.
        /// </summary>
        public delegate void ReadingChangeEventHandler();

        // Events 

        public event ReadingChangeEventHandler ReadingChangeEvent;

        // Fields 

        private const int MachineCommErrorId = -55;

        /// <summary>
        /// Singleton instance, created under syncRoot by GetInstance.
        /// </summary>
        private static MaestroBulkReadingThread _instance;
        private static object syncRoot = new object();
        private int _defaultTimeout;
        private int _fastTimeout;
        /// <summary>
        /// Maestros whose status buffer is configured, keyed by name. Entries are removed on
        /// exceptions, disconnects and failures, and the whole set is cleared when polling is
        /// disabled.
        /// </summary>
        private Dictionary<string, MaestroTargetModel> _maestroTargets = new Dictionary<string, MaestroTargetModel>();
        private IActionBaseExt<MaestroTargetModel> _maestroRefreshAction;
        /// <summary>
        /// Both arrays hold 32 slots. The custom array uses nine and the status array uses three;
        /// the rest stay zero.
        /// </summary>
        private uint[] bulkParmasToRead = new uint[32];
        private uint[] bulkParmasToReadStatus = new uint[32];
        private DeviceErrorProcessor errorProcessor;
        /// <summary>
        /// Set by workspace event handlers and cleared by the worker when it reloads the Maestro
        /// list.
        /// </summary>
        private bool isWorkspaceChanged = false;
        private TargetModelsCollection maestroTrgCollection;
        /// <summary>
        /// Registered tools. A non-empty list keeps polling active, selects the fast timeout, and
        /// supplies the motion buffer's axes and parameters.
        /// </summary>
        private List<ToolModel> MaestroMotionTools = new List<ToolModel>();

        private static readonly ILog log = LogManager.GetLogger(typeof(MaestroBulkReadingThread));

        #endregion
    }
}
