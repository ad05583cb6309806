/*
 * Keeps an application-settings tuner page in step with a set of drive parameters (ZI, TT, ZF and
 * a few others) through ApplicationConfigModel. Data from the drive comes in through GetDriveData,
 * OnToolModelChange and ParamUpdated, which fill the model. Model changes come back through
 * ConfigModel_PropertyChanged, which writes the matching parameter and then rebuilds the page's
 * combo lists, radio states and enable flags with the Setup methods. RegisterConfigModelEvents
 * must run for a model before the page responds to it; it runs PageSetup and attaches the handlers
 * that UnregisterConfigModelEvents removes. ConfigModel.InitInProgress is the shared flag that
 * holds back side-effect writes during a bulk load, and ApplyChangedParams adds extra writes and
 * checks before the base commit.
 */
using SyreLio.Core.Base.Utils;
using SyreLio.Core.WPF;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using SyreLio.Tuner.CurrentPageModel.Model;
using SyreLio.Tuner.Model;
using SyreLio.Core.Base.Strings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Resources;
using System.Text;
using ModelResources = SyreLio.Tuner.Model.Properties.Resources;

namespace SyreLio.Tuner.ViewModel
{
    public class ApplicationConfigPageVM : TunerBaseVM
    {
        #region Fields

        /// <summary>
        /// The item lists bound to the page's combo boxes. The constructor creates each one once,
        /// and the Setup methods refill it in place, so bindings keep the same collection instance.
        /// </summary>
        private ObservableCollection<ComboObject> _axisControlTypes;
        private ObservableCollection<ComboObject> _axisIdentityTypes;
        /// <summary>
        /// Holds a boxed identity enum whose type depends on the axis control type:
        /// AxisIdentityEnum for Gantry and StepperGantry, PlanarAxisIdentityEnum for DualLoop,
        /// VPFAxisIdentityEnum for VPFAmplifier. It is null when SetupAxisIdentityValues finds no
        /// identity for the type.
        /// </summary>
        private object _selectedAxisIdentity;
        private bool _axisIdSelectionEnabled;

        private ObservableCollection<ComboObject> _electroMechanicalTypes;
        private bool _gearRatioVisible;
        private bool _transmissionIsEnabled;

        /// <summary>
        /// The Enabled flags gate the three feedback radio buttons. The Checked flags are kept
        /// mutually exclusive by their setters, and a flag set to true writes
        /// ConfigModel.FeedbackConfig.
        /// </summary>
        private bool _singleFeedbackIsEnabled;
        private bool _dualFeedbackIsEnabled;
        private bool _noFeedbackIsEnabled;
        private bool _singleFeedbackIsChecked;
        private bool _dualFeedbackIsChecked;
        private bool _noFeedbackIsChecked;

        private bool _loopFeedbackIsEnabled;
        private ObservableCollection<ComboObject> _loopFeedbackTypes;
        /// <summary>
        /// Holds a boxed SingleFeedbackEnum or DualFeedbackEnum, depending on FeedbackConfig, or
        /// the int -1 that SetupLoopFeedbackValues stores for the no-feedback mode.
        /// </summary>
        private object _selectedLoopFeedback;

        private ObservableCollection<ComboObject> _opModeTypes;

        private bool _dS402UserUnitsIsEnabled;
        private bool _isvpf;
        /// <summary>
        /// The axis control type before the latest change. OnAxisControlConfigChanged compares
        /// against it to undo stepper-specific and VPF-specific parameter writes when the user
        /// leaves those types.
        /// </summary>
        private AxisControlEnum _lastAxisControl;

        /// <summary>
        /// This order is the order of the axis control combo. The fixed Insert indices 2, 3 and 4
        /// in SetupAxisControlValues are the positions StepperNoFeedback, StepperWithFeedback and
        /// Gantry hold here.
        /// </summary>
        private AxisControlEnum[] _possibleAxisControlValues = new[] {   AxisControlEnum.Current,
                                                                                AxisControlEnum.Velocity,
                                                                                AxisControlEnum.StepperNoFeedback,
                                                                                AxisControlEnum.StepperWithFeedback,
                                                                                AxisControlEnum.Gantry,
                                                                                AxisControlEnum.DualLoop,
                                                                                AxisControlEnum.StepperGantry,
                                                                                AxisControlEnum.VPFAmplifier,
                                                                                AxisControlEnum.Position
                                                                           };
        /// <summary>
        /// The entries that firmware checks may hide. They are taken from AxisControlTypes in the
        /// constructor so that SetupAxisControlValues can remove them and later put the same
        /// objects back.
        /// </summary>
        private ComboObject _stepperNoFeedbackObj;
        private ComboObject _stepperWithFeedbackObj;
        private ComboObject _gantryObj;

        #endregion

        /// <summary>
        /// Returns the same object as ConfigModel under a second name; ConfigModel_PropertyChanged
        /// reads InitInProgress through it.
        /// </summary>
        public ApplicationConfigModel Model
        {
            get { return ConfigModel; }
        }

        public ObservableCollection<ComboObject> AxisControlTypes
        {
            get { return _axisControlTypes; }
            set
            {
                if (_axisControlTypes != value)
                {
                    _axisControlTypes = value;
                    RaisePropertyChanged("AxisControlTypes");
                }
            }
        }

        public ObservableCollection<ComboObject> AxisIdentityTypes
        {
            get { return _axisIdentityTypes; }
            set
            {
                if (_axisIdentityTypes != value)
                {
                    _axisIdentityTypes = value;
                    RaisePropertyChanged("AxisIdentityTypes");
                }
            }
        }

        public object SelectedAxisIdentity
        {
            get { return _selectedAxisIdentity; }
            set
            {
                // The field is typed object, so this test compares references. A freshly boxed
                // enum therefore passes it even when it carries the same value, and the model is
                // written again.
                if (_selectedAxisIdentity != value)
                {
                    _selectedAxisIdentity = value;
                    // A null selection only clears the field and leaves the model as it is. The
                    // setter gets null when the current control type has no identity.
                    if (_selectedAxisIdentity != null)
                    {
                        // The raw selection goes to the identity property that matches the control
                        // type. Example: under DualLoop it lands in PlanarAxisIdentity; when the
                        // model reports that change, ConfigModel_PropertyChanged turns it into a
                        // ZI[11] write.
                        if (ConfigModel.AxisControlConfig == AxisControlEnum.Gantry || ConfigModel.AxisControlConfig == AxisControlEnum.StepperGantry)
                        {
                            ConfigModel.AxisIdentity = (AxisIdentityEnum)_selectedAxisIdentity;
                        }
                        else if (ConfigModel.AxisControlConfig == AxisControlEnum.DualLoop)
                        {
                            ConfigModel.PlanarAxisIdentity = (PlanarAxisIdentityEnum)_selectedAxisIdentity;
                        }
                        else
                        {
                            ConfigModel.VPFAxisIdentity = (VPFAxisIdentityEnum)_selectedAxisIdentity;
                        }
                    }
                    RaisePropertyChanged("SelectedAxisIdentity");
                }
            }
        }

