/*
 * Shows and edits the current-limit parameters of the selected drive through a
 * CurrentLimitsPageModel. GetDriveData and ParamUpdated copy drive values into the model, and the
 * model's ParameterChanged event sends user edits back through SafelyUpdateParamByFullName. Both
 * copy paths detach that event while they write and reattach it afterwards, so values read from
 * the drive are not written back to it. Config events decide which optional fields are visible and
 * whether the stepper-specific holding torque and feed-forward values are loaded.
 */
using SyreLio.Core.Base.Strings;
using SyreLio.Core.WPF;
using SyreLio.Target.Model;
using SyreLio.Tools.Model;
using SyreLio.Tuner.A.AC.Template;
using SyreLio.Tuner.CurrentPageModel.Model;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.CurrentPageModel;
using System;
using System.Collections.Generic;

namespace SyreLio.Tuner.ViewModel
{
    public class CurrentLimitsPageVM : TunerBaseVM
    {
        private CurrentLimitsPageModel model = null;

        /// <summary>
        /// Moves the ParameterChanged handler from the old model to the new one. Assigning null
        /// leaves no handler attached.
        /// </summary>
        public CurrentLimitsPageModel Model
        {
            get
            {
                return this.model;
            }
            set
            {
                if (this.model != value)
                {
                    if (this.model != null)
                    {
                        this.UnRegisterModelEvents();
                    }
                    this.model = value;
                    if (this.model != null)
                    {
                        this.RegisterModelEvents();
                    }
                }
            }
        }

        private bool _pwmLimitVisible;

        public bool PWMLimitVisible
        {
            get
            {
                return this._pwmLimitVisible;
            }
            set
            {
                if (this._pwmLimitVisible != value)
                {
                    this._pwmLimitVisible = value;
                    this.RaisePropertyChanged("PWMLimitVisible");
                }
            }
        }

        private bool _integralLimitVisible;

        public bool IntegralLimitVisible
        {
            get
            {
                return _integralLimitVisible;
            }
            set
            {
                if (this._integralLimitVisible != value)
                {
                    this._integralLimitVisible = value;
                    this.RaisePropertyChanged("IntegralLimitVisible");
                }
            }
        }

        private bool _maxYawCurrentVisible;

        public bool MaxYawCurrentVisible
        {
            get
            {
                return this._maxYawCurrentVisible;
            }

            set
            {
                if (this._maxYawCurrentVisible != value)
                {
                    this._maxYawCurrentVisible = value;
                    this.RaisePropertyChanged("MaxYawCurrentVisible");
                }
            }
        }

        private bool _isStepper;

        /// <summary>
        /// Becoming true loads the stepper parameters from the drive; becoming false loads nothing
        /// and leaves the old stepper values in the model.
        /// </summary>
        public bool IsStepper
        {
            get
            {
                return this._isStepper;
            }
            set
            {
                if (this._isStepper != value)
                {
                    this._isStepper = value;
                    this.LoadStepperParams();
                    this.RaisePropertyChanged("IsStepper");
                }

            }

        }

        /// <summary>
        /// Assigning through the Model setter attaches the ParameterChanged handler, so edits are
        /// forwarded from the start.
        /// </summary>
        public CurrentLimitsPageVM()
            : base()
        {
            this.Model = new CurrentLimitsPageModel();
            this.TunerPageID = TunerPageModelID.CurrentLimits;
            this.PropertyNames = new List<string>() { "ContinuousCurrentDrive", "PeakCurrentDrive", "PeakCurrentDuration", "PWMLimit", "MaxYawCurrent", "AccelerationCurrentFeedForward", "HoldingTorqueInStandStill", "TorqueWhileAccelerating", "TorqueWhileInConstantSpeed", "VelocityCurrentFeedForward" };
        }

        public override void RegisterConfigModelEvents(ApplicationConfigModel configModel)
        {
            base.RegisterConfigModelEvents(configModel);
            configModel.AxisControlConfigChangedEvent += this.AxisControlConfigChanged;
            configModel.AxisIdentityChangedEvent += this.YawParametersChangedEvent;
            configModel.PlanarAxisIdentityChangedEvent += this.YawParametersChangedEvent;
            configModel.InitEndedEvent += this.ConfigModel_InitEndedEvent;
        }

        public override void UnregisterConfigModelEvents(ApplicationConfigModel configModel)
        {
            base.UnregisterConfigModelEvents(configModel);
            configModel.AxisControlConfigChangedEvent -= this.AxisControlConfigChanged;
            configModel.AxisIdentityChangedEvent -= this.YawParametersChangedEvent;
            configModel.PlanarAxisIdentityChangedEvent -= this.YawParametersChangedEvent;
            configModel.InitEndedEvent -= this.ConfigModel_InitEndedEvent;
        }

