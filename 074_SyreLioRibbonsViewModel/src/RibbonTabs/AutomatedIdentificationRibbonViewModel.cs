using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Windows;
using System.Windows.Input;
using SyreLio.AutomatedIdentification.Model;
using SyreLio.AutomatedIdentification.ViewModel;
using SyreLio.AutomatedIdentification.ViewModel.Commands;
using SyreLio.Core.Base.EventsArgs;
using SyreLio.Core.Base.Utils;
using SyreLio.Ribbons.Core.ViewModel;
using SyreLio.Ribbons.ViewModel.Properties;
using SyreLio.Tuner.Model.Velocity_Position;
using SyreLio.Tuner.ViewModel;
using GalaSoft.MvvmLight.Command;
using SyreLio.Tools.Model;
using SyreLio.ExperimentBaseTool.ViewModel;
using SyreLio.ExperimentBaseTool.Model;
using SyreLio.Core;

namespace SyreLio.Ribbons.ViewModel.RibbonTabs
{
    /// <summary>
    /// A ViewModel class for AutomatedIdentificationRibbon
    /// </summary>
    public class AutomatedIdentificationRibbonViewModel : RibbonViewModelBase, IToolRibbonTab
    {
        #region Properties

        /// <summary>
        /// The plot type list
        /// </summary>
        private ObservableCollection<ComboObject> _plotTypeList = new ObservableCollection<ComboObject>();

        /// <summary>
        /// indicates whether the file commands are enabled
        /// </summary>
        private bool _isFileLoadEnabled = true;

        /// <summary>
        /// The plants control view model
        /// </summary>
        private PlantsControlViewModel _plantsControlVM;

        /// <summary>
        /// tool model
        /// </summary>
        private AutomatedIdentificationToolViewModel _toolModel;

        /// <summary>
        /// The ExperimentStart text
        /// </summary>
        private string _experimentStartText;

        /// <summary>
        /// The ExperimentStart tooltip text
        /// </summary>
        private string _experimentStartToolTipText;

        /// <summary>
        /// The SingleExperiment text
        /// </summary>
        private string _singleExperimentText;

        /// <summary>
        /// The SingleExperiment tooltip text
        /// </summary>
        private string _singleExperimentTooltip;

        /// <summary>
        /// The plot type enabled
        /// </summary>
        private bool _plotTypeCommandIsEnabled;

        /// <summary>
        /// The plot combo selected item.
        /// </summary>
        private ComboObject _plotTypeSelectedItem;

        /// <summary>
        /// The plotTypeSelectedIndex
        /// </summary>
        private int _plotTypeSelectedIndex;

        /// <summary>
        /// The clear controller visibility
        /// </summary>
        private bool _clearControllerVisibility;

        /// <summary>
        /// The bodeSelected
        /// </summary>
        private bool _bodeSelected;

        /// <summary>
        /// The nichols selected
        /// </summary>
        private bool _nicholsSelected;

        /// <summary>
        /// The BodeNichols enabled
        /// </summary>
        private bool _bodeNicholsEnabled;

        /// <summary>
        /// Gets the plants Control VM.
        /// </summary>
        /// <value>The PlantsControlVM.</value>
        public PlantsControlViewModel PlantsControlVM
        {
            get
            {
                return _plantsControlVM;
            }
            set
            {
                _plantsControlVM = value;
                OnPropertyChanged("PlantsControlVM");
            }               
        }
        
        /// <summary>
        /// for interface
        /// </summary>
        public IToolModel ToolModel
        {
            get { return _toolModel; }
            set
            {
                if (this._toolModel != value)
                {
                    var oldToolModel = this._toolModel;
                    // A value that is not an AutomatedIdentificationToolViewModel is stored as
                    // null. The old model's handlers are still removed in that case.
                    this._toolModel = value as AutomatedIdentificationToolViewModel;
                    OnToolModelChanged(oldToolModel, this._toolModel);
                    OnPropertyChanged("ToolModel");
                }
            }
        }

        /// <summary>
        /// Gets or sets the ExperimentStart text
        /// </summary>
        /// <value>The text.</value>
        public string ExperimentStartText
        {
            get 
            { 
                return _experimentStartText; 
            }
            set
            {
                _experimentStartText = value;
                OnPropertyChanged("ExperimentStartText");
            }
        }