        public bool AxisIdSelectionEnabled
        {
            get { return _axisIdSelectionEnabled; }
            set
            {
                if (_axisIdSelectionEnabled != value)
                {
                    _axisIdSelectionEnabled = value;
                    RaisePropertyChanged("AxisIdSelectionEnabled");
                }
            }
        }

        public ObservableCollection<ComboObject> ElectroMechanicalTypes
        {
            get { return _electroMechanicalTypes; }
            set
            {
                if (_electroMechanicalTypes != value)
                {
                    _electroMechanicalTypes = value;
                    RaisePropertyChanged("ElectroMechanicalTypes");
                }
            }
        }

        public bool GearRatioVisible
        {
            get { return _gearRatioVisible; }
            set
            {
                if (_gearRatioVisible != value)
                {
                    _gearRatioVisible = value;
                    RaisePropertyChanged("GearRatioVisible");
                }
            }
        }

        public bool TransmissionIsEnabled
        {
            get { return _transmissionIsEnabled; }
            set
            {
                if (_transmissionIsEnabled != value)
                {
                    _transmissionIsEnabled = value;
                    RaisePropertyChanged("TransmissionIsEnabled");
                }
            }
        }

        public bool SingleFeedbackIsEnabled
        {
            get { return _singleFeedbackIsEnabled; }
            set
            {
                if (_singleFeedbackIsEnabled != value)
                {
                    _singleFeedbackIsEnabled = value;
                    RaisePropertyChanged("SingleFeedbackIsEnabled");
                }
            }
        }

        public bool DualFeedbackIsEnabled
        {
            get { return _dualFeedbackIsEnabled; }
            set
            {
                if (_dualFeedbackIsEnabled != value)
                {
                    _dualFeedbackIsEnabled = value;
                    RaisePropertyChanged("DualFeedbackIsEnabled");
                }
            }
        }

        public bool NoFeedbackIsEnabled
        {
            get { return _noFeedbackIsEnabled; }
            set
            {
                if (_noFeedbackIsEnabled != value)
                {
                    _noFeedbackIsEnabled = value;
                    RaisePropertyChanged("NoFeedbackIsEnabled");
                }
            }
        }

        public bool SingleFeedbackIsChecked
        {
            get { return _singleFeedbackIsChecked; }
            set
            {
                if (_singleFeedbackIsChecked != value)
                {
                    _singleFeedbackIsChecked = value;
                    // Only a true value writes the model and clears the other two flags; setting
                    // false just clears this one. Example: setting this to true sets
                    // FeedbackConfig to Single. Dual and No are then set to false, their setters
                    // take the false path, and no further recursion follows.
                    if (_singleFeedbackIsChecked)
                    {
                        ConfigModel.FeedbackConfig = FeedbackEnum.Single;
                        DualFeedbackIsChecked = false;
                        NoFeedbackIsChecked = false;
                    }
                    RaisePropertyChanged("SingleFeedbackIsChecked");
                }
            }
        }

        public bool DualFeedbackIsChecked
        {
            get { return _dualFeedbackIsChecked; }
            set
            {
                if (_dualFeedbackIsChecked != value)
                {
                    _dualFeedbackIsChecked = value;
                    // This follows the same exclusive pattern as the single flag, writing
                    // FeedbackConfig = Dual and clearing the other two.
                    if (_dualFeedbackIsChecked)
                    {
                        ConfigModel.FeedbackConfig = FeedbackEnum.Dual;
                        SingleFeedbackIsChecked = false;
                        NoFeedbackIsChecked = false;
                    }
                    RaisePropertyChanged("DualFeedbackIsChecked");
                }
            }
        }

        public bool NoFeedbackIsChecked
        {
            get { return _noFeedbackIsChecked; }
            set
            {
                if (_noFeedbackIsChecked != value)
                {
                    _noFeedbackIsChecked = value;
                    // This follows the same exclusive pattern, writing FeedbackConfig = NoFeedback
                    // and clearing the single and dual flags.
                    if (_noFeedbackIsChecked)
                    {
                        ConfigModel.FeedbackConfig = FeedbackEnum.NoFeedback;
                        DualFeedbackIsChecked = false;
                        SingleFeedbackIsChecked = false;
                    }
                    RaisePropertyChanged("NoFeedbackIsChecked");
                }
            }
        }

        public bool LoopFeedbackIsEnabled
        {
            get { return _loopFeedbackIsEnabled; }
            set
            {
                if (_loopFeedbackIsEnabled != value)
                {
                    _loopFeedbackIsEnabled = value;
                    RaisePropertyChanged("LoopFeedbackIsEnabled");
                }
            }
        }

        public ObservableCollection<ComboObject> LoopFeedbackTypes
        {
            get { return _loopFeedbackTypes; }
            set
            {
                if (_loopFeedbackTypes != value)
                {
                    _loopFeedbackTypes = value;
                    RaisePropertyChanged("LoopFeedbackTypes");
                }
            }
        }

        public object SelectedLoopFeedback
        {
            get { return _selectedLoopFeedback; }
            set
            {
                // A null assignment is dropped, so the previous selection stays in place.
                if (value != null && _selectedLoopFeedback != value)
                {
                    // The value reaches the model only in Single or Dual mode. In NoFeedback mode
                    // SetupLoopFeedbackValues stores the int -1 here, and that value is never
                    // cast.
                    if (ConfigModel.FeedbackConfig == FeedbackEnum.Single)
                        ConfigModel.SingleFeedbackConfig = (SingleFeedbackEnum)value;
                    else if (ConfigModel.FeedbackConfig == FeedbackEnum.Dual)
                        ConfigModel.DualFeedbackConfig = (DualFeedbackEnum)value;
                    _selectedLoopFeedback = value;
                    RaisePropertyChanged("SelectedLoopFeedback");
                }
            }
        }

