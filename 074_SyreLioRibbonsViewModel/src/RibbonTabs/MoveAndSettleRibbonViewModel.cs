using System;
using System.Windows;
using SyreLio.Core.Base.EventsArgs;
using SyreLio.ExperimentBaseTool.Model;
using SyreLio.ExperimentBaseTool.ViewModel;
using SyreLio.MoveAndSettle.ViewModel;
using SyreLio.MoveAndSettle.ViewModel.Commands;
using SyreLio.Ribbons.Core.ViewModel;
using SyreLio.Ribbons.ViewModel.Properties;
using SyreLio.Tools.Model;
using GalaSoft.MvvmLight.Command;

namespace SyreLio.Ribbons.ViewModel.RibbonTabs
{
    /// <summary>
    /// MoveAndSettle ribbon view model
    /// </summary>
    public class MoveAndSettleRibbonViewModel : RibbonViewModelBase, IToolRibbonTab
    {
        #region Private Fields

        private string _experimentStartToolTipText;
        private string _experimentStartText;
        private ExperimentBaseModel _model;
        private ExperimentSettingsModel _experimentSettingsModel;
        private ExperimentProcessModel _experimentProcessModel;
        private MoveAndSettleToolViewModel _toolModel;
        private bool _isFileLoadEnabled = true;
        private bool _isSettingsNewEnabled = true;

        #endregion Private Fields

        #region ToolViewModel Properties Members

        /// <summary>
        /// ExperimentStart button toolTip text property
        /// </summary>
        public string ExperimentStartToolTipText
        {
            get { return _experimentStartToolTipText; }
            set
            {
                _experimentStartToolTipText = value;
                this.OnPropertyChanged("ExperimentStartToolTipText");
            }
        }

        /// <summary>
        /// experimentStart Button Text
        /// </summary>
        public string ExperimentStartText
        {
            get { return _experimentStartText; }
            set
            {
                _experimentStartText = value;
                this.OnPropertyChanged("ExperimentStartText");
            }
        }

        /// <summary>
        /// Get/Set Model instance.
        /// </summary>
        public ExperimentBaseModel Model
        {
            get { return _model; }
            set
            {
                // Assigning the same instance is a no-op, so handlers are not subscribed twice.
                if (_model != value)
                {
                    ExperimentBaseModel oldExperimentModel = _model;
                    ExperimentBaseModel newExperimentModel = value;

                    // The handler runs before the field is updated, so during
                    // OnExperimentModelChanged the property still returns the old model.
                    this.OnExperimentModelChanged(oldExperimentModel, newExperimentModel);

                    _model = newExperimentModel;
                }
            }
        }

        /// <summary>
        /// Get/Set Model instance.
        /// </summary>
        public ExperimentSettingsModel ExperimentSettingsModel
        {
            get { return _experimentSettingsModel; }
            set
            {
                if (_experimentSettingsModel != value)
                {
                    ExperimentSettingsModel newExperimentSettings = value;

                    _experimentSettingsModel = newExperimentSettings;
                }
            }
        }

        /// <summary>
        /// Get/Set ExperimentProcess instance within the tool model.
        /// </summary>
        public ExperimentProcessModel ExperimentProcessModel
        {
            get { return _experimentProcessModel; }
            set
            {
                if (_experimentProcessModel != value)
                {
                    ExperimentProcessModel oldExperimentProcess = _experimentProcessModel;
                    ExperimentProcessModel newExperimentProcess = value;

                    // Swaps ThreadRunningChanged and StateChanged handlers before storing the new
                    // process, keeping exactly one subscription per current process.
                    this.OnExperimentProcessModelChanged(oldExperimentProcess, newExperimentProcess);

                    _experimentProcessModel = newExperimentProcess;
                }
            }
        }

        /// <summary>
        /// Gets/Sets the current instance of the Tools model to allow implementation of the CurrentToolOpenSwitchCommand
        /// </summary>
        public IToolModel ToolModel
        {
            get
            {
                return _toolModel;
            }
            set
            {
                // Compares against the stored field, which is null when the previous value was not
                // a MoveAndSettleToolViewModel.
                if (_toolModel != value)
                {
                    ExperimentBaseToolViewModel oldToolModel = _toolModel;
                    // A value of another type becomes null here, which unsubscribes the old model
                    // and subscribes nothing.
                    ExperimentBaseToolViewModel newToolModel = value as ExperimentBaseToolViewModel;

                    // The field is set before OnToolModelChanged runs, because handlers reached
                    // from there read _toolModel.
                    _toolModel = newToolModel as MoveAndSettleToolViewModel;

                    // oldToolModel is unsubscribed from ModelChangedEvent; the Model property is
                    // kept, not cleared, when the new tool model is null.
                    this.OnToolModelChanged(oldToolModel, newToolModel);
                    this.OnPropertyChanged("ToolModel");
                }
            }
        }
        #endregion ToolViewModel Properties Members

        #region Commands

        /// <summary>
        /// ExperimentSettingsNew command
        /// </summary>
        public RelayCommand NewSettingsCommand { get; set; }

