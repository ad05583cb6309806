/*
 * Stops a running sine test and clears the configuration registers written by the configure
 * action. The model must be an `AxisMotionToolModel` whose selected target is a connected
 * `SingleAxisTargetModel` with a socket number of at least 1; otherwise nothing is sent. It writes
 * TW[80]=0 first. For Time or Disabled commands it then waits for WS[75] to read 0 and clears
 * CA[40+socket] and the current-reference register. On newer firmware with step mode it also
 * clears SE[8]. A failed command shows the device error and ends the sequence.
 */
using System;
using System.Threading;
using Common.Logging;
using SyreLio.Controller.Action;
using SyreLio.Core.Model;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.Drive;
using SyreLio.Tools.Model.SineTester;
using SyreLio.Core.Base.Strings;

namespace SyreLio.Tools.Action.DriveCommands
{
    #region SineTesterStopAction

    public class SineTesterStopAction : IActionBaseExt<ISineTesterModel>
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(SineTesterStopAction));

        /// <summary>
        /// Every guard returns without a message. Only failed drive commands are reported.
        /// </summary>
        public void Execute(ISineTesterModel param)
        {
            log.Info("Sine Tester Stop");
            AxisMotionToolModel axisMotionToolModel = param as AxisMotionToolModel;

            if ((axisMotionToolModel == null) || (axisMotionToolModel.SelectedTarget == null))
            {
                return;
            }

            // The "as" cast gives null for a target of another type, and the check below then
            // returns without stopping.
            SingleAxisTargetModel targetModel = axisMotionToolModel.SelectedTarget as SingleAxisTargetModel;

            if ((targetModel == null) || !targetModel.Connected)
            {
                return;
            }

            // `FreeSocketNumber` is the socket found when the test was configured. A value below 1
            // means no socket was assigned, so there is nothing to clear.
            if (targetModel.FreeSocketNumber < 1)
            {
                return;
            }

            if(!RunCommand(targetModel, "TW[80]=0"))
            {
                return;
            }

            if ((param.SineCommand == SineCommands.Time) || (param.SineCommand == SineCommands.Disabled))
            {
                // Polls up to 20 times with 100 ms sleeps, which adds at most about 2 s of
                // waiting. A reply parsing to 0 ends the loop early. If 20 polls pass without a 0,
                // the code continues to the clearing steps anyway. Only a failed command aborts
                // the stop.
                const string ca75 = "WS[75]";
                for (int i = 0; i < 20; i++)
                {
                    DeviceErrorMessage devError;
                    string response;
                    if (!targetModel.SendCommandCheckErr(ca75, out response, out devError, 500))
                    {
                        ErrorDispatchingService.Instance.ShowErrorMessage(devError);
                        return;
                    }

                    int intResult;
                    if (StringHelper.TryParseInt32(response, out intResult) && (intResult == 0))
                    {
                        break;
                    }
                    Thread.Sleep(100);
                }
                // Socket 2 gives "CA[42]=0", which clears the register the configure action set
                // with "CA[42]=8".
                string caCommand = "CA[" + (40 + targetModel.FreeSocketNumber) + "]=0";

                if (!RunCommand(targetModel, caCommand))
                {
                    return;
                }

                string refCommandName;
                // Repeats the firmware test from the configure action, so the same CA[70] or
                // CA[26] register is cleared.
                if ((targetModel.FirmwareMainVersion != null) &&
                    (targetModel.FirmwareMainVersion < NotationConventions.GantrySineSweepEnabled))
                {
                    refCommandName = "CA[70]";
                }
                else
                {
                    refCommandName = "CA[26]";
                }

                if (!RunCommand(targetModel, refCommandName + "=0"))
                {
                    return;
                }
            }

            // Runs for every sine command, not only inside the Time/Disabled branch.
            if ((targetModel.FirmwareMainVersion >= NotationConventions.SteppingSineSweepVersion) && (param.IsStep))
            {
                RunCommand(targetModel, "SE[8]=0");
            }
        }

        /// <summary>
        /// Sends one command with the configured drive timeout. On failure it passes the device
        /// error to the error service and returns false, so the caller can stop.
        /// </summary>
        private bool RunCommand(SingleAxisTargetModel targetModel, string command)
        {
            string response;
            DeviceErrorMessage devError;

            if (!targetModel.SendCommandCheckErr(command, out response, out devError,
                EASApplicationContext.GetInstance().CurrentSettingsModel.GeneralSettings.DriveTimeout))
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(devError);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Does nothing. All stop logic needs the model passed to Execute(param).
        /// </summary>
        public void Execute()
        {
        }
    }
    #endregion
}