        public ObservableCollection<ComboObject> OpModeTypes
        {
            get { return _opModeTypes; }
            set
            {
                if (_opModeTypes != value)
                {
                    _opModeTypes = value;
                    RaisePropertyChanged("OpModeTypes");
                }
            }
        }

        public bool DS402UserUnitsIsEnabled
        {
            get { return _dS402UserUnitsIsEnabled; }
            set
            {
                if (_dS402UserUnitsIsEnabled != value)
                {
                    _dS402UserUnitsIsEnabled = value;
                    RaisePropertyChanged("DS402UserUnitsIsEnabled");
                }
            }
        }

        public bool IsVPF
        {
            get { return _isvpf; }
            set
            {
                if (_isvpf != value)
                {
                    _isvpf = value;
                    RaisePropertyChanged("IsVPF");
                }
            }
        }

        public bool IsExpertTuning
        {
            // True only when the active tool model's ID equals this exact string; the comparison
            // is ordinal and case-sensitive.
            get { return ToolModel.ID == "ExpertTuningToolModel"; }
        }

        public ApplicationConfigPageVM()
        {
            // Every list is created before SetupComboBox fills AxisControlTypes, and the three
            // cached entries are looked up afterwards. First throws if SetupComboBox did not add
            // one of them.
            AxisControlTypes = new ObservableCollection<ComboObject>();

            AxisIdentityTypes = new ObservableCollection<ComboObject>();
            ElectroMechanicalTypes = new ObservableCollection<ComboObject>();

            LoopFeedbackTypes = new ObservableCollection<ComboObject>();

            OpModeTypes = new ObservableCollection<ComboObject>();

            TunerPageID = TunerPageModelID.ApplicationSettings;
            PropertyNames = new List<string> { "GearRatioNumerator", "GearRatioDenominator", "Transmission", "ApplyDS402UserUnits" };

            ComboListGenerator.SetupComboBox(AxisControlTypes, ModelResources.ResourceManager, _possibleAxisControlValues);

            _stepperNoFeedbackObj = AxisControlTypes.First(x => (AxisControlEnum)x.EnumValue == AxisControlEnum.StepperNoFeedback);
            _stepperWithFeedbackObj = AxisControlTypes.First(x => (AxisControlEnum)x.EnumValue == AxisControlEnum.StepperWithFeedback);
            _gantryObj = AxisControlTypes.First(x => (AxisControlEnum)x.EnumValue == AxisControlEnum.Gantry);
        }

        public override void UnregisterConfigModelEvents(ApplicationConfigModel configModel)
        {
            // Removes the two handlers RegisterConfigModelEvents adds, so a model swapped out no
            // longer drives this page.
            base.UnregisterConfigModelEvents(configModel);

            configModel.PropertyChanged -= ConfigModel_PropertyChanged;
            configModel.ParameterChanged -= ConfigModel_ParameterChanged;
        }

        public override void RegisterConfigModelEvents(ApplicationConfigModel configModel)
        {
            base.RegisterConfigModelEvents(configModel);

            // PageSetup runs before this page's handlers are attached. Model values it adjusts
            // through the radio setters are therefore not turned into parameter writes by
            // ConfigModel_PropertyChanged at this point.
            PageSetup();
            RaisePropertyChanged("ConfigModel");

            configModel.PropertyChanged += ConfigModel_PropertyChanged;
            configModel.ParameterChanged += ConfigModel_ParameterChanged;
        }

        private void ConfigModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Maps each model property to the drive parameter it mirrors and to the page refresh
            // it needs. Property names not listed here are ignored.
            switch (e.PropertyName)
            {
                case "AxisControlConfig":
                    OnAxisControlConfigChanged();
                    break;
                case "AxisIdentity":
                    OnAxisIdentityChanged();
                    break;
                case "PlanarAxisIdentity":
                    OnPlanarAxisIdentityChanged();
                    break;
                case "VPFAxisIdentity":
                    OnVPFAxisIdentityChanged();
                    break;
                case "ElectroMechanicalConfig":
                    // The enum's integer value is written as the parameter value. Gear ratio
                    // visibility is then recomputed from the new value.
                    SafelyUpdateParamByFullName("ZI[13]", (int)ConfigModel.ElectroMechanicalConfig);
                    SetupGearRatioEnabled();
                    break;
                case "PossibleElectroMechanicalValues":
                    SetupElectroMechanicalValues();
                    break;
                case "FeedbackConfig":
                    // After a feedback mode change, the loop feedback list is rebuilt for the new
                    // mode, which may also snap the feedback value to an allowed one.
                    SafelyUpdateParamByFullName("ZI[14]", (int)ConfigModel.FeedbackConfig);
                    SetupLoopFeedbackValues();
                    break;
                case "SingleFeedbackConfig":
                    // SensorLessStepper and No_Feedback are never written to ZI[15], but the combo
                    // selection is still resynced below.
                    if (ConfigModel.SingleFeedbackConfig != SingleFeedbackEnum.SensorLessStepper && ConfigModel.SingleFeedbackConfig != SingleFeedbackEnum.No_Feedback)
                    {
                        SafelyUpdateParamByFullName("ZI[15]", (int)ConfigModel.SingleFeedbackConfig);
                    }
                    SetupLoopFeedbackSelection();
                    break;
                case "PossibleSingleFeedbackValues":
                    if (ConfigModel.FeedbackConfig == FeedbackEnum.Single)
                        SetupLoopFeedbackValues();
                    break;
                case "DualFeedbackConfig":
                    // Dual values share ZI[15] with single values, so they are written only while
                    // the mode is Dual.
                    if (ConfigModel.FeedbackConfig == FeedbackEnum.Dual)
                    {
                        SafelyUpdateParamByFullName("ZI[15]", (int)ConfigModel.DualFeedbackConfig);
                    }
                    SetupLoopFeedbackSelection();
                    break;
                case "PossibleDualFeedbackValues":
                    if (ConfigModel.FeedbackConfig == FeedbackEnum.Dual)
                        SetupLoopFeedbackValues();
                    break;
                case "OperationModeConfig":
                    // During a bulk load the value came from the drive, so it is not written back.
                    if (!Model.InitInProgress)
                    {
                        SafelyUpdateParamByFullName("ZI[16]", (int)ConfigModel.OperationModeConfig);
                    }
                    break;
                case "PossibleOperationModes":
                    SetupOperationModeValues();
                    break;
            }
        }

