/*
 * Holds the axis setup choices for a drive configuration page and keeps the dependent option lists
 * in step with them. Setting a top-level choice starts a cascade: the axis control setter narrows
 * the electro-mechanical list and may force an identity or feedback value, then derives the
 * feedback setup and the allowed operation modes. Changing the electro-mechanical choice derives
 * the transmission type and the allowed feedback lists. Each setter compares against the previous
 * value and acts only on a real change. While InitInProgress is true, the specific change events
 * and ParameterChanged are held back, but PropertyChanged still fires; clearing the flag raises
 * InitEndedEvent.
 */
using SyreLio.Core.Base.Utils;
using SyreLio.Core.WPF;
using SyreLio.Core.Resources.Properties;
using SyreLio.Tuner.CurrentPageModel.Model;
using SyreLio.Tuner.Model.Validation;
using System;
using System.ComponentModel;

namespace SyreLio.Tuner.Model
{
    public class ApplicationConfigModel : ValidationViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Initial allowed operation modes, before any axis control is chosen. They are the same
        /// three modes that SingleAxis later assigns.
        /// </summary>
        private OperationModeEnum[] _possibleOperationModes = new[] { OperationModeEnum.Position, OperationModeEnum.Velocity, OperationModeEnum.Current };

        /// <summary>
        /// Read only when UnbalancedAxisEnabled is switched on, through SelectedDrive, so it must
        /// be assigned with a selected drive before that happens.
        /// </summary>
        public TunerToolModel ToolModel { get; set; }
        /// <summary>
        /// Names passed to OnPropertyChanged. CancelDS402UnitsErrorMessage also raises its change
        /// under the ApplyDS402UserUnits name.
        /// </summary>
        public const string GearRatioNumerator_PropertyName = "GearRatioNumerator", GearRatioDenominator_PropertyName = "GearRatioDenominator", Transmission_PropertyName = "Transmission", ApplyDS402UserUnits_PropertyName = "ApplyDS402UserUnits";      
        /// <summary>
        /// Resource key for the message used by the Range attributes on both gear ratio properties.
        /// </summary>
        private const string RangeValidationErrorFrom_ResourceName = "RangeValidationErrorFrom_DA";
        private AxisControlEnum _axisControlConfig;
        private AxisIdentityEnum _axisIdentity;
        private PlanarAxisIdentityEnum _planarAxisIdentity;
        private VPFAxisIdentityEnum _vpfAxisIdentity;
        private ElectroMechanicalEnum _electroMechanicalConfig;
        private TransmissionTypeEnum _transmissionType;
        private FeedbackEnum _feedbackConfig;
        private SingleFeedbackEnum _singleFeedbackConfig;
        private DualFeedbackEnum _dualFeedbackConfig;
        private OperationModeEnum _operationModeConfig;
        private ExternalInputReferenceEnum _externalInputReferenceConfig;
        /// <summary>
        /// Both gear ratio terms start at 1, which is the lower bound of their Range attributes, so
        /// a fresh model starts within the declared range.
        /// </summary>
        private int _gearRatioNumerator = 1;
        private int _gearRatioDenominator = 1;
        private ElectroMechanicalEnum[] _possibleElectroMechanicalValues;
        private SingleFeedbackEnum[] _possibleSingleFeedbackValues;
        private DualFeedbackEnum[] _possibleDualFeedbackValues;
        private ExternalInputReferenceEnum[] _possibleExternalReferenceValues;
        /// <summary>
        /// One backing value shared by Transmission, ScrewPitch, BeltRadius and WedgeRatio. Writing
        /// any of them changes what all four return.
        /// </summary>
        private float _transmissionParam;
        private bool _usingBrake;
        private bool _unbalancedAxis;
        private bool _cfm;
        /// <summary>
        /// Starts true, so the first assignment of false is a real change and forces UnbalancedAxis
        /// to false.
        /// </summary>
        private bool _unbalancedAxisEnabled = true;
        private bool _applyDS402UserUnits;
        /// <summary>
        /// While true, OnParameterChanged and every On...Change helper hold back their events.
        /// PropertyChanged and TransmissinParamChangedEvent are not held back.
        /// </summary>
        private bool _initInProgress;
        /// <summary>
        /// Error text linked to ApplyDS402UserUnits through its ExternalErrorMessage attribute. It
        /// is emptied when the units are applied.
        /// </summary>
        private string _cancelDS402UnitsErrorMessage;

