/*
 * Builds and starts a profiler simulation from the rows of the selected path table, and keeps the
 * command's enabled state in step with the editor. The tool model, its path model and its runtime
 * model raise events, and each one re-evaluates whether a run may start. A run validates the rows,
 * reads limit values from a device personality, groups rows into levels and per-target blocks,
 * builds one simulator configuration per distinct target, and hands the filled runtime model to
 * the runtime worker. SimulationRuntimeModel is the shared state that this command fills and the
 * worker consumes.
 */
using System;
using System.Collections.Generic;
using SyreLio.PathEditor.Model;
using Common.Logging;
using SyreLio.Tools.Model;
using SyreLio.Core.UI.WPF;
using System.Windows;
using SyreLio.Main.Model;
using SyreLio.GmasScriptManager.Command;
using SyreLio.GmasScriptManager.Model.Commands;
using SyreLio.GmasScriptManager.Model;
using DraleLix.GMAS.MMCLibDotNET;
using DraleLix.GMAS.MMCLibDotNET;
using System.Linq;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Core.Base.Elements;
using SyreLio.Target.Model;
using SyreLio.Core.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.ErrorProcessing;
using SyreLio.View.Model.TableEditor;
using DraleLix.GMAS.MMCLibDotNET.Personality;
using DraleLix.Common.EASComponents.Personality;
using SyreLio.Communication.GMAS;

namespace SyreLio.PathEditor.ViewModel.Commands
{
    /// <summary>
    /// Command behind the path simulation run action; it is enabled only while a tool model with a
    /// runtime model that is not running and a selected tab is attached.
    /// </summary>
    class SimulationRunCommand : CommandImpl, ICommandWithToolModel
    {
        /// <summary>
        /// Cached result of UpdateCanExecute, returned as is by CanExecute.
        /// </summary>
        private bool _canExecute;
        protected PathEditorToolViewModel toolModel;
        /// <summary>
        /// Personality read by ReadMaxParams on each run; the three limits below come from it and
        /// are copied into every simulator configuration built during that run.
        /// </summary>
        private MaestroPersonality _maestroPersonality;
        /// <summary>
        /// These limits keep their previous values, or zero before any run, when no personality is
        /// found.
        /// </summary>
        private double _maxAC;
        private double _maxVel;
        private double _maxDC;

        /// <summary>
        /// Raises the can-execute notification only when the value actually flips, so repeated
        /// updates with the same result do not refresh the UI.
        /// </summary>
        protected bool CanExecuteProp
        {
            get { return _canExecute; }
            set
            {
                if (_canExecute != value)
                {
                    _canExecute = value;
                    RaiseCanExecute();
                }
            }
        }

        public override bool CanExecute(object parameter)
        {
            return _canExecute;
        }

