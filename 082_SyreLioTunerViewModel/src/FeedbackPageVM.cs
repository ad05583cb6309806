/*
 * View model for the feedback settings page. It keeps four sockets, each holding at most one
 * sensor model, and maps sensor IDs to property-grid view models. It also keeps the motor and load
 * main properties, three filter lists and a shared generic sensor model in step with the drive
 * configuration. Drive values arrive through GetDriveData and the parameter-change overrides;
 * configuration events rebuild the function-to-socket list and reset default sensors. A socket
 * sensor change runs through s_SensorChanged into commutation data, GS parameters, motor
 * resolution, gantry resolution and the home socket. The generic model's OnInit flag is raised
 * around bulk loads so that recalculations and parameter writes are skipped until the load is
 * done.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight.Command;
using SyreLio.Tuner.Model;
using SyreLio.Target.Model;
using SyreLio.Tuner.Model.Feedback;
using System.Windows.Input;
using System.Windows.Threading;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model.TargetDevices;
using System.Linq;
using System.Collections.ObjectModel;
using SyreLio.Tuner.Model.Feedback.Miscellaneous;
using SyreLio.Core.PropertyGrid;
using SyreLio.Tuner.Model.Feedback.Analog;
using System.Text;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Utils;
using SyreLio.Core.WPF;
using SyreLio.Core.Base.Strings;

namespace SyreLio.Tuner.ViewModel
{
    /// <summary>
    /// Derives from TunerBaseVM. InvalidProperties, HasInvalidParam, ConfigModel, ToolModel,
    /// SafelyUpdateParamByFullName and the page hooks used below are not declared in this class and
    /// come from that base.
    /// </summary>
    public class FeedbackPageVM : TunerBaseVM
    {
        #region Prop Names

        /// <summary>
        /// These names serve three purposes. They are raised in PropertyChanged, registered in
        /// PropertyNames by the constructor, and used as keys into InvalidProperties, so one string
        /// must match in all three places.
        /// </summary>
        const string MotorSensorProperties_PROP = "MotorSensorProperties";
        const string LoadSensorProperties_PROP = "LoadSensorProperties";
        const string SelectedSensorInSockets_PROP = "SelectedSensorInSockets";

        #endregion

        #region Vars

        /// <summary>
        /// Starts true. The first GetDriveData calls SetFilter on the three filter lists and then
        /// clears it, so later drive reads keep the filters the user has set.
        /// </summary>
        bool firstTimeInPage;
        /// <summary>
        /// Raised only while GetDriveData puts a drive-reported sensor into a socket.
        /// s_SensorChanged then skips Init(true), because GetDriveData calls Init(false) on that
        /// sensor right after.
        /// </summary>
        bool setFromDrive;
        /// <summary>
        /// Paused on page exit, and when the tool is hidden or disabled. Unpaused on page enter. It
        /// pulls its sensors through the GetDisplaySensors callback.
        /// </summary>
        SensorPositionUpdater sensorPositionUpdater;
        /// <summary>
        /// Previous operation mode, stored when configuration init ends and on every mode change.
        /// UpdateVelPosFactor therefore also runs when the mode leaves Position, which resets FF3
        /// to 1.
        /// </summary>
        OperationModeEnum _lastOperatiomMode;

        #endregion

        #region Prop Members
        /// <summary>
        /// Created once in the constructor. There is no setter, so every handler wired to its
        /// events stays bound to this one instance.
        /// </summary>
        private FeedbackPageModel model;
        public FeedbackPageModel Model
        {
            get { return model; }
        }
        /// <summary>
        /// Keyed by SensorID. Many methods index it directly, for example Undefined, AnalogHall,
        /// CommutationEncoder, GallerexGantryMaster, BiSS, AnalogUI, X4Quad and RaySafe375, so each
        /// of those keys must be present; the Dictionary indexer throws KeyNotFoundException for a
        /// missing key.
        /// </summary>
        private Dictionary<SensorID, PropertyGridVM> _sensorsVM;
        public Dictionary<SensorID, PropertyGridVM> SensorsVM
        {
            get
            {
                return _sensorsVM;
            }
            set
            {
                // Acts only when a different dictionary is assigned. Assigning the same instance
                // again neither relinks models nor raises a notification.
                if (_sensorsVM != value)
                {
                    _sensorsVM = value;
                    SensorBaseModel sModel;
                    // Every grid whose model is a SensorBaseModel is pointed at the one shared
                    // SensorGenericModel, so all sensors read the same motor, axis and CA18 data.
                    // Grids with any other model type are skipped.
                    foreach (PropertyGridVM item in _sensorsVM.Values)
                    {
                        sModel = item.Model as SensorBaseModel;
                        if (sModel != null)
                            sModel.GenericModel = Model.SensorGenericModel;
                    }

                    // The filter lists must already exist; the constructor creates them in
                    // InitFilteredLists, before anything can assign this property.
                    InitSensorsForFilteredLists();

                    RaisePropertyChanged("SensorsVM");
                }
            }
        }

        /// <summary>
        /// Grid for the motor sensor. The setter moves the CollectionChanged subscription from the
        /// old grid to the new one, so edits in a replaced grid no longer affect the
        /// invalid-property state.
        /// </summary>
        private PropertyGridVM _motorSensorProperties;
        public PropertyGridVM MotorSensorProperties
        {
            get
            {
                return _motorSensorProperties;
            }
            set
            {
                if (_motorSensorProperties != value)
                {
                    // Clears any invalid marker left by the previous grid before the swap.
                    // RemoveInvalidProperty also recomputes HasInvalidParam from the remaining
                    // count.
                    RemoveInvalidProperty(MotorSensorProperties_PROP);
                    if (_motorSensorProperties != null)
                    {
                        _motorSensorProperties.CollectionChanged -= MotorSensorProperties_CollectionChanged;
                    }
                    _motorSensorProperties = value;
                    if (_motorSensorProperties != null)
                    {
                        _motorSensorProperties.CollectionChanged += MotorSensorProperties_CollectionChanged;
                    }

                    RaisePropertyChanged(MotorSensorProperties_PROP);
                }
            }
        }

        /// <summary>
        /// Grid for the load sensor. It follows the same unsubscribe, swap and subscribe pattern as
        /// MotorSensorProperties, under its own property name.
        /// </summary>
        private PropertyGridVM _loadSensorProperties;
        public PropertyGridVM LoadSensorProperties
        {
            get
            {
                return _loadSensorProperties;
            }
            set
            {
                if (_loadSensorProperties != value)
                {
                    RemoveInvalidProperty(LoadSensorProperties_PROP);
                    if (_loadSensorProperties != null)
                    {
                        _loadSensorProperties.CollectionChanged -= LoadSensorProperties_CollectionChanged;
                    }
                    _loadSensorProperties = value;
                    if (_loadSensorProperties != null)
                    {
                        _loadSensorProperties.CollectionChanged += LoadSensorProperties_CollectionChanged;
                    }

                    RaisePropertyChanged(LoadSensorProperties_PROP);
                }
            }
        }

        /// <summary>
        /// Commands bound by the view, all created in the constructor. The parameterless
        /// SocketChangedCommand only refreshes the main sensors, while SelectedSocketChangedCommand
        /// receives the clicked tree item and drives the selection logic.
        /// </summary>
        public RelayCommand SocketChangedCommand { get; set; }
        public RelayCommand<object> SelectedSocketChangedCommand { get; set; }
        public RelayCommand<object> SelectedSensorChangedCommand { get; set; }
        public RelayCommand AddSensorCommand { get; set; }
        public RelayCommand DeleteSensorCommand { get; set; }
        public RelayCommand<SensorBaseModel> DeleteSensorBySenesorCommand { get; set; }
        public RelayCommand<KeyEventArgs> KeyDownCommand { get; set; }
        public RelayCommand<SensorBaseModel> SelectSenesorInSocketsCommand { get; set; }

        /// <summary>
        /// Selected socket in the sockets tree. It is null when the user clicks a sensor node
        /// instead of a socket; SocketChangedExec(object) sets it through an as-cast.
        /// </summary>
        Socket selectedSocket;
        public Socket SelectedSocket
        {
            get { return selectedSocket; }
            set
            {
                if (selectedSocket != value)
                {
                    selectedSocket = value;
                    // Mirrors the socket into SelectedItemInSockets. While SocketChangedExec
                    // raises _selectionChangingInSocketsTree, this write is ignored.
                    SelectedItemInSockets = selectedSocket;
                }
            }
        }


        /// <summary>
        /// Grid for the sensor currently chosen in the sockets tree. GetDisplaySensors,
        /// DeleteSensorExec and the Delete key all act on its model.
        /// </summary>
        private PropertyGridVM selectedSensorInSockets;
        public PropertyGridVM SelectedSensorInSockets
        {
            get { return selectedSensorInSockets; }
            set
            {
                if (selectedSensorInSockets != value)
                {
                    // Clears the stale invalid entry before the swap, as the main-sensor setters
                    // do.
                    RemoveInvalidProperty(SelectedSensorInSockets_PROP);

                    if (selectedSensorInSockets != null)
                    {
                        selectedSensorInSockets.CollectionChanged -= SelectedSensorInSocketsProperties_CollectionChanged;
                    }
                    selectedSensorInSockets = value;
                    if (selectedSensorInSockets != null)
                    {
                        selectedSensorInSockets.CollectionChanged += SelectedSensorInSocketsProperties_CollectionChanged;
                        // Only a non-null grid updates the tree selection. Setting null leaves
                        // SelectedItemInSockets pointing at the previous item.
                        SelectedItemInSockets = selectedSensorInSockets.Model;
                    }
                    RaisePropertyChanged(SelectedSensorInSockets_PROP);
                }
            }
        }

        /// <summary>
        /// Guard raised by SocketChangedExec(object) for the duration of its property updates. It
        /// stops the SelectedSocket and SelectedSensorInSockets setters from replacing the item the
        /// tree itself just selected.
        /// </summary>
        bool _selectionChangingInSocketsTree;
        object _selectedItemInSockets;
        public object SelectedItemInSockets
        {
            get { return _selectedItemInSockets; }
            set
            {
                // While the guard is raised, writes are dropped silently. This is why
                // SocketChangedExec assigns the tree item before raising the guard.
                if (_selectedItemInSockets != value && !_selectionChangingInSocketsTree)
                {
                    _selectedItemInSockets = value;
                    RaisePropertyChanged("SelectedItemInSockets");
                }
            }
        }

        /// <summary>
        /// Set by SensorChangedExec and read by AddSensorExec. As an auto-property it raises no
        /// change notification.
        /// </summary>
        public SensorBaseModel SelectedSensor { get; set; }
        
        /// <summary>
        /// AdvancedFilterList reads the socket list, and each main list also sees the other side's
        /// properties. All three lists receive their sensor collections when SensorsVM is set.
        /// </summary>
        public SensorsFilterList AdvancedFilterList { get; set; }
        public SensorsFilterMainList MotorFilterList { get; set; }
        public SensorsFilterMainList LoadFilterList { get; set; }

        /// <summary>
        /// Filled once in the constructor from the SocketEnum values, with display text from
        /// FeedbackResources.
        /// </summary>
        public ObservableCollection<ComboObject> HomeSockets
        {
            get;
            private set;
        }

        /// <summary>
        /// Set in GetDriveData. While it is false, UpdateHomeSocket writes nothing, and
        /// GetDriveData does not read CA[110].
        /// </summary>
        bool _homeSocketVisible;
        public bool HomeSocketVisible
        {
            get { return _homeSocketVisible; }
            set
            {
                if (_homeSocketVisible != value)
                {
                    _homeSocketVisible = value;
                    RaisePropertyChanged("HomeSocketVisible");
                }
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// The order of construction matters. The model must exist before sockets are added, the
        /// sockets before SelectedSocket and the filter lists, and the filter lists before any
        /// SensorsVM assignment.
        /// </summary>
        public FeedbackPageVM()
        {
            firstTimeInPage = true;
            model = new FeedbackPageModel();
            model.ParameterChanged += new Tuner.CurrentPageModel.Model.ParameterChangedEventHandler(model_ParameterChanged);
            TunerPageID = TunerPageModelID.FeedbackSettings;
            // Registers the three grid property names plus "FF3", the model property that
            // UpdateVelPosFactor and GetDriveData write, with the base class.
            PropertyNames = new List<string> { MotorSensorProperties_PROP, LoadSensorProperties_PROP, SelectedSensorInSockets_PROP, "FF3" };
            

            SocketChangedCommand = new RelayCommand(SocketChangedExec);
            SelectedSocketChangedCommand = new RelayCommand<object>(SocketChangedExec);
            SelectedSensorChangedCommand = new RelayCommand<object>(SensorChangedExec);
            AddSensorCommand = new RelayCommand(AddSensorExec);
            DeleteSensorCommand = new RelayCommand(DeleteSensorExec);
            DeleteSensorBySenesorCommand = new RelayCommand<SensorBaseModel>(DeleteSensorBySensorExec);
            SelectSenesorInSocketsCommand = new RelayCommand<SensorBaseModel>(SelectSensorInSocketsExec);
            KeyDownCommand = new RelayCommand<KeyEventArgs>(KeyDownCommandExecute);

            // The sockets are created in order Socket1 to Socket4. Code elsewhere indexes Sockets
            // by (int)SocketNum - 1 (UpdateHomeSocket, GetConnectedSocket) and by fixed positions,
            // so this order must be kept. Each socket's SensorChanged and FunctionChanged are
            // wired through AddEvents.
            Socket temp = new Socket(this) { SocketNum = SocketEnum.Socket1 };
            AddEvents(temp);
            Model.Sockets.Add(temp);
            temp = new Socket(this) { SocketNum = SocketEnum.Socket2 };
            AddEvents(temp);
            Model.Sockets.Add(temp);
            temp = new Socket(this) { SocketNum = SocketEnum.Socket3 };
            AddEvents(temp);
            Model.Sockets.Add(temp);
            temp = new Socket(this) { SocketNum = SocketEnum.Socket4 };
            AddEvents(temp);
            Model.Sockets.Add(temp);

            SelectedSocket = Model.Sockets[0];
            // Only the motor side subscribes MotorProperties_IsRotaryChanged. The advanced filter
            // and the generic model's IsRotaryOnMotor follow the motor alone, while both sides
            // refresh the socket sensor types.
            Model.MotorProperties.SensorChangingByMain += MainProperties_SensorChanged;
            Model.MotorProperties.IsRotaryChanged += MotorProperties_IsRotaryChanged;
            Model.MotorProperties.IsRotaryChanged += RefreshIsRotary;
            Model.MotorProperties.SocketChanged += RefreshIsRotary;
            Model.MotorProperties.IsEnabledChanged += MotorProperties_IsEnabledChanged;
            Model.MotorProperties.SensorChanged += MotorProperties_SensorChanged;


            Model.LoadProperties.SensorChangingByMain += MainProperties_SensorChanged;
            Model.LoadProperties.IsRotaryChanged += RefreshIsRotary;
            Model.LoadProperties.SocketChanged += RefreshIsRotary;
            Model.LoadProperties.IsEnabledChanged += LoadProperties_IsEnabledChanged;
            Model.LoadProperties.SensorChanged += LoadProperties_SensorChanged;

            // A new CA18 factor changes the divisor in UpdateVelPosFactor, so FF3 is recomputed.
            this.Model.SensorGenericModel.CA18FactorChanged += _genericModel_CA18FactorChanged;

            InitFilteredLists();

            sensorPositionUpdater = new SensorPositionUpdater();
            // The generic model gets a back reference to this view model.
            this.Model.SensorGenericModel.PageModel = this;
            // The updater does not hold sensors itself. On each use it enumerates
            // GetDisplaySensors, so it always sees the current main and selected sensors.
            sensorPositionUpdater.GetDisplaySensors += GetDisplaySensors;

            HomeSockets = new ObservableCollection<ComboObject>();

            ComboListGenerator.SetupComboBox(
                HomeSockets, typeof(SocketEnum), Tuner.ViewModel.Properties.FeedbackResources.ResourceManager);
        }

        #endregion

        #region Events

        /// <summary>
        /// Any edit inside a watched grid clears that grid's invalid marker.
        /// </summary>
        void SelectedSensorInSocketsProperties_CollectionChanged(object sender, EventArgs e)
        {
            RemoveInvalidProperty(SelectedSensorInSockets_PROP);
        }

        void MotorSensorProperties_CollectionChanged(object sender, EventArgs e)
        {
            RemoveInvalidProperty(MotorSensorProperties_PROP);
        }

        void LoadSensorProperties_CollectionChanged(object sender, EventArgs e)
        {
            RemoveInvalidProperty(LoadSensorProperties_PROP);
        }

        /// <summary>
        /// Removes the name and sets HasInvalidParam from the remaining count, so the flag clears
        /// only when no invalid property is left.
        /// </summary>
        private void RemoveInvalidProperty(string propertyName)
        {
            InvalidProperties.Remove(propertyName);
            HasInvalidParam = InvalidParamsCount() > 0;
        }

        /// <summary>
        /// Forwards every model parameter change by full name into the tool's changed parameters.
        /// </summary>
        void model_ParameterChanged(string ChangedParamName, object value)
        {
            SafelyUpdateParamByFullName(ChangedParamName, value);
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// Only assigns the sensor. The follow-up work (Init, subscriptions, GS values, home
        /// socket) runs in s_SensorChanged, which AddEvents wired to the socket's SensorChanged
        /// event. This method does not check whether the socket is empty; AddSensorExec does.
        /// </summary>
        public void AddSensor(SensorBaseModel sensor, Socket socket)
        {
           socket.Sensor = sensor;
        }

        /// <summary>
        /// Clears the old socket before filling the new one. The sensor must already sit in a
        /// socket, because sensor.Socket is dereferenced without a null check.
        /// </summary>
        public void MoveSensorToSocket(SensorBaseModel sensor, Socket socket)
        {
            sensor.Socket.Sensor = null;
            socket.Sensor = sensor;
        }

        /// <summary>
        /// A null sensor, or a sensor not in any socket, is ignored.
        /// </summary>
        public void DeleteSensor(SensorBaseModel sensor)
        {
            if (sensor != null && sensor.Socket != null)
            {
                sensor.Socket.Sensor = null;
            }
        }
        #endregion

        #region Private Functions

        /// <summary>
        /// A lazy iterator, re-evaluated on each enumeration. It yields the enabled motor sensor,
        /// the enabled load sensor, then the selected grid's sensor. One sensor can therefore
        /// appear twice, and the last item is null when the selected grid's model is not a
        /// SensorBaseModel.
        /// </summary>
        IEnumerable<SensorBaseModel> GetDisplaySensors()
        {
            if (Model.MotorProperties.Sensor != null && Model.MotorProperties.IsEnabled)
                yield return Model.MotorProperties.Sensor;

            if (Model.LoadProperties.Sensor != null && Model.LoadProperties.IsEnabled)
                yield return Model.LoadProperties.Sensor;

            if (SelectedSensorInSockets != null)
                yield return SelectedSensorInSockets.Model as SensorBaseModel;
        }

        void MotorProperties_SensorChanged(object sender, SensorEventArgs e)
        {
            UpdateVelPosFactor();
        }

        /// <summary>
        /// CA18Factor is updated first because UpdateVelPosFactor divides by it.
        /// </summary>
        void LoadProperties_SensorChanged(object sender, SensorEventArgs e)
        {
            UpdateCA18Factor();
            UpdateVelPosFactor();
        }

        void _genericModel_CA18FactorChanged(object sender, EventArgs e)
        {
            UpdateVelPosFactor();
        }

        void MotorProperties_IsEnabledChanged(object sender, EventArgs e)
        {
            UpdateVelPosFactor();
            SetIsRotarySockets();
        }

        /// <summary>
        /// Subscribed in s_SensorChanged for each sensor placed in a socket. FF3 depends only on
        /// the main motor and load sensors, so it is recomputed only for those. Motor command
        /// resolution and gantry resolution are refreshed for any socket sensor.
        /// </summary>
        void Sensor_ResolutionChanged(object sender, EventArgs e)
        {
            SensorBaseModel sensor = (SensorBaseModel)sender;
            if (Model.MotorProperties.Sensor == sensor || Model.LoadProperties.Sensor == sensor)
                UpdateVelPosFactor();
            UpdateMaxMotor(sensor);
            UpdateGuntryResolution();
        }

        /// <summary>
        /// Reports the sensor's resolution and velocity/position roles to TunerToolModel. A
        /// gantry-master dual-loop sensor counts as position only when it is on the load, and
        /// nothing further is done for it. Otherwise, when one sensor is the commutation sensor and
        /// a GallerexGantryMaster sits in a socket, a second report pairs the commutation
        /// resolution with the master's roles. For example, placing the commutation sensor while
        /// socket 2 holds the master gives two calls.
        /// </summary>
        private void UpdateMaxMotor(SensorBaseModel s)
        {
            bool usedAsPosition = s.IsPositionSensor();
            if (s.IsGantryMasterDualLoop)
                usedAsPosition = s.IsOnLoad;

            TunerToolModel.MaxMotorCommandResChange(s.GetFeedbackResolution(), s.IsVelocitySensor(), usedAsPosition);

            if (s.IsGantryMasterDualLoop)
                return;

            // These hold sensor models, not flags. Both must be found for the paired report to be
            // sent.
            SensorBaseModel isCommutation = null;
            SensorBaseModel isMax = null;

            if (s.IsCommutationSensor())
            {
                isCommutation = s;
                // Only the first socket holding a GallerexGantryMaster is used.
                foreach (Socket item in Model.Sockets)
                {
                    if (item.Sensor != null && item.Sensor.SensorID == SensorID.GallerexGantryMaster)
                    {
                        isMax = item.Sensor;
                        break;
                    }
                }

            }
            else if (s.SensorID == SensorID.GallerexGantryMaster)
            {
                isMax = s;
                if (Model.CommutationSocket != null)
                    isCommutation = Model.CommutationSocket.Sensor;
            }

            if (isMax != null && isCommutation != null)
                TunerToolModel.MaxMotorCommandResChange(isCommutation.GetFeedbackResolution(), isMax.IsVelocitySensor(), isMax.IsPositionSensor());
        }

        /// <summary>
        /// Copies the main sensor's feedback resolution into the gantry master: CountsPerMM when
        /// the master is linear, otherwise CountsPerRevolution. Convert.ToInt32 rounds to the
        /// nearest integer with ties to even, so 2500.5 gives 2500 and 2501.5 gives 2502. A null
        /// main sensor gives 0.
        /// </summary>
        void SetResolution(SensorBaseModel mainSensor, SensorBaseModel gantryMaster)
        {
            float mainSensorResolutiono = 0f;
            if (mainSensor != null)
                mainSensorResolutiono = mainSensor.GetFeedbackResolution();

            if (gantryMaster.IsLinear)
                gantryMaster.CountsPerMM = mainSensorResolutiono;
            else
                gantryMaster.CountsPerRevolution = Convert.ToInt32(mainSensorResolutiono);
        }

        /// <summary>
        /// Writes the computed factor into the generic model. If that write raises
        /// CA18FactorChanged, _genericModel_CA18FactorChanged recomputes FF3 as well.
        /// </summary>
        void UpdateCA18Factor()
        {
            Model.SensorGenericModel.CA18Factor = CA18factor();
        }

        /// <summary>
        /// CA18Factor is updated before UpdateVelPosFactor so FF3 uses the new value.
        /// </summary>
        void LoadProperties_IsEnabledChanged(object sender, EventArgs e)
        {
            UpdateCA18Factor();
            SetIsRotarySockets();
            UpdateVelPosFactor();
        }

        void RefreshIsRotary(object sender, EventArgs e)
        {
            SetIsRotarySockets();
        }

        /// <summary>
        /// FF3 is the motor feedback resolution divided by load resolution times CA18Factor. It is
        /// computed only in Position mode with both main sensors present and enabled, a non-zero
        /// CA18Factor and a non-zero load resolution; otherwise FF3 is 1. Example: motor 10000,
        /// load 5000, factor 2 gives 10000 / (5000 * 2) = 1. During OnInit nothing is written, so
        /// the FF3 read from the drive in GetDriveData survives.
        /// </summary>
        void UpdateVelPosFactor()
        {
            if (Model.SensorGenericModel.OnInit)
                return;

            float factor = 1;

            if (Model.SensorGenericModel.CA18Factor != 0 &&
                ConfigModel.OperationModeConfig == OperationModeEnum.Position &&
                Model.LoadProperties.Sensor != null &&
                Model.LoadProperties.IsEnabled &&
                Model.MotorProperties.Sensor != null &&
                Model.MotorProperties.IsEnabled)
            {
                float motorFeedbackResolution = Model.MotorProperties.Sensor.GetFeedbackResolution();
                float loadFeedbackResolution = Model.LoadProperties.Sensor.GetFeedbackResolution();
                if (loadFeedbackResolution != 0)
                {
                    factor =  motorFeedbackResolution /
                        (loadFeedbackResolution * Model.SensorGenericModel.CA18Factor);
                }
            }
            
            Model.FF3 = factor;
        }

        /// <summary>
        /// Returns 1 when the load side is disabled or has no sensor, and for electro-mechanical
        /// configurations outside the four cases. A zero gear numerator or denominator is treated
        /// as 1. Example: screw pitch 5 with ratio 3/1 gives 15; belt radius 10 with ratio 1/2
        /// gives 2π·10·0.5 ≈ 31.42.
        /// </summary>
        public float CA18factor()
        {
            float CA18Factor = 1;

            if (!Model.LoadProperties.IsEnabled || Model.LoadProperties.Sensor == null)
                return CA18Factor;

            float numInCA18Factor = ConfigModel.GearRatioNumerator != 0 ? ConfigModel.GearRatioNumerator : 1;
            float denInCA18Factor = ConfigModel.GearRatioDenominator != 0 ? ConfigModel.GearRatioDenominator : 1;
            switch (ConfigModel.ElectroMechanicalConfig)
            {
                case ElectroMechanicalEnum.RotaryMotorRotaryLoad:
                    CA18Factor = numInCA18Factor / denInCA18Factor;
                    break;
                case ElectroMechanicalEnum.RotaryMotorLinearLoadScrew:
                    CA18Factor = ConfigModel.ScrewPitch * numInCA18Factor / denInCA18Factor;
                    break;
                case ElectroMechanicalEnum.RotaryMotorLinearLoadBeltOrRackPinion:
                    CA18Factor = (float)(2 * Math.PI * ConfigModel.BeltRadius * numInCA18Factor / denInCA18Factor);
                    break;
                case ElectroMechanicalEnum.Wedge:
                    CA18Factor = ConfigModel.WedgeRatio * numInCA18Factor / denInCA18Factor;
                    break;
            }

            return CA18Factor;
        }

        /// <summary>
        /// Called once for each socket, in the constructor.
        /// </summary>
        void AddEvents(Socket s)
        {
            s.SensorChanged += s_SensorChanged;
            s.FunctionChanged += s_FunctionChanged;
        }

        /// <summary>
        /// Runs when a socket's control functions change. It recomputes that socket's rotary or
        /// linear type, re-evaluates GS[2] and GS[3], and refreshes resolutions if the socket holds
        /// a sensor. It then republishes the commutation socket. The sender must be a Socket, since
        /// s is used without a null check.
        /// </summary>
        void s_FunctionChanged(object sender, ControlFunctionEventArgs e)
        {     
            Socket s = sender as Socket;
            SetIsRotarySocket(s);

            UpdateGS2();
            ChangeGS3();

            if (s.Sensor != null)
            {
                UpdateMaxMotor(s.Sensor);
                UpdateGuntryResolution();
            }

            SetCommutationSocketInGenericModel();
        }

        /// <summary>
        /// Publishes the commutation socket number, or 0 when there is none. IsCommutationEncoder
        /// is true only when that socket holds one of the three listed sensor IDs.
        /// </summary>
        void SetCommutationSocketInGenericModel()
        {
            this.Model.SensorGenericModel.CommutationSocket = (this.Model.CommutationSocket == null) ? 0 : (int)this.Model.CommutationSocket.SocketNum;
            this.Model.SensorGenericModel.IsCommutationEncoder = this.Model.CommutationSocket != null &&
                this.Model.CommutationSocket.Sensor != null &&
                (this.Model.CommutationSocket.Sensor.SensorID == SensorID.GallerexInc10000Res ||
                    this.Model.CommutationSocket.Sensor.SensorID == SensorID.GallerexInc4000Res ||
                    this.Model.CommutationSocket.Sensor.SensorID == SensorID.Zeroc);
        }

        void MotorProperties_IsRotaryChanged(object sender, EventArgs e)
        {
            AdvancedFilterList.IsRotary = Model.MotorProperties.IsRotary;
            this.Model.SensorGenericModel.IsRotaryOnMotor = Model.MotorProperties.IsRotary;
        }

        /// <summary>
        /// Runs when a main sensor is picked. Both current sensors are captured first and flagged
        /// WhileMovingToDefaultSocket, so s_SensorChanged calls Init(false) on them. Next, default
        /// socket wiring is reset, sockets other than enabled main defaults are cleared, and the
        /// sensors are placed back into their default sockets. The flags are then cleared on the
        /// same captured objects.
        /// </summary>
        void MainProperties_SensorChanged(object sender, EventArgs e)
        {
            SensorBaseModel motorSensor = Model.MotorProperties.Sensor;
            SensorBaseModel loadSensor = Model.LoadProperties.Sensor;

            if (motorSensor != null)
                motorSensor.WhileMovingToDefaultSocket = true;

            if (loadSensor != null)
                loadSensor.WhileMovingToDefaultSocket = true;

            SetSocketToDefault();
            RefreshSensors();
            // Passing false keeps the sensor in any socket that is the default socket of an
            // enabled main side (see NeedToChange).
            SetSensorsToDefault(false);
            if (Model.MotorProperties.IsEnabled)
                Model.MotorProperties.DefaultSocket.Sensor = motorSensor;

            if (Model.LoadProperties.IsEnabled)
                Model.LoadProperties.DefaultSocket.Sensor = loadSensor;

            if (motorSensor != null)
                motorSensor.WhileMovingToDefaultSocket = false;

            if (loadSensor != null)
                loadSensor.WhileMovingToDefaultSocket = false;
        }

        /// <summary>
        /// All three lists receive the same Values collection of SensorsVM, so they filter the same
        /// set of grids.
        /// </summary>
        void InitSensorsForFilteredLists()
        {
            AdvancedFilterList.Sensors = this.SensorsVM.Values;
            MotorFilterList.Sensors = this.SensorsVM.Values;
            LoadFilterList.Sensors = this.SensorsVM.Values;
        }

        /// <summary>
        /// Each main list gets its own side as MainProperties and the opposite side as
        /// OtherMainProperties; the motor and load lists are mirror images.
        /// </summary>
        void InitFilteredLists()
        {
            AdvancedFilterList = new SensorsFilterList();
            AdvancedFilterList.Sockets = Model.Sockets;
            
            MotorFilterList = new SensorsFilterMainList();
            MotorFilterList.MainProperties = Model.MotorProperties;
            MotorFilterList.OtherMainProperties = Model.LoadProperties;

            LoadFilterList = new SensorsFilterMainList();
            LoadFilterList.MainProperties = Model.LoadProperties;
            LoadFilterList.OtherMainProperties = Model.MotorProperties;
        }

        /// <summary>
        /// Central reaction to a socket sensor change. Outside init, the generic model is notified
        /// first; then main sensors, commutation data, GS[2], GS[3], gantry and motor resolution
        /// are refreshed. Selection jumps to the new sensor's grid, and the ResolutionChanged
        /// subscription moves from the old sensor to the new one. Finally the home socket is
        /// updated and the new sensor is initialised.
        /// </summary>
        void s_SensorChanged(object sender, SensorEventArgs e)
        {          
            if (!Model.SensorGenericModel.OnInit)
                Model.SensorGenericModel.OnSocketSensorChanged();

            RefreshSensors();
            SetCommutationSocketInGenericModel();

            UpdateGS2();
            ChangeGS3();

            Socket s = sender as Socket;
            UpdateGuntryResolution();

            if (s.Sensor != null)
            {
                UpdateMaxMotor(s.Sensor);

                // Requires SensorsVM to hold the new sensor's ID.
                SelectedSensorInSockets = SensorsVM[s.Sensor.SensorID];
            }

            // Unsubscribing the old sensor keeps each sensor subscribed only while it sits in a
            // socket, so it does not accumulate handlers as it moves.
            if (e.OldSensor != null)
                e.OldSensor.ResolutionChanged -= Sensor_ResolutionChanged;

            if (s.Sensor != null)
                s.Sensor.ResolutionChanged += Sensor_ResolutionChanged;

            AdvancedFilterList.FilteredList.Refresh();

            UpdateHomeSocket(s.SocketNum);

            // A sensor moved by MainProperties_SensorChanged gets Init(false). A sensor placed by
            // GetDriveData (setFromDrive) is not initialised here. Any other placement gets
            // Init(true).
            if (s.Sensor != null)
            {
                if (s.Sensor.WhileMovingToDefaultSocket)
                    s.Sensor.Init(false);
                else if (!setFromDrive)           
                    s.Sensor.Init(true);
            }

            // If the selected grid's sensor no longer sits in any socket, the selection is
            // cleared. The early return keeps it when some socket still holds that sensor.
            if (SelectedSensorInSockets != null)
            {
                SensorBaseModel s1 = SelectedSensorInSockets.Model as SensorBaseModel;

                foreach (Socket socket in Model.Sockets)
                {
                    if (socket.Sensor == s1)
                    {
                        return;
                    }
                }

                SelectedSensorInSockets = null;
            }
        }

        /// <summary>
        /// Does nothing during init or while the home socket is hidden. Called without an argument,
        /// it always writes. Called with a changed socket, it writes only when that socket is the
        /// gantry master's load feedback socket. Outside gantry master, the value written is
        /// NoSocket. Example: gantry master with Dual feedback, so the load socket is Socket4;
        /// GallerexInc4000Res in socket 4 makes HomeSocket Socket4, and a change in socket 2 writes
        /// nothing.
        /// </summary>
        void UpdateHomeSocket(SocketEnum changedSocket = SocketEnum.NoSocket)
        {
            if (model.SensorGenericModel.OnInit)
                return;

            if (!HomeSocketVisible)
                return;
            
            bool shouldUpdateVariable = changedSocket == SocketEnum.NoSocket;

            SocketEnum newHomeSocket = SocketEnum.NoSocket;
            if (ConfigModel.AxisControlConfig == AxisControlEnum.Gantry && ConfigModel.AxisIdentity == AxisIdentityEnum.Master)
            {
                SocketEnum loadFeedbackSocket = ConfigModel.FeedbackConfig == FeedbackEnum.Dual ? SocketEnum.Socket4 : SocketEnum.Socket3;
                if (changedSocket == loadFeedbackSocket)
                    shouldUpdateVariable = true;

                // Converts the enum to a list index, so Socket4 reads Sockets[3].
                SensorBaseModel loadSensor = Model.Sockets[(int)loadFeedbackSocket-1].Sensor;
                // MS10000ABS qualifies only when the drive is offline or its firmware main version
                // is at least PanaInc10000ResFirmwareVersion. The other three IDs always qualify.
                if (loadSensor != null && (loadSensor.SensorID == SensorID.GallerexInc4000Res
                    || loadSensor.SensorID == SensorID.GallerexInc10000Res || loadSensor.SensorID == SensorID.AnalogHall || 
                    (loadSensor.SensorID == SensorID.MS10000ABS && 
                        (!ToolModel.SelectedDrive.Connected || ToolModel.SelectedDrive.FirmwareMainVersion >= NotationConventions.PanaInc10000ResFirmwareVersion))))
                {
                    newHomeSocket = loadFeedbackSocket;
                }
            }

            if (shouldUpdateVariable)
                model.HomeSocket = newHomeSocket;
        }

        /// <summary>
        /// The handlers attached here must match those detached in UnregisterConfigModelEvents one
        /// for one, or config changes would keep reaching a page that has let go of the config
        /// model.
        /// </summary>
        public override void RegisterConfigModelEvents(ApplicationConfigModel configModel)
        {
            base.RegisterConfigModelEvents(configModel);

            ConfigModel.AxisControlConfigChangedEvent += ConfigModel_AxisControlConfigChangedEvent;
            ConfigModel.AxisIdentityChangedEvent += ConfigModel_AxisIdentityChangedEvent;
            ConfigModel.PlanarAxisIdentityChangedEvent += ConfigModel_PlanarAxisIdentityChangedEvent;
            ConfigModel.VPFAxisIdentityChangedEvent += ConfigModel_VPFAxisIdentityChangedEvent;
            ConfigModel.OperationModeConfigChangedEvent += ConfigModel_OperationModeConfigChangedEvent;
            ConfigModel.FeedbackConfigChangedEvent += ConfigModel_FeedbackConfigChangedEvent;
            ConfigModel.ElectroMechanicalConfigChangedEvent += ConfigModel_ElectroMechanicalConfigChangedEvent;
            ConfigModel.SingleFeedbackConfigChangedEvent += ConfigModel_SingleFeedbackConfigChangedEvent;
            ConfigModel.InitEndedEvent += ConfigModel_InitEndedEvent;
            ConfigModel.TransmissinParamChangedEvent += ConfigModel_TransmissinParamChangedEvent;
            ConfigModel.CFMChangedEvent += ConfigModel_CFMChangedEvent;
        }

        public override void UnregisterConfigModelEvents(ApplicationConfigModel configModel)
        {
            base.UnregisterConfigModelEvents(configModel);

            ConfigModel.AxisControlConfigChangedEvent -= ConfigModel_AxisControlConfigChangedEvent;
            ConfigModel.AxisIdentityChangedEvent -= ConfigModel_AxisIdentityChangedEvent;
            ConfigModel.PlanarAxisIdentityChangedEvent -= ConfigModel_PlanarAxisIdentityChangedEvent;
            ConfigModel.VPFAxisIdentityChangedEvent -= ConfigModel_VPFAxisIdentityChangedEvent;
            ConfigModel.OperationModeConfigChangedEvent -= ConfigModel_OperationModeConfigChangedEvent;
            ConfigModel.FeedbackConfigChangedEvent -= ConfigModel_FeedbackConfigChangedEvent;
            ConfigModel.ElectroMechanicalConfigChangedEvent -= ConfigModel_ElectroMechanicalConfigChangedEvent;
            ConfigModel.SingleFeedbackConfigChangedEvent -= ConfigModel_SingleFeedbackConfigChangedEvent;
            ConfigModel.InitEndedEvent -= ConfigModel_InitEndedEvent;
            ConfigModel.TransmissinParamChangedEvent -= ConfigModel_TransmissinParamChangedEvent;
            ConfigModel.CFMChangedEvent -= ConfigModel_CFMChangedEvent;
        }

        void SocketChangedExec()
        {
            RefreshSensors();
        }

        /// <summary>
        /// GS[2] is set to 64 when the first velocity socket or the first position socket holds a
        /// digital pulse sensor, and to 0 otherwise. It is skipped during init.
        /// </summary>
        void UpdateGS2()
        {
            if (Model.SensorGenericModel.OnInit)
                return;
            
            if (IsDigitalPulseSensor(ControlFunctionEnum.Velocity) || IsDigitalPulseSensor(ControlFunctionEnum.Position))
            {
                SafelyUpdateParamByFullName(ParameterNaming.FeedbackParams.GS_2.FullName, 64);
            }
            else
            {
                SafelyUpdateParamByFullName(ParameterNaming.FeedbackParams.GS_2.FullName, 0);
            }
        }

        /// <summary>
        /// Only the first socket whose functions include the flag is checked. A socket carrying
        /// Velocity|Position matches both queries.
        /// </summary>
        bool IsDigitalPulseSensor(ControlFunctionEnum socketFunction)
        {
            Socket motorSocket = Model.Sockets.FirstOrDefault(s => (s.ControlFunctions & socketFunction) != ControlFunctionEnum.None);
            if (motorSocket != null && motorSocket.Sensor != null && IsDigitalPulseSensor(motorSocket.Sensor.SensorID))
                return true;

            return false;
        }

        bool IsDigitalPulseSensor(SensorID sensorId)
        {
            return sensorId == SensorID.GallerexInc4000Res || sensorId == SensorID.GallerexInc10000Res
                || sensorId == SensorID.X4Quad
                || sensorId == SensorID.AnalogUICommutationEncoder || sensorId == SensorID.Aeroservo4000Res || 
                sensorId == SensorID.Zeroc;
        }

        /// <summary>
        /// Handles a click in the sockets tree; the item must be a Socket or a SensorBaseModel. The
        /// tree item is stored before the guard is raised, and the guard stops the following
        /// setters from overwriting it. A socket shows its sensor's grid, or the Undefined grid
        /// when it is empty; a sensor node clears SelectedSocket and shows that sensor's grid.
        /// </summary>
        void SocketChangedExec(object item)
        {
            SelectedItemInSockets = item;
            _selectionChangingInSocketsTree = true;
            SelectedSocket = item as Socket;
            if (SelectedSocket == null)
            {
                SensorBaseModel sensor = item as SensorBaseModel;
                SelectedSensorInSockets = SensorsVM[sensor.SensorID];
            }
            else if (SelectedSocket.Sensor == null)
            {
                SelectedSensorInSockets = SensorsVM[SensorID.Undefined];
            }
            else
            {
                SelectedSensorInSockets = SensorsVM[SelectedSocket.Sensor.SensorID];
            }
            _selectionChangingInSocketsTree = false;
        }

        /// <summary>
        /// Ignores any argument that is not a PropertyGridVM. SelectedSensor becomes null when the
        /// grid's model is not a SensorBaseModel.
        /// </summary>
        void SensorChangedExec(object sensor)
        {
            if ((sensor as PropertyGridVM) != null)
            {
                SelectedSensor = (((PropertyGridVM)sensor).Model) as SensorBaseModel;
            }
        }

        /// <summary>
        /// Adds only into an empty selected socket. An occupied socket is never overwritten.
        /// </summary>
        void AddSensorExec()
        {
            if (SelectedSocket != null && SelectedSocket.Sensor == null)
            {
                AddSensor(SelectedSensor, SelectedSocket);
            }
        }

        /// <summary>
        /// A selected socket takes priority: its sensor is removed, and nothing happens when it is
        /// empty. Only when no socket is selected is the selected grid's sensor removed.
        /// </summary>
        void DeleteSensorExec()
        {
            if (SelectedSocket != null)
            {
                DeleteSensor(SelectedSocket.Sensor);
            }
            else if(SelectedSensorInSockets != null)
            {
                DeleteSensor((SelectedSensorInSockets.Model) as SensorBaseModel);
            }
        }

        void DeleteSensorBySensorExec(SensorBaseModel sensor)
        {
            DeleteSensor(sensor);
        }

        /// <summary>
        /// Null is ignored. Otherwise the sensor's grid becomes the selection, which also moves the
        /// tree selection to the sensor.
        /// </summary>
        void SelectSensorInSocketsExec(SensorBaseModel sensor)
        {
            if (sensor != null)
                SelectedSensorInSockets = SensorsVM[sensor.SensorID];
        }

        /// <summary>
        /// Pausing on exit stops position polling while the page is not shown.
        /// </summary>
        public override void OnPageExit()
        {
            base.OnPageExit();
            sensorPositionUpdater.Paused = true;
        }

        public override void OnPageEnter()
        {
            base.OnPageEnter();
            sensorPositionUpdater.Paused = false;
        }

        /// <summary>
        /// Passes the new config model to both main sides and moves the VisibleChanged subscription
        /// from the old tool model to the new one. The "MotorSettings" page entry must be a
        /// MotorSettingsPageVM, because the as-cast result is dereferenced directly.
        /// </summary>
        protected override void OnToolModelChange(ParametersToolModelWithPages oldValue)
        {
            base.OnToolModelChange(oldValue);

            Model.MotorProperties.ConfigModel = ConfigModel;
            Model.LoadProperties.ConfigModel = ConfigModel;

            if (oldValue != null)
                oldValue.VisibleChanged -= SetUpdaterState_CheckPageEnabled;

            if (ToolModel != null)
            {
                ToolModel.VisibleChanged += SetUpdaterState_CheckPageEnabled;

                MotorSettingsPageVM motorPageVM = ToolModel.PageDictionary["MotorSettings"] as MotorSettingsPageVM;
                motorPageVM.UsingAnalogHallsCheckedEvent += new EventHandler(motorPageVM_UsingAnalogHallsCheckedEvent);
            }
        }

        /// <summary>
        /// Places the AnalogHall sensor into the commutation socket and sets its MicronsPerCycle to
        /// the motor magnetic pitch times 1000, so a pitch of 32 gives 32000. Nothing happens when
        /// there is no commutation socket.
        /// </summary>
        void motorPageVM_UsingAnalogHallsCheckedEvent(object sender, EventArgs e)
        {
            if (Model.CommutationSocket != null)
            {
                AnalogSensorModel analogModel = SensorsVM[SensorID.AnalogHall].Model as AnalogSensorModel;
                Model.CommutationSocket.Sensor = analogModel;
                analogModel.MicronsPerCycle = Model.SensorGenericModel.MotorMagneticPitch * 1000;
            }
        }

        /// <summary>
        /// The updater runs only while the tool is visible, enabled and this page is current; any
        /// other state pauses it. The page-enabled check happens only when the tool is visible and
        /// enabled.
        /// </summary>
        void SetUpdaterState_CheckPageEnabled(object sender, EventArgs e)
        {
            if (ToolModel.Visible && ToolModel.IsEnabled)
            CheckPageEnabled();

            if (ToolModel.Visible && ToolModel.IsEnabled && IsCurrentPage)
            {
                sensorPositionUpdater.Paused = false;
            }
            else
            {
                sensorPositionUpdater.Paused = true;
            }
        }

        /// <summary>
        /// Loads the page from the drive with OnInit raised, so handlers skip recalculation and
        /// parameter writes. Scalar values are read into the generic model, then the function list,
        /// then each socket's sensor, then filters, FF3 and the home socket. Only after that is
        /// OnInit cleared and the filter lists refreshed.
        /// </summary>
        public override void GetDriveData(UpdateSource source)
        {
            sensorPositionUpdater.Target = ToolModel.SelectedTarget;

            Model.SensorGenericModel.OnInit = true;

            // The generic model refreshes from the drive only on connection, page change or target
            // change. Other sources skip that step.
            switch (source)
            {
                case UpdateSource.TargetConnection:
                case UpdateSource.CurrentPageChanged:
                case UpdateSource.SelectedTargetChanged:
                    Model.SensorGenericModel.OnDriveUpdated();
                    break;
                default:
                    break;
            }
            
            GetCA18Value();
            GetPolePairs();
            GetMaxCurrentLimitValue();
            GetIsCFMActive();
            SetMotorType();
            SetControlFunctionList();

            // Reads CA[41] to CA[44]; for i = 0 the format gives "CA[41]". Each value is treated
            // as the SensorID for Sockets[i].
            int[] socketConfigs = new int[4];
            for (int i = 0; i < socketConfigs.Length; i++)
            {
                socketConfigs[i] = ToolModel.GetBestParamValueAsInteger(string.Format("{0}[4{1}]", "CA", i + 1));
            }

            for (int i = 0; i < socketConfigs.Length; i++)
            {
                // A positive value whose ID has no grid leaves the socket unchanged. Zero or a
                // negative value empties the socket.
                if (socketConfigs[i] > 0)
                {
                    PropertyGridVM tempProperty;
                    if (SensorsVM.TryGetValue((SensorID)socketConfigs[i], out tempProperty))
                    {
                        SensorBaseModel temp = tempProperty.Model as SensorBaseModel;
                        // setFromDrive is held only around this assignment, so s_SensorChanged
                        // skips Init(true) and the explicit Init(false) below applies instead.
                        setFromDrive = true;
                        Model.Sockets[i].Sensor = temp;
                        Model.Sockets[i].Sensor.Init(false);
                        setFromDrive = false;
                    }
                }
                else
                {
                    Model.Sockets[i].Sensor = null;
                }
            }

            SetFilterIsPlannar();
            SetFilterIsVPF();

            if (firstTimeInPage)
            {
                AdvancedFilterList.SetFilter();
                MotorFilterList.SetFilter();
                LoadFilterList.SetFilter();
                firstTimeInPage = false;
            }

            SetMaxMotorSpeed();
            SetMotorMagneticPitch();

            // FF3 is taken from the drive, not computed. Because OnInit is still raised,
            // UpdateVelPosFactor calls triggered during this load cannot replace it.
            this.Model.FF3 = ToolModel.GetBestParamValueAsFloat(ParameterNaming.FeedbackParams.FF3.FullName);

            // Visible only when a drive is selected and it is either offline or its firmware main
            // version is at least HomeSocketFirmwareVersion.
            HomeSocketVisible = 
                ToolModel.SelectedDrive != null && 
                (!ToolModel.SelectedDrive.Connected ||
                    ToolModel.SelectedDrive.FirmwareMainVersion >= NotationConventions.HomeSocketFirmwareVersion);

            if (HomeSocketVisible)
            {
                this.Model.HomeSocket = (SocketEnum)ToolModel.GetBestParamValueAsInteger(ParameterNaming.FeedbackParams.CA_110.FullName);
            }

            Model.SensorGenericModel.OnInit = false;

            AdvancedFilterList.FilteredList.Refresh();
            MotorFilterList.FilteredList.Refresh();
            LoadFilterList.FilteredList.Refresh();
        }

        /// <summary>
        /// After the planar flag changes, "Sensor" is raised on both main sides so bound views
        /// re-read the sensor under the new filter.
        /// </summary>
        void SetFilterIsPlannar()
        {
            MotorFilterList.IsPlannar = ConfigModel.AxisControlConfig == AxisControlEnum.Planar;
            Model.MotorProperties.RaisePropertyChanged("Sensor");
            LoadFilterList.IsPlannar = ConfigModel.AxisControlConfig == AxisControlEnum.Planar;
            Model.LoadProperties.RaisePropertyChanged("Sensor");
        }

        void SetFilterIsVPF()
        {
            MotorFilterList.IsVPF = ConfigModel.AxisControlConfig == AxisControlEnum.VPFAmplifier;
            Model.MotorProperties.RaisePropertyChanged("Sensor");
            LoadFilterList.IsVPF = ConfigModel.AxisControlConfig == AxisControlEnum.VPFAmplifier;
            Model.LoadProperties.RaisePropertyChanged("Sensor");
        }

        /// <summary>
        /// Rotary flags are refreshed before CA18Factor because the transmission type decides both.
        /// </summary>
        void ConfigModel_ElectroMechanicalConfigChangedEvent(object sender, EventArgs e)
        {
            Model.MotorProperties.RefreshIsRotary();
            Model.LoadProperties.RefreshIsRotary();
            UpdateCA18Factor();
        }

        void ConfigModel_SingleFeedbackConfigChangedEvent(object sender, EventArgs e)
        {
            SetFunctionListToDefault();
            RefreshMainSensorsEnabled();
        }

        /// <summary>
        /// Rebuilds the function entries, assigns their default sockets, pushes the combined
        /// functions into each socket, then refreshes the main sensors. Each step uses the output
        /// of the one before it.
        /// </summary>
        private void SetFunctionListToDefault()
        {
            SetFunctionList();
            SetSocketToDefault();
            SetSocketFunctionByFunctionList();
            RefreshSensors();
        }

        /// <summary>
        /// Sets each socket's functions to the OR of every entry connected to it; a socket with no
        /// entry gets None. It must run after SetFunctionList, which detaches item_SocketChanged
        /// before clearing the list; both callers keep that order, so each entry is subscribed
        /// once.
        /// </summary>
        void SetSocketFunctionByFunctionList()
        {
            foreach (Socket socket in Model.Sockets)
            {
                ControlFunctionEnum socketFunction = ControlFunctionEnum.None;
                foreach (FunctionToSocket fts in Model.ControlsFunctionsList)
                {
                    if (fts.ConnectedSocket == socket)
                        socketFunction |= fts.Function;
                }

                socket.SetControlFunctions(socketFunction, model.SensorGenericModel.OnInit);
            }
            foreach (var item in Model.ControlsFunctionsList)
            {
                item.SocketChanged +=
                    new EventHandler<SocketEventArgs>(item_SocketChanged);
            }
        }

        /// <summary>
        /// Keeps socket functions in step when an entry moves. The function is removed from the old
        /// socket unless the args are SocketEventArgs.Empty, and added to the new one. Since &amp;
        /// binds tighter than |, the expression equals ControlFunctions | Function. Example: a
        /// socket with Velocity receiving Position becomes Velocity|Position.
        /// </summary>
        void item_SocketChanged(object sender, SocketEventArgs e)
        {
            FunctionToSocket temp = sender as FunctionToSocket;
            if (SocketEventArgs.Empty != e)
            {
                if (e.OldSocket != null)
                    e.OldSocket.SetControlFunctions(e.OldSocket.ControlFunctions & ~temp.Function, model.SensorGenericModel.OnInit);
            }

            if (temp.ConnectedSocket != null)
                temp.ConnectedSocket.SetControlFunctions(
                    (temp.ConnectedSocket).ControlFunctions & ~temp.Function | temp.Function, model.SensorGenericModel.OnInit);
        }

        void RefreshMainSensorsEnabled()
        {
            Model.MotorProperties.RefreshIsEnabled();
            Model.LoadProperties.RefreshIsEnabled();
        }

        void ConfigModel_TransmissinParamChangedEvent(object sender, EventArgs e)
        {
            UpdateCA18Factor();
        }

        /// <summary>
        /// Replays the whole configuration with OnInit raised: filters, motor type, function list,
        /// enabled and rotary state, and the axis settings copied into the generic model. The
        /// operation mode is recorded for later change detection. Gantry values are then settled
        /// before OnInit is cleared.
        /// </summary>
        void ConfigModel_InitEndedEvent(object sender, EventArgs e)
        {
            this.Model.SensorGenericModel.OnInit = true;
            SetFilterIsPlannar();
            SetFilterIsVPF();
            SetMotorType();
            SetControlFunctionList();
            RefreshMainSensorsEnabled();
            Model.MotorProperties.RefreshIsRotary();
            Model.LoadProperties.RefreshIsRotary();
            RefreshMainSensorsEnabled();

            this.Model.SensorGenericModel.AxisControlConfig = this.ConfigModel.AxisControlConfig;
            this.Model.SensorGenericModel.AxisIdentity = this.ConfigModel.AxisIdentity;
            this.Model.SensorGenericModel.PlannarAxisIdentity = this.ConfigModel.PlanarAxisIdentity;
            this.Model.SensorGenericModel.FeedbackConfig = this.ConfigModel.FeedbackConfig;
            _lastOperatiomMode = this.ConfigModel.OperationModeConfig;
            ChangeGS3();
            UpdateGuntryResolution();

            this.Model.SensorGenericModel.OnInit = false;
        }

        /// <summary>
        /// ChangeGS3 runs before the no-change check, so GS[3] is re-evaluated even when the stored
        /// axis control is unchanged. The old value comes from the generic model and is overwritten
        /// only after the comparison.
        /// </summary>
        void ConfigModel_AxisControlConfigChangedEvent(object sender, EventArgs e)
        {
            ChangeGS3();
            AxisControlEnum old = this.Model.SensorGenericModel.AxisControlConfig;

            if (old == ConfigModel.AxisControlConfig)
                return;

            this.Model.SensorGenericModel.AxisControlConfig = this.ConfigModel.AxisControlConfig;
            // When leaving a gantry master, the home socket is recomputed under the new
            // configuration. That configuration is no longer gantry, so NoSocket is written if the
            // home socket is visible.
            if (old == AxisControlEnum.Gantry && ConfigModel.AxisIdentity == AxisIdentityEnum.Master)
                UpdateHomeSocket();

            SetFunctionListToDefault();

            // Sensors are fully reset to defaults whenever the old or new axis control is one of
            // these six. Other transitions keep their socket sensors.
            if (old == AxisControlEnum.Gantry || ConfigModel.AxisControlConfig == AxisControlEnum.Gantry ||
                        old == AxisControlEnum.Planar || ConfigModel.AxisControlConfig == AxisControlEnum.Planar ||
                        old == AxisControlEnum.Torque || ConfigModel.AxisControlConfig == AxisControlEnum.Torque ||
                        old == AxisControlEnum.Position || ConfigModel.AxisControlConfig == AxisControlEnum.Position ||
                        old == AxisControlEnum.BiSS || ConfigModel.AxisControlConfig == AxisControlEnum.BiSS ||
                        old == AxisControlEnum.VPFAmplifier || ConfigModel.AxisControlConfig == AxisControlEnum.VPFAmplifier)
                SetSensorsToDefault(true);

            SetFilterIsPlannar();
            SetFilterIsVPF();
            UpdateGuntryResolution();
            CheckPageEnabled();
        }

        void ConfigModel_AxisIdentityChangedEvent(object sender, EventArgs e)
        {
            ChangeGS3();
            SetFunctionListToDefault();

            // This check reads the generic model's identity before it is overwritten below, so a
            // Master-to-Slave change is detected and the home socket resets to NoSocket.
            if (ConfigModel.AxisIdentity == AxisIdentityEnum.Slave && this.Model.SensorGenericModel.AxisIdentity == AxisIdentityEnum.Master)
                UpdateHomeSocket();

            this.Model.SensorGenericModel.AxisIdentity = this.ConfigModel.AxisIdentity;
            SetSensorsToDefault(true);
            UpdateGuntryResolution();
        }

        void ConfigModel_PlanarAxisIdentityChangedEvent(object sender, EventArgs e)
        {
            SetFunctionListToDefault();
            this.Model.SensorGenericModel.PlannarAxisIdentity = this.ConfigModel.PlanarAxisIdentity;
            SetSensorsToDefault(true);
        }

        void ConfigModel_VPFAxisIdentityChangedEvent(object sender, EventArgs e)
        {
            SetFunctionListToDefault();
            this.Model.SensorGenericModel.VPFAxisIdentity = this.ConfigModel.VPFAxisIdentity;
            SetSensorsToDefault(true);
        }

        /// <summary>
        /// FF3 is recomputed when entering or leaving Position mode. The function list is rebuilt
        /// only for axis controls whose list depends on the operation mode. Motor command
        /// resolution is then refreshed for every socket sensor.
        /// </summary>
        void ConfigModel_OperationModeConfigChangedEvent(object sender, EventArgs e)
        {
            if (ConfigModel.OperationModeConfig == OperationModeEnum.Position ||
                _lastOperatiomMode == OperationModeEnum.Position)
                UpdateVelPosFactor();

            _lastOperatiomMode = ConfigModel.OperationModeConfig;
            if (ConfigModel.AxisControlConfig == AxisControlEnum.Commutation ||
                ConfigModel.AxisControlConfig == AxisControlEnum.VelocityWithBrakeMasterOnPosition ||
                ConfigModel.AxisControlConfig == AxisControlEnum.Velocity ||
                ConfigModel.AxisControlConfig == AxisControlEnum.BiSS)
            {
                SetFunctionListToDefault();
            }

            foreach (Socket socket in Model.Sockets)
            {
                if (socket.Sensor != null)
                {
                    UpdateMaxMotor(socket.Sensor);
                    UpdateGuntryResolution();
                }
            }
        }

        /// <summary>
        /// Each axis control reacts differently. Velocity-type controls rebuild the function list
        /// only in Position mode. BiSS and Gantry also reset their sensors, and Gantry additionally
        /// updates the home socket and gantry resolution. The generic model and enabled flags are
        /// updated in every case.
        /// </summary>
        void ConfigModel_FeedbackConfigChangedEvent(object sender, EventArgs e)
        {
            switch (ConfigModel.AxisControlConfig)
            {
                case AxisControlEnum.Velocity:
                case AxisControlEnum.Commutation:
                case AxisControlEnum.VelocityWithBrakeMasterOnPosition:
                    if (ConfigModel.OperationModeConfig == OperationModeEnum.Position)
                        SetFunctionListToDefault();
                    break;
                case AxisControlEnum.BiSS:
                    SetFunctionListToDefault();
                    SetSensorsToDefault(true);
                    break;
                case AxisControlEnum.Gantry:
                    SetFunctionListToDefault();
                    SetSensorsToDefault(true);
                    UpdateHomeSocket();
                    UpdateGuntryResolution();
                    break;
            }
            this.Model.SensorGenericModel.FeedbackConfig = this.ConfigModel.FeedbackConfig;
            RefreshMainSensorsEnabled();
        }

        void ConfigModel_CFMChangedEvent(object sender, EventArgs e)
        {
            this.Model.SensorGenericModel.CFM = this.ConfigModel.CFM;
        }

        /// <summary>
        /// Applies only to a gantry master. The resolution source is the load main sensor with Dual
        /// feedback, otherwise the commutation socket's sensor; when that source is null,
        /// SetResolution writes 0. Only the first GallerexGantryMaster found in a socket is
        /// updated.
        /// </summary>
        void UpdateGuntryResolution()
        {
            if (ConfigModel.AxisControlConfig == AxisControlEnum.Gantry && ConfigModel.AxisIdentity == AxisIdentityEnum.Master)
            {
                SensorBaseModel loadSensor = null;
                SensorBaseModel gantryMaster = null;

                foreach (var item in Model.Sockets)
                {
                    if (item.Sensor != null && item.Sensor.SensorID == SensorID.GallerexGantryMaster)
                    {
                        gantryMaster = item.Sensor;
                        break;
                    }
                }

                if (ConfigModel.FeedbackConfig == FeedbackEnum.Dual)
                {
                    if (Model.LoadProperties != null)
                        loadSensor = Model.LoadProperties.Sensor;
                }
                else if (Model.CommutationSocket != null)
                    loadSensor = Model.CommutationSocket.Sensor;

                if (gantryMaster != null)
                    SetResolution(loadSensor, gantryMaster);
            }
        }

        /// <summary>
        /// Builds the entries from the configuration, then connects each one to the socket the
        /// drive reports. Entries with Position use CA[46], velocity-only entries use CA[45], and
        /// all others use CA[47]. A reported 0 leaves the entry without a socket.
        /// </summary>
        void SetControlFunctionList()
        {
            SetFunctionList();

            foreach (FunctionToSocket item in Model.ControlsFunctionsList)
            {
                if ((item.Function & ControlFunctionEnum.Position) != 0)        
                    item.ConnectedSocket = GetConnectedSocket(ParameterNaming.FeedbackParams.CA_46.FullName);
                else if ((item.Function & ControlFunctionEnum.Velocity) != 0)
                    item.ConnectedSocket = GetConnectedSocket(ParameterNaming.FeedbackParams.CA_45.FullName);
                else
                    item.ConnectedSocket = GetConnectedSocket(ParameterNaming.FeedbackParams.CA_47.FullName);
            }

            SetSocketFunctionByFunctionList();
            RefreshSensors();
        }

        protected override void OnConnectedChanged()
        {
 	        base.OnConnectedChanged();
            CheckPageEnabled();
        }

        /// <summary>
        /// Detaches item_SocketChanged from the old entries, then builds new ones. With Single
        /// feedback, only Position axis control gets an entry, a combined Velocity|Position one.
        /// Example: a rotary Gantry with SingleOrDualLoops gives [Velocity|Position, Commutation];
        /// any other non-single feedback gives [Velocity, Position, Commutation]. A LinearBrushless
        /// motor never gets a Commutation entry.
        /// </summary>
        void SetFunctionList()
        {
            foreach (var item in this.Model.ControlsFunctionsList)
            {
                item.SocketChanged -=
                    new EventHandler<SocketEventArgs>(item_SocketChanged);
            }

            Model.ControlsFunctionsList.Clear();

            if (ConfigModel.FeedbackConfig == FeedbackEnum.Single)
            {
                if (ConfigModel.AxisControlConfig == AxisControlEnum.Position)
                    Model.ControlsFunctionsList.Add(new FunctionToSocket { Function = ControlFunctionEnum.Velocity | ControlFunctionEnum.Position });

                return;
            }
            bool isLinearMotor = Model.SensorGenericModel.MotorType == MotorTypeEnum.LinearBrushless;
            switch (ConfigModel.AxisControlConfig)
            {
                case AxisControlEnum.Gantry:
                    Model.ControlsFunctionsList.Add(new FunctionToSocket { Function = ControlFunctionEnum.Position });
                    if (ConfigModel.FeedbackConfig == FeedbackEnum.SingleOrDualLoops)
                        Model.ControlsFunctionsList[0].Function |= ControlFunctionEnum.Velocity;
                    else
                        Model.ControlsFunctionsList.Insert(0, new FunctionToSocket { Function = ControlFunctionEnum.Velocity });

                    if (!isLinearMotor)
                        Model.ControlsFunctionsList.Add(new FunctionToSocket { Function = ControlFunctionEnum.Commutation });

                    break;
                case AxisControlEnum.Planar:
                    switch (ConfigModel.PlanarAxisIdentity)
                    {
                        case PlanarAxisIdentityEnum.Master:
                        case PlanarAxisIdentityEnum.Aux:
                            Model.ControlsFunctionsList.Add(new FunctionToSocket { Function = ControlFunctionEnum.Velocity | ControlFunctionEnum.Position });
                            if (!isLinearMotor)
                                Model.ControlsFunctionsList.Add(new FunctionToSocket { Function = ControlFunctionEnum.Commutation });
                            break;
                        case PlanarAxisIdentityEnum.Slave:
                            if(!isLinearMotor)
                                Model.ControlsFunctionsList.Add(new FunctionToSocket { Function = ControlFunctionEnum.Commutation });
                            break;
                        default:
                            break;
                    }
                    break;
                case AxisControlEnum.Torque:
                case AxisControlEnum.Commutation:
                case AxisControlEnum.Velocity:
                case AxisControlEnum.VelocityWithBrakeMasterOnPosition:
                case AxisControlEnum.BiSS:
                    switch (ConfigModel.OperationModeConfig)
                    {
                        case OperationModeEnum.Position:
                        case OperationModeEnum.Invalid:
                            Model.ControlsFunctionsList.Add(new FunctionToSocket { Function = ControlFunctionEnum.Position });
                            // VelocityWithBrakeMasterOnPosition keeps velocity and position as
                            // separate entries even with SingleOrDualLoops.
                            if (ConfigModel.FeedbackConfig == FeedbackEnum.SingleOrDualLoops && ConfigModel.AxisControlConfig != AxisControlEnum.VelocityWithBrakeMasterOnPosition)
                                Model.ControlsFunctionsList[0].Function |= ControlFunctionEnum.Velocity;
                            else
                                Model.ControlsFunctionsList.Insert(0, new FunctionToSocket { Function = ControlFunctionEnum.Velocity });

                            if (!isLinearMotor)
                                Model.ControlsFunctionsList.Add(new FunctionToSocket { Function = ControlFunctionEnum.Commutation });

                            break;
                        case OperationModeEnum.Velocity:
                            Model.ControlsFunctionsList.Add(new FunctionToSocket { Function = ControlFunctionEnum.Position });
                            if (!isLinearMotor)
                                Model.ControlsFunctionsList.Add(new FunctionToSocket { Function = ControlFunctionEnum.Commutation });
                            break;
                        case OperationModeEnum.Torque:
                            if (!isLinearMotor)
                                Model.ControlsFunctionsList.Add(new FunctionToSocket { Function = ControlFunctionEnum.Commutation });
                            break;
                    }
                    break;
                case AxisControlEnum.VPFAmplifier:
                    // Only a VPF master gets a Commutation entry; other VPF identities get an
                    // empty list.
                    if (ConfigModel.VPFAxisIdentity == VPFAxisIdentityEnum.Master)
                    {
                        Model.ControlsFunctionsList.Add(new FunctionToSocket { Function = ControlFunctionEnum.Commutation });
                    }
                    break;
                default:
                    break;
            }

            // With a linear motor, or outside init with no commutation entry, the pending CA[18]
            // change is dropped and CA[18] is removed from the failed list. HasFailedParam is then
            // recomputed.
            bool isCommutationFeedback = Model.ControlsFunctionsList.Any(f => (f.Function & ControlFunctionEnum.Commutation) != 0);
            if (isLinearMotor || (!isCommutationFeedback && !Model.SensorGenericModel.OnInit))
            {
                //Turn off update block, because remove bypasses block.
                bool update = false;
                if (ToolModel.ChangedParams.UpdateBlocked)
                {
                    update = true;
                    UnblockParamsChange();
                }

                ToolModel.ChangedParams.RemoveByFullName("CA[18]", isSilent: true);

                if (update)
                    BlockParamsChange();

                ToolModel.TargetParamsModel.FailedParamsNames.Remove("CA[18]");
                HasFailedParam = FailedParamsCount() > 0;
            }

            // Outside init, CA[20] is set to 0 when there is no commutation entry. Pending socket
            // parameters for any function missing from the list (CA[46] position, CA[45] velocity,
            // CA[47] commutation) are dropped silently.
            if (!Model.SensorGenericModel.OnInit)
            {
                if (!isCommutationFeedback)
                        SafelyUpdateParamByFullName("CA[20]", 0);

                if (!Model.ControlsFunctionsList.Any(f => (f.Function & ControlFunctionEnum.Position) != 0))
                {
                    ToolModel.ChangedParams.RemoveByFullName("CA[46]", isSilent: true);
                }

                if (!Model.ControlsFunctionsList.Any(f => (f.Function & ControlFunctionEnum.Velocity) != 0))
                {
                    ToolModel.ChangedParams.RemoveByFullName("CA[45]", isSilent: true);
                }

                if (!isCommutationFeedback)
                {
                    ToolModel.ChangedParams.RemoveByFullName("CA[47]", isSilent: true);
                }
            }
        }

        /// <summary>
        /// Only the Delete key acts. It removes the selected grid's sensor from its socket.
        /// </summary>
        public virtual void KeyDownCommandExecute(KeyEventArgs e)
        {
            if (e.Key != Key.Delete)
            {
				return;
            }

            if (SelectedSensorInSockets != null && SelectedSensorInSockets.Model is SensorBaseModel)
            {
                DeleteSensor(SelectedSensorInSockets.Model as SensorBaseModel);
            }
        }

        /// <summary>
        /// Assigns default sockets to the entries built by SetFunctionList. An empty list returns
        /// at once, which covers Single feedback outside Position and a VPF non-master. The First
        /// calls depend on the exact entry shapes SetFunctionList produces; First throws
        /// InvalidOperationException when no entry matches.
        /// </summary>
        void SetSocketToDefault()
        {
            if (Model.ControlsFunctionsList.Count == 0)
                return;

            switch (ConfigModel.AxisControlConfig)
            {
                case AxisControlEnum.Position:
                    Model.ControlsFunctionsList.First(function => function.Function == (ControlFunctionEnum.Velocity | ControlFunctionEnum.Position)).ConnectedSocket = Model.Sockets[0];
                    break;
                // Commutation goes to socket 3. With SingleOrDualLoops, the combined entry goes to
                // socket 2, or socket 3 for a slave. Otherwise velocity goes to socket 2 (socket 4
                // for a slave) and position to socket 3. Example: a dual-feedback master gets
                // velocity 2, position 3, commutation 3.
                case AxisControlEnum.Gantry:
                    Socket s2 = Model.Sockets[1];
                    Socket s3 = Model.Sockets[2];
                    if (Model.ControlsFunctionsList.Any(function => function.Function == ControlFunctionEnum.Commutation))
                    {
                        Model.ControlsFunctionsList.First(function => function.Function == ControlFunctionEnum.Commutation).ConnectedSocket = s3;
                    }
                    Socket otherSocket = s2;
                    if (ConfigModel.FeedbackConfig == FeedbackEnum.SingleOrDualLoops)
                    {
                        if (ConfigModel.AxisIdentity == AxisIdentityEnum.Slave)
                        {
                            otherSocket = s3;
                        }
                        Model.ControlsFunctionsList.First(function => function.Function == (ControlFunctionEnum.Velocity | ControlFunctionEnum.Position)).ConnectedSocket = otherSocket;
                    }
                    else
                    {
                        if (ConfigModel.AxisIdentity == AxisIdentityEnum.Slave)
                        {
                            otherSocket = Model.Sockets[3];
                        }
                        Model.ControlsFunctionsList.First(function => function.Function == ControlFunctionEnum.Velocity).ConnectedSocket = otherSocket;
                        Model.ControlsFunctionsList.First(function => function.Function == ControlFunctionEnum.Position).ConnectedSocket = s3;
                    }


                    break;
                case AxisControlEnum.Planar:
                    {
                        switch (ConfigModel.PlanarAxisIdentity)
                        {
                            // A planar master puts the combined entry on socket 2. An aux puts it
                            // on socket 3. Commutation goes to socket 3 for every identity.
                            case PlanarAxisIdentityEnum.Master:
                                Model.ControlsFunctionsList.First(function => function.Function == (ControlFunctionEnum.Velocity | ControlFunctionEnum.Position)).ConnectedSocket = Model.Sockets[1];
                                if (Model.ControlsFunctionsList.Any(function => function.Function == ControlFunctionEnum.Commutation))
                                {
                                    Model.ControlsFunctionsList.First(function => function.Function == ControlFunctionEnum.Commutation).ConnectedSocket = Model.Sockets[2];
                                }
                                break;
                            case PlanarAxisIdentityEnum.Aux:
                                Model.ControlsFunctionsList.First(function => function.Function == (ControlFunctionEnum.Velocity | ControlFunctionEnum.Position)).ConnectedSocket = Model.Sockets[2];
                                if (Model.ControlsFunctionsList.Any(function => function.Function == ControlFunctionEnum.Commutation))
                                {
                                    Model.ControlsFunctionsList.First(function => function.Function == ControlFunctionEnum.Commutation).ConnectedSocket = Model.Sockets[2];
                                }
                                break;
                            case PlanarAxisIdentityEnum.Slave:
                                if (Model.ControlsFunctionsList.Any(function => function.Function == ControlFunctionEnum.Commutation))
                                {
                                    Model.ControlsFunctionsList.First(function => function.Function == ControlFunctionEnum.Commutation).ConnectedSocket = Model.Sockets[2];
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    break;
                case AxisControlEnum.Torque:
                case AxisControlEnum.Commutation:
                case AxisControlEnum.Velocity:
                case AxisControlEnum.VelocityWithBrakeMasterOnPosition:
                    // Position goes to socket 2 with Dual feedback in Velocity mode, otherwise
                    // socket 1. Velocity goes to socket 2 unless the control is
                    // VelocityWithBrakeMasterOnPosition without Dual feedback. Commutation-only
                    // entries go to socket 1.
                    foreach (FunctionToSocket item in Model.ControlsFunctionsList)
                    {
                        if ((item.Function & ControlFunctionEnum.Position) != 0)
                        {
                            if (ConfigModel.FeedbackConfig == FeedbackEnum.Dual && ConfigModel.OperationModeConfig == OperationModeEnum.Velocity)
                                item.ConnectedSocket = Model.Sockets[1];
                            else
                                item.ConnectedSocket = Model.Sockets[0];
                        }
                        else if ((item.Function & ControlFunctionEnum.Velocity) != 0)
                        {
                            if (ConfigModel.AxisControlConfig != AxisControlEnum.VelocityWithBrakeMasterOnPosition || ConfigModel.FeedbackConfig == FeedbackEnum.Dual)
                            {
                                item.ConnectedSocket = Model.Sockets[1];
                            }
                            else
                            {
                                item.ConnectedSocket = Model.Sockets[0];
                            }
                        }
                        else
                        {
                            item.ConnectedSocket = Model.Sockets[0];
                        }
                    }
                    break;
                case AxisControlEnum.BiSS:
                    // Same rules as the block above, shifted one socket up: socket 1 becomes
                    // socket 2, and socket 2 becomes socket 3.
                    foreach (FunctionToSocket item in Model.ControlsFunctionsList)
                    {
                        if ((item.Function & ControlFunctionEnum.Position) != 0)
                        {
                            if (ConfigModel.FeedbackConfig == FeedbackEnum.Dual && ConfigModel.OperationModeConfig == OperationModeEnum.Velocity)
                                item.ConnectedSocket = Model.Sockets[2];
                            else
                                item.ConnectedSocket = Model.Sockets[1];
                        }
                        else if ((item.Function & ControlFunctionEnum.Velocity) != 0)
                        {
                            if (ConfigModel.FeedbackConfig == FeedbackEnum.Dual)
                            {
                                item.ConnectedSocket = Model.Sockets[2];
                            }
                            else
                            {
                                item.ConnectedSocket = Model.Sockets[1];
                            }
                        }
                        else
                        {
                            item.ConnectedSocket = Model.Sockets[1];
                        }
                    }
                    break;
                case AxisControlEnum.VPFAmplifier:
                    Model.ControlsFunctionsList.First(function => function.Function == ControlFunctionEnum.Commutation).ConnectedSocket = Model.Sockets[0];
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Compares the wanted state with the state read from the target's up-to-date parameters.
        /// The wanted state is a gantry master whose first commutation socket holds one of three
        /// specific grid models. When the two states agree, any pending GS[3] change is dropped;
        /// otherwise GS[3] is queued with the value for the wanted state. The selected target must
        /// be a SingleAxisTargetModel.
        /// </summary>
        void ChangeGS3()
        {
            if (ToolModel.SelectedTarget == null)
                return;

            Socket socket = Model.Sockets.FirstOrDefault(s => (s.ControlFunctions & ControlFunctionEnum.Commutation) != ControlFunctionEnum.None);

            bool change = ConfigModel.AxisIdentity == AxisIdentityEnum.Master &&
                ConfigModel.AxisControlConfig == AxisControlEnum.Gantry &&
                (socket != null && (socket.Sensor == SensorsVM[SensorID.GallerexInc10000Res].Model ||
                socket.Sensor == SensorsVM[SensorID.GallerexInc4000Res].Model ||
                socket.Sensor == SensorsVM[SensorID.Zeroc].Model));

            bool gs3Value = IsGuntryWithDigitalFeedback((ToolModel.SelectedTarget as SingleAxisTargetModel).UpToDateParamsContainer);

            if (change == gs3Value)
            {
                ToolModel.ChangedParams.RemoveByFullName("GS[3]", isSilent: true);
            }
            else
            {
                if (change)
                {
                    ToolModel.ChangedParams.UpdateParamByFullName("GS[3]", 100000000);
                }
                else
                {
                    ToolModel.ChangedParams.UpdateParamByFullName("GS[3]", 0);
                }
            }
        }

        /// <summary>
        /// The page is disabled only for VPFAmplifier axis control.
        /// </summary>
        void CheckPageEnabled()
        {
            Enabled = !(ConfigModel.AxisControlConfig == AxisControlEnum.VPFAmplifier);
        }

        /// <summary>
        /// Reads ZI[10] as the axis control and ZI[11] as the identity. It then reads the CA[47]
        /// commutation socket number and the sensor ID at CA index 40 plus that number; socket 3
        /// reads index 43. The result is true only for a gantry master whose commutation sensor ID
        /// is GallerexInc4000Res or GallerexInc10000Res. A failed read at any step returns false.
        /// </summary>
        private bool IsGuntryWithDigitalFeedback(ParametersContainer parmsContainer)
        {
            object value = 0;
            if (parmsContainer.GetValue("ZI", 10, ref value))
            {
                if ((int)value == (int)AxisControlEnum.Gantry)
                {
                    if (parmsContainer.GetValue("ZI", 11, ref value))
                    {
                        if ((AxisIdentityEnum)value == AxisIdentityEnum.Master)
                        {
                            if (parmsContainer.GetValue(ParameterNaming.FeedbackParams.CA_47.Command, ParameterNaming.FeedbackParams.CA_47.Value, ref value))
                            {
                                //Specific socket for specific feedback
                                if (parmsContainer.GetValue(ParameterNaming.FeedbackParams.CA_40.Command, 40 + (int)value, ref value))
                                {
                                    if ((int)value == (int)SensorID.GallerexInc4000Res ||
                                           (int)value == (int)SensorID.GallerexInc10000Res)
                                        return true;
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }


        /// <summary>
        /// Places default sensors for the axis control and calls Init(true) on each one placed.
        /// Clearing goes through NeedToChange; when changeLoadAndMotor is false, sockets that are
        /// default sockets of an enabled main side are not cleared. Sensors assigned directly, such
        /// as the one in socket 1 for Gantry, replace whatever was there.
        /// </summary>
        void SetSensorsToDefault(bool changeLoadAndMotor)
        {
            SensorBaseModel analogUI;
            switch (ConfigModel.AxisControlConfig)
            {
                case AxisControlEnum.Gantry:
                    if (NeedToChange(changeLoadAndMotor, Model.Sockets[2]))
                        Model.Sockets[2].Sensor = null;

                    if (NeedToChange(changeLoadAndMotor, Model.Sockets[3]))
                        Model.Sockets[3].Sensor = null;

                    Model.Sockets[0].Sensor = SensorsVM[SensorID.CommutationEncoder].Model as SensorBaseModel;
                    Model.Sockets[0].Sensor.Init(true);

                    // Only a gantry master gets the GallerexGantryMaster sensor in socket 2;
                    // otherwise socket 2 is emptied.
                    if (ConfigModel.AxisIdentity == AxisIdentityEnum.Master)
                    {
                        Model.Sockets[1].Sensor = SensorsVM[SensorID.GallerexGantryMaster].Model as SensorBaseModel;
                        Model.Sockets[1].Sensor.Init(true);
                    }
                    else
                    {
                        Model.Sockets[1].Sensor = null;
                    }

                    break;

                case AxisControlEnum.Planar:
                    if (NeedToChange(changeLoadAndMotor, Model.Sockets[3]))
                        Model.Sockets[3].Sensor = null;

                    //set the commutation encoder to the first socket
                    Model.Sockets[0].Sensor = SensorsVM[SensorID.CommutationEncoder].Model as SensorBaseModel;
                    Model.Sockets[0].Sensor.Init(true);

                    if (NeedToChange(changeLoadAndMotor, Model.Sockets[2]))
                    {
                        Model.Sockets[2].Sensor = SensorsVM[SensorID.AnalogHall].Model as SensorBaseModel;
                        Model.Sockets[2].Sensor.Init(true);
                    }

                    if (ConfigModel.PlanarAxisIdentity == PlanarAxisIdentityEnum.Master)
                    {
                        Model.Sockets[1].Sensor = SensorsVM[SensorID.GallerexGantryMaster].Model as SensorBaseModel;
                        Model.Sockets[1].Sensor.Init(true);
                    }
                    else
                        Model.Sockets[1].Sensor = null;

                    break;

                case AxisControlEnum.BiSS:
                    if (NeedToChange(changeLoadAndMotor, Model.Sockets[1]))
                        Model.Sockets[1].Sensor = null;

                    if (NeedToChange(changeLoadAndMotor, Model.Sockets[2]))
                        Model.Sockets[2].Sensor = null;

                    if (NeedToChange(changeLoadAndMotor, Model.Sockets[3]))
                        Model.Sockets[3].Sensor = null;

                    Model.Sockets[0].Sensor = SensorsVM[SensorID.CommutationEncoder].Model as SensorBaseModel;
                    Model.Sockets[0].Sensor.Init(true);
                    break;

                case AxisControlEnum.Torque:
                    // Socket 2 gets the AnalogUI sensor when the drive version supports it. Every
                    // other socket, and socket 2 otherwise, is cleared subject to NeedToChange.
                    foreach (Socket item in Model.Sockets)
                    {
                        analogUI = SensorsVM[SensorID.AnalogUI].Model as SensorBaseModel;
                        if (item.SocketNum == SocketEnum.Socket2 && analogUI.SupportedByDriveVersion)
                        {
                            item.Sensor = analogUI;
                            item.Sensor.Init(true);
                        }
                        else if (NeedToChange(changeLoadAndMotor, item))
                            item.Sensor = null;
                    }

                    break;
                case AxisControlEnum.Position:
                    // Position axis control puts BiSS in socket 1 and empties all other sockets,
                    // ignoring NeedToChange.
                    foreach (Socket item in Model.Sockets)
                    {
                        if (item.SocketNum == SocketEnum.Socket1)
                        {
                            item.Sensor = SensorsVM[SensorID.BiSS].Model as SensorBaseModel;
                            item.Sensor.Init(true);
                        }
                        else
                        {
                            item.Sensor = null;
                        }
                    }
                    break;

                case AxisControlEnum.VPFAmplifier:
                    if (NeedToChange(changeLoadAndMotor, Model.Sockets[2]))
                        Model.Sockets[2].Sensor = null;

                    if (NeedToChange(changeLoadAndMotor, Model.Sockets[3]))
                        Model.Sockets[3].Sensor = null;

                    Model.Sockets[1].Sensor = SensorsVM[SensorID.RaySafe375].Model as SensorBaseModel;
                    Model.Sockets[1].Sensor.Init(true);

                    if (ConfigModel.VPFAxisIdentity == VPFAxisIdentityEnum.Master)
                    {
                        Model.Sockets[0].Sensor = SensorsVM[SensorID.X4Quad].Model as SensorBaseModel;
                        Model.Sockets[0].Sensor.Init(true);
                    }
                    else
                    {
                        Model.Sockets[0].Sensor = null;
                    }
                    break;

                default:
                    foreach (Socket item in Model.Sockets)
                    {
                        if (NeedToChange(changeLoadAndMotor, item))
                            item.Sensor = null;
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns false only when changeLoadAndMotor is false and the socket is the default socket
        /// of an enabled motor or load side. Every other case permits the change.
        /// </summary>
        bool NeedToChange(bool changeLoadAndMotor, Socket item)
        {
            if (!changeLoadAndMotor)
            {
                if (Model.MotorProperties.IsEnabled && Model.MotorProperties.DefaultSocket == item)
                    return false;

                if (Model.LoadProperties.IsEnabled && Model.LoadProperties.DefaultSocket == item)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// ComplimentaryPort is updated only when the first commutation socket holds a sensor;
        /// otherwise it keeps its previous value.
        /// </summary>
        void RefreshSensors()
        {
            Model.MotorProperties.RefreshSensor();
            Model.LoadProperties.RefreshSensor();

            Socket socket = Model.Sockets.FirstOrDefault(s => (s.ControlFunctions & ControlFunctionEnum.Commutation) != ControlFunctionEnum.None);
            if (socket != null && socket.Sensor != null)
                Model.SensorGenericModel.ComplimentaryPort = SensorUtils.GetComplimentaryPortBySensorID(socket.Sensor.SensorID);
        }

        /// <summary>
        /// The drive value is a 1-based socket number, so 3 maps to Sockets[2] and 0 means no
        /// socket. Values outside 0 to 4 make the list indexer throw ArgumentOutOfRangeException.
        /// </summary>
        Socket GetConnectedSocket(string paramName)
        {
            int temp = ToolModel.GetBestParamValueAsInteger(paramName);

            if (temp != 0)
            {
                return Model.Sockets[temp - 1];
            }

            return null;
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Pending-change updates also go through OnParameterChanged, so the generic model follows
        /// values the user has edited but not yet applied.
        /// </summary>
        public override void ChangedParamUpdated(object sender, Target.Model.ParameterChangedEventArgs args)
        {
            base.ChangedParamUpdated(sender, args);

            OnParameterChanged(args);
        }

        /// <summary>
        /// A TS change is copied into every socket sensor. The page reloads only when it is current
        /// and visible and the change is a watched parameter that did not come from the tool
        /// itself. The base handling and the feedback reactions follow.
        /// </summary>
        protected override void ParamUpdated(Target.Model.ParameterChangedEventArgs args)
        {
            if (args.FullName == ParameterNaming.DriveParams.TS.FullName)
                foreach (Socket socket in Model.Sockets)
                {
                    if (socket.Sensor != null)
                        socket.Sensor.TS = Convert.ToInt32(args.NewValue);
                }

            if (IsCurrentPage && ToolModel.Visible && !ToolModel.ParamChangingByTool && ParamsNames.Contains(args.FullName))
            {
                UpdatePage(UpdateSource.Unknown);
            }

            base.ParamUpdated(args);
            OnParameterChanged(args);
        }

        /// <summary>
        /// For velocity-type axis controls, a CA[28] change rebuilds the function list later on the
        /// current thread's dispatcher, with OnInit raised so the rebuild queues no parameter
        /// writes. The motor type is updated immediately. ZF[3] is deferred the same way; the other
        /// parameters refresh their generic-model value directly.
        /// </summary>
        void OnParameterChanged(Target.Model.ParameterChangedEventArgs args)
        {
            switch (args.FullName)
            {
                case ParameterNaming.FeedbackParams.CA_28.FullName:
                    if (ConfigModel.AxisControlConfig == AxisControlEnum.Commutation ||
                        ConfigModel.AxisControlConfig == AxisControlEnum.VelocityWithBrakeMasterOnPosition ||
                        ConfigModel.AxisControlConfig == AxisControlEnum.Velocity ||
                        ConfigModel.AxisControlConfig == AxisControlEnum.BiSS)
                        Dispatcher.CurrentDispatcher.BeginInvoke((Action)(() =>
                            {
                                this.Model.SensorGenericModel.OnInit = true;
                                SetControlFunctionList();
                                this.Model.SensorGenericModel.OnInit = false;
                            }));
                    SetMotorType();
                    break;
                case ParameterNaming.DriveParams.ZF_3.FullName:
                    Dispatcher.CurrentDispatcher.BeginInvoke((Action)(() =>
                        {
                            SetMaxMotorSpeed(); 
                        }));
                    break;
                case ParameterNaming.DriveParams.ZF_4.FullName:
                    SetMotorMagneticPitch();
                    break;
                case ParameterNaming.FeedbackParams.CA_18.FullName:
                    GetCA18Value();
                    break;
                case ParameterNaming.FeedbackParams.CA_19.FullName:
                    GetPolePairs();
                    break;
                case ParameterNaming.CurrentLimitParams.MC.FullName:
                    GetMaxCurrentLimitValue();
                    break;
                case ParameterNaming.MiscParams.TT_6.FullName:
                    GetIsCFMActive();
                    break;
            }
        }

        void SetMotorType()
        {
            // Keeps only the low three bits of CA[28]; for example 13 & 7 = 5.
            model.SensorGenericModel.MotorType = (MotorTypeEnum)(ToolModel.GetBestParamValueAsInteger(ParameterNaming.FeedbackParams.CA_28.FullName) & 7);
        }

        void SetMaxMotorSpeed()
        {
            this.Model.SensorGenericModel.MaxMotorSpeed = ToolModel.GetBestParamValueAsFloat(ParameterNaming.DriveParams.ZF_3.FullName);
        }

        void GetPolePairs()
        {
            this.Model.SensorGenericModel.PolePairsPerRevolution = ToolModel.GetBestParamValueAsInteger(ParameterNaming.FeedbackParams.CA_19.FullName);
        }

        void GetCA18Value()
        {
            this.Model.SensorGenericModel.CA18 = ToolModel.GetBestParamValueAsInteger(ParameterNaming.FeedbackParams.CA_18.FullName);
        }

        void GetMaxCurrentLimitValue()
        {
            this.Model.SensorGenericModel.MaxCurrentLimit = ToolModel.GetBestParamValueAsFloat(ParameterNaming.CurrentLimitParams.MC.FullName);
        }

        void GetIsCFMActive()
        {
            // CFM is true only when TT[6] is exactly 1.
            this.Model.SensorGenericModel.CFM = (ToolModel.GetBestParamValueAsInteger(ParameterNaming.MiscParams.TT_6.FullName) == 1);
        }

        /// <summary>
        /// Acts only when the pitch differs from the stored one. Outside init, with TT[3] equal to
        /// 1 and an AnalogSinCosPortBSensorModel in the commutation socket, that sensor's
        /// MicronsPerCycle becomes pitch times 1000.
        /// </summary>
        void SetMotorMagneticPitch()
        {
            float temp = ToolModel.GetBestParamValueAsFloat(ParameterNaming.DriveParams.ZF_4.FullName);
            if (temp != this.Model.SensorGenericModel.MotorMagneticPitch)
            {
                this.Model.SensorGenericModel.MotorMagneticPitch = temp;
                if (ToolModel.GetBestParamValueAsInteger(ParameterNaming.FeedbackParams.TT_3.FullName) == 1
                    && !this.Model.SensorGenericModel.OnInit
                    && this.Model.CommutationSocket != null)
                {
                    AnalogSinCosPortBSensorModel analogSinCosB = this.Model.CommutationSocket.Sensor as AnalogSinCosPortBSensorModel;
                    if (analogSinCosB != null)
                        analogSinCosB.MicronsPerCycle = this.Model.SensorGenericModel.MotorMagneticPitch * 1000;
                }
            }
        }

        void SetIsRotarySockets()
        {
            foreach (var item in Model.Sockets)
            {
                SetIsRotarySocket(item);
            }
        }

        /// <summary>
        /// A socket with functions takes the rotary or linear type from, in order of priority: the
        /// enabled motor side whose default socket it is, the enabled load side whose default
        /// socket it is, any enabled motor side, any enabled load side. If neither side is enabled,
        /// the type is left as it was. A socket without functions is marked NotifyToDelete.
        /// </summary>
        void SetIsRotarySocket(Socket item)
        {
            if (item.ControlFunctions != ControlFunctionEnum.None)
            {
                if (Model.MotorProperties.IsEnabled && Model.MotorProperties.DefaultSocket == item)
                {
                    item.SensorType = Model.MotorProperties.IsRotary ? SensorTypeEnum.Rotary : SensorTypeEnum.Linear;
                    return;
                }

                if (Model.LoadProperties.IsEnabled && Model.LoadProperties.DefaultSocket == item)
                {
                    item.SensorType = Model.LoadProperties.IsRotary ? SensorTypeEnum.Rotary : SensorTypeEnum.Linear;
                    return;
                }


                if (Model.MotorProperties.IsEnabled)
                {
                    item.SensorType = Model.MotorProperties.IsRotary ? SensorTypeEnum.Rotary : SensorTypeEnum.Linear;
                    return;
                }

                if (Model.LoadProperties.IsEnabled)
                {
                    item.SensorType = Model.LoadProperties.IsRotary ? SensorTypeEnum.Rotary : SensorTypeEnum.Linear;
                    return;
                }
            }
            else
            {
                item.SensorType = SensorTypeEnum.NotifyToDelete;
            }
        }

        /// <summary>
        /// Validation comes first: a missing commutation sensor, an unsupported commutation sensor
        /// type, or a PWM sensor with no usable pin stops the apply before anything is written. The
        /// connected drive's CA[41] to CA[44] are then set to 0, the base apply runs, the KV
        /// entries are refreshed, and the original socket values are written back. Tool and drive
        /// progress flags are always reset in the finally block.
        /// </summary>
        public override bool ApplyChangedParams()
        {
            bool result = true;
            ClearFailedParams();
            if (Model.CommutationSocket != null)
            {
                if (Model.CommutationSocket.Sensor == null)
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.TunerTool, true, "CommutationSenserEmpty");
                    // The failed name uses the socket number, so a commutation socket of Socket2
                    // gives "CA[42]".
                    ToolModel.TargetParamsModel.FailedParamsNames.Add(string.Format("CA[4{0}]", (int)Model.CommutationSocket.SocketNum), Tuner.ViewModel.Properties.FeedbackResources.CommutationSenserEmpty);
                    result = false;
                }
                else if (Model.CommutationSocket.Sensor.SensorID == SensorID.HartMetrology ||
                    Model.CommutationSocket.Sensor.SensorID == SensorID.BiSS ||
                    Model.CommutationSocket.Sensor.SensorID == SensorID.AeroservoSSI ||
                    Model.CommutationSocket.Sensor.SensorID == SensorID.RaySafe375 ||
                    Model.CommutationSocket.Sensor.SensorID == SensorID.PWMDutyCycle)
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.TunerTool, true, "CommutationSenserInValid", new string[] { Model.CommutationSocket.Sensor.Name });
                    ToolModel.TargetParamsModel.FailedParamsNames.Add(string.Format("CA[4{0}]", (int)Model.CommutationSocket.SocketNum), 
                        String.Format(Tuner.ViewModel.Properties.FeedbackResources.CommutationSenserInValid, Model.CommutationSocket.Sensor.Name));
                    result = false;
                }
                
                HasFailedParam = FailedParamsCount() > 0;
                if (!result)
                    return false;
            }
            foreach (Socket s in Model.Sockets){
                if(s.Sensor!=null && s.Sensor.SensorID==SensorID.PWMDutyCycle){
                    // All is true when every pin is illegal, and also when the pin sequence is
                    // empty.
                    if(((PWMDutyCyclePortASensorModel)s.Sensor).GetIllegalPins().All(x=>x)){
                        ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.TunerTool, true, "PWMDutyCycleNoAvailablePin");
                        ToolModel.TargetParamsModel.FailedParamsNames.Add("CA[100]", Tuner.ViewModel.Properties.FeedbackResources.PWMDutyCycleNoAvailablePin);
                        HasFailedParam = FailedParamsCount() > 0;
                        return false;
                    }
                }
            }
            ToolModel.ParamChangingByTool = true;
            if (ToolModel.SelectedDrive != null)
                ToolModel.SelectedDrive.FeedbackInProgress = true;
            bool applyChangedParams;
            try
            {
                SingleAxisTargetModel selectedDrive = ToolModel.SelectedDrive;
                List<int> motorFeedbackConnectionSocketValues = new List<int> ();
                StringBuilder senMessageErrorHandle = new StringBuilder();

                if (ToolModel.ChangedParams.Contains(ParameterNaming.EncoderAlignment.EA_1.FullName))
                {
                    int eaValue = ToolModel.GetBestParamValueAsInteger(ParameterNaming.EncoderAlignment.EA_1.FullName);
                }

                if (selectedDrive != null && selectedDrive.Connected)
                {
                    //write back socket config since its 0 in original apply.
                    for (int i = 1; i < 5; i++)
                    {
                        string paraname = string.Format("CA[4{0}]", i);
                        // The current best value is captured before the pending change is removed,
                        // so the value restored later is the one the user set.
                        motorFeedbackConnectionSocketValues.Add(ToolModel.GetBestParamValueAsInteger(paraname));

                        ToolModel.ChangedParams.RemoveByFullName(paraname, isSilent: true);
                        string msgErr;
                        if (!selectedDrive.SendParamCheckErr(paraname, 0, out msgErr, true, 1000))
                        {
                            result = false;
                            senMessageErrorHandle.AppendLine(msgErr);
                        }
                    }
                    if (senMessageErrorHandle.Length > 0)
                    {
                        ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.TunerTool, true, "ApplyFeedbackSettingsFailed", senMessageErrorHandle.ToString());
                    }
                }

                List<int> kvIndexesToUpdate = new List<int>();
                // Keys pair a command with an index. Only parameters watched by this page are
                // considered, and a KV index is collected only when it is positive, not yet listed
                // and without its own pending KV change.
                foreach (KeyValuePair<string, int> changedDrivePars in ToolModel.ChangedParams.Params.Keys)
                {
                    if (ParamsNames.Contains(ParametersContainer.GetterCommand(changedDrivePars.Key, changedDrivePars.Value)))
                    {
                        //update kv variables which related to all commutation dependent parameter changes.
                        int kvIndex = FiltersHelper.GetKvIndexToUpdateByChangedParam(changedDrivePars.Key, changedDrivePars.Value, ToolModel);
                        if (kvIndex > 0 && !kvIndexesToUpdate.Contains(kvIndex) && !ToolModel.ChangedParams.Params.Keys.Contains(new KeyValuePair<string, int>("KV", kvIndex)))
                        {
                            kvIndexesToUpdate.Add(kvIndex);
                        }
                    }
                }

                // The socket restore below runs even when the base apply fails; a base failure
                // only changes the returned value to false.
                applyChangedParams = base.ApplyChangedParams();

                // KV entries are forced in ascending index order.
                kvIndexesToUpdate.Sort();
                foreach (int index in kvIndexesToUpdate)
                {
                    ForceUpdateParam("KV[" + index + "]");
                }

                if (selectedDrive != null && selectedDrive.Connected)
                {
                    for (int i = 1; i < 5; i++)
                    {
                        // A failed restore puts the socket value back into ChangedParams, so the
                        // next apply retries it, and marks the page as having a failed parameter.
                        if (!ToolModel.SendParamCheckErr(string.Format("CA[4{0}]", i), motorFeedbackConnectionSocketValues[i - 1], false))
                        {
                            ToolModel.ChangedParams.UpdateParamByFullName(string.Format("CA[4{0}]", i), motorFeedbackConnectionSocketValues[i - 1]);
                            HasFailedParam = true;
                            result = false;
                        }
                    }
                }
            }
            finally
            {
                ToolModel.ParamChangingByTool = false;
                if (ToolModel.SelectedDrive != null)
                    ToolModel.SelectedDrive.FeedbackInProgress = false;
            }

            // Returns false when the base apply failed. Otherwise it returns result, which is
            // false when any socket write or restore failed.
            if (applyChangedParams)
            {
                return result;
            }
            else
            {
                return false;
            }
        }
        #endregion
    }
}
