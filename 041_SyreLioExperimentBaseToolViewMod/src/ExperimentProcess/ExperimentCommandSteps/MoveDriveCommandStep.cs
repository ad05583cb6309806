/*
 * Moves one drive-type axis by sending text commands through ExperimentUtils.SendCommandToDrive
 * and polling until the move ends. MoveAndWait, from the base class, calls MoveAndStand.
 * MoveAndStand starts the move through TryMove, which wraps Move, and then loops: it handles pause
 * and stop, reads the axis state with the MS command, and treats state 3 as a failure. It also
 * tracks a settling timeout. After a pause, a relative move is re-issued as an absolute move
 * through TryResumeMove so that the axis still ends at its original destination.
 */
using Common.Logging;
using SyreLio.Core.Model;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.ErrorProcessing;
using SyreLio.ExperimentBaseTool.Model;
using SyreLio.ExperimentBaseTool.ViewModel.Properties;
using SyreLio.Target.Model;
using SyreLio.Target.Model.ErrorHandling;
using SyreLio.Target.Model.TargetDevices;
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace SyreLio.ExperimentBaseTool.ViewModel.ExperimentProcess.ExperimentCommandSteps
{
    public class MoveDriveCommandStep : MovementCommandStep
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(MoveDriveCommandStep));

        private SingleAxisTargetModel _target;
        /// <summary>
        /// Holds the offset for a relative move or the destination for an absolute move, depending
        /// on IsRelatiivePosition. TryResumeMove swaps it for a while.
        /// </summary>
        private double _position;

        protected override TargetModel Target
        {
            get { return _target; }
        }

        public override string TargetType
        {
            get { return Resources.Drive; }
        }

        public MoveDriveCommandStep(double position, SingleAxisTargetModel driveTarget, bool isRelatiivePosition = false)
        {
            _position = position;
            _target = driveTarget;
            IsRelatiivePosition = isRelatiivePosition;
        }

        /// <summary>
        /// Sends either PR= or PA= with the position, then BG. It returns false as soon as any send
        /// fails. An MMCException thrown here is caught by TryMove in the base class.
        /// </summary>
        protected override bool Move()
        {
            string res;
            if (IsRelatiivePosition)
            {
                log.Debug("Starting a new movement .The movement is PR = " + _position);

                if (!ExperimentUtils.SendCommandToDrive(_target, RuntimeModel, "PR=" + _position, out res))
                {
                    return false;
                }
            }
            else
            {
                log.Debug("Starting a new movement .The movement is PA = " + _position);

                if (!ExperimentUtils.SendCommandToDrive(_target, RuntimeModel, "PA=" + _position, out res))
                {
                    return false;
                }
            }

            // BG is sent only after the position command succeeds. A failure here is the only one
            // in Move that also writes an error log.
            if (!ExperimentUtils.SendCommandToDrive(_target, RuntimeModel, "BG", out res))
            {
                log.Error("The motion tool failed during move to a new point " + _position);
                return false;
            }

            return true;
        }

        protected override void Stop()
        {
            string res;

            ExperimentUtils.SendCommandToDrive(_target, RuntimeModel, "ST", out res);
        }

        protected override void LogCurrentPosition(bool isMoveFinished)
        {
            AxisPosition axisPosition = RuntimeModel.ExperimentAxesPositions.AxesPositions.FirstOrDefault(_axisPosition => _axisPosition.Target == _target);
            // An axis with no entry in ExperimentAxesPositions is logged as being at 0.
            double currentPosition = axisPosition != null ? axisPosition.Position : 0;
            String moveMod = IsRelatiivePosition ? "relative" : "absoltue";

            string strLogMessage = string.Format(
                "Move drive: {0}, Movement mode: {1}, Current position: {2}", _target.Name, moveMod,
                currentPosition);

            if (isMoveFinished)
            {
                strLogMessage = "Finish " + strLogMessage;
            }
            else
            {
                strLogMessage += ", Target position: " + _position;
            }

            strLogMessage = "-----" + strLogMessage + "-----";
            log.Debug(strLogMessage);
        }

        protected override bool ExecuteStep()
        {
            bool result = MoveAndWait();

            return result;
        }

        protected override bool MoveAndStand()
        {
            if (!ExperimentExecutor.TryContinueProcess(RuntimeModel))
            {
                return false;
            }

            AxisPosition startAxisPosition = RuntimeModel.ExperimentAxesPositions.AxesPositions.FirstOrDefault(_axisPosition => _axisPosition.Target == _target);
            // startPosition stays null when there is no entry for this axis or the entry has no
            // position. A relative move then cannot be converted on resume.
            double? startPosition = startAxisPosition != null && startAxisPosition.HasPos ? (double?)startAxisPosition.Position : null;

            if (!TryMove())
            {
                return false;
            }

            int axisState;

            DateTime? settlingStartDate = null;

            do
            {
                // On pause the drive is stopped and the thread blocks until the reset event is
                // signalled; the move is re-issued only if the state has returned to Running, a
                // relative move as an absolute one to the target it had from its start position.
                if (GetExperimentState() == ExperimentState.Paused)
                {
                    Stop();

                    // Blocks this thread until RuntimeModel.ResetEvent is signalled. The
                    // experiment state read afterwards decides whether to resume.
                    RuntimeModel.ResetEvent.WaitOne();

                    if (GetExperimentState() == ExperimentState.Running && !TryResumeMove(startPosition))
                    {
                        return false;
                    }
                }

                if (ExperimentModel.ExperimentProcess.IsExperimentStopped)
                {
                    Stop();
                    return false;
                }

                string res;
                if (!ExperimentUtils.SendCommandToDrive(_target, RuntimeModel, "MS", out res))
                {
                    return false;
                }

                // The MS reply must be numeric. Convert.ToInt32 throws a FormatException
                // otherwise, and that exception is not caught here.
                axisState = Convert.ToInt32(res);

                // State 3 always ends the step with false. If the MF query itself fails, the step
                // returns false without reporting an error. A non-zero MF reply runs the drive
                // error analysis, and a reply of 0 is reported as "MotorDisabled".
                if (axisState == 3)
                {
                    if (ExperimentUtils.SendCommandToDrive(_target, RuntimeModel, "MF", out res))
                    {
                        if (Convert.ToInt32(res) != 0)
                        {
                            DeviceErrorProcessor.Instance.AnalyzeDriveErrorCode(_target);
                            if (_target.LastErrorMessage.IsError)
                            {
                                ExperimentUtils.HandleError(_target.LastErrorMessage, RuntimeModel);
                            }
                            else
                            {
                                Exception exception = new Exception(string.Format("Motor was disabled during the experiment, Target name: {0}", _target.Name));
                                ExperimentUtils.HandleError(exception, RuntimeModel, this, "MotorDisabled", false);
                            }
                        }
                        else
                        {
                            Exception exception = new Exception(string.Format("Motor was disabled during the experiment, Target name: {0}", _target.Name));
                            ExperimentUtils.HandleError(exception, RuntimeModel, this, "MotorDisabled", false);
                        }
                    }

                    return false;
                }

                // The settling timer starts the first time state 1 is seen and is never reset. For
                // example, with SettlingTimeout = 5, state 1 at t=0 brings up the dialog on the
                // first poll after t=5, even if the state has since changed. Continue leaves the
                // loop and returns true; Stop halts the drive and returns false.
                if (settlingStartDate.HasValue)
                {
                    if (DateTime.Now > settlingStartDate.Value.AddSeconds(SettlingTimeout))
                    {
                        if (SyreLio.Core.UI.DynamicDialog.MessagePanel.ShowWarningMessagePanel(
                            Resources.TimeOutTitle,
                            string.Format(Resources.TimeOutDetails, SettlingTimeout),
                            new DialogButtonModel(Resources.Stop, DialogResult.Cancel),
                            new DialogButtonModel(Resources.Continue, DialogResult.OK)) == DialogResult.OK)
                        {
                            break;
                        }
                        else
                        {
                            Stop();
                            return false;
                        }
                    }
                }
                else if (SettlingTimeout > 0 && axisState == 1)
                {
                    settlingStartDate = DateTime.Now;
                }

                // State 1 is polled every 50 ms and any other non-zero state every 200 ms. State 0
                // ends the loop with success.
                if (axisState != 0)
                {
                    if (axisState == 1)
                    {
                        Thread.Sleep(50);
                    }
                    else
                    {
                        Thread.Sleep(200);
                    }
                }
            }
            while (axisState != 0);

            return true;
        }

        /// <summary>
        /// For a relative move with a known start, the step moves to start plus offset as an
        /// absolute move. For example, start 10 with offset 4 sends PA=14. The finally block
        /// restores the offset and the relative flag, so later logging and any further resume see
        /// the original values. Otherwise the original command is sent again unchanged.
        /// </summary>
        private bool TryResumeMove(double? startPosition)
        {
            if (!IsRelatiivePosition || !startPosition.HasValue)
            {
                return TryMove();
            }

            double relativePosition = _position;
            _position = startPosition.Value + relativePosition;
            IsRelatiivePosition = false;
            try
            {
                return TryMove();
            }
            finally
            {
                _position = relativePosition;
                IsRelatiivePosition = true;
            }
        }
    }
}
