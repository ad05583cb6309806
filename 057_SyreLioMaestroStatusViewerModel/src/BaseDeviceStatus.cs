using Common.Logging;
using SyreLio.Communication.Base;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.UI.WPF.Converters;
using SyreLio.ErrorProcessing;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Target.Model;
using SyreLio.Target.Model.ErrorHandling;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using SyreLio.View.Tools.GMAS;
using GalaSoft.MvvmLight.Command;
using DraleLix.GMAS.MMCLibDotNET.Personality;
using System;
using System.Runtime.CompilerServices;
using SyreLio.Main.Model;
using DraleLix.Common.EASComponents.Personality;
using MC_BUFFERED_MODE_ENUM = DraleLix.GMAS.MMCLibDotNET.MC_BUFFERED_MODE_ENUM;

namespace SyreLio.MaestroStatusViewer.Model
{
    /// <summary>
    /// Base class for Device status holder (used for EtherCAT drives by StatusViewer)
    /// <remarks>Abstract</remarks>
    /// </summary>
    public abstract class BaseDeviceStatus : IDeviceStatus, System.ComponentModel.INotifyPropertyChanged, IRowIndexProvider, IDisposable
    {
        #region members
        /// <summary>
        /// While attached, each instance is subscribed to its target's PropertyChanged and its
        /// parent's CommunicationEvent. Dispose removes both subscriptions.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(BaseDeviceStatus));

        /// <summary>
        /// One converter instance is shared by all statuses; it is only used to turn the raw word
        /// into text.
        /// </summary>
        private static PLCStatusToMotionConverter plcToMotionConverter = new PLCStatusToMotionConverter();
        
        private string _deviceName;
        private uint _plcStatus;
        private AxisState _axisStatus;
        private string _motionStatus;
        private bool _motorStatus;
        private double _actualPosition;
        private double _actualVelocity;
        private float _activeCurrent;
        private double _positionCommand;
        private double _targetPosition;
        private double _velocityCommand;
        private double _targetVelocity;
        private double _targetTorque;
        private double _acdc;
        private uint _controlWord;
        private uint _statusWord;
        private uint _digitalInputs;
        private uint _digitalOutputs;
        private float _analogInput;
        private double _dcBusVoltage;
        private int _temperature;
        private uint _deviceSerialNumber;
        private bool _isDisplayed;
        private int _rowIndex;
        private uint _statusRegister;
        private OPM402 _opMode;

        private GMASNetworkTargetModel _networkTarget;
        #endregion

        #region constructor
        /// <summary>
        /// Ctor 
        /// </summary>
        /// <param name="target"></param>
        protected BaseDeviceStatus(GMASNetworkTargetModel target)
        {
            // A status built without a target is created hidden.
            IsDisplayed = target != null;

            // Going through the setter runs InitializeStatus inside the base constructor. So the
            // overridable Read* methods run before any derived constructor body, and the commands
            // below are still null while it runs.
            NetworkTarget = target;
            
            MotorOnOffCommand = new RelayCommand(OnMotorOnOff, OnMotorOnOffEnabled);
            ResetErrorCommand = new RelayCommand(OnResetError, OnResetErrorEnabled);
            ShowErrorCommand = new RelayCommand(OnShowError, OnShowErrorEnabled);
        }
        #endregion

        #region public static methods
        /// <summary>
        /// Creates instance and initializes with target model (EtherCAT or CAN device status, depending on the parent Maestro).
        /// <remarks>No target or a target without a parent would result with a returned null</remarks>
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public static BaseDeviceStatus CreateInstance(GMASNetworkTargetModel target)
        {
            // Null is returned for a missing target or parent, so callers must check the result.
            BaseDeviceStatus status = null;

            if (target != null && target.Parent != null)
            {
                // Parent is known to be non-null here; an EtherCAT Maestro gets EtherCAT handling,
                // and anything else is treated as CAN.
                if (target.Parent.IsEthercatMaestro())
                {
                    status = new EtherCATDeviceStatus(target);
                }
                else
                {
                    status = new CANDeviceStatus(target);
                }

                // The constructor has already read the target once, so this overwrites every value
                // ResetDataToDefault touches (PlcStatus back to 512, Temperature and DCBusVoltage
                // to 0). DeviceName and DeviceSerialNumber keep what was read. The other values
                // return on the next target property change or Connected event. Temperature and
                // DCBusVoltage are only reread through ReadSDOParameters.
                status.ResetDataToDefault();
            }
            
            return status;
        }
        #endregion

