/*
 * Runs the current-loop Bode verification page: it keeps the phase-enable flags and the default
 * phase in line with the drive's motor type, caps the experiment's frequency range, and refreshes
 * charts when the model reports results. Drive parameter updates, model property changes, config
 * events and settings saves all feed back into the same few helpers (CheckMotorType,
 * CalculateMaxValidFrequency, UpdatePageEnabled). Handlers are moved from old to new whenever the
 * model, tool model or selected drive is replaced, so only the current objects drive the page.
 * While an experiment runs, leaving the page, switching tree node or disconnecting the drive goes
 * through a Yes/No prompt that can stop it or veto the action.
 */
using SyreLio.Core.Base;
using SyreLio.Core.Model;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Core.UI.Tree;
using SyreLio.Core.WPF;
using SyreLio.Target.Model;
using SyreLio.Tools.Model;
using SyreLio.Tuner.A.AC;
using SyreLio.Tuner.CurrentPageModel.Model;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.CurrentPageModel;
using SyreLio.Tuner.ViewModel.Properties;
using SyreLio.Workspace.Model;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using SyreLio.Tuner.Command.CurrentLoop;
using SyreLio.Target.Model.TargetDevices;


namespace SyreLio.Tuner.ViewModel
{
    public class CurrentBodeVerificationPageVM : CurrentBaseVM
    {
        /// <summary>
        /// Typed reference to the model; every model event handler and phase or frequency write
        /// goes through it.
        /// </summary>
        private CurrentBodeVerificationPageModel _model;
        private CurrentBodeVerificationCommand _BodeVerificationCommand;

        /// <summary>
        /// Accepts any CurrentBasePageModel, but the 'as' cast stores null for other types.
        /// Handlers are removed from the old model before the field is reassigned, because
        /// UnRegisterModelEvents reads the current field. PlotType is set before
        /// RegisterModelEvents, so this page's own handler does not see that change.
        /// </summary>
        public override CurrentBasePageModel Model
        {
            get
            {
                return this._model;
            }
            set
            {
                if (this._model != value)
                {
                    if (this._model != null)
                    {
                        this.UnRegisterModelEvents();
                    }
                    this._model = value as CurrentBodeVerificationPageModel;
                    if (this._model != null)
                    {
                        this._model.PlotType = CurrentPlotType.ClosedLoopWithPreFilter;
                        this.RegisterModelEvents();
                    }
                    this.RaisePropertyChanged("Model");
                }
            }
        }

        public ICommand BodeVerificationCommand
        {
            get
            {
                return this._BodeVerificationCommand;
            }
        }

        /// <summary>
        /// True when at least one of the three phases is selected; false with no model.
        /// Model_PropertyChanged raises its change notice whenever PhaseA, PhaseB or PhaseC
        /// changes.
        /// </summary>
        public bool HasCheckedPhase
        {
            get
            {
                if (this._model == null)
                {
                    return false;
                }
                else
                {
                    return this._model.PhaseA || this._model.PhaseB || this._model.PhaseC;
                }
            }
        }

        private bool _isDC;

        /// <summary>
        /// Needs a non-null model, because the setter writes CurrentOffset into it. A DC motor
        /// disables phases A and C and picks B as default; any other motor re-enables them,
        /// restores an offset of 50 and picks A.
        /// </summary>
        public bool IsDC
        {
            get
            {
                return this._isDC;
            }
            set
            {
                if (this.IsDC != value)
                {
                    this._isDC = value;
                    this.IsPhaseAEnabled = !this._isDC;
                    this.IsPhaseCEnabled = !this._isDC;
                    this._model.CurrentOffset = this._isDC ? 0 : 50;
                    this.SelectDefaultPhase();
                }
            }
        }

        private bool _isStepper;