        private void ConfigModel_InitEndedEvent(object sender, EventArgs e)
        {
            this.CheckMaxYawCurrentVisible();
            this.SetIsStepper();
        }

        /// <summary>
        /// Unlike GetDriveData, this runs with model events attached. When the PWM limit is
        /// visible, it is set to 99 for Position or Planar control and to 100 for any other mode.
        /// </summary>
        private void AxisControlConfigChanged(object sender, EventArgs args)
        {
            this.CheckMaxYawCurrentVisible();
            this.SetIsStepper();

            if(this.PWMLimitVisible)
            {
                this.model.PWMLimit = (this.ConfigModel.AxisControlConfig == AxisControlEnum.Position ||
                    this.ConfigModel.AxisControlConfig == AxisControlEnum.Planar) ? 99 : 100;                    
            }
        }

        private void YawParametersChangedEvent(object sender, EventArgs e)
        {
            this.CheckMaxYawCurrentVisible();
        }

        private void LoadStepperParams()
        {
            if (this.IsStepper)
            {
                this.model.HoldingTorqueInStandStill = this.ToolModel.GetBestParamValueAsFloat("HT[1]");
                this.model.TorqueWhileInConstantSpeed = this.ToolModel.GetBestParamValueAsFloat("HT[2]");
                this.model.TorqueWhileAccelerating = this.ToolModel.GetBestParamValueAsFloat("HT[3]");
                this.model.AccelerationCurrentFeedForward = this.ToolModel.GetBestParamValueAsFloat("FF[1]");
                this.model.VelocityCurrentFeedForward = this.ToolModel.GetBestParamValueAsFloat("FF[5]");
            }
        }

