/*
 * Manages which sensor is assigned to which of four feedback sockets on a drive page, and mirrors
 * drive motor and axis parameters into one SensorGenericModel that is given to every sensor model.
 * Sockets 1–4 are loaded from CA[41]–CA[44], and the parameter named by ParamName holds the socket
 * number used by this page's sensor. Choosing a sensor runs PreviewSensorChanged, which reloads
 * the sockets and picks or checks a socket against the slots CA[45]–CA[47]; it can block the
 * choice. GetDriveData repeats that load on refresh. The shared OnInit flag keeps those two paths
 * from re-entering each other or the SelectedSensor setter, and ApplyChangedParams zeroes the
 * chosen socket's slot around the base write.
 */
using SyreLio.Core.PropertyGrid;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.Feedback;
using SyreLio.Tuner.Model.Feedback.Miscellaneous;
using SyreLio.Tuner.ViewModel;
using SyreLio.Tuner.ViewModel.Properties;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SyreLio.ApplicationTools.ViewModel.ExternalReference
{
    /// <summary>
    /// Derived pages supply ParamName and override the empty message hooks and socket checks; while
    /// ParamName is empty no socket is chosen or written.
    /// </summary>
    public class SensorSettingBaseVM : ApplicationToolsBaseVM
    {
        /// <summary>
        /// Used both as the change-notification name for SensorViewProperties and as the key
        /// removed from InvalidProperties, so the two must stay the same string.
        /// </summary>
        protected const string SensorProperties_PROP = "SensorViewProperties";

        // locals

        protected bool setFromDrive = false;
        /// <summary>
        /// Paused whenever the page is left or the tool is hidden or disabled; it asks for the
        /// sensors to poll through GetDisplaySensors.
        /// </summary>
        protected SensorPositionUpdater sensorPositionUpdater;

        /// <summary>
        /// Set by CheckSocketComm from the axis control config; while false, GetCommutationSocket
        /// reports socket 0 and no commutation encoder is flagged.
        /// </summary>
        protected bool IsComm;

        // locals

        protected SensorGenericModel _sensorGenericModel = new SensorGenericModel();
        /// <summary>
        /// Name of the parameter whose value is this page's socket number (1–4, 0 for none); it
        /// stays empty in this class, which turns off all socket selection.
        /// </summary>
        protected string ParamName = "";

        /// <summary>
        /// Reset to true just before PreviewSensorChanged, and set false there when no free socket
        /// exists; the SelectedSensor setter then drops the new value.
        /// </summary>
        protected bool isSetSocketSuccsess = true;

        // props

        public List<Socket> Sockets { get; set; }

        private Dictionary<SensorID, PropertyGridVM> _sensorsVM;
        public Dictionary<SensorID, PropertyGridVM> SensorsVM
        {
            get { return _sensorsVM; }
            set
            {
                if (_sensorsVM != value)
                {
                    _sensorsVM = value;

                    // Each sensor gets the same _sensorGenericModel, so drive values stored there
                    // by this page are seen by all of them.
                    foreach (PropertyGridVM sensorVM in _sensorsVM.Values)
                    {
                        SensorBaseModel sensor = sensorVM.Model as SensorBaseModel;
                        if (sensor != null)
                        {
                            sensor.GenericModel = _sensorGenericModel;
                        }
                    }

                    // SensorFilterList already exists because the constructor builds it, so it can
                    // be rebound here to the new sensor set.
                    InitSensorsForFilteredLists();

                    RaisePropertyChanged("SensorsVM");
                }
            }
        }

        public ExternalReferenceSensorProperties SensorProperties { get; set; }
        public ExternalReferenceSensorsFilterList SensorFilterList { get; set; }

        private SensorBaseModel _selectedSensor;
        public SensorBaseModel SelectedSensor
        {
            get { return _selectedSensor; }
            set
            {
                if (_selectedSensor != value)
                {
                    // While OnInit is set, assignments made by the page's own refresh
                    // (PreviewSensorChanged, GetDriveData) are ignored instead of starting another
                    // socket check.
                    if (!_sensorGenericModel.OnInit)
                    {
                        isSetSocketSuccsess = true;
                        // PreviewSensorChanged itself sets _selectedSensor from the resolved
                        // socket; that value is replaced by the user's choice just below when the
                        // check passes.
                        PreviewSensorChanged(value == null);
                        if (isSetSocketSuccsess)
                        {
                            _selectedSensor = value;

                            // A null selection is passed on as sensor ID 0.
                            UpdateSensorInSensorGenericModel(value != null ? value.SensorID : 0);

                            // The sensor is only shown in the property panel when a socket was
                            // resolved for it.
                            if (SensorProperties.SelectedSocket != null)
                            {
                                SensorProperties.Sensor = value;
                            }

                            RaisePropertyChanged("SelectedSensor");
                        }
                    }
                }
            }
        }

        private PropertyGridVM _sensorViewProperties;
        public PropertyGridVM SensorViewProperties
        {
            get { return _sensorViewProperties; }
            set
            {
                if (_sensorViewProperties != value)
                {
                    // The old invalid entry is cleared before the grid is swapped, and the handler
                    // moves from the old grid to the new one, so only the current grid's changes
                    // clear it.
                    RemoveInvalidSensorProperty();

                    if (_sensorViewProperties != null)
                    {
                        _sensorViewProperties.CollectionChanged -= SensorViewProperties_CollectionChanged;
                    }

                    _sensorViewProperties = value;

                    if (_sensorViewProperties != null)
                    {
                        _sensorViewProperties.CollectionChanged += SensorViewProperties_CollectionChanged;
                    }

                    RaisePropertyChanged(SensorProperties_PROP);
                }
            }
        }


        // ctors ////////////
        public SensorSettingBaseVM()
            : base()
        {
            // Socket1–Socket4 are added in order because InitSockets addresses socket i as
            // Sockets[i - 1]; each one reports sensor changes to s_SensorChanged.
            Sockets = new List<Socket>();

            Socket s = new Socket(this) { SocketNum = SocketEnum.Socket1 };
            s.SensorChanged += s_SensorChanged;
            Sockets.Add(s);

            s = new Socket(this) { SocketNum = SocketEnum.Socket2 };
            s.SensorChanged += s_SensorChanged;
            Sockets.Add(s);

            s = new Socket(this) { SocketNum = SocketEnum.Socket3 };
            s.SensorChanged += s_SensorChanged;
            Sockets.Add(s);

            s = new Socket(this) { SocketNum = SocketEnum.Socket4 };
            s.SensorChanged += s_SensorChanged;
            Sockets.Add(s);

            // SensorProperties must exist before InitFilteredLists, which stores a reference to it
            // in the filter list.
            SensorProperties = new ExternalReferenceSensorProperties();
            SensorProperties.RefreshIsEnabled();
            SensorProperties.RefreshIsRotary();
            InitFilteredLists();
            // Back-reference from the shared model to this page.
            _sensorGenericModel.PageModel = this;

            sensorPositionUpdater = new SensorPositionUpdater();
            sensorPositionUpdater.GetDisplaySensors += GetDisplaySensors;
        }

        /// <summary>
        /// Any socket's sensor change refreshes the commutation data first. A sensor moving to its
        /// default socket is initialised with Init(false) and a user change with Init(true). While
        /// setFromDrive is set, no Init call is made here, because InitSockets calls Init(false)
        /// itself.
        /// </summary>
        private void s_SensorChanged(object sender, SensorEventArgs e)
        {
            RefreshSensors();
            SetCommutationSocketInGenericModel();

            Socket s = sender as Socket;
            if (s.Sensor != null)
            {
                if (s.Sensor.WhileMovingToDefaultSocket)
                {
                    s.Sensor.Init(false);
                }
                else
                {
                    if (!setFromDrive)
                    {
                        s.Sensor.Init(true);
                    }
                }
            }
        }

        /// <summary>
        /// Yields at most one sensor: the panel's sensor when the panel is enabled. Otherwise the
        /// updater gets an empty sequence.
        /// </summary>
        private IEnumerable<SensorBaseModel> GetDisplaySensors()
        {
            if (SensorProperties.Sensor != null && SensorProperties.IsEnabled)
            {
                yield return SensorProperties.Sensor;
            }
        }

        /// <summary>
        /// Hooked to ToolModel.VisibleChanged in OnToolModelChange; the updater runs only when the
        /// tool is visible and enabled and this page is current.
        /// </summary>
        private void SetUpdaterState(object sender, EventArgs e)
        {
            if (ToolModel.Visible && ToolModel.IsEnabled && IsCurrentPage)
            {
                sensorPositionUpdater.Paused = false;
            }
            else
            {
                sensorPositionUpdater.Paused = true;
            }
        }

        public override bool ApplyChangedParams()
        {
            bool result = true;

            ClearFailedParams();

            // If every pin reported by GetIllegalPins is illegal, the apply stops before any drive
            // write and records a failed CA[100]. All returns true on an empty sequence, so an
            // empty pin list stops it as well.
            if (SelectedSensor != null && SelectedSensor.SensorID == SensorID.PWMDutyCyclePortA)
            {
                if ((SelectedSensor as PWMDutyCyclePortASensorModel).GetIllegalPins().All(x => x))
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Tool, true, "PWMDutyCycleNoAvailablePin");
                    ToolModel.TargetParamsModel.FailedParamsNames.Add("CA[100]", FeedbackResources.PWMDutyCycleNoAvailablePin);
                    HasFailedParam = FailedParamsCount() > 0;
                    return false;
                }
            }

            // Both flags stay set for the whole write and are cleared in finally; ParamUpdated
            // skips page refreshes while ParamChangingByTool is true.
            ToolModel.ParamChangingByTool = true;
            ToolModel.SelectedDrive.FeedbackInProgress = true;

            bool baseApplyOK = false;

            try
            {
                SingleAxisTargetModel drive = ToolModel.SelectedDrive;

                // Both stay 0 when the reset below is skipped, and sensor > 0 then also skips the
                // restore step.
                int sensor = 0;
                int socket = 0;

                string msgParams = null;

                // Reset socket params
                if (drive != null && drive.Connected && !String.IsNullOrEmpty(ParamName))
                {
                    // Example: ParamName holds 2, so port is "CA[42]". Its current value is saved
                    // in socket, dropped from the pending changes, and written as 0 to the drive
                    // before the other changes.
                    sensor = ToolModel.GetBestParamValueAsInteger(ParamName);
                    string port = String.Format("CA[4{0}]", sensor);
                    socket = ToolModel.GetBestParamValueAsInteger(port);
                    ToolModel.ChangedParams.RemoveByFullName(port);

                    // Reset the port to 0
                    if (!drive.SendParamCheckErr(port, 0, out msgParams, true, 1000))
                    {
                        // A failed reset is reported and marks the result false, but the remaining
                        // changes are still applied.
                        result = false;
                        ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Tool, true, "ApplyFeedbackSettingsFailed", msgParams);
                    }
                }

                // Collects the KV index for each pending change that belongs to this page. An
                // index is skipped when it is 0 or less, already collected, or when a KV change
                // with that index is already pending. The collected indexes are force-updated
                // after the base apply, in ascending order.
                List<int> drivesIndexes = new List<int>();
                foreach (KeyValuePair<String, int> key in ToolModel.ChangedParams.Params.Keys)
                {
                    if (ParamsNames.Contains(ParametersContainer.GetterCommand(key.Key, key.Value)))
                    {
                        int driveIndex = FiltersHelper.GetKvIndexToUpdateByChangedParam(key.Key, key.Value, ToolModel);
                        if (driveIndex > 0 && !drivesIndexes.Contains(driveIndex))
                        {
                            if (!ToolModel.ChangedParams.Params.Keys.Contains <KeyValuePair<String, int>>
                                 (new KeyValuePair<String, int>("KV", driveIndex)))
                                drivesIndexes.Add(driveIndex);
                        }
                    }
                }
                baseApplyOK = base.ApplyChangedParams();

                drivesIndexes.Sort();
                foreach (int driveIndex in drivesIndexes)
                {
                    ForceUpdateParam("KV[" + driveIndex + "]");
                }

                // Restore the port value that was reset above
                if (drive != null && drive.Connected && sensor > 0)
                {
                    if (!ToolModel.SendParamCheckErr(string.Format("CA[4{0}]", sensor), socket))
                    {
                        ToolModel.ChangedParams.UpdateParamByFullName(string.Format("CA[4{0}]", sensor), socket);
                        HasFailedParam = true;
                        result = false;
                    }
                }
            }
            finally
            {
                ToolModel.ParamChangingByTool = false;
                ToolModel.SelectedDrive.FeedbackInProgress = false;
            }

            // A failed base apply makes the result false even when the socket reset and restore
            // succeeded.
            if (baseApplyOK)
            {
                return result;
            }
            else
            {
                return false;
            }
        }

        private void SensorViewProperties_CollectionChanged(object sender, System.EventArgs e)
        {
            RemoveInvalidSensorProperty();
        }

        private void RemoveInvalidSensorProperty()
        {
            // Only this page's entry is removed, and HasInvalidParam is recomputed from whatever
            // remains.
            InvalidProperties.Remove(SensorProperties_PROP);
            HasInvalidParam = InvalidParamsCount() > 0;
        }

        private void InitSensorsForFilteredLists()
        {
            // Called from the SensorsVM setter and also copies the current rotary flag.
            SensorFilterList.Sensors = SensorsVM.Values;
            SensorFilterList.IsRotary = SensorProperties.IsRotary;
        }

        private void InitFilteredLists()
        {
            SensorFilterList = new ExternalReferenceSensorsFilterList();
            SensorFilterList.Sockets = Sockets;
            SensorFilterList.Properties = SensorProperties;
        }

        public override void OnPageExit()
        {
            base.OnPageExit();
            // The updater is paused off-page and resumed on entry, matching SetUpdaterState.
            sensorPositionUpdater.Paused = true;
        }

        public override void OnPageEnter()
        {
            base.OnPageEnter();
            sensorPositionUpdater.Paused = false;
        }

        protected override void OnToolModelChange(Tuner.Model.ParametersToolModelWithPages oldValue)
        {
            base.OnToolModelChange(oldValue);

            // The handler moves from the old tool model to the new one, so only one VisibleChanged
            // subscription stays active.
            if (oldValue != null)
            {
                oldValue.VisibleChanged -= SetUpdaterState;
            }
            if (ToolModel != null)
            {
                ToolModel.VisibleChanged += SetUpdaterState;
            }
        }

        /// <summary>
        /// Example: CA[47] = 3 returns socket 3, and the sensor ID is read from CA[43]. When IsComm
        /// is false, both the socket and the sensor are 0.
        /// </summary>
        private int GetCommutationSocket(out int sensor)
        {
            sensor = 0;
            if (!IsComm)
            {
                return 0;
            }
            else
            {
                int returnSocket = ToolModel.GetBestParamValueAsInteger("CA[47]");
                sensor = ToolModel.GetBestParamValueAsInteger(String.Format("CA[4{0}]", returnSocket));
                return returnSocket;
            }
        }

        protected void RefreshSensors()
        {
            SensorProperties.RefreshSensor();

            int sensor;

            int commOk = GetCommutationSocket(out sensor);
            // ComplimentaryPort is only updated when both socket and sensor are non-zero;
            // otherwise it keeps its previous value.
            if (commOk != 0 && sensor != 0)
            {
                _sensorGenericModel.ComplimentaryPort = SensorUtils.GetComplimentaryPortBySensorID((SensorID)sensor);
            }
        }



        private void SetCommutationSocketInGenericModel()
        {
            int sensor;

            int socket = GetCommutationSocket(out sensor);

            _sensorGenericModel.CommutationSocket = socket;
            // Marked as a commutation encoder only when a commutation socket holds a BISSC0,
            // DIGITAL or SFDSP sensor; digital halls also need a sensor and CA[17] equal to 1.
            _sensorGenericModel.IsCommutationEncoder = socket != 0 &&
                                                        sensor != 0 &&
                                                        (sensor == (int)SensorID.BISSC0 || sensor == (int)SensorID.DIGITAL || sensor == (int)SensorID.SFDSP);

            _sensorGenericModel.UseDigitalHalls = sensor != 0 && ToolModel.GetBestParamValueAsInteger("CA[17]") == 1;
        }

        protected override void ParamUpdated(ParameterChangedEventArgs args)
        {
            // update ts for sensors
            if (args.FullName == "TS")
            {
                // TS is pushed into each socket's sensor before anything else reacts to the
                // change.
                foreach (Socket s in Sockets)
                {
                    if (s.Sensor != null)
                    {
                        s.Sensor.TS = Convert.ToInt32(args.NewValue);
                    }
                }
            }

            // The page is refreshed only for its own parameters, while it is current and visible,
            // and not for writes made by ApplyChangedParams.
            if (IsCurrentPage && ToolModel.Visible && !ToolModel.ParamChangingByTool && ParamsNames.Contains(args.FullName)) 
            {
                UpdatePage(UpdateSource.Unknown);
            }

            base.ParamUpdated(args);
            OnParameterChanged(args);
        }

        /// <summary>
        /// Copies one changed drive parameter into the shared model; GetDriveData loads the same
        /// set in one pass.
        /// </summary>
        private void OnParameterChanged(ParameterChangedEventArgs args)
        {
            object val = null;
            switch (args.FullName)
            {
                case "ZI[10]":
                    if (GetBestParamValue("ZI[10]", out val))
                    {
                        AxisControlEnum conf = (AxisControlEnum)val;
                        // An unchanged config returns early, so CheckSocketComm is only rerun on a
                        // real change.
                        if (conf == _sensorGenericModel.AxisControlConfig)
                        {
                            return;
                        }
                        _sensorGenericModel.AxisControlConfig = conf;
                        CheckSocketComm();
                    }
                    break;

                case "ZI[11]":
                    if (GetBestParamValue("ZI[11]", out val))
                    {
                        CheckSocketComm();
                        _sensorGenericModel.AxisIdentity = (AxisIdentityEnum)val;
                        // The same ZI[11] value is stored as two enums.
                        _sensorGenericModel.PlannarAxisIdentity = (PlanarAxisIdentityEnum)val;
                    }
                    break;

                case "ZI[14]":
                    _sensorGenericModel.FeedbackConfig = (FeedbackEnum)ToolModel.GetBestParamValueAsInteger("ZI[14]");
                    break;

                case "CA[18]":
                    _sensorGenericModel.CA18 = ToolModel.GetBestParamValueAsInteger("CA[18]");
                    break;

                case "CA[19]":
                    _sensorGenericModel.PolePairsPerRevolution = ToolModel.GetBestParamValueAsInteger("CA[19]");
                    break;

                case "CA[28]":
                    // Only the low three bits are kept; for example, 13 gives 5.
                    _sensorGenericModel.MotorType = (MotorTypeEnum)(ToolModel.GetBestParamValueAsInteger("CA[28]") & 7);
                    break;

                case "ZF[3]":
                    _sensorGenericModel.MaxMotorSpeed = ToolModel.GetBestParamValueAsFloat("ZF[3]");
                    break;

                case "ZF[4]":
                    _sensorGenericModel.MotorMagneticPitch = ToolModel.GetBestParamValueAsFloat("ZF[4]");
                    break;
            }
        }

        /// <summary>
        /// IsComm becomes true for XY and CommutationAndRotaryPosition. For the four configs listed
        /// below, it becomes true only when CA[28] is not a DC motor. Every other config leaves it
        /// false.
        /// </summary>
        private void CheckSocketComm()
        {
            IsComm = false;
            switch (_sensorGenericModel.AxisControlConfig)
            {
                case AxisControlEnum.XY:
                case AxisControlEnum.CommutationAndRotaryPosition:
                {
                    IsComm = true;
                    return;
                }

                case AxisControlEnum.RotaryIxIy:
                case AxisControlEnum.LinearHalLineInterpolationAndPositionController:
                case AxisControlEnum.StepperNoFeedback:
                case AxisControlEnum.CommutationHalls:
                {
                    int motorType = ToolModel.GetBestParamValueAsInteger("CA[28]");
                    bool isDCMotor = MotorTypeHelper.IsDCMotor(motorType);
                    if (!isDCMotor)
                    {
                        IsComm = true;
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Reads CA[41]–CA[44]. A value of 0 or less empties the socket. A sensor ID that is
        /// missing from SensorsVM leaves the socket unchanged.
        /// </summary>
        private void InitSockets()
        {
            for (int i = 1; i < 5; i++)
            {
                int sen = ToolModel.GetBestParamValueAsInteger(String.Format("CA[4{0}]", i));

                if (sen > 0)
                {
                    PropertyGridVM val;
                    if (SensorsVM.TryGetValue((SensorID)sen, out val))
                    {
                        SensorBaseModel sensor = val.Model as SensorBaseModel;

                        // setFromDrive stops s_SensorChanged from calling Init(true) while the
                        // drive value is being loaded; Init(false) is then called here directly.
                        setFromDrive = true;
                        Sockets[i - 1].Sensor = sensor;
                        Sockets[i - 1].Sensor.Init(false);
                        setFromDrive = false;
                    }
                }
                else
                {
                    Sockets[i - 1].Sensor = null;
                }
            }
        }

        /// <summary>
        /// Writes the lowest free socket number to ParamName. Example: CA[41] = 5, CA[42] = 0 but
        /// CA[45] = 2, CA[43] = 0 gives 3. Nothing is written when no socket is free.
        /// </summary>
        protected void SetFirstFreeSocket()
        {
            for (int i = 1; i < 5; i++)
            {
                int sen = ToolModel.GetBestParamValueAsInteger(string.Format("CA[4{0}]", i));

                int controlFunction;
                string param;

                if (sen == 0 && IsFreeFromControlFunctions(i, out controlFunction) && IsFreeFromOthers(i, out param))
                {
                    SafelyUpdateParamByFullName(ParamName, i);
                    break;
                }
            }
        }

        /// <summary>
        /// Checks CA[45], CA[46] and CA[47]. On a match, controlFunction is the slot digit (5, 6 or
        /// 7), which CheckExistsSocket compares with CAPortsEnum.
        /// </summary>
        protected bool IsFreeFromControlFunctions(int socket, out int controlFunction)
        {
            controlFunction = 0;

            for (int i = 5; i < 8; i++)
            {
                int sen = ToolModel.GetBestParamValueAsInteger(String.Format("CA[4{0}]", i));
                if (sen == socket)
                {
                    controlFunction = i;
                    return false;
                }
            }

            return true;
        }

        private void CheckExistsSocket(int socket)
        {
            int controlFunction = 0;
            string param = "";

            // Runs when the page's current socket is used by a control slot or by another
            // parameter. If another free socket exists, the message hook gets a readable name for
            // the slot; if not, the no-free-socket hook runs and the selection is blocked.
            if (!IsFreeFromControlFunctions(socket, out controlFunction) || !IsFreeFromOthers(socket, out param))
            {
                if (String.IsNullOrEmpty(param))
                { 
                    param = "CA[4" + controlFunction + "]";
                }
                if (IsThereFreeSocket())
                {
                    string displayParam;
                    switch (controlFunction)
                    {
                        case (int)CAPortsEnum.Position:
                            displayParam = "position (CA[45])";
                            break;

                        case (int)CAPortsEnum.Velocity:
                            displayParam = "velocity (CA[46])";
                            break;

                        default:
                            displayParam = "commutation (CA[47])";
                            break;
                    }

                    RaiseSetNewFreeSocketMessage(displayParam);

                }
                else
                {
                    RaiseNoFreeSocketMessage();
                    isSetSocketSuccsess = false;
                }
            }
        }

        /// <summary>
        /// Uses the same test as SetFirstFreeSocket but only reports whether a free socket exists.
        /// </summary>
        private bool IsThereFreeSocket()
        {
            for (int i = 1; i < 5; i++)
            {
                int sen = ToolModel.GetBestParamValueAsInteger(String.Format("CA[4{0}]", i));

                int controlFunction;
                string param;

                if (sen == 0 && IsFreeFromControlFunctions(i, out controlFunction) && IsFreeFromOthers(i, out param))
                {
                    return true;
                }
            }

            return false;
        }

        protected virtual void RaiseNoFreeSocketMessage()
        {
        }

        protected virtual void RaiseSetNewFreeSocketMessage(string param)
        {
        }

        protected virtual bool IsContainSineSocket(int param)
        {
            return false;
        }

        /// <summary>
        /// An empty paramName, which is what every call in this class passes, always returns true;
        /// a given name is checked against socket, and on a match its name is returned in param.
        /// </summary>
        protected virtual bool IsFreeFromOthers(int socket, out string param, string paramName = "")
        {
            param = "";

            if (String.IsNullOrEmpty(paramName))
            {
                return true;
            }

            int val = ToolModel.GetBestParamValueAsInteger(paramName);
            if (val == socket)
            {
                param = paramName;
                return false;
            }

            return true;
        }

        protected virtual void PreviewSensorChanged(bool noneSensor)
        {
            // OnInit stays set until the end, so SelectedSensor and GetDriveData ignore the
            // changes made here; the early return with an empty ParamName clears it first.
            _sensorGenericModel.OnInit = true;

            SensorFilterList.ClearFilter();
            sensorPositionUpdater.Target = ToolModel.SelectedTarget;
            InitSockets();

            if (String.IsNullOrEmpty(ParamName))
            {
                _sensorGenericModel.OnInit = false;
                return;
            }

            int param = ToolModel.GetBestParamValueAsInteger(ParamName);
            // Socket 0, or a socket the subclass reports as sine, means a new free socket is
            // picked; any other value is checked for conflicts.
            if (param == 0 || IsContainSineSocket(param))
            {
                if (IsThereFreeSocket())
                {
                    SetFirstFreeSocket();
                }
                else
                {
                    RaiseNoFreeSocketMessage();
                    isSetSocketSuccsess = false;
                }
            }
            else
            {
                CheckExistsSocket(param);
            }

                if (ToolModel != null)
                {
                    // The selected socket is the one whose number equals the value now in
                    // ParamName, which SetFirstFreeSocket may just have written; value 0 matches
                    // none, so the selection is cleared.
                    SensorProperties.SelectedSocket = Sockets.Where(soc => (int)soc.SocketNum == ToolModel.GetBestParamValueAsInteger(ParamName)).FirstOrDefault();
                    if (SensorProperties.SelectedSocket == null)
                    {
                        _selectedSensor = null;
                    }
                    else
                    {
                        _selectedSensor = SensorProperties.SelectedSocket.Sensor;
                    }

                    RaisePropertyChanged("SelectedSensor");

                    RefreshSensors();
                    
                    // A cleared selection writes 0 back to ParamName after the socket has been
                    // resolved.
                    if (noneSensor)
                    {
                        ToolModel.SafelyUpdateParamByFullName(ParamName, 0);
                    }
                }

                CheckSocketComm();

            SensorFilterList.SetFilter();

            _sensorGenericModel.OnInit = false;
            
        }

        protected virtual void UpdateSensorInSensorGenericModel(SensorID sensorID)
        {
        }

        public override void GetDriveData(UpdateSource source)
        {
            // Skipped while another refresh or PreviewSensorChanged is running.
            if (_sensorGenericModel.OnInit)
            {
                return;
            }
            _sensorGenericModel.OnInit = true;

            // OnDriveUpdated runs only for visibility, target and connection events.
            if (source == UpdateSource.VisibilityChanged ||
                source == UpdateSource.SelectedTargetChanged ||
                source == UpdateSource.TargetConnection)
            {
                _sensorGenericModel.OnDriveUpdated();
            }

            SensorFilterList.ClearFilter();
            sensorPositionUpdater.Target = ToolModel.SelectedTarget;
            InitSockets();

            if (!String.IsNullOrEmpty(ParamName))
            {
                int param = ToolModel.GetBestParamValueAsInteger(ParamName);
                if (param != 0 && !IsContainSineSocket(param))
                {
                    // The conflict check is skipped on a connection event with the drive offline,
                    // for Unknown sources (the refresh from ParamUpdated), and when the page is
                    // not current.
                    bool driveIsOff = source == UpdateSource.TargetConnection && !ToolModel.SelectedTarget.Connected;
                    bool needToChange = !driveIsOff && source != UpdateSource.Unknown && IsCurrentPage;
                    if (needToChange)
                    {
                        CheckExistsSocket(param);
                    }
                }
            }

                if (ToolModel != null)
                {
                    if (String.IsNullOrEmpty(ParamName))
                    {
                        SensorProperties.SelectedSocket = null;
                    }
                    else
                    {
                        SensorProperties.SelectedSocket = Sockets.Where(soc => (int)soc.SocketNum == ToolModel.GetBestParamValueAsInteger(ParamName)).FirstOrDefault();
                    }

                    if (SensorProperties.SelectedSocket == null)
                    {
                        _selectedSensor = null;
                    }
                    else
                    {
                        _selectedSensor = SensorProperties.SelectedSocket.Sensor;
                    }

                    RaisePropertyChanged("SelectedSensor");

                    RefreshSensors();
                }

                CheckSocketComm();

            SensorFilterList.SetFilter();

            // Loads the full parameter set that OnParameterChanged keeps current one change at a
            // time.
            _sensorGenericModel.AxisControlConfig = (AxisControlEnum)ToolModel.GetBestParamValueAsInteger("ZI[10]");
            _sensorGenericModel.AxisIdentity = (AxisIdentityEnum)ToolModel.GetBestParamValueAsInteger("ZI[11]");
            _sensorGenericModel.PlannarAxisIdentity = (PlanarAxisIdentityEnum)ToolModel.GetBestParamValueAsInteger("ZI[11]");
            _sensorGenericModel.FeedbackConfig = (FeedbackEnum)ToolModel.GetBestParamValueAsInteger("ZI[14]");
            _sensorGenericModel.CA18 = ToolModel.GetBestParamValueAsInteger("CA[18]");
            _sensorGenericModel.PolePairsPerRevolution = ToolModel.GetBestParamValueAsInteger("CA[19]");
            _sensorGenericModel.MotorType = (MotorTypeEnum)(ToolModel.GetBestParamValueAsInteger("CA[28]") & 7);
            _sensorGenericModel.MaxMotorSpeed = ToolModel.GetBestParamValueAsFloat("ZF[3]");
            _sensorGenericModel.MotorMagneticPitch = ToolModel.GetBestParamValueAsFloat("ZF[4]");

            // Run again because AxisControlConfig was only just reloaded;
            // SetCommutationSocketInGenericModel depends on the IsComm it sets.
            CheckSocketComm();
            SetCommutationSocketInGenericModel();

            _sensorGenericModel.OnInit = false;
        }
    }
}
