/*
 * Moves a single network axis to a target position, either absolute or relative, as one step of an
 * experiment process. The class supplies the base step's hooks: the error and standby status
 * masks, Move, Stop, LogCurrentPosition and GetBoolParameter, all acting on one axis handle.
 * ExecuteStep first resolves that handle from the selected Maestro's TCP communication by the
 * target's name, then hands control to the inherited MoveAndWait. Move, Stop and GetBoolParameter
 * read _axis, so they rely on ExecuteStep having set it.
 */
using Common.Logging;
using SyreLio.Communication.GMAS;
using SyreLio.ExperimentBaseTool.Model;
using SyreLio.ExperimentBaseTool.Model.ExperimentProcess;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using System;
using System.Linq;

namespace SyreLio.ExperimentBaseTool.ViewModel.ExperimentProcess.ExperimentCommandSteps
{
    public class MoveAxisCommandStep : MoveMaestroChildCommandStep
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(MoveAxisCommandStep));
        /// <summary>
        /// Holds the end position for an absolute move or the offset for a relative one; it is also
        /// logged as the target position when the move starts.
        /// </summary>
        double _position;

        GMASNetworkTargetModel _networkTarget;
        /// <summary>
        /// Stays null until ExecuteStep looks the axis up, and every axis call in this class goes
        /// through it.
        /// </summary>
        MMCSingleAxis _axis;

        public MoveAxisCommandStep(double position, GMASNetworkTargetModel networkTarget, AxisMotionParams axisMotionParams, bool isRelatiivePosition = false)
            : base()
        {
            _position = position;
            _networkTarget = networkTarget;
            AxisMotionParams = axisMotionParams;
            IsRelatiivePosition = isRelatiivePosition;
        }

        /// <summary>
        /// An axis counts as failed when either the error stop bit or the disabled bit is set, so
        /// both are combined into one mask.
        /// </summary>
        protected override uint ErrorOrDisableMask
        {
            get
            {
                return Convert.ToUInt32(DevicePLCStatus.ERROR_STOP | DevicePLCStatus.DISABLED);
            }
        }

        protected override uint StandByMask
        {
            get
            {
                return Convert.ToUInt32(DevicePLCStatus.STAND_STILL);
            }
        }

        public override string TargetType
        {
            get
            {
                return Properties.Resources.Axis;
            }
        }

        protected override TargetModel Target
        {
            get
            {
                return _networkTarget;
            }
        }

        protected override bool ExecuteStep()
        {
            bool success;
            {
                // Requires TCP communication on the selected Maestro: for any other type the cast
                // gives null and the next line throws.
                GMASCommunicationTCP tcp = RuntimeModel.SelectedMaestro.Communication as GMASCommunicationTCP;
                // The axis is looked up again by target name on every run, so a step object can be
                // executed more than once.
                _axis = tcp.GetSingleAxisInstance(_networkTarget.Name);
                success = MoveAndWait();
            }
            return success;

        }
        private bool MoveAbsolute(MC_DIRECTION_ENUM direction)
        {
            var success = true;
            // Motion limits are converted to float for the library call, and mcBuffered queues
            // this move behind any motion the axis is already running.
            _axis.MoveAbsolute(_position, Convert.ToSingle(AxisMotionParams.Velocity), Convert.ToSingle(AxisMotionParams.Acceleration), Convert.ToSingle(AxisMotionParams.Deceleration), Convert.ToSingle(AxisMotionParams.Jerk), direction, MC_BUFFERED_MODE_ENUM.mcBuffered);

            return success;
        }

        private bool MoveRelative(MC_DIRECTION_ENUM direction)
        {
            var success = true;
            _axis.MoveRelativeEx(_position, Convert.ToSingle(AxisMotionParams.Velocity), Convert.ToSingle(AxisMotionParams.Acceleration), Convert.ToSingle(AxisMotionParams.Deceleration), AxisMotionParams.Jerk, direction, MC_BUFFERED_MODE_ENUM.mcBuffered);

            return success;
        }
        /// <summary>
        /// Finds the last recorded position by comparing target references, and logs 0 when none is
        /// recorded. A start entry for a relative move of 5 from an unrecorded axis X1 reads
        /// "-----Move network: X1, Movement mode: relative, Current position: 0, Target position:
        /// 5-----".
        /// </summary>
        protected override void LogCurrentPosition(bool isMoveFinished)
        {
            var axesPositions = RuntimeModel.ExperimentAxesPositions.AxesPositions;
            var axisPosition = axesPositions.FirstOrDefault(_axisPosition => _axisPosition.Target == _networkTarget);
            double position = axisPosition != null ? axisPosition.Position : 0;
            string movementMode = IsRelatiivePosition ? "relative" : "absoltue";
            string logString = string.Format("Move network: {0}, Movement mode: {1}, Current position: {2}", _networkTarget.Name, movementMode, position);
            if (isMoveFinished)
            {
                logString = "Finish " + logString;
            }
            else
            {
                logString = logString + ", Target position: " + _position;
            }

            logString = "-----" + logString + "-----";
            log.Debug(logString);
        }

        protected override bool Move()
        {
            var success = true;
            {
                // Both absolute and relative moves use the shortest-way direction.
                MC_DIRECTION_ENUM direction = MC_DIRECTION_ENUM.mcDirectionShortestWay;
                if (IsRelatiivePosition)
                {
                    success = MoveRelative(direction);
                }
                else
                {
                    success = MoveAbsolute(direction);
                }
            }

            return success;
        }

        protected override void Stop()
        {
            // mcAborting cancels the running and queued motion instead of waiting behind it.
            _axis.Stop(MC_BUFFERED_MODE_ENUM.mcAborting);
        }

        protected override uint GetBoolParameter(uint parameterNumber, int parameterIndex)
        {
            return _axis.GetBoolParameter(parameterNumber, parameterIndex);
        }
    }
}
