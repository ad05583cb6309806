/*
 * Backs a WPF tool that shows a live status grid for the devices on the network of the selected
 * Maestro target, and exposes commands to reset errors and counters or restart the controller.
 * When the tool becomes visible, or the selected target changes, InitializeTool builds the device
 * list and loads the per-target column settings, falling back to defaults, then starts the polling
 * task. DeinitializeTool undoes these steps: it saves the settings, destroys the task and clears
 * the bulk-read setup. Communication, version and property events from the target stop, restart or
 * rebuild the task and the bulk-read lists while the tool is attached. The grid columns are built
 * in code from the saved column headers. Only a window of devices, set by a starting number and a
 * count, is displayed and polled.
 */
namespace SyreLio.MaestroStatusViewer.ViewModel
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using Common.Logging;
    using GalaSoft.MvvmLight.Command;
    using Microsoft.Practices.Prism.Events;
    using SyreLio.Core.Base.Prism;
    using SyreLio.Core.Base.Threading;
    using SyreLio.Core.Model;
    using SyreLio.Core.UI.WPF.Converters;
    using SyreLio.Core.Controls.Tools;
    using SyreLio.Core.Base.Strings;
    using SyreLio.Tools.Model;
    using SyreLio.Settings.Model;
    using SyreLio.Settings.Model.ToolSettings;
    using SyreLio.Target.Model;
    using SyreLio.Target.Model.TargetDevices;
    using DraleLix.GMAS.MMCLibDotNET;
    using SyreLio.Main.Model;
    using SyreLio.Communication.Base;
    using SyreLio.Workspace.Action;
    using SyreLio.Workspace.Action.ErrorHandling;
    using SyreLio.Workspace.Command;
    using SyreLio.Controller.Command;
    using SyreLio.Controller.Action;
    using SyreLio.View.Tools.GMAS;
    using SyreLio.MaestroStatusViewer.Model;
    using SyreLio.MaestroStatusViewer.ViewModel.Properties;
    using SyreLio.MaestroStatusViewer.ViewModel.Workthread;
    using SyreLio.MaestroStatusViewer.ViewModel.Columns;
    using SyreLio.MaestroStatusViewer.ViewModel.Settings;
    using Path = System.IO.Path;

    /// <summary>
    /// Registers itself in several roles. It is the owner passed to DeviceStatusRuntimeTask, it is
    /// passed as the statistics owner only for an EtherCAT Maestro, and it is added to the shared
    /// MaestroBulkReadingThread instance while visible. Most state belongs to the target the tool
    /// is currently initialized for, and is rebuilt when that target changes.
    /// </summary>
    public class MaestroStatusViewerToolModel : ToolModel, IComStatisticsOwner, IDeviceStatusCollectionOwner, IBulkReadDesigner, IMaestroCommander
    {
        #region Constants

        /// <summary>
        /// Fallback for MaxNumberOfDevices when there is no target or device list and after the
        /// bulk-read setup is removed. It is also the initial value of the remembered valid device
        /// count that OnSetDisplayedDevices restores.
        /// </summary>
        public const uint MaxBulkReadDef = 43;

        /// <summary>
        /// PrepareColumns picks the double height when ColumnHelper.NeedDoubleHeaderHeight reports
        /// it for the configured columns, and the single height otherwise. The constructor starts
        /// with the single height.
        /// </summary>
        public const double HeaderHeightSingle = 20;
        public const double HeaderHeightDouble = 40;

        public const double PortColumnWidth = 90;
        /// <summary>
        /// Fixed width and minimum width of the input and output port template columns. The three
        /// star-sized sub-columns inside those templates split this width equally.
        /// </summary>
        public const double PortsColumnWidth = 273;

        /// <summary>
        /// Minimum width for most generated columns. The device-number, PLC-status, motor-status
        /// and port columns set their own minimums instead.
        /// </summary>
        public const double MinColumnWidth = 50;

        /// <summary>
        /// Per-target settings file name, and the name it is renamed to before each save so that
        /// the previous copy survives a failed write.
        /// </summary>
        public const string ConfigFile = "MaestroStatusViewer.xml";
        public const string ConfigFileBack = "MaestroStatusViewer.bak";

        /// <summary>
        /// HelpKey returns HelpKeyFloating when the tool is floating and HelpKeyMain otherwise.
        /// </summary>
        public const string HelpKeyMain = "MaestroStatusViewer";
        public const string HelpKeyFloating = "MaestroStatusViewerFloating";
        public const string HelpKeyInterface = "MaestroStatusViewerInterface";
        public const string HelpKeyActivation = "MaestroStatusViewerActivating";
        public const string HelpKeyColumnEditor = "MaestroStatusViewerColumnEditor";

        /// <summary>
        /// Compared with the FunctionID of asynchronous communication events in
        /// OnMaestroAsyncEvent, to recognise the completion of the reset-system-errors request sent
        /// by OnResetErrorCounters.
        /// </summary>
        const int ResetSystemErrorsFunctionId = 19;

        #endregion

        #region Public methods

        /// <summary>
        /// Builds a default columns file name: with no target it returns "Columns.xml", and for a
        /// target named M1 it returns "M1_Columns.xml".
        /// </summary>
        public static string ConfigFileDefault(MaestroTargetModel maestro)
        {
            return maestro == null ? "Columns.xml" : maestro.Name + "_Columns.xml";
        }

        #endregion

        #region Fields

        /// <summary>
        /// Created lazily by StartTask and set back to null only by StopTask(true). A non-null but
        /// stopped task can therefore be restarted after a disconnect.
        /// </summary>
        DeviceStatusRuntimeTask _runtimeTask;
        MMCComStatisticsEx _comStatistics;
        /// <summary>
        /// Every device status for the current target, in network order.
        /// UpdateDisplayedStatusCollection flags the displayed ones and copies them into the
        /// displayed collection.
        /// </summary>
        DeviceStatusCollection _statusCollection;
        /// <summary>
        /// Window of _statusCollection chosen by StartingDeviceNumber and NumberOfDevices. It is
        /// rebuilt as a new collection rather than edited in place.
        /// </summary>
        DeviceStatusCollection _statusCollectionDisplayed;
        ObservableCollection<DataGridColumn> _statusCollectionColumns;
        /// <summary>
        /// Null means not prepared or not available. The public getters call the matching Prepare
        /// method when they find null.
        /// </summary>
        List<TargetModel> _bulkReadConfig;
        List<BulkReadParam> _bulkReadParams;
        NetworkStatusViewModel _networkStatus;
        FontSize _fontSize;
        uint _maxNumberOfDevices = MaxBulkReadDef;
        double _headerHeight;
        uint _startingDeviceNumber;
        uint _numberOfDevices;
        /// <summary>
        /// Last device count and starting number that passed
        /// CheckDisplayedDevicesCommandAccessibility. OnSetDisplayedDevices falls back to this pair
        /// when the edited values are out of range.
        /// </summary>
        uint _startingDeviceNumberPrev = 1;
        uint _numberOfDevicesPrev = MaxBulkReadDef;
        /// <summary>
        /// Highest valid one-based starting number. It is recomputed whenever NumberOfDevices or
        /// MaxNumberOfDevices is assigned.
        /// </summary>
        uint _maxStartingDeviceNumber;
        bool _resetErrorsCommandEnabled;
        bool _restartMaestroCommandEnabled;
        bool _resetErrorCountersCommandEnabled;
        bool _setDisplayedDevicesCommandEnabled;
        bool _resetOrderCommandEnabled;
        /// <summary>
        /// Name of the target the tool is currently set up for, or empty. InitializeTool compares
        /// against it so that a second call for the same target does nothing.
        /// </summary>
        string _initializedForTarget = string.Empty;
        /// <summary>
        /// Cached tool settings. The SettingsModel getter resolves it from the application settings
        /// on first use.
        /// </summary>
        MaestroStatusViewerToolSettingsModel _settingsModel;

        static readonly ILog Log = LogManager.GetLogger(typeof(MaestroStatusViewerToolModel));

        #endregion

        #region Constructors

        /// <summary>
        /// NetworkStatus is assigned before FontSize because the FontSize setter forwards the value
        /// to NetworkStatus. Commands are created last, so they exist before any view binds to
        /// them.
        /// </summary>
        public MaestroStatusViewerToolModel()
        {
            Name = Resources.Maestro_Status_Viewer_Name;
            NetworkStatus = new NetworkStatusViewModel(this);
            FontSize = FontSize.Medium;
            HeaderHeight = HeaderHeightSingle;
            InitCommands();
        }

        #endregion

        #region Commands initializations

        /// <summary>
        /// Each command is a parameterless RelayCommand. Whether it is enabled is published through
        /// separate *CommandEnabled properties rather than through CanExecute.
        /// </summary>
        void InitCommands()
        {
            ResetErrorsCommand = new RelayCommand(OnResetErrors);
            RestartMaestroCommand = new RelayCommand(OnRestartMaestro);
            ResetErrorCountersCommand = new RelayCommand(OnResetErrorCounters);
            SetDisplayedDevicesCommand = new RelayCommand(OnSetDisplayedDevices);
            ResetOrderCommand = new RelayCommand(OnResetOrder);
        }

        #endregion

        #region Target initializations and deinitializations

        /// <summary>
        /// Sets the tool up for one target. Target names are compared case-insensitively, so a null
        /// target or the target already set up returns at once without resubscribing. Device
        /// statuses come from the workspace when the target has no axes, and from the target's own
        /// network list otherwise.
        /// </summary>
        void InitializeTool(MaestroTargetModel maestro)
        {
            if (maestro == null || String.Compare(maestro.Name, _initializedForTarget, StringComparison.InvariantCultureIgnoreCase) == 0)
                return;
            //
            var targets = maestro.Axes == null || maestro.Axes.Count == 0 ?
                        MaestroTargetHelper.GetNetworkTargetsFromWorkspace(maestro) : maestro.GetNetworkTargets();
            //
            StatusCollection = DeviceStatusCollection.CreateInstance(targets);
            // A missing or unreadable settings file leads to defaults. The device count is passed,
            // or UInt32.MaxValue when the list is empty, which tells GetDefaultSettings to use
            // MaxNumberOfDevices; at this point that is still the value left from before this
            // call.
            if (!LoadConfigurationFile(maestro))
                ApplyDefaultConfiguration(maestro, StatusCollection.Count > 0 ? (uint)StatusCollection.Count : UInt32.MaxValue);
            //
            UpdateMaxDevicesNumber();
            // The maximum device count is updated before the displayed window is rebuilt. The
            // command checks run after both, so they see the final range.
            UpdateDisplayedStatusCollection();
            //
            NetworkStatus.UpdaetMasterDiagnosticState(null);
            // 
            CheckDisplayedDevicesCommandAccessibility();
            CheckResetOrderCommandAccessibility();
            //
            CheckMaestroCommandsAccessibility();
            //
            OnPropertyChanged("IsEtherCAT");
            //
            StartTask(maestro);
            //
            maestro.CommunicationEvent += OnCommEvent;
            // These subscriptions, together with CommunicationEvent above, are removed in
            // DeinitializeTool. The target name is recorded only after the task has been started
            // and the handlers attached.
            maestro.VersionChanged += OnVersionEvent;
            maestro.PropertyChanged += OnPropertyEvent;            
            //
            _initializedForTarget = maestro.Name;
        }

        /// <summary>
        /// Handlers are detached first, so a communication event arriving during teardown cannot
        /// reach OnCommEvent and start the task again. The settings are saved before the task is
        /// destroyed and the bulk-read lists are cleared. A null target only clears the recorded
        /// name.
        /// </summary>
        void DeinitializeTool(MaestroTargetModel maestro)
        {
            // Without a target there is nothing to unsubscribe or save, but clearing the name lets
            // the next InitializeTool call run in full.
            if (maestro == null)
            {
                _initializedForTarget = string.Empty;
                return;
            }
            //
            maestro.CommunicationEvent -= OnCommEvent;
            maestro.VersionChanged -= OnVersionEvent;
            maestro.PropertyChanged -= OnPropertyEvent;
            //
            SaveConfigurationFile(maestro);
            //
            StopTask(true);
            //
            RemoveBulkRead(maestro);
            //
            _initializedForTarget = string.Empty;
        }

        /// <summary>
        /// Creates the runtime task once per target, polling this model at the given interval. The
        /// task is started only when the target is connected and the task is not already running,
        /// so calling this repeatedly is harmless.
        /// </summary>
        public void StartTask(MaestroTargetModel maestro)
        {
            if (maestro == null) return;
            //
            if (_runtimeTask == null)
                _runtimeTask = new DeviceStatusRuntimeTask(maestro, this, maestro.IsEthercatMaestro() ? this : (IComStatisticsOwner)null, 300);
            //
            if (maestro.Connected && _runtimeTask.IsNotRunning)
                _runtimeTask.StartTask();
        }

        /// <summary>
        /// With destroy false the task object is kept for a later StartTask. With destroy true the
        /// reference is dropped, so the next StartTask builds a new task.
        /// </summary>
        public void StopTask(bool destroy)
        {
            // When the task is not running and is being destroyed, the status collection is
            // disposed here directly. When it is running, the task's own StopTask(destroy) is
            // called instead.
            if (_runtimeTask == null) return;
            //
            if (_runtimeTask.IsRunning)
            {
                // The stop request is followed by WaitTask. Callers that rebuild the bulk-read
                // lists or the displayed window after StopTask do so only after the task has been
                // waited on.
                _runtimeTask.StopTask(destroy);
                _runtimeTask.WaitTask();
            }
            else if (destroy && StatusCollection != null)
                StatusCollection.Dispose();
            //
            if (destroy)
                _runtimeTask = null;
        }

        /// <summary>
        /// True only while a task object exists and reports it is running. OnVersionEvent uses it
        /// to decide whether to restart the task.
        /// </summary>
        public bool IsTaskStarted
        {
            get
            {
                return _runtimeTask != null && _runtimeTask.IsRunning;
            }
        }

        /// <summary>
        /// Handles a target switch: the old target is torn down first and the new one set up after
        /// it. Either side may be a non-Maestro target, in which case the cast yields null and that
        /// step does nothing.
        /// </summary>
        void SelectedTargetChangingOccure(object sender, TargetSelectionEventArgs args)
        {
            if (args == null) return;
            if (args.OldTarget != null)
                DeinitializeTool(args.OldTarget as MaestroTargetModel);
            if (args.NewTarget != null)
            {
                InitializeTool(args.NewTarget as MaestroTargetModel);
                // Runs again after InitializeTool because InitializeTool returns early when the
                // new target has the same name. This keeps the command states current even in that
                // case.
                CheckMaestroCommandsAccessibility();
            }
        }

        /// <summary>
        /// Becoming visible sets the tool up for the current target and subscribes to target
        /// switches. Becoming hidden reverses these steps in the opposite order. The base handler
        /// runs last in both cases.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            if (Visible)
            {
                InitializeTool(Maestro);
                //
                SelectedTargetChanged += SelectedTargetChangingOccure;
                // After registering, the shared bulk-reading thread is woken so that it picks up
                // this tool without waiting for its sleep to end.
                MaestroBulkReadingThread.Instance.AddToolModel(this);
                MaestroBulkReadingThread.Instance.WakeThreadFromSleep();
            }
            else
            {
                // The tool leaves the shared bulk-reading thread before it is torn down, so the
                // thread does not work with a tool whose bulk-read lists are being cleared.
                MaestroBulkReadingThread.Instance.RemoveToolModel(this);
                SelectedTargetChanged -= SelectedTargetChangingOccure;
                DeinitializeTool(Maestro);
            }
            //
            base.OnVisibleChanged(e);
        }

        /// <summary>
        /// Deactivation only tears down the current target. It does not unsubscribe from target
        /// switches or leave the bulk-reading thread; those are handled in OnVisibleChanged.
        /// </summary>
        public override void Deactivate()
        {
            DeinitializeTool(Maestro);
        }

        /// <summary>
        /// Keeps the task, the bulk-read lists and the command states in step with the target's
        /// connection. Events not listed in the switch are ignored.
        /// </summary>
        void OnCommEvent(object sender, CommunicationEventArgs args)
        {
            if (args == null) return;
            //
            switch (args.CommunicationEventType)
            {
                // The displayed window is rebuilt before PrepareBulkRead, because
                // PrepareBulkReadConfig builds its target list from StatusCollectionDisplayed.
                // That list is empty until the target reports Connected.
                case CommunicationEventType.Connect:
                    UpdateDisplayedStatusCollection();
                    CheckDisplayedDevicesCommandAccessibility();
                    CheckResetOrderCommandAccessibility();
                    CheckMaestroCommandsAccessibility();
                    PrepareBulkRead(Maestro);
                    UpdateMaxDevicesNumber();
                    StartTask(Maestro);
                    break;
                // PrepareBulkRead runs while disconnected, so both bulk-read lists become null.
                // UpdateMaxDevicesNumber then falls back to the full device count, and the cached
                // device data is cleared before the task stops without being destroyed.
                case CommunicationEventType.Disconnect:
                    CheckDisplayedDevicesCommandAccessibility();
                    CheckResetOrderCommandAccessibility();
                    CheckMaestroCommandsAccessibility();
                    PrepareBulkRead(Maestro);
                    UpdateMaxDevicesNumber();
                    ResetStatusCollectionDataToDefault();
                    NetworkStatus.UpdaetMasterDiagnosticState(null);
                    StopTask(false);
                    break;
                // Stops the task, without destroying it, while the target is being configured.
                // ConfigurationEnd, ConfigurationCancel and ConfigurationError only stop it as
                // well; the task starts again on DownloadFinish, UploadFinish or Connect.
                case CommunicationEventType.BeforeConfigurationStart:
                    StopTask(false);
                    break;
                case CommunicationEventType.ConfigurationEnd:
                    StopTask(false);
                    break;
                case CommunicationEventType.ConfigurationCancel:
                case CommunicationEventType.ConfigurationError:
                    StopTask(false);
                    break;
                // After a transfer the command states are refreshed and the task is started again.
                // StartTask only starts it when the target is connected.
                case CommunicationEventType.DownloadFinish:
                case CommunicationEventType.UploadFinish:
                    CheckDisplayedDevicesCommandAccessibility();
                    CheckResetOrderCommandAccessibility();
                    CheckMaestroCommandsAccessibility();
                    StartTask(Maestro);
                    break;
            }
        }

        /// <summary>
        /// A firmware version change can change the bulk-read mode, so both lists are rebuilt. If
        /// the task was running it is stopped around the rebuild and started again; a stopped task
        /// stays stopped.
        /// </summary>
        void OnVersionEvent(object sender, EventArgs e)
        {
            var needStart = IsTaskStarted;
            if (needStart)
                StopTask(false);
            PrepareBulkRead(Maestro);
            if (needStart)
                StartTask(Maestro);
        }

        /// <summary>
        /// Only FreeAxesNumForBulkRead is handled, because UpdateMaxDevicesNumber depends on it.
        /// </summary>
        void OnPropertyEvent(object sender, PropertyChangedEventArgs e)
        {
            if (e == null) return;
            switch (e.PropertyName)
            {
                case "FreeAxesNumForBulkRead":
                    UpdateMaxDevicesNumber();
                    break;
            }
        }

        #endregion

        #region Properties

        // Settings
        public MaestroStatusViewerSettings Settings { get; private set; }

        // Tool Settings
        public override ToolSettingsModel SettingsModel
        {
            // On first use, looks up this tool's settings in the application settings by ID. If
            // there are none, it creates them, resets their folders from the user-file settings
            // and stores them back, so later reads find the same instance.
            get 
            {
                if (_settingsModel == null)
                {
                    SettingsModel appModel = EASApplicationContext.Instance.CurrentSettingsModel;
                    if (appModel.ToolSettings.ContainsKey(ID))
                        _settingsModel = appModel.ToolSettings[ID] as MaestroStatusViewerToolSettingsModel;
                    else
                    {
                        _settingsModel = new MaestroStatusViewerToolSettingsModel();
                        _settingsModel.ResetFolders(appModel.UserFilesSettings);
                        appModel.ToolSettings[ID] = _settingsModel;
                    }
                }
				return _settingsModel;
            }
            // The assigned value is cast with as. A value of another type leaves the cache null,
            // and the next get resolves it again from the application settings.
            set { _settingsModel = value as MaestroStatusViewerToolSettingsModel; } 
        }

        // Path Properties
        /// <summary>
        /// Get the last location path from tool settings
        /// </summary>
        public string LoadSavePath
        {
            // Falls back to the application base directory when the tool settings have no saved
            // path. For example, an empty LoadSavePath yields
            // AppDomain.CurrentDomain.BaseDirectory.
            get 
            { 
                return (SettingsModel == null || String.IsNullOrEmpty(SettingsModel.LoadSavePath)) ? 
                    AppDomain.CurrentDomain.BaseDirectory : SettingsModel.LoadSavePath;
            }
        }

        /// <summary>
        /// Null when nothing is selected or the selected target is not a Maestro. Most methods
        /// below check for this.
        /// </summary>
        public MaestroTargetModel Maestro
        {
            get
            {
                return SelectedTarget as MaestroTargetModel;
            }
        }

        /// <summary>
        /// Raised as changed by InitializeTool after a target is set up, so bindings to IsEtherCAT
        /// read the new target.
        /// </summary>
        public bool IsEtherCAT
        {
            get
            {
                return SelectedTarget != null && SelectedTarget.IsEthercatMaestro();
            }
        }

        /// <summary>
        /// Simply the negation of IsEtherCAT, so it is also true when no target is selected.
        /// </summary>
        public bool IsCAN
        {
            get
            {
                return !IsEtherCAT;
            }
        }

        /// <summary>
        /// Reads the live connection state of the target each time. It is used to decide whether to
        /// stop and restart the task around edits to the device window.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return Maestro != null && Maestro.Connected;
            }
        }

        public double HeaderHeight
        {
            get { return _headerHeight; }
            set
            {
                // The change notification is skipped for differences of 0.1 or less. Setting 20.05
                // over 20 changes nothing, while setting 40 over 20 updates the value and
                // notifies.
                if (Math.Abs(_headerHeight - value) > 0.1)
                {
                    _headerHeight = value;
                    OnPropertyChanged("HeaderHeight");
                }
            }
        }

        /// <summary>
        /// Forwards the size to NetworkStatus so both views use the same font. The generated column
        /// headers pick it up through their bindings to DataContext.FontSize.
        /// </summary>
        public FontSize FontSize
        {
            get { return _fontSize; }
            set
            {
                if (_fontSize != value)
                {
                    _fontSize = value;
                    NetworkStatus.FontSize = value;
                    OnPropertyChanged("FontSize");
                }
            }
        }

        /// <summary>
        /// No equality check: every assignment raises the change, including the one in the
        /// constructor.
        /// </summary>
        public NetworkStatusViewModel NetworkStatus
        {
            get { return _networkStatus; }
            set
            {
                _networkStatus = value;
                OnPropertyChanged("NetworkStatus");
            }
        }

        /// <summary>
        /// The value is stored and announced only when it changes. In that case
        /// UpdateToolModelUIEvent is also published with this model, so other parts of the UI
        /// refresh. The other command-enabled properties follow the same pattern.
        /// </summary>
        public bool ResetErrorCountersCommandEnabled
        {
            get
            {
                return _resetErrorCountersCommandEnabled;
            }
            set
            {
                if (_resetErrorCountersCommandEnabled != value)
                {
                    _resetErrorCountersCommandEnabled = value;
                    OnPropertyChanged("ResetErrorCountersCommandEnabled");
                    // Update tool internal UI.
                    Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(this);
                }
            }
        }

        public bool ResetErrorsCommandEnabled
        {
            get
            {
                return _resetErrorsCommandEnabled;
            }
            set
            {
                if (_resetErrorsCommandEnabled != value)
                {
                    _resetErrorsCommandEnabled = value;
                    OnPropertyChanged("ResetErrorsCommandEnabled");
                    // Update tool internal UI.
                    Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(this);
                }
            }
        }

        public bool RestartMaestroCommandEnabled
        {
            get
            {
                return _restartMaestroCommandEnabled;
            }
            set
            {
                if (_restartMaestroCommandEnabled != value)
                {
                    _restartMaestroCommandEnabled = value;
                    OnPropertyChanged("RestartMaestroCommandEnabled");
                    // Update tool internal UI.
                    Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(this);
                }
            }
        }

        /// <summary>
        /// The setter is protected because the value is derived.
        /// CheckDisplayedDevicesCommandAccessibility computes it from the device-window properties.
        /// </summary>
        public bool SetDisplayedDevicesCommandEnabled
        {
            get
            {
                return _setDisplayedDevicesCommandEnabled;
            }
            protected set
            {
                if (_setDisplayedDevicesCommandEnabled != value)
                {
                    _setDisplayedDevicesCommandEnabled = value;
                    OnPropertyChanged("SetDisplayedDevicesCommandEnabled");
                    // Update tool internal UI.
                    Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(this);
                }
            }
        }

        public bool ResetOrderCommandEnabled
        {
            get
            {
                return _resetOrderCommandEnabled;
            }
            protected set
            {
                if (_resetOrderCommandEnabled != value)
                {
                    _resetOrderCommandEnabled = value;
                    OnPropertyChanged("ResetOrderCommandEnabled");
                    // Update tool internal UI.
                    Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(this);
                }
            }
        }

        /// <summary>
        /// Replacing the collection raises the change but does not rebuild the displayed window.
        /// InitializeTool calls UpdateDisplayedStatusCollection for that.
        /// </summary>
        public DeviceStatusCollection StatusCollection
        {
            get
            {
                return _statusCollection;
            }
            protected set
            {
                _statusCollection = value;
                OnPropertyChanged("StatusCollection");
            }
        }

        /// <summary>
        /// Public setter, raised on every assignment. UpdateDisplayedStatusCollection is the only
        /// writer in this class.
        /// </summary>
        public DeviceStatusCollection StatusCollectionDisplayed
        {
            get
            {
                return _statusCollectionDisplayed;
            }
            set
            {
                _statusCollectionDisplayed = value;
                OnPropertyChanged("StatusCollectionDisplayed");
            }
        }

        /// <summary>
        /// Walks the whole device list, sets IsDisplayed on each entry, and collects the displayed
        /// ones into a new collection that replaces the old one. With no device list the result is
        /// an empty collection.
        /// </summary>
        public void UpdateDisplayedStatusCollection()
        {
            var displayed = new DeviceStatusCollection(false);
            if (StatusCollection != null)
                for (int i = 0; i < StatusCollection.Count; i++)
                {
                    // The window uses zero-based indices. For example, StartingDeviceNumber 3
                    // gives StartingDeviceNumberReal 2, and with NumberOfDevices 4 this displays
                    // indices 2 to 5, the third to sixth devices.
                    StatusCollection[i].IsDisplayed = i >= StartingDeviceNumberReal && i < StartingDeviceNumberReal + NumberOfDevices;
                    if (StatusCollection[i].IsDisplayed)
                        displayed.Add(StatusCollection[i]);
                }
            StatusCollectionDisplayed = displayed;
        }

        /// <summary>
        /// Calls ResetDataToDefault on every device, displayed or not, so stale values are not
        /// shown after a disconnect.
        /// </summary>
        public void ResetStatusCollectionDataToDefault()
        {
            if (StatusCollection == null)
                return;
            foreach (var status in StatusCollection)
                status.ResetDataToDefault();
        }

        /// <summary>
        /// Sets the upper limit for NumberOfDevices. Without a target or devices it is 43, and
        /// while disconnected it is the device count. While connected it is limited by the free
        /// bulk-read axes plus the axis references already in the bulk-read configuration, and
        /// never exceeds the device count.
        /// </summary>
        public void UpdateMaxDevicesNumber()
        {
            if (Maestro == null || StatusCollection == null || StatusCollection.Count == 0)
            {
                MaxNumberOfDevices = MaxBulkReadDef;
                return;
            }
            //
            var devicesNum = (uint)StatusCollection.Count;
            // While disconnected there is no bulk-read limit to respect. For example, with 20
            // devices the maximum becomes 20.
            if (!Maestro.Connected)
            {
                MaxNumberOfDevices = devicesNum;
                return;
            }
            //
            var needParamsNum = (uint)Math.Max(Maestro.FreeAxesNumForBulkRead, 0);
            var axisRefsNum = (uint)MaestroTargetHelper.GetAxisRefsNumFromBulkReadConfig(Maestro);
            // With 20 devices: 5 free axes and 8 axis references give min(13, 20) = 13; no free
            // axes and 8 references give 8; no references and 5 free axes give 5. Zero in both
            // gives 0, which disables ResetOrderCommand.
            if (axisRefsNum > 0)
                MaxNumberOfDevices = needParamsNum > 0 ? Math.Min(needParamsNum + axisRefsNum, devicesNum) : Math.Min(axisRefsNum, devicesNum);
            else 
                MaxNumberOfDevices = Math.Min(needParamsNum, devicesNum);

        }

        /// <summary>
        /// No equality check, so each assignment recomputes MaxStartingDeviceNumber, rechecks both
        /// commands and raises the change.
        /// </summary>
        public uint NumberOfDevices
        {
            get
            {
                return _numberOfDevices;
            }
            set
            {
                _numberOfDevices = value;
                // The highest start that still fits the window. For example, with a maximum of 43
                // and 10 devices it is 34, so a start of 34 shows devices 34 to 43.
                MaxStartingDeviceNumber = Math.Max(1, MaxNumberOfDevices - NumberOfDevices + 1);
                CheckDisplayedDevicesCommandAccessibility();
                CheckResetOrderCommandAccessibility();
                OnPropertyChanged("NumberOfDevices");
            }
        }

        /// <summary>
        /// Recomputes the same starting limit as NumberOfDevices, so changing the maximum can
        /// enable or disable SetDisplayedDevicesCommand without any user edit.
        /// </summary>
        public uint MaxNumberOfDevices
        {
            get
            {
                return _maxNumberOfDevices;
            }
            set
            {
                _maxNumberOfDevices = value;
                MaxStartingDeviceNumber = Math.Max(1, MaxNumberOfDevices - NumberOfDevices + 1);
                CheckDisplayedDevicesCommandAccessibility();
                CheckResetOrderCommandAccessibility();
                OnPropertyChanged("MaxNumberOfDevices");
            }
        }

        /// <summary>
        /// Also raises StartingDeviceNumberReal, which is derived from this value and has no setter
        /// of its own.
        /// </summary>
        public uint StartingDeviceNumber
        {
            get
            {
                return _startingDeviceNumber;
            }
            set
            {
                _startingDeviceNumber = value;
                CheckDisplayedDevicesCommandAccessibility();
                CheckResetOrderCommandAccessibility();
                OnPropertyChanged("StartingDeviceNumber");
                OnPropertyChanged("StartingDeviceNumberReal");
            }
        }

        /// <summary>
        /// Assigned only from the NumberOfDevices and MaxNumberOfDevices setters. It bounds the
        /// value CheckDisplayedDevicesCommandAccessibility accepts for StartingDeviceNumber.
        /// </summary>
        public uint MaxStartingDeviceNumber
        {
            get
            {
                return _maxStartingDeviceNumber;
            }
            set
            {
                _maxStartingDeviceNumber = value;
                CheckDisplayedDevicesCommandAccessibility();
                CheckResetOrderCommandAccessibility();
                OnPropertyChanged("MaxStartingDeviceNumber");
            }
        }

        /// <summary>
        /// Zero-based index of the first displayed device, used by UpdateDisplayedStatusCollection.
        /// A one-based start of 1 gives 0.
        /// </summary>
        public uint StartingDeviceNumberReal
        {
            get { return StartingDeviceNumber - 1; }
        }

        /// <summary>
        /// A null list is rebuilt on read. While the target is disconnected or nothing is displayed
        /// it stays null, so each read tries again.
        /// </summary>
        public List<TargetModel> BulkReadConfig
        {
            get
            {
                if (_bulkReadConfig == null)
                    PrepareBulkReadConfig(Maestro);
                return _bulkReadConfig;
            }
            set
            {
                _bulkReadConfig = value;
                OnPropertyChanged("BulkReadConfig");
            }
        }

        /// <summary>
        /// Lazily prepared in the same way. It stays null unless the target is connected in
        /// two-buffer bulk-read mode.
        /// </summary>
        public List<BulkReadParam> BulkReadParams
        {
            get
            {
                if (_bulkReadParams == null)
                    PrepareBulkReadParams(Maestro);
                return _bulkReadParams;
            }
            set
            {
                _bulkReadParams = value;
                OnPropertyChanged("BulkReadParams");
            }
        }

        #endregion

        #region Bulk Read Methods

        /// <summary>
        /// Used on teardown: both lists are cleared, the target is marked as needing its bulk read
        /// configured again, and the limit returns to the 43 default.
        /// </summary>
        void RemoveBulkRead(MaestroTargetModel maestro)
        {
            BulkReadConfig = null;
            BulkReadParams = null;
            //
            if (maestro != null)
                maestro.IsBulkReadNeedBeConfigured = true;
            //
            MaxNumberOfDevices = MaxBulkReadDef;
        }

        /// <summary>
        /// Rebuilds both lists and always marks a non-null target as needing its bulk read
        /// configured again, even when both lists came out null.
        /// </summary>
        void PrepareBulkRead(MaestroTargetModel maestro)
        {
            PrepareBulkReadConfig(maestro);
            PrepareBulkReadParams(maestro);
            if (maestro != null)
                maestro.IsBulkReadNeedBeConfigured = true;
        }

        /// <summary>
        /// Adds the network target of each displayed device through BulkReadClientHelper.AddTarget.
        /// Hidden devices are therefore not read. An empty result is stored as null rather than as
        /// an empty list.
        /// </summary>
        void PrepareBulkReadConfig(MaestroTargetModel maestro)
        {
            if (maestro != null && maestro.Connected && StatusCollectionDisplayed != null && StatusCollectionDisplayed.Count > 0)
            {
                var toolConfig = new List<TargetModel>();
                foreach (var status in StatusCollectionDisplayed)
                    BulkReadClientHelper.AddTarget(toolConfig, status.NetworkTarget);
                BulkReadConfig = toolConfig.Count > 0 ? toolConfig : null;
            }
            else
                BulkReadConfig = null;
        }

        void PrepareBulkReadParams(MaestroTargetModel maestro)
        {
            // Parameter lists exist only in two-buffer bulk-read mode while connected. In every other
            // case they are null.
            if (maestro != null && maestro.Connected && maestro.GMASBulkReadWorkingMode == GmasBulkReadModes.TwoBuffers)
            {
                // Without column settings, a default parameter list for the current bulk-read mode
                // is used.
                if (Settings == null || Settings.ColumnsCount == 0)
                    BulkReadParams = BulkReadClientHelper.CreateParams(maestro.GMASBulkReadWorkingMode);
                else
                {
                    // Each column header is mapped to its binding, and the binding to the
                    // parameters it needs. Parameters already in the list are skipped, so two
                    // columns sharing a parameter read it once. Columns with no mapping add
                    // nothing.
                    var toolParams = new List<BulkReadParam>();
                    foreach (var column in Settings.Columns)
                    {
                        var binding = ColumnHelper.GetBindingByDefaultHeader(column);
                        var axisParamsPar = ColumnHelper.GetBulkReadParamsByBinding(binding);
                        if (axisParamsPar != null)
                            foreach (var bulkReadParam in axisParamsPar.Where(param => !toolParams.Contains(param)))
                                BulkReadClientHelper.AddParam(toolParams, bulkReadParam);
                    }
                    BulkReadParams = toolParams.Count > 0 ? toolParams : null;
                }
            }
            else
                BulkReadParams = null;
        }

        #endregion

        #region Maestro Communication Statistics

        /// <summary>
        /// Every assignment refreshes the master diagnostic state in NetworkStatus and re-evaluates
        /// the controller commands. ResetErrorCountersCommandEnabled depends on the counters
        /// NetworkStatus holds.
        /// </summary>
        public MMCComStatisticsEx ComStatistics
        {
            get { return _comStatistics; }
            set
            {
                _comStatistics = value;
                NetworkStatus.UpdaetMasterDiagnosticState(value);
                OnPropertyChanged("ComStatistics");
                CheckMaestroCommandsAccessibility();
            }
        }

        /// <summary>
        /// Disconnected or no target: all three commands are disabled. Connected: restart is always
        /// allowed, while reset-errors and reset-counters depend on the target type.
        /// </summary>
        public void CheckMaestroCommandsAccessibility()
        {
            if (Maestro == null || !Maestro.Connected)
            {
                RestartMaestroCommandEnabled = false;
                ResetErrorsCommandEnabled = false;
                ResetErrorCountersCommandEnabled = false;
                return;
            }
            //
            RestartMaestroCommandEnabled = true;
            // On an EtherCAT Maestro, error reset needs both a fatal error and a firmware that
            // supports system-error reset. Counter reset needs at least one non-zero counter.
            // Other targets never get either.
            if (Maestro.IsEthercatMaestro())
            {
                ResetErrorsCommandEnabled = Maestro.IsFatalError && IsResetSystemErrorsEnabled;
                ResetErrorCountersCommandEnabled = IsErrorCountersIsNotZero;
            }
            else
            {
                ResetErrorsCommandEnabled = false;
                ResetErrorCountersCommandEnabled = false;
            }
        }

        #endregion

        #region Reset Error Counters Command

        /// <summary>
        /// True when the target's comparable version is at least
        /// NotationConventions.GmasNewConfigFileFormatVersion. It is false without a target.
        /// </summary>
        public bool IsResetSystemErrorsEnabled
        {
            get { return Maestro != null && Maestro.GetComparableVersion() >= NotationConventions.GmasNewConfigFileFormatVersion; }
        }

        /// <summary>
        /// True when any of the four network counters (send errors, receive errors, parse errors,
        /// wrong working counter) is non-zero. It is false when NetworkStatus is null.
        /// </summary>
        public bool IsErrorCountersIsNotZero
        {
            get { return NetworkStatus != null && (NetworkStatus.SendErrors != 0 || NetworkStatus.ReceiveErrors != 0 || NetworkStatus.ParseErrorsCounter != 0 || NetworkStatus.WrongWorkingCounter != 0); }
        }

        public ICommand ResetErrorCountersCommand { get; private set; }

        /// <summary>
        /// With a fatal error on supporting firmware, the system errors are reset first, and the
        /// counters are cleared later by OnMaestroAsyncEvent when the reset is reported. Otherwise
        /// the counters are cleared at once.
        /// </summary>
        public void OnResetErrorCounters()
        {
            if (Maestro == null || !Maestro.Connected)
                return;
            ////
            if (Maestro.IsFatalError && IsResetSystemErrorsEnabled)
            {
                // The subscription is made only after ResetSystemErrors returns without throwing.
                // If it throws, the error is logged and no counters are reset.
                try
                {
                    Maestro.ResetSystemErrors();
                    GMASCommunicationEventData.Subscribe(OnMaestroAsyncEvent);
                }
                catch (MMCException ex)
                {
                    Log.Error(string.Format("> ResetSystemErrors - {0}", ex.What));
                }
            }
            else
                ResetCounters();
        }

        /// <summary>
        /// Ignores function IDs not defined in MC_FUNC_IDS and every function other than
        /// ResetSystemErrorsFunctionId. The subscription therefore lasts until the matching
        /// completion arrives.
        /// </summary>
        void OnMaestroAsyncEvent(GMASCommunicationEventData eventData)
        {
            if (typeof(MC_FUNC_IDS).IsEnumDefined((int)eventData.FunctionID))
            {
                if ((int)eventData.FunctionID == ResetSystemErrorsFunctionId)
                {
                    // Unsubscribes before doing anything else, so one request resets the counters
                    // at most once.
                    GMASCommunicationEventData.Unsubscribe(OnMaestroAsyncEvent);
                    // The completion is acted on only if the tool is still active and visible with
                    // a target. Otherwise the counters are left as they are, but the subscription
                    // is still removed.
                    if (Active && Visible)
                    {
                        if (Maestro != null)
                        {
                            ResetCounters();
                            Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(this);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resets the statistics first and then the diagnostics through the connection handle, each
        /// with default-constructed reset parameters. If the first call throws, the second is
        /// skipped and the error is logged.
        /// </summary>
        void ResetCounters()
        {
            var network = new MMCNetwork(Maestro.ConnectionHandle);
            try
            {
                var resetStatisticParam = new MmcResetNetworkStatistic();
                network.ResetCommStatistics(ref resetStatisticParam);
                //
                var resetDiagnosticParam = new MmcResetNetworkDiagnostic();
                network.ResetCommDiagnostics(ref resetDiagnosticParam);
            }
            catch (MMCException ex)
            {
                Log.Error(string.Format("> ResetCounters - {0}", ex.What));
            }
            finally
            {
                // In the finally block, so the counters shown in NetworkStatus are cleared even
                // when the device calls fail.
                NetworkStatus.ResetCounters();
            }
        }

        #endregion

        #region Reset Errors Command

        public ICommand ResetErrorsCommand { get; private set; }

        /// <summary>
        /// Delegates to the shared ResetMaestroCriticalErrorCommand from the command repository and
        /// returns quietly if it is missing or refuses the target. The network counters are cleared
        /// only after the command has executed.
        /// </summary>
        public void OnResetErrors()
        {
            var command = CommandRepository.Instance.GetCommand("ResetMaestroCriticalErrorCommand") as ResetMaestroCriticalErrorCommand;
            if (command == null || Maestro == null || !command.CanExecute(Maestro))
                return;
            //
            command.Execute(Maestro);
            ResetCounters();
        }

        #endregion

        #region Restart Maestro Command

        public ICommand RestartMaestroCommand { get; private set; }

        public void OnRestartMaestro()
        {
            // Runs the registered ResetMaestroAction on the current target. Nothing happens
            // without the action, a target or a connection.
            var action = ActionsRepository.Instance.GetIAction(typeof(ResetMaestroAction)) as ResetMaestroAction;
            if (action == null || Maestro == null || !Maestro.Connected)
                return;
            //
            action.Execute(Maestro);
        }

        #endregion

        #region Displayed Devices Command

        public RelayCommand SetDisplayedDevicesCommand { get; private set; }

        /// <summary>
        /// Applies the edited device window. The task is stopped around the rebuild so it does not
        /// poll a changing collection. The new window is captured in Settings, which
        /// DeinitializeTool later writes to the settings file.
        /// </summary>
        void OnSetDisplayedDevices()
        {
            if (IsConnected)
                StopTask(false);
            //
            if (!SetDisplayedDevicesCommandEnabled)
            {
                // Invalid input, such as a count of 0, falls back to the last valid pair. For
                // example, entering 0 devices after 10 restores 10 and the start that was valid
                // with it.
                NumberOfDevices = _numberOfDevicesPrev;
                StartingDeviceNumber = _startingDeviceNumberPrev;
            }
            //
            UpdateDisplayedStatusCollection();
            //
            Settings = GetCurrentSettings();
            //
            if (IsConnected)
                StartTask(Maestro);
        }

        /// <summary>
        /// Valid means a count from 1 to MaxNumberOfDevices and a start from 1 to
        /// MaxStartingDeviceNumber. With a maximum of 43 and 10 devices, starts from 1 to 34 are
        /// accepted.
        /// </summary>
        void CheckDisplayedDevicesCommandAccessibility()
        {
            SetDisplayedDevicesCommandEnabled = NumberOfDevices != 0 && NumberOfDevices <= MaxNumberOfDevices && 
                StartingDeviceNumber != 0 && StartingDeviceNumber <= MaxStartingDeviceNumber;
            // Each valid combination is remembered at once, so the fallback pair always follows
            // the most recent valid edit.
            if (SetDisplayedDevicesCommandEnabled)
            {
                _numberOfDevicesPrev = NumberOfDevices;
                _startingDeviceNumberPrev = StartingDeviceNumber;
            }
        }

        #endregion

        #region Reset Order Command

        public RelayCommand ResetOrderCommand { get; private set; }

        /// <summary>
        /// Shows the widest window: start 1 and as many devices as the current maximum. The task is
        /// stopped around the rebuild and the result is captured in Settings.
        /// </summary>
        void OnResetOrder()
        {
            if (IsConnected)
                StopTask(false);
            //
            StartingDeviceNumber = 1;
            NumberOfDevices = MaxNumberOfDevices;
            //
            UpdateDisplayedStatusCollection();
            //
            Settings = GetCurrentSettings();
            //
            if (IsConnected)
                StartTask(Maestro);
        }

        /// <summary>
        /// Also raises IsChangeColumnsAccessible, which has no setter and is re-read whenever the
        /// device limits change.
        /// </summary>
        void CheckResetOrderCommandAccessibility()
        {
            ResetOrderCommandEnabled = MaxNumberOfDevices != 0;
            OnPropertyChanged("IsChangeColumnsAccessible");
        }

        #endregion

        #region Change Columns Command

        /// <summary>
        /// Columns can be edited only in two-buffer bulk-read mode, because only that mode builds read
        /// parameters from the columns.
        /// </summary>
        public bool IsChangeColumnsAccessible
        {
            get { return Maestro != null && Maestro.GMASBulkReadWorkingMode == GmasBulkReadModes.TwoBuffers; }
        }

        /// <summary>
        /// Replaced as a whole by LoadConfigurationFile. Its headers are what GetCurrentSettings
        /// writes back.
        /// </summary>
        public ObservableCollection<DataGridColumn> StatusCollectionColumns
        {
            get
            {
                return _statusCollectionColumns;
            }
            set
            {
                _statusCollectionColumns = value;
                OnPropertyChanged("StatusCollectionColumns");
            }
        }

        /// <summary>
        /// Without column settings there is a single star-sized device-name column, and
        /// HeaderHeight keeps its previous value. Otherwise each settings header becomes one column
        /// through its binding name; columns whose binding or header cannot be resolved are
        /// skipped.
        /// </summary>
        ObservableCollection<DataGridColumn> PrepareColumns(MaestroStatusViewerSettings settings)
        {
            var columns = new ObservableCollection<DataGridColumn>();
            if (settings == null || settings.Columns == null || settings.Columns.Count == 0)
            {
                columns.Add(new DataGridTextColumn
                {
                    Header = Resources.DeviceNameHeader,
                    Binding = new Binding(ColumnHelper.GetBindingByDefaultHeader(Resources.DeviceNameHeader)),
                    Width = new DataGridLength(1, DataGridLengthUnitType.Star),
                    IsReadOnly = true,
                });
            }
            else
            {
                // Set once for the whole column set, since all headers share one header row.
                HeaderHeight = ColumnHelper.NeedDoubleHeaderHeight(settings.Columns) ? HeaderHeightDouble : HeaderHeightSingle;
                var settingsColumnsCount = settings.Columns.Count;
                for (var columnPos = 0; columnPos < settingsColumnsCount; columnPos++)
                {
                    // Only the last column draws a right border, so adjacent columns never draw
                    // two lines between them.
                    var last = columnPos == (settingsColumnsCount - 1);
                    var current = settings.Columns[columnPos];
                    var binding = ColumnHelper.GetBindingByColumn(current);
                    var header = ColumnHelper.GetHeaderByColumn(current);
                    if (!String.IsNullOrEmpty(binding) && !String.IsNullOrEmpty(header))
                    {
                        try
                        {
                            // The binding name selects the builder. Any name not listed falls to
                            // AddTextDs402Column, which shows the value only for DS402 axes.
                            switch (binding)
                            {
                                case "RowIndex":
                                    AddDeviceNumberColumn(columns, header, last);
                                    break;
                                case "PlcStatus":
                                    AddPlcStatusColumn(columns, header, last);
                                    break;
                                case "OpMode":
                                    AddOpModeColumn(columns, header, last);
                                    break;
                                case "MotionStatus":
                                    AddMotionStatusColumn(columns, header, last);
                                    break;
                                case "MotorStatus":
                                    AddMotorStatusColumn(columns, header, last);
                                    break;
                                case "EcatState":
                                    AddEcatStateColumn(columns, header, last);
                                    break;
                                case "InputPort":
                                    AddInputPortColumn(columns, header, last);
                                    break;
                                case "OutputPort":
                                    AddOutputPortColumn(columns, header, last);
                                    break;
                                // Control and status words use a hex template that is shown only
                                // for DS402 axes.
                                case "ControlWord":
                                case "StatusWord":
                                    AddHexTextDs402Column(columns, header, binding, last);
                                    break;
                                // Digital inputs and outputs use a plain hex text column that is
                                // shown for every device.
                                case "DigitalInputs":
                                case "DigitalOutputs":
                                    AddHexTextColumn(columns, header, binding, last);
                                    break;
                                // These values use a three-decimal template that is shown only for
                                // DS402 axes.
                                case "AcDc":
                                case "TargetTorque":
                                    AddFloatTextDs402Column(columns, header, binding, last);
                                    break;
                                // These values are shown as plain text for every device, whatever
                                // its profile.
                                case "DeviceName":
                                case "DeviceSerialNumber":
                                case "NodeID":
                                case "OnNetwork":
                                case "AnalogInput":
                                    AddTextColumn(columns, header, binding, last);
                                    break;
                                default:
                                    AddTextDs402Column(columns, header, binding, last);
                                    break;
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure while building one column is logged, and that column is
                            // left out, while the remaining columns are still built.
                            Log.Error(ex.Message);
                        }
                    }
                }
            }
            return columns;
        }

        /// <summary>
        /// Text and text colour both come from EcatState, each through its own converter. The
        /// colour is applied through a cell style, so it covers the whole cell.
        /// </summary>
        void AddEcatStateColumn(ObservableCollection<DataGridColumn> columns, string header, bool last)
        {
            var column = new DataGridTextColumn
            {
                Header = header,
                Binding = new Binding("EcatState")
                {
                    Converter = new EcatSlaveStateConverter()
                },
                Width = new DataGridLength(1, DataGridLengthUnitType.Star),
                MinWidth = MinColumnWidth,
                IsReadOnly = true,
                CanUserSort = true
            };
            MakeHeaderStyle(column, last);
            var cs = new Style(typeof(DataGridCell));
            cs.Setters.Add(new Setter(Control.ForegroundProperty, new Binding("EcatState")
                {
                    Converter = new EcatSlaveStateToColorConverter()
                }));
            column.CellStyle = cs;
            columns.Add(column);
        }

        /// <summary>
        /// The header is a two-row grid: the first row holds the column title followed by two empty
        /// boxes, and the second row holds the receive-errors, lost-links and invalid-frames
        /// titles. Each cell shows the matching three InputPort values in one row of three equal
        /// columns.
        /// </summary>
        void AddInputPortColumn(ObservableCollection<DataGridColumn> columns, string header, bool last)
        {
            var column = new DataGridTemplateColumn
            {
                Header = header,
                Width = PortsColumnWidth,
                MinWidth = PortsColumnWidth,
                IsReadOnly = true,
                CanUserSort = true,
                CanUserResize = true,
                CellTemplate = new DataTemplate(),
                HeaderTemplate = new DataTemplate()
            };
            //
            var port = new FrameworkElementFactory(typeof(Grid));
            // The header grid is built through FrameworkElementFactory, because
            // DataTemplate.VisualTree only accepts factories. Row and column definitions are added
            // as children of the grid factory.
            port.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Stretch);
            //
            var col0Row = new FrameworkElementFactory(typeof(RowDefinition));
            col0Row.SetValue(RowDefinition.HeightProperty, GridLength.Auto);
            port.AppendChild(col0Row);
            //
            var col1Row = new FrameworkElementFactory(typeof(RowDefinition));
            col1Row.SetValue(RowDefinition.HeightProperty, GridLength.Auto);
            port.AppendChild(col1Row);
            //
            var col0Col = new FrameworkElementFactory(typeof(ColumnDefinition));
            col0Col.SetValue(ColumnDefinition.WidthProperty, new GridLength(1, GridUnitType.Star));
            port.AppendChild(col0Col);
            //
            var col1Col = new FrameworkElementFactory(typeof(ColumnDefinition));
            col1Col.SetValue(ColumnDefinition.WidthProperty, new GridLength(1, GridUnitType.Star));
            port.AppendChild(col1Col);
            //
            var col2Col = new FrameworkElementFactory(typeof(ColumnDefinition));
            col2Col.SetValue(ColumnDefinition.WidthProperty, new GridLength(1, GridUnitType.Star));
            port.AppendChild(col2Col);
            //
            var headerText = new FrameworkElementFactory(typeof(TextBox));
            headerText.SetValue(TextBox.TextProperty, header);
            headerText.SetValue(TextBoxBase.IsReadOnlyProperty, true);
            headerText.SetValue(TextBox.TextAlignmentProperty, TextAlignment.Left);
            headerText.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            headerText.SetValue(Control.BackgroundProperty, Brushes.Transparent);
            headerText.SetValue(Control.BorderThicknessProperty, new Thickness(0, 0, 0, 0));
            headerText.SetValue(Grid.RowProperty, 0);
            headerText.SetValue(Grid.ColumnProperty, 0);
            headerText.SetBinding(Control.FontSizeProperty, new Binding("DataContext.FontSize")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGrid), 1),
                Converter = new FontSizeToDoubleConverter()
            });
            port.AppendChild(headerText);
            //
            var header00 = new FrameworkElementFactory(typeof(TextBox));
            // The empty boxes only fill the first header row beside the title.
            header00.SetValue(TextBox.TextProperty, string.Empty);
            header00.SetValue(TextBoxBase.IsReadOnlyProperty, true);
            header00.SetValue(TextBox.TextAlignmentProperty, TextAlignment.Left);
            header00.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            header00.SetValue(Control.BackgroundProperty, Brushes.Transparent);
            header00.SetValue(Control.BorderThicknessProperty, new Thickness(0, 0, 0, 0));
            header00.SetValue(Grid.RowProperty, 0);
            header00.SetValue(Grid.ColumnProperty, 1);
            header00.SetBinding(Control.FontSizeProperty, new Binding("DataContext.FontSize")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGrid), 1),
                Converter = new FontSizeToDoubleConverter()
            });
            port.AppendChild(header00);
            //
            var header01 = new FrameworkElementFactory(typeof(TextBox));
            header01.SetValue(TextBox.TextProperty, string.Empty);
            header01.SetValue(TextBoxBase.IsReadOnlyProperty, true);
            header01.SetValue(TextBox.TextAlignmentProperty, TextAlignment.Left);
            header01.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            header01.SetValue(Control.BackgroundProperty, Brushes.Transparent);
            // On the last column, the top-right header box adds the right border that
            // MakeHeaderStyle would otherwise supply; this column does not use MakeHeaderStyle.
            header01.SetValue(Control.BorderThicknessProperty, last ? new Thickness(0, 0, 1, 0) : new Thickness(0, 0, 0, 0));
            header01.SetValue(Grid.RowProperty, 0);
            header01.SetValue(Grid.ColumnProperty, 2);
            header01.SetBinding(Control.FontSizeProperty, new Binding("DataContext.FontSize")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGrid), 1),
                Converter = new FontSizeToDoubleConverter()
            });
            port.AppendChild(header01);
            //
            var header10 = new FrameworkElementFactory(typeof(TextBox));
            // The second-row titles draw a top border and right borders between them, so the
            // sub-headers appear as separate boxes under the title.
            header10.SetValue(TextBox.TextProperty, Resources.RxErrorsHeader);
            header10.SetValue(TextBoxBase.IsReadOnlyProperty, true);
            header10.SetValue(TextBox.TextAlignmentProperty, TextAlignment.Left);
            header10.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            header10.SetValue(Control.BackgroundProperty, Brushes.Transparent);
            header10.SetValue(Control.BorderThicknessProperty, new Thickness(0, 1, 1, 0));
            header10.SetValue(Grid.RowProperty, 1);
            header10.SetValue(Grid.ColumnProperty, 0);
            header10.SetBinding(Control.FontSizeProperty, new Binding("DataContext.FontSize")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGrid), 1),
                Converter = new FontSizeToDoubleConverter()
            });
            port.AppendChild(header10);
            //
            var header11 = new FrameworkElementFactory(typeof(TextBox));
            header11.SetValue(TextBox.TextProperty, Resources.LostLinksHeader);
            header11.SetValue(TextBoxBase.IsReadOnlyProperty, true);
            header11.SetValue(TextBox.TextAlignmentProperty, TextAlignment.Left);
            header11.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            header11.SetValue(Control.BackgroundProperty, Brushes.Transparent);
            header11.SetValue(Control.BorderThicknessProperty, new Thickness(0, 1, 1, 0));
            header11.SetValue(Grid.RowProperty, 1);
            header11.SetValue(Grid.ColumnProperty, 1);
            header11.SetBinding(Control.FontSizeProperty, new Binding("DataContext.FontSize")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGrid), 1),
                Converter = new FontSizeToDoubleConverter()
            });
            port.AppendChild(header11);
            //
            var header12 = new FrameworkElementFactory(typeof(TextBox));
            header12.SetValue(TextBox.TextProperty, Resources.InvalidFramesHeader);
            header12.SetValue(TextBoxBase.IsReadOnlyProperty, true);
            header12.SetValue(TextBox.TextAlignmentProperty, TextAlignment.Left);
            header12.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            header12.SetValue(Control.BackgroundProperty, Brushes.Transparent);
            header12.SetValue(Control.BorderThicknessProperty, last ? new Thickness(0, 1, 1, 0) : new Thickness(0, 1, 0, 0));
            header12.SetValue(Grid.RowProperty, 1);
            header12.SetValue(Grid.ColumnProperty, 2);
            header12.SetBinding(Control.FontSizeProperty, new Binding("DataContext.FontSize")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGrid), 1),
                Converter = new FontSizeToDoubleConverter()
            });
            port.AppendChild(header12);
            //
            column.HeaderTemplate.VisualTree = port;
            // The plain header text is also stored in the column's Tag.
            column.SetValue(FrameworkElement.TagProperty, Resources.InputPortHeader);
            //
            var grid = new FrameworkElementFactory(typeof(Grid));
            // The cell grid uses the same three equal columns as the header, so each value lines
            // up under its sub-title.
            grid.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Stretch);
            //
            var row0 = new FrameworkElementFactory(typeof(RowDefinition));
            row0.SetValue(RowDefinition.HeightProperty, GridLength.Auto);
            grid.AppendChild(row0);
            //
            var column0 = new FrameworkElementFactory(typeof(ColumnDefinition));
            column0.SetValue(ColumnDefinition.WidthProperty, new GridLength(1, GridUnitType.Star));
            grid.AppendChild(column0);
            //
            var column1 = new FrameworkElementFactory(typeof(ColumnDefinition));
            column1.SetValue(ColumnDefinition.WidthProperty, new GridLength(1, GridUnitType.Star));
            grid.AppendChild(column1);
            //
            var column2 = new FrameworkElementFactory(typeof(ColumnDefinition));
            column2.SetValue(ColumnDefinition.WidthProperty, new GridLength(1, GridUnitType.Star));
            grid.AppendChild(column2);
            //
            var rx = new FrameworkElementFactory(typeof(TextBlock));
            rx.SetBinding(TextBlock.TextProperty, new Binding("InputPort.RxErrors"));
            rx.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Left);
            rx.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            rx.SetValue(Control.BackgroundProperty, Brushes.Transparent);
            rx.SetValue(Grid.RowProperty, 0);
            rx.SetValue(Grid.ColumnProperty, 0);
            grid.AppendChild(rx);
            //
            var lost = new FrameworkElementFactory(typeof(TextBlock));
            lost.SetBinding(TextBlock.TextProperty, new Binding("InputPort.LostLinks"));
            lost.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Left);
            lost.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            lost.SetValue(Control.BackgroundProperty, Brushes.Transparent);
            lost.SetValue(Grid.RowProperty, 0);
            lost.SetValue(Grid.ColumnProperty, 1);
            grid.AppendChild(lost);
            //
            var invalid = new FrameworkElementFactory(typeof(TextBlock));
            invalid.SetBinding(TextBlock.TextProperty, new Binding("InputPort.InvalidFrames"));
            invalid.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Left);
            invalid.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            invalid.SetValue(Control.BackgroundProperty, Brushes.Transparent);
            invalid.SetValue(Grid.RowProperty, 0);
            invalid.SetValue(Grid.ColumnProperty, 2);
            grid.AppendChild(invalid);
            //
            column.CellTemplate.VisualTree = grid;
            columns.Add(column);
        }

        /// <summary>
        /// Same layout as the input port column, bound to the OutputPort values and tagged with the
        /// output port header.
        /// </summary>
        void AddOutputPortColumn(ObservableCollection<DataGridColumn> columns, string header, bool last)
        {
            var column = new DataGridTemplateColumn
            {
                Header = header,
                Width = PortsColumnWidth,
                MinWidth = PortsColumnWidth,
                IsReadOnly = true,
                CanUserSort = true,
                CanUserResize = true,
                CellTemplate = new DataTemplate(),
                HeaderTemplate = new DataTemplate()
            };
            //
            var port = new FrameworkElementFactory(typeof(Grid));
            port.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Stretch);
            //
            var col0Row = new FrameworkElementFactory(typeof(RowDefinition));
            col0Row.SetValue(RowDefinition.HeightProperty, GridLength.Auto);
            port.AppendChild(col0Row);
            //
            var col1Row = new FrameworkElementFactory(typeof(RowDefinition));
            col1Row.SetValue(RowDefinition.HeightProperty, GridLength.Auto);
            port.AppendChild(col1Row);
            //
            var col0Col = new FrameworkElementFactory(typeof(ColumnDefinition));
            col0Col.SetValue(ColumnDefinition.WidthProperty, new GridLength(1, GridUnitType.Star));
            port.AppendChild(col0Col);
            //
            var col1Col = new FrameworkElementFactory(typeof(ColumnDefinition));
            col1Col.SetValue(ColumnDefinition.WidthProperty, new GridLength(1, GridUnitType.Star));
            port.AppendChild(col1Col);
            //
            var col2Col = new FrameworkElementFactory(typeof(ColumnDefinition));
            col2Col.SetValue(ColumnDefinition.WidthProperty, new GridLength(1, GridUnitType.Star));
            port.AppendChild(col2Col);
            //
            var headerText = new FrameworkElementFactory(typeof(TextBox));
            headerText.SetValue(TextBox.TextProperty, header);
            headerText.SetValue(TextBoxBase.IsReadOnlyProperty, true);
            headerText.SetValue(TextBox.TextAlignmentProperty, TextAlignment.Left);
            headerText.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            headerText.SetValue(Control.BackgroundProperty, Brushes.Transparent);
            headerText.SetValue(Control.BorderThicknessProperty, new Thickness(0, 0, 0, 0));
            headerText.SetValue(Grid.RowProperty, 0);
            headerText.SetValue(Grid.ColumnProperty, 0);
            headerText.SetBinding(Control.FontSizeProperty, new Binding("DataContext.FontSize")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGrid), 1),
                Converter = new FontSizeToDoubleConverter()
            });
            port.AppendChild(headerText);
            //
            var header00 = new FrameworkElementFactory(typeof(TextBox));
            header00.SetValue(TextBox.TextProperty, string.Empty);
            header00.SetValue(TextBoxBase.IsReadOnlyProperty, true);
            header00.SetValue(TextBox.TextAlignmentProperty, TextAlignment.Left);
            header00.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            header00.SetValue(Control.BackgroundProperty, Brushes.Transparent);
            header00.SetValue(Control.BorderThicknessProperty, new Thickness(0, 0, 0, 0));
            header00.SetValue(Grid.RowProperty, 0);
            header00.SetValue(Grid.ColumnProperty, 1);
            header00.SetBinding(Control.FontSizeProperty, new Binding("DataContext.FontSize")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGrid), 1),
                Converter = new FontSizeToDoubleConverter()
            });
            port.AppendChild(header00);
            //
            var header01 = new FrameworkElementFactory(typeof(TextBox));
            header01.SetValue(TextBox.TextProperty, string.Empty);
            header01.SetValue(TextBoxBase.IsReadOnlyProperty, true);
            header01.SetValue(TextBox.TextAlignmentProperty, TextAlignment.Left);
            header01.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            header01.SetValue(Control.BackgroundProperty, Brushes.Transparent);
            header01.SetValue(Control.BorderThicknessProperty, last ? new Thickness(0, 0, 1, 0) : new Thickness(0, 0, 0, 0));
            header01.SetValue(Grid.RowProperty, 0);
            header01.SetValue(Grid.ColumnProperty, 2);
            header01.SetBinding(Control.FontSizeProperty, new Binding("DataContext.FontSize")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGrid), 1),
                Converter = new FontSizeToDoubleConverter()
            });
            port.AppendChild(header01);
            //
            var header10 = new FrameworkElementFactory(typeof(TextBox));
            header10.SetValue(TextBox.TextProperty, Resources.RxErrorsHeader);
            header10.SetValue(TextBoxBase.IsReadOnlyProperty, true);
            header10.SetValue(TextBox.TextAlignmentProperty, TextAlignment.Left);
            header10.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            header10.SetValue(Control.BackgroundProperty, Brushes.Transparent);
            header10.SetValue(Control.BorderThicknessProperty, new Thickness(0, 1, 1, 0));
            header10.SetValue(Grid.RowProperty, 1);
            header10.SetValue(Grid.ColumnProperty, 0);
            header10.SetBinding(Control.FontSizeProperty, new Binding("DataContext.FontSize")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGrid), 1),
                Converter = new FontSizeToDoubleConverter()
            });
            port.AppendChild(header10);
            //
            var header11 = new FrameworkElementFactory(typeof(TextBox));
            header11.SetValue(TextBox.TextProperty, Resources.LostLinksHeader);
            header11.SetValue(TextBoxBase.IsReadOnlyProperty, true);
            header11.SetValue(TextBox.TextAlignmentProperty, TextAlignment.Left);
            header11.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            header11.SetValue(Control.BackgroundProperty, Brushes.Transparent);
            header11.SetValue(Control.BorderThicknessProperty, new Thickness(0, 1, 1, 0));
            header11.SetValue(Grid.RowProperty, 1);
            header11.SetValue(Grid.ColumnProperty, 1);
            header11.SetBinding(Control.FontSizeProperty, new Binding("DataContext.FontSize")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGrid), 1),
                Converter = new FontSizeToDoubleConverter()
            });
            port.AppendChild(header11);
            //
            var header12 = new FrameworkElementFactory(typeof(TextBox));
            header12.SetValue(TextBox.TextProperty, Resources.InvalidFramesHeader);
            header12.SetValue(TextBoxBase.IsReadOnlyProperty, true);
            header12.SetValue(TextBox.TextAlignmentProperty, TextAlignment.Left);
            header12.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            header12.SetValue(Control.BackgroundProperty, Brushes.Transparent);
            header12.SetValue(Control.BorderThicknessProperty, last ? new Thickness(0, 1, 1, 0) : new Thickness(0, 1, 0, 0));
            header12.SetValue(Grid.RowProperty, 1);
            header12.SetValue(Grid.ColumnProperty, 2);
            header12.SetBinding(Control.FontSizeProperty, new Binding("DataContext.FontSize")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGrid), 1),
                Converter = new FontSizeToDoubleConverter()
            });
            port.AppendChild(header12);
            //
            column.HeaderTemplate.VisualTree = port;
            column.SetValue(FrameworkElement.TagProperty, Resources.OutputPortHeader);
            //
            var grid = new FrameworkElementFactory(typeof(Grid));
            grid.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Stretch);
            //
            var row0 = new FrameworkElementFactory(typeof(RowDefinition));
            row0.SetValue(RowDefinition.HeightProperty, GridLength.Auto);
            grid.AppendChild(row0);
            //
            var column0 = new FrameworkElementFactory(typeof(ColumnDefinition));
            column0.SetValue(ColumnDefinition.WidthProperty, new GridLength(1, GridUnitType.Star));
            grid.AppendChild(column0);
            //
            var column1 = new FrameworkElementFactory(typeof(ColumnDefinition));
            column1.SetValue(ColumnDefinition.WidthProperty, new GridLength(1, GridUnitType.Star));
            grid.AppendChild(column1);
            //
            var column2 = new FrameworkElementFactory(typeof(ColumnDefinition));
            column2.SetValue(ColumnDefinition.WidthProperty, new GridLength(1, GridUnitType.Star));
            grid.AppendChild(column2);
            //
            var rx = new FrameworkElementFactory(typeof(TextBlock));
            rx.SetBinding(TextBlock.TextProperty, new Binding("OutputPort.RxErrors"));
            rx.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Left);
            rx.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            rx.SetValue(Control.BackgroundProperty, Brushes.Transparent);
            rx.SetValue(Grid.RowProperty, 0);
            rx.SetValue(Grid.ColumnProperty, 0);
            grid.AppendChild(rx);
            //
            var lost = new FrameworkElementFactory(typeof(TextBlock));
            lost.SetBinding(TextBlock.TextProperty, new Binding("OutputPort.LostLinks"));
            lost.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Left);
            lost.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            lost.SetValue(Control.BackgroundProperty, Brushes.Transparent);
            lost.SetValue(Grid.RowProperty, 0);
            lost.SetValue(Grid.ColumnProperty, 1);
            grid.AppendChild(lost);
            //
            var invalid = new FrameworkElementFactory(typeof(TextBlock));
            invalid.SetBinding(TextBlock.TextProperty, new Binding("OutputPort.InvalidFrames"));
            invalid.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Left);
            invalid.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            invalid.SetValue(Control.BackgroundProperty, Brushes.Transparent);
            invalid.SetValue(Grid.RowProperty, 0);
            invalid.SetValue(Grid.ColumnProperty, 2);
            grid.AppendChild(invalid);
            //
            column.CellTemplate.VisualTree = grid;
            columns.Add(column);
        }

        /// <summary>
        /// DS402 axes get a button bound to the device's MotorOnOffCommand, showing a status dot
        /// coloured from AxisStatus and the converted motor status text. Other devices show a grey
        /// "NaN" in the same cell. Both are bound to IsAxisDs402, through BoolToVisibilityConverter
        /// and BoolToNotVisibilityConverter.
        /// </summary>
        void AddMotorStatusColumn(ObservableCollection<DataGridColumn> columns, string header, bool last)
        {
            var column = new DataGridTemplateColumn
            {
                Header = header,
                Width = new DataGridLength(1, DataGridLengthUnitType.Star),
                MinWidth = 100,
                IsReadOnly = false,
                CanUserSort = true,                
                CellTemplate = new DataTemplate()
            };
            MakeHeaderStyle(column, last);
            //
            var template = new FrameworkElementFactory(typeof(Grid));
            template.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Stretch);
            //
            // Ds402
            var btn = new FrameworkElementFactory(typeof(Button));
            // The command comes from the row's data item, so each button acts on its own device.
            btn.SetBinding(ButtonBase.CommandProperty, new Binding("MotorOnOffCommand"));
            btn.SetBinding(UIElement.VisibilityProperty, new Binding("IsAxisDs402") { Converter = new BoolToVisibilityConverter() });
            btn.SetValue(FrameworkElement.HeightProperty, double.NaN);
            //
            var btnGrid = new FrameworkElementFactory(typeof(Grid));
            btnGrid.SetValue(FrameworkElement.HeightProperty, double.NaN);
            var btnColumn0 = new FrameworkElementFactory(typeof(ColumnDefinition));
            btnColumn0.SetValue(ColumnDefinition.WidthProperty, new GridLength(16));
            btnGrid.AppendChild(btnColumn0);
            var btnColumn1 = new FrameworkElementFactory(typeof(ColumnDefinition));
            btnColumn1.SetValue(ColumnDefinition.WidthProperty, new GridLength(1, GridUnitType.Star));
            btnGrid.AppendChild(btnColumn1);
            //
            var statusCircle = new FrameworkElementFactory(typeof(Ellipse));
            // The dot sits right-aligned in a fixed 16-unit first column, with the text in the
            // star-sized column beside it.
            statusCircle.SetBinding(Shape.FillProperty, new Binding("AxisStatus")
            { Converter = new AxisStateToColorConverter() });
            statusCircle.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Right);
            statusCircle.SetValue(FrameworkElement.WidthProperty, 8.0);
            statusCircle.SetValue(FrameworkElement.HeightProperty, 8.0);
            statusCircle.SetValue(FrameworkElement.MarginProperty, new Thickness(0, 0, 6, 0));
            statusCircle.SetValue(Grid.ColumnProperty, 0);
            btnGrid.AppendChild(statusCircle);
            //
            var headerName = new FrameworkElementFactory(typeof(TextBlock));
            headerName.SetBinding(TextBlock.TextProperty, new Binding("MotorStatus") { Converter = new MotorStatusToTextConverter() });
            // The text's font size comes from the enclosing DataGridRow's FontSize, not from the
            // DataGrid's DataContext as in the headers.
            headerName.SetBinding(TextBlock.FontSizeProperty, new Binding("FontSize")
                {
                    RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGridRow), 1),
                    Converter = new FontSizeToDoubleConverter()
                });
            headerName.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Left);
            headerName.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            headerName.SetValue(Grid.ColumnProperty, 1);
            btnGrid.AppendChild(headerName);
            //
            btn.AppendChild(btnGrid);
            btn.SetValue(Grid.ColumnProperty, 0);
            template.AppendChild(btn);
            //
            // Ds301
            var headerNameNotDs402 = new FrameworkElementFactory(typeof(TextBlock));
            // Static text for devices without DS402, coloured dark grey.
            headerNameNotDs402.SetValue(TextBlock.TextProperty, "NaN");
            headerNameNotDs402.SetValue(TextBlock.ForegroundProperty, Brushes.DarkGray);
            headerNameNotDs402.SetBinding(UIElement.VisibilityProperty, new Binding("IsAxisDs402") { Converter = new BoolToNotVisibilityConverter() });
            headerNameNotDs402.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Left);
            headerNameNotDs402.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Stretch);
            headerNameNotDs402.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
            headerNameNotDs402.SetValue(Grid.ColumnProperty, 0);
            //
            template.AppendChild(headerNameNotDs402);
            //
            column.CellTemplate.VisualTree = template;
            columns.Add(column);
        }

        /// <summary>
        /// Shows MotionStatus for DS402 axes, coloured by PlcStatus, and a grey "NaN" for other
        /// devices. Both text blocks share one grid cell and are switched by IsAxisDs402.
        /// </summary>
        void AddMotionStatusColumn(ObservableCollection<DataGridColumn> columns, string header, bool last)
        {
            var column = new DataGridTemplateColumn
            {
                Header = header,
                Width = new DataGridLength(1, DataGridLengthUnitType.Star),
                MinWidth = MinColumnWidth,
                IsReadOnly = true,
                CanUserSort = true,                
                CellTemplate = new DataTemplate()
            };
            MakeHeaderStyle(column, last);
            // 
            var template = new FrameworkElementFactory(typeof(Grid));
            // DS402
            var ds402MotionStatus = new FrameworkElementFactory(typeof(TextBlock));
            ds402MotionStatus.SetBinding(TextBlock.TextProperty, new Binding("MotionStatus"));
            // The colour follows PlcStatus rather than the motion status, so this column is
            // coloured the same way as the PLC status column.
            ds402MotionStatus.SetBinding(TextBlock.ForegroundProperty, new Binding("PlcStatus")
            { Converter = new PLCStatusToColorConverter() });
            ds402MotionStatus.SetBinding(UIElement.VisibilityProperty, new Binding("IsAxisDs402")
                { Converter = new BoolToVisibilityConverter() });
            ds402MotionStatus.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Left);
            ds402MotionStatus.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Stretch);
            ds402MotionStatus.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
            ds402MotionStatus.SetValue(Grid.ColumnProperty, 0);
            template.AppendChild(ds402MotionStatus);
            //
            // Ds402 not available
            var ds301MotionStatus = new FrameworkElementFactory(typeof(TextBlock));
            ds301MotionStatus.SetValue(TextBlock.TextProperty, "NaN");
            ds301MotionStatus.SetValue(TextBlock.ForegroundProperty, Brushes.DarkGray);
            ds301MotionStatus.SetBinding(UIElement.VisibilityProperty, new Binding("IsAxisDs402")
            { Converter = new BoolToNotVisibilityConverter() });
            ds301MotionStatus.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Left);
            ds301MotionStatus.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Stretch);
            ds301MotionStatus.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
            ds301MotionStatus.SetValue(Grid.ColumnProperty, 0);
            template.AppendChild(ds301MotionStatus);
            //
            column.CellTemplate.VisualTree = template;
            columns.Add(column);
        }

        /// <summary>
        /// Switches on NetworkDriveStatus.ErrorStatus. Without an error, the cell shows the PLC
        /// status text with a matching tooltip and colour. With an error, it shows the last error
        /// message in red, a "..." button bound to ShowErrorCommand and an image button bound to
        /// ResetErrorCommand.
        /// </summary>
        void AddPlcStatusColumn(ObservableCollection<DataGridColumn> columns, string header, bool last)
        {
            var column = new DataGridTemplateColumn
            {
                Header = header,
                Width = new DataGridLength(1, DataGridLengthUnitType.Star),
                MinWidth = 100,
                IsReadOnly = false,
                CanUserSort = true,                
                CellTemplate = new DataTemplate()
            };
            MakeHeaderStyle(column, last);
            //
            var template = new FrameworkElementFactory(typeof(Grid));
            // Ds402
            var ds402MotionStatus = new FrameworkElementFactory(typeof(TextBlock));
            ds402MotionStatus.SetBinding(TextBlock.TextProperty, new Binding("PlcStatus")
            { Converter = new PLCStatusToStringConverter() });
            ds402MotionStatus.SetBinding(FrameworkElement.ToolTipProperty, new Binding("PlcStatus")
            { Converter = new PLCStatusToStringConverter() });
            ds402MotionStatus.SetBinding(TextBlock.ForegroundProperty, new Binding("PlcStatus")
            { Converter = new PLCStatusToColorConverter() });
            // The normal status text is bound through BoolToNotVisibilityConverter and the error
            // grid below through BoolToVisibilityConverter, both on ErrorStatus.
            ds402MotionStatus.SetBinding(UIElement.VisibilityProperty, new Binding("NetworkDriveStatus.ErrorStatus")
            { Converter = new BoolToNotVisibilityConverter() });
            ds402MotionStatus.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Left);
            ds402MotionStatus.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Stretch);
            ds402MotionStatus.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
            ds402MotionStatus.SetValue(Grid.ColumnProperty, 0);
            template.AppendChild(ds402MotionStatus);
            //
            // Error
            var errorMessageGrid = new FrameworkElementFactory(typeof(Grid));
            var errorMessageColumn0 = new FrameworkElementFactory(typeof(ColumnDefinition));
            errorMessageColumn0.SetValue(ColumnDefinition.WidthProperty, new GridLength(1, GridUnitType.Star));
            errorMessageGrid.AppendChild(errorMessageColumn0);
            var errorMessageColumn1 = new FrameworkElementFactory(typeof(ColumnDefinition));
            errorMessageColumn1.SetValue(ColumnDefinition.WidthProperty, GridLength.Auto);
            errorMessageGrid.AppendChild(errorMessageColumn1);
            var errorMessageColumn2 = new FrameworkElementFactory(typeof(ColumnDefinition));
            errorMessageColumn2.SetValue(ColumnDefinition.WidthProperty, GridLength.Auto);
            errorMessageGrid.AppendChild(errorMessageColumn2);
            //
            var errorMessage = new FrameworkElementFactory(typeof(TextBlock));
            errorMessage.SetBinding(TextBlock.TextProperty, new Binding("NetworkDriveLastError.ErrorMessage"));
            errorMessage.SetBinding(FrameworkElement.ToolTipProperty, new Binding("NetworkDriveLastError.ErrorMessage"));
            errorMessage.SetValue(TextBlock.ForegroundProperty, Brushes.Red);
            errorMessage.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Left);
            errorMessage.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Stretch);
            errorMessage.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
            errorMessage.SetValue(Grid.ColumnProperty, 0);
            errorMessageGrid.AppendChild(errorMessage);
            //
            var redbtnTemplate = ColumnHelper.CreateRedButtonTemplate();
            // Both buttons use the same control template instance from
            // ColumnHelper.CreateRedButtonTemplate. Their content is built as child factories of
            // each button.
            var errorMessageButton = new FrameworkElementFactory(typeof(Button));
            errorMessageButton.SetBinding(ButtonBase.CommandProperty, new Binding("ShowErrorCommand"));
            errorMessageButton.SetValue(FrameworkElement.ToolTipProperty, Resources.ShowAxisErrorToolTip);
            errorMessageButton.SetValue(Grid.ColumnProperty, 1);
            errorMessageButton.SetValue(FrameworkElement.WidthProperty, 17.0);
            errorMessageButton.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Stretch);
            errorMessageButton.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
            errorMessageButton.SetValue(Control.TemplateProperty, redbtnTemplate);
            var errorMessageButtonGrid = new FrameworkElementFactory(typeof(Grid));
            var errorMessageButtonText = new FrameworkElementFactory(typeof(TextBlock));
            errorMessageButtonText.SetValue(FrameworkElement.StyleProperty, ColumnHelper.CreateRedButtonTextStyle());
            errorMessageButtonText.SetValue(TextBlock.TextProperty, "...");
            errorMessageButtonText.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Center);
            errorMessageButtonText.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            errorMessageButtonGrid.AppendChild(errorMessageButtonText);
            errorMessageButton.AppendChild(errorMessageButtonGrid);
            errorMessageGrid.AppendChild(errorMessageButton);
            //
            var errorResetButton = new FrameworkElementFactory(typeof(Button));
            errorResetButton.SetBinding(ButtonBase.CommandProperty, new Binding("ResetErrorCommand"));
            errorResetButton.SetValue(FrameworkElement.ToolTipProperty, Resources.ResetAxisErrorToolTip);
            errorResetButton.SetValue(Grid.ColumnProperty, 2);
            errorResetButton.SetValue(FrameworkElement.WidthProperty, 22.0);
            errorResetButton.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Stretch);
            errorResetButton.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
            errorResetButton.SetValue(Control.TemplateProperty, redbtnTemplate);
            var errorResetButtonGrid = new FrameworkElementFactory(typeof(Grid));
            var errorResetButtonImage = new FrameworkElementFactory(typeof(Image));
            var errorResetButtonImageSource = new ImageSourceConverter();
            // The reset image is loaded from a pack URI into the view assembly's resources when
            // the column is built.
            errorResetButtonImage.SetValue(Image.SourceProperty, errorResetButtonImageSource.ConvertFromString("pack://application:,,,/SyreLio.MaestroStatusViewer.View;component/Resources/ResetError.png"));
            errorResetButtonImage.SetValue(FrameworkElement.HeightProperty, 12.0);
            errorResetButtonImage.SetValue(FrameworkElement.WidthProperty, 12.0);
            errorResetButtonGrid.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            errorResetButtonGrid.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            errorResetButtonGrid.AppendChild(errorResetButtonImage);
            errorResetButton.AppendChild(errorResetButtonGrid);
            errorMessageGrid.AppendChild(errorResetButton);
            //
            errorMessageGrid.SetBinding(UIElement.VisibilityProperty, new Binding("NetworkDriveStatus.ErrorStatus")
            { Converter = new BoolToVisibilityConverter() });
            // The error grid fills the same single grid cell as the normal status text.
            errorMessageGrid.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Stretch);
            errorMessageGrid.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
            errorMessageGrid.SetValue(Grid.ColumnProperty, 0);
            errorMessageGrid.SetValue(Grid.RowProperty, 0);
            template.AppendChild(errorMessageGrid);
            //
            column.CellTemplate.VisualTree = template;
            columns.Add(column);
        }

        /// <summary>
        /// Shows OpMode converted by Opm402Converter for DS402 axes, coloured by PlcStatus like the
        /// motion status column, and a grey "NaN" for other devices.
        /// </summary>
        void AddOpModeColumn(ObservableCollection<DataGridColumn> columns, string header, bool last)
        {
            var column = new DataGridTemplateColumn
            {
                Header = header,
                Width = new DataGridLength(1, DataGridLengthUnitType.Star),
                MinWidth = MinColumnWidth,
                IsReadOnly = true,
                CanUserSort = true,                
                CellTemplate = new DataTemplate()
            };
            MakeHeaderStyle(column, last);
            //
            var template = new FrameworkElementFactory(typeof(Grid));
            // Ds402
            var ds402OpMode = new FrameworkElementFactory(typeof(TextBlock));
            ds402OpMode.SetBinding(TextBlock.TextProperty, new Binding("OpMode")
            { Converter = new Opm402Converter() });
            ds402OpMode.SetBinding(TextBlock.ForegroundProperty, new Binding("PlcStatus")
            { Converter = new PLCStatusToColorConverter() });
            ds402OpMode.SetBinding(UIElement.VisibilityProperty, new Binding("IsAxisDs402")
            { Converter = new BoolToVisibilityConverter() });
            ds402OpMode.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Left);
            ds402OpMode.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Stretch);
            ds402OpMode.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
            ds402OpMode.SetValue(Grid.ColumnProperty, 0);
            template.AppendChild(ds402OpMode);
            //
            // Ds402 not available
            var ds301MotionStatus = new FrameworkElementFactory(typeof(TextBlock));
            ds301MotionStatus.SetValue(TextBlock.TextProperty, "NaN");
            ds301MotionStatus.SetValue(TextBlock.ForegroundProperty, Brushes.DarkGray);
            ds301MotionStatus.SetBinding(UIElement.VisibilityProperty, new Binding("IsAxisDs402")
            { Converter = new BoolToNotVisibilityConverter() });
            ds301MotionStatus.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Left);
            ds301MotionStatus.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Stretch);
            ds301MotionStatus.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
            ds301MotionStatus.SetValue(Grid.ColumnProperty, 0);
            template.AppendChild(ds301MotionStatus);
            //
            column.CellTemplate.VisualTree = template;
            columns.Add(column);
        }

        /// <summary>
        /// Auto width, not resizable, with a minimum of 25, bound to RowIndex on each device
        /// status.
        /// </summary>
        void AddDeviceNumberColumn(ObservableCollection<DataGridColumn> columns, string header, bool last)
        {
            var column = new DataGridTextColumn
            {
                Header = header,
                Binding = new Binding("RowIndex"),
                Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
                MinWidth = 25,
                IsReadOnly = true,
                CanUserSort = true,
                CanUserResize = false
            };
            MakeHeaderStyle(column, last);
            columns.Add(column);
        }

        /// <summary>
        /// Formats the bound value with three decimals for DS402 axes, for example 1.5 as "1.500".
        /// Other devices show a grey "NaN".
        /// </summary>
        void AddFloatTextDs402Column(ObservableCollection<DataGridColumn> columns, string header, string binding, bool last)
        {
            var column = new DataGridTemplateColumn
            {
                Header = header,
                Width = new DataGridLength(1, DataGridLengthUnitType.Star),
                MinWidth = MinColumnWidth,
                IsReadOnly = true,
                CanUserSort = true,
                CellTemplate = new DataTemplate()
            };
            MakeHeaderStyle(column, last);
            //
            var template = new FrameworkElementFactory(typeof(Grid));
            // Ds402
            var ds402FloatText = new FrameworkElementFactory(typeof(TextBlock));
            ds402FloatText.SetBinding(TextBlock.TextProperty, new Binding(binding) { StringFormat = "{0:F3}" });
            ds402FloatText.SetValue(TextBlock.ForegroundProperty, Brushes.Black);
            ds402FloatText.SetBinding(UIElement.VisibilityProperty, new Binding("IsAxisDs402") { Converter = new BoolToVisibilityConverter() });
            ds402FloatText.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Left);
            ds402FloatText.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Stretch);
            ds402FloatText.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
            ds402FloatText.SetValue(Grid.ColumnProperty, 0);
            template.AppendChild(ds402FloatText);
            //
            // Ds402 not available
            var ds301FloatText = new FrameworkElementFactory(typeof(TextBlock));
            ds301FloatText.SetValue(TextBlock.TextProperty, "NaN");
            ds301FloatText.SetValue(TextBlock.ForegroundProperty, Brushes.DarkGray);
            ds301FloatText.SetBinding(UIElement.VisibilityProperty, new Binding("IsAxisDs402") { Converter = new BoolToNotVisibilityConverter() });
            ds301FloatText.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Left);
            ds301FloatText.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Stretch);
            ds301FloatText.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
            ds301FloatText.SetValue(Grid.ColumnProperty, 0);
            template.AppendChild(ds301FloatText);
            //
            column.CellTemplate.VisualTree = template;
            columns.Add(column);
        }

        private void AddFloatTextColumn(ObservableCollection<DataGridColumn> columns, string header, string binding, bool last)
        {
            var column = new DataGridTextColumn
            {
                Header = header,
                Binding = new Binding(binding) { StringFormat = "{0:F3}" },
                Width = new DataGridLength(1, DataGridLengthUnitType.Star),
                MinWidth = MinColumnWidth,
                IsReadOnly = true,
                CanUserSort = true
            };
            MakeHeaderStyle(column, last);
            columns.Add(column);
        }

        /// <summary>
        /// Formats the bound value as eight hex digits with a 0x prefix for DS402 axes, for example
        /// 255 as "0x000000FF". Other devices show a grey "NaN".
        /// </summary>
        void AddHexTextDs402Column(ObservableCollection<DataGridColumn> columns, string header, string binding, bool last)
        {
            var column = new DataGridTemplateColumn
            {
                Header = header,
                Width = new DataGridLength(1, DataGridLengthUnitType.Star),
                MinWidth = MinColumnWidth,
                IsReadOnly = true,
                CanUserSort = true,
                CellTemplate = new DataTemplate()
            };
            MakeHeaderStyle(column, last);
            //
            var template = new FrameworkElementFactory(typeof(Grid));
            // Ds402
            var ds402HexText = new FrameworkElementFactory(typeof(TextBlock));
            ds402HexText.SetBinding(TextBlock.TextProperty, new Binding(binding) { StringFormat = "0x{0:X8}" });
            ds402HexText.SetValue(TextBlock.ForegroundProperty, Brushes.Black);
            ds402HexText.SetBinding(UIElement.VisibilityProperty, new Binding("IsAxisDs402") { Converter = new BoolToVisibilityConverter() });
            ds402HexText.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Left);
            ds402HexText.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Stretch);
            ds402HexText.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
            ds402HexText.SetValue(Grid.ColumnProperty, 0);
            template.AppendChild(ds402HexText);
            //
            // Ds402 not available
            var ds301HexText = new FrameworkElementFactory(typeof(TextBlock));
            ds301HexText.SetValue(TextBlock.TextProperty, "NaN");
            ds301HexText.SetValue(TextBlock.ForegroundProperty, Brushes.DarkGray);
            ds301HexText.SetBinding(UIElement.VisibilityProperty, new Binding("IsAxisDs402") { Converter = new BoolToNotVisibilityConverter() });
            ds301HexText.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Left);
            ds301HexText.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Stretch);
            ds301HexText.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
            ds301HexText.SetValue(Grid.ColumnProperty, 0);
            template.AppendChild(ds301HexText);
            //
            column.CellTemplate.VisualTree = template;
            columns.Add(column);
        }

        /// <summary>
        /// Same hex format as the DS402 variant, but in a plain text column shown for every device.
        /// </summary>
        void AddHexTextColumn(ObservableCollection<DataGridColumn> columns, string header, string binding, bool last)
        {
            var column = new DataGridTextColumn
            {
                Header = header,
                Binding = new Binding(binding) { StringFormat = "0x{0:X8}" },
                Width = new DataGridLength(1, DataGridLengthUnitType.Star),
                MinWidth = MinColumnWidth,
                IsReadOnly = true,
                CanUserSort = true
            };
            MakeHeaderStyle(column, last);
            columns.Add(column);
        }

        /// <summary>
        /// Default for bindings not named in PrepareColumns. The value is shown as plain text for
        /// DS402 axes, and other devices show a grey "NaN".
        /// </summary>
        void AddTextDs402Column(ObservableCollection<DataGridColumn> columns, string header, string binding, bool last)
        {
            var column = new DataGridTemplateColumn
            {
                Header = header,
                Width = new DataGridLength(1, DataGridLengthUnitType.Star),
                MinWidth = MinColumnWidth,
                IsReadOnly = true,
                CanUserSort = true,
                CellTemplate = new DataTemplate()
            };
            MakeHeaderStyle(column, last);
            //
            var template = new FrameworkElementFactory(typeof(Grid));
            // Ds402
            var ds402FloatText = new FrameworkElementFactory(typeof(TextBlock));
            ds402FloatText.SetBinding(TextBlock.TextProperty, new Binding(binding));
            ds402FloatText.SetValue(TextBlock.ForegroundProperty, Brushes.Black);
            ds402FloatText.SetBinding(UIElement.VisibilityProperty, new Binding("IsAxisDs402") { Converter = new BoolToVisibilityConverter() });
            ds402FloatText.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Left);
            ds402FloatText.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Stretch);
            ds402FloatText.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
            ds402FloatText.SetValue(Grid.ColumnProperty, 0);
            template.AppendChild(ds402FloatText);
            //
            // Ds402 not available
            var ds301FloatText = new FrameworkElementFactory(typeof(TextBlock));
            ds301FloatText.SetValue(TextBlock.TextProperty, "NaN");
            ds301FloatText.SetValue(TextBlock.ForegroundProperty, Brushes.DarkGray);
            ds301FloatText.SetBinding(UIElement.VisibilityProperty, new Binding("IsAxisDs402") { Converter = new BoolToNotVisibilityConverter() });
            ds301FloatText.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Left);
            ds301FloatText.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Stretch);
            ds301FloatText.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
            ds301FloatText.SetValue(Grid.ColumnProperty, 0);
            template.AppendChild(ds301FloatText);
            //
            column.CellTemplate.VisualTree = template;
            columns.Add(column);
        }

        /// <summary>
        /// Plain text column bound to the given path, shown for every device.
        /// </summary>
        void AddTextColumn(ObservableCollection<DataGridColumn> columns, string header, string binding, bool last)
        {
            var column = new DataGridTextColumn
            {
                Header = header,
                Binding = new Binding(binding),
                Width = new DataGridLength(1, DataGridLengthUnitType.Star),
                MinWidth = MinColumnWidth,
                IsReadOnly = true,
                CanUserSort = true
            };
            MakeHeaderStyle(column, last);
            columns.Add(column);
        }

        /// <summary>
        /// Gives every header a transparent background and a dark grey left border; only the last
        /// column also gets a right border. The font size is bound to the DataGrid's
        /// DataContext.FontSize through FontSizeToDoubleConverter.
        /// </summary>
        static void MakeHeaderStyle(DataGridColumn column, bool last)
        {
            column.HeaderStyle = new Style(typeof(DataGridColumnHeader));
            column.HeaderStyle.Setters.Add(new Setter(Control.BackgroundProperty, Brushes.Transparent));
            column.HeaderStyle.Setters.Add(new Setter(Control.BorderBrushProperty, Brushes.DarkGray));
            // For example, with three columns the first two get (1,0,0,0) and the third gets
            // (1,0,1,0), so each column boundary has exactly one line.
            column.HeaderStyle.Setters.Add(new Setter(Control.BorderThicknessProperty, last ? new Thickness(1, 0, 1, 0) : new Thickness(1, 0, 0, 0)));
            column.HeaderStyle.Setters.Add(new Setter(Control.FontSizeProperty, new Binding("DataContext.FontSize")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGrid), 1),
                Converter = new FontSizeToDoubleConverter()
            }));
        }

        /// <summary>
        /// Captures the current window and column headers into a new settings object, reading them
        /// inside the delegate passed to DispatchService.Invoke. Only string headers are taken, so
        /// the port columns are captured through their Header text.
        /// </summary>
        public MaestroStatusViewerSettings GetCurrentSettings()
        {
            var result = new MaestroStatusViewerSettings();
            DispatchService.Invoke(() =>
            {
                result.StartingDeviceNumber = StartingDeviceNumber;
                result.NumberOfDevices = NumberOfDevices;
                if (StatusCollectionColumns != null)
                    foreach (var column in StatusCollectionColumns)
                    {
                        var header = column.Header as string;
                        // Empty headers and repeated headers are skipped, so each header appears
                        // once, in grid order.
                        if (!String.IsNullOrEmpty(header) && !result.Columns.Contains(header))
                            result.Columns.Add(header);
                    }
            });
            return result;
        }

        /// <summary>
        /// UInt32.MaxValue is a sentinel meaning "use MaxNumberOfDevices". For example, passing 12
        /// gives start 1 and 12 devices with the default columns for the target.
        /// </summary>
        public MaestroStatusViewerSettings GetDefaultSettings(MaestroTargetModel maestro, uint numberOfDevices = UInt32.MaxValue)
        {
            return new MaestroStatusViewerSettings(MaestroStatusViewerSettings.GetDefaultColumns(maestro), 1, 
                numberOfDevices == UInt32.MaxValue ? MaxNumberOfDevices : numberOfDevices);
        }

        /// <summary>
        /// Replaces Settings with the defaults, then saves them to the target's file and applies
        /// them.
        /// </summary>
        public void ApplyDefaultConfiguration(MaestroTargetModel maestro, uint numberOfDevices = UInt32.MaxValue)
        {
            Settings = GetDefaultSettings(maestro, numberOfDevices);
            ApplyConfiguration(maestro);
        }

        /// <summary>
        /// The in-memory Settings is written to disk and then applied directly from memory; the
        /// file is not read back.
        /// </summary>
        void ApplyConfiguration(MaestroTargetModel maestro)
        {
            SaveConfigurationFile(maestro, Settings);
            LoadConfigurationFile(maestro, Settings);
        }

        /// <summary>
        /// Settings without columns are ignored. The task is stopped while the new settings are
        /// saved and applied, the limits and the displayed window are recomputed, and the task is
        /// restarted only when connected.
        /// </summary>
        public void ApplyConfiguration(MaestroStatusViewerSettings settings)
        {
            if (Maestro == null || settings == null || settings.ColumnsCount == 0)
                return;
            // Stops the task, without destroying it, so it can be restarted after the window and
            // bulk-read lists change.
            if (Maestro.Connected)
                StopTask(false);
            Settings = settings;
            ApplyConfiguration(Maestro);
            UpdateMaxDevicesNumber();
            UpdateDisplayedStatusCollection();
            if (Maestro.Connected)
                StartTask(Maestro);
        }
        /// <summary>
        /// Reads Settings from the target's file if it exists. A missing file, a failed read or a
        /// null result returns false, so InitializeTool applies defaults instead.
        /// </summary>
        public bool LoadConfigurationFile(MaestroTargetModel maestro)
        {
            try
            {
                if (maestro == null)
                    return false;
                var configPath = GetConfigurationFilePath(maestro);
                if (!File.Exists(configPath))
                    return false;
                // Settings is replaced even when the read returns null; in that case the method
                // returns false and the caller applies defaults.
                Settings = MaestroStatusViewerSettings.Deserialize(configPath);
                if (Settings == null)
                    return false;
                // Verify Number of Devices
                if ((uint)StatusCollection.Count < Settings.NumberOfDevices)
                    Settings.NumberOfDevices = (uint)StatusCollection.Count;
                // The saved device count is first lowered to the number of devices present. For
                // example, a file asking for 43 devices on a 12-device network is applied as 12.
                return LoadConfigurationFile(maestro, Settings);
            }
            catch (Exception e)
            {
                // Any exception is shown as a load error with its message and treated as a failed
                // load.
                MaestroStatusViewerErrors.ShowErrorMessage(MaestroStatusViewerErrors.IdLoadConfigurationFile, e.Message);
                return false;
            }
        }

        /// <summary>
        /// Applies settings to the window and the columns, then rebuilds the bulk-read lists.
        /// Returns false only for a missing target or settings.
        /// </summary>
        public bool LoadConfigurationFile(MaestroTargetModel maestro, MaestroStatusViewerSettings settings)
        {
            if (maestro == null || settings == null)
                return false;
            //
            NumberOfDevices = settings.NumberOfDevices;
            // The count is assigned before the start because the count's setter recomputes
            // MaxStartingDeviceNumber, and the start is then validated against that new limit.
            StartingDeviceNumber = settings.StartingDeviceNumber;
            StatusCollectionColumns = PrepareColumns(settings);
            //
            PrepareBulkRead(maestro);
            // PrepareBulkRead follows the column rebuild; it derives the read parameters from the
            // current Settings columns.
            return true;
        }

        /// <summary>
        /// Saves the current Settings. Nothing is written when Settings is null.
        /// </summary>
        public void SaveConfigurationFile(MaestroTargetModel maestro)
        {
            SaveConfigurationFile(maestro, Settings);
        }

        /// <summary>
        /// Writes the settings to the target's file, creating the folder if needed. An existing
        /// file first replaces the backup copy. A failed serialization shows an error with the
        /// path, and an exception shows an error with its message.
        /// </summary>
        public void SaveConfigurationFile(MaestroTargetModel maestro, MaestroStatusViewerSettings settings)
        {
            try
            {
                if (maestro == null || settings == null)
                    return;
                // The Ex variant creates the target folder, so saving works the first time for a
                // new target.
                var configPath = GetConfigurationFilePathEx(maestro);
                if (String.IsNullOrEmpty(configPath))
                    return;
                //
                if (File.Exists(configPath))
                {
                    // The old backup is deleted before the move, since File.Move fails when the
                    // destination exists. After this, the backup holds the previous settings file.
                    var configBackPath = GetConfigurationFileBackPath(maestro);
                    if (!String.IsNullOrEmpty(configBackPath))
                    {
                        if (File.Exists(configBackPath))
                            File.Delete(configBackPath);
                        File.Move(configPath, configBackPath);
                    }
                }
                // A false result from Serialize is reported with the file path, and the backup
                // made above is left in place.
                if (!settings.Serialize(configPath))
                    MaestroStatusViewerErrors.ShowErrorMessage(MaestroStatusViewerErrors.IdSaveConfigurationFile, configPath);
            }
            catch (Exception e)
            {
                MaestroStatusViewerErrors.ShowErrorMessage(MaestroStatusViewerErrors.IdSaveConfigurationFile, e.Message);
            }
        }

        /// <summary>
        /// Builds &lt;workspace folder&gt;/Targets/&lt;target name&gt;. For example, a workspace at
        /// C:\Work\Plant.ws with target M1 gives C:\Work\Targets\M1. It is empty without a target
        /// or a workspace folder.
        /// </summary>
        public string GetConfigurationFileDir(MaestroTargetModel maestro)
        {
            if (maestro == null)
                return string.Empty;
            var workspacePath = Path.GetDirectoryName(MainModel.Instance.Workspace.Path);
            if (String.IsNullOrEmpty(workspacePath))
                return string.Empty;
            workspacePath = Path.Combine(workspacePath, "Targets");
            return Path.Combine(workspacePath, maestro.Name);
        }

        /// <summary>
        /// Same folder as GetConfigurationFileDir, created when missing. Only the save path uses
        /// it.
        /// </summary>
        public string GetConfigurationFileDirEx(MaestroTargetModel maestro)
        {
            var configDir = GetConfigurationFileDir(maestro);
            if (String.IsNullOrEmpty(configDir))
                return string.Empty;
            if (!Directory.Exists(configDir))
                Directory.CreateDirectory(configDir);
            return configDir;
        }

        /// <summary>
        /// Does not create the folder, so loading never creates folders; a missing folder simply
        /// makes File.Exists false.
        /// </summary>
        public string GetConfigurationFilePath(MaestroTargetModel maestro)
        {
            var configDir = GetConfigurationFileDir(maestro);
            if (String.IsNullOrEmpty(configDir))
                return string.Empty;
            return Path.Combine(configDir, ConfigFile);
        }

        /// <summary>
        /// Settings file path for saving, inside the folder that GetConfigurationFileDirEx has just
        /// ensured exists.
        /// </summary>
        public string GetConfigurationFilePathEx(MaestroTargetModel maestro)
        {
            var configDir = GetConfigurationFileDirEx(maestro);
            if (String.IsNullOrEmpty(configDir))
                return string.Empty;
            return Path.Combine(configDir, ConfigFile);
        }

        /// <summary>
        /// Backup path next to the settings file. It uses the non-creating folder lookup, because
        /// it is only needed once a settings file already exists.
        /// </summary>
        public string GetConfigurationFileBackPath(MaestroTargetModel maestro)
        {
            var configDir = GetConfigurationFileDir(maestro);
            if (String.IsNullOrEmpty(configDir))
                return string.Empty;
            return Path.Combine(configDir, ConfigFileBack);
        }

        #endregion

        #region Help module

        // Help module
        public override string HelpKey
        {
            // The floating tool and the docked tool open different help topics.
            get 
            {
                return IsFloating ? HelpKeyFloating : HelpKeyMain; 
            }
        }
        #endregion
    }
}