        public event EventHandler AxisControlConfigChangedEvent;
        public event EventHandler AxisIdentityChangedEvent;
        public event EventHandler PlanarAxisIdentityChangedEvent;
        public event EventHandler VPFAxisIdentityChangedEvent;
        public event EventHandler ElectroMechanicalConfigChangedEvent;
        public event EventHandler TransmissinParamChangedEvent;
        public event EventHandler FeedbackConfigChangedEvent;
        public event EventHandler SingleFeedbackConfigChangedEvent;
        public event EventHandler DualFeedbackconfigChangedEvent;
        public event EventHandler OperationModeConfigChangedEvent;
        public event EventHandler UseEmulationChangedEvent;
        public event EventHandler UsingBrakeChangedEvent;
        public event EventHandler ApplyDS402UserUnitsChangedEvent;
        public event EventHandler CFMChangedEvent;
        public event EventHandler UnbalancedAxisChangedEvent;
        public event EventHandler InitEndedEvent;
        /// <summary>
        /// Raised by OnParameterChanged with a parameter name and its new value, and only when no
        /// initialization is in progress.
        /// </summary>
        public event ParameterChangedEventHandler ParameterChanged;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Callers set this to true before loading values and to false afterwards. InitEndedEvent
        /// fires only on the true-to-false transition, so assigning false twice raises it once, and
        /// assigning true never raises it.
        /// </summary>
        public bool InitInProgress 
        { 
            get 
            { 
                return _initInProgress; 
            }
            set 
            {
                bool prevInitInProgress = _initInProgress;
                _initInProgress = value;
                if (prevInitInProgress != _initInProgress && !_initInProgress)
                {
                    if (InitEndedEvent != null)
                    {
                        InitEndedEvent(this, EventArgs.Empty);
                    }
                }
            }
        }
               
        // Initialization section

        public ApplicationConfigModel()
            : base()
        {
            // Runs SetupFeedbackValues with all fields still at their defaults, so the initial
            // feedback lists come from the default members of FeedbackEnum and
            // ElectroMechanicalEnum.
            SetupFeedbackValues();
        }

        /// <summary>
        /// On a real change, the setter narrows the lists and may force other choices for the new
        /// mode, then calls OnAxisControlConfigChange to derive feedback and operation modes.
        /// Example for Gantry: PossibleElectroMechanicalValues becomes null and AxisIdentity
        /// becomes Master. SetupFeedbackConfig then picks Single, and SetupPossibleOperationModes
        /// gives {Position} and selects Position.
        /// </summary>
        public AxisControlEnum AxisControlConfig
        {
            get { return _axisControlConfig; }
            set
            {
                AxisControlEnum prevAxisControlConfig = _axisControlConfig;
                // The field is stored before the cascade because the nested setters and the Setup
                // methods read _axisControlConfig and must see the new mode.
                _axisControlConfig = value;

                if (_axisControlConfig != prevAxisControlConfig)
                {
                    // SingleAxis and Other clear all three lists. For Other, the operation mode
                    // list stays null, because SetupPossibleOperationModes later falls into its
                    // default case.
                    if (_axisControlConfig == AxisControlEnum.SingleAxis || _axisControlConfig == AxisControlEnum.Other)
                    {
                        PossibleElectroMechanicalValues = null;
                        PossibleSingleFeedbackValues = null;
                        PossibleDualFeedbackValues = null;

                        if (_axisControlConfig == AxisControlEnum.SingleAxis)
                        {
                            PossibleOperationModes = new OperationModeEnum[] { OperationModeEnum.Position, OperationModeEnum.Velocity, OperationModeEnum.Current };
                        }
                        else
                        {
                            PossibleOperationModes = null;
                        }
                    }
                    
                    if (_axisControlConfig == AxisControlEnum.Gantry)
                    {
                        PossibleElectroMechanicalValues = null;      
                        // If the identity is already Master, this assignment does nothing. The
                        // mode list is still rebuilt when OnAxisControlConfigChange runs at the
                        // end.
                        AxisIdentity = AxisIdentityEnum.Master;                        
                    }

                    if (_axisControlConfig == AxisControlEnum.Planar)
                    {
                        PossibleElectroMechanicalValues = new ElectroMechanicalEnum[] { ElectroMechanicalEnum.LinearMotorLinearLoad };
                        // Forcing X1 means the later SetupPossibleOperationModes call yields
                        // {Position} and selects Position for a newly chosen Planar axis.
                        PlanarAxisIdentity = PlanarAxisIdentityEnum.X1;                        
                    }

                    if (_axisControlConfig == AxisControlEnum.StepperNoFeedback)
                    {
                        PossibleElectroMechanicalValues = new ElectroMechanicalEnum[] { ElectroMechanicalEnum.RotaryMotorRotaryLoad, ElectroMechanicalEnum.LinearMotorLinearLoad };
                        // The mode list and feedback set here are assigned again by
                        // OnAxisControlConfigChange. The repeated FeedbackConfig assignment takes
                        // that setter's equal-value branch, which refreshes the feedback lists.
                        PossibleOperationModes = new OperationModeEnum[] { OperationModeEnum.Stepper };
                        FeedbackConfig = FeedbackEnum.NoFeedback;
                    }

                    if (_axisControlConfig == AxisControlEnum.StepperWithFeedback)
                    {
                        PossibleElectroMechanicalValues = null;
                        PossibleOperationModes = new OperationModeEnum[] { OperationModeEnum.Stepper };
                        // SetupFeedbackConfig later assigns Single again, so the FeedbackConfig
                        // setter re-runs SetupFeedbackValues against the current
                        // electro-mechanical choice.
                        FeedbackConfig = FeedbackEnum.Single;
                    }

                    if (_axisControlConfig == AxisControlEnum.Duet)
                    {
                        PossibleElectroMechanicalValues = new ElectroMechanicalEnum[] { ElectroMechanicalEnum.RotaryMotorRotaryLoad,
                            ElectroMechanicalEnum.RotaryMotorRotaryLoadWithGear, ElectroMechanicalEnum.RotaryMotorLinearLoadScrew, ElectroMechanicalEnum.RotaryMotorLinearLoadBeltOrRackPinion };
                        // Duet leaves operation modes null, which matches the default case of
                        // SetupPossibleOperationModes.
                        PossibleOperationModes = null;
                    }

                    if (_axisControlConfig == AxisControlEnum.SynchronizedCurrent)
                    {
                        PossibleElectroMechanicalValues = null;
                        PossibleSingleFeedbackValues = null;
                        PossibleDualFeedbackValues = null;
                        PossibleOperationModes = new OperationModeEnum[] { OperationModeEnum.Position, OperationModeEnum.Velocity, OperationModeEnum.Current };
                        // Master selects the three-mode list in SetupPossibleOperationModes. With
                        // Slave, the list is narrowed to Current only.
                        AxisIdentity = AxisIdentityEnum.Master;
                    }

                    if (_axisControlConfig == AxisControlEnum.VPFAmplifier)
                    {
                        PossibleElectroMechanicalValues = new ElectroMechanicalEnum[] { ElectroMechanicalEnum.RotaryMotorRotaryLoad };
                        // For VPFAmplifier, the mode list is Current only, whatever the VPF
                        // identity is.
                        VPFAxisIdentity = VPFAxisIdentityEnum.Violin;
                    }

                    // Runs for every real change, including modes that have no branch above, so
                    // feedback and operation modes are always derived again.
                    OnAxisControlConfigChange();
                }
            }
        }

