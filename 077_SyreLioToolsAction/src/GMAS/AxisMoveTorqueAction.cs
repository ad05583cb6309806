/*
 * Sends a torque move to one GMAS axis. It first checks that a connected axis target is selected,
 * then picks one of three stored torque values and maps the buffering option to the library's
 * enum. It issues the move and writes the library's record of the last command to the debug log.
 * Only the typed Execute does any work.
 */
using System;
using SyreLio.Target.Model;
using SyreLio.Tools.Model.MultiAxesMotion;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Action.GMAS.Exceptions;
using SyreLio.Controller.Action;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Communication.GMAS;
using SyreLio.Communication.Base;
using System.Diagnostics;
using Common.Logging;
using MC_BUFFERED_MODE_ENUM = DraleLix.GMAS.MMCLibDotNET.MC_BUFFERED_MODE_ENUM;

namespace SyreLio.Tools.Action.GMAS
{
    public class AxisMoveTorqueAction : IActionBaseExt<GmasAxisCommandsModel>
    {
        public void Execute(GmasAxisCommandsModel cmdModel) 
        {
            GMASNetworkTargetModel _mmcAxis = cmdModel.SelectedTarget as GMASNetworkTargetModel;
            GmasAxisMotionModel motionArguments = cmdModel.MotionParameters as GmasAxisMotionModel;
            // This check runs before any motion argument is read, so a missing target fails with
            // NoTargetSelectedException rather than a null reference.
            if (_mmcAxis == null || _mmcAxis.Axis == null)
            {
                throw new NoTargetSelectedException();
            }
            if (!_mmcAxis.Connected)
            {
                throw new TargetIsOfflineException();
            }            

            double torqueCommand;
            // Any number other than 1 or 2, including 0 or 3, falls through to the third torque
            // value.
            if (cmdModel.TorqueCommandNumber == 1)
            {
                torqueCommand = motionArguments.TorqueCommand1;
            }
            else if (cmdModel.TorqueCommandNumber == 2)
            {
                torqueCommand = motionArguments.TorqueCommand2;
            }
            else
            {
                torqueCommand = motionArguments.TorqueCommand3;
            }
            // Only MC_BUFFERED_MODE maps to buffered; every other filter value becomes
            // blending-low.
            MC_BUFFERED_MODE_ENUM bufferedMode = motionArguments.BufferedMode == MC_FILTER_BUFFERED_MODE_ENUM.MC_BUFFERED_MODE ? MC_BUFFERED_MODE_ENUM.MC_BUFFERED_MODE : MC_BUFFERED_MODE_ENUM.MC_BLENDING_LOW_MODE;
            _mmcAxis.Axis.MoveTorque(torqueCommand, motionArguments.TorqueVelocity,
                                     motionArguments.TorqueAcceleration, bufferedMode);       
            ILog log = LogManager.GetLogger(typeof(GmasAxisCommandsModel));
            // The cast to MMCAxis is needed to reach the connection handle whose last command is
            // logged.
            log.Debug(MMCConnection.GetLastCommandLog(((MMCAxis)_mmcAxis.Axis).ConnectionHandle));
        }

        /// <summary>
        /// The parameterless overload is not supported, so callers must pass a command model.
        /// </summary>
        public void Execute()
        {
            throw new NotSupportedException();
        }
    }
}