        private void ConfigModel_ParameterChanged(string paramName, object value)
        {
            // Passes along parameter writes that the model requests by name.
            SafelyUpdateParamByFullName(paramName, value);
        }

        /// <summary>
        /// This only reloads the page from parameters when the data comes from the drive: a newly
        /// selected target, a (re)connection or a revert. UI-sourced updates are skipped.
        /// CheckIsVPF and SetupAxisControlValues run before the model reload so firmware limits are
        /// applied first.
        /// </summary>
        public override void GetDriveData(UpdateSource source)
        {
            if (source == UpdateSource.SelectedTargetChanged || source == UpdateSource.TargetConnection || source == UpdateSource.RevertCalled)
            {
                CheckIsVPF();
                SetupAxisControlValues();
                SetupUseDS402Enabled();
                InitApplicationConfigModel(source);
                // Clears any message left by a failed DS402 units cancel in ApplyChangedParams.
                ConfigModel.CancelDS402UnitsErrorMessage = string.Empty;
            }
        }

        protected override void ParamUpdated(ParameterChangedEventArgs args)
        {
            // This groups as (ParamChangingByTool && IsCurrentPage) || !Visible. Changes the tool
            // makes while this page is current are ignored, and so is every update while the tool
            // is hidden.
            if (ToolModel.ParamChangingByTool && IsCurrentPage || !ToolModel.Visible)
                return;

            switch (args.FullName)
            {
                case "ZI[1]":
                    ConfigModel.GearRatioNumerator = (int)args.NewValue;
                    break;
                case "ZI[2]":
                    ConfigModel.GearRatioDenominator = (int)args.NewValue;
                    break;
                case "ZI[10]":
                    ConfigModel.AxisControlConfig = (AxisControlEnum)args.NewValue;
                    break;
                case "ZI[11]":
                    // The single ZI[11] integer is stored as all three identity enums. Only the
                    // one that matches the current control type is shown and written back.
                    ConfigModel.AxisIdentity = (AxisIdentityEnum)args.NewValue;
                    ConfigModel.PlanarAxisIdentity = (PlanarAxisIdentityEnum)args.NewValue;
                    ConfigModel.VPFAxisIdentity = (VPFAxisIdentityEnum)args.NewValue;
                    break;
                case "ZI[13]":
                    ConfigModel.ElectroMechanicalConfig = (ElectroMechanicalEnum)args.NewValue;
                    break;
                case "ZI[14]":
                    ConfigModel.FeedbackConfig = (FeedbackEnum)args.NewValue;
                    break;
                case "ZI[15]":
                    // ZI[15] is only taken when the page is in single feedback and the value is
                    // allowed (any value while no list is known). Otherwise a dual feedback code
                    // could be read as a single feedback enum.
                    if (ConfigModel.FeedbackConfig == FeedbackEnum.Single && (ConfigModel.PossibleSingleFeedbackValues == null || ConfigModel.PossibleSingleFeedbackValues.Contains((SingleFeedbackEnum)args.NewValue)))
                        ConfigModel.SingleFeedbackConfig = (SingleFeedbackEnum)args.NewValue;
                    break;
                case "ZI[16]":
                    ConfigModel.OperationModeConfig = (OperationModeEnum)args.NewValue;
                    break;
                case "ZI[18]":
                    // A ZI[18] change reloads these four flags from the tool's best values rather
                    // than from the event value.
                    ConfigModel.UsingBrake = ToolModel.GetBestParamValueAsInteger("TT[1]") == 1;
                    ConfigModel.UnbalancedAxis = ToolModel.GetBestParamValueAsInteger("TT[2]") == 1;
                    ConfigModel.ApplyDS402UserUnits = ToolModel.GetBestParamValueAsInteger("TT[4]") == 1;
                    ConfigModel.CFM = ToolModel.GetBestParamValueAsInteger("TT[6]") == 1;
                    break;
                case "ZF[8]":
                    ConfigModel.ScrewPitch = (float)args.NewValue;
                    break;
            }
        }

        protected override void OnToolModelChange(ParametersToolModelWithPages oldModel)
        {
            // The reload runs only while the tool is visible. UnblockParamsChange sits in finally,
            // so the block is lifted even if the reload throws. The model gets the new tool
            // reference only after the base handling.
            if (ToolModel.Visible)
            {
                BlockParamsChange();
                try
                {
                    InitApplicationConfigModel();
                }
                finally
                {
                    UnblockParamsChange();
                }
            }

            base.OnToolModelChange(oldModel);
            ConfigModel.ToolModel = TunerToolModel;
        }

        public void InitApplicationConfigModel(UpdateSource source = UpdateSource.Unknown)
        {
            // InitInProgress is true for every source except TargetConnection. While it is set,
            // OnAxisControlConfigChanged, OnAxisIdentityChanged and the OperationModeConfig case
            // skip their extra parameter writes; on a connection those writes can run. The flag is
            // cleared again at the end.
            ConfigModel.InitInProgress = source != UpdateSource.TargetConnection;
            ConfigModel.AxisControlConfig = (AxisControlEnum)ToolModel.GetBestParamValueAsInteger("ZI[10]");
            // Recorded right after loading, so the user's next control type change is compared
            // with the drive's value.
            _lastAxisControl = ConfigModel.AxisControlConfig;
            // ZI[11] is read three times into three enum types, matching ParamUpdated; the page
            // shows whichever one fits the control type.
            ConfigModel.AxisIdentity = (AxisIdentityEnum)ToolModel.GetBestParamValueAsInteger("ZI[11]");
            ConfigModel.PlanarAxisIdentity = (PlanarAxisIdentityEnum)ToolModel.GetBestParamValueAsInteger("ZI[11]");
            ConfigModel.VPFAxisIdentity = (VPFAxisIdentityEnum)ToolModel.GetBestParamValueAsInteger("ZI[11]");
            ConfigModel.ElectroMechanicalConfig = (ElectroMechanicalEnum)ToolModel.GetBestParamValueAsInteger("ZI[13]");
            ConfigModel.FeedbackConfig = (FeedbackEnum)ToolModel.GetBestParamValueAsInteger("ZI[14]");
            // ZI[15] feeds both the single and the dual feedback values; the FeedbackConfig mode
            // decides which one the page uses.
            ConfigModel.SingleFeedbackConfig = (SingleFeedbackEnum)ToolModel.GetBestParamValueAsInteger("ZI[15]");
            ConfigModel.DualFeedbackConfig = (DualFeedbackEnum)ToolModel.GetBestParamValueAsInteger("ZI[15]");
            ConfigModel.OperationModeConfig = (OperationModeEnum)ToolModel.GetBestParamValueAsInteger("ZI[16]");
            ConfigModel.UsingBrake = ToolModel.GetBestParamValueAsInteger("TT[1]") == 1;
            ConfigModel.UnbalancedAxis = ToolModel.GetBestParamValueAsInteger("TT[2]") == 1;
            ConfigModel.ApplyDS402UserUnits = ToolModel.GetBestParamValueAsInteger("TT[4]") == 1;
            ConfigModel.CFM = ToolModel.GetBestParamValueAsInteger("TT[6]") == 1;
            // The unbalanced axis option is disabled when MotorTypeHelper identifies the CA[28]
            // value as a DC motor.
            ConfigModel.UnbalancedAxisEnabled = !MotorTypeHelper.IsDCMotor(ToolModel.GetBestParamValueAsInteger("CA[28]"));
            ConfigModel.GearRatioNumerator = ToolModel.GetBestParamValueAsInteger("ZI[1]");
            ConfigModel.GearRatioDenominator = ToolModel.GetBestParamValueAsInteger("ZI[2]");
            ConfigModel.ScrewPitch = ToolModel.GetBestParamValueAsFloat("ZF[8]");
            ConfigModel.InitInProgress = false;
        }