        /// <summary>
        /// A stepper motor disables phase B only. SelectDefaultPhase then runs again, so the
        /// default phase follows the new combination of flags.
        /// </summary>
        public bool IsStepper
        {
            get
            {
                return this._isStepper;
            }
            set
            {
                if (this._isStepper != value)
                {
                    this._isStepper = value;
                    this.IsPhaseBEnabled = !this._isStepper;
                    this.SelectDefaultPhase();
                }
            }
        }

        private bool _isPhaseAEnabled;

        public bool IsPhaseAEnabled
        {
            get
            {
                return this._isPhaseAEnabled;
            }
            set
            {
                if (this._isPhaseAEnabled != value)
                {
                    this._isPhaseAEnabled = value;
                    this.RaisePropertyChanged("IsPhaseAEnabled");
                }
            }
        }

        private bool _isPhaseBEnabled;

        public bool IsPhaseBEnabled
        {
            get
            {
                return this._isPhaseBEnabled;
            }
            set
            {
                if (this._isPhaseBEnabled != value)
                {
                    this._isPhaseBEnabled = value;
                    this.RaisePropertyChanged("IsPhaseBEnabled");
                }
            }
        }

        private bool _isPhaseCEnabled;

        public bool IsPhaseCEnabled
        {
            get
            {
                return this._isPhaseCEnabled;
            }
            set
            {
                if (this._isPhaseCEnabled != value)
                {
                    this._isPhaseCEnabled = value;
                    this.RaisePropertyChanged("IsPhaseCEnabled");
                }
            }
        }

        public RelayCommand CancelBodeVerificationCommand { get; private set; }

        public RelayCommand StopBodeVerificationCommand { get; private set; }

        /// <summary>
        /// All three phases start enabled before the model is assigned. SelectDefaultPhase has to
        /// run after the Model assignment because it writes into _model; with IsDC still false it
        /// selects phase A. The handler for saved tuning-wizard settings is attached here, so the
        /// enabled state is recomputed each time those settings are saved.
        /// </summary>
        public CurrentBodeVerificationPageVM()
            : base()
        {
            this._BodeVerificationCommand = new CurrentBodeVerificationCommand();

            this._isPhaseAEnabled = true;
            this._isPhaseBEnabled = true;
            this._isPhaseCEnabled = true;

            this.Model = new CurrentBodeVerificationPageModel();

            this.TunerPageID = TunerPageModelID.CurrentBodeVerification;
            this.PropertyNames = new List<string>() { "CurrentLevel", "StartFrequency", "EndFrequency", "NumberOfPoints" };
            this.SelectDefaultPhase();
            this.CancelBodeVerificationCommand = new RelayCommand(this.CancelBodeVerification);
            this.StopBodeVerificationCommand = new RelayCommand(this.StopBodeVerification);
            this.UpdatePageEnabled();
            EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.SettingsSavedEvent += this.TuningWizardToolSettings_SettingsSavedEvent;
        }

        /// <summary>
        /// Charts are redrawn only when the page itself has just become current. Motor type and
        /// frequency limit are re-read on every call.
        /// </summary>
        public override void GetDriveData(UpdateSource source)
        {
            if (this.IsCurrentPage && source == UpdateSource.CurrentPageChanged)
            {
                this.RefreshCharts(true);
            }
            this.CheckMotorType();
            this.CalculateMaxValidFrequency();
        }

        /// <summary>
        /// After plants are loaded from a file while the page is idle, selecting at least one
        /// velocity-identified current plant makes the page call OnApplyEnded once and clear
        /// IsIdle.
        /// </summary>
        private void ControllerAndPlantChanged(object sender, EventArgs e)
        {
            this.RefreshCharts(true);
            if (this.GenericModel.PlantsChangingByFileLoading && this.IsIdle)
            {
                if (this.TunerToolModel.ParamsModel.GetSelectedCurrentPlantsNumber(CurrentPlantIdentType.Velocity) > 0)
                {
                    this.IsIdle = false;
                    this.OnApplyEnded();
                }
            }
        }

