/*
 * Backs the current-loop verification page. It holds the step and sine test settings and keeps the
 * phase selection consistent. It forwards the step bounds and frequency into StepResponseModel and
 * into the generic model's SineTestModel, so both tests run with the page's values. Setters raise
 * property-change notifications, which also make validation recheck dependent values, and they
 * raise SineTestParamChangedEvent while a sine test is running. The page follows the tool model's
 * selected target into both test models. It counts the signals to record from the phase and
 * voltage options, and sizes the recording for the current test frequency.
 */
using System;
using SyreLio.Tuner.Model.Velocity_Position;
using SyreLio.Tuner.Model.CurrentLoop;
using SyreLio.Recorder.Action.RecordingAction;
using SyreLio.Target.Model;
using SyreLio.Tuner.Model.Properties;

using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.Validation;
using SyreLio.Core.UI.WPF.ValidationRules;

namespace SyreLio.Tuner.CurrentPageModel.Model
{
    public class CurrentVerificationPageModel : CurrentControllerBasePageModel
    {
        /// <summary>
        /// Created once and exposed through RecorderBL; no code in this class replaces it.
        /// </summary>
        private NGRecorderBL _recorderBL = new NGRecorderBL();        
        /// <summary>
        /// Receives the step bounds from the bound setters, and its tool model and target from this
        /// page.
        /// </summary>
        private StepResponseTestModel _stepResponseModel = new StepResponseTestModel();
        /// <summary>
        /// Only phase A starts selected, so the online rule of exactly one selected phase holds
        /// from the start.
        /// </summary>
        private bool _phaseA = true;
        private bool _phaseB = false;
        private bool _phaseC = false;
        private bool _showPhaseVoltage = false;        
        /// <summary>
        /// Default test frequency; it reaches a SineTestModel only through the Frequency setter or
        /// OnGenericModelChanged.
        /// </summary>
        private double _frequency = 100;
        private bool _withPreFilter = true;
        private double _maxValidFrequency;
        private double _cl1;
        private double _stepMinValue;
        private double _stepMaxValue;
        /// <summary>
        /// Starts online, so by default the phase setters enforce a single selection.
        /// </summary>
        private bool _isOnline = true;
        /// <summary>
        /// Recorder sample budget. SetupRecordingTime divides it by the signal count to get a cap,
        /// e.g. 16384 / 6 = 2730 with integer division.
        /// </summary>
        private const int MaxRL = 16384;
        /// <summary>
        /// Target number of samples over the recorded periods, and the fallback length when the cap
        /// is exceeded.
        /// </summary>
        private const int NumOfRecSamples = 600;
        /// <summary>
        /// Number of sine periods one recording should span.
        /// </summary>
        private const int NumOfRecordedPeriods = 3;

        public CurrentVerificationPageModel()
        {
            SilentExperimet = false;            
        }
		
		/// <summary>
		/// These are the names passed to OnPropertyChanged. Frequncy_PARAM equals the Frequency
		/// property name, so notifications and validation refer to that property.
		/// </summary>
		public const string ControllerGain_PARAM = "ControllerGain";
		public const string ControllerZero_PARAM = "ControllerZero";		
		public const string StepMinValue_PARAM = "StepMinValue";
		public const string StepMaxValue_PARAM = "StepMaxValue";
		public const string Frequncy_PARAM = "Frequency";
		public const string PreFilter_PARAM = "PreFilter";
		public const string SlopeLimit_PARAM = "SlopeLimit";

        public event EventHandler VerificationDoneEvent;

        /// <summary>
        /// Raised only while the sine test is running, when the frequency or a step bound changes.
        /// </summary>
        public event EventHandler SineTestParamChangedEvent;

        /// <summary>
        /// Raised by IsOnline before its own property-change notification.
        /// </summary>
        public event EventHandler IsOnlineChangedEvent;

        /// <summary>
        /// Raised on every IsInMotion change; that property sends no property-change notification.
        /// </summary>
        public event EventHandler IsInMotionChangedEvent;
        public NGRecorderBL RecorderBL
        {
            get { return _recorderBL; }
        }

        private bool _isSinusMode;
        private bool _isInMotion;

        public override SyreLio.Tuner.Model.TunerToolModel ToolModel
        {
            get
            {
                return _toolModel as SyreLio.Tuner.Model.TunerToolModel;
            }
            set
            {
                // The handler is detached from the old tool model before the base swap and
                // attached to the new one after it. The page therefore never listens to two tool
                // models, or to the same one twice.
                if (_toolModel != null)
                    _toolModel.SelectedTargetChanged -= new SyreLio.Target.Model.TargetSelectionChangeHandler(ToolModel_SelectedTargetChanged);
                base.ToolModel = value;
                // The step test model gets the new tool model, or null if it is not a
                // TunerToolModel.
                StepResponseModel.ToolModel = _toolModel as SyreLio.Tuner.Model.TunerToolModel;
                if (_toolModel != null)
                    _toolModel.SelectedTargetChanged += new SyreLio.Target.Model.TargetSelectionChangeHandler(ToolModel_SelectedTargetChanged);
            }
        }