        private void OnPlanarAxisIdentityChanged()
        {
            // Writes the identity, refreshes the feedback radios, and for SensorLessStepper also
            // writes CA[17]. Unlike OnAxisIdentityChanged, this write is not skipped during a bulk
            // load.
            SafelyUpdateParamByFullName("ZI[11]", (int)ConfigModel.PlanarAxisIdentity);
            SetupFeedbackConfigEnabled();
            if (ConfigModel.PlanarAxisIdentity == PlanarAxisIdentityEnum.SensorLessStepper)
            {
                SafelyUpdateParamByFullName("CA[17]", 7);
            }
            SetupAxisIdentitySelection();
        }

        private void OnVPFAxisIdentityChanged()
        {
            // The VPF identity only changes ZI[11] and the feedback radios, since
            // SetupFeedbackConfigEnabled picks Single or None from it.
            SafelyUpdateParamByFullName("ZI[11]", (int)ConfigModel.VPFAxisIdentity);
            SetupFeedbackConfigEnabled();
            SetupAxisIdentitySelection();
        }

        private void OnAxisIdentityChanged()
        {
            SafelyUpdateParamByFullName("ZI[11]", (int)ConfigModel.AxisIdentity);
            SetupFeedbackConfigEnabled();
            // CA[17] and CA[19] are written only for a change outside a bulk load to
            // SensorLessStepper while the control type is StepperGantry.
            if (!ConfigModel.InitInProgress && ConfigModel.AxisIdentity == AxisIdentityEnum.SensorLessStepper && ConfigModel.AxisControlConfig == AxisControlEnum.StepperGantry)
            {
                SafelyUpdateParamByFullName("CA[17]", 7);
                SafelyUpdateParamByFullName("CA[19]", 1);
            }
            SetupAxisIdentitySelection();
        }

        private void OnAxisControlConfigChanged()
        {
            // ZI[10] is always written. Outside a bulk load, entering a stepper type writes XA[5],
            // FF[4] and CA[19]. Leaving a stepper type drops a still-pending XA[5] change, or
            // writes 0 if none is pending. XA[3] follows the same pattern for VPFAmplifier.
            SafelyUpdateParamByFullName("ZI[10]", (int)ConfigModel.AxisControlConfig);
            if (!ConfigModel.InitInProgress)
            {
                if (ConfigModel.AxisControlConfig == AxisControlEnum.StepperNoFeedback || ConfigModel.AxisControlConfig == AxisControlEnum.StepperWithFeedback)
                {
                    SafelyUpdateParamByFullName("XA[5]", 1);
                    // FF[4] is written when no drive is connected or the firmware is at least
                    // PhaseAdvancedFirmwareVersion; an older connected drive keeps its value.
                    if (!ToolModel.SelectedDrive.Connected || ToolModel.SelectedDrive.FirmwareMainVersion >= NotationConventions.PhaseAdvancedFirmwareVersion)
                    {
                        SafelyUpdateParamByFullName("FF[4]", 0);
                    }
                    SafelyUpdateParamByFullName("CA[19]", 50);
                }
                else if (_lastAxisControl == AxisControlEnum.StepperNoFeedback || _lastAxisControl == AxisControlEnum.StepperWithFeedback)
                {
                    // Example: Current, then StepperNoFeedback, then Velocity. The first change
                    // leaves XA[5] = 1 pending. The second finds it pending and removes that
                    // change instead of writing 0.
                    if (ToolModel.ChangedParams.Contains("XA[5]"))
                    {
                        ToolModel.ChangedParams.RemoveByFullName("XA[5]", false);
                    }
                    else
                        SafelyUpdateParamByFullName("XA[5]", 0);
                }

                if (ConfigModel.AxisControlConfig == AxisControlEnum.VPFAmplifier)
                {
                    SafelyUpdateParamByFullName("XA[3]", 2000);
                }
                else if (_lastAxisControl == AxisControlEnum.VPFAmplifier)
                {
                    if (ToolModel.ChangedParams.Contains("XA[3]"))
                    {
                        ToolModel.ChangedParams.RemoveByFullName("XA[3]", false);
                    }
                    else
                        SafelyUpdateParamByFullName("XA[3]", 600);
                }
            }
            // Updated before the dependent refreshes, so the next change compares with this type.
            // The identity list is rebuilt for the new type before the feedback radios read
            // identities.
            _lastAxisControl = ConfigModel.AxisControlConfig;
            CheckIsVPF();
            SetupAxisIdentityValues();
            SetupFeedbackConfigEnabled();
        }

