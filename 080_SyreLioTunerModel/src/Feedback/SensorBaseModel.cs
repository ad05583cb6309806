/*
 * Keeps one feedback sensor's settings and writes them into drive parameters through the page
 * model: direction, digital halls, FIR filter, sample time and resolution (ZF/ZI and CA[18]).
 * Property setters change a field, write the related parameters, and call OnPropertyChanged.
 * Unless told not to, OnPropertyChanged runs Save, which recomputes CA[18]. Init must run once
 * GenericModel, PageModel and Socket are in place. It sets OnInit so that most setters skip their
 * writes, loads each value from the tool model, clears the flag, and then saves. Events from the
 * socket (sensor type, control function) and from the generic model (motor and axis settings)
 * trigger reloads or recomputation. Derived types extend the behaviour through the virtual
 * Before/After hooks and On* methods.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SyreLio.Communication.Drive;
using SyreLio.Target.Model;
using SyreLio.Tuner.Model.Commutation;

namespace SyreLio.Tuner.Model.Feedback
{
    /// <summary>
    /// Derived classes construct it through the protected constructor and refine behaviour through
    /// the virtual hooks and save/load methods.
    /// </summary>
    public class SensorBaseModel : INotifyPropertyChanged
    {
        #region Members

        /// <summary>
        /// Indicates that the resolution of this sensor has changed
        /// </summary>
        public event EventHandler ResolutionChanged;
        
        /// <summary>
        /// Set by Init. While it is true, CountsPerRevolution and SaveResolutionCategory still
        /// write during init, so default values reach the drive.
        /// </summary>
        protected bool _initDefaults;

        /// <summary>
        /// Assigned only in the constructor. It has no setter, so the sensor identity never changes
        /// for an instance.
        /// </summary>
        private SensorID _sensorID;
        /// <summary>
        /// Parameter assignment per sensor
        /// </summary>
        protected HashSet<string> _paramsNames = new HashSet<string>();

        /// <summary>
        /// FIR window size
        /// </summary>
        private SocketFilterWindowSize _firFilterWindowSize;

        /// <summary>
        /// The socket whose SensorTypeChanged and FunctionChanged events this model follows. The
        /// Socket setter moves these subscriptions when the socket is replaced.
        /// </summary>
        private Socket _socket;

        private DirectionEnum _direction;

        private HallsRegularEnum _digitalHalls;

        private bool _isOnLoad;

        private bool _isOnMotor;

        private bool _isGantryMasterDualLoop;
        
        /// <summary>
        /// Starts at -1, so the first value loaded from Z differs and the setter's save/notify path
        /// runs. The same holds for _countsPerRevolution.
        /// </summary>
        private float _countsPerMM = -1;
        
        private int _countsPerRevolution = -1;

        private SensorGenericModel _genericModel;

        /// <summary>
        /// Raised only by Init. OnInit also treats the generic model's init flag as being in init.
        /// </summary>
        private bool _onInit;

        /// <summary>
        /// Sensor sample time
        /// </summary>
        private int _ts;

        /// <summary>
        /// Determines if the sensor works with a stepper motor
        /// </summary>
        private bool _isStepper;

        /// <summary>
        /// Set by OnResolutionChanged. Init and Socket_SensorTypeChanged clear it before reloading
        /// the resolution, then read it to learn whether the load changed a value and already saved
        /// it.
        /// </summary>
        private bool _resolutionChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Gets whether Sensor is being set while torque test is moving to default socket.
        /// When true, adjusts property setters.
        /// </summary>
        public bool WhileMovingToDefaultSocket { get; set; }
        
        /// <summary>
        /// List of sockets that are incompatible with this sensor
        /// </summary>
        public List<SensorID> UnMatchSensors { get; private set; }

        /// <summary>
        /// Set the UnMatch Sensor List
        /// </summary>
        /// <param name="unMatchSensorsList"></param>
        public void SetUnMatchSensors(List<SensorID> unMatchSensorsList)
        {
            // The list reference is stored as given, so later changes the caller makes to that
            // list show up here.
            UnMatchSensors = unMatchSensorsList;
        }

        /// <summary>
        /// SensorID of the sensor object we monitor
        /// </summary>
        public SensorID SensorID
        {
            get
            {
                return _sensorID;
            }
        }

        /// <summary>
        /// <see cref="SocketFilterWindowSize"/>
        /// </summary>
        public SocketFilterWindowSize FIRFilterWindowSize
        {
            get
            {
                return _firFilterWindowSize;
            }
            set
            {
                // Outside init the new window is pushed to CA[70+n]/CA[74+n] immediately. During
                // init, Init calls ApplySensorFilter itself when defaults are requested.
                if (_firFilterWindowSize != value)
                {
                    _firFilterWindowSize = value;
                    if (!OnInit)
                    {
                        ApplySensorFilter();
                    }
                    OnPropertyChanged("FIRFilterWindowSize");
                }
            }
        }

        public Socket Socket
        {
            get
            {
                return _socket;
            }
            set
            {
                if (_socket != value)
                {
                    // The old socket is unsubscribed, and CA[9n] is zeroed before _socket is
                    // replaced. SaveAbsolutePositionOffset reads Socket, so it must still point to
                    // the old socket at this step.
                    if (_socket != null)
                    {
                        _socket.SensorTypeChanged -= Socket_SensorTypeChanged;
                        _socket.FunctionChanged -= Socket_FunctionChanged;

                        // Attempts to save the zero-ed physical offset.
                        SaveAbsolutePositionOffset(0);
                    }

                    // Notifies about the socket change.
                    Socket oldSocket = _socket;
                    _socket = value;
                    // Subscribes the new socket. If the socket is null, it clears the tracked
                    // parameters instead.
                    OnSocketChanged(oldSocket);

                    // Save settings is done where the sensor type affects other params.
                    OnPropertyChanged("Socket", false);
                }
            }
        }

        public bool IsLinear
        {
            get
            {
                // With no socket, SensorType is Unknown. The sensor then counts as rotary, and the
                // resolution is handled as counts per revolution.
                return SensorType == SensorTypeEnum.Linear;
            }
        }
        /// <summary>
        /// Motor\Sensor commutation direction as configured in the page model
        /// </summary>
        public virtual DirectionEnum Direction
        {
            get
            {
                return _direction;
            }
            set
            {
                if (_direction != value)
                {
                    _direction = value;
                    // Writes CA[5(n+3)] even during init, since this setter has no OnInit check.
                    // SaveDirection itself returns when there is no page model or socket.
                    SaveDirection();
                    OnPropertyChanged("Direction");
                }
            }
        }

        /// <summary>
        /// <see cref="SyreLio.Communication.Drive.SensorTypeEnum"/>
        /// </summary>
        public SensorTypeEnum SensorType
        {
            get
            {
                if (Socket != null)
                {
                    return Socket.SensorType;
                }
                return SensorTypeEnum.Unknown;
            }
        }

        /// <summary>
        /// <see cref="SyreLio.Communication.Drive.ControlFunctionEnum"/>
        /// </summary>
        public int ControlFunctions
        {
            get
            {
                if (Socket == null)
                    return (int)ControlFunctionEnum.None;

                // The value is a bit mask. IsCommutationSensor, IsPositionSensor and
                // IsVelocitySensor each test one bit, and a sensor can have several bits set.
                return (int)Socket.ControlFunctions;
            }
        }

        /// <summary>
        /// Selection whether the sensor has digital halls or not, comparable to sensor type Quad
        /// </summary>
        public HallsRegularEnum DigitalHalls
        {
            get { return _digitalHalls; }
            set
            {
                if (_digitalHalls != value)
                {
                    _digitalHalls = value;
                    // During init the value is only loaded. SetDigitalHalls calls SaveDigitalHalls
                    // explicitly when writing defaults.
                    if (!OnInit)
                        SaveDigitalHalls();
                    
                    OnPropertyChanged("DigitalHalls");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether this sensor is a Load sensor either for Gantry (on Dual) or for Quad cascade (on Master sensor).
        /// </summary>
        public bool IsOnLoad
        {
            get { return _isOnLoad; }
            set
            {
                if (IsOnLoad != value)
                {
                    _isOnLoad = value;
                    // The derived-class hook runs before listeners are notified. No Save is
                    // triggered here.
                    AfterIsOnLoadChanged();
                    OnPropertyChanged("IsOnLoad", false);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether this sensor is on Motor, if not, it's on Load (Gantry or Quad cascade).
        /// </summary>
        public bool IsOnMotor
        {
            get { return _isOnMotor; }
            set
            {
                if (_isOnMotor != value)
                {
                    _isOnMotor = value;
                    OnPropertyChanged("IsOnMotor", false);    
                }
            }
        }

        /// <summary>
        /// If this sensor is a Gantry Dual Master, it means model's control config is Gantry Master with dual feedback.
        /// </summary>
        public bool IsGantryMasterDualLoop
        {
            get { return _isGantryMasterDualLoop; }
            set
            {
                if (_isGantryMasterDualLoop != value)
                {
                    _isGantryMasterDualLoop = value;
                    OnPropertyChanged("IsGantryMasterDualLoop", false);
                }
            }
        }

        /// <summary>
        /// Resolution in counts per mm, Is Linear Sensor
        /// </summary>
        public float CountsPerMM
        {
            get { return _countsPerMM; }
            set
            {
                if (_countsPerMM != value)
                {
                    _countsPerMM = value;
                    // Only linear sensors write the Z value and raise ResolutionChanged. For
                    // rotary sensors the value is stored but not sent. There is no OnInit check
                    // here, so a linear value loaded during Init is written back to Z at once.
                    if (IsLinear)
                    {
                        SaveCountsPerMMValue();
                        OnResolutionChanged();
                    }
                    OnPropertyChanged("CountsPerMM");
                }
            }
        }

        /// <summary>
        /// Resolution in counts per revolution, Is Rotary Sensor
        /// </summary>
        public int CountsPerRevolution
        {
            get { return _countsPerRevolution; }
            set
            {
                if (value != _countsPerRevolution)
                {
                    _countsPerRevolution = value;
                    if(!IsLinear)
                    {
                        // Z is written only outside init, or when Init runs with defaults.
                        // ResolutionChanged is still raised in both cases.
                        if (!OnInit || _initDefaults)
                        {
                            SaveCountsPerRevolutionValue();
                        }
                        OnResolutionChanged();
                    }
                    OnPropertyChanged("CountsPerRevolution");
                }
            }
        }

        /// <summary>
        /// The Ref to the generic model
        /// </summary>
        public SensorGenericModel GenericModel
        {
            get { return _genericModel; }
            set
            {
                if (_genericModel != value)
                {
                    // Handlers are removed from the old model before the swap, so its events no
                    // longer reach this sensor. Setting null only unregisters.
                    if (_genericModel != null)
                    {
                        UnregisterGenericModelEvents();
                    }

                    _genericModel = value;

                    if (_genericModel != null)
                    {
                        RegisterGenericModelEvents();
                    }   
                }
            }
        }

        /// <summary>
        /// The Page Model
        /// </summary>
        public ParametersPageModel PageModel
        {
            get
            {
                // Null when no generic model is attached. Every parameter write checks for this
                // first.
                return GenericModel != null ? GenericModel.PageModel : null;
            }
        }

        protected bool OnInit
        {
            // When _onInit is false, GenericModel is dereferenced, so GenericModel must be set
            // before any setter or handler that reads OnInit runs.
            get { return _onInit || GenericModel.OnInit; }
            private set { _onInit = value; }
        }


        /// <summary>
        /// Sensor sample time
        /// </summary>
        public int TS //TS
        {
            get { return _ts; }
            set
            {
                // A value of 0 is stored as 50. Setting TS to 0 when it is already 50 changes
                // nothing and raises no notification.
                var ts = value == 0 ? 50 : value; // 50 value used by default is 0
                if (_ts != ts)
                {
                    _ts = ts;
                    // OnTSChanged is a no-op in this class. Derived classes react to the new
                    // sample time only outside init.
                    if (!OnInit)
                        OnTSChanged();
                    OnPropertyChanged("TS");
                }
            }
        }

        /// <summary>
        /// Determines if the sensor works with a stepper motor
        /// </summary>
        public bool IsStepper
        {
            get { return _isStepper; }
            set
            {
                if (_isStepper != value)
                {
                    _isStepper = value;
                    OnPropertyChanged("IsStepper", false);
                }
            }
        }

        /// <summary>
        /// The base class reports support unconditionally. Derived sensors can override this to
        /// depend on the drive version.
        /// </summary>
        public virtual bool SupportedByDriveVersion
        {
            get
            {
                return true;
            }
        }

        public string Name
        {
            get
            {
                return ModelUtils.GetSensorName(SensorID);
            }
        }

        #endregion

        #region Construction

        /// <summary>
        /// Accessible only to derived classes. UnMatchSensors starts as an empty list, so readers
        /// never see null until SetUnMatchSensors replaces it.
        /// </summary>
        protected SensorBaseModel(SensorID sensorID)
        {
            UnMatchSensors = new List<SensorID>();
            _sensorID = sensorID;
        }
        #endregion

        #region Methods

        protected virtual void OnTSChanged()
        {

        }

        protected virtual void OnResolutionChanged()
        {
            // The flag is set even when no handler is attached. Init and Socket_SensorTypeChanged
            // rely on it to know that a resolution setter already saved.
            _resolutionChanged = true;
            if (ResolutionChanged != null)
            {
                ResolutionChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// With a new socket, this subscribes to its events. With no socket, it removes this
        /// sensor's tracked parameters from the changed list, unless the torque test is moving to
        /// the default socket. Both properties are then announced without a Save.
        /// </summary>
        protected virtual void OnSocketChanged(Socket oldSocket)
        {
            if (Socket != null)
            {
                _socket.SensorTypeChanged += Socket_SensorTypeChanged;
                _socket.FunctionChanged += Socket_FunctionChanged;
            }
            else if (!WhileMovingToDefaultSocket)
            {
               CleanParameters();
            }

            OnPropertyChanged("ControlFunctions", false);
            OnPropertyChanged("SensorType", false);
        }

        protected virtual void Socket_SensorTypeChanged(object sender, SensorTypeEventArgs e)
        {
            //We have changed the type of the sensor so here then recalc/load...
            OnPropertyChanged("SensorType");
            // Reloads only when linear is the new or the old type. Linear and rotary keep their
            // resolution in different forms: a float from ZF, or an integer count.
            if (SensorType == SensorTypeEnum.Linear || e.OldSensorType == SensorTypeEnum.Linear)
            {
                _resolutionChanged = false;
                UpdateResolutionCategory();
                // If the reload left both values unchanged, the current category is written and
                // announced anyway. Two equal numbers are skipped; for example, both still at
                // their initial -1 means nothing has been loaded yet.
                if (!_resolutionChanged && CountsPerMM != CountsPerRevolution)
                {
                    SaveResolutionCategory();
                    OnResolutionChanged();
                }
                // CA[18] depends on whether the resolution is linear, so it is recomputed after
                // any linear change.
                SaveCA18();
            }
        }

        private void Socket_FunctionChanged(object sender, ControlFunctionEventArgs e)
        {
            OnPropertyChanged("ControlFunctions");
            // The Z index follows the control-function bits (see GetZIndex). The value is reread
            // during init or when moving to or from None. Otherwise the in-memory resolution is
            // kept and written under the new function's Z slots.
            if (OnInit || ControlFunctions == (int)ControlFunctionEnum.None || e.OldControlFunction == ControlFunctionEnum.None)
            {
                UpdateResolutionCategory();
            }
            SaveResolutionCategory();
            // Halls parameters are rewritten only outside init. SaveDigitalHalls also returns
            // early when the socket no longer has the commutation bit.
            if (!OnInit)
                SaveDigitalHalls();
            SaveCA18();
        }

        /// <summary>
        /// Cleans all parameters, specific per model.
        /// </summary>
        public virtual void CleanParameters()
        {
            // Each name recorded by SaveCA18 or OnParameterChanged is removed from the tool
            // model's changed list. The set is emptied even when there is no page model.
            if (PageModel != null && PageModel.ToolModel != null)
            {
                foreach (var paramName in _paramsNames)
                {
                    PageModel.ToolModel.ChangedParams.RemoveByFullName(paramName, false);
                }
            }
            _paramsNames.Clear();
        }
        
        /// <summary>
        /// Indicates whether this sensor is a Commutation sensor (encoders or digital halls)
        /// </summary>        
        public bool IsCommutationSensor()
        {
            return (ControlFunctions & (int)ControlFunctionEnum.Commutation) != 0;
        }

        /// <summary>
        /// Indicates whether this sensor is a Position sensor
        /// </summary>        
        public bool IsPositionSensor()
        {
            return (ControlFunctions & (int)ControlFunctionEnum.Position) != 0;
        }

        /// <summary>
        /// Indicates whether this sensor is a Velocity sensor
        /// </summary>        
        public bool IsVelocitySensor()
        {
            return (ControlFunctions & (int)ControlFunctionEnum.Velocity) != 0;
        }
        
        protected virtual void AfterIsOnLoadChanged()
        {
        }

        /// <summary>
        /// AxisControlConfigChanged feeds both the stepper and gantry handlers.
        /// UnregisterGenericModelEvents must remove the exact same pairs, or stale handlers keep
        /// firing.
        /// </summary>
        protected virtual void RegisterGenericModelEvents()
        {
            GenericModel.IsRotaryOnMotorChanged += GenericModel_CA18Changed;
            GenericModel.MotorMagneticPitchChanged += GenericModel_CA18Changed;
            GenericModel.CA18FactorChanged += GenericModel_CA18Changed;

            GenericModel.AxisControlConfigChanged += GenericModel_StepperChanged;
            GenericModel.MotorTypeChanged += GenericModel_StepperChanged;

            GenericModel.AxisControlConfigChanged += GenericModel_GantryChanged;
            GenericModel.AxisIdentityChanged += GenericModel_GantryChanged;
            GenericModel.FeedbackConfigChanged += GenericModel_GantryChanged;
        }

        protected virtual void UnregisterGenericModelEvents()
        {
            GenericModel.IsRotaryOnMotorChanged -= GenericModel_CA18Changed;
            GenericModel.MotorMagneticPitchChanged -= GenericModel_CA18Changed;
            GenericModel.CA18FactorChanged -= GenericModel_CA18Changed;

            GenericModel.AxisControlConfigChanged -= GenericModel_StepperChanged;
            GenericModel.MotorTypeChanged -= GenericModel_StepperChanged;

            GenericModel.AxisControlConfigChanged -= GenericModel_GantryChanged;
            GenericModel.AxisIdentityChanged -= GenericModel_GantryChanged;
            GenericModel.FeedbackConfigChanged -= GenericModel_GantryChanged;
        }

        private void GenericModel_CA18Changed(object sender, EventArgs e)
        {
            SaveCA18();
        }

        private void GenericModel_StepperChanged(object sender, EventArgs e)
        {
            // True for either stepper axis configuration or a stepper motor type. This affects the
            // defaults for digital halls and the CA[17]/CA[20] choice.
            IsStepper = GenericModel.AxisControlConfig == AxisControlEnum.StepperWithFeedback ||
                                GenericModel.AxisControlConfig == AxisControlEnum.StepperNoFeedback ||
                                SyreLio.Target.Model.MotorTypeHelper.IsStepperMotor((int)GenericModel.MotorType);
        }

        private void GenericModel_GantryChanged(object sender, EventArgs e)
        {
            // All three conditions must hold. GetZIndex and SaveZValue then map a load sensor to
            // Z[7].
            IsGantryMasterDualLoop = GenericModel.AxisControlConfig == AxisControlEnum.Gantry &&
                                           GenericModel.AxisIdentity == AxisIdentityEnum.Master &&
                                           GenericModel.FeedbackConfig == FeedbackEnum.Dual;
        }
        #endregion

        #region Main Functionality

        /// <summary>
        /// Initialization of all settings based on events from the Socket.
        /// </summary>
        /// <param name="initDefaults">Initialization based on events.</param>
        public void Init(bool initDefaults = false)
        {
            // Both flags are set before any loading. The setters that check OnInit then skip their
            // parameter writes while values are read in.
            _initDefaults = initDefaults;
            OnInit = true;
            
            SensorSpecificBeforeInit(initDefaults);

            // Reads TS directly from the tool model, so PageModel must be non-null here. A stored
            // 0 becomes 50.
            TS = PageModel.ToolModel.GetBestParamValueAsInteger("TS");

            InitSensorFilter(initDefaults);

            // The flag is cleared first. Afterward it shows whether loading changed the
            // resolution, because a change goes through OnResolutionChanged.
            _resolutionChanged = false;
            UpdateResolutionCategory(); 
            //Counts per MM
            //Counts per revolution

            SetDirection(initDefaults);
            SetDigitalHalls(initDefaults);

            SensorSpecificAfterInit(initDefaults);

            // Cleared before the writes below, so the setters and Save behave as they do outside
            // init.
            OnInit = false;

            if (initDefaults)
            {
                ApplySensorFilter();
                if (!_resolutionChanged)
                {
                    //Reason is that such event will occur while being in default
                    //Thus, forcing it will result in saving a default counts which will
                    //probably be wrong.
                    SaveResolutionCategory();
                }
            }
            // Runs in both modes and ends with CA[18] computed from the loaded or default values.
            Save();
        }

        protected virtual void SensorSpecificBeforeInit(bool initDefaults) { }
        protected virtual void SensorSpecificAfterInit(bool initDefaults) { }

        #endregion

        #region Save Settings

        /// <summary>
        /// Call all functionality needed to save the model settings
        /// </summary>
        public void Save()
        {
            // Hook order: the derived-class work runs before CA[18] is computed, then the
            // follow-up hook runs.
            SensorSpecificBeforeSave();
            SaveCA18();
            SensorSpecificAfterSave();
        }

        protected virtual void SensorSpecificBeforeSave() {}
        protected virtual void SensorSpecificAfterSave() {}

        protected virtual void SaveCountsPerMMValue()
        {
            // The "R" round-trip string yields the decimal the float prints as. For example, 0.1f
            // becomes 0.1 instead of 0.100000001490116. A value of 2000 counts/mm is stored as
            // 1000/2000 = 0.5. Zero stays 0, avoiding a division by zero.
            var mmDouble = double.Parse(CountsPerMM.ToString("R"));
            var val = mmDouble == 0 ? 0 : (float)(1000 / mmDouble);

            SaveZValue(val);
        }

        protected virtual void SaveCountsPerRevolutionValue()
        {
            SaveZValue(CountsPerRevolution);
        }

        protected virtual void LoadCountsPerMMValue()
        {
            // Reached only for linear sensors, where GetZValue returns a boxed float, which this
            // cast unboxes. The stored 0.5 gives back 1000/0.5 = 2000 counts/mm.
            var singleVal = (float)GetZValue();
            var val = double.Parse(singleVal.ToString());

            CountsPerMM = val == 0 ? 0 : (float)(1000 / val);
        }

        protected virtual void LoadCountsPerRevolutionValue()
        {
            // For non-linear sensors, GetZValue always boxes an int (ZI, truncated ZF, or 0),
            // which this unboxes.
            CountsPerRevolution = (int)GetZValue();
        }

        /// <summary>
        /// Gets the Socket resolution, according to its sensor type.
        /// </summary>
        /// <returns>Socket Resolution, according to its sensor type.</returns>
        public virtual float GetFeedbackResolution()
        {
            // Rotary counts are widened to float so both kinds share one return type, which
            // SaveCA18 uses.
            return IsLinear ? CountsPerMM : CountsPerRevolution;
        }

        /// <summary>
        /// Update resolution according to the sensor type.
        /// </summary>
        public void UpdateResolutionCategory()
        {
            if (IsLinear)
            {
                LoadCountsPerMMValue();
            }
            else
            {
                LoadCountsPerRevolutionValue();
            }
        }

        /// <summary>
        /// Save resolution according to the sensor type.
        /// </summary>
        public void SaveResolutionCategory()
        {
            // Same guard as CountsPerRevolution: writes happen outside init, or during Init with
            // defaults.
            if (!OnInit || _initDefaults)
            {
                if (IsLinear)
                {
                    SaveCountsPerMMValue();
                }
                else
                {
                    SaveCountsPerRevolutionValue();
                }
            }
        }

        /// <summary>
        /// Sensors listed here, and a missing socket, always get F0. With defaults, SaveDirection
        /// is also called explicitly, because the Direction setter writes only when the value
        /// changes and would skip a value already at F0.
        /// </summary>
        private void SetDirection(bool InitDefaults)
        {
            // Special cases
            if (InitDefaults
                || SensorID == SensorID.GantryMaster
                || SensorID == SensorID.SerialExclusive
                || SensorID == SensorID.CopyMainProfile
                || SensorID == SensorID.SocketProfiler
                || SensorID == SensorID.FastReference
                || SensorID == SensorID.PWMDutyCyclePortA
                || SensorID == SensorID.HallsOnlyPortA
                || Socket == null)
            {
                Direction = DirectionEnum.F0;
                if (InitDefaults)
                {
                    SaveDirection();
                }
            }
            else
            {
                // The parameter index is built from the socket number plus 3. A socket number of 1
                // gives "CA[54]", and 2 gives "CA[55]".
                var dirStr = String.Format("CA[5{0}]", (int)Socket.SocketNum + 3);
                Direction = (DirectionEnum)PageModel.ToolModel.GetBestParamValueAsInteger(dirStr);
            }
        }

        private void SaveDirection()
        {
            if (PageModel == null)
            {
                return;
            }
            if (Socket != null)
            {
                var dirStr = String.Format("CA[5{0}]", (int)Socket.SocketNum + 3);
                PageModel.SafelyUpdateParamByFullName(dirStr, (int)Direction);  
            }            
        }

        /// <summary>
        /// Updates the socket's CA[9x] parameter so that the encoder location returns to the original value.
        /// The value is to set in terms of counts.
        /// </summary>
        /// <param name="value"></param>
        protected void SaveAbsolutePositionOffset(int value)
        {
            if (PageModel != null && Socket != null)
            {
                // The socket number is appended to 9. Socket 2 gives "CA[92]".
                var pa = string.Format("CA[9{0}]", (int)Socket.SocketNum);
                PageModel.SafelyUpdateParamByFullName(pa, value);
            }
        }

        private void SetDigitalHalls(bool initDefaults = false)
        {
            if (initDefaults)
            {
                // Default halls are on for the halls-only and quad port A sensors. The restricted
                // quad sensor gets them only when it is rotary and not on a stepper.
                if (SensorID == SensorID.HallsOnlyPortA ||
                    SensorID == SensorID.EncoderQuadPortA ||
                    (SensorID == SensorID.EncoderQuadPortARestricted && !IsLinear && !IsStepper))
                {
                    DigitalHalls = HallsRegularEnum.DigitalHalls;
                }
                else
                {
                    DigitalHalls = HallsRegularEnum.NoHalls;
                }
                // Called explicitly because the DigitalHalls setter does not save during init.
                SaveDigitalHalls();
            }
            else
            {
                // Halls count as on only when CA[17] holds the DigitalHalls phasing value. The
                // comparison result, 1 or 0, is cast to HallsRegularEnum.
                DigitalHalls =
                    (HallsRegularEnum)
                        (PageModel.ToolModel.GetBestParamValueAsInteger("CA[17]") == (int)AutoPhasingID.DigitalHalls ? 1 : 0);
            }
        }

        protected virtual void SaveDigitalHalls()
        {
            if (PageModel == null || !IsCommutationSensor())
            {
                return;
            }

            // These values apply when digital halls are used. Stepper axis configurations use
            // Stepper phasing with halls off. Other configurations without halls take the method
            // from GetNoHallsCommutationMethod.
            int autoPhasing = (int)AutoPhasingID.DigitalHalls; //1
            int useHallParam = 1; //When using quad encoder usually 1

            // Stepper configurations take priority. They write Stepper phasing with CA[20]=0 even
            // if DigitalHalls is selected, while UseDigitalHalls below still reflects the
            // selection.
            if (GenericModel.AxisControlConfig == AxisControlEnum.StepperWithFeedback ||
                GenericModel.AxisControlConfig == AxisControlEnum.StepperNoFeedback)
            {
                autoPhasing = (int)AutoPhasingID.Stepper;
                useHallParam = 0;
            }
            else if (DigitalHalls != HallsRegularEnum.DigitalHalls)
            {
                autoPhasing = (int)GetNoHallsCommutationMethod();

                // CA[20] stays 1 when any socket is assigned the halls-only sensor.
                if (!HallsOnlySensorExists())
                {
                    //If we are in permanent plus halls path.
                    useHallParam = 0;
                }
            }

            PageModel.SafelyUpdateParamByFullName("CA[17]", autoPhasing);
            PageModel.SafelyUpdateParamByFullName("CA[20]", useHallParam);

            // Keeps the generic model's halls flag in step with this sensor after CA[17]/CA[20]
            // are written.
            GenericModel.UseDigitalHalls = DigitalHalls == HallsRegularEnum.DigitalHalls;
        }

        /// <summary>
        /// The base class returns Stepper phasing for commutation without halls. Derived sensors
        /// override this to pick their own method.
        /// </summary>
        protected virtual AutoPhasingID GetNoHallsCommutationMethod()
        {
            return AutoPhasingID.Stepper;
        }

        private bool HallsOnlySensorExists()
        {
            // Checks the four socket assignments CA[41]..CA[44] in the tool model. It stops at the
            // first halls-only sensor found.
            for (int i = 1; i <= 4; i++)
            {
                var currSensor = (SensorID)PageModel.ToolModel.GetBestParamValueAsInteger(String.Format("CA[4{0}]", i));
                if (currSensor == SensorID.HallsOnlyPortA)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Filter

        /// <summary>
        /// Load and initialize FIR settings.
        /// </summary>
        public virtual void InitSensorFilter(bool initDefault)
        {
            if (initDefault)
            {
                // Defaults disable the filter. The write to CA[70+n]/CA[74+n] happens later,
                // through ApplySensorFilter in Init.
                FIRFilterWindowSize = SocketFilterWindowSize.Disabled;
            }
            else
            {
                var filterType = SocketFilterType.Disabled;
                var firWindow = SocketFilterWindowSize.Disabled;

                if (PageModel != null && Socket != null)
                {
                    var socketNumber = (int)Socket.SocketNum;

                    // FIR Enable
                    object val;
                    // The enable flag for socket n sits at 74+n, so socket 1 reads "CA[75]". If
                    // the read fails, FIRFilterWindowSize keeps its current value.
                    string paramName = "CA[" + (74 + socketNumber) + "]";
                    if (PageModel.GetBestParamValue(paramName, out val))
                    {
                        filterType = (SocketFilterType)val;
                        switch (filterType)
                        {
                            case SocketFilterType.Disabled:
                                firWindow = SocketFilterWindowSize.Disabled;
                                break;

                            case SocketFilterType.FIR:
                                // CA70-CA73 window size.
                                string firWindowStr = "CA[" + (70 + socketNumber) + "]";
                                // The window size is read only for FIR. If that read fails, the
                                // window falls back to Disabled.
                                if (PageModel.GetBestParamValue(firWindowStr, out val))
                                {
                                    firWindow = (SocketFilterWindowSize)val;
                                }
                                break;

                            default:
                                // An unrecognised filter type returns without touching
                                // FIRFilterWindowSize.
                                return;
                        }
                        FIRFilterWindowSize = firWindow;
                    }
                }
            }
        }

        public void ApplySensorFilter()
        {
            if (PageModel != null && Socket != null)
            {
                int socketNumber = (int)Socket.SocketNum;

                // The window size goes to CA[70+n] first. The enable flag at CA[74+n] is then
                // derived from it: a Disabled window disables the filter, and any other window
                // enables FIR.
                PageModel.SafelyUpdateParam("CA", 70 + socketNumber, (int)FIRFilterWindowSize); // CA 70..73

                // new FIR enable behaviour: send value to drive only if FIR enabled
                var socketFilterType = SocketFilterType.Disabled;
                if (FIRFilterWindowSize == SocketFilterWindowSize.Disabled)
                {
                    socketFilterType = SocketFilterType.Disabled;
                }
                else
                {
                    socketFilterType = SocketFilterType.FIR;
                }

                PageModel.SafelyUpdateParam("CA", 74 + socketNumber, (int)socketFilterType);  // CA 74..77
            }

        }

        #endregion

        #region CA[18]

        /// <summary>
        /// Calculate and save CA[18], with respect to sensor type and variables that might affect it.
        /// </summary>
        public void SaveCA18()
        {
            // CA[18] is written only for a commutation sensor on a socket with a page model.
            // Rotary brush motors skip it.
            if (Socket == null || PageModel == null || !IsCommutationSensor() || GenericModel.MotorType == MotorTypeEnum.RotaryBrush)
            {
                return;
            }

            float resolution = GetFeedbackResolution();
            
            // A linear resolution in counts per mm is scaled by the magnetic pitch unless the
            // rotary-on-motor flag is set. For example, 1000 counts/mm times a pitch of 32 gives
            // 32000.
            if (IsLinear && !GenericModel.IsRotaryOnMotor)
            {
                resolution *= GenericModel.MotorMagneticPitch;
            }

            // Load sensors also multiply by CA18Factor. Math.Round defaults to rounding halves to
            // even, so 2.5 becomes 2 and 3.5 becomes 4.
            int ca18 = (int)Math.Round(IsOnMotor ? resolution : (resolution*GenericModel.CA18Factor));
                        
            PageModel.SafelyUpdateParamByFullName("CA[18]", ca18);
            // Recorded so that CleanParameters can remove CA[18] from the changed list when the
            // socket goes away.
            _paramsNames.Add("CA[18]"); //Used for cache cleaning.
        }

        #endregion

        #region CA[34..37]

        /// <summary>
        /// Indicates whether this sensor is a Current sensor (CA[34..37])
        /// </summary>        
        public bool IsCurrentSensor()
        {
            // Scans the socket assignments CA[41]..CA[44]. It returns true as soon as one of them
            // holds this sensor's ID, and false when there is no page or tool model.
            if (PageModel == null || PageModel.ToolModel == null)
            {
                return false;
            }

            object val = null;

            for (int j = 1; j < 5; j++)
            {
                string name = "CA[" + Convert.ToString(40 + j) + "]";
                if (PageModel.GetBestParamValue(name, out val))
                {
                    SensorID socketChannel = (SensorID)val;
                    if (socketChannel == SensorID)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        #endregion

        #region Z[n]

        protected void OnParameterChanged(string paramName, object value)
        {
            // Assumes PageModel is set. Each name is recorded for later removal by
            // CleanParameters, and duplicates collapse in the set.
            PageModel.SafelyUpdateParamByFullName(paramName, value);
            _paramsNames.Add(paramName);
        }

        public int GetZIndex()
        {
            // A gantry dual-loop load sensor always maps to Z[7]. Otherwise the first matching
            // function wins, in commutation, position, velocity order. A sensor with both
            // commutation and position bits therefore reads from Z[5]. With no bit set, the result
            // is -1.
            if (IsGantryMasterDualLoop && IsOnLoad)
            {
                return 7;
            }

            if (IsCommutationSensor())
            {
                return 5;
            }

            if (IsPositionSensor())
            {
                return 7;
            }

            if (IsVelocitySensor())
            {
                return 6;
            }
            return -1;
        }

        /// <summary>
        /// Load Z according to sensor type, if it's linear we need float
        /// </summary>
        public object GetZValue()
        {
            // Both ZF[i] and ZI[i] are read. The type of the boxed result (float for linear, int
            // otherwise) must match the unboxing casts in the Load methods.
            var indx = GetZIndex();
            bool isLinear = SensorType == SensorTypeEnum.Linear;
            if (indx > 0 && PageModel != null && PageModel.ToolModel != null)
            {
                var floatNamePath = String.Format("ZF[{0}]", indx);
                var intNamePath = String.Format("ZI[{0}]", indx);

                float floatVal = PageModel.ToolModel.GetBestParamValueAsFloat(floatNamePath);
                int intVal = PageModel.ToolModel.GetBestParamValueAsInteger(intNamePath);
                if (isLinear)
                {
                    isLinear = true;
                    if (floatVal >= 0)
                    {
                        //ZF is positive if isLinear is true.
                        return floatVal;
                    }
                }
                else
                {
                    // ZI wins when positive. When ZI is 0, a non-negative ZF is truncated, so ZF
                    // 4096.7 yields 4096. A negative value in the chosen field falls through to
                    // the zero defaults below.
                    if (intVal >= 0)
                    {
                        if (intVal > 0)
                        {
                            //ZI takes precedence over ZF.
                            return intVal;
                        }
                        if (floatVal >= 0)
                        {
                            //ZI is zero, and ZF is non-zero.
                            return (int)floatVal;
                        }
                    }
                }
            }
            // Returns zero of the matching type when there is no valid index, no tool model, or a
            // negative stored value.
            if (isLinear)
            {
                return 0f;
            }
            return 0;
        }

        /// <summary>
        /// Save Z according to sensor type, if it's linear we need float
        /// </summary>
        /// <param name="val"></param>
        /// <param name="indx"></param>
        private void SaveZValue(object val, int indx)
        {
            if (indx > 0 && PageModel != null)
            {
                // The same value goes to ZF[i] and ZI[i]. Convert.ToInt32 rounds to nearest even,
                // so a linear 0.5 (2000 counts/mm) is stored as ZF 0.5 with ZI 0. GetZValue reads
                // ZF for linear sensors, so the float is what gets reloaded.
                var intVal = Convert.ToInt32(val);
                var floatVal = Convert.ToSingle(val);
                PageModel.SafelyUpdateParam("ZF", indx, floatVal);
                PageModel.SafelyUpdateParam("ZI", indx, intVal);
            }
        }

        public void SaveZValue(object val)
        {
            // Unlike GetZIndex, this writes every slot that applies. A commutation sensor updates
            // Z[5] and recomputes CA[18]. A gantry dual-loop master writes Z[7] only for its load
            // sensor, ignoring the position bit. Otherwise a position sensor writes Z[7], and
            // velocity writes Z[6].
            if (IsCommutationSensor())
            {
                SaveZValue(val, 5);
                SaveCA18();
            }
            if (IsGantryMasterDualLoop)
            {
                if (IsOnLoad)
                {
                    SaveZValue(val, 7); //Z[7] for Gantry.
                }
            }
            else if (IsPositionSensor())
            {
                SaveZValue(val, 7); //Z[7] for Quad Cascade
            }

            if (IsVelocitySensor())
            {
                SaveZValue(val, 6);
            }
        }
        
        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName, bool saveSensor = true)
        {
            // By default every notified change outside init runs Save, which recomputes CA[18].
            // Setters that pass false only notify.
            if (saveSensor && !OnInit)
                Save();
            
            // The handler is copied to a local before the null check, so a handler removed between
            // the check and the call is still invoked safely.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