        /// <summary>
        /// A stepper mode is either STEPPER_AS_CURRENT or STEPPER_AS_VELOCITY. When the flag
        /// changes, the IsStepper setter loads the values. When it is unchanged, onLoad forces a
        /// reload, so GetDriveData refreshes stepper values even when the mode was already a
        /// stepper mode.
        /// </summary>
        private void SetIsStepper(bool onLoad=false)
        {
            bool enabledPageOption = (this.ConfigModel.AxisControlConfig == AxisControlEnum.STEPPER_AS_CURRENT ||
                this.ConfigModel.AxisControlConfig == AxisControlEnum.STEPPER_AS_VELOCITY);

            if (this.IsStepper != enabledPageOption)
            {
                this.IsStepper = enabledPageOption;
            }
            else if (onLoad)
            {
                this.LoadStepperParams();
            }
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, this is true for Position control with
        /// AxisObjectUsedAsXorTheta identity, or for Planar control with XorThetaAxis planar
        /// identity.
        /// </summary>
        private void CheckMaxYawCurrentVisible()
        {
            this.MaxYawCurrentVisible =
                this.ConfigModel.AxisControlConfig == AxisControlEnum.Position &&
                this.ConfigModel.AxisIdentity == AxisIdentityEnum.AxisObjectUsedAsXorTheta ||
                this.ConfigModel.AxisControlConfig == AxisControlEnum.Planar &&
                this.ConfigModel.PlanarAxisIdentity == PlanarAxisIdentityEnum.XorThetaAxis;
        }

        /// <summary>
        /// A field is visible when a drive is selected and either the drive is offline or its main
        /// firmware version reaches the matching threshold. Hidden fields get fixed values: PWM and
        /// integral limits 1, maximum yaw current 0. Model events are detached for the whole load,
        /// including the stepper reload, and reattached at the end.
        /// </summary>
        public override void GetDriveData(UpdateSource source)
        {
            this.PWMLimitVisible = this.ToolModel.SelectedDrive != null &&
                (!this.ToolModel.SelectedDrive.Connected || this.ToolModel.SelectedDrive.FirmwareMainVersion >= NotationConventions.HighResolutionMaskMk2FirmwareVersion);
            this.IntegralLimitVisible = this.ToolModel.SelectedDrive != null &&
                (!this.ToolModel.SelectedDrive.Connected || this.ToolModel.SelectedDrive.FirmwareMainVersion >= NotationConventions.IntegralLimitVersion);
            this.CheckMaxYawCurrentVisible();
            
            this.UnRegisterModelEvents();
            this.Model.MaxCurrent = this.ToolModel.GetBestParamValueAsFloat("MC");
            this.Model.MaxVoltage = this.ToolModel.GetBestParamValueAsFloat("BV");
            this.Model.ContinuousCurrentDrive = this.ToolModel.GetBestParamValueAsFloat("CL[1]");
            this.Model.ContinuousCurrentMotor = MotorSettingsPageModel.GetCurrentParam(this.TunerToolModel, "ZF[1]");
            this.Model.PeakCurrentDrive = this.ToolModel.GetBestParamValueAsFloat("PL[1]");
            this.Model.PeakCurrentMotor = MotorSettingsPageModel.GetCurrentParam(this.TunerToolModel, "ZF[2]");
            this.Model.PeakCurrentDuration = this.ToolModel.GetBestParamValueAsFloat("PL[2]");
            if (this.PWMLimitVisible)
            {
                this.Model.PWMLimit = this.ToolModel.GetBestParamValueAsInteger("US[1]");
            }
            else
            {
                this.model.PWMLimit = 1;
            }
            if (this.IntegralLimitVisible)
            {
                this.Model.IntegralLimit = this.ToolModel.GetBestParamValueAsInteger("US[2]");
            }
            else
            {
                this.model.IntegralLimit = 1;
            }
            if (this.MaxYawCurrentVisible)
            {
                this.Model.MaxYawCurrent = this.ToolModel.GetBestParamValueAsInteger("US[4]");
            }
            else
            {
                this.model.MaxYawCurrent = 0;
            }

            this.SetIsStepper(true);
            this.RegisterModelEvents();
        }

        private void RegisterModelEvents()
        {
            this.model.ParameterChanged += Model_ParameterChanged;
        }

        private void UnRegisterModelEvents()
        {
            this.model.ParameterChanged -= Model_ParameterChanged;
        }

        /// <summary>
        /// Forwards the changed parameter's full name and value unchanged to the drive update.
        /// </summary>
        private void Model_ParameterChanged(string ChangedParamName, object value)
        {
            this.SafelyUpdateParamByFullName(ChangedParamName, value);
        }

        protected override void OnToolModelChange(ParametersToolModelWithPages oldValue)
        {
            base.OnToolModelChange(oldValue);
            this.Model.ToolModel = this.TunerToolModel;
        }

        /// <summary>
        /// Skipped unless the page is current, the tool is visible and the change did not come from
        /// the tool. NewValue is cast to float or int depending on the parameter, so a value of
        /// another boxed type would throw. "WS[30]" only re-raises the ContinuousCurrentDrive
        /// change. Model events are detached around the switch so these writes are not sent back to
        /// the drive.
        /// </summary>
        protected override void ParamUpdated(ParameterChangedEventArgs args)
        {
            if (!this.IsCurrentPage || !this.ToolModel.Visible || this.ToolModel.ParamChangingByTool)
            {
                return;
            }

            this.UnRegisterModelEvents();
            switch (args.FullName)
            {
                case "ZF[1]":
                    this.Model.ContinuousCurrentMotor = MotorSettingsPageModel.GetCurrentParam(this.TunerToolModel, "ZF[1]");
                    break;
                case "ZF[2]":
                    this.Model.PeakCurrentMotor = MotorSettingsPageModel.GetCurrentParam(this.TunerToolModel, "ZF[2]");
                    break;
                case "CL[1]":
                    this.model.ContinuousCurrentDrive = (float)args.NewValue;
                    break;
                case "PL[1]":
                    this.model.PeakCurrentDrive = (float)args.NewValue;
                    break;
                case "PL[2]":
                    this.model.PeakCurrentDuration = (float)args.NewValue;
                    break;
                case "MC":
                    this.model.MaxCurrent = (float)args.NewValue;
                    break;
                case "BV":
                    this.model.MaxVoltage = (float)args.NewValue;
                    break;
                case "US[1]":
                    this.model.PWMLimit = (int)args.NewValue;
                    break;
                case "US[2]":
                    this.model.IntegralLimit = (int)args.NewValue;
                    break;
                case "US[4]":
                    this.model.MaxYawCurrent = (int)args.NewValue;
                    break;
                case "WS[30]":
                    this.model.OnPropertyChanged("ContinuousCurrentDrive", true);
                    break;
                case "HT[1]":
                    this.model.HoldingTorqueInStandStill = (float)args.NewValue;
                    break;
                case "HT[2]":
                    this.model.TorqueWhileInConstantSpeed = (float)args.NewValue;
                    break;
                case "HT[3]":
                    this.model.TorqueWhileAccelerating = (float)args.NewValue;
                    break;
                case "FF[1]":
                    this.model.AccelerationCurrentFeedForward = (float)args.NewValue;
                    break;
                case "FF[5]":
                    this.model.VelocityCurrentFeedForward = (float)args.NewValue;
                    break;
                default: break;
            }
            this.RegisterModelEvents();
        }
    }
}
