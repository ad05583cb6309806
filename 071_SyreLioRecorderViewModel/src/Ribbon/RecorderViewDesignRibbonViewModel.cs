/*
 * Extends the recorder ribbon view model with the view design tab: commands for a floating
 * replication window, the signals editor, chart properties and analysis dialogs, plus an
 * ActiveChart kept in step with the tool model. Dialogs are requested by setting a boolean
 * property to true and straight back to false, so the view sees a fresh change on each execution.
 * When the tool model is swapped, the overrides add ActiveChartChangedEvent to the base
 * subscription, and UpdateActiveChart reads the chart at ActiveNumChart into ActiveChart, which
 * also passes it to ChartMenu. Help lookups use a fixed key.
 */
namespace SyreLio.Recorder.ViewModel.Ribbon
{
    using SyreLio.Core.UI;
    using SyreLio.Recorder.Model;
    using SyreLio.Recorder.Model.Analysis;
    using GalaSoft.MvvmLight.Command;
    using SyreLio.Controller.Command;
    using System;
    using System.Windows.Input;

    /// <summary>
    /// ViewModel for Recorder tab.
    /// </summary>
    public class RecorderViewDesignRibbonViewModel : RecorderBaseRibbonViewModel
    {
        /// <summary>
        /// Initializes a new instance of the RecorderViewDesignRibbonViewModel.
        /// </summary>
        public RecorderViewDesignRibbonViewModel()
        {
            // The lambda reads _recorderToolModel each time it is called, so it follows later
            // model swaps and gives false while no model is set.
            ChartMenu = new ChartMenuViewModel(() => _recorderToolModel != null && _recorderToolModel.IsInRecordingModeAuto);
            InitCommands();
        }

        #region CommandsImplementation 

        bool _isAnalysissSignalDialogOpen;
        /// <summary>
        /// Gets or sets the indication that analysissignal dialog is open.
        /// </summary>
        public bool IsAnalysissSignalDialogOpen
        {
            get
            {
                return _isAnalysissSignalDialogOpen;
            }

            set
            {
                _isAnalysissSignalDialogOpen = value;
                OnPropertyChanged("IsAnalysissSignalDialogOpen");
            }
        }

        bool _isChartPropertiesDialogOpen;
        /// <summary>
        /// Gets or sets the indication that chart properties dialog is open.
        /// </summary>
        public bool IsChartPropertiesDialogOpen
        {
            get
            {
                return _isChartPropertiesDialogOpen;
            }

            set
            {
                _isChartPropertiesDialogOpen = value;
                OnPropertyChanged("IsChartPropertiesDialogOpen");
            }
        }

        bool _isChartEditorDialogOpen;
        /// <summary>
        /// Gets or sets the indication that charteditor dialog is open.
        /// </summary>
        public bool IsChartEditorDialogOpen
        {
            get
            {
                return _isChartEditorDialogOpen;
            }

            set
            {
                _isChartEditorDialogOpen = value;
                OnPropertyChanged("IsChartEditorDialogOpen");
            }
        }

        /// <summary>
        /// Initial size, in WPF units, for the signals edit dialog until a binding writes a new
        /// value.
        /// </summary>
        double _signalsEditDialogHeight = 800;
        /// <summary>
        /// Gets or sets the SignalsEditDialog's height. 
        /// </summary>
        public double SignalsEditDialogHeight
        {
            get
            {
                return _signalsEditDialogHeight;
            }

            set
            {
                _signalsEditDialogHeight = value;
                OnPropertyChanged("SignalsEditDialogHeight");
            }
        }

        double _signalsEditDialogWidth = 600;
        /// <summary>
        /// Gets or sets the SignalsEditDialog's width.
        /// </summary>
        public double SignalsEditDialogWidth
        {
            get
            {
                return _signalsEditDialogWidth;
            }

            set
            {
                _signalsEditDialogWidth = value;
                OnPropertyChanged("SignalsEditDialogWidth");
            }
        }

        /// <summary>
        /// Set before the dialog flag is raised, so anything reacting to the open request can read
        /// which analysis was asked for.
        /// </summary>
        AnalysisType _openAnalysisType;
        /// <summary>
        /// Gets or sets Analysis type. 
        /// </summary>
        public AnalysisType OpenAnalysisType
        {
            get
            {
                return _openAnalysisType;
            }

            set
            {
                _openAnalysisType = value;
                OnPropertyChanged("OpenAnalysisType");
            }
        }

