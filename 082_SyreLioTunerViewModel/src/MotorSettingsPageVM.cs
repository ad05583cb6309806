/*
 * Backs the motor settings tuner page by keeping a MotorSettingsPageModel in step with drive
 * parameters and by offering only the motor types that the current axis configuration allows.
 * GetDriveData fills the model from the tool model while model events are detached. It then
 * rebuilds the motor type list and replaces a stored type that the list does not allow. User edits
 * arrive in Model_ParameterChanged, which writes the value to the drive and updates linked limits
 * or feedback settings. ParamUpdated copies changes made elsewhere back into the model with its
 * events detached, so they are not echoed back. Configuration events recompute the IsStepper,
 * IsRotary and IsVPF flags, and each flag change rebuilds MotorTypes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SyreLio.Core.WPF;
using SyreLio.Target.Model;
using SyreLio.Tuner.CurrentPageModel.Model;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.ViewModel.Properties;
using SyreLio.Tools.Model;

namespace SyreLio.Tuner.ViewModel
{
    public class MotorSettingsPageVM : TunerBaseVM
    {
        #region Events

        /// <summary>
        /// Raised only when the analog hall feedback option becomes set through the model, just
        /// before CA[17] is written; it carries no data.
        /// </summary>
        public event EventHandler UsingAnalogHallsCheckedEvent;

        #endregion Events

        /// <summary>
        /// Backing field for Model. Its setter moves the ParameterChanged subscription when the
        /// model is replaced, so replace the model through Model rather than through this field.
        /// </summary>
        private MotorSettingsPageModel model;
        /// <summary>
        /// The key is the stored motor type and the value is display text from resources.
        /// LoadMotorTypes clears and refills this collection in place, so the instance made in the
        /// constructor is kept.
        /// </summary>
        private ObservableCollection<KeyValuePair<MotorTypeEnum, string>> _motorTypes;
        private bool _isRotary;
        private bool _isStepper;
        private bool _isVPF;
        private bool _isDCMotor;

        #region Ctor

        public MotorSettingsPageVM()
            : base()
        {
            Model = new MotorSettingsPageModel();
            TunerPageID = TunerPageModelID.MotorSettings;
            MotorTypes = new ObservableCollection<KeyValuePair<MotorTypeEnum, string>>();
            PropertyNames = new List<string>()
            {
                "ContinuousCurrent",
                "PeakCurrent" ,
                "MaxMotorSpeed",
                "MotorMagneticPitch",
                "PolePairsPerRevolution"
            };

            // ConfigModel may still be null here. In that case LoadMotorTypes takes the non-VPF
            // branch and, with every flag false, lists the three linear types.
            LoadMotorTypes();
        }

        #endregion Ctor

        #region Properties

        public MotorSettingsPageModel Model
        {
            get { return model; }
            set
            {
                // Replacing the model first detaches the handler from the old instance, so edits
                // to the old model stop writing parameters. Assigning the same instance does
                // nothing.
                if (model != value)
                {
                    if (model != null)
                    {
                        UnRegisterModelEvents();
                    }
                    model = value;
                    if (model != null)
                    {
                        RegisterModelEvents();
                    }
                }
            }
        }

        public ObservableCollection<KeyValuePair<MotorTypeEnum, string>> MotorTypes
        {
            get { return _motorTypes; }
            set
            {
                if (_motorTypes != value)
                {
                    _motorTypes = value;
                    RaisePropertyChanged("MotorTypes");
                }
            }
        }

        public bool IsRotary
        {
            get { return _isRotary; }
            set
            {
                if (_isRotary != value)
                {
                    _isRotary = value;
                    // The list depends on this flag, so it is rebuilt before the change is
                    // announced. Leaving rotary sets pole pairs back to 1 through the model.
                    LoadMotorTypes();
                    if (_isRotary == false)
                    {
                        SetPolePairsToDefault();
                    }
                    RaisePropertyChanged("IsRotary");
                }
            }
        }

        public bool IsStepper
        {
            get { return _isStepper; }
            set
            {
                if (_isStepper != value)
                {
                    _isStepper = value;
                    LoadMotorTypes();
                    RaisePropertyChanged("IsStepper");
                }
            }
        }

        public bool IsVPF
        {
            get { return _isVPF; }
            set
            {
                if (_isVPF != value)
                {
                    _isVPF = value;
                    LoadMotorTypes();
                    RaisePropertyChanged("IsVPF");
                }
            }
        }

        public bool IsDCMotor
        {
            get { return _isDCMotor; }
            set
            {
                if (_isDCMotor != value)
                {
                    _isDCMotor = value;
                    // A DC motor forces pole pairs to 1. The current limits are then recomputed,
                    // and the unbalanced axis option is enabled only for motors that are not DC.
                    if (_isDCMotor)
                    {
                        SetPolePairsToDefault();
                    }
                    UpdateCurrentLimits();
                    ConfigModel.UnbalancedAxisEnabled = !IsDCMotor;
                    RaisePropertyChanged("IsDCMotor");
                }
            }
        }

        #endregion Properties

        #region Public methods

        public override void GetDriveData(UpdateSource source)
        {
            // Model events are detached during the bulk load so that filling each property does
            // not write the same value back to the drive. The flags are refreshed with onLoad set,
            // so their setters rebuild the list but do not overwrite the motor type that is about
            // to be read.
            UnRegisterModelEvents();
            SetIsStepper(true);
            SetIsRotary(true);
            SetIsVPF(true);

            // Only the low three bits of CA[28] form the motor type. For example, a raw 13 (binary
            // 1101) gives 5.
            Model.MotorType =
                (MotorTypeEnum)(ToolModel.GetBestParamValueAsInteger("CA[28]") & 7);

            // Events are still detached at this point, but the IsDCMotor setter still recomputes
            // PL[1] and CL[1] unless the tool itself is changing parameters.
            IsDCMotor = MotorTypeHelper.IsDCMotor((int)Model.MotorType);

            Model.ContinuousCurrent = ToolModel.GetBestParamValueAsFloat("ZF[1]");
            Model.PeakCurrent = ToolModel.GetBestParamValueAsFloat("ZF[2]");
            Model.MaxMotorSpeed = ToolModel.GetBestParamValueAsFloat("ZF[3]");
            Model.MotorMagneticPitch = ToolModel.GetBestParamValueAsFloat("ZF[4]");
            Model.PolePairsPerRevolution = ToolModel.GetBestParamValueAsInteger("CA[19]");
            // A TT[3] value of exactly 1 sets analog hall feedback; any other value clears it.
            Model.UsingAnalogHallAsFeedback = ToolModel.GetBestParamValueAsInteger("TT[3]") == 1;

            RegisterModelEvents();

            // Rebuilt after events are reattached. It ends with a MotorType notification, so the
            // selector re-reads the value against the new list.
            LoadMotorTypes();

            // Runs last, so a loaded type that does not fit the current flags is replaced with a
            // default.
            CheckAndFixMotorType();
        }

        #endregion Public methods

        #region Private Methods

        private void RegisterModelEvents()
        {
            model.ParameterChanged += Model_ParameterChanged;
        }

        private void UnRegisterModelEvents()
        {
            model.ParameterChanged -= Model_ParameterChanged;
        }

        private void Model_ParameterChanged(string ChangedParamName, object value)
        {
            // Every changed model parameter is written to the drive first. The switch then handles
            // side effects only for the listed names; any other name is just written.
            SafelyUpdateParamByFullName(ChangedParamName, value);

            switch (ChangedParamName)
            {
                case "ZF[1]":
                    UpdateCL();
                    break;

                case "ZF[2]":
                    UpdatePL();
                    break;

                case "ZF[3]":
                    // A new maximum motor speed is passed on to the tuner tool model's velocity
                    // handling.
                    TunerToolModel.MaxMotorCommandVelChange();
                    break;

                case "CA[28]":
                    OnMotorTypeChanged();
                    break;

                case "TT[3]":
                    OnUsingAnalogHallAsFeedbackChanged();
                    break;
            }
        }

        private void OnMotorTypeChanged()
        {
            IsRotary = MotorTypeHelper.IsRotary(Model.MotorType);
            IsDCMotor = MotorTypeHelper.IsDCMotor((int)Model.MotorType);

            // Rotary and DC motors cannot keep analog hall feedback, so the flag is cleared. That
            // change can come back through the model as a TT[3] change.
            if (IsRotary || IsDCMotor)
            {
                if (Model.UsingAnalogHallAsFeedback)
                {
                    Model.UsingAnalogHallAsFeedback = false;
                }
            }


            // A DC motor also writes fixed values to CA[17] and CA[20].
            if (IsDCMotor)
            {
                SafelyUpdateParamByFullName("CA[17]", 2);
                SafelyUpdateParamByFullName("CA[20]", 0);
            }
        }

        private void OnUsingAnalogHallAsFeedbackChanged()
        {
            // Only the change to set is handled: listeners are notified and CA[17] is written as
            // 4. Clearing the option writes nothing more.
            if (Model.UsingAnalogHallAsFeedback)
            {
                if (UsingAnalogHallsCheckedEvent != null)
                {
                    UsingAnalogHallsCheckedEvent(this, EventArgs.Empty);
                }
                SafelyUpdateParamByFullName("CA[17]", 4);
            }
        }

        protected override void OnToolModelChange(ParametersToolModelWithPages oldValue)
        {
            base.OnToolModelChange(oldValue);

            // Keeps the page model pointed at the current tuner tool model after the base class
            // has swapped it.
            Model.ToolModel = TunerToolModel;
        }

        private void LoadMotorTypes()
        {
            MotorTypes.Clear();

            // With a VPF amplifier the list holds exactly one entry, chosen by axis identity. That
            // entry matches what SetDefaultMotorType picks, so CheckAndFixMotorType accepts it.
            if (ConfigModel != null && ConfigModel.AxisControlConfig == AxisControlEnum.VPFAmplifier)
            {
                switch (ConfigModel.VPFAxisIdentity)
                {

                    case VPFAxisIdentityEnum.Horizontal:
                        MotorTypes.Add(new KeyValuePair<MotorTypeEnum, string>(MotorTypeEnum.RotaryBrush, Resources.MotorTypeEnum_RotaryBrush));
                        break;
                    case VPFAxisIdentityEnum.Radial:
                        MotorTypes.Add(new KeyValuePair<MotorTypeEnum, string>(MotorTypeEnum.RotaryStepper, Resources.MotorTypeEnum_RotaryBrushlessFlute));
                        break;
                    default:
                        MotorTypes.Add(new KeyValuePair<MotorTypeEnum, string>(MotorTypeEnum.RotaryBrushless, Resources.MotorTypeEnum_RotaryBrushless));
                        break;
                }
            }
            else
            {
                // The rotary flag picks the rotary or linear family, and a stepper axis drops the
                // first entry. For example, rotary with stepper lists RotaryStepper and
                // RotaryBrushless, while linear without stepper lists LinearDC, LinearStepper and
                // LinearBrushless.
                if (IsRotary)
                {
                    if (!IsStepper)
                    {
                        MotorTypes.Add(new KeyValuePair<MotorTypeEnum, string>(MotorTypeEnum.RotaryBrush, Resources.MotorTypeEnum_RotaryBrush));
                    }
                    MotorTypes.Add(new KeyValuePair<MotorTypeEnum, string>(MotorTypeEnum.RotaryStepper, Resources.MotorTypeEnum_RotaryStepper));
                    MotorTypes.Add(new KeyValuePair<MotorTypeEnum, string>(MotorTypeEnum.RotaryBrushless, Resources.MotorTypeEnum_RotaryBrushless));
                }
                else
                {
                    if (!IsStepper)
                    {
                        MotorTypes.Add(new KeyValuePair<MotorTypeEnum, string>(MotorTypeEnum.LinearDC, Resources.MotorTypeEnum_LinearDC));
                    }
                    MotorTypes.Add(new KeyValuePair<MotorTypeEnum, string>(MotorTypeEnum.LinearStepper, Resources.MotorTypeEnum_LinearStepper));
                    MotorTypes.Add(new KeyValuePair<MotorTypeEnum, string>(MotorTypeEnum.LinearBrushless, Resources.MotorTypeEnum_LinearBrushless));
                }
            }

            // Forces a MotorType notification, so a bound selector matches the current value
            // against the changed list.
            Model.OnPropertyChanged("MotorType", true);
        }

        private void UpdateCurrentLimits()
        {
            // Skipped while the tool itself is changing parameters, so values coming from the
            // drive are not overwritten by recomputed limits.
            if (!ToolModel.ParamChangingByTool)
            {
                UpdatePL();
                UpdateCL();
            }
        }

        private void UpdateCL()
        {
            float mc = ToolModel.GetBestParamValueAsFloat("MC");

            int deviceCF2Mask = ToolModel.GetBestParamValueAsInteger("WS[30]");
            bool cfmMode = ((deviceCF2Mask & 0x200000) != 0);  // bit 21

            // The continuous current is read through MotorSettingsPageModel.GetCurrentParam,
            // unlike MC and WS[30], which come from the tool model.
            var zf1 = MotorSettingsPageModel.GetCurrentParam(TunerToolModel, "ZF[1]");
            
            // Without the mode bit the limit is half of MC. For example, MC 10 and ZF[1] 8 give
            // min(5, 8) = 5; with the bit set they give min(10, 8) = 8.
            float cl = cfmMode ? Math.Min(mc, zf1) : Math.Min(mc / 2, zf1);

            SafelyUpdateParamByFullName("CL[1]", cl);
        }

        private void UpdatePL()
        {
            float mc = ToolModel.GetBestParamValueAsFloat("MC");
            // The peak limit is MC capped by ZF[2]. For example, MC 10 with ZF[2] 12 writes 10 to
            // PL[1].
            float pl = Math.Min(mc, MotorSettingsPageModel.GetCurrentParam(TunerToolModel, "ZF[2]"));
            SafelyUpdateParamByFullName("PL[1]", pl);
        }


        private void SetPolePairsToDefault()
        {
            // Sets the model property rather than writing CA[19] directly.
            model.PolePairsPerRevolution = 1;
        }

        private void CheckAndFixMotorType()
        {
            var motorType = (MotorTypeEnum)(ToolModel.GetBestParamValueAsInteger("CA[28]") & 7);
            // The stored type is replaced when its rotary family disagrees with IsRotary or when
            // MotorTypes does not contain it. With a VPF axis the list has one entry, so any other
            // stored type is replaced.
            if (IsRotary != MotorTypeHelper.IsRotary(motorType) || !MotorTypes.Any(x => x.Key == motorType))
            {
                bool updateWasBlocked = false;

                // A blocked update is opened only long enough for the default type to be written,
                // then blocked again, so the caller's blocking state is kept.
                if (ToolModel.ChangedParams.UpdateBlocked)
                {
                    UnblockParamsChange();
                    updateWasBlocked = true;
                }

                SetDefaultMotorType();
                
                if (updateWasBlocked)
                {
                    BlockParamsChange();
                }

                // DC status is recomputed from the new type, and the IsDCMotor setter refreshes
                // the current limits when it changes.
                IsDCMotor = MotorTypeHelper.IsDCMotor((int)Model.MotorType);
            }
        }

        protected override void ParamUpdated(ParameterChangedEventArgs args)
        {
            // Changes are ignored unless this page is current, the tool is visible and the change
            // did not come from the tool. Model events are detached so that copying values into
            // the model does not write them back.
            if (!IsCurrentPage || !ToolModel.Visible || ToolModel.ParamChangingByTool)
            {
                return;
            }

            UnRegisterModelEvents();
            switch (args.FullName)
            {
                case "CA[28]":
                    Model.MotorType = (MotorTypeEnum)((int)args.NewValue & 7);
                    IsDCMotor = MotorTypeHelper.IsDCMotor((int)Model.MotorType);
                    // Events are reattached around CheckAndFixMotorType so that a replacement
                    // default type reaches the drive. They are detached again before the final
                    // reattach below.
                    RegisterModelEvents();
                    CheckAndFixMotorType();
                    UnRegisterModelEvents();
                    break;
                case "ZF[1]":
                    Model.ContinuousCurrent = (Single)args.NewValue;
                    break;
                case "ZF[2]":
                    Model.PeakCurrent = (Single)args.NewValue;
                    break;
                case "ZF[3]":
                    Model.MaxMotorSpeed = (Single)args.NewValue;
                    break;
                case "ZF[4]":
                    Model.MotorMagneticPitch = (Single)args.NewValue;
                    break;
                case "CA[19]":
                    Model.PolePairsPerRevolution = (int)args.NewValue;
                    break;
                case "ZI[18]":
                    // A ZI[18] change does not use its own new value; it re-reads TT[3] to set the
                    // analog hall flag.
                    Model.UsingAnalogHallAsFeedback = ToolModel.GetBestParamValueAsInteger("TT[3]") == 1;
                    break;
            }
            RegisterModelEvents();
        }
        #endregion Private Methods
        #region Config Model

        public override void RegisterConfigModelEvents(ApplicationConfigModel configModel)
        {
            base.RegisterConfigModelEvents(configModel);
            // Each subscription here has a matching removal in UnregisterConfigModelEvents; keep
            // the two lists in step.
            configModel.AxisControlConfigChangedEvent += AxisControlConfigChanged;
            configModel.ElectroMechanicalConfigChangedEvent += ElectroMechanicalConfigChanged;
            configModel.VPFAxisIdentityChangedEvent += VPFAxisIdentityChanged;
            configModel.InitEndedEvent += ApplicationConfigModelInitEnded;
            configModel.CFMChangedEvent += configModel_CFMChangedEvent;
        }

        public override void UnregisterConfigModelEvents(ApplicationConfigModel configModel)
        {
            base.UnregisterConfigModelEvents(configModel);
            configModel.AxisControlConfigChangedEvent -= AxisControlConfigChanged;
            configModel.ElectroMechanicalConfigChangedEvent -= ElectroMechanicalConfigChanged;
            configModel.VPFAxisIdentityChangedEvent -= VPFAxisIdentityChanged;
            configModel.InitEndedEvent -= ApplicationConfigModelInitEnded;
            configModel.CFMChangedEvent -= configModel_CFMChangedEvent;
        }

        private void AxisControlConfigChanged(object sender, EventArgs args)
        {
            SetIsStepper();
            SetIsVPF();

            // Switching to a VPF amplifier resets the motor type, pole pairs and current limits.
            // Other axis modes only update the flags, whose setters choose the defaults.
            if (ConfigModel.AxisControlConfig == AxisControlEnum.VPFAmplifier)
            {
                LoadMotorTypes();
                SetDefaultMotorType();
                SetPolePairsToDefault();
                SetMotorCurrentLimitsByVPF();
            }
        }

        private void ElectroMechanicalConfigChanged(object sender, EventArgs args)
        {
            SetIsRotary();
        }

        private void VPFAxisIdentityChanged(object sender, EventArgs args)
        {
            SetIsStepper();

            // The axis identity sets the single VPF entry, so the list and default type are
            // rebuilt before pole pairs and current limits are reset.
            LoadMotorTypes();
            SetDefaultMotorType();
            SetPolePairsToDefault();
            SetMotorCurrentLimitsByVPF();
        }

        private void ApplicationConfigModelInitEnded(object sender, EventArgs args)
        {
            // After configuration init, the stepper flag is set without choosing a default type.
            // SetIsRotary runs without onLoad, so it may still correct the motor type.
            SetIsStepper(true);
            SetIsRotary();
        }

        private void configModel_CFMChangedEvent(object sender, EventArgs e)
        {
            SetMotorCurrentLimitsByVPF();
        }

        private void SetIsStepper(bool onLoad = false)
        {
            bool isStepper = ConfigModel.AxisControlConfig == AxisControlEnum.StepDir ||
                             ConfigModel.AxisControlConfig == AxisControlEnum.StepDirPWM;
            
            // onLoad skips choosing a default type, so a type read from the drive is kept.
            if (IsStepper != isStepper)
            {
                IsStepper = isStepper;
                if (!onLoad)
                {
                    SetDefaultMotorType();
                }
            }
        }

        private void SetIsRotary(bool onLoad = false)
        {
            var electroMechanical =
                (ElectroMechanicalEnum)ToolModel.GetBestParamValueAsInteger("ZI[13]");

            // Every electromechanical value other than the two linear-motor values counts as
            // rotary.
            bool isRotary = !(electroMechanical == ElectroMechanicalEnum.LinearMotorLinearLoad ||
                              electroMechanical == ElectroMechanicalEnum.LinearMotorHall);

            if (IsRotary != isRotary)
            {
                IsRotary = isRotary;
                if (!onLoad)
                {
                    CheckAndFixMotorType();
                }
            }
        }

        private void SetIsVPF(bool onLoad = false)
        {
            bool isVpf = ConfigModel.AxisControlConfig == AxisControlEnum.VPFAmplifier;
            
            if (IsVPF != isVpf)
            {
                IsVPF = isVpf;
                if (!onLoad)
                {
                    SetDefaultMotorType();
                }
            }
        }

        private void SetDefaultMotorType()
        {
            // For VPF the default matches the single entry that LoadMotorTypes lists for that
            // identity. Otherwise MotorTypeHelper picks the default from the rotary and stepper
            // flags.
            if (IsVPF)
            {
                switch (ConfigModel.VPFAxisIdentity)
                {
                    case VPFAxisIdentityEnum.Horizontal:
                        Model.MotorType = MotorTypeEnum.RotaryBrush;
                        break;
                    case VPFAxisIdentityEnum.Radial:
                        Model.MotorType = MotorTypeEnum.RotaryStepper;
                        break;
                    default:
                        Model.MotorType = MotorTypeEnum.RotaryBrushless;
                        break;
                }
            }
            else
            {
                model.MotorType = MotorTypeHelper.GetDefaultType(IsRotary, IsStepper);
            }
        }

        private void SetMotorCurrentLimitsByVPF()
        {
            // Does nothing while configuration init is in progress.
            if (ConfigModel.InitInProgress)
            {
                return;
            }

            // MC is halved when CFM is set. For example, MC 10 with CFM gives 5: a DC motor gets
            // peak 5 and continuous 2.5, and other motors get peak 5/√2 ≈ 3.54 and continuous
            // 5/(2√2) ≈ 1.77. In both cases continuous current is half the peak.
            float mc = ToolModel.GetBestParamValueAsFloat("MC") * (ConfigModel.CFM ? 0.5f : 1);
            Model.PeakCurrent = IsDCMotor ? mc : (float)(mc / Math.Sqrt(2));
            Model.ContinuousCurrent = IsDCMotor ? (float)(mc / 2) : (float)(mc / (2 * Math.Sqrt(2)));
        }

        #endregion
    }
}