        public AxisIdentityEnum AxisIdentity
        {
            get { return _axisIdentity; }
            set
            {
                AxisIdentityEnum prevAxisIdentity = _axisIdentity;
                _axisIdentity = value;

                // Only the operation mode list is rebuilt here. The feedback setup is derived from
                // _axisIdentity only when the axis control itself changes.
                if (_axisIdentity != prevAxisIdentity)
                {
                    OnAxisIdentityChange();
                }
            }
        }

        public PlanarAxisIdentityEnum PlanarAxisIdentity
        {
            get { return _planarAxisIdentity; }
            set
            {
                PlanarAxisIdentityEnum prevPlanarAxisIdentity = _planarAxisIdentity;
                _planarAxisIdentity = value;

                // Rebuilds the operation modes. For example, a change from X1 to Y2 under Planar
                // narrows the list to {Current} and selects Current.
                if (_planarAxisIdentity != prevPlanarAxisIdentity)
                {
                    OnPlanarAxisIdentityChange();
                }
            }
        }

        public VPFAxisIdentityEnum VPFAxisIdentity
        {
            get { return _vpfAxisIdentity; }
            set
            {
                VPFAxisIdentityEnum prevVPFAxisIdentity = _vpfAxisIdentity;
                _vpfAxisIdentity = value;

                if (_vpfAxisIdentity != prevVPFAxisIdentity)
                {
                    OnVPFAxisIdentityChange();
                }
            }
        }

        /// <summary>
        /// A real change re-derives the transmission type and then the feedback lists, in that
        /// order, through OnElectroMechanicalConfigChange.
        /// </summary>
        public ElectroMechanicalEnum ElectroMechanicalConfig
        {
            get { return _electroMechanicalConfig; }
            set
            {
                ElectroMechanicalEnum prevElectroMechanicalConfig = _electroMechanicalConfig;
                _electroMechanicalConfig = value;

                if (_electroMechanicalConfig != prevElectroMechanicalConfig)
                {
                    OnElectroMechanicalConfigChange();
                }
            }
        }

        /// <summary>
        /// Normally set by SetupTransmissionType. On a change it raises PropertyChanged only, with
        /// no dedicated event.
        /// </summary>
        public TransmissionTypeEnum TransmissionType 
        {
            get { return _transmissionType; }
            set 
            {
                TransmissionTypeEnum prevTransmissionType = _transmissionType;
                _transmissionType = value;

                if (_transmissionType != prevTransmissionType)
                {
                    OnPropertyChanged("TransmissionType");
                }
            }
        
        }
        public ElectroMechanicalEnum[] PossibleElectroMechanicalValues   
        {
            get { return _possibleElectroMechanicalValues; }
            set
            {
                ElectroMechanicalEnum[] prevPossibleElectroMechanicalValues = _possibleElectroMechanicalValues;
                _possibleElectroMechanicalValues = value;

                // PropertyChanged fires only when SafeCompare.Equal reports a difference, so
                // reassigning an equal list can stay silent. The same pattern is used by all four
                // list properties.
                if (!SafeCompare.Equal(_possibleElectroMechanicalValues, prevPossibleElectroMechanicalValues))
                {
                    OnPropertyChanged("PossibleElectroMechanicalValues");
                }
            }
        }

        public FeedbackEnum FeedbackConfig
        {
            get { return _feedbackConfig; }
            set
            {
                FeedbackEnum prevFeedbackConfig = _feedbackConfig;
                _feedbackConfig = value;

                // An equal value does not count as a change, but it still rebuilds the feedback
                // lists from the current electro-mechanical choice. Callers rely on this to
                // refresh the lists by reassigning the current value.
                if (prevFeedbackConfig != _feedbackConfig)
                {
                    OnFeedbackConfigChange();
                }
                else
                {
                    // In order to restore the GUI presentation to the current state
                    SetupFeedbackValues();
                }
            }
        }