        private void ToolModel_SelectedTargetChanged(object sender, SyreLio.Target.Model.TargetSelectionEventArgs eventArgs)
        {
            // Both test models get the new target only if it is a SingleAxisTargetModel; any other
            // target gives them null.
            StepResponseModel.TargetModel = _toolModel.SelectedTarget as SyreLio.Target.Model.TargetDevices.SingleAxisTargetModel;
            SineTestModel.TargetModel = _toolModel.SelectedTarget as SyreLio.Target.Model.TargetDevices.SingleAxisTargetModel;

        }

        public StepResponseTestModel StepResponseModel
        {
            get { return _stepResponseModel; }
            // A replacement instance gets neither the tool model, the target nor the step bounds
            // until those change again.
            set { _stepResponseModel = value; }
        }

        public SineTestModel SineTestModel
        {
            // Read from GenericModel on each access, so it follows model swaps;
            // OnGenericModelChanged copies the page values into the new model.
            get { return GenericModel.SineTestModel; }
        }

        public bool PhaseA
        {
            get { return _phaseA; }
            set 
            {
                // Online, clearing the only selected phase is ignored, and selecting a phase
                // clears the other two. Offline, any combination is kept, including none. For
                // example, with A set, setting B true stores B first, so the guards in PhaseA and
                // PhaseC see B set and let those flags clear. Every accepted set notifies, even
                // when the value is unchanged.
                if ((_isOnline) && (!value) && (!PhaseB) && (!PhaseC))
                    return;

                _phaseA = value;                
                base.OnPropertyChanged("PhaseA", true);
                if (_isOnline)
                {
                    if (value)
                    {
                        PhaseB = false;
                        PhaseC = false;
                    }
                }
            }
        }

        public bool PhaseB
        {
            get { return _phaseB; }
            set 
            {
                // Same rules as PhaseA, applied with B as the phase being set.
                if ((_isOnline) && (!value) && (!PhaseA) && (!PhaseC))
                    return;

                _phaseB = value;
                base.OnPropertyChanged("PhaseB", true);
                if (_isOnline)
                {
                    if (value)
                    {
                        PhaseA = false;
                        PhaseC = false;
                    }
                }
            }
        }

        public bool PhaseC
        {
            get { return _phaseC; }
            set 
            {
                // Same rules as PhaseA, applied with C as the phase being set.
                if ((_isOnline) && (!value) && (!PhaseA) && (!PhaseB))
                    return;

                _phaseC = value;
                base.OnPropertyChanged("PhaseC", true);
                if (_isOnline)
                {
                    if (value)
                    {
                        PhaseB = false;
                        PhaseA = false;
                    }
                }
            }
        }

        public bool ShowPhaseVoltage
        {
            get { return _showPhaseVoltage; }
            set 
            {
                _showPhaseVoltage = value;
                base.OnPropertyChanged("ShowPhaseVoltage", true);
            }
        }

        public bool[] IdentifiedPhases { get; set; }

        /// <summary>
        /// The DynamicRange attribute gives validation a lower bound of 1 and takes the upper bound
        /// from MaxValidFrequency.
        /// </summary>
        [SyreLio.Core.UI.WPF.ValidationRules.DynamicRange(1, "MaxValidFrequency")]
		public double Frequency
        {
            get { return _frequency; }
            set 
            {
                // Only a real change pushes the value into SineTestModel and signals a running
                // sine test.
                if (_frequency != value)
                {
                    _frequency = value;
                    SineTestModel.Frequency = _frequency;
                    base.OnPropertyChanged(Frequncy_PARAM, true);
                    SineTestParameterChanged();
                }
            }
        }

        /// <summary>
        /// Will be the Nyquist frequency
        /// </summary>
        public double MaxValidFrequency
        {
            get { return _maxValidFrequency; }
            set 
            {
                // Also notifies Frequency, so it is rechecked against the new bound without its
                // value changing.
                if (_maxValidFrequency != value)
                {
                    _maxValidFrequency = value;
                    base.OnPropertyChanged("MaxValidFrequency", true);
                    base.OnPropertyChanged(Frequncy_PARAM, true);
                }
            }
        }