        #region public methods
        /// <summary>
        /// Dispose resources
        /// </summary>
        public void Dispose()
        {
            DeinitializeStatus();
        }

        /// <summary>
        /// Gets or sets the network target
        /// </summary>
        public GMASNetworkTargetModel NetworkTarget
        {
            get { return _networkTarget; }
            // The old target is detached first so its handlers no longer write into this status. A
            // null value leaves the status detached with default data.
            protected set
            {
                //deinit previuosly used target (if any)
                if (_networkTarget != null)
                {
                    DeinitializeStatus();
                }

                //init new value
                InitializeStatus(value);
            }
        }

        /// <summary>
        /// Detaches from the currently used target
        /// </summary>
        private void DeinitializeStatus()
        {
            // This guard makes Dispose and repeated detaching harmless.
            if (_networkTarget == null)
            {
                return;
            }

            // The handlers must be removed from the same objects they were added to in
            // InitializeStatus, or the target keeps this instance reachable.
            _networkTarget.PropertyChanged -= OnNetworkTargetPropertyChanged;
            if (_networkTarget.Parent != null)
            {
                _networkTarget.Parent.CommunicationEvent -= OnNetworkTargetComEvent;
            }

            // The field is cleared so a later Dispose or target change returns early.
            _networkTarget = null;
        }

        /// <summary>
        /// Attaches to the given target and reads its current data
        /// </summary>
        /// <param name="value"></param>
        private void InitializeStatus(GMASNetworkTargetModel value)
        {
            if (value == null)
            {
                _networkTarget = null;
                ResetDataToDefault();
                return;
            }

            // The field is assigned before the reads because ReadTargetParameters and
            // ReadSDOParameters go through NetworkTarget.
            _networkTarget = value;
            _networkTarget.PropertyChanged += OnNetworkTargetPropertyChanged;
            if (_networkTarget.Parent != null)
            {
                _networkTarget.Parent.CommunicationEvent += OnNetworkTargetComEvent;
            }

            DeviceName = _networkTarget.Name;
            ReadSerialNumber();
            ReadTargetParameters();
            ReadSDOParameters();
            // Both properties are computed from the target and have no setter that raises them, so
            // the grid is told explicitly.
            OnPropertyChanged("IsGallerexDrive");
            OnPropertyChanged("IsAxisDs402");
        }

        /// <summary>
        /// Handles communication events
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        protected virtual void OnNetworkTargetComEvent(object sender, CommunicationEventArgs args)
        {
            // Event types other than Connected and Disconnected are ignored. Connected rereads
            // target values but not the serial number, temperature or DC bus voltage.
            switch (args.CommunicationEventType)
            {
                case CommunicationEventType.Connect:
                    ReadTargetParameters();
                    OnPropertyChanged("IsGallerexDrive");
                    OnPropertyChanged("IsAxisDs402");
                    break;
                case CommunicationEventType.Disconnect:
                    ResetDataToDefault();
                    break;
            }
        }

        /// <summary>
        /// Handles any property changed event received from target
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void OnNetworkTargetPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Values are read from the sender, not from _networkTarget. Senders of another type
            // are ignored.
            var target = sender as GMASNetworkTargetModel;
            if (target == null)
            {
                return;
            }

            switch (e.PropertyName)
            {
                // The target's AxisStatus is the raw word that feeds PlcStatus, from which
                // AxisStatus and MotionStatus here are derived.
                case "AxisStatus":
                    PlcStatus = target.AxisStatus;
                    break;

                case "ActualPosition":
                    ActualPosition = target.ActualPosition;
                    break;
                case "TargetPosition":
                    TargetPosition = target.TargetPosition;
                    break;
                case "DesiredPosition":
                    PositionCommand = target.DesiredPosition;
                    break;

                case "ActualVelocity":
                    ActualVelocity = target.ActualVelocity;
                    break;
                case "TargetVelocity":
                    TargetVelocity = target.TargetVelocity;
                    break;
                case "DesiredVelocity":
                    VelocityCommand = target.DesiredVelocity;
                    break;

                // The target's ActualTorque is shown as ActiveCurrent.
                case "ActualTorque":
                    ActiveCurrent = target.ActualTorque;
                    break;
                case "TargetTorque":
                    TargetTorque = target.TargetTorque;
                    break;                   
                case "AcDc":
                    AcDc = target.AcDc;
                    break;

                case "AnalogInput":
                    AnalogInput = target.AnalogInputs;
                    break;
                case "DigitalInputs":
                    DigitalInputs = target.DigitalInputs;
                    break;
                case "DigitalOutputs":
                    DigitalOutputs = target.DigitalOutputs;
                    break;

                case "StatusRegister":
                    StatusRegister = target.StatusRegister;
                    break;

                case "OpMode":
                    OpMode = target.MotionMode;
                    break;

                case "ControlWord":
                    ControlWord = target.ControlWord;
                    break;
                case "StatusWord":
                    StatusWord = target.StatusWord;
                    break;

                // Temperature, DCBusVoltage and DeviceSerialNumber are not updated through this
                // switch.
                case "Name":
                    DeviceName = target.Name;
                    break;
            }
        }

