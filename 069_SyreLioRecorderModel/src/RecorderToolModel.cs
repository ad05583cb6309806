/*
 * Keeps one RecordingSetup per target in RecordingSetups, creating it when a target is selected or
 * when CurrentRecordingSetup is read, and drops it when the workspace removes that target. Beside
 * the setups it holds display state: chart data built in the constructor, riders, resolution and
 * record-time choices, zoom and layout flags, and recording status. These members raise
 * property-change notifications and pass load-scope, auto-stop and save-JPEG requests on to
 * subscribers. Activate subscribes to target removal in the workspace and Deactivate unsubscribes;
 * CanDeactivate asks the user first while RecorderBL is active. XML serialization writes one empty
 * element and skips it on read.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using SyreLio.Core.Base.Collections;
using SyreLio.Main.Model;
using SyreLio.Settings.Model.ToolSettings;
using SyreLio.Target.Model;
using SyreLio.Tools.Model;
using SyreLio.Workspace.Model;
using DraleLix.Common.EASComponents;
using DraleLix.Common.EASComponents.Personality;
using DraleLix.Common.EASComponents.Recording;
using SyreLio.Recorder.Model.Properties;
using SyreLio.Recorder.Model.Setup;
using System.ComponentModel;
using SyreLio.Core.Model;
using System.Windows;
using System.Windows.Input;
using Common.Logging;

namespace SyreLio.Recorder.Model
{
    public class RecorderToolModel : ToolModel, IXmlSerializable
    {
        public const int MIN_POLLING_INTERVAL = 100;

        private BetterObservableCollection<StringDouble> _resolutionList = new BetterObservableCollection<StringDouble>();
        private static readonly ILog Log = LogManager.GetLogger(typeof(ToolModel));
        private const string NameControls = "Recorder";
        public object NewScopeMonitor = new object();
        public double SamplingTime = 5e-05;

        #region Events

        public event EventHandler ChartsDataReadyEvent;

        public event EventHandler<PositionChangedEventArgs> PositionChanged;

        public event EventHandler AutoStopSingleEvent;

        public event EventHandler ActiveChartChangedEvent;

        public delegate void ChartEventHandler(object sender, ChartEventArgs param);
        public delegate void SaveFileEventHandler(string filePath);


        #endregion


        public bool IsNormalStopUpdate { get; set; }

        /// <summary>
        /// Runs only in Tool mode. It detaches the handler from the setup bound before, then looks
        /// up the new target's setup, or creates and stores one. It attaches to that setup and
        /// notifies that CurrentRecordingSetup changed. The base class handles the change last.
        /// </summary>
        protected override void OnSelectedTargetChanged(TargetSelectionEventArgs e)
        {
            if (RecorderToolMode == RecorderToolMode.Tool)
            {
                //unbind events
                if (_currentRecordingSetup != null)
                {
                    // Removing a newly built delegate works because delegates compare equal when
                    // they share the same target object and method.
                    _currentRecordingSetup.PropertyChanged -=
                        new PropertyChangedEventHandler(CurrentRecordingSetup_PropertyChanged);
                }
                //bind events
                if (_selectedTarget != null)
                {
                    // Creating the entry here follows the same rule as the CurrentRecordingSetup
                    // getter: every selected target has a setup.
                    if (!RecordingSetups.ContainsKey(_selectedTarget))
                        RecordingSetups.Add(_selectedTarget, new RecordingSetup(_selectedTarget));
                    _currentRecordingSetup = RecordingSetups[_selectedTarget];
                    _currentRecordingSetup.PropertyChanged += new PropertyChangedEventHandler(CurrentRecordingSetup_PropertyChanged);
                }

                // Raised even when no target is selected, so bindings read CurrentRecordingSetup
                // again and get null.
                InvokeRecordingSetupUpdatedEvent();

            }
            base.OnSelectedTargetChanged(e);
        }

        private void CurrentRecordingSetup_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }




        /// <summary>
        /// Maps a tool type to its display name. Tool, and any value not listed, fall back to the
        /// base DisplayName; the two tab types use resource strings.
        /// </summary>
        public string GetDisplayNameForToolType(RecorderToolType toolType)
        {
            switch (toolType)
            {
                case RecorderToolType.Tool:
                    return base.DisplayName;
                case RecorderToolType.DesignTab:
                    return Resources.RecorderViewRibbonTabName;
                case RecorderToolType.SetupTab:
                    return Resources.RecordingRibbonTabName;
                default:
                    return base.DisplayName;
            }
        }

        /// <summary>
        /// The workspace is cached and subscribed only while Active is false, so calling Activate
        /// again on an active tool adds no second handler.
        /// </summary>
        public override void Activate()
        {
            if (!Active)
            {
                _workspace = MainModel.Instance.Workspace;
                _workspace.RemoveTargetEvent += new EventHandler<TargetModelEventArgs>(Workspace_RemoveTargetEvent);
            }
            base.Activate();
        }

        /// <summary>
        /// Returns false only when RecorderBL exists, is active, and the user answers anything but
        /// Yes. In every other case deactivation is allowed, including when RecorderBL is null.
        /// </summary>
        public override bool CanDeactivate()
        {
            if (RecorderBL != null && RecorderBL.IsActive)
            {
                if (SyreLio.Core.UI.DynamicDialog.MessagePanel.ShowWarningMessagePanel(RecorderToolModel.NameControls, Resources.MSG_STOP_RECORDER_YESNO,
                    System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Unsubscribes from the instance cached by Activate. The field is not cleared, and the
        /// next Activate replaces it with the workspace current at that time.
        /// </summary>
        public override void Deactivate()
        {
            if (_workspace != null)
            {
                _workspace.RemoveTargetEvent -= new EventHandler<TargetModelEventArgs>(Workspace_RemoveTargetEvent);
            }
            base.Deactivate();
        }

        /// <summary>
        /// Clears the selection when the removed target is the selected one, then discards its
        /// stored setup, so RecordingSetups does not keep an entry for a target the workspace
        /// dropped.
        /// </summary>
        private void Workspace_RemoveTargetEvent(object sender, TargetModelEventArgs e)
        {
            if (SelectedTarget == e.Target)
            {
                SelectedTarget = null;
            }
            if (RecordingSetups.ContainsKey(e.Target))
            {
                RecordingSetups.Remove(e.Target);
            }
        }

        public override string HelpKey
        {
            get
            {
                // A floating window gets its own help key.
                return (this.IsFloating) ? "FloatingRecorderToolModel" : "RecorderToolModel";
            }
        }

        public bool IsInRecordingModeAuto
        {
            // The null checks come first so that && stops before any dereference. Reading
            // CurrentRecordingSetup can create and store a setup for the selected target as a side
            // effect.
            get { return SelectedTarget != null && CurrentRecordingSetup != null && SelectedTarget.IsInRecordingMode && CurrentRecordingSetup.TriggerSetup.TrigMode == TriggerMode.Automatic; }
        }

        /// <summary>
        /// Only raises a change for CurrentRecordingSetup, which makes bindings read the getter
        /// again.
        /// </summary>
        public void InvokeRecordingSetupUpdatedEvent()
        {
           NotifyPropertyChanged("CurrentRecordingSetup");
        }


        public BetterObservableCollection<StringDouble> ResolutionList
        {
            get 
            { 
                return this._resolutionList; 
            }
            // Order matters. The new list is stored and ResolutionList_Changed runs first.
            // RecorderGapIndex is then saved before the property notification, because bindings
            // may reset it to -1 when the list is replaced. Example: the index is 3 and the
            // binding sets it to -1, so it is restored to 3. A target must be selected, because
            // CurrentRecordingSetup is read without a null check.
            set 
            { 
                this._resolutionList = value;

                if (ResolutionList_Changed != null)
                    ResolutionList_Changed(this, EventArgs.Empty);

                int selectedSource = CurrentRecordingSetup.RecorderGapIndex;

                OnPropertyChanged("ResolutionList");
                
                //if connections removed (selected source = -1) so restore selecctin index
                if (CurrentRecordingSetup.RecorderGapIndex == -1)
                    CurrentRecordingSetup.RecorderGapIndex = selectedSource;
            }
        }
        public event EventHandler ResolutionList_Changed;

        public event EventHandler ResolutionSelection_Changed;

        public int TimeResolution { get; set; }

        public int RecordingLength { get; set; }

        private StringDouble _selectedResolution = null;
        /// <summary>
        /// Raises ResolutionSelection_Changed on every assignment, even when the value is the same,
        /// and raises no property notification.
        /// </summary>
        public StringDouble SelectedResolution
        {
            get { return this._selectedResolution; }
            set
            {
                _selectedResolution = value;

                if (ResolutionSelection_Changed != null)
                    ResolutionSelection_Changed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Defaults to 1. The constructor sets the same value again.
        /// </summary>
        private int _selectedResolutionIndex = 1;
        public int SelectedResolutionIndex
        {
            get { return this._selectedResolutionIndex; }
            set
            {
                this._selectedResolutionIndex = value;
                OnPropertyChanged("SelectedResolutionIndex");
            }
        }


        private StringDouble _selectedRecordTime = null;
        /// <summary>
        /// Works like SelectedResolution: every assignment raises RecordTimeSelection_Changed.
        /// </summary>
        public StringDouble SelectedRecordTime
        {
            get { return this._selectedRecordTime; }
            set
            {
                _selectedRecordTime = value;

                if (RecordTimeSelection_Changed != null)
                    RecordTimeSelection_Changed(this, EventArgs.Empty);
            }
        }
        public event EventHandler RecordTimeSelection_Changed;

        public event SaveFileEventHandler SaveJpegEvent;


        /// <summary>
        /// Chosen in the constructor. It decides whether the setup dictionary exists and whether
        /// target changes are handled.
        /// </summary>
        public RecorderToolMode RecorderToolMode { get; set; }
        public TriggerMode LastRunTriggerMode { get; set; }
        public double LastSavedX { get; set; }
        public int AutoSavedFileCount { get; set; }

        private bool _isAutoOnStoping;
        public bool IsAutoOnStoping
        {
            get { return _isAutoOnStoping; }
            set { _isAutoOnStoping = value; }
        }

        public object AutoSaveLocker = new object();

        private bool _needSaveAuto;
        public bool NeedSaveAuto
        {
            get { return _needSaveAuto; }
            set
            {
                if (_needSaveAuto != value)
                {
                    _needSaveAuto = value;
                }
            }
        }

        private Dictionary<SignalKey, SignalSetup> _signalSetupDictionary;
        public Dictionary<SignalKey, SignalSetup> SignalSetupDictionary
        {
            get { return _signalSetupDictionary; }
            set { _signalSetupDictionary = value; }
        }

        private Dictionary<string, int> _recCategoriesList;
        public Dictionary<string, int> RecCategoriesList
        {
            get { return _recCategoriesList; }
            set { _recCategoriesList = value; }
        }

        private Dictionary<int, string> _recOrderList;
        public Dictionary<int, string> RecOrderList
        {
            get { return _recOrderList; }
            set { _recOrderList = value; }
        }
        public Dictionary<TargetModel, GmasNodeDescription> GmasAxes { get; set; }
        public PersonalityBase Personality { get; set; }
        public Queue<RecordingDataModel> RecordingDataModelQueue { get; set; }
        public DisplayData DispData { get; set; }

        /// <summary>
        /// Cached so that Deactivate unsubscribes from the same workspace that Activate subscribed
        /// to.
        /// </summary>
        WorkspaceModel _workspace = null;
        private string ConfigDirectory { get; set; }

        public bool IsGmas { get; set; }
        public bool IsTuner { get; set; }

        public bool ChartsEnable
        {
            get
            {
                return _chartsEnable;
            }

            set
            {
                if (_chartsEnable != value)
                {
                    _chartsEnable = value;
                    NotifyPropertyChanged("ChartsEnable");
                }
            }
        }

        TriggerMode triggerMode;

        private bool _chartsEnable = true;




        /// <summary>
        /// On a real change it raises ActiveChartChangedEvent with null EventArgs, so handlers must
        /// not use the args. The property notification follows.
        /// </summary>
        public int ActiveNumChart
        {
            get
            {
                return _activeNumChart;
            }

            set
            {
                if (_activeNumChart != value)
                {
                    _activeNumChart = value;
                    if (ActiveChartChangedEvent != null)
                    {
                        ActiveChartChangedEvent(this, null);
                    }
                    NotifyPropertyChanged("ActiveNumChart");
                }
            }
        }

        private int _activeNumChart;

        /// <summary>
        /// Notifies only when a different value is assigned; != compares references unless
        /// RiderData defines the operator. MainRider2 and MainChartData follow the same pattern.
        /// </summary>
        public RiderData MainRider1
        {
            get
            {
                return _mainRider1;
            }

            set
            {
                if (_mainRider1 != value)
                {
                    _mainRider1 = value;
                    NotifyPropertyChanged("MainRider1");
                }
            }
        }

        public RiderData MainRider2
        {
            get
            {
                return _mainRider2;
            }

            set
            {
                if (_mainRider2 != value)
                {
                    _mainRider2 = value;
                    NotifyPropertyChanged("MainRider2");
                }
            }
        }

        public ChartData MainChartData
        {
            get
            {
                return _mainChartData;
            }

            set
            {
                if (_mainChartData != value)
                {
                    _mainChartData = value;
                    NotifyPropertyChanged("MainChartData");
                }
            }
        }

        private RiderData _mainRider1;
        private RiderData _mainRider2;
        private ChartData _mainChartData;

        public ZoomType ActiveZoomType = ZoomType.None;

        public bool UnzoomAllEnabled
        {
            get
            {
                return _unzoomAllEnabled;
            }

            set
            {
                if (_unzoomAllEnabled != value)
                {
                    _unzoomAllEnabled = value;
                    NotifyPropertyChanged("UnzoomAllEnabled");
                }
            }
        }

        private bool _unzoomAllEnabled;

        /// <summary>
        /// Passes the original rider through as sender, so subscribers can tell which rider moved.
        /// </summary>
        void riderData_PositionChanged(object sender, PositionChangedEventArgs e)
        {
            if (PositionChanged != null)
            {
                PositionChanged(sender, e);
            }
        }

        /// <summary>
        /// Does nothing for null. Registering the same rider twice forwards each move twice, so
        /// pair this with UnregisterRider.
        /// </summary>
        private void RegisterRider(RiderData riderData)
        {
            if (riderData != null)
            {
                riderData.PositionChanged += new EventHandler<PositionChangedEventArgs>(riderData_PositionChanged);
            }
        }

        private void UnregisterRider(RiderData riderData)
        {
            if (riderData != null)
            {
                riderData.PositionChanged -= new EventHandler<PositionChangedEventArgs>(riderData_PositionChanged);
            }
        }

        public Dictionary<string, TriggerSetup> TriggerSourceSet
        {
            get;
            private set;
        }

        /// <summary>
        /// The getter returns null when no target is selected; otherwise it creates and stores a
        /// setup on first read. The setter only replaces the entry and notifies when a target is
        /// selected and the value differs by reference; with no selection the value is ignored.
        /// </summary>
        public RecordingSetup CurrentRecordingSetup
        {
            get
            {
                if (SelectedTarget != null)
                {
                    if (!RecordingSetups.ContainsKey(SelectedTarget))
                        RecordingSetups.Add(SelectedTarget, new RecordingSetup(SelectedTarget));
                    return RecordingSetups[SelectedTarget];
                }
                else return null;
            }
            set
            {
                if (SelectedTarget != null && RecordingSetups[SelectedTarget] != value)
                {
                    if (RecordingSetups.ContainsKey(SelectedTarget)) RecordingSetups[SelectedTarget] = value;
                    else RecordingSetups.Add(SelectedTarget, value);
                    InvokeRecordingSetupUpdatedEvent();
                }
            }
        }


        /// <summary>
        /// The setup whose PropertyChanged is currently subscribed. OnSelectedTargetChanged uses it
        /// to detach from the right instance.
        /// </summary>
        private RecordingSetup _currentRecordingSetup = null;

        public RecordingSetupDescriptor LastRecorderSetupDescriptor { get; private set; }

        public Dictionary<TargetModel, RecordingSetup> RecordingSetups { get; set; }

        /// <summary>
        /// Set to true only by the Tool-mode constructor; other modes leave it false.
        /// </summary>
        public bool AllowSaveRecordingSetups { get; set; }

        #region Contents

        private int _columnsCount;
        public int ColumnsCount
        {
            get
            {
                return _columnsCount;
            }
            set
            {
                if (_columnsCount != value)
                {
                    _columnsCount = value;
                    NotifyPropertyChanged("ColumnsCount");
                }
            }
        }

        private RecorderToolSettingsModel _settingsModel;

        /// <summary>
        /// Resolved on first read from the application settings by ID. If no entry exists, a new
        /// model is created, its folders are reset from the user-file settings, and it is stored
        /// back, so later readers share the instance. When the stored entry is another type, `as`
        /// yields null and the lookup repeats on the next read. The setter turns any other type
        /// into null, with the same effect.
        /// </summary>
        public override ToolSettingsModel SettingsModel
        {
            get
            {
                if (_settingsModel == null)
                {
                    var settingsModel = EASApplicationContext.Instance.CurrentSettingsModel;
                    if (settingsModel.ToolSettings.ContainsKey(ID)) _settingsModel = settingsModel.ToolSettings[ID] as RecorderToolSettingsModel;
                    else
                    {
                        _settingsModel = new RecorderToolSettingsModel();
                        _settingsModel.ResetFolders(settingsModel.UserFilesSettings);
                        settingsModel.ToolSettings[ID] = _settingsModel;
                    }
                }
                return _settingsModel;
            }
            set { _settingsModel = value as RecorderToolSettingsModel; }
        }

        /// <summary>
        /// Goes through SettingsModel, so the first access can create and register the settings.
        /// </summary>
        public string RecorderSettingsFolder
        {
            get
            {
                return (SettingsModel as RecorderToolSettingsModel).RecorderSettingsPath;
            }
            set
            {
                (SettingsModel as RecorderToolSettingsModel).RecorderSettingsPath = value;
            }
        }

        public string RecorderFolder
        {
            get { return SettingsModel.LoadSavePath; }
            set { SettingsModel.LoadSavePath = value; }
        }

        private bool _scopeLoaded;
        /// <summary>
        /// Every assignment notifies and invokes ScopeLoadedChanged with a null sender.
        /// ScopeLoadedChanged is a public delegate field, not an event, so outside code can also
        /// replace or invoke it.
        /// </summary>
        public bool ScopeLoaded
        {
            get { return _scopeLoaded; }
            set
            {
                _scopeLoaded = value;
                NotifyPropertyChanged("ScopeLoaded");

                if (ScopeLoadedChanged != null)
                    ScopeLoadedChanged(null, new EventArgs());
            }
        }
        public EventHandler ScopeLoadedChanged;

        private IRecorderBL _recorderBL = null;
        public IRecorderBL RecorderBL
        {
            get { return _recorderBL; }
            set
            {
                _recorderBL = value;
                OnPropertyChanged("RecorderBL");
            }
        }

        private bool _isInRecording;
        /// <summary>
        /// On a real change, CommandManager.InvalidateRequerySuggested runs through the dispatcher
        /// so that WPF command bindings check CanExecute again, then the property notification
        /// follows.
        /// </summary>
        public bool IsInRecording
        {
            get { return _isInRecording; }
            set
            {
                if (_isInRecording != value)
                {
                    _isInRecording = value;

                    SyreLio.Core.Base.Threading.DispatchService.Invoke(() => CommandManager.InvalidateRequerySuggested());

                    NotifyPropertyChanged("IsInRecording");
                }
            }
        }

        public GmasGeneralRecordingSetup GmasGeneralRecordingSetup { get; set; }

        public List<ReferencedSignalData> ReferencedSignals { get; set; }

        public bool ZeroRP0 { get; set; }

        private bool _suppressLayout;
        public bool SuppressLayout
        {
            get
            {
                return _suppressLayout;
            }
            set
            {
                if (_suppressLayout != value)
                {
                    _suppressLayout = value;
                    NotifyPropertyChanged("SuppressLayout");
                }
            }
        }

        public int RowCount { get; set; }

        /// <summary>
        /// Defaults to Tool mode.
        /// </summary>
        public RecorderToolModel() : this(RecorderToolMode.Tool)
        {
        }
        public RecorderToolModel(RecorderToolMode mode)
        {
            this.RecorderToolMode = mode;

            // Only Tool mode creates the setup dictionary and the data queue and allows saving
            // setups; other modes leave both collections null.
            if (RecorderToolMode == RecorderToolMode.Tool)
            {
                RecordingSetups = new Dictionary<TargetModel,RecordingSetup>();
                AllowSaveRecordingSetups = true;
                RecordingDataModelQueue = new Queue<RecordingDataModel>();
            }

            DispData = new DisplayData();
            DispData.ChartDataList = new SerializableDictionary<int, ChartData>();
            

            // These spacings are copied into every chart's padding below, so set them before the
            // loop.
            DispData.DisplayMData.DisplaySpacingAfterMax = 20;
            DispData.DisplayMData.DisplaySpacingBeforeMin = 20;

            //init default chart data
            for (int i = 0; i < MainModel.GetInstance().SettingsModel.GeneralSettings.MaxChartNumber; i++)
            {
                // One chart per index from 0 to MaxChartNumber - 1, keyed by its Index. Names use
                // i + 1; with MaxChartNumber 4, keys 0 to 3 get the numbers 1 to 4 in
                // ChartDefaultName.
                ChartData chartData = new ChartData(i);
                DispData.ChartDataList.Add(chartData.Index, chartData);                        
                chartData.ChartPersistent.Name = String.Format(Resources.ChartDefaultName, i + 1);    
                chartData.ChartVolatile.PaddingMax = DispData.DisplayMData.DisplaySpacingAfterMax;
                chartData.ChartVolatile.PaddingMin = DispData.DisplayMData.DisplaySpacingBeforeMin;
                chartData.ChartVolatile.GridLineStyle = (DispData.DisplayMData.IsSolidLine) ? LineStyleGallerex.Solid : LineStyleGallerex.Dash;
                chartData.ChartVolatile.GridDensity = DispData.DisplayMData.GridDensity;
                chartData.ChartVolatile.IsScaleSmallFont = DispData.DisplayMData.IsSmallFont;
            }
            // Charts 0 and 1 start visible. This needs MaxChartNumber of at least 2, or the
            // indexer throws.
            DispData.ChartDataList[0].ChartVolatile.Visible = true;
            DispData.ChartDataList[1].ChartVolatile.Visible = true;
            ColumnsCount = 1;
            _selectedResolutionIndex = 1;            
            _floatingWindowMinimumHeight = 600;
            _floatingWindowMinimumWidth = 800;
            ReferencedSignals = new List<ReferencedSignalData>();
            LastRecorderSetupDescriptor = new RecordingSetupDescriptor();
            ZeroRP0 = false;
            _multipleFloatingWindowsCount = 20;
        }

        /// <summary>
        /// Returns the same dictionary as RecCategoriesList, not a copy; it is null until assigned.
        /// </summary>
        public Dictionary<string, int> GetGmasCategoriesList()
        {
            return _recCategoriesList;
        }

        /// <summary>
        /// Returns the same dictionary as RecOrderList, null until assigned.
        /// </summary>
        public Dictionary<int, string> GetGmasRecOrderList()
        {
            return _recOrderList;
        }

        #endregion

        /// <summary>
        /// Merges by key. An existing chart keeps its object and other settings, and only its
        /// SignalDisplayDataList is replaced. A new key adds the given ChartData object itself.
        /// When DispData is null, nothing changes.
        /// </summary>
        public void SetNewChartDataList(SerializableDictionary<int, ChartData> chartDatList)
        {
            foreach (KeyValuePair<int, ChartData> chartData in chartDatList)
            {
                if (DispData != null)
                {
                    if (DispData.ChartDataList.ContainsKey(chartData.Key))
                    {
                        DispData.ChartDataList[chartData.Key].SignalDisplayDataList = chartData.Value.SignalDisplayDataList;
                    }
                    else
                    {
                        DispData.ChartDataList.Add(chartData.Key, chartData.Value);
                    }

                }
            }
        }

        #region Events

        public event ChartEventHandler ChartEvent;

        public event EventHandler LoadScopeEvent;

        #endregion

        /// <summary>
        /// Does nothing without subscribers; this object is the sender.
        /// </summary>
        public void InvokeLoadScopeEvent(System.EventArgs args)
        {
            if (LoadScopeEvent != null)
                LoadScopeEvent(this, args);
        }

        /// <summary>
        /// Raises LoadScopeEvent with empty EventArgs.
        /// </summary>
        public void NewScopAfterLoad()
        {
            InvokeLoadScopeEvent(new EventArgs());
        }

        /// <summary>
        /// Raises AutoStopSingleEvent with null args.
        /// </summary>
        public void AutoStopSingle()
        {
            if (AutoStopSingleEvent != null)
                AutoStopSingleEvent(this, null);
        }

        /// <summary>
        /// Hands the path to SaveJpegEvent subscribers; without any, nothing is saved.
        /// </summary>
        public void SaveAsJpeg(string path)
        {
            if (SaveJpegEvent != null)
                SaveJpegEvent(path);
        }


        #region Serialization

        /// <summary>
        /// Returns null, as IXmlSerializable implementations usually do.
        /// </summary>
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Skips the whole current element, so no state is restored, but the reader moves past it
        /// and the surrounding deserialization can go on.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            reader.Skip();
        }

        /// <summary>
        /// Writes one empty element. ReadXml skips it, so a round trip carries no state.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("RecorderConfiguraton");
            writer.WriteEndElement();
        }

        #endregion

    }
}
