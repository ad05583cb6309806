using System;
using System.ComponentModel;
using System.Globalization;
using System.Xml.Serialization;
using Common.Logging;
using SyreLio.Communication.Base;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.Base.Utils;
using SyreLio.ErrorProcessing;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Target.Model.ErrorHandling;
using SyreLio.Target.Model.Properties;
using SyreLio.Target.Model.UserUnits;
using DraleLix.Common.EASComponents.Personality;
using DraleLix.Drive.EASComponents;
using DraleLix.GMAS.MMCLibDotNET.Personality;

namespace SyreLio.Target.Model.TargetDevices
{
    /// <summary>
    /// GmasNetworkTargetModel class
    /// </summary>
    [Serializable]
    public class GMASNetworkTargetModel : GMASChildTargetModel, IGmasNodeModel
    {
        #region Defines

        /// <summary>
        /// The double tolerance value used in double comparisons
        /// </summary>
        public const double DoubleValueTolerance = 1E-12;
        #endregion

        #region EventHandlers

        /// <summary>
        /// The UUChangedEvent event handler
        /// This event occures when the user units are chaged
        /// </summary>
        public event EventHandler UUChangedEvent;

        /// <summary>
        /// The OnTargetMotionParametersPropertyChanged event hanlder
        /// This event occures when one of the process parameters has changed
        /// </summary>
        public event TargetMotionParametersPropertyChangedHandler TargetMotionParametersPropertyChanged;


        #endregion
        #region ITarget Methods

        /// <summary>
        /// The GroupName
        /// </summary>
        [XmlAttribute]
        public string GroupName { get; set; }

        /// <summary>
        /// Defines the product type
        /// </summary>
        [XmlAttribute]
        public int Product { get; set; }

        /// <summary>
        /// Defines the drive revision
        /// </summary>
        [XmlAttribute]
        public int Revision { get; set; }

        /// <summary>
        /// Defines the target sub type (Manufacturer)
        /// </summary>
        [XmlAttribute]
        public string SubType { get; set; }

        /// <summary>
        /// only for backward compatibilty
        /// </summary>
        [XmlIgnore]
        public string VendorName
        {
            get { return SubType; }
            set { SubType = value; }
        }

        /// <summary>
        /// This property indicates which DS402 device type is set to the target
        /// </summary>
        [XmlAttribute]
        public string EcatDeviceType { get; set; }

        [XmlIgnore]
        private string _deviceName;
        /// <summary>
        /// Gets or sets the device name of device
        /// </summary>
        /// <value>
        /// The name of the device.
        /// </value>
        [XmlAttribute]
        public string DeviceName
        {
            get
            {
                return _deviceName;
            }
            set
            {
                if (_deviceName != value)
                {
                    _deviceName = value;
                    OnPropertyChanged("DeviceName");
                }
            }
        }

        [XmlIgnore]
        private HardwareType hardwareType;
        /// <summary>
        /// Gets or sets the type of the hardware.
        /// For example: Mars, Orion or Extreme.
        /// </summary>
        /// <value>
        /// The type of the hardware.
        /// </value>
        [XmlIgnore]
        public HardwareType HardwareType
        {
            get { return hardwareType; }
            set { hardwareType = value; }
        }

        private uint _ws30;
        /// <summary>
        /// Gets or sets the WS30 number.
        /// </summary>
        /// <value>
        /// The WS30 number.
        /// </value>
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

        [XmlIgnore]
        private string hardwareName = string.Empty;
        /// <summary>
        /// Gets or sets the name of the hardware.
        /// </summary>
        /// <value>
        /// The name of the hardware.
        /// </value>
        [XmlAttribute]
        public string HardwareName
        {
            get { return hardwareName; }
            set
            {
                if (hardwareName != value)
                {
                    hardwareName = value;
                    OnPropertyChanged("HardwareName");
                }
            }
        }

        [XmlIgnore]
        private float mc;
        /// <summary>
        /// Gets the Maestro version.
        /// </summary>
        /// <value>
        /// The version.
        /// </value>
        [XmlAttribute]
        public float MC
        {
            get { return mc; }
            set
            {
                if (mc != value)
                {
                    mc = value;
                    OnPropertyChanged("MC");
                }
            }
        }