        private void PageSetup()
        {
            // Rebuilds every list and flag from the current model. SetupFeedbackConfigEnabled runs
            // after SetupLoopFeedbackValues, so a radio choice forced by the control type
            // overrides the one derived from FeedbackConfig.
            SetupAxisControlValues();
            SetupAxisIdentityValues();
            SetupUseDS402Enabled();
            SetupLoopFeedbackValues();
            SetupFeedbackConfigEnabled();
            SetupGearRatioEnabled();
            SetupElectroMechanicalValues();
            SetupOperationModeValues();
        }

        private void SetupAxisControlValues()
        {
            // All three optional entries are shown by default. Only a connected
            // SingleAxisTargetModel whose firmware is below a threshold hides one; a missing tool
            // model or another target type leaves all three shown.
            bool showStepperNoFeedback = true;
            bool showStepperWithFeedback = true;
            bool showGantry = true;

            SingleAxisTargetModel singleAxisModel;
            if (ToolModel != null)
            {
                if ((singleAxisModel = ToolModel.SelectedTarget as SingleAxisTargetModel) != null)
                {
                    if (singleAxisModel.Connected)
                    {
                        if (singleAxisModel.FirmwareMainVersion < NotationConventions.StepperFirmwareVersion)
                        {
                            showStepperNoFeedback = false;
                        }

                        if (singleAxisModel.FirmwareMainVersion < NotationConventions.VoltageCommandInitCurrentExpFirmwareVersion)
                        {
                            showStepperWithFeedback = false;
                        }

                        if (singleAxisModel.FirmwareMainVersion < NotationConventions.PhaseAdvancedFirmwareVersion)
                        {
                            showGantry = false;
                        }
                    }
                }
            }

            // The entries are reinserted at their indices in the full list: Current 0, Velocity 1,
            // StepperNoFeedback 2, StepperWithFeedback 3, Gantry 4. Example: when
            // StepperNoFeedback is shown again with the others present, it returns at index 2.
            var contains = AxisControlTypes.Contains(_stepperNoFeedbackObj);
            if (showStepperNoFeedback && !contains)
            {
                AxisControlTypes.Insert(2, _stepperNoFeedbackObj);
            }
            else if (!showStepperNoFeedback)
            {
                if (contains)
                {
                    AxisControlTypes.Remove(_stepperNoFeedbackObj);
                }
            }

            var contains1 = AxisControlTypes.Contains(_stepperWithFeedbackObj);
            if (showStepperWithFeedback && !contains1)
            {
                AxisControlTypes.Insert(3, _stepperWithFeedbackObj);
            }
            else if (!showStepperWithFeedback)
            {
                if (contains1)
                {
                    AxisControlTypes.Remove(_stepperWithFeedbackObj);
                }
            }

            var contains2 = AxisControlTypes.Contains(_gantryObj);
            if (showGantry && !contains2)
            {
                AxisControlTypes.Insert(4, _gantryObj);
            }
            else if (!showGantry)
            {
                if (contains2)
                {
                    AxisControlTypes.Remove(_gantryObj);
                }
            }
        }

        private void SetupAxisIdentityValues()
        {
            // The list is cleared and then refilled with the enum type for the control type.
            // Setting SelectedAxisIdentity afterwards selects the model's value and passes it back
            // through the setter.
            AxisIdentityTypes.Clear();
            if (ConfigModel.AxisControlConfig == AxisControlEnum.Gantry || ConfigModel.AxisControlConfig == AxisControlEnum.StepperGantry)
            {
                AxisIdSelectionEnabled = true;
                ComboListGenerator.SetupComboBox(AxisIdentityTypes, typeof(AxisIdentityEnum), ModelResources.ResourceManager);
                SelectedAxisIdentity = ConfigModel.AxisIdentity;
            }
            else if (ConfigModel.AxisControlConfig == AxisControlEnum.DualLoop)
            {
                AxisIdSelectionEnabled = true;
                ComboListGenerator.SetupComboBox(AxisIdentityTypes, typeof(PlanarAxisIdentityEnum), ModelResources.ResourceManager);
                SelectedAxisIdentity = ConfigModel.PlanarAxisIdentity;
            }
            else if (ConfigModel.AxisControlConfig == AxisControlEnum.VPFAmplifier)
            {
                AxisIdSelectionEnabled = true;
                ComboListGenerator.SetupComboBox(AxisIdentityTypes, typeof(VPFAxisIdentityEnum), ModelResources.ResourceManager);
                SelectedAxisIdentity = ConfigModel.VPFAxisIdentity;
            }
            else
            {
                // Other control types have no identity, and the null selection leaves all three
                // model identity values untouched.
                AxisIdSelectionEnabled = false;
                SelectedAxisIdentity = null;
            }
        }

        private void SetupAxisIdentitySelection()
        {
            // This only moves the selection; the list is not rebuilt. It relies on
            // SetupAxisIdentityValues having built the list for the same control type. Types
            // without an identity change nothing.
            if (ConfigModel.AxisControlConfig == AxisControlEnum.Gantry || ConfigModel.AxisControlConfig == AxisControlEnum.StepperGantry)
            {
                SelectedAxisIdentity = ConfigModel.AxisIdentity;
            }
            else if (ConfigModel.AxisControlConfig == AxisControlEnum.DualLoop)
            {
                SelectedAxisIdentity = ConfigModel.PlanarAxisIdentity;
            }
            else if (ConfigModel.AxisControlConfig == AxisControlEnum.VPFAmplifier)
            {
                SelectedAxisIdentity = ConfigModel.VPFAxisIdentity;
            }
        }

        private void SetupUseDS402Enabled()
        {
            if (ToolModel != null && ToolModel.SelectedDrive != null)
            {
                // The option is enabled when the drive is disconnected or its firmware is at least
                // DS402UnitsVrsion. With no tool model or drive, the previous flag is kept.
                DS402UserUnitsIsEnabled = !ToolModel.SelectedDrive.Connected || ToolModel.SelectedDrive.FirmwareMainVersion >= NotationConventions.DS402UnitsVrsion;
            }

            // While the option is disabled, ApplyDS402UserUnits is forced off, so a stale true
            // cannot remain.
            if (!DS402UserUnitsIsEnabled)
                ConfigModel.ApplyDS402UserUnits = false;
        }

        private void CheckIsVPF()
        {
            IsVPF = ConfigModel.AxisControlConfig == AxisControlEnum.VPFAmplifier;
        }

