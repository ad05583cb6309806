using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using Common.Logging;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Communication.GMAS;
using SyreLio.Core.Base.Threading;
using SyreLio.ErrorMapping.Model;
using SyreLio.ErrorMapping.Model.Editing;
using SyreLio.ErrorMapping.Model.Experiment;
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.ErrorMapping.ViewModel.Commands
{
    /// <summary>
    /// The measuring run of the error mapping tool on its target, on a thread of its own. For
    /// every point of the table, in the order the experiment's Position names and as many times
    /// as its NumberOfRuns, the axes move to the point (a drive: PA and BG until MS tells it
    /// stands; a controller: each dimension's target axis moves to its coordinate until it
    /// stands still), wait the dwell time, and the error of the corrected axis is the mean of
    /// SamplesNumber readings of reference x ConversionFactor - its position feedback. The
    /// reference is what the experiment's CommandText answers (PY, the auxiliary position, when
    /// none is given): on a drive the drive itself, on a controller the network drive its
    /// DirectAccessDriveName names (the corrected axis when none). An experiment runs with the
    /// table disabled and gives each point the correction: ErrCorrValueOffset - error, averaged
    /// over the runs; a drive's experiment that does not measure the table's own points passes
    /// its results to the table's points at the same positions. A verification runs a copy of
    /// the table with the table enabled and gives each point the error left, flagged where it
    /// exceeds the allowed error. The ribbon offers Pause and Stop in the Pause state and
    /// Continue and Stop in InProgress, so a running measurement is in the Pause state and a
    /// paused one InProgress. A run that ends leaves Finished, a stopped one Idle, and the tool
    /// raises ExperimentEnded.
    /// </summary>
    internal sealed class ErrorMappingExperiment
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ErrorMappingExperiment));

        private const int Timeout = 1000;
        private const int StandStillTimeout = 60000;
        private const int PollInterval = 20;

        private readonly ErrorMapingToolViewModel _toolModel;
        private readonly ErrorMappingRuntimeModel _run;
        private readonly ExperimentDataModel _experiment;
        private readonly ExperimentTableParameters _parameters;
        private readonly List<KeyValuePair<CellData, double[]>> _points = new List<KeyValuePair<CellData, double[]>>();
        private readonly Stopwatch _clock = new Stopwatch();
        private SingleAxisTargetModel _drive;
        private readonly List<MMCSingleAxis> _axes = new List<MMCSingleAxis>();
        private MMCSingleAxis _correctedAxis;
        private MMCSingleAxis _referenceNode;

        private ErrorMappingExperiment(ErrorMapingToolViewModel toolModel, ErrorMappingRuntimeModel run)
        {
            _toolModel = toolModel;
            _run = run;
            _experiment = toolModel.Model.ExperimentModel;
            _parameters = _experiment.ErrorCorrectionTableParametersFirst;
        }

        /// <summary>
        /// Starts an experiment on the tool's table, or a verification of it, on the tool's
        /// connected target.
        /// </summary>
        public static void Start(ErrorMapingToolViewModel toolModel, bool verification)
        {
            var run = new ErrorMappingRuntimeModel
            {
                Model = toolModel.Model,
                SelectedTarget = toolModel.SelectedTarget,
                IsDrive = toolModel.IsDrive,
                IsVerification = verification,
                EditingModelParametersFirst = toolModel.Model.EditingModelSelected,
            };
            run.EditingModelParametersSecond = verification
                ? ErrorMappingUtility.CreateVerificationTable(run.EditingModelParametersFirst)
                : run.EditingModelParametersFirst;
            if (verification)
            {
                toolModel.Model.ExperimentModel.ErrorCorrectionTableParametersFirst.VerificationEditingModelParameters = run.EditingModelParametersSecond;
                toolModel.Model.VerificationEditingModel = run.EditingModelParametersSecond;
                toolModel.UpdateSelectedViewModel();
            }
            toolModel.RunTimeModel = run;

            var experiment = new ErrorMappingExperiment(toolModel, run);
            experiment.State = ExperimentStates.Pause;
            run.IsThreadRunning = true;
            new Thread(experiment.Run) { IsBackground = true, Name = "ErrorMappingExperiment" }.Start();
        }

        /// <summary>
        /// Pauses the running experiment or verification of the tool, or continues it.
        /// </summary>
        public static void Pause(ErrorMapingToolViewModel toolModel, bool pause)
        {
            ErrorMappingRuntimeModel run = toolModel.RunTimeModel;
            if (run == null || !run.IsThreadRunning || toolModel.Model.ExperimentModel == null)
            {
                return;
            }
            var experiment = new ErrorMappingExperiment(toolModel, run);
            if (experiment.State == (pause ? ExperimentStates.Pause : ExperimentStates.InProgress))
            {
                experiment.State = pause ? ExperimentStates.InProgress : ExperimentStates.Pause;
            }
        }

        /// <summary>
        /// The error read where the axes of the tool's table stand now.
        /// </summary>
        public static double ReadError(ErrorMapingToolViewModel toolModel)
        {
            var run = new ErrorMappingRuntimeModel
            {
                Model = toolModel.Model,
                SelectedTarget = toolModel.SelectedTarget,
                IsDrive = toolModel.IsDrive,
                EditingModelParametersFirst = toolModel.Model.EditingModelSelected,
                EditingModelParametersSecond = toolModel.Model.EditingModelSelected,
            };
            var experiment = new ErrorMappingExperiment(toolModel, run);
            experiment.Connect();
            return experiment.ReadError();
        }

        private ExperimentStates State
        {
            get { return _run.IsVerification ? _experiment.VerificationState : _experiment.ExperimentState; }
            set
            {
                if (_run.IsVerification)
                    _experiment.VerificationState = value;
                else
                    _experiment.ExperimentState = value;
            }
        }

        private void Run()
        {
            Exception failure = null;
            _clock.Start();
            try
            {
                CollectPoints();
                Connect();
                PrepareMotion();
                if (_run.EditingModelParametersFirst.IsEnable != _run.IsVerification)
                {
                    ErrorMappingDevice.SetEnable(_run, _run.EditingModelParametersFirst, _run.IsVerification);
                    _run.IsEnableChanged = true;
                }
                Measure();
                _run.IsDone = !_run.IsStopping;
                if (_run.IsDone)
                {
                    DispatchService.Invoke(Finish);
                }
            }
            catch (Exception ex)
            {
                failure = ex;
            }

            try
            {
                if (_run.IsEnableChanged)
                {
                    ErrorMappingDevice.SetEnable(_run, _run.EditingModelParametersFirst, !_run.IsVerification);
                }
            }
            catch (Exception ex)
            {
                failure = failure ?? ex;
            }

            _run.IsThreadRunning = false;
            DispatchService.Invoke(() =>
            {
                State = _run.IsDone ? ExperimentStates.Finished : ExperimentStates.Idle;
                _run.IsStopping = false;
                if (failure != null)
                {
                    try
                    {
                        ErrorMappingDevice.ShowError(failure, _run.SelectedTarget);
                    }
                    catch (Exception ex)
                    {
                        log.Error("The error mapping failure could not be shown", ex);
                    }
                }
                _toolModel.OnExperimentEnded();
            });
        }

        /// <summary>
        /// Takes the points to measure, each with its cell and its coordinates, in the order the
        /// experiment's Position names.
        /// </summary>
        private void CollectPoints()
        {
            var drive = _run.EditingModelParametersSecond as DriveErrorMappingEditingModel;
            var gmas = _run.EditingModelParametersSecond as GMASErrorTableModel;
            if (drive != null)
            {
                Dimension1 cells = drive.ListDimension;
                if (!_run.IsVerification && !_experiment.OnTableGridPoints)
                {
                    cells = ErrorMappingUtility.CreateDriveTable(drive.ExperimentErrorTableModel, null);
                    DispatchService.Invoke(() => drive.ExperimentListDimension = cells);
                }
                for (int i = 0; cells != null && i < cells.Count; i++)
                {
                    _points.Add(new KeyValuePair<CellData, double[]>(cells[i], new[] { cells.Headers[i] }));
                }
            }
            else if (gmas != null && gmas.Table3Dimension != null)
            {
                int dimensions = gmas.ErrorTableModel.Count;
                Dimension3 table = gmas.Table3Dimension;
                for (int z = 0; z < table.Count; z++)
                    for (int y = 0; y < table[z].Count; y++)
                        for (int x = 0; x < table[z][y].Count; x++)
                        {
                            if (!table[z][y][x].IsZeroPadding)
                            {
                                var coordinates = new[] { table[z][y].Headers[x], table[z].Headers[y], table.Headers[z] };
                                _points.Add(new KeyValuePair<CellData, double[]>(table[z][y][x], coordinates.Take(dimensions).ToArray()));
                            }
                        }
            }

            if (_parameters.Position == PositionEnum.EndPosition)
            {
                _points.Reverse();
            }
        }

        /// <summary>
        /// Takes the drive, or the controller's axes that move along the table's dimensions, the
        /// axis the table corrects and the drive that reads the reference.
        /// </summary>
        private void Connect()
        {
            var gmas = _run.EditingModelParametersSecond as GMASErrorTableModel;
            if (gmas == null)
            {
                _drive = ErrorMappingDevice.Drive(_run);
                return;
            }

            GMASCommunicationTCP controller = ErrorMappingDevice.Controller(_run);
            foreach (GmasErrorDimensionTableModel dimension in gmas.ErrorTableModel)
            {
                _axes.Add(Axis(controller, dimension.TargetAxisName));
            }
            _correctedAxis = Axis(controller, gmas.TargetAxisName);
            _referenceNode = string.IsNullOrEmpty(_parameters.DirectAccessDriveName)
                ? _correctedAxis : Axis(controller, _parameters.DirectAccessDriveName);
        }

        /// <summary>
        /// Turns the motor on (a drive also takes the experiment's speed, acceleration and
        /// deceleration; a controller's axes take them with each move).
        /// </summary>
        private void PrepareMotion()
        {
            if (_drive != null)
            {
                if (ErrorMappingDevice.Query(_drive, "MO") == 0)
                {
                    ErrorMappingDevice.Send(_drive, "MO=1");
                }
                ExperimentAxisMotionParams motion = _experiment.AxisMotionParams;
                if (motion != null && motion.Velocity > 0)
                    ErrorMappingDevice.Send(_drive, "SP=" + Text(motion.Velocity));
                if (motion != null && motion.Acceleration > 0)
                    ErrorMappingDevice.Send(_drive, "AC=" + Text(motion.Acceleration));
                if (motion != null && motion.Deceleration > 0)
                    ErrorMappingDevice.Send(_drive, "DC=" + Text(motion.Deceleration));
                return;
            }
            foreach (MMCSingleAxis axis in _axes)
            {
                if ((axis.ReadStatus() & (uint)MC_STATE_SINGLE.MC_STATE_DISABLED) != 0)
                {
                    axis.PowerOn(MC_BUFFERED_MODE_ENUM.MC_BUFFERED_MODE);
                }
            }
        }

        private static MMCSingleAxis Axis(GMASCommunicationTCP controller, string name)
        {
            MMCSingleAxis axis = string.IsNullOrEmpty(name) ? null : controller.GetSingleAxisInstance(name);
            if (axis == null)
            {
                throw new ErrorMappingException("MissingAxis", name ?? string.Empty);
            }
            return axis;
        }

        private void Measure()
        {
            int runs = Math.Max(1, _experiment.NumberOfRuns);
            int samples = Math.Max(1, (int)_experiment.SamplesNumber);
            var sums = new double[_points.Count];
            int done = 0;
            for (int run = 1; run <= runs; run++)
            {
                for (int i = 0; i < _points.Count; i++)
                {
                    if (!WaitWhilePaused() || !MoveTo(_points[i].Value))
                    {
                        return;
                    }
                    Thread.Sleep((int)Math.Max(0, _experiment.DwellTime));

                    double error = 0;
                    for (int sample = 0; sample < samples; sample++)
                    {
                        error += ReadError();
                    }
                    error /= samples;
                    sums[i] += _run.IsVerification ? error : _parameters.ErrCorrValueOffset - error;

                    CellData cell = _points[i].Key;
                    double value = sums[i] / run;
                    double past = _clock.Elapsed.TotalMilliseconds;
                    done++;
                    DispatchService.Invoke(() =>
                    {
                        cell.Value = value;
                        _experiment.PastTime = past;
                        _experiment.AllTime = past / done * runs * _points.Count;
                    });
                }
            }
        }

        /// <summary>
        /// The error at the point the axes stand at: reference x conversion factor - position.
        /// </summary>
        private double ReadError()
        {
            string reference = string.IsNullOrEmpty(_parameters.CommandText) ? "PY" : _parameters.CommandText;
            if (_drive != null)
            {
                return ErrorMappingDevice.Query(_drive, reference) * _parameters.ConversionFactor - ErrorMappingDevice.Query(_drive, "PX");
            }
            return _referenceNode.SendFloatCmdViaSDO(reference, Timeout) * _parameters.ConversionFactor
                - _correctedAxis.GetParameter(MMC_PARAMETER_LIST_ENUM.MMC_ACTUAL_POSITION, 0);
        }

        /// <summary>
        /// Waits while the run is paused; false once it is to stop.
        /// </summary>
        private bool WaitWhilePaused()
        {
            while (State == ExperimentStates.InProgress && !_run.IsStopping)
            {
                Thread.Sleep(PollInterval);
            }
            return !_run.IsStopping;
        }

        /// <summary>
        /// Moves the axes to the point and waits until they stand; false when the run is stopped
        /// on the way (the axes are stopped then).
        /// </summary>
        private bool MoveTo(double[] point)
        {
            if (_drive != null)
            {
                ErrorMappingDevice.Send(_drive, "PA=" + Text(point[0]));
                ErrorMappingDevice.Send(_drive, "BG");
            }
            else
            {
                ExperimentAxisMotionParams motion = _experiment.AxisMotionParams ?? new ExperimentAxisMotionParams();
                for (int i = 0; i < _axes.Count; i++)
                {
                    _axes[i].MoveAbsolute(point[i], (float)motion.Velocity, (float)motion.Acceleration, (float)motion.Deceleration,
                        motion.Jerk, MC_DIRECTION_ENUM.MC_DEFAULT_DIRECTION, MC_BUFFERED_MODE_ENUM.MC_BUFFERED_MODE);
                }
            }

            var waited = Stopwatch.StartNew();
            while (!StandsStill())
            {
                if (_run.IsStopping)
                {
                    if (_drive != null)
                        ErrorMappingDevice.Send(_drive, "ST");
                    else
                        _axes.ForEach(axis => axis.Stop(MC_BUFFERED_MODE_ENUM.MC_ABORTING_MODE));
                    return false;
                }
                if (waited.ElapsedMilliseconds > StandStillTimeout)
                {
                    throw new ErrorMappingException("StandStillTimeOut");
                }
                Thread.Sleep(PollInterval);
            }
            return true;
        }

        private bool StandsStill()
        {
            if (_drive != null)
            {
                return ErrorMappingDevice.Query(_drive, "MS") == 0;
            }
            return _axes.All(axis => (axis.ReadStatus() & (uint)MC_STATE_SINGLE.MC_STATE_STAND_STILL) != 0);
        }

        /// <summary>
        /// A drive's experiment on points of its own gives its results to the table's points at
        /// the same positions; a verification flags the points whose error exceeds the allowed
        /// one.
        /// </summary>
        private void Finish()
        {
            var drive = _run.EditingModelParametersSecond as DriveErrorMappingEditingModel;
            if (!_run.IsVerification && drive != null && !_experiment.OnTableGridPoints && drive.ListDimension != null)
            {
                foreach (var point in _points)
                {
                    int index = drive.ListDimension.Headers.IndexOf(point.Value[0]);
                    if (index >= 0 && index < drive.ListDimension.Count)
                    {
                        drive.ListDimension[index].Value = point.Key.Value;
                    }
                }
            }
            if (_run.IsVerification)
            {
                _experiment.AllowedError = _experiment.AllowedError;
            }
        }

        private static string Text(double value)
        {
            return value.ToString("R", CultureInfo.InvariantCulture);
        }
    }
}
