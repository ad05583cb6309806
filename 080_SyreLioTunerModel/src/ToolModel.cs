using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SyreLio.Core.Base;
using SyreLio.Core.Model;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using Microsoft.Practices.Prism.Commands;

namespace SyreLio.Tuner.Model
{
    /// <summary>
    /// A <see cref="IToolModel"/> with base functionallity for accessing its associated drive values 
    /// </summary>
    public class ParametersToolModelBase : ToolModel, IDriveParametersModel
    {
        /// <summary>
        /// Gets <see cref="SingleAxisTargetModel"/> if it is <see cref="ToolModel.SelectedTarget"/>, rerturns null otherwise
        /// </summary>
        public SingleAxisTargetModel SelectedDrive
        {
            get { return SelectedTarget as SingleAxisTargetModel; }
        }

        /// <summary>
        /// Returns the Best Known param value from drive as double. 
        /// <see cref="ParametersToolModelBase.GetBestParamValue"/> can be overridden for custom param handling
        /// </summary>
        /// <param name="fullName"></param>
        /// <returns>0 if param is not found, or could not be casted to double</returns>
        public double GetBestParamValueAsDouble(string fullName)
        {
            double result = 0;

            object value;
            // A missing parameter, a missing drive or a null value all fall through to the default
            // 0.
            if (GetBestParamValue(fullName, out value) && value != null)
            {
                try
                {
                    // Convert.ChangeType honours IConvertible, so numeric strings and other
                    // numeric types convert; a string that is not a number or a value out of range
                    // throws and is turned into 0.
                    result = (double)Convert.ChangeType(value, typeof(double));
                }

                catch
                {
                    return 0D;
                }
            }

            return result;
        }