        public bool WithPreFilter
        {
            get { return _withPreFilter; }
            set {
                // Stored and notified only; nothing in this class passes it to a test model.
                _withPreFilter = value;
                base.OnPropertyChanged("WithPreFilter", true);
            }
        }

        /// <summary>
        /// The compare attributes on the step bounds reference CL1, so a change here re-notifies
        /// both bounds rather than CL1 itself.
        /// </summary>
        public double CL1
        {
            get { return _cl1; }
            set 
            { 
                if (_cl1 != value)
                {
                    _cl1 = value;
                    // When CL1 changes Validate
                    base.OnPropertyChanged(StepMinValue_PARAM, true);
                    base.OnPropertyChanged(StepMaxValue_PARAM, true);
                }
            }
        }

        /// <summary>
        /// Validation requires StepMinValue to differ from StepMaxValue, and CL1 is passed to the
        /// rule as an extra argument.
        /// </summary>
        [CurrentValuesCompare(CompareOperator.notEqual, "StepMaxValue", typeof(SyreLio.Tuner.Model.Properties.Resources), "StepMaxValue", "CL1")]
        public double StepMinValue
        {
            get { return _stepMinValue; }
            set 
            {
                if (_stepMinValue != value)
                {
                    _stepMinValue = value;
                    _stepResponseModel.StepMinValue = value;

                    // The sine test uses half the span as amplitude and the midpoint as offset;
                    // e.g. min -2 and max 4 give amplitude 3 and offset 1.
                    SineTestModel.Amplitude = (_stepMaxValue - _stepMinValue) / 2;
                    SineTestModel.Offset = (_stepMaxValue + _stepMinValue) / 2;

					// Both bounds are notified so the pair is revalidated together.
					OnPropertyChanged(StepMinValue_PARAM, true);
					OnPropertyChanged(StepMaxValue_PARAM, true);
                    // Equal bounds give a zero amplitude and fail the notEqual rule, so they do
                    // not signal the running test.
                    if(_stepMaxValue != _stepMinValue)
                        SineTestParameterChanged();
                }
            }
        }

        /// <summary>
        /// Mirror of StepMinValue, with the same amplitude and offset update and the same
        /// notifications.
        /// </summary>
        [CurrentValuesCompare(CompareOperator.notEqual, "StepMinValue", typeof(SyreLio.Tuner.Model.Properties.Resources), "StepMinValue", "CL1")]
        public double StepMaxValue
        {
            get { return _stepMaxValue; }
            set 
            {
                if (_stepMaxValue != value)
                {
                    _stepMaxValue = value;
                    _stepResponseModel.StepMaxValue = value;
                    SineTestModel.Amplitude = (_stepMaxValue - _stepMinValue) / 2;
                    SineTestModel.Offset = (_stepMaxValue + _stepMinValue) / 2;

	                OnPropertyChanged(StepMaxValue_PARAM, true);
	                OnPropertyChanged(StepMinValue_PARAM, true);
                    if(_stepMaxValue != _stepMinValue)
                        SineTestParameterChanged();
                }
            }
        }

        public bool IsSinusMode
        {
            get { return _isSinusMode; }
            set
            {

                if (_isSinusMode != value)
                {
                    _isSinusMode = value;
                    // The sine model stores the inverse flag: IsSinusMode false means IsStepMode
                    // true.
                    SineTestModel.IsStepMode = _isSinusMode == false;
                    base.OnPropertyChanged("IsSinusMode", true);
                }
            }
        }

        public bool IsOnline
        {
            get { return _isOnline; }
            set
            {
                // Changing this leaves the phase flags as they are; the single-selection rule
                // applies only in later phase setter calls.
                if (_isOnline != value)
                {
                    _isOnline = value;
                    IsOnlineChanged();
                    base.OnPropertyChanged("IsOnline", true);
                }
            }
        }

        public bool IsInMotion
        {
            get { return _isInMotion; }
            set
            {
                if (_isInMotion != value)
                {
                    _isInMotion = value;
                    if (IsInMotionChangedEvent != null)
                        IsInMotionChangedEvent(this, EventArgs.Empty);
                }

            }
        }

        public bool SilentExperimet { get; set; }

        public CommandsContainer ExperimentParamsBackup { get; set; }


        /// <summary>
        /// Copies frequency, mode, amplitude and offset into the incoming model's SineTestModel, so
        /// the page settings survive a generic model swap; the old model is not touched.
        /// </summary>
        public void OnGenericModelChanged(TunerGenericModel oldModel, TunerGenericModel newModel)
        {
            
            newModel.SineTestModel.Frequency = Frequency;
            newModel.SineTestModel.IsStepMode = IsSinusMode == false;
            newModel.SineTestModel.Amplitude = (_stepMaxValue - _stepMinValue) / 2;
            newModel.SineTestModel.Offset = (_stepMaxValue + _stepMinValue) / 2;
        }

