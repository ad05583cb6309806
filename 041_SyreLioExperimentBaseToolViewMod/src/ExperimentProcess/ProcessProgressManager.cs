using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using SyreLio.Core.Base;
using SyreLio.ExperimentBaseTool.Model;
using SyreLio.ExperimentBaseTool.Model.ExperimentProcess;
using SyreLio.ExperimentBaseTool.Model.Params;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.ExperimentBaseTool.ViewModel.ExperimentProcess
{
    /// <summary>
    /// Keeps the progress of one experiment run in the runtime model's ProcessProgressRuntimeModel
    /// and shows it in the process model's entire and current progress. Times are in milliseconds.
    /// Each test gets a TestProgressModel whose base-target moves are estimated from the distance
    /// to each base position; measured activity times replace the estimates as the run goes on.
    /// A manager built from an old one (on resume) keeps the old statistics and counts the time
    /// already run as TimeBeforePause, with only the tests still to run.
    /// </summary>
    public abstract class ProcessProgressManager : IProcessProgressManager
    {
        private const int RefreshInterval = 200;

        private readonly object _locker = new object();
        private readonly Stopwatch _processStopwatch = new Stopwatch();
        private readonly Stopwatch _testStopwatch = new Stopwatch();
        private readonly ConcurrentDictionary<ProgressBaseModel, Stopwatch> _activities = new ConcurrentDictionary<ProgressBaseModel, Stopwatch>();
        private Timer _timer;
        private TestProgressModel _currentTestProgress;

        protected ExperimentRuntimeModel RuntimeModel { get; private set; }

        protected ProcessProgressRuntimeModel ProgressRuntimeModel
        {
            get { return RuntimeModel.ProcessProgressRuntimeModel; }
        }

        /// <summary>
        /// Milliseconds the experiment has run so far, pauses left out.
        /// </summary>
        public double PastTime
        {
            get { return ProgressRuntimeModel.TimeBeforePause + _processStopwatch.Elapsed.TotalMilliseconds; }
        }

        protected ProcessProgressManager(ExperimentRuntimeModel runtimeModel, IProcessProgressManager oldProcessProgressManager)
        {
            RuntimeModel = runtimeModel;
            ProcessProgressManager oldManager = oldProcessProgressManager as ProcessProgressManager;
            ProcessProgressRuntimeModel progressRuntimeModel = runtimeModel.ProcessProgressRuntimeModel;
            if (oldManager == null || progressRuntimeModel == null)
            {
                progressRuntimeModel = new ProcessProgressRuntimeModel
                {
                    BeforeExperimentProgress = new ProgressModel(),
                    AfterExperimentProgress = new ProgressModel()
                };
                runtimeModel.ProcessProgressRuntimeModel = progressRuntimeModel;
            }
            else
            {
                oldManager.StopTimer();
                progressRuntimeModel.TimeBeforePause = oldManager.PastTime;
                progressRuntimeModel.AllTestsProgress = new Dictionary<ExpStepResultModel, TestProgressModel>();
            }

            CreateTestsProgress(oldManager == null ? null : runtimeModel.FirstExperimentStepOnResume);
        }

        #region IProcessProgressManager

        public virtual void StartProgress()
        {
            lock (_locker)
            {
                if (ProgressRuntimeModel.StartTime == null)
                {
                    ProgressRuntimeModel.StartTime = DateTime.Now;
                }
                ProgressRuntimeModel.PausedTime = null;
                _processStopwatch.Start();
                if (_currentTestProgress != null)
                {
                    _testStopwatch.Start();
                }
                foreach (Stopwatch stopwatch in _activities.Values)
                {
                    stopwatch.Start();
                }
                if (_timer == null)
                {
                    _timer = new Timer(state => RefreshProgress(), null, 0, RefreshInterval);
                }
            }
        }

        public virtual void ResumeProgress()
        {
            StartProgress();
        }

        public virtual void StopProgress(bool isCompleted)
        {
            lock (_locker)
            {
                StopTimer();
                _processStopwatch.Stop();
                _testStopwatch.Stop();
                foreach (Stopwatch stopwatch in _activities.Values)
                {
                    stopwatch.Stop();
                }
                ProgressRuntimeModel.PausedTime = DateTime.Now;
            }

            RefreshProgress();
            if (isCompleted)
            {
                ProcessProgressModel entireProgress = GetProcessModel().EntireProcessProgress;
                if (entireProgress != null)
                {
                    entireProgress.ProgressAllTime = PastTime;
                }
            }
        }

        public ProgressBaseModel UpdateActivityStart(ITargetModel target, ExperimentActivityType experimentActivityType, int currentRepetition = 0, bool isBackDirection = false)
        {
            ProgressBaseModel activityProgress = null;
            switch (experimentActivityType)
            {
                case ExperimentActivityType.BeforeExperiment:
                    activityProgress = ProgressRuntimeModel.BeforeExperimentProgress;
                    break;
                case ExperimentActivityType.Other:
                    activityProgress = ProgressRuntimeModel.AfterExperimentProgress;
                    break;
                case ExperimentActivityType.MoveToBasePositions:
                    if (_currentTestProgress != null)
                    {
                        activityProgress = _currentTestProgress.BaseTargetsProgress;
                    }
                    break;
                case ExperimentActivityType.MovingToBasePosition:
                    if (_currentTestProgress != null && _currentTestProgress.BaseTargetsProgress != null && target != null)
                    {
                        StatisticsProgressModel targetProgress;
                        if (_currentTestProgress.BaseTargetsProgress.ChildrenProgress.TryGetValue(target, out targetProgress))
                        {
                            activityProgress = targetProgress;
                        }
                    }
                    break;
                default:
                    if (_currentTestProgress != null)
                    {
                        activityProgress = GetActualExperimentProgress(_currentTestProgress, currentRepetition, isBackDirection);
                    }
                    break;
            }

            if (activityProgress != null)
            {
                Stopwatch stopwatch = new Stopwatch();
                _activities[activityProgress] = stopwatch;
                if (_processStopwatch.IsRunning)
                {
                    stopwatch.Start();
                }
            }

            return activityProgress;
        }

        public void UpdateActivityEnd(ProgressBaseModel activityProgress)
        {
            Stopwatch stopwatch;
            if (activityProgress != null && _activities.TryRemove(activityProgress, out stopwatch))
            {
                stopwatch.Stop();
                activityProgress.ActualProgressTime = stopwatch.Elapsed.TotalMilliseconds;
            }
        }

        public void UpdateTestStart(ExpStepResultModel experimentStepResult)
        {
            TestProgressModel testProgress = null;
            if (experimentStepResult != null && !ProgressRuntimeModel.AllTestsProgress.TryGetValue(experimentStepResult, out testProgress))
            {
                testProgress = CreateTestProgressModel(experimentStepResult.ExpStepModel, GetCurrentPositions());
                ProgressRuntimeModel.AllTestsProgress[experimentStepResult] = testProgress;
            }

            lock (_locker)
            {
                _currentTestProgress = testProgress;
                if (testProgress != null)
                {
                    testProgress.StartTime = DateTime.Now;
                }
                _testStopwatch.Reset();
                if (_processStopwatch.IsRunning)
                {
                    _testStopwatch.Start();
                }
            }

            ProcessProgressModel currentProgress = GetProcessModel().CurrentProcessProgress;
            if (currentProgress != null)
            {
                currentProgress.Reset();
            }
            RefreshProgress();
        }

        #endregion

        #region Overridables

        /// <summary>
        /// The progress model of one test; subclasses return their own kind.
        /// </summary>
        protected virtual TestProgressModel GetNewTestProgressModel()
        {
            return new TestProgressModel();
        }

        /// <summary>
        /// Builds the progress of one test: a statistics entry for the move of each base target to
        /// its base position in the step. targetPositions holds the position of each axis before
        /// the step and is moved on to the step's base positions.
        /// </summary>
        protected virtual TestProgressModel CreateTestProgressModel(ExpStepModel experimentStep, IDictionary<ITargetModel, double> targetPositions)
        {
            TestProgressModel testProgressModel = GetNewTestProgressModel();
            ExperimentSettingsModel settings = RuntimeModel.ExperimentModel.ExperimentSettings;
            if (experimentStep == null || settings == null || settings.BaseTargets == null)
            {
                return testProgressModel;
            }

            foreach (ITargetModel target in settings.BaseTargets.ToList())
            {
                AxisMotionParams axisMotionParams;
                settings.AxesMotionParamsDic.TryGetValue(target, out axisMotionParams);
                double? distance = null;
                IList<double> distances = null;
                GMASGroupTargetModel group = target as GMASGroupTargetModel;
                if (group != null)
                {
                    distances = new List<double>();
                    foreach (string axisName in group.Axes.Keys)
                    {
                        distances.Add(MoveToBasePosition(experimentStep, axisName, targetPositions));
                    }
                }
                else
                {
                    distance = MoveToBasePosition(experimentStep, target.Name, targetPositions);
                }

                MovementStatisticsModel statisticsModel = CreateProgressTimeStatisticsModel(target, distance, distances, axisMotionParams);
                testProgressModel.BaseTargetsProgress.ChildrenProgress[target] = new StatisticsProgressModel(statisticsModel);
            }

            return testProgressModel;
        }

        /// <summary>
        /// The progress of the test's own activity (a target motion, an identification), or null.
        /// </summary>
        protected virtual ProgressBaseModel GetActualExperimentProgress(TestProgressModel testProgressModel, int currentRepetition = 0, bool isBackDirection = false)
        {
            return null;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// The statistics of the same movement (target, distances and motion parameters) are
        /// shared by every run of it, so measured times of one run estimate the next. A new
        /// movement is estimated from its motion profile.
        /// </summary>
        protected MovementStatisticsModel CreateProgressTimeStatisticsModel(ITargetModel target, double? distance, IList<double> distances, AxisMotionParams axisMotionParams)
        {
            TargetMovementKey key = new TargetMovementKey(target, distance, distances, axisMotionParams);
            lock (_locker)
            {
                MovementStatisticsModel statisticsModel = ProgressRuntimeModel.ProgressTimeStatistics.FirstOrDefault(x => key.Equals(x.TargetMovementKey));
                if (statisticsModel == null)
                {
                    statisticsModel = new MovementStatisticsModel(key);
                    double estimatedTime = 0;
                    if (distance.HasValue)
                    {
                        estimatedTime = EstimateMovementTime(distance.Value, axisMotionParams);
                    }
                    if (distances != null && distances.Count > 0)
                    {
                        estimatedTime = distances.Max(d => EstimateMovementTime(d, axisMotionParams));
                    }
                    statisticsModel.EstimatedTime = estimatedTime;
                    ProgressRuntimeModel.ProgressTimeStatistics.Add(statisticsModel);
                }
                return statisticsModel;
            }
        }

        /// <summary>
        /// Milliseconds a move of the distance takes on a trapezoid velocity profile (a triangle
        /// when the top speed is not reached); 0 without usable motion parameters.
        /// </summary>
        protected static double EstimateMovementTime(double distance, AxisMotionParams axisMotionParams)
        {
            distance = Math.Abs(distance);
            if (axisMotionParams == null || distance == 0 || axisMotionParams.Velocity <= 0 ||
                axisMotionParams.Acceleration <= 0 || axisMotionParams.Deceleration <= 0)
            {
                return 0;
            }

            double velocity = axisMotionParams.Velocity;
            double acceleration = axisMotionParams.Acceleration;
            double deceleration = axisMotionParams.Deceleration;
            double rampsDistance = velocity * velocity / (2 * acceleration) + velocity * velocity / (2 * deceleration);
            double seconds;
            if (rampsDistance <= distance)
            {
                seconds = velocity / acceleration + velocity / deceleration + (distance - rampsDistance) / velocity;
            }
            else
            {
                double peakVelocity = Math.Sqrt(2 * distance * acceleration * deceleration / (acceleration + deceleration));
                seconds = peakVelocity / acceleration + peakVelocity / deceleration;
            }
            return seconds * 1000;
        }

        #endregion

        #region Private Methods

        private void CreateTestsProgress(ExpStepResultModel firstStepResult)
        {
            ExperimentDataModel experimentData = RuntimeModel.ExperimentModel.ExperimentData;
            if (experimentData == null || experimentData.ExperimentStepsResults == null)
            {
                return;
            }

            IDictionary<ITargetModel, double> targetPositions = GetCurrentPositions();
            bool include = firstStepResult == null;
            foreach (ExpStepResultModel stepResult in experimentData.ExperimentStepsResults)
            {
                include = include || stepResult == firstStepResult;
                if (include)
                {
                    ProgressRuntimeModel.AllTestsProgress[stepResult] = CreateTestProgressModel(stepResult.ExpStepModel, targetPositions);
                }
            }
        }

        private IDictionary<ITargetModel, double> GetCurrentPositions()
        {
            IDictionary<ITargetModel, double> positions = new Dictionary<ITargetModel, double>();
            ExperimentAxesPositions axesPositions = RuntimeModel.ExperimentAxesPositions;
            if (axesPositions != null && axesPositions.AxesPositions != null)
            {
                foreach (AxisPosition axisPosition in axesPositions.AxesPositions.ToList())
                {
                    if (axisPosition != null && axisPosition.Target != null && axisPosition.HasPos)
                    {
                        positions[axisPosition.Target] = axisPosition.Position;
                    }
                }
            }
            return positions;
        }

        /// <summary>
        /// Distance from the axis's position to its base position in the step, 0 when the step
        /// holds none; the position is moved on to the base position.
        /// </summary>
        private static double MoveToBasePosition(ExpStepModel experimentStep, string axisName, IDictionary<ITargetModel, double> targetPositions)
        {
            if (experimentStep.Values == null)
            {
                return 0;
            }

            foreach (KeyValuePair<object, DoubleValue> value in experimentStep.Values.ToList())
            {
                ExperimentBaseTarget baseTarget = value.Key as ExperimentBaseTarget;
                if (baseTarget != null && baseTarget.Target != null && baseTarget.Target.Name == axisName &&
                    value.Value != null && value.Value.Value.HasValue)
                {
                    double basePosition = value.Value.Value.Value;
                    ITargetModel axis = targetPositions.Keys.FirstOrDefault(x => x.Name == axisName) ?? baseTarget.Target;
                    double position;
                    double distance = targetPositions.TryGetValue(axis, out position) ? Math.Abs(basePosition - position) : 0;
                    targetPositions[axis] = basePosition;
                    return distance;
                }
            }

            return 0;
        }

        private ExperimentProcessModel GetProcessModel()
        {
            return RuntimeModel.ExperimentModel.ExperimentProcess;
        }

        private void StopTimer()
        {
            lock (_locker)
            {
                if (_timer != null)
                {
                    _timer.Dispose();
                    _timer = null;
                }
            }
        }

        /// <summary>
        /// Moves the running activities' elapsed times into their progress models, then shows the
        /// elapsed and total times of the experiment and of the current test.
        /// </summary>
        private void RefreshProgress()
        {
            try
            {
                foreach (KeyValuePair<ProgressBaseModel, Stopwatch> activity in _activities.ToList())
                {
                    IProgressTraceDuringTime traced = activity.Key as IProgressTraceDuringTime;
                    if (traced != null)
                    {
                        traced.DuringMovementTime = activity.Value.Elapsed.TotalMilliseconds;
                    }
                }

                ExperimentProcessModel processModel = GetProcessModel();
                if (processModel == null)
                {
                    return;
                }

                double pastTime = PastTime;
                if (processModel.EntireProcessProgress != null)
                {
                    processModel.EntireProcessProgress.ProgressAllTime = Math.Max(ProgressRuntimeModel.AllTime, pastTime);
                    processModel.EntireProcessProgress.ProgressPastTime = pastTime;
                }

                TestProgressModel testProgress = _currentTestProgress;
                if (testProgress != null && processModel.CurrentProcessProgress != null)
                {
                    double testPastTime = testProgress.TimeBeforePause + _testStopwatch.Elapsed.TotalMilliseconds;
                    processModel.CurrentProcessProgress.ProgressAllTime = Math.Max(testProgress.AllTime, testPastTime);
                    processModel.CurrentProcessProgress.ProgressPastTime = testPastTime;
                }
            }
            catch (Exception ex)
            {
                log.Warn("Experiment progress refresh failed", ex);
            }
        }

        #endregion

        private static readonly Common.Logging.ILog log = Common.Logging.LogManager.GetLogger(typeof(ProcessProgressManager));
    }
}
