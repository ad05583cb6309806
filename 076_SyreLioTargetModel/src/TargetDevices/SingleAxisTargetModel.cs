/*
 * Models one single-axis servo drive as a bindable object that mirrors drive parameters, sends
 * commands through an ISingleAxisCommunication channel and raises property-change notifications.
 * Two ParametersContainer caches sit between the properties and the drive. Every successful
 * command reply is parsed into both. The up-to-date cache answers reads first, a miss triggers a
 * drive query when connected, and the defaults container is the last fallback. Setters push new
 * values to the drive, while values that land in the up-to-date cache flow back into the
 * properties through its ParameterUpdatedEvent, under a flag that stops them being echoed to the
 * drive. Connecting, the version check, disconnecting and reset or load commands each clear or
 * rebuild parts of this cached state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyreLio.Target.Model.UserUnits;
using System.Reflection;
using System.ComponentModel;
using DraleLix.Drive.EASComponents;
using SyreLio.Communication.Base;
using DraleLix.Drive.EASComponents.Recording;
using System.Globalization;
using DraleLix.Common.EASComponents.Recording;
using DraleLix.Common.EASComponents.Personality;
using SyreLio.Core.Base.Strings;
using SyreLio.Communication.Drive;
using Common.Logging;
using System.Security.Policy;
using SyreLio.Core.Programs;
using SyreLio.Target.Model.ErrorHandling;
using DraleLix.Drive.EASComponents.ProductInfo;
using DraleLix.Drive.EASComponents.UploadsAndDownloads;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model.Attributes;
using System.Xml.Serialization;
using System.Threading;
using SyreLio.Core.Base.Utils;
using SyreLio.Core.Base.Errors;
using SyreLio.Core.UI.WPF.UserUnits;
using SyreLio.Target.Model.Properties;
using SyreLio.Settings.Model;
using SyreLio.Core.Base.Prism;

namespace SyreLio.Target.Model.TargetDevices
{
    /// <summary>
    /// Marked serializable for binary serialization. Every public event has NonSerialized on its
    /// backing field, and most members carry XmlIgnore. Only the identity values marked
    /// XmlAttribute (TargetType, Version, WS30, HardwareName, MC and BV) are written as XML
    /// attributes, so restoring a model from XML sets those through their setters. That in turn
    /// retargets the caches and derives the firmware version.
    /// </summary>
    [Serializable]
    public class SingleAxisTargetModel : TargetModel, ILastErrorOwner, IDriveModel, IDriveParametersModel
    {

        #region Const
        /// <summary>
        /// Default command timeout, in milliseconds, passed to the communication layer.
        /// SendParameterValue passes half of it (500), and the VR query in
        /// CheckCommunicationVersion passes twice it (2000). The getter helpers and most refresh
        /// methods pass it unchanged.
        /// </summary>
        private const int TIMEOUT = 1000;

        public const int MOTOR_LATCHED = 0x40;
        /// <summary>
        /// Public bit masks. Inside this class MOTOR_ON (0x10, bit 4) is the mask that OB5 applies
        /// to the OP value, and the OB5 setter writes the same bit number 4.
        /// </summary>
        public const int MOTOR_ON = 0x10;

        /// <summary>
        /// Masks for bits 14 and 15 of the OP value. OB15 and OB16 read through these masks, and
        /// their setters pass bit numbers 14 and 15 to SetBitValue, so reads and writes stay on the
        /// same bits.
        /// </summary>
        public const int SAFETY_1 = 0x4000;
        public const int SAFETY_2 = 0x8000;

        public const uint STO_HAS_ERROR = 0x8000000;
        #endregion Const

        private static readonly ILog log = LogManager.GetLogger(typeof(SingleAxisTargetModel));

        /// <summary>
        /// Lock object that serializes the UM path in ReadParameter and the UM entry in
        /// UpdateManyParams, so a single UM read and a bulk UM update never assign UnitMode at the
        /// same time from two threads. Other parameters are not guarded by it.
        /// </summary>
        private readonly object _parameterMonitor = new object();
        [XmlIgnore] private string hardwareName = string.Empty;

        #region const properties
        /// <summary>
        /// Names passed to the property-change notifications. Each string equals the name of the
        /// property it belongs to, so a binding on that property refreshes. OnCurrentStatusChanged
        /// also compares an incoming status property name against PARAM_STATUS_REGISTER.
        /// </summary>
        public const string PARAM_MAIN_POSITION = "MainPosition";
        public const string PARAM_MAIN_POSITION_UU = "MainPositionUU";

        public const string PARAM_VELOCITY_OF_MAIN_FEEDBACK = "VelocityOfMainFeedback";
        public const string PARAM_VELOCITY_OF_MAIN_FEEDBACK_UU = "VelocityOfMainFeedbackUU";

        public const string PARAM_ACTIVE_CURRENT = "ActiveCurrent";
        public const string PARAM_REACTIVE_CURRENT = "ReactiveCurrent";
        public const string PARAM_POSITION_ERROR = "PositionError";
        public const string PARAM_VELOCITY_ERROR = "VelocityError";
        public const string PARAM_OV2 = "OV2";
        public const string PARAM_LAST_DRIVE_FAULT = "LastDriveFault";
        public const string PARAM_PROGRAM_STATUS = "ProgramStatus";
        public const string PARAM_STATUS_REGISTER = "StatusRegister";
        public const string PARAM_MOTION_STATUS = "MotionStatus";
        public const string PARAM_VELOCITY_COMMAND = "VelocityCommand";

        public const string PARAM_CURRENT_LIMIT1 = "CurrentLimitParameter1";

        public const string PARAM_UNIT_MODE = "UnitMode";
        public const string PARAM_ACCELERATION = "Acceleration";
        public const string PARAM_DECELERATION = "Deceleration";
        public const string PARAM_STOP_DECELERATION = "StopDeceleration";
        public const string PARAM_SMOOTH_FACTOR = "SmoothFactor";
        public const string PARAM_PTP_PROFILER_SPEED = "PTPProfilerSpeed";
        public const string PARAM_DWELL_TIME = "DwellTime";
        public const string PARAM_IL1 = "IL1";
        public const string PARAM_IL2 = "IL2";
        public const string PARAM_IL3 = "IL3";
        public const string PARAM_IL4 = "IL4";
        public const string PARAM_IL5 = "IL5";
        public const string PARAM_IL6 = "IL6";
        public const string PARAM_IL14 = "IL14";
        public const string PARAM_IL15 = "IL15";
        public const string PARAM_IL16 = "IL16";
        public const string PARAM_INPUT_PORTS = "InputPorts";
        public const string PARAM_OUTPUT_PORTS = "OutputPorts";
        public const string PARAM_POSITIONING_OPTIONS = "PositioningOptions";

        public const string PARAM_AMPLITUDE_HIGH = "AmplitudeHigh";
        public const string PARAM_FREQUENCY_HIGH = "FrequencyHigh";
        public const string PARAM_AMPLITUDE_LOW = "AmplitudeLow";
        public const string PARAM_FREQUENCY_LOW = "FrequencyLow";
        public const string PARAM_OFFSET_SIGNAL = "OffsetSignal";
        public const string PARAM_SLOPE_OFFSET = "SlopeOffset";

        public const string PARAM_HOMING_METHOD = "HomingMethod";
        public const string PARAM_HOMING_OFFSET = "HomingOffset";
        public const string PARAM_HOMING_ACCELERATION = "HomingAcceleration";
        public const string PARAM_HOMING_TORQUE_LIMIT = "HomingTorqueLimit";
        public const string PARAM_HOMING_TORQUE_LIMIT_REAL_VALUE = "HomingTorqueLimitRealValue";
        public const string PARAM_HOMING_POSITION_LIMIT = "HomingPositionLimit";
        public const string PARAM_HOMING_TIME_LIMIT = "HomingTimeLimit";
        public const string PARAM_HOMING_DETECTION_TIME_LIMIT = "HomingDetectionTimeLimit";
        public const string PARAM_HOMING_DETECTION_VELOCITY_LIMIT = "HomingDetectionVelocityLimit";

        public const string PARAM_HIGH_SPEED = "HighSpeed";
        public const string PARAM_LOW_SPEED = "LowSpeed";
        public const string PARAM_STATUS_WORD = "StatusWord";

        public const string PARAM_IS_STEP = "IsStep";

        public const string PARAM_FIELDBUS_STATE = "FieldbusState";
        public const string PARAM_SINE_MODE = "SineMode";

        #endregion //const properties

        /// <summary>
        /// CA index whose value both IsDCMotor and the CA branch of the ParameterUpdated handler
        /// pass to MotorTypeHelper.IsDCMotor. It decides whether UM must be forced back to 1.
        /// </summary>
        [XmlIgnore]
        public readonly int CA_LINEAR_MOTOR_RES = 28;

        public readonly int CA_MAIN_ENCODER_BITS = 18;

        private readonly int THREAD_SLEEP = 1000;

        #region Declarations

        /// <summary>
        /// Motion settings object. Replacing it through MotionParameters raises
        /// MotionParametersChanged with the old and the new instance.
        /// </summary>
        private MotionModel _motionParameters = new MotionModel();
        /// <summary>
        /// Defaults container. It is constructed with true, told in Init to keep every default, and
        /// reinitialized from the personality whenever the target type or firmware version changes.
        /// The GetBest* lookups fall back to it when neither the live cache nor the drive can
        /// supply a value. Successful command replies are written into it as well.
        /// </summary>
        private ParametersContainer _paramsContainer = new ParametersContainer(true);
        /// <summary>
        /// Live cache of values actually read from or written to the drive. Every parameter getter
        /// checks it first. Its ParameterUpdatedEvent is wired to
        /// _paramsContainer_ParameterUpdatedEvent, and a few setters write into it directly instead
        /// of sending to the drive. ResetParams clears it so stale values are not reused after a
        /// reset.
        /// </summary>
        private ParametersContainer _upToDateParamsContainer = new ParametersContainer(false);
        /// <summary>
        /// True only while _paramsContainer_ParameterUpdatedEvent is applying a cached change.
        /// While it is set, the setters update their field and notify but skip SendParameterValue,
        /// so a value that just came from the drive is not written straight back to it.
        /// </summary>
        private bool _updateFromParamsContainer;
        /// <summary>
        /// Unit conversion models. LoadUserUnitsModels fills them at start-up and after resets, and
        /// the ZI and FC branches of the ParameterUpdated handler recompute parts of them as
        /// individual parameters change.
        /// </summary>
        private DriveDS402UnitsModel _DS402UnitsModel = new DriveDS402UnitsModel();
        private DriveDisplayUnitsModel _displayUnitsModel = new DriveDisplayUnitsModel();

        /// <summary>
        /// Typed channel to the drive, or null when disconnected. Connected, every command, the
        /// transfer methods, the recorder and the bulk-read calls all go through it. The
        /// Communication setter keeps its event subscriptions in step when it is replaced.
        /// </summary>
        private ISingleAxisCommunication _communication;

        private DeviceErrorMessage _lastErrorMessage;
        private DriveStatus _currentStatus;
        private string _firmwareVersion;
        private HardwareType _ngDriveType;
        private string _palVersion;
        private string _palDescription;
        private bool _tuningInProgress;
        private bool _feedbackInProgress;
        private uint _ws30;
        [XmlIgnore]
        private float mc;
        [XmlIgnore]
        private int bv;
        private int _iL1;
        private int _iL2;
        private int _iL3;
        private int _iL4;
        private int _iL5;
        private int _iL6;
        private int _ob1;
        private int _ob2;
        private int _ob3;
        private int _ob4;
        private int _ob5;
        private int _ob6;
        private int _ob14;
        private int _ob15;
        private int _ob16;
        private long _inputPorts;
        private int _outputPorts;
        private double _velocityError;
        private double _positionRelative;
        private double _dwellTime;
        private double _positionError;
        private float _activeCurrent;
        private float _reactiveCurrent;
        private long _lastDriveFault;
        private double _acceleration;
        private double _deceleration;
        private double _stopDeceleration;
        private int _smoothFactor;
        private float _velocityOfMainFeedback;
        private float _velocityOfMainFeedbackUU;
        private float _currentLimitParameter1;
        private int _unitMode;
        private double _ptpProfilerSpeed;
        private int _mainPosition;
        private double _mainPositionUU;
        private int _positioningOptions;
        private float _amlitudeHigh;
        private float _frequencyHigh;
        private float _amplitudeLow;
        private float _frequencyLow;
        private float _offsetSignal;
        private float _slopeOffset;
        private double mR_PositionAbsolute1;
        private double mR_PositionAbsolute2;
        private int _homingMethod;
        private int _homingOffset;
        private uint _homingAcceleration;
        /// <summary>
        /// Kept only in memory. The drive sees this limit only in the form the HomingTorqueLimit
        /// setter converts it to, HomingTorqueLimitRealValue.
        /// </summary>
        private float _homingTorqueLimit;
        private int _homingTorqueLimitRealValue;
        private int _homingPositionLimit;
        private int _homingTimeLimit;
        private float _homingDetectionVelocityLimit;
        private int _homingDetectionTimeLimit;
        private uint _highSpeed;
        private uint _lowSpeed;
        private int _statusWord;
        private int _motionStatus;
        private double _velocityCommand;
        private int _isStep;
        private float _holdingTorqueInStandStill;
        private float _torqueWhileInConstantSpeed;
        private float _torqueWhileAccelerating;
        private float _accelerationCurrentFeedForward;
        private float _velocityCurrentFeedForward;
        private float _pL1;
        private int _samplingTime;
        private int _ov2;
        private int _fieldbusState;
        private int _sineMode;
        /// <summary>
        /// Set under lock(this) in DisconnectEx. A second, concurrent disconnect sees it and
        /// returns false instead of disposing the channel twice. It is cleared when a handler
        /// cancels and at the end of every completed disconnect.
        /// </summary>
        private bool _disconnecting;
        /// <summary>
        /// Backing field of DataLoadOn. Connect forces it to false, and OnCommunicationEvent raises
        /// it only on a Connect event and lowers it on Failure, Disconnecting or Disconnect.
        /// </summary>
        private bool _loadOn;

        /// <summary>
        /// The field: target keeps the delegate fields out of binary serialization, so serializing
        /// the model does not try to serialize its subscribers. After deserialization every event
        /// starts with no handlers.
        /// </summary>
        [field: NonSerialized()]
        public event EventHandler FirmwareVersionChanged;

        [field: NonSerialized()]
        public event EventHandler ResetCalledEvent;

        [field: NonSerialized()]
        public event EventHandler LoadDriveCalledEvent;

        /// <summary>
        /// Raised by OnCurrentStatusChanged after the general PropertyChanged forward, when the
        /// status object reports a property named StatusRegister. Listeners get null EventArgs.
        /// </summary>
        [field: NonSerialized()]
        public event EventHandler StatusRegisterChangedEvent;

        /// <summary>
        /// Raised only from StopRecordingRequest. The model itself does not stop the recorder when
        /// raising it; StopRecorder is a separate call.
        /// </summary>
        [field: NonSerialized()]
        public event EventHandler RecordingStoppedEvent;

        /// <summary>
        /// Raised through OnMotionParametersChanged when MotionParameters is replaced. Handler
        /// exceptions are caught and logged there rather than reaching the caller of the setter.
        /// </summary>
        [field: NonSerialized()]
        public event MotionParametersChangeHandler MotionParametersChanged;

        /// <summary>
        /// DisconnectEx calls the handlers one at a time with a single shared CancelEventArgs. It
        /// stops at the first handler that sets Cancel, so handlers later in the list are not
        /// called for that attempt.
        /// </summary>
        [field: NonSerialized()]
        public event EventHandler<CancelEventArgs> TargetDisconnecting;

        /// <summary>
        /// Command-to-property-name maps filled once by the static constructor. The first map is
        /// keyed on DriveCommandAttribute.Name. The second is keyed on PlatName where one is given
        /// and on Name otherwise. UpdateManyParams picks one per call from IsPlatinumDrive.
        /// </summary>
        private static readonly Dictionary<string, string> goldCommandsToVariables = new Dictionary<string, string>();
        private static readonly Dictionary<string, string> platCommandsToVariables = new Dictionary<string, string>();
        private bool isPlatinum;

        /// <summary>
        /// Runs SetCommandsToVariables once when the type is first used. Because Dictionary.Add
        /// throws on a repeated key, two IDriveModel properties carrying the same command name
        /// would fail the type initializer and make every use of this class throw.
        /// </summary>
        static SingleAxisTargetModel()
        {
            SetCommandsToVariables();
        }

        /// <summary>
        /// Cached result of IsPlatinumDrive with change notification. It is refreshed by the
        /// TargetType setter and whenever the defaults container reports DeviceTypeChanged.
        /// ReadParameter and UpdateManyParams call IsPlatinumDrive directly instead of reading this
        /// flag.
        /// </summary>
        [XmlIgnore]
        public bool IsPlatinum
        {
            get
            {
                return isPlatinum;
            }
            set
            {
                isPlatinum = value;
                OnPropertyChanged("IsPlatinum");
            }
        }

        /// <summary>
        /// Returns the model itself, so a binding path that goes through SelectedDrive reaches the
        /// same instance and its properties.
        /// </summary>
        public SingleAxisTargetModel SelectedDrive
        {
            get
            {
                return this;
            }
        }

#endregion Declarations

        #region Class Property
        /// <summary>
        /// Assigning a different instance stores it and raises MotionParametersChanged with both
        /// the previous and the new model. Assigning the instance already held does nothing and
        /// raises nothing.
        /// </summary>
        public MotionModel MotionParameters
        {
            get { return _motionParameters; }
            set
            {
                if (_motionParameters != value)
                {
                    MotionModel oldMotionParameteres = _motionParameters;
                    _motionParameters = value;
                    OnMotionParametersChanged(new MotionParametersEventArgs(oldMotionParameteres, _motionParameters));
                }
            }
        }

        private bool _inHome = false;
        /// <summary>
        /// Notifies on every assignment, changed or not. While it is true, the StatusWord setter
        /// also notifies for a repeated value.
        /// </summary>
        [XmlIgnore]
        public bool InHome
        {
            get
            {
                return _inHome;
            }
            set
            {
                _inHome = value;
                NotifyPropertyChanged("InHome");
            }
        }

        private bool _forecNotify = false;
        /// <summary>
        /// When true, the parameter setters raise PropertyChanged even for an unchanged value. They
        /// still do not resend that unchanged value to the drive. The flag is never reset by this
        /// class, so the caller that sets it must clear it.
        /// </summary>
        [XmlIgnore]
        public bool ForceNotify
        {
            get
            {
                return _forecNotify;
            }
            set
            {
                _forecNotify = value;
            }
        }

        private DeviceErrorMessage _lastParameterError;
        /// <summary>
        /// Holds the device error from the last connected SendParameterValue. SendCommandCheckErr
        /// sets it to null when that send succeeds. Offline writes do not touch it, so an old error
        /// can remain after a cache-only write.
        /// </summary>
        [XmlIgnore]
        public DeviceErrorMessage LastParameterError
        {
            get
            {
                return _lastParameterError;
            }
            set
            {
                if (_lastParameterError != value)
                {
                    _lastParameterError = value;
                    OnPropertyChanged("LastParameterError");
                }
            }
        }
        
        /// <summary>
        /// True only when the channel's product info is GoldProductInfo with feedback type Resolver
        /// or AnalogSinCos. With no single-axis channel, ProductInfo is null and the result is
        /// false.
        /// </summary>
        [XmlIgnore]
        public bool IsResolverDrive
        {
            get
            {
                if (ProductInfo != null && ProductInfo is GoldProductInfo)
                {
                    var gpi = ProductInfo as GoldProductInfo;
                    return gpi.FeedbackType == GoldFeedbackType.Resolver || gpi.FeedbackType == GoldFeedbackType.AnalogSinCos;
                }

                return false;
            }
        }

        /// <summary>
        /// Exposes the defaults container itself, not a copy. Callers that write into it change
        /// what the GetBest* fallbacks return.
        /// </summary>
        [XmlIgnore]
        public ParametersContainer ParamsContainer
        {
            get
            {
                return _paramsContainer;
            }
        }

        /// <summary>
        /// Exposes the live cache itself. Writing into it from outside can raise
        /// ParameterUpdatedEvent and so change this model's properties without any drive traffic.
        /// </summary>
        [XmlIgnore]
        public ParametersContainer UpToDateParamsContainer
        {
            get
            {
                return _upToDateParamsContainer;
            }
        }

        /// <summary>
        /// Applies a value that has just landed in the up-to-date cache to the matching property,
        /// keyed by command name and index. Numbers are rendered with ToString and parsed with the
        /// current culture. There is no catch, so a parse or cast failure propagates to whoever
        /// updated the cache, while the finally still clears the flag that suppresses sending.
        /// </summary>
        void _paramsContainer_ParameterUpdatedEvent(object sender, ParameterChangedEventArgs args)
        {
            _updateFromParamsContainer = true;

            string response;
            string error;

            try
            {
            switch (args.Name)
            {
                // AC, DC, SD and SF map one-to-one to the acceleration, deceleration, stop
                // deceleration and smoothing properties. Each setter compares with its field, so
                // an unchanged value only notifies when ForceNotify is set.
                case "AC":
                    Acceleration = double.Parse(args.NewValue.ToString());
                    break;
                case "DC":
                    Deceleration = double.Parse(args.NewValue.ToString());
                    break;
                case "SD":
                    StopDeceleration = double.Parse(args.NewValue.ToString());
                    break;
                case "SF":
                    SmoothFactor = int.Parse(args.NewValue.ToString());
                    break;
                // MR feeds only DwellTime, at index 2. Other MR indices, including the ones
                // MR_PositionAbsolute1 and MR_PositionAbsolute2 are named after, are not mirrored
                // here.
                case "MR":
                    if (args.Index == 2)
                    {
                        DwellTime = double.Parse(args.NewValue.ToString());
                    }
                    break;
                // SE indices 2 to 8 map to the six sine-filter values and IsStep. Indices outside
                // that range fall through without effect. The setters for indices 2 to 7 send to
                // the drive only when IsGoldDrive is true, and here they do not send at all
                // because the flag is set.
                case "SE":
                    switch (args.Index)
                    {
                        case 2:
                            AmplitudeHigh = float.Parse(args.NewValue.ToString());
                            break;
                        case 3:
                            FrequencyHigh = float.Parse(args.NewValue.ToString());
                            break;
                        case 4:
                            AmplitudeLow = float.Parse(args.NewValue.ToString());
                            break;
                        case 5:
                            FrequencyLow = float.Parse(args.NewValue.ToString());
                            break;
                        case 6:
                            OffsetSignal = float.Parse(args.NewValue.ToString());
                            break;
                        case 7:
                            SlopeOffset = float.Parse(args.NewValue.ToString());
                            break;
                        case 8:
                            IsStep = int.Parse(args.NewValue.ToString());
                            break;
                    }
                    break;
                // OV indices 35 to 39, 55 to 57, 64 and 65 map to homing properties. Any other OV
                // index is not mirrored. The index numbers here must match what the
                // GetHoming*Command helpers address, or cache updates and property reads would
                // refer to different entries.
                case "OV":
                    switch (args.Index)
                    {
                        case 35:
                            HomingMethod = int.Parse(args.NewValue.ToString());
                            break;
                        case 36:
                            HighSpeed = uint.Parse(args.NewValue.ToString());
                            break;
                        case 37:
                            LowSpeed = uint.Parse(args.NewValue.ToString());
                            break;
                        case 38:
                            // Unlike the other cases, this one unboxes NewValue as int instead of
                            // parsing its text. A boxed value of any other type throws
                            // InvalidCastException, and a negative int turns into a large uint
                            // through the unchecked cast.
                            HomingAcceleration = (uint)(int)args.NewValue;
                            break;
                        case 39:
                            HomingOffset = int.Parse(args.NewValue.ToString());
                            break;
                        case 55:
                            HomingTorqueLimitRealValue = int.Parse(args.NewValue.ToString());
                            break;
                        case 56:
                            HomingTimeLimit = int.Parse(args.NewValue.ToString());
                            break;
                        case 57:
                            HomingPositionLimit = int.Parse(args.NewValue.ToString());
                            break;
                        case 64:
                            HomingDetectionVelocityLimit = int.Parse(args.NewValue.ToString());
                            break;
                        case 65:
                            HomingDetectionTimeLimit = int.Parse(args.NewValue.ToString());
                            break;
                    }
                    break;
                // OP and PO update OutputPorts and PositioningOptions. OutputPorts then raises the
                // OutputPorts and OB1 to OB16 notifications, so the per-bit views refresh
                // together.
                case "OP":
                    OutputPorts = int.Parse(args.NewValue.ToString());
                    break;
                case "PO":
                    PositioningOptions = int.Parse(args.NewValue.ToString());
                    break;
                // IL indices 1 to 6 update IL1 to IL6. The IL14 to IL16 names have constants but
                // no matching branch here.
                case "IL":
                    switch (args.Index)
                    {
                        case 1:
                            IL1 = int.Parse(args.NewValue.ToString());
                            break;
                        case 2:
                            IL2 = int.Parse(args.NewValue.ToString());
                            break;
                        case 3:
                            IL3 = int.Parse(args.NewValue.ToString());
                            break;
                        case 4:
                            IL4 = int.Parse(args.NewValue.ToString());
                            break;
                        case 5:
                            IL5 = int.Parse(args.NewValue.ToString());
                            break;
                        case 6:
                            IL6 = int.Parse(args.NewValue.ToString());
                            break;
                    }
                    break;
                // The UnitMode setter stores the value and writes it into the cache. If the new
                // mode is 3 or 6 while CA[28] names a DC motor, UM=1 is then written to the drive.
                // SendParamCheckErr skips that send when the cache already holds a boxed 1.
                case "UM":
                    UnitMode = int.Parse(args.NewValue.ToString());

                    // set UM=1 when motor type is dc motor and unit mode is velocity or position
                    if ((UnitMode == 3 || UnitMode == 6) && IsDCMotor())
                    {
                        SendParamCheckErr("UM", 1, out response);
                    }

                    break;
                // Here Index is the CA subscript and NewValue the new motor type. Example: CA[28]
                // set to a DC motor type while UnitMode is 6 sends UM=1. Any other CA index, or a
                // type that is not DC, changes nothing.
                case "CA":
                    var motorTypeAsInt = args.Index;

                    // set UM=1 when motor type is dc motor and unit mode is velocity or position
                    if ((motorTypeAsInt == CA_LINEAR_MOTOR_RES) && MotorTypeHelper.IsDCMotor(int.Parse(args.NewValue.ToString()))
                        && (UnitMode == 3 || UnitMode == 6))
                    {
                       SendParamCheckErr("UM", 1, out error);
                    }
                    break;
                // SP, TS and the HT, FF, PL and CL indices below map to profiler speed, sampling
                // time, holding torques, feed-forward gains, PL1 and CurrentLimitParameter1.
                // Unlisted indices are ignored.
                case "SP":
                    PTPProfilerSpeed = double.Parse(args.NewValue.ToString());
                    break;
                case "HT":
                    switch (args.Index)
                    {
                        case 1:
                            HoldingTorqueInStandStill = float.Parse(args.NewValue.ToString());
                            break;
                        case 2:
                            TorqueWhileInConstantSpeed = float.Parse(args.NewValue.ToString());
                            break;
                        case 3:
                            TorqueWhileAccelerating = float.Parse(args.NewValue.ToString());
                            break;
                    }
                    break;
                // Only FF indices 1 and 5 are mirrored, as acceleration and velocity current
                // feed-forward.
                case "FF":
                    switch (args.Index)
                    {
                        case 1:
                            AccelerationCurrentFeedForward = float.Parse(args.NewValue.ToString());
                            break;
                        case 5:
                            VelocityCurrentFeedForward = float.Parse(args.NewValue.ToString());
                            break;
                    }
                    break;
                case "PL":
                    if (args.Index == 1)
                    {
                        PL1 = float.Parse(args.NewValue.ToString());
                    }
                    break;
                // CL[1] updates CurrentLimitParameter1, whose setter writes the value back into
                // the same cache rather than sending it.
                case "CL":
                    if (args.Index == 1)
                    {
                        CurrentLimitParameter1 = float.Parse(args.NewValue.ToString());
                    }
                    break;
                case "TS":
                    SamplingTime = int.Parse(args.NewValue.ToString());
                    break;
                // Indices 3 and 4 cast the raw value to display-unit enums. Bit 4 of index 18
                // decides whether DS402 units can be used. Indices 19 and 20 are accepted and
                // ignored.
                case "ZI":
                    switch (args.Index)
                    {
                        case 3:
                            DisplayUnitsModel.PositionUnits = (PositionDisplayUnits)args.NewValue;
                            break;
                        case 4:
                            DisplayUnitsModel.VelocityUnits = (VelocityDisplayUnits)args.NewValue;
                            break;
                        case 18:
                            // BitHelper32 wraps the raw ZI[18] word; only bit 4 is looked at here,
                            // matching what LoadUserUnitsModels reads at start-up.
                            var bitHelper = new BitHelper32((int)args.NewValue);
                            DS402UnitsModel.CanUseDS402Units = bitHelper.IsBitSet(4);
                            break;
                        case 19:
                        case 20:
                            break;
                        case 21:
                        case 22:
                            // Indices 21/22 and 23/24 are two halves of one factor. Whichever half
                            // arrives, both halves are reread through GetBestParamValueAsInteger
                            // and combined by UU_Utils.Int32ToDouble, so the factor is rebuilt
                            // from the newest value of each half.
                            DisplayUnitsModel.PositionUnitsFactor = UU_Utils.Int32ToDouble(GetBestParamValueAsInteger("ZI[21]"), GetBestParamValueAsInteger("ZI[22]"));
                            break;
                        case 23:
                        case 24:
                            DisplayUnitsModel.VelocityUnitsFactor = UU_Utils.Int32ToDouble(GetBestParamValueAsInteger("ZI[23]"), GetBestParamValueAsInteger("ZI[24]"));
                            break;
                    }
                    break;
                // Indices above 12, and indices 3 and 4, are ignored. Indices up to 8 recompute
                // the position, velocity and acceleration factors. Indices 9 and 10 recompute
                // velocity and acceleration. Indices 11 and 12 recompute acceleration only.
                // Example: an FC[9] update leaves the position factor untouched.
                case "FC":
                    if (args.Index <= 12 && args.Index != 3 && args.Index != 4)
                    {
                        if (args.Index <= 8)
                            DS402UnitsModel.CalculatePositionFactor(this);
                        if (args.Index <= 10)
                            DS402UnitsModel.CalculateVelocityFactor(this);

                        DS402UnitsModel.CalculateAccelerationFactor(this);
                    }
                    break;
            }

            }
            finally
            {
                // Runs even when a parse throws, so a failed update never leaves later setter
                // calls stuck in cache-only mode.
                _updateFromParamsContainer = false;
            }
        }

/// <summary>
/// Reads CA[28] through the best-value chain: live cache, then a drive query when connected, then
/// the defaults. When nothing is known the value is 0, and the answer is whatever
/// MotorTypeHelper.IsDCMotor returns for 0.
/// </summary>
private bool IsDCMotor()
{
    var motorTypeAsInt = GetBestParamValueAsInteger("CA[28]");
    return MotorTypeHelper.IsDCMotor(motorTypeAsInt);
}

        /// <summary>
        /// Changing the target type retargets both caches to the new device type, rebuilds the
        /// defaults container from that type's personality, and only then recomputes IsPlatinum, so
        /// the flag reflects the containers' new device type.
        /// </summary>
        [XmlAttribute]
        public override TargetType TargetType
        {
            get
            {
                return _targetType;
            }
            set
            {
                _targetType = value;
                _paramsContainer.DeviceType = PersonalityUtils.GetTargetDeviceType(this);
                _upToDateParamsContainer.DeviceType = PersonalityUtils.GetTargetDeviceType(this);

                _paramsContainer.InitByPersonality();
                IsPlatinum = IsPlatinumDrive();
            }
        }

        /// <summary>
        /// Created on first read, so the getter never returns null. The setter accepts null, and
        /// the next read replaces it with a new empty message.
        /// </summary>
        [XmlIgnore]
        public DeviceErrorMessage LastErrorMessage
        {
            get
            {
                if (_lastErrorMessage == null)
                {
                    _lastErrorMessage = new DeviceErrorMessage();
                }
                return _lastErrorMessage;
            }
            set
            {
                _lastErrorMessage = value;
            }
        }

        /// <summary>
        /// Lazily created and kept subscribed, so status changes surface as this model's
        /// PropertyChanged events. The setter detaches OnCurrentStatusChanged from the old status
        /// and attaches it to the new one. Removing a freshly built delegate works because delegate
        /// equality compares target and method.
        /// </summary>
        [XmlIgnore]
        public DriveStatus CurrentStatus
        {
            get
            {
                if (_currentStatus == null)
                {
                    _currentStatus = new DriveStatus();
                    _currentStatus.PropertyChanged += new PropertyChangedEventHandler(OnCurrentStatusChanged);
                }
                return _currentStatus;
            }
            set
            {
                if (_currentStatus != null)
                {
                    _currentStatus.PropertyChanged -= new PropertyChangedEventHandler(OnCurrentStatusChanged);
                }
                _currentStatus = value;
                if (_currentStatus!=null)
                {
                    _currentStatus.PropertyChanged += new PropertyChangedEventHandler(OnCurrentStatusChanged);
                }
            }
        }

        /// <summary>
        /// Setting the version stores it in the base class and then derives FirmwareVersion from
        /// the stored base field through TargetModelUtils. That assignment refreshes
        /// FirmwareMainVersion and raises FirmwareVersionChanged when the derived text differs.
        /// </summary>
        [XmlAttribute]
        public override string Version 
        { 
            get
            {
                return base.Version;
            }
            set
            {
                base.Version = value;
                FirmwareVersion = TargetModelUtils.GetSingleAxisFirmwareVersionByVersion(_version);
            }
        }

        /// <summary>
        /// The setter is private, so the firmware text only changes through the Version setter.
        /// Equal text is ignored entirely, with no reparse and no event.
        /// </summary>
        [XmlIgnore]
        public string FirmwareVersion
        {
            get
            {
                return _firmwareVersion;
            }
            private set
            {
                if (_firmwareVersion != value)
                {
                    _firmwareVersion = value;

                    #region Set FirmwareMainVersion

                    if (value == string.Empty)
                    {
                        FirmwareMainVersion = null;
                    }
                    else
                    {
                        try
                        {
                            var values = _firmwareVersion.Trim().Split(' ', '.');

                            FirmwareMainVersion = new System.Version(
                                int.Parse(values[0]),
                                int.Parse(values[1]),
                                int.Parse(values[2]),
                                int.Parse(values[3]));
                        }
                        catch (Exception)
                        {
                            FirmwareMainVersion = null;
                        }
                    }

                    #endregion Set FirmwareMainVersion

                    // Raised only when the text actually changed, after FirmwareMainVersion has
                    // already been updated, so handlers can read the new parsed version.
                    OnFirmwareVersionChanged();
                }
            }
        }

        /// <summary>
        /// Null when the firmware text is empty or could not be parsed.
        /// IsDriveSupportYawSineCommand and RefreshPalDescription treat null explicitly.
        /// IsHasDetectionLimits and LoadUserUnitsModels compare it directly with a threshold.
        /// </summary>
        [XmlIgnore]
        public System.Version FirmwareMainVersion { get; private set; }

        [XmlIgnore]
        public HardwareType NGDriveType
        {
            get
            {
                return _ngDriveType;
            }
            set
            {
                _ngDriveType = value;
            }
        }

        /// <summary>
        /// Filled by CheckCommunicationVersion, possibly with a PB suffix, and reset to the unknown
        /// text when the version cannot be read. RefreshPalDescription copies it into
        /// PalDescription on firmware older than AddAA29.
        /// </summary>
        [XmlIgnore]
        public string PalVersion
        {
            get
            {
                return _palVersion;
            }
            set
            {
                _palVersion = value;
            }
        }

        /// <summary>
        /// Set by RefreshPalDescription from an AA[29] query, from PalVersion, from an unknown
        /// placeholder, or left empty, depending on drive kind and firmware.
        /// </summary>
        [XmlIgnore]
        public string PalDescription
        {
            get
            {
                return _palDescription;
            }
            set
            {
                _palDescription = value;
            }
        }

        /// <summary>
        /// Notifies only on an actual change. This class never sets it; it is a flag for other
        /// components.
        /// </summary>
        [XmlIgnore]
        public bool TuningInProgress
        {
            get
            {
                return _tuningInProgress;
            }
            set
            {
                if (_tuningInProgress != value)
                {
                    _tuningInProgress = value;
                    NotifyPropertyChanged("TuningInProgress");
                }
            }
        }

        /// <summary>
        /// Replacing the model notifies DS402UnitsModel. The ParameterUpdated handler and
        /// LoadUserUnitsModels write into whichever instance is current at that time.
        /// </summary>
        [XmlIgnore]
        public DriveDS402UnitsModel DS402UnitsModel
        {
            get
            {
                return _DS402UnitsModel;
            }
            set
            {
                if (_DS402UnitsModel != value)
                {
                    _DS402UnitsModel = value;
                    OnPropertyChanged("DS402UnitsModel");
                }
            }
        }

        [XmlIgnore]
        public DriveDisplayUnitsModel DisplayUnitsModel
        {
            get
            {
                return _displayUnitsModel;
            }
            set
            {
                if (_displayUnitsModel != value)
                {
                    _displayUnitsModel = value;
                    OnPropertyChanged("DisplayUnitsModel");
                }
            }
        }

        /// <summary>
        /// True only while LoadUserUnitsModels is recomputing the unit models, so a reader can tell
        /// those models are mid-update. The setter is private.
        /// </summary>
        [XmlIgnore]
        public bool UnitsInProgress { get; private set; }

        /// <summary>
        /// Notifies only on an actual change. Like TuningInProgress, it is set by other components,
        /// not by this class.
        /// </summary>
        [XmlIgnore]
        public bool FeedbackInProgress
        {
            get
            {
                return _feedbackInProgress;
            }
            set
            {
                if (_feedbackInProgress != value)
                {
                    _feedbackInProgress = value;
                    NotifyPropertyChanged("FeedbackInProgress");
                }
            }
        }

        /// <summary>
        /// ReadDriveInfo tests bit 0x00200000 of this value to decide whether the MC reading is
        /// halved, so WS30 must be known before ReadDriveInfo runs.
        /// </summary>
        [XmlAttribute]
        public uint WS30
        {
            get
            {
                return _ws30;
            }
            set
            {
                if (_ws30 != value)
                {
                    _ws30 = value;
                    OnPropertyChanged("WS30");
                }
            }
        }

        #region from generic target model

        /// <summary>
        /// XML attribute with change notification. This class only stores the name and does not
        /// derive anything from it.
        /// </summary>
        [XmlAttribute]
        public string HardwareName
        {
            get
            {
                return hardwareName;
            }
            set
            {
                if (hardwareName != value)
                {
                    hardwareName = value;
                    OnPropertyChanged("HardwareName");
                }
            }
        }

        /// <summary>
        /// Set by ReadDriveInfo from the MC parameter, halved or not depending on WS30. It notifies
        /// only when the value changes.
        /// </summary>
        [XmlAttribute]
        public float MC
        {
            get
            {
                return mc;
            }
            set
            {
                if (mc != value)
                {
                    mc = value;
                    OnPropertyChanged("MC");
                }
            }
        }

        /// <summary>
        /// Set by ReadDriveInfo from the BV parameter through the best-value chain, so offline it
        /// takes the default or 0.
        /// </summary>
        [XmlAttribute]
        public int BV
        {
            get
            {
                return bv;
            }
            set
            {
                if (this.bv != value)
                {
                    this.bv = value;
                    OnPropertyChanged("BV");
                }
            }
        }

        #endregion // from generic target model

        #endregion //Class Property

        #region Constructors

        /// <summary>
        /// Both constructors finish with Init, which wires the cache events and loads the unit
        /// models before any caller can use the instance.
        /// </summary>
        public SingleAxisTargetModel() : base()
        {
            Init();
        }

        /// <summary>
        /// An id of -1 is the default when none is given. The name goes to the base class before
        /// Init runs.
        /// </summary>
        public SingleAxisTargetModel(string name, int id = -1) : base(name)
        {
            ID = id;
            Init();
        }

        /// <summary>
        /// The order matters. The defaults container is told to keep all defaults before anything
        /// reads it. The live cache handler is attached before LoadUserUnitsModels may query or
        /// read parameters. After that, IsPlatinum follows DeviceTypeChanged of the defaults
        /// container.
        /// </summary>
        private void Init()
        {
            // Set _paramsContainer remember all default params when trying to discover devices. 
            // This prevents from drag devices and drop on drive to force user set the correct personality
            _paramsContainer.ContainsAllDefaults = true;

            // Init Pal description
            PalVersion = NotationConventions.Unknown;
            PalDescription = NotationConventions.Unknown;
            NGDriveType = HardwareType.Undefined;

            _upToDateParamsContainer.ParameterUpdatedEvent += _paramsContainer_ParameterUpdatedEvent;

            _paramsContainer.DeviceTypeChanged += _paramsContainer_DeviceTypeChanged;
            LoadUserUnitsModels();
        }

        /// <summary>
        /// Keeps IsPlatinum in step when the defaults container changes its device type outside the
        /// TargetType setter.
        /// </summary>
        void _paramsContainer_DeviceTypeChanged(object sender, EventArgs e)
        {
            IsPlatinum = IsPlatinumDrive();
        }

        /// <summary>
        /// Detaches the status and live cache handlers, runs the base dispose, and then
        /// disconnects. The disconnect still calls any TargetDisconnecting handlers, and one of
        /// them can cancel it.
        /// </summary>
        protected override void OnDispose()
        {
            if (_currentStatus != null)
            {
                _currentStatus.PropertyChanged -= new PropertyChangedEventHandler(OnCurrentStatusChanged);
            }
            _upToDateParamsContainer.ParameterUpdatedEvent -= _paramsContainer_ParameterUpdatedEvent;
            base.OnDispose();
            this.Disconnect();
        }

        #endregion Constructors

        /// <summary>
        /// IL[1] mirror. The getter reads the cache first and queries the drive on a miss, and it
        /// overwrites the field with the result, so an offline miss reads 0. The setter sends
        /// IL[1]=value unless the change came from the cache. IL2 to IL6 follow the same pattern
        /// with their own index.
        /// </summary>
        [XmlIgnore]
        public int IL1
        {
            get
            {
                _iL1 = GetValueOfParamAsInteger("IL[1]", false);
                return _iL1;
            }
            set
            {
                if (_iL1 != value)
                {
                    _iL1 = value;
                    if (!_updateFromParamsContainer)
                    {
                        SendParameterValue("IL[1]", value);
                    }
                    NotifyPropertyChanged(PARAM_IL1);
                }
            }
        }

        [XmlIgnore]
        public int IL2
        {
            get
            {
                _iL2 = GetValueOfParamAsInteger("IL[2]", false);
                return _iL2;
            }
            set
            {
                if (_iL2 != value)
                {
                    _iL2 = value;
                    if (!_updateFromParamsContainer)
                    {
                        SendParameterValue("IL[2]", value);
                    }
                    NotifyPropertyChanged(PARAM_IL2);
                }
            }
        }

        [XmlIgnore]
        public int IL3
        {
            get
            {
                _iL3 = GetValueOfParamAsInteger("IL[3]", false);
                return _iL3;
            }
            set
            {
                if (_iL3 != value)
                {
                    _iL3 = value;
                    if (!_updateFromParamsContainer)
                    {
                        SendParameterValue("IL[3]", value);
                    }
                    NotifyPropertyChanged(PARAM_IL3);
                }
            }
        }

        [XmlIgnore]
        public int IL4
        {
            get
            {
                _iL4 = GetValueOfParamAsInteger("IL[4]", false);
                return _iL4;
            }
            set
            {
                if (_iL4 != value)
                {
                    _iL4 = value;
                    if (!_updateFromParamsContainer)
                    {
                        SendParameterValue("IL[4]", value);
                    }
                    NotifyPropertyChanged(PARAM_IL4);
                }
            }
        }

        [XmlIgnore]
        public int IL5
        {
            get
            {
                _iL5 = GetValueOfParamAsInteger("IL[5]", false);
                return _iL5;
            }
            set
            {
                if (_iL5 != value)
                {
                    _iL5 = value;
                    if (!_updateFromParamsContainer)
                    {
                        SendParameterValue("IL[5]", value);
                    }
                    NotifyPropertyChanged(PARAM_IL5);
                }
            }
        }

        [XmlIgnore]
        public int IL6
        {
            get
            {
                _iL6 = GetValueOfParamAsInteger("IL[6]", false);
                return _iL6;
            }
            set
            {
                if (_iL6 != value)
                {
                    _iL6 = value;
                    if (!_updateFromParamsContainer)
                    {
                        SendParameterValue("IL[6]", value);
                    }
                    NotifyPropertyChanged(PARAM_IL6);
                }
            }
        }

        /// <summary>
        /// Reads OP and returns its bit-0 mask. A set bit reads as 1 here, while OB2 reads 2, OB5
        /// reads 16 and OB16 reads 32768. The setter does a read-modify-write: it rereads OP,
        /// changes only its own bit, and assigns OutputPorts, which sends the whole word. Only a
        /// value of exactly 1 sets the bit; any other value clears it.
        /// </summary>
        [XmlIgnore]
        public int OB1
        {
            get
            {
                // Assigning through the OutputPorts setter means that when the cached OP differs
                // from the stored field, reading an OB property also updates the field. It sends
                // OP (unless the cache is currently driving an update) and raises all OB
                // notifications.
                OutputPorts = GetValueOfParamAsInteger("OP", false);
                _ob1 = OutputPorts & 0x1;
                return _ob1;
            }
            set
            {
                if (_ob1 != value)
                {
                    _ob1 = value;
                    var ob1 = GetValueOfParamAsInteger("OP", false);
                    // Example: OP reads 0x12 and OB1 is set to 1. SetBitValue turns on bit 0,
                    // giving 0x13 (19), and OutputPorts then sends OP=19 when connected or caches
                    // it offline.
                    SetBitValue(ref ob1, 0, value == 1);
                    OutputPorts = ob1;
                    NotifyPropertyChanged("OB1");
                }
            }
        }

        [XmlIgnore]
        public int OB2
        {
            get
            {
                OutputPorts = GetValueOfParamAsInteger("OP", false); 
                _ob2 = OutputPorts & 0x2;
                return _ob2;
            }
            set
            {
                if (_ob2 != value)
                {
                    _ob2 = value;
                    var ob2 = GetValueOfParamAsInteger("OP", false);
                    SetBitValue(ref ob2, 1, value == 1);
                    OutputPorts = ob2;
                    NotifyPropertyChanged("OB2");
                }
            }
        }

        [XmlIgnore]
        public int OB3
        {
            get
            {
                OutputPorts = GetValueOfParamAsInteger("OP", false);
                _ob3 = OutputPorts & 0x4;
                return _ob3;
            }
            set
            {
                if (_ob3 != value)
                {
                    _ob3 = value;
                    var ob3 = GetValueOfParamAsInteger("OP", false);
                    SetBitValue(ref ob3, 2, value == 1);
                    OutputPorts = ob3;
                    NotifyPropertyChanged("OB3");
                }
            }
        }

        [XmlIgnore]
        public int OB4
        {
            get
            {
                OutputPorts = GetValueOfParamAsInteger("OP", false);
                _ob4 = OutputPorts & 0x8;
                return _ob4;
            }
            set
            {
                if (_ob4 != value)
                {
                    _ob4 = value;
                    var ob4 = GetValueOfParamAsInteger("OP", false);
                    SetBitValue(ref ob4, 3, value == 1);
                    OutputPorts = ob4;
                    NotifyPropertyChanged("OB4");
                }
            }
        }

        [XmlIgnore]
        public int OB5
        {
            get
            {
                OutputPorts = GetValueOfParamAsInteger("OP", false); 
                // MOTOR_ON is 0x10, which is bit 4, the same bit number the setter passes to
                // SetBitValue.
                _ob5 = OutputPorts & MOTOR_ON;
                return _ob5;
            }
            set
            {
                if (_ob5 != value)
                {
                    _ob5 = value;
                    var ob5 = GetValueOfParamAsInteger("OP", false);
                    SetBitValue(ref ob5, 4, value == 1);
                    OutputPorts = ob5;
                    NotifyPropertyChanged("OB5");
                }
            }
        }

        [XmlIgnore]
        public int OB6
        {
            get
            {
                OutputPorts = GetValueOfParamAsInteger("OP", false);
                _ob6 = OutputPorts & 0x20;
                return _ob6;
            }
            set
            {
                if (_ob6 != value)
                {
                    _ob6 = value;
                    var ob6 = GetValueOfParamAsInteger("OP", false);
                    SetBitValue(ref ob6, 5, value == 1);
                    OutputPorts = ob6;
                    NotifyPropertyChanged("OB6");
                }
            }
        }

        [XmlIgnore]
        public int OB14
        {
            get
            {
                OutputPorts = GetValueOfParamAsInteger("OP", false);
                // 0x2000 is bit 13, the same bit number the setter writes.
                _ob14 = OutputPorts & 0x2000;
                return _ob14;
            }
            set
            {
                if (_ob14 != value)
                {
                    _ob14 = value;
                    var ob14 = GetValueOfParamAsInteger("OP", false);
                    SetBitValue(ref ob14, 13, value == 1);
                    OutputPorts = ob14;
                    NotifyPropertyChanged("OB14");
                }
            }
        }

        [XmlIgnore]
        public int OB15
        {
            get
            {
                OutputPorts = GetValueOfParamAsInteger("OP", false);
                // SAFETY_1 is 0x4000, bit 14, and SAFETY_2 in OB16 is 0x8000, bit 15; each setter
                // writes the matching bit number.
                _ob15 = OutputPorts & SAFETY_1;
                return _ob15;
            }
            set
            {
                if (_ob15 != value)
                {
                    _ob15 = value;
                    var ob15 = GetValueOfParamAsInteger("OP", false);
                    SetBitValue(ref ob15, 14, value == 1);
                    OutputPorts = ob15;
                    NotifyPropertyChanged("OB15");
                }
            }
        }

        [XmlIgnore]
        public int OB16
        {
            get
            {
                OutputPorts = GetValueOfParamAsInteger("OP", false);
                _ob16 = OutputPorts & SAFETY_2;
                return _ob16;
            }
            set
            {
                if (_ob16 != value)
                {
                    _ob16 = value;
                    var ob16 = GetValueOfParamAsInteger("OP", false);
                    SetBitValue(ref ob16, 15, value == 1);
                    OutputPorts = ob16;
                    NotifyPropertyChanged("OB16");
                }
            }
        }

        [XmlIgnore]
        public double CoefficientZF6
        {
            get;
            set;
        }

        [XmlIgnore]
        public int FreeSocketNumber
        {
            get;
            set;
        }

        [XmlIgnore]
        public DriveHardwareType ProductFamily
        {
            get;
            set;
        }

        /// <summary>
        /// Held only in memory with change notification. Unlike OutputPorts, the getter never reads
        /// a parameter, and the setter never sends to the drive.
        /// </summary>
        [XmlIgnore]
        public long InputPorts
        {
            get
            {
                return _inputPorts;
            }
            set
            {
                if (_inputPorts != value)
                {
                    _inputPorts = value;
                    NotifyPropertyChanged(PARAM_INPUT_PORTS);
                }
            }

           }

        /// <summary>
        /// The getter refreshes the field from the cache, querying the drive on a miss. The setter
        /// sends OP=value unless the change came from the cache. It then raises OutputPorts and all
        /// nine OB names, because any change to the word can change every bit view.
        /// </summary>
        [XmlIgnore]
        public int OutputPorts
        {
            get
            {
                _outputPorts = GetValueOfParamAsInteger("OP", false);
                return _outputPorts;
            }
            set
            {
                if (_outputPorts != value)
                {
                _outputPorts = value;
                    if (!_updateFromParamsContainer)
                {
                        SendParameterValue("OP", _outputPorts);
                }
                    // Notifies even when the send was skipped because the change came from the
                    // cache, so bindings follow drive-side updates too.
                    NotifyOutputPortsChanged();
            }

        }
         }

        [XmlIgnore]
        public bool[] Inputs
        {
            get;
            set;
        }

        [XmlIgnore]
        public bool[] Outputs
        {
            get;
            set;
        }

        [XmlIgnore]
        public int JogVelocity
        {
            get;
            set;
        }

        /// <summary>
        /// Held only in memory. ReadParameter and bulk updates assign it through reflection, and
        /// ReadParameter reads VE only while UnitMode is 2.
        /// </summary>
        [XmlIgnore]
        public double VelocityError 
        {
            get
            {
                return _velocityError;
            }
            set
            {
                if (_velocityError != value)
                {
                    _velocityError = value;
                    NotifyPropertyChanged(PARAM_VELOCITY_ERROR);
                }
            }
        }

        [XmlIgnore]
        public double PositionAbsolute 
        { 
            get;
            set;
        }

        /// <summary>
        /// Held only in memory with change notification. ForceNotify lets a repeated value notify
        /// again.
        /// </summary>
        [XmlIgnore]
        public double PositionRelative 
        { 
            get
            {
                return _positionRelative;
            }
            set
            {
                if (_positionRelative != value)
                {
                    _positionRelative = value;
                    NotifyPropertyChanged("PositionRelative");
                }
                else
                {
                    // add notification even if the value has not changed FOR DOWNLOAD
                    if (ForceNotify)
                    {
                        NotifyPropertyChanged("PositionRelative");
                    }
                }
            }
        }

        [XmlIgnore]
        public int RepetitiveMode 
        {
            get;
            set;
        }

        /// <summary>
        /// MR[2] is read from the cache or the drive only when IsGoldOrPlatDrive is true. On other
        /// targets the getter returns the last stored value. The setter sends MR[2] regardless of
        /// target type, unless the change came from the cache.
        /// </summary>
        [XmlIgnore]
        public double DwellTime
        {
            get
            {
                if (IsGoldOrPlatDrive())
                {
                    _dwellTime = GetValueOfParamAsDouble("MR[2]", false);
                }

                return _dwellTime;
            }
            set
            {
                if (_dwellTime != value)
                {
                    _dwellTime = value;
                    if (!_updateFromParamsContainer)
                    {
                        SendParameterValue("MR[2]", _dwellTime);
                }
                    NotifyPropertyChanged(PARAM_DWELL_TIME);
                }
                else
                {
                    // add notification even if the value has not changed FOR DOWNLOAD
                    if (ForceNotify)
                    {
                        NotifyPropertyChanged(PARAM_DWELL_TIME);
                    }
                }
            }
        }

        [XmlIgnore]
        public double PositionError 
        {
            get
            {
                return _positionError;
            }
            set
            {
                if (_positionError != value)
                {
                    _positionError = value;
                    NotifyPropertyChanged(PARAM_POSITION_ERROR);
                }
            }
        }

        [XmlIgnore]
        public float ActiveCurrent 
        { 
            get
            {
                return _activeCurrent;
            }
            set
            {
                if (_activeCurrent != value)
                {
                    _activeCurrent = value;
                    NotifyPropertyChanged(PARAM_ACTIVE_CURRENT);
                }
            }
        }

        [XmlIgnore]
        public float ReactiveCurrent 
        {
            get
            {
                return _reactiveCurrent;
            }
            set
            {
                if (_reactiveCurrent != value)
                {
                    _reactiveCurrent = value;
                    NotifyPropertyChanged(PARAM_REACTIVE_CURRENT);
                }
            }
        }

        [XmlIgnore]
        public long LastDriveFault 
        {
            get
            {
                return _lastDriveFault;
            }
            set
            {
                if (_lastDriveFault != value)
                {
                    _lastDriveFault = value;
                    NotifyPropertyChanged(PARAM_LAST_DRIVE_FAULT);
                }
            }
        }

        /// <summary>
        /// Stored in CurrentStatus as the ProgramStatus enum. A changed value first publishes
        /// TargetModelStatusChangesEvent through the Messenger and then stores the value. An
        /// unchanged value is stored again without publishing.
        /// </summary>
        [XmlIgnore]
        public int ProgramStatus
        {
            get
            {
                return (int)CurrentStatus.ProgramStatus;
            }
            set
            {
                ProgramStatus progStatus = (ProgramStatus)value;
                // The comparison uses the value already in CurrentStatus, so the event is
                // published before the new status is written.
                if (CurrentStatus.ProgramStatus != progStatus)
                {
                    Messenger.Instance.GetEvent<TargetModelStatusChangesEvent>().Publish(new TargetModelStatusChangesData() { Target = this, Change = TargetModelStatusChangesData.ChangeType.ProgramStatus});
                }
                CurrentStatus.ProgramStatus = progStatus;
            }
        }

        /// <summary>
        /// Proxy to CurrentStatus.MotorIsEnabled. GetMotorStatus writes it after each query,
        /// including false when offline.
        /// </summary>
        [XmlIgnore]
        public bool MotorStatus
        {
            get
            {
                return CurrentStatus.MotorIsEnabled;
            }
            set
            {
                CurrentStatus.MotorIsEnabled = value;
            }
        }

        /// <summary>
        /// AC mirror. The getter reads the cache first and the drive on a miss. The setter sends
        /// AC=value unless the change came from the cache. DC, SD, SF, SP and PO follow the same
        /// pattern with their own command.
        /// </summary>
        [XmlIgnore]
        public double Acceleration 
        {
            get
            {
                _acceleration = GetValueOfParamAsDouble("AC", false);
                return _acceleration;
            }
            set
            {
                if (_acceleration != value)
                {
                    _acceleration = value;
                    if (!_updateFromParamsContainer)
                    {
                        SendParameterValue("AC", _acceleration);
                    }
                    NotifyPropertyChanged(PARAM_ACCELERATION);
                }
                else
                {
                    // add notification even if the value has not changed FOR DOWNLOAD
                    if (ForceNotify)
                    {
                        NotifyPropertyChanged(PARAM_ACCELERATION);
                    }
                }
            }
        }

        /// <summary>
        /// DC mirror with the same cache-first getter and send-unless-from-cache setter as
        /// Acceleration.
        /// </summary>
        [XmlIgnore]
        public double Deceleration 
        {
            get
            {
                _deceleration = GetValueOfParamAsDouble("DC", false);
                return _deceleration;
            }
            set
            {
                if (_deceleration != value)
                {
                    _deceleration = value;
                    if (!_updateFromParamsContainer)
                    {
                        SendParameterValue("DC", _deceleration);
                    }
                    NotifyPropertyChanged(PARAM_DECELERATION);
                }
                else
                {
                    // add notification even if the value has not changed FOR DOWNLOAD
                    if (ForceNotify)
                    {
                        NotifyPropertyChanged(PARAM_DECELERATION);
                    }
                }
            }
        }

        /// <summary>
        /// Proxy to CurrentStatus.StatusRegister. OnCommunicationEvent writes -1 on every
        /// communication event. ReadParameter uses bit 6 of it to decide whether the MF read is
        /// needed.
        /// </summary>
        [XmlIgnore]
        public int StatusRegister
        {
            get
            {
                return CurrentStatus.StatusRegister;
            }
            set
            {
                CurrentStatus.StatusRegister = value;
            }
        }

        /// <summary>
        /// SD mirror with the same cache-first getter and send-unless-from-cache setter as
        /// Acceleration.
        /// </summary>
        [XmlIgnore]
        public double StopDeceleration 
        {
            get
            {
                _stopDeceleration = GetValueOfParamAsDouble("SD", false);
                return _stopDeceleration;
            }
            set
            {
                if (_stopDeceleration != value)
                {
                    _stopDeceleration = value;
                    if (!_updateFromParamsContainer)
                    {
                        SendParameterValue("SD", _stopDeceleration);
                    }
                    NotifyPropertyChanged(PARAM_STOP_DECELERATION);
                }
                else
                {
                    // add notification even if the value has not changed FOR DOWNLOAD
                    if (ForceNotify)
                    {
                        NotifyPropertyChanged(PARAM_STOP_DECELERATION);
                    }
                }
            }
        }

        /// <summary>
        /// SF mirror, read as an integer. The ParameterUpdated handler parses SF with int.Parse, so
        /// a fractional reply would throw there.
        /// </summary>
        [XmlIgnore]
        public int SmoothFactor 
        {
            get
            {
                _smoothFactor = GetValueOfParamAsInteger("SF", false);
                return _smoothFactor;
            }
            set
            {
                if (_smoothFactor != value)
                {
                    _smoothFactor = value;
                    if (!_updateFromParamsContainer)
                    {
                        SendParameterValue("SF", _smoothFactor);
                    }
                    NotifyPropertyChanged(PARAM_SMOOTH_FACTOR);
                }
                else
                {
                    // add notification even if the value has not changed FOR DOWNLOAD
                    if (ForceNotify)
                    {
                        NotifyPropertyChanged(PARAM_SMOOTH_FACTOR);
                    }
                }
            }
        }

        /// <summary>
        /// Held only in memory. It is filled by reflection from single or bulk reads, and its
        /// user-unit counterpart below is a separate field.
        /// </summary>
        [XmlIgnore]
        public float VelocityOfMainFeedback 
        {
            get
            {
                return _velocityOfMainFeedback;
            }
            set
            {
                if (_velocityOfMainFeedback != value)
                {
                    _velocityOfMainFeedback = value;
                    NotifyPropertyChanged(PARAM_VELOCITY_OF_MAIN_FEEDBACK);
                }
            }
        }

        [XmlIgnore]
        public float VelocityOfMainFeedbackUU
        {
            get
            {
                return _velocityOfMainFeedbackUU;
            }
            set
            {
                if (_velocityOfMainFeedbackUU != value)
                {
                    _velocityOfMainFeedbackUU = value;
                    NotifyPropertyChanged(PARAM_VELOCITY_OF_MAIN_FEEDBACK_UU);
                }
            }
        }

        /// <summary>
        /// Unlike most parameter setters, this one does not send to the drive. It writes the new
        /// value into the live cache, so later reads and the HomingTorqueLimit conversion use it.
        /// UnitMode, IsStep, PL1 and SamplingTime do the same.
        /// </summary>
        [XmlIgnore]
        public float CurrentLimitParameter1
        {
            get
            {
                _currentLimitParameter1 = (float)GetValueOfParamAsDouble("CL[1]", false);
                return _currentLimitParameter1;
            }

            set
            {
                if (_currentLimitParameter1 != value)
                {
                    _currentLimitParameter1 = value;
                    // Writing into the live cache can trigger the CL branch of the
                    // ParameterUpdated handler. That branch assigns the same value again, which
                    // the equality check above stops.
                    _upToDateParamsContainer.UpdateParamByFullName("CL[1]", value);
                    NotifyPropertyChanged(PARAM_CURRENT_LIMIT1);
                }
            }
        }

        [XmlIgnore]
        public float TorqueCommand { get; set; }

        /// <summary>
        /// UM mirror. Reads come from the cache or the drive. Writes only update the cache, and the
        /// UM branch of the ParameterUpdated handler decides whether UM=1 must be sent because of a
        /// DC motor.
        /// </summary>
        [XmlIgnore]
        public int UnitMode
        {
            get
            {
                _unitMode = GetValueOfParamAsInteger("UM", false);
                return _unitMode;
            }
            set
            {
                if (_unitMode != value)
                {
                    _unitMode = value;
                    // The new mode goes into the cache immediately, so the DC-motor check and
                    // ReadParameter's VE and PE decisions see it without waiting for a drive
                    // reply.
                    _upToDateParamsContainer.UpdateParamByFullName("UM", value);
                    NotifyPropertyChanged(PARAM_UNIT_MODE);
                }
                else
                {
                    // add notification even if the value has not changed FOR DOWNLOAD
                    if (ForceNotify)
                    {
                        NotifyPropertyChanged(PARAM_UNIT_MODE);
                    }

                }
            }
        }

        /// <summary>
        /// SP mirror with the same cache-first getter and send-unless-from-cache setter as
        /// Acceleration.
        /// </summary>
        [XmlIgnore]
        public double PTPProfilerSpeed
        {
            get
            {
                _ptpProfilerSpeed = GetValueOfParamAsDouble("SP", false);
                return _ptpProfilerSpeed;
            }
            set
            {
                if (_ptpProfilerSpeed != value)
                {
                    _ptpProfilerSpeed = value;
                    if (!_updateFromParamsContainer)
                    {
                        SendParameterValue("SP", _ptpProfilerSpeed);
                    }
                    NotifyPropertyChanged(PARAM_PTP_PROFILER_SPEED);
                }
                else
                {
                    // add notification even if the value has not changed FOR DOWNLOAD
                    if (ForceNotify)
                    {
                        NotifyPropertyChanged(PARAM_PTP_PROFILER_SPEED);
                    }
                }
            }
        }

        /// <summary>
        /// Held only in memory. It is set by reflection from drive reads, with no cache or drive
        /// access in its accessors.
        /// </summary>
        [XmlIgnore]
        public int MainPosition
        {
            get
            {
                return _mainPosition;
            }
            set
            {
                if (_mainPosition != value)
                {
                    _mainPosition = value;
                    NotifyPropertyChanged(PARAM_MAIN_POSITION);
                }
            }
        }

        [XmlIgnore]
        public double MainPositionUU
        {
            get
            {
                return _mainPositionUU;
            }
            set
            {
                if (_mainPositionUU != value)
                {
                    _mainPositionUU = value;
                    NotifyPropertyChanged(PARAM_MAIN_POSITION_UU);
                }
            }
        }

        [XmlIgnore]
        public int EncCounts
        {
            get;
            set;
        }

        [XmlIgnore]
        public int CountElecRev
        {
            get;
            set;
        }

        [XmlIgnore]
        public bool LinearMotor
        {
            get;
            set;
        }

        /// <summary>
        /// Reads one IDriveModel property from the drive. The property's DriveCommandAttribute
        /// gives the command, which is replaced by PlatName on Platinum drives when one is set. A
        /// property without the attribute is skipped. The reply is converted to the property type
        /// and assigned through the property setter, so the usual notify and change logic runs.
        /// Conversion failures are only logged.
        /// </summary>
        public void ReadParameter(string propertyName)
        {
            // find the ICommand
            PropertyInfo property = this.GetType().GetInterface("IDriveModel").GetProperty(propertyName);

            string res;
            string err;

            DriveCommandAttribute[] attributes = (DriveCommandAttribute[])property.GetCustomAttributes(typeof(DriveCommandAttribute), true);
            if (attributes != null && attributes.Length > 0)
            {
                // Only the first DriveCommandAttribute is used when several are present, the same
                // rule SetCommandsToVariables follows.
                string cmd = attributes[0].Name;

                if (IsPlatinumDrive() && !string.IsNullOrEmpty(attributes[0].PlatName))
                {
                    cmd = attributes[0].PlatName;
                }

                // UM is read under _parameterMonitor so it cannot interleave with the UM entry of
                // UpdateManyParams. This path converts with the current culture, while the general
                // path below uses the invariant culture.
                if ("UM".Equals(cmd))
                {
                    bool lockTaken = false;
                    try
                    {
                        Monitor.Enter(_parameterMonitor, ref lockTaken);

                        if (SendCommandCheckErr(cmd, out res, out err, TIMEOUT) && !string.IsNullOrWhiteSpace(res))
                        {
                            try
                            {
                                // Assigning through reflection calls the UnitMode setter, which
                                // also writes the value into the live cache.
                                property.SetValue(this, Convert.ChangeType(res, property.PropertyType), null);
                            }
                            catch (Exception ex)
                            {
                                log.Error("Type conversion failed: " + ex.Message);
                            }
                        }
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            Monitor.Exit(_parameterMonitor);
                        }
                    }
                }
                else
                {
                    // Skip reading some parameters (these parameters will be read together with the relevant parameters)
                    switch (cmd)
                    {
                        // MF is read only when bit 6 of the status register is set or the status
                        // shows an error; otherwise the call returns without any drive traffic.
                        case "MF": // Motor Status
                            if (!new BitHelper32(this.StatusRegister).IsBitSet(6) && !this.CurrentStatus.ErrorStatus)
                                return;
                            break;
                        // VE is read only in unit mode 2 and PE only outside it. UnitMode comes
                        // from the cache, so deciding can itself cost a UM query on a cache miss.
                        case "VE": // Velocity Error
                            if (this.UnitMode != 2) // If the drive is not in Velocity Unit Mode
                                return;
                            break;
                        case "PE": // Position Error
                            if (this.UnitMode == 2) // If the drive is in Velocity Unit Mode
                                return;
                            break;
                    }

                    // Read data
                    if (SendCommandCheckErr(cmd, out res, out err, TIMEOUT) && string.IsNullOrWhiteSpace(res) == false)
                    {
                        // The invariant culture makes a reply such as "1.5" convert to 1.5
                        // regardless of the machine's decimal separator. A reply that does not fit
                        // the property type is logged, and the property keeps its value.
                        try
                        {
                            property.SetValue(this, Convert.ChangeType(res, property.PropertyType, System.Globalization.CultureInfo.InvariantCulture), null);
                        }
                        catch (Exception ex)
                        {
                            log.Error(string.Format("Type conversion of command {0} (response {1}) failed: {2}", cmd, res, ex.Message));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies a bulk result keyed by command name. The map is chosen per call from
        /// IsPlatinumDrive. Keys with no mapped property are ignored. Each value goes through the
        /// property setter with invariant-culture conversion, so notifications and cache writes
        /// behave as for a single read.
        /// </summary>
        public void UpdateManyParams(Dictionary<string, object> result)
        {
            Dictionary<string, string> commandsToVariables = IsPlatinumDrive() ? platCommandsToVariables : goldCommandsToVariables;

            foreach (var cmnd in result)
            {
                if (commandsToVariables.ContainsKey(cmnd.Key))
                {
                    string variable = commandsToVariables[cmnd.Key];
                    var property = this.GetType().GetInterface("IDriveModel").GetProperty(variable);
                    // The UM entry is applied under _parameterMonitor. The continue skips the
                    // unlocked assignment below, and the finally still releases the lock before
                    // the loop moves to the next entry.
                    if (cmnd.Key.Equals("UM"))
                    {
                        bool lockTaken = false;
                        try
                        {
                            Monitor.Enter(_parameterMonitor, ref lockTaken);
                            SetValueOfTargetModelProperty(property, cmnd);
                            continue;
                        }
                        finally
                        {
                            if (lockTaken)
                            {
                                Monitor.Exit(_parameterMonitor);
                            }
                        }
                    }

                    SetValueOfTargetModelProperty(property, cmnd);
                }
            }
        }

        /// <summary>
        /// Walks every readable IDriveModel property and records the first DriveCommandAttribute.
        /// Example: a property with Name X and PlatName Y maps X to it in the first map and Y in
        /// the second. With no PlatName, both maps use X.
        /// </summary>
        private static void SetCommandsToVariables()
        {
            foreach (var fieldInfo in typeof(IDriveModel).GetProperties())
            {
                if (fieldInfo.CanRead)
                {
                    DriveCommandAttribute[] attributes = (DriveCommandAttribute[])fieldInfo.GetCustomAttributes(typeof(DriveCommandAttribute), true);
                    if (attributes.Length > 0)
                    {
                        goldCommandsToVariables.Add(attributes[0].Name, fieldInfo.Name);
                        // An empty PlatName counts as absent, so the second map falls back to the
                        // plain command name.
                        platCommandsToVariables.Add(!string.IsNullOrEmpty(attributes[0].PlatName) ? attributes[0].PlatName : attributes[0].Name, fieldInfo.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Null values leave the property untouched. Conversion uses the invariant culture, and a
        /// failure is logged while the property keeps its value. The setter called here may send to
        /// the drive, because this path does not set _updateFromParamsContainer.
        /// </summary>
        private void SetValueOfTargetModelProperty(PropertyInfo property, KeyValuePair<string, object> cmnd)
        {
            if (cmnd.Value == null)
            {
                return;
            }

            try
            {
                property.SetValue(this, Convert.ChangeType(cmnd.Value, property.PropertyType, System.Globalization.CultureInfo.InvariantCulture), null);
            }
            catch (Exception ex)
            {
                log.Error("Type conversion failed: " + ex.Message);
            }
        }

        #region Filter Data

        /// <summary>
        /// PO mirror, read as an integer, with the same cache-first getter and
        /// send-unless-from-cache setter as Acceleration.
        /// </summary>
        [XmlIgnore]
        public int PositioningOptions
        {
            get
            {
                _positioningOptions = GetValueOfParamAsInteger("PO", false);
                return _positioningOptions;
            }
            set
            {
                if (_positioningOptions != value)
                {
                    _positioningOptions = value;
                    if (!_updateFromParamsContainer)
                    {
                        SendParameterValue("PO", _positioningOptions);
                    }
                    NotifyPropertyChanged(PARAM_POSITIONING_OPTIONS);
                }
            }
        }

        // Condition filter
        [XmlIgnore]
        public float AmplitudeHigh
        {
            // SE[2] to SE[7] are used only when IsGoldDrive is true. On other targets the getter
            // returns the stored field, and the setter updates and notifies without sending. The
            // getter goes through the best-value chain and parses the result's text with the
            // current culture.
            get
            {
                if (IsGoldDrive())
                {
                    _amlitudeHigh = float.Parse(GetBestValueOfParamByFullName("SE[2]").ToString());
                }

                return _amlitudeHigh;
            }
            set
            {
                if (_amlitudeHigh != value)
                {
                    _amlitudeHigh = value;
                    // Both conditions must hold to send: the change did not come from the cache,
                    // and IsGoldDrive is true. The same rule guards SE[3] to SE[7] below.
                    if (!_updateFromParamsContainer && IsGoldDrive())
                    {
                        SendParameterValue("SE[2]", _amlitudeHigh);
                    }
                    NotifyPropertyChanged(PARAM_AMPLITUDE_HIGH);
                }
            }
        }

        [XmlIgnore]
        public float FrequencyHigh
        {
            get
            {
                if (IsGoldDrive())
                {
                    _frequencyHigh = float.Parse(GetBestValueOfParamByFullName("SE[3]").ToString());
                }
                return _frequencyHigh;
            }
            set
            {
                if (_frequencyHigh != value)
                {
                    _frequencyHigh = value;
                    if (!_updateFromParamsContainer && IsGoldDrive())
                    {
                        SendParameterValue("SE[3]", _frequencyHigh);
                    }
                    NotifyPropertyChanged(PARAM_FREQUENCY_HIGH);
                }
            }
        }

        [XmlIgnore]
        public float AmplitudeLow
        {
            get
            {
                if (IsGoldDrive())
                {
                    _amplitudeLow = float.Parse(GetBestValueOfParamByFullName("SE[4]").ToString());
                }

                return _amplitudeLow;
            }

            set
            {
                if (_amplitudeLow != value)
                {
                    _amplitudeLow = value;
                    if (!_updateFromParamsContainer && IsGoldDrive())
                    {
                        SendParameterValue("SE[4]", _amplitudeLow);
                    }
                    NotifyPropertyChanged(PARAM_AMPLITUDE_LOW);
                }
            }
        }

        [XmlIgnore]
        public float FrequencyLow
        {
            get
            {
                if (IsGoldDrive())
                {
                    _frequencyLow = float.Parse(GetBestValueOfParamByFullName("SE[5]").ToString());
                }
                return _frequencyLow;
            }
            set
            {
                if (_frequencyLow != value)
                {
                    _frequencyLow = value;
                    if (!_updateFromParamsContainer && IsGoldDrive())
                    {
                        SendParameterValue("SE[5]", _frequencyLow);
                    }
                    NotifyPropertyChanged(PARAM_FREQUENCY_LOW);
                }
            }
        }

        [XmlIgnore]
        public float OffsetSignal
        {
            get
            {
                if (IsGoldDrive())
                {
                    _offsetSignal = float.Parse(GetBestValueOfParamByFullName("SE[6]").ToString());
                }
                return _offsetSignal;
            }
            set
            {
                if (_offsetSignal != value)
                {
                    _offsetSignal = value;
                    if (!_updateFromParamsContainer && IsGoldDrive())
                    {
                        SendParameterValue("SE[6]", _offsetSignal);
                    }
                    NotifyPropertyChanged(PARAM_OFFSET_SIGNAL);
                }
            }
        }

        [XmlIgnore]
        public float SlopeOffset
        {
            get
            {
                if (IsGoldDrive())
                {
                    _slopeOffset = float.Parse(GetBestValueOfParamByFullName("SE[7]").ToString());
                }
                return _slopeOffset;
            }
            set
            {
                if (_slopeOffset != value)
                {
                    _slopeOffset = value;
                    if (!_updateFromParamsContainer && IsGoldDrive())
                    {
                        SendParameterValue("SE[7]", _slopeOffset);
                    }
                    NotifyPropertyChanged(PARAM_SLOPE_OFFSET);
                }
            }
        }

        /// <summary>
        /// Raises change notifications for the six SE-backed properties without reading or sending
        /// anything. Bindings re-run the getters, which on Gold targets reread the cache.
        /// </summary>
        public void NotifySineParameters()
        {
            NotifyPropertyChanged(PARAM_AMPLITUDE_HIGH);
            NotifyPropertyChanged(PARAM_FREQUENCY_HIGH);
            NotifyPropertyChanged(PARAM_AMPLITUDE_LOW);
            NotifyPropertyChanged(PARAM_FREQUENCY_LOW);
            NotifyPropertyChanged(PARAM_OFFSET_SIGNAL);
            NotifyPropertyChanged(PARAM_SLOPE_OFFSET);
        }

        /// <summary>
        /// Plain stored values with no cache, drive access or notification.
        /// </summary>
        [XmlIgnore]
        public double MR_PositionAbsolute1
        {
            get
            {
                return mR_PositionAbsolute1;
            }
            set
            {
                mR_PositionAbsolute1 = value;
            }
        }

        [XmlIgnore]
        public double MR_PositionAbsolute2
        {
            get
            {
                return mR_PositionAbsolute2;
            }
            set
            {
                mR_PositionAbsolute2 = value;
            }
        }

        #region Homing

        /// <summary>
        /// The homing properties take their command names from the GetHoming*Command helpers, so
        /// the same property addresses whatever command those return for the current drive. Reads
        /// hit the cache or the drive only when IsGoldOrPlatDrive is true; otherwise the last
        /// stored value is returned.
        /// </summary>
        [XmlIgnore]
        public int HomingMethod
        {
            get
            {
                if (IsGoldOrPlatDrive())
                {
                    // The command name is resolved on every read and write, so a change in drive
                    // type takes effect without rebuilding the model.
                    _homingMethod = GetValueOfParamAsInteger(GetHomingMethodCommand(), false);
                }
                return _homingMethod;
            }
            set
            {
                if (_homingMethod != value)
                {
                    _homingMethod = value;
                    if (!_updateFromParamsContainer)
                    {
                        SendParameterValue(GetHomingMethodCommand(), _homingMethod);
                    }
                    NotifyPropertyChanged(PARAM_HOMING_METHOD);
                }
                else
                {
                    //add notification even if the value has not changed FOR DOWNLOAD
                    if (ForceNotify)
                    {
                        NotifyPropertyChanged(PARAM_HOMING_METHOD);
                    }
                }
            }
        }

        /// <summary>
        /// Homing offset mirror with the same rules as HomingMethod: cache or drive reads only when
        /// IsGoldOrPlatDrive is true, and send-unless-from-cache on write.
        /// </summary>
        [XmlIgnore]
        public int HomingOffset
        {
            get
            {
                if (IsGoldOrPlatDrive())
                {
                    _homingOffset = GetValueOfParamAsInteger(GetHomingOffsetCommand(), false);
                }
                return _homingOffset;
            }
            set
            {
                if (_homingOffset != value)
                {
                    _homingOffset = value;
                    if (!_updateFromParamsContainer)
                    {
                        SendParameterValue(GetHomingOffsetCommand(), _homingOffset);
                    }
                    NotifyPropertyChanged(PARAM_HOMING_OFFSET);
                }
                else
                {
                    //add notification even if the value has not changed FOR DOWNLOAD
                    if (ForceNotify)
                    {
                        NotifyPropertyChanged(PARAM_HOMING_OFFSET);
                    }
                }
            }
        }

        /// <summary>
        /// The integer read is cast to uint without a range check, so a cached negative value reads
        /// as a large unsigned number.
        /// </summary>
        [XmlIgnore]
        public uint HomingAcceleration
        {
            get
            {
                if (IsGoldOrPlatDrive())
                {
                    _homingAcceleration = (uint)GetValueOfParamAsInteger(GetHomingAccelerationCommand(), false);
                }
                return _homingAcceleration;
            }
            set
            {
                
                if (_homingAcceleration != value)
                {
                    _homingAcceleration = value;
                    if (!_updateFromParamsContainer)
                    {
                        SendParameterValue(GetHomingAccelerationCommand(), _homingAcceleration);
                    }
                    NotifyPropertyChanged(PARAM_HOMING_ACCELERATION);
                }
                else
                {
                    //add notification even if the value has not changed FOR DOWNLOAD
                    if (ForceNotify)
                    {
                        NotifyPropertyChanged(PARAM_HOMING_ACCELERATION);
                    }
                }
            }
        }

        /// <summary>
        /// Always stores, recomputes and notifies, with no equality check. The real value is limit
        /// / CL[1] * 1000, truncated to int. Example: a limit of 2.5 with CL[1] = 5.0 gives 500,
        /// which the HomingTorqueLimitRealValue setter sends when it differs from its field.
        /// </summary>
        [XmlIgnore]
        public float HomingTorqueLimit
        {
            get
            {
                return _homingTorqueLimit;
            }
            set
            {
                _homingTorqueLimit = value;
                HomingTorqueLimitRealValue = (int)((_homingTorqueLimit / GetValueOfParamAsDouble("CL[1]", false)) * 1000);
                NotifyPropertyChanged(PARAM_HOMING_TORQUE_LIMIT);
            }
        }

        /// <summary>
        /// Homing torque limit as the drive holds it, read and written through
        /// GetHomingTorqueLimitCommand. The ParameterUpdated handler fills it from OV[55], and the
        /// HomingTorqueLimit setter derives it.
        /// </summary>
        [XmlIgnore]
        public int HomingTorqueLimitRealValue
        {
            get
            {
                if (IsGoldOrPlatDrive())
                {
                    _homingTorqueLimitRealValue = GetValueOfParamAsInteger(GetHomingTorqueLimitCommand(), false);
                }
                return _homingTorqueLimitRealValue;
            }
            set
            {
                if (_homingTorqueLimitRealValue != value)
                {
                    _homingTorqueLimitRealValue = value;
                    if (!_updateFromParamsContainer)
                    {
                        SendParameterValue(GetHomingTorqueLimitCommand(), _homingTorqueLimitRealValue);
                    }
                    NotifyPropertyChanged(PARAM_HOMING_TORQUE_LIMIT_REAL_VALUE);
                }
                else
                {
                    //add notification even if the value has not changed FOR DOWNLOAD
                    if (ForceNotify)
                    {
                        NotifyPropertyChanged(PARAM_HOMING_TORQUE_LIMIT_REAL_VALUE);
                    }
                }
            }
        }

        /// <summary>
        /// Homing position limit mirror with the same rules as HomingMethod.
        /// </summary>
        [XmlIgnore]
        public int HomingPositionLimit
        {
            get
            {
                if (IsGoldOrPlatDrive())
                {
                    _homingPositionLimit = GetValueOfParamAsInteger(GetHomingPositionLimitCommand(), false);
                }
                return _homingPositionLimit;
            }
            set
            {
                if (_homingPositionLimit != value)
                {
                    _homingPositionLimit = value;
                    if (!_updateFromParamsContainer)
                    {
                        SendParameterValue(GetHomingPositionLimitCommand(), _homingPositionLimit);
                    }
                    NotifyPropertyChanged(PARAM_HOMING_POSITION_LIMIT);
                }
                else
                {
                    //add notification even if the value has not changed FOR DOWNLOAD
                    if (ForceNotify)
                    {
                        NotifyPropertyChanged(PARAM_HOMING_POSITION_LIMIT);
                    }
                }
            }
        }

        /// <summary>
        /// Homing time limit mirror with the same rules as HomingMethod.
        /// </summary>
        [XmlIgnore]
        public int HomingTimeLimit
        {
            get
            {
                if (IsGoldOrPlatDrive())
                {
                    _homingTimeLimit = GetValueOfParamAsInteger(GetHomingTimeLimitCommand(), false);
                }
                return _homingTimeLimit;
            }
            set
            {
                if (_homingTimeLimit != value)
                {
                    _homingTimeLimit = value;
                    if (!_updateFromParamsContainer)
                    {
                        SendParameterValue(GetHomingTimeLimitCommand(), _homingTimeLimit);
                    }
                    NotifyPropertyChanged(PARAM_HOMING_TIME_LIMIT);
                }
                else
                {
                    //add notification even if the value has not changed FOR DOWNLOAD
                    if (ForceNotify)
                    {
                        NotifyPropertyChanged(PARAM_HOMING_TIME_LIMIT);
                    }
                }
            }
        }

        /// <summary>
        /// Read as an integer and widened to float. The detection limits are read whenever
        /// IsHasDetectionLimits is true, which includes every offline case. Offline, the read then
        /// comes from the cache alone and gives 0 on a miss.
        /// </summary>
        [XmlIgnore]
        public float HomingDetectionVelocityLimit
        {
            get
            {
                if (IsHasDetectionLimits())
                {
                    _homingDetectionVelocityLimit = GetValueOfParamAsInteger(GetHomingDetectionVelocityLimitCommand(), false);
                }
                return _homingDetectionVelocityLimit;
            }
            set
            {
                if (_homingDetectionVelocityLimit != value)
                {
                    _homingDetectionVelocityLimit = value;
                    if (!_updateFromParamsContainer)
                    {
                        SendParameterValue(GetHomingDetectionVelocityLimitCommand(), _homingDetectionVelocityLimit);
                    }
                    NotifyPropertyChanged(PARAM_HOMING_DETECTION_VELOCITY_LIMIT);
                }
                else
                {
                    //add notification even if the value has not changed FOR DOWNLOAD
                    if (ForceNotify)
                    {
                        NotifyPropertyChanged(PARAM_HOMING_DETECTION_VELOCITY_LIMIT);
                    }
                }
            }
        }

        /// <summary>
        /// Detection time limit with the same IsHasDetectionLimits rule. The setter sends
        /// regardless of firmware support, unless the change came from the cache.
        /// </summary>
        [XmlIgnore]
        public int HomingDetectionTimeLimit
        {
            get
            {
                if (IsHasDetectionLimits())
                {
                    _homingDetectionTimeLimit = GetValueOfParamAsInteger(GetHomingDetectionTimeLimitCommand(), false);
                }
                return _homingDetectionTimeLimit;
            }
            set
            {
                if (_homingDetectionTimeLimit != value)
                {
                    _homingDetectionTimeLimit = value;
                    if (!_updateFromParamsContainer)
                    {
                        SendParameterValue(GetHomingDetectionTimeLimitCommand(), _homingDetectionTimeLimit);
                    }
                    NotifyPropertyChanged(PARAM_HOMING_DETECTION_TIME_LIMIT);
                }
                else
                {
                    //add notification even if the value has not changed FOR DOWNLOAD
                    if (ForceNotify)
                    {
                        NotifyPropertyChanged(PARAM_HOMING_DETECTION_TIME_LIMIT);
                    }
                }
            }
        }

        /// <summary>
        /// The integer read is turned into text and parsed as uint, so a negative cached value
        /// throws OverflowException from the getter.
        /// </summary>
        [XmlIgnore]
        public uint HighSpeed
        {
            get
            {
                if (IsGoldOrPlatDrive())
                {
                    _highSpeed = uint.Parse(GetValueOfParamAsInteger(GetHomingSpeedDuringSearchForSwitchCommand(), false).ToString());
                }
                return _highSpeed;
            }
            set
            {
                if (_highSpeed != value)
                {
                    _highSpeed = value;
                    if (!_updateFromParamsContainer)
                    {
                        SendParameterValue(GetHomingSpeedDuringSearchForSwitchCommand(), _highSpeed);
                    }
                    NotifyPropertyChanged(PARAM_HIGH_SPEED);
                }
                else
                {
                    //add notification even if the value has not changed FOR DOWNLOAD
                    if (ForceNotify)
                    {
                        NotifyPropertyChanged(PARAM_HIGH_SPEED);
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as HighSpeed, using the command for the zero-search speed.
        /// </summary>
        [XmlIgnore]
        public uint LowSpeed
        {
            get
            {
                if (IsGoldOrPlatDrive())
                {
                    _lowSpeed = uint.Parse(GetValueOfParamAsInteger(GetHomingSpeedDuringSearchForZeroCommand(), false).ToString());
                }
                return _lowSpeed;
            }
            set
            {
                if (_lowSpeed != value)
                {
                    _lowSpeed = value;
                    if (!_updateFromParamsContainer)
                    {
                        SendParameterValue(GetHomingSpeedDuringSearchForZeroCommand(), _lowSpeed);
                    }
                    NotifyPropertyChanged(PARAM_LOW_SPEED);
                }
                else
                {
                    //add notification even if the value has not changed FOR DOWNLOAD
                    if (ForceNotify)
                    {
                        NotifyPropertyChanged(PARAM_LOW_SPEED);
                    }
                }
            }
        }

        /// <summary>
        /// Notifies when the word changes and, while InHome is true, on every assignment, so
        /// listeners watching for the home state see each update.
        /// </summary>
        [XmlIgnore]
        public int StatusWord
        {
            get
            {
                return _statusWord;
            }
            set
            {
                if (_statusWord != value ||
                    _inHome)
                {
                    _statusWord = value;
                    NotifyPropertyChanged(PARAM_STATUS_WORD);
                }
            }
        }

        /// <summary>
        /// Held only in memory. It is filled by reflection from drive reads.
        /// </summary>
        [XmlIgnore]
        public int MotionStatus
        {
            get
            {
                return _motionStatus;
            }
            set
            {
                if (_motionStatus != value)
                {
                    _motionStatus = value;
                    NotifyPropertyChanged(PARAM_MOTION_STATUS);
                }
            }
        }

        /// <summary>
        /// Held only in memory. It is filled by reflection from drive reads.
        /// </summary>
        [XmlIgnore]
        public double VelocityCommand
        {
            get
            {
                return _velocityCommand;
            }
            set
            {
                if (_velocityCommand != value)
                {
                    _velocityCommand = value;
                    NotifyPropertyChanged(PARAM_VELOCITY_COMMAND);
                }
            }
        }

        #endregion //Homing

        /// <summary>
        /// Stored in memory and written into the live cache as SE[8]. It is never sent to the drive
        /// here, and the getter does not read the cache.
        /// </summary>
        [XmlIgnore]
        public int IsStep
        {
            get
            {
                return _isStep;
            }
            set
            {
                if (_isStep != value)
                {
                    _isStep = value;
                    _upToDateParamsContainer.UpdateParamByFullName("SE[8]", value);
                    NotifyPropertyChanged(PARAM_IS_STEP);
                }
            }
        }

        /// <summary>
        /// HT[1] mirror. The double read is cast to float. HT[2], HT[3], FF[1] and FF[5] follow the
        /// same cache-first getter and send-unless-from-cache setter pattern.
        /// </summary>
        [XmlIgnore]
        public float HoldingTorqueInStandStill
        {
            get
            {
                _holdingTorqueInStandStill = (float)GetValueOfParamAsDouble("HT[1]", false);
                return _holdingTorqueInStandStill;
            }
            set
            {
                if (_holdingTorqueInStandStill != value)
                {
                    _holdingTorqueInStandStill = value;
                    if (!_updateFromParamsContainer)
                    {
                        SendParameterValue("HT[1]", _holdingTorqueInStandStill);
                    }
                    NotifyPropertyChanged("HoldingTorqueInStandStill");
                }
                else
                {
                    // add notification even if the value has not changed FOR DOWNLOAD
                    if (ForceNotify)
                    {
                        NotifyPropertyChanged("HoldingTorqueInStandStill");
                    }
                }
            }
        }

        /// <summary>
        /// HT[2] mirror, same pattern as HoldingTorqueInStandStill.
        /// </summary>
        [XmlIgnore]
        public float TorqueWhileInConstantSpeed
        {
            get
            {
                _torqueWhileInConstantSpeed = (float)GetValueOfParamAsDouble("HT[2]", false);
                return _torqueWhileInConstantSpeed;
            }
            set
            {
                if (_torqueWhileInConstantSpeed != value)
                {
                    _torqueWhileInConstantSpeed = value;
                    if (!_updateFromParamsContainer)
                    {
                        SendParameterValue("HT[2]", _torqueWhileInConstantSpeed);
                    }
                    NotifyPropertyChanged("TorqueWhileInConstantSpeed");
                }
                else
                {
                    // add notification even if the value has not changed FOR DOWNLOAD
                    if (ForceNotify)
                    {
                        NotifyPropertyChanged("TorqueWhileInConstantSpeed");
                    }
                }
            }
        }

        [XmlIgnore]
        public float TorqueWhileAccelerating
        {
            get
            {
                _torqueWhileAccelerating = (float)GetValueOfParamAsDouble("HT[3]", false);
                return _torqueWhileAccelerating;
            }
            set
            {
                if (_torqueWhileAccelerating != value)
                {
                    _torqueWhileAccelerating = value;
                    if (!_updateFromParamsContainer)
                    {
                        SendParameterValue("HT[3]", _torqueWhileAccelerating);
                    }
                    NotifyPropertyChanged("TorqueWhileAccelerating");
                }
                else
                {
                    // add notification even if the value has not changed FOR DOWNLOAD
                    if (ForceNotify)
                    {
                        NotifyPropertyChanged("TorqueWhileAccelerating");
                    }
                }
            }
        }

        /// <summary>
        /// FF[1] mirror, same pattern as HoldingTorqueInStandStill.
        /// </summary>
        [XmlIgnore]
        public float AccelerationCurrentFeedForward
        {
            get
            {
                _accelerationCurrentFeedForward = (float)GetValueOfParamAsDouble("FF[1]", false);
                return _accelerationCurrentFeedForward;
            }
            set
            {
                if (_accelerationCurrentFeedForward != value)
                {
                    _accelerationCurrentFeedForward = value;
                    if (!_updateFromParamsContainer)
                    {
                        SendParameterValue("FF[1]", _accelerationCurrentFeedForward);
                    }
                    NotifyPropertyChanged("AccelerationCurrentFeedForward");
                }
                else
                {
                    // add notification even if the value has not changed FOR DOWNLOAD
                    if (ForceNotify)
                    {
                        NotifyPropertyChanged("AccelerationCurrentFeedForward");
                    }
                }
            }
        }

        /// <summary>
        /// FF[5] mirror, same pattern as HoldingTorqueInStandStill.
        /// </summary>
        [XmlIgnore]
        public float VelocityCurrentFeedForward
        {
            get
            {
                _velocityCurrentFeedForward = (float)GetValueOfParamAsDouble("FF[5]", false);
                return _velocityCurrentFeedForward;
            }
            set
            {
                if (_velocityCurrentFeedForward != value)
                {
                    _velocityCurrentFeedForward = value;
                    if (!_updateFromParamsContainer)
                    {
                        SendParameterValue("FF[5]", _velocityCurrentFeedForward);
                    }
                    NotifyPropertyChanged("VelocityCurrentFeedForward");
                }
                else
                {
                    // add notification even if the value has not changed FOR DOWNLOAD
                    if (ForceNotify)
                    {
                        NotifyPropertyChanged("VelocityCurrentFeedForward");
                    }
                }
            }
        }

        /// <summary>
        /// PL[1] mirror. Reads come from the cache or the drive. Writes only update the cache, like
        /// CurrentLimitParameter1.
        /// </summary>
        [XmlIgnore]
        public float PL1
        {
            get
            {
                _pL1 = (float)GetValueOfParamAsDouble("PL[1]", false);
                return _pL1;
            }
            set
            {
                if (_pL1 != value)
                {
                    _pL1 = value;
                    _upToDateParamsContainer.UpdateParamByFullName("PL[1]", value);

                    NotifyPropertyChanged("PL1");
                }
            }
        }

        /// <summary>
        /// TS mirror. Reads come from the cache or the drive. Writes only update the cache and
        /// never reach the drive from this class.
        /// </summary>
        [XmlIgnore]
        public int SamplingTime
        {
            get
            {
                _samplingTime = GetValueOfParamAsInteger("TS", false);
                return _samplingTime;
            }
            set
            {
                if (_samplingTime != value)
                {
                    _samplingTime = value;
                    _upToDateParamsContainer.UpdateParamByFullName("TS", value);
                    NotifyPropertyChanged("SamplingTime");
                }
            }
        }

        /// <summary>
        /// OV2, FieldbusState and SineMode are held only in memory with change notification. They
        /// are filled by reflection from reads.
        /// </summary>
        [XmlIgnore]
        public int OV2 
        {
            get
            {
                return _ov2;
            }
            set
            {
                if (_ov2 != value)
                {
                    _ov2 = value;
                    NotifyPropertyChanged(PARAM_OV2);
                }
            }
        }

        [XmlIgnore]
        public int FieldbusState
        {
            get
            {
                return _fieldbusState;
            }
            set
            {
                if (_fieldbusState != value)
                {
                    _fieldbusState = value;
                    NotifyPropertyChanged(PARAM_FIELDBUS_STATE);
                }
            }
        }

        [XmlIgnore]
        public int SineMode
        {
            get
            {
                return _sineMode;
            }
            set
            {
                if (_sineMode != value)
                {
                    _sineMode = value;
                    NotifyPropertyChanged(PARAM_SINE_MODE);
                }
            }
        }


        #endregion

        /// <summary>
        /// Replacing the channel detaches both event handlers from the old one but reattaches only
        /// CommunicationEvent; CheckCommunicationVersion attaches CommunicationFailEvent. A value
        /// that is not an ISingleAxisCommunication is stored as null.
        /// </summary>
        [XmlIgnore]
        public override ICommunication Communication
        {
            get
            {
                return _communication;
            }
            set
            {
                // Dispose of old
                if (_communication != null)
                {
                    _communication.CommunicationEvent -= OnCommunicationEvent;
                    _communication.CommunicationFailEvent -= OnCommunicationFailEvent;
                }

                // Update
                _communication = value as ISingleAxisCommunication;

                // Register to events
                if (_communication != null)
                {
                    // Subscribes through the property getter, which returns the field just
                    // assigned.
                    Communication.CommunicationEvent += OnCommunicationEvent;
                }
                else
                {
                    log.Debug(string.Format("_communication == null {0}", this.Name));
                }

                OnPropertyChanged("Communication");
            }
        }

        #region Connection handling

        #region Properties

        // Interface overrides
        public override bool Connect()
        {
            // An already-online channel is kept. A missing or offline CommunicationInfo returns
            // false without touching the channel. Otherwise the factory builds a new channel and
            // assigns it through the Communication setter.
            if (Connected)
                return true;
            log.Debug(string.Format("Trying to connect drive {0}", this.Name));

            // Try Communication
            if (CommunicationInfo == null || CommunicationInfo.Type == SenderTypes.Offline)
                return false;
            Communication = SingleAxisCommunicationFactory.GetInstance().CreateCommunication(CommunicationInfo);

            if (Connected)
            {
                IsDisconnectedDueToCommunicationFault = false;
                // A successful connect clears the fault flag and keeps DataLoadOn false until a
                // Connect communication event raises it.
                DataLoadOn = false; // data load on should be false until target model settings are received and updated.
            }

            return Connected;
        }

        // Interface overrides
        public void BootModeSimpleConnect()
        {
            // Writes the field directly, bypassing the Communication setter. No event handler is
            // attached, no PropertyChanged is raised, and a previous channel's handlers are not
            // detached.
            this._communication = SingleAxisCommunicationFactory.GetInstance().CreateCommunication(CommunicationInfo) as ISingleAxisCommunication;
        }

        public bool DisconnectEx()
        {
            // Test-and-set under lock(this). A call that finds another disconnect in progress
            // returns false at once, and a call with no channel returns true without doing
            // anything.
            lock (this)
            {
                if (_disconnecting)
                    return false;

                if (this.Connected || Communication != null)
                {
                    _disconnecting = true;
                }
            }

            if (_disconnecting)
            {
                if (TargetDisconnecting != null)
                {
                    var args = new CancelEventArgs();
                    foreach (EventHandler<CancelEventArgs> evt in TargetDisconnecting.GetInvocationList())
                    {
                        // Every handler gets the same args object. The loop stops at the first
                        // handler that sets Cancel and clears the in-progress flag, so a later
                        // disconnect can try again.
                        evt(this, args);
                        if (args.Cancel)
                        {
                            _disconnecting = false;
                            log.Info("Disconnect procedure canceled by: " +
                                evt.Target + " method: " +
                                evt.Method);
                            return false;
                        }
                    }
                }

                // Dispose first, then clear through the setter so the handlers are detached.
                Communication.Dispose();

                Communication = null;

                // A synthetic Disconnect event is fed through OnCommunicationEvent. This drops
                // DataLoadOn, resets the status register and informs listeners even though the
                // channel is already gone.
                OnCommunicationEvent(null, new CommunicationEventArgs(CommunicationEventType.Disconnect));
                log.Debug("Disconnect");
            }

            _disconnecting = false;
            return true;
        }

        // Interface overrides
        public override void Disconnect()
        {
            DisconnectEx();
        }

        // Interface overrides
        [XmlIgnore]
        public override bool Connected
        {
            // Reports the channel's own online state and false when there is no channel, so it
            // follows the live connection rather than a stored flag.
            get
            {
                if (_communication == null)
                    return false;
                return _communication.IsOnline();
            }
        }

        /// <summary>
        /// Notifies only on an actual change, with an explicit PropertyChangedEventArgs.
        /// </summary>
        [XmlIgnore]
        public bool DataLoadOn
        {
            get
            {
                return _loadOn;
            }
            set
            {
                if (_loadOn != value)
                {
                    _loadOn = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("DataLoadOn"));
                }
            }
        }

        /// <summary>
        /// Passes through to the channel. It reads null and ignores writes when there is no
        /// single-axis channel.
        /// </summary>
        [XmlIgnore]
        public IDriveProductInfo ProductInfo
        {
            get
            {
                var singleAxisCommunication = Communication as ISingleAxisCommunication;
                if (singleAxisCommunication != null)
                {
                    return singleAxisCommunication.ProductInfo;
                }

                return null;
            }
            set
            {
                var singleAxisCommunication = Communication as ISingleAxisCommunication;
                if (singleAxisCommunication != null)
                {
                    ((ISingleAxisCommunication)Communication).ProductInfo = value;
                }
            }
        }

        #endregion

        #region RW

        /// <summary>
        /// Shared precondition for the transfer methods: the model must be connected and not in
        /// recording mode. The resource text for the first failing check is returned; on success
        /// the error is empty.
        /// </summary>
        private bool ValidateBeforeUploadDownload(out string error)
        {
            if (!Connected)
            {
                error = Resources.DownloadUpload_NotConnectedError;
                return false;
            }
            if (IsInRecordingMode)
            {
                error = Resources.DownloadUpload_IsInRecordingModeError;
                return false;
            }
            error = string.Empty;
            return true;
        }
        /// <summary>
        /// Uploads the personality from the drive to the computer.
        /// </summary>
        /// <param name="StorePath">Path to store the file upload into</param>
        /// <param name="error">out: Possible error</param>
        /// <returns>An upload/download object</returns>
        public IUploadDownloadModel UploadPersonality(string StorePath, out string error)
        {
            // Returns null when validation fails. Otherwise it returns the channel's transfer
            // object and, when the channel reported an error object, that object's text in error,
            // so a caller may receive both a transfer object and an error.
            if (!ValidateBeforeUploadDownload(out error))
                return null;
            IDriveErrorObject errorObj;
            var retObj = _communication.UploadPersonality(StorePath, out errorObj);
            if (errorObj != null)
                error = errorObj.ToString();
            return retObj;
        }

        /// <summary>
        /// Uploads a parameters file from the drive to the computer, with both sides in binary mode.
        /// </summary>
        /// <param name="StorePath">Path to store the file upload into</param>
        /// <param name="settings">Settings for the upload</param>
        /// <param name="error">out: Possible error</param>
        /// <returns>An upload/download object</returns>
        public IUploadDownloadModel UploadBinParameters(string StorePath, UploadBinSettings settings, out string error)
        {
            // Same validation and error mapping as UploadPersonality. The settings object is
            // passed through to the channel unchanged.
            if (!ValidateBeforeUploadDownload(out error))
                return null;

            error = string.Empty;
            IDriveErrorObject errorObj;
            var retObj = _communication.UploadBinParameters(StorePath, settings, out errorObj);
            if (errorObj != null)
                error = errorObj.ToString();
            return retObj;
        }

        /// <summary>
        /// Uploads a parameters file from the drive to the computer, with both sides in text mode.
        /// </summary>
        /// <param name="StorePath">Path to store the file upload into</param>
        /// <param name="settings">Settings for the upload</param>
        /// <param name="error">out: Possible error</param>
        /// <returns>An upload/download object</returns>
        public IUploadDownloadModel UploadTxtParameters(string StorePath, UploadTxtSettings settings, out string error)
        {
            if (!ValidateBeforeUploadDownload(out error))
                return null;

            error = string.Empty;
            IDriveErrorObject errorObj;
            // The callback feeds each parsed cmd=value line into both caches when the channel
            // invokes it, so uploaded text parameters also refresh the model's properties through
            // the live cache event.
            var ParamFoundCallback = new ParametersContainerUpdateDelegate(ParametersContainerUpdate);
            var retObj = _communication.UploadTxtParameters(StorePath, settings, ParamFoundCallback, out errorObj);
            if (errorObj != null)
                error = errorObj.ToString();
            return retObj;
        }

        /// <summary>
        /// This delegate method updates parameters container using the specified parameters.
        /// </summary>
        /// <param name="parameters">parameter [cmd=response] to update in parameters container.</param>
        private void ParametersContainerUpdate(List<string> parameters)
        {
            // Lines that do not split into exactly two parts on '=' are skipped. For example,
            // "AC=1000" updates AC in both caches, while "MR[2]" or "A=B=C" are ignored.
            foreach (var paramAndValue in parameters)
            {
                string[] arr = paramAndValue.Split('=');
                if (arr.Length == 2)
                {
                    _paramsContainer.UpdateParamByCommand(arr[0], arr[1]);
                    _upToDateParamsContainer.UpdateParamByCommand(arr[0], arr[1]);
                }
            }
        }

        /// <summary>
        /// Uploads the program from the drive to the computer, with both sides in text mode.
        /// </summary>
        /// <param name="StorePath">Path to store the file upload into</param>
        /// <param name="error">out: Possible error</param>
        /// <returns>An upload/download object</returns>
        public IUploadDownloadModel UploadProgram(string StorePath, out string error)
        {
            // Same validation and error mapping as UploadPersonality, for the program text.
            if (!ValidateBeforeUploadDownload(out error))
                return null;

            error = string.Empty;
            IDriveErrorObject errorObj;
            var retObj = _communication.UploadProgram(StorePath, out errorObj);
            if (errorObj != null)
                error = errorObj.ToString();
            return retObj;
        }

        /// <summary>
        /// Downloads a firmware file to the drive from the computer.
        /// </summary>
        /// <param name="absPath">Absolute path of the firmware file.</param>
        /// <param name="error">out: Possible error</param>
        public IUploadDownloadModel DownloadFirmware(string absPath, out string error)
        {
            // Same validation and error mapping. The firmware file is handed to the channel, and
            // no cache is cleared here.
            if (!ValidateBeforeUploadDownload(out error))
                return null;

            error = string.Empty;
            IDriveErrorObject errorObj;
            var retObj = _communication.DownloadFirmware(absPath, out errorObj);
            if (errorObj != null)
                error = errorObj.ToString();
            return retObj;
        }

        /// <summary>
        /// Downloads a parameters file to the drive from the computer, with 
        /// both sides in binary mode.
        /// </summary>
        /// <param name="storePath">Path of the file to download</param>
        /// <param name="settings">Settings for the download - filters and presets</param>
        /// <param name="error">out: Possible error</param>
        public IUploadDownloadModel DownloadBinParameters(string storePath, DownloadBinSettings settings, out string error)
        {
            // Same validation and error mapping. Binary parameter downloads have no cache
            // callback, so the caches keep their previous values.
            if (!ValidateBeforeUploadDownload(out error))
                return null;

            error = string.Empty;
            IDriveErrorObject errorObj;
            var retObj = _communication.DownloadBinParameters(storePath, settings, out errorObj);
            if (errorObj != null)
                error = errorObj.ToString();
            return retObj;
        }

        /// <summary>
        /// Downloads a parameters file to the drive from the computer, with 
        /// both sides in text mode.
        /// </summary>
        /// <param name="storePath">Path of the file to download</param>
        /// <param name="settings">Settings for the download - filters and presets</param>
        /// <param name="error">out: Possible error</param>
        public IUploadDownloadModel DownloadTxtParameters(string storePath, DownloadTxtSettings settings, out string error)
        {
            if (!ValidateBeforeUploadDownload(out error))
                return null;

            error = string.Empty;
            IDriveErrorObject errorObj = null;
            // The same cache callback as the text upload, so each parameter the channel reports
            // during the download also updates both caches.
            var ParamFoundCallback = new ParametersContainerUpdateDelegate(ParametersContainerUpdate);
            var retObj = _communication.DownloadTxtParameters(storePath, settings, ParamFoundCallback, out errorObj);
            if (errorObj != null)
                error = errorObj.ToString();
            return retObj;
        }

        /// <summary>
        /// Downloads a program file to the drive from the computer, with 
        /// both sides in text mode.
        /// </summary>
        /// <param name="absPath">Absolute path of the program file.</param>
        /// <param name="error">out: Possible error</param>
        public IUploadDownloadModel DownloadProgram(string absPath, out string error)
        {
            if (!ValidateBeforeUploadDownload(out error))
                return null;

            error = string.Empty;
            IDriveErrorObject errorObj;
            var retObj = _communication.DownloadProgram(absPath, out errorObj);
            if (errorObj != null)
                error = errorObj.ToString();
            return retObj;
        }
        /// <summary>
        /// Downloads a PAL file to the drive from the computer, with 
        /// both sides in text mode.
        /// </summary>
        /// <param name="absPath">Absolute path of the PAL file.</param>
        /// <param name="settings"> Intended personality</param>
        /// <param name="error">out: Possible error</param>        
        public IUploadDownloadModel DownloadPAL(string absPath, PalSettings settings, out string error)
        {
            // Performs the same two checks as ValidateBeforeUploadDownload inline before handing
            // the PAL file and settings to the channel.
            if (!Connected)
            {
                error = Resources.DownloadUpload_NotConnectedError;
                return null;
            }
            if (IsInRecordingMode)
            {
                error = Resources.DownloadUpload_IsInRecordingModeError;
                return null;
            }
            error = string.Empty;
            IDriveErrorObject errorObj;
            var retObj = _communication.DownloadPAL(absPath, settings, out errorObj);
            if (errorObj != null)
                error = errorObj.ToString();
            return retObj;
        }

        /// <summary>
        /// Setting NG TOC into the drive.
        /// </summary>
        /// <param name="toc">TOC filled with parameters</param>
        public void SetNGTOC(NG_TOC toc)
        {
            // Does nothing when disconnected. The TOC is handed to the channel unchanged.
            if (Connected)
            {
                _communication.SetNGTOC(toc);
            }
        }

        /// <summary>
        /// Getting NG TOC from drive will also check the parameters.
        /// </summary>
        /// <param name="toc">A TOC with default values</param>
        /// <returns></returns>
        public bool GetNGTOC(ref NG_TOC toc)
        {
            // Returns false when disconnected, leaving the passed TOC as it was. Otherwise it
            // returns the channel's result, and the channel may fill the TOC.
            if (Connected)
            {
                return (_communication.GetNGTOC(ref toc));
            }

            return false;
        }

        /// <summary>
        /// Setting SIQ TOC into the drive.
        /// </summary>
        /// <param name="toc">TOC filled with parameters</param>
        public void SetSIQTOC(SIQ_TOC toc)
        {
            // Same connected-only pass-through as SetNGTOC, for the SIQ TOC type.
            if (Connected)
            {
                _communication.SetSIQTOC(toc);
            }
        }

        /// <summary>
        /// Getting SIQ TOC from drive will also check the parameters.
        /// </summary>
        /// <param name="toc">A TOC with default values</param>
        /// <returns></returns>
        public bool GetSIQTOC(ref SIQ_TOC toc)
        {
            if (Connected)
            {
                return (_communication.GetSIQTOC(ref toc));
            }

            return false;
        }
        #endregion // RW

        /// <summary>
        /// Passed through to the channel and ignored when there is no single-axis channel.
        /// </summary>
        public void AllowRestoreCommunicationProc(bool allow)
        {
            var singleAxisCommunication = Communication as ISingleAxisCommunication;
            if (singleAxisCommunication != null)
            {
                singleAxisCommunication.AllowRestoreCommunicationProc(allow);
            }
        }
    /// <summary>
    /// Online here means GetInfo returned info whose Type is not Offline.
    /// </summary>
    public bool IsOnline()
        {
            var info = GetInfo();
            return (info != null && info.Type != SenderTypes.Offline);
        }

        /// <summary>
        /// When disconnected, returns a fresh CommunicationInfo carrying the resource message in
        /// LastError instead of null.
        /// </summary>
        public ICommunicationInfo GetInfo()
        {
            ICommunicationInfo info;
            if (Connected)
            {
                info = Communication.GetInfo();
            }
            else
            {
                info = new CommunicationInfo
                        {
                            LastError = Resources.CommunicationInfo_LastError
                        };
            }
            return info;
        }
        #endregion Connection handling and command control

        #region Command control
        /// <summary>
        /// Connected: sends name=value with the value formatted by Obj2StringInvCulture and half
        /// the default timeout. The reply updates the caches through SendCommandCheckErr, and the
        /// device error lands in LastParameterError. Offline: only the live cache is updated, so
        /// later reads return the pending value.
        /// </summary>
        private void SendParameterValue(string paramName, object valueToSet)
        {
            if (Connected)
            {
                string response;
                DeviceErrorMessage errorMessage;

                SendCommandCheckErr(
                    string.Format("{0}={1}", paramName, ParametersContainer.Obj2StringInvCulture(valueToSet)),
                    out response, out errorMessage, TIMEOUT/2);
                LastParameterError = errorMessage;
            }
            else
            {
                // This write can raise the live cache's ParameterUpdatedEvent, whose handler
                // reassigns the same value; the setters' equality check ends that loop.
                _upToDateParamsContainer.UpdateParamByFullName(paramName, valueToSet);
            }
        }

        /// <summary>
        /// Only GallerexAPICommunicationException and DDLException are caught; other exceptions
        /// reach the caller. After a successful send, RS or LD clears the caches before the reply
        /// is cached, so the reply survives the reset. Failed replies are logged and not cached.
        /// </summary>
        public override void SendCommand(string cmd, out string response, int timeout)
        {
            if (Connected)
            {
                bool exceptionRaised = false;
                try
                {
                    Communication.SendCommand(cmd, out response, timeout);
                }
                catch (GallerexAPICommunicationException ex)
                {
                    // The inner exception message is translated through GetErrorText, so a numeric
                    // drive error code comes back as drive error text.
                    response = ex != null && ex.Except != null ? GetErrorText(ex.Except.Message) : string.Empty;
                    exceptionRaised = true;
                }
                catch (DDLException ex)
                {
                    // A DDLException carries the drive's reply, which is returned as the response
                    // unchanged.
                    response = ex.Response;
                    exceptionRaised = true;
                }
                if (!exceptionRaised)
                {
                    LoggerSettings.DriveCommandsTraceLog.Trace(string.Format("{0}- SendCommand cmd={1} response={2}", Name, cmd, response));
                    // The whole command is matched case-insensitively, so only a bare rs/RS or
                    // ld/LD triggers the reset hooks; a command with arguments does not.
                    switch (cmd.ToUpper())
                    {
                        case "RS":
                            OnResetCalled();
                            break;
                        case "LD":
                            OnLoadDriveCalled();
                            break;
                    }

                    _paramsContainer.UpdateParamByCommand(cmd, response);
                    _upToDateParamsContainer.UpdateParamByCommand(cmd, response);
                }
                else
                {
                    LoggerSettings.DriveCommandsTraceLog.Trace(string.Format("{0} - SendCommand[failed] cmd={1} response={2}", Name, cmd, response));
                }
            }
            else
            {
                // Offline calls send nothing and return the translated offline text as the
                // response; they do not throw.
                response = GetErrorText(NotationConventions.Offline);
            }
        }

        /// <summary>
        /// Delegates to SendCommand with no extra handling.
        /// </summary>
        public void SendNativeCommand(string cmd, out string response, int timeout)
        {
            SendCommand(cmd, out response, timeout);
        }
        /// <summary>
        /// Common path for both check-error senders. On success it runs the reset hooks for RS and
        /// LD and stores the reply in both caches. On failure the caches are untouched. Any
        /// exception becomes a false return with response and error set to the same message.
        /// Offline calls return false with the translated offline text in both.
        /// </summary>
        private bool SendCommandCheckErrCore(string cmd, out string response, out string error, int timeout, bool hexConversion = true)
        {
            if (Connected)
            {
                try
                {
                    bool success = false;
                    // The hexConversion flag only selects which channel method handles the reply;
                    // everything after it is shared.
                    if (hexConversion)
                    {
                        success = Communication.SendCommandCheckErr(cmd, out response, out error, timeout);
                    }
                    else
                    {
                        success = Communication.SendCommandCheckErrNoHEXConversion(cmd, out response, out error, timeout);
                    }

                    if (success)
                    {
                        switch (cmd.ToUpper())
                        {
                            case "RS":
                                OnResetCalled();
                                break;
                            case "LD":
                                OnLoadDriveCalled();
                                break;
                        }

                        _paramsContainer.UpdateParamByCommand(cmd, response);
                        _upToDateParamsContainer.UpdateParamByCommand(cmd, response);
                    }

                    // Logging is based on the error text, not on success, so a successful call
                    // that still reports an error is logged as a warning.
                    if (string.IsNullOrEmpty(error))
                    {
                        LoggerSettings.DriveCommandsTraceLog.Trace(string.Format("{0}- SendCommand cmd={1} response={2}", Name, cmd, response));
                    }
                    else
                    {
                        log.Warn(string.Format("{0}- SendCommand[failed] cmd={1} response={2} error={3}", Name, cmd, response, error));
                    }
                    return success;
                }
                catch (GallerexAPICommunicationException ex)
                {
                    // All three branches assign the same message, so the online check only affects
                    // which branch runs.
                    if (Communication != null && Communication.IsOnline())
                    {
                        if (ex.Except == null)
                        {
                            response = error = ex.Except != null ? ex.Except.Message : string.Empty;
                        }
                        else
                        {
                            response = error = ex.Except != null ? ex.Except.Message : string.Empty;
                        }
                    }
                    else
                    {
                        response = error = ex.Except != null ? ex.Except.Message : string.Empty;
                    }
                    log.Warn(cmd + " ->> " + error);
                    return false;
                }
                catch (Exception ex)
                {
                    // Any other exception is caught here too, so callers of this core method see a
                    // false return instead of an exception.
                    response = error = ex.Message;
                    log.Warn(cmd + " ->> " + error, ex);
                    return false;
                }
            }
            else
            {
                // Offline failures do not go through the channel, and no cache is updated.
                response = error = GetErrorText(NotationConventions.Offline);
                return false;
            }
        }

        /// <summary>
        /// Send a command to drive by invoking SendCommandCheckErrCore method
        /// with hexConversion flag enabled.
        /// </summary>
        /// <param name="cmd">command for execution.</param>
        /// <param name="response">response by executed command.</param>
        /// <param name="error">error if command is failed.</param>
        /// <param name="timeout">time of awaiting command execution.</param>
        /// <returns>true if command is executed successfully; otherwise - false</returns>
        public bool SendCommandCheckErr(string cmd, out string response, out string error, int timeout = 1000)
        {
            // On failure the raw error is replaced by the command, a space and its GetErrorText
            // translation, and is also stored as the channel's LastError. Example: cmd "AC=5"
            // failing with "0" yields "AC=5 " followed by GetErrorText("0"), which is the
            // UnknownError text when a personality is found.
            bool success = SendCommandCheckErrCore(cmd, out response, out error, timeout);
            if (!success)
            {
                error = SetLastError(cmd, error);
            }
            return success;
        }

        /// <summary>
        /// Send a command to drive by invoking SendCommandCheckErrCore method
        /// with hexConversion flag enabled.
        /// </summary>
        /// <param name="cmd">command for execution.</param>
        /// <param name="response">response by executed command.</param>
        /// <param name="deviceError">device error without conversion.</param>
        /// <param name="timeout">time of awaiting command execution.</param>
        /// <returns>true if command is executed successfully; otherwise - false</returns>
        public bool SendCommandCheckErr(string cmd, out string response, out DeviceErrorMessage deviceError, int timeout = 1000)
        {
            // Builds a structured error through ErrorProcessor instead of text, and does not set
            // LastError. deviceError is null on success.
            string error;
            bool success = SendCommandCheckErrCore(cmd, out response, out error, timeout);
            if (!success)
            {
                ErrorProcessor.CreateErrorFromDriveErrorId(error, cmd, out deviceError, this);
            }
            else
            {
                deviceError = null;
            }
            return success;
        }

        /// <summary>
        /// Send a command to set a specified value of parameter in drive.
        /// </summary>
        /// <param name="fullName">full name of parameter in format PARAM_NAME[PARAM_INDEX].</param>
        /// <param name="value">value of parameter to set.</param>
        /// <param name="error">error if setting of parameter is failed.</param>
        /// <param name="timeout">time of awaiting parameter setting.</param>
        /// <returns>true if value of parameter is set successfully; otherwise - false.</returns>
        public bool SendParamCheckErr(string fullName, object value, out string error, bool refresh = false, int timeout = TIMEOUT)
        {
            // check last value
            object lastValue = null;
            // Skips the send when the cache already holds an equal value. Equality is
            // object.Equals on the boxed values, so a cached int 1 matches an int 1 but not a
            // double 1.0, which is sent. Passing refresh forces the send.
            if (!refresh && _upToDateParamsContainer.GetValueByFullName(fullName, ref lastValue) && lastValue.Equals(value))
            {
                error = string.Empty;
                return true;
            }

            string response;

            // Both the value text and the full command are built with the invariant culture, so
            // decimals are sent with a dot regardless of machine settings.
            string valueStr = ParametersContainer.Obj2StringInvCulture(value);
            string cmd = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}={1}", fullName, valueStr);
            bool success = SendCommandCheckErr(cmd, out response, out error, timeout);

            return success;
        }

        /// <summary>
        /// Send a command to drive by invoking SendCommandCheckErrCore method
        /// with hexConversion flag disabled.
        /// </summary>
        /// <param name="cmd">command for execution.</param>
        /// <param name="response">response by executed command.</param>
        /// <param name="error">error if command is failed.</param>
        /// <param name="timeout">time of awaiting command execution.</param>
        /// <returns>true if command is executed successfully; otherwise - false</returns>
        public bool SendCommandCheckErrNoHEXConversion(string cmd, out string response, out string error, int timeout)
        {
            // Same failure handling as the string SendCommandCheckErr, but the reply is taken
            // without hex conversion.
            bool res = SendCommandCheckErrCore(cmd, out response, out error, timeout, false);
            if (!res)
                error = SetLastError(cmd, error);

            return res;
        }

        /// <summary>
        /// Delegates to SendCommandCheckErrNoHEXConversion, so native commands also update the
        /// caches and run the reset hooks on success.
        /// </summary>
        public bool SendNativeCommandCheckErr(string cmd, out string response, out string error, int timeout)
        {
            return SendCommandCheckErrNoHEXConversion(cmd, out response, out error, timeout);
        }

        /// <summary>
        /// Offline, the getter returns the Offline notation rather than any stored text, and the
        /// setter drops the value. Online, both go through the channel's CommunicationInfo. A value
        /// that is not CommunicationInfo reads as empty and ignores writes.
        /// </summary>
        [XmlIgnore]
        public string LastError
        {
            get
            {
                if (Communication == null || Communication.IsOnline() == false)
                {
                    return NotationConventions.Offline;
                }
                var info = Communication.GetInfo() as CommunicationInfo;
                return info == null ? string.Empty : info.LastError;
            }
            set 
            {
                if (Communication != null && Communication.IsOnline())
                {
                    var info = Communication.GetInfo() as CommunicationInfo;
                    if (info != null)
                    {
                        info.LastError = value;
                        // Non-empty values other than OK, compared case-insensitively, are also
                        // written to the info log.
                        if (!string.IsNullOrEmpty(value) && string.Compare(value, "OK", true) != 0)
                        {
                            log.Info(this.Name + " Last Error: " + value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends ST through SendCommand, so when disconnected nothing is sent and the offline text
        /// is discarded.
        /// </summary>
        public override void EmergencyStop()
        {
            string res;
            SendCommand("ST", out res, TIMEOUT);
        }

        /// <summary>
        /// Picks the personality for the current firmware when connected and the Default one
        /// otherwise. Ids that are empty or do not start with a digit, and any id when no
        /// personality is found, are returned unchanged. Otherwise the number is parsed: 0 gives
        /// the UnknownError text, and any other number gives the Drive_Error prefix and the id,
        /// plus ": " and the personality's text when the id is listed.
        /// </summary>
        public override string GetErrorText(string id)
        {
            PersonalityBase personality;
            if (Connected)
            {
                personality = PersonalitiesRepository.Instance.GetPersonality(PersonalityUtils.GetTargetDeviceType(this), FirmwareVersion);
            }
            else
            {
                personality = PersonalitiesRepository.Instance.GetPersonality(PersonalityUtils.GetTargetDeviceType(this), "Default");
            }
            if (personality == null || 
                string.IsNullOrEmpty(id))
            {
                return id;
            }
            // Example: an id of "abc" comes back as "abc", so translated text passed in again is
            // not changed.
            if (!char.IsDigit(id, 0))
            {
                return id;
            }
            int errorId;
            string errorMessageToReturn;
            lock (personality.ErrorsList)
            {
                errorId = StringHelper.ParseInt32(id);
                // Zero also covers text that only starts with a digit, if ParseInt32 yields 0 for
                // it.
                if (errorId == 0)
                {
                    return Resources.UnknownError;
                }
                errorMessageToReturn = $"{Resources.Drive_Error} {id}";
                if (personality.ErrorsList.ContainsKey(errorId))
                {
                    // The lock on ErrorsList keeps this lookup consistent with other code that
                    // locks the same list.
                    errorMessageToReturn += ": " + ((ErrorItemBase)personality.ErrorsList[errorId]).ErrorText;
                }
            }
            return errorMessageToReturn;
        }

        /// <summary>
        /// Reverse lookup by exact error text. It uses Version, not FirmwareVersion, to pick the
        /// personality, and returns 0 for no personality, empty text or no match.
        /// </summary>
        public override int GetErrorID(string error)
        {
            PersonalityBase personality;
            if (Connected)
            {
                personality = PersonalitiesRepository.Instance.GetPersonality(PersonalityUtils.GetTargetDeviceType(this), Version);
            }
            else
            {
                personality = PersonalitiesRepository.Instance.GetPersonality(PersonalityUtils.GetTargetDeviceType(this), "Default");
            }
            if (personality == null || string.IsNullOrEmpty(error))
            {
                return 0;
            }
            if (personality.ErrorsList != null)
            {
                lock (personality.ErrorsList)
                {
                    foreach (KeyValuePair<int, ErrorItem> item in personality.ErrorsList)
                    {
                        if (error == ((ErrorItemBase)item.Value).ErrorText)
                        {
                            return item.Key;
                        }
                    }
                }
            }
            return 0;
        }
        #endregion // Command control
        
        #region ReadXXXInfo

        /// <summary>
        /// BV and MC come through the best-value chain, so offline they take defaults or 0. MC is
        /// halved when bit 0x00200000 of WS30 is clear. Example: WS30 = 0 and a raw value of 20
        /// gives MC = 10, while with that bit set the raw 20 is kept. A null value resets MC to 0.
        /// </summary>
        public void ReadDriveInfo()
        {
            BV = GetBestParamValueAsInteger("BV");

            var mcObj = GetBestValueOfParamByFullName("MC");
            if (mcObj != null)
            {
                bool isGold = (this.WS30 & 0x00200000) == 0;
                if (isGold)
                {
                    MC = Convert.ToSingle(mcObj) / 2.0f;
                }
                else
                {
                    MC = Convert.ToSingle(mcObj);
                }
            }
            else
            {
                MC = 0;
            }
        }

        /// <summary>
        /// Prefixes the translated error with the command and stores the result as LastError, which
        /// is dropped when offline. Example: cmd "UM" and error "5" give "UM " followed by
        /// GetErrorText("5").
        /// </summary>
        public string SetLastError(string cmd, string error)
        {
            error = cmd + " " + GetErrorText(error);

            LastError = error;
            return error;
        }

        /// <summary>
        /// Returns 0 when disconnected or when sending or parsing throws. SendCommand does not
        /// throw for drive errors, so an error reply reaches ParseInt32 as text.
        /// </summary>
        public int GetSTO_Diagnostics_Err_information()
        {
            int result = 0;

            if (Connected)
            {
                try
                {
                    string response;
                    SendCommand(GetStoMonitoringRegisterCommand(), out response, TIMEOUT);
                    result = StringHelper.ParseInt32(response);
                }
                catch
                {
                    result = 0;
                }
            }
            return result;
        }

        /// <summary>
        /// Any non-zero reply means enabled. Offline, or when an exception is thrown, the result is
        /// false. The result is always written to MotorStatus, so CurrentStatus changes even when
        /// offline.
        /// </summary>
        public virtual bool GetMotorStatus()
        {
            bool result = false;
            
            if (Connected)
            {
                try
                {
                    string response;
                    SendCommand(Resources.MotorStatusCommand, out response, TIMEOUT);

                    result = StringHelper.ParseInt32(response) != 0;
                }
                catch
                {
                    result = false;
                }
            }
            MotorStatus = result;
            return result;
        }

        /// <summary>
        /// Clears both caches, so subsequent getters query the drive again, and then rebuilds the
        /// unit models at once, which may issue those queries. It runs after RS and LD replies,
        /// which is why those replies are cached only afterwards.
        /// </summary>
        public void ResetParams()
        {
            _upToDateParamsContainer.Clear();
            _paramsContainer.Clear();
            LoadUserUnitsModels();
        }

        /// <summary>
        /// Only raises RecordingStoppedEvent; the recorder on the drive is not touched.
        /// </summary>
        public void StopRecordingRequest()
        {
            if (RecordingStoppedEvent != null)
                RecordingStoppedEvent(this, EventArgs.Empty);
        }

        /// <summary>
        /// Drives for which IsGoldDrive is false, and serial or CAN connections, get an empty
        /// description. Otherwise, firmware older than AddAA29 reuses PalVersion, and newer or
        /// unparsed firmware queries AA[29]. A failed query stores the unknown text.
        /// </summary>
        public void RefreshPalDescription()
        {
            var driveCommunication = Communication as SingleAxisCommunication;
            var isSerialCommunication = driveCommunication != null && driveCommunication.DriveConnection != null && driveCommunication.DriveConnection is DriveRS232Communication;
            var isCanCommunication = driveCommunication != null && driveCommunication.DriveConnection != null && driveCommunication.DriveConnection is DriveCANCommunication;

            if (!IsGoldDrive() || isCanCommunication || isSerialCommunication)
            {
                PalDescription = string.Empty;
                return;
            }

            string error = string.Empty;
            // A null FirmwareMainVersion skips this branch, so unknown firmware still attempts the
            // AA[29] query.
            if (FirmwareMainVersion != null && FirmwareMainVersion < NotationConventions.AddAA29)
            {
                PalDescription = PalVersion;
                return;
            }

            string response;
            if (SendCommandCheckErr("AA[29]", out response, out error, TIMEOUT))
            {
                PalDescription = response;
            }
            else
            {
                PalDescription = Resources.PalDescription_Unknown;
            }
        }

        /// <summary>
        /// Decides NGDriveType from product info first and then from WS[8].
        /// </summary>
        public void RefreshGconType()
        {
            // This check does not return, so the later steps still run and may overwrite
            // Undefined.
            if (IsSimplIQDrive())
            {
                NGDriveType = HardwareType.Undefined;
            }
            string error, response;
            if (Communication is ISingleAxisCommunication)
            {
                ProductInfoLoadErrors productInfoLoadError;
                // A product info that reports the GCON hardware type settles the answer without
                // any WS[8] query.
                GallerexProductInfo productInfo = (Communication as ISingleAxisCommunication).GetProductInfo(out productInfoLoadError);
                if (productInfo != null && productInfo.HardwareType == DriveHardwareType.NG_IQ_GCON)
                {
                    NGDriveType = HardwareType.GCON;
                    return;
                }
            }

            // WS[8] values 0 to 3 map to four hardware kinds, and any other reply is Undefined.
            if (SendCommandCheckErr("WS[8]", out response, out error, TIMEOUT))
            {
                switch (response)
                {
                    case "0":
                        NGDriveType = HardwareType.LP1st;
                        break;
                    case "1":
                        NGDriveType = HardwareType.LP2nd;
                        break;
                    case "2":
                        NGDriveType = HardwareType.IQLP;
                        break;
                    case "3":
                        NGDriveType = HardwareType.LP3rd;
                        break;
                    default:
                        NGDriveType = HardwareType.Undefined;
                        break;
                }
                return;
            }
            else
            {
                // A failed read whose error contains Bad Index is treated as LP1st. Other failures
                // end as Undefined.
                if (error.Contains("Bad Index"))
                {
                    NGDriveType = HardwareType.LP1st;
                    return;
                }
            }
            NGDriveType = HardwareType.Undefined;
        }

        /// <summary>
        /// Reads CA[41] to CA[44] as hex. If any read fails, the method returns and
        /// FreeSocketNumber keeps its old value. The choice prefers the highest slot whose value is
        /// 8, then the highest slot with 0, and is 0 when neither appears.
        /// </summary>
        public void FindFreeSocketNumber()
        {
            if (IsGoldOrPlatDrive() && this.Connected)
            {
                string res = "";
                string err;
                int app1;
                int app2;
                int app3;
                int app4;
                if (SendCommandCheckErr("CA[41]", out res, out err, TIMEOUT))
                {
                    StringHelper.TryParseHexInt32(res, out app1);
                }
                else
                {
                    return;
                }
                if (SendCommandCheckErr("CA[42]", out res, out err, TIMEOUT))
                {
                    StringHelper.TryParseHexInt32(res, out app2);
                }
                else
                {
                    return;
                }
                if (SendCommandCheckErr("CA[43]", out res, out err, TIMEOUT))
                {
                    StringHelper.TryParseHexInt32(res, out app3);
                }
                else
                {
                    return;
                }
                if (SendCommandCheckErr("CA[44]", out res, out err, TIMEOUT))
                {
                    StringHelper.TryParseHexInt32(res, out app4);
                }
                else
                {
                    return;
                }
                // Example: slot values 0, 8, 5, 5 give 2, because 8 wins over 0. Values 0, 3, 0, 3
                // give 3, the highest slot holding 0.
                if (app4 == 8)
                {
                    FreeSocketNumber = 4;
                    return;
                }
                if (app3 == 8)
                {
                    FreeSocketNumber = 3;
                    return;
                }
                if (app2 == 8)
                {
                    FreeSocketNumber = 2;
                    return;
                }
                if (app1 == 8)
                {
                    FreeSocketNumber = 1;
                    return;
                }
                if (app4 == 0)
                {
                    FreeSocketNumber = 4;
                    return;
                }
                if (app3 == 0)
                {
                    FreeSocketNumber = 3;
                    return;
                }
                if (app2 == 0)
                {
                    FreeSocketNumber = 2;
                    return;
                }
                if (app1 == 0)
                {
                    FreeSocketNumber = 1;
                    return;
                }
                FreeSocketNumber = 0;
                return;
            }
            else
            {
                // Offline targets, and targets for which IsGoldOrPlatDrive is false, always get 0.
                FreeSocketNumber = 0;
                return;
            }
        }

        #endregion // ReadXXXInfo

        /// <summary>
        /// Fills identity data in order. VR sets Version, and through it FirmwareVersion. SN[4]
        /// sets the serial number, and the PAL version follows, with PB appended when IsGoldDrive
        /// is true. Both caches then learn the firmware version, and the defaults container is
        /// reinitialized for it. Any exception, including one from a null channel, ends with
        /// unknown version and serial.
        /// </summary>
        public void CheckCommunicationVersion()
        {
            log.Debug("Check Communication Version -" + this.Name);

            try
            {
                // Attached on every call. The Communication setter removes it when the channel is
                // replaced.
                Communication.CommunicationFailEvent += OnCommunicationFailEvent;

                string version;
                // The version query gets twice the default timeout.
                if (SendCommandCheckErr("VR", out version, out string error, 2 * TIMEOUT))
                {
                    Version = version;
                    if (SendCommandCheckErr("SN[4]", out string serial, out error, TIMEOUT))
                    {
                        SerialNumber = serial;
                    }
                    else
                    {
                        SerialNumber = NotationConventions.Unknown;
                    }

                    if (IsGoldOrPlatDrive() && SendCommandCheckErr(GetDrivePalVersionCommand(), out string palVersion, out error, TIMEOUT))
                    {
                        PalVersion = palVersion;

                        if (IsGoldDrive() && SendCommandCheckErr("PB", out string palVersion2, out error, TIMEOUT))
                        {
                            // Example: a PAL version reply of 3 and a PB reply of 12 give
                            // PalVersion "3.12".
                            PalVersion = PalVersion + "." + palVersion2;
                        }
                    }
                    else
                    {
                        PalVersion = NotationConventions.Unknown;
                    }

                    // This comes after Version is set, so the containers receive the firmware text
                    // derived from the new version rather than the previous one.
                    _paramsContainer.DeviceFirmwareVersion = FirmwareVersion;
                    _upToDateParamsContainer.DeviceFirmwareVersion = FirmwareVersion;
                    _paramsContainer.InitByPersonality();
                }
                else
                {
                    SerialNumber = NotationConventions.Unknown;
                    Version = NotationConventions.Unknown;
                    PalVersion = NotationConventions.Unknown;

                    // For the two gateway host target types, a failed version read also drops the
                    // channel, so Connected becomes false.
                    if (TargetType == TargetType.DriveSimpleIQGMASHost || TargetType == TargetType.DriveNGGMASHost)
                    {
                        Communication = null;
                        log.Debug("Gateway connection timeout. target= " + this.Name);
                    }
                }

                log.Debug("Version of drive " + this.Name + " is " + version);
            }
            catch (Exception ex)
            {
                log.Error("Exception in CheckCommunicationVersion{0})", ex);
                Version = NotationConventions.Unknown;
                SerialNumber = NotationConventions.Unknown;
            }
        }

        #region Communication Events

        /// <summary>
        /// Turns a failed command into a disconnect of this model. INVALID_ARGUMENT is returned
        /// only for null args.
        /// </summary>
        private RECONNECT_RESULT OnCommunicationFailEvent(object sender, CommunicationFailEventArgs args)
        {
            log.Debug(string.Format("OnCommunicationFailEvent started for command {0}", args.Command));
            if (args == null)
            {
                return RECONNECT_RESULT.INVALID_ARGUMENT;
            }

            log.Warn(string.Format("Communication failed on command {0}, disconnecting from drive {1}", args.Command, this.Name));
            // Set before disconnecting so listeners of the disconnect see it was caused by a
            // fault. The result is FAIL_ON_CONNECT even when a handler cancels the disconnect.
            IsDisconnectedDueToCommunicationFault = true;
            // A canceled disconnect is only logged; the channel stays in place, and the fault flag
            // set above remains true.
            if (DisconnectEx() == false)
            {
                log.Info("Disconnect was canceled");
            }

            return RECONNECT_RESULT.FAIL_ON_CONNECT;
        }

        /// <summary>
        /// Trace helper that logs the bare command when there is no reply and "cmd -&gt; reply"
        /// otherwise.
        /// </summary>
        private void CheckResponse(string cmd, string response)
        {
            if (string.IsNullOrEmpty(response))
            {
                LoggerSettings.DriveCommandsTraceLog.Trace(cmd);
            }
            else
            {
                LoggerSettings.DriveCommandsTraceLog.Trace(cmd + " -> " + response);
            }
        }

        /// <summary>
        /// A Connect event raises DataLoadOn. Failure, Disconnecting and Disconnect events lower
        /// it, and other event types leave it as it is.
        /// </summary>
        private void OnCommunicationEvent(object sender, CommunicationEventArgs args)
        {
            if (args.CommunicationEventType == CommunicationEventType.Connect)
            {
                log.Debug(string.Format("DataLoadOn property changed to true due to CommunicationEvent {0}", args.CommunicationEventType.ToString()));
                DataLoadOn = true;
            }
            else if (args.CommunicationEventType == CommunicationEventType.Failure ||
                     args.CommunicationEventType == CommunicationEventType.Disconnecting)
            {
                log.Debug(string.Format("DataLoadOn property changed to false due to CommunicationEvent= {0}", args.CommunicationEventType.ToString()));
                DataLoadOn = false;
            }
            else if (args.CommunicationEventType == CommunicationEventType.Disconnect)
            {
                log.Debug(string.Format("DataLoadOn property changed to false due to CommunicationEvent= {0}", args.CommunicationEventType.ToString()));
                DataLoadOn = false;
            }

            // Every event, Connect included, resets StatusRegister to -1 before the event is
            // passed on through InvokeCommunicationEvent.
            StatusRegister = -1;
            InvokeCommunicationEvent(args);
        }

        #region On Property Changed Methods

        /// <summary>
        /// FirmwareVersionChanged receives null EventArgs. The FirmwareMainVersion notification
        /// follows, after the setter has already updated that value.
        /// </summary>
        private void OnFirmwareVersionChanged()
        {
            if (FirmwareVersionChanged != null)
            {
                FirmwareVersionChanged(this, null);
            }
            NotifyPropertyChanged("FirmwareMainVersion");
        }

        /// <summary>
        /// Clears the caches before raising the event, so handlers see an empty cache and force
        /// fresh reads.
        /// </summary>
        private void OnResetCalled()
        {
            ResetParams();
            if (ResetCalledEvent != null)
            {
                ResetCalledEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Same cache reset as a reset command, followed by LoadDriveCalledEvent.
        /// </summary>
        private void OnLoadDriveCalled()
        {
            ResetParams();
            if (LoadDriveCalledEvent != null)
            {
                LoadDriveCalledEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Forwards every status property change as this model's own PropertyChanged with the same
        /// name.
        /// </summary>
        private void OnCurrentStatusChanged(object sender, PropertyChangedEventArgs args)
        {
            OnPropertyChanged(args);

            // A StatusRegister change additionally raises StatusRegisterChangedEvent, with null
            // EventArgs.
            if (args.PropertyName == PARAM_STATUS_REGISTER && StatusRegisterChangedEvent != null)
            {
                StatusRegisterChangedEvent(this, null);
            }
        }

        /// <summary>
        /// Example: num 0x12, bitNum 0, true gives 0x13. num 0x13, bitNum 4, false gives 0x03.
        /// </summary>
        private void SetBitValue(ref int num, int bitNum, bool bitVal)
        {
	        if (bitVal) 
	        {
		        num |= (1 << bitNum);
	        } 
	        else 
	        {
		        num &= ~(1 << bitNum);
	        }
        }

        /// <summary>
        /// Raises the word and all nine bit names, because any change to OP can change every OB
        /// view.
        /// </summary>
        private void NotifyOutputPortsChanged()
        {
            NotifyPropertyChanged(PARAM_OUTPUT_PORTS);
            NotifyPropertyChanged("OB1");
            NotifyPropertyChanged("OB2");
            NotifyPropertyChanged("OB3");
            NotifyPropertyChanged("OB4");
            NotifyPropertyChanged("OB5");
            NotifyPropertyChanged("OB6");
            NotifyPropertyChanged("OB14");
            NotifyPropertyChanged("OB15");
            NotifyPropertyChanged("OB16");
        }

        /// <summary>
        /// Copies the delegate first, so a handler unsubscribing at that moment cannot null the
        /// field between the check and the call.
        /// </summary>
        protected virtual void OnMotionParametersChanged(MotionParametersEventArgs e)
        {
            try
            {
                // An exception from one handler is logged and skips the handlers after it in the
                // invocation list.
                MotionParametersChangeHandler tempEvent = MotionParametersChanged;
                if (tempEvent != null)
                {
                    tempEvent(this, e);
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception when dispatching OnMotionParametersChanged", ex);
            }
        }

        /// <summary>
        /// Every property notification in this class goes through here, as a new
        /// PropertyChangedEventArgs for the given name.
        /// </summary>
        private void NotifyPropertyChanged(string name)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(name));
        }
        #endregion

        #endregion

        /// <summary>
        /// Three-step lookup: the live cache, then (when connected) a read whose reply is cached,
        /// then the defaults container. It returns null when all three miss.
        /// </summary>
        public object GetBestValueOfParam(string name, int indx)
        {
            object retVal = new Unknown();
            if (_upToDateParamsContainer.GetValue(name, indx, ref retVal))
                return retVal;
            if (Connected)
            {
                string command;
                // Example: ("IL", 2) reads IL[2], while ("UM", -1) reads the bare UM.
                if (indx != -1)
                    command = string.Format("{0}[{1}]", name, indx);
                else
                    command = name;
                string r, e;
                SendCommandCheckErr(command, out r, out e, TIMEOUT);
                if (_upToDateParamsContainer.GetValue(name, indx, ref retVal))
                    return retVal;
            }
            // The defaults are reached both offline and when a connected read produced no cache
            // entry.
            if (_paramsContainer.GetValue(name, indx, ref retVal))
                return retVal;
            return null;
        }

        /// <summary>
        /// Passing refresh skips the cache and forces a read. Unlike GetBestValueOfParam, there is
        /// no defaults fallback, so offline misses return null.
        /// </summary>
        public object GetValueOfParam(string name, int indx, bool refresh=false)
        {
            object retVal = new Unknown();
            if (!refresh && _upToDateParamsContainer.GetValue(name, indx, ref retVal))
                return retVal;
            if (Connected)
            {
                string command;
                if (indx != -1)
                    command = string.Format("{0}[{1}]", name, indx);
                else
                    command = name;
                string r, e;
                SendCommandCheckErr(command, out r, out e, TIMEOUT);
                if (_upToDateParamsContainer.GetValue(name, indx, ref retVal))
                    return retVal;
            }
            return null;
        }

        /// <summary>
        /// Offline with no cached value, the result is 0. When connected, the read's success is not
        /// checked; the cache is consulted either way, so a failed read returns whatever
        /// GetValueAsNumber yields for the missing entry.
        /// </summary>
        public double GetValueOfParamAsDouble(string fullName, bool refresh = false)
        {
            if (!refresh && _upToDateParamsContainer.Contains(fullName))
            {
                return (double)_upToDateParamsContainer.GetValueAsNumber(fullName, typeof(double));
            }
            else if (Connected)
            {
                string response, error;
                SendCommandCheckErr(fullName, out response, out error, TIMEOUT);
                return (double)_upToDateParamsContainer.GetValueAsNumber(fullName, typeof(double));
            }
            return 0;
        }

        /// <summary>
        /// Integer twin of GetValueOfParamAsDouble, with the same cache, read and 0-offline rules.
        /// Most property getters in this class go through it.
        /// </summary>
        public int GetValueOfParamAsInteger(string fullName, bool refresh = false)
        {
            if (!refresh && _upToDateParamsContainer.Contains(fullName))
            {
                return (int)_upToDateParamsContainer.GetValueAsNumber(fullName, typeof(int));
            }
            else if (Connected)
            {
                string response, error;
                SendCommandCheckErr(fullName, out response, out error, TIMEOUT);
                return (int)_upToDateParamsContainer.GetValueAsNumber(fullName, typeof(int));
            }
            return 0;
        }

        /// <summary>
        /// Returns false with the translated error when the read fails. It returns false with an
        /// empty error when offline or when the reply produced no cache entry.
        /// </summary>
        public bool GetValueOfParamByFullName(string fullName, out object val, out string error, bool refresh = false)
        {
            val = new Unknown();
            error = string.Empty;
            if (!refresh && _upToDateParamsContainer.GetValueByFullName(fullName, ref val))
            {
                return true;
            }
            else if (Connected)
            {
                string response;
                if (!SendCommandCheckErr(fullName, out response, out error, TIMEOUT))
                    return false;
                if (_upToDateParamsContainer.GetValueByFullName(fullName, ref val))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same three-step lookup as GetBestValueOfParam, keyed by the full name such as "ZI[21]".
        /// </summary>
        public object GetBestValueOfParamByFullName(string fullName)
        {
            object retVal = new Unknown();
            if (_upToDateParamsContainer.GetValueByFullName(fullName, ref retVal))
            {
                return retVal;
            }
            else if (Connected)
            {
                var command = fullName;
                string r, e;
                SendCommandCheckErr(command, out r, out e, TIMEOUT);
                if (_upToDateParamsContainer.GetValueByFullName(fullName, ref retVal))
                    return retVal;
            }
            // The defaults are reached offline and after a connected read that left no cache
            // entry.
            if (_paramsContainer.GetValueByFullName(fullName, ref retVal))
                return retVal;
            return null;
        }

        /// <summary>
        /// Gets the best known value of the parameter as int; returns 0 if it could not be read or converted
        /// </summary>
        /// <param name="fullName"></param>
        /// <returns></returns>
        public int GetBestParamValueAsInteger(string fullName)
        {
            // Conversion uses Convert.ChangeType with the current culture. A double 12.7 becomes
            // 13, while a string "12.7" throws and yields 0, so 0 cannot be told apart from a
            // failure.
            var val = GetBestValueOfParamByFullName(fullName);
            if (val == null)
                return 0;
            try
            {
                int retVal = (int)Convert.ChangeType(val, typeof (int));

                return retVal;
            }
            catch
            {

            }
            return 0;
        }

        /// <summary>
        /// Gets the best known value of the parameter as float; returns 0 if it could not be read or converted
        /// </summary>
        /// <param name="fullName"></param>
        /// <returns></returns>
        public float GetBestParamValueAsFloat(string fullName)
        {
            // Same lookup and fallback as GetBestParamValueAsInteger. A null or unconvertible
            // value yields 0.
            var val = GetBestValueOfParamByFullName(fullName);
            if (val == null)
                return 0;
            try
            {
                float retVal = (float)Convert.ChangeType(val, typeof(float));

                return retVal;
            }
            catch
            {

            }
            return 0;
        }

        /// <summary>
        /// Gets the best known value of the parameter as double; returns 0 if it could not be read or converted
        /// </summary>
        /// <param name="fullName"></param>
        /// <returns></returns>
        public double GetBestParamValueAsDouble(string fullName)
        {
            // Same lookup and fallback as GetBestParamValueAsInteger, converting to double.
            var val = GetBestValueOfParamByFullName(fullName);
            if (val == null)
                return 0;
            try
            {
                double retVal = (double)Convert.ChangeType(val, typeof(double));

                return retVal;
            }
            catch
            {

            }
            return 0;
        }

        /// <summary>
        /// Same three-step lookup as GetBestValueOfParamByFullName, but returning the container's
        /// generic value object. It returns null when every step misses.
        /// </summary>
        public IGenericParamValue GetBestGenericValueOfParamByFullName(string fullName)
        {
            var res = _upToDateParamsContainer.GetGenericParamValueByFullName(fullName);
            if (res != null)
                return res;
            else if (Connected)
            {
                var command = fullName;
                string r, e;
                SendCommandCheckErr(command, out r, out e, TIMEOUT);
                res = _upToDateParamsContainer.GetGenericParamValueByFullName(fullName);
                if (res != null)
                    return res;
            }

            res = _paramsContainer.GetGenericParamValueByFullName(fullName);

            return res;
        }

        /// <summary>
        /// Without refresh it tries the cache first. There is no defaults fallback, so offline
        /// misses return null.
        /// </summary>
        public IGenericParamValue GetGenericValueOfParamByFullName(string fullName, bool refresh = false)
        {
            IGenericParamValue retVal;
            if (!refresh)
            {
                retVal = _upToDateParamsContainer.GetGenericParamValueByFullName(fullName);
                if (retVal != null)
                    return retVal;
            }
            if (Connected)
            {
                var command = fullName;
                string r, e;
                SendCommandCheckErr(command, out r, out e, TIMEOUT);
                retVal = _upToDateParamsContainer.GetGenericParamValueByFullName(fullName);
                if (retVal != null)
                    return retVal;
            }
            return null;
        }

        /// <summary>
        /// Offline it assumes the limits exist, so the homing detection getters read from the
        /// cache. Connected, the firmware must be at or above
        /// DriveLowVersionSupportDetectionLimits.
        /// </summary>
        public bool IsHasDetectionLimits()
        {
            if (!Connected)
                return true;
            return (this.FirmwareMainVersion >= NotationConventions.DriveLowVersionSupportDetectionLimits);
        }

        /// <summary>
        /// A null firmware version counts as unsupported.
        /// </summary>
        public bool IsDriveSupportYawSineCommand()
        {
            return (this.FirmwareMainVersion != null &&
                this.FirmwareMainVersion >= NotationConventions.DriveLowVersionSupportYawSineCommand);
        }
        
        /// <summary>
        /// Runs only when IsGoldOrPlatDrive is true. Each ZI value comes through the best-value
        /// chain, so offline the defaults are used.
        /// </summary>
        private void LoadUserUnitsModels()
        {
            if (IsGoldOrPlatDrive())
            {
                UnitsInProgress = true;
                BitHelper32 unitsMode = new BitHelper32(GetBestParamValueAsInteger("ZI[18]"));
                DS402UnitsModel.CanUseDS402Units = unitsMode.IsBitSet(4);
                // DS402 factors are recomputed offline or on firmware at or above
                // DS402UnitsVrsion. The display-unit settings below are refreshed in every case.
                if (!Connected || this.FirmwareMainVersion >= NotationConventions.DS402UnitsVrsion)
                {
                    DS402UnitsModel.CalculatePositionFactor(this);
                    DS402UnitsModel.CalculateVelocityFactor(this);
                    DS402UnitsModel.CalculateAccelerationFactor(this);
                }

                // The raw integers are cast straight to the display-unit enums, and the factors
                // are rebuilt from their two 32-bit halves, as in the ZI branch of the
                // ParameterUpdated handler.
                DisplayUnitsModel.PositionUnits = (PositionDisplayUnits)GetBestParamValueAsInteger("ZI[3]");
                DisplayUnitsModel.VelocityUnits = (VelocityDisplayUnits)GetBestParamValueAsInteger("ZI[4]");
                DisplayUnitsModel.PositionUnitsFactor = UU_Utils.Int32ToDouble(GetBestParamValueAsInteger("ZI[21]"), GetBestParamValueAsInteger("ZI[22]"));
                DisplayUnitsModel.VelocityUnitsFactor = UU_Utils.Int32ToDouble(GetBestParamValueAsInteger("ZI[23]"), GetBestParamValueAsInteger("ZI[24]"));
                UnitsInProgress = false;
            }
        }
        #region Recorder

        /// <summary>
        /// The recorder calls return false, Stopped or null when disconnected instead of touching
        /// the channel.
        /// </summary>
        public bool ConfigureRecording(RecordingSetup setup)
        {
            if (!Connected)
                return false;
            return _communication.ConfigureRecording(setup);
        }

        public bool StartRecording()
        {
            if (!Connected)
                return false;
            return _communication.StartRecording();
        }

        /// <summary>
        /// Offline reports Stopped, so a caller polling the status does not wait forever.
        /// </summary>
        public RecordingStatus GetRecordingStatus()
        {
            if (!Connected)
                return RecordingStatus.Stopped;
            return _communication.GetRecordingStatus();
        }

        #endregion //recorder
        #region data for recorder
        /// <summary>
        /// AcceptResultEvent from the channel is relayed only while this upload runs, and the
        /// finally detaches it even if the upload throws.
        /// </summary>
        public RecordingData UploadRecordingData()
        {
            if (!Connected)
                return null;
            RecordingData retData = null;
            try
            {
                // Subscribing just before the upload means results accepted during it reach this
                // model's AcceptResultEvent subscribers.
                _communication.AcceptResultEvent += _communication_AcceptResultEvent;
                retData = _communication.UploadRecordingData();
            }
            finally
            {
                _communication.AcceptResultEvent -= _communication_AcceptResultEvent;
            }
            return retData;
        }

        /// <summary>
        /// Forwards with the channel as sender, not this model.
        /// </summary>
        private void _communication_AcceptResultEvent(object sender, EventArgs e)
        {
            if (AcceptResultEvent != null)
                AcceptResultEvent(sender, e);
        }
        /// <summary>
        /// Public relay of the channel's AcceptResultEvent, populated only during
        /// UploadRecordingData.
        /// </summary>
        [field: NonSerialized()]
        public event EventHandler AcceptResultEvent;
        
        #endregion

        /// <summary>
        /// Does nothing when disconnected.
        /// </summary>
        public void StopRecorder()
        {
            if (!Connected)
                return;
            _communication.StopRecorder();
        }

        #region Bulk Read

        /// <summary>
        /// Set commands for bulk read with their corresponding token.
        /// </summary>
        /// <param name="commands">commands that need values</param>
        /// <param name="tokenId">returns identifier of commands</param>
        /// <param name="error">returns DriveBulkReadErrorObject</param>
        /// <returns></returns>
        public bool TrySetBulkReadCommands(List<string> commands, out int tokenId, out DriveBulkReadErrorObject error)
        {
            // Offline returns token -1 with a not-connected error object.
            if (Connected)
            {
                return _communication.TrySetBulkReadCommands(commands, out tokenId, out error);
            }

            tokenId = -1;
            error = DriveErrorObject.CreateDriveBulkReadErrorObject(LibraryErrorCodes.General_Driver_NotConnected);
            return false;
        }

        /// <summary>
        /// Revoke set of commands for bulk read by a corresponding token.
        /// </summary>
        /// <param name="tokenId">identifier of commands to revoke</param>
        public void UnsetBulkReadCommandsByToken(int tokenId)
        {
            // Calls the channel directly without a connection check.
            _communication.UnsetBulkReadCommandsByToken(tokenId);
        }

        /// <summary>
        /// Try read of bulk commands based on a corresponding token.
        /// </summary>
        /// <param name="tokenId">identifier of bulk commands</param>
        /// <param name="results">bulk commands converted result</param>
        /// <param name="error">if command is failed returns DriveBulkReadErrorObject</param>
        /// <returns></returns>
        public bool TryReadBulkCommands(int tokenId, out Dictionary<string, object> results, out DriveBulkReadErrorObject error)
        {
            // Successful results are written into both caches, so later getters return them
            // without another drive round trip. A failed read leaves the caches unchanged.
            if (Connected)
            {
                var success = _communication.TryReadBulkCommands(tokenId, out results, out error);
                if (!success)
                    return false;
                // Cache all results
                LoggerSettings.DriveCommandsTraceLog.Trace(string.Format("{0} - TryReadBulkCommands Commands={1} ", Name, string.Join(",", results.Keys)));
                // Uses UpdateParamWithNumber rather than the command-text parser, because bulk
                // results arrive already converted.
                foreach (var cmd in results)
                {
                    _paramsContainer.UpdateParamWithNumber(cmd.Key, cmd.Value);
                    _upToDateParamsContainer.UpdateParamWithNumber(cmd.Key, cmd.Value);
                }
                return true;
            }

            // Offline returns an empty dictionary rather than null, with a not-connected error.
            error = DriveErrorObject.CreateDriveBulkReadErrorObject(LibraryErrorCodes.General_Driver_NotConnected);
            results = new Dictionary<string, object>();
            return false;
        }

        /// <summary>
        /// Revoke all bulk read tokens.
        /// </summary>
        public void RevokeAllBulkReadTokens()
        {
            // Calls the channel directly, like UnsetBulkReadCommandsByToken, with no connection
            // check.
            _communication.RevokeAllBulkReadTokens();
        }

        #endregion

    }
}