        public SingleFeedbackEnum SingleFeedbackConfig
        {
            get { return _singleFeedbackConfig; }
            set
            {
                // PropertyChanged fires on any real change. SingleFeedbackConfigChangedEvent fires
                // only when the feedback kind differs. Example: RotaryFeedback to
                // RotaryFeedbackOnMotor raises PropertyChanged only, while RotaryFeedbackOnMotor
                // to LinearFeedbackOnLoad raises both.
                if (_singleFeedbackConfig != value)
                {
                    SingleFeedbackEnum prevSingleFeedbackConfig = _singleFeedbackConfig;
                    _singleFeedbackConfig = value;

                    OnPropertyChanged("SingleFeedbackConfig");

                    if (!IdenticalFeedbacks(_singleFeedbackConfig, prevSingleFeedbackConfig))
                    {
                        OnSingleFeedbackConfigChange();
                    }
                }
            }
        }

        /// <summary>
        /// Treats a plain feedback and its OnMotor variant as the same kind, in either order. The
        /// OnLoad variants match only themselves.
        /// </summary>
        private bool IdenticalFeedbacks(SingleFeedbackEnum feedback1, SingleFeedbackEnum feedback2)
        {
            if (feedback1 == feedback2) return true;
            if (feedback1 == SingleFeedbackEnum.RotaryFeedback && feedback2 == SingleFeedbackEnum.RotaryFeedbackOnMotor) return true;
            if (feedback2 == SingleFeedbackEnum.RotaryFeedback && feedback1 == SingleFeedbackEnum.RotaryFeedbackOnMotor) return true;

            if (feedback1 == SingleFeedbackEnum.LinearFeedback && feedback2 == SingleFeedbackEnum.LinearFeedbackOnMotor) return true;
            if (feedback2 == SingleFeedbackEnum.LinearFeedback && feedback1 == SingleFeedbackEnum.LinearFeedbackOnMotor) return true;
            return false;
        }

        public SingleFeedbackEnum[] PossibleSingleFeedbackValues
        {
            get { return _possibleSingleFeedbackValues; }
            set
            {
                SingleFeedbackEnum[] prevPossibleSingleFeedbackValues = _possibleSingleFeedbackValues;
                _possibleSingleFeedbackValues = value;

                if (!SafeCompare.Equal(_possibleSingleFeedbackValues, prevPossibleSingleFeedbackValues))
                {
                    OnPropertyChanged("PossibleSingleFeedbackValues");
                }
            }
        }

        public DualFeedbackEnum DualFeedbackConfig
        {
            get { return _dualFeedbackConfig; }
            set
            {
                DualFeedbackEnum prevDualFeedbackConfig = _dualFeedbackConfig;
                _dualFeedbackConfig = value;

                if (_dualFeedbackConfig != prevDualFeedbackConfig)
                {
                    OnDualFeedbackConfigChange();
                }
            }
        }

        public DualFeedbackEnum[] PossibleDualFeedbackValues
        {
            get { return _possibleDualFeedbackValues; }
            set
            {
                DualFeedbackEnum[] prevPossibleDualFeedbackValues = _possibleDualFeedbackValues;
                _possibleDualFeedbackValues = value;

                if (!SafeCompare.Equal(_possibleDualFeedbackValues, prevPossibleDualFeedbackValues))
                {
                    OnPropertyChanged("PossibleDualFeedbackValues");
                }
            }
        }

