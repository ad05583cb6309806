using System;
using System.Globalization;
using Common.Logging;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Core.Base.Strings;
using DraleLix.Drive.EASComponents;

namespace SyreLio.Tools.Action.DriveCommands
{
    /// <summary>
    /// Shared steps for stepper jogging. Each helper stops at the first failed command and returns
    /// false.
    /// </summary>
    public abstract class StepperJoggingBaseAction : BaseAction
    {
        /// <summary>
        /// Only SimpleIQ is disabled first; every family then receives MO=1.
        /// </summary>
        protected bool RunStepperJoging()
        {
            if (_targetModel.ProductFamily == DriveHardwareType.SimpleIQ && !SendCommandCheckErr("MO=0"))
            {
                return false;
            }
            return SendCommandCheckErr("MO=1");
        }

        /// <summary>
        /// Writes param1=value1 and param2=value2, then torque, then BG. For example,
        /// ("PA","JP",val,-50) sends "PA=val" and "JP=-50".
        /// </summary>
        protected bool RunStepperJogingBg(string param1, string param2, int value1, double value2)
        {
            var success = RunStepperJoging();
            if (!success)
            {
                return false;
            }

            success = SendCommandCheckErr(string.Format("{0}={1}", param1, value1));
            if (!success)
            {
                return false;
            }

            success = SendCommandCheckErr(string.Format(CultureInfo.InvariantCulture, "{0}={1}", param2, value2));
            if (!success)
            {
                return false;
            }

            success = SendCommandCheckErr("TC=" +StringHelper.ToString(_targetModel.TorqueCommand));
            if (!success)
            {
                return false;
            }

            return SendCommandCheckErr("BG");
        }

        /// <summary>
        /// The SimpleIQ path sends no BG; the jog command and torque alone are used.
        /// </summary>
        protected bool RunStepperJogingBgSimpleIQ(string command)
        {
            var success = RunStepperJoging();
            if (!success)
            {
                return false;
            }

            success = SendCommandCheckErr(command);
            if (!success)
            {
                return false;
            }

            return SendCommandCheckErr("TC=" + StringHelper.ToString(_targetModel.TorqueCommand));
        }
    }

    public class StepperJoggingLeftStartAction : StepperJoggingBaseAction
    {
        #region Fields

        /// <summary>
        /// The log.
        /// </summary>
        private static readonly ILog log =
            LogManager.GetLogger(typeof (StepperJoggingLeftStartAction));

        #endregion

        #region Methods

        /// <summary>
        /// Left jog: Copley uses the VL limit as the target, SimpleIQ uses a negative jog velocity.
        /// Other families send nothing.
        /// </summary>
        protected override void ExecuteInner()
        {
            log.Info("Stepper Jogging Left Start");

            if(_targetModel.ProductFamily == DriveHardwareType.Copley) {

                int val = GetValueVl3Vh3(VLVH.VL);
                
                string param2 = "FS";
                // Firmware at or above the version shown takes the speed as JP instead of FS.
                if (_targetModel.FirmwareMainVersion >= new Version("01.01.04.83"))
                {
                    param2="JP";
                }
                RunStepperJogingBg("PA", param2, val, -1 * _targetModel.PTPProfilerSpeed);
            
            } else if(_targetModel.ProductFamily == DriveHardwareType.SimpleIQ)  {
                RunStepperJogingBgSimpleIQ("JV=" + (-1 * _targetModel.PTPProfilerSpeed).ToString(CultureInfo.InvariantCulture));
            }
        }
        #endregion
    }

    public class StepperJoggingRightStartAction : StepperJoggingBaseAction
    {
        #region Fields

        /// <summary>
        /// The log.
        /// </summary>
        private static readonly ILog log =
            LogManager.GetLogger(typeof (StepperJoggingRightStartAction));

        #endregion

        #region Methods

        /// <summary>
        /// Right jog: like the left jog, but with the VH limit and a positive speed.
        /// </summary>
        protected override void ExecuteInner()
        {
            log.Info("Stepper Jogging Right Start");

            if (_targetModel.ProductFamily == DriveHardwareType.Copley)
            {
                
            
                int val = GetValueVl3Vh3(VLVH.VH);

                string param2 = "FS";
                if (_targetModel.FirmwareMainVersion >= new Version("01.01.04.83"))
                {
                    param2 = "JP";
                }
                RunStepperJogingBg("PA", param2, val, _targetModel.PTPProfilerSpeed);
            } else if(_targetModel.ProductFamily == DriveHardwareType.SimpleIQ) {

                RunStepperJogingBgSimpleIQ("JV=" + _targetModel.PTPProfilerSpeed.ToString(CultureInfo.InvariantCulture));
            }
        }
        #endregion
    }
}
