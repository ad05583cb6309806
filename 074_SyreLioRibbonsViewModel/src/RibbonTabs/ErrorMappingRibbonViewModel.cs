/*
 * Drives the enabled, visible and text state of the error mapping ribbon tab, and forwards its
 * buttons to error mapping commands. Assigning ToolModel hooks a chain of event sources: the tool,
 * its model, the selected editing model, the device editing model, the selected view with its
 * selected model, and the experiment model. Each source is kept in a field so its handlers can be
 * moved when the object is replaced. Handlers recompute the bound flags, mostly inside
 * Dispatcher.Invoke, so the changes happen on the UI thread. The command lambdas built in the
 * constructor pass _toolModel to command objects, so ToolModel must be assigned before any button
 * runs.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using SyreLio.Controller.Command;
using SyreLio.Core.Base.EventsArgs;
using SyreLio.ErrorMapping.Model;
using SyreLio.ErrorMapping.Model.Editing;
using SyreLio.ErrorMapping.Model.Experiment;
using SyreLio.ErrorMapping.ViewModel;
using SyreLio.ErrorMapping.ViewModel.Commands;
using SyreLio.Ribbons.Core.ViewModel;
using SyreLio.Ribbons.ViewModel.Properties;
using GalaSoft.MvvmLight.Command;

namespace SyreLio.Ribbons.ViewModel.RibbonTabs
{
    public class ErrorMappingRibbonViewModel : RibbonViewModelBase, IToolRibbonTab
    {
        /// <summary>
        /// Device editing model whose IsEnableAllChangedEvent is currently subscribed. The as-cast
        /// in ToolModel_DeviceEditingModelChanged leaves it null for any model that is not a GMAS
        /// one.
        /// </summary>
        private GMASErrorMappingEditingModel _currentDeviceEditingModel;
        /// <summary>
        /// Editing model whose table, modulo, can-create and enable events are currently
        /// subscribed. EnablePannels reads it, so it must be updated before that method runs.
        /// </summary>
        private ErrorMappingEditingModel _currentEditingModel;
        /// <summary>
        /// Model whose editing-model change events are currently subscribed. It is replaced only in
        /// ToolModel_ModelChanged.
        /// </summary>
        private ErrorMappingModel _currentModel;
        /// <summary>
        /// View whose SelectedModelChangedEvent is currently subscribed. It is swapped in
        /// _toolModel_SelectedViewChangedEvent.
        /// </summary>
        private SelectedTabViewModel _currentSelectedView;
        /// <summary>
        /// Selected model of the current view whose CanCreateTableEvent feeds
        /// ExperimentGoToIsEnabled.
        /// </summary>
        private ErrorMappingEditingModel _currentSelectedModelView;
        //file and New mapping visibility
        private bool _fileMappingSaveIsEnabled = true;


        /// <summary>
        /// Set from whether the tool has a selected target. It is refreshed when ToolModel is
        /// assigned and when the selected target changes.
        /// </summary>
        private bool _panelIsEnabled;
        private bool _tableAddRowIsEnabled;
        private bool _tableEditIsEnabled;
        private bool _tableAddColumnAndTransposeIsEnabled;
        //device activate deactivate
        private bool _isDeviceDeactivate;
        /// <summary>
        /// Activate and deactivate flags are written by the Update*IsEnableErrorMapping methods and
        /// also forced back by the Exec methods. _changedEnableDisable tells these writers apart.
        /// </summary>
        private bool _isDeviceActivate;
        //device apply revert visibility
        private bool _deviceApplyRevertIsVisible;

        //tabs visivble
        private bool _verificationGroupIsVisible;
        /// <summary>
        /// Group visibility flags are set together by ToolModel_TabSelectedUIChanged, so each tab
        /// shows exactly one of the three group sets.
        /// </summary>
        private bool _experimentGroupIsVisible;
        private bool _fileMappingNewMappingTableGroupsIsVisible;

        //Experiment and Verification tab
        private bool _experimentInnerPanelIsEnabled;
        /// <summary>
        /// Inner panel and start, stop and pause flags are all cleared and then recomputed together
        /// in EnableExperimentButtons.
        /// </summary>
        private bool _verificationInnerPanelIsEnabled;
        private bool _verificationPauseIsEnabled;
        private bool _verificationStopIsEnabled;
        private bool _verificationStartIsEnabled;
        private bool _experimentGoToIsEnabled;
        private bool _experimentPauseIsEnabled;
        private bool _experimentStopIsEnabled;
        private bool _experimentStartIsEnabled;




        //Device tab
        private bool _deviceGroupIsEnabled;
        //table tab and new mapping tab
        private bool _tableAndNewMappingGroupIsEnabled;

        //isGMAS
        private bool _isGMAS;

        //Start stop pause tooltip and text
        private string _startExperimentTooltip;
        /// <summary>
        /// The start tooltips and texts are reset to the start wording on each
        /// EnableExperimentButtons pass with a connected target. They switch to the continue
        /// wording only while a run is InProgress.
        /// </summary>
        private string _startVerificationTooltip;
        private string _startExperimentText;
        private string _startVerificationText;


        /// <summary>
        /// The tool as its concrete type. It stays null when ToolModel is given any other
        /// IToolModel implementation.
        /// </summary>
        private ErrorMapingToolViewModel _toolModel;
        /// <summary>
        /// True only while the Update*IsEnableErrorMapping methods rewrite the activate and
        /// deactivate flags. While it is set, DeviceActivateExec and DeviceDeactivateExec return
        /// without acting.
        /// </summary>
        private bool _changedEnableDisable;

        /// <summary>
        /// Bound enable flag for the whole ribbon panel. The setter raises PropertyChanged on every
        /// assignment, even when the value is unchanged.
        /// </summary>
        public bool PanelIsEnabled
        {
            get { return _panelIsEnabled; }
            set
            {
                _panelIsEnabled = value;
                OnPropertyChanged("PanelIsEnabled");
            }
        }

        /// <summary>
        /// Cleared while the selected drive editing model is in modulo mode, and set again in every
        /// other case.
        /// </summary>
        public bool TableAddRowIsEnabled
        {
            get { return _tableAddRowIsEnabled; }
            set
            {
                _tableAddRowIsEnabled = value;
                OnPropertyChanged("TableAddRowIsEnabled");
            }
        }

        /// <summary>
        /// Mirrors GetCanCreateTable of the selected editing model. It is left as it was when no
        /// editing model is selected.
        /// </summary>
        public bool TableEditIsEnabled
        {
            get { return _tableEditIsEnabled; }
            set
            {
                _tableEditIsEnabled = value;
                OnPropertyChanged("TableEditIsEnabled");
            }
        }

        /// <summary>
        /// False for a one-dimensional GMAS table and for any drive editing model. It is true
        /// otherwise.
        /// </summary>
        public bool TableAddColumnAndTransposeIsEnabled
        {
            get { return _tableAddColumnAndTransposeIsEnabled; }
            set
            {
                _tableAddColumnAndTransposeIsEnabled = value;
                OnPropertyChanged("TableAddColumnAndTransposeIsEnabled");
            }
        }

        /// <summary>
        /// True means the deactivate button reads as pressed. The update methods set at most one of
        /// this and IsDeviceActivate to true.
        /// </summary>
        public bool IsDeviceDeactivate
        {
            get { return _isDeviceDeactivate; }
            set
            {
                _isDeviceDeactivate = value;
                OnPropertyChanged("IsDeviceDeactivate");
            }
        }

        public bool IsDeviceActivate
        {
            get { return _isDeviceActivate; }
            set
            {
                _isDeviceActivate = value;
                OnPropertyChanged("IsDeviceActivate");
            }
        }

        /// <summary>
        /// Hidden only on the tab that falls to the last branch of ToolModel_TabSelectedUIChanged.
        /// </summary>
        public bool DeviceApplyRevertIsVisible  
        {
            get { return _deviceApplyRevertIsVisible; }
            set
            {
                _deviceApplyRevertIsVisible = value;
                OnPropertyChanged("DeviceApplyRevertIsVisible");
            }
        }

        public bool VerificationGroupIsVisible    
        {
            get { return _verificationGroupIsVisible; }
            set
            {
                _verificationGroupIsVisible = value;
                OnPropertyChanged("VerificationGroupIsVisible");
            }
        }

        public bool ExperimentGroupIsVisible    
        {
            get { return _experimentGroupIsVisible; }
            set
            {
                _experimentGroupIsVisible = value;
                OnPropertyChanged("ExperimentGroupIsVisible");
            }
        }

        public bool FileMappingNewMappingTableGroupsIsVisible    
        {
            get { return _fileMappingNewMappingTableGroupsIsVisible; }
            set
            {
                _fileMappingNewMappingTableGroupsIsVisible = value;
                OnPropertyChanged("FileMappingNewMappingTableGroupsIsVisible");
            }
        }

        /// <summary>
        /// Enabled when the experiment can be started from idle, or when there is no connected
        /// target or no experiment model.
        /// </summary>
        public bool ExperimentInnerPanelIsEnabled
        {
            get { return _experimentInnerPanelIsEnabled; }
            set
            {
                _experimentInnerPanelIsEnabled = value;
                OnPropertyChanged("ExperimentInnerPanelIsEnabled");
            }
        }

        public bool VerificationInnerPanelIsEnabled
        {
            get { return _verificationInnerPanelIsEnabled; }
            set
            {
                _verificationInnerPanelIsEnabled = value;
                OnPropertyChanged("VerificationInnerPanelIsEnabled");
            }
        }

        public bool VerificationPauseIsEnabled
        {
            get { return _verificationPauseIsEnabled; }
            set
            {
                _verificationPauseIsEnabled = value;
                OnPropertyChanged("VerificationPauseIsEnabled");
            }
        }

        public bool VerificationStopIsEnabled
        {
            get { return _verificationStopIsEnabled; }
            set
            {
                _verificationStopIsEnabled = value;
                OnPropertyChanged("VerificationStopIsEnabled");
            }
        }

        public bool VerificationStartIsEnabled
        {
            get { return _verificationStartIsEnabled; }
            set
            {
                _verificationStartIsEnabled = value;
                OnPropertyChanged("VerificationStartIsEnabled");
            }
        }

        /// <summary>
        /// Mirrors GetCanCreateTable of the selected model in the current selected view.
        /// </summary>
        public bool ExperimentGoToIsEnabled
        {
            get { return _experimentGoToIsEnabled; }
            set
            {
                _experimentGoToIsEnabled = value;
                OnPropertyChanged("ExperimentGoToIsEnabled");
            }
        }

        public bool ExperimentPauseIsEnabled
        {
            get { return _experimentPauseIsEnabled; }
            set
            {
                _experimentPauseIsEnabled = value;
                OnPropertyChanged("ExperimentPauseIsEnabled");
            }
        }

        public bool ExperimentStopIsEnabled
        {
            get { return _experimentStopIsEnabled; }
            set
            {
                _experimentStopIsEnabled = value;
                OnPropertyChanged("ExperimentStopIsEnabled");
            }
        }

        public bool ExperimentStartIsEnabled
        {
            get { return _experimentStartIsEnabled; }
            set
            {
                _experimentStartIsEnabled = value;
                OnPropertyChanged("ExperimentStartIsEnabled");
            }
        }

        /// <summary>
        /// Starts true. EnablePannels only ever sets it to true.
        /// </summary>
        public bool FileMappingSaveIsEnabled
        {
            get { return _fileMappingSaveIsEnabled; }
            set
            {
                _fileMappingSaveIsEnabled = value;
                OnPropertyChanged("FileMappingSaveIsEnabled");
            }
        }

        /// <summary>
        /// Enabled when the tool is enabled and table editing is allowed, whatever the connection
        /// state.
        /// </summary>
        public bool DeviceGroupIsEnabled
        {
            get { return _deviceGroupIsEnabled; }
            set
            {
                _deviceGroupIsEnabled = value;
                OnPropertyChanged("DeviceGroupIsEnabled");
            }
        }

        /// <summary>
        /// Like DeviceGroupIsEnabled, but also turned off while a connected target has an enabled
        /// editing model selected.
        /// </summary>
        public bool TableAndNewMappingGroupIsEnabled
        {
            get { return _tableAndNewMappingGroupIsEnabled; }
            set
            {
                _tableAndNewMappingGroupIsEnabled = value;
                OnPropertyChanged("TableAndNewMappingGroupIsEnabled");
            }
        }

        /// <summary>
        /// Set from SelectedTarget.IsMaestro() in SelectedTargetChanged, and read by HelpKey. It
        /// keeps its last value when no target is selected.
        /// </summary>
        public bool IsGMAS
        {
            get { return _isGMAS; }
            set
            {
                _isGMAS = value;
                OnPropertyChanged("IsGMAS");
            }
        }

        /// <summary>
        /// Filled from Resources in EnableExperimentButtons only when a connected target and an
        /// experiment model exist. Otherwise it keeps its previous text.
        /// </summary>
        public string StartExperimentTooltip
        {
            get { return _startExperimentTooltip; }
            set
            {
                _startExperimentTooltip = value;
                OnPropertyChanged("StartExperimentTooltip");
            }
        }

        public string StartVerificationTooltip
        {
            get { return _startVerificationTooltip; }
            set
            {
                _startVerificationTooltip = value;
                OnPropertyChanged("StartVerificationTooltip");
            }
        }

        public string StartExperimentText
        {
            get { return _startExperimentText; }
            set
            {
                _startExperimentText = value;
                OnPropertyChanged("StartExperimentText");
            }
        }

        public string StartVerificationText
        {
            get { return _startVerificationText; }
            set
            {
                _startVerificationText = value;
                OnPropertyChanged("StartVerificationText");
            }
        }

        /// <summary>
        /// set/get the ToolModel
        /// </summary>
        public SyreLio.Tools.Model.IToolModel ToolModel
        {
            // Assigning this detaches every handler from the previous tool, stores the new one,
            // attaches the same handlers, and runs the tab and selected-view handlers once so the
            // flags match the new tool at once.
            get { return _toolModel; }
            set
            {

                // Handlers are removed before the field is overwritten, because afterwards the old
                // tool is no longer reachable. If they stayed attached, the old tool would keep
                // calling into this ribbon.
                if (_toolModel != null)
                {
                    _toolModel.IsEnableEditingTableChangedEvent -= ToolModel_IsEnableEditingTableChanged;
                    ToolModel.SelectedTargetChanged -=
                        ToolModel_SelectedTargetChanged;
                    ToolModel.VisibleChanged -=
                        ToolModel_VisibleChanged;

                    _toolModel.AfterDimensionChangedEvent -= ErrorTableModel_CanCraeteTable;
                    _toolModel.SelectedTabUIChangedEvent -= ToolModel_TabSelectedUIChanged;
                    _toolModel.ModelChangedEvent -= ToolModel_ModelChanged;
                    _toolModel.ModelChangedEvent -= toolModel_ModelChangedEvent;

                    _toolModel.Model.ExperimentModelChangedEvent -= Model_ExperimentModelChangedEvent;

                    _toolModel.SelectedViewChangedEvent -= _toolModel_SelectedViewChangedEvent;
                    if (_toolModel.Model.ExperimentModel != null)
                    {
                        _toolModel.Model.ExperimentModel.StateChanged -= ExperimentModel_StateChanged;
                    }
                }
                // The as-cast means a value of another IToolModel type leaves _toolModel null,
                // attaches nothing and keeps the current flags.
                _toolModel = value as ErrorMapingToolViewModel;
                if (_toolModel != null)
                {

                    // The panel is usable only once the tool has a selected target. With no
                    // target, the panel is disabled.
                    PanelIsEnabled = !(ToolModel.SelectedTarget == null);
                    _toolModel.IsEnableEditingTableChangedEvent += ToolModel_IsEnableEditingTableChanged;
                    ToolModel.SelectedTargetChanged += ToolModel_SelectedTargetChanged;
                    ToolModel.VisibleChanged += ToolModel_VisibleChanged;
                    _toolModel.AfterDimensionChangedEvent += ErrorTableModel_CanCraeteTable;
                    _toolModel.SelectedTabUIChangedEvent += ToolModel_TabSelectedUIChanged;
                    // The tab handler is called once here so group visibility reflects the current
                    // tab before any SelectedTabUIChangedEvent is raised.
                    ToolModel_TabSelectedUIChanged(this, EventArgs.Empty);
                    _toolModel.ModelChangedEvent += ToolModel_ModelChanged;
                    // Two handlers listen to ModelChangedEvent: the first rewires the editing and
                    // device editing model events, and the second rewires the experiment events.
                    // Neither runs here, so _currentModel and _currentEditingModel stay unset
                    // until the first ModelChangedEvent.
                    _toolModel.ModelChangedEvent += toolModel_ModelChangedEvent;

                    _toolModel.Model.ExperimentModelChangedEvent += Model_ExperimentModelChangedEvent;
                    _toolModel.SelectedViewChangedEvent += _toolModel_SelectedViewChangedEvent;
                    // Running the selected-view handler now subscribes the current view and its
                    // selected model, and sets ExperimentGoToIsEnabled from it.
                    _toolModel_SelectedViewChangedEvent(this, EventArgs.Empty);
                    if (_toolModel.Model.ExperimentModel != null)
                    {
                        _toolModel.Model.ExperimentModel.StateChanged += ExperimentModel_StateChanged;
                    }
                }

                // Raised after all handlers are attached, so bindings that react to ToolModel see
                // a fully wired tool.
                OnPropertyChanged("ToolModel");
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ErrorMappingRibbonViewModel()
        {
            // Commands are created before the messenger subscription, so they exist by the time
            // any binding reads them.
            InitCommands();
            // Prism's ThreadOption.UIThread delivers communication events on the UI thread, so the
            // handler can touch bound properties without Dispatcher.Invoke of its own.
            SyreLio.Core.Base.Prism.Messenger.Instance.GetEvent<SyreLio.Target.Model.CommunicationEvent>().Subscribe(SelectedTarget_CommunicationEvent, Microsoft.Practices.Prism.Events.ThreadOption.UIThread);
        }

        /// <summary>
        /// Each RelayCommand only wraps a private Exec method. None of them is given a CanExecute,
        /// so enabling is controlled by the bound IsEnabled flags instead.
        /// </summary>
        private void InitCommands()
        {
            CreateNewMappingCommand = new RelayCommand(() => CreateNewMappingExec());
            FileMappingOpenCommand = new RelayCommand(() => FileMappingOpenExec());
            FileMappingSaveCommand = new RelayCommand(() => FileMappingSaveExec());
            FileMappingSaveAsCommand = new RelayCommand(() => FileMappingSaveAsExec());
            ExperimentAndVerificationStartCommand = new RelayCommand(() => ExperimentAndVerificationStartExec());
            ExperimentAndVerificationPauseCommand = new RelayCommand(() => ExperimentAndVerificationPauseExec());
            ExperimentAndVerificationStopCommand = new RelayCommand(() => ExperimentAndVerificationStopExec());
            ExperimentLoadCommand = new RelayCommand(() => ExperimentLoadExec());
            ExperimentSaveCommand = new RelayCommand(() => ExperimentSaveExec());
            ExperimentSaveAsCommand = new RelayCommand(() => ExperimentSaveAsExec());
            ExperimentGoToCommand = new RelayCommand(() => ExperimentGoToExec());
            SetRefPositionCommand = new RelayCommand(() => SetRefPositionExec());
            ResetRefPositionCommand = new RelayCommand(() => ResetRefPositionExec());
            VerificationSaveResultsCommand = new RelayCommand(() => VerificationSaveResultsExec());
            DeviceRevertCommand = new RelayCommand(() => DeviceRevertExec());
            DeviceApplyCommand = new RelayCommand(() => DeviceApplyExec());
            DeviceActivateCommand = new RelayCommand(() => DeviceActivateExec());
            DeviceDeactivateCommand = new RelayCommand(() => DeviceDeactivateExec());
            TableAddRowCommand = new RelayCommand(() => TableAddRowExec());
            TableAddColumnCommand = new RelayCommand(() => TableAddColumnExec());
            TableTransposeCommand = new RelayCommand(() => TableTransposeExec());
            TableEditCommand = new RelayCommand(() => TableEditExec());
        }

        /// <summary>
        /// The commands have public setters but are only assigned in InitCommands. Replacing one
        /// after binding would leave the ribbon bound to the old instance unless PropertyChanged is
        /// raised for it.
        /// </summary>
        public RelayCommand CreateNewMappingCommand { get; set; }
        public RelayCommand FileMappingOpenCommand { get; set; }
        public RelayCommand FileMappingSaveCommand { get; set; }
        public RelayCommand FileMappingSaveAsCommand { get; set; }
        public RelayCommand ExperimentAndVerificationStartCommand { get; set; }
        public RelayCommand ExperimentAndVerificationPauseCommand { get; set; }
        public RelayCommand ExperimentAndVerificationStopCommand { get; set; }
        public RelayCommand ExperimentLoadCommand { get; set; }
        public RelayCommand ExperimentSaveCommand { get; set; }
        public RelayCommand ExperimentSaveAsCommand { get; set; }
        public RelayCommand ExperimentGoToCommand { get; set; }
        public RelayCommand SetRefPositionCommand { get; set; }
        public RelayCommand ResetRefPositionCommand { get; set; }
        public RelayCommand VerificationSaveResultsCommand { get; set; }
        public RelayCommand DeviceRevertCommand { get; set; }
        public RelayCommand DeviceApplyCommand { get; set; }
        public RelayCommand DeviceActivateCommand { get; set; }
        public RelayCommand DeviceDeactivateCommand { get; set; }
        public RelayCommand TableAddRowCommand { get; set; }
        public RelayCommand TableAddColumnCommand { get; set; }
        public RelayCommand TableTransposeCommand { get; set; }
        public RelayCommand TableEditCommand { get; set; }

        //------------------ Commands exec ---------------------//
        private void CreateNewMappingExec()
        {
            // A fresh command object is built on each click and receives the tool as its
            // parameter. No state carries over between clicks.
            ErrorMappingNewFileCommand command = new ErrorMappingNewFileCommand();
            command.Execute(_toolModel);
        }
        private void FileMappingOpenExec()
        {
            FileMappingOpenCommand command = new FileMappingOpenCommand();
            command.Execute(_toolModel);
        }
        private void FileMappingSaveExec()
        {
            FileMappingSaveCommand saveCommand = new FileMappingSaveCommand();
            saveCommand.Execute(_toolModel);
        }
        private void FileMappingSaveAsExec()
        {
            // Save As uses the command instance held by the tool rather than a new one, so any
            // state that instance keeps is shared with other users of the tool.
            FileMappingSaveAsCommand saveAsCommand = _toolModel.FileMapSaveAsCommand as FileMappingSaveAsCommand;
            saveAsCommand.Execute(_toolModel);
        }
        private void ExperimentAndVerificationStartExec()
        {
            // Start, pause and stop are fetched from CommandRepository by type. The same command
            // type serves both the experiment and the verification buttons.
            ICommand command = CommandRepository.Instance.GetCommand(typeof(ExperimentVerificationStartCommand));
            command.Execute(_toolModel);
        }

        private void ExperimentAndVerificationPauseExec()
        {
            ICommand command = CommandRepository.Instance.GetCommand(typeof(ExperimentPauseCommand));
            command.Execute(_toolModel);
        }
        private void ExperimentAndVerificationStopExec()
        {
            ICommand command = CommandRepository.Instance.GetCommand(typeof(ExperimentStopCommand));
            command.Execute(_toolModel);
        }
        private void ExperimentLoadExec()
        {
            // Load also reuses the tool's own command instance, cast to its concrete type before
            // running.
            ExperimentAndVerificationLoadCommand command = _toolModel.ExperimentLoadCmd as ExperimentAndVerificationLoadCommand;
            command.Execute(_toolModel);
        }
        private void ExperimentSaveExec()
        {
            ExperimentAndVerificationSaveCommand command = new ExperimentAndVerificationSaveCommand();
            command.Execute(_toolModel);
        }
        private void ExperimentSaveAsExec()
        {
            ExperimentAndVerificationSaveAsCommand command = new ExperimentAndVerificationSaveAsCommand();
            command.Execute(_toolModel);
        }
        private void ExperimentGoToExec()
        {
            // Clearing the flag before setting it makes each click pass through false on the way
            // to true. A listener therefore sees a change to true even when the previous click
            // left the flag true.
            _toolModel.IsClickedGoToWindow = false;
            _toolModel.IsClickedGoToWindow = true;
        }

        /// <summary>
        /// Reference position set and reset each run a new command on the tool. They need no ribbon
        /// state.
        /// </summary>
        private void SetRefPositionExec()
        {
            SetRefPositionCommand setRefPos = new SetRefPositionCommand();
            setRefPos.Execute(_toolModel);
        }
        private void ResetRefPositionExec()
        {
            ResetRefPositionCommand resetRefPos = new ResetRefPositionCommand();
            resetRefPos.Execute(_toolModel);
        }
        private void VerificationSaveResultsExec()
        {
            VerificationSaveTablePointsCommand command = new VerificationSaveTablePointsCommand();
            command.Execute(_toolModel);
        }
        private void DeviceRevertExec()
        {
            // Drive targets revert through the tool's RevertCommand. Other targets revert by
            // re-uploading from the device.
            if (_toolModel.IsDrive)
            {
                _toolModel.RevertCommand.Execute(null);
            }
            else
            {
                // Auto upload is switched off and the upload command is marked as a revert before
                // it runs, so this upload is treated as a revert rather than a routine upload.
                _toolModel.IsAutoUpload = false;
                (_toolModel.DeviceUploadCommand as DeviceUploadCommand).IsRevert = true;
                _toolModel.DeviceUploadCommand.Execute(_toolModel);
            }
        }
        private void DeviceApplyExec()
        {
            // Drive targets apply through the tool's ApplyCommand. Other targets download the
            // mapping to the device with a new DeviceDownloadCommand.
            if (_toolModel.IsDrive)
            {
                _toolModel.ApplyCommand.Execute(null);
            }
            else
            {
                DeviceDownloadCommand command = new DeviceDownloadCommand();
                command.Execute(_toolModel);
            }
        }

        private void DeviceActivateExec()
        {
            // While the update methods are syncing the flags, any command run that reaches here is
            // ignored, so a programmatic flag change never enables a device.
            if (_changedEnableDisable)
            {
                return;
            }
            // If the flag reads false when the command runs, it is put back to true instead of
            // acting. An active button therefore cannot be cleared by clicking it again; turning
            // it off goes through deactivate.
            if (IsDeviceActivate)
            {
                // On a drive, enabling runs only for a selected model that is currently disabled.
                // On a non-drive target it always runs, since the per-model check does not apply
                // there.
                if ((_toolModel.SelectedView.SelectedModel != null && _toolModel.SelectedView.SelectedModel.IsEnable == false && _toolModel.IsDrive) || (!_toolModel.IsDrive))
                {
                    DeviceEnableCommand command = new DeviceEnableCommand();
                    command.Execute(_toolModel);
                    if (!_toolModel.IsDrive)
                    {
                        // After enabling a GMAS device, the buttons are resynced from IsEnableAll,
                        // which may report all, none or a mix as active.
                        UpdateGmasIsEnableErrorMapping();
                    }
                }
            }
            else
            {
                IsDeviceActivate = true;
            }
        }
        private void DeviceDeactivateExec()
        {
            // The same guard and the same flag restore are used as in DeviceActivateExec, mirrored
            // for deactivation.
            if (_changedEnableDisable)
            {
                return;
            }
            if (IsDeviceDeactivate)
            {
                // On a drive, disabling runs only for a selected model that is currently enabled.
                // On a non-drive target it always runs. Unlike activation, the GMAS flags are not
                // resynced here; that happens when IsEnableAllChangedEvent fires.
                if ((_toolModel.SelectedView.SelectedModel != null && _toolModel.SelectedView.SelectedModel.IsEnable && _toolModel.IsDrive) || (!_toolModel.IsDrive))
                {
                    DeviceDisableCommand command = new DeviceDisableCommand();
                    command.Execute(_toolModel);
                }
            }
            else
            {
                IsDeviceDeactivate = true;
            }
        }

        private void TableAddRowExec()
        {
            TableAddRowCommand command = new TableAddRowCommand();
            command.Execute(_toolModel);
        }
        private void TableAddColumnExec()
        {
            TableAddColumnCommand command = new TableAddColumnCommand();
            command.Execute(_toolModel);
        }
        private void TableTransposeExec()
        {
            TableTransposeCommand command = new TableTransposeCommand();
            command.Execute(_toolModel);
        }
        private void TableEditExec()
        {
            // Setting the flag to true and then straight back to false sends one pulse that
            // listeners can react to, and leaves the flag false for the next click.
            _toolModel.IsClickedEditWindsow = true;
            _toolModel.IsClickedEditWindsow = false;
        }
        //------------------ Events handlers ---------------------//
        private void ErrorMappingRibbon_DriveModuloModeChangedEvent(object sender, EventArgs e)
        {
            // Invoke runs the update on the UI thread and waits for it, because modulo mode change
            // events may arrive from other threads.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                // Only drive editing models have a modulo mode. For example, ModuloMode true gives
                // TableAddRowIsEnabled false, while a GMAS model or no model gives true.
                var tmpEditModel = _toolModel.Model.EditingModelSelected as DriveErrorMappingEditingModel;
                if (tmpEditModel != null)
                {
                    if (tmpEditModel.ModuloMode)
                    {
                        TableAddRowIsEnabled = false;
                    }
                    else
                    {
                        TableAddRowIsEnabled = true;
                    }
                }
                else
                {
                    TableAddRowIsEnabled = true;
                }
            });
        }
        /// <summary>
        /// Table editing permission feeds DeviceGroupIsEnabled and
        /// TableAndNewMappingGroupIsEnabled, so both are recomputed.
        /// </summary>
        private void ToolModel_IsEnableEditingTableChanged(object sender, EventArgs e)
        {
            EnablePannels();
        }
        /// <summary>
        /// This handler serves both the tool's AfterDimensionChangedEvent and the current editing
        /// model's CanCreateTableEvent.
        /// </summary>
        private void ErrorTableModel_CanCraeteTable(object sender, EventArgs e)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                if (_toolModel.Model.EditingModelSelected != null)
                {
                    // TableEditIsEnabled copies GetCanCreateTable. With no selected editing model,
                    // the flag is left unchanged.
                    if (_toolModel.Model.EditingModelSelected.GetCanCreateTable)
                    {
                        TableEditIsEnabled = true;
                    }
                    else
                    {
                        TableEditIsEnabled = false;
                    }
                }
            });
        }
        /// <summary>
        /// This handler is also called directly from ToolModel_EditingModelSelectedChanged, so it
        /// reads the selected editing model fresh rather than relying on the event sender.
        /// </summary>
        private void ToolModel_TableDimensionsChangedEvent(object sender, EventArgs e)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                if (_toolModel.Model.EditingModelSelected is GMASErrorTableModel)
                {
                    var tableDimesions = (_toolModel.Model.EditingModelSelected as GMASErrorTableModel).TableDimensions;
                    // Only a one-dimensional GMAS table disables add column and transpose. For
                    // example, D1 gives false, while D2 or a non-GMAS model gives true.
                    if (tableDimesions == DimensionEnum.D1 && tableDimesions != null)
                    {
                        TableAddColumnAndTransposeIsEnabled = false;
                    }
                    else
                    {
                        TableAddColumnAndTransposeIsEnabled = true;
                    }
                }
                else
                {
                    TableAddColumnAndTransposeIsEnabled = true;
                }
            });
        }
        //begin activate deactivate buttons
        private void ToolModel_DeviceEditingModelChanged(object sender, EventArgs e)
        {
            // The old GMAS device model is unsubscribed before the field moves, so its IsEnableAll
            // changes stop reaching this ribbon.
            if (_currentDeviceEditingModel != null)
            {
                _currentDeviceEditingModel.IsEnableAllChangedEvent -= _toolModel_IsEnabledAllChangedEvent;
            }
            _currentDeviceEditingModel = _toolModel.Model.DeviceEditingModel as GMASErrorMappingEditingModel;
            if (_currentDeviceEditingModel != null)
            {
                // The buttons are synced first and the handler attached afterwards. Later
                // IsEnableAll changes then keep them in step.
                UpdateGmasIsEnableErrorMapping();
                _currentDeviceEditingModel.IsEnableAllChangedEvent += _toolModel_IsEnabledAllChangedEvent;
            }
        }
        /// <summary>
        /// Runs for each change of the selected editing model and once from ToolModel_ModelChanged.
        /// It refreshes the table flags, moves the event subscriptions to the new model, and
        /// recomputes the panels.
        /// </summary>
        private void ToolModel_EditingModelSelectedChanged(object sender, EventArgs e)
        {
            // These three refreshes read _toolModel.Model.EditingModelSelected directly, so they
            // already see the new model before _currentEditingModel is replaced below.
            ToolModel_TableDimensionsChangedEvent(sender, e);
            ErrorTableModel_CanCraeteTable(sender, e);
            ErrorMappingRibbon_DriveModuloModeChangedEvent(sender, e);
            UpdateDriveIsEnableErrorMapping();
            // The type-specific events are removed with the same type tests used when they were
            // added, so each one is detached from the type that exposes it.
            if (_currentEditingModel != null)
            {
                if (_currentEditingModel is GMASErrorTableModel)
                {
                    (_currentEditingModel as GMASErrorTableModel).TableDimensionsChangedEvent -=
                        ToolModel_TableDimensionsChangedEvent;
                }
                else if (_currentEditingModel is DriveErrorMappingEditingModel)
                {
                    (_currentEditingModel as DriveErrorMappingEditingModel).DriveModuloModeChangedEvent -=
                        ErrorMappingRibbon_DriveModuloModeChangedEvent;
                }
                _currentEditingModel.CanCreateTableEvent -= ErrorTableModel_CanCraeteTable;
                _currentEditingModel.IsEnable_ChangedEvent -= _currentEditingModel_IsEnable_ChangedEvent;
            }
            // From here on, _currentEditingModel is the new selection. EnablePannels below depends
            // on this.
            _currentEditingModel = _toolModel.Model.EditingModelSelected;
            if (_currentEditingModel != null)
            {
                if (_currentEditingModel is GMASErrorTableModel)
                {
                    (_currentEditingModel as GMASErrorTableModel).TableDimensionsChangedEvent +=
                        ToolModel_TableDimensionsChangedEvent;
                }
                else if (_currentEditingModel is DriveErrorMappingEditingModel)
                {
                    (_currentEditingModel as DriveErrorMappingEditingModel).DriveModuloModeChangedEvent +=
                        ErrorMappingRibbon_DriveModuloModeChangedEvent;
                }
                _currentEditingModel.CanCreateTableEvent += ErrorTableModel_CanCraeteTable;
                _currentEditingModel.IsEnable_ChangedEvent += _currentEditingModel_IsEnable_ChangedEvent;
            }
            // Drive editing models never allow add column or transpose. This overrides the true
            // that the dimensions refresh above gives any non-GMAS model.
            if (_currentEditingModel is DriveErrorMappingEditingModel)
            {
                TableAddColumnAndTransposeIsEnabled = false;
            }
            // Called last because targetConnected in EnablePannels reads
            // _currentEditingModel.IsEnable of the newly stored model.
            EnablePannels();
        }

        /// <summary>
        /// Changes to a model's enabled state move the drive activate and deactivate buttons, and
        /// may change TableAndNewMappingGroupIsEnabled through targetConnected.
        /// </summary>
        private void _currentEditingModel_IsEnable_ChangedEvent(object sender, EventArgs e)
        {
            if (_toolModel.IsDrive)
            {
                UpdateDriveIsEnableErrorMapping();
            }
            EnablePannels();
        }
        /// <summary>
        /// Swaps the model whose editing and device model events are followed, then runs both
        /// handlers so the ribbon reflects the new model's current selections.
        /// </summary>
        private void ToolModel_ModelChanged(object sender, EventArgs e)
        {
            // Handlers come off the previous model first, so its later selection changes are not
            // mistaken for the current model's.
            if (_currentModel != null)
            {
                _currentModel.EditingModelSelectedChangedEvent -= ToolModel_EditingModelSelectedChanged;
                _currentModel.DeviceEditingModelChangedEvent -= ToolModel_DeviceEditingModelChanged;
            }
            _currentModel = _toolModel.Model;
            if (_currentModel != null)
            {
                _currentModel.EditingModelSelectedChangedEvent += ToolModel_EditingModelSelectedChanged;
                _currentModel.DeviceEditingModelChangedEvent += ToolModel_DeviceEditingModelChanged;
            }
            // Both handlers are called even when the new model is null. They read
            // _toolModel.Model.EditingModelSelected and DeviceEditingModel themselves.
            ToolModel_EditingModelSelectedChanged(sender, e);
            ToolModel_DeviceEditingModelChanged(sender, e);

        }
        //end activate deactivate buttons

        private void _toolModel_SelectedViewChangedEvent(object sender, EventArgs e)
        {
            // Moves the subscription from the old selected view to the new one, then cascades to
            // the selected model so ExperimentGoToIsEnabled follows.
            if (_currentSelectedView != null)
            {
                _currentSelectedView.SelectedModelChangedEvent -= _currentSelectedView_SelectedModelChangedEvent;
            }
            _currentSelectedView = _toolModel.SelectedView;
            if (_currentSelectedView != null)
            {
                _currentSelectedView.SelectedModelChangedEvent += _currentSelectedView_SelectedModelChangedEvent;
            }
            _currentSelectedView_SelectedModelChangedEvent(sender, e);
        }
        /// <summary>
        /// Moves CanCreateTableEvent from the previous selected model to the current view's model,
        /// then refreshes the go-to flag once.
        /// </summary>
        private void _currentSelectedView_SelectedModelChangedEvent(object sender, EventArgs e)
        {
            if (_currentSelectedModelView != null)
            {
                _currentSelectedModelView.CanCreateTableEvent -= _currentSelectedModelView_CanCraeteTable;
            }
            _currentSelectedModelView = _currentSelectedView.SelectedModel;
            if (_currentSelectedModelView != null)
            {
                _currentSelectedModelView.CanCreateTableEvent += _currentSelectedModelView_CanCraeteTable;
            }
            _currentSelectedModelView_CanCraeteTable(sender, e);

        }
        private void _currentSelectedModelView_CanCraeteTable(object sender, EventArgs e)
        {
            // ExperimentGoToIsEnabled mirrors GetCanCreateTable. With no selected model it keeps
            // its previous value.
            if (_currentSelectedView.SelectedModel != null)
            {
                if (_currentSelectedView.SelectedModel.GetCanCreateTable)
                {
                    ExperimentGoToIsEnabled = true;
                }
                else
                {
                    ExperimentGoToIsEnabled = false;
                }
            }
        }


        /// <summary>
        /// Each tab shows exactly one of the three group sets. For example, ExperimentTab gives
        /// experiment groups visible with apply and revert shown, and any tab not named here gets
        /// verification groups with apply and revert hidden.
        /// </summary>
        private void ToolModel_TabSelectedUIChanged(object sender, EventArgs e)
        {
            if (_toolModel.SelectedTabUI == TabEnum.FileMappingNewMappingTab)
            {
                VerificationGroupIsVisible = false;
                ExperimentGroupIsVisible = false;
                FileMappingNewMappingTableGroupsIsVisible = true;
                DeviceApplyRevertIsVisible = true;
            }
            else if (_toolModel.SelectedTabUI == TabEnum.ExperimentTab)
            {
                VerificationGroupIsVisible = false;
                ExperimentGroupIsVisible = true;
                FileMappingNewMappingTableGroupsIsVisible = false;
                DeviceApplyRevertIsVisible = true;
            }
            else
            {
                VerificationGroupIsVisible = true;
                ExperimentGroupIsVisible = false;
                FileMappingNewMappingTableGroupsIsVisible = false;
                DeviceApplyRevertIsVisible = false;
            }
        }

        /// <summary>
        /// Fires when the GMAS device model's overall enabled state changes, so the activate and
        /// deactivate buttons are resynced.
        /// </summary>
        private void _toolModel_IsEnabledAllChangedEvent(object sender, EventArgs e)
        {
            UpdateGmasIsEnableErrorMapping();
        }



        /// <summary>
        /// Maps the three-state IsEnableAll onto the two toggle flags: all active, all inactive, or
        /// neither pressed for a mix. It does nothing for drive tools or when no GMAS device model
        /// is tracked.
        /// </summary>
        private void UpdateGmasIsEnableErrorMapping()
        {
            if (_currentDeviceEditingModel != null && !_toolModel.IsDrive)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // The guard is set around the writes so that command runs reached through the
                    // bound toggles during this update return early in the Exec methods.
                    _changedEnableDisable = true;
                    // For example, ActivateAll gives activate true and deactivate false. Any other
                    // value, such as a mixed state, clears both flags.
                    if (_currentDeviceEditingModel.IsEnableAll == GmasEnableEnum.ActivateAll)
                    {
                        IsDeviceActivate = true;
                        IsDeviceDeactivate = false;
                    }
                    else if (_currentDeviceEditingModel.IsEnableAll == GmasEnableEnum.DeactivateAll)
                    {
                        IsDeviceActivate = false;
                        IsDeviceDeactivate = true;
                    }
                    else
                    {
                        IsDeviceActivate = false;
                        IsDeviceDeactivate = false;
                    }
                    // The guard is cleared inside the same Invoke, so it is never left set once
                    // the update finishes.
                    _changedEnableDisable = false;
                });
            }
        }

        /// <summary>
        /// On a drive, the toggles follow the selected editing model's IsEnable: true presses
        /// activate and false presses deactivate. Unlike the GMAS case, exactly one toggle is
        /// always pressed.
        /// </summary>
        private void UpdateDriveIsEnableErrorMapping()
        {
            // Runs only for drive tools with a selected editing model. Otherwise the flags stay as
            // the GMAS path or the user left them.
            if (_toolModel.Model.EditingModelSelected != null && _toolModel.IsDrive)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // The same guard as in the GMAS update keeps the Exec methods from acting on
                    // these programmatic writes.
                    _changedEnableDisable = true;
                    if (_toolModel.Model.EditingModelSelected.IsEnable)
                    {
                        IsDeviceActivate = true;
                        IsDeviceDeactivate = false;
                    }
                    else
                    {
                        IsDeviceActivate = false;
                        IsDeviceDeactivate = true;
                    }
                    _changedEnableDisable = false;
                });
            }
        }
        //Start-Stop-Pause
        private void toolModel_ModelChangedEvent(object sender, ValueChangedEventArgs<ErrorMappingModel> e)
        {
            // The event carries the replaced model, so its experiment handlers can be removed even
            // though _toolModel.Model already points at the new one.
            if (e.OldValue != null)
            {
                e.OldValue.ExperimentModelChangedEvent -= Model_ExperimentModelChangedEvent;
                if (e.OldValue.ExperimentModel != null)
                {
                    e.OldValue.ExperimentModel.StateChanged -= ExperimentModel_StateChanged;
                }
            }
            // The buttons are recomputed before subscribing to the new model. That way they
            // reflect its current experiment state even if no StateChanged ever fires.
            EnableExperimentButtons();
            if (_toolModel.Model != null)
            {
                _toolModel.Model.ExperimentModelChangedEvent += Model_ExperimentModelChangedEvent;
                if (_toolModel.Model.ExperimentModel != null)
                {
                    _toolModel.Model.ExperimentModel.StateChanged += ExperimentModel_StateChanged;
                }
            }
        }
        /// <summary>
        /// Each experiment or verification state change recomputes every start, stop and pause
        /// flag.
        /// </summary>
        private void ExperimentModel_StateChanged(object sender, EventArgs e)
        {
            EnableExperimentButtons();
        }
        /// <summary>
        /// Follows replacement of the experiment model inside the same error mapping model, by
        /// moving StateChanged from the old experiment to the new one.
        /// </summary>
        private void Model_ExperimentModelChangedEvent(object sender, ValueChangedEventArgs<ExperimentDataModel> e)
        {
            if (e.OldValue != null)
            {
                e.OldValue.StateChanged -= ExperimentModel_StateChanged;
            }
            EnableExperimentButtons();
            if (_toolModel.Model.ExperimentModel != null)
            {
                _toolModel.Model.ExperimentModel.StateChanged += ExperimentModel_StateChanged;
            }
        }



        /// <summary>
        /// Clears every experiment and verification button, then re-enables only those that suit
        /// the current states. A flag that no branch turns back on therefore stays disabled.
        /// </summary>
        private void EnableExperimentButtons()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                // Starting from all false means a state not listed in either switch, such as
                // Finished, leaves its group's buttons disabled.
                ExperimentStartIsEnabled = false;
                ExperimentStopIsEnabled = false;
                ExperimentPauseIsEnabled = false;
                VerificationStartIsEnabled = false;
                VerificationStopIsEnabled = false;
                VerificationPauseIsEnabled = false;
                ExperimentInnerPanelIsEnabled = false;
                VerificationInnerPanelIsEnabled = false;

                // Buttons react to states only with a connected selected target and an experiment
                // model. Otherwise the else branch applies.
                if ((ToolModel as SyreLio.Tools.Model.ToolModel).SelectedTarget != null && (ToolModel as SyreLio.Tools.Model.ToolModel).SelectedTarget.Connected && _toolModel.Model.ExperimentModel != null)
                {

                    // The start wording is restored each pass, so the continue wording applies
                    // only while a run is InProgress.
                    StartExperimentTooltip = Resources.ExperimentStartButtonToolTip;
                    StartVerificationTooltip = Resources.VerificationStartButtonToolTip;
                    StartExperimentText = Resources.ExperimentStartButtonText;
                    StartVerificationText = Resources.VerificationStartButtonText;

                    switch (_toolModel.Model.ExperimentModel.ExperimentState)
                    {
                        // An idle experiment can start only when verification is idle or finished,
                        // so the two never run together. For example, Idle with verification
                        // InProgress leaves experiment start disabled.
                        case ExperimentStates.Idle:
                            if (_toolModel.Model.ExperimentModel.VerificationState == ExperimentStates.Idle
                                || _toolModel.Model.ExperimentModel.VerificationState == ExperimentStates.Finished)
                            {
                                ExperimentStartIsEnabled = true;
                                ExperimentInnerPanelIsEnabled = true;
                            }
                            break;
                        // While in progress, start stays enabled and shows the continue wording,
                        // and stop is enabled; pause stays off.
                        case ExperimentStates.InProgress:
                            ExperimentStopIsEnabled = true;
                            ExperimentStartIsEnabled = true;
                            StartExperimentTooltip = Resources.ExperimentContinueButtonToolTip;
                            StartExperimentText = Resources.ExperimentContinueButtonText;
                            break;
                        // In the Pause state, the pause and stop buttons are enabled and start
                        // stays disabled.
                        case ExperimentStates.Pause:
                            ExperimentPauseIsEnabled = true;
                            ExperimentStopIsEnabled = true;
                            break;
                        default:
                            break;
                    }
                    // The verification switch mirrors the experiment one, with the two states
                    // swapped in the idle check.
                    switch (_toolModel.Model.ExperimentModel.VerificationState)
                    {
                        // For example, verification Idle with experiment Finished enables
                        // verification start and its inner panel, while the experiment switch
                        // above has left experiment buttons all disabled.
                        case ExperimentStates.Idle:
                            if (_toolModel.Model.ExperimentModel.ExperimentState == ExperimentStates.Idle
                                || _toolModel.Model.ExperimentModel.ExperimentState == ExperimentStates.Finished)
                            {
                                VerificationStartIsEnabled = true;
                                VerificationInnerPanelIsEnabled = true;
                            }
                            break;
                        case ExperimentStates.InProgress:
                            VerificationStopIsEnabled = true;
                            VerificationStartIsEnabled = true;
                            StartVerificationTooltip = Resources.VerificationContinueButtonToolTip;
                            StartVerificationText = Resources.VerificationContinueButtonText;
                            break;
                        case ExperimentStates.Pause:
                            VerificationPauseIsEnabled = true;
                            VerificationStopIsEnabled = true;
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // With no connected target or no experiment model, both inner panels are
                    // enabled, but all start, stop and pause buttons stay disabled.
                    ExperimentInnerPanelIsEnabled = true;
                    VerificationInnerPanelIsEnabled = true;
                }

            });
        }

        /// <summary>
        /// Visibility changes reuse the target refresh, but call it directly, without the
        /// dispatcher wrapper and without updating PanelIsEnabled.
        /// </summary>
        private void ToolModel_VisibleChanged(object sender, EventArgs e)
        {
            SelectedTargetChanged();
        }

        /// <summary>
        /// Target changes may arrive off the UI thread, so the panel flag and the refresh are
        /// marshalled through the dispatcher.
        /// </summary>
        private void ToolModel_SelectedTargetChanged(object sender,
            SyreLio.Target.Model.TargetSelectionEventArgs eventArgs)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                // A null target disables the panel and skips the refresh. This leaves IsGMAS and
                // the group flags as they were.
                PanelIsEnabled = !(ToolModel.SelectedTarget == null);
                if (ToolModel.SelectedTarget != null)
                {
                    SelectedTargetChanged();
                }
            });

        }
        /// <summary>
        /// Recomputes the panel groups, then sets IsGMAS from the target type. HelpKey depends on
        /// IsGMAS.
        /// </summary>
        private void SelectedTargetChanged()
        {

            EnablePannels();
            // IsGMAS is updated only when a target exists, so it keeps its last value otherwise.
            if (ToolModel.SelectedTarget != null)
            {
                if (ToolModel.SelectedTarget.IsMaestro())
                {
                    IsGMAS = true;
                }
                else
                {
                    IsGMAS = false;
                }
            }
        }
        /// <summary>
        /// Recomputes the device, table and new mapping groups, and the save flag, from the tool's
        /// enabled state, table editing permission, and whether a connected target has an enabled
        /// editing model.
        /// </summary>
        private void EnablePannels()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                // For example, an enabled editing model with a connected target gives true. A
                // disconnected target, a disabled model or no model gives false.
                bool targetConnected = _currentEditingModel != null
                                       && ToolModel.SelectedTarget != null
                                       && ToolModel.SelectedTarget.Connected && _currentEditingModel.IsEnable;
                // The device group ignores the connection, so apply, revert and activate stay
                // usable while connected.
                DeviceGroupIsEnabled = ToolModel.IsEnabled && _toolModel.IsEnableEditingTable;
                TableAndNewMappingGroupIsEnabled = ToolModel.IsEnabled && _toolModel.IsEnableEditingTable && !(targetConnected);
                // For example, with the tool enabled, editing allowed and targetConnected true,
                // table groups turn off and save is set on. With targetConnected false, the save
                // flag is left untouched.
                if (!(ToolModel.IsEnabled && _toolModel.IsEnableEditingTable) ||
                    (targetConnected))
                {
                    FileMappingSaveIsEnabled = true;
                }
            });
        }

        /// <summary>
        /// The messenger broadcasts for every target, so this handler reacts only when the event's
        /// target is the one this tool has selected.
        /// </summary>
        private void SelectedTarget_CommunicationEvent(SyreLio.Target.Model.CommunicationEventData data)
        {
            // Reference equality against SelectedTarget filters out other targets. The ToolModel
            // null check covers events that arrive before a tool is assigned.
            if (data.TargetModel != null && ToolModel != null && data.TargetModel == ToolModel.SelectedTarget)
            {
                EnableExperimentButtons();
                EnablePannels();
            }
        }
        /// <summary>
        /// Picks one of two help keys from IsGMAS, which SelectedTargetChanged derives from whether
        /// the selected target is a Maestro.
        /// </summary>
        public override string HelpKey
        {
            get
            {
                if (!IsGMAS)
                {
                    return "EASII_Infrastructure_Ribbon_ErrorMappingDriveTab";
                }
                return "EASII_Infrastructure_Ribbon_ErrorMappingMaestroTab";
            }
        }

    }
}