        ChartMenuViewModel _chartMenu;
        /// <summary>
        /// Gets or sets the chart menu.
        /// </summary>        
        public ChartMenuViewModel ChartMenu
        {
            get
            {
                return _chartMenu;
            }

            set
            {
                _chartMenu = value;
                OnPropertyChanged("ChartMenu");
            }
        }

        SyreLio.Recorder.Model.ChartData _activeChart;
        /// <summary>
        /// Gets or sets the active chart and passes it to the ChartMenu.
        /// </summary>        
        public SyreLio.Recorder.Model.ChartData ActiveChart
        {
            get
            {
                return _activeChart;
            }

            set
            {
                // The chart is passed to ChartMenu before the change notification, so ChartMenu
                // already holds the new chart when listeners of ActiveChart run.
                _activeChart = value;
                if (ChartMenu != null)
                {
                    ChartMenu.ChartData = ActiveChart;
                }

                OnPropertyChanged("ActiveChart");
            }
        }

        /// <summary>
        /// Gets or sets the RecorderViewerCommand.
        /// </summary>
        public RelayCommand RecorderViewerCommand { get; set; }

        /// <summary>
        /// Gets or sets the OpenSignalsEditorCommand.
        /// </summary>
        public RelayCommand OpenSignalsEditorCommand { get; set; }

        /// <summary>
        /// Gets or sets the OpenChartPropertiesCommand.
        /// </summary>
        public RelayCommand OpenChartPropertiesCommand { get; set; }

        /// <summary>
        /// Gets or sets the OpenAnalysissSignalDialogCommand.
        /// </summary>
        public RelayCommand<AnalysisType> OpenAnalysissSignalDialogCommand { get; set; }


        /// <summary>
        /// Called from the constructor after ChartMenu is created; every command property is null
        /// until then.
        /// </summary>
        private void InitCommands()
        {
            RecorderViewerCommand = new RelayCommand(RecorderViewerExec, RecorderViewerCanExec);
            OpenChartPropertiesCommand = new RelayCommand(OpenChartPropertiesExec, OpenChartPropertiesCanExec);
            OpenSignalsEditorCommand = new RelayCommand(OpenSignalsEditorExec, OpenSignalsEditorCanExec);
            OpenAnalysissSignalDialogCommand = new RelayCommand<AnalysisType>(OpenAnalysissSignalDialogExec, OpenAnalysissSignalDialogCanExec);
        }

        private bool RecorderViewerCanExec()
        {
            // Enabled only with a model that is neither floating nor already a floating
            // replication.
            return _recorderToolModel != null && !_recorderToolModel.IsFloatingReplication && !_recorderToolModel.IsFloating;
        }

        private bool OpenSignalsEditorCanExec()
        {
            // Same recording rule as loading a scope; after that, availability depends on the
            // recording data's signal list, not on the active chart.
            if (_recorderToolModel != null && (_recorderToolModel.SelectedTarget == null || !_recorderToolModel.IsInRecording))
            {
                return _recorderToolModel.DispData.RecordingData != null && _recorderToolModel.DispData.RecordingData.SignalDataList != null && _recorderToolModel.DispData.RecordingData.SignalDataList.Count > 0;
            }

            return false;
        }

        private bool OpenChartPropertiesCanExec()
        {
            // With no model at all this returns true; only automatic recording mode disables it.
            return _recorderToolModel == null || !_recorderToolModel.IsInRecordingModeAuto;
        }

        private bool OpenAnalysissSignalDialogCanExec(AnalysisType analysisType)
        {
            // Uses the same signal and trigger-mode rule as saving, without the final recording
            // check.
            var result = IsSignalsCountGreaterThanZero();
            if (_recorderToolModel != null && _recorderToolModel.SelectedTarget != null && _recorderToolModel.CurrentRecordingSetup != null)
            {
                // Same rule as saving: during a recording only a non-Automatic trigger mode allows
                // analysis.
                result = result && (_recorderToolModel.CurrentRecordingSetup.TriggerSetup.TrigMode != SyreLio.Recorder.Model.Setup.TriggerMode.Automatic || !_recorderToolModel.IsInRecording);
            }

            // Example: a FrequencyAnalysis request on a chart whose ChartPersistent has
            // IsFrequencyChart true is refused; other analysis types skip this test.
            if (analysisType == AnalysisType.FrequencyAnalysis)
            {
                result = result && !ActiveChart.ChartPersistent.IsFrequencyChart;
            }

            return result;
        }

