/*
 * Backs a dialog for editing recorder signal setups. It builds a filterable tree of selectable
 * signals from the editor model, eight chart descriptors per setup, and a list of analysis kinds.
 * Commands add or remove signals on the chart collections. CollectionChanged handlers carry each
 * change back into the model dictionaries, which are keyed by chart index. They also keep a shared
 * list of signals that analyses may use, and one AnalysisSignalViewModel per analysis, in step. A
 * non-set-target model adds a second "group" setup alongside the standard one, and IsSecondSetup
 * chooses which setup the handlers and commands work on. Save writes chart names and X-axis
 * signals into the model and runs a save action. Cancel restores the names and colours recorded at
 * load time. Both unhook the handlers and close the dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using Common.Logging;
using SyreLio.Controller.Action;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Model;
using SyreLio.ErrorProcessing;
using SyreLio.Recorder.Action;
using SyreLio.Recorder.Action.AnalysisActions;
using SyreLio.Recorder.Action.RecorderToolAction;
using SyreLio.Recorder.Model;
using SyreLio.Recorder.Model.Analysis;
using SyreLio.Recorder.Model.Setup;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using DraleLix.GMAS.MMCLibDotNET.Recording;
using GalaSoft.MvvmLight.Command;
using ActionsResources = SyreLio.Recorder.Action.Properties.Resources;

namespace SyreLio.Recorder.ViewModel
{
    /// <summary>
    /// Exposes bindable properties and commands through INotifyPropertyChanged and supplies a help
    /// key through IHelpService. All editing state lives in the fields below and in the wrapped
    /// SignalsSetupEditorModel.
    /// </summary>
    public class SignalsEditViewModel : INotifyPropertyChanged, IHelpService
    {
        /// <summary>
        /// _selectionTabName is compared with these two names to decide which tab's selection
        /// AddSignalToChartExecute uses. SIGNALS is also passed to chart.NotifyPropertyChanged when
        /// the X slot is cleared.
        /// </summary>
        public const string SIGNALS = "Signals";
        public const string ANALYSES = "Analyses";
        /// <summary>
        /// FilterSignals compares a signal's MetaData.NameUser with this value to decide what stays
        /// visible while the extended list is off.
        /// </summary>
        private const string USER = "User";

        private readonly ILog log = LogManager.GetLogger(typeof(SignalsEditViewModel));
        /// <summary>
        /// Maps each analysis placed on a chart to the view model that edits it. Entries are added
        /// in AddAnalysisViewModel and removed in RemoveAnalysis. Several places read this map with
        /// the indexer, so an AnalysisSetupModel that becomes selected or is scanned in
        /// IsSignalUsed must already have an entry.
        /// </summary>
        private readonly Dictionary<AnalysisSetupModel, AnalysisSignalViewModel> _analysesViewModels =
            new Dictionary<AnalysisSetupModel, AnalysisSignalViewModel>();
        /// <summary>
        /// Descriptors of the plain signals currently on charts that analyses may take as inputs.
        /// IsSignalExists keeps one descriptor per signal identity, and RefreshAvailableSignals
        /// adds, renames and removes entries as the charts change.
        /// </summary>
        private List<AnalyzedSignalDescriptor> _analysisAvailableSignals = new List<AnalyzedSignalDescriptor>();
        /// <summary>
        /// Top-level view over _signalMetaDataList. Only AddSignalsNotSimpliq and AddSignalsGmas
        /// create it, so on the other tree-building paths it stays null; ExtendedSignalsList checks
        /// for that before refreshing the filter.
        /// </summary>
        private ICollectionView _signalsMetaDataCollectionView;
        private SearchStatus _showSearchResults = SearchStatus.Unsearch;
        private bool _showXAxisEnable = true;
        private bool _isForNonSetTarget;
        /// <summary>
        /// Signal tree for the standard setup. SignalMetaDataListForGroup holds the tree for the
        /// group setup of a non-set target.
        /// </summary>
        private List<HierarchicalSignalMD> _signalMetaDataList = new List<HierarchicalSignalMD>();
        private List<HierarchicalSignalMD> _signalMetaDataListForGroup = new List<HierarchicalSignalMD>();
        /// <summary>
        /// Eight chart descriptors for the standard setup, and eight for the group setup.
        /// InitSignalsSetupListByChart fills each list and reuses its descriptors once all eight
        /// exist.
        /// </summary>
        private List<SignalDescriptorsListByChart> _charts = new List<SignalDescriptorsListByChart>();
        private List<SignalDescriptorsListByChart> _chartsForGroup = new List<SignalDescriptorsListByChart>();
        private bool _isSecondSetup;
        private bool _isExtendedSignalsOptionVisible;
        private bool _extendedSignalsList;
        private bool _showXAxis;
        private bool _addSignalEnabled = true;
        private bool _isSingalsAmountValid = true;
        private string _searchText;

        private string _selectionTabName;
        /// <summary>
        /// The tree and list-box selections are kept separately so that switching ShowSearchResults
        /// can restore whichever one matches the visible control. _signalMetaDataSelected holds the
        /// one currently in effect.
        /// </summary>
        private object _signalMetaDataSelectedTree;
        private object _signalMetaDataSelectedListBox;
        private object _signalMetaDataSelected;
        private Analysis _analysisSelected;
        /// <summary>
        /// _chartSelected is the selection used by the commands. It mirrors _chartSelectedStandard
        /// or _chartSelectedForGroup, depending on IsSecondSetup, so each setup keeps its own last
        /// selection.
        /// </summary>
        private object _chartSelected;
        private object _chartSelectedStandard;
        private object _chartSelectedForGroup;
        private SignalsSetupEditorModel _model;
        private List<Analysis> _analyses;
        /// <summary>
        /// Grid row sizes in star notation. The second row holds the analysis editor and is
        /// collapsed ("0*") until an analysis is selected.
        /// </summary>
        private int minHeightSecondRow;
        private string heighFirstRow = "100*";
        private string heighSecondRow;
        private AnalysisSignalViewModel _analysisModelDescriptor;
        /// <summary>
        /// Null while the dialog is open, true after Save and false after Cancel. CancelExecute
        /// returns early once it is non-null, so a cancel that arrives after a save does not undo
        /// the saved names.
        /// </summary>
        private bool? _isCloseDialog;
        private bool _chartshasSignals;
        /// <summary>
        /// Set by ResetSignalsExecute while it empties the charts, so that
        /// SignalsY_CollectionChanged leaves the freshly rebuilt model dictionaries alone.
        /// </summary>
        private bool _ignoreChanges;

        /// <summary>
        /// InitShowXAxisEnable runs after initialization because it reads IsForNonSetTarget, which
        /// InitSignalsEditViewModel sets.
        /// </summary>
        public SignalsEditViewModel(SignalsSetupEditorModel model)
        {
            InitSignalsEditViewModel(model);
            InitShowXAxisEnable(model);
        }

        /// <summary>
        /// The given size is applied after initialization. Initialization only replaces a stored
        /// size below 100 with 550, so the caller's values overwrite that default and are written
        /// to the settings through the DialogHeight and DialogWidth setters.
        /// </summary>
        public SignalsEditViewModel(SignalsSetupEditorModel model, int heigh, int width)
        {
            InitSignalsEditViewModel(model);
            DialogHeight = heigh;
            DialogWidth = width;
            InitShowXAxisEnable(model);
        }

        /// <summary>
        /// Automatic trigger mode or a non-set target forces the flat chart view and disables the
        /// toggle. Setting ShowXAxis to false rebinds each standard chart to its Y list, even if
        /// chart loading had turned the field on because X-axis signals were found.
        /// </summary>
        private void InitShowXAxisEnable(SignalsSetupEditorModel model)
        {
            // Each link of CurrentRecordingSetup.TriggerSetup is tested for null here. A missing
            // setup counts as a non-automatic trigger, which leaves the toggle enabled.
            if ((model.ToolModel.CurrentRecordingSetup != null 
                && model.ToolModel.CurrentRecordingSetup.TriggerSetup != null
                && model.ToolModel.CurrentRecordingSetup.TriggerSetup.TrigMode == TriggerMode.Automatic) || IsForNonSetTarget)
            {
                ShowXAxis = false;
                ShowXAxisEnable = false;
            }
            else
            {
                ShowXAxisEnable = true;
            }
        }

        /// <summary>
        /// Order matters. Model and IsForNonSetTarget are set first because the later steps read
        /// them. The signal tree is built before the charts because AddAnalysisViewModel, called
        /// for analyses already on a chart, hands SignalMetaDataList to each new
        /// AnalysisSignalViewModel.
        /// </summary>
        public void InitSignalsEditViewModel(SignalsSetupEditorModel model)
        {
            _model = model;
            if (model is SignalsSetupEditorModelForNonSetTarget)
            {
                IsForNonSetTarget = true;
            }

            MinHeightSecondRow = 0;
            HeighSecondRow = "0*";
            // ClearSignalByButtonCommand carries a CanExecute guard that needs a signal to be
            // selected. ClearSignalCommand runs the same removal with no guard, and
            // ClearSignalExecute itself ignores a selection that is not a signal.
            AddSignalToChartCommand = new RelayCommand(AddSignalToChartExecute, AddSignalToChartCanExecute);
            ClearSignalByButtonCommand = new RelayCommand(ClearSignalExecute, ClearSignalCanExecute);
            ClearSignalCommand = new RelayCommand(ClearSignalExecute);
            ClearAllSignalsCommand = new RelayCommand<object>(ClearAllSignalsExecute);
            ClearAllSignalsByAxisCommand = new RelayCommand<object>(ClearAllSignalsByAxisExecute);
            ClearDisplayCommand = new RelayCommand<object>(ClearDisplayExecute);
            SaveSignalsCommand = new RelayCommand(SaveSignalsExecute);
            ResetSignalsCommand = new RelayCommand(ResetSignalsExecute);
            CancelCommand = new RelayCommand(CancelExecute);
            IsExtendedSignalsOptionVisible = false;
            // The setting is copied into the field rather than the property, so no tree refresh
            // runs before the trees exist and the value is not written back to the settings.
            _extendedSignalsList = EASApplicationContext.Instance.CurrentSettingsModel.RecorderToolSettingsModel.ExtendedSignalsList;
            // For GMAS sources, AddCategoriesByNodeDescription can also turn this option on later,
            // when it meets a signal with a non-empty NameUser.
            if (IsGoldDrive)
            {
                this.IsExtendedSignalsOptionVisible = true;
            }

            // Analyses are offered only for set targets, so on a non-set target Analyses stays
            // null.
            if (!IsForNonSetTarget)
            {
                // init analyses
                InitAnalyses();
            }

            // init signals
            InitSignalsList();

            // Builds the standard charts from the model. For a non-set target, the group charts
            // are then built from the group dictionaries into _chartsForGroup. Both calls run
            // while _isSecondSetup is false.
            InitSignalsSetupListByChart(Model.SignalsSetupList, Model.XAxisSignals, Model.ChartsNames, _charts);
            if (IsForNonSetTarget)
            {
                var modelForNonSetTarget = (SignalsSetupEditorModelForNonSetTarget)Model;
                InitSignalsSetupListByChart(modelForNonSetTarget.SignalsSetupListForGroup, modelForNonSetTarget.XAxisSignalsForGroup, modelForNonSetTarget.ChartsNamesForGroup, _chartsForGroup);
            }

            // Stored dialog sizes under 100 in either dimension are replaced by 550. The setters
            // persist the new value in the visualization settings.
            if (DialogHeight < 100) DialogHeight = 550;
            if(DialogWidth < 100) DialogWidth = 550;
        }


        /// <summary>
        /// Plain field with no change notification. It is set once during initialization and read
        /// by the routing between the standard and group setups.
        /// </summary>
        public bool IsForNonSetTarget
        {
            get { return _isForNonSetTarget; }
            set { _isForNonSetTarget = value; }
        }

        /// <summary>
        /// Switching setups first restores that setup's own last chart selection. Because
        /// _isSecondSetup already holds the new value, the ChartSelected setter writes the
        /// selection back to that same setup's field. ChartsHasSignals is then recomputed for the
        /// newly active charts.
        /// </summary>
        public bool IsSecondSetup
        {
            get { return _isSecondSetup; }
            set
            {
                if (_isSecondSetup != value)
                {
                    _isSecondSetup = value;
                    OnPropertyChanged("IsSecondSetup");

                    if (_isSecondSetup)
                    {
                        ChartSelected = ChartSelectedForGroup;
                    }
                    else
                    {
                        ChartSelected = ChartSelectedStandard;
                    }

                    checkChartsHasSignals();
                }
            }
        }
   
        /// <summary>
        /// Unsearch means the list box is showing and any other status means the tree is showing.
        /// Setting the status copies the matching stored selection into SignalMetaDataSelected,
        /// which also refreshes the add-signal limits.
        /// </summary>
        public SearchStatus ShowSearchResults
        {
            get => _showSearchResults;

            set
            {
                _showSearchResults = value;
                OnPropertyChanged(nameof(ShowSearchResults));

                if (ShowSearchResults == SearchStatus.Unsearch) // ListBox
                {
                    SignalMetaDataSelected = SignalMetaDataSelectedListBox; // use in signals tab
                }
                else // TreeView
                {
                    SignalMetaDataSelected = SignalMetaDataSelectedTree; // use in signals tab
                }
            }
        }

        public bool IsExtendedSignalsOptionVisible
        {
            get { return this._isExtendedSignalsOptionVisible; }
            set
            {
                this._isExtendedSignalsOptionVisible = value;
                OnPropertyChanged("IsExtendedSignalsOptionVisible");
            }
        }

        /// <summary>
        /// Refreshes every child view of both trees, then reapplies or removes the top-level filter
        /// when that view exists, and persists the choice in the recorder settings. The refresh
        /// must follow the field assignment because FilterSignals reads ExtendedSignalsList.
        /// </summary>
        public bool ExtendedSignalsList
        {
            get { return _extendedSignalsList; }
            set
            {
                this._extendedSignalsList = value;
                RefreshSignalsBySearch(_signalMetaDataList);
                RefreshSignalsBySearch(_signalMetaDataListForGroup);
                if (_signalsMetaDataCollectionView != null)
                {
                    RefreshSignalsMetaDataFilter();
                }

                EASApplicationContext.Instance.CurrentSettingsModel.RecorderToolSettingsModel.ExtendedSignalsList = value;
                OnPropertyChanged("ExtendedSignalsList");
            }
        }

        /// <summary>
        /// Any target that is not Maestro and not one of the three SimplIQ drive types counts here.
        /// </summary>
        public bool IsGoldDrive => !_model.ToolModel.SelectedTarget.IsMaestro() && _model.ToolModel.SelectedTarget.TargetType != TargetType.DriveSimpleIQ && _model.ToolModel.SelectedTarget.TargetType != TargetType.DriveSimpleIQGMASHost && _model.ToolModel.SelectedTarget.TargetType != TargetType.DriveSimpleIQGMASNetwork;

        /// <summary>
        /// Rebinds only the standard charts. With the X axis shown, a chart exposes its two axis
        /// descriptors (horizontal slot and vertical list); otherwise it exposes the flat Y list.
        /// The equality check skips the rebind when the value does not change.
        /// </summary>
        public bool ShowXAxis
        {
            get { return _showXAxis; }
            set
            {
                if (_showXAxis != value)
                {
                    _showXAxis = value;
                    foreach (SignalDescriptorsListByChart chart in Charts)
                    {
                        chart.Signals = _showXAxis ? chart.AxisDescriptorsList : chart.SignalDescriptorsList;

                    }

                    OnPropertyChanged("ShowXAxis");
                }
            }
        }

        public bool ShowXAxisEnable
        {
            get { return _showXAxisEnable; }
            set
            {
                if (_showXAxisEnable != value)
                {
                    _showXAxisEnable = value;
                    OnPropertyChanged("ShowXAxisEnable");
                }
            }
        }

        /// <summary>
        /// The status is set before the trees refresh, and both trees are refreshed. FilterSignals
        /// tests the text with IsNullOrWhiteSpace while this setter uses IsNullOrEmpty, so a text
        /// of only spaces switches to Search status while every signal still passes the filter.
        /// </summary>
        public string SearchText
        {
            get => _searchText;

            set
            {
                _searchText = value;
                // noting is search and the main tree is shown in signals tab
                if (string.IsNullOrEmpty(SearchText))
                {
                    ShowSearchResults = SearchStatus.Unsearch;
                }
                else  // something is search and the search tree is shown in signals tab
                {
                    ShowSearchResults = SearchStatus.Search;
                }
                RefreshSignalsBySearch(_signalMetaDataList);
                RefreshSignalsBySearch(_signalMetaDataListForGroup);
                OnPropertyChanged("SearchText");
            }
        }

        /// <summary>
        /// Raises no change notification. It only recomputes the limit flags, because the
        /// add-signal rules differ between the Signals and Analyses tabs.
        /// </summary>
        public string SelectionTabName
        {
            get { return _selectionTabName; }
            set
            {
                _selectionTabName = value;
                CheckMaxSingalsAmount(null);
            }
        }

        /// <summary>
        /// Both the tree and list-box setters write through to SignalMetaDataSelected, so the one
        /// set last takes effect until ShowSearchResults changes and picks the stored value that
        /// matches the visible control.
        /// </summary>
        public object SignalMetaDataSelectedTree
        {
            get { return _signalMetaDataSelectedTree; }
            set
            {
                _signalMetaDataSelectedTree = value;
                SignalMetaDataSelected = value;
            }
        }

        public object SignalMetaDataSelectedListBox
        {
            get { return _signalMetaDataSelectedListBox; }
            set
            {
                _signalMetaDataSelectedListBox = value;
                SignalMetaDataSelected = value;
            }
        }

        /// <summary>
        /// Raises "MetaDataSelected" rather than its own name, because the bound typed property
        /// MetaDataSelected is derived from this field. It then refreshes the add-signal limits for
        /// the new selection.
        /// </summary>
        public object SignalMetaDataSelected
        {
            get { return _signalMetaDataSelected; }
            set
            {
                _signalMetaDataSelected = value;
                OnPropertyChanged("MetaDataSelected");
                CheckMaxSingalsAmount(null);
            }
        }

        /// <summary>
        /// Null when the selection is a group node rather than a SignalSetup, which disables adding
        /// from the Signals tab.
        /// </summary>
        public SignalSetup MetaDataSelected => _signalMetaDataSelected as SignalSetup;


        public Analysis AnalysisSelected
        {
            get { return _analysisSelected; }
            set { _analysisSelected = value; }
        }

        /// <summary>
        /// Routes the value to the selection field of the active setup. The change event is raised
        /// even when the value is unchanged.
        /// </summary>
        public object ChartSelected
        {
            get { return _chartSelected; }
            set
            {
                if (_chartSelected != value)
                {
                    _chartSelected = value;
                    if (IsSecondSetup)
                    {
                        ChartSelectedForGroup = value;
                    }
                    else
                    {
                        ChartSelectedStandard = value;
                    }
                }
                OnPropertyChanged("ChartSelected");
            }
        }

        /// <summary>
        /// When the previous selection was an analysis, its edits are first copied from the view
        /// model into the model. A newly selected analysis then shows its view model, which also
        /// splits the grid rows through the AnalysisModelDescriptor setter.
        /// </summary>
        public object ChartSelectedStandard
        {
            get { return _chartSelectedStandard; }
            set
            {
                AnalysisSetupModel prevAnalysisSetupModel = _chartSelectedStandard as AnalysisSetupModel;

                _chartSelectedStandard = value;
                if (!_isSecondSetup)
                {
                    // The field is updated before anything can call the ChartSelected setter. The
                    // later ChartSelected assignment then finds the value equal and does not route
                    // back into this setter, which stops endless recursion.
                    _chartSelected = _chartSelectedStandard;
                }

                if (prevAnalysisSetupModel != null)
                {
                    SetAnalysisByViewModel(prevAnalysisSetupModel);
                    OnPropertyChanged("ChartSelectedStandard");
                    
                }

                if (_chartSelectedStandard is AnalysisSetupModel)
                {
                    // The indexer requires an entry for the analysis; see _analysesViewModels.
                    AnalysisModelDescriptor = _analysesViewModels[_chartSelectedStandard as AnalysisSetupModel];
                }
                else
                {
                    AnalysisModelDescriptor = null;
                }

                // Only signal and analysis selections raise the change here; chart and axis nodes
                // rely on the ChartSelected notification alone.
                if (_chartSelectedStandard is SignalSetupBase)
                {
                    OnPropertyChanged("ChartSelectedStandard");
                    if (!_isSecondSetup)
                    {
                        ChartSelected = _chartSelectedStandard;
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of ChartSelectedStandard for the group setup. It syncs _chartSelected only while
        /// the group setup is active.
        /// </summary>
        public object ChartSelectedForGroup
        {
            get { return _chartSelectedForGroup; }
            set
            {
                AnalysisSetupModel prevAnalysisSetupModel = _chartSelectedForGroup as AnalysisSetupModel;

                _chartSelectedForGroup = value;
                if (_isSecondSetup)
                {
                    _chartSelected = _chartSelectedForGroup;
                }

                if (prevAnalysisSetupModel != null)
                {
                    SetAnalysisByViewModel(prevAnalysisSetupModel);
                    OnPropertyChanged("ChartSelectedForGroup");
                    
                }

                if (_chartSelectedForGroup is AnalysisSetupModel)
                {
                    AnalysisModelDescriptor = _analysesViewModels[_chartSelectedForGroup as AnalysisSetupModel];
                }
                else
                {
                    AnalysisModelDescriptor = null;
                }

                if (_chartSelectedForGroup is SignalSetupBase)
                {
                    OnPropertyChanged("ChartSelectedForGroup");
                    if (_isSecondSetup)
                    {
                        ChartSelected = _chartSelectedForGroup;
                    }
                }
            }
        }

        public SignalsSetupEditorModel Model
        {
            get { return _model; }
            set { _model = value; }
        }

        public List<HierarchicalSignalMD> SignalMetaDataList
        {
            get { return _signalMetaDataList; }
            set { _signalMetaDataList = value; }
        }

        public List<HierarchicalSignalMD> SignalMetaDataListForGroup
        {
            get { return _signalMetaDataListForGroup; }
            set { _signalMetaDataListForGroup = value; }
        }

        public List<SignalDescriptorsListByChart> Charts
        {
            get { return _charts; }
            set
            {
                _charts = value;
                OnPropertyChanged("Charts");
            }
        }

        public List<SignalDescriptorsListByChart> ChartsForGroup
        {
            get { return _chartsForGroup; }
            set
            {
                _chartsForGroup = value;
                OnPropertyChanged("ChartsForGroup");
            }
        }

        /// <summary>
        /// Bound to the add button together with IsSingalsAmountValid. Both are recomputed by
        /// CheckGmasMaxSignals and CheckDriveMaxSignals.
        /// </summary>
        public bool AddSignalEnabled
        {
            get { return _addSignalEnabled; }
            set
            {
                _addSignalEnabled = value;
                OnPropertyChanged("AddSignalEnabled");
            }
        }

        public bool IsSingalsAmountValid
        {
            get { return _isSingalsAmountValid; }
            set
            {
                _isSingalsAmountValid = value;
                OnPropertyChanged("IsSingalsAmountValid");
            }
        }

        public List<Analysis> Analyses
        {
            get { return _analyses; }
            set { _analyses = value; }
        }

        public int MinHeightSecondRow
        {
            get { return minHeightSecondRow; }
            set
            {
                minHeightSecondRow = value;
                OnPropertyChanged("MinHeightSecondRow");
            }
        }

        public string HeighFirstRow
        {
            get { return heighFirstRow; }
            set
            {
                heighFirstRow = value;
                OnPropertyChanged("HeighFirstRow");
            }
        }

        public string HeighSecondRow
        {
            get { return heighSecondRow; }
            set
            {
                heighSecondRow = value;
                OnPropertyChanged("HeighSecondRow");
            }
        }

        /// <summary>
        /// With no analysis, the first row takes the full height ("100*"). With an analysis, the
        /// rows split 50/50 and the editor row has a minimum height of 180.
        /// </summary>
        public AnalysisSignalViewModel AnalysisModelDescriptor
        {
            get { return _analysisModelDescriptor; }
            set
            {
                _analysisModelDescriptor = value;

                if (AnalysisModelDescriptor == null)
                {
                    HeighFirstRow = "100*";
                    HeighSecondRow = "0*";
                    MinHeightSecondRow = 0;
                }
                else
                {
                    HeighFirstRow = "50*";
                    HeighSecondRow = "50*";
                    MinHeightSecondRow = 180;
                }

                OnPropertyChanged("AnalysisModelDescriptor");
            }
        }

        public List<AnalyzedSignalDescriptor> AnalysisAvailableSignals => _analysisAvailableSignals;

        /// <summary>
        /// Raised so the view can close. See _isCloseDialog for the meaning of null, true and
        /// false.
        /// </summary>
        public bool? IsCloseDialog
        {
            get { return _isCloseDialog; }
            set
            {
                _isCloseDialog = value;
                OnPropertyChanged("IsCloseDialog");
            }
        }

        public bool ChartsHasSignals
        {
            get { return _chartshasSignals; }
            set
            {
                _chartshasSignals = value;
                OnPropertyChanged("ChartsHasSignals");
            }
        }

        public string OldSearchText { get; set; }

        /// <summary>
        /// Width and height are stored only in the visualization settings, so a change persists
        /// beyond this dialog instance.
        /// </summary>
        public int DialogWidth
        {
            get { return EASApplicationContext.Instance.CurrentSettingsModel.VisualizationSettings.RecorderSignalDialogWidth; }
            set 
            { 
                EASApplicationContext.Instance.CurrentSettingsModel.VisualizationSettings.RecorderSignalDialogWidth = value;
                OnPropertyChanged("DialogWidth");
            }
        }

        public int DialogHeight
        {

            get { return EASApplicationContext.Instance.CurrentSettingsModel.VisualizationSettings.RecorderSignalDialogHeight; }
            set
            {
                EASApplicationContext.Instance.CurrentSettingsModel.VisualizationSettings.RecorderSignalDialogHeight = value;
                OnPropertyChanged("DialogHeight");
            }
        }

        /// <summary>
        /// Fills or refreshes eight chart descriptors from the model dictionaries, which are keyed
        /// by chart index 0–7. A null signal dictionary leaves the charts unchanged. Afterwards it
        /// recomputes ChartsHasSignals and the limit flags, then seeds the signals available to
        /// analyses.
        /// </summary>
        private void InitSignalsSetupListByChart(Dictionary<int, List<SignalSetupBase>> signalsSetupList,
            Dictionary<int, SignalSetupBase> xAxisSignals, Dictionary<int, string> chartsNames,
            List<SignalDescriptorsListByChart> charts)
        {
            if (signalsSetupList == null)
            {
                return;
            }

            bool isChart = false;
            const uint maxChart = 8;
            // maxChart is uint, so j is compared after conversion. When the list already holds
            // eight descriptors, as after a reset, each descriptor is reused in place. Otherwise a
            // new descriptor with the default name for number j + 1 is created and appended at the
            // end of the iteration.
            for (var j = 0; j < maxChart; j++)
            {
                SignalDescriptorsListByChart descriptor;
                if (charts.Count == maxChart)
                {
                    descriptor = charts[j];
                    isChart = false;
                }
                else
                {
                    descriptor = new SignalDescriptorsListByChart(j,
                        string.Format(SyreLio.Recorder.Model.Properties.Resources.ChartDefaultName, j + 1));
                    isChart = true;
                }

                // A missing name dictionary or key passes null to SetChartName.
                string chartName = (chartsNames != null && chartsNames.ContainsKey(j))
                    ? chartsNames[j]
                    : null;

                descriptor.SetChartName(chartName);
                if (signalsSetupList.ContainsKey(j))
                {
                    if (descriptor.SignalDescriptorsList == null)
                    {
                        descriptor.SignalDescriptorsList = new ObservableCollection<IHierarchicalItem>();
                    }
                    else
                    {
                        // On reuse, the Y handler is removed before the list is refilled, so the
                        // items copied from the model here do not write themselves back into the
                        // model. It is attached again further down.
                        descriptor.SignalDescriptorsList.CollectionChanged -= SignalsY_CollectionChanged;
                    }

                    foreach (var signalSetup in signalsSetupList[j])
                    {
                        descriptor.SignalDescriptorsList.Add(signalSetup);
                        // The current colour and name are recorded so that CancelExecute can
                        // restore them.
                        signalSetup.OldHtmlColor = signalSetup.HtmlColor;
                        signalSetup.OldName = signalSetup.Name;
                        var analisysSetupModel = signalSetup as AnalysisSetupModel;
                        if (analisysSetupModel == null)
                        {
                            signalSetup.NameChanged += signalSetupBase_NameChanged;
                        }
                        else
                        {
                            // Existing analyses get a view model seeded from the model's factor
                            // and offset. SetAnalysisByViewModel then writes the view model's
                            // name, factor, offset and input collections back into the model.
                            AddAnalysisViewModel(analisysSetupModel, isOldModel: true);
                            SetAnalysisByViewModel(analisysSetupModel);
                        }
                    }
                }
                else
                {
                    descriptor.SignalDescriptorsList = new ObservableCollection<IHierarchicalItem>();
                }

                // Axis node 0 is the horizontal slot and always receives a fresh collection. Node
                // 1 shares the chart's Y list instance, so edits through either view reach the
                // same collection.
                descriptor.AxisDescriptorsList[0].Items = new ObservableCollection<IHierarchicalItem>();
                descriptor.AxisDescriptorsList[1].Items = descriptor.SignalDescriptorsList;
                if (xAxisSignals.ContainsKey(j))
                {
                    descriptor.AxisDescriptorsList[0].Items.Add(xAxisSignals[j]);
                    xAxisSignals[j].NameChanged += signalSetupBase_NameChanged;
                    xAxisSignals[j].OldName = xAxisSignals[j].Name;
                    // Any chart with a stored X signal turns on the axis view for all charts in
                    // this list. The field is set directly, so no notification is raised until the
                    // Signals rebinding below.
                    _showXAxis = true;
                }
                else
                {
                    // Charts without an X signal get a black placeholder named with the time
                    // resource. Save, clear and the X handler recognise the placeholder by that
                    // name.
                    descriptor.AxisDescriptorsList[0].Items.Add(new SignalSetup
                    {
                        HtmlColor = "black",
                        Name = Properties.Resources.XAXIS_NAME_TIME
                    });
                }

                descriptor.AxisDescriptorsList[0].Items.CollectionChanged += SignalsX_CollectionChanged;
                descriptor.SignalDescriptorsList.CollectionChanged += SignalsY_CollectionChanged;
                descriptor.Signals = descriptor.SignalDescriptorsList;

                if (isChart)
                {
                    charts.Add(descriptor);
                }
            }

            // Applies the axis-view choice to every chart in the list, including charts created
            // before an X signal was found on a later chart.
            foreach (SignalDescriptorsListByChart chart in charts)
            {
                chart.Signals = _showXAxis ? chart.AxisDescriptorsList : chart.SignalDescriptorsList;
            }

            checkChartsHasSignals();

            CheckMaxSingalsAmount(null);

            InitAvailableSignalsForAnalysis();
        }

        /// <summary>
        /// Adds every plain signal from the standard model's Y and X dictionaries that is not yet
        /// present. Non-SignalSetup entries such as analyses are skipped, and IsSignalExists keeps
        /// the group chart pass from adding duplicates. X signals are entered with IsYAxis true as
        /// well, so SetAnalysisByViewModel treats them as ordinary inputs.
        /// </summary>
        private void InitAvailableSignalsForAnalysis()
        {
            foreach (var chartIndex in Model.SignalsSetupList.Keys)
            {
                foreach (var signalSetup in Model.SignalsSetupList[chartIndex])
                {
                    if ((signalSetup is SignalSetup) == false || IsSignalExists(signalSetup as SignalSetup))
                    {
                        continue;
                    }

                    var analisysSetupDescriptor = new AnalyzedSignalDescriptor();
                    analisysSetupDescriptor.IsYAxis = true;
                    analisysSetupDescriptor.Name = signalSetup.Name;
                    analisysSetupDescriptor.Signal = signalSetup;
                    AnalysisAvailableSignals.Add(analisysSetupDescriptor);
                }
            }

            foreach (var xSignalSetup in Model.XAxisSignals.Values)
            {
                if ((xSignalSetup is SignalSetup) == false || IsSignalExists(xSignalSetup as SignalSetup))
                {
                    continue;
                }

                var analisysSetupDescriptor = new AnalyzedSignalDescriptor();
                analisysSetupDescriptor.IsYAxis = true;
                analisysSetupDescriptor.Name = xSignalSetup.Name;
                analisysSetupDescriptor.Signal = xSignalSetup;
                AnalysisAvailableSignals.Add(analisysSetupDescriptor);
            }
        }

        /// <summary>
        /// Renames are applied to the dictionaries of whichever setup is active when the event
        /// fires.
        /// </summary>
        void signalSetupBase_NameChanged(object sender, NamedElementEventArgs e)
        {
            if (_isSecondSetup)
            {
                OnSignalNameChanged(sender as SignalSetupBase, e, ((SignalsSetupEditorModelForNonSetTarget)Model).SignalsSetupListForGroup, ((SignalsSetupEditorModelForNonSetTarget)Model).XAxisSignalsForGroup);
            }
            else
            {
                OnSignalNameChanged(sender as SignalSetupBase, e, Model.SignalsSetupList, Model.XAxisSignals);
            }
        }

        /// <summary>
        /// For plain signals that SignalsUtils does not report as developer signals, the new name
        /// is copied to every equal signal (by IsEqualSignals) on charts 0–7 and on their X slots,
        /// so duplicates keep one name. Developer signals and analyses are renamed alone. In every
        /// case the analysis descriptors are refreshed afterwards.
        /// </summary>
        private void OnSignalNameChanged(SignalSetupBase signalSetupBase, NamedElementEventArgs e, Dictionary<int, List<SignalSetupBase>> signalsSetupList, Dictionary<int, SignalSetupBase> xAxisSignals)
        {
            // check signal name can be changed for recorder signals
            if (!new SignalsUtils().IsDeveloperSignal(signalSetupBase as SignalSetup) &&
                !(signalSetupBase is AnalysisSetupModel))
            {
                var signalSetup = signalSetupBase as SignalSetup;
                if (signalSetup != null)
                {
                    for (var i = 0; i < 8; i++)
                    {
                        if (signalsSetupList.ContainsKey(i))
                        {
                            // search in main list
                            foreach (SignalSetupBase signal in signalsSetupList[i])
                            {

                                if (IsEqualSignals(signal as SignalSetup, signalSetup))
                                {
                                    // The handler is removed around the assignment so that
                                    // renaming the duplicate does not raise this handler again and
                                    // recurse.
                                    signal.NameChanged -= signalSetupBase_NameChanged;

                                    // update name
                                    signal.Name = e.NewName;

                                    signal.NameChanged += signalSetupBase_NameChanged;
                                }
                            }
                        }

                        if (xAxisSignals.ContainsKey(i))
                        {
                            // search in horizontal signals
                            var s = xAxisSignals[i] as SignalSetup;
                            if (IsEqualSignals(s, signalSetup))
                            {
                                s.NameChanged -= signalSetupBase_NameChanged;

                                // update name
                                s.Name = e.NewName;

                                s.NameChanged += signalSetupBase_NameChanged;
                            }
                        }
                    }
                }
            }

            // update available signals
            RefreshAvailableSignals(signalSetupBase, false, true);
        }

        /// <summary>
        /// The chart index is found by matching the sender against the X collections of the
        /// standard charts. A removal deletes the model entry, offers the signal for release from
        /// the available list and unhooks its rename handler. InsertXSignalToChart removes before
        /// it adds, so a replacement arrives as a Remove event followed by an Add event.
        /// </summary>
        void SignalsX_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var signals = sender as ObservableCollection<IHierarchicalItem>;
            var chartIndex = _charts.Where(x => x.AxisDescriptorsList[0].Items == signals).First().Index;
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // removed signal setup
                if (Model.XAxisSignals.ContainsKey(chartIndex))
                {
                    Model.XAxisSignals.Remove(chartIndex);
                }

                // Only the first old or new item is read. ObservableCollection raises single-item
                // events for Add and Remove.
                var xSignal = e.OldItems[0] as SignalSetupBase;

                // update available signals
                RefreshAvailableSignals(xSignal, false);

                xSignal.NameChanged -= signalSetupBase_NameChanged;
            }

            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // added signal setup
                var xSignal = e.NewItems[0] as SignalSetupBase;
                if (xSignal == null)
                {
                    return;
                }

                // An added placeholder is stored in Model.XAxisSignals as well. SaveSignals later
                // rebuilds that dictionary and leaves out entries named with the time resource.
                if (Model.XAxisSignals.ContainsKey(chartIndex))
                {
                    Model.XAxisSignals[chartIndex] = xSignal;
                }
                else
                {
                    Model.XAxisSignals.Add(chartIndex, xSignal);
                }

                UpdateModelXSignalAdded(chartIndex, xSignal);
                xSignal.NameChanged += signalSetupBase_NameChanged;

                // The time placeholder is never offered to analyses.
                if (xSignal is SignalSetup && !xSignal.Name.Equals(Properties.Resources.XAXIS_NAME_TIME))
                {
                    RefreshAvailableSignals(xSignal, true);
                }
            }
        }

        /// <summary>
        /// Commits an analysis view model into its model. The name, factor and offset are copied,
        /// and both input collections are rebuilt. A descriptor with IsYAxis false stands for the X
        /// axis and only sets the matching include flag. An analysis without a view model is left
        /// unchanged.
        /// </summary>
        private void SetAnalysisByViewModel(AnalysisSetupModel analysisSetupModel)
        {
            if (!_analysesViewModels.ContainsKey(analysisSetupModel))
            {
                return;
            }

            var analysisDescriptorViewModel = _analysesViewModels[analysisSetupModel];
            analysisSetupModel.Name = analysisDescriptorViewModel.Name;
            analysisSetupModel.Factor = analysisDescriptorViewModel.Factor;
            analysisSetupModel.Offset = analysisDescriptorViewModel.Offset;

            // collection one
            analysisSetupModel.CollectionOne.Clear();
            analysisSetupModel.IncludeAxisXIntoCollectionOne = false;
            foreach (var descriptor in analysisDescriptorViewModel.CollectionOne)
            {
                if (descriptor.IsYAxis)
                {
                    analysisSetupModel.CollectionOne.Add(descriptor.Signal as SignalSetup);
                }
                else
                {
                    analysisSetupModel.IncludeAxisXIntoCollectionOne = true;
                }
            }

            // collection two
            analysisSetupModel.CollectionTwo.Clear();
            analysisSetupModel.IncludeAxisXIntoCollectionTwo = false;
            foreach (var descriptor in analysisDescriptorViewModel.CollectionTwo)
            {
                if (descriptor.IsYAxis)
                {
                    analysisSetupModel.CollectionTwo.Add(descriptor.Signal as SignalSetup);
                }
                else
                {
                    analysisSetupModel.IncludeAxisXIntoCollectionTwo = true;
                }
            }
        }

        /// <summary>
        /// Keeps the active setup's model in step with its Y lists. Changes are ignored while a
        /// reset clears the charts. Each event, handled or not, then updates ChartsHasSignals.
        /// </summary>
        void SignalsY_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_ignoreChanges == false)
            {
                var signals = sender as ObservableCollection<IHierarchicalItem>;
                // The chart is found by reference among the active setup's charts, so the sender
                // must be one of their Y lists.
                var chartIndex = IsSecondSetup ? _chartsForGroup.Where(x => x.SignalDescriptorsList == signals).First().Index : _charts.Where(x => x.SignalDescriptorsList == signals).First().Index;

                if (e.Action == NotifyCollectionChangedAction.Remove)
                {
                    // The remaining signals are recoloured by position, which closes the gap the
                    // removal left in the palette order.
                    SetColorSignals(sender as ObservableCollection<IHierarchicalItem>);

                    // removed signal
                    var signal = e.OldItems[0] as SignalSetupBase;
                    UpdateModelSignalRemoved(chartIndex, signal);

                    // Removing an analysis offers each of its inputs for release. A plain signal
                    // is offered itself and its rename handler is unhooked. Each input is dropped
                    // only if IsSignalUsed no longer finds it.
                    if (signal is AnalysisSetupModel)
                    {
                        foreach (var analysisSignalSetupModel in (signal as AnalysisSetupModel).CollectionOne)
                        {
                            RefreshAvailableSignals(analysisSignalSetupModel, isSignalAdded: false);
                        }

                        foreach (var analysisSignalSetupModel in (signal as AnalysisSetupModel).CollectionTwo)
                        {
                            RefreshAvailableSignals(analysisSignalSetupModel, isSignalAdded: false);
                        }
                    }
                    else if (signal is SignalSetup)
                    {
                        RefreshAvailableSignals(signal, isSignalAdded: false);
                        signal.NameChanged -= signalSetupBase_NameChanged;
                    }
                }

                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    // added signal
                    var newSignal = e.NewItems[0] as SignalSetupBase;

                    if (newSignal == null)
                    {
                        return;
                    }

                    if (newSignal is SignalSetup)
                    {
                        RefreshAvailableSignals(newSignal, isSignalAdded: true);
                    }
                    else
                    {
                        var analysisModel = newSignal as AnalysisSetupModel;
                        if (analysisModel != null)
                        {
                            // An analysis added by a command gets its view model here. Analyses
                            // loaded at start-up already have one, hence the check.
                            if (!_analysesViewModels.ContainsKey(analysisModel))
                            {
                                AddAnalysisViewModel(analysisModel);
                            }
                        }
                    }

                    // The colour is chosen by position in the list after the add, modulo the
                    // palette size. For example, with 10 palette colours the twelfth signal takes
                    // index 11 % 10 = 1.
                    newSignal.HtmlColor =
                        EASApplicationContext.GetInstance()
                            .DefaultSettingsModel.RecorderGeneralSettings.SignalColors[
                                (signals.Count - 1) % EASApplicationContext.GetInstance()
                                    .DefaultSettingsModel.RecorderGeneralSettings.SignalColors.Count].Name;

                    UpdateModelSignalAdded(chartIndex, newSignal);
                    newSignal.NameChanged += signalSetupBase_NameChanged;
                }

                checkChartsHasSignals();
            }
        }

        /// <summary>
        /// Has three modes. An added signal gets one descriptor, shared by the global list and
        /// every analysis view model. A rename updates the descriptor names. A removal deletes
        /// descriptors only when the signal is no longer used. Signals reported as developer
        /// signals are matched by Equals, others by IsEqualSignals. Non-SignalSetup input, such as
        /// an analysis, is ignored.
        /// </summary>
        private void RefreshAvailableSignals(SignalSetupBase signalSetup, bool isSignalAdded, bool isSignalRenamed = false)
        {
            var signalSetup_ = signalSetup as SignalSetup;
            if (signalSetup_ == null)
            {
                return;
            }

            if (isSignalAdded)
            {
                var exists = IsSignalExists(signalSetup_);

                if (!exists)
                {
                    var descriptor = new AnalyzedSignalDescriptor();
                    descriptor.IsYAxis = true;
                    descriptor.Name = signalSetup.Name;
                    descriptor.Signal = signalSetup;
                    AnalysisAvailableSignals.Add(descriptor);

                    // The same descriptor instance is added to each view model, so a later rename
                    // of the global entry also shows there.
                    foreach (var analysisVM in _analysesViewModels.Values)
                    {
                        analysisVM.AvailableSignals.Add(descriptor);
                    }
                }
            }
            else if (isSignalRenamed)
            {
                var isDeveloperSignal = new SignalsUtils().IsDeveloperSignal(signalSetup_);
                foreach (var analysisVM in _analysesViewModels.Values)
                {
                    if (isDeveloperSignal)
                    {
                        // In each analysis view model, the descriptor in AvailableSignals and any
                        // matching entries in both input collections take the new name.
                        var descriptorNew = analysisVM.AvailableSignals.FirstOrDefault(x => x.Signal != null && x.Signal.Equals(signalSetup));
                        if (descriptorNew != null)
                        {
                            descriptorNew.Name = signalSetup.Name;

                            // update descriptors for one and two
                            var descriptor = analysisVM.CollectionOne.Where(x => x.Signal == descriptorNew.Signal).FirstOrDefault();
                            if (descriptor != null)
                            {
                                descriptor.Name = signalSetup.Name;
                            }

                            descriptor = analysisVM.CollectionTwo.Where(x => x.Signal == descriptorNew.Signal).FirstOrDefault();
                            if (descriptor != null)
                            {
                                descriptor.Name = signalSetup.Name;
                            }

                        }
                    }
                    else
                    {
                        foreach (var descriptor in analysisVM.AvailableSignals)
                        {
                            if (IsEqualSignals(signalSetup_, descriptor.Signal as SignalSetup))
                            {
                                descriptor.Name = signalSetup.Name;
                                break;
                            }
                        }

                        foreach (var descriptor in analysisVM.CollectionOne)
                        {
                            if (IsEqualSignals(signalSetup_, descriptor.Signal as SignalSetup))
                            {
                                descriptor.Name = signalSetup.Name;
                                break;
                            }
                        }

                        foreach (var descriptor in analysisVM.CollectionTwo)
                        {
                            if (IsEqualSignals(signalSetup_, descriptor.Signal as SignalSetup))
                            {
                                descriptor.Name = signalSetup.Name;
                                break;
                            }
                        }
                    }
                }

                // update analysis signals
                if (isDeveloperSignal)
                {
                    // Only the first match is renamed in each list, matching how additions keep a
                    // single descriptor per signal identity.
                    var availableSignal = AnalysisAvailableSignals.FirstOrDefault(x => x.Signal.Equals(signalSetup));
                    if (availableSignal != null)
                    {
                        availableSignal.Name = signalSetup.Name;
                        return;
                    }
                }
                else
                {
                    foreach (var descriptor in AnalysisAvailableSignals)
                    {
                        if (IsEqualSignals(signalSetup_, descriptor.Signal as SignalSetup))
                        {
                            descriptor.Name = signalSetup.Name;
                            break;
                        }
                    }
                }
            }
            else // removed
            {
                // Removal is skipped while any chart or analysis still uses the signal, so a
                // signal present twice stays available until its last copy goes.
                var isDeveloperSignal = new SignalsUtils().IsDeveloperSignal(signalSetup_);
                // is not used, remove signal
                if (!IsSignalUsed(signalSetup_))
                {
                    // remove from analysies descriptors available
                    foreach (var analysisVM in _analysesViewModels.Values)
                    {
                        if (isDeveloperSignal)
                        {
                            var descriptor = analysisVM.AvailableSignals.Where(s => signalSetup_.Equals(s.Signal as SignalSetup)).FirstOrDefault();
                            if (descriptor != null)
                            {
                                analysisVM.AvailableSignals.Remove(descriptor);
                            }
                        }
                        else
                        {
                            var descriptor = analysisVM.AvailableSignals.Where(s => IsEqualSignals(s.Signal as SignalSetup, signalSetup_)).FirstOrDefault();
                            if (descriptor != null)
                            {
                                analysisVM.AvailableSignals.Remove(descriptor);
                            }
                        }
                    }

                    // remove from signals available list
                    if (isDeveloperSignal)
                    {
                        var descriptorNew = AnalysisAvailableSignals.Where(s => signalSetup_.Equals(s.Signal as SignalSetup)).FirstOrDefault();
                        if (descriptorNew != null)
                        {
                            AnalysisAvailableSignals.Remove(descriptorNew);
                        }
                    }
                    else
                    {
                        var descriptor = AnalysisAvailableSignals.Where(s => IsEqualSignals(s.Signal as SignalSetup, signalSetup_)).FirstOrDefault();
                        if (descriptor != null)
                        {
                            AnalysisAvailableSignals.Remove(descriptor);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true, if signal setup is used in current signals setup.
        /// </summary>
        /// <param name="signalSetup"></param>
        /// <returns></returns>
        bool IsSignalUsed(SignalSetup signalSetup)
        {
            // Scans only chart keys 0–7 of the standard model. The analysis currently open in the
            // editor is checked through its live view model collections, which may hold unsaved
            // edits. Other analyses are checked through their model collections.
            var isDeveloperSignal = new SignalsUtils().IsDeveloperSignal(signalSetup);
            for (int i = 0; i < 8; i++)
            {
                if (!Model.SignalsSetupList.ContainsKey(i))
                {
                    continue;
                }

                foreach (var signal in Model.SignalsSetupList[i])
                {
                    if (signal is SignalSetup)
                    {
                        if (isDeveloperSignal)
                        {
                            if (signal.Equals(signalSetup))
                            {
                                return true;
                            }
                        }
                        else
                        {
                            if (IsEqualSignals(signalSetup, signal as SignalSetup))
                            {
                                return true;
                            }
                        }
                    }
                    else if (signal is AnalysisSetupModel)
                    {
                        // Indexer access requires every analysis on the standard charts to have a
                        // view model.
                        if (_analysesViewModels[signal as AnalysisSetupModel] == _analysisModelDescriptor)
                        {
                            foreach (var descriptor in _analysisModelDescriptor.CollectionOne)
                            {
                                if (isDeveloperSignal)
                                {
                                    if (signalSetup.Equals(descriptor.Signal))
                                    {
                                        return true;
                                    }
                                }
                                else
                                {
                                    if (IsEqualSignals(signalSetup, descriptor.Signal as SignalSetup))
                                    {
                                        return true;
                                    }
                                }
                            }

                            foreach (var descriptor in _analysisModelDescriptor.CollectionTwo)
                            {
                                if (isDeveloperSignal)
                                {
                                    if (signalSetup.Equals(descriptor.Signal))
                                    {
                                        return true;
                                    }
                                }
                                else
                                {
                                    if (IsEqualSignals(signalSetup, descriptor.Signal as SignalSetup))
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            foreach (var signalSetupInAnalysis in (signal as AnalysisSetupModel).CollectionOne)
                            {
                                if (isDeveloperSignal)
                                {
                                    if (signalSetup.Equals(signalSetupInAnalysis))
                                    {
                                        return true;
                                    }
                                }
                                else
                                {
                                    if (IsEqualSignals(signalSetup, signalSetupInAnalysis))
                                    {
                                        return true;
                                    }
                                }
                            }

                            foreach (var signalSetupInAnalysis in (signal as AnalysisSetupModel).CollectionTwo)
                            {
                                if (isDeveloperSignal)
                                {
                                    if (signalSetup.Equals(signalSetupInAnalysis))
                                    {
                                        return true;
                                    }
                                }
                                else
                                {
                                    if (IsEqualSignals(signalSetup, signalSetupInAnalysis))
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Two signals match only if both are non-null and their Target values are equal under !=.
        /// PI signals then match on in/out type and variable offset. Otherwise metadata must agree
        /// on signal index, developer ID and axis/socket index. For example, the same target and
        /// index 5 on axis 0 and on axis 1 do not match.
        /// </summary>
        private bool IsEqualSignals(SignalSetup signalSetup1, SignalSetup signalSetup2)
        {
            if (signalSetup2 == null || signalSetup1 == null || signalSetup2.Target != signalSetup1.Target)
            {
                return false;
            }

            if (signalSetup2.PIData != null && signalSetup1.PIData != null &&
                signalSetup2.PIData.InOutType == signalSetup1.PIData.InOutType && signalSetup2.PIData.VarOffset == signalSetup1.PIData.VarOffset)
            {
                return true;
            }

            // Reached also when both have PIData that differs, so such a pair can still match
            // through their metadata.
            if (signalSetup2.MetaData != null && signalSetup1.MetaData != null)
            {
                return signalSetup2.MetaData.SignalIndex == signalSetup1.MetaData.SignalIndex &&
                       signalSetup2.DeveloperID == signalSetup1.DeveloperID &&
                       signalSetup2.AxisOrSocketIndex == signalSetup1.AxisOrSocketIndex;
            }

            return false;
        }

        /// <summary>
        /// Tells whether the global available list already holds the signal. Developer signals
        /// compare by Equals, others by IsEqualSignals. The loops stop at the first hit.
        /// </summary>
        bool IsSignalExists(SignalSetup signalSetup)
        {
            var exists = false;
            if (new SignalsUtils().IsDeveloperSignal(signalSetup))
            {
                foreach (var descriptor in AnalysisAvailableSignals)
                {
                    if (descriptor.Signal.Equals(signalSetup))
                    {
                        exists = true;
                        break;
                    }
                }
            }
            else
            {
                foreach (var descriptor in AnalysisAvailableSignals)
                {
                    var s = descriptor.Signal;
                    if (IsEqualSignals(s as SignalSetup, signalSetup))
                    {
                        exists = true;
                        break;
                    }
                }
            }
            return exists;
        }

        /// <summary>
        /// Sends the removal to the group or standard dictionary, depending on which setup is
        /// active.
        /// </summary>
        void UpdateModelSignalRemoved(int chartIndex, SignalSetupBase signal)
        {
            if (_isSecondSetup)
            {
                handleSignalRemoved(chartIndex, signal, ((SignalsSetupEditorModelForNonSetTarget)Model).SignalsSetupListForGroup);
            }
            else
            {
                handleSignalRemoved(chartIndex, signal, Model.SignalsSetupList);
            }
        }

        /// <summary>
        /// When an analysis leaves a chart, its inputs that also sit in the list under key -1 are
        /// collected first. The analysis is removed next. Only after that does IsSignalUsed run, so
        /// the removed analysis no longer counts as a user. Inputs still unused are then dropped
        /// from key -1 and from the available lists.
        /// </summary>
        void handleSignalRemoved(int chartIndex, SignalSetupBase signal, Dictionary<int, List<SignalSetupBase>> signalsSetupList)
        {
            if (signalsSetupList.ContainsKey(chartIndex))
            {
                List<SignalSetup> analysisSignalsRemoved = null;

                if (signal is AnalysisSetupModel)
                {
                    if (signalsSetupList.ContainsKey(-1))
                    {
                        analysisSignalsRemoved = new List<SignalSetup>();
                        foreach (var analysisSignalSetup in (signal as AnalysisSetupModel).CollectionOne)
                        {
                            if (IsSingalExist(signalsSetupList[-1], analysisSignalSetup))
                            {
                                analysisSignalsRemoved.Add(analysisSignalSetup);
                            }
                        }

                        foreach (var analysisSignalSetup in (signal as AnalysisSetupModel).CollectionTwo)
                        {
                            if (IsSingalExist(signalsSetupList[-1], analysisSignalSetup))
                            {
                                analysisSignalsRemoved.Add(analysisSignalSetup);
                            }
                        }
                    }
                }

                signalsSetupList[chartIndex].Remove(signal);

                if (analysisSignalsRemoved != null)
                {
                    foreach (var analysisSignalSetup in analysisSignalsRemoved)
                    {
                        if (!IsSignalUsed(analysisSignalSetup))
                        {
                            SignalRemoved(analysisSignalSetup, -1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates the list for the chart index on first use, in whichever setup is active. The
        /// Contains check keeps a second add of the same instance from duplicating it.
        /// </summary>
        void UpdateModelSignalAdded(int chartIndex, SignalSetupBase signal)
        {
            List<SignalSetupBase> listSignals = null;
            if (_isSecondSetup)
            {
                var modelForNonSetTarget = Model as SignalsSetupEditorModelForNonSetTarget;
                if (modelForNonSetTarget.SignalsSetupListForGroup.ContainsKey(chartIndex))
                {
                    listSignals = modelForNonSetTarget.SignalsSetupListForGroup[chartIndex];
                }
                else
                {
                    listSignals = new List<SignalSetupBase>();
                    modelForNonSetTarget.SignalsSetupListForGroup.Add(chartIndex, listSignals);
                }
            }
            else
            {
                if (Model.SignalsSetupList.ContainsKey(chartIndex))
                {
                    listSignals = Model.SignalsSetupList[chartIndex];
                }
                else
                {
                    listSignals = new List<SignalSetupBase>();
                    Model.SignalsSetupList.Add(chartIndex, listSignals);
                }
            }

            if (!listSignals.Contains(signal))
            {
                listSignals.Add(signal);
            }
        }

        /// <summary>
        /// Creates the X dictionary if it is null, then inserts or overwrites the entry for the
        /// chart.
        /// </summary>
        void UpdateModelXSignalAdded(int chartIndex, SignalSetupBase signal)
        {
            if (Model.XAxisSignals == null)
            {
                Model.XAxisSignals = new Dictionary<int, SignalSetupBase>();
            }

            if (!Model.XAxisSignals.ContainsKey(chartIndex))
            {
                Model.XAxisSignals.Add(chartIndex, signal);
            }
            else
            {
                Model.XAxisSignals[chartIndex] = signal;
            }
        }

        /// <summary>
        /// Creates and registers the view model that edits one analysis and runs the repository's
        /// initialization action for it if one is registered. Dictionary.Add throws on a duplicate
        /// key, so callers must not register the same analysis twice.
        /// </summary>
        private void AddAnalysisViewModel(AnalysisSetupModel analysisSetupModel, bool isOldModel = false)
        {
            var analysisVM = new AnalysisSignalViewModel(_model, analysisSetupModel.Type, analysisSetupModel, SignalMetaDataList);

            var actionInit =
                ActionsRepository.GetInstance()
                    .GetIAction(typeof (InitializeAnalysisModelDescriptorOnSignalSetupAction)) as
                    IActionBaseExt<AnalysisSignalViewModel>;
            if (actionInit != null)
            {
                actionInit.Execute(analysisVM);
            }

            OnPropertyChanged("AnalysisModelDescriptor");

            analysisVM.SignalAddedEvent += analysisModelDescriptor_SignalAddedEvent;
            analysisVM.SignalRemovedEvent += analysisModelDescriptor_SignalRemovedEvent;

            _analysesViewModels.Add(analysisSetupModel, analysisVM);

            // Loaded analyses take their offset and factor from the model. Decimal factors print
            // as they are. Binary and hex factors print the integer part, cast with truncation, so
            // 12.7 shows as "12". Any other format leaves FactorText as the view model set it.
            if (isOldModel)
            {
                analysisVM.Offset = analysisSetupModel.Offset;
                analysisVM.OffsetText = analysisVM.Offset.ToString();
                analysisVM.Factor = analysisSetupModel.Factor;
                switch (analysisVM.FactorFormat)
                {
                    case FactorFormat.Decimal:
                        analysisVM.FactorText = analysisSetupModel.Factor.ToString();
                        break;
                    case FactorFormat.Binary:
                    case FactorFormat.Hex:
                        analysisVM.FactorText = ((int) analysisSetupModel.Factor).ToString("D");
                        break;
                }
            }
        }

        /// <summary>
        /// Removals reported by an analysis editor are processed only for plain signals, using the
        /// chart index carried by the event.
        /// </summary>
        void analysisModelDescriptor_SignalRemovedEvent(object sender, SignalOnListEventArgs e)
        {
            if (!(e.Signal is SignalSetup))
            {
                return;
            }

            SignalRemoved(e.Signal as SignalSetup, e.ChartIndex);
        }

        void SignalRemoved(SignalSetup signalSetup, int chartIndex)
        {
            RefreshAvailableSignals(signalSetup, isSignalAdded: false);
            UpdateModelSignalRemoved(chartIndex, signalSetup);
        }

        /// <summary>
        /// Adds an input reported by an analysis editor. A developer signal is renamed with a
        /// suffix only when it is not yet available; other signals take the name of an equal signal
        /// already on a chart. The signal is then recorded under the event's chart index and
        /// offered to the available lists.
        /// </summary>
        void analysisModelDescriptor_SignalAddedEvent(object sender, SignalOnListEventArgs e)
        {
            if (!(e.Signal is SignalSetup))
            {
                return;
            }

            if (new SignalsUtils().IsDeveloperSignal(e.Signal as SignalSetup))
            {
                if (!IsSignalExists(e.Signal as SignalSetup))
                {
                    UpdateSignalName(e.Signal as SignalSetup);
                }
            }
            else
            {
                UpdateSignalName(e.Signal as SignalSetup);
            }

            UpdateModelSignalAdded(e.ChartIndex, e.Signal);

            RefreshAvailableSignals(e.Signal, isSignalAdded: true);
        }

        /// <summary>
        /// True when no Y signal on any standard chart already carries the given name. The model
        /// argument takes no part in the check.
        /// </summary>
        private bool CheckAnalysisSignalName(AnalysisSetupModel model, string analysisSignalName)
        {
            return Charts.Any(c => c.SignalDescriptorsList.Any(s => s.Name == analysisSignalName)) == false;
        }

        /// <summary>
        /// Chooses the tree source: non-set-target presets first, then GMAS axes, then drive
        /// metadata. When none applies, the tree stays empty.
        /// </summary>
        private void InitSignalsList()
        {
            if (IsForNonSetTarget)
            {
                AddAxisAndGroupSignals();
            }
            else if (_model.GmasAxes != null)
            {
                AddSignalsGmas();
            }
            else if (_model.SignalMetaDataList != null)
            {
                AddSignals();
            }
        }

        private void AddSignals()
        {
            var target = _model.ToolModel.SelectedTarget;

            if (target.IsSimplIQDrive())
            {
                AddSignalsSimpliq();
            }
            else
            {
                AddSignalsNotSimpliq();
            }
        }

        /// <summary>
        /// Builds fixed groups from the listed signal keys. Keys that are absent from the metadata
        /// are skipped, and each group keeps its array order. This path creates no top-level view,
        /// so only the children are filtered.
        /// </summary>
        private void AddSignalsSimpliq()
        {
            int[] velocity = {1, 9, 16, 63, 71, 72, 92, 93, 96, 97, 115, 121, 122, 124};
            int[] position = {2, 3, 5, 8, 47, 58, 64, 94, 95};
            int[] current = {6, 10, 11, 14, 15, 21, 22, 23, 24, 32, 33, 34, 51, 52, 53, 54, 61, 62, 86};
            int[] inputs = {4, 12, 13, 73, 104, 105};
            int[] voltage = {7, 41, 42, 43, 46};
            int[] system = {27, 28, 29, 44, 45, 48, 49, 50, 68, 80, 81, 82, 83, 84, 85};
            int[] general = {19, 20, 30, 31, 35, 36, 37, 38, 39, 40, 55, 56, 57, 59, 60, 65, 66, 67, 69,
                70, 74, 75, 76, 77, 78, 79, 87, 88, 89, 90, 91, 98, 99, 100, 101, 102, 103, 106,
                107, 108, 109, 110, 111, 112, 113, 114, 116, 117, 123, 125};

            int[] control = {17, 18, 25, 26};

            AddSignalsNode("Velocity", velocity);
            AddSignalsNode("Position", position);
            AddSignalsNode("Current", current);
            AddSignalsNode("Inputs", inputs);
            AddSignalsNode("Voltage", voltage);
            AddSignalsNode("System", system);
            AddSignalsNode("General", general);
            AddSignalsNode("Control", control);
        }

        /// <summary>
        /// Each signal goes under a node chosen by its metadata. Signals with an empty NameGroup
        /// are logged and left out. Axis-related signals go under an axis node formatted with
        /// AxisOrSocketIndex + 1, socket-related signals under a socket node formatted with the raw
        /// index, and the rest directly under a group node.
        /// </summary>
        private void AddSignalsNotSimpliq()
        {
            foreach (SignalSetup signal in _model.SignalMetaDataList.Values)
            {
                // Validate if the signal name exists
                if (string.IsNullOrEmpty(signal.MetaData.NameGroup))
                {
                    log.Error("The recorder's signal " + signal.MetaData.Name +
                              " doesn't appear in the personality of the drive `" + _model.ToolModel.SelectedTarget.Name +
                              "`.");
                    continue;
                }

                if (signal.MetaData.AxisRelated)
                {
                    AddHierarchicalGroupNode(signal, string.Format(Properties.Resources.AxisNameFormat, signal.AxisOrSocketIndex + 1));
                }
                else if (signal.MetaData.SocketRelated)
                {
                    AddHierarchicalGroupNode(signal, string.Format(Properties.Resources.SocketNameFormat, signal.AxisOrSocketIndex));
                }
                else
                {
                    AddSignalsGroupNode(signal);
                }
            }
            // Child views are refreshed before the top-level view is created, so its group filter
            // reads up-to-date emptiness.
            RefreshSignalsBySearch(_signalMetaDataList);
            _signalsMetaDataCollectionView = CollectionViewSource.GetDefaultView(_signalMetaDataList);
            RefreshSignalsMetaDataFilter();
        }

        private void AddSignalsNode(string groupName, int[] list)
        {
            var group = new HierarchicalSignalMD();
            group.Name = groupName;
            group.Children = new List<SignalSetup>();
            AddVectorsNode(group, list);
            group.ChildrenCollectionView = CollectionViewSource.GetDefaultView(group.Children);
            group.ChildrenCollectionView.Filter = FilterSignals;
            _signalMetaDataList.Add(group);
        }

        /// <summary>
        /// The top-level filter is removed when the extended list is on and applied otherwise. It
        /// requires _signalsMetaDataCollectionView to be set.
        /// </summary>
        private void RefreshSignalsMetaDataFilter()
        {
            // show all signals included user signals, if the option ExtendedSignalsVisible isn't active
            // (if _signalsMetaDataCollectionView is set in Filter property, the extended signals will removed always from main signals list)
            if (_extendedSignalsList) // show all signals
            {
                _signalsMetaDataCollectionView.Filter = null;
            }
            else //show only signals default
            {
                _signalsMetaDataCollectionView.Filter = FilterSignals;
            }
            _signalsMetaDataCollectionView.Refresh();
        }

        /// <summary>
        /// refresh children of hierarchical nodes in treeview
        /// </summary>
        private void RefreshSignalsBySearch(List<HierarchicalSignalMD> signalMetaDataList)
        {
            // Grandchild views are refreshed before each node's own view because FilterSignals
            // keeps a group only while its ChildrenCollectionView is not empty, and that state
            // must already reflect the new filter.
            foreach (var hierarchicalSignalMetaData in signalMetaDataList)
            {
                foreach (object child in hierarchicalSignalMetaData.Children)
                {
                    if (child is HierarchicalSignalMD)
                    {
                        (child as HierarchicalSignalMD).ChildrenCollectionView.Refresh();
                    }
                }

                hierarchicalSignalMetaData.ChildrenCollectionView.Refresh();
            }
        }

        /// <summary>
        /// Applies two tests. While the extended option is visible but switched off, signals whose
        /// NameUser differs from USER are hidden, and groups are judged only by whether they still
        /// show children. With non-blank search text, groups follow the same emptiness rule and
        /// signals must contain the trimmed text, ignoring case. For example, " vel " keeps
        /// "Velocity".
        /// </summary>
        private bool FilterSignals(object item)
        {
            var signal = item as SignalSetup;
            if (!ExtendedSignalsList && IsExtendedSignalsOptionVisible)
            {
                if (signal != null)
                {
                    // Signals without metadata pass this test and go on to the search test.
                    if (signal.MetaData != null && signal.MetaData.NameUser != USER)
                    {
                        return false; // remove all signals, which the user doesn't has added
                    }
                }
                else
                {
                    HierarchicalSignalMD group = item as HierarchicalSignalMD;
                    return !group.ChildrenCollectionView.IsEmpty;
                }
            }

            if (!string.IsNullOrWhiteSpace(_searchText))
            {
                if (signal == null)
                {
                    HierarchicalSignalMD group = item as HierarchicalSignalMD;
                    return !group.ChildrenCollectionView.IsEmpty;
                }
                return signal.Name.ToLower().Contains(_searchText.Trim().ToLower());
            }
            return true;
        }

        /// <summary>
        /// Keys are converted to SignalKey and looked up in the model metadata. Missing keys are
        /// skipped silently.
        /// </summary>
        private void AddVectorsNode(HierarchicalSignalMD group, int[] list)
        {
            for (var i = 0; i < list.Length; i++)
            {
                if (_model.SignalMetaDataList.ContainsKey((SignalKey)list[i]))
                {
                    var vectorItem = _model.SignalMetaDataList[(SignalKey) list[i]];
                    group.Children.Add(vectorItem);
                }
            }
        }

        private void AddSignalsGroupNode(SignalSetup signal)
        {
            HierarchicalSignalMD subGroup = GetGroupNode(signal.MetaData.NameGroup, _signalMetaDataList);
            subGroup.Children.Add(signal);
        }

        private void AddHierarchicalGroupNode(SignalSetup signal, string mainGroupName)
        {
            HierarchicalSignalMD mainGroup = GetGroupNode(mainGroupName, _signalMetaDataList, true);
            HierarchicalSignalMD subGroup = GetGroupNode(signal.MetaData.NameGroup, mainGroup.Children);
            subGroup.Children.Add(signal);
        }

        /// <summary>
        /// Returns the child node with the given name, creating it on first request. A created node
        /// gets a filtered children view and is appended to the list. SingleOrDefault throws if two
        /// nodes share a name, which this method avoids by reusing the existing node.
        /// </summary>
        private HierarchicalSignalMD GetGroupNode(string groupName, IList hierarchicalList, bool hasInternalGroups = false)
        {
            var group = hierarchicalList.OfType<HierarchicalSignalMD>().SingleOrDefault(g => g.Name.Equals(groupName));
            if (group == null)
            {
                group = new HierarchicalSignalMD {Name = groupName};
                if (hasInternalGroups)
                {
                    group.Children = new List<HierarchicalSignalMD>();
                }
                else
                {
                    group.Children = new List<SignalSetup>();
                }
                group.ChildrenCollectionView = CollectionViewSource.GetDefaultView(group.Children);
                group.ChildrenCollectionView.Filter = FilterSignals;
                hierarchicalList.Add(group);
            }
            return group;
        }

        /// <summary>
        /// Adds one node per GMAS axis in the model, then creates and filters the top-level view.
        /// </summary>
        private void AddSignalsGmas()
        {
            if (_model.GmasAxes == null)
            {
                return;
            }
            foreach (KeyValuePair<TargetModel, GmasNodeDescription> gmasNode in _model.GmasAxes)
            {
                AddGmasSignalsNode(gmasNode.Value);
            }
            _signalsMetaDataCollectionView = CollectionViewSource.GetDefaultView(_signalMetaDataList);
            RefreshSignalsMetaDataFilter();
        }

        /// <summary>
        /// Requires a non-set-target model with a SingleAxisPreset. It adds the axis and group node
        /// descriptions of the general GMAS recording setup, and no top-level view is created.
        /// </summary>
        private void AddAxisAndGroupSignals()
        {
            var modelForNonSetTarget = this._model as SignalsSetupEditorModelForNonSetTarget;
            if (modelForNonSetTarget == null || modelForNonSetTarget.SingleAxisPreset == null)
            {
                return;
            }
            AddGmasSignalsNode(modelForNonSetTarget.ToolModel.GmasGeneralRecordingSetup.GmasAxisNodeDescription);
            AddGmasSignalsNode(modelForNonSetTarget.ToolModel.GmasGeneralRecordingSetup.GmasGroupNodeDescription);
        }

        /// <summary>
        /// When a recording order is defined, signals are grouped into ordered categories;
        /// otherwise they are listed flat under the node.
        /// </summary>
        private void AddGmasSignalsNode(GmasNodeDescription desc)
        {
            if (_model.GmasRecOrderList.Count > 0)
            {
                AddGmasCategoriesNode(desc);
            }
            else
            {
                AddGmasVectorsNode(desc);
            }
        }

        /// <summary>
        /// Without a target, categories are appended directly at the top of a tree: the group tree
        /// for group nodes and the standard tree for the rest.
        /// </summary>
        private void AddGmasNonTargetCategoriesNode(GmasNodeDescription desc)
        {
            if (desc.NodeType == GmasNodeType.Group)
            {
                AddCategoriesByNodeDescription(desc, SignalMetaDataListForGroup);
            }
            else
            {
                AddCategoriesByNodeDescription(desc, SignalMetaDataList);
            }

        }

        /// <summary>
        /// With a target, an axis node is built whose children are the ordered categories followed
        /// by the input and output PI nodes, and it gets its own filtered view.
        /// </summary>
        private void AddGmasCategoriesNode(GmasNodeDescription desc)
        {
            if (desc.Target == null)
            {
                AddGmasNonTargetCategoriesNode(desc);
                return;
            }
            var axis = new HierarchicalSignalMD
            {
                Children = new List<HierarchicalSignalMD>(),
                Name = desc.Name
            };

            AddCategoriesByNodeDescription(desc, axis.Children);

            AddPiCategories(axis, desc);

            axis.ChildrenCollectionView = CollectionViewSource.GetDefaultView(axis.Children);
            axis.ChildrenCollectionView.Filter = FilterSignals;
            axis.ChildrenCollectionView.Refresh();
            SignalMetaDataList.Add(axis);
        }

        /// <summary>
        /// Walks GmasRecOrderList by integer key from 1 upward and counts hits in j until all
        /// entries are seen, so gaps are skipped. For example, keys {1,3,4} give hits at i = 1, 3
        /// and 4, and the loop ends with j = 3. A category is added only if its name maps to a
        /// number in GmasCategoriesList and has at least one signal.
        /// </summary>
        private void AddCategoriesByNodeDescription(GmasNodeDescription desc, IList listTarget)
        {
            var i = 1;
            var j = 0;
            var util = new SignalsUtils();
            while (j < _model.GmasRecOrderList.Count)
            {
                if (_model.GmasRecOrderList.ContainsKey(i))
                {
                    j++;
                    string categoryName = _model.GmasRecOrderList[i];

                    if (_model.GmasCategoriesList.ContainsKey(categoryName))
                    {
                        List<SignalSetup> signalsByCategory =
                            GetSignalsByCategory(_model.GmasCategoriesList[categoryName], desc);

                        if (signalsByCategory != null && signalsByCategory.Count > 0)
                        {
                            foreach (SignalSetup signal in signalsByCategory)
                            {
                                // Any signal with a NameUser makes the extended-signals checkbox
                                // visible.
                                if (!string.IsNullOrEmpty(signal.MetaData.NameUser))
                                {
                                    // U/U signal found, show the check box.
                                    this.IsExtendedSignalsOptionVisible = true;
                                }

                                if (signal.Target is GMASNetworkTargetModel)
                                {
                                    util.UpdateSignalNameByUU(signal, false);
                                }

                            }

                            var category = new HierarchicalSignalMD
                            {
                                Name = categoryName,
                                Children = signalsByCategory,
                                ChildrenCollectionView = CollectionViewSource.GetDefaultView(signalsByCategory)
                            };
                            category.ChildrenCollectionView.Filter = FilterSignals;
                            listTarget.Add(category); // add node category
                        }
                    }
                }
                i++;
            }
        }

        /// <summary>
        /// Creates "Input PI" and "Output PI" nodes from the node's signals that have PIData of the
        /// matching direction. Each node is added under the axis only when it holds at least one
        /// signal.
        /// </summary>
        private void AddPiCategories(HierarchicalSignalMD parentAxis, GmasNodeDescription desc)
        {
            var inputPiSignals = desc.SignalSetups.Where(
                    s => s.PIData != null && s.PIData.InOutType == InOutputTypeEnum.INPUT);

            var inputPi = new HierarchicalSignalMD
            {
                Name = "Input PI",
                Children = inputPiSignals != null ? inputPiSignals.ToList() : null,
                ChildrenCollectionView = inputPiSignals != null ? CollectionViewSource.GetDefaultView(inputPiSignals.ToList()) : null
            };
            inputPi.ChildrenCollectionView.Filter = FilterSignals;
            inputPi.ChildrenCollectionView.Refresh();

            var outputPiSignals = desc.SignalSetups.Where(
                s => s.PIData != null && s.PIData.InOutType == InOutputTypeEnum.OUTPUT);
            var outputPi = new HierarchicalSignalMD
            {
                Name = "Output PI",
                Children = outputPiSignals != null ? outputPiSignals.ToList() : null,
                ChildrenCollectionView = outputPiSignals != null ? CollectionViewSource.GetDefaultView(outputPiSignals.ToList()) : null
            };
            outputPi.ChildrenCollectionView.Filter = FilterSignals;
            outputPi.ChildrenCollectionView.Refresh();

            if (((inputPiSignals != null && inputPiSignals.Count() > 0) ||
                (outputPiSignals != null && outputPiSignals.Count() > 0))) // parent = axis
            {
                if (inputPi.Children != null && inputPi.Children.Count > 0)
                {
                    parentAxis.Children.Add(inputPi);
                }

                if (outputPi.Children != null && outputPi.Children.Count > 0)
                {
                    parentAxis.Children.Add(outputPi);
                }
            }

        }

        /// <summary>
        /// Flat fallback used when no recording order is defined: every signal of the description
        /// goes under one node named after it.
        /// </summary>
        private void AddGmasVectorsNode(GmasNodeDescription desc)
        {
            var signalList = new HierarchicalSignalMD
            {
                Name = desc.Name ,
                Children = new List<SignalSetup>()
            };

            AddGmasSignalsNode(desc, signalList);

            _signalMetaDataList.Add(signalList);
        }

        private void AddGmasSignalsNode(GmasNodeDescription desc, HierarchicalSignalMD hierarchicalSignal)
        {
            foreach (var signalSetup in desc.SignalSetups)
            {
                hierarchicalSignal.Children.Add(signalSetup);
            }
        }

        /// <summary>
        /// Selects the node's signals whose metadata category equals cat. The result may be an
        /// empty list.
        /// </summary>
        private List<SignalSetup> GetSignalsByCategory(int cat, GmasNodeDescription nodeDescription)
        {
            var filtered = from s in nodeDescription.SignalSetups where s.MetaData != null && s.MetaData.Cat == cat select s;

            if (filtered == null)
            {
                return null;
            }

            return filtered.ToList();
        }

        /// <summary>
        /// Fixed list of analysis kinds. Differentiate, Integrate and FFT are left out when the
        /// trigger mode is automatic. Unlike InitShowXAxisEnable, this reads TriggerSetup without
        /// null checks.
        /// </summary>
        private void InitAnalyses()
        {
            _analyses = new List<Analysis>();
            _analyses.Add(new Analysis("Abs", AnalysisType.Abs));
            _analyses.Add(new Analysis("Add & Subtract", AnalysisType.AddSubtract));
            _analyses.Add(new Analysis("Average", AnalysisType.Average));
            if (_model.ToolModel.CurrentRecordingSetup.TriggerSetup.TrigMode != TriggerMode.Automatic)
            {
                _analyses.Add(new Analysis("Differentiate", AnalysisType.Differential));
            }
            _analyses.Add(new Analysis("Extract Bit", AnalysisType.ExtractBits));
            _analyses.Add(new Analysis("Mask", AnalysisType.Mask));
            if (_model.ToolModel.CurrentRecordingSetup.TriggerSetup.TrigMode != TriggerMode.Automatic)
            {
                _analyses.Add(new Analysis("Integrate", AnalysisType.Integrate));
            }

            _analyses.Add(new Analysis("Max", AnalysisType.Max));
            _analyses.Add(new Analysis("Min", AnalysisType.Min));
            _analyses.Add(new Analysis("Multiply & Divide", AnalysisType.MultiplyDivide));
            if (_model.ToolModel.CurrentRecordingSetup.TriggerSetup.TrigMode != TriggerMode.Automatic)
            {
                _analyses.Add(new Analysis("FFT", AnalysisType.Fft));
            }
        }

        /// <summary>
        /// Assigns palette colours by position, wrapping at the palette size. With 8 colours,
        /// position 9 takes colour 1.
        /// </summary>
        private void SetColorSignals(IList<IHierarchicalItem> signals)
        {
            for (var iSignal = 0; iSignal < signals.Count; iSignal++)
            {
                signals[iSignal].HtmlColor = EASApplicationContext.GetInstance().DefaultSettingsModel.RecorderGeneralSettings.SignalColors[
                    iSignal%EASApplicationContext.GetInstance().DefaultSettingsModel.RecorderGeneralSettings.SignalColors.Count].Name;
            }
        }



        /// <summary>
        /// Edits of an open analysis are committed first. Chart names and X signals are rebuilt
        /// from the standard charts. An X signal is kept only if it is not the time placeholder and
        /// its chart has at least one Y signal. For a non-set target, the group chart names are
        /// stored as well. The registered save action then runs on the model.
        /// </summary>
        private void SaveSignals()
        {
            if (_chartSelected is AnalysisSetupModel)
            {
                SetAnalysisByViewModel(_chartSelected as AnalysisSetupModel);
            }

            Model.ChartsNames = new Dictionary<int, string>();
            Model.XAxisSignals = new Dictionary<int, SignalSetupBase>();

            foreach (SignalDescriptorsListByChart chart in Charts)
            {
                Model.ChartsNames.Add(chart.Index, chart.ChartName);
                if (chart.AxisDescriptorsList[0].Items != null && chart.AxisDescriptorsList[0].Items.Count > 0
                    && chart.AxisDescriptorsList[0].Items[0].Name != Properties.Resources.XAXIS_NAME_TIME)
                {
                    if (chart.AxisDescriptorsList[1].Items != null && chart.AxisDescriptorsList[1].Items.Count > 0)
                    {
                        Model.XAxisSignals.Add(chart.Index, chart.AxisDescriptorsList[0].Items[0] as SignalSetupBase);
                    }
                }
            }

            if (IsForNonSetTarget)
            {
                var modelForNonSetTarget = (SignalsSetupEditorModelForNonSetTarget)Model;
                modelForNonSetTarget.ChartsNamesForGroup = new Dictionary<int, string>();
                foreach (SignalDescriptorsListByChart chart in ChartsForGroup)
                {
                    modelForNonSetTarget.ChartsNamesForGroup.Add(chart.Index, chart.ChartName);
                }             
            }

            var action = ActionsRepository.Instance.GetIAction(typeof (SaveSignalsSetupAction)) as IActionBaseExt<SignalsSetupEditorModel>;
            action.Execute(Model);
        }

        /// <summary>
        /// Unhooks, deactivates and forgets an analysis's view model. Plain signals are ignored.
        /// Callers run it before removing the item from its chart.
        /// </summary>
        private void RemoveAnalysis(SignalSetupBase signal)
        {
            var model = signal as AnalysisSetupModel;
            if (model != null)
            {
                if (_analysesViewModels.ContainsKey(model))
                {
                    _analysesViewModels[model].SignalAddedEvent -= analysisModelDescriptor_SignalAddedEvent;
                    _analysesViewModels[model].SignalRemovedEvent -= analysisModelDescriptor_SignalRemovedEvent;
                    _analysesViewModels[model].Deactivate();
                    _analysesViewModels.Remove(model);
                }
            }
        }

        /// <summary>
        /// Check if signal model is added
        /// Returns true if Single is already added.
        /// </summary>
        /// <param name="signalDataList"></param>
        /// <param name="signalSetup"></param>
        /// <returns></returns>
        bool IsSingalExist(List<SignalSetupBase> signalDataList, SignalSetup signalSetup)
        {
            // Looser than IsEqualSignals: a metadata match needs only the signal index, not the
            // developer ID or the axis/socket index.
            return signalDataList.Exists(s =>
                                                    s is SignalSetup && ((s as SignalSetup).Target == signalSetup.Target &&
                                                    (((s as SignalSetup).PIData != null &&
                                                      signalSetup.PIData != null &&
                                                      (s as SignalSetup).PIData.InOutType == signalSetup.PIData.InOutType &&
                                                      (s as SignalSetup).PIData.VarOffset == signalSetup.PIData.VarOffset)
                                                     ||
                                                     ((s as SignalSetup).MetaData != null && signalSetup.MetaData != null
                                                      && (s as SignalSetup).MetaData.SignalIndex == signalSetup.MetaData.SignalIndex))
                                                    ));
        }

        /// <summary>
        /// ChartsHasSignals reports whether any chart of the active setup holds at least one Y
        /// signal. X slots are not counted.
        /// </summary>
        private void checkChartsHasSignals()
        {
            if (_isSecondSetup)
            {
                checkChartsHasSignals(ChartsForGroup);

            }
            else
            {
                checkChartsHasSignals(Charts);
            }
        }

        private void checkChartsHasSignals(List<SignalDescriptorsListByChart> charts)
        {
            foreach (SignalDescriptorsListByChart chart in charts)
            {
                if (chart.SignalDescriptorsList.Count > 0)
                {
                    ChartsHasSignals = true;
                    return;
                }
            }

            ChartsHasSignals = false;
        }

        /// <summary>
        /// Adds up the bit sizes of the distinct signals on the standard charts, per target, with
        /// each counted as at least 32 bits. PI inputs and outputs are deduplicated by variable
        /// offset and other signals by signal index. The total must stay below 1024. For example,
        /// 31 distinct 32-bit signals give 992, and one more would reach 1024 and fail.
        /// </summary>
        private bool CheckGmasMaxSignals(SignalSetup signalSetup)
        {
            var size = 0;
            var maxSize = 1024;

            Dictionary<TargetModel, List<int>> signalsSize = new Dictionary<TargetModel, List<int>>();
            Dictionary<TargetModel, List<uint>> inputPISignals = new Dictionary<TargetModel, List<uint>>();
            Dictionary<TargetModel, List<uint>> outputPISignals = new Dictionary<TargetModel, List<uint>>();

            foreach (var chart in Charts)
            {
                foreach (var signal in chart.SignalDescriptorsList)
                {
                    if (!(signal is SignalSetup))
                    {
                        continue;
                    }

                    var setup = signal as SignalSetup;
                    if (!signalsSize.ContainsKey(setup.Target))
                    {
                        signalsSize.Add(setup.Target, new List<int>());
                    }

                    if (!inputPISignals.ContainsKey(setup.Target))
                    {
                        inputPISignals.Add(setup.Target, new List<uint>());
                    }

                    if (!outputPISignals.ContainsKey(setup.Target))
                    {
                        outputPISignals.Add(setup.Target, new List<uint>());
                    }

                    if (setup.PIData != null)
                    {
                        if (setup.PIData.InOutType == InOutputTypeEnum.INPUT)
                        {
                            if (!inputPISignals[setup.Target].Contains(setup.PIData.VarOffset))
                            {
                                size += Convert.ToInt16(setup.PIData.BitSize) < 32 ? 32 : Convert.ToInt16(setup.PIData.BitSize);
                                inputPISignals[setup.Target].Add(setup.PIData.VarOffset);
                            }
                        }

                        else if (setup.PIData.InOutType == InOutputTypeEnum.OUTPUT &&
                                 !outputPISignals[setup.Target].Contains(setup.PIData.VarOffset))
                        {
                            size += Convert.ToInt16(setup.PIData.BitSize) < 32 ? 32 : Convert.ToInt16(setup.PIData.BitSize);
                            outputPISignals[setup.Target].Add(setup.PIData.VarOffset);
                        }
                    }
                    else if (!(signalsSize[setup.Target].Contains(setup.MetaData.SignalIndex)))
                    {
                        size += setup.MetaData.SignalSize < 32 ? 32 : setup.MetaData.SignalSize;
                        signalsSize[setup.Target].Add(setup.MetaData.SignalIndex);
                    }
                }
            }

            // On the Signals tab, the flags say whether the current selection would fit. A
            // selection already counted is always valid. On any other tab both flags are true.
            if (_selectionTabName == SIGNALS)
            {
                if (MetaDataSelected != null)
                {
                    if (MetaDataSelected.PIData != null)
                    {
                        if ((MetaDataSelected.PIData.InOutType == InOutputTypeEnum.INPUT &&
                             (inputPISignals.ContainsKey(MetaDataSelected.Target) &&
                             !inputPISignals[MetaDataSelected.Target].Contains(MetaDataSelected.PIData.VarOffset) ||
                              !inputPISignals.ContainsKey(MetaDataSelected.Target))) ||
                            (MetaDataSelected.PIData.InOutType == InOutputTypeEnum.OUTPUT &&
                             (outputPISignals.ContainsKey(MetaDataSelected.Target) &&
                             !outputPISignals[MetaDataSelected.Target].Contains(MetaDataSelected.PIData.VarOffset) ||
                             !outputPISignals.ContainsKey(MetaDataSelected.Target))))
                        {
                            IsSingalsAmountValid = size + (Convert.ToInt16(MetaDataSelected.PIData.BitSize) < 32 ? 32 : Convert.ToInt16(MetaDataSelected.PIData.BitSize)) < maxSize;
                        }
                        else
                        {
                            IsSingalsAmountValid = true;
                        }
                    }
                    else
                    {
                        if ((signalsSize.ContainsKey(MetaDataSelected.Target) &&
                             !signalsSize[MetaDataSelected.Target].Contains(MetaDataSelected.MetaData.SignalIndex)) ||
                            !signalsSize.ContainsKey(MetaDataSelected.Target))
                        {
                            IsSingalsAmountValid = size + (MetaDataSelected.MetaData.SignalSize < 32 ? 32 : MetaDataSelected.MetaData.SignalSize) < maxSize;
                        }
                        else
                        {
                            IsSingalsAmountValid = true;
                        }
                    }
                }

                AddSignalEnabled = IsSingalsAmountValid;
            }
            else
            {
                IsSingalsAmountValid = AddSignalEnabled = true;
            }

            // With a candidate signal, the same fit test is returned for it. With null, the method
            // returns the flag computed above.
            if (signalSetup != null)
            {
                if (signalSetup.PIData != null)
                {
                    if ((signalSetup.PIData.InOutType == InOutputTypeEnum.INPUT &&
                         (inputPISignals.ContainsKey(signalSetup.Target) &&
                         !inputPISignals[signalSetup.Target].Contains(signalSetup.PIData.VarOffset) ||
                         !inputPISignals.ContainsKey(signalSetup.Target))) ||
                        (signalSetup.PIData.InOutType == InOutputTypeEnum.OUTPUT &&
                         (outputPISignals.ContainsKey(signalSetup.Target) &&
                         !outputPISignals[signalSetup.Target].Contains(signalSetup.PIData.VarOffset) ||
                         !outputPISignals.ContainsKey(signalSetup.Target))))
                    {
                        return size + (Convert.ToInt16(signalSetup.PIData.BitSize) < 32 ? 32 : Convert.ToInt16(signalSetup.PIData.BitSize)) < maxSize;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    if ((signalsSize.ContainsKey(signalSetup.Target) &&
                         !signalsSize[signalSetup.Target].Contains(signalSetup.MetaData.SignalIndex)) ||
                        !signalsSize.ContainsKey(signalSetup.Target))
                    {
                        return size + (signalSetup.MetaData.SignalSize < 32 ? 32 : signalSetup.MetaData.SignalSize) < maxSize;
                    }
                    else
                    {
                        return true;
                    }
                }
            }

            return IsSingalsAmountValid;
        }

        /// <summary>
        /// Counts the distinct signal indices on the standard charts. On the Signals tab, adding is
        /// allowed while fewer than 15 are used or when the selection is already counted. The
        /// returned check uses a limit of 8 for the three SimplIQ target types and 15 otherwise.
        /// For example, with 15 indices in use, a new index fails while a repeated one passes.
        /// </summary>
        private bool CheckDriveMaxSignals(SignalSetup signalSetup)
        {
            var originalSet = new List<int>();
            var infos = 0;
            foreach (var chart in Charts)
            {
                foreach (SignalSetupBase signal in chart.SignalDescriptorsList)
                {
                    if (signal is SignalSetup && !originalSet.Contains((signal as SignalSetup).MetaData.SignalIndex))
                    {
                        infos ++;
                        originalSet.Add((signal as SignalSetup).MetaData.SignalIndex);
                    }
                }
            }
            if (_selectionTabName == SIGNALS)
            {
                IsSingalsAmountValid = infos < 15 || (MetaDataSelected != null && originalSet.Contains(MetaDataSelected.MetaData.SignalIndex));
                AddSignalEnabled = IsSingalsAmountValid;
            }
            else
            {
                IsSingalsAmountValid = AddSignalEnabled = true;
            }

            var maxSpace = 15;
            if (Model.ToolModel.SelectedTarget.TargetType == TargetType.DriveSimpleIQ || Model.ToolModel.SelectedTarget.TargetType == TargetType.DriveSimpleIQGMASHost || Model.ToolModel.SelectedTarget.TargetType == TargetType.DriveSimpleIQGMASNetwork)
            {
                maxSpace = 8;
            }

            return signalSetup != null ? infos < maxSpace || originalSet.Contains(signalSetup.MetaData.SignalIndex) : infos < maxSpace;
        }

        /// <summary>
        /// Drive targets use the count limit, non-set targets are always accepted without touching
        /// the flags, and the rest use the GMAS bit budget. A null argument only refreshes
        /// AddSignalEnabled and IsSingalsAmountValid.
        /// </summary>
        public bool CheckMaxSingalsAmount(SignalSetup signalSetup)
        {
            return IsGoldDrive ? CheckDriveMaxSignals(signalSetup) : (IsForNonSetTarget || CheckGmasMaxSignals(signalSetup));
        }

        /// <summary>
        /// Only the first item is inspected. AddSignalToChartExecute lets an FFT analysis enter
        /// only an empty chart and keeps other items out of a chart that holds one, so an FFT is
        /// always first.
        /// </summary>
        public bool ContainsFFTAnalysis(IList list)
        {
            if (list != null && list.Count > 0)
            {
                var item = list[0] as AnalysisSetupModel;
                if (item != null)
                {
                    if (item.Type == AnalysisType.Fft)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public void UpdateSignalName(SignalSetupBase signalSetup)
        {
            if (_isSecondSetup)
            {
                UpdateSignalNameBySetup(signalSetup, ((SignalsSetupEditorModelForNonSetTarget)Model).SignalsSetupListForGroup, ((SignalsSetupEditorModelForNonSetTarget)Model).XAxisSignalsForGroup);
            }
            else
            {
                UpdateSignalNameBySetup(signalSetup, Model.SignalsSetupList, Model.XAxisSignals);
            }
        }

        /// <summary>
        /// Developer signals and analyses get a numeric suffix one above the largest found among
        /// names equal to the base name or the base name followed by an integer, across keys -1 to
        /// 7 and the X slots. For example, with "Abs" and "Abs2" present, the result is "Abs3";
        /// with only "Abs", it is "Abs1". Other signals copy the name of the first equal signal on
        /// charts 0–7.
        /// </summary>
        private void UpdateSignalNameBySetup(SignalSetupBase signalSetup, Dictionary<int, List<SignalSetupBase>> signalsSetupList, Dictionary<int, SignalSetupBase> xAxisSignals)
        {
            var isSignalRepeated = false;
            if (new SignalsUtils().IsDeveloperSignal(signalSetup as SignalSetup) || signalSetup is AnalysisSetupModel)
            {
                var maxSuffix = 0;
                var signalName = signalSetup.Name;
                for (int i = -1; i < 8; i++)
                {
                    if (signalsSetupList.ContainsKey(i))
                    {
                        foreach (var signal in signalsSetupList[i])
                        {
                            if (signal.Name.StartsWith(signalName))
                            {
                                if (signal.Name.Length == signalName.Length || int.TryParse(signal.Name.Substring(signalName.Length), out int valid))
                                {
                                    isSignalRepeated = true;
                                    var suffix = signal.Name.Substring(signalName.Length);
                                    int.TryParse(suffix, out int n);
                                    if (n > maxSuffix)
                                    {
                                        maxSuffix = n;
                                    }
                                }
                            }

                        }
                    }

                    if (xAxisSignals.ContainsKey(i) && xAxisSignals[i].Name.StartsWith(signalName))
                    {
                        if (xAxisSignals[i].Name.Length == signalName.Length || int.TryParse(xAxisSignals[i].Name.Substring(signalName.Length), out int n2))
                        {
                            isSignalRepeated = true;
                            var suffix = xAxisSignals[i].Name.Substring(signalName.Length);
                            int.TryParse(suffix, out int n);
                            if (n > maxSuffix)
                            {
                                maxSuffix = n;
                            }
                        }
                    }

                   
                }
                if (isSignalRepeated)
                {
                    signalSetup.Name = $"{signalSetup.Name}{maxSuffix + 1}";
                }
            }
            else
            {
                var underliningSignalSetup = signalSetup as SignalSetup;
                if (underliningSignalSetup == null)
                {
                    return;
                }
                for (int i = 0; i < 8; i++)
                {
                    if (signalsSetupList.ContainsKey(i))
                    {
                        foreach (SignalSetupBase signal in signalsSetupList[i])
                        {
                            if (IsEqualSignals(signal as SignalSetup, underliningSignalSetup))
                            {
                                // The handler is removed around the rename so that taking the
                                // existing name does not start another propagation.
                                underliningSignalSetup.NameChanged -= signalSetupBase_NameChanged;
                                underliningSignalSetup.Name = signal.Name;
                                underliningSignalSetup.NameChanged += signalSetupBase_NameChanged;
                                return;
                            }
                        }
                    }
                }
            }
        }

        #region IHelpService interface implementation
        /// <summary>
        /// Help topic depends on the target type: the four GMAS/PMAS types get the GMAS topic and
        /// all others get the drive topic.
        /// </summary>
        public string HelpKey
        {
            get
            {
                switch (_model.ToolModel.SelectedTarget.TargetType)
                {
                    case TargetType.GMAS:
                    case TargetType.GMASCAN:
                    case TargetType.PMAS:
                    case TargetType.PMASCAN:
                        return "SignalsEditDialog_Gmas";
                    default:
                        return "SignalsEditDialog_Drive";
                }

            }
        }
        #endregion

        #region AddSignal command

        #region implementation

        public ICommand AddSignalToChartCommand { get; set; }

        /// <summary>
        /// The target list is the selected chart's Y list or the items of a selected axis node. The
        /// horizontal node is recognised by its name. With neither selected, nothing happens.
        /// </summary>
        private void AddSignalToChartExecute()
        {
            IList signals = null;
            var isHorizontalAxis = false;

            if (ChartSelected is SignalDescriptorsListByChart)
            {
                signals = (ChartSelected as SignalDescriptorsListByChart).SignalDescriptorsList;
            }
            else if (ChartSelected is AxisDisplayDescriptor)
            {
                signals = (ChartSelected as AxisDisplayDescriptor).Items;
                isHorizontalAxis = (ChartSelected as AxisDisplayDescriptor).Name == "Horizontal";
            }

            if (signals == null)
            {
                return;
            }

            // is selected standard signal
            if (_selectionTabName == SIGNALS && MetaDataSelected != null)
            {
                // A chart that holds an FFT analysis accepts no plain signals.
                if (ContainsFFTAnalysis(signals))
                {
                    return;
                }

                var signalSetup = new SignalSetup
                {
                    Name = MetaDataSelected.Name,
                    MetaData = MetaDataSelected.MetaData,
                    PIData = MetaDataSelected.PIData,
                    Target = MetaDataSelected.Target,
                    TargetName = MetaDataSelected.TargetName,
                    AxisOrSocketIndex = MetaDataSelected.AxisOrSocketIndex
                };

                var model = MetaDataSelected; // store selected item

                // Signals of Maestro, SoftMotion and the listed network or bus targets are named
                // "Target.Signal". Other targets use the axis or socket format, or the plain name.
                if (model != null && model.Target != null &&
                    (model.Target.IsMaestro() || 
                    model.Target.TargetType == TargetType.SoftMotion ||
                    model.Target.TargetType == TargetType.DriveSimpleIQGMASNetwork ||
                    model.Target.TargetType == TargetType.Drive_ECAT ||
                    model.Target.TargetType == TargetType.Drive_SYNQNET))
                {
                    signalSetup.Name = string.Format("{0}.{1}", model.Target.Name, model.Name);

                }
                else
                {
                    if (model.MetaData.AxisRelated)
                    {
                        signalSetup.Name = string.Format(ActionsResources.AxisRelatedSignalNameFormat, model.AxisOrSocketIndex + 1, model.Name);
                    }
                    else if (model.MetaData.SocketRelated)
                    {
                        signalSetup.Name = string.Format(ActionsResources.SocketRelatedSignalNameFormat, model.AxisOrSocketIndex, model.Name);
                    }
                    else
                    {
                        signalSetup.Name = model.Name;
                    }
                }

                // The size or count limit is checked for the selected signal before anything is
                // inserted. An error message reports the rejected name.
                var checkMaxSize = CheckMaxSingalsAmount(MetaDataSelected);
                if (!checkMaxSize)
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, isError: false, codeID: "SignalVectorSizeExceedsMaximum", detailsParams: new []{signalSetup.Name});
                    return;
                }

                // A horizontal add replaces the chart's single X slot, and the X handler stores it
                // in the model. A vertical add rejects duplicates, applies suffix naming and
                // appends, which lets the Y handler record the signal.
                if (isHorizontalAxis)
                {
                    signalSetup.HtmlColor = "black";
                    InsertXSignalToChart(signals, signalSetup);
                }
                else
                {
                    if (!CanAddSignal(signalSetup, signals))
                    {
                        ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, isError: false, codeID: "SignalAlreadyExists", detailsParams: new[] { signalSetup.Name });
                        return;
                    }
                    UpdateSignalName(signalSetup);
                    signals.Add(signalSetup);
                }
            }

            // is an analysis
            if (_selectionTabName == ANALYSES && _analysisSelected != null)
            {
                if (!isHorizontalAxis)
                {
                    bool hasFFT = ContainsFFTAnalysis(signals);
                    if ((_analysisSelected.Type == AnalysisType.Fft && signals != null && signals.Count > 0 && !hasFFT) ||
                       (_analysisSelected.Type != AnalysisType.Fft && hasFFT))
                    {
                        return;
                    }

                    var model = new AnalysisSetupModel(_analysisSelected.Type);
                    model.Name = _analysisSelected.Type.ToString();
                    UpdateSignalName(model);
                    signals.Add(model);
                }
            }
        }

        /// <summary>
        /// Removing one item at a time before adding makes a replacement raise Remove events
        /// followed by an Add, which the X handler relies on to clear and then set the model entry.
        /// </summary>
        public void InsertXSignalToChart(IList list, SignalSetupBase signalSetup)
        {
            while (list.Count > 0)
            {
                list.RemoveAt(0);
            }
            list.Add(signalSetup);
        }

        /// <summary>
        /// Requires a chart or axis node as the target and a selection on the tab that is active.
        /// </summary>
        private bool AddSignalToChartCanExecute()
        {
            return ((ChartSelected is SignalDescriptorsListByChart || ChartSelected is AxisDisplayDescriptor) &&
                    ((MetaDataSelected != null && _selectionTabName == SIGNALS) ||
                     (_analysisSelected != null && _selectionTabName == ANALYSES)));
        }

        /// <summary>
        /// Developer signals and non-SignalSetup items are always allowed. Other signals are
        /// refused when an equal signal is already in the target list; other charts are not
        /// checked.
        /// </summary>
        public bool CanAddSignal(SignalSetupBase signalSetup, IList signals)
        {
            if (new SignalsUtils().IsDeveloperSignal(signalSetup as SignalSetup))
            {
                return true;
            }
            var underliningSignalSetup = signalSetup as SignalSetup;
            if (underliningSignalSetup == null)
            {
                return true;
            }
            foreach (var item in signals)
            {
                if (IsEqualSignals(item as SignalSetup, underliningSignalSetup))
                {
                    return false;
                }
            }
            return true;
        }

        #endregion

        #endregion

        #region ClearSignalCommand command

        #region implementation

        public ICommand ClearSignalByButtonCommand { get; set; }

        public ICommand ClearSignalCommand { get; set; }

        private bool ClearSignalCanExecute()
        {
            return (ChartSelected as SignalSetupBase) != null;
        }

        /// <summary>
        /// Removes the selected signal from the active setup's charts, then recomputes the limit
        /// flags now that space may have been freed.
        /// </summary>
        private void ClearSignalExecute()
        {
            // remove signal
            var signal = ChartSelected as SignalSetupBase;
            if (signal != null)
            {
                if (_isSecondSetup)
                {
                    RemoveSignalFromCharts(signal, ChartsForGroup);
                }
                else
                {
                    RemoveSignalFromCharts(signal, Charts);
                }
            }

            CheckMaxSingalsAmount(null);
        }

        private void RemoveSignalFromCharts(SignalSetupBase signal, List<SignalDescriptorsListByChart> charts)
        {
            // An X signal is replaced by the time placeholder, which then becomes the selection.
            foreach (SignalDescriptorsListByChart chart in charts.Where(s => s.AxisDescriptorsList[0].Items.Contains(signal)))
            {
                chart.AxisDescriptorsList[0].Items.Remove(signal);

                // add signalsetup for horizontal
                var xSignal = new SignalSetup();
                xSignal.HtmlColor = "black";
                xSignal.Name = Properties.Resources.XAXIS_NAME_TIME;
                chart.AxisDescriptorsList[0].Items.Add(xSignal);
                ChartSelected = xSignal;
            }

            // RemoveAnalysis runs before the selection moves. When the setter then tries to write
            // the outgoing analysis back, SetAnalysisByViewModel finds no view model and leaves it
            // alone.
            foreach (var chart in charts.Where(s => s.SignalDescriptorsList.Contains(signal)))
            {
                // remove signal analysis
                RemoveAnalysis(signal);

                // The next selection is chosen in this order: the item after the signal, the first
                // item of the next non-empty chart, the item before it, the last item of the
                // previous non-empty chart, or null. For example, removing B from [A, B] with the
                // later charts empty selects A. Chart Index is used as a position in the list.
                var elements =
                    chart.SignalDescriptorsList.SkipWhile((s => !s.Equals(signal))); // until chart element signal

                if (elements.Count() > 1)
                {
                    ChartSelected = elements.Skip(1).First(); // the next chart element signal
                }
                else
                {
                    var charsSkip = charts.Skip(chart.Index + 1);
                    if (charsSkip.Any((s => s.SignalDescriptorsList.Count > 0)))
                    {
                        ChartSelected = charsSkip.First(s => s.SignalDescriptorsList.Count > 0).SignalDescriptorsList.First(); // next 'full' chart
                    }
                    else
                    {
                        var chartElementsTake = chart.SignalDescriptorsList.TakeWhile((s => !s.Equals(signal))); // current chart element elements before the searched signal)

                        if (chartElementsTake.Count() > 0)
                        {
                            ChartSelected = chartElementsTake.Last(
                                    (s => !s.Equals(signal))); // up to signal the last element of the chart
                        }
                        else
                        {
                            var chartsTake = charts.Take(chart.Index);
                            if (chartsTake.Any((s => s.SignalDescriptorsList.Count > 0)))
                            {
                                ChartSelected = chartsTake.Last(s => s.SignalDescriptorsList.Count > 0)
                                    .SignalDescriptorsList.Last(); // last 'full' chart
                            }
                            else
                            {
                                ChartSelected = null;
                            }
                        }
                    }
                }

                // The removal fires SignalsY_CollectionChanged, which updates the model and the
                // available lists.
                chart.SignalDescriptorsList.Remove(signal); // remove signal
            }
        }

        #endregion

        #endregion

        #region ClearDisplay command

        #region implementation

        public ICommand ClearDisplayCommand { get; set; }

        /// <summary>
        /// Clears the selected chart: a real X signal becomes the time placeholder, and every Y
        /// item is removed together with its analysis view model. ToList takes a snapshot because
        /// removing from an ObservableCollection while enumerating it throws.
        /// </summary>
        private void ClearDisplayExecute(object parameters)
        {
            var chart = ChartSelected as SignalDescriptorsListByChart;
            if (chart != null)
            {
                foreach (var signal in chart.AxisDescriptorsList[0].Items.ToList())
                {
                    if (signal.Name != Properties.Resources.XAXIS_NAME_TIME)
                    {
                        chart.AxisDescriptorsList[0].Items.Remove(signal);

                        // add signalsetup for horizontal
                        var xSignal = new SignalSetup();
                        xSignal.HtmlColor = "black";
                        xSignal.Name = Properties.Resources.XAXIS_NAME_TIME;
                        chart.AxisDescriptorsList[0].Items.Add(xSignal);
                    }
                }

                foreach (SignalSetupBase signal in chart.SignalDescriptorsList.ToList())
                {
                    RemoveAnalysis(signal);
                    chart.SignalDescriptorsList.Remove(signal);
                }
            }
        }

        #endregion

        #endregion

        #region ClearAllSignalsByAxisCommand command

        #region implementation

        public ICommand ClearAllSignalsByAxisCommand { get; set; }


        /// <summary>
        /// For the horizontal node, a real X signal is swapped for the time placeholder. For the
        /// vertical node, every item is removed along with its analysis view model.
        /// </summary>
        private void ClearAllSignalsByAxisExecute(object parameters)
        {
            var axis = ChartSelected as AxisDisplayDescriptor;
            if (axis != null)
            {
                if (axis.Name == "Horizontal")
                {
                    if (axis.Items != null && axis.Items.Count > 0 && axis.Items[0] is SignalSetup)
                    {
                        var xAxisSignalSetup = axis.Items[0] as SignalSetup;

                        if (xAxisSignalSetup.Name != Properties.Resources.XAXIS_NAME_TIME)
                        {
                            while (axis.Items.Count > 0)
                            {
                                axis.Items.RemoveAt(0);
                            }

                            // add signalsetup for horizontal
                            var xSignal = new SignalSetup();
                            xSignal.HtmlColor = "black";
                            xSignal.Name = Properties.Resources.XAXIS_NAME_TIME;
                            axis.Items.Add(xSignal);
                        }
                    }
                }
                else
                {
                    IList items = axis.Items.ToList();
                    foreach (SignalSetupBase signal in items)
                    {
                        RemoveAnalysis(signal);
                        axis.Items.Remove(signal);
                    }
                }
            }
        }

        #endregion

        #endregion

        #region ClearAllSignals command

        #region implementation

        public ICommand ClearAllSignalsCommand { get; set; }

        private void ClearAllSignalsExecute(object parameters)
        {
            if (IsSecondSetup)
            {
                ClearSignalsFromCharts(_chartsForGroup);
            }
            else
            {
                ClearSignalsFromCharts(_charts);
            }
        }

        /// <summary>
        /// Clears every chart in the list the same way ClearDisplayExecute clears one. Afterwards
        /// only IsSingalsAmountValid is reset; AddSignalEnabled keeps its value.
        /// </summary>
        private void ClearSignalsFromCharts(List<SignalDescriptorsListByChart> charts)
        {
            foreach (var chart in charts)
            {
                foreach (var signal in chart.AxisDescriptorsList[0].Items.ToList())
                {
                    if (signal.Name != Properties.Resources.XAXIS_NAME_TIME)
                    {
                        chart.AxisDescriptorsList[0].Items.Remove(signal);

                        // add signalsetup for horizontal
                        var xSignal = new SignalSetup();
                        xSignal.HtmlColor = "black";
                        xSignal.Name = Properties.Resources.XAXIS_NAME_TIME;
                        chart.AxisDescriptorsList[0].Items.Add(xSignal);
                        chart.NotifyPropertyChanged(SIGNALS);
                    }
                }

                foreach (SignalSetupBase signal in chart.SignalDescriptorsList.ToList())
                {
                    RemoveAnalysis(signal);
                    chart.SignalDescriptorsList.Remove(signal);
                }
            }

            IsSingalsAmountValid = true;

        }

        #endregion

        #endregion

        #region SaveSignals command

        #region implementation

        public ICommand SaveSignalsCommand { get; set; }

        /// <summary>
        /// Saves the model, unhooks every handler, closes the dialog and then refreshes the
        /// recording setup's display time from the saved signals.
        /// </summary>
        private void SaveSignalsExecute()
        {
            SaveSignals();

            // unregister events
            UnRegisterSignalsSetupEvents();

            IsCloseDialog = true;

            // initialize display data from signals setup
            Model.ToolModel.CurrentRecordingSetup.RefreshDisplayTime();
        }

        #endregion

        #endregion

        #region Reset command

        #region implementation

        public ICommand ResetSignalsCommand { get; set; }


        /// <summary>
        /// Casts the model to the non-set-target type, so reset applies only to that model. The
        /// presets are restored from clones of the defaults, and the initialization action rebuilds
        /// the model dictionaries. Both chart sets are emptied with _ignoreChanges on, so the Y
        /// handler leaves the rebuilt dictionaries untouched. The charts are then refilled from the
        /// model.
        /// </summary>
        private void ResetSignalsExecute()
        {

            var modelForNonSetTargetModel = (SignalsSetupEditorModelForNonSetTarget)Model;
            modelForNonSetTargetModel.SingleAxisPreset = modelForNonSetTargetModel.DefaultSingleAxisPreset.CloneSignalsSetup();
            modelForNonSetTargetModel.GroupPreset = modelForNonSetTargetModel.DefaultGroupPreset.CloneSignalsSetup();

            var action =
                ActionsRepository.Instance.GetIAction(typeof (InitializeSignalsSetupEditorAction)) as
                IActionBaseExt<SignalsSetupEditorBaseModel>;
            action.Execute(modelForNonSetTargetModel);

            _ignoreChanges = true;

            ClearSignalsFromCharts(_chartsForGroup);

            ClearSignalsFromCharts(_charts);

            _ignoreChanges = false;

            // _isSecondSetup is forced to match each chart set while it is rebuilt, so routing
            // inside the handlers uses that set's dictionaries. The previous value is restored
            // after each rebuild.
            bool isSecondSetup = _isSecondSetup;
            _isSecondSetup = false;

            InitSignalsSetupListByChart(Model.SignalsSetupList, Model.XAxisSignals, Model.ChartsNames, _charts);
                        
            _isSecondSetup = isSecondSetup;
            if (IsForNonSetTarget)
            {
                isSecondSetup = _isSecondSetup;
                _isSecondSetup = true;
                var modelForNonSetTarget = (SignalsSetupEditorModelForNonSetTarget)Model;
                InitSignalsSetupListByChart(modelForNonSetTarget.SignalsSetupListForGroup, modelForNonSetTarget.XAxisSignalsForGroup, modelForNonSetTarget.ChartsNamesForGroup, _chartsForGroup);
                _isSecondSetup = isSecondSetup;
            }

            OnPropertyChanged("Charts");
        }
        #endregion

        #endregion 

        /// <summary>
        /// Unhooks rename handlers for the standard model's signals on keys 0–7 and the collection
        /// handlers of the eight standard charts, then detaches and deactivates every analysis view
        /// model. Indexing _charts[i] requires all eight charts to exist.
        /// </summary>
        private void UnRegisterSignalsSetupEvents()
        {
            for (int i = 0; i < 8; i++)
            {
                if (Model.SignalsSetupList.ContainsKey(i))
                {
                    foreach (SignalSetupBase setup in Model.SignalsSetupList[i])
                    {
                        setup.NameChanged -= signalSetupBase_NameChanged;
                    }
                }

                if (Model.XAxisSignals.ContainsKey(i))
                {
                    Model.XAxisSignals[i].NameChanged -= signalSetupBase_NameChanged;
                }

                _charts[i].AxisDescriptorsList[0].Items.CollectionChanged -= SignalsX_CollectionChanged;
                _charts[i].SignalDescriptorsList.CollectionChanged -= SignalsY_CollectionChanged;
            }

            foreach (var analysisVM in _analysesViewModels.Values)
            {
                if (analysisVM != null)
                {
                    analysisVM.SignalAddedEvent -= analysisModelDescriptor_SignalAddedEvent;
                    analysisVM.SignalRemovedEvent -= analysisModelDescriptor_SignalRemovedEvent;
                }

                analysisVM.Deactivate();
            }
        }

        #region Cancel command

        #region implementation

        public ICommand CancelCommand { get; set; }
        /// <summary>
        /// After a save, a later cancel does nothing. Otherwise the analysis rows collapse, and the
        /// colours and names recorded at load time are restored on the recording setup's signals,
        /// analyses and X signals, skipping empty values. The handlers are then unhooked and the
        /// dialog closes with false.
        /// </summary>
        private void CancelExecute()
        {
            if (IsCloseDialog != null)
            {
                return;
            }

            AnalysisModelDescriptor = null; // un-register events

            // back to previous color
            foreach (var group in _model.ToolModel.CurrentRecordingSetup.SignalData.Values)
            {
                foreach (var setup in group)
                {
                    if (!string.IsNullOrEmpty(setup.OldHtmlColor))
                    {
                        setup.HtmlColor = setup.OldHtmlColor;
                    }

                    if (!string.IsNullOrEmpty(setup.OldName))
                    {
                        setup.Name = setup.OldName;
                    }
                }
            }

            foreach (var group in _model.ToolModel.CurrentRecordingSetup.AnalysisSetupModels.Values)
            {
                foreach (var setup in group)
                {
                    if (!string.IsNullOrEmpty(setup.OldHtmlColor))
                    {
                        setup.HtmlColor = setup.OldHtmlColor;
                    }

                    if (!string.IsNullOrEmpty(setup.OldName))
                    {
                        setup.Name = setup.OldName;
                    }
                }
            }

            if (_model.ToolModel.CurrentRecordingSetup.XAxisSignals != null)
            {
                foreach (var setup in _model.ToolModel.CurrentRecordingSetup.XAxisSignals.Values)
                {
                    if (!string.IsNullOrEmpty(setup.OldHtmlColor))
                    {
                        setup.HtmlColor = setup.OldHtmlColor;
                    }

                    if (!string.IsNullOrEmpty(setup.OldName))
                    {
                        setup.Name = setup.OldName;
                    }
                }
            }

            // unregister events
            UnRegisterSignalsSetupEvents();

            IsCloseDialog = false;

        }
        #endregion

        #endregion
        #region INotifyPropertyChanged interface implementation

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when the view has subscribed to it.
        /// </summary>
        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion
    }
}