        /// <summary>
        /// Gets or sets the ExperimentStart tooltip text
        /// </summary>
        /// <value>The text.</value>
        public string ExperimentStartToolTipText
        {
            get 
            { 
                return _experimentStartToolTipText;
            }
            set
            {
                _experimentStartToolTipText = value;
                OnPropertyChanged("ExperimentStartToolTipText");
            }
        }
        
        /// <summary>
        /// Gets or sets the experiment text
        /// </summary>
        /// <value>The text.</value>
        public string SingleExperimentText
        {
            get 
            { 
                return _singleExperimentText; 
            }
            set
            {
                _singleExperimentText = value;
                OnPropertyChanged("SingleExperimentText");
            }
        }

        /// <summary>
        /// Gets or sets the SingleExperiment tooltip text
        /// </summary>
        /// <value>The text.</value>
        public string SingleExperimentTooltip
        {
            get
            {
                return _singleExperimentTooltip;
            }
            set
            {
                _singleExperimentTooltip = value;
                OnPropertyChanged("SingleExperimentTooltip");
            }
        }

        /// <summary>
        /// Gets or sets the plot type enabled.
        /// </summary>
        public bool PlotTypeEnabled
        {
            get { return _plotTypeCommandIsEnabled; }
            set
            {
                _plotTypeCommandIsEnabled = value;
                OnPropertyChanged("PlotTypeEnabled");
            }
        }

        /// <summary>
        /// Gets or sets the plot combo selected item.
        /// </summary>
        public ComboObject PlotTypeSelectedItem
        {
            get
            {
                return _plotTypeSelectedItem;
            }

            set
            {
                _plotTypeSelectedItem = value;
                OnPropertyChanged("PlotTypeSelectedItem");
            }
        }

        /// <summary>
        /// Gets or sets the plot type selectedIndex.
        /// </summary>
        public int PlotTypeSelectedIndex
        {
            get
            {
                return _plotTypeSelectedIndex;
            }
            set
            {
                _plotTypeSelectedIndex = value;
                OnPropertyChanged("PlotTypeSelectedIndex");
            }
        }

        /// <summary>
        /// Gets or sets the plot type list.
        /// </summary>
        public ObservableCollection<ComboObject> PlotTypeList
        {
            get
            {
                return this._plotTypeList;
            }

            set
            {
                this._plotTypeList = value;
                OnPropertyChanged("PlotTypeList");
            }
        }