        /// <summary>
        /// The guard repeats the enabled check at call time, so an invoke that arrives after the
        /// state changed is ignored.
        /// </summary>
        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                // The stored tool model is passed rather than the command parameter, so the run
                // always uses the attached view model.
                ActualExecute(toolModel);
            }
        }

        private void UpdateCanExecute()
        {
            // All five conditions must hold; a missing simulation view model, a missing runtime
            // model, a run in progress or no selected tab each disables the command.
            if (toolModel != null
                && toolModel.PathSimulationViewModel != null
                && toolModel.PathSimulationViewModel.RuntimeModel != null
                && toolModel.PathSimulationViewModel.RuntimeModel.IsRunning == IsRunningState.NotRunning
                && toolModel.SelectedMaestroTab != null
                )
            {
                CanExecuteProp = true;
            }
            else
            {
                CanExecuteProp = false;
            }
        }

        public IToolModel ToolModel
        {
            get
            {
                return toolModel;
            }
            set
            {
                // Swapping tool models moves every subscription from the old instance to the new
                // one, so events from a detached view model no longer change this command's state.
                if (toolModel != value)
                {
                    if (toolModel != null)
                    {
                        if (toolModel.PathSimulationViewModel != null)
                            toolModel.PathSimulationViewModel.RuntimeModel.OnIsRunningChangedEvent -= RuntimeModel_OnIsRunningChangedEvent;

                        toolModel.ModelChanged -= toolModel_ModelChanged;
                        UnsubscribeModel(toolModel.Model);
                    }
                    
                    // A value of any other type leaves toolModel null, which disables the command.
                    toolModel = value as PathEditorToolViewModel;

                    if (toolModel != null)
                    {
                        if (toolModel.PathSimulationViewModel != null)
                            toolModel.PathSimulationViewModel.RuntimeModel.OnIsRunningChangedEvent += RuntimeModel_OnIsRunningChangedEvent;


                        toolModel.ModelChanged += toolModel_ModelChanged;
                        SubscribeModel(toolModel.Model);
                    }
                    // Re-evaluated even when the new value is null, so clearing the tool model
                    // disables the command.
                    UpdateCanExecute();
                }
            }
        }

        void toolModel_ModelChanged(object sender, SyreLio.Core.Base.EventsArgs.ValueChangedEventArgs<SyreLio.PathEditor.Model.MaestroPathEditorModel> e)
        {
            // The old model comes from the event arguments because toolModel.Model already holds
            // the new one at this point.
            UnsubscribeModel(e.OldValue);
            SubscribeModel(toolModel.Model);
            UpdateCanExecute();
        }

        void SubscribeModel(MaestroPathEditorModel model)
        {
            if (model != null)
                model.SelectedTableChanged += Model_SelectedTableChanged;
        }

        void UnsubscribeModel(MaestroPathEditorModel model)
        {
            if (model != null)
                model.SelectedTableChanged -= Model_SelectedTableChanged;
        }

        void Model_SelectedTableChanged(object sender, System.EventArgs e)
        {
            UpdateCanExecute();
        }

        void RuntimeModel_OnIsRunningChangedEvent(object sender, System.EventArgs e)
        {
            UpdateCanExecute();
        }

        /// <summary>
        /// Starts the simulation of the rows of the selected table
        /// </summary>
        /// <param name="parameter">An PathEditorToolViewModel from which the play command is executed</param>
        void ActualExecute(object parameter)
        {
            // The parameter is cast without a check; Execute always passes toolModel, which is
            // already a PathEditorToolViewModel.
            var mainViewModel = parameter as PathEditorToolViewModel;

            PathSimulationViewModel simulationVm = mainViewModel.PathSimulationViewModel;

            // Returns before IsRunning is touched, so a missing table leaves the state unchanged.
            if (simulationVm?.TableModel == null)
                return;

            try
            {
                // The runtime model is marked running before validation; every early return below
                // puts it back to NotRunning so the command can be enabled again.
                simulationVm.RuntimeModel.IsRunning = IsRunningState.IsRunning;
                // Sums AllPointsCount over every table of every target and subtracts the selected
                // tab's count. Example: tables totalling 8,000,000 points with a selected tab of
                // 1,000,000 give 7,000,000, which passes the check below.
                var mtabs = mainViewModel.ModelForTargets.Select(y => y.Value.TablesList.Sum(x => x.AllPointsCount)).Sum() - mainViewModel.SelectedMaestroTab.AllPointsCount;

                simulationVm.RuntimeModel.AllTablesPointsCnt = mtabs;
                // The run stops here when the count reaches 7,500,000 or more. In that case
                // IsRunning is set back to No before the error is shown, so the command can be
                // executed again.
                if (simulationVm.RuntimeModel.AllTablesPointsCnt >= 7500 * 1000)
                {
                    simulationVm.RuntimeModel.IsRunning = IsRunningState.NotRunning;

                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "AllTablesPointsException");
                    return;
                }

                // Rows flagged as Comment are skipped for both validation and simulation; every
                // row is expected to be a PathSimulationTableRowModel.
                List<TableRowModel> rows = simulationVm.TableModel.TableRows.Where(r => !(r as PathSimulationTableRowModel).Comment).ToList();
                var rowsCount = rows.Count();

                if (rowsCount == 0)
                {
                    simulationVm.RuntimeModel.IsRunning = IsRunningState.NotRunning;
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "NoTableRows_Run");
                    return;
                }

                // Validation stops at the first bad row, and ValidateRow has already reported it
                // by row index.
                foreach (PathSimulationTableRowModel rowModel in rows)
                {
                    if (!ValidateRow(rowModel))
                    {
                        simulationVm.RuntimeModel.IsRunning = IsRunningState.NotRunning;
                        return;
                    }
                }

                // Must run before AddSimulationConfig, which copies the cached limits into each
                // configuration.
                ReadMaxParams(simulationVm);
                               
                // The collections on the runtime model are reused across runs, so they are emptied
                // here before being filled again.
                simulationVm.RuntimeModel.LevelStartPositions.Clear();
                simulationVm.RuntimeModel.ChartsData.Clear();

                // Add all command blocks to runtime model
                SimulationLevel curLevel;
                PathSimulationUtils util = new PathSimulationUtils();

                Dictionary<int, SimulationLevel> levels = simulationVm.RuntimeModel.SimulationLevels;
                int curLevelIdx = 0;
                bool curTargetIsGroup = false;
                levels.Clear();
                simulationVm.RuntimeModel.SimulatorConfigList.Clear();

                uint cycleTime = ((PathSimulGeneralSettingsModel)simulationVm.TableModel.Settings).CycleTime;
                int resIndex = ((PathSimulGeneralSettingsModel)simulationVm.TableModel.Settings).SelectedResolutionIndex; 
                // An index outside the recorder gap list falls back to the first entry. Example:
                // with four gaps, an index of 7 or -1 uses entry 0.
                if (resIndex < 0 || resIndex >= EASApplicationContext.Instance.DefaultSettingsModel.RecorderGeneralSettings.RecorderGAPsList.Count)
                    resIndex = 0; 
                uint recorderGap = (uint)EASApplicationContext.Instance.DefaultSettingsModel.RecorderGeneralSettings.RecorderGAPsList[resIndex];
                simulationVm.RuntimeModel.RecordingResolution = recorderGap;
                int iRow = 0;
                // Level 0 always exists, so rows before the first wait go into it.
                levels[curLevelIdx] = new SimulationLevel();
                curLevel = levels[curLevelIdx];

                List<SimulationTarget> targetList = new List<SimulationTarget>();
                // Axes and recorder tabs are prepared before the row loop; the chart mapping after
                // the loop reads these tabs.
                mainViewModel.ClearUnRelevantSelectedAxes();
                simulationVm.AddAxesRecorderTabs();

                foreach (PathSimulationTableRowModel rowModel in rows)
                {
                    var motionCommand = rowModel.MotionCommand;
                    var currentTarget = rowModel.Target;
                    double?[] groupStartPositions = null;
                    double? startPosition = null;
                    curTargetIsGroup = rowModel.Target is GMASGroupTargetModel;
                    targetList.Clear();


                    // A new level starts on a Wait row or when WaitForGroupIsRequired reports one,
                    // in which case it also fills targetList with the targets the level waits for.
                    if (rowModel.Wait ||
                        util.WaitForGroupIsRequired(rowModel, rows, iRow, targetList))
                    {
                        // Create new level
                        curLevelIdx++;
                        levels[curLevelIdx] = new SimulationLevel();
                        curLevel = levels[curLevelIdx];

                        // iRow only advances on Wait rows, and is the row index later passed to
                        // WaitForGroupIsRequired.
                        if (rowModel.Wait)
                            iRow = rowModel.Index;
                        else
                            curLevel.WaitForTargets = targetList.Distinct().ToList();
                    }

                    // create target
                    SimulationTarget simTarget = null;
                    SimulationBlockBase curSimulationBlock = null;
                    int numAxesInGroup = 0;

                    // Command NUM AXIS parameter must reflect the true number of axes in the group according to selected axes in source/target row
                    if (curTargetIsGroup)
                    {
                        // The group flag and axis count are written onto the motion command
                        // itself, so later runs and anything else reading it see these values.
                        motionCommand.AxisTarget.IsGroup = true;
                        numAxesInGroup = (rowModel.Target as GMASGroupTargetModel).Axes.Count;
                        motionCommand.AxisTarget.NumAxes = numAxesInGroup;
                        // For groups, the per-axis start positions are taken here and the axis
                        // names are stored on the target so the start-position loop below can key
                        // by axis.
                        simTarget = AddSimulationConfig(simulationVm.RuntimeModel, rowModel.Target, cycleTime, recorderGap, rowModel.IsACS_Mode);
                        if (rowModel.StartPositions != null)
                            groupStartPositions = rowModel.StartPositions;

                        List<string> axesNames = new PathSimulationUtils().GetGroupAxesNames(currentTarget as GMASGroupTargetModel, rowModel.IsACS_Mode, false);
                        simTarget.AxesName = axesNames;
                    }
                    else
                    {
                        motionCommand.AxisTarget.IsGroup = false;
                        simTarget = AddSimulationConfig(simulationVm.RuntimeModel, rowModel.Target, cycleTime, recorderGap, rowModel.IsACS_Mode);
                        startPosition = rowModel.StartPosition;
                    }

                    // Within one level, rows that resolve to an equal target share a single block
                    // and their commands are appended in row order; a new level gets fresh blocks.
                    if (!curLevel.SimulationBlocks.ContainsKey(simTarget))
                    {
                        if (curTargetIsGroup)
                        {
                            // The coordinate system is read from the command's CoordSystem
                            // property and cast to the enum.
                            var strmcCoord = (MC_COORD_SYSTEM_ENUM)(motionCommand.PropertyList["CoordSystem"] as IPropItem).GetValue();

                            var gsimBlock = new GroupSimulationBlock(curLevelIdx, numAxesInGroup, strmcCoord);
                            curSimulationBlock = gsimBlock;

                            curLevel.SimulationBlocks.Add(simTarget, curSimulationBlock);
                        }
                        else
                        {
                            startPosition = rowModel.StartPosition;

                            curSimulationBlock = new SimulationBlock(curLevelIdx);
                            curLevel.SimulationBlocks.Add(simTarget, curSimulationBlock);
                        }
                    }
                    else
                    {
                        curSimulationBlock = curLevel.SimulationBlocks[simTarget];
                    }

                    // A single-axis row with no start position starts at 0; for groups this value
                    // is not used.
                    if (!startPosition.HasValue)
                        startPosition = 0;

                    // Start positions are recorded only for the first occurrence across the whole
                    // run, so later rows for the same axis do not overwrite them.
                    if (!simulationVm.RuntimeModel.LevelStartPositions.ContainsKey(simTarget.Target.Name))
                    {
                        if (curTargetIsGroup)
                        {
                            int iIndex = 0;
                            // Group axes get positions by index. Example: axes a1, a2 with start
                            // positions {5, null} store a1 = 5 and a2 = 0; an axis already present
                            // keeps its earlier value.
                            foreach (var group_axis in simTarget.AxesName)
                            {
                                if (!simulationVm.RuntimeModel.LevelStartPositions.ContainsKey(group_axis))
                                {
                                    if (groupStartPositions != null && groupStartPositions.Length > iIndex && groupStartPositions[iIndex].HasValue)
                                        simulationVm.RuntimeModel.LevelStartPositions[group_axis] = groupStartPositions[iIndex].Value;
                                    else
                                        simulationVm.RuntimeModel.LevelStartPositions[group_axis] = 0;
                                }
                                iIndex++;
                            }
                        }
                        else
                        {
                            simulationVm.RuntimeModel.LevelStartPositions[simTarget.Target.Name] = startPosition.Value;
                        }
                    }

                    // Both block kinds are used as SimulationBlock here, and each row's command
                    // goes into FunctionBlocks.
                    var block = curSimulationBlock as SimulationBlock;
                    block.FunctionBlocks.Add(rowModel.MotionCommand);
                }

                // Add Recorder paths docking tabs
                int tabCnt = simulationVm.TableModel.AxesRecorderTabs.Count - 1;
                for (int iTab = 0; iTab < tabCnt; iTab++)
                {
                    var tabData = simulationVm.TableModel.AxesRecorderTabs[iTab];
                    simulationVm.RuntimeModel.ChartsData[tabData.Axis.Name] = tabData.ChartData;
                }

                // Starting the worker is the last step, after levels, configurations, start
                // positions and chart mappings are all in place.
                simulationVm.RuntimeWorker.Start(simulationVm.RuntimeModel);
            }
            catch(Exception ex)
            {
                // Any exception during the build is logged and the running state is reset, so the
                // command becomes available again.
                _log.Error(ex);
                simulationVm.RuntimeModel.IsRunning = IsRunningState.NotRunning;
            }
        }

        void ReadMaxParams(PathSimulationViewModel simulationVm)
        {
            // A version of "Unknown" falls back to the "Default" Maestro personality; otherwise
            // the selected Maestro's version string picks the personality.
            if (simulationVm.SelectedMaestro.Version.Equals("Unknown"))
                _maestroPersonality = PersonalitiesRepository.Instance.GetPersonality(DeviceType.MMC_DEVICE_TYPE_MAESTRO, "Default") as MaestroPersonality;
            else
                _maestroPersonality = PersonalitiesRepository.Instance.GetPersonality(DeviceType.MMC_DEVICE_TYPE_MAESTRO, simulationVm.SelectedMaestro.Version) as MaestroPersonality;

            // On a missing personality the method returns without touching the cached limits, so
            // the run continues with the values from before.
            if (_maestroPersonality == null)
            {
                _log.Error("MaestroPersonality == null");
                return;
            }

            // Each limit is the Default value of the matching personality parameter.
            _maxAC = (_maestroPersonality.ParametersDictionary["MAX_AC"] as MaestroParameter).Default;
            _maxVel = (_maestroPersonality.ParametersDictionary["MAX_VEL"] as MaestroParameter).Default;
            _maxDC = (_maestroPersonality.ParametersDictionary["MAX_DC"] as MaestroParameter).Default;
        }

        /// <summary>
        /// Checks target presence, target validity and motion command in that order, reporting the
        /// first failure with the row index and returning false.
        /// </summary>
        bool ValidateRow(PathSimulationTableRowModel rowModel)
        {
            if (rowModel.Target == null)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "NoTargetInRow_Run", rowModel.Index.ToString());
                return false;
            }

            if (rowModel.Target is InvalidTarget)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "InvalidTargetInRow_Run", rowModel.Index.ToString());
                return false;
            }

            if (rowModel.MotionCommand == null)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "NoMotionCommandInRow_Run", rowModel.Index.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// create simulation config object according to the given target
        /// </summary>
        /// <param name="runtimeModel"></param>
        /// <param name="target"></param>
        /// <param name="cycleTime"></param>
        /// <param name="gap"></param>
        SimulationTarget AddSimulationConfig(SimulationRuntimeModel runtimeModel, TargetModel target, uint cycleTime, uint gap, bool isACS_Mode)
        {
            // Anything that is not a group target is configured as a single axis.
            var group = target as GMASGroupTargetModel;
            var isGroup = group != null;

            // ACS mode is kept only for groups; single axes always build their key with false.
            SimulationTarget simTarget = new SimulationTarget(target, isGroup, isGroup ? isACS_Mode: false);

            // Lookup relies on SimulationTarget equality; when an equal key exists the stored
            // configuration is kept and the new key instance is returned.
            if (runtimeModel.SimulatorConfigList.ContainsKey(simTarget))
            {
                return simTarget;
            }

            int numAxes = 1;
            if (isGroup)
            {
                numAxes = group.Axes.Count;
            }

            var config = new MMCProfilerSimulatorConfiguration();
            config.CycleTime = cycleTime;
            config.Gap = gap;
            config.NodeType = isGroup ? NC_NODE_TYPE_ENUM.NC_GROUP : NC_NODE_TYPE_ENUM.NC_AXIS;
            // Limits from ReadMaxParams are copied per configuration, so all targets in a run
            // share the same maximum acceleration, velocity and deceleration.
            config.NumOfFB = 1;

            config.MaxAC = _maxAC;
            config.MaxVel = _maxVel;
            config.MaxDC = _maxDC;

            if (isGroup)
            {
                config.NumAxesInGroup = (uint)numAxes;
                // Axes beyond six are counted as extra axes. Example: eight axes give 2, while six
                // or fewer give 0.
                config.NumOfNAxes = (uint)Math.Max(numAxes - 6, 0);

                // Rotation starts at zero and is set only for four or more axes. Example: four
                // axes map to three coordinate axes plus one rotate axis, and six or more to three
                // plus three.
                config.RotateAxes = (NC_ROTATE_AXES)0;
                if (numAxes == 1)
                    config.CoordAxes = NC_MC_COORD_AXES.NC_1_COORD_AXIS;
                else if (numAxes == 2)
                    config.CoordAxes = NC_MC_COORD_AXES.NC_2_COORD_AXES;
                else if (numAxes >= 3)
                {
                    config.CoordAxes = NC_MC_COORD_AXES.NC_3_COORD_AXES;
                    if (numAxes == 4)
                        config.RotateAxes = NC_ROTATE_AXES.NC_1_ROTATE_AXIS;
                    else if (numAxes == 5)
                        config.RotateAxes = NC_ROTATE_AXES.NC_2_ROTATE_AXES;
                    else if (numAxes >= 6)
                        config.RotateAxes = NC_ROTATE_AXES.NC_3_ROTATE_AXES;
                }

               
                if (isACS_Mode)
                    config.CoordSystem = MC_COORD_SYSTEM_ENUM.MC_ACS_COORD;
                else 
                    config.CoordSystem = MC_COORD_SYSTEM_ENUM.MC_MCS_COORD;

                // The first three recorder slots hold vector signals; each axis then takes four
                // slots from index 3. Example: two axes fill slots 3 to 10, eleven in total.
                config.RV[0] = PROF_SIM_RECORDER_VALS_ENUM.PROF_SIM_RECORDER_DESIRED_POS_X;
                config.RV[1] = PROF_SIM_RECORDER_VALS_ENUM.PROF_SIM_RECORDER_DESIRED_VEL_X;
                config.RV[2] = PROF_SIM_RECORDER_VALS_ENUM.PROF_SIM_RECORDER_DESIRED_ACDC_X;
                int index = 3;
                for (int i = 0; i < numAxes; i++)
                {
                    // Signal names are built from the format strings and the axis identifier at
                    // the same position, so axis 0 uses "X"; if a built name is not an enum
                    // member, Enum.Parse throws and the catch in ActualExecute handles it.
                    config.RV[index++] = (PROF_SIM_RECORDER_VALS_ENUM)Enum.Parse(typeof(PROF_SIM_RECORDER_VALS_ENUM), string.Format(VECTOR_AXIS_SIGNAL_FORMAT_POS, _vectorAxesID[i]));
                    config.RV[index++] = (PROF_SIM_RECORDER_VALS_ENUM)Enum.Parse(typeof(PROF_SIM_RECORDER_VALS_ENUM), string.Format(VECTOR_AXIS_SIGNAL_FORMAT_VEL, _vectorAxesID[i]));
                    config.RV[index++] = (PROF_SIM_RECORDER_VALS_ENUM)Enum.Parse(typeof(PROF_SIM_RECORDER_VALS_ENUM), string.Format(VECTOR_AXIS_SIGNAL_FORMAT_ACDC, _vectorAxesID[i]));
                    config.RV[index++] = (PROF_SIM_RECORDER_VALS_ENUM)Enum.Parse(typeof(PROF_SIM_RECORDER_VALS_ENUM), string.Format(VECTOR_AXIS_SIGNAL_FORMAT_JERK, _vectorAxesID[i]));
                }
            }
            else
            {
                // A single axis records four signals: position, velocity, acceleration and
                // deceleration.
                config.CoordAxes = NC_MC_COORD_AXES.NC_NO_COORD_AXIS;
                config.RV[0] = PROF_SIM_RECORDER_VALS_ENUM.PROF_SIM_RECORDER_DESIRED_POS;
                config.RV[1] = PROF_SIM_RECORDER_VALS_ENUM.PROF_SIM_RECORDER_DESIRED_VEL;
                config.RV[2] = PROF_SIM_RECORDER_VALS_ENUM.PROF_SIM_RECORDER_DESIRED_ACC;
                config.RV[3] = PROF_SIM_RECORDER_VALS_ENUM.PROF_SIM_RECORDER_DESIRED_DEC;
            }

            // Stored under the target key so that later rows with an equal target take the early
            // return above.
            runtimeModel.SimulatorConfigList[simTarget] = config;
            return simTarget;
        }

        /// <summary>
        /// Axis identifiers by position, used as the suffix of the per-axis recorder signal names.
        /// </summary>
        private string[] _vectorAxesID = new string[] { "X", "Y", "Z", "U", "V", "W", "S", "N1", "N2", "N3", "N4", "N5", "N6", "N7", "N8", "N9" };

        private static readonly ILog _log = LogManager.GetLogger(typeof(SimulationRunCommand));
        /// <summary>
        /// Format strings whose placeholder takes an identifier from _vectorAxesID.
        /// </summary>
        private static string VECTOR_AXIS_SIGNAL_FORMAT_POS = "PROF_SIM_RECORDER_DESIRED_POS_{0}";
        private static string VECTOR_AXIS_SIGNAL_FORMAT_VEL = "PROF_SIM_RECORDER_DESIRED_VEL_{0}";
        private static string VECTOR_AXIS_SIGNAL_FORMAT_ACDC = "PROF_SIM_RECORDER_DESIRED_ACDC_{0}";
        private static string VECTOR_AXIS_SIGNAL_FORMAT_JERK = "PROF_SIM_RECORDER_DESIRED_JERK_{0}";
        
    }
	    /// <summary>
	    /// Shared run state: levels, simulator configurations, start positions and chart data are
	    /// filled by the run command and used by the runtime worker.
	    /// </summary>
	    public class SimulationRuntimeModel : GmasScriptRuntimeModel
    {
        #region Events

        public event EventHandler OnIsRunningChangedEvent;

        #endregion

        #region Members
        
        /// <summary>
        /// One configuration per distinct simulation target, keyed by target equality.
        /// </summary>
        private Dictionary<SimulationTarget, MMCProfilerSimulatorConfiguration> _simulatorConfigList = new Dictionary<SimulationTarget, MMCProfilerSimulatorConfiguration>();

        /// <summary>
        /// Start position per target or group axis name, filled in row order where the first value
        /// wins.
        /// </summary>
        private Dictionary<string, double> _levelStartPositions = new Dictionary<string, double>();

        private bool _isStopping;

        #endregion

        #region Public

        /// <summary>
        /// No argument is passed to the base, and communication goes through a simulation channel
        /// rather than a device.
        /// </summary>
        public SimulationRuntimeModel()
            : base(null)
        {
            GMASCommunication = new MaestroSimulationComm();
            SimulationLevels = new Dictionary<int, SimulationLevel>();
            ChartsData = new Dictionary<string, ChartsDataObject>();
        }

        /// <summary>
        /// Raises a property change only when the value actually changes.
        /// </summary>
        public bool IsStopping
        {
            get { return _isStopping; }
            set
            {
                if (_isStopping != value)
                {
                    _isStopping = value;
                    OnPropertyChanged("IsStopping");
                }
            }
        }

        public bool ChartsDataInUpdating { get; set; }

        /// <summary>
        /// Points counted across all tables except the selected tab, checked against the run limit
        /// before a run starts.
        /// </summary>
        public int AllTablesPointsCnt { get; set; }

        public Dictionary<string, ChartsDataObject> ChartsData { get; set; }

        public double RecordingResolution { get; set; }

        /// <summary>
        /// Level index to level; the setter is private, so the run command clears and refills this
        /// same instance.
        /// </summary>
        public Dictionary<int, SimulationLevel> SimulationLevels { get; private set; }

        public Dictionary< SimulationTarget, MMCProfilerSimulatorConfiguration> SimulatorConfigList
        {
            get { return _simulatorConfigList;}
        }

        public Dictionary<string, double> LevelStartPositions
        {
            get { return _levelStartPositions; }
            set { _levelStartPositions = value; }
        }

        #endregion Public

        #region Protected

        /// <summary>
        /// Forwards the base class's running-state change as a plain event with null arguments; the
        /// command's handler ignores the arguments and only re-evaluates its enabled state.
        /// </summary>
        protected override void OnIsRunningChanged()
        {
            if (OnIsRunningChangedEvent != null)
                OnIsRunningChangedEvent(this, null);
        }
        #endregion Protected
    }
}