        /// <summary>
        /// IsDC is set before IsStepper, and each setter calls SelectDefaultPhase. The stepper flag
        /// stays false when IsFlute is set, even for a stepper motor type.
        /// </summary>
        private void CheckMotorType()
        {
            int motorType = this.ToolModel.GetBestParamValueAsInteger("CA[28]");
            this.IsDC = MotorTypeHelper.IsDCMotor(motorType);
            this.IsStepper = MotorTypeHelper.IsStepperMotor(motorType) && !this.IsFlute;
        }

        /// <summary>
        /// Only sets a phase to true and never clears the others. A DC motor therefore adds phase B
        /// to whatever was already selected.
        /// </summary>
        private void SelectDefaultPhase()
        {
            if (this.IsDC)
            {
                this._model.PhaseB = true;
            }
            else
            {
                this._model.PhaseA = true;
            }
        }

        /// <summary>
        /// Ignored unless the page is current, the tool is visible and the change was not made by
        /// the tool itself. Only the motor type parameter and "TS" are acted on.
        /// </summary>
        protected override void ParamUpdated(ParameterChangedEventArgs args)
        {
            if (!this.IsCurrentPage || !this.ToolModel.Visible || this.ToolModel.ParamChangingByTool)
            {
                return;
            }

            switch (args.FullName)
            {
                case "CA[28]":
                    this.CheckMotorType();
                    break;
                case "TS":
                    this.CalculateMaxValidFrequency();
                    break;
                default: break;
            }
        }

        private void RegisterModelEvents()
        {
            this.Model.PropertyChanged += this.Model_PropertyChanged;
            this._model.FrequencyExperimentSucceeded += this.Model_FrequencyExperimentSucceeded;
            this._model.ExperimentCompleted += this.Model_ExperimentCompleted;
            this._model.CancelFrequencyLimitChanged += Model_CancelFrequencyLimitChanged;
        }

        private void UnRegisterModelEvents()
        {
            this.Model.PropertyChanged -= this.Model_PropertyChanged;
            this._model.FrequencyExperimentSucceeded -= this.Model_FrequencyExperimentSucceeded;
            this._model.ExperimentCompleted -= this.Model_ExperimentCompleted;
            this._model.CancelFrequencyLimitChanged -= Model_CancelFrequencyLimitChanged;
        }