        /// <summary>
        /// Resets the data to default
        /// </summary>
        public virtual void ResetDataToDefault()
        {
            // 512 is 0x0200. When connected, GetAxisStatus maps it to Disabled, and OnMotorOnOff
            // treats that bit as "off", so a reset row reads as powered down.
            PlcStatus = 512;
            ActualPosition = 0.0;
            ActualVelocity = 0.0;
            ActiveCurrent = 0;
            DigitalInputs = 0;
            DigitalOutputs = 0;
            AnalogInput = 0;
            StatusRegister = 0;
            OpMode = OPM402.NoModeOfOperation;
            // DeviceName, DeviceSerialNumber, IsDisplayed and RowIndex are not reset here.
            Temperature = 0;
            PositionCommand = 0.0;
            TargetPosition = 0.0;
            VelocityCommand = 0.0;
            TargetVelocity = 0.0;
            TargetTorque = 0.0;
            DCBusVoltage = (double)0.0;
            AcDc = (double)0.0;
            ControlWord = 0;
            StatusWord = 0;
        }

        /// <summary>
        /// Reads the target parameters
        /// </summary>
        public virtual void ReadTargetParameters()
        {
            if (NetworkTarget == null)
            {
                return;
            }

            PlcStatus = NetworkTarget.AxisStatus;
            StatusRegister = NetworkTarget.StatusRegister;
            OpMode = NetworkTarget.MotionMode;

            ControlWord = NetworkTarget.ControlWord;
            StatusWord = NetworkTarget.StatusWord;
            ActualPosition = NetworkTarget.ActualPosition;
            PositionCommand = NetworkTarget.DesiredPosition;
            TargetPosition = NetworkTarget.TargetPosition;
            ActualVelocity = NetworkTarget.ActualVelocity;
            VelocityCommand = NetworkTarget.DesiredVelocity;
            TargetVelocity = NetworkTarget.TargetVelocity;
            ActiveCurrent = NetworkTarget.ActualTorque;
            TargetTorque = NetworkTarget.TargetTorque;
            DigitalInputs = NetworkTarget.DigitalInputs;
            DigitalOutputs = NetworkTarget.DigitalOutputs;
            AnalogInput = NetworkTarget.AnalogInputs;
            AcDc = NetworkTarget.AcDc;
        }

        /// <summary>
        /// Read device serial number
        /// <remarks>Fetches it directly from target.
        /// Note that this method might have timing consequences</remarks>
        /// </summary>
        public virtual void ReadSerialNumber()
        {
            DeviceSerialNumber = BaseDeviceStatus.ReadSerialNumber(NetworkTarget);
        }

        /// <summary>
        /// Reads the serial number
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public static uint ReadSerialNumber(GMASNetworkTargetModel target)
        {
            // 0 is the "no serial" value for a null target, a virtual drive, and every failed
            // parse.
            if (target == null || target.IsVirtualDrive)
            {
                return 0;
            }

            // Empty, whitespace or the Unknown marker falls back to asking the drive directly.
            // That only works while it is connected; otherwise the result is 0.
            if (string.IsNullOrWhiteSpace(target.SerialNumber) || target.SerialNumber == NotationConventions.Unknown)
            {
                //degraded mode
                if (target.Connected)
                {
                    string retVal;
                    // The return value of SendCommand is not checked. If retVal is null or
                    // non-numeric, TryParse fails and the method ends with 0.
                    target.SendCommand("SN[4]", out retVal, 500);

                    uint retSN;
                    if (uint.TryParse(retVal, out retSN))
                    {
                        return retSN;
                    }
                }
            }
            else
            {
                //normal mode
                uint deviceSN;
                // A cached serial that is not a valid uint gives 0 without querying the drive.
                if (uint.TryParse(target.SerialNumber, out deviceSN))
                {
                    return deviceSN;
                }

            }

            return 0;
        }