        public void OnVerificationDone()
        {
            if (VerificationDoneEvent != null)
                VerificationDoneEvent(this, EventArgs.Empty);
        }

        private void IsOnlineChanged()
        {
            if (IsOnlineChangedEvent != null)
                IsOnlineChangedEvent(this, EventArgs.Empty);
        }

        /// <summary>
        /// Fires only while SineTestModel.Running is true and a handler is attached.
        /// </summary>
        private void SineTestParameterChanged()
        {
            if ((SineTestModel.Running) && (SineTestParamChangedEvent != null))
                SineTestParamChangedEvent(this, EventArgs.Empty);
        }

        /// <summary>
        /// Counts the signals to record. Offline, each selected phase counts one; online, phases
        /// count none. One more is always added. With ShowPhaseVoltage, CA[28] is read as the motor
        /// type: add 1 if it is not DC, 1 if it is not a stepper, and another 1 if it is not DC.
        /// Example: offline with A and B selected, voltage shown and a motor that is neither DC nor
        /// stepper gives 2 + 1 + 3 = 6.
        /// </summary>
        public int GetNumberOfPhases()
        {
            int ret = 0;
            if (!IsOnline)
            {
                if (PhaseA)
                    ret++;
                if (PhaseB)
                    ret++;
                if (PhaseC)
                    ret++;
            }
            ret++;

            if (ShowPhaseVoltage)
            {
                int motorType = ToolModel.GetBestParamValueAsInteger("CA[28]");
                bool isDC = MotorTypeHelper.IsDCMotor(motorType);
                if (!isDC)
                    ret++;
                if (!MotorTypeHelper.IsStepperMotor(motorType))
                    ret++;
                if (!isDC)
                    ret++;
            }

            return ret;
        }

        /// <summary>
        /// Sizes the recording for the current SineTestModel frequency and writes the result into
        /// the selected target's recording setup. Returns false only when the signal count is zero.
        /// </summary>
        public bool SetupRecordingTime()
        {
            int numberOfPhases = GetNumberOfPhases();

            // Checked before the count is used as a divisor below; on failure the recording setup
            // is left unchanged.
            if (numberOfPhases == 0)
            {
				SyreLio.ErrorProcessing.ErrorDispatchingService.Instance.ShowErrorMessage(SyreLio.ErrorProcessing.MessageCategoryEnum.Invalid, true, "PhasesSelection");
                return false;
            }
            int TS = ToolModel.GetSampleTime(Loop.Current);
            SyreLio.Recorder.Model.Setup.RecordingSetup recordingSetup = RecorderModel.RecordingSetups[ToolModel.SelectedTarget];
            // Resolution that fits NumOfRecSamples samples into NumOfRecordedPeriods periods; e.g.
            // TS 50 and frequency 30 give 3e6 / (50 * 30 * 600) = 3.33.
            double optimalResolution = 1000.0 * 1000.0 * NumOfRecordedPeriods / (TS * SineTestModel.Frequency * NumOfRecSamples);
            // Math.Round(x * 10000) is cast to int before dividing by 10000, so the division is
            // integer and keeps only the whole part. For example, 3.33 becomes 3, and anything
            // below 1 becomes 0.
            recordingSetup.TimeResolution = (int)Math.Round(optimalResolution * 10000) / 10000;
            // With a whole resolution, the length covers the three periods at that resolution: 3e6
            // / (50 * 30 * 3) = 666.7, rounded to 667. This branch applies no cap.
            if (recordingSetup.TimeResolution >= 1)
                recordingSetup.RecordingLength = (int)Math.Round(1000.0 * 1000.0 * NumOfRecordedPeriods / (TS * SineTestModel.Frequency * recordingSetup.TimeResolution));
            else            
            {
                // Below resolution 1 the resolution is forced to 1; e.g. TS 50 and frequency 1000
                // give a length of 3e6 / 50000 = 60.
                recordingSetup.TimeResolution = 1;
                // Recording length should not be over 16K / number of phases
                recordingSetup.RecordingLength = (int)Math.Round(1000.0 * 1000.0 * NumOfRecordedPeriods / (TS * SineTestModel.Frequency));
                // A length above the cap falls back to NumOfRecSamples, not to the cap value
                // itself.
                if (recordingSetup.RecordingLength > MaxRL / numberOfPhases)
                    recordingSetup.RecordingLength = NumOfRecSamples;
            }

            return true;
        }
    }
}
