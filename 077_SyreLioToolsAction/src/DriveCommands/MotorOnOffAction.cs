using System.Runtime.CompilerServices;
using SyreLio.Controller.Action;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model.TargetDevices;
using Common.Logging;

namespace SyreLio.Tools.Action.DriveCommands
{
    /// <summary>
    /// Toggles the motor: reads the current MO state, then writes the opposite. Extra clean-up
    /// commands follow only when the motor was on.
    /// </summary>
    public class MotorOnOffAction : IActionBaseExt<SingleAxisTargetModel>
    {
        /// <summary>
        /// The Time-out.
        /// </summary>
        protected readonly int TIMEOUT = 500;

        #region Fields

        /// <summary>
        /// The log.
        /// </summary>
        private static readonly ILog log =
            LogManager.GetLogger(typeof (MotorOnOffAction));

        /// <summary>
        /// The _target model.
        /// </summary>
        private SingleAxisTargetModel _targetModel;

        /// <summary>
        /// MessageBox appears if the target offline
        /// </summary>
        private void ErrorMessageoffLine()
        {
            ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.DriveMessage, true, "TargetOffline");
        }
        #endregion

        #region Members

        /// <summary>
        /// Executes this instance.
        /// </summary>
        public void Execute()
        {
            // Nothing is sent when there is no model or it is disconnected; the user sees the
            // offline message instead.
            log.Info("Motor On/Off");

            if (_targetModel == null || !_targetModel.Connected)
            {
                ErrorMessageoffLine();
                return;
            }

            string strOutput, strOutputTemp;
            DeviceErrorMessage errorMessage;

            string strCommand = "MO";
            if (!(_targetModel.SendCommandCheckErr(strCommand, out strOutput, out errorMessage, TIMEOUT)))
            {
                // A failed read is reported but does not stop the method, so the following steps
                // run on whatever strOutput holds.
                RaiseError(strCommand, errorMessage);
            }

            // The torque command is zeroed before the motor is switched off, and only in unit mode
            // 1 on these drives.
            if (strOutput.Equals("1") && _targetModel.IsGoldOrPlatDrive() && _targetModel.UnitMode == 1)
            {
                    strCommand = "TC=0";
                    if (!(_targetModel.SendCommandCheckErr(strCommand, out strOutputTemp, out errorMessage, TIMEOUT)))
                    {
                        RaiseError(strCommand, errorMessage);
                    }
            }

            // Any reply other than "0" counts as on, so an unexpected reply switches the motor
            // off.
            strCommand = strOutput == "0"
                ? "MO=1"
                : "MO=0";

            if (!(_targetModel.SendCommandCheckErr(strCommand, out strOutputTemp, out errorMessage, TIMEOUT)))
            {
                RaiseError(strCommand, errorMessage);
            }

            // Done after the motor is turned off. Both this block and the next run under the same
            // condition as the torque reset, minus the unit-mode check.
            if (strOutput.Equals("1") && _targetModel.IsGoldOrPlatDrive())
            {
                            strCommand = "TW[80]=0";
                            if (!(_targetModel.SendCommandCheckErr(strCommand, out strOutputTemp, out errorMessage, TIMEOUT)))
                            {
                                RaiseError(strCommand, errorMessage);
                            }

            }

            if (strOutput.Equals("1") && _targetModel.IsGoldOrPlatDrive())
            {
                strCommand = "CW=0";
                if (!(_targetModel.SendCommandCheckErr(strCommand, out strOutputTemp, out errorMessage, TIMEOUT)))
                {
                    RaiseError(strCommand, errorMessage);
                }

            }
        }

        /// <summary>
        /// Executes the specified param.
        /// </summary>
        /// <param name="param">The param.</param>
        public void Execute(SingleAxisTargetModel param)
        {
            // The model is kept in a field, so a later parameterless Execute acts on the same
            // target.
            _targetModel = param;
            Execute();
        }

        /// <summary>
        /// Raise Error
        /// </summary>
        /// <param name="output">The Output</param>
        /// <param name="error">The Error</param>
        protected void RaiseError(string output, DeviceErrorMessage error)
        {
            // The command text in output is not used; only the device error is shown.
            ErrorDispatchingService.Instance.ShowErrorMessage(error);
        }
        #endregion
    }
}