        /// <summary>
        /// Reads the SDO parameters
        /// </summary>
        public virtual void ReadSDOParameters()
        {
            if (NetworkTarget == null || 
                NetworkTarget.Axis == null ||
                !NetworkTarget.Axis.IsValid ||
                NetworkTarget.IsVirtualDrive)
            {
                return;
            }

            try
            {
                //temperature
                short temperature;
                // Temperature is assigned before the DC bus upload. If this upload throws, the DC
                // bus value is not read and keeps its previous value.
                NetworkTarget.Axis.UploadSDO(0x22A3, 1, out temperature, 500);
                Temperature = temperature;

                //DCBus
                int dcBus;
                NetworkTarget.Axis.UploadSDO(0x6079, 0, out dcBus, 500);
                // The raw integer is divided by 1000. For example, 48500 gives 48.5.
                DCBusVoltage = (double)dcBus / 1000;
            }
            catch (MMCException ex)
            {
                Log.Error(string.Format("ReadSDOParameters error {0}", ex.Message));
            }
        }
        #endregion

        #region public statuses (observing)

        /// <summary>
        /// Gets or sets the status register
        /// </summary>
        public uint StatusRegister
        {
            get { return _statusRegister; }
            set
            {
                if (_statusRegister == value)
                {
                    return;
                }

                _statusRegister = value;
                OnPropertyChanged("StatusRegister");
            }
        }

        /// <summary>
        /// Gets the axis reference
        /// </summary>
        public ushort AxisRef
        {
            get 
            {
                // AxisRef is nullable on the target; 0 stands for "none".
                if (NetworkTarget != null && NetworkTarget.AxisRef != null)
                {
                    return NetworkTarget.AxisRef.Value;
                }

                return 0;
            }
        }

        /// <summary>
        /// Gets the ID (not to be confused with Node ID)
        /// </summary>
        public int AxisID
        {
            get 
            {
                if (NetworkTarget != null)
                {
                    return NetworkTarget.ID;
                }
                // -1 marks "no target", distinct from any ID the target reports.
                return -1;
            }
        }

        /// <summary>
        /// Gets the axis
        /// </summary>
        public MMCSingleAxis Axis
        {
            get
            {
                return NetworkTarget == null ? null : NetworkTarget.Axis;
            }
        }
        
        /// <summary>
        /// Gets the network drive status
        /// </summary>
        public NetworkDriveStatus NetworkDriveStatus
        {
            get
            {
                return NetworkTarget == null ? null : NetworkTarget.CurrentStatus;
            }
        }

