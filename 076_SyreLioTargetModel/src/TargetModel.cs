/*
 * Defines the abstract base model for a connectable target, which can be a drive, a gateway or a
 * group. Identity and classification data such as type, name, parent gateway name, serial number
 * and version are written to XML as attributes, while runtime state like the communication
 * channel, recording flags and fault flag is marked XmlIgnore. Subclasses supply Connect,
 * Disconnect, Connected and Communication, and the base routes SendCommand through them and raises
 * connect, disconnect, communication, failure and disposal events. Helpers build dictionary keys
 * from TargetType and ParentGMASName, and ask PersonalityUtils whether the device is Platinum to
 * pick command strings and an error processor.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using SyreLio.Communication.Base;
using SyreLio.Communication.Drive;
using SyreLio.Communication.GMAS;
using SyreLio.Controller.Command;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Base.Prism;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.UI.Selection;
using Microsoft.Practices.Prism;
using DraleLix.Common.EASComponents.Personality;
using SyreLio.Target.Model.ErrorHandling;
using SyreLio.Target.Model.TargetDevices;
using Common.Logging;

namespace SyreLio.Target.Model
{
    /// <summary>
    /// Base model of a target;
    /// this class represent a communication to a drive 
    /// </summary>

    [Serializable]
    public abstract class TargetModel :
        NamedElement, ITargetModel
    {
        /// <summary>
        /// One logger for the class, used by the two recording-flag setters and by the
        /// communication event dispatcher.
        /// </summary>
        private readonly ILog log = LogManager.GetLogger(typeof (TargetModel));

        #region Members

        protected int _id;
        /// <summary>
        /// DriveNG has an empty dictionary prefix, so a freshly built model's DictionaryName is
        /// just its Name.
        /// </summary>
        protected TargetType _targetType = TargetType.DriveNG;
        protected bool _selected = false;
        protected bool _active = false;
        /// <summary>
        /// Starts as the Unknown marker; the constructor also assigns it through the property,
        /// which then finds no change and raises nothing.
        /// </summary>
        protected string _version = NotationConventions.Unknown;
        protected string _serialNumber = NotationConventions.Unknown;
        protected DeviceTypeEnum _deviceType = DeviceTypeEnum.Unknown;
        protected bool _connectWithGateway = false;
        protected bool _disconnectWithGateway = false;
        protected bool _disposed = false;
        /// <summary>
        /// Starts as a concrete CommunicationInfo so the CommunicationInfoString getter always has
        /// an object to wrap unless a caller assigns null.
        /// </summary>
        protected ICommunicationInfo _communicationInfo = new CommunicationInfo();
        private bool _stopRecordingFlag = false;
        protected TargetParameters _parameters = new TargetParameters();
        private bool _isInRecordingMode = false;
        /// <summary>
        /// Keeps the last raw string handed to the CommunicationInfoString setter; that property's
        /// getter does not read it and rebuilds the text from _communicationInfo instead.
        /// </summary>
        protected string _communicationInfoString = string.Empty;
        /// <summary>
        /// Backing field for the stored PersonalityDeviceType; GetTargetDeviceType and the Is*Drive
        /// helpers ask PersonalityUtils rather than reading this field.
        /// </summary>
        DraleLix.Common.EASComponents.Personality.DeviceType _personalityDeviceType;

            /// <summary>
            /// ExpandableObjectConverter lets a property grid open the parameters object and show
            /// its own members.
            /// </summary>
            [TypeConverter(typeof(ExpandableObjectConverter))]
            public TargetParameters Parameters
            {
                get { return _parameters; }
                set
                {
                    // Unhooks the old parameters object first, so changes made to it after
                    // replacement no longer raise Parameters on this target.
                    if (_parameters != null)
                    {
                        _parameters.PropertyChanged -= TargetParametersChanged;
                    }

                    // Null is accepted; the checks on either side then skip both unhooking and
                    // hooking.
                    _parameters = value;
                    OnPropertyChanged("Parameters");

                    if (_parameters != null)
                    {
                        // Hooks after the Parameters notification, so only later edits inside the
                        // new object are relayed.
                        _parameters.PropertyChanged += TargetParametersChanged;
                    }
                }
            }

            /// <summary>
            /// Any change inside the parameters object is reported as a change of the whole
            /// Parameters property, so bindings re-read it; the inner property name is dropped.
            /// </summary>
            private void TargetParametersChanged(object sender, PropertyChangedEventArgs e)
            {
                OnPropertyChanged("Parameters");
            } 

        #endregion

        /// <summary>
        /// Starts ParentGMASName as empty rather than null, so dictionary prefixes built from it
        /// begin with the separator only, e.g. ".Network.".
        /// </summary>
        public TargetModel()
        {
            ParentGMASName = string.Empty;

            Version = NotationConventions.Unknown;
            SerialNumber = NotationConventions.Unknown;
        }

        /// <summary>
        /// Chains to the parameterless constructor first so defaults are in place before Name is
        /// assigned and its change handler runs.
        /// </summary>
        public TargetModel(string name)
            : this()
        {
            Name = name;
        }


        public override bool Equals(object obj)
        {
            // Null and any object that is not a TargetModel compare unequal.
            if (obj == null || !(obj is TargetModel)) return false;
            TargetModel model = (TargetModel)obj;
            // Identity is DictionaryName, TargetType and ParentGMASName; ID, serial number and
            // communication settings are ignored. TargetType is compared separately because
            // DriveNGGMASNetwork and DriveSimpleIQGMASNetwork share the ".Network." prefix, so
            // "G1.Network.Axis1" alone would not tell them apart.
            return string.Equals(this.DictionaryName, model.DictionaryName) &&
                   this.TargetType == model.TargetType &&
                   string.Equals(this.ParentGMASName, model.ParentGMASName);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Runs the base handling, then raises "Name" through this class's own PropertyChanged so
        /// bound views update.
        /// </summary>
        protected override void OnNameChanged(SyreLio.Core.Base.Elements.NamedElementEventArgs e)
        {
            base.OnNameChanged(e);
            OnPropertyChanged("Name");
        }

        #region Properties

        /// <summary>
        /// Raises only on a real change; changing the type also changes DictionaryPrefix,
        /// DictionaryName and every Is* helper, which have no notifications of their own.
        /// </summary>
        [XmlAttribute]
        public virtual TargetType TargetType
        {
            get { return _targetType; }
            set
            {
                if (_targetType != value)
                {
                    _targetType = value;
                    OnPropertyChanged("TargetType");
                }
            }
        }


        [XmlAttribute]
        public virtual string Version
        {
            get { return _version; }
            set
            {
                // On a real change, raises PropertyChanged first and then VersionChanged; setting
                // the same value does neither.
                if (_version != value)
                {
                    _version = value;
                    OnPropertyChanged("Version");
                    OnVersionChanged();
                }
            }

        }

        /// <summary>
        /// Runtime-only flag kept out of XML; every real change is logged with the target name and
        /// then announced.
        /// </summary>
        [XmlIgnore]
        public bool StopRecordingFlag
        {
            get { return _stopRecordingFlag; }
            set
            {
                if (_stopRecordingFlag != value)
                {
                    log.Debug(string.Format("Target {0} StopRecordingFlag set to {1}", Name, (value ? "True" : "False")));
                    _stopRecordingFlag = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("StopRecordingFlag"));
                }
            }
        }

        /// <summary>
        /// Runtime-only flag kept out of XML; logs and notifies only when the value actually
        /// changes.
        /// </summary>
        [XmlIgnore]
        public bool IsInRecordingMode
        {
            get { return _isInRecordingMode; }
            set
            {
                if (_isInRecordingMode != value)
                {
                    log.Debug(string.Format("Target {0} IsInRecordingMode set to {1}", Name, (value ? "True" : "False")));
                    _isInRecordingMode = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("IsInRecordingMode"));
                }
            }
        }

        /// <summary>
        /// Plain stored value with no change notification.
        /// </summary>
        [XmlAttribute]
        public int ID
        {
            get { return _id; }
            set { _id = value; }
        }


        /// <summary>
        /// Plain stored value with no change notification; the constructor starts it as the Unknown
        /// marker.
        /// </summary>
        [XmlAttribute]
        public string SerialNumber
        {
            get { return _serialNumber; }
            set
            {
                _serialNumber = value;
            }
        }

        [XmlAttribute]
        public DeviceTypeEnum DeviceType
        {
            get { return _deviceType; }
            set
            {
                _deviceType = value;
            }
        }

        [XmlAttribute]
        public DraleLix.Common.EASComponents.Personality.DeviceType PersonalityDeviceType
        {
            get { return _personalityDeviceType; }
            set
            {
                _personalityDeviceType = value;
            }
        }

        /// <summary>
        /// The personality device type of this target, as PersonalityUtils works it out.
        /// </summary>
        public DraleLix.Common.EASComponents.Personality.DeviceType GetTargetDeviceType()
        {
            // Worked out on each call from the target itself, not read from PersonalityDeviceType.
            return PersonalityUtils.GetTargetDeviceType(this);
        }

        /// <summary>
        /// The folder of the drive program compiler for this target, as PersonalityUtils works it
        /// out.
        /// </summary>
        public string GetCompilerPath()
        {
            return PersonalityUtils.GetCompilerPath(this);
        }

        /// <summary>
        /// Is selected
        /// </summary>
        [XmlAttribute]
        public bool Selected
        {
            get { return _selected; }
            set { _selected = value; }
        }

        /// <summary>
        /// Is active
        /// </summary>
        [XmlAttribute]
        public bool Active
        {
            get { return _active; }
            set { _active = value; }
        }


       
        /// <summary>
        /// Builds the prefix from TargetType: both network drive types and DriveIOGMASNetwork give
        /// "&lt;parent&gt;.Network.", both host types give "&lt;parent&gt;.Gateway.", Group gives
        /// "&lt;parent&gt;.Group.", and every other type, listed or not, gives an empty string. For
        /// example, ParentGMASName "G1" with DriveNGGMASHost gives "G1.Gateway.".
        /// </summary>
        [XmlIgnore]
        public virtual string DictionaryPrefix
        {
            get 
            {
                string dictionaryPrefix = string.Empty;
                switch (TargetType)
                {
                    case SyreLio.Target.Model.TargetType.DriveSimpleIQGMASNetwork:
                    case SyreLio.Target.Model.TargetType.DriveNGGMASNetwork:
                    {
                        // A null ParentGMASName concatenates as empty in C#, giving ".Network.".
                        dictionaryPrefix = this.ParentGMASName + ".Network.";
                        break;
                    }
                    case SyreLio.Target.Model.TargetType.DriveNGGMASHost:
                    case SyreLio.Target.Model.TargetType.DriveSimpleIQGMASHost:
                    {
                        dictionaryPrefix = this.ParentGMASName + ".Gateway.";
                        break;
                    }
                    case SyreLio.Target.Model.TargetType.Group:
                    {
                        dictionaryPrefix = ParentGMASName + ".Group.";
                        break;
                    }
                    case SyreLio.Target.Model.TargetType.DriveIOGMASNetwork:
                    {
                        dictionaryPrefix = ParentGMASName + ".Network.";
                        break;
                    }
                    // These standalone and gateway types keep the empty prefix, so their
                    // dictionary name is the bare Name.
                    case SyreLio.Target.Model.TargetType.DriveSimpleIQ:
                    {
                        break;
                    }
                    case SyreLio.Target.Model.TargetType.DriveNG:
                    {
                        break;
                    }
                    case SyreLio.Target.Model.TargetType.DrivePlatinum:
                    {
                        break;
                    }
                    case SyreLio.Target.Model.TargetType.GMAS:
                    {
                        break;
                    }
                    case SyreLio.Target.Model.TargetType.GMASCAN:
                    {
                        break;
                    }
                    case SyreLio.Target.Model.TargetType.PMAS:
                    {
                        break;
                    }
                    case SyreLio.Target.Model.TargetType.PMASCAN:
                    {
                        break;
                    }
                }
                return dictionaryPrefix;
            }
        }

        [XmlIgnore]
        public virtual string DictionaryName
        {
            // For example, Name "Axis1" as a network drive under "G1" gives "G1.Network.Axis1",
            // and this key is what Equals compares.
            get { return DictionaryPrefix + Name; }
        }

        /// <summary>
        /// Name of the owning gateway, used as the first part of every non-empty dictionary prefix.
        /// </summary>
        [XmlAttribute]
        public string ParentGMASName { get; set; }

        /// <summary>
        /// Does nothing in the base; targets that can stop motion override it.
        /// </summary>
        virtual public void EmergencyStop()
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Subclasses implement connecting; the bool reports the outcome.
        /// </summary>
        public abstract bool Connect();

        public abstract void Disconnect();

        /// <summary>
        /// Checked by SendCommand before it uses Communication.
        /// </summary>
        [XmlIgnore]
        public abstract bool Connected { get; }

        #endregion

        #region Target Connection Events

        public event EventHandler TargetConnect;

        /// <summary>
        /// Handler exceptions are swallowed so a failing subscriber cannot break the connect path;
        /// a throw still stops later subscribers in the same multicast list from running.
        /// </summary>
        protected virtual void OnTargetConnect(EventArgs e)
        {
            try
            {
                if (TargetConnect != null)
                {
                    TargetConnect(this, e);
                }
            }
            catch
            {
            }
        }

        public event EventHandler TargetDisconnect;

        /// <summary>
        /// Public, unlike OnTargetConnect, so code outside the class hierarchy can raise the
        /// disconnect; handler exceptions are swallowed in the same way.
        /// </summary>
        public virtual void InvokeTargetDisconnect(EventArgs e)
        {
            try
            {
                if (TargetDisconnect != null)
                {
                    TargetDisconnect(this, e);
                }
            }
            catch
            {
            }
        }

        #endregion

        #region Error processing

        public event EventHandler VersionChanged;

        /// <summary>
        /// Passes null as EventArgs, so handlers must not dereference it; handler exceptions are
        /// not caught and reach the Version setter's caller.
        /// </summary>
        protected virtual void OnVersionChanged()
        {
            if (VersionChanged != null)
            {
                VersionChanged(this, null);
            }
        }

        /// <summary>
        /// The base maps every error text to 0; subclasses override to return real codes.
        /// </summary>
        public virtual int GetErrorID(string error)
        {
            return 0;
        }

        /// <summary>
        /// The base echoes the id, so offline SendCommand on a target that does not override this
        /// returns NotationConventions.Offline itself.
        /// </summary>
        public virtual string GetErrorText(string id)
        {
            return id;
        }

        #endregion

        #region Communication Events

        public event CommunicationEventHandler<CommunicationEventArgs> CommunicationEvent;
        /// <summary>
        /// Function dispatches a communication event. The event will be
        /// send to all Listners.
        /// </summary>
        /// <param name="args">The communication event arguments.</param>
        public void InvokeCommunicationEvent( CommunicationEventArgs args )
        {
            // A handler exception is logged together with the event type, and dispatch carries on.
            try
            {
                if ( CommunicationEvent != null )
                {
                    CommunicationEvent( this, args );
                }
            }
            catch ( Exception ex )
            {
                log.Error( string.Format( "Exception when dispatching CommunicationEvent({0})", args.CommunicationEventType ), ex );
            }


            // Runs after the local handlers, even if one threw, so subscribers on the shared
            // Messenger receive every communication event along with the sending target.
            var communicationEventData = new CommunicationEventData( this, args.CommunicationEventType );
            Messenger.Instance.GetEvent<CommunicationEvent>().Publish( communicationEventData );

        }

        public event CommunicationFailEventHandler<CommunicationFailEventArgs> CommunicationFailEvent;
        /// <summary>
        /// Function dispatches a communication failed event. The event will be
        /// send to all Listners.
        /// </summary>
        /// <param name="args">The communication failure event arguments.</param>
        public void InvokeCommunicationFailedEvent(CommunicationFailEventArgs args)
        {
            // Failure events reach only local subscribers; unlike InvokeCommunicationEvent,
            // nothing is published to the Messenger and exceptions are dropped without logging.
            try
            {
                if (CommunicationFailEvent != null)
                {
                    CommunicationFailEvent(this, args);
                }
            }
            catch
            {
            }
        }
        #endregion

        #region Communication

        /// <summary>
        /// Subclasses own the channel; SendCommand uses it only while Connected is true.
        /// </summary>
        [XmlIgnore]
        public abstract ICommunication Communication { get; set; }

        /// <summary>
        /// Sends a text command over the target's communication. Offline, the response holds the
        /// offline error text; drive and network targets override this.
        /// </summary>
        public virtual void SendCommand(string cmd, out string response, int timeout)
        {
            // Both checks must pass; a target reporting Connected with a null Communication still
            // takes the offline branch.
            if (Connected && Communication != null)
            {
                Communication.SendCommand(cmd, out response, timeout);
            }
            else
            {
                // The out parameter is assigned on both branches, so callers always get a response
                // string and never an exception from this method itself.
                response = GetErrorText(NotationConventions.Offline);
            }
        }

        [XmlIgnore]
        public virtual ICommunicationInfo CommunicationInfo
        {
            get
            {
                return _communicationInfo;
            }
            set
            {
                // After storing the value, recomputes IsOverEOE from the current TargetType;
                // DriveNGGMASHost sets it true and DriveNG sets it false.
                _communicationInfo = value;
                

                // update IsOverEoe to be used
                CommunicationInfo communicationInfo = _communicationInfo as CommunicationInfo;
                // Only a concrete CommunicationInfo with drive details is patched; other
                // ICommunicationInfo implementations are stored unchanged.
                if (communicationInfo != null &&
                    communicationInfo.DriveCommunicationInfo != null)
                {
                    communicationInfo.DriveCommunicationInfo.IsOverEOE = IsOverEoe();
                }
                // The notification comes after the patch, so listeners see the updated IsOverEOE
                // flag.
                OnPropertyChanged("CommunicationInfo");
            }
        }

        [XmlAttribute]
        public string CommunicationInfoString
        {
            // Serializes the current communication object through the wrapper, so the XML text
            // always matches what is in use.
            get
            {
                var commInfoWrapper = new CommunicationInfoWrapper(_communicationInfo);
                return commInfoWrapper.ToString();
            }
            // Parses the string into a new communication object and replaces the current one
            // without raising PropertyChanged, unlike the CommunicationInfo setter.
            set
            {
                _communicationInfoString = value;
                var commInfoWrapper = new CommunicationInfoWrapper(value);
                _communicationInfo = commInfoWrapper.CreateCommunicationInfo();
                
                // update IsOverEoe to be used
                CommunicationInfo communicationInfo = _communicationInfo as CommunicationInfo;
                if (communicationInfo != null &&
                    communicationInfo.DriveCommunicationInfo != null)
                {
                    // IsOverEoe reads TargetType as it stands when this setter runs.
                    communicationInfo.DriveCommunicationInfo.IsOverEOE = IsOverEoe();
                }
            }
        }

        /// <summary>
        /// Set when a connection dropped because of a communication fault; kept out of XML and
        /// notified only on a real change.
        /// </summary>
        private bool isDisconnectedDueToCommunicationFault = false;
        [XmlIgnore]
        public bool IsDisconnectedDueToCommunicationFault
        {
            get
            {
                return isDisconnectedDueToCommunicationFault;
            }
            set
            {
                if (isDisconnectedDueToCommunicationFault != value)
                {
                    isDisconnectedDueToCommunicationFault = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("IsDisconnectedDueToCommunicationFault"));
                }
            }
        }

        /// <summary>
        /// Plain stored flags with no change notification; subclasses may override them.
        /// </summary>
        [XmlAttribute]
        public virtual bool ConnectWithGateway
        {
            get { return _connectWithGateway; }
            set { _connectWithGateway = value; }
        }

        [XmlAttribute]
        public virtual bool DisconnectWithGateway
        {
            get { return _disconnectWithGateway; }
            set { _disconnectWithGateway = value; }
        }
        #endregion

        #region Display Mode Control
        /// <summary>
        /// UI edit-state flag, kept out of XML and raising no notification.
        /// </summary>
        [XmlIgnore]
        public bool IsOnEdit { get; set; }
        #endregion

        #region IDisposable

        public virtual void Dispose()
        {
        }

        /// <summary>
        /// The _disposed guard makes repeat calls do nothing; OnDispose runs only when disposing is
        /// true, but _disposed is set either way.
        /// </summary>
        void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    OnDispose();
                }

                _disposed = true;
            }
        }

        /// <summary>
        /// Raises TargetDisposed with empty args and swallows any handler exception.
        /// </summary>
        protected virtual void OnDispose()
        {
            try
            {
                if (TargetDisposed != null)
                {
                    TargetDisposed(this, EventArgs.Empty);
                }
            }
            catch
            {
            }
        }

        public event EventHandler TargetDisposed;

        #endregion

        /// <summary>
        /// Static counterpart of DictionaryPrefix for when only a type and parent name are at hand,
        /// using the same mapping; for example, Group with "G1" gives "G1.Group.", and an unlisted
        /// type gives an empty string.
        /// </summary>
        public static string GetDictinaryPrefix(TargetType targetType, string parentGMASName)
        {
            string dictionaryPrefix = string.Empty;
            switch (targetType)
            {
                case SyreLio.Target.Model.TargetType.DriveSimpleIQGMASNetwork:
                case SyreLio.Target.Model.TargetType.DriveNGGMASNetwork:
                    {
                        dictionaryPrefix = parentGMASName + ".Network.";
                        break;
                    }
                case SyreLio.Target.Model.TargetType.DriveNGGMASHost:
                case SyreLio.Target.Model.TargetType.DriveSimpleIQGMASHost:
                    {
                        dictionaryPrefix = parentGMASName + ".Gateway.";
                        break;
                    }
                case SyreLio.Target.Model.TargetType.Group:
                    {
                        dictionaryPrefix = parentGMASName + ".Group.";
                        break;
                    }
                case SyreLio.Target.Model.TargetType.DriveIOGMASNetwork:
                    {
                        dictionaryPrefix = parentGMASName + ".Network.";
                        break;
                    }
                case SyreLio.Target.Model.TargetType.DriveSimpleIQ:
                    {
                        break;
                    }
                case SyreLio.Target.Model.TargetType.DriveNG:
                    {
                        break;
                    }
                case SyreLio.Target.Model.TargetType.DrivePlatinum:
                    {
                        break;
                    }
                case SyreLio.Target.Model.TargetType.GMAS:
                    {
                        break;
                    }
                case SyreLio.Target.Model.TargetType.GMASCAN:
                    {
                        break;
                    }
                case SyreLio.Target.Model.TargetType.PMAS:
                    {
                        break;
                    }
                case SyreLio.Target.Model.TargetType.PMASCAN:
                    {
                        break;
                    }
            }
            return dictionaryPrefix;
        }

        /// <summary>
        /// Treats the four gateway types (GMAS, GMASCAN, PMAS, PMASCAN) as maestros; the instance
        /// IsMaestro delegates here.
        /// </summary>
        public static bool IsMaestro(TargetType targetType)
        {
            return (targetType == SyreLio.Target.Model.TargetType.GMAS ||
                targetType == SyreLio.Target.Model.TargetType.GMASCAN ||
                targetType == SyreLio.Target.Model.TargetType.PMAS ||
                targetType == SyreLio.Target.Model.TargetType.PMASCAN);

        }

        /// <summary>
        /// Lists and combo boxes show the target by its Name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// This overload swallows handler exceptions; the string overload below does not.
        /// </summary>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            try
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, e);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Copies the delegate to a local before testing it, so an unsubscribe between the check
        /// and the call cannot leave a null to invoke. Most property setters in this class use this
        /// overload.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion


        /// <summary>
        /// Retrieve if target is based on gold or platinum drive since the hw is the same
        /// </summary>
        /// <returns></returns>
        public bool IsGoldOrPlatDrive()
        {
            // Asks PersonalityUtils once and accepts either Gold or Platinum.
            var deviceType = PersonalityUtils.GetTargetDeviceType(this);
            return (deviceType == DraleLix.Common.EASComponents.Personality.DeviceType.Gold || deviceType == DraleLix.Common.EASComponents.Personality.DeviceType.Platinum);
        }

        /// <summary>
        /// Retrieve if target is based on gold drive  
        /// </summary>
        /// <returns>true if target is gold drive</returns>
        public bool IsGoldDrive()
        {
            return PersonalityUtils.GetTargetDeviceType(this) == DraleLix.Common.EASComponents.Personality.DeviceType.Gold;
        }

        /// <summary>
        ///  Retrieve if target is based on platinum drive  
        /// </summary>
        /// <returns>true if target is platinum drive</returns>
        public bool IsPlatinumDrive()
        {
            return PersonalityUtils.GetTargetDeviceType(this) == DraleLix.Common.EASComponents.Personality.DeviceType.Platinum;
        }

        /// <summary>
        ///  Retrieve if target is simplIq drive  
        /// </summary>
        /// <returns>true if target is simplIq drive</returns>
        public bool IsSimplIQDrive()
        {
            // Decided from TargetType alone, without asking PersonalityUtils.
            return TargetType == TargetType.DriveSimpleIQ ||
                   TargetType == TargetType.DriveSimpleIQGMASHost ||
                   TargetType == TargetType.DriveSimpleIQGMASNetwork;
        }

        /// <summary>
        /// Retrieve if target is over eoe:
        /// Direct over ecat \ EOE or part of maestro over eoe
        /// </summary>
        /// <returns></returns>
        public bool IsOverEoe()
        {
            // True only for the two gateway host types; plain DriveNG and DriveSimpleIQ return
            // false.
            return (TargetType == TargetType.DriveNGGMASHost || TargetType == TargetType.DriveSimpleIQGMASHost);
        }

        /// <summary>
        /// Retrieve if target is a direct access drive
        /// meaning we connect to it via ecat or eoe and not via maestro
        /// </summary>
        /// <returns></returns>
        public bool IsDirectAccessDrive()
        {
            // Covers the two standalone drive types and the two gateway host types.
            return (TargetType == TargetType.DriveNG ||
                    TargetType == TargetType.DriveSimpleIQ ||
                    TargetType == TargetType.DriveNGGMASHost ||
                    TargetType == TargetType.DriveSimpleIQGMASHost);
        }

        /// <summary>
        /// Retrieve if target is a drive over maestro
        /// </summary>
        /// <returns></returns>
        public bool IsNetworkDrive()
        {
            // Covers only the NG and SimpleIQ network types; DriveIOGMASNetwork is not included.
            return (TargetType == TargetType.DriveNGGMASNetwork ||
                    TargetType == TargetType.DriveSimpleIQGMASNetwork);
        }

        /// <summary>
        /// Retrieve if target is a maestro object\wrapper
        /// </summary>
        public bool IsGMAS()
        {
            return (TargetType == TargetType.GMAS || TargetType == TargetType.GMASCAN);
        }

        /// <summary>
        /// Retrieve if target is a PMAS object\wrapper
        /// </summary>
        public bool IsPMAS()
        {
            return (TargetType == TargetType.PMAS || TargetType == TargetType.PMASCAN);
        }

        /// <summary>
        /// Retrieve if target is a maestro object\wrapper
        /// </summary>
        public bool IsMaestro()
        {
            return IsMaestro(TargetType);
        }

        /// <summary>
        /// Retrieve if target is a CAN maestro object\wrapper
        /// </summary>
        public bool IsCanMaestro()
        {
            // The CAN variants of both gateway families.
            return (TargetType == TargetType.GMASCAN || TargetType == TargetType.PMASCAN);
        }

        /// <summary>
        /// Retrieve if target is an Ethercat maestro object\wrapper
        /// </summary>
        public bool IsEthercatMaestro()
        {
            // The non-CAN variants of both gateway families.
            return (TargetType == TargetType.GMAS || TargetType == TargetType.PMAS);
        }

        /// <summary>
        /// This and the getters below it each return one of two fixed command strings: Platinum
        /// targets get the second one, and every other device type, Gold included, gets the first.
        /// Each call asks PersonalityUtils again.
        /// </summary>
        public string GetDrivePlcStateCommand()
        {
            if (!IsPlatinumDrive())
                return "OF[7]";

            return "OJ.6060[0]";
        }

        public string GetHomingMethodCommand()
        {
            if (!IsPlatinumDrive())
                return "OV[35]";

            return "OJ.6098[0]";
        }

        public string GetHomingSpeedDuringSearchForSwitchCommand()
        {
            if (!IsPlatinumDrive())
                return "OV[36]";

            return "OJ.6099[1]";
        }

        public string GetHomingSpeedDuringSearchForZeroCommand()
        {
            if (!IsPlatinumDrive())
                return "OV[37]";

            return "OJ.6099[2]";
        }

        public string GetHomingAccelerationCommand()
        {
            if (!IsPlatinumDrive())
                return "OV[38]";

            return "OJ.609A[0]";
        }

        /// <summary>
        /// Same pattern as the other homing getters: the first string for non-Platinum targets, the
        /// second for Platinum.
        /// </summary>
        public string GetHomingOffsetCommand()
        {
            if (!IsPlatinumDrive())
                return "OV[39]";

            return "OJ.607C[0]";
        }

        public string GetHomingParametersChecksumCommand()
        {
            if (!IsPlatinumDrive())
                return "OV[52]";

            return "OJ.2060[0]";
        }

        public string GetHomingTorqueLimitCommand()
        {
            if (!IsPlatinumDrive())
                return "OV[55]";

            return "OJ.2020[1]";
        }

        public string GetHomingTimeLimitCommand()
        {
            if (!IsPlatinumDrive())
                return "OV[56]";

            return "OJ.2020[2]";
        }

        /// <summary>
        /// Follows the same two-way choice as the homing getters above.
        /// </summary>
        public string GetStoMonitoringRegisterCommand()
        {
            if (!IsPlatinumDrive())
                return "OV[62]";

            return "OJ.2086[0]";
        }

        public string GetHomingDetectionTimeLimitCommand()
        {
            if (!IsPlatinumDrive())
                return "OV[65]";

            return "OJ.2020[5]";
        }

        public string GetHomingDetectionVelocityLimitCommand()
        {
            if (!IsPlatinumDrive())
                return "OV[64]";

            return "OJ.2020[4]";
        }

        public string GetHomingPositionLimitCommand()
        {
            if (!IsPlatinumDrive())
                return "OV[57]";

            return "OJ.2020[3]";
        }

        public string GetHomingModeOperationDisplayCommand()
        {
            if (!IsPlatinumDrive())
                return "OV[2]";

            return "OJ.6061[0]";
        }

        /// <summary>
        /// Virtual so subclasses can return their own version query string; the base uses the same
        /// Platinum test.
        /// </summary>
        public virtual string GetDrivePalVersionCommand()
        {
            if (!IsPlatinumDrive())
                return "VP";

            return "VR[3]";
        }

        /// <summary>
        /// Virtual like the PAL version getter and follows the same two-way choice.
        /// </summary>
        public virtual string GetDriveBootVersionCommand()
        {
            if (!IsPlatinumDrive())
                return "VB";

            return "VR[5]";
        }


        #region Command

        /// <summary>
        /// Created lazily on first access, and the device type is checked only then. Platinum gets
        /// PlatDriveErrorProcessor and any other type, Gold included, gets
        /// GoldSimpliqErrorProcessor; later type changes do not replace the cached instance.
        /// </summary>
        DriveErrorProcessorBase _errorProcessor;
        public DriveErrorProcessorBase ErrorProcessor
        {
            get
            {
                if (_errorProcessor == null)
                {
                    var targetType = PersonalityUtils.GetTargetDeviceType(this);
                    if (targetType == DraleLix.Common.EASComponents.Personality.DeviceType.Platinum)
                    {
                        _errorProcessor = new PlatDriveErrorProcessor();
                    }
                    else
                    {
                        _errorProcessor = new GoldSimpliqErrorProcessor();
                    }
                }
                return _errorProcessor;
            }
        }

        #endregion
    }
}