        /// <summary>
        /// Returns the Best Known param value from drive as float. 
        /// <see cref="ParametersToolModelBase.GetBestParamValue"/> can be overridden for custom param handling
        /// </summary>
        /// <param name="fullName"></param>
        /// <returns>0.0f if param is not found, or could not be casted to float</returns>
        public float GetBestParamValueAsFloat(string fullName)
        {
            float result = 0;

            object value;
            if (GetBestParamValue(fullName, out value) && value != null)
            {
                try
                {
                    // Out-of-range doubles become infinity rather than throwing, so only
                    // non-convertible values give 0.0f here.
                    result = (float)Convert.ChangeType(value, typeof(float));
                }

                catch
                {
                    return 0.0f;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the Best Known param value from drive as integer. 
        /// <see cref="ParametersToolModelBase.GetBestParamValue"/> can be overridden for custom param handling
        /// </summary>
        /// <param name="fullName"></param>
        /// <returns>0 if param is not found, or could not be casted to Integer</returns>
        public int GetBestParamValueAsInteger(string fullName)
        {
            int result = 0;

            object value;
            if (GetBestParamValue(fullName, out value) && value != null)
            {
                try
                {
                    // Converting a fractional value to int rounds to the nearest integer rather
                    // than truncating, e.g. 2.5 becomes 2 and 3.5 becomes 4. Values outside the
                    // int range throw and give 0.
                    result = (int)Convert.ChangeType(value, typeof(int));
                }

                catch
                {
                    return 0;
                }
            }

            return result;
        }

        /// <summary>
        /// Get the Best Known value of <paramref name="fullName"/> Parameter. Uses the selected target as parameter source
        /// </summary>
        virtual public bool GetBestParamValue(string fullName, out object val)
        {
            return GetTargetBestParamValue(fullName, out val);
        }

        /// <summary>
        /// Get the Best Known value of <paramref name="fullName"/> Parameter. Uses the selected target as parameter source
        /// </summary>
        private bool GetTargetBestParamValue(string fullName, out object val)
        {
            val = null;

            // Only single-axis targets can serve as a parameter source; any other target type
            // yields false with val null.
            SingleAxisTargetModel selectedDrivModel = SelectedTarget as SingleAxisTargetModel;

            if (selectedDrivModel != null)
            {
                val = selectedDrivModel.GetBestValueOfParamByFullName(fullName);

                // A drive that returns null for the name is treated the same as a missing
                // parameter.
                if (val != null)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks that value has changed in local parameter cache before sending it to drive, and drive did not return error.
        /// After object is sent, local parameters cache is updatedsend selected param 
        /// to drive via command-time SendParamCheckErr command. See <see cref="SingleAxisTargetModel.SendParamCheckErr"/>.
        /// New parameter value is reflected in local memory cache. 
        /// If command failed, error dialgo is displayed
        /// </summary>
        /// <param name="paramName">Full parameter name. </param>
        /// <param name="value">Parameter new value.</param>
        /// <param name="applyToDrive">If false, no command is sent to drive. Default = false</param>
        virtual public bool SafelyUpdateParamByFullName(string paramName, object value, bool applyToDrive = false)
        {
            // With applyToDrive false no lookup or send happens and the result stays true.
            bool result = true;

            if (applyToDrive)
            {
                // Upper-casing happens only when sending; the comparison lookup and the drive
                // command both use the upper-cased name, while a call with applyToDrive false
                // never touches it.
                paramName = paramName.ToUpper();

                //check before sending command so we can avoid same value
                object currentVal = null;

                // A stored value equal to the new one skips sending and returns false, so false
                // here means "nothing sent", not only "send failed". A name with no stored value
                // is always sent.
                if (GetTargetBestParamValue(paramName, out currentVal))
                {
                    //current value equals value - return
                    if (currentVal.Equals(value))
                    {
                        return false;
                    }
                }

                result = SendParamCheckErr(paramName, value);
            }

            return result;
        }

        /// <summary>
        /// Send <paramref name="value"/> to drive on parameter path  <paramref name="paramName"/>.
        /// Error returned from drive is displayed in an error dialog. Sending is on command-time, 
        /// so command is not added to command queue.
        /// Returns true if operation was successful.
        /// </summary>
        virtual public bool SendParamCheckErr(string paramName, object value, bool refresh = false)
        {
            SingleAxisTargetModel selectedDrivModel = SelectedTarget as SingleAxisTargetModel;

            string err;

            // With no single-axis drive selected or the drive not connected, nothing is sent and
            // true is returned, so callers cannot tell a skipped send from a successful one.
            if ((selectedDrivModel != null) && selectedDrivModel.Connected)
            {
                // The send waits up to 1000 before failing; the error text from the drive goes
                // into the dialog together with "name=value".
                if (!selectedDrivModel.SendParamCheckErr(paramName, value, out err, false, 1000))
                {
                    //Show dialog:
                    ErrorDispatchingService.Instance.ShowDriveCommandErrorMessage(paramName+"="+value, err);

                    return false;
                }
            }

            return true;
        }

        protected override void CheckIfToolModelIsEnabled()
        {
            // The tool stays enabled when no target is selected; it is disabled only for a
            // selected SimplIQ drive, and only then is the disabled message set.
            IsEnabled = SelectedTarget == null || !SelectedTarget.IsSimplIQDrive();
            if (!IsEnabled)
                DisabledErrorMessage = string.Format(Tuner.Model.Properties.Resources.SimplIQNotSupportedError, DisplayName);
        }
    }


    /// <summary>
    /// Represents Control Parameters tool module
    /// </summary>
    public class ControlParametersToolModel : ParametersToolModelBase, IControllerFilters, IHelpService
    {
        #region Fields

        private Dictionary<string, bool> _categoriesExpandState;
        private Velocity_Position.VelocityPositionModel _velocityPositionData;

        #endregion


        #region Properties

        /// <summary>
        /// Maintains the expanded state of each command category in the Commands Panel
        /// </summary>
        public Dictionary<string, bool> CategoriesExpandState
        {
            get
            {
                // The dictionary is built on first access, with every filter group starting
                // expanded. Keys not listed here are absent, so indexing them throws.
                if (_categoriesExpandState == null)
                {
                    _categoriesExpandState = new Dictionary<string, bool>();

                    _categoriesExpandState["FirstVelFilter"] = true;
                    _categoriesExpandState["SecondVelFilter"] = true;
                    _categoriesExpandState["ThirdVelFilter"] = true;
                    _categoriesExpandState["FourthVelFilter"] = true;
                    _categoriesExpandState["FirstFeedbackFilter"] = true;
                    _categoriesExpandState["SecondFeedbackFilter"] = true;
                    _categoriesExpandState["FirstPosFilter"] = true;
                    _categoriesExpandState["SecondPosFilter"] = true;
                    _categoriesExpandState["FirstScheduledFilter"] = true;
                    _categoriesExpandState["SecondScheduledFilter"] = true;
                    _categoriesExpandState["PosGainScheduledFilter"] = true;
                    _categoriesExpandState["FirstGantryFilter"] = true;
                    _categoriesExpandState["SecondGantryFilter"] = true;
                }

                return _categoriesExpandState;
            }
        }



        /// <summary>
        /// Maintains a set of numbers representing a graph that shows the velocity and position of a motor.
        /// </summary>
        public Velocity_Position.VelocityPositionModel VelocityPositionData
        {
            get { return _velocityPositionData; }
            private set
            {
                _velocityPositionData = value;
            }
        }

        #endregion


        #region IHelpService implementation

        string IHelpService.HelpKey
        {
            // This constant key is what the help service uses for this tool, whatever the display
            // name.
            get { return "FloatingControlParametersToolModel"; }
        }

        #endregion
    }
}