        /// <summary>
        /// Gets the network drive last error
        /// </summary>
        public DeviceErrorMessage NetworkDriveLastError
        {
            get
            {
                return NetworkTarget == null ? null : NetworkTarget.LastErrorMessage;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this is an gallerex drive.
        /// </summary>
        public bool IsGallerexDrive { get { return NetworkTarget == null || NetworkTarget.IsGallerexDrive; } }

        /// <summary>
        /// Gets a value indicating whether this axis is DS 402
        /// </summary>
        public bool IsAxisDs402 { get { return NetworkTarget == null || MaestroTargetHelper.IsAxisDs402(NetworkTarget); } }
        #endregion

        #region commands

        #region ShowError

        /// <summary>
        /// Shows the error command
        /// </summary>
        public RelayCommand ShowErrorCommand { get; set; }

        /// <summary>
        /// Handler for showing latest error/warning
        /// </summary>
        private void OnShowError()
        {
            ErrorDispatchingService.Instance.ShowErrorMessage(NetworkDriveLastError);
        }

        /// <summary>
        /// Determines whether [show error enabled].
        /// </summary>
        /// <returns></returns>
        private bool OnShowErrorEnabled()
        {
            // This keeps ShowErrorMessage from being called with null.
            return NetworkDriveLastError != null;
        }
        #endregion

        #region ResetError
        /// <summary>
        /// Gets or sets the reset error command
        /// </summary>
        public RelayCommand ResetErrorCommand { get; set; }

        /// <summary>
        /// Handler for resetting latest error
        /// </summary>
        private void OnResetError()
        {
            try
            {
                if(NetworkTarget == null)
                {
                    return;
                }

                // Axis is preferred over MmcNode; with neither, there is nothing to reset.
                var node = NetworkTarget.Axis ?? NetworkTarget.MmcNode;
                if (node == null)
                {
                    // no axis/node this is a passive sensor
                    return;
                }

                // The personality is looked up by the parent Maestro's version, while ShowMMCError
                // looks up errors by the drive's own version.
                MaestroPersonality personality = PersonalitiesRepository.Instance.GetPersonality(DeviceType.Maestro, NetworkTarget.Parent.Version) 
                                                                            as MaestroPersonality;
                if (personality != null && personality.ContainesFeature(NotationConventions.MaestroFeatureVersion_PI_MANAGER2))
                {
                    // if personality supports the PI MANAGER 2 feature, we want to perform the new asynchronous reset functionality
                    node.ResetAsync();
                }
                else
                {
                    NetworkTarget.Reset();
                }

                //get rid of old error message
                NetworkTarget.LastErrorMessage.ErrorMessage = string.Empty;

            }
            catch (MMCException ex)
            {
                ShowMMCError(ex);
            }
        }

        /// <summary>
        /// Determines whether [reset error enabled].
        /// </summary>
        /// <returns></returns>
        private bool OnResetErrorEnabled()
        {
            if(NetworkTarget == null)
            {
                return false;
            }

            var node = NetworkTarget.Axis ?? NetworkTarget.MmcNode;
            if(node == null)
            {
                // no axis/node this is a passive sensor
                return false;
            }

            // A reset is offered only while connected and only when an error message object
            // exists.
            return NetworkTarget.Connected && NetworkTarget.LastErrorMessage != null;
        }
        #endregion

        #region motor on/off
        /// <summary>
        /// Gets or sets the motor on off command
        /// </summary>
        public RelayCommand MotorOnOffCommand { get; set; }

        /// <summary>
        /// Handler for toggling the motor power
        /// </summary>
        private void OnMotorOnOff()
        {
            try
            {
                if (Axis != null)
                {
                    // This reads the target's live AxisStatus rather than the cached PlcStatus.
                    // Bit 0x0200 set means powered off, so it powers on; otherwise it powers off.
                    // Only 0x0200 is tested, not the 0x0400 bit that GetAxisStatus also maps to
                    // Disabled.
                    if ((NetworkTarget.AxisStatus & 0x0200) == 0x0200)
                    {
                        Axis.PowerOn(MC_BUFFERED_MODE_ENUM.MC_BLENDING_LOW);
                    }
                    else
                    {
                        Axis.PowerOff(MC_BUFFERED_MODE_ENUM.MC_BUFFERED_MODE);
                    }
                }
            }
            catch (MMCException ex)
            {
                ShowMMCError(ex);
            }
        }

        /// <summary>
        /// Shows mmcerror in message box
        /// </summary>
        /// <param name="ex"></param>
        private void ShowMMCError(MMCException ex)
        {
            DeviceErrorMessage errorMessage;

            //1. try to display error from rtf that matches the versin of drive's peronality
            if (NetworkTarget != null && DeviceErrorProcessor.Instance.CreateErrorFromMaestroPersonality((int)ex.MMCError, NetworkTarget.Version, out errorMessage))
            {
                if (errorMessage != null && errorMessage.IsError)
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(errorMessage);
                }
            }
            else
            {
                //2. fall back onto MMC error resource strings
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.ExceptionError, true, ex.MMCError.ToString(), new string[2]);
            }
        }

        /// <summary>
        /// Determines whether [motor on off enabled].
        /// </summary>
        /// <returns></returns>
        private bool OnMotorOnOffEnabled()
        {
            // Power toggling needs a connected target with an axis; a node without an axis is not
            // enough.
            return NetworkTarget != null && NetworkTarget.Axis != null && NetworkTarget.Connected;
        }
        #endregion

        #endregion

        #region observing

        /// <summary>
        /// Gets or sets the name of the device
        /// </summary>
        /// <value>
        /// The name of the device.
        /// </value>
        public string DeviceName
        {
            get { return _deviceName; }
            set 
            {
                if (_deviceName == value)
                {
                    return;
                }

                _deviceName = value;
                OnPropertyChanged("DeviceName");
            }
        }

        /// <summary>
        /// Gets or sets the PLC status.
        /// </summary>
        /// <value>
        /// The PLC status.
        /// </value>
        public uint PlcStatus
        {
            get { return _plcStatus; }
            set 
            {
                // AxisStatus and MotionStatus are recomputed only here. If only the connection
                // state changes while the raw word stays equal, they are not refreshed. A
                // Disconnected reset to an unchanged 512 is one such case.
                if (_plcStatus == value)
                {
                    return;   
                }

                _plcStatus = value;
                // The derived values are set before PlcStatus is raised, so PlcStatus listeners
                // already see the matching AxisStatus, MotorStatus and MotionStatus.
                AxisStatus = GetAxisStatus(_plcStatus);
                // The converter is called with null target type, parameter and culture. Its result
                // is cast to string, so a non-string return throws InvalidCastException here.
                MotionStatus = (string) plcToMotionConverter.Convert(_plcStatus, null, null, null);

                OnPropertyChanged("PlcStatus");
            }
        }