        /// <summary>
        /// ExperimentSettingsSave command
        /// </summary>
        public RelayCommand FileSaveCommand { get; set; }

        /// <summary>
        /// ExperimentSettingsLoad command
        /// </summary>
        public RelayCommand LoadCommand { get; set; }

        /// <summary>
        /// ExperimentSettingsSaveAs command
        /// </summary>
        public RelayCommand SaveAsCommand { get; set; }

        #endregion Commands

        #region Public methods
        /// <summary>
        /// Default constructor
        /// </summary>
        public MoveAndSettleRibbonViewModel()
        {
            // CanExecute results are cached flags refreshed only in RefreshExperimentState, so a
            // button's state changes once WPF requeries the commands.
            NewSettingsCommand = new RelayCommand(NewSettingsExec, NewSettingsCanExec);
            FileSaveCommand = new RelayCommand(FileSaveExec, FileSaveCanExec);
            LoadCommand = new RelayCommand(LoadExec, LoadCanExec);
            SaveAsCommand = new RelayCommand(SaveAsExec, SaveAsCanExec);

            // Start button shows the normal Start text until an aborted or failed run is seen.
            ExperimentStartToolTipText = Resources.ExperimentStartButtonToolTip;
            ExperimentStartText = Resources.ExperimentStartButtonText;
        }
        #endregion

        #region Command Methods

        #region Can execute methods

        /// <summary>
        /// youcann execute new command if not experiment not running
        /// </summary>
        /// <returns></returns>
        private bool NewSettingsCanExec()
        {
            // False while an experiment runs or when no tool model is attached, as set by
            // RefreshExperimentState.
            return _isSettingsNewEnabled;
        }
        /// <summary>
        /// youcan execute command anytime
        /// </summary>
        /// <returns></returns>
        private bool FileSaveCanExec()
        {
            // Always executable; the execute method assumes a tool model is present.
            return true;
        }
        /// <summary>
        /// yiu can execute load if evarything ok.
        /// </summary>
        /// <returns></returns>
        private bool LoadCanExec()
        {
            // Same flag rule as NewSettingsCanExec.
            return _isFileLoadEnabled;
        }
        /// <summary>
        /// you can execute SaveAs command anytime
        /// </summary>
        /// <returns></returns>
        private bool SaveAsCanExec()
        {
            return true;
        }
        #endregion
        #region Execute methods
        /// <summary>
        /// create new instance of settings.
        /// </summary>
        private void NewSettingsExec()
        {
            MoveAndSettleExperimentNewCommand newCommand = new MoveAndSettleExperimentNewCommand();
            newCommand.Execute(_toolModel);
        }
        /// <summary>
        /// save to disk
        /// </summary>
        private void FileSaveExec()
        {
            // AllFocused is raised around the save, and reset after it returns; if the save
            // command throws, it stays true.
            _toolModel.AllFocused = true;
            MoveAndSettleExperimentSettingsSaveCommand saveCommand = new MoveAndSettleExperimentSettingsSaveCommand();
            saveCommand.Execute(_toolModel);
            _toolModel.AllFocused = false;
        }
        /// <summary>
        ///  load model from disk
        /// </summary>
        private void LoadExec()
        {
            MoveAndSettleExperimentLoadCommand loadCommand = new MoveAndSettleExperimentLoadCommand();
            loadCommand.Execute(_toolModel);
        }
        /// <summary>
        /// save settings as
        /// </summary>
        private void SaveAsExec()
        {
            // Same AllFocused bracketing as FileSaveExec.
            _toolModel.AllFocused = true;
            MoveAndSettleExperimentSettingsSaveAsCommand saveCommand = new MoveAndSettleExperimentSettingsSaveAsCommand();
            saveCommand.Execute(_toolModel);
            _toolModel.AllFocused = false;
        }
        #endregion

        #endregion

        #region Private Methods

