/*
 * Models one Maestro motion controller: it holds the controller's communication object, the
 * attached axes and groups, a cache of uploaded parameters, bulk-read and process-image settings,
 * and the mapping of controller event data to error messages. Connect and Disconnect work mostly
 * through the Communication setter. Assigning it parses the firmware version, wires the
 * communication, parameter-change and failure handlers, and raises Connect. Assigning null unwires
 * them. The Axes and Groups setters rebuild the reference arrays and user-unit display settings,
 * and SetEventMask pushes the event filter to the controller after connection, resets and
 * motion-mode changes. Feature and mode choices such as user units, dynamic bulk read and the PI
 * manager level come from the personality that matches Version, so ParseVersion must run before
 * them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Common.Logging;
using SyreLio.Communication.Base;
using SyreLio.Communication.GMAS;
using SyreLio.Communication.GMAS.GMASEvents;
using SyreLio.Controller.Command;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.Base.Utils;
using SyreLio.ErrorProcessing;
using DraleLix.GMAS.MMCLibDotNET;
using static SyreLio.Settings.Model.LoggerSettings;
using SyreLio.Settings.Model.ToolSettings;
using SyreLio.Target.Model.ErrorHandling;
using DraleLix.Common.EASComponents.Personality;
using DraleLix.Drive.EASComponents.DriveCAN;
using Personality = DraleLix.GMAS.MMCLibDotNET.Personality;
using System.Collections.ObjectModel;
using SyreLio.Core.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.Properties;
using SyreLio.Target.Model.UserUnits;
using DraleLix.GMAS.MMCLibDotNET.Personality;
using System.Xml.Serialization;

namespace SyreLio.Target.Model.TargetDevices
{
    /// <summary>
    /// this object represents a Maestro Target
    /// </summary>
    [Serializable]
    public class MaestroTargetModel : TargetModel, IBulkReadClient, IBulkReadDesigner
    {
        private readonly ILog log = LogManager.GetLogger(typeof(MaestroTargetModel));
        private readonly string PersonalityFileName = "Personality";
        private readonly string EthercatConfigFilename = "cfg";
        private readonly string ParametersFileName = "MMCParameters";
        private readonly string ResourcesFileName = "MMCResources";
        private readonly string MaestroTargetMessageHeader = SyreLio.Target.Model.Properties.Resources.MaestroTargetMessageHeader;
        
        //Communication error code for Maestro
        protected Dictionary<int, string> _communicationErrors = new Dictionary<int, string>() { { 0, Resources.UnknownError } };
        /// <summary>
        /// When false, the Axes setter still rebuilds references and user units but skips
        /// AxesChanged. SetAxesAndGroups clears it for one combined update and restores it in a
        /// finally block.
        /// </summary>
        private bool _dispatchEventOnSetAxes = true;
        /// <summary>
        /// Starts true, so a new target reports that bulk read still needs configuring. The setter
        /// logs and raises PropertyChanged only on a real change.
        /// </summary>
        private bool _isBulkReadNeedBeConfigured = true;

        private bool _isFatalError;
        private GMAS_ERROR _maestroError;
        private bool _disablePollingThreads;
        private IGMASCommunication _communication;
        /// <summary>
        /// Lock object for OnCommunicationEvent, so communication events raised concurrently are
        /// forwarded to listeners one at a time.
        /// </summary>
        private object _communicationFailSync = new object();
        protected bool _isOperationalMode;
        private bool _movingToOperationalMode;
        private DeviceErrorMessage _lastErrorMessage;
        private GmasStatus _currentStatus;
        private List<NC_BULKREAD_CUSTOM_MOTION_PRESET> _bulkReadResults;
        private ushort[] _axisRefs;
        private ushort[] _generalDeviceRefs;
        private List<TargetModel> _axes;
        private ushort[] _groupsRefs;
        private List<GMASGroupTargetModel> _groups;
        private GMASParametersContainer parameterContainer;
        private bool isEstablishingConnection;
        private bool _maestroEtherCATConfigMode;
        private GmasBulkReadModes _maestroBulkReadWorkingMode;
        private List<BulkReadParam> _bulkReadParams;
        private List<TargetModel> _bulkReadConfig;
        private bool _isBulkReadConfigured;
        private int _freeAxesNumForBulkRead;
        /// <summary>
        /// Cached PI manager level. NotSet makes the GmasPIMode getter recompute it from the
        /// personality on the next read, and Disconnect resets it to NotSet.
        /// </summary>
        private MaestroPIModes _maestroPIMode;
        private bool isPIReadingBufferConfiged;
        /// <summary>
        /// Guards Disconnect against re-entry. It is set under lock(this) when a disconnect starts,
        /// and cleared when it ends or when a TargetDisconnecting handler cancels it.
        /// </summary>
        private bool _disconnecting;

        /// <summary>
        /// Event representing changes on list of attached drives
        /// </summary>
        public event EventHandler AxesChangedEvent;

        /// <summary>
        /// Event representing that config file was updated by the system and the latest version should be stored in the Workspace.
        /// </summary>
        public event EventHandler ConfigXmlFileChangedEvent;

        /// <summary>
        /// Raised by Disconnect before anything is torn down. Handlers are called one by one, and
        /// the first one that sets Cancel stops both the remaining handlers and the disconnect.
        /// </summary>
        public event EventHandler<CancelEventArgs> TargetDisconnecting;
        /// <summary>
        /// Gets or sets start IP Address.
        /// </summary>
        /// <value>The start IP Address.</value>
        [XmlAttribute]
        public string StartIPAddress { get; set; }

        /// <summary>
        /// Gets or sets subnet mask.
        /// </summary>
        /// <value>The subnet mask.</value>
        [XmlAttribute]
        public string SubnetMask { get; set; }

        /// <summary>
        /// Gets or sets default gateway.
        /// </summary>
        /// <value>The default gateway.</value>
        [XmlAttribute]
        public string DefaultGateway { get; set; }

        /// <summary>
        /// Gets or sets Maestro target error code
        /// </summary>
        [XmlIgnore]
        public GMAS_ERROR GmasError
        {
            get { return _maestroError; }
            set { _maestroError = value; }
        }

        [XmlAttribute]
        public bool OldGMASVer { get; set; }

        [XmlIgnore]
        public GmasState State { get; set; }

        [XmlIgnore]
        public bool DisablePollingThreads
        {
            get { return _disablePollingThreads; }
            set
            {
                // While true, OnCommunicationFailEvent does not mark a lost connection as a
                // communication fault.
                _disablePollingThreads = value;
                OnPropertyChanged(new PropertyChangedEventArgs("DisablePollingThreads"));
            }
        }

        /// <summary>
        /// Gets or sets MovingToOperationalMode 
        /// </summary>
        [XmlIgnore]
        public bool MovingToOperationalMode
        {
            get { return _movingToOperationalMode; }
            set { _movingToOperationalMode = value; }
        }

        /// <summary>
        /// Gets or sets Maestrte OperationalMode 
        /// </summary>
        [XmlIgnore]
        public bool IsOperationalMode
        {
            get { return _isOperationalMode; }
            set
            {
                // Assigned by OnGlobalAsyncReplayEvent from the controller's reply to the
                // switch-to-operational request. PropertyChanged is raised on every assignment,
                // even when the value is unchanged.
                _isOperationalMode = value;
                OnPropertyChanged(new PropertyChangedEventArgs("IsOperationalMode"));
            }
        }

        [XmlIgnore]
        public bool IsFatalError
        {
            get { return _isFatalError; }
            set
            {
                // PropertyChanged is raised only on an actual change. The Communication setter
                // resets the flag to false whenever communication is dropped.
                if (_isFatalError != value)
                {
                    _isFatalError = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("IsFatalError"));
                }
            }
        }

        /// <summary>
        /// Gets or sets LastErrorMessage
        /// </summary>
        [XmlIgnore]
        public DeviceErrorMessage LastErrorMessage
        {
            get { return _lastErrorMessage; }
            set { _lastErrorMessage = value; }
        }

        /// <summary>
        /// Gets or sets CurrentStatus
        /// </summary>
        [XmlIgnore]
        public GmasStatus CurrentStatus
        {
            get
            {
                // Created on first read, so the getter never returns null.
                if (_currentStatus == null) { _currentStatus = new GmasStatus(); }
                return _currentStatus;
            }
            set { _currentStatus = value; }
        }

        /// <summary>
        /// Gets or sets the Bulk Read results
        /// </summary>
        [XmlIgnore]
        public List<NC_BULKREAD_CUSTOM_MOTION_PRESET> BulkReadResults
        {
            get { return _bulkReadResults; }
            set { _bulkReadResults = value; }
        }

        /// <summary>
        /// Gets Refences to the axes - can not be set by xml
        /// </summary>
        /// <value>The axis refs.</value>
        [XmlIgnore]
        public ushort[] AxisRefs
        {
            get 
            { 
                return _axisRefs; 
            }
        }

        /// <summary>
        /// Gets Refences to the devices - can not be set by xml
        /// </summary>
        /// <value>The Ethercat device refs.</value>
        [XmlIgnore]
        public ushort[] GeneralDeviceRefs
        {
            get
            {
                return _generalDeviceRefs;
            }
        } 

        /// <summary>
        /// Gets or sets if dispatching event should not happen on setting axes. Enables faster attaching and detaching cards because they are not bulk read recreated (performance issue)
        /// </summary>
        [XmlIgnore]
        public bool DispatchEventOnSetAxes
        {
            get { return _dispatchEventOnSetAxes; }
            set { _dispatchEventOnSetAxes = value; }
        }
        /// <summary>
        /// Gets or sets list of attached axes 
        /// </summary>
        [XmlIgnore]
        public List<TargetModel> Axes
        {
            get { return _axes; }
            set
            {
                // Reference comparison: assigning the same list instance again does nothing. After
                // changing a list in place, the references are rebuilt only once a different list
                // is assigned.
                if (_axes != value)
                {
                    _axes = value;
                    if (_axes != null)
                    {
                        // Splits the attached network targets into two ushort arrays: ds402
                        // devices go to AxisRefs and every other device type goes to
                        // GeneralDeviceRefs. Targets that are not GMASNetworkTargetModel, or whose
                        // AxisRef is null, are left out. Example: refs 1 and 2 on ds402 drives
                        // plus ref 5 on another device type give AxisRefs [1,2] and
                        // GeneralDeviceRefs [5].
                        var tempAxisRefs = new List<ushort>(); 
                        var tempEthercatDeviceRefs = new List<ushort>(); 
                        for (int i = 0; i < _axes.Count; i++)
                        {
                            if (_axes[i] is GMASNetworkTargetModel)
                            {
                                ushort ethercatDeviceRef;
                                if( (_axes[i] as GMASNetworkTargetModel).AxisRef != null)
                                {
                                    ethercatDeviceRef = (_axes[i] as GMASNetworkTargetModel).AxisRef.Value;
                                    if (_axes[i].DeviceType == DeviceTypeEnum.ds402)
                                    {
                                        tempAxisRefs.Add(ethercatDeviceRef);
                                    }
                                    else
                                    {
                                        tempEthercatDeviceRefs.Add(ethercatDeviceRef);
                                    } 
                                }

                            }
                        }
                        _axisRefs = tempAxisRefs.ToArray();
                        _generalDeviceRefs = tempEthercatDeviceRefs.ToArray();
                        // User units are refreshed only for a non-null list. The groups' combined
                        // units are refreshed separately by the Groups setter and by UpdateUU.
                        UpdateAxesUU();
                    }
                    else
                    {
                        _axisRefs = null;
                    }

                    // Gated so that SetAxesAndGroups can raise a single AxesChanged after both
                    // lists and the event mask are in place.
                    if (_dispatchEventOnSetAxes)
                    {
                        OnAxesChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Returns null rather than an empty list when no axes are attached. Otherwise it returns
        /// only the GMASNetworkTargetModel entries in Axes order, passed through a
        /// TargetModelsCollection into a new List.
        /// </summary>
        public List<TargetModel> GetNetworkTargets()
        {
            if (Axes == null || Axes.Count == 0)
            {
                return null;
            }
            var networkTargetsCollection = new TargetModelsCollection();
            foreach (var networkTarget in Axes.OfType<GMASNetworkTargetModel>())
            {
                networkTargetsCollection.Add(networkTarget);
            }
            return networkTargetsCollection.ToList();
        }

        /// <summary>
        /// Axes come first, because UpdateGroupsUU derives each group's units from the current
        /// display units of its member axes.
        /// </summary>
        private void UpdateUU()
        {
            UpdateAxesUU();
            UpdateGroupsUU();
        }

        private void UpdateAxesUU()
        {
            // User units are read from the devices only if the personality for this Version lists
            // the user-units feature. Otherwise the axes' unit settings are left as they are.
            Personality.MaestroPersonality personality = PersonalitiesRepository.Instance.GetPersonality(DraleLix.Common.EASComponents.Personality.DeviceType.Maestro, Version) as Personality.MaestroPersonality;
            if (personality != null && personality.ContainesFeature(NotationConventions.MaestroFeatureVersion_UserUnits))
            {
                foreach (var target in Axes)
                {
                    UpdateTargetUU(target);
                }
            }
        }

        private void UpdateGroupsUU()
        {
            // A group's display units are the units its member axes share, with members found by
            // name in Axes. If any two members differ, the group shows Asterisk. Example: members
            // in units A, A and B give Asterisk, and a group with no matching axis keeps
            // NoConversion.
            if (Groups != null)
            {
                GMASNetworkTargetModel axis;
                foreach (var group in Groups)
                {
                    var groupPositionDisplayUnits = PositionDisplayUnits.NoConversion;
                    var groupVelocityDisplayUnits = VelocityDisplayUnits.NoConversion;
                    var isFirst = true;
                    foreach (var group_ref in group.Axes.Values)
                    {
                        axis = Axes.FirstOrDefault(x => x.Name == group_ref.Name) as GMASNetworkTargetModel;
                        if (axis != null)
                        {
                            if (isFirst)
                            {
                                groupPositionDisplayUnits = axis.PositionDisplayUnits;
                                groupVelocityDisplayUnits = axis.VelocityDisplayUnits;
                                isFirst = false;
                            }
                            else
                            {
                                if (groupPositionDisplayUnits != axis.PositionDisplayUnits)
                                {
                                    groupPositionDisplayUnits = PositionDisplayUnits.Asterisk;
                                }
                                if (groupVelocityDisplayUnits != axis.VelocityDisplayUnits)
                                {
                                    groupVelocityDisplayUnits = VelocityDisplayUnits.Asterisk;
                                }
                            }
                            // Unsubscribing before subscribing keeps exactly one handler per axis,
                            // even though this runs on every group refresh and an axis may belong
                            // to several groups.
                            axis.UUChangedEvent -= new EventHandler(netWorkTrget_UUChangedEvent);
                            axis.UUChangedEvent += new EventHandler(netWorkTrget_UUChangedEvent);
                        }
                    }
                    group.PositionDisplayUnits = groupPositionDisplayUnits;
                    group.VelocityDisplayUnits = groupVelocityDisplayUnits;
                }
            }
        }

        /// <summary>
        /// A unit change on any member axis recomputes every group, because the handler does not
        /// look at which groups contain the sender.
        /// </summary>
        void netWorkTrget_UUChangedEvent(object sender, EventArgs e)
        {
            UpdateGroupsUU();
        }

        private void UpdateTargetUU(TargetModel target)
        {
            if (target is GMASNetworkTargetModel)
            {
                // Reads only when the target has an MMC axis object and the controller is
                // connected. A non-network target, or null, is ignored.
                if ((target as GMASNetworkTargetModel).Axis != null && Connected)
                {
                    // Only the TCP communication class is used for GetParameter here, so any other
                    // communication type just logs a warning and returns.
                    var maestroCommunicaion = Communication as GMASCommunicationTCP;
                    if (maestroCommunicaion == null)
                    {
                        log.Warn("Communication is null");
                        return;
                    }
                    var scriptBody = new SyreLio.Communication.GMAS.GMASScriptManager.ScriptTargetModel()
                                     {
                                         AxisRef = (int) ((target as GMASNetworkTargetModel).Axis).AxisReference, 
                                         Name = ((target as GMASNetworkTargetModel).Axis).AxisName
                                     };

                    // The four reads run in order. If one throws MMCException, the values already
                    // assigned stay, the remaining properties keep their old values, and the
                    // failure is only logged.
                    try
                    {
                        var value = maestroCommunicaion.GetParameter((uint)MMC_PARAMETER_LIST_ENUM.DRIVE_UU_DISPLAY_POSITION_TYPE, -1, scriptBody);
                        (target as GMASNetworkTargetModel).PositionDisplayUnits = (PositionDisplayUnits)(int)value;

                        value = maestroCommunicaion.GetParameter((uint)MMC_PARAMETER_LIST_ENUM.DRIVE_UU_DISPLAY_VELOCITY_TYPE, -1, scriptBody);
                        (target as GMASNetworkTargetModel).VelocityDisplayUnits = (VelocityDisplayUnits)(int)value;

                        value = maestroCommunicaion.GetParameter((uint)MMC_PARAMETER_LIST_ENUM.DRIVE_UU_POSITION_SHIFT, -1, scriptBody);
                        (target as GMASNetworkTargetModel).PositionUserUnitsFactor = value;

                        value = maestroCommunicaion.GetParameter((uint)MMC_PARAMETER_LIST_ENUM.DRIVE_UU_VELOCITY_SHIFT, -1, scriptBody);
                        (target as GMASNetworkTargetModel).VelocityUserUnitsFactor = value;
                    }
                    catch (MMCException ex)
                    {
                        log.Warn(string.Format("Exception when trying to read UU parameters: {0}", ex.Message));
                    }
                }
            }
        }

        private void OnAxesChanged()
        {
            if (AxesChangedEvent != null)
                AxesChangedEvent(this, EventArgs.Empty);
        }

        /// <summary>
        /// Public, so code outside the model can announce that the stored configuration XML was
        /// updated.
        /// </summary>
        public void OnConfigXmlFileChangedEvent()
        {
            if (ConfigXmlFileChangedEvent != null)
                ConfigXmlFileChangedEvent(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets Refences to the groups - can not be set by xml
        /// </summary>
        /// <value>The group refs.</value>
        [XmlIgnore]
        public ushort[] GroupsRefs
        {
            get { return _groupsRefs; }
        }
        /// <summary>
        /// Gets or sets list of attached groups 
        /// </summary>
        [XmlIgnore]
        public List<GMASGroupTargetModel> Groups
        {
            get { return _groups; }
            set
            {
                // Same reference check as Axes. Groups that are null or have no MmcGroup are left
                // out of GroupsRefs. Unlike Axes, a null list leaves GroupsRefs unchanged and no
                // event is raised.
                if (_groups != value)
                {
                    _groups = value;
                    if (_groups != null)
                    {
                        var tempAxisRefs = new List<ushort>();
                        for (int i = 0; i < _groups.Count; i++)
                        {
                            if (_groups[i] != null && (_groups[i].MmcGroup != null))
                            {
                                tempAxisRefs.Add(_groups[i].MmcGroup.AxisReference);
                            }
                        }
                        _groupsRefs = tempAxisRefs.ToArray();
                        UpdateGroupsUU();
                    }
                }
            }
        }

        [XmlIgnore]
        public GMASParametersContainer ParameterContainer
        {
            get
            {
                return parameterContainer;
            }
            set
            {
                // Moves the AllLoaded subscription from the old container to the new one, so only
                // the current container pushes its uploaded unit parameters into the axes.
                if (parameterContainer != null)
                {
                    parameterContainer.AllLoadedEvent -= new EventHandler(parameterContainer_AllLoadedEvent);
                }
                parameterContainer = value;
                if (parameterContainer != null)
                {
                    parameterContainer.AllLoadedEvent += new EventHandler(parameterContainer_AllLoadedEvent);
                }
            }
        }

        [XmlIgnore]
        public bool IsEstablishingConnection
        {
            get
            {
                return isEstablishingConnection;
            }
            set
            {
                isEstablishingConnection = value;
                OnPropertyChanged("IsEstablishingConnection");
            }
        }

        [XmlIgnore]
        public bool GMASEtherCATConfigMode
        {
            get
            {
                return _maestroEtherCATConfigMode;
            }
            set
            {
                _maestroEtherCATConfigMode = value;
            }
        }

        public bool IsSupportDynamicBulkread()
        {
            // Both the numeric version and the build date must reach the minimums in
            // NotationConventions. When the build date cannot be parsed, the nullable comparison
            // is false, so the result is false.
            if (GetComparableVersion() >= NotationConventions.GmaslowestVersionSupportDynamicBulkRead)
            {
                DateTime? buildate = GetComparableVersionBuildDate();
                return buildate >= NotationConventions.GmaslowestVersionBuildDateSupportDynamicBulkRead;
            }
            else
            {
                return false;
            }
        }

        /// <summary> 
        /// Determines whether user units are supported by target.
        /// </summary>
        /// <returns>
        /// True if user units are supported; otherwise false.
        /// </returns>
        public bool IsSupportUserUnits()
        {
            // Returns false when the repository is not available. If no personality matches
            // Version, the default Maestro personality decides.
            if (PersonalitiesRepository.Instance == null)
            {
                return false;
            }

            var gmasPersonality = PersonalitiesRepository.Instance.GetGmasPersonality(Version) as MaestroPersonality ?? 
                PersonalitiesRepository.Instance.GetDefaultPersonality(DraleLix.Common.EASComponents.Personality.DeviceType.Maestro) as MaestroPersonality;

            return gmasPersonality != null && gmasPersonality.ContainesFeature(NotationConventions.MaestroFeatureVersion_UserUnits);
        }

        /// <summary>
        /// Sets BulkRead working mode according to maestro version.
        /// In 7.7.2.60 there was bug regarding to user units, if the maestro does not supprt user units
        /// and at least one drive of this maestro is using user units, the drive won't work.
        /// In later maestro versions only drive that using user units won't work - assuming
        /// maestro version supports dynamic preset, else Preset5 is normal.
        /// </summary>
        public void SetBulkReadWorkingMode()
        {
            // The order sets the priority: user-units support selects TwoBuffers even when dynamic
            // bulk read is also supported, and Preset5 is the fallback when neither is.
            if (IsSupportUserUnits())
            {
                GMASBulkReadWorkingMode = GmasBulkReadModes.TwoBuffers;
            }
            else if (IsSupportDynamicBulkread())
            {
                GMASBulkReadWorkingMode = GmasBulkReadModes.DynamicPreset;
            }
            else
            {
                GMASBulkReadWorkingMode = GmasBulkReadModes.Preset5;
            }
        }

        [XmlIgnore]
        public GmasBulkReadModes GMASBulkReadWorkingMode
        {
            get
            {
                return _maestroBulkReadWorkingMode;
            }
            set
            {
                _maestroBulkReadWorkingMode = value;
                log.Info(Name + ": BulkRead Mode changed to- " + _maestroBulkReadWorkingMode.ToString());
            }
        }

        /// <summary>
        /// Refresh BulkRead config if it possible
        /// </summary>
        [XmlIgnore]
        public bool IsBulkReadNeedBeConfigured
        {
            get { return _isBulkReadNeedBeConfigured; }
            set
            {
                if (_isBulkReadNeedBeConfigured != value)
                {
                    _isBulkReadNeedBeConfigured = value;
                    // The local string named log hides the logger field, which is why the logger
                    // is reached through this.log.
                    string log = string.Format("{0}, IsBulkReadNeedBeConfigured changed to {1}", this.Name, _isBulkReadNeedBeConfigured);
                    this.log.Info(log);

                    this.OnPropertyChanged("IsBulkReadNeedBeConfigured");
                }
            }
        }

        [XmlIgnore]
        public List<BulkReadParam> BulkReadParams
        {
            get { return _bulkReadParams; }
            set
            {
                if (_bulkReadParams == value)
                {
                    return;
                }
                _bulkReadParams = value;
                this.OnPropertyChanged("BulkReadParams");
            }
        }
        
        [XmlIgnore]
        public List<TargetModel> BulkReadConfig
        {
            get { return _bulkReadConfig; }
            set
            {
                if (_bulkReadConfig == value)
                {
                    return;
                }
                _bulkReadConfig = value;
                // Assigning a list marks bulk read as configured, and null marks it unconfigured.
                // This writes the field directly, so only BulkReadConfig raises a change
                // notification here, not IsBulkReadConfigured.
                _isBulkReadConfigured = value != null;
                this.OnPropertyChanged("BulkReadConfig");
            }
        }

        [XmlIgnore]
        public bool IsBulkReadConfigured
        {
            get { return _isBulkReadConfigured; }
            private set
            {
                // Private setter used by Disconnect. Unlike the BulkReadConfig path, it raises
                // PropertyChanged.
                _isBulkReadConfigured = value;
                this.OnPropertyChanged("IsBulkReadConfigured");
            }
        }

        [XmlIgnore]
        public int FreeAxesNumForBulkRead
        {
            get { return _freeAxesNumForBulkRead; }
            set
            {
                _freeAxesNumForBulkRead = value;
                this.OnPropertyChanged("FreeAxesNumForBulkRead");
            }
        }

        [XmlIgnore]
        public bool IsBulkReadParamsAccessible
        {
            // True only for a non-null, non-empty parameter list.
            get { return BulkReadParams != null && BulkReadParams.Count > 0; }
        }

        [XmlIgnore]
        public bool IsBulkReadConfiguredEx
        {
            // Requires both a configuration list and at least one bulk-read parameter.
            get { return IsBulkReadConfigured && IsBulkReadParamsAccessible; }
        }

        [XmlIgnore]
        public MaestroPIModes GmasPIMode
        {
            get
            {
                // Computed lazily from the personality for Version. When both the manager-2 and
                // manager-3 features are listed, manager 3 wins because it is assigned last.
                // Manager 1 is used only when neither is present. With no matching personality the
                // mode stays NotSet and is looked up again on the next read.
                if (_maestroPIMode == MaestroPIModes.NotSet)
                {                    
                    Personality.MaestroPersonality maestroPersonality = PersonalitiesRepository.Instance.GetPersonality(DraleLix.Common.EASComponents.Personality.DeviceType.Maestro, Version) as Personality.MaestroPersonality;
                    if (maestroPersonality != null)
                    {
                        bool isContains2 = maestroPersonality.ContainesFeature(NotationConventions.MaestroFeatureVersion_PI_MANAGER2);
                        bool isContains3 = maestroPersonality.ContainesFeature(NotationConventions.MaestroFeatureVersion_PI_MANAGER3);
                        if (isContains2 || isContains3)
                        {
                            if (isContains2)
                                _maestroPIMode = MaestroPIModes.PI_Manager2;
                            if (isContains3)
                                _maestroPIMode = MaestroPIModes.PI_Manager3;
                        }
                        else if (maestroPersonality.ContainesFeature(NotationConventions.MaestroFeatureVersion_PI_MANAGER1))
                            _maestroPIMode = MaestroPIModes.PI_Manager1;
                        else
                            _maestroPIMode = MaestroPIModes.NotSupported;
                    }
                    // Logged on every read that starts from NotSet, including reads where no
                    // personality was found.
                    log.Info(string.Format("{0} - _maestroPIMode has changed to {1}", Name, 
                                           _maestroPIMode.ToString()));
                }            
                return _maestroPIMode;
            }
            set 
            {
                _maestroPIMode = value;
            }
        }

        [XmlIgnore]
        public bool IsPIReadingBufferConfiged
        {
            get { return isPIReadingBufferConfiged; }
            set { isPIReadingBufferConfiged = value; }
        }

        [XmlIgnore]
        public GmasGallerexPI GallerexPI { get; set;  }

        [XmlIgnore]
        public bool GallerexPILoaded { get; set; }

        [XmlIgnore]
        public bool EtherCATConfigChange { get; set; }

        [XmlIgnore] 
        public List<int> MotionVisibleAxes { get; set; }

        [XmlIgnore]
        public List<int> Floating_MotionVisibleAxes { get; set; }

        [XmlIgnore]
        public List<int> GSM_MotionVisibleAxes { get; set; }
        #region c'tor
        
        /// <summary>
        /// ctor
        /// </summary>        
        public MaestroTargetModel() 
            : base()
        {
            // XmlSerializer creates instances through this constructor, so deserialized targets
            // also get a parameter container wired to themselves.
            InitParametersContainer();
        }

        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="name"></param>
        public MaestroTargetModel(string name)
            : base(name)
        {
            // Unlike the parameterless constructor, this one also sets the error object,
            // OldGMASVer and the GallerexPI flag.
            _communicationFailSync = new object();
            OldGMASVer = false;
            _maestroError = new GMAS_ERROR();
            this.GallerexPILoaded = false;
            InitParametersContainer();
        }
        #endregion

        /// <summary>
        /// OnDispose
        /// </summary>
        protected override void OnDispose()
        {
            base.OnDispose();
            // Disposal also disconnects, which raises TargetDisconnecting, and a handler can
            // cancel it like any other disconnect.
            Disconnect();           
        }

        public override void EmergencyStop()
        {
            
        }

        public void LoadMaestroCommunicationErrorsList(string fileName)
        {
            // The loader fills the existing dictionary in place, so the code-0 entry created with
            // the field is part of the table it works on.
            var rvecLoader = new RecordVectorsList(fileName);
            if(_communicationErrors != null)
                rvecLoader.LoadGmasErorList(_communicationErrors);
        }

        /// <summary>
        /// Turns an error id into display text. A positive number is a warning and a negative
        /// number is an error, each with the resolution text appended when the code is in the
        /// table. Anything else is returned unchanged. Examples: "12" gives Gmas_Warning + "12"
        /// (plus " - &lt;Resolution&gt;" and the text if 12 is known), "-3" gives Gmas_Error +
        /// "-3", and "0" or "abc" come back as they are.
        /// </summary>
        public override string GetErrorText(string id)
        {
            if ((_communicationErrors == null) || (string.IsNullOrEmpty(id)))
                return id;
            // The offline marker is checked before the numeric cases, so it maps to its own text.
            if (id == NotationConventions.Offline)
                return Resources.Gmas_offline;
            if (!id.Equals("0") && char.IsDigit(id, 0))
            {
                // The error id is a natural number
                lock (_communicationErrors)
                {
                    // The lock keeps this lookup from overlapping GetErrorID, which locks the same
                    // dictionary.
                    int errorId = StringHelper.ParseInt32(id);
                    
                    string message = Resources.Gmas_Warning + id;
                    if (_communicationErrors.ContainsKey(errorId))
                        message += " - <Resolution>" + _communicationErrors[errorId];
                    return message;
                }
            }
            if (id.Substring(0,1).Equals("-") && char.IsDigit(id, 1))
            {
                // The error id is a negative number
                lock (_communicationErrors)
                {
                    int errorId = StringHelper.ParseInt32(id);

                    string message = Resources.Gmas_Error + id;
                    if (_communicationErrors.ContainsKey(errorId))
                        message += " - <Resolution>" + _communicationErrors[errorId];
                    return message;
                }
            }
            return id; // If id is a string - it contains a message
        }
        /// <summary>
        /// Reverse lookup by exact message text. It returns the first matching code in dictionary
        /// enumeration order, and 0 when nothing matches, which is also the key of the preloaded
        /// unknown-error entry.
        /// </summary>
        public override int GetErrorID(string error)
        {
            if (_communicationErrors != null)
            {
                lock (_communicationErrors)
                {
                    foreach (KeyValuePair<int, string> kp in _communicationErrors)
                    {
                        if (error == kp.Value)
                            return kp.Key;
                    }
                }
            }
            return 0;
        }


       [XmlIgnore] 
        public override ICommunication Communication
        {
            get
            {
                return _communication;
            }
            set
            {
                if (value == null)
                {
                    if (_communication != null)
                    {
                        // clear the CAN bus and board collection
                        var bus = new CANBusGMAS(_communication.ConnectionHandle, CommunicationInfo.IpInfo.Address,
                                                 CommunicationInfo.IpInfo.HostAddress,
                                                 false);
                        string busKey = bus.GetBusKey();
                        if (CANBoardsDictionary.CANBusses.ContainsKey(busKey))
                        {
                            CANBoardsDictionary.CANBusses.Remove(busKey);                            
                        }

                        // Handlers are detached before the field is cleared, so the old
                        // communication object no longer calls into this target.
                        Communication.CommunicationEvent -= OnCommunicationEvent;
                        Communication.CommunicationFailEvent -= OnCommunicationFailEvent;
                        var gmasCommunicaion = _communication as GMASCommunicationTCP;
                        if (gmasCommunicaion != null)
                        {
                            gmasCommunicaion.ParameterChanged -= maestroCommunication_ParameterChanged;
                            gmasCommunicaion.GroupParametersChanged -= maestroCommunication_GroupParametersChanged;
                            gmasCommunicaion.AllParametersChanged -= maestroCommunication_AllParametersChanged;
                        }

                    }
                    // From here Connected is false, and IsFatalError is reset along with the
                    // dropped connection.
                    _communication = null;
                    IsFatalError = false;
                }
                else
                {
                    // A second non-null assignment while already connected is ignored apart from
                    // the PropertyChanged below. To replace the communication, set it to null
                    // first.
                    if (_communication == null)
                    {
                        // Version is parsed before the handlers are attached. That way the version
                        // check below, and any personality lookups started by the Connect event,
                        // see the new Version.
                        ParseVersion(value as IGMASCommunication);

                        // A value that is not IGMASCommunication leaves the field null, so the
                        // target stays disconnected.
                        _communication = value as IGMASCommunication;
                        if (_communication != null)
                        {
                            _communication.CommunicationEvent += OnCommunicationEvent;
                            _communication.CommunicationFailEvent += OnCommunicationFailEvent;
                            var gmasCommunicaion = _communication as GMASCommunicationTCP;
                            if (gmasCommunicaion != null)
                            {
                                gmasCommunicaion.ParameterChanged += maestroCommunication_ParameterChanged;
                                gmasCommunicaion.GroupParametersChanged += maestroCommunication_GroupParametersChanged;
                                gmasCommunicaion.AllParametersChanged += maestroCommunication_AllParametersChanged;
                            }
                            // Raises the Connect communication event only after all handlers are
                            // wired.
                            ConnectCommunicationEvent();

                            Version version = GetComparableVersion();
                            // Firmware below the bulk-read minimum only produces a warning
                            // message; the connection is kept.
                            if (version != null && version < SyreLio.Core.Base.Strings.NotationConventions.GmaslowestVersionSupportBulkRead)
                            {
                                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.MaestroWarning, 
                                                                                  false, 
                                                                                  "GmasVersionNotFullySupported", 
                                                                                  Version, 
                                                                                  Name);
                            }
                        }
                    }
                }    
                OnPropertyChanged("Communication");
            }
        }

        [XmlIgnore]
        public int ConnectionHandle
        {
            get
            {
                // Returns -1 while no communication object is held.
                return _communication != null ? _communication.ConnectionHandle : -1;
            }
        }
        /// <summary>
        /// Connect Maestro
        /// </summary>
        /// <returns>
        /// true is connect ok
        /// </returns>
        public override bool Connect()
        {
            // A repeated call on a connected target returns true without reconnecting.
            if (Connected)
                return true;

            log.Debug(
                string.Format("Trying to connect maestro {0}", 
                              Name));

            // Offline targets never open a real connection.
            if (CommunicationInfo == null || CommunicationInfo.Type == SenderTypes.Offline)
            {
                return false;
            }

            // Assigning through the Communication setter does the version parsing and handler
            // wiring. Whether the factory returns a usable IGMASCommunication decides Connected.
            Communication = 
                GMASCommunicationFactory.GetInstance().CreateCommunication(CommunicationInfo);

            log.Debug(string.Format("Maestro target {0} is {1}", 
                                    Name, Connected ? "connected" : "disconnected"));

            if (Connected)
            {
                // After a successful connect, the event-filter settings handler and the global
                // controller-event subscription are added. Disconnect removes both.
                EASApplicationContext.Instance.CurrentSettingsModel.MaestroEventLoggerToolSettings.
                    SettingsSavedEvent += OnSaveEventSettings;
                GMASCommunicationEventData.Subscribe(OnMaestroCommunicationEvent);
                IsDisconnectedDueToCommunicationFault = false;
                // Parameters cached in an earlier session are cleared so that values are read from
                // the controller again.
                if (ParameterContainer != null && ParameterContainer.Parameters != null)
                {
                    ParameterContainer.ClearAll(true);
                }
            }

            return Connected;
        }

        public override void Disconnect()
        {
            // Only one disconnect runs at a time. The flag is tested and set under lock(this), and
            // a call that finds the target already disconnected does nothing.
            var targetDisconnecting = false;
            lock (this)
            {
                if (_disconnecting)
                    return;
                if (Connected)
                {
                    _disconnecting = true;
                    targetDisconnecting = true;
                }
            }

            if (targetDisconnecting)
            {

                if (this.TargetDisconnecting != null)
                {
                    var e = new CancelEventArgs();

                    // Each handler is invoked separately with the same CancelEventArgs. The first
                    // cancel skips the remaining handlers and leaves the target connected, and
                    // this happens before any state is cleared.
                    var invList = TargetDisconnecting.GetInvocationList();
                    foreach (var item in invList)
                    {
                        var invocation = (EventHandler<CancelEventArgs>) item;
                        invocation(this, e);
                        if (e.Cancel)
                        {
                            _disconnecting = false;
                            log.Info("Disconnect procedure canceled by: "
                                         + invocation.Target + " method: "
                                         + invocation.Method);
                            return;
                        }
                    }
                }

                // Bulk-read and PI state is reset before communication is dropped, so a reconnect
                // starts unconfigured. Setting GmasPIMode to NotSet makes the mode be recomputed
                // for whatever firmware connects next.
                IsBulkReadConfigured = false;
                if (BulkReadConfig != null)
                {
                    BulkReadConfig.Clear();
                    BulkReadConfig = null;
                }
                IsPIReadingBufferConfiged = false;

                GmasPIMode = MaestroPIModes.NotSet;

                // Removes the two subscriptions added by Connect.
                EASApplicationContext.Instance.CurrentSettingsModel.
                    MaestroEventLoggerToolSettings.SettingsSavedEvent -= OnSaveEventSettings;
                
                GMASCommunicationEventData.Unsubscribe(OnMaestroCommunicationEvent);
                // Connected is checked again here, after the cancel handlers ran outside the lock.
                if (Connected)
                {
                    if (Communication != null)
                    {
                        Communication.Dispose();
                        // Setting Communication to null detaches all event handlers and removes
                        // the CAN bus entry. This happens before Disconnect is raised, so
                        // listeners already see Connected as false.
                        Communication = null;
                    }

                    InvokeCommunicationEvent(new CommunicationEventArgs(CommunicationEventType.Disconnect));
                    log.Info(string.Format("Maestro Target {0} is disconnected", Name));
                }
                // Cleared on the normal path; the cancel path clears the flag itself before
                // returning.
                _disconnecting = false;
            }
        }
        /// <summary>
        /// Read if the Maestro is connected
        /// </summary>
        [XmlIgnore]
        public override bool Connected
        {
            get
            {
                // Connected means only that a communication object is held; the link itself is not
                // queried.
                return _communication != null;
            }
        }

        public bool VirtualTransmit(can_object_data cObj, out string errorText)
        {
            // Returns false with an empty error text while disconnected. Otherwise the
            // communication object's result and error text are passed back.
            errorText = string.Empty;

            if (!Connected)
            {
                return false;
            }

            return (_communication != null) && _communication.VirtualTransmit(cObj, out errorText);
        }

        public bool VirtualReceive(ref can_object_data cObj)
        {
            // Returns false while disconnected and leaves cObj unchanged.
            if (!Connected)
            {
                return false;
            }

            return (_communication != null) && _communication.VirtualReceive(ref cObj);
        }
        
        /// <summary>
        /// is Maestro communication endians Big or Little
        /// </summary>
        /// <returns></returns>
        public bool IsBigEndians()
        {
            var c = Communication as IGMASCommunication;
            // With no IGMASCommunication, the answer defaults to big-endian (true).
            return c == null || c.IsBigEndians();
        }

        /// <summary>
        /// Sets the axes.
        /// </summary>
        /// <param name="axes">The axes.</param>
        /// <param name="groups">The groups.</param>
        /// <remarks>This method does not dispatch AxesChanged event.</remarks>
        public void SetAxesAndGroups(List<TargetModel> axes, List<GMASGroupTargetModel> groups)
        {
            // Suppresses the Axes setter's event so listeners are told once, after the groups and
            // the event mask are also set. The finally block restores dispatching even if a setter
            // throws, but in that case no AxesChanged is raised.
            _dispatchEventOnSetAxes = false;
            try
            {
                Axes = axes;
                Groups = groups;
                SetEventMask();
            }
            finally
            {
                _dispatchEventOnSetAxes = true;
            }

            OnAxesChanged();
        }

        void OnSaveEventSettings(object sender, EventArgs e)
        {
            // Reapplies the filter each time the event logger settings are saved while connected.
            SetEventMask();
        }

        /// <summary>
        /// Set event mask in all MMC Library connections
        /// </summary>
        /// <returns></returns>
        public bool SetEventMask()
        {
            // isEnable ends up as the selection of the filter line numbered 6. Below, it decides
            // whether end-of-motion events are enabled or disabled on every axis and group. It
            // stays false if no such line exists.
            var isEnable = false;
            try
            {
                var settings = EASApplicationContext.Instance.CurrentSettingsModel.MaestroEventLoggerToolSettings;
                if (settings != null)
                {
                    // The mask starts at zero, and each filter line sets or clears the bit for its
                    // NumberEvent. When two lines share a number, the later line wins.
                    var mask = new BitHelper32(0);
                    foreach(EventFiltersData line in settings.EventFiltersLineList)
                    {
                        if (line.SelectEvent)
                        {
                            mask.SetBit(line.NumberEvent);
                        }
                        else
                        {
                            mask.ClearBit(line.NumberEvent);
                        }
                        if (line.NumberEvent == 6)
                        {
                            isEnable = line.SelectEvent;
                        }
                    }

                    // A rejected mask returns false before any axis or group is touched.
                    if (!MMCConnection.SetEventMask(ConnectionHandle, (uint)mask.Value))
                    {
                        return false;
                    }
                }
                else
                {
                    //enable all filters by defautl
                    isEnable = true;
                    // Without settings, the fixed default mask is sent and end-of-motion events
                    // are enabled.
                    if (!MMCConnection.SetEventMask(ConnectionHandle, (uint)0xEFFFFFFF))
                    {
                        return false;
                    }
                }               
            }
            catch (MMCException ex)
            {
                log.Error(string.Format("Failed SetEventMask for {0} - {1}", ex.AxisName, ex.What));
                return false;
            }
            // Second stage: a failure on one axis or group stops the loop and returns false, so
            // the axes and groups after it keep their previous end-motion setting.
            try
            {
                if (this.Axes != null && this.Axes.Count > 0)
                {
                    
                    foreach (TargetModel tm in this.Axes)
                    {
                        var netTarget = tm as GMASNetworkTargetModel;
                        if (netTarget != null && netTarget.Axis != null)
                        {
                            if (isEnable)
                            {
                                netTarget.Axis.EnableEndMotionEvent();                                
                            }
                            else
                            {
                                netTarget.Axis.DisableEndMotionEvent();                                
                            }
                        }
                    }
                }
                if (this.Groups != null && this.Groups.Count > 0)
                {
                    foreach (GMASGroupTargetModel tm in this.Groups)
                    {
                        if (tm.MmcGroup != null)
                        {
                            if (isEnable)
                            {
                                tm.MmcGroup.EnableEndMotionEvent();
                            }
                            else
                            {
                                tm.MmcGroup.DisableEndMotionEvent();
                            }
                            
                        }
                    }
                }

                return true;
            }
            catch (MMCException ex)
            {
                log.Info(string.Format("EndMotionEvent for {0} - {1}", ex.AxisName, ex.What));
                return false;
            }

        }

        /// <summary>
        /// Checks the download status.
        /// </summary>
        /// <returns>The description.</returns>
        public string CheckDownloadStatus()
        {
            // The duration is logged in the finally block, so it also covers early returns and
            // exceptions.
            DateTime start = DateTime.Now;
            try
            {
                short fwCrc;
                ushort gmasResCrc;
                uint eDownloadVersionStatus;
                var gErr = new GMAS_ERROR();
                // Without communication, a fixed message is returned instead of querying the
                // controller.
                if (_communication == null)
                {
                    return Properties.Resources.Error_DownloadNoCommunication;
                }
                var res = _communication.ReadDownloadVersionStatus(
                    out eDownloadVersionStatus, out fwCrc, out gmasResCrc, ref gErr);

                // The error structure filled by the read is passed to GMAS_ERROR.Throw before the
                // result code is examined.
                GMAS_ERROR.Throw(gErr);
                switch (res)
                {
                    // A failed read, and a read with a zero status word, both return an empty
                    // description.
                    case COMMAND_RESULT.OBJECT_RETURNED_ERROR:
                    case COMMAND_RESULT.LIBRARY_ERROR:
                        {
                            break;
                        }
                    case COMMAND_RESULT.COMMAND_OK:
                        {
                            if (eDownloadVersionStatus != 0)
                            {
                                string description = string.Empty;
                                // Tests the five lowest status bits, comparing bit i against
                                // status code i + 1. Example: a status of 5 has bits 0 and 2 set,
                                // so the descriptions for the codes equal to 1 and 3 are joined in
                                // that order. Set bits above bit 4 add nothing, and neither does a
                                // code with no matching case.
                                for (int i = 0; i < 5; i++)
                                {
                                    int statusBit = 1 << i;
                                    if ((eDownloadVersionStatus & statusBit) != 0)
                                    {
                                        switch (i + 1)
                                        {
                                            case (int) DOWNLOAD_VERSION_STATUS_CODE.STATUS_FLAG_FW_BOOTED:
                                                description += Properties.Resources.Error_DownloadFWBooted;
                                                break;
                                            case (int) DOWNLOAD_VERSION_STATUS_CODE.STATUS_FLAG_TFTP:
                                                description += Properties.Resources.Error_DownloadIncompleteTFTP;
                                                break;
                                            case (int) DOWNLOAD_VERSION_STATUS_CODE.STATUS_FLAG_CRC_EQ:
                                                description += Properties.Resources.Error_DownloadIncompleteCRC;
                                                break;
                                            case (int) DOWNLOAD_VERSION_STATUS_CODE.STATUS_FLAG_BURN:
                                                description += Properties.Resources.Error_DownloadIncompleteBurnFailed;
                                                break;
                                            case (int)DOWNLOAD_VERSION_STATUS_CODE.STATUS_GM_FLAG_CRC_EQ:
                                                description += Properties.Resources.Error_DownloadIncompleteImageCRC;
                                                break;
                                        }
                                    }
                                }
                                // Returned even when empty, for example when only bits that match
                                // no case are set.
                                return description;
                            }
                            break;
                        }
                }
                return string.Empty;
            }
            finally
            {
                TimeHelper.LogDuration(log, "CheckDownloadStatus", start);
            }
        }

        public COMMAND_RESULT ReadGlobalParameter(MMC_PARAMETER_LIST_ENUM param, int paramIndex, 
                                                  out double paramValue, ref GMAS_ERROR gErr)
        {
            // The current communication object is read once into a local and used for the call.
            var comm = _communication;
            return comm.ReadGlobalParameter(param, paramIndex, out paramValue, ref gErr);
        }

        public COMMAND_RESULT ReadGlobalBoolParameter(MMC_BOOLEAN_PARAMETER_LIST_ENUM param, int paramIndex, 
                                                      out uint paramValue, ref GMAS_ERROR gErr)
        {
            var comm = _communication;
            return comm.ReadGlobalBoolParameter(param, paramIndex, out paramValue, ref gErr);
        }

        public bool ReadResourceID(out uint value, ref GMAS_ERROR gErr)
        {
            // True only for COMMAND_OK; value holds whatever the read wrote.
            return ReadGlobalBoolParameter(MMC_BOOLEAN_PARAMETER_LIST_ENUM.CFG_FILENAME_ID, 0, out value, ref gErr) ==
                   COMMAND_RESULT.COMMAND_OK;
        }

        /// <summary>
        /// Gets the typed version.
        /// </summary>
        /// <returns>Valid comparable version. If cannot be parsed null is returned</returns>
        /// <remarks>Valid version has 4 numbers quad version. For example in 5.5.11.15 NEW MAESTRO 5.5.11.15</remarks>
        public Version GetComparableVersion()
        {
            // Takes the four leading single-digit components of Version and builds a
            // System.Version from them. If Version does not start that way, null is returned.
            // Callers compare the result against thresholds in NotationConventions.
            var regex = new Regex(@"^(?<ver>\d{1}.\d{1}.\d{1}.\d{1}).*");
            if (regex.IsMatch(Version))
            {
                var strVer = regex.Match(Version).Result("${ver}");
                return new Version(strVer);
            }
            return null;
        }

        /// <summary>
        /// Gets the typed Build date. 
        /// </summary>
        /// <returns>Valid date or null if missing or wrong format</returns>
        public DateTime? GetComparableVersionBuildDate()
        {
            // Captures the last three whitespace-separated tokens at the end of Version, together
            // with the space before them, which is where ParseVersion places the build date.
            // DateTime.Parse uses the current culture, and any parse failure gives null.
            var regex = new Regex(@"^\d{1}.\d{1}.\d{1}.\d{1}.*(?<date>\s\S+\s+\S+\s\S+)$");
            if (regex.IsMatch(Version))
            {
                var strDate = regex.Match(Version).Result("${date}");

                try
                {
                    return DateTime.Parse(strDate);
                }
                catch
                {
                    return null;
                }
            }
            return null;
        }

        public bool IsOldVersion()
        {
            // False when Version cannot be parsed. Otherwise it is compared against the version
            // string in Resources.OldVersion.
            Version versionMaestro = GetComparableVersion();
            Version version = new Version(Resources.OldVersion);
            return versionMaestro != null && version != null && versionMaestro < version;
        }

        public void ConnectCommunicationEvent()
        {
            // Public so other code can announce the connection again. The Communication setter
            // calls it after wiring the handlers.
            InvokeCommunicationEvent(new CommunicationEventArgs(CommunicationEventType.Connect));
            log.Info(string.Format("Maestro Target {0} is connected", Name));
        }

        public bool ResetSystemErrors()
        {
            // Needs a live, online connection and firmware at least at the new config-file-format
            // version. It returns true once the reset call is made, without checking that call's
            // outcome.
            if (_communication == null || !_communication.IsOnline())
            {
                return false;
            }
            if (GetComparableVersion() < NotationConventions.GmasNewConfigFileFormatVersion)
            {
                return false;
            }
            MMCConnection.ResetSystemErrors(_communication.ConnectionHandle);
            return true;
        }

        public bool IsContainsFeature(string featureName)
        {
            // False when no personality matches Version.
            bool isFeature = false;
            DraleLix.GMAS.MMCLibDotNET.Personality.MaestroPersonality maestroPersonality =
                PersonalitiesRepository.Instance.GetPersonality(DraleLix.Common.EASComponents.Personality.DeviceType.Maestro, this.Version)
                as DraleLix.GMAS.MMCLibDotNET.Personality.MaestroPersonality;
            if (maestroPersonality != null)
            {
                isFeature = maestroPersonality.ContainesFeature(featureName);
            }
            return isFeature;
        }

        /// <summary>
        /// Refreshes device name, product info, MC and BV for attached physical axes.
        /// workspaceChanged is set only when Gallerex product data was read successfully. Virtual
        /// drives and non-network targets are skipped.
        /// </summary>
        public void LoadAxesProperties(string workspacePath, bool resourceFileChanged, out bool workspaceChanged)
        {
            DateTime start = DateTime.Now;
            // workspaceChanged starts false and becomes true only after a successful Gallerex
            // product read.
            workspaceChanged = false;
            if (this.Axes != null)
            {
                // Looked up once for the whole pass. Below, it chooses how EtherCAT device names
                // are built.
                var gmasPersonality =
                        PersonalitiesRepository.Instance.GetGmasPersonality(Version) as MaestroPersonality;
                // isFirstAxis is true only for the first axis. Only the first Gallerex drive gets the
                // WS[30] retry loop of up to about 11 attempts with 500 ms pauses. Later drives
                // get one attempt, and all drives share the same counter.
                var isFirstAxis = true;
                int readWS30counter = 0;
                foreach (var tm in this.Axes)
                {
                    GMASNetworkTargetModel axis = tm as GMASNetworkTargetModel;
                    if (axis == null || axis.IsVirtualDrive)
                    {
                        continue;
                    }
                    //Read WS30 from the Smart Motor (delay after communication fail), else no required to read it again
                    bool ws30Read = true;
                    uint value = 0;
                    if (axis.IsGallerexDrive)
                    {
                        // The counter is compared before it is incremented, so the first Gallerex
                        // axis gets at most 11 reads, with a 500 ms sleep after each of the first
                        // 10 failures. Later axes break out after one try. isFirstAxis is cleared
                        // after the first non-virtual network target, so if that target is not a
                        // Gallerex drive, no drive gets retries.
                        do
                        {
                            try
                            {
                                // Reset at every attempt, so only the latest attempt decides
                                // whether the read counts as successful.
                                ws30Read = true;
                                if (axis.Axis != null)
                                {
                                    value = (uint) axis.Axis.SendIntCmdViaSDO("WS[30]", 500);
                                }
                            }
                            catch (MMCException ex)
                            {
                                log.Warn(ex.Message);
                                ws30Read = false;
                                if (readWS30counter < 10)
                                {
                                    Thread.Sleep(500);
                                }
                            }
                            if (!isFirstAxis || ws30Read)
                            {
                                break;
                            }

                        } while (readWS30counter++ < 10);
                    }
                    isFirstAxis = false;

                    // With no resource file change, a Gallerex drive whose WS[30] value is
                    // unchanged is skipped. An EtherCAT device that already has a name and type is
                    // skipped too.
                    if (!resourceFileChanged)
                    {
                        if (axis.IsGallerexDrive)
                        {
                            if (ws30Read && (value == axis.WS30))
                            {
                                continue;
                            }
                        }
                        // If target is a ethercat device and all the settings are ok, no need to read the data from device
                        // If maestro is an ethercat maestro and one of this slaves settings are null, then we also need to read the device settings.
                        else
                        {
                            if (!String.IsNullOrEmpty(axis.DeviceName) && !String.IsNullOrEmpty(axis.EcatDeviceType))
                            {
                                continue;
                            }
                        }
                    }

                    // EtherCAT controllers take the device name and type from the process-image
                    // data, looked up by the target's ID. That data is loaded once, until
                    // ClearGallerexPI resets the flag.
                    if (IsEthercatMaestro())
                    {
                        if (!this.GallerexPILoaded)
                            LoadGallerexPI(workspacePath);
                        if (GallerexPI.SlaveInfoList != null && GallerexPI.SlaveInfoList.ContainsKey(tm.ID))
                        {
                            SlaveInfo slaveInfo = GallerexPI.SlaveInfoList[tm.ID];
                            // With the PI manager 1 feature, the node name is used. Otherwise the
                            // name is the first word of the product name plus "...", so a product
                            // named "Alpha Beta" gives "Alpha...".
                            if (gmasPersonality != null && gmasPersonality.ContainesFeature(NotationConventions.MaestroFeatureVersion_PI_MANAGER1))
                            {
                                axis.DeviceName = slaveInfo.NodeName;
                            }
                            else
                            {
                                axis.DeviceName = slaveInfo.ProductName.Split(' ')[0] + "...";
                            }

                            axis.EcatDeviceType = slaveInfo.ProductName;
                        }
                    }

                    if (axis.IsGallerexDrive)
                    {
                        if (ws30Read)
                        {
                            try
                            {
                                axis.WS30 = value;
                                var info = new DraleLix.Drive.EASComponents.ProductInfo.GallerexProductInfo();
                                // SimpleIQ network drives and other Gallerex drives decode the
                                // WS[30] value with different product-info fillers.
                                if(axis.TargetType == TargetType.DriveSimpleIQGMASNetwork)
                                {
                                    DraleLix.Drive.EASComponents.ProductInfo.GallerexProductInfo.FillProductInfoSimpleIQ(value, ref info);
                                }
                                else
                                {
                                    DraleLix.Drive.EASComponents.ProductInfo.GallerexProductInfo.FillProductInfoNG(value, ref info); 
                                }

                                axis.HardwareName = info.Name;
                                if (axis.Axis != null)
                                {
                                    axis.MC = axis.Axis.SendFloatCmdViaSDO("MC", 500);
                                    bool isHighResolationDrive = (value & 0x00200000) == 0; //high resolition drive is drive that UM is false (or [DG[72]&32]==0)
                                    if(isHighResolationDrive){
                                        // Example: an MC reading of 10 becomes 5 when bit
                                        // 0x00200000 of the WS[30] value is clear.
                                        axis.MC = axis.MC  / 2.0f;
                                    }
                                    axis.BV = axis.Axis.SendIntCmdViaSDO("BV", 500);
                                }
                                // Set even when axis.Axis is null and only the hardware name was
                                // decoded.
                                workspaceChanged = true;
                            }
                            catch (MMCException ex)
                            {
                                // A failure after WS[30] was read clears the product data but
                                // keeps the new WS30. A later pass without a resource file change
                                // therefore skips this drive.
                                log.Warn(ex.Message);
                                axis.HardwareName = string.Empty;
                                axis.MC = 0f;
                                axis.BV = 0;
                            }
                        }
                        else
                        {
                            // A failed WS[30] read zeroes WS30, so the next pass reads the drive
                            // again unless WS[30] then reads as 0.
                            axis.WS30 = 0;
                            axis.HardwareName = string.Empty;
                            axis.MC = 0f;
                            axis.BV = 0;
                        }
                        // Raised for every Gallerex drive that gets here, so bindings refresh the
                        // product info.
                        axis.OnPropertyChanged("Connected");
                    }
                }
            }
            TimeHelper.LogDuration(log, "LoadAxesProperties", start);
        }
    
        public bool LoadGallerexPI(string workspacePath)
        {
            // Only EtherCAT controllers have process-image data. Each call replaces GallerexPI
            // with a new object loaded from the workspace folder under this target's name.
            // GallerexPILoaded becomes true only on success and is not cleared on failure.
            if (IsEthercatMaestro() == false)
                return false;

            this.GallerexPI = new GmasGallerexPI();
            if (GallerexPI.Load(workspacePath, this.Name))
            {
                this.GallerexPILoaded = true;
                return true;
            }
            return false;
        }

        public void ClearGallerexPI()
        {
            // Only clears the flag. The next LoadAxesProperties on an EtherCAT controller then
            // loads the data again.
            this.GallerexPILoaded = false;
        }

        public bool GetInputGallerexPIList(int id, out ObservableCollection<VariableGallerexPIEx> list)
        {
            // Returns false while nothing is loaded or when the slave id is absent. It returns
            // true only when the stored input list is non-null.
            list = null;
            if (!GallerexPILoaded)
                return false;

            SlaveGallerexPI slaveGallerexPI; 
            if (GallerexPI.SlaveGallerexPIList.TryGetValue(id, out slaveGallerexPI))
                list = slaveGallerexPI.InputList;
            return list != null;
        }

        public bool GetOutputGallerexPIList(int id,
                                        out ObservableCollection<VariableGallerexPIEx> list)
        {
            // Same lookup as the input variant but for output variables, with a null check on the
            // slave dictionary as well.
            list = null;
            if (!GallerexPILoaded)
                return false;

            SlaveGallerexPI slaveGallerexPI;
            if (GallerexPI.SlaveGallerexPIList != null && GallerexPI.SlaveGallerexPIList.TryGetValue(id, out slaveGallerexPI))
                list = slaveGallerexPI.OutputList;
            return list != null;
        }

        private void InitParametersContainer()
        {
            // Assigned through the property setter so that the AllLoaded handler is attached; the
            // container then gets a back reference to this target.
            ParameterContainer = new GMASParametersContainer();
            parameterContainer.MaestroTarget = this;
        }

        private void ParseVersion(IGMASCommunication communication)
        {
            // Sets Version from the controller, preferring the extended version string on firmware
            // at or above the extended-version minimum. If the basic GetVersion call fails,
            // Version keeps its previous value. If only the extended call or its parse fails, the
            // plain version string is used.
            if(communication == null)
                return;

            string maestroVersion;
            GMAS_ERROR gErr = new GMAS_ERROR();
            if (communication.GetVersion(out maestroVersion, ref gErr) != COMMAND_RESULT.COMMAND_OK)
            {
                log.Debug("GetVersionCall from Communication Property failed");
                return;
            }
            // The plain version string must parse as a System.Version. That value only decides
            // whether the extended query is attempted.
            var version = new Version(maestroVersion);
            if (version.CompareTo(NotationConventions.GmaslowestVersionSupportExtendedVersion) >= 0)
            {
                string extVersion;
                if (communication.GetVersionEx(out extVersion, ref gErr) != COMMAND_RESULT.COMMAND_OK)
                {
                    Version = maestroVersion;
                    log.Debug("GetVersionCall from Communication Property failed");
                    return;
                }
                var extVersionRegex = new Regex(@"^version:\s+(?<ver>\d{4})(?<verEx>.*)\s*,\s*creation date:\s*(?<date>\w+\s*\w+\s*\w+)\s*,*\s*creation time:\s(?<time>\d{1,2}:\d{1,2}:\d{1,2}).+");
                if (extVersionRegex.IsMatch(extVersion))
                {
                    string version_1To2Digits = extVersionRegex.Match(extVersion).Result("${ver}");
                    if (version_1To2Digits.Length >= 4)
                    {
                        version_1To2Digits = string.Format("{0}.{1}.{2}.{3}", version_1To2Digits[0],
                                                           version_1To2Digits[1],
                                                           version_1To2Digits[2],
                                                           version_1To2Digits[3]);
                    }
                    //Extract version extension
                    var extensionVersion = extVersionRegex.Match(extVersion).Result("${verEx}");
                    extensionVersion = extensionVersion.Trim();
                    //Parse to meaningful date string
                    string builDateString = extVersionRegex.Match(extVersion).Result("${date}");
                    extVersionRegex.Match(extVersion).Result("${time}");
                    // The result is the dotted version, the trimmed extension and the date with
                    // slashes replaced by dots. GetComparableVersionBuildDate reads the date back
                    // from the end of this string.
                    Version = string.Format("{0} {1} {2}", version_1To2Digits, extensionVersion, builDateString.Replace("/", "."));
                }
                else
                {
                    Version = maestroVersion;
                    log.Error("Parse Maestro version failed on regex match");
                }
            }
            else
            {
                Version = maestroVersion;
            }
            log.Debug("Maestro Version = " + Version);
        }

        private void OnCommunicationEvent(object sender, CommunicationEventArgs args)
        {
            // Forwards this controller's communication events to the target's listeners under a
            // lock, one at a time.
            lock (_communicationFailSync)
            {
                InvokeCommunicationEvent(args);
            }
        }

        private RECONNECT_RESULT OnCommunicationFailEvent(object sender, CommunicationFailEventArgs args) 
        {
            // A lost connection is marked as a communication fault only when no firmware or
            // resource file download is running on the connection and polling threads are not
            // disabled. Both return paths report FAIL_ON_CONNECT.
            var communication = this.Communication as IGMASCommunication;
            if (communication != null)
            {
                MMCConnection connection = MMCConnection.GetConnection(communication.ConnectionHandle);
                if (connection != null &&
                    connection.FWInProcess == false && connection.DlResFileInProcess == false && DisablePollingThreads == false)
                {
                    IsDisconnectedDueToCommunicationFault = true;
                }
            }
            if (!Connected)
            {
                return RECONNECT_RESULT.FAIL_ON_CONNECT;
            }
            // FailProccess is set on the failing communication object before Disconnect disposes
            // it.
            _communication.FailProccess = true;
            Disconnect();
            log.Debug("Failed and disconnected");
            return RECONNECT_RESULT.FAIL_ON_CONNECT;

        }

        private void OnMaestroCommunicationEvent(GMASCommunicationEventData eventData)
        {            
            // Every event is written to the trace log before filtering. Only ids defined in
            // MC_FUNC_IDS are dispatched, and of those only the three reply kinds below are
            // handled.
            if (eventData == null)
                return;

            GmasEventsTraceLog.Trace(eventData.ToString());

            if (!Enum.IsDefined(typeof(MC_FUNC_IDS), (int)eventData.FunctionID))
                return;

            switch ((MC_FUNC_IDS)eventData.FunctionID)
            {
                case MC_FUNC_IDS.MC_ASYNC_REPLY:
                    OnAsyncReplayEvent(eventData as GMASComAsyncReplyEventData);
                    break;
                case MC_FUNC_IDS.MC_NODE_ERROR_INFO:
                    OnNodeErrorEvent(eventData as GMASComNodeErrorEventData);
                    break;
                case MC_FUNC_IDS.MC_GLOBAL_ASYNC_REPLY:
                    OnGlobalAsyncReplayEvent(eventData as GMASComGlobalAsyncReplyEventData);
                    break;
            }
        }

        private void OnNodeErrorEvent(GMASComNodeErrorEventData data)
        {
            // The first axis with a matching axis reference stores the error code, narrowed to
            // ushort. Events for unknown references are ignored.
            if (this.Axes == null || this.Axes.Count == 0)
                return;

            GMASNetworkTargetModel gmasTarget;
            foreach (var targetModel in Axes)
            {
                gmasTarget = targetModel as GMASNetworkTargetModel;
                if (gmasTarget != null && gmasTarget.Axis != null && gmasTarget.Axis.AxisReference == data.AxisRef)
                {
                    gmasTarget.CommError = (ushort)data.ErrorCode;
                    break;
                }
            }

            
        }

        public bool CheckSDOAbortCode(GMASComAsyncReplyEventData data)
        {
            // Returns true only when an error message was built and shown. The abort code is bytes
            // 4 to 7 of the event data, read with BitConverter in machine byte order. A buffer
            // that is too short is logged and gives false, and a zero code gives false without a
            // message.
            int abortCode = 0;
            try
            {
                abortCode = BitConverter.ToInt32(data.Data.Skip(4).Take(4).ToArray(), 0);
            }
            catch(Exception ex)
            {
                log.Error("Failed to read data from Maestro event: " + data.EventReplyType + " exception= " + ex);
                return false;
            }
            // check the SDO abort code is not 0
            if (abortCode != 0)
            {
                DeviceErrorMessage errMessage = null;
                string title = data.EventReplyName;
                //reversed
                string reason = data.Data[2].ToString("X")
                                + data.Data[1].ToString("X")
                                + "." + data.Data[3].ToString("X");

                // The reason in the header is built from data bytes 2, 1 and 3 in hex, without
                // zero padding. Example: bytes 1 to 3 of 0x0A, 0x01, 0x02 give "1A.2".
                string header = string.Format(Properties.Resources.MaestroEventTypeErrorHeader, title, reason);
                // This abort code is resolved by asking the drive itself: the axis with the
                // event's reference uploads an SDO, and the returned error code is looked up in
                // the default personality for its drive type. Every other code is looked up in the
                // Maestro personality's abort table.
                if (abortCode == 0x8000000)
                {
                    // could be from FE or from NTO (lost of communication)                    
                    GMASNetworkTargetModel axis = null;
                    foreach (var tm in Axes)
                    {
                        var networkTarget = tm as GMASNetworkTargetModel;
                        if (networkTarget != null && networkTarget.Axis != null && networkTarget.Axis.AxisReference == data.EventReplySwapped.usAxisRef)
                        {
                            axis = networkTarget;
                            break;
                        }
                    }
                    if (axis == null)
                    {
                        log.Error("Cannot find AxisRef: " + data.EventReplySwapped.usAxisRef + " target model");
                        return false;
                    }
                    try
                    {
                        int ec;
                        // An exception from the upload is only logged, which leaves errMessage
                        // null so the method returns false. A zero ec also produces no message.
                        axis.Axis.UploadSDO(8321, 4, 1, out ec, 5000);
                        if (ec != 0)
                        {
                            // SimpleIQ network drives use the SimpleIqAppSw default personality;
                            // all other drives use the DriveSuite one.
                            DraleLix.Common.EASComponents.Personality.DeviceType deviceType = axis.TargetType == TargetType.DriveSimpleIQGMASNetwork ? 
                                DraleLix.Common.EASComponents.Personality.DeviceType.SimpleIqAppSw : DraleLix.Common.EASComponents.Personality.DeviceType.DriveSuite;

                            var gallerexPersonality = PersonalitiesRepository.Instance.GetPersonality(deviceType, "Default") 
                                as DraleLix.Drive.EASComponents.Personality.DrivePersonalityModel;
                            if (gallerexPersonality == null)
                            {
                                log.Error("cant find default Personality for device type = " + DeviceType);
                                return false;
                            }
                            if (gallerexPersonality.ErrorCodes.ContainsKey(ec) == false)
                            {
                                log.Error("cant find error " + ec + " in the default drive Personality");
                                return false;
                            }
                            string resolution = Properties.Resources.CheckSDOAbortCodeErrorInAxisResolution;
                            errMessage = new DeviceErrorMessage(true, ec.ToString(), header, 
                                string.Format(Properties.Resources.CheckSDOAbortCodeErrorInAxis, 
								              axis.Name, gallerexPersonality.ErrorCodes[ec], ec), resolution);                            
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error("exception: " + ex);
                    }

                }

                else
                {
                    var maestroPersonality = PersonalitiesRepository.Instance.GetPersonality(
                        DraleLix.Common.EASComponents.Personality.DeviceType.Maestro, Version) 
                        as Personality.MaestroPersonality;
                    if (maestroPersonality == null)
                    {
                        log.Error("cant find default Personality for device type = " + DeviceType);
                        return false;
                    }
                    // Abort codes missing from the table are logged and produce no message.
                    if (maestroPersonality.DriveAbortErrorList.ContainsKey(abortCode) == false)
                    {
                        log.Error("cant find abort code: " + abortCode + " in Maestro Personality");
                        return false;
                    }
                    var errorItem = maestroPersonality.DriveAbortErrorList[abortCode];
                    errMessage = new DeviceErrorMessage(true, errorItem.ErrorNumber.ToString(),
                        header, errorItem.ErrorText, errorItem.ErrorResolution);
                }
                if (errMessage != null)
                {   
                    ErrorDispatchingService.Instance.ShowErrorMessage(errMessage);
                    return true;
                }
            }
            return false;
        }

        private void OnAsyncReplayEvent(GMASComAsyncReplyEventData data)
        {
            // Error id -281 goes to the SDO abort check, and any other non-zero id becomes a
            // personality-based message. Only replies without an error reach the event-type
            // switch.
            if (data.EventReplyErrorID == -281)
            {
                CheckSDOAbortCode(data);
                return;
            }

            if (data.EventReplyErrorID != 0)
            {
                DeviceErrorMessage errMessage;
                DeviceErrorProcessor.Instance.CreateErrorFromMaestroPersonality(data.EventReplyErrorID, Version, out errMessage);
                ErrorDispatchingService.Instance.ShowErrorMessage(errMessage);
                return;
            }

            switch (data.EventReplyType)
            {
                case eASYNC_EVENT.ASYNC_EVENT_OP_MODE_SET: // Set Target MotionMode (this is the motion mode still in progress)
                    ProcessChangeMotionMode(data);
                    break;
                
                case eASYNC_EVENT.ASYNC_EVENT_NODE_RESET:                   
                    OnReset(data);
                    break;    
            }
        }

        private void ProcessChangeMotionMode(GMASComAsyncReplyEventData data)
        {
            // Refreshes the matching axis's motion mode from the drive, then reapplies the event
            // mask. The mask is reapplied even when no axis matches.
            if (this.Axes != null && this.Axes.Count > 0)
            {
                GMASNetworkTargetModel gmasTarget = null;
                foreach (TargetModel tm in this.Axes)
                {
                    gmasTarget = tm as GMASNetworkTargetModel;
                    if (gmasTarget != null && gmasTarget.Axis != null && gmasTarget.Axis.AxisReference == data.EventReplySwapped.usAxisRef)
                    {
                        gmasTarget.MotionMode = gmasTarget.Axis.GetOpMode();
                        break;
                    }
                }
            }
            SetEventMask();
        }

        private void OnReset(GMASComAsyncReplyEventData data)
        {
            // A node reset reapplies the event mask and the end-of-motion settings.
            SetEventMask();
        }

        internal void OnResetNetworkErrors()
        {
            // Internal hook that reapplies the event mask after network errors are reset.
            SetEventMask();
        }

        private void OnGlobalAsyncReplayEvent(GMASComGlobalAsyncReplyEventData data)
        {
            // A successful switch sets IsOperationalMode. A failure clears it and stores the
            // personality-based error in LastErrorMessage instead of showing it. An all-nodes
            // reset reapplies the event mask.
            switch (data.EventReplyType)
            {
                case eGLOBAL_ASYNC_EVENT.GLOBAL_ASYNC_EVENT_SWITCH_OPERATIONAL: //Set all nodes to Operational Mode response
                    if (data.EventReplyError == 0)
                    {
                        IsOperationalMode = true;                        
                    }
                    else
                    {
                        IsOperationalMode = false;
                        DeviceErrorMessage devErrMessage;
                        DeviceErrorProcessor.Instance.CreateErrorFromMaestroPersonality(
                            data.EventReplyError, Version, out devErrMessage);
                        LastErrorMessage = devErrMessage;
                    }
                    break;
                case eGLOBAL_ASYNC_EVENT.GLOBAL_ASYNC_EVENT_ALL_NODES_RESET:
                    SetEventMask();
                    break;
            }
        }
        
        
        private void parameterContainer_AllLoadedEvent(object sender, EventArgs e)
        {
            // Once the container finishes loading, each axis's cached UU_ENUM_POS and UU_ENUM_VEL
            // values, stored under the target name, become its display units. Targets without
            // those entries keep their current units.
            foreach (var target in Axes)
            {
                UploadedParameterBase parameter;
                if (ParameterContainer.Parameters.ContainsKey(target.Name) && ParameterContainer.Parameters[target.Name].Parameters.TryGetValue("UU_ENUM_POS", out parameter))
                {
                    (target as GMASNetworkTargetModel).PositionDisplayUnits = (PositionDisplayUnits)(Convert.ToInt32((parameter as UploadedParameterSingle).Value));
                }
                if (ParameterContainer.Parameters.ContainsKey(target.Name) && ParameterContainer.Parameters[target.Name].Parameters.TryGetValue("UU_ENUM_VEL", out parameter))
                {
                    (target as GMASNetworkTargetModel).VelocityDisplayUnits = (VelocityDisplayUnits)(Convert.ToInt32((parameter as UploadedParameterSingle).Value));
                }
            }
        }

        private void maestroCommunication_GroupParametersChanged(object sender, GmasGroupParameterChangedEventArgs e)
        {
            // The changed group's cache entry is dropped, and if an axis has the same name its
            // user units are read from the controller again. With no such axis, nothing is reread.
            ParameterContainer.ClearGroup(e.GroupName);

            TargetModel target = Axes.FirstOrDefault(ax => ax.Name == e.GroupName);
            UpdateTargetUU(target);
        }

        public void ClearAllParamers()
        {
            // Resets the global, per-node and per-group parameters to their defaults through the
            // TCP communication, then clears the whole cache once. GroupParametersChanged is
            // detached during the resets, so any such event raised meanwhile is not handled. Other
            // communication types do nothing.
            var gmasBaseComm = this.Communication as GMASCommunicationTCP;
            if (gmasBaseComm != null)
            {
                gmasBaseComm.GroupParametersChanged -= maestroCommunication_GroupParametersChanged;

                gmasBaseComm.SetDefaultParametersGlobalBase();
                foreach (GMASNetworkTargetModel node in this.Axes.OfType<GMASNetworkTargetModel>())
                {
                    var mmcnode = GMASParametersContainer.GetMMCNode(node);
                    gmasBaseComm.SetDefaultParametersBase(mmcnode);
                }

                foreach (var group in this.Groups)
                {
                    gmasBaseComm.SetDefaultParametersBase(group.MmcGroup);
                }

                gmasBaseComm.GroupParametersChanged += maestroCommunication_GroupParametersChanged;
                ParameterContainer.ClearAll(false);
            }
        }

        private void maestroCommunication_AllParametersChanged(object sender, EventArgs e)
        {
            // A change of all parameters invalidates the cache and reads user units again for the
            // axes and then the groups.
            ParameterContainer.ClearAll(false);
            UpdateUU();
        }


        private void maestroCommunication_ParameterChanged(object sender, GmasParameterChangedEventArgs e)
        {
            // Keeps the cache in step with a single-parameter change. The four user-unit
            // parameters are then copied to the axis whose name equals the event's group name.
            ParameterContainer.UpdateParamByFullName(e.GroupName, e.ParameterNumber, e.ParameterArrIndex, e.NewValue);

            if (e.ParameterNumber == (uint)MMC_PARAMETER_LIST_ENUM.DRIVE_UU_DISPLAY_POSITION_TYPE)
            {
                TargetModel target = Axes.FirstOrDefault(ax => ax.Name == e.GroupName);
                if (target != null)
                {
                    (target as GMASNetworkTargetModel).PositionDisplayUnits = (PositionDisplayUnits)(Convert.ToInt32(e.NewValue));
                }
            }
            else if (e.ParameterNumber == (uint)MMC_PARAMETER_LIST_ENUM.DRIVE_UU_DISPLAY_VELOCITY_TYPE)
            {
                TargetModel target = Axes.FirstOrDefault(ax => ax.Name == e.GroupName);
                if (target != null)
                {
                    (target as GMASNetworkTargetModel).VelocityDisplayUnits = (VelocityDisplayUnits)(Convert.ToInt32(e.NewValue));
                }
            }
            else if (e.ParameterNumber == (uint)MMC_PARAMETER_LIST_ENUM.DRIVE_UU_POSITION_SHIFT)
            {
                TargetModel target = Axes.FirstOrDefault(ax => ax.Name == e.GroupName);
                if (target != null)
                {
                    (target as GMASNetworkTargetModel).PositionUserUnitsFactor = (Double)e.NewValue;
                }
            }
            else if (e.ParameterNumber == (uint)MMC_PARAMETER_LIST_ENUM.DRIVE_UU_VELOCITY_SHIFT)
            {
                TargetModel target = Axes.FirstOrDefault(ax => ax.Name == e.GroupName);
                if (target != null)
                {
                    (target as GMASNetworkTargetModel).VelocityUserUnitsFactor = (Double)e.NewValue;
                }
            }
            
        }

        public object GetBestParameterValue(string axisName,
                                            MaestroParameter param, bool isGroup)
        {
            // Reads the cache first: a cached single value or array is returned as it is.
            // Otherwise, when connected, the value is read from the device, cached and returned.
            // When offline, the personality default is cached and returned. A failed online read
            // returns the GMAS_ERROR object instead of a value and caches nothing, so callers must
            // check the result type.
            var parameterName = param.ParameterName;
            uint parameterNumber = (uint)param.eNumNumber;

            GroupTypeAndParametersContainer dic;
            // A missing per-name dictionary is created with the Axis group type, including for
            // group names and "Global".
            if (!ParameterContainer.Parameters.ContainsKey(axisName))
            {
                dic = new GroupTypeAndParametersContainer
                {
                    Parameters = new Dictionary<string, UploadedParameterBase>(),
                    ParametersGroupType = ParametersGroupType.Axis
                };                
                ParameterContainer.Parameters.Add(axisName, dic);
            }
            else
            {
                dic = ParameterContainer.Parameters[axisName];
            }
            
            if (dic.Parameters.ContainsKey(parameterName))
            {

                if (dic.Parameters[parameterName] is UploadedParameterSingle)
                {
                    return (dic.Parameters[parameterName] as UploadedParameterSingle).Value;
                }
                else if (dic.Parameters[parameterName] is UploadedParameterArray)
                {
                    return (dic.Parameters[parameterName] as UploadedParameterArray).Values;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                if (Connected)
                {                
                    object paramValue = 0;
                    var gErr = new GMAS_ERROR();
                    // Drive object parameters are read over SDO from the named axis with a 5000 ms
                    // timeout, according to the declared value type. Double values are uploaded as
                    // float and then widened.
                    if (param is GMASDriveObjectParameter)
                    {
                        GMASNetworkTargetModel target = GetAxisByName(axisName);
                        if ((target != null) && (target.Axis != null))
                        {
                            try
                            {
                                var driveObject = param as GMASDriveObjectParameter;
                                float f;
                                double d;
                                byte b;
                                short s;
                                ushort us;
                                int i;
                                uint ui;
                                if (driveObject.ValueDataType == typeof(double))
                                {
                                    target.Axis.UploadSDO((ushort)driveObject.ParameterIndex, (byte)driveObject.ParameterSubIndex, out f, 5000);
                                    d = Convert.ToDouble(f);
                                    paramValue = d;
                                }
                                else if (driveObject.ValueDataType == typeof(float))
                                {
                                    target.Axis.UploadSDO((ushort)driveObject.ParameterIndex, (byte)driveObject.ParameterSubIndex, out f, 5000);
                                    paramValue = f;
                                }
                                else if (driveObject.ValueDataType == typeof(byte))
                                {
                                    target.Axis.UploadSDO((ushort)driveObject.ParameterIndex, (byte)driveObject.ParameterSubIndex, out b, 5000);
                                    paramValue = b;
                                }
                                else if (driveObject.ValueDataType == typeof(short))
                                {
                                    target.Axis.UploadSDO((ushort)driveObject.ParameterIndex, (byte)driveObject.ParameterSubIndex, out s, 5000);
                                    paramValue = s;
                                }
                                else if (driveObject.ValueDataType == typeof(ushort))
                                {
                                    target.Axis.UploadSDO((ushort)driveObject.ParameterIndex, (byte)driveObject.ParameterSubIndex, out us, 5000);
                                    paramValue = us;
                                }
                                else if (driveObject.ValueDataType == typeof(int))
                                {
                                    target.Axis.UploadSDO((ushort)driveObject.ParameterIndex, (byte)driveObject.ParameterSubIndex, out i, 5000);
                                    paramValue = i;
                                }
                                else if (driveObject.ValueDataType == typeof(uint))
                                {
                                    target.Axis.UploadSDO((ushort)driveObject.ParameterIndex, (byte)driveObject.ParameterSubIndex, out ui, 5000);
                                    paramValue = ui;
                                }
                                else
                                {
                                    log.Debug(string.Format("The parameter {0}.{1} with invalid type {2}",
                                                            (ushort) driveObject.ParameterIndex,
                                                            (byte) driveObject.ParameterSubIndex,
                                                            driveObject.ValueDataType.Name));
                                }
                            }
                            catch (MMCException exp)
                            {
                                // A library error is recorded with its library code and a
                                // communication-timeout status. Any other MMC error keeps its own
                                // error and status codes. In both cases nothing is cached.
                                if (exp.MMCError == MMCErrors.MMC_LIBRARY_ERROR)
                                {
                                    gErr = new GMAS_ERROR((GMASCommands)exp.CommandID, (int)exp.LibraryError,
                                                                         (int)GALLEREX_MC_MSG_ERROR.COMM_TIMEOUT);
                                }
                                else
                                {
                                    gErr = new GMAS_ERROR((GMASCommands)exp.CommandID, (int)exp.MMCError, (int)exp.Status);
                                }                                
                                log.Error(exp.ToString());
                            }
                        }
                    }
                    else
                    {
                        // Other parameters are read by ValueType: "0" reads a boolean-list
                        // parameter and "1" a numeric one. They come from the global set when the
                        // name is "Global", and from the named axis or group otherwise.
                        switch (param.ValueType)
                        {
                            case "0":
                                {
                                    if (axisName.Equals("Global"))
                                    {
                                        _communication.ReadGlobalBoolParameter(
                                            (MMC_BOOLEAN_PARAMETER_LIST_ENUM) parameterNumber, 0, out var outParamValue,
                                            ref gErr);
                                        paramValue = outParamValue;
                                    }

                                    else
                                    {
                                        _communication.ReadBoolParameterFromAxis(axisName, parameterNumber, 0,
                                                                                 out var outParamValue, ref gErr,
                                                                                 isGroup);
                                        paramValue = outParamValue;
                                    }

                                    break;
                                }
                            case "1":
                                {
                                    if (axisName.Equals("Global"))
                                    {
                                        _communication.ReadGlobalParameter((MMC_PARAMETER_LIST_ENUM) parameterNumber, 0,
                                                                           out var outParamValue, ref gErr);
                                        paramValue = outParamValue;
                                    }
                                    else
                                    {
                                        // Take the parameter from all of array indexes (based on the personality size)
                                        if (param.ArraySize > 1)
                                        {
                                            var dblArray = new Dictionary<int, object>();
                                            // Arrays read indexes 0 to ArraySize - 2 and store
                                            // them under keys 1 to ArraySize - 1. Example:
                                            // ArraySize 4 reads indexes 0, 1 and 2 into keys 1, 2
                                            // and 3.
                                            for (int i = 0; i < param.ArraySize - 1; i++)
                                            {                                                
                                                _communication.ReadParameterFromAxis(axisName,
                                                                                     parameterNumber, i,
                                                                                     out var param_value,
                                                                                     ref gErr, isGroup);
                                                dblArray.Add(i + 1, param_value);
                                            }
                                            paramValue = dblArray;
                                        }
                                        else
                                        {
                                            _communication.ReadParameterFromAxis(axisName,
                                                                                 parameterNumber, 0,
                                                                                 out var param_value,
                                                                                 ref gErr, isGroup);                                           
                                            // A failed single-value read returns its error
                                            // immediately, before anything is cached.
                                            if (gErr.errorID != 0)
                                            {
                                                return gErr;
                                            }
                                            paramValue = param_value;
                                        }
                                    }
                                    break;
                                }
                        }
                    }
                    // Only a read without an error is cached, either as an array of ArraySize - 1
                    // entries or as a single value.
                    if (gErr.errorID == 0)
                    {
                        // Take the parameter from all of array indexes (based on the personality size)
                        if (param.ArraySize > 1)
                        {
                            var uploadedParamArray = new UploadedParameterArray(param.ParameterName,
                                                                                param.eNumNumber,
                                                                                paramValue as Dictionary<int, object>,
                                                                                param.ArraySize - 1);
                            dic.Parameters.Add(parameterName, uploadedParamArray);
                        }
                        else
                        {
                            var uploadedParam = new UploadedParameterSingle(param.ParameterName, param.eNumNumber,
                                                                            paramValue);
                            dic.Parameters.Add(parameterName, uploadedParam);
                        }
                        return paramValue;
                    }
                    return gErr;                
                }
                else
                {
                    // return default value, when we are offline so will have something to return
                    if (param.ArraySize > 1)
                    {
                        // Offline, the personality default fills every array slot, keyed from 1.
                        // It is cached like a real read, so it is served from the cache until the
                        // cache is cleared, which Connect does.
                        var dblArray = new Dictionary<int, object>();
                        for (int i = 0; i < param.ArraySize - 1; i++)
                        {
                            dblArray.Add(i + 1, param.Default);
                        }
                        var uploadedParamArray = new UploadedParameterArray(param.ParameterName,
                                                                            param.eNumNumber,
                                                                            dblArray,
                                                                            param.ArraySize - 1);
                        dic.Parameters.Add(parameterName, uploadedParamArray);
                        return dblArray;
                    }
                    var uploadedParam = new UploadedParameterSingle(param.ParameterName, param.eNumNumber, param.Default);
                    dic.Parameters.Add(parameterName, uploadedParam);
                    return param.Default;
                }
            }
        }

        public object ReadParameterValue(  string axisName, MaestroParameter param, bool isGroup)
        {
            // Makes the same device reads as GetBestParameterValue but bypasses the cache and
            // stores no values; it only ensures the per-name dictionary exists. The return value
            // is the GMAS_ERROR left by the reads, or a new one when disconnected.
            uint parameterNumber = (uint)param.eNumNumber;

            GroupTypeAndParametersContainer dic;
            if (!ParameterContainer.Parameters.ContainsKey(axisName))
            {
                dic = new GroupTypeAndParametersContainer
                {
                    Parameters = new Dictionary<string, UploadedParameterBase>(),
                    ParametersGroupType = ParametersGroupType.Axis
                };
                ParameterContainer.Parameters.Add(axisName, dic);
            }
            else
            {
                dic = ParameterContainer.Parameters[axisName];
            }
            {
                var gErr = new GMAS_ERROR();
                if (Connected)
                {
                    if (param is GMASDriveObjectParameter)
                    {
                        GMASNetworkTargetModel target = this.GetAxisByName(axisName);
                        if (target != null && target.Axis != null)
                        {
                            try
                            {
                                var driveObject = param as GMASDriveObjectParameter;
                                if (driveObject.ValueDataType == typeof (double))
                                {
                                    float f;
                                    target.Axis.UploadSDO((ushort)driveObject.ParameterIndex, (byte)driveObject.ParameterSubIndex, out f, 5000);
                                    double d = Convert.ToDouble(f);
                                }
                                else if (driveObject.ValueDataType == typeof (float))
                                {
                                    float f;
                                    target.Axis.UploadSDO((ushort)driveObject.ParameterIndex, (byte)driveObject.ParameterSubIndex, out f, 5000);
                                }
                                else if (driveObject.ValueDataType == typeof (byte))
                                {
                                    byte b;
                                    target.Axis.UploadSDO((ushort)driveObject.ParameterIndex, (byte)driveObject.ParameterSubIndex, out b, 5000);
                                }
                                else if (driveObject.ValueDataType == typeof (short))
                                {
                                    short s;
                                    target.Axis.UploadSDO((ushort)driveObject.ParameterIndex, (byte)driveObject.ParameterSubIndex, out s, 5000);
                                }
                                else if (driveObject.ValueDataType == typeof (ushort))
                                {
                                    ushort us;
                                    target.Axis.UploadSDO((ushort)driveObject.ParameterIndex, (byte)driveObject.ParameterSubIndex, out us, 5000);
                                }
                                else if (driveObject.ValueDataType == typeof (int))
                                {
                                    int i;
                                    target.Axis.UploadSDO((ushort)driveObject.ParameterIndex, (byte)driveObject.ParameterSubIndex, out i, 5000);
                                }
                                else if (driveObject.ValueDataType == typeof (uint))
                                {
                                    uint ui;
                                    target.Axis.UploadSDO((ushort)driveObject.ParameterIndex, (byte)driveObject.ParameterSubIndex, out ui, 5000);
                                }
                                else
                                {
                                    log.Debug(string.Format("The parameter {0}.{1} with invalid type {2}",
                                                            (ushort)driveObject.ParameterIndex, (byte)driveObject.ParameterSubIndex,
                                                            driveObject.ValueDataType.Name));
                                }
                            }
                            catch (MMCException exp)
                            {
                                if (exp.MMCError == MMCErrors.MMC_LIBRARY_ERROR)
                                    gErr = new GMAS_ERROR((GMASCommands)exp.CommandID, (int)exp.LibraryError, (int)GALLEREX_MC_MSG_ERROR.COMM_TIMEOUT);
                                else
                                    gErr = new GMAS_ERROR((GMASCommands)exp.CommandID, (int)exp.MMCError, (int)exp.Status);
                                log.Error(exp.ToString());
                            }
                        }
                    }
                    else
                    {
                        switch (param.ValueType)
                        {
                            case "0":
                            {
                                if (axisName.Equals("Global"))
                                {
                                    uint outParamValue;
                                    _communication.ReadGlobalBoolParameter(
                                        (MMC_BOOLEAN_PARAMETER_LIST_ENUM) parameterNumber, 0,
                                        out outParamValue, ref gErr);
                                }

                                else
                                {
                                    uint outParamValue;
                                    _communication.ReadBoolParameterFromAxis(axisName, parameterNumber, 0,
                                                                             out outParamValue, ref gErr, isGroup);
                                }

                                break;
                            }
                            case "1":
                            {
                                if (axisName.Equals("Global"))
                                {
                                    double outParamValue;
                                    _communication.ReadGlobalParameter((MMC_PARAMETER_LIST_ENUM)parameterNumber, 0,
                                                                       out outParamValue,
                                                                       ref gErr);
                                }
                                else
                                {
                                    // Take the parameter from all of array indexes (based on the personality size)
                                    if (param.ArraySize > 1)
                                    {
                                        var dblArray = new Dictionary<int, object>();
                                        // Reads indexes 0 to ArraySize - 2, the same range as
                                        // GetBestParameterValue.
                                        for (int i = 0; i < param.ArraySize - 1; i++)
                                        {
                                            double param_value;
                                            _communication.ReadParameterFromAxis(axisName,
                                                                                 parameterNumber, i, out param_value,
                                                                                 ref gErr, isGroup);
                                            dblArray.Add(i + 1, param_value);
                                        }
                                    }
                                    else
                                    {
                                        double param_value;
                                        _communication.ReadParameterFromAxis(axisName,
                                                                             parameterNumber, 0, out param_value,
                                                                             ref gErr, isGroup);
                                        if (gErr.errorID != 0)
                                        {
                                            return gErr;
                                        }
                                    }
                                }
                                break;
                            }
                        }
                    }
                }
                return gErr;
            }
        }

        public GMASNetworkTargetModel GetAxisByName(string axisName)
        {
            // Matches names case-insensitively. When several axes match, the last one wins, and a
            // matching target that is not a GMASNetworkTargetModel gives null.
            GMASNetworkTargetModel result = null;
            foreach (var tm in Axes)
            {
                if (tm != null && string.Equals(tm.Name, axisName, StringComparison.InvariantCultureIgnoreCase))
                {
                    result = tm as GMASNetworkTargetModel;
                }
            }
            return result;
        }
    }
}