        /// <summary>
        /// Gets or sets the motion status.
        /// </summary>
        /// <value>
        /// The motion status.
        /// </value>
        public string MotionStatus
        {
            get { return _motionStatus; }
            set 
            {
                if (_motionStatus == value)
                {
                    return;
                }

                _motionStatus = value;
                OnPropertyChanged("MotionStatus");
            }
        }

        /// <summary>
        /// Gets or sets the axis status.
        /// </summary>
        /// <value>
        /// The axis status.
        /// </value>
        public AxisState AxisStatus
        {
            get { return _axisStatus; }
            set 
            {
                if (_axisStatus == value)
                {
                    return;
                }

                _axisStatus = value;
                // MotorStatus is derived on every AxisStatus change and raised before AxisStatus
                // itself.
                MotorStatus = GetMotorStatus(AxisStatus);

                OnPropertyChanged("AxisStatus");
            }
        }

        /// <summary>
        /// Gets or sets the motor status.
        /// </summary>
        /// <value>
        /// The motor status.
        /// </value>
        public bool MotorStatus
        {
            get { return _motorStatus; }
            set 
            {
                if (_motorStatus == value)
                {
                    return;
                }

                _motorStatus = value;
                OnPropertyChanged("MotorStatus");
            }
        }

        /// <summary>
        /// Gets or sets the actual position (DS 402 only)
        /// </summary>
        /// <value>
        /// The actual position.
        /// </value>
        public double ActualPosition
        {
            get 
            {
                // Non-DS 402 axes read as NaN, but the setter still stores the value, so it
                // reappears if IsAxisDs402 becomes true. No notification is raised for that
                // switch.
                if (IsAxisDs402)
                {
                    return _actualPosition;
                }

                return double.NaN;
            }
            set 
            {
                //do not compare to less then 1e-12, too low for single comparison, might introduce errors
                if (Math.Abs(_actualPosition - value) < 1e-12)
                {
                    return;
                }

                _actualPosition = value;
                OnPropertyChanged("ActualPosition");
            }
        }

        /// <summary>
        /// Gets or sets the actual velocity (DS 402 only)
        /// </summary>
        /// <value>
        /// The actual velocity.
        /// </value>
        public double ActualVelocity
        {
            get
            {
              if (IsAxisDs402)
                {
                    return _actualVelocity;
                }

                return double.NaN;   
            }
            set
            {
                //do not compare to less then 1e-12, too low for single comparison, might introduce errors
                if (Math.Abs(_actualVelocity - value) < 1e-12)
                {
                    return;
                }

                _actualVelocity = value;
                OnPropertyChanged("ActualVelocity");
            }
        }

        /// <summary>
        /// Gets or sets the active current  (DS 402 only)
        /// </summary>
        /// <value>
        /// The active current.
        /// </value>
        public float ActiveCurrent
        {
            get { 
                if (IsAxisDs402)
                {
                    return _activeCurrent;
                }

                return float.NaN;   
            }
            set 
            {
                //do not compare to less then 1e-12, too low for single comparison, might introduce errors
                if (Math.Abs(_activeCurrent - value) < 1e-12)
                {
                    return;
                }

                _activeCurrent = value;
                OnPropertyChanged("ActiveCurrent");
            }
        }

        /// <summary>
        /// Gets or sets the temperature (SDO parameter)
        /// </summary>
        /// <value>
        /// The temperature.
        /// </value>
        public int Temperature
        {
            get { return _temperature; }
            set 
            {
                if (_temperature == value)
                {
                    return;
                }

                _temperature = value;
                OnPropertyChanged("Temperature");
            }
        }

        /// <summary>
        /// Gets or sets the position command (DS 402 only)
        /// </summary>
        /// <value>
        /// The position command.
        /// </value>
        public double PositionCommand
        {
            get 
            {
                if (IsAxisDs402)
                {
                    return _positionCommand;
                }

                return double.NaN; 
            }
            set 
            {
                //do not compare to less then 1e-12, too low for single comparison, might introduce errors
                if (Math.Abs(_positionCommand - value) < 1e-12)
                {
                    return;
                }

                _positionCommand = value;
                OnPropertyChanged("PositionCommand");
            }
        }