        /// <summary>
        /// Maps the electro-mechanical choice to a transmission type. An unlisted value returns and
        /// leaves TransmissionType unchanged. Example: RotaryMotorLinearLoadScrew gives ScrewType,
        /// and LinearMotorLinearLoadWithGear gives Wedge.
        /// </summary>
        private void SetupTransmissionType()
        {
            switch (_electroMechanicalConfig)
            {
                case ElectroMechanicalEnum.RotaryMotorRotaryLoad:
                case ElectroMechanicalEnum.RotaryMotorRotaryLoadWithGear:
                case ElectroMechanicalEnum.LinearMotorLinearLoad:
                    TransmissionType = TransmissionTypeEnum.None;
                    break;
                case ElectroMechanicalEnum.RotaryMotorLinearLoadScrew:
                    TransmissionType = TransmissionTypeEnum.ScrewType;
                    break;
                case ElectroMechanicalEnum.RotaryMotorLinearLoadBeltOrRackPinion:
                    TransmissionType = TransmissionTypeEnum.BeltOrRackPinion;
                    break;
                case ElectroMechanicalEnum.LinearMotorLinearLoadWithGear:
                    TransmissionType = TransmissionTypeEnum.Wedge;
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// The branches are tested in order and the first match wins; anything unmatched gets
        /// Single. Because the FeedbackConfig setter refreshes lists on an equal value, every call
        /// ends with the feedback lists rebuilt.
        /// </summary>
        private void SetupFeedbackConfig()
        {
            if (_axisControlConfig == AxisControlEnum.StepperNoFeedback)
            {
                FeedbackConfig = FeedbackEnum.NoFeedback;
            }
            else if (_axisControlConfig == AxisControlEnum.StepperWithFeedback)
            {
                FeedbackConfig = FeedbackEnum.Single;
            }
            else if (_axisControlConfig == AxisControlEnum.Planar && _planarAxisIdentity == PlanarAxisIdentityEnum.Y2)
            {
                FeedbackConfig = FeedbackEnum.NoFeedback;
            }
            else if (_axisControlConfig == AxisControlEnum.SynchronizedCurrent && _axisIdentity == AxisIdentityEnum.Slave)
            {
                FeedbackConfig = FeedbackEnum.NoFeedback;
            }
            else if (_axisControlConfig == AxisControlEnum.VPFAmplifier)
            {
                FeedbackConfig = FeedbackEnum.NoFeedback;
            }
            else
            {
                FeedbackConfig = FeedbackEnum.Single;
            }
        }

        /// <summary>
        /// Rebuilds the allowed feedback lists from the feedback setup and the electro-mechanical
        /// choice. An electro-mechanical value without a case leaves the list as it was.
        /// </summary>
        private void SetupFeedbackValues()
        {
            switch (_feedbackConfig)
            {
                // The Single branch only offers choices and does not set SingleFeedbackConfig.
                // Example: RotaryMotorRotaryLoadWithGear offers RotaryFeedbackOnMotor and
                // RotaryFeedbackOnLoad.
                case FeedbackEnum.Single:
                    PossibleDualFeedbackValues = null;
                    switch (_electroMechanicalConfig)
                    {
                        case ElectroMechanicalEnum.RotaryMotorRotaryLoad:
                            PossibleSingleFeedbackValues = new SingleFeedbackEnum[] { SingleFeedbackEnum.RotaryFeedback };
                            break;
                        case ElectroMechanicalEnum.RotaryMotorRotaryLoadWithGear:
                            PossibleSingleFeedbackValues = new SingleFeedbackEnum[] { SingleFeedbackEnum.RotaryFeedbackOnMotor, SingleFeedbackEnum.RotaryFeedbackOnLoad };
                            break;
                        case ElectroMechanicalEnum.RotaryMotorLinearLoadScrew:
                        case ElectroMechanicalEnum.RotaryMotorLinearLoadBeltOrRackPinion:
                            PossibleSingleFeedbackValues = new SingleFeedbackEnum[] { SingleFeedbackEnum.RotaryFeedbackOnMotor, SingleFeedbackEnum.LinearFeedbackOnLoad };
                            break;
                        case ElectroMechanicalEnum.LinearMotorLinearLoad:
                            PossibleSingleFeedbackValues = new SingleFeedbackEnum[] { SingleFeedbackEnum.LinearFeedback };
                            break;
                        case ElectroMechanicalEnum.LinearMotorLinearLoadWithGear:
                            PossibleSingleFeedbackValues = new SingleFeedbackEnum[] { SingleFeedbackEnum.LinearFeedbackOnMotor, SingleFeedbackEnum.LinearFeedbackOnLoad };
                            break;
                    }
                    break;
                // Each Dual case offers exactly one option and also selects it. Example:
                // RotaryMotorLinearLoadScrew selects RotaryFeedbackOnMotorLinearFeedbackOnLoad,
                // and DualFeedbackconfigChangedEvent fires if the value changed outside
                // initialization.
                case FeedbackEnum.Dual:
                    PossibleSingleFeedbackValues = null;
                    switch (_electroMechanicalConfig)
                    {
                        case ElectroMechanicalEnum.RotaryMotorRotaryLoad:
                        case ElectroMechanicalEnum.RotaryMotorRotaryLoadWithGear:
                            PossibleDualFeedbackValues = new DualFeedbackEnum[] { DualFeedbackEnum.RotaryFeedbackOnMotorRotaryFeedbackOnLoad };
                            DualFeedbackConfig = DualFeedbackEnum.RotaryFeedbackOnMotorRotaryFeedbackOnLoad;
                            break;
                        case ElectroMechanicalEnum.RotaryMotorLinearLoadScrew:
                        case ElectroMechanicalEnum.RotaryMotorLinearLoadBeltOrRackPinion:
                            PossibleDualFeedbackValues = new DualFeedbackEnum[] { DualFeedbackEnum.RotaryFeedbackOnMotorLinearFeedbackOnLoad };
                            DualFeedbackConfig = DualFeedbackEnum.RotaryFeedbackOnMotorLinearFeedbackOnLoad;
                            break;
                        case ElectroMechanicalEnum.LinearMotorLinearLoad:
                        case ElectroMechanicalEnum.LinearMotorLinearLoadWithGear:
                            PossibleDualFeedbackValues = new DualFeedbackEnum[] { DualFeedbackEnum.LinearFeedbackOnMotorLinearFeedbackOnLoad };
                            DualFeedbackConfig = DualFeedbackEnum.LinearFeedbackOnMotorLinearFeedbackOnLoad;
                            break;
                    }
                    break;
                case FeedbackEnum.NoFeedback:
                    PossibleSingleFeedbackValues = null;
                    PossibleDualFeedbackValues = null;
                    break;
            }
        }

        public OperationModeEnum OperationModeConfig
        {
            get { return _operationModeConfig; }
            set
            {
                OperationModeEnum prevOperationModeConfig = _operationModeConfig;
                _operationModeConfig = value;

                // Every real change goes through OnOperationModeConfigChange.
                // SetupPossibleOperationModes also reaches this setter whenever it forces a single
                // allowed mode.
                if (_operationModeConfig != prevOperationModeConfig)
                {
                    OnOperationModeConfigChange();
                }
            }
        }       

        public OperationModeEnum[] PossibleOperationModes
        {
            get { return this._possibleOperationModes; }
            set
            {
                OperationModeEnum[] prevPossibleOperationModes = _possibleOperationModes;
                _possibleOperationModes = value;

                if (!SafeCompare.Equal(_possibleOperationModes, prevPossibleOperationModes))
                {
                    OnPropertyChanged("PossibleOperationModes");
                }
            }
        }

        /// <summary>
        /// Derives the allowed modes from the axis control and the relevant identity. When only one
        /// mode is allowed, it is also selected. Multi-mode lists keep the current
        /// OperationModeConfig, even if it is not in the list.
        /// </summary>
        private void SetupPossibleOperationModes()
        {
            switch (_axisControlConfig)
            {
                case AxisControlEnum.SingleAxis:
                    PossibleOperationModes = new OperationModeEnum[] { OperationModeEnum.Position, OperationModeEnum.Velocity, OperationModeEnum.Current };
                    break;
                case AxisControlEnum.SynchronizedCurrent:
                    // An identity value other than Master or Slave matches neither case, so the
                    // list is left as it was.
                    switch (_axisIdentity)
                    {
                        case AxisIdentityEnum.Master:
                            PossibleOperationModes = new OperationModeEnum[] { OperationModeEnum.Position, OperationModeEnum.Velocity, OperationModeEnum.Current };
                            break;
                        case AxisIdentityEnum.Slave:
                            PossibleOperationModes = new OperationModeEnum[] { OperationModeEnum.Current };
                            OperationModeConfig = OperationModeEnum.Current;
                            break;
                    }
                    break;
                case AxisControlEnum.StepperNoFeedback:
                case AxisControlEnum.StepperWithFeedback:
                    PossibleOperationModes = new OperationModeEnum[] { OperationModeEnum.Stepper };
                    OperationModeConfig = OperationModeEnum.Stepper;
                    break;
                case AxisControlEnum.Gantry:
                    switch (_axisIdentity)
                    {
                        case AxisIdentityEnum.Master:
                            PossibleOperationModes = new OperationModeEnum[] { OperationModeEnum.Position};
                            OperationModeConfig = OperationModeEnum.Position;
                            break;
                        case AxisIdentityEnum.Slave:
                            PossibleOperationModes = new OperationModeEnum[] { OperationModeEnum.Current };
                            OperationModeConfig = OperationModeEnum.Current;
                            break;
                    }
                    break;
                // X1 and Y1 allow only Position, and X2 and Y2 allow only Current; each also
                // selects that mode.
                case AxisControlEnum.Planar:
                    switch (_planarAxisIdentity)
                    {
                        case PlanarAxisIdentityEnum.X1:
                        case PlanarAxisIdentityEnum.Y1:
                            PossibleOperationModes = new OperationModeEnum[] { OperationModeEnum.Position };
                            OperationModeConfig = OperationModeEnum.Position;
                            break;
                        case PlanarAxisIdentityEnum.X2:
                        case PlanarAxisIdentityEnum.Y2:
                            PossibleOperationModes = new OperationModeEnum[] { OperationModeEnum.Current };
                            OperationModeConfig = OperationModeEnum.Current;
                            break;
                    }
                    break;
                case AxisControlEnum.VPFAmplifier:
                    PossibleOperationModes = new OperationModeEnum[] { OperationModeEnum.Current };
                    OperationModeConfig = OperationModeEnum.Current;
                    break;
                default:
                    PossibleOperationModes = null;
                    break;
            }
        }

        /// <summary>
        /// The setter stores any int, including 0 or negative values. Range declares 1 to
        /// Int32.MaxValue as valid. On a change it raises TransmissinParamChangedEvent, even during
        /// initialization, then reports "ZI[1]" through ParameterChanged, then raises
        /// PropertyChanged.
        /// </summary>
        [Validation.Param("ZI[1]")]
        [System.ComponentModel.DataAnnotations.Range(1, Int32.MaxValue, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = RangeValidationErrorFrom_ResourceName)]
        public int GearRatioNumerator
        {
            get { return _gearRatioNumerator; }
            set
            {
                int prevGearRatioNumerator = _gearRatioNumerator;
                _gearRatioNumerator = value;

                if (prevGearRatioNumerator != _gearRatioNumerator)
                {
                    this.TransmissinParamChangedEvent(this, EventArgs.Empty);
                    this.OnParameterChanged("ZI[1]", _gearRatioNumerator);
                    this.OnPropertyChanged(GearRatioNumerator_PropertyName);
                }
            }
        }

        /// <summary>
        /// Same sequence as the numerator, reported under "ZI[2]". The Range attribute rules out a
        /// zero denominator only in what it declares; the setter itself does not.
        /// </summary>
        [Validation.Param("ZI[2]")]
        [System.ComponentModel.DataAnnotations.Range(1, Int32.MaxValue, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = RangeValidationErrorFrom_ResourceName)]
        public int GearRatioDenominator
        { 
            get { return _gearRatioDenominator; }
            set
            {
                int prevGearRatioDenominator = _gearRatioDenominator;
                _gearRatioDenominator = value;

                if (prevGearRatioDenominator != _gearRatioDenominator)
                {
                    this.TransmissinParamChangedEvent(this, EventArgs.Empty);
                    this.OnParameterChanged("ZI[2]", _gearRatioDenominator);
                    this.OnPropertyChanged(GearRatioDenominator_PropertyName);
                }
            }
        }

        /// <summary>
        /// Compare declares that the value must be greater than 0, but the setter stores any float.
        /// All four aliases share _transmissionParam and OnTransmissionParamChanged. Example:
        /// setting ScrewPitch to 5 makes Transmission, BeltRadius and WedgeRatio return 5, and
        /// PropertyChanged names only "Transmission".
        /// </summary>
        [Validation.Param("ZF[8]")]
        [Validation.Compare(CompareOperator.greaterThan, 0)]
        public float Transmission
        {
            get { return this._transmissionParam; }
            set
            {
                // Exact float equality decides whether anything is raised, so assigning the same
                // value again is silent.
                if (value != _transmissionParam)
                {
                    _transmissionParam = value;
                    OnTransmissionParamChanged();
                }
            }
        }

        /// <summary>
        /// Alias of Transmission with the same storage. Its own name is never raised through
        /// PropertyChanged.
        /// </summary>
        public float ScrewPitch
        {
            get { return this._transmissionParam; }
            set
            {
                if (value != _transmissionParam)
                {
                    _transmissionParam = value;
                    OnTransmissionParamChanged();
                }
            }
        }

        public float BeltRadius
        {
            get { return this._transmissionParam; }
            set
            {
                if (value != _transmissionParam)
                {
                    _transmissionParam = value;
                    OnTransmissionParamChanged();
                }
            }
        }

        public float WedgeRatio
        {
            get { return this._transmissionParam; }
            set
            {
                if (value != _transmissionParam)
                {
                    _transmissionParam = value;
                    OnTransmissionParamChanged();
                }
            }
        }

        /// <summary>
        /// On a change, the flag raises its dedicated event, reports "TT[1]" through
        /// ParameterChanged, then raises PropertyChanged. UnbalancedAxis, ApplyDS402UserUnits and
        /// CFM follow the same order with their own TT indices.
        /// </summary>
        public bool UsingBrake
        {
            get { return this._usingBrake; }
            set
            {
                if (this._usingBrake != value)
                {
                    this._usingBrake = value;

                    if (this.UsingBrakeChangedEvent != null)
                    {
                        this.UsingBrakeChangedEvent(this, EventArgs.Empty);
                    }
                    OnParameterChanged("TT[1]", _usingBrake);
                    OnPropertyChanged("UsingBrake");
                }
            }
        }

        public bool UnbalancedAxis
        {
            get { return this._unbalancedAxis; }
            set
            {
                if (this._unbalancedAxis != value)
                {
                    this._unbalancedAxis = value;

                    if (this.UnbalancedAxisChangedEvent != null)
                    {
                        this.UnbalancedAxisChangedEvent(this, EventArgs.Empty);
                    }
                    OnParameterChanged("TT[2]", _unbalancedAxis);
                    OnPropertyChanged("UnbalancedAxis");
                }
            }
        }

        /// <summary>
        /// On a real change this reports "TT[4]". Turning the units on also empties
        /// CancelDS402UnitsErrorMessage; turning them off leaves any existing message in place.
        /// </summary>
        [ExternalErrorMessage("CancelDS402UnitsErrorMessage")]        
        public bool ApplyDS402UserUnits
        {
            get { return this._applyDS402UserUnits; }
            set
            {
                if (this._applyDS402UserUnits != value)
                {
                    this._applyDS402UserUnits = value;

                    if (this.ApplyDS402UserUnitsChangedEvent != null)
                    {
                        this.ApplyDS402UserUnitsChangedEvent(this, EventArgs.Empty);
                    }
                    OnParameterChanged("TT[4]", _applyDS402UserUnits);
                    OnPropertyChanged(ApplyDS402UserUnits_PropertyName);

                    if (value)
                    {
                        CancelDS402UnitsErrorMessage = String.Empty;
                    }
                }
            }
        }

        public bool CFM
        {
            get { return this._cfm; }
            set
            {
                if (this._cfm != value)
                {
                    this._cfm = value;

                    if (this.CFMChangedEvent != null)
                    {
                        this.CFMChangedEvent(this, EventArgs.Empty);
                    }
                    OnParameterChanged("TT[6]", _cfm);
                    OnPropertyChanged("CFM");
                }
            }
        }
    
        /// <summary>
        /// Disabling forces UnbalancedAxis to false. Enabling reloads it from bit 2 of drive
        /// parameter "ZI[18]" through ModelUtils.GetBit. Either assignment goes through the
        /// UnbalancedAxis setter, so "TT[2]" is reported only if the flag actually changes.
        /// </summary>
        public bool UnbalancedAxisEnabled 
        {
            get { return this._unbalancedAxisEnabled; }
            set 
            {
                if (_unbalancedAxisEnabled != value)
                {
                    _unbalancedAxisEnabled = value;
                    if (!_unbalancedAxisEnabled)
                    {
                        UnbalancedAxis = false;
                    }
                    else
                    {
                        UnbalancedAxis = ModelUtils.GetBit(ToolModel.SelectedDrive.GetBestParamValueAsInteger("ZI[18]"), 2);
                    }
                    OnPropertyChanged("UnbalancedAxisEnabled");
                }
            }
        }

        public string CancelDS402UnitsErrorMessage 
        {
            get { return _cancelDS402UnitsErrorMessage; }
            set 
            {
                if (_cancelDS402UnitsErrorMessage != value)
                {
                    _cancelDS402UnitsErrorMessage = value;
                    // Raises the change under ApplyDS402UserUnits, not under its own name, so
                    // anything bound to that flag refreshes the error text linked by the
                    // attribute.
                    OnPropertyChanged(ApplyDS402UserUnits_PropertyName);
                }
            }        
        }

        /// <summary>
        /// Order matters. PropertyChanged and the dedicated event fire before the feedback setup
        /// and operation modes are derived, so event handlers still see the previous feedback and
        /// mode values.
        /// </summary>
        private void OnAxisControlConfigChange()
        {
            OnPropertyChanged("AxisControlConfig");
            if (this.AxisControlConfigChangedEvent != null && !_initInProgress)
            {
                this.AxisControlConfigChangedEvent(this, EventArgs.Empty);
            }

            SetupFeedbackConfig();
            SetupPossibleOperationModes();
        }

        private void OnAxisIdentityChange()
        {
            OnPropertyChanged("AxisIdentity");
            if (this.AxisIdentityChangedEvent != null && !_initInProgress)
            {
                this.AxisIdentityChangedEvent(this, EventArgs.Empty);
            }

            SetupPossibleOperationModes();
        }

        private void OnPlanarAxisIdentityChange()
        {
            OnPropertyChanged("PlanarAxisIdentity");
            if (this.PlanarAxisIdentityChangedEvent != null && !_initInProgress)
            {
                this.PlanarAxisIdentityChangedEvent(this, EventArgs.Empty);
            }

            SetupPossibleOperationModes();
        }

        private void OnVPFAxisIdentityChange()
        {
            OnPropertyChanged("VPFAxisIdentity");
            if (this.VPFAxisIdentityChangedEvent != null && !_initInProgress)
            {
                this.VPFAxisIdentityChangedEvent(this, EventArgs.Empty);
            }

            SetupPossibleOperationModes();
        }

        /// <summary>
        /// The transmission type is set before the feedback lists, which are rebuilt with the new
        /// electro-mechanical value already stored.
        /// </summary>
        private void OnElectroMechanicalConfigChange()
        {
            OnPropertyChanged("ElectroMechanicalConfig");
            if (this.ElectroMechanicalConfigChangedEvent != null && !_initInProgress)
            {
                this.ElectroMechanicalConfigChangedEvent(this, EventArgs.Empty);
            }

            SetupTransmissionType();
            SetupFeedbackValues();
        }

        /// <summary>
        /// Rebuilds the feedback lists after notifying, so handlers of FeedbackConfigChangedEvent
        /// run before the lists match the new setup.
        /// </summary>
        private void OnFeedbackConfigChange()
        {
            OnPropertyChanged("FeedbackConfig");
            if (this.FeedbackConfigChangedEvent != null && !_initInProgress)
            {
                this.FeedbackConfigChangedEvent(this, EventArgs.Empty);
            }
            
            SetupFeedbackValues();
        }

        /// <summary>
        /// Raises no PropertyChanged, because the SingleFeedbackConfig setter already raised it
        /// before calling this.
        /// </summary>
        private void OnSingleFeedbackConfigChange()
        {
            if (this.SingleFeedbackConfigChangedEvent != null && !_initInProgress)
            {
                this.SingleFeedbackConfigChangedEvent(this, EventArgs.Empty);
            }
        }

        private void OnDualFeedbackConfigChange()
        {
            OnPropertyChanged("DualFeedbackConfig");
            if (this.DualFeedbackconfigChangedEvent != null && !_initInProgress )
            {
                this.DualFeedbackconfigChangedEvent(this, EventArgs.Empty);
            }            
        }

        private void OnOperationModeConfigChange()
        {
            OnPropertyChanged("OperationModeConfig");
            if (this.OperationModeConfigChangedEvent != null && !_initInProgress)
            {
                this.OperationModeConfigChangedEvent(this, EventArgs.Empty);
            }            
        }

        /// <summary>
        /// Sends "ZF[8]" and PropertyChanged for every alias. The dedicated event is raised last
        /// and is not held back during initialization.
        /// </summary>
        private void OnTransmissionParamChanged()
        {
            OnParameterChanged("ZF[8]", _transmissionParam);
            OnPropertyChanged(Transmission_PropertyName);
            this.TransmissinParamChangedEvent(this, EventArgs.Empty);
        }

        /// <summary>
        /// Checks the InitInProgress property, so every parameter report made while loading is
        /// dropped rather than queued.
        /// </summary>
        private void OnParameterChanged(string paramName, object value)
        {
            if (ParameterChanged != null && !InitInProgress)
            {
                ParameterChanged(paramName, value);
            }
        }

        /// <summary>
        /// Public, so outside code can raise a change notification for any property name, with or
        /// without initialization in progress.
        /// </summary>
        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