        /// <summary>
        /// The emergency-stop handler is subscribed only while the model reports motion and is
        /// unsubscribed when motion ends. This way EmergencyStop only fires during a run.
        /// </summary>
        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "PhaseA":
                case "PhaseB":
                case "PhaseC":
                    this.RaisePropertyChanged("HasCheckedPhase");
                    break;
                case "ShowDesign":
                    this.RefreshCharts(true);
                    break;
                case "IsInMotion":
                    if (this._model.IsInMotion)
                    {
                        EmergencyStopEventData.Subscribe(this.EmergencyStop);
                    }
                    else
                    {
                        EmergencyStopEventData.Unsubscribe(this.EmergencyStop);
                    }
                    break;
                default: break;
            }
        }

        private void Model_FrequencyExperimentSucceeded(object sender, EventArgs e)
        {
            this.RefreshCharts(true);
        }

        /// <summary>
        /// Fired when the cancel-frequency-limit option changes. The cap is recomputed only for the
        /// visible page; other pages pick it up in GetDriveData.
        /// </summary>
        void Model_CancelFrequencyLimitChanged(object sender, EventArgs e)
        {
            if (IsCurrentPage)
                CalculateMaxValidFrequency();
        }

        /// <summary>
        /// Performs the apply-ended step once per idle period by clearing IsIdle first; a second
        /// completion event while not idle does nothing.
        /// </summary>
        private void Model_ExperimentCompleted(object sender, EventArgs e)
        {
            if (this.IsIdle)
            {
                this.IsIdle = false;
                this.OnApplyEnded();
            }
        }

        /// <summary>
        /// Aborts with the stopping flag set and then ends the model, the same sequence used when
        /// the user confirms stopping in CheckIfExperimentRunning.
        /// </summary>
        private void EmergencyStop(EmergencyStopEventData sender)
        {
            this.StopBodeVerification();
            this._model.End();
        }

        /// <summary>
        /// Converts the sample time from microseconds to seconds and takes 0.8 of the Nyquist
        /// frequency. For example, ts = 100 gives 0.8 / (2 × 100e-6) = 4000, and ts = 50 gives
        /// 8000. The result is capped at 4000 unless the cancel-frequency-limitation setting is on,
        /// in which case it is used as is.
        /// </summary>
        private void CalculateMaxValidFrequency()
        {
            // Max velocity loop valid frequency is 0.8xNyquist
            int ts = TunerParamsModel.GetSampleTime(Loop.Velocity, this.ToolModel.SelectedDrive);
            bool cancelFreqLimit = EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.CancelFrequencyLimitation;
            double valueA = 0.8 / (2 * ts * 1e-6);
            double valueB = 4000;

            if(cancelFreqLimit)
                this._model.MaxValidFrequency = System.Convert.ToSingle(valueA);
            else
                this._model.MaxValidFrequency = System.Convert.ToSingle(Math.Min(valueA, valueB));
        }

        /// <summary>
        /// Differs from CancelBodeVerification only in marking the model as stopping before Abort.
        /// </summary>
        private void StopBodeVerification()
        {
            this._model.IsStopping = true;
            this._model.Abort();
        }

        private void CancelBodeVerification()
        {
            this._model.Abort();
        }

        /// <summary>
        /// Check if calculation is in progress.
        /// </summary>
        public override bool CanDeactivate()
        {
            return !this.CheckIfExperimentRunning();
        }

        /// <summary>
        /// The model's ToolModel reference is updated first. Then the tree-selection veto and the
        /// controller/plant handler are moved from the old tool model to the new one, using the
        /// first tree selection model in each.
        /// </summary>
        protected override void OnToolModelChange(ParametersToolModelWithPages oldValue)
        {
            base.OnToolModelChange(oldValue);
            // update model tool model reference 
            this.Model.ToolModel = this.TunerToolModel;
            if (oldValue != null)
            {
                oldValue.TreeSelectionModels[0].TreeNodeSelectionChanging -= this.Target_TreeNodeSelectionChanging;
                (oldValue as TunerToolModel).GenericModel.CurrentControllerAndPlantChangedEvent -= ControllerAndPlantChanged;                
            }
            this.ToolModel.TreeSelectionModels[0].TreeNodeSelectionChanging += this.Target_TreeNodeSelectionChanging;
            this.TunerToolModel.GenericModel.CurrentControllerAndPlantChangedEvent += ControllerAndPlantChanged;
        }

        /// <summary>
        /// Moves the disconnect veto to the newly selected drive, so a drive cannot be disconnected
        /// while an experiment is running unless the user agrees to stop it.
        /// </summary>
        protected override void ToolModel_SelectedTargetChanged(object sender, TargetSelectionEventArgs eventArgs)
        {
            base.ToolModel_SelectedTargetChanged(sender, eventArgs);
            var previousDrive = eventArgs.OldTarget as SingleAxisTargetModel;
            if (previousDrive != null)
            {
                previousDrive.TargetDisconnecting -= this.SelectedDrive_TargetDisconnecting;
            }
            if (this.ToolModel.SelectedDrive != null)
            {
                this.ToolModel.SelectedDrive.TargetDisconnecting += this.SelectedDrive_TargetDisconnecting;
            }
        }
        
        private void SelectedDrive_TargetDisconnecting(object sender, CancelEventArgs e)
        {
            e.Cancel = this.CheckIfExperimentRunning();
        }

        /// <summary>
        /// InitEndedEvent shares the axis-control handler, so the enabled state is recomputed once
        /// configuration has finished initialising.
        /// </summary>
        public override void RegisterConfigModelEvents(ApplicationConfigModel configModel)
        {
            base.RegisterConfigModelEvents(configModel);
            configModel.AxisControlConfigChangedEvent += this.ConfigModel_AxisControlConfigChanged;
            configModel.AxisIdentityChangedEvent += this.ConfigModel_AxisIdentityChangedEvent;
            configModel.FeedbackConfigChangedEvent += this.ConfigModel_FeedbackConfigChangedEvent;
            configModel.InitEndedEvent += this.ConfigModel_AxisControlConfigChanged;
        }

        public override void UnregisterConfigModelEvents(ApplicationConfigModel configModel)
        {
            base.UnregisterConfigModelEvents(configModel);
            configModel.AxisControlConfigChangedEvent -= this.ConfigModel_AxisControlConfigChanged;
            configModel.AxisIdentityChangedEvent -= this.ConfigModel_AxisIdentityChangedEvent;
            configModel.FeedbackConfigChangedEvent -= this.ConfigModel_FeedbackConfigChangedEvent;
            configModel.InitEndedEvent -= this.ConfigModel_AxisControlConfigChanged;
        }

        private void ConfigModel_FeedbackConfigChangedEvent(object sender, EventArgs e)
        {
            this.UpdatePageEnabled();
        }

        private void ConfigModel_AxisIdentityChangedEvent(object sender, EventArgs e)
        {
            this.UpdatePageEnabled();
        }

        private void ConfigModel_AxisControlConfigChanged(object sender, EventArgs e)
        {
            this.UpdatePageEnabled();
        }

        /// <summary>
        /// The page is shown only if the view-Bode-verification setting is on. It is then disabled
        /// only for the exact combination Position control, AxisObjectUsedAsXorTheta identity and
        /// incremental encoder as primary feedback; any one of these differing, or a null
        /// ConfigModel, keeps it enabled.
        /// </summary>
        private void UpdatePageEnabled()
        {
            this.Enabled = EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.VelocityBodeVerificationSettings.ViewBodeVerification &&
                (this.ConfigModel == null || this.ConfigModel.AxisControlConfig != AxisControlEnum.Position
                    || this.ConfigModel.AxisIdentity != AxisIdentityEnum.AxisObjectUsedAsXorTheta
                    || this.ConfigModel.FeedbackConfig != FeedbackEnum.INCREMENTAL_ENCODER_AS_PRIMARY);
        }

        private void TuningWizardToolSettings_SettingsSavedEvent(object sender, EventArgs e)
        {
            this.UpdatePageEnabled();
        }

        private void Target_TreeNodeSelectionChanging(object sender, TreeNodeModelCancelEventArgs e)
        {
            e.Cancel = this.CheckIfExperimentRunning();
        }

        public override bool CanLeavePage()
        {
            bool experimentRunning = CheckIfExperimentRunning();
            return !experimentRunning;
        }

        /// <summary>
        /// Returns false at once when nothing is running. Otherwise the user is asked whether to
        /// stop. On Yes, IsRunning is checked again, because the run may have ended while the
        /// dialog was open, and then the run is stopped and ended, returning false. On No, the
        /// current IsRunning is returned. Callers use a true result to veto leaving the page,
        /// changing tree node or disconnecting.
        /// </summary>
        private bool CheckIfExperimentRunning()
        {
            bool experimentRunning = false;
            if (this._model != null && this._model.IsRunning)
            {
                if (MessagePanel.ShowWarningMessagePanel(
                    Properties.Resources.VerificationExperimentInProgressCaption,
                    Properties.Resources.VerificationExperimentInProgress,
                    System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                {
                    if (this._model.IsRunning)
                    {
                        this.StopBodeVerification();
                        this._model.End();
                    }
                }
                else
                {
                    experimentRunning = this._model.IsRunning;
                }
            }

            return experimentRunning;
        }
    }
}