        [XmlIgnore]
        private int bv;
        /// <summary>
        /// Gets the BV version.
        /// It is the real version by which we see the drive personality.
        /// </summary>
        /// <value>
        /// The personality version.
        /// </value>
        [XmlAttribute]
        public int BV
        {
            get { return bv; }
            set
            {
                if (bv != value)
                {
                    bv = value;
                    OnPropertyChanged("BV");
                }
            }
        }

        [XmlIgnore]
        private bool busError;
        /// <summary>
        /// Gets or sets a value whether there is a bus error.
        /// </summary>
        /// <value>
        /// <c>true</c> if [bus error]; otherwise, <c>false</c>.
        /// </value>
        [XmlIgnore]
        public bool BusError
        {
            get { return busError; }
            set
            {
                if (busError != value)
                {
                    busError = value;
                    OnPropertyChanged("BusError");
                }
            }
        }

        private DeviceErrorMessage _lastErrorMessage;
        /// <summary>
        /// Gets the last error message of the device.
        /// </summary>
        /// <value>
        /// The last error message.
        /// </value>
        [XmlIgnore]
        public DeviceErrorMessage LastErrorMessage
        {
            get
            {
                // Never returns null; a blank message is created on first read and after null is
                // assigned.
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


        private NetworkDriveStatus _currentStatus;
        /// <summary>
        /// Gets or sets the Network Drive current status.
        /// </summary>
        /// <value>
        /// The current status.
        /// </value>
        [XmlIgnore]
        public NetworkDriveStatus CurrentStatus
        {
            get
            {
                if (_currentStatus == null)
                {
                    _currentStatus = new NetworkDriveStatus();
                    // The status object is created lazily and subscribed at once, so its property
                    // changes are forwarded as this model's PropertyChanged.
                    _currentStatus.PropertyChanged += OnCurrentStatusChanged;
                }

                return _currentStatus;
            }
            set
            {
                // The old status is unsubscribed before the swap so a replaced status object no
                // longer raises events here; assigning null leaves the getter to create a fresh
                // one on next read.
                if (_currentStatus != null)
                {
                    _currentStatus.PropertyChanged -= OnCurrentStatusChanged;
                }
                _currentStatus = value;
                if (_currentStatus != null)
                {
                    _currentStatus.PropertyChanged += OnCurrentStatusChanged;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the drive is Gallerex company drive or not.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is Gallerex drive; otherwise, <c>false</c>.
        /// </value>
        [XmlIgnore]
        public bool IsGallerexDrive
        {
            get
            {
                // A virtual drive always counts as a Gallerex drive; otherwise SubType is compared
                // case-insensitively, and a null or empty SubType gives false.
                return IsVirtualDrive ? true : (string.IsNullOrEmpty(SubType) ? false : SubType.ToUpper().Equals("GALLEREX"));
            }
        }

        /// <summary>
        /// Gets a value indicating if this drive is a virtual drive.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is virtual; otherwise, <c>false</c>.
        /// </value>
        [XmlIgnore]
        public bool IsVirtualDrive
        {
            get
            {
                // no NNC == Virtual drive
                return Parameters != null && Parameters.Nnc == NNC.Vdm ? true : false;
            }
        }

        private String _iconName;

        /// <summary>
        /// Gets or sets the name of the icon associated with this target.
        /// </summary>
        /// <value>
        /// The name of the icon.
        /// </value>
        [XmlAttribute]
        public string IconName
        {
            get
            {
                return _iconName;
            }
            set
            {
                _iconName = value;
            }
        }
        private UserUnits.PositionDisplayUnits _positionDisplayUnits;
        /// <summary>
        /// Gets or sets the position display units.
        /// </summary>
        /// <value>
        /// The position display units.
        /// </value>
        public UserUnits.PositionDisplayUnits PositionDisplayUnits
        {
            get
            {
                return _positionDisplayUnits;
            }
            set
            {
                if (_positionDisplayUnits != value)
                {
                    _positionDisplayUnits = value;

                    OnPropertyChanged("PositionDisplayUnits");
                    OnUUChangedEvent();
                }
            }
        }

        private UserUnits.VelocityDisplayUnits _velocityDisplayUnits;
        /// <summary>
        /// Gets or sets the velocity display units.
        /// </summary>
        /// <value>
        /// The velocity display units.
        /// </value>
        public UserUnits.VelocityDisplayUnits VelocityDisplayUnits
        {
            get
            {
                return _velocityDisplayUnits;
            }
            set
            {
                if (_velocityDisplayUnits != value)
                {
                    _velocityDisplayUnits = value;

                    OnPropertyChanged("VelocityDisplayUnits");
                    OnUUChangedEvent();
                }
            }
        }

        private double _positionUserUnitsFactor = 1.0;
        /// <summary>
        /// Gets or sets the position user units factor.
        /// </summary>
        /// <value>
        /// The position user units factor.
        /// </value>        
        public double PositionUserUnitsFactor
        {
            get
            {
                return _positionUserUnitsFactor;
            }
            set
            {
                // Exact comparison is used here, so every distinct factor value, however close,
                // updates the units and notifies listeners.
                if (_positionUserUnitsFactor != value)
                {
                    _positionUserUnitsFactor = value;

                    OnPropertyChanged("PositionUserUnitsFactor");
                    OnUUChangedEvent();
                }
            }
        }

        private double _velocityUserUnitsFactor = 1.0;
        /// <summary>
        /// Gets or sets the velocity user units factor.
        /// </summary>
        /// <value>
        /// The velocity user units factor.
        /// </value>
        public double VelocityUserUnitsFactor
        {
            get
            {
                return _velocityUserUnitsFactor;
            }
            set
            {
                if (_velocityUserUnitsFactor != value)
                {
                    _velocityUserUnitsFactor = value;

                    OnPropertyChanged("VelocityUserUnitsFactor");
                    OnUUChangedEvent();
                }
            }
        }

        /// <summary>
        /// Called when [user units changed event].
        /// </summary>
        private void OnUUChangedEvent()
        {
            if (UUChangedEvent != null)
            {
                UUChangedEvent(this, EventArgs.Empty);
            }

            // notify UI to update
            UserUnitsChangedEventData.Publish(this.Parent, this);
        }

        /// <summary>
        /// Called when [current status changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void OnCurrentStatusChanged(object sender, PropertyChangedEventArgs args)
        {
            // Status changes are re-raised with the status object's own property names, not as
            // "CurrentStatus".
            OnPropertyChanged(args);
        }

        #endregion

        #region IGmasTarget methods

        /// <summary>
        /// logger
        /// </summary>
        private readonly ILog log = LogManager.GetLogger(typeof(GMASNetworkTargetModel));

        private MMCSingleAxis _axis;

        private MMCNode _mmcNode;

        /// <summary>
        /// Gets or sets the target axis.
        /// </summary>
        /// <value>
        /// The axis.
        /// </value>
        [XmlIgnore]
        public MMCSingleAxis Axis
        {
            get { return _axis; }
            private set { _axis = value; }
        }

        /// <summary>
        /// Gets the MMC node
        /// </summary>
        /// <value>
        /// The MMC node.
        /// </value>
        [XmlIgnore]
        public MMCNode MmcNode
        {
            get { return _mmcNode; }
            private set { _mmcNode = value; }
        }

        /// <summary>
        /// Sets the axis handle (after the handle is taken for communication and not generated)
        /// </summary>
        /// <param name="handle">
        /// The handle.
        /// </param>
        public void SetAxisHandle(int handle)
        {
            if (handle != -1)
            {
                try
                {
                    // create axis, if target is CanOpen
                    if (DeviceType == DeviceTypeEnum.ds402)
                    {
                        Axis = new MMCSingleAxis(Name, handle);
                    }

                    // if we've created Axis successfully - use it as mmc node
                    MmcNode = Axis != null ? Axis : new MMCNode(Name, handle);
                }
                catch (Exception ex)
                {
                    log.Error("cannot create new MMCSingleAxis(targetName= " + Name + " GmamsConnectionHandel= " + handle + ") exception = "
                              + ex);
                }
            }
        }

        /// <summary>
        /// only for backward compatibility
        /// </summary>
        /// <value>The MMC axis.</value>
        [XmlIgnore]
        public MMCAxis MmcAxis
        {
            get
            {
                return Axis;
            }
        }

        /// <summary>
        /// axis reference as ushort based on node type
        /// </summary>
        /// <value>reference if valid, null otherwise</value>
        [XmlIgnore]
        public ushort? AxisRef
        {
            get
            {
                // Returns null only when neither an axis nor a node exists; unlike AxisReference
                // below, which yields 0 in that case.
                return MmcAxis != null
                    ? MmcAxis.AxisReference
                    : MmcNode != null
                        ? (ushort?)MmcNode.AxisReference
                        : null;
            }
        }

        /// <summary>
        /// Send MMC command to this axis, and returns the result
        /// </summary>
        /// <param name="cmd">
        /// The MMC command
        /// </param>
        /// <param name="response">
        /// The response to the command
        /// </param>
        /// <param name="timeout">
        /// Command timeout
        /// </param>
        public override void SendCommand(string cmd, out string response, int timeout = 1000)
        {
            // For Offline target
            if (!Connected)
            {
                // Offline targets get the offline notation text as the response instead of an
                // exception, so callers always receive a string.
                response = GetErrorText(NotationConventions.Offline);
                return;
            }

            try
            {
                if (Axis == null)
                {
                    response = Resources.GmasNWSendCommandNullAxis;
                    return;
                }

                log.Trace(string.Format("Trying to Send '{2}' Command to {0}.{1}  ", Parent.Name, Name, cmd));

                // The numeric result of the SDO command is returned as invariant-culture text, so
                // the response never carries locale-specific formatting.
                int res = Axis.SendIntCmdViaSDO(cmd, timeout);

                response = res.ToString(CultureInfo.InvariantCulture);

                log.Trace(string.Format(" Recived Response '{2}' from {0}.{1}", Parent.Name, Name, response));
            }
            catch (MMCException)
            {
                response = string.Format(Resources.GmasNWSendCommandFailedToSendCommand, cmd);
                log.Error(response);
            }
        }

        /// <summary>
        /// Sends the command.
        /// </summary>
        /// <param name="cmd">The command.</param>
        /// <param name="response">The response.</param>
        /// <param name="timeout">The timeout.</param>
        /// <param name="mmcErrorCode">The MMC error code.</param>
        public void SendCommand(string cmd, out string response, int timeout, out MMCErrors mmcErrorCode)
        {
            // The error code starts as OK and stays OK on the offline and null-axis paths; only a
            // thrown MMCException sets a real code.
            mmcErrorCode = MMCErrors.MMC_ERR_OK;

            // For Offline target
            if (!Connected)
            {
                response = GetErrorText(NotationConventions.Offline);
                return;
            }

            try
            {
                if (Axis == null)
                {
                    response = Resources.GmasNWSendCommandNullAxis;
                    return;
                }

                log.Trace(string.Format("Trying to Send '{2}' Command to {0}.{1}  ", Parent.Name, Name, cmd));

                int res = Axis.SendIntCmdViaSDO(cmd, timeout);

                response = res.ToString(CultureInfo.InvariantCulture);

                log.Trace(string.Format(" Recived Response '{2}' from {0}.{1}", Parent.Name, Name, response));
            }
            catch (MMCException ex)
            {
                // The library error code is kept for the caller while the response holds the
                // generic failure text.
                mmcErrorCode = ex.MMCError;
                response = string.Format(Resources.GmasNWSendCommandFailedToSendCommand, cmd);
                log.Error(response);
            }
        }

        /// <summary>
        ///     Used for Subscription to Drive's parameters
        /// </summary>
        private double _actualPosition;

        [XmlIgnore]
        public double ActualPosition
        {
            get { return _actualPosition; }
            set
            {
                // Changes no larger than DoubleValueTolerance are ignored, so noise below 1E-12
                // neither updates the value nor raises PropertyChanged.
                if (Math.Abs(_actualPosition - value) > DoubleValueTolerance)
                {
                    _actualPosition = value;
                    OnPropertyChanged("ActualPosition");
                }
            }
        }

        private double _desiredPosition;

        [XmlIgnore]
        public double DesiredPosition
        {
            get { return _desiredPosition; }
            set
            {
                if (Math.Abs(_desiredPosition - value) > DoubleValueTolerance)
                {
                    _desiredPosition = value;
                    OnPropertyChanged("DesiredPosition");
                }
            }
        }

        private double _targetdPosition;

        [XmlIgnore]
        public double TargetPosition
        {
            get { return _targetdPosition; }
            set
            {
                if (Math.Abs(_targetdPosition - value) > DoubleValueTolerance)
                {
                    _targetdPosition = value;
                    OnPropertyChanged("TargetPosition");
                }
            }
        }

        private int _actualHWPosition;

        [XmlIgnore]
        public int ActualHWPosition
        {
            get => _actualHWPosition;
            set
            {
                if (_actualHWPosition != value)
                {
                    _actualHWPosition = value;
                    OnPropertyChanged("ActualHWPosition");
                }
            }
        }

        private short _positionFollowingError;

        [XmlIgnore]
        public short PositionFollowingError
        {
            get { return _positionFollowingError; }
            set
            {
                if (_positionFollowingError != value)
                {
                    _positionFollowingError = value;
                    OnPropertyChanged("PositionFollowingError");
                }
            }
        }

        private double _actualVelocity;

        [XmlIgnore]
        public double ActualVelocity
        {
            get { return _actualVelocity; }
            set
            {
                if (Math.Abs(_actualVelocity - value) > DoubleValueTolerance)
                {
                    _actualVelocity = value;
                    OnPropertyChanged("ActualVelocity");
                }
            }
        }

        private double _desiredVelocity;

        [XmlIgnore]
        public double DesiredVelocity
        {
            get { return _desiredVelocity; }
            set
            {
                if (Math.Abs(_desiredVelocity - value) > DoubleValueTolerance)
                {
                    _desiredVelocity = value;
                    OnPropertyChanged("DesiredVelocity");
                }
            }
        }

        private double _targetVelocity;

        [XmlIgnore]
        public double TargetVelocity
        {
            get { return _targetVelocity; }
            set
            {
                if (Math.Abs(_targetVelocity - value) > DoubleValueTolerance)
                {
                    _targetVelocity = value;
                    OnPropertyChanged("TargetVelocity");
                }
            }
        }

        private float _actualTorque;

        [XmlIgnore]
        public float ActualTorque
        {
            get { return _actualTorque; }
            set
            {
                // The float reading is compared against the double tolerance; any real float
                // change exceeds 1E-12, so this acts as an exact compare.
                if (Math.Abs(_actualTorque - value) > DoubleValueTolerance)
                {
                    _actualTorque = value;
                    OnPropertyChanged("ActualTorque");
                }
            }
        }

        private double _targetTorque;

        [XmlIgnore]
        public double TargetTorque
        {
            get { return _targetTorque; }
            set
            {
                if (Math.Abs(_targetTorque - value) > DoubleValueTolerance)
                {
                    _targetTorque = value;
                    OnPropertyChanged("TargetTorque");
                }
            }
        }

        private double _acdc;

        [XmlIgnore]
        public double AcDc
        {
            get { return _acdc; }
            set
            {
                if (Math.Abs(_acdc - value) > DoubleValueTolerance)
                {
                    _acdc = value;
                    OnPropertyChanged("AcDc");
                }
            }
        }

        /// <summary>
        /// Gets or sets the axis status.
        /// </summary>
        /// <value>
        /// The axis status.
        /// </value>
        [XmlIgnore]
        public uint AxisStatus
        {
            // The axis status is stored in CurrentStatus.PLCStatus, so a write raises both the
            // status object's forwarded change and AxisStatus.
            get { return CurrentStatus.PLCStatus; }
            set
            {
                if (CurrentStatus.PLCStatus != value)
                {
                    CurrentStatus.PLCStatus = value;
                    OnPropertyChanged("AxisStatus");
                }
            }
        }

        private float _analogInputs;

        [XmlIgnore]
        public float AnalogInputs
        {
            get { return _analogInputs; }
            set
            {
                if (Math.Abs(_analogInputs - value) > DoubleValueTolerance)
                {
                    _analogInputs = value;
                    OnPropertyChanged("AnalogInputs");
                }
            }
        }

        private uint _digitalInputs;

        [XmlIgnore]
        public uint DigitalInputs
        {
            get { return _digitalInputs; }
            set
            {
                if (_digitalInputs != value)
                {
                    _digitalInputs = value;
                    OnPropertyChanged("DigitalInputs");
                }
            }
        }

        private uint _digitalOutputs;

        [XmlIgnore]
        public uint DigitalOutputs
        {
            get { return _digitalOutputs; }
            set
            {
                if (_digitalOutputs != value)
                {
                    _digitalOutputs = value;
                    OnPropertyChanged("DigitalOutputs");
                }
            }
        }

        private OPM402 _motionMode;

        [XmlIgnore]
        public OPM402 MotionMode
        {
            get { return _motionMode; }
            set
            {
                if (_motionMode != value)
                {
                    _motionMode = value;
                    OnPropertyChanged("MotionMode");
                }
            }
        }

        private uint _statusRegister;

        [XmlIgnore]
        public uint StatusRegister
        {
            get { return _statusRegister; }
            set
            {
                if (_statusRegister != value)
                {
                    _statusRegister = value;

                    // If Personality is 402 and the feature HOME ATTAINED BIT STATUS REGISTER exists
                    // raise the flag of HomeAttained
                    if (PersonalitiesRepository.Instance.GetGmasPersonality(Version) is MaestroPersonality personality
                        && personality.ContainesFeature(NotationConventions.HOME_ATTAINED_BIT_STATUS_REGISTER))
                    {
                        // Bit 18 of the status register is read as the home-attained flag; with a
                        // register value of 0x40000 HomeAttained becomes true, with 0x3FFFF it
                        // becomes false.
                        var portHelper = new BitHelper32(_statusRegister);
                        HomeAttained = portHelper.IsBitSet(18);
                    }
                    OnPropertyChanged("StatusRegister");
                }
            }
        }

        private bool _homeAttained;

        [XmlIgnore]
        public bool HomeAttained
        {
            get { return _homeAttained; }
            set
            {
                // No equality check here, so every StatusRegister change on a supporting
                // personality raises HomeAttained's PropertyChanged even when the bit did not
                // change.
                _homeAttained = value;
                OnPropertyChanged("HomeAttained");
            }
        }

        private ushort _mcsLimitRegister;

        [XmlIgnore]
        public ushort MCSLimitRegister
        {
            get { return _mcsLimitRegister; }
            set
            {
                if (_mcsLimitRegister != value)
                {
                    _mcsLimitRegister = value;
                    OnPropertyChanged("MCSLimitRegister");
                }
            }
        }

        private short _freeLargeFbsNumber;

        [XmlIgnore]
        public short FreeLargeFbsNumber
        {
            get { return _freeLargeFbsNumber; }
            set
            {
                if (_freeLargeFbsNumber != value)
                {
                    _freeLargeFbsNumber = value;
                    OnPropertyChanged("FreeLargeFbsNumber");
                }
            }
        }

        private short _freeMediumFbsNumber;

        [XmlIgnore]
        public short FreeMediumFbsNumber
        {
            get { return _freeMediumFbsNumber; }
            set
            {
                if (_freeMediumFbsNumber != value)
                {
                    _freeMediumFbsNumber = value;
                    OnPropertyChanged("FreeMediumFbsNumber");
                }
            }
        }

        private short _freeSmallFbsNumber;

        [XmlIgnore]
        public short FreeSmallFbsNumber
        {
            get { return _freeSmallFbsNumber; }
            set
            {
                if (_freeSmallFbsNumber != value)
                {
                    _freeSmallFbsNumber = value;
                    OnPropertyChanged("FreeSmallFbsNumber");
                }
            }
        }

        private ushort _controlWord;

        [XmlIgnore]
        public ushort ControlWord
        {
            get { return _controlWord; }
            set
            {
                if (_controlWord != value)
                {
                    _controlWord = value;
                    OnPropertyChanged("ControlWord");
                }
            }
        }

        private ushort _statusWord;

        [XmlIgnore]
        public ushort StatusWord
        {
            get { return _statusWord; }
            set
            {
                if (_statusWord != value)
                {
                    _statusWord = value;
                    OnPropertyChanged("StatusWord");
                }
            }
        }

        private ushort _commError;

        [XmlIgnore]
        public ushort CommError
        {
            get { return _commError; }
            set
            {
                if (_commError != value)
                {
                    _commError = value;
                    OnPropertyChanged("CommError");
                }
            }
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="GMASNetworkTargetModel"/> class.
        /// </summary>
        public GMASNetworkTargetModel()
        {
            GroupName = string.Empty;
            // Every constructor sets an empty GroupName and a new motion model so these are never
            // null on a fresh instance.
            MotionParameters = new GmasAxisMotionModel();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GMASNetworkTargetModel"/> class.
        /// </summary>
        /// <param name="name">The network device's name.</param>
        public GMASNetworkTargetModel(string name)
            : base(name)
        {
            GroupName = string.Empty;
            MotionParameters = new GmasAxisMotionModel();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GMASNetworkTargetModel"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="id">The ID.</param>
        public GMASNetworkTargetModel(string name, int id)
            : base(name)
        {
            GroupName = string.Empty;
            ID = id;
            MotionParameters = new GmasAxisMotionModel();
        }

        /// <summary>
        /// Used for handling property changes on the MotionParameters object
        /// </summary>
        /// <param name="sender">
        /// The object that fired the event
        /// </param>
        /// <param name="e">
        /// The arguments that describe the property changed
        /// </param>
        protected override void MotionParameters_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // If the sender is an IProcessParameter then this should be translated to a target process parameter changed event
            if (TargetMotionParametersPropertyChanged != null)
            {
                // The change is re-raised with this target as the source and only the changed
                // property name.
                TargetMotionParametersPropertyChanged(
                    this, new TargetMotionParametersPropertyChangedEventArgs(this, e.PropertyName));
            }
        }

        public override string GetErrorText(string id)
        {
            int errId;
            // A non-numeric id, such as the offline notation text, is returned unchanged so
            // callers can pass either an error number or a ready message.
            if (!Int32.TryParse(id, out errId))
            {
                return id;
            }

            // Error text always comes from the "Default" personality of this device type, not from
            // the drive's own version.
            PersonalityBase personality =
                PersonalitiesRepository.Instance.GetPersonality(PersonalityUtils.GetTargetDeviceType(this), "Default");

            if (personality != null && personality.ErrorsList != null && personality.ErrorsList.ContainsKey(errId))
            {
                string ErrorId = string.Format("{0} {1}", Resources.Drive_Error, id);

                // For an id of "12" found in the list the result reads as the Drive_Error
                // resource, a space, 12, a colon and the error text.
                return ErrorId + ": " + personality.ErrorsList[errId].ErrorText;
            }

            // Numeric ids that the personality does not know are returned as the bare number.
            return id;
        }

        /// <summary>
        /// Refreshes the last error message.
        /// </summary>
        /// <returns>true if all ok, false otherwise</returns>
        public bool RefreshLastErrorMessage()
        {
            try
            {
                // Without an axis there is nothing to read, so the refresh reports failure instead
                // of clearing the error state.
                if (Axis == null)
                {
                    return false;
                }

                // get PLC status
                var plcStatus = Axis.ReadStatus();
                // The PLC status is stored before the axis error is read so the analyzer and any
                // listeners see the same status value that is passed to it below.
                AxisStatus = plcStatus;

                // read axis error
                ushort axisErrorDetail = 0;
                var axisError = Axis.GetAxisError(ref axisErrorDetail);
                // A false result from the error analyzer is passed straight back to the caller as
                // a failed refresh; this method does not itself change LastErrorMessage.
                if (!DeviceErrorProcessor.Instance.MaestroAxisErrorAnalyzeLogic(axisError, axisErrorDetail, plcStatus, this, Parent.Version, Parent))
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from the analyzer, is logged and reported as false
                // rather than thrown.
                log.Error(ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Calls reset
        /// </summary>
        /// <returns>True if success</returns>
        public bool Reset()
        {
            // Axis is preferred over MmcNode; when both are set they are the same object, so only
            // one reset is sent.
            if (Axis != null)
            {
                Axis.Reset();
            }
            else if (MmcNode != null)
            {
                MmcNode.Reset();
            }
            else
            {
                log.Error("GMASNetworkTargetModel communication object is null");
                return false;
            }

            // call to reset axis errors
            ((MaestroTargetModel)Parent).OnResetNetworkErrors();

            return true;
        }

        /// <summary>
        /// Gets the axis reference.
        /// </summary>
        /// <value>
        /// The axis reference.
        /// </value>
        public ushort AxisReference
        {
            get
            {
                // Zero is returned when there is no communication object, so 0 cannot be told
                // apart from a real reference of 0 here; use AxisRef to detect that case.
                ushort AxisRef = 0;
                if (MmcAxis != null)
                {
                    // Convert.ToUInt16 throws OverflowException if the reference is outside 0 to
                    // 65535.
                    AxisRef = Convert.ToUInt16(MmcAxis.AxisReference);
                }
                else if (MmcNode != null)
                {
                    AxisRef = Convert.ToUInt16(MmcNode.AxisReference);
                }

                return AxisRef;
            }
        }
    }
}
