/*
 * Moves a group of axes along a linear path to a set of positions, either absolute or relative, as
 * one experiment step. When asked, the step also powers the group on before the move and off after
 * it. The group handle comes from the target's MmcGroup in the constructor, so unlike the
 * single-axis step it is ready before ExecuteStep runs. Move picks the coordinate system from
 * AxisMotionParams and then issues a buffered linear move. Stop and GetBoolParameter act on the
 * same handle. Power on and power off run as nested PowerOn and PowerOff steps through
 * ExperimentExecutor.
 */
using Common.Logging;
using SyreLio.ExperimentBaseTool.Model;
using SyreLio.ExperimentBaseTool.Model.ExperimentProcess;
using SyreLio.ExperimentBaseTool.ViewModel.Enums;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using System;
using System.Collections.Generic;
using System.Linq;
using DraleLix.GMAS.MMCLibDotNET;

namespace SyreLio.ExperimentBaseTool.ViewModel.ExperimentProcess.ExperimentCommandSteps
{
    public class MoveGroupCommandStep : MoveMaestroChildCommandStep
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(MoveGroupCommandStep));

        /// <summary>
        /// Null when the target or its MmcGroup is null; Move then skips the motion and reports
        /// success, while Stop and GetBoolParameter call into it directly.
        /// </summary>
        private MMCGroupAxis _group;
        /// <summary>
        /// Passed unchanged to the linear move, and logged as the target positions.
        /// </summary>
        private double[] _positions;
        private GMASGroupTargetModel _groupTarget;
        /// <summary>
        /// When true, ExecuteStep powers the group on before the move and off afterwards.
        /// </summary>
        private bool _handleGroupEnable;

        public MoveGroupCommandStep(double[] positions, GMASGroupTargetModel groupTarget, AxisMotionParams axisMotionParams, bool isRelatiivePosition = false, bool handleGroupEnable = false) : base()
        {
            _groupTarget = groupTarget;
            if (_groupTarget != null)
            {
                _group = _groupTarget.MmcGroup;
            }
            _positions = positions;
            AxisMotionParams = axisMotionParams;
            IsRelatiivePosition = isRelatiivePosition;
            _handleGroupEnable = handleGroupEnable;
        }

        protected override uint ErrorOrDisableMask
        {
            get
            {
                return Convert.ToUInt32(GroupStatus.NC_GROUP_ERROR_STOP_MASK |  GroupStatus.NC_GROUP_DISABLED_MASK);
            }
        }

        protected override uint StandByMask
        {
            get
            {
                return Convert.ToUInt32(GroupStatus.NC_GROUP_STANDBY_MASK);
            }
        }

        protected override TargetModel Target
        {
            get
            {
                return _groupTarget;
            }
        }


        public override string TargetType
        {
            get
            {
                return Properties.Resources.Group;
            }
        }

        protected override bool ExecuteStep()
        {
            bool success = true;
            // A failed power-on skips the move and makes the step fail.
            if (_handleGroupEnable)
            {
                success = EnableGroup(_groupTarget);
            }
            if (success)
            {
                success = MoveAndWait();
            }
            // Power-off runs whenever the flag is set, even after a failed power-on or move. Its
            // result is ignored, so the returned value reflects only power-on and the move.
            if (_handleGroupEnable)
            {
                DisableGroup(_groupTarget);
            }
            return success;
        }

        private bool MoveGroupAbsolute()
        {
            var success = true;
            // Only velocity is passed to the linear move; the deceleration and jerk in
            // AxisMotionParams are used by Stop.
            _group.MoveLinearAbsolute((float)AxisMotionParams.Velocity, _positions, MC_BUFFERED_MODE_ENUM.mcBuffered);

            return success;
        }

        private bool MoveGroupRelative()
        {
            var success = true;
            _group.MoveLinearRelative(Convert.ToSingle(AxisMotionParams.Velocity), _positions, MC_BUFFERED_MODE_ENUM.mcBuffered);

            return success;
        }


        private bool EnableGroup(GMASGroupTargetModel groupTarget)
        {
            // Runs power-on as its own command step in GroupOnly mode, and its result decides
            // whether the move proceeds.
            bool success = ExperimentExecutor.RunCommandStep(new PowerOnCommandStep(groupTarget, false, GroupPowerMode.GroupOnly));
            return success;
        }

        private bool DisableGroup(GMASGroupTargetModel groupTarget)
        {
            bool success = ExperimentExecutor.RunCommandStep(new PowerOffCommandStep(groupTarget, false, GroupPowerMode.GroupOnly), null, null, true);
            return success;
        }

        /// <summary>
        /// Each group axis is matched to an available target by name, then to a recorded position
        /// by reference. An axis with no matching target is left out of the list, while a matched
        /// axis with no record adds 0. For a group of A and B where only A matches and has no
        /// record, the log shows "Current positions: 0".
        /// </summary>
        protected override void LogCurrentPosition(bool isMoveFinished)
        {
            var axesTargets = RuntimeModel.AvailableTargets;
            IList<double> axesPositions = new List<double>();
            foreach (var axis in _groupTarget.Axes.Values)
            {
                var axisTarget = axesTargets.FirstOrDefault(target => target.Name == axis.Name) as GMASNetworkTargetModel;

                if (axisTarget != null)
                {
                    var axisPosition = RuntimeModel.ExperimentAxesPositions.AxesPositions.FirstOrDefault(_axisPosition => _axisPosition.Target == axisTarget);
                    double position = axisPosition != null ? axisPosition.Position : 0;
                    axesPositions.Add(position);
                }
            }
            string movementMode = IsRelatiivePosition ? "relative" : "absoltue";
            string logString = string.Format("Move group: {0}, Movement mode: {1}, Current positions: {2}", _groupTarget.Name, movementMode, String.Join<double>(",", axesPositions));
            if (isMoveFinished)
            {
                logString = "Finish " + logString;
            }
            else
            {
                logString = logString + ", Target positions: " + String.Join<double>(",", _positions);
            }

            logString = "-----" + logString + "-----";
            log.Debug(logString);
        }

        protected override bool Move()
        {
            var success = true;
            if (_group != null)
            {
                // The coordinate system is set on every Move, before the motion call, so the
                // positions are taken in the frame the parameters ask for: MCS or PCS.
                if (AxisMotionParams.IsMcs)
                {
                    _group.CoordSystem = MC_COORD_SYSTEM_ENUM.mcCoordSystemMCS;
                }
                else
                {
                    _group.CoordSystem = MC_COORD_SYSTEM_ENUM.mcCoordSystemPCS;
                }

                if (IsRelatiivePosition)
                {
                    success = MoveGroupRelative();
                }
                else
                {
                    success = MoveGroupAbsolute();

                }
            }
            return success;
        }

        protected override void Stop()
        {
            // Brings the group to a stop with the configured deceleration and jerk; mcAborting
            // drops any queued motion.
            _group.GroupStop(
                                      Convert.ToSingle(AxisMotionParams.Deceleration),
                                      Convert.ToSingle(AxisMotionParams.Jerk),
                                      MC_BUFFERED_MODE_ENUM.mcAborting);
        }

        protected override uint GetBoolParameter(uint parameterNumber, int parameterIndex)
        {
            return _group.GetBoolParameter(parameterNumber,parameterIndex);
        }

    }
}