        /// <summary>
        /// Executes the RecorderViewerCommand.
        /// </summary>                      
        private void RecorderViewerExec()
        {            
            // The command is looked up by name only once a main window exists and then cached; if
            // the lookup returns null, the next execution tries again.
            if (_recorderFloatCommand == null && MainWindowHolder.Instance.MainWindow != null)
            {
                _recorderFloatCommand = CommandRepository.Instance.GetCommand("CreateFloatingReplicationWindowCommand");
            }

            if (_recorderFloatCommand != null)
            {
                _recorderFloatCommand.Execute(_recorderToolModel);
            }
        }

        private ICommand _recorderFloatCommand;

        /// <summary>
        /// Executes the OpenSignalsEditorCommand.
        /// </summary>                   
        private void OpenSignalsEditorExec()
        {
            // Raising true and then false gives the view one change to react to and leaves the
            // flag false, so the next execution can raise it again.
            IsChartEditorDialogOpen = true;
            IsChartEditorDialogOpen = false;
        }

        /// <summary>
        /// Executes the OpenChartPropertiesCommand.
        /// </summary>             
        private void OpenChartPropertiesExec()
        {
            IsChartPropertiesDialogOpen = true;
            IsChartPropertiesDialogOpen = false;
        }

        ///<summary>
        ///Opens the analysis signal dialog.
        ///</summary>     
        ///<param name="analysisType">analysisType type</param>                                                                
        private void OpenAnalysissSignalDialogExec(AnalysisType analysisType)
        {
            // The analysis type is stored first, then the open flag is pulsed in the same way as
            // the other dialogs.
            OpenAnalysisType = analysisType;
            IsAnalysissSignalDialogOpen = true;
            IsAnalysissSignalDialogOpen = false;
        }
        #endregion

        #region Override From Base

        protected override void OnToolModelChanged()
        {           
            // Skipping the base when the model is null keeps the caption update, subscriptions and
            // chart lookup from running without a model.
            if (_recorderToolModel != null)
            {
                base.OnToolModelChanged();
                UpdateActiveChart();
            }
        }

        protected override void SubscribeToolModelEvents()
        {
            // Base subscription first, so DisplayName_Changed and ActiveChartChangedEvent are both
            // hooked on the new model.
            base.SubscribeToolModelEvents();
            _recorderToolModel.ActiveChartChangedEvent += _recorderToolModel_ActiveChartChangedEvent;
        }

        protected override void UnsubscribeToolModelEvents()
        {
            base.UnsubscribeToolModelEvents();
            // Removes the handler added in SubscribeToolModelEvents, matching the setter's
            // unsubscribe-before-replace order.
            _recorderToolModel.ActiveChartChangedEvent -= _recorderToolModel_ActiveChartChangedEvent;
            Unregister();
        }
        #endregion Override From Base

        #region Private members
        private void UpdateActiveChart()
        {
            // If ActiveNumChart has no entry, ActiveChart keeps its previous value instead of
            // becoming null.
            if (_recorderToolModel.DispData.ChartDataList.ContainsKey(_recorderToolModel.ActiveNumChart))
            {
                ActiveChart = _recorderToolModel.DispData.ChartDataList[_recorderToolModel.ActiveNumChart];
            }
        }
        #endregion

        #region Recorder ToolModel Event Handlers
        private void _recorderToolModel_ActiveChartChangedEvent(object sender, EventArgs e)
        {
            // Re-reads ActiveNumChart from the model instead of using the event arguments.
            UpdateActiveChart();          
        }
        #endregion
        

        #region Help

        /// <summary>
        /// Gets the help key.
        /// </summary> 
        public override string HelpKey
        {
            get
            {
                // The key is a fixed string, so every instance of this tab reports the same help
                // topic.
                return "EASII_Infrastructure_Ribbon_ViewDesignTab";
            }
        }

        #endregion Help
    }
}