        /// <summary>
        /// Gets or sets the target position (DS 402 only)
        /// </summary>
        /// <value>
        /// The desired position.
        /// </value>
        public double TargetPosition
        {
            get 
            {
                if (IsAxisDs402)
                {
                    return _targetPosition;
                }

                return double.NaN; 
            }
            set 
            {
                //do not compare to less then 1e-12, too low for single comparison, might introduce errors
                if (Math.Abs(_targetPosition - value) < 1e-12)
                {
                    return;
                }

                _targetPosition = value;
                OnPropertyChanged("TargetPosition");
            }
        }

        /// <summary>
        /// Gets or sets the velocity command (DS 402 only)
        /// </summary>
        /// <value>
        /// The velocity command.
        /// </value>
        public double VelocityCommand
        {
            get 
            {
                if (IsAxisDs402)
                {
                    return _velocityCommand;
                }

                return double.NaN; 
            }
            set 
            {
                //do not compare to less then 1e-12, too low for single comparison, might introduce errors
                if (Math.Abs(_velocityCommand - value) < 1e-12)
                {
                    return;
                }

                _velocityCommand = value;
                OnPropertyChanged("VelocityCommand");
            }
        }

        /// <summary>
        /// Gets or sets the target velocity (DS 402 only)
        /// </summary>
        /// <value>
        /// The desired velocity.
        /// </value>
        public double TargetVelocity
        {
            get 
            {
                if (IsAxisDs402)
                {
                    return _targetVelocity;
                }

                return double.NaN; 
            }
            set 
            {
                //do not compare to less then 1e-12, too low for single comparison, might introduce errors
                if (Math.Abs(_targetVelocity - value) < 1e-12)
                {
                    return;
                }

                _targetVelocity = value;
                OnPropertyChanged("TargetVelocity");
            }
        }

        /// <summary>
        /// Gets or sets the target torque (DS 402 only)
        /// </summary>
        /// <value>
        /// The desired torque.
        /// </value>
        public double TargetTorque
        {
            get 
            {
                if (IsAxisDs402)
                {
                    return _targetTorque;
                }

                return double.NaN;
            }
            set 
            {
                //do not compare to less then 1e-12, too low for single comparison, might introduce errors
                if (Math.Abs(_targetTorque - value) < 1e-12)
                {
                    return;
                }

                _targetTorque = value;
                OnPropertyChanged("TargetTorque");
            }
        }

        /// <summary>
        /// Gets or sets AC/DC description (specific to target, but not ETG.5001)
        /// </summary>
        public double AcDc
        {
            get
            {
                if (IsAxisDs402)
                {
                    return _acdc;
                }

                return double.NaN;
            }
            set
            {
                //do not compare to less then 1e-12, too low for single comparison, might introduce errors
                if (Math.Abs(_acdc - value) < 1e-12)
                {
                    return;
                }

                _acdc = value;
                OnPropertyChanged("AcDc");
            }
        }

        /// <summary>
        /// Gets or sets the control word.
        /// </summary>
        /// <value>
        /// The control word.
        /// </value>
        public uint ControlWord
        {
            get { return _controlWord; }
            set 
            {
                if (_controlWord == value)
                {
                    return;
                }

                _controlWord = value;
                OnPropertyChanged("ControlWord");
            }
        }
        
        /// <summary>
        /// Gets or sets the status word.
        /// </summary>
        /// <value>
        /// The status word.
        /// </value>
        public uint StatusWord
        {
            get { return _statusWord; }
            set 
            {
                if (_statusWord == value)
                {
                    return;
                }

                _statusWord = value;
                OnPropertyChanged("StatusWord");
            }
        }

        /// <summary>
        /// Gets or sets the operation mode.
        /// </summary>
        /// <value>
        /// The op mode.
        /// </value>
        public OPM402 OpMode
        {
            get { return _opMode; }
            set 
            {
                if (_opMode == value)
                {
                    return; ;
                }

                _opMode = value;
                OnPropertyChanged("OpMode");
            }
        }

        /// <summary>
        /// Gets or sets the digital inputs.
        /// </summary>
        /// <value>
        /// The digital inputs.
        /// </value>
        public uint DigitalInputs
        {
            get { return _digitalInputs; }
            set 
            {
                if (_digitalInputs == value)
                {
                    return;
                }

                _digitalInputs = value;
                OnPropertyChanged("DigitalInputs");
            }
        }