        private void SetupLoopFeedbackValues()
        {
            var resourceManager = ModelResources.ResourceManager;
            LoopFeedbackIsEnabled = true;
            // Checks the radio for the mode, then fills the list from the allowed values, or from
            // the whole enum when the allowed array is null. A list with one entry or none
            // disables the combo. A non-empty list that lacks the current value snaps it to the
            // first entry. Example: allowed [A] with current B disables the combo and sets the
            // value to A. An empty array disables the combo and keeps the value.
            switch (ConfigModel.FeedbackConfig)
            {
                case FeedbackEnum.Single:
                    SingleFeedbackIsChecked = true;
                    if (ConfigModel.PossibleSingleFeedbackValues != null)
                    {
                        ComboListGenerator.SetupComboBox(LoopFeedbackTypes, resourceManager, ConfigModel.PossibleSingleFeedbackValues);
                        if (ConfigModel.PossibleSingleFeedbackValues.Length <= 1)
                        {
                            LoopFeedbackIsEnabled = false;
                        }
                        if (ConfigModel.PossibleSingleFeedbackValues.Length > 0 && !(ConfigModel.PossibleSingleFeedbackValues.Contains(ConfigModel.SingleFeedbackConfig)))
                        {
                            ConfigModel.SingleFeedbackConfig = ConfigModel.PossibleSingleFeedbackValues[0];
                        }
                    }
                    else
                    {
                        ComboListGenerator.SetupComboBox(LoopFeedbackTypes, typeof(SingleFeedbackEnum), resourceManager);
                    }
                    SelectedLoopFeedback = ConfigModel.SingleFeedbackConfig;
                    break;
                case FeedbackEnum.Dual:
                    DualFeedbackIsChecked = true;
                    if (ConfigModel.PossibleDualFeedbackValues != null)
                    {
                        ComboListGenerator.SetupComboBox(LoopFeedbackTypes, resourceManager, ConfigModel.PossibleDualFeedbackValues);
                        if (ConfigModel.PossibleDualFeedbackValues.Length <= 1)
                        {
                            LoopFeedbackIsEnabled = false;
                        }
                        if (ConfigModel.PossibleDualFeedbackValues.Length > 0 && !(ConfigModel.PossibleDualFeedbackValues.Contains(ConfigModel.DualFeedbackConfig)))
                        {
                            ConfigModel.DualFeedbackConfig = ConfigModel.PossibleDualFeedbackValues[0];
                        }
                    }
                    else
                    {
                        ComboListGenerator.SetupComboBox(LoopFeedbackTypes, typeof(DualFeedbackEnum), resourceManager);
                    }
                    SelectedLoopFeedback = ConfigModel.DualFeedbackConfig;
                    break;
                case FeedbackEnum.NoFeedback:
                    LoopFeedbackIsEnabled = false;
                    NoFeedbackIsChecked = true;
                    LoopFeedbackTypes.Clear();
                    // -1 is a non-null placeholder so the setter accepts it. In NoFeedback mode
                    // the setter stores it without casting.
                    SelectedLoopFeedback = -1;
                    break;
                default:
                    break;
            }
        }

        private void SetupLoopFeedbackSelection()
        {
            // A lighter refresh than SetupLoopFeedbackValues: it only moves the selection, unless
            // the value falls outside the allowed list. In that case a full rebuild snaps it to
            // the first allowed entry. NoFeedback and other modes change nothing.
            switch (ConfigModel.FeedbackConfig)
            {
                case FeedbackEnum.Single:
                    if (ConfigModel.PossibleSingleFeedbackValues != null && !ConfigModel.PossibleSingleFeedbackValues.Contains(ConfigModel.SingleFeedbackConfig))
                    {
                        SetupLoopFeedbackValues();
                    }
                    else
                    {
                        SelectedLoopFeedback = ConfigModel.SingleFeedbackConfig;
                    }
                    break;
                case FeedbackEnum.Dual:
                    if (ConfigModel.PossibleDualFeedbackValues != null && !ConfigModel.PossibleDualFeedbackValues.Contains(ConfigModel.DualFeedbackConfig))
                    {
                        SetupLoopFeedbackValues();
                    }
                    else
                    {
                        SelectedLoopFeedback = ConfigModel.DualFeedbackConfig;
                    }
                    break;
                default:
                    break;
            }
        }

        private void SetupFeedbackConfigEnabled()
        {
            // Sets which feedback radios the user may change. For control types with a fixed
            // feedback it also checks one, and the Checked setters then write FeedbackConfig.
            // StepperNoFeedback disables all three without checking any. Gantry and Velocity keep
            // the current choice but disallow no feedback, and unlisted types enable all three.
            switch (ConfigModel.AxisControlConfig)
            {
                case AxisControlEnum.StepperNoFeedback:
                    NoFeedbackIsEnabled = false;
                    SingleFeedbackIsEnabled = false;
                    DualFeedbackIsEnabled = false;
                    break;
                case AxisControlEnum.DualLoop:
                    NoFeedbackIsEnabled = false;
                    SingleFeedbackIsEnabled = false;
                    DualFeedbackIsEnabled = false;
                    if (ConfigModel.PlanarAxisIdentity == PlanarAxisIdentityEnum.SensorLessStepper)
                        NoFeedbackIsChecked = true;
                    else SingleFeedbackIsChecked = true;
                    break;
                case AxisControlEnum.StepperWithFeedback:
                    NoFeedbackIsEnabled = false;
                    SingleFeedbackIsEnabled = false;
                    DualFeedbackIsEnabled = false;
                    SingleFeedbackIsChecked = true;
                    break;
                case AxisControlEnum.Gantry:
                case AxisControlEnum.Velocity:
                    SingleFeedbackIsEnabled = true;
                    DualFeedbackIsEnabled = true;
                    NoFeedbackIsEnabled = false;
                    break;
                case AxisControlEnum.StepperGantry:
                    // StepperGantry with a SensorLessStepper identity locks no feedback; any other
                    // identity checks single but leaves all three selectable.
                    if (ConfigModel.AxisIdentity == AxisIdentityEnum.SensorLessStepper)
                    {
                        NoFeedbackIsChecked = true;
                        NoFeedbackIsEnabled = false;
                        SingleFeedbackIsEnabled = false;
                        DualFeedbackIsEnabled = false;
                    }
                    else
                    {
                        SingleFeedbackIsChecked = true;
                        NoFeedbackIsEnabled = true;
                        SingleFeedbackIsEnabled = true;
                        DualFeedbackIsEnabled = true;
                    }
                    break;
                case AxisControlEnum.VPFAmplifier:
                    // VPFAmplifier always locks the radios: the Linear identity gets single
                    // feedback and every other identity gets none.
                    if (ConfigModel.VPFAxisIdentity == VPFAxisIdentityEnum.Linear)
                        SingleFeedbackIsChecked = true;
                    else
                        NoFeedbackIsChecked = true;
                    NoFeedbackIsEnabled = false;
                    SingleFeedbackIsEnabled = false;
                    DualFeedbackIsEnabled = false;
                    break;
                default:
                    SingleFeedbackIsEnabled = true;
                    DualFeedbackIsEnabled = true;
                    NoFeedbackIsEnabled = true;
                    break;
            }
        }

