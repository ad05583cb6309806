/*
 * Base model for one axis or an axis group on a Maestro target. It holds the target, the axis and
 * group states and a power-group flag. It raises change events for listeners and turns device
 * error ids into user messages. It also checks the StopDeceleration motion parameter. The error
 * methods read GmasTarget.Version, so GmasTarget must be set before they are called.
 */
using System;
using System.Linq;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model.ErrorHandling;
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.Tools.Model.MultiAxesMotion
{
    /// <summary>
    /// Gmas Axis Mothion Model
    /// </summary>
    public class GmasAxisMotionBaseToolModel : AxisMotionBaseToolModel
    {
        #region Properties 
        private MaestroTargetModel _maestroTarget;

        /// <summary>
        /// GmasTarget
        /// </summary>
        public virtual MaestroTargetModel GmasTarget
        {
            get { return _maestroTarget; }
            set { _maestroTarget = value; }
        }
        
        private AxisState _driveStatus;
        /// <summary>
        /// Axis status
        /// </summary>
        public virtual AxisState AxisStatus
        {
            get { return _driveStatus; }
            set { _driveStatus = value; }
        }

        private AxisGroupState _axisGroupStatus;
        /// <summary>
        /// Axis Group Status
        /// </summary>
        public virtual AxisGroupState AxisGroupStatus
        {
            get { return _axisGroupStatus; }
            set { _axisGroupStatus = value; }
        }

        private bool _isPowerGroup;
        /// <summary>
        /// Power Group
        /// </summary>
        public bool IsPowerGroup
        {
            get { return _isPowerGroup; }
            set { _isPowerGroup = value; }
        }
        #endregion
        #region voids and functions

        /// <summary>
        /// Power Group Event
        /// </summary>
        public event EventHandler PowerGroupEvent;
        public event EventHandler GroupStatusChangeEvent;
        public event EventHandler SelectedAxisChanged;
        public event EventHandler SelectedAxisTypeChangedEvent;

        /// <summary>
        /// The power and group-status events pass the inherited SelectedTarget as sender, while the
        /// axis events pass this model. None of the events carry event arguments.
        /// </summary>
        public void RaisePowerGroupEvent()
        {
            if(PowerGroupEvent!=null)
            {
                PowerGroupEvent(SelectedTarget, null);
            }
        }

        public void RaiseGroupStatusChangeEvent()
        {
            if (GroupStatusChangeEvent != null)
            {
                GroupStatusChangeEvent(SelectedTarget, null);
            }
        }

        public void RaiseSelectedAxisChanged()
        {
            if (SelectedAxisChanged != null)
            {
                SelectedAxisChanged(this, null);
            }
        }

        public void RaiseSelectedAxisTypeChanged()
        {
            if(SelectedAxisTypeChangedEvent!= null)
            {
                SelectedAxisTypeChangedEvent(this, null);
            }
        }

        /// <summary>
        /// Handle error
        /// </summary>
        /// <param name="errorId">error Id</param>
        public void HandlerError(int errorId)
        {
            // The id is translated for the target's version. If no message can be built, the raw
            // id is shown as the text of a warning.
            DeviceErrorMessage message = new DeviceErrorMessage();
            bool result = DeviceErrorProcessor.Instance.CreateErrorFromMaestroPersonality(
                errorId, GmasTarget.Version, out message);
            if (result)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(message);
            }
            else
            {
                HandlerError(errorId.ToString(), null, null);
            }
        }

        /// <summary>
        /// Handle error only,without message showing
        /// </summary>
        public bool HandlerErrorOnly(int errorId)
        {
            // Unlike HandlerError(int), a translated message is shown only when it is flagged as
            // an error. If translation fails, the warning fallback is still shown.
            DeviceErrorMessage message = new DeviceErrorMessage();
            bool result = DeviceErrorProcessor.Instance.CreateErrorFromMaestroPersonality(
                errorId, GmasTarget.Version, out message
                );
            if (result)
            {
                if (message.IsError)
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(message);

                }
            }
            else
            {
                HandlerError(errorId.ToString(), null, null);
            }
            // The result is the IsError flag of whatever message the processor returned through
            // the out parameter, whether or not translation succeeded.
            return message.IsError;
        }

        /// <summary>
        /// Handle error
        /// </summary>
        public void HandlerError(string error, string errorName, string msg)
        {
            // Shows a Warning-category message with the error text, and passes errorName and msg
            // as its two arguments, either of which may be null.
            ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Warning, 
                true,error,new string[]{errorName,msg}
                );
        }

        public bool IsValidStopDeceleration()
        {
            var item = ParametersModel.MotionPropertiesList.FirstOrDefault(x => x.Name == "StopDeceleration");
            if (item == null)
            {
                return true;
            }

            try
            {
                double value = Convert.ToDouble(item.GetValue());
                return (value > 0);
            }
            catch
            {
                return false;
            }
        }
    }      
        #endregion
    
}