        /// <summary>
        /// Refresh state, of experiment.
        /// </summary>
        private void RefreshExperimentState()
        {
            // Process events may arrive on a worker thread; Invoke marshals to the UI thread and
            // blocks the caller until the update is done.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Both load and new are disabled together while running; with no tool model they
                // are disabled too.
                bool enabled = IsThreadNotRunning();
                _isFileLoadEnabled = enabled;
                _isSettingsNewEnabled = enabled;

                // When the target is disconnected or there is no process, the button text keeps
                // its last value rather than reverting.
                if (_toolModel != null && _toolModel.SelectedTarget != null &&
                    (_toolModel.SelectedTarget.Connected && _toolModel.Model != null &&
                     _toolModel.Model.ExperimentProcess != null))
                {
                    // An aborted or failed run turns the button into Continue; any other state
                    // restores Start.
                    if (_toolModel.Model.ExperimentProcess.ExperimentState ==
                        ExperimentState.USER_ABORTED ||
                        _toolModel.Model.ExperimentProcess.ExperimentState ==
                        ExperimentState.ERROR)
                    {
                        ExperimentStartToolTipText = Resources.ExperimentContinueButtonToolTip;
                        ExperimentStartText = Resources.ExperimentContinueButtonText;
                    }
                    else
                    {
                        ExperimentStartToolTipText = Resources.ExperimentStartButtonToolTip;
                        ExperimentStartText = Resources.ExperimentStartButtonText;
                    }
                }
            });
        }

        /// <summary>
        /// Is thread not running in experiment process.
        /// </summary>
        /// <returns></returns>
        private bool IsThreadNotRunning()
        {
            return _toolModel != null && !_toolModel.IsExperimentRunning;
        }

        /// <summary>
        /// Tool model changed
        /// </summary>
        /// <param name="oldToolModel">old tool model</param>
        /// <param name="newToolModel">new tool model</param>
        protected void OnToolModelChanged(ExperimentBaseToolViewModel oldToolModel, ExperimentBaseToolViewModel newToolModel)
        {
            if (oldToolModel != null)
            {
                oldToolModel.ModelChangedEvent -= ToolModel_ModelChangedEvent;
            }

            if (newToolModel != null)
            {
                newToolModel.ModelChangedEvent += ToolModel_ModelChangedEvent;
                // Setting Model chains to OnExperimentModelChanged, which in turn hooks the
                // settings and process models.
                this.Model = newToolModel.Model;
            }
        }

        /// <summary>
        /// On Model changed
        /// </summary>
        /// <param name="oldModel">The old experiment model</param>
        /// <param name="newModel">The new experiment model</param>
        protected void OnExperimentModelChanged(ExperimentBaseModel oldModel, ExperimentBaseModel newModel)
        {
            if (oldModel != null)
            {
                oldModel.ExperimentProcessModelChangedEvent -= Model_ExperimentProcessModelChangedEvent;
            }

            if (newModel != null)
            {
                // ExperimentSettingsModel and ExperimentProcessModel are left unchanged when the
                // new model is null.
                newModel.ExperimentProcessModelChangedEvent += Model_ExperimentProcessModelChangedEvent;
                this.ExperimentSettingsModel = newModel.ExperimentSettings;
                this.ExperimentProcessModel = newModel.ExperimentProcess;
            }
        }

        /// <summary>
        /// on experimentProcessModelChanged 
        /// </summary>
        /// <param name="oldExperimentProcess">old experiment process</param>
        /// <param name="newExperimentProcess">new experiment process</param>
        protected void OnExperimentProcessModelChanged(ExperimentProcessModel oldExperimentProcess, ExperimentProcessModel newExperimentProcess)
        {
            if (oldExperimentProcess != null)
            {
                oldExperimentProcess.ThreadRunningChanged -= ExperimentProcess_ThreadRunningChanged;
                oldExperimentProcess.StateChanged -= ExperimentProcess_StateChanged;
            }

            if (newExperimentProcess != null)
            {
                //  Add handler on ExperimentProcessModel's ThreadRunningChanged event.
                newExperimentProcess.ThreadRunningChanged += ExperimentProcess_ThreadRunningChanged;
                newExperimentProcess.StateChanged += ExperimentProcess_StateChanged;
            }
        }
        #endregion Protected Methods

        #region EventHandling

        /// <summary>
        /// If ExperimentProcess state changed refresh it again.
        /// </summary>
        /// <param name="sender">he side from where this event called.</param>
        /// <param name="e">The EventArgs</param>
        void ExperimentProcess_StateChanged(object sender, EventArgs e)
        {
           RefreshExperimentState();
        }
        /// <summary>
        /// If thread running is changed refresh the state.
        /// </summary>
        /// <param name="sender">he side from where this event called.</param>
        /// <param name="e">The EventArgs</param>
        void ExperimentProcess_ThreadRunningChanged(object sender, EventArgs e)
        { 
            RefreshExperimentState();
        }

        /// <summary>
        /// On toolModel model changed event
        /// </summary>
        /// <param name="sender">he side from where this event called.</param>
        /// <param name="e">The EventArgs</param>
        private void ToolModel_ModelChangedEvent(object sender, ValueChangedEventArgs<ExperimentBaseModel> e)
        {
            // The new model is read from the tool model rather than from the event arguments, so
            // the current tool model is the source.
            this.OnExperimentModelChanged(e.OldValue, _toolModel.Model);
        }

        /// <summary>
        /// On experiment model experiment process changed event
        /// </summary>
        /// <param name="sender">he side from where this event called.</param>
        /// <param name="e">The EventArgs</param>
        private void Model_ExperimentProcessModelChangedEvent(object sender, ValueChangedEventArgs<ExperimentProcessModel> e)
        {
            // Assumes _toolModel and its Model are non-null when the process changes; reads the
            // new process from there.
            this.OnExperimentProcessModelChanged(e.OldValue, _toolModel.Model.ExperimentProcess);
        }
        #endregion EventHandling

        /// <summary>
        /// Ribbon help key
        /// </summary>
        public override string HelpKey => "EASII_Infrastructure_Ribbon_MoveAndSettleTab";
    }
}