        private void SetupGearRatioEnabled()
        {
            var enableTransmission = ConfigModel.ElectroMechanicalConfig;

            // The gear ratio fields are hidden for exactly these two values and shown for every
            // other one.
            GearRatioVisible = enableTransmission != ElectroMechanicalEnum.TransmissionLocked && enableTransmission != ElectroMechanicalEnum.NoNoElectroMechanical;
        }

        private void SetupElectroMechanicalValues()
        {
            var electroMechanicalEnum = ConfigModel.ElectroMechanicalConfig;
            // A null allowed array lists the whole enum. Otherwise the list holds only the allowed
            // values, and a non-empty list that lacks the current value switches the model to its
            // first entry.
            if (ConfigModel.PossibleElectroMechanicalValues == null)
            {
                ComboListGenerator.SetupComboBox<ElectroMechanicalEnum>(ElectroMechanicalTypes, typeof(ElectroMechanicalEnum), ModelResources.ResourceManager);
            }
            else
            {
                ComboListGenerator.SetupComboBox<ElectroMechanicalEnum>(ElectroMechanicalTypes, ModelResources.ResourceManager, ConfigModel.PossibleElectroMechanicalValues);
                if (ConfigModel.PossibleElectroMechanicalValues.Length > 0 && !(ConfigModel.PossibleElectroMechanicalValues.Contains(ConfigModel.ElectroMechanicalConfig)))
                {
                    ConfigModel.ElectroMechanicalConfig = ConfigModel.PossibleElectroMechanicalValues[0];
                }
            }
        }

        private void SetupOperationModeValues()
        {
            var res = ModelResources.ResourceManager;
            // A null allowed array lists the whole enum. Otherwise the list holds only the allowed
            // values, and the model switches to the first allowed mode when the current one is not
            // in the list.
            if (ConfigModel.PossibleOperationModes == null)
            {
                ComboListGenerator.SetupComboBox<OperationModeEnum>(OpModeTypes, typeof(OperationModeEnum), res);
            }
            else
            {
                ComboListGenerator.SetupComboBox<OperationModeEnum>(OpModeTypes, res, ConfigModel.PossibleOperationModes);
                // When the current mode stays allowed, the model's OperationModeConfig change is
                // raised in place of a value change.
                if (!(ConfigModel.PossibleOperationModes.Contains(ConfigModel.OperationModeConfig)))
                {
                    ConfigModel.OperationModeConfig = ConfigModel.PossibleOperationModes[0];
                }
                else
                {
                    // update the binding
                    _configModel.OnPropertyChanged("OperationModeConfig");
                }
            }
        }

        public override bool ApplyChangedParams()
        {
            bool success = true;
            StringBuilder conflicts = new StringBuilder();
            // When TT[4] is pending with value 0, every parameter of the DriveUserUnits page is
            // reset: FC parameters to 1, and OF[14] with bits 6 and 7 cleared. Example: OF[14] =
            // 197 (128 + 64 + 5) is sent as 5. Each failed parameter's message is collected.
            if (ToolModel.ChangedParams.Contains("TT[4]") && ToolModel.GetBestParamValueAsInteger("TT[4]") == 0)
            {
                foreach (string paramName in TunerToolModel.PagesParamNames["DriveUserUnits"])
                {
                    if (paramName.StartsWith("FC"))
                    {
                        if (ToolModel.GetBestParamValueAsInteger(paramName) != 1)
                        {
                            ToolModel.SendParamCheckErr(paramName, 1, false);
                        }
                    }
                    else if (paramName == "OF[14]")
                    {
                        int value = ToolModel.GetBestParamValueAsInteger(paramName);
                        if (ModelUtils.GetBit(value, 6) || ModelUtils.GetBit(value, 7))
                        {
                            ModelUtils.ClearBit(ref value, 6);
                            ModelUtils.ClearBit(ref value, 7);
                            ToolModel.SendParamCheckErr(paramName, value, false);
                        }
                    }

                    if (ToolModel.TargetParamsModel.FailedParamsNames.ContainsKey(paramName))
                    {
                        success = false;
                        conflicts.AppendLine(ToolModel.TargetParamsModel.FailedParamsNames[paramName]);
                    }
                }
                // If any reset failed, the pending TT[4] change is withdrawn.
                if (conflicts.Length > 0)
                {
                    ToolModel.ChangedParams.RemoveByFullName("TT[4]", true);
                }
            }

            if (ToolModel.ChangedParams.Contains("ZI[10]"))
            {
                // While ZI[10] is pending with a stepper control type, a pending FF[4] of 0 is
                // sent directly, before the base commit.
                if (ConfigModel.AxisControlConfig == AxisControlEnum.StepperNoFeedback || ConfigModel.AxisControlConfig == AxisControlEnum.StepperWithFeedback)
                {
                    if (ToolModel.ChangedParams.Contains("FF[4]") && ToolModel.GetBestParamValueAsInteger("FF[4]") == 0)
                    {
                        ToolModel.SendParamCheckErr("FF[4]", 0, false);
                    }
                }
            }

            // The && short-circuits, so the base commit runs only when no reset above failed.
            success = success && base.ApplyChangedParams();
            if (conflicts.Length > 0)
            {
                // Drops the two-character line break that AppendLine added after the last message,
                // then formats the collected messages into the page's error text and sets TT[4] to
                // 0 on the page.
                conflicts.Remove(conflicts.Length - 2, 2);
                ConfigModel.CancelDS402UnitsErrorMessage = String.Format(Properties.Resources.CancelDS402UnitsErrorMessage, conflicts.ToString());
                SafelyUpdateParamByFullName("TT[4]", 0);
            }
            return success;
        }
    }
}
