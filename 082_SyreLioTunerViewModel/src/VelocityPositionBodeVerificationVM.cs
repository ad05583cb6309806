/*
 * Runs the page that verifies a velocity or position loop with a Bode (frequency sweep)
 * experiment, wrapping a VelocityPositionBodeVerificationModel. When a model is assigned, the view
 * model subscribes to its property, experiment and limit events. Model_PropertyChanged maps plot
 * types to a loop mode, and PlotTypeByLoopMode maps the loop mode back to an allowed plot type.
 * The page's Enabled state and loop mode choice follow the tool settings and the application
 * config model. It also computes the valid frequency range from the selected drive. Leaving the
 * page, deactivating it, disconnecting the drive or changing the tree selection while an
 * experiment runs first asks the user whether to stop it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using GalaSoft.MvvmLight.Command;
using System.ComponentModel;
using System.Windows.Input;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.Base.Utils;
using SyreLio.Core.UI;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Core.UI.Tree;
using SyreLio.Core.UI.WPF;
using SyreLio.Core.UI.WPF.Converters;
using SyreLio.Core.WPF;
using SyreLio.Recorder.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using SyreLio.Tuner.A;
using SyreLio.Tuner.Command.VelocityPosition;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.Velocity_Position;
using SyreLio.Tuner.ViewModel.Properties;
using SyreLio.View.Model;
using SyreLio.Workspace.Model;
using SyreLio.Core.Model;
using Task = System.Threading.Tasks.Task;
using PlantType = SyreLio.Tuner.A.AG.VelocityPlantIdentType;

namespace SyreLio.Tuner.ViewModel
{
    public class VelocityPositionBodeVerificationVM : VelocityPositionBaseVM
    {


        #region members

        /// <summary>
        /// Typed backing store for Model; it stays null when an assigned model is not a
        /// VelocityPositionBodeVerificationModel.
        /// </summary>
        private VelocityPositionBodeVerificationModel _model;

        /// <summary>
        /// Items for the loop selection combo, filled once in the constructor with Velocity and
        /// Position.
        /// </summary>
        private ObservableCollection<ComboObject> _looplValues;

        /// <summary>
        /// False when the config forces a loop mode; UpdateLoopModeEnabled then also writes the
        /// forced mode into the model.
        /// </summary>
        private bool _loopModeEnabled;

        /// <summary>
        /// Created once and exposed only through the ICommand-typed BodeVerificationCommand
        /// property.
        /// </summary>
        private VelocityPositionBodeVerificationCommand _BodeVerificationCommand;


        #endregion

        #region Implementation of IViewModel

        /// <summary>
        /// actual model used in the page
        /// </summary>
        public override Tuner.Model.Velocity_Position.VelocityPositionBaseModel Model
        {
            get
            {
                return _model;
            }
            set
            {
                // Unsubscribing must happen before _model is replaced, because
                // UnRegisterModelEvents reaches the old model through Model and _model.
                if (_model != value)
                {
                    if (_model != null)
                    {
                        UnRegisterModelEvents();
                    }
                    // The "as" cast means a model of another type leaves _model null, so no events
                    // are registered, but the property change is still raised.
                    _model = value as VelocityPositionBodeVerificationModel;
                    if (_model != null)
                    {
                        RegisterModelEvents();
                    }
                    RaisePropertyChanged("Model");
                }
            }
        }

        #endregion

        public ObservableCollection<ComboObject> LoopValues
        {
            get
            {
                return _looplValues;
            }
            set
            {
                if (_looplValues != value)
                {
                    _looplValues = value;
                    RaisePropertyChanged("LoopValues");
                }
            }
        }

        public bool LoopModeEnabled
        {
            get
            {
                return _loopModeEnabled;
            }
            set
            {
                if (_loopModeEnabled !=value)
                {
                    _loopModeEnabled = value;
                    RaisePropertyChanged("LoopModeEnabled");
                }
            }
        }

        public ICommand BodeVerificationCommand
        {
            get { return _BodeVerificationCommand; }
        }

        public RelayCommand CancelBodeVerificationCommand
        {
            get;
            private set;
        }

        public RelayCommand StopBodeVerificationCommand
        {
            get;
            private set;
        }

        #region constructors
        public VelocityPositionBodeVerificationVM()
        {
            _looplValues = new ObservableCollection<ComboObject>();
            _BodeVerificationCommand = new VelocityPositionBodeVerificationCommand();
            this.TunerPageID = TunerPageModelID.VelocityPositionBodeVerification;
            // Names of the model parameters this page works with: amplitude, current limit, sweep
            // start and end frequency, point count and velocity offset.
            PropertyNames = new List<string>
                    {
                        "Amplitude", "CurrentLimit", "StartFrequency", "EndFrequency", "NumberOfPoints", "VelocityOffset"
                    };
            Array values = new[] { Loop.Velocity, Loop.Position };
            // Fills LoopValues with one entry per Loop value, using display text from the resource
            // manager.
            ComboListGenerator.SetupComboBox(LoopValues, Resources.ResourceManager, values);
            CancelBodeVerificationCommand = new RelayCommand(CancelBodeVerification);
            StopBodeVerificationCommand = new RelayCommand(StopBodeVerification);

            // Sets Enabled once at construction. It is recalculated when the tool settings are
            // saved and when the config events registered later fire.
            UpdatePageEnabled();
            EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.SettingsSavedEvent += TuningWizardToolSettings_SettingsSavedEvent;
        }
        #endregion

        public override void GetDriveData(UpdateSource source)
        {
            // Charts are redrawn only when this page has just become current; plot type and
            // frequency limits are refreshed on every call.
            if (IsCurrentPage && source == UpdateSource.CurrentPageChanged)
            {
                RefreshCharts(dataOnly: true);
            }
            PlotTypeByLoopMode();
            SetMinValidFrequency();
            SetMaxValidFrequency();
        }

        #region Event handlers
        #region Tuner related


        private void RegisterModelEvents()
        {
            Model.PropertyChanged += Model_PropertyChanged;
            // The experiment-succeeded event comes from the inner data model, so it needs the
            // typed _model rather than the base Model.
            _model.DataModel.FrequencyExperimentSucceeded += Model_FrequencyExperimentSucceeded;
            Model.CancelFrequencyLimitChanged += Model_CancelFrequencyLimitChanged;
        }

        private void UnRegisterModelEvents()
        {
            Model.PropertyChanged -= Model_PropertyChanged;
            _model.DataModel.FrequencyExperimentSucceeded -= Model_FrequencyExperimentSucceeded;
            Model.CancelFrequencyLimitChanged -= Model_CancelFrequencyLimitChanged;
        }


        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Loop mode changed: move the plot type into the set allowed for that loop and
                // tell the generic model that the velocity plant changed.
                case "LoopMode":
                    PlotTypeByLoopMode();
                    GenericModel.OnVelocityPlantChanged();
                    break;
                case "PlotType":
                    // The four position-loop plot types select Position. Every other plot type,
                    // including Velocity and VelocityBodeAndPhase, selects Velocity.
                    if (PlotType == VelocityPositionPlotType.BodeAndPhase ||
                          PlotType == VelocityPositionPlotType.BodeAndPhase_FreqLoop ||
                          PlotType == VelocityPositionPlotType.PrimaryLoop || PlotType == VelocityPositionPlotType.Position)
                    {
                        _model.LoopMode = Loop.Position;
                        
                    }
                    else
                    {
                        _model.LoopMode = Loop.Velocity;
                    }
                    
                    break;
                case "ShowDesign":
                    RefreshCharts(dataOnly: true);
                    break;
                case "IsInMotion":
                    // The emergency stop handler is attached only while the drive is in motion and
                    // detached when motion ends.
                    if (_model.DataModel.IsInMotion) EmergencyStopEventData.Subscribe(EmergencyStop);
                    else EmergencyStopEventData.Unsubscribe(EmergencyStop);
                    break;
            }
        }

        private void Model_FrequencyExperimentSucceeded(object sender, System.EventArgs e)
        {
            RefreshCharts(dataOnly: true);
        }

        private void Model_CancelFrequencyLimitChanged(object sender, System.EventArgs e)
        {
            // The limit setting only changes the multiplier in SetMaxValidFrequency; other pages
            // are skipped and get their limit on the next GetDriveData.
            if (IsCurrentPage) SetMaxValidFrequency();
        }
        #endregion tuner

        protected override void OnGenericModelChanged(TunerGenericModel oldModel, TunerGenericModel newModel)
        {
            base.OnGenericModelChanged(oldModel, newModel);

            // Moves the completion handler from the old generic model to the new one, so only the
            // current model's experiments end the apply process.
            if (oldModel != null) oldModel.VelocityGeneralData.ExperimentCompletedEvent -= VelocityExperimentCompletedEvent;
            if (newModel != null) newModel.VelocityGeneralData.ExperimentCompletedEvent += VelocityExperimentCompletedEvent;
        }

        private void VelocityExperimentCompletedEvent(object sender, VelocityExperimentCompletedEventArgs e)
        {
            // Ends the apply process only for a successful run while this page is current and
            // idle; IsIdle is cleared first.
            if (IsCurrentPage && e.CompletedSuccessfully && IsIdle)
            {// Endless Experiment successfully completed - end apply proccess.
                IsIdle = false;
                OnApplyEnded();
            }
        }

        /// <summary>
        /// Closes dialog and stops experiment when emergency button is pressed
        /// </summary>
        private void EmergencyStop(EmergencyStopEventData sender)
        {
            // The experiment is first marked as stopping and aborted, then ended.
            StopBodeVerification();
            _model.End();
        }
        #endregion

        #region methods
        private void PlotTypeByLoopMode()
        {

            // Velocity loop allows only Velocity and VelocityBodeAndPhase plots; any other plot
            // type becomes Velocity and the model is notified.
            if (_model.LoopMode == Loop.Velocity)
            {
                if ((PlotType != VelocityPositionPlotType.VelocityBodeAndPhase && (PlotType != VelocityPositionPlotType.Velocity)))
                {
                    PlotType = VelocityPositionPlotType.Velocity;
                    Model.OnPlotChanged();
                }
            }
            else
            {
                // Position loop allows BodeAndPhase_FreqLoop, BodeAndPhase, PrimaryLoop and
                // Position; anything else becomes BodeAndPhase.
                if (PlotType != VelocityPositionPlotType.BodeAndPhase_FreqLoop && PlotType != VelocityPositionPlotType.BodeAndPhase &&
                    PlotType != VelocityPositionPlotType.PrimaryLoop && PlotType != VelocityPositionPlotType.Position)
                {
                    PlotType = VelocityPositionPlotType.BodeAndPhase;
                    Model.OnPlotChanged();
                }
            }
        }

        private void TuningWizardToolSettings_SettingsSavedEvent(object sender, System.EventArgs e)
        {
            UpdatePageEnabled();
        }

        #region model configuration related

        /// <summary>
        /// Must be implemented in derived classes, to register needed events.
        /// </summary>
        public override void RegisterConfigModelEvents(ApplicationConfigModel configModel)
        {
            base.RegisterConfigModelEvents(configModel);
            configModel.AxisControlConfigChangedEvent += ConfigModel_AxisControlConfigChanged;
            configModel.FeedbackConfigChangedEvent += ConfigModel_FeedbackConfigChangedEvent;
            configModel.OperationModeConfigChangedEvent += ConfigModel_OperationModeConfigChanged;
            // Init end reuses the axis-control handler, so both the page enabled state and the
            // loop mode are evaluated once the config is ready.
            configModel.InitEndedEvent += ConfigModel_AxisControlConfigChanged;
        }

        /// <summary>
        /// Must be implemented in derived classes, to unregister needed events.
        /// </summary>
        public override void UnregisterConfigModelEvents(ApplicationConfigModel configModel)
        {
            base.UnregisterConfigModelEvents(configModel);
            configModel.AxisControlConfigChangedEvent -= ConfigModel_AxisControlConfigChanged;
            configModel.FeedbackConfigChangedEvent -= ConfigModel_FeedbackConfigChangedEvent;
            configModel.OperationModeConfigChangedEvent -= ConfigModel_OperationModeConfigChanged;
            configModel.InitEndedEvent -= ConfigModel_AxisControlConfigChanged;
        }

        private void ConfigModel_OperationModeConfigChanged(object sender, System.EventArgs e)
        {
            UpdateLoopModeEnabled();
        }

        private void ConfigModel_FeedbackConfigChangedEvent(object sender, System.EventArgs e)
        {
            UpdatePageEnabled();
        }

        private void ConfigModel_AxisControlConfigChanged(object sender, System.EventArgs e)
        {
            UpdatePageEnabled();
            UpdateLoopModeEnabled();
        }

        private void UpdatePageEnabled()
        {
            // Enabled requires the ViewBodeVerification setting. With no config model the setting
            // alone decides. With a config, only the pairing of a FrequencyGenerator axis control
            // with NoFeedback disables the page.
            Enabled = EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.VelocityBodeVerificationSettings.ViewBodeVerification &&
                                                    (ConfigModel == null ||
                                                        (ConfigModel.AxisControlConfig != AxisControlEnum.FrequencyGenerator ||
                                                            ConfigModel.FeedbackConfig != FeedbackEnum.NoFeedback)); //bodeverification doesn't work for motor velocity without feedback
        }

        private void UpdateLoopModeEnabled()
        {
            // ConfigModel is dereferenced without a null check, so this relies on being called
            // from config model events.
            LoopModeEnabled = ConfigModel.OperationModeConfig == OperationModeEnum.Normal && ConfigModel.AxisControlConfig != AxisControlEnum.FrequencyGenerator;
            if (!LoopModeEnabled)
            {
                // Forced loop mode: a FrequencyGenerator axis control gets Position. Otherwise the
                // combo is disabled by a non-Normal operation mode and the loop falls back to
                // Velocity.
                if (ConfigModel.AxisControlConfig == AxisControlEnum.FrequencyGenerator)
                {
                    _model.LoopMode = Loop.Position;
                }
                else
                {
                    _model.LoopMode = Loop.Velocity;
                }
            }
            
        }

        #endregion

        protected override void ParamUpdated(ParameterChangedEventArgs args)
        {
            // Ignores parameter changes when the page is not current, the tool is hidden, or the
            // tool itself made the change.
            if (!IsCurrentPage || !ToolModel.Visible || ToolModel.ParamChangingByTool) return;

            if (args.FullName.Equals(@"WS[28]")) //Maximum track period.
            {
                SetMaxValidFrequency();
            }
        }

        private void SetMinValidFrequency()
        {
            // Default lower limit is 0.01. It becomes 1 only for a connected drive whose firmware
            // main version is below LowFrequenciesVersion. No drive or a disconnected drive keeps
            // 0.01.
            var minValidFrequency = 0.01;
            if (ToolModel.SelectedDrive != null && ToolModel.SelectedDrive.Connected && 
                (ToolModel.SelectedDrive.FirmwareMainVersion < NotationConventions.LowFrequenciesVersion))
            {
                minValidFrequency = 1;
            }
            _model.MinValidFrequency = minValidFrequency;
        }

        private void SetMaxValidFrequency()
        {
            var sampleTimeNano = TunerParamsModel.GetSampleTime(Loop.Velocity, ToolModel.SelectedDrive);
            bool cancel = EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.CancelFrequencyLimitation;
            // Upper limit is floor(1e6 × factor / (2 × sample time)), with factor 0.8 when the
            // limit is cancelled and 0.5 otherwise. For example, a sample time of 50 gives
            // floor(1e6 × 0.5 / 100) = 5000, or 8000 when the limit is cancelled.
            _model.MaxValidFrequency = Math.Floor(Math.Pow(10, 6) * (cancel ? 0.8 : 0.5) / (2 * sampleTimeNano));
        }

        private void StopBodeVerification()
        {
            // Stop marks the data model as stopping before aborting. Cancel aborts without setting
            // that flag.
            _model.DataModel.IsStopping = true;
            _model.Abort();

        }

        private void CancelBodeVerification()
        {
            _model.Abort();
        }

        //VM
        public override bool CanDeactivate()
        {
            // Returns false, blocking deactivation, only when an experiment runs and the user
            // declines to stop it.
            return !CheckIfExperimentRunning();
        }

        //VM
        public override bool CanLeavePage()
        {
            return !CheckIfExperimentRunning();
        }

        protected override void ToolModel_SelectedTargetChanged(object sender,
            TargetSelectionEventArgs eventArgs)
        {
            // Moves the disconnect handler from the old drive to the new one, so a disconnect can
            // be cancelled while an experiment runs.
            base.ToolModel_SelectedTargetChanged(sender, eventArgs);

            // Unregister previous drive events
            SingleAxisTargetModel oldSelectedDrive = eventArgs.OldTarget as SingleAxisTargetModel;
            if (oldSelectedDrive != null)
            {
                oldSelectedDrive.TargetDisconnecting -= SelectedDrive_TargetDisconnecting;
            }

            if (ToolModel.SelectedDrive != null)
            {
                ToolModel.SelectedDrive.TargetDisconnecting += SelectedDrive_TargetDisconnecting;
            }
        }

        private void SelectedDrive_TargetDisconnecting(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = CheckIfExperimentRunning();
        }

        //VM
        protected override void OnToolModelChange(ParametersToolModelWithPages oldValue)
        {
            base.OnToolModelChange(oldValue);
            Model.ToolModel = TunerToolModel;

            if (oldValue != null)
            {
                // Only the first tree selection model is watched. The handler is moved from the
                // old tool model so a selection change can be vetoed during an experiment.
                oldValue.TreeSelectionModels[0].TreeNodeSelectionChanging -= Target_TreeNodeSelectionChanging;
            }
            ToolModel.TreeSelectionModels[0].TreeNodeSelectionChanging += Target_TreeNodeSelectionChanging;
            base.OnToolModelChange(oldValue);
        }

        //VM
        private void Target_TreeNodeSelectionChanging(object sender, TreeNodeModelCancelEventArgs e)
        {
            // Setting Cancel keeps the current tree node while the user chooses to keep a running
            // experiment.
            e.Cancel = CheckIfExperimentRunning();
        }

        /// <summary>
        /// Returns true when the caller's action must be blocked. "Yes" stops and ends the
        /// experiment and returns false. "No" returns IsRunning as read after the dialog.
        /// </summary>
        private bool CheckIfExperimentRunning()
        {
            bool result = false;

            if ((_model != null) && (_model.IsRunning))
            {
                //Confirm the user really wants to cancel.
                DialogResult answer = MessagePanel.ShowWarningMessagePanel(Resources.VerificationExperimentInProgressCaption,
                                                                    Resources.VerificationExperimentInProgress,
                                                                    MessageBoxButtons.YesNo);

                if (answer == DialogResult.Yes)
                {
                    // IsRunning is read again because the experiment may have finished while the
                    // dialog was open.
                    if (_model.IsRunning)
                    {
                        StopBodeVerification();
                        _model.End();
                    }
                }
                else
                {
                    // If the experiment ended while the user was answering, this is false and the
                    // action proceeds anyway.
                    result = _model.IsRunning;
                }
            }

            return result;
        }

        protected override void VelocityControllerAndPlantChanged(object sender, EventArgs e)
        {
            base.VelocityControllerAndPlantChanged(sender, e);
            // Plants loaded from a file, while idle and with at least one Velocity or VelocityHz
            // plant selected, count as a finished apply.
            if (GenericModel.PlantsChangingByFileLoading && IsIdle && TunerToolModel.ParamsModel.GetSelectedVelocityPlantsNumber(PlantType.Velocity,
                            PlantType.VelocityHz) > 0)
            {//plants loaded by file
                IsIdle = false;
                OnApplyEnded();
            }
        }

        #endregion
    }
}
