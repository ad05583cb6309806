/*
 * Runs a motion-profile simulation on a background worker and turns the profiler's recorded
 * samples into chart signals. Start hands over the runtime model and launches DoWork, which resets
 * the charts, sizes a per-signal point budget, then walks the simulation levels. For every
 * SimulationBlock with a simulator config, it initializes the profiler simulator, executes the
 * block's function blocks, and repeatedly runs and fetches recordings that are appended to the
 * charts. Wait points pad signals so that a level starts where its waited-on targets ended, and
 * block end positions become later start positions through LevelStartPositions. Stop only clears a
 * flag that DoWork polls, and the completion handler reports limit errors or raises
 * RunWorkerCompleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyreLio.GmasScriptManager.Model.Commands;
using SyreLio.GmasScriptManager.Model;
using SyreLio.Communication.GMAS;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Target.Model;
using System.ComponentModel;
using SyreLio.View.Model;
using SyreLio.View.Model.TableEditor;
using SyreLio.Target.Model.TargetDevices;
using Common.Logging;
using SyreLio.Core.Base.Utils;
using SyreLio.Target.Model.ErrorHandling;
using SyreLio.ErrorProcessing;
using SyreLio.PathEditor.ViewModel.Properties;
using DraleLix.GMAS.MMCLibDotNET;

namespace SyreLio.PathEditor.ViewModel.Commands
{
    public class SimulationRuntimeWorker
    {
        private const int MAX_TOOL_POINTS = 7500000; // 30 bytes per point ( 7.5M * 30  >>>>> 225 Mbyte of memory)
        /// <summary>
        /// Caps the total points recorded in one run; DoWork takes the smaller of this and what
        /// MAX_TOOL_POINTS leaves after the table points, so 7,000,000 table points leave 500,000,
        /// while 0 table points give 1,000,000.
        /// </summary>
        private const int MAX_RECORD_LENGTH = 1000000;
        /// <summary>
        /// Total recording budget of the current run, set in DoWork and read again on completion to
        /// tell which limit was hit.
        /// </summary>
        private int _max_recording_length;
        /// <summary>
        /// Per-chart share of the budget: 500,000 over 5 charts allows 100,000 points in each
        /// signal.
        /// </summary>
        private int _max_signal_length;
        #region Fields
        private SimulationRuntimeModel _runtimeModel = new SimulationRuntimeModel();
        /// <summary>
        /// Set when the worker starts and cleared by Stop and on completion; DoWork only checks it
        /// between steps, so a profiler call already in progress finishes before the stop is seen.
        /// </summary>
        private bool _simulationActive;
        /// <summary>
        /// Overwritten by every profiler Run call; the value left from the last call sets the time
        /// step of the X axis.
        /// </summary>
        private uint _actualCycleTime;
        /// <summary>
        /// Point count each target's chart reached after its latest recording, which later levels
        /// read to compute how long to wait.
        /// </summary>
        private Dictionary<SimulationTarget, int> _targetsMaxCount;
        private Dictionary<SimulationTarget, double> _targetsLastPosValue;
        private static readonly ILog log = LogManager.GetLogger(typeof(SimulationRuntimeWorker));
        #endregion //Fields

        #region CTOR
        public SimulationRuntimeWorker()
        {
        }
        #endregion //CTOR

        #region Prop

        public SimulationRuntimeModel RuntimeModel
        {
            get { return _runtimeModel; }
            set { _runtimeModel = value; }
        }
        /// <summary>
        /// Set by the append helpers when a recording would push a signal past _max_signal_length;
        /// it ends the recording loop and DoWork, and is cleared at the start of each run.
        /// </summary>
        public bool IsDataLengthOutOfLimit { get; set; }

        /// <summary>
        /// Set true when DoWork begins and cleared by device-error handling, an empty budget and,
        /// on completion, a hit limit; completion raises RunWorkerCompleted only if it is still
        /// true.
        /// </summary>
        public bool IsRunSucceed { get; set; }

        #endregion //Prop

        #region Methods
        /// <summary>
        /// Returns as soon as the background worker is started; results arrive through the chart
        /// data and the RunWorkerCompleted event.
        /// </summary>
        public void Start(SimulationRuntimeModel runtimeModel)
        {
            _runtimeModel = runtimeModel;
            RunWorker();
        }

        /// <summary>
        /// Cancellation is cooperative: DoWork sees the cleared flag at its next check, sets
        /// e.Cancel and returns, and completion then skips both the limit messages and
        /// RunWorkerCompleted.
        /// </summary>
        public void Stop()
        {
            _simulationActive = false;
        }

        #region Private methods
        BackgroundWorker theWorker;
        private void RunWorker()
        {
            theWorker = new BackgroundWorker();
            theWorker.DoWork += new DoWorkEventHandler(worker_DoWork);
            theWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            theWorker.WorkerSupportsCancellation = true;
            // The flag must be raised before RunWorkerAsync, otherwise the first checks in DoWork
            // would treat the run as already stopped.
            _simulationActive = true;
            theWorker.RunWorkerAsync();
        }

        #region theWorker's Event Handlers
        /// <summary>
        /// Raised from the background thread just before the charts are reset, with null event
        /// args.
        /// </summary>
        public event EventHandler OnBeforeRealRunningEvent;

        /// <summary>
        /// Raised with a null sender only when the run was not cancelled, stayed within the point
        /// limits and IsRunSucceed is still true.
        /// </summary>
        public event EventHandler RunWorkerCompleted;
        #region worker_RunWorkerCompleted
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _simulationActive = false;
            if (!e.Cancelled)
            {
                if (IsDataLengthOutOfLimit)
                {
                    // A budget below MAX_RECORD_LENGTH means the table points shrank it: with
                    // 7,000,000 table points the budget is 500,000 and the table-points message is
                    // shown; with 0 table points it is 1,000,000 and the generic length message
                    // appears.
                    if (MAX_RECORD_LENGTH > _max_recording_length)
                    {
                        ErrorDispatchingService.Instance.ShowErrorMessage
                                (MessageCategoryEnum.InvalidInputValues, true, "AllTablesPointsException");
                        IsRunSucceed = false;
                    }
                    else
                    {
                        ErrorDispatchingService.Instance.ShowErrorMessage
                            (MessageCategoryEnum.InvalidInputValues, true, "DataLengthOutOfLimit");
                        IsRunSucceed = false;
                    }
                }
                else
                {
                    if (IsRunSucceed)
                    {
                        if (RunWorkerCompleted != null)
                        {
                            RunWorkerCompleted(null, e);
                        }
                    }
                }
            }
            // Runs in the cancelled, failed and successful cases alike, so the running state is
            // cleared after every run.
            RuntimeModel.IsRunning = IsRunningState.NotRunning;
        }
        #endregion //worker_RunWorkerCompleted

        #region worker_DoWork & Helpers
        /// <summary>
        /// Runs on the background worker's thread; e.Cancel is set only on the stop checks, so
        /// completion can tell a user stop from a failure or normal end.
        /// </summary>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            _targetsMaxCount = new Dictionary<SimulationTarget, int>();
            _targetsLastPosValue = new Dictionary<SimulationTarget, double>();
            // totalWaitPointCount is the index the current level's signals start at,
            // tmpMaxAllPoints the longest signal so far, and pointsCount the length of the signal
            // appended last.
            int totalWaitPointCount = 0;
            int tmpMaxAllPoints = 0;
            int pointsCount = 0;
            IsDataLengthOutOfLimit = false;
            IsRunSucceed = true;

            // Polls every 30 ms until ChartsDataInUpdating clears, so the reset below waits for
            // the pending chart update; a Stop during this wait cancels before any chart is
            // changed.
            while (RuntimeModel.ChartsDataInUpdating)
            {
                System.Threading.Thread.Sleep(30);
                if (!_simulationActive)
                {
                    e.Cancel = true;
                    return;
                }
            }

            try
            {
                #region 1) Before Real Running

                OnBeforeRealRunning();

                #endregion //1) Before Real Running

                #region 2) Reset the ChartsData for new Run, and Init the Profiler

                ResetChartsData();

                _max_recording_length = Math.Min((MAX_TOOL_POINTS - RuntimeModel.AllTablesPointsCnt), MAX_RECORD_LENGTH);
                // A budget of zero or less, including table points above MAX_TOOL_POINTS, or no
                // charts to divide it among, ends the run as unsuccessful without showing a
                // message.
                if (_max_recording_length > 0 && RuntimeModel.ChartsData.Count > 0)
                {
                    _max_signal_length = _max_recording_length / RuntimeModel.ChartsData.Count;
                }
                else
                {
                    IsRunSucceed = false;
                    return;
                }

                #endregion //2) Reset the ChartsData for new Run, and Init the Profiler

                // Levels are processed in the order SimulationLevels enumerates them; later levels
                // build on the point counts and end positions left by earlier ones.
                foreach (KeyValuePair<int, SimulationLevel> level in RuntimeModel.SimulationLevels)
                {
                    #region 3) Wait, For waiting targets

                    // With wait targets, the level starts at the longest recorded count among them
                    // but never before the previous start: targets at 300 and 500 points after a
                    // start of 100 give 500; targets with no recording yet are ignored.
                    if (level.Value.WaitForTargets != null)
                    {
                        int maxWait = totalWaitPointCount;
                        foreach (SimulationTarget simulationTarget in level.Value.WaitForTargets)
                        {
                            if (!_targetsMaxCount.ContainsKey(simulationTarget))
                            {
                                continue;
                            }

                            int targetCount = _targetsMaxCount[simulationTarget];
                            if (targetCount > maxWait)
                            {
                                maxWait = targetCount;
                            }
                        }

                        totalWaitPointCount = maxWait;
                    }
                    else
                    {
                        // Without wait targets the level starts after every signal recorded so far
                        // has ended.
                        totalWaitPointCount = tmpMaxAllPoints;
                    }
                    #endregion //3) Wait, For waiting targets

                    #region 4) Add Profiler Commands, recording (Start-Run)
                    // All blocks of one level share the same start index, so their motions run
                    // side by side in time.
                    foreach (KeyValuePair<SimulationTarget, SimulationBlockBase> levelSimulationBlockItem in level.Value.SimulationBlocks)
                    {
                        if (!_simulationActive)
                        {
                            e.Cancel = true;
                            return;
                        }

                        SimulationBlockBase levelSimulationBlock = levelSimulationBlockItem.Value;
                        SimulationTarget simulTarget = levelSimulationBlockItem.Key;
                        // A target without a simulator configuration records nothing in this
                        // level.
                        if (!RuntimeModel.SimulatorConfigList.ContainsKey(simulTarget))
                        {
                            continue;
                        }

                        #region 4.1) Create Profiler Simulator Configuration
                        var simConfig = RuntimeModel.SimulatorConfigList[simulTarget];

                        var profilerSimulator = ((RuntimeModel.GMASCommunication as MaestroSimulationComm).ProfilerSimulator);

                        // Blocks that are not SimulationBlock instances are skipped entirely.
                        SimulationBlock simulationBlock = levelSimulationBlock as SimulationBlock;
                        if (simulationBlock != null)
                        {
                            simConfig.NumOfFB = (uint)simulationBlock.FunctionBlocks.Count;
                            // Start positions come from LevelStartPositions, so a block begins
                            // where the previous block on the same axes ended, or at 0 for an axis
                            // not moved yet.
                            SetStartPosInSimConfiguration(simConfig, simulationBlock, simulTarget);
                        #endregion //4.1) Create Profiler Simulator Configuration

                            #region 4.2) Init the Profiler Simulator
                            // A negative return code is an error; the integer HandleError overload
                            // reports it and the run ends.
                            int err = profilerSimulator.Init(simConfig);
                            if (err < 0)
                            {
                                HandleError(err, RuntimeModel);
                                log.Error("Failed to Init profiler. error = " + (MMCErrors)err);
                                return;
                            }
                            #endregion //4.2) Init the Profiler Simulator

                            #region 4.3) Add Profiler Commands from the Function Block editor
                            if (!_simulationActive)
                            {
                                e.Cancel = true;
                                return;
                            }
                            // Function blocks execute against the runtime model in list order; the
                            // first one that throws ends the run, and its CommandTitle is named in
                            // the error details.
                            foreach (FunctionBlockDependentCommand fb in simulationBlock.FunctionBlocks)
                            {
                                try
                                {
                                    fb.Execute(RuntimeModel);
                                }
                                catch (Exception ex)
                                {
                                    HandleError(ex, RuntimeModel, fb.CommandTitle, true);
                                    return;
                                }
                            }
                            #endregion //4.3) Add Profiler Commands from the Function Block editor

                            #region 4.4) Start-Run and Data Recording

                            bool runDone = false;
                            double[][] recordingDataResults;
                            double[] endPositions = null;
                            // Alternates Run and GetDataRecording until the profiler reports the
                            // motion done or a signal overflows its share; each pass appends the
                            // new samples after the existing ones.
                            while (!runDone && !IsDataLengthOutOfLimit)
                            {
                                if (!_simulationActive)
                                {
                                    e.Cancel = true;
                                    return;
                                }
                                err = profilerSimulator.Run(-1, out runDone, out _actualCycleTime);
                                if (err < 0)
                                {
                                    HandleError(err, RuntimeModel);
                                    log.Error("Failed to Run profiler. error = " + (MMCErrors)err);
                                    return;
                                }
                                if (!_simulationActive)
                                {
                                    e.Cancel = true;
                                    return;
                                }
                                err = profilerSimulator.GetDataRecording(out recordingDataResults, out endPositions);
                                if (err < 0)
                                {
                                    HandleError(err, RuntimeModel);
                                    log.Error("Failed to Get data recording. error = " + (MMCErrors)err);
                                    // A failed fetch is reported but does not end the loop; the
                                    // next pass calls Run again.
                                    continue;
                                }
                                if (!_simulationActive)
                                {
                                    e.Cancel = true;
                                    return;
                                }

                                // An empty recording adds nothing and leaves the target's stored
                                // count unchanged.
                                if (recordingDataResults.Length > 0)
                                {
                                    if (simulationBlock is GroupSimulationBlock)
                                    {
                                        SetGroupDataToChartsData(totalWaitPointCount, ref tmpMaxAllPoints, ref pointsCount, level.Value.SimulationBlocks[simulTarget], recordingDataResults, simulTarget.Target);
                                    }
                                    else
                                    {
                                        // AXIS
                                        SetDataToChartData(totalWaitPointCount, ref tmpMaxAllPoints, ref pointsCount, simulTarget.Target.Name, recordingDataResults);
                                    }
                                    // For a group block, pointsCount holds the length of the last
                                    // chart the group helper wrote.
                                    _targetsMaxCount[simulTarget] = pointsCount;
                                }
                            }
                            // The completion handler turns this flag into the limit message, so
                            // none is shown here.
                            if (IsDataLengthOutOfLimit)
                            {
                                return;
                            }
                            #endregion //4.4) Start-Run and Data Recording

                            #region 4.5) Set last point as a start point for the next command.
                            // Storing the end positions makes them the start positions of the next
                            // block on the same axes and the held value used for padding.
                            if (simulationBlock is GroupSimulationBlock)
                            {
                                SetEndPositions(simulTarget, endPositions, (GroupSimulationBlock)simulationBlock);
                            }
                            else
                            {
                                RuntimeModel.LevelStartPositions[simulTarget.Target.Name] = endPositions[0];
                            }
                            #endregion //4.5) Set last point as a start point for the next command.
                        }
                    }
                    #endregion //4) Add Profiler Commands, recording (Start-Run)
                }

                #region 5) Wait for all points (according to wait commands)
                if (!_simulationActive)
                {
                    e.Cancel = true;
                    return;
                }
                // Sets the X value (Time) and completes the signal length to the longest
                SetXValuesAndTopUpSignals(tmpMaxAllPoints);
                if (!_simulationActive)
                {
                    e.Cancel = true;
                    return;
                }
                #endregion //Wait for all points (according to wait commands)
            }
            catch (Exception ex)
            {
                // Any other exception is reported here with warnings shown as errors; DoWork then
                // ends normally, so completion sees no cancellation.
                HandleError(ex, RuntimeModel, "", true);
            }
        }
        #endregion //worker_DoWork & Helpers
        #endregion //theWorker's Event Handlers

        #region Misc methods

        #region OnBeforeRealRunning
        private void OnBeforeRealRunning()
        {
            if (OnBeforeRealRunningEvent != null)
            {
                OnBeforeRealRunningEvent(this, null);
            }
        }

        #endregion //OnBeforeRealRunning

        #region SetGroupDataToChartsData
        /// <summary>
        /// Appends a group recording: rows 0 to 2 go to the group's own chart, then each of the
        /// NumOfAxes axes gets its own four rows through SetDataToChartData.
        /// </summary>
        private void SetGroupDataToChartsData(int waitPointCount, ref int maxAllPoints, ref int pointsCount, SimulationBlockBase levelSimulationBlock, double[][] recordingData, TargetModel target)
        {
            //get the columns
            GroupSimulationBlock groupBlock = levelSimulationBlock as GroupSimulationBlock;

            // The group chart key is the target name plus ACS or MCS, for example G1-MCS; with no
            // such chart the group rows are skipped but the axis rows are still written.
            string GroupName = String.Format("{0}-{1}", target.Name, groupBlock.CoordSystem == MC_COORD_SYSTEM_ENUM.MC_ACS_COORD ? "ACS" : "MCS");

            if (RuntimeModel.ChartsData.ContainsKey(GroupName))
            {
                var chartData = RuntimeModel.ChartsData[GroupName];
                #region fill wait points
                pointsCount = chartData.Velocity.Values.Count;
                // ignorePosition is set because the group chart receives no position row, so only
                // velocity, acceleration and jerk are padded.
                FillWaitPoints(ref pointsCount, waitPointCount, GroupName, chartData, true);
                #endregion //fill wait points
                int addedPoints = recordingData[0].Length;
                int capacity = addedPoints;

                // An overflow here returns before any axis rows are written.
                if (pointsCount + addedPoints > _max_signal_length)
                {
                    IsDataLengthOutOfLimit = true;
                    return;
                }

                // Take(capacity) caps every row at the length of row 0, so no signal grows by more
                // points than the velocity row has.
                chartData.Velocity.Values.AddRange(recordingData[0].Take(capacity));
                chartData.Acceleration.Values.AddRange(recordingData[1].Take(capacity));
                chartData.Jerk.Values.AddRange(recordingData[2].Take(capacity));

                pointsCount = chartData.Velocity.Values.Count;
                maxAllPoints = Math.Max(pointsCount, maxAllPoints);
            }


            // Axis rows start at index 3 in blocks of four: with two axes, rows 3 to 6 belong to
            // axis 0 and rows 7 to 10 to axis 1.
            int resRowIdx = 3;
            const int numOfResultsRows = 4;
            GMASGroupTargetModel model = target as GMASGroupTargetModel;
            List<string> lNames = null;
            string axisName;
            bool IsAcsMode = false;
            // ACS charts are named by the group model's axis keys in order, others by group name
            // plus kinematic name; these must match the names used by
            // SetStartPosInSimConfiguration and SetEndPositions so LevelStartPositions lines up.
            if (groupBlock.CoordSystem == MC_COORD_SYSTEM_ENUM.MC_ACS_COORD)
            {
                lNames = model.Axes.Keys.ToList();
                IsAcsMode = true;
            }
            for (int i = 0; i < groupBlock.NumOfAxes; i++)
            {
                axisName = IsAcsMode ? lNames[i] : String.Format("{0}.{1}", target.Name, KinematicNamesHelper.Instance.GetKinematicNameByIndex(i));

                double[][] axisResValues = recordingData.Skip(resRowIdx).Take(numOfResultsRows).ToArray();
                resRowIdx += numOfResultsRows;

                SetDataToChartData(waitPointCount, ref maxAllPoints, ref pointsCount, axisName, axisResValues);
            }

        }
        #endregion //SetGroupDataToChartsData

        #region SetDataToChartData
        /// <summary>
        /// Pads an axis chart to the wait index with its held position and zero motion, then
        /// appends four recorded rows, or only pads when the rows are null.
        /// </summary>
        private void SetDataToChartData(int waitPointsCount,
                                                ref int maxAllPoints,
                                                ref int pointsCount, string axisName,
                                                double[][] recordingDataResults)
        {
            var chartData = RuntimeModel.ChartsData[axisName];

            #region fill wait points
            pointsCount = chartData.Velocity.Values.Count;
            FillWaitPoints(ref pointsCount, waitPointsCount, axisName, chartData);
            #endregion //fill wait points

            if (recordingDataResults != null)
            {
                int addedPoints = recordingDataResults[0].Length;
                int capacity = addedPoints;

                // With a share of 100,000, 99,000 existing points and 2,000 new ones give 101,000,
                // so the flag is set and nothing is appended.
                if (pointsCount + addedPoints > _max_signal_length)
                {
                    IsDataLengthOutOfLimit = true;
                    return;
                }

                // Rows are taken as position, velocity, acceleration and jerk, in that order.
                chartData.Position.Values.AddRange(recordingDataResults[0].Take(capacity));
                chartData.Velocity.Values.AddRange(recordingDataResults[1].Take(capacity));
                chartData.Acceleration.Values.AddRange(recordingDataResults[2].Take(capacity));
                chartData.Jerk.Values.AddRange(recordingDataResults[3].Take(capacity));
            }

            // Recounted from Velocity after padding and appending; maxAllPoints keeps the longest
            // signal of the run.
            pointsCount = chartData.Velocity.Values.Count;
            maxAllPoints = Math.Max(pointsCount, maxAllPoints);
        }
        #endregion //SetDataToChartData


        /// <summary>
        /// Does nothing once a chart already reaches the wait index; otherwise pads it with zero
        /// motion, holding the axis at its current start position unless ignorePosition is set.
        /// </summary>
        private void FillWaitPoints(ref int pointsCount, int waitPointCount, string axisName, ChartsDataObject chartData, bool ignorePosition = false)
        {
            if (pointsCount >= waitPointCount)
            {
                return;
            }
            double? startPos = null;
            if (!ignorePosition)
            {
                startPos = GetCurrentStartPosition(axisName);
            }
            AddWaitPoints(ref pointsCount, waitPointCount, chartData, startPos, 0, 0, 0);
        }

        /// <summary>
        /// Adds waitPointCount minus pointsCount copies of each value: at 200 points with a wait
        /// index of 500, 300 samples are added.
        /// </summary>
        private void AddWaitPoints(ref int pointsCount, int waitPointCount, ChartsDataObject chartData, double? currentPosition, double currentVelocity, double currentAcceleration, double currentJerk)
        {
            //add wait pos values
            int notCalclatedPointsCount = waitPointCount - pointsCount;
            // Without a position value only the three motion signals are padded.
            if (currentPosition.HasValue)
            {
                chartData.Position.Values.AddRange(Enumerable.Repeat(currentPosition.Value, notCalclatedPointsCount));
            }
            chartData.Velocity.Values.AddRange(Enumerable.Repeat(currentVelocity, notCalclatedPointsCount));
            chartData.Acceleration.Values.AddRange(Enumerable.Repeat(currentAcceleration, notCalclatedPointsCount));
            chartData.Jerk.Values.AddRange(Enumerable.Repeat(currentJerk, notCalclatedPointsCount));
        }


        /// <summary>
        /// Builds one time axis of capacity points and pads every non-empty chart to that length,
        /// so the signals end together.
        /// </summary>
        private void SetXValuesAndTopUpSignals(int capacity)
        {
            double x = 0;
            // RecordingResolution in cntrl cycles count, 
            // Actual cycle time in micro-seconds ( >> convert to seconds)
            double time = _actualCycleTime * 1e-06 * RuntimeModel.RecordingResolution;
            // With a 250 µs cycle and a resolution of 4, the step is 0.001 s and three points get
            // X values 0, 0.001 and 0.002.
            List<double> xAxisValues = new List<double>(capacity);
            for (int idx = 0; idx < capacity; idx++)
            {
                xAxisValues.Add(x);
                x += time;
            }

            ChartsDataObject cDataObj;
            int pointsCount;
            foreach (KeyValuePair<string, ChartsDataObject> opPair in RuntimeModel.ChartsData)
            {
                cDataObj = opPair.Value;
                pointsCount = cDataObj.Velocity.Values.Count;
                if (!_simulationActive)
                {
                    return;
                }
                // Empty charts are left empty rather than padded, but still receive the X values.
                if (pointsCount < capacity && pointsCount > 0)
                {
                    FillWaitPoints(ref pointsCount, capacity, opPair.Key, opPair.Value);
                }

                // All signals assigned here share this one list instance.
                cDataObj.Position.XValues = xAxisValues;
                cDataObj.Velocity.XValues = xAxisValues;
                cDataObj.Acceleration.XValues = xAxisValues;
                cDataObj.Jerk.XValues = xAxisValues;
            }
        }

        /// <summary>
        /// Empties or creates the value lists of all four signals of every chart, so each run
        /// starts from zero points.
        /// </summary>
        private void ResetChartsData()
        {
            foreach (ChartsDataObject cDataObj in RuntimeModel.ChartsData.Values)
            {
                if (cDataObj.Position.Values == null)
                {
                    cDataObj.Position.Values = new List<double>();
                }
                else
                {
                    cDataObj.Position.Values.Clear();
                }

                // XValues are only cleared here; after a completed run they are one list shared by
                // all signals, so clearing one empties it for all.
                if (cDataObj.Position.XValues != null)
                {
                    cDataObj.Position.XValues.Clear();
                }

                if (cDataObj.Velocity.Values == null)
                {
                    cDataObj.Velocity.Values = new List<double>();
                }
                else
                {
                    cDataObj.Velocity.Values.Clear();
                }

                if (cDataObj.Velocity.XValues != null)
                {
                    cDataObj.Velocity.XValues.Clear();
                }

                if (cDataObj.Acceleration.Values == null)
                {
                    cDataObj.Acceleration.Values = new List<double>();
                }
                else
                {
                    cDataObj.Acceleration.Values.Clear();
                }

                if (cDataObj.Acceleration.XValues != null)
                {
                    cDataObj.Acceleration.XValues.Clear();
                }

                if (cDataObj.Jerk.Values == null)
                {
                    cDataObj.Jerk.Values = new List<double>();
                }
                else
                {
                    cDataObj.Jerk.Values.Clear();
                }

                if (cDataObj.Jerk.XValues != null)
                {
                    cDataObj.Jerk.XValues.Clear();
                }
            }
        }

        /// <summary>
        /// Fills simConfig.StartPos from LevelStartPositions: one entry per axis for group nodes,
        /// else index 0 for the single axis.
        /// </summary>
        private void SetStartPosInSimConfiguration(MMCProfilerSimulatorConfiguration simConfig, SimulationBlock simulationBlock, SimulationTarget simulTarget)
        {
            if (simConfig.NodeType == NC_NODE_TYPE_ENUM.NC_GROUP)
            {
                GMASGroupTargetModel model = simulTarget.Target as GMASGroupTargetModel;
                List<string> lNames = model.Axes.Keys.ToList();
                bool IsAcsCmds = simulTarget.IsACS_Mode;

                uint numOfAxes = simConfig.NumAxesInGroup;
                for (int axisIdx = 0; axisIdx < (int)numOfAxes; axisIdx++)
                {
                    string axisName = IsAcsCmds ? lNames[axisIdx] : String.Format("{0}.{1}", simulTarget.Target.Name, KinematicNamesHelper.Instance.GetKinematicNameByIndex(axisIdx));
                    simConfig.StartPos[axisIdx] = GetCurrentStartPosition(axisName);
                }
                return;
            }

            simConfig.StartPos[0] = GetCurrentStartPosition(simulTarget.Target.Name);
        }

        /// <summary>
        /// Returns the last stored end position of the axis, or 0 when it has none.
        /// </summary>
        private double GetCurrentStartPosition(string axisName)
        {
            double currentAxisPosition = 0;
            if (RuntimeModel.LevelStartPositions.ContainsKey(axisName))
            {
                currentAxisPosition = RuntimeModel.LevelStartPositions[axisName];
            }
            return currentAxisPosition;
        }

        private void SetEndPositions(SimulationTarget simulTarget, double[] endPositions, GroupSimulationBlock gSimulationBlock)
        {
            if (endPositions == null) return;

            string axisName;
            List<string> lNames = null;
            if (simulTarget.IsACS_Mode)
            {
                GMASGroupTargetModel model = simulTarget.Target as GMASGroupTargetModel;
                lNames = model.Axes.Keys.ToList();
            }

            for (int i = 0; i < gSimulationBlock.NumOfAxes; i++)
            {
                if (simulTarget.IsACS_Mode)
                {
                    // for ACS groups we used the ACS axes names instead of the group axes names
                    axisName = lNames[i];
                }
                else
                {
                    axisName = String.Format("{0}.{1}", simulTarget.Target.Name, KinematicNamesHelper.Instance.GetKinematicNameByIndex(i));
                }
                // Later blocks overwrite earlier ones, so LevelStartPositions holds the latest end
                // position per axis name.
                RuntimeModel.LevelStartPositions[axisName] = endPositions[i];
            }
        }
        #endregion //Misc methods
        #endregion //Private methods

        #region Error Handling
        /// <summary>
        /// Returns true only for an MMCException that did not convert into a device error; such a
        /// case is still displayed when referWarningAsError is set.
        /// </summary>
        public bool HandleError(Exception ex, SimulationRuntimeModel runtimeModel, string commandName, bool referWarningAsError = false)
        {
            bool err = false;
            MMCException mmcException = ex as MMCException;

            DeviceErrorMessage deviceErrorMessage;
            if (mmcException != null && runtimeModel != null)
            {
                // 1) try to convert to device error
                var result = mmcException.MMCError;

                bool converted = DeviceErrorProcessor.Instance.CreateMaestroError(mmcException, runtimeModel.SelectedGmasTarget.Version, out deviceErrorMessage);
                // error returned
                err = converted && deviceErrorMessage.IsError;
                if (err || referWarningAsError)
                {
                    HandleError(deviceErrorMessage, commandName);
                }
            }
            else
            {
                // Exceptions that are not MMCException, or any exception without a runtime model,
                // get the generic failure message and count as errors.
                log.Error("Simulation Failure, the exception: ", ex);
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.InvalidInputValues, true, "GeneralFailureRun");
                err = true;
            }

            return !err;
        }

        /// <summary>
        /// Converts a negative profiler return code into a device error message and displays it.
        /// </summary>
        public void HandleError(int errorID, SimulationRuntimeModel runtimeModel)
        {
            string commandName = "";
            bool err = false;
            DeviceErrorMessage deviceErrorMessage;
            // Error codes that the personality cannot convert are shown as a general failure,
            // and their callers still end the run.
            bool converted = DeviceErrorProcessor.Instance.CreateErrorFromMaestroPersonality(errorID, runtimeModel.SelectedGmasTarget.Version, out deviceErrorMessage);

            err = converted;
            if (err)
            {
                HandleError(deviceErrorMessage, commandName);
            }
            else
            {
                log.Error("Simulation Failure, unconverted error: " + errorID);
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.InvalidInputValues, true, "GeneralFailureRun");
                IsRunSucceed = false;
            }
        }

        /// <summary>
        /// Replaces the message with the simulation-failed text, prepends generic or command-named
        /// details to the device's own details, forces IsError, shows and logs it, and marks the
        /// run as failed.
        /// </summary>
        public void HandleError(DeviceErrorMessage errorMessage, string commandName)
        {
            errorMessage.ErrorMessage = Resources.SimulationFailedError;
            string oldDetails = errorMessage.Details;
            string newDetails = "";
            if (String.IsNullOrEmpty(commandName))
            {
                newDetails = Resources.SimulationFailedDetails;
            }
            else
            {
                newDetails = String.Format(Resources.SimulationFailedInCommandDetails, commandName);
            }

            errorMessage.Details = newDetails + oldDetails;
            errorMessage.IsError = true;
            ErrorDispatchingService.Instance.ShowErrorMessage(errorMessage);

            log.Error("Simulation Failure, The error: " + errorMessage.ErrorMessage);

            IsRunSucceed = false;
        }
        #endregion //Error Handling


        #endregion //Methods
    }
}
