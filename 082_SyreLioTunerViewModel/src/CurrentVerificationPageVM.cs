/*
 * Runs the current-loop verification page: it mirrors the drive's current-loop gains and limits
 * into a CurrentVerificationPageModel, starts a step-response or sine experiment, and plots the
 * recorded step response. Drive parameter changes arrive through ParamUpdated and GetDriveData and
 * are copied into the model. Model edits go back out through model_ParameterChanged. Firmware
 * version (CheckVersion) and motor type (CheckMotorType) decide whether the page is online, which
 * modes are allowed and which phases can be picked. IsRunState follows the sine test's running
 * flag, and page leave, target disconnect, reset, tree navigation, motor-off and emergency-stop
 * events all stop a running test through StopTestCommand.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;

using GalaSoft.MvvmLight.Command;

using Common.Logging;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Core.Model;
using SyreLio.Core.Base;
using SyreLio.Core.UI.Tree;
using SyreLio.Tuner.Command.CurrentLoop;
using SyreLio.Tuner.CurrentPageModel.Model;
using SyreLio.Tuner.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Workspace.Model;
using SyreLio.Controller.Command;
using SyreLio.Recorder.Model;
using SyreLio.Settings.Model.Tuner;
using DraleLix.Common.EASComponents.Recording;
using System.Windows.Forms;

using SyreLio.Tuner.ViewModel.Properties;
using SyreLio.ErrorProcessing;
using SyreLio.Core.Base.Strings;

namespace SyreLio.Tuner.ViewModel
{
    public class CurrentVerificationPageVM : CurrentBaseVM
    {
        static readonly ILog log = LogManager.GetLogger(typeof(CurrentVerificationPageVM));
        #region Members
        /// <summary>
        /// True when the selected target's main firmware version is below the serial-polling
        /// version; in that case the model is taken offline and, if it is online,
        /// SelectDefaultPhases forces sine mode. Set only by CheckVersion.
        /// </summary>
        bool _isOldVersion;
        /// <summary>
        /// True when the firmware is at least the version that allows XP changes with the motor on;
        /// XPCommandsEnabled uses it to keep XP commands enabled while a test runs.
        /// </summary>
        bool _isXPChangeOKVersion;
        /// <summary>
        /// Low three bits of CA[28] as last seen by CheckMotorType; a change in this value triggers
        /// the phase and step-limit recalculation.
        /// </summary>
        MotorTypeEnum _motorType;
        CurrentVerificationPageModel _model;
        RelayCommand _runTestCommand;
        ICommand _runSineTest;
        ICommand _stopTestCommand;
        RelayCommand _changeRunButtonStateCommand;
        bool _isRunState;

        bool _isRunHeld;
        bool _phaseAEnabled;
        bool _phaseBEnabled;
        bool _phaseCEnabled;
        bool _stepModeEnabled, _sineModeEnabled;
        /// <summary>
        /// Cleared on the first OnPageEnter so step limits are computed once on first entry; later
        /// changes arrive through CL[1] updates.
        /// </summary>
        bool firstTimeInPage = true;
        #endregion //Members

        #region Properties

        public override CurrentBasePageModel Model
        {
            get
            {
                return _model;
            }
            // Moves the five model event handlers from the old model to the new one, so only one
            // model drives this view model at a time. A value that is not a
            // CurrentVerificationPageModel leaves _model null, and OnModelChanged then skips the
            // frequency calculation.
            set
            {
                if (_model != null)
                {
                    _model.ParameterChanged -= model_ParameterChanged;
                    _model.VerificationDoneEvent -= VerificationDone;
                    _model.IsOnlineChangedEvent -= Model_IsOnlineChanged;
                    _model.SineTestParamChangedEvent -= SineTestParamChanged;
                    _model.IsInMotionChangedEvent -= Model_IsInMotionChangedEvent;
                }
                _model = value as CurrentVerificationPageModel;
                if (_model != null)
                {
                    _model.ParameterChanged += model_ParameterChanged;
                    _model.VerificationDoneEvent += VerificationDone;
                    _model.IsOnlineChangedEvent += Model_IsOnlineChanged;
                    _model.SineTestParamChangedEvent += SineTestParamChanged;
                    _model.IsInMotionChangedEvent += Model_IsInMotionChangedEvent;
                }
                OnModelChanged();
                RaisePropertyChanged("Model");
            }
        }

        public RelayCommand RunTestCommand
        {
            get
            {
                return _runTestCommand;
            }
            set
            {
                _runTestCommand = value;
                RaisePropertyChanged("RunTestCommand");
            }
        }

        public ICommand RunSineTest
        {
            get
            {
                return _runSineTest;
            }
            set
            {
                _runSineTest = value;
                RaisePropertyChanged("RunSineTest");
            }
        }

        public ICommand StopTestCommand
        {
            get { return _stopTestCommand; }
            set
            {
                _stopTestCommand = value;
                RaisePropertyChanged("StopTestCommand");
            }
        }

        public RelayCommand ChangeRunButtonStateCommand
        {
            get
            {
                return _changeRunButtonStateCommand;
            }
            set
            {
                _changeRunButtonStateCommand = value;
                RaisePropertyChanged("ChangeRunButtonStateCommand");
            }
        }

        public bool IsRunState
        {
            get
            {
                return _isRunState;
            }
            // Raises the four derived enable flags as well, because they all read IsRunState and
            // the view would otherwise not re-evaluate them.
            set
            {
                _isRunState = value;
                RaisePropertyChanged("IsRunState");
                RaisePropertyChanged("StepEnabled");
                RaisePropertyChanged("SineEnabled");
                RaisePropertyChanged("XPCommandsEnabled");
                RaisePropertyChanged("USCommandsEnabled");
            }
        }

        public bool IsRunHeld
        {
            get
            {
                return _isRunHeld;
            }
            set
            {
                _isRunHeld = value;
                RaisePropertyChanged("IsRunHeld");
            }
        }

        public bool PhaseAEnabled
        {
            get
            {
                return _phaseAEnabled;
            }
            set
            {
                _phaseAEnabled = value;
                RaisePropertyChanged("PhaseAEnabled");
            }
        }

        public bool PhaseBEnabled
        {
            get
            {
                return _phaseBEnabled;
            }
            set
            {
                _phaseBEnabled = value;
                RaisePropertyChanged("PhaseBEnabled");
            }
        }

        public bool PhaseCEnabled
        {
            get
            {
                return _phaseCEnabled;
            }
            set
            {
                _phaseCEnabled = value;
                RaisePropertyChanged("PhaseCEnabled");
            }
        }

        public bool StepModeEnabled
        {
            get
            {
                return _stepModeEnabled;
            }
            // Raises only StepEnabled, the derived flag the view binds to, and only on an actual
            // change.
            set
            {
                if (_stepModeEnabled != value)
                {
                    _stepModeEnabled = value;
                    RaisePropertyChanged("StepEnabled");
                }
            }
        }
        public bool SineModeEnabled
        {
            get
            {
                return _sineModeEnabled;
            }
            set
            {
                if (_sineModeEnabled != value)
                {
                    _sineModeEnabled = value;
                    RaisePropertyChanged("SineEnabled");
                }
            }
        }
        /// <summary>
        /// Step mode is offered only when allowed and no test is running; SineEnabled follows the
        /// same rule for sine mode.
        /// </summary>
        public bool StepEnabled
        {
            get
            {
                return StepModeEnabled && !IsRunState;
            }
        }
        public bool SineEnabled
        {
            get
            {
                return SineModeEnabled && !IsRunState;
            }
        }

        public bool XPCommandsEnabled
        {
            // Needs a connection. While a test runs, it also needs firmware that allows XP changes
            // with the motor on; for example, connected and running on older firmware gives false,
            // and connected and idle gives true.
            get
            {
                if (IsConnected)
                {
                    if (IsRunState && !_isXPChangeOKVersion)
                        return false;

                    return true;
                }

                return false;
            }
        }

        public bool USCommandsEnabled
        {
            // Unlike XP commands, US commands are blocked during any running test regardless of
            // firmware.
            get
            {
                if (IsConnected)
                {
                    if (IsRunState)
                        return false;

                    return true;
                }

                return false;
            }
        }
        #endregion //Properties

        #region Constructor

        /// <summary>
        /// Subscribes to the new model directly instead of through the Model setter, so
        /// OnModelChanged is not called here. CheckVersion(true) forces the online/offline reset
        /// before SelectDefaultPhases reads IsOnline.
        /// </summary>
        public CurrentVerificationPageVM()
        {
            _stepModeEnabled = true;
            _sineModeEnabled = true;
            TunerPageID = TunerPageModelID.CurrentVerification;

            _model = new CurrentVerificationPageModel();
            _model.ParameterChanged += new ParameterChangedEventHandler(model_ParameterChanged);
            _model.VerificationDoneEvent += VerificationDone;
            _model.IsOnlineChangedEvent += Model_IsOnlineChanged;
            _model.SineTestParamChangedEvent += SineTestParamChanged;
            _model.IsInMotionChangedEvent += new EventHandler(Model_IsInMotionChangedEvent);

            RunTestCommand = new RelayCommand(RunTestCommandExec);
            ChangeRunButtonStateCommand = new RelayCommand(ChangeRunButtonStateExec);
            RunSineTest = new SineTestCommand();
            StopTestCommand = CommandRepository.Instance.GetCommand(typeof(StopTestCommand));

            CheckVersion(true);
            SelectDefaultPhases();

            //register changes in the model
            PropertyNames = new List<string>()
            {
                 "ControllerGain",
                 "ControllerZero",
                 "StepMinValue",
                 "StepMaxValue",
                 "Frequency",
                 "PreFilter",
                 "SlopeLimit"
            };
        }

        /// <summary>
        /// The emergency-stop handler is attached only while the model reports motion, so an
        /// emergency stop outside an experiment does not execute StopTestCommand.
        /// </summary>
        private void Model_IsInMotionChangedEvent(object sender, EventArgs e)
        {
            if (_model.IsInMotion)
            {
                EmergencyStopEventData.Subscribe(EmergencyStop);
            }
            else
            {
                EmergencyStopEventData.Unsubscribe(EmergencyStop);
            }
        }

        private void EmergencyStop(EmergencyStopEventData sender)
        {
            StopTestCommand.Execute(Model);
        }

        private void OnModelChanged()
        {
            if (_model != null)
            {
                CalculateMaxValidFrequency();
            }
        }

        /// <summary>
        /// Most parameters are handled only while this page is current. CL[1] is handled on every
        /// page so the step limits stay in step with the current limit.
        /// </summary>
        protected override void ParamUpdated(ParameterChangedEventArgs args)
        {
            if (IsCurrentPage)
            {
                switch (args.FullName)
                {
                    case "TS":
                        CalculateMaxValidFrequency();
                        // The controller sample time uses the current-loop sample time, while the
                        // frequency limit above is computed from the velocity-loop sample time.
                        GenericModel.Controller.SampleTime = TunerParamsModel.GetSampleTime(Loop.Current, ToolModel.SelectedDrive);

                        break;
                    case "MO":
                        // Stops a running test when the motor is reported off; the value is cast
                        // directly, so NewValue must be a MotorTurnOffEnumGallerex.
                        if (((MotorTurnOffEnumGallerex)args.NewValue == MotorTurnOffEnumGallerex.Off) && (IsRunState))
                        {
                            StopTestCommand.Execute(Model);
                        }

                        break;
                    case "CA[28]":
                        CheckMotorType(false);
                        break;
                    case "KP[1]":
                        _model.ControllerGain = Convert.ToDouble(args.NewValue);
                        break;
                    case "KI[1]":
                        _model.ControllerZero = Convert.ToDouble(args.NewValue);
                        break;
                    case "XP[5]":
                        _model.SlopeLimit = Convert.ToInt32(args.NewValue);
                        break;
                    case "XP[6]":
                        _model.PreFilter = Convert.ToInt32(args.NewValue);
                        break;
                    case "US[1]":
                        _model.PWMLimit = Convert.ToInt32(args.NewValue);
                        break;
                    case "US[2]":
                        _model.IntegralLimit = Convert.ToInt32(args.NewValue);
                        break;
                }
            }

            if (args.FullName.Equals("CL[1]"))
            {
                CalculateStepValues();
            }
        }

        /// <summary>
        /// Limits the sine frequency to 80 percent of the Nyquist frequency of the velocity-loop
        /// sample time. The sample time is treated as microseconds: Ts = 50 gives 0.8 / (2 * 50e-6)
        /// = 8000 Hz. Ts = 200 gives 2000 Hz. Unless the CancelFrequencyLimitation setting is on,
        /// the result is also capped at 4000 Hz, so the 8000 Hz case becomes 4000. A target that is
        /// not a SingleAxisTargetModel passes null to GetSampleTime.
        /// </summary>
        void CalculateMaxValidFrequency()
        {
            SingleAxisTargetModel axisTarget = null;
            if (ToolModel != null && ToolModel.SelectedTarget is SingleAxisTargetModel)
            {
                axisTarget = ToolModel.SelectedTarget as SingleAxisTargetModel;
            }
            int Ts = TunerParamsModel.GetSampleTime(Loop.Velocity, axisTarget);

            bool CancelFrequencyLimitation = EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.CancelFrequencyLimitation;

            double nyquistLimit;
            if (CancelFrequencyLimitation)
            {
                nyquistLimit = 0.8 / (2 * Ts * 0.000001);
                _model.MaxValidFrequency = nyquistLimit;
            }
            else
            {
                nyquistLimit = 0.8 / (2 * Ts * 0.000001);
                _model.MaxValidFrequency = Math.Min(nyquistLimit, 4000d);
            }
        }

        /// <summary>
        /// A connection change can alter which commands are allowed, the CL[1] value and the
        /// firmware version, so all three are refreshed here.
        /// </summary>
        protected override void OnConnectedChanged()
        {
            base.OnConnectedChanged();

            RaisePropertyChanged("XPCommandsEnabled");
            RaisePropertyChanged("USCommandsEnabled");

            CalculateStepValues();

            CheckVersion(false);
        }
        #endregion //Constructor

        #region Member Overrides

        #region Target handling
        /// <summary>
        /// Register and UnRegister bracket bulk model updates so that model events raised by those
        /// writes are not handled, and so not passed back to the drive through
        /// model_ParameterChanged.
        /// </summary>
        void RegisterModelEvents()
        {
            _model.ParameterChanged += model_ParameterChanged;
            _model.CancelFrequencyLimitChanged += model_CancelFrequencyLimitChanged;
        }
        void UnRegisterModelEvents()
        {
            _model.ParameterChanged -= model_ParameterChanged;
            _model.CancelFrequencyLimitChanged -= model_CancelFrequencyLimitChanged;
        }

        #region IDriveSynchronizable Members
        /// <summary>
        /// Handlers are detached while the six drive values are copied into the model and
        /// reattached afterwards. Version and motor type are then re-checked, and the frequency
        /// limit is recomputed for the possibly new sample time.
        /// </summary>
        public override void GetDriveData(UpdateSource source)
        {
            UnRegisterModelEvents();

            GenericModel.Controller.SampleTime = TunerParamsModel.GetSampleTime(Loop.Current, ToolModel.SelectedDrive);

            _model.ControllerGain = (double)ToolModel.GetBestParamValueAsFloat("KP[1]");
            _model.ControllerZero = (double)ToolModel.GetBestParamValueAsFloat("KI[1]");

            _model.SlopeLimit = ToolModel.GetBestParamValueAsInteger("XP[5]");
            _model.PreFilter = ToolModel.GetBestParamValueAsInteger("XP[6]");

            _model.PWMLimit = ToolModel.GetBestParamValueAsInteger("US[1]");
            _model.IntegralLimit = ToolModel.GetBestParamValueAsInteger("US[2]");

            RegisterModelEvents();

            CheckVersion(false);

            CheckMotorType(false);

            CalculateMaxValidFrequency();
        }
        #endregion

        #endregion

        /// <summary>
        /// Moves the disconnect-veto handler from the previous single-axis target to the newly
        /// selected drive.
        /// </summary>
        protected override void ToolModel_SelectedTargetChanged(object sender, TargetSelectionEventArgs eventArgs)
        {
            base.ToolModel_SelectedTargetChanged(sender, eventArgs);

            SingleAxisTargetModel oldTarget = eventArgs.OldTarget as SingleAxisTargetModel;

            if (oldTarget != null)
                oldTarget.TargetDisconnecting -= SelectedDrive_TargetDisconnecting;

            if (ToolModel.SelectedDrive != null)
                ToolModel.SelectedDrive.TargetDisconnecting += SelectedDrive_TargetDisconnecting;
        }

        /// <summary>
        /// Setting Cancel vetoes the disconnect while the user chooses to keep a running
        /// experiment.
        /// </summary>
        void SelectedDrive_TargetDisconnecting(object sender, CancelEventArgs e)
        {
            e.Cancel = CheckIfExperimentRunning();
        }

        public override bool CanDeactivate()
        {
            return !CheckIfExperimentRunning();
        }

        public override bool CanLeavePage()
        {
            // If the STOP button enabled - show warning, and abort deactivation.
            return !CheckIfExperimentRunning();
        }

        /// <summary>
        /// Returns true when leaving should be blocked. If nothing runs, it returns false. If a
        /// test runs and the user answers Yes, the test is stopped and false is returned. If the
        /// user answers No, it returns IsRunState, which stays true unless the test ended while the
        /// dialog was open.
        /// </summary>
        bool CheckIfExperimentRunning()
        {
            // If the STOP button enabled - show warning, and abort deactivation.
            bool enableDeactivation = false;
            if (IsRunState)
            {
                if (MessagePanel.ShowWarningMessagePanel(
                    Resources.VerificationExperimentInProgressCaption,
                    Resources.VerificationExperimentInProgress, MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    // Checked again because the test may have finished while the warning was
                    // shown.
                    if (IsRunState)
                        StopTestCommand.Execute(Model);
                }
                else
                {
                    enableDeactivation = IsRunState;
                }
            }

            return enableDeactivation;
        }

        /// <summary>
        /// Stop test if any of them is runing
        /// </summary>
        public override void StopRecording()
        {
            if (IsRunState)
            {
                StopTestCommand.Execute(Model);
            }
        }

        /// <summary>
        /// Builds step limits as multiples of CL[1]. With experiment level 1.0, offset 0.2 and
        /// CL[1] = 10, a DC motor gets max 10 and min -10. Other motors shift both by the offset:
        /// max (1.0 + 0.2) * 10 = 12 and min (-1.0 + 0.2) * 10 = -8.
        /// </summary>
        private void CalculateStepValues()
        {
            StepResponseTestSettings srtSettings = EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.StepResponseTestSettings;

            double absExperimentLevel = srtSettings.CurrentExperimentLevel;
            double absOffsetLevel = srtSettings.CurrentOffsetLevel;

            bool isDCMotor = MotorTypeHelper.IsDCMotor(ToolModel.GetBestParamValueAsInteger("CA[28]"));

            _model.CL1 = ToolModel.GetBestParamValueAsDouble("CL[1]");
            _model.StepMaxValue = (isDCMotor ? absExperimentLevel : absExperimentLevel + absOffsetLevel) * _model.CL1;
            _model.StepMinValue = (isDCMotor ? -absExperimentLevel : -absExperimentLevel + absOffsetLevel) * _model.CL1;
        }

        /// <summary>
        /// Reads firmware version flags only when a single-axis target with a known main version is
        /// selected; otherwise the firmware counts as not old. The model is reset only when the
        /// old-format flag flips or on load. Sine mode is cleared, IsOnline is set to the opposite
        /// of the old-format flag, and step mode is re-enabled for newer firmware.
        /// </summary>
        private void CheckVersion(bool onLoad = false)
        {
            bool firmwareIsOldFormat = false;
            if (ToolModel != null && ToolModel.SelectedTarget != null && ToolModel.SelectedTarget is SingleAxisTargetModel && (ToolModel.SelectedTarget as SingleAxisTargetModel).FirmwareMainVersion != null)
            {
                firmwareIsOldFormat = (ToolModel.SelectedTarget as SingleAxisTargetModel).FirmwareMainVersion < NotationConventions.SerialDataPollingFirmwareVersion;
                _isXPChangeOKVersion = (ToolModel.SelectedTarget as SingleAxisTargetModel).FirmwareMainVersion >= NotationConventions.KVXPChangeMotorOnFirmwareVersion;
                RaisePropertyChanged("XPCommandsEnabled");
            }

            if (_isOldVersion != firmwareIsOldFormat || onLoad)
            {
                _isOldVersion = firmwareIsOldFormat;
                _model.IsSinusMode = false;  // Reset
                _model.IsOnline = !_isOldVersion;
                if (!_isOldVersion)
                {
                    StepModeEnabled = true;
                }
            }
        }

        private void CheckMotorType(bool onLoad = false)
        {
            // The mask keeps only the low three bits of CA[28], so values 0 to 7 reach
            // MotorTypeEnum.
            MotorTypeEnum motorType = (MotorTypeEnum)(ToolModel.GetBestParamValueAsInteger("CA[28]") & 7);

            // onLoad forces the phase and step setup even when the masked value equals the stored
            // one, for example on a new tool model.
            if ((motorType != _motorType) || onLoad)
            {
                _motorType = motorType;
                EnablePhases();
                SelectDefaultPhases();
                CalculateStepValues();
            }
        }

        /// <summary>
        /// Sets which phase checkboxes are enabled for each motor type, and clears or sets model
        /// phases that become fixed. For tubular and synchronous motors, phase B is enabled and
        /// selected only when IsFlute is true. Motor types not listed leave the current flags
        /// unchanged.
        /// </summary>
        void EnablePhases()
        {
            switch (_motorType)
            {
                case MotorTypeEnum.LinearBrushless:
                case MotorTypeEnum.LinearDC:
                    PhaseAEnabled = false;
                    _model.PhaseA = false;
                    PhaseBEnabled = true;
                    PhaseCEnabled = false;
                    _model.PhaseC = false;
                    break;
                case MotorTypeEnum.BrushlessTubular:
                case MotorTypeEnum.Synchronous:
                    PhaseAEnabled = true;
                    PhaseBEnabled = IsFlute;
                    _model.PhaseB = IsFlute;
                    PhaseCEnabled = true;
                    break;
                case MotorTypeEnum.RotaryBrushless:
                case MotorTypeEnum.RotaryBrush:
                    PhaseAEnabled = true;
                    PhaseBEnabled = true;
                    PhaseCEnabled = true;
                    break;

            }
        }

        /// <summary>
        /// Online, only one default phase is set: B for a DC motor type, A otherwise; other phase
        /// selections are left as they are. Old firmware then disables step mode and switches the
        /// model to sine mode. Offline, step mode is enabled and all three phases are set to fixed
        /// values per motor type, matching the enable pattern in EnablePhases.
        /// </summary>
        void SelectDefaultPhases()
        {
            if (_model.IsOnline) //new
            {
                if (MotorTypeHelper.IsDCMotor((int)_motorType))
                {
                    _model.PhaseB = true;
                }
                else
                {
                    _model.PhaseA = true;
                }
                if (_isOldVersion == true)
                {
                    StepModeEnabled = false;
                    _model.IsSinusMode = true;
                }
                else
                {
                    StepModeEnabled = true;
                }
            }
            else // off line
            {
                StepModeEnabled = true;
                switch (_motorType)
                {
                    case MotorTypeEnum.LinearBrushless:
                    case MotorTypeEnum.LinearDC:
                        _model.PhaseA = false;
                        _model.PhaseB = true;
                        _model.PhaseC = false;
                        break;
                    case MotorTypeEnum.BrushlessTubular:
                    case MotorTypeEnum.Synchronous:
                        _model.PhaseA = true;
                        _model.PhaseB = false;
                        _model.PhaseC = true;
                        break;
                    case MotorTypeEnum.RotaryBrushless:
                    case MotorTypeEnum.RotaryBrush:
                        _model.PhaseA = true;
                        _model.PhaseB = true;
                        _model.PhaseC = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Moves the sine test's RunningChanged handler to the new generic model, so IsRunState
        /// always follows the active sine test, then lets the page model rebind too.
        /// </summary>
        protected override void OnGenericModelChanged(TunerGenericModel oldModel, TunerGenericModel newModel)
        {
            base.OnGenericModelChanged(oldModel, newModel);

            if (oldModel != null)
            {
                oldModel.SineTestModel.RunningChangedEvent -= RunningChanged;
            }

            if (newModel != null)
            {
                newModel.SineTestModel.RunningChangedEvent += RunningChanged;
            }

            _model.OnGenericModelChanged(oldModel, newModel);
        }
        #endregion // Member Overrides

        #region helpers

        /// <summary>
        /// Order matters. The handlers move to the new tool model before the page model receives it
        /// and refreshes its performance display. CheckVersion runs before CheckMotorType(true), so
        /// the forced phase setup in SelectDefaultPhases reads the updated IsOnline.
        /// </summary>
        protected override void OnToolModelChange(ParametersToolModelWithPages oldValue)
        {
            if (oldValue != null)
            {
                // Only the first tree selection model is watched, on both the old and the new tool
                // model.
                oldValue.TreeSelectionModels[0].TreeNodeSelectionChanging -= CurrentVerificationPageVM_TreeNodeSelectionChanging;

                if (oldValue is TunerToolModel)
                {
                    (oldValue as TunerToolModel).GenericModel.CurrentControllerAndPlantChangedEvent -= ControllerAndPlantChangedEvent;
                }
            }

            base.ToolModel.TreeSelectionModels[0].TreeNodeSelectionChanging += CurrentVerificationPageVM_TreeNodeSelectionChanging;
            // The model hears when controller or plant files selected changed.
            TunerToolModel.GenericModel.CurrentControllerAndPlantChangedEvent += ControllerAndPlantChangedEvent;
            _model.ToolModel = TunerToolModel;
            _model.RefreshAchievedPerfomance();
            CheckVersion(false);
            CheckMotorType(true);
            base.OnToolModelChange(oldValue);
        }

        /// <summary>
        /// A reset stops a running test; nothing happens when idle.
        /// </summary>
        protected override void ResetCalled(object sender, EventArgs e)
        {
            if (IsRunState)
            {
                StopTestCommand.Execute(Model);
            }
        }

        /// <summary>
        /// Navigating in the tree stops a running test; the selection change itself is not
        /// cancelled.
        /// </summary>
        void CurrentVerificationPageVM_TreeNodeSelectionChanging(object sender, TreeNodeModelCancelEventArgs e)
        {
            if (IsRunState)
            {
                StopTestCommand.Execute(Model);
            }
        }

        void model_CancelFrequencyLimitChanged(object sender, EventArgs e)
        {
            if (IsCurrentPage)
            {
                CalculateMaxValidFrequency();
            }
        }
        /// <summary>
        /// Forwards model edits to the drive parameter by full name; nothing is sent before a tool
        /// model is set.
        /// </summary>
        void model_ParameterChanged(string ChangedParamName, object value)
        {
            //set the param value, and take care of errors and multiple selection
            if (ToolModel == null)
            {
                return;
            }

            SafelyUpdateParamByFullName(ChangedParamName, value);
        }

        /// <summary>
        /// The phase defaults depend on IsOnline, so they are reapplied first. Going offline also
        /// turns off sine mode and disallows it.
        /// </summary>
        private void Model_IsOnlineChanged(object sender, EventArgs e)
        {
            SelectDefaultPhases();
            if (_model.IsOnline)
            {
                SineModeEnabled = true;
            }
            else
            {
                SineModeEnabled = false;
                _model.IsSinusMode = false;
            }
        }

        /// <summary>
        /// Online runs the sine test through the shared command. Offline creates a new
        /// step-response experiment command for each run.
        /// </summary>
        void RunTestCommandExec()
        {
            if (_model.IsOnline)
            {
                RunSineTest.Execute(Model);
            }
            else
            {
                //Step
                StepResponseExperimentCommand cmd = new StepResponseExperimentCommand();
                cmd.Execute(Model);
            }
        }

        /// <summary>
        /// When plants change through file loading, model handlers stay attached during the
        /// refresh; otherwise they are detached so refreshed model values are not written back.
        /// </summary>
        public void ControllerAndPlantChangedEvent(object sender, EventArgs e)
        {
            if (!GenericModel.PlantsChangingByFileLoading)
            {
                UnRegisterModelEvents();
            }

            _model.RefreshControllerPresentation();
            _model.RefreshAchievedPerfomance();

            if (!GenericModel.PlantsChangingByFileLoading)
            {
                RegisterModelEvents();
            }
        }
        
        public override void ChangedParamUpdated(object sender, ParameterChangedEventArgs args)
        {
            //if CL changed by external, update the step limits
            if (args.FullName == "CL[1]" && (args.NewValue != args.OldValue))
            {
                CalculateStepValues();
            }
        }

        public override void OnPageEnter()
        {
            base.OnPageEnter();

            if (firstTimeInPage)
            {
                firstTimeInPage = false;
                CalculateStepValues();
            }
        }

        /// <summary>
        /// Called when the model reports a finished verification; the result is drawn at once.
        /// </summary>
        void VerificationDone(object sender, EventArgs e)
        {
            IsIdle = false;
            PlotStepResponse();
        }

        /// <summary>
        /// Needs a time vector and a non-empty command vector, otherwise it reports an error and
        /// leaves both charts untouched. The first chart is cleared and filled with the command and
        /// each non-empty phase current. The second chart shows phase voltages only when the
        /// model's ShowPhaseVoltage is set; otherwise it is hidden. Each signal gets its own copy
        /// of the time vector and a range from its own minimum and maximum.
        /// </summary>
        void PlotStepResponse()
        {
            double[] time = _model.StepResponseModel.TimeVector;
            double[] currentCommand = _model.StepResponseModel.CurrentCommandVector;
            double[] currentPhaseA = _model.StepResponseModel.CurrentPhaseAVector;
            double[] currentPhaseB = _model.StepResponseModel.CurrentPhaseBVector;
            double[] currentPhaseC = _model.StepResponseModel.CurrentPhaseCVector;
            double[] voltageA = _model.StepResponseModel.CurrentVoltageAVector;
            double[] voltageB = _model.StepResponseModel.CurrentVoltageBVector;
            double[] voltageC = _model.StepResponseModel.CurrentVoltageCVector;

            if ((time == null) || (currentCommand == null) || (currentCommand.Length == 0))
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "PlotStepResponse");
                return;
            }

            RecorderToolModel recorder = Model.RecorderModel;

            ChartData chart = recorder.DispData.ChartDataList[0];

            // Clears the signals of a previous run so repeated runs do not stack curves.
            while (chart.SignalDisplayDataList.Count > 0)
            {
                chart.SignalDisplayDataList.RemoveAt(0);
            }
            //Chart settings
            chart.ChartPersistent.XAxisName = Resources.TimeSec;
            chart.ChartPersistent.YAxisName = Resources.Current_A;
            chart.ChartPersistent.XAxisScale = ScaleTypeGallerex.Linear;
            chart.ChartVolatile.ShowSignalNames = true;
            chart.ChartPersistent.ChartType = ChartType.Waves;

            SignalDisplayDataEx sddex;

            //Current Command
            sddex = new SignalDisplayDataEx();
            sddex.SignalData = new SignalData();
            sddex.SignalData.DataCollection.SetData(new List<double>(time), currentCommand.ToList());
            sddex.Name = Resources.CurrentCommand;
            sddex.LineColor = System.Drawing.Color.Green;
            double min = currentCommand.Min();
            double max = currentCommand.Max();
            sddex.SetSignalRange(min, max);
            chart.SignalDisplayDataList.Add(sddex);

            // PhaseA
            if (currentPhaseA != null && currentPhaseA.Length > 0)
            {
                sddex = new SignalDisplayDataEx();
                sddex.SignalData = new SignalData();
                sddex.SignalData.DataCollection.SetData(new List<double>(time), currentPhaseA.ToList());
                sddex.Name = Resources.PhaseA;
                sddex.LineColor = System.Drawing.Color.Black;
                min = currentPhaseA.Min();
                max = currentPhaseA.Max();
                sddex.SetSignalRange(min, max);
                chart.SignalDisplayDataList.Add(sddex);            
            }
            
            // PhaseB
            if (currentPhaseB != null && currentPhaseB.Length > 0)
            {
                sddex = new SignalDisplayDataEx();
                sddex.SignalData = new SignalData();
                sddex.SignalData.DataCollection.SetData(new List<double>(time), currentPhaseB.ToList());
                sddex.Name = Resources.PhaseB;
                sddex.LineColor = System.Drawing.Color.Red;
                min = currentPhaseB.Min();
                max = currentPhaseB.Max();
                sddex.SetSignalRange(min, max);
                chart.SignalDisplayDataList.Add(sddex);            
            }

            // PhaseC
            if (currentPhaseC != null && currentPhaseC.Length > 0)
            {
                sddex = new SignalDisplayDataEx();
                sddex.SignalData = new SignalData();
                sddex.SignalData.DataCollection.SetData(new List<double>(time), currentPhaseC.ToList());
                sddex.Name = Resources.PhaseC;
                sddex.LineColor = System.Drawing.Color.Blue;
                min = currentPhaseC.Min();
                max = currentPhaseC.Max();
                sddex.SetSignalRange(min, max);
                chart.SignalDisplayDataList.Add(sddex);            
            }
            
            ChartingHelper.SetChartDataLimits(chart, false, false);
            /* PhaseVoltage */
            ChartData chart1 = recorder.DispData.ChartDataList[1];

            // The second chart is hidden and left unchanged when voltages are not wanted.
            if (!(this.Model is CurrentVerificationPageModel) ||
               (this.Model as CurrentVerificationPageModel).ShowPhaseVoltage == false)
            {
                chart1.ChartVolatile.Visible = false;
                return;
            }
            chart1.ChartVolatile.Visible = true;

            while (chart1.SignalDisplayDataList.Count > 0)
            {
                chart1.SignalDisplayDataList.RemoveAt(0);
            }

            chart1.ChartPersistent.XAxisName = Resources.TimeSec;
            chart1.ChartPersistent.YAxisName = Resources.Voltage_PWM;
            chart1.ChartPersistent.XAxisScale = ScaleTypeGallerex.Linear;
            chart1.ChartVolatile.ShowSignalNames = true;
            chart1.ChartPersistent.ChartType = ChartType.Waves;

            //Phase A
            if (voltageA != null && voltageA.Length > 0)
            {
                sddex = new SignalDisplayDataEx();
                sddex.SignalData = new SignalData();
                sddex.SignalData.DataCollection.SetData(new List<double>(time), voltageA.ToList());
                sddex.Name = Resources.VoltageA;
                sddex.LineColor = System.Drawing.Color.Black;
                 min = voltageA.Min();
                 max = voltageA.Max();
                sddex.SetSignalRange(min, max);
                chart1.SignalDisplayDataList.Add(sddex);
            }
            //Phase B
            if (voltageB != null && voltageB.Length > 0)
            {
                sddex = new SignalDisplayDataEx();
                sddex.SignalData = new SignalData();
                sddex.SignalData.DataCollection.SetData(new List<double>(time), voltageB.ToList());
                sddex.Name = Resources.VoltageB;
                sddex.LineColor = System.Drawing.Color.Red;
                 min = voltageB.Min();
                 max = voltageB.Max();
                sddex.SetSignalRange(min, max);
                chart1.SignalDisplayDataList.Add(sddex);
            }
            //Phase C
            if (voltageC != null && voltageC.Length > 0)
            {
                sddex = new SignalDisplayDataEx();
                sddex.SignalData = new SignalData();
                sddex.SignalData.DataCollection.SetData(new List<double>(time), voltageC.ToList());
                sddex.Name = Resources.VoltageC;
                sddex.LineColor = System.Drawing.Color.Blue;
                min = voltageC.Min();
                max = voltageC.Max();
                sddex.SetSignalRange(min, max);
                chart1.SignalDisplayDataList.Add(sddex);
            }

            ChartingHelper.SetChartDataLimits(chart1, false, false);
        }

        /// <summary>
        /// Only a running online sine test is restarted when a sine parameter changes; the silent
        /// flag is cleared again as soon as the restart call returns.
        /// </summary>
        private void SineTestParamChanged(object sender, EventArgs e)
        {
            if (_model.SineTestModel.Running && _model.IsOnline)
            {
                // Do not record for SineTest restart caused by parameters change 
                _model.SilentExperimet = true;
                RunSineTest.Execute(Model);
                _model.SilentExperimet = false;
            }
        }

        /// <summary>
        /// Only the end of recording mode is handled; other property changes are ignored.
        /// </summary>
        void SelectedTarget_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "IsInRecordingMode":
                    if (Model.RecorderModel.SelectedTarget.IsInRecordingMode == false)
                    {
                        RecordingStopped();
                    }
                    break;
            }
        }

        /// <summary>
        /// The handler removes itself so it runs once per subscription. An invalid model skips the
        /// rerun, and the finally block clears the silent flag on every path, including exceptions.
        /// </summary>
        void RecordingStopped()
        {
            // Do not record for test restart caused by switch to RecorderPage
            _model.SilentExperimet = true;
            try
            {
                Model.RecorderModel.SelectedTarget.PropertyChanged -= SelectedTarget_PropertyChanged;
                if (!Model.IsValid)
                {
                    return;
                }
                RunTestCommand.Execute(_model);
            }
            finally
            {
                _model.SilentExperimet = false;
            }
        }


        /// <summary>
        /// Entering the run state saves the phase enable flags and disables all three, so phases
        /// cannot change mid-test. Leaving it restores the saved flags. IsIdle and IsDirty are
        /// cleared on every change.
        /// </summary>
        void RunningChanged(object sender, EventArgs e)
        {
            IsRunState = _model.SineTestModel.Running;
            IsIdle = false;
            IsDirty = false;
            if (IsRunState)
            {
                oldPhaseAEnabled = PhaseAEnabled;
                oldPhaseBEnabled = PhaseBEnabled;
                oldPhaseCEnabled = PhaseCEnabled;
                PhaseAEnabled = false;
                PhaseBEnabled = false;
                PhaseCEnabled = false;
            }
            else
            {
                PhaseAEnabled = oldPhaseAEnabled;
                PhaseBEnabled = oldPhaseBEnabled;
                PhaseCEnabled = oldPhaseCEnabled;
            }
        }

        /// <summary>
        /// Phase enable flags saved by RunningChanged when a test starts, restored when it stops.
        /// </summary>
        bool oldPhaseAEnabled;
        bool oldPhaseBEnabled;
        bool oldPhaseCEnabled;

        /// <summary>
        /// A single toggle button: it stops a running test, or otherwise starts one through
        /// RunTestCommand.
        /// </summary>
        void ChangeRunButtonStateExec()
        {
            if (IsRunState)
            {
                StopTestCommand.Execute(Model);
            }
            else
            {
                RunTestCommand.Execute(Model);
            }
        }
        #endregion // helpers

        #region IChartingViewModel
        /// <summary>
        /// Always true for this page.
        /// </summary>
        public override bool IsApplayToDrive { get { return true; } }
        #endregion



    }
}