        /// <summary>
        /// Gets or sets the digital outputs.
        /// </summary>
        /// <value>
        /// The digital outputs.
        /// </value>
        public uint DigitalOutputs
        {
            get { return _digitalOutputs; }
            set 
            {
                if (_digitalOutputs == value)
                {
                    return;
                }

                _digitalOutputs = value;
                OnPropertyChanged("DigitalOutputs");    
            }
        }

        /// <summary>
        /// Gets or sets the analog input.
        /// </summary>
        /// <value>
        /// The analog input.
        /// </value>
        public float AnalogInput
        {
            get { return _analogInput; }
            set 
            {
                //do not compare to less then 1e-12, too low for single comparison, might introduce errors
                if (Math.Abs(_analogInput - value) < 1e-12)
                {
                    return;
                }

                _analogInput = value;
                OnPropertyChanged("AnalogInput");
            }
        }

        /// <summary>
        /// Gets or sets the DC bus voltage (DS 402 only)
        /// </summary>
        /// <value>
        /// The DC bus voltage.
        /// </value>
        public double DCBusVoltage
        {
            get 
            {
                if (IsAxisDs402)
                {
                    return _dcBusVoltage;
                }

                return double.NaN; 
            }
            set 
            {
                //do not compare to less then 1e-12, too low for single comparison, might introduce errors
                if (Math.Abs(_dcBusVoltage - value) < 1e-12)
                {
                    return;
                }

                _dcBusVoltage = value;
                OnPropertyChanged("DCBusVoltage");
            }
        }

        /// <summary>
        /// Gets or sets the device serial number.
        /// </summary>
        /// <value>
        /// The device serial number.
        /// </value>
        public uint DeviceSerialNumber
        {
            get { return _deviceSerialNumber; }
            set 
            {
                if (_deviceSerialNumber == value)
                {
                    return;
                }

                _deviceSerialNumber = value;
                OnPropertyChanged("DeviceSerialNumber");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="BaseDeviceStatus"/> is displayed.
        /// </summary>
        /// <value>
        ///   <c>true</c> if displayed; otherwise, <c>false</c>.
        /// </value>
        public bool IsDisplayed
        {
            get { return _isDisplayed; }
            set 
            {
                if (_isDisplayed == value)
                {
                    return;
                }

                _isDisplayed = value;
                OnPropertyChanged("IsDisplayed");
            }
        }

        /// <summary>
        /// Gets the axis status.
        /// </summary>
        /// <param name="motionStatus">The motion status.</param>
        /// <returns></returns>
        public AxisState GetAxisStatus(uint motionStatus)
        {
            //1. target is not availible
            if (NetworkTarget == null || !NetworkTarget.Connected)
            {
                return AxisState.Disconnected;
            }

            //2. motor off statuses
            if ((motionStatus & 0x0400) != 0)
            {
                return AxisState.Disabled;
            }

            // Either 0x0400 or 0x0200 means motor off, and both outrank the error bit 0x0100.
            if ((motionStatus & 0x0200) != 0)
            {
                return AxisState.Disabled;
            }

            //3. error status
            if ((motionStatus & 0x0100) != 0)
            {
                return AxisState.Error;
            }

            //4. warning statuses
            if ((motionStatus & 0x0002) != 0 ||
                (motionStatus & 0x0001) != 0 ||
                (motionStatus & 0x0004) != 0 ||
                (motionStatus & 0x0020) != 0 ||
                (motionStatus & 0x0040) != 0 ||
                (motionStatus & 0x0010) != 0 ||
                (motionStatus & 0x0008) != 0)
            {
                return AxisState.Warning;
            }

            //5. motor is on
            return AxisState.Enable;
        }

        /// <summary>
        /// Gets of a motor status.
        /// </summary>
        /// <returns></returns>
        public bool GetMotorStatus(AxisState axisState)
        {
            // Error and Warning count as motor on; only Disconnected, Disabled and unlisted values
            // count as off.
            switch (axisState)
            {
                case AxisState.Enable:
                case AxisState.Warning:
                case AxisState.Error:
                    return true;

                case AxisState.Disconnected:
                case AxisState.Disabled:
                    return false;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Gets or sets the index of the row.
        /// </summary>
        /// <value>
        /// The index of the row.
        /// </value>
        public int RowIndex
        {
            get { return _rowIndex; }
            set 
            {
                if (_rowIndex == value)
                {
                    return;
                }

                _rowIndex = value;
                OnPropertyChanged("RowIndex");
            }
        }
        #endregion

        #region boilerplate code
        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called when [property changed].
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            // All callers pass the name explicitly, so the CallerMemberName default is not relied
            // on.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
