/*
 * Models the serial exclusive sensor used in planar, gantry and synchronized-current axis setups.
 * It holds five settings mapped to parameters CA[70], CA[82], CA[83], CA[84] and XP[9]. On init,
 * defaults are derived from the generic model's axis control configuration and axis identity, or
 * the values are read from the tool model. On save, every setting is written to the page model,
 * two fixed parameters are added, and each name is recorded in _paramsNames. While registered, it
 * listens to the generic model so the connected port follows the complementary port and the FIR
 * filter window follows a switch to encoder commutation.
 */
#region


#endregion


namespace SyreLio.Tuner.Model.Feedback.Gantry
{
    /// <summary>
    /// SerialExclusiveSensorModel
    /// </summary>
    public class SerialExclusiveSensorModel : SensorBaseModel
    {
        #region Fields

        /// <summary>
        /// Each field's trailing comment names the drive parameter it is loaded from and saved to.
        /// </summary>
        private DriveDesignationType _driveDesignation; //CA[82]
        private SerialCommunicationFrequency _serialCommunicationFrequency; //CA[84]
        private PWMSynchronization _pwmSynchronization; //XP[9]
        private SocketEnumEx _externalReference; // CA[70]
        private DrivePort _connectedPort; // CA[83]

        #endregion

        #region Properties

        public DriveDesignationType DriveDesignation
        {
            get { return _driveDesignation; }
            set
            {
                if (_driveDesignation == value) return;
                _driveDesignation = value;
                OnPropertyChanged("DriveDesignation", true);
            }
        }

        public SerialCommunicationFrequency SerialCommunicationFrequency
        {
            get { return _serialCommunicationFrequency; }
            set
            {
                if (_serialCommunicationFrequency == value) return;
                _serialCommunicationFrequency = value;
                OnPropertyChanged("SerialCommunicationFrequency", true);
            }
        }

        public PWMSynchronization PWMSynchronization
        {
            get { return _pwmSynchronization; }
            set
            {
                if (_pwmSynchronization == value) return;
                _pwmSynchronization = value;
                OnPropertyChanged("PWMSynchronization", true);
            }
        }

        public SocketEnumEx ExternalReference
        {
            get { return _externalReference; }
            set
            {
                if (_externalReference == value) return;
                _externalReference = value;
                OnPropertyChanged("ExternalReference", true);
            }
        }

        public DrivePort ConnectedPort
        {
            get { return _connectedPort; }
            set
            {
                if (_connectedPort == value) return;
                _connectedPort = value;
                OnPropertyChanged("ConnectedPort", true);
                // Skips notifying the generic model while OnInit is set. Outside init, a changed
                // port calls OnGantryConnectedPortChanged; an unchanged value has already returned
                // above without either step.
                if (OnInit) return; // Init flow is controlled from the generic module
                GenericModel.OnGantryConnectedPortChanged();
            }
        }

        #endregion

        /// <summary>
        /// Ctor.
        /// </summary>
        public SerialExclusiveSensorModel() : base(SensorID.SerialExclusive)
        {
        }

        #region Overrides of SensorModel

        protected override void SensorSpecificAfterInit(bool initDefaults)
        {
            // setDefaults selects the branch below that reads values from the tool model. It
            // starts true when not initializing defaults, and the switch turns it on for any axis
            // control configuration it does not handle.
            var setDefaults = !initDefaults;
            if (initDefaults)
            {
                // Only the defaults path sets the frequency. The read-back path loads CA[84] only
                // when initDefaults is false, so an unhandled configuration keeps F500.
                SerialCommunicationFrequency = SerialCommunicationFrequency.F500;
                switch (GenericModel.AxisControlConfig)
                {
                    case AxisControlEnum.Planar:
                        ConnectedPort = DrivePort.A;
                        // The designation is the planar identity's integer value plus one, so an
                        // identity whose value is 2 yields designation value 3.
                        DriveDesignation = (DriveDesignationType)((int)GenericModel.PlannarAxisIdentity + 1);
                        switch (GenericModel.PlannarAxisIdentity)
                        {
                            // X1 is the PWM master on Socket2; every other planar identity is a
                            // slave on Socket1.
                            case PlanarAxisIdentityEnum.X1:
                                ExternalReference = SocketEnumEx.Socket2;
                                PWMSynchronization = PWMSynchronization.Master;
                                break;
                            default:
                                ExternalReference = SocketEnumEx.Socket1;
                                PWMSynchronization = PWMSynchronization.Slave;
                                break;
                        }
                        break;
                    case AxisControlEnum.Gantry:
                        // Gantry and synchronized-current setups take the generic model's
                        // complementary port. The master/slave split sets designation, PWM role
                        // and external reference together.
                        ConnectedPort = GenericModel.ComplimentaryPort;
                        switch (GenericModel.AxisIdentity)
                        {
                            case AxisIdentityEnum.Master:
                                ExternalReference = SocketEnumEx.Socket2;
                                DriveDesignation = DriveDesignationType.XMaster;
                                PWMSynchronization = PWMSynchronization.Master;
                                break;
                            default:
                                ExternalReference = SocketEnumEx.Socket1;
                                DriveDesignation = DriveDesignationType.XSlave;
                                PWMSynchronization = PWMSynchronization.Slave;
                                break;
                        }
                        break;
                    case AxisControlEnum.SynchronizedCurrent:
                        ConnectedPort = GenericModel.ComplimentaryPort;
                        switch (GenericModel.AxisIdentity)
                        {
                            case AxisIdentityEnum.Master:
                                // Unlike the gantry master, the synchronized-current master takes
                                // Socket0 as its external reference.
                                ExternalReference = SocketEnumEx.Socket0;
                                DriveDesignation = DriveDesignationType.SynchronizedCurrentMaster;
                                PWMSynchronization = PWMSynchronization.Master;
                                break;
                            default:
                                ExternalReference = SocketEnumEx.Socket1;
                                DriveDesignation = DriveDesignationType.SynchronizedCurrentSlave;
                                PWMSynchronization = PWMSynchronization.Slave;
                                break;
                        }
                        break;
                    default:
                        setDefaults = true;
                        break;
                }
            }

            if (setDefaults)
            {
                // Values are read with GetBestParamValueAsInteger and cast directly to each enum,
                // so whatever integer is stored becomes the property value.
                ExternalReference = (SocketEnumEx)PageModel.ToolModel.GetBestParamValueAsInteger("CA[70]");
                DriveDesignation = (DriveDesignationType)PageModel.ToolModel.GetBestParamValueAsInteger("CA[82]");
                PWMSynchronization = (PWMSynchronization)PageModel.ToolModel.GetBestParamValueAsInteger("XP[9]");
                ConnectedPort = (DrivePort)PageModel.ToolModel.GetBestParamValueAsInteger("CA[83]");
                if (!initDefaults)
                    SerialCommunicationFrequency =
                        (SerialCommunicationFrequency)PageModel.ToolModel.GetBestParamValueAsInteger("CA[84]");
            }
        }