        /// <summary>
        /// Gets or sets the clear controller visibility.
        /// </summary>
        public bool ClearControllerVisibility
        {
            get { return _clearControllerVisibility; }
            set
            {
                _clearControllerVisibility = value;
                OnPropertyChanged("ClearControllerVisibility");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [bode selected].
        /// </summary>
        /// <value>
        /// <c>true</c> if [bode selected]; otherwise, <c>false</c>.
        /// </value>
        public bool BodeSelected
        {
            get
            {
                return _bodeSelected;
            }

            set
            {
                // BodeChart is written to the tool model only on a real change. Assigning the same
                // value raises no notification.
                if (_bodeSelected != value)
                {
                    _bodeSelected = value;

                    if (this._toolModel != null)
                    {
                        this._toolModel.BodeChart = this._bodeSelected;
                    }

                    OnPropertyChanged("BodeSelected");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [nichols selected].
        /// </summary>
        /// <value>
        /// <c>true</c> if [nichols selected]; otherwise, <c>false</c>.
        /// </value>
        public bool NicholsSelected
        {
            get
            {
                return _nicholsSelected;
            }

            set
            {
                _nicholsSelected = value;
                OnPropertyChanged("NicholsSelected");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [bode nichols enabled].
        /// </summary>
        /// <value>
        /// <c>true</c> if [bode nichols enabled]; otherwise, <c>false</c>.
        /// </value>
        public bool BodeNicholsEnabled
        {
            get
            {
                return _bodeNicholsEnabled;
            }

            set
            {
                _bodeNicholsEnabled = value;
                OnPropertyChanged("BodeNicholsEnabled");
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Gets or sets the plot command.
        /// </summary>
        /// <value>
        /// The plot command.
        /// </value>
        public ICommand PlotTypeCommand { get; set; }

        /// <summary>
        /// Plot type command execution
        /// </summary>
        private void PlotTypeCommandExec()
        {
            EnableButtons();
        }

        /// <summary>
        ///The PO command
        /// </summary>
        public ICommand PoCommand { get; set; }

        /// <summary>
        /// Executions the po command
        /// </summary>
        private void PoCommandExec()
        {
            // Reapplies only when the plot type or chart flag differs, so a repeated click does
            // not rebuild the plot list. The open-loop response is shown on the Nichols chart, so
            // BodeChart is cleared.
            if (_toolModel.PlotType != VelocityPositionPlotType.Position || _toolModel.BodeChart == true)
            {
                _toolModel.PlotType = VelocityPositionPlotType.Position;
                _toolModel.BodeChart = false;
                ApplyPlot();
            }
        }

        /// <summary>
        /// The PC command
        /// </summary>
        public ICommand PcCommand { get; set; }

        /// <summary>
        /// Executions the pc command
        /// </summary>
        private void PcCommandExec()
        {
            // The mirror of the PO command: the closed-loop response always uses the Bode chart,
            // so BodeChart is set. The plot is rebuilt only when either value actually differs.
            if (_toolModel.PlotType != VelocityPositionPlotType.BodeAndPhase || _toolModel.BodeChart == false)
            {
                _toolModel.PlotType = VelocityPositionPlotType.BodeAndPhase;
                _toolModel.BodeChart = true;
                ApplyPlot();
            }
        }

        /// <summary>
        /// Gets or sets the New process file command
        /// </summary>
        /// <value>The New process file command.</value>
        public RelayCommand NewProcessFileCommand { get; set; }

        /// <summary>
        /// Determines whether the New process file command can execute.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance [can exec newprocessfile]; otherwise, <c>false</c>.
        /// </returns>
        private bool NewProcessFileCanExec()
        {
            return _isFileLoadEnabled;
        }

        /// <summary>
        /// The New process file command execution
        /// </summary>
        private void NewProcessFileExec()
        {
            new AutomatedIdentificationNewCommand().Execute(_toolModel);
        }

        /// <summary>
        /// Gets or sets the Open file command
        /// </summary>
        /// <value>The Open file command.</value>
        public RelayCommand LoadProcessFileCommand { get; set; }

        /// <summary>
        /// Determines whether the Open file command can execute.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance [can exec openfile]; otherwise, <c>false</c>.
        /// </returns>
        private bool LoadProcessFileCanExec()
        {
            return _isFileLoadEnabled;
        }

        /// <summary>
        /// The Open file command execution
        /// </summary>
        private void LoadProcessFileExec()
        {
            new AutomatedIdentificationLoadCommand().Execute(_toolModel);
        }

        /// <summary>
        /// Gets or sets the SaveProcessFileCommand command
        /// </summary>
        /// <value>The SaveProcessFileCommand file command.</value>
        public RelayCommand SaveProcessFileCommand { get; set; }

        /// <summary>
        /// Determines whether the Save file command can execute.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance [can exec saveprocessfile]; otherwise, <c>false</c>.
        /// </returns>
        private bool SaveProcessFileCanExec()
        {
            // Save and Save As stay enabled while an experiment runs. Only New and Load are gated
            // by _isFileLoadEnabled.
            return true;
        }

        /// <summary>
        /// The Save file command execution
        /// </summary>
        private void SaveProcessFileExec()
        {
            new AutomatedIdentificationSaveCommand().Execute(_toolModel);
       }

       /// <summary>
       /// Gets or sets the SaveAsProcessFileCommand file command
       /// </summary>
       /// <value>The SaveAsProcessFileCommand command.</value>
       public RelayCommand SaveAsProcessFileCommand { get; set; }

       /// <summary>
       /// Determines whether the Save as file command can execute.
       /// </summary>
       /// <returns>
       ///   <c>true</c> if this instance [can exec saveasprocessfile]; otherwise, <c>false</c>.
       /// </returns>
       private bool SaveAsProcessFileCanExec()
       {
            return true;
        }

        /// <summary>
        /// The Save as file command execution
        /// </summary>
        private void SaveAsProcessFileExec()
        {
            new AutomatedIdentificationSaveAsCommand().Execute(_toolModel);
        }
        #endregion

        #region Ctor
        /// <summary>Initializes a new instance of the <see cref="AutomatedIdentificationRibbonViewModel"/> class
        /// </summary>
        public AutomatedIdentificationRibbonViewModel()
        {
            PlantsControlVM = new PlantsControlViewModel();
            PlantsControlVM.PlantsChangedEvent += PlantControl_PlantsChangedEvent;
            PlantsControlVM.SelectedPlantChangedEvent += PlantControl_SelectedPlantChanged;
            // The ribbon starts in identification mode. ApplyExperimentType switches the plant
            // type once the settings are known.
            PlantsControlVM.PlantsCurrType = PlantsControlViewModel.PlantsType.Velocity;

            ExperimentStartText = Resources.ExperimentStartButtonText;
            ExperimentStartToolTipText = Resources.ExperimentStartButtonToolTip;
            // These are the initial captions before any model is attached. RefreshExperimentState
            // and ApplyExperimentType replace them later.
            SingleExperimentText = Resources.Identify;
            SingleExperimentTooltip = Resources.IdentifyTooltip;
            NewProcessFileCommand = new RelayCommand(NewProcessFileExec, NewProcessFileCanExec);
            LoadProcessFileCommand = new RelayCommand(LoadProcessFileExec, LoadProcessFileCanExec);
            SaveProcessFileCommand = new RelayCommand(SaveProcessFileExec, SaveProcessFileCanExec);
            SaveAsProcessFileCommand = new RelayCommand(SaveAsProcessFileExec, SaveAsProcessFileCanExec);
            // PO and PC act on _toolModel without a null check, so they need a tool model to have
            // been assigned first.
            PlotTypeCommand = new RelayCommand(PlotTypeCommandExec);
            PoCommand = new RelayCommand(PoCommandExec);
            PcCommand = new RelayCommand(PcCommandExec);
        }
        #endregion Ctor

        #region Event Handlers

        /// <summary>
        /// Called when [tool model changed].
        /// </summary>
        /// <param name="oldToolModel">The old tool model.</param>
        /// <param name="newToolModel">The new tool model.</param>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "Reviewed.")]
        private void OnToolModelChanged(AutomatedIdentificationToolViewModel oldToolModel, AutomatedIdentificationToolViewModel newToolModel)
        {
            if (oldToolModel != null)
            {
                oldToolModel.ModelChangedEvent -= OnModelChanged;
                oldToolModel.SelectedPlantChangedEvent -= OnModelSelectedPlantChanged;
            }

            if (newToolModel != null)
            {
                newToolModel.ModelChangedEvent += OnModelChanged;
                newToolModel.SelectedPlantChangedEvent += OnModelSelectedPlantChanged;
            }

            // An empty argument has no OldValue, so nothing is unsubscribed. Only the current
            // model's process and settings get hooked, and the captions and plot list are
            // refreshed for the new tool model. This call runs even when the new tool model is
            // null, and OnModelChanged then dereferences _toolModel.
            OnModelChanged(this, new ValueChangedEventArgs<ExperimentBaseModel>());
        }

        /// <summary>
        ///  Handles the SelectedPlantChangedEvent event of the tools model
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="SelectedPlantChangedEventArgs" /> instance containing the event data.</param>
        private void OnModelSelectedPlantChanged(object sender, SelectedPlantChangedEventArgs e)
        {
            // The plant control's handler is detached while the selection is pushed into it.
            // Otherwise PlantControl_SelectedPlantChanged would call back into the tool model and
            // raise the same selection again.
            PlantsControlVM.SelectedPlantChangedEvent -= PlantControl_SelectedPlantChanged;
            PlantsControlVM.SelectPlant(e.SelectedPlantName);
            PlantsControlVM.SelectedPlantChangedEvent += PlantControl_SelectedPlantChanged;
        }

        /// <summary>
        /// Handles the ModelChangedEvent event of the ToolModel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ValueChangedEventArgs{ExperimentBaseModel}"/> instance containing the event data.</param>
        private void OnModelChanged(object sender, ValueChangedEventArgs<ExperimentBaseModel> e)
        {
            // The argument's OldValue is detached first and the current _toolModel.Model is
            // attached, so the model is read from the tool and not from e. When the call comes
            // from OnToolModelChanged, OldValue is empty and only the subscribe half runs.
            if (e.OldValue != null)
            {
                e.OldValue.ExperimentProcessModelChangedEvent -= OnExperimentProcessModelChanged;
                e.OldValue.ExperimentSettingsModelChangedEvent -= OnExperimentSettingsModelChanged;
            }

            if (_toolModel.Model != null)
            {
                _toolModel.Model.ExperimentProcessModelChangedEvent += OnExperimentProcessModelChanged;
                _toolModel.Model.ExperimentSettingsModelChangedEvent += OnExperimentSettingsModelChanged;
            }

            // Empty arguments re-attach the process and settings handlers for the current model
            // without detaching anything. The settings call also reapplies the experiment type.
            OnExperimentProcessModelChanged(this, new ValueChangedEventArgs<ExperimentProcessModel>());
            OnExperimentSettingsModelChanged(this, new ValueChangedEventArgs<ExperimentSettingsModel>());
        }

        /// <summary>
        /// Called when [experiment process model changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ValueChangedEventArgs{ExperimentProcessModel}"/> instance containing the event data.</param>
        private void OnExperimentProcessModelChanged(object sender, ValueChangedEventArgs<ExperimentProcessModel> e)
        {
            // The old process is cast to AutomatedIdentificationExperimentProcessModel before its
            // velocity data is reached. Any other process type passed here throws
            // InvalidCastException.
            if (e.OldValue != null)
            {
                ((AutomatedIdentificationExperimentProcessModel)e.OldValue).VelocityGeneralData.VelocityPlantChangedEvent -= VelocityPlantChanged;
                e.OldValue.ThreadRunningChanged -= ExperimentProcess_StateChanged;
                e.OldValue.StateChanged -= ExperimentProcess_StateChanged;
            }

            // Both handlers are attached for ThreadRunningChanged and StateChanged, so either a
            // thread start or stop or a state change refreshes the start caption and the
            // file-command enable flag.
            if ((_toolModel.Model != null && _toolModel.Model.ExperimentProcess != null))
            {
                ((AutomatedIdentificationExperimentProcessModel)_toolModel.Model.ExperimentProcess).VelocityGeneralData.VelocityPlantChangedEvent += VelocityPlantChanged;
                _toolModel.Model.ExperimentProcess.ThreadRunningChanged += ExperimentProcess_StateChanged;
                _toolModel.Model.ExperimentProcess.StateChanged += ExperimentProcess_StateChanged;
            }
        }

        /// <summary>
        /// Called when [experiment settings model changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ValueChangedEventArgs{ExperimentSettingsModel}"/> instance containing the event data.</param>
        private void OnExperimentSettingsModelChanged(object sender, ValueChangedEventArgs<ExperimentSettingsModel> e)
        {
            if (e.OldValue != null)
            {
                e.OldValue.PropertyChanged -= ExperimentSettings_PropertyChanged;
            }

            // ApplyExperimentType runs only when settings exist, because it rebuilds the plot list
            // and the Identify or Verify captions from them.
            if ((_toolModel.Model != null && _toolModel.Model.ExperimentSettings != null))
            {
                _toolModel.Model.ExperimentSettings.PropertyChanged += ExperimentSettings_PropertyChanged;
                ApplyExperimentType();
            }
        }

        /// <summary>
        /// Handles the PropertyChanged event of the experiment settings.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void ExperimentSettings_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Only ExperimentType changes are acted on. Other settings properties are ignored
                // by the ribbon.
                case "ExperimentType":
                    {
                        ApplyExperimentType();
                        break;
                    }
            }
        }

        /// <summary>
        /// Apply Experiment type
        /// </summary>
        private void ApplyExperimentType()
        {
            // The plot list is rebuilt before PlantsCurrType and the captions are switched.
            // Verification uses the full-system plants and the Verify captions. Any other type
            // falls back to the velocity component and the Identify captions.
            ApplyPlot();

            if (this._toolModel.AutomatedIdentificationSettings.ExperimentType == ExperimentType.ClosedLoopBodeVerification)
            {
                PlantsControlVM.PlantsCurrType = PlantsControlViewModel.PlantsType.PositionVerification;
                SingleExperimentText = Resources.Verify;
                SingleExperimentTooltip = Resources.VerifyTooltip;
            }
            else
            {
                PlantsControlVM.PlantsCurrType = PlantsControlViewModel.PlantsType.Velocity;
                SingleExperimentText = Resources.Identify;
                SingleExperimentTooltip = Resources.IdentifyTooltip;
            }
        }

        /// <summary>
        /// Handles the StateChanged event of the experiment process.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void ExperimentProcess_StateChanged(object sender, EventArgs e)
        {
            this.RefreshExperimentState();
        }

        /// <summary>
        /// Refresh experiment state according to experiment process state values
        /// </summary>
        private void RefreshExperimentState()
        {
            // State events can be raised off the UI thread, so the update is marshalled through
            // the dispatcher with a synchronous Invoke before the bound properties change.
            Application.Current.Dispatcher.Invoke(new System.Action(() =>
            {
                // New and Load are gated by this flag through their CanExec methods. It is updated
                // even when no target is connected.
                _isFileLoadEnabled = !this._toolModel.IsExperimentRunning;

                // The captions change only while a connected target exists. Otherwise the last
                // caption is kept as it was.
                if (_toolModel.SelectedTarget != null && _toolModel.SelectedTarget.Connected)
                {
                    // A paused experiment and continuing from the running line both show the
                    // Continue text, but each has its own tooltip. Every other state shows Start.
                    if (_toolModel.Model.ExperimentProcess.ExperimentState == ExperimentState.ExperimentPause)
                    {
                        this.ExperimentStartToolTipText = Resources.ExperimentContinueButtonToolTip;
                        this.ExperimentStartText = Resources.ExperimentContinueButtonText;
                    }
                    else if (_toolModel.Model.ExperimentProcess.ExperimentState == ExperimentState.ExperimentContinueFromRunningLine)
                    {
                        this.ExperimentStartToolTipText = Resources.ExperimentContinueFromRunningLineButtonToolTip;
                        this.ExperimentStartText = Resources.ExperimentContinueButtonText;
                    }
                    else
                    {
                        this.ExperimentStartToolTipText = Resources.ExperimentStartButtonToolTip;
                        this.ExperimentStartText = Resources.ExperimentStartButtonText;
                    }
                }
            }));
        }

        /// <summary>
        /// Plants the control_ plants changed event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void PlantControl_PlantsChangedEvent(object sender, EventArgs e)
        {
            ((AutomatedIdentificationExperimentProcessModel)_toolModel.Model.ExperimentProcess).VelocityGeneralData.OnVelocityPlantChanged();
        }

        /// <summary>
        /// Plants the control_ selected plant changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="SelectedPlantChangedEventArgs"/> instance containing the event data.</param>
        private void PlantControl_SelectedPlantChanged(object sender, SelectedPlantChangedEventArgs e)
        {
            // The tool model's handler is detached during SelectPlant so the change does not echo
            // back into PlantsControlVM. Re-attaching afterwards keeps the two-way sync for later
            // changes. This pairs with OnModelSelectedPlantChanged.
            _toolModel.SelectedPlantChangedEvent -= OnModelSelectedPlantChanged;
            _toolModel.SelectPlant(e.SelectedPlantName, e.UnSelectedPlantName);
            _toolModel.SelectedPlantChangedEvent += OnModelSelectedPlantChanged;

        }

        /// <summary>
        /// Change velocity plant on changed event
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void VelocityPlantChanged(object sender, EventArgs e)
        {
            // The plant idents list is copied from the process's velocity data into the plant
            // control whenever that data reports a plant change.
            PlantsControlVM.VelocityPlantIdents = ((AutomatedIdentificationExperimentProcessModel)_toolModel.Model.ExperimentProcess).VelocityGeneralData.VelocityPlantIdents;
        }
        #endregion SelfEventHandlers
        
        #region Private Methods

        /// <summary>
        /// Apply bode or PO,PC
        /// </summary>
        private void ApplyPlot()
        {
            // Verification offers four position plots in a fixed order. That order must match the
            // indices in GetSelectedIndexByPlotType, for example PositionCloseLoopResponse is at
            // index 2. Identification offers only VelocityIdentification, on the Bode chart.
            if (this._toolModel.AutomatedIdentificationSettings.ExperimentType == ExperimentType.ClosedLoopBodeVerification)
            {
                // The Bode and Nichols toggles mirror the tool's BodeChart flag, so exactly one of
                // them is set.
                BodeSelected = this._toolModel.BodeChart;
                NicholsSelected = !this._toolModel.BodeChart;
                var values = new[] { VelocityPositionPlotType.Position, VelocityPositionPlotType.PrimaryLoop, VelocityPositionPlotType.BodeAndPhase, VelocityPositionPlotType.BodeAndPhase_FreqLoop };
                var index = this.GetSelectedIndexByPlotType(this._toolModel.PlotType);
                this.SetupList(values, Resources.ResourceManager, index);
            }
            else
            {
                BodeSelected = true;
                var values = new[] { VelocityPositionPlotType.VelocityPlant };
                this.SetupList(values, Resources.ResourceManager);
            }

            // This runs after SetupList so the selected combo item has been updated. When the list
            // is empty or nothing is selected, EnableButtons returns without changes.
            this.EnableButtons();
        }

        /// <summary>
        /// Enable Command according to plot
        /// </summary>
        private void EnableButtons()
        {
            // This can be null right after PlotTypeList.Clear, before the combo reselects an item.
            if (PlotTypeSelectedItem == null)
            {
                return;
            }

            // The combo selection is written back to the tool model, so the model's plot type
            // follows the user's choice.
            var plotType = (VelocityPositionPlotType)(PlotTypeSelectedItem.EnumValue);
            // A single-entry list, such as identification, disables both the combo and the chart
            // toggles.
            bool plotTypeEnabled = this.PlotTypeList.Count > 1;
            this._toolModel.PlotType = plotType;
            PlotTypeEnabled = plotTypeEnabled;

            // Only the open-loop plots allow choosing Nichols. Every other plot forces Bode and
            // locks the toggles.
            if (plotType != VelocityPositionPlotType.Position && plotType != VelocityPositionPlotType.PrimaryLoop)
            {
                BodeSelected = true;
                BodeNicholsEnabled = false;
            }
            else
            {
                BodeNicholsEnabled = plotTypeEnabled;
            }
        }

        /// <summary>
        /// Setup plotType ComboBox list
        /// </summary>
        /// <param name="values">The values.</param>
        /// <param name="resourceManager">The resource manager.</param>
        /// <param name="selectedIndex">selectedIndex</param>
        public void SetupList(Array values, ResourceManager resourceManager, int selectedIndex = 0)
        {
            // The enable flag is reset to true and then cleared when at most one entry exists. For
            // example, one value gives Count 1, so the combo is disabled.
            PlotTypeEnabled = true;
            PlotTypeList.Clear();
            
            foreach (object value in values)
            {
                PlotTypeList.Add(new ComboObject(value, resourceManager));
            }

            if (PlotTypeList.Count <= 1)
            {
                PlotTypeEnabled = false;
            }

            // An out-of-range index leaves the previous selected index as it was rather than
            // throwing. With the default of 0 and a one-item list, the first entry is selected.
            if (selectedIndex >= 0 && PlotTypeList.Count > selectedIndex)
            {
                PlotTypeSelectedIndex = selectedIndex;
            }
        }

        /// <summary>
        /// Gets index of the selected item.
        /// </summary>
        /// <param name="plotType">The plot type.</param>
        /// <returns>index of the selected item</returns>
        private int GetSelectedIndexByPlotType(VelocityPositionPlotType plotType)
        {
            switch (plotType)
            {
                case VelocityPositionPlotType.Position:
                    return 0;
                case VelocityPositionPlotType.PrimaryLoop:
                    return 1;
                case VelocityPositionPlotType.BodeAndPhase:
                    return 2;
                case VelocityPositionPlotType.BodeAndPhase_FreqLoop:
                    return 3;
                // An unknown plot type falls back to index 2, which is PositionCloseLoopResponse
                // in the verification list.
                default:
                    return 2;
            }
        }

        #endregion Private Methods

        #region Override
        /// <summary>
        /// Get help key
        /// </summary>
        public override string HelpKey
        {
            get { return "EASII_Infrastructure_Ribbon_AutoIdentTab"; }
        }
        #endregion
    }
}
