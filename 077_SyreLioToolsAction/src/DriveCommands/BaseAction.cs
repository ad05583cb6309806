#region Using Directives

using System;
using Common.Logging;
using SyreLio.Controller.Action;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;

using SyreLio.Controller;

using SyreLio.Tools.Action.Properties;

using SyreLio.ErrorProcessing;

using SyreLio.Core.Base.Strings;
using SyreLio.Settings.Model;
using DraleLix.Drive.EASComponents;

#endregion

namespace SyreLio.Tools.Action.DriveCommands
{
    /// <summary>
    /// Base class for action
    /// </summary>
    public abstract class BaseAction : IActionBaseExt<TargetModel>
    {
        /// <summary>
        /// Target module to be used
        /// </summary>
        protected SingleAxisTargetModel _targetModel;

        /// <summary>
        /// driveCommands timeout
        /// </summary>
        protected readonly int TIMEOUT = 500;

        /// <summary>
        /// Execute drive command
        /// </summary>
        protected abstract void ExecuteInner();

        /// <summary>
        /// enum of VL VH
        /// </summary>
        protected enum VLVH
        {
            /// <summary>
            /// target mask to VH
            /// </summary>
            VH,
            /// <summary>
            /// target mask to VL
            /// </summary>
            VL
        }

        /// <summary>
        /// get VH[3] / VL[3] drive var
        /// </summary>
        /// <param name="vlvh"></param>
        /// <returns></returns>
        protected int GetValueVl3Vh3(VLVH vlvh)
        {

            // Reads VH[3] or VL[3] and returns a value one count inside it. A VH[3] reply of 1000
            // gives 999, and a VL[3] reply of -1000 gives -999. If the send fails, the error is
            // shown and 0 is returned.
            string command = string.Empty;
            if (vlvh == VLVH.VH)
                command = "VH[3]";
            if (vlvh == VLVH.VL)
                command = "VL[3]";
            int outVal = 0;
            string responseString;
            DeviceErrorMessage devError;
            if (_targetModel.SendCommandCheckErr(command, out responseString, out devError, TIMEOUT))
            {
                SyreLio.Core.Base.Strings.StringHelper.TryParseInt32(responseString, out outVal);

                if (vlvh == VLVH.VH)
                {
                    outVal--;
                }

                if (vlvh == VLVH.VL)
                {
                    outVal++;
                }
            }
            else
            {
                RaiseError(command, devError);
            }

            return outVal;
        }

        /// <summary>
        /// PrimaryBus drives scale by CoefficientZF6 without rounding. Linear motors give d *
        /// EncCounts, and rotary motors give d * EncCounts / 60, both rounded to whole counts. For
        /// example, 3000 rpm with 4000 counts per turn gives 200000.
        /// </summary>
        protected double ConvertRPMToCntPerSecDouble(double d)
        {
            if (_targetModel.ProductFamily == DriveHardwareType.PrimaryBus)
            {
                return _targetModel.CoefficientZF6*d;
            }

            if (_targetModel.LinearMotor)
            {
                if (_targetModel.EncCounts != 0)
                {
                    return (int)Math.Round(d * _targetModel.EncCounts);
                }
            }
            else
            {
                if (_targetModel.EncCounts != 0)
                {
                    return (int) Math.Round(d*_targetModel.EncCounts/60);
                }
            }
            // With EncCounts at 0 there is no scale to apply, so the input is returned unchanged.
            return d;
        }
        

        /// <summary>
        /// converts Electrical Degree To Cnt
        /// </summary>
        /// <param name="speed"></param>
        /// <returns></returns>
        protected int ConvertElectricalDegreeToCntInt(double speed)
        {
            // 512 counts span 360 electrical degrees, so 90 gives 128 and 45.3 gives 64.4, which
            // rounds to 64. Math.Round rounds a .5 midpoint to the even neighbour.
            double newSpeed = (512f*speed)/360f;
            int newSpeedInt = (int)Math.Round(newSpeed);
            return newSpeedInt;
        }

        /// <summary>
        /// Send drive command to the target
        /// </summary>
        /// <param name="command"></param>
        protected void SendCommand(string command)
        {
            // Offline sends are skipped silently, with no error shown.
            if (!_targetModel.Connected)
            {
                return;
            }

            // The device error text from a plain send is not inspected.
            string devError;
            _targetModel.SendCommand(command, out devError, TIMEOUT);
        }

        /// <summary>
        /// Send drive command to the target and check error
        /// </summary>
        /// <param name="command">command</param>
        /// <returns>pass status</returns>
        protected bool SendCommandCheckErr(string command)
        {
            // When offline this returns false without an error message, so callers that return on
            // false stop quietly.
            if (!_targetModel.Connected)
            {
                return false;
            }

            string responseString;
            DeviceErrorMessage devError;
            var pass = _targetModel.SendCommandCheckErr(command, out responseString, out devError, TIMEOUT);
            if (!pass)
                RaiseError(command, devError);
            return pass;
        }


        /// <summary>
        /// Send drive command to the target and check error
        /// </summary>
        /// <param name="command">command</param>
        /// <param name="respond"></param>
        /// <returns>pass status</returns>
        protected bool SendCommandCheckErr(string command, out string respond)
        {
            // respond is set before the connection check, so an offline caller gets an empty
            // string rather than null.
            respond = String.Empty;
            if (!_targetModel.Connected)
            {
                return false;
            }

            DeviceErrorMessage devError;
            var pass = _targetModel.SendCommandCheckErr(command, out respond, out devError, TIMEOUT);
            if (!pass)
                RaiseError(command, devError);
            return pass;
        }


        /// <summary>
        /// Send drive command to the target and check error
        /// </summary>
        /// <param name="command"></param>
        /// <param name="value"></param>
        /// <returns>pass status</returns>
        protected bool SendCommandInt(string command, double value)
        {
            // The value is rounded and appended directly, so the command must already end with
            // "=". For example, "PX=" with 12.6 gives "PX=13".
            var _value = (int)Math.Round(value);
            return SendCommandCheckErr(command + _value);
        }


        /// <summary>
        /// Raise the error event with the drive Error String
        /// </summary>
        /// <param name="command">command</param>
        /// <param name="error">error</param>
        protected void RaiseError(string command, DeviceErrorMessage error)
        {
            ErrorDispatchingService.Instance.ShowErrorMessage(error);
        }

        /// <summary>
        /// Error message off line
        /// </summary>
        private void ErrorMessageOffLine()
        {
            string errorMsg = "TargetOffline";
            ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.DriveError, true, errorMsg);
        }

        /// <summary>
        /// Execute the action 
        /// </summary>
        public virtual void Execute()
        {
            //check the connection
            if (_targetModel == null || !_targetModel.Connected)
            {
                // Execute() is the only path that shows the offline message before ExecuteInner
                // runs.
                ErrorMessageOffLine();
                return;
            }
            ExecuteInner();
        }

        public void Execute(TargetModel param)
        {
            // A target that is not single-axis, or is disconnected, returns here silently without
            // the offline message.
            _targetModel = param as SingleAxisTargetModel;
            if (_targetModel != null && _targetModel.Connected)
                Execute();
        }
    }
}