        public override void InitSensorFilter(bool initDefault)
        {
            // Only a default init on a gantry master with encoder commutation forces window F4;
            // every other case falls to the base filter setup. The commutation-change handler
            // below applies the same rule after init.
            if (initDefault && GenericModel.IsCommutationEncoder && GenericModel.AxisControlConfig == AxisControlEnum.Gantry &&
                GenericModel.AxisIdentity == AxisIdentityEnum.Master)
                FIRFilterWindowSize = SocketFilterWindowSize.F4;
            else
                base.InitSensorFilter(initDefault);
        }
        
        protected override void SensorSpecificAfterSave()
        {
            base.PageModel.SafelyUpdateParamByFullName("CA[82]", (int)DriveDesignation);
            _paramsNames.Add("CA[82]");
            base.PageModel.SafelyUpdateParamByFullName("CA[84]", (int)SerialCommunicationFrequency);
            _paramsNames.Add("CA[84]");
            base.PageModel.SafelyUpdateParamByFullName("XP[9]", (int)PWMSynchronization);
            _paramsNames.Add("XP[9]");
            base.PageModel.SafelyUpdateParamByFullName("CA[70]", (int)ExternalReference);
            _paramsNames.Add("CA[70]");
            base.PageModel.SafelyUpdateParamByFullName("CA[83]", (int)ConnectedPort);
            _paramsNames.Add("CA[83]");
            // GO[16] and OL[16] are written with the fixed values 6 and 1 rather than from a
            // property. They are recorded like the others, so they count among this sensor's
            // parameters.
            base.PageModel.SafelyUpdateParamByFullName("GO[16]", 6);
            _paramsNames.Add("GO[16]");
            
            base.PageModel.SafelyUpdateParamByFullName("OL[16]", 1);//Only Monitoring. Drive may also control.
            _paramsNames.Add("OL[16]");

        }

        public override void CleanParameters()
        {
            // After the base cleanup, zeroes CA[70], CA[82] and XP[9]; CA[83] and CA[84] are left
            // as they are.
            base.CleanParameters();

            base.PageModel.SafelyUpdateParamByFullName("CA[70]", 0);
            base.PageModel.SafelyUpdateParamByFullName("CA[82]", 0);
            base.PageModel.SafelyUpdateParamByFullName("XP[9]", 0);
        }

        protected override void RegisterGenericModelEvents()
        {
            base.RegisterGenericModelEvents();

            // These subscriptions must be matched one-for-one in UnregisterGenericModelEvents so
            // the generic model stops calling into a detached sensor.
            GenericModel.ComplimentaryPortChanged += GenericModel_ComplimentaryPortChanged;
            GenericModel.CommutationChangedToEncoder += GenericModel_CommutationChangedToEncoder;
        }

        protected override void UnregisterGenericModelEvents()
        {
            base.UnregisterGenericModelEvents();

            GenericModel.ComplimentaryPortChanged -= GenericModel_ComplimentaryPortChanged;
            GenericModel.CommutationChangedToEncoder -= GenericModel_CommutationChangedToEncoder;
        }

        private void GenericModel_ComplimentaryPortChanged(object sender, System.EventArgs e)
        {
            // Does nothing while no socket is assigned, and a planar setup keeps the port set at
            // init. In the other two configurations the port tracks the complementary port, and
            // through the ConnectedPort setter this may notify the generic model again.
            if (Socket == null) return;
            if (GenericModel.AxisControlConfig == AxisControlEnum.Gantry ||
                GenericModel.AxisControlConfig == AxisControlEnum.SynchronizedCurrent)
            {
                ConnectedPort = GenericModel.ComplimentaryPort;
            }
        }

        private void GenericModel_CommutationChangedToEncoder(object sender, System.EventArgs e)
        {
            // Ignored during init and without a socket, so the init-time choice is left to
            // InitSensorFilter. Afterwards only a gantry master gets window F4, and the window is
            // not changed for other axes.
            if (OnInit || Socket == null) return;
            if (GenericModel.AxisControlConfig == AxisControlEnum.Gantry &&
                GenericModel.AxisIdentity == AxisIdentityEnum.Master)
                FIRFilterWindowSize = SocketFilterWindowSize.F4;
        }
        #endregion
    }
}
