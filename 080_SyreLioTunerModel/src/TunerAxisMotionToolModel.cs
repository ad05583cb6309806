/*
 * Holds the sine-test settings of one axis on top of the inherited axis motion tool model and
 * exposes them as notifying properties. The amplitude, frequency, offset and slope setters forward
 * user edits to SelectedDrive, while IsStep and SineStepRunHeld write into the MotionParameters of
 * a single-axis target. In both cases the write is skipped while the inherited _updateFromModel
 * flag is set. RefreshParametersOnce reads values back from the target, recomputes SineCommand
 * from UnitMode, sets the frequency floor and the step option from the firmware version, and
 * clamps FrequencyHigh. setMotionParameters reads IsStepEnable, so it gives the intended IsStep
 * only after a refresh has set that flag. ResetSine and OnActiveChanged decide when ResetSineEvent
 * is raised.
 */
using SyreLio.Core.Base.Enums;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.UI;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.Drive;
using SyreLio.Tools.Model.SineTester;
using SyreLio.Tuner.Model.Properties;
using System;


namespace SyreLio.Tuner.Model
{
    public class TunerAxisMotionToolModel : AxisMotionToolModel, ISineTesterModel
    {
        /// <summary>
        /// Stays None until SetSineCommands maps a unit mode, and goes back to None for any mode it
        /// does not list.
        /// </summary>
        private SineCommands _sineCommand = SineCommands.None;
        private string _sineUnit = Resources.UNIT_UNDEFINED_LABEL;

        private bool _isGantryMaster;

        private bool _isStep;
        private bool _isStepEnable;


        private float _amplitudeHigh;
        private float _frequencyHigh;
        /// <summary>
        /// Matches the default floor in RefreshParametersOnce, which raises it to 1 for older
        /// connected firmware.
        /// </summary>
        private float _minFrquency = 0.01f;

        private float _amplitudeLow;
        private float _frequencyLow;
        private float _offsetSignal;
        private float _slopeOffset;

        private SineTestType _testType;

        private SineCommands _sineSweepStage;

        /// <summary>
        /// Starts true, so the held state applies until a motion model or the user sets it
        /// otherwise.
        /// </summary>
        private bool _sineStepRunHeld = true;

        private bool _isConfigSineOnMotorOn;

        private bool _isConfigSineOnStart;

        public SineCommands SineCommand
        {
            get
            {
                return _sineCommand;
            }

            set
            {
                // The change check means setting the same command twice raises no second
                // notification.
                if (_sineCommand != value)
                {
                    _sineCommand = value;
                    NotifyPropertyChanged("SineCommand");
                }
            }
        }

        public bool IsGantryMaster
        {
            get
            {
                return _isGantryMaster;
            }

            set
            {
                // Unlike most setters here, this one notifies on every assignment, even when the
                // value does not change.
                _isGantryMaster = value;
                NotifyPropertyChanged("IsGantryMaster");
            }
        }

        public bool IsStep
        {
            get { return _isStep; }
            set
            {
                if (_isStep != value)
                {
                    _isStep = value;
                    NotifyPropertyChanged("IsStep");

                    // Only user edits reach the target: while _updateFromModel is set, or when the
                    // target is not a SingleAxisTargetModel, the value is only stored and
                    // notified. The inherited isMotionForRefresh flag is cleared before the write.
                    if(SelectedTarget is SingleAxisTargetModel && !_updateFromModel)
                    {
                        isMotionForRefresh = false;
                        (SelectedTarget as SingleAxisTargetModel).MotionParameters.IsStep = _isStep; 
                    }
                }
            }
        }

        public bool IsStepEnable
        {
            get { return _isStepEnable; }
            set
            {
                if(_isStepEnable != value)
                {
                    _isStepEnable = value;
                    NotifyPropertyChanged("IsStepEnable");
                }
            }
        }

        public string SineUnit
        {
            get
            {
                return _sineUnit;
            }

            set
            {
                _sineUnit = value;
                NotifyPropertyChanged("SineUnit");
            }
        }

        protected override void OnUnitModeChange()
        {
            // The base runs first so that SetSineCommands sees the new UnitMode.
            base.OnUnitModeChange();

            SetSineCommands();
        }

        /// <summary>
        /// Sets the sine command for the current unit mode. VelocityLoop and Reserved share
        /// Velocity. Any other mode gives None.
        /// </summary>
        private void SetSineCommands()
        {
            switch (UnitMode)
            {
                case UnitMode.CurrentLoop:
                    SineCommand = SineCommands.Current;
                    break;

                case UnitMode.PositionLoop:
                    SineCommand = SineCommands.Position;
                    break;

                case UnitMode.VelocityLoop:
                case UnitMode.Reserved:
                    SineCommand = SineCommands.Velocity;
                    break;

                default:
                    SineCommand = SineCommands.None;
                    break;
            }
        }

        public override void RefreshParametersOnce()
        {
            // Steps run in order: base refresh, SineCommand from UnitMode, then target values,
            // frequency floor and clamp, and the step option.
            base.RefreshParametersOnce();

            SetSineCommands();

            SingleAxisTargetModel singleAxisTargetModel = SelectedTarget as SingleAxisTargetModel;

            // For a target that is not single-axis, only SineCommand is updated, and the other
            // sine values keep their previous state.
            if (singleAxisTargetModel == null)
            {
                return;
            }

            // These go through the setters, so whether they are also sent back to SelectedDrive
            // depends on _updateFromModel at the time of the call.
            AmplitudeHigh = singleAxisTargetModel.AmplitudeHigh;
            FrequencyHigh = singleAxisTargetModel.FrequencyHigh;

            float minFreq = 0.01f;
            // A connected target whose firmware main version is below LowFrequenciesVersion gets a
            // floor of 1. Otherwise the floor stays 0.01.
            if (singleAxisTargetModel.Connected && singleAxisTargetModel.FirmwareMainVersion < NotationConventions.LowFrequenciesVersion)
            {
                minFreq = 1;
            }

            MinFrequency = minFreq;

            // Example with a floor of 1: a value of 0.5 becomes 1 and a value of 5000 becomes
            // 4000, and anything in between is kept. Both assignments pass through the setter and
            // may reach the drive.
            if (FrequencyHigh < MinFrequency)
            {
                FrequencyHigh = (float)MinFrequency;
            }
            else if (FrequencyHigh > 4000)
            {
                FrequencyHigh = 4000;
            }

            // Stepping is allowed only when the firmware main version is at or above
            // SteppingSineSweepVersion.
            IsStepEnable = singleAxisTargetModel != null && singleAxisTargetModel.FirmwareMainVersion != null &&
                            singleAxisTargetModel.FirmwareMainVersion >= NotationConventions.SteppingSineSweepVersion;
        }

        public override void setMotionParameters(MotionModel motionModel)
        {
            base.setMotionParameters(motionModel);

            // SineStepRunHeld is copied without conditions, while IsStep is gated.
            SineStepRunHeld = motionModel.SineStepRunHeld;
            // Example: the motion model has IsStep true but IsStepEnable is false, so IsStep is
            // set to false. IsStep follows the model only when both flags are true.
            if (motionModel.IsStep && IsStepEnable)
            {
                IsStep = motionModel.IsStep;
            }
            else
            {
                IsStep = false;
            }
        }

        public float AmplitudeHigh
        {
            get
            {
                return _amplitudeHigh;
            }

            set
            {
                if (_amplitudeHigh != value)
                {
                    _amplitudeHigh = value;
                    // While _updateFromModel is set, the value is only stored and notified, and
                    // SelectedDrive is left unchanged. The same pattern is repeated in the
                    // frequency, low amplitude, offset and slope setters.
                    if (!_updateFromModel && SelectedDrive != null)
                    {
                        SelectedDrive.AmplitudeHigh = value;
                    }
                    NotifyPropertyChanged("AmplitudeHigh");
                }
            }
        }

        public float FrequencyHigh
        {
            get
            {
                return _frequencyHigh;
            }

            set
            {
                if (_frequencyHigh != value)
                {
                    _frequencyHigh = value;

                    if (!_updateFromModel && SelectedDrive != null)
                    {
                        SelectedDrive.FrequencyHigh = value;
                    }
                    NotifyPropertyChanged("FrequencyHigh");
                }
            }
        }

        /// <summary>
        /// Lower bound used by RefreshParametersOnce when clamping FrequencyHigh. Assigning it does
        /// not itself change FrequencyHigh.
        /// </summary>
        public float MinFrequency
        {
            get
            {
                return _minFrquency;
            }

            set
            {
                if (_minFrquency != value)
                {
                    _minFrquency = value;
                    OnPropertyChanged("MinFrequency");
                }
            }
        }

        public float AmplitudeLow
        {
            get
            {
                return _amplitudeLow;
            }

            set
            {
                if (_amplitudeLow != value)
                {
                    _amplitudeLow = value;
                    if (!_updateFromModel && SelectedDrive != null)
                    {
                        SelectedDrive.AmplitudeLow = value;
                    }
                    NotifyPropertyChanged("AmplitudeLow");
                }
            }
        }

        public float FrequencyLow
        {
            get
            {
                return _frequencyLow;
            }

            set
            {
                if (_frequencyLow != value)
                {
                    _frequencyLow = value;
                    if (!_updateFromModel && SelectedDrive != null)
                    {
                        SelectedDrive.FrequencyLow = value;
                    }
                    NotifyPropertyChanged("FrequencyLow");
                }
            }
        }

        public float OffsetSignal
        {
            get
            {
                return _offsetSignal;
            }

            set
            {
                if (_offsetSignal != value)
                {
                    _offsetSignal = value;
                    if (!_updateFromModel && SelectedDrive != null)
                    {
                        SelectedDrive.OffsetSignal = value;
                    }
                    NotifyPropertyChanged("OffsetSignal");
                }
            }
        }

        public float SlopeOffset
        {
            get
            {
                return _slopeOffset;
            }

            set
            {
                if (_slopeOffset != value)
                {
                    _slopeOffset = value;
                    if (!_updateFromModel && SelectedDrive != null)
                    {
                        SelectedDrive.SlopeOffset = value;
                    }
                    NotifyPropertyChanged("SlopeOffset");
                }
            }
        }

        /// <summary>
        /// TestType and SineSweepStage are only stored and notified and are never written to the
        /// drive or the target.
        /// </summary>
        public SineTestType TestType
        {
            get
            {
                return _testType;
            }

            set
            {
                if (_testType != value)
                {
                    _testType = value;
                    NotifyPropertyChanged("TestType");
                }
            }
        }
        
        public SineCommands SineSweepStage
        {
            get
            {
                return _sineSweepStage;
            }

            set
            {
                if (_sineSweepStage != value)
                {
                    _sineSweepStage = value;

                    NotifyPropertyChanged("SineSweepStage");
                }
            }
        }

        public bool SineStepRunHeld
        {
            get { return _sineStepRunHeld; }
            set
            {
                if (_sineStepRunHeld != value)
                {
                    _sineStepRunHeld = value;
                    NotifyPropertyChanged("SineStepRunHeld");

                    // Follows the same rule as IsStep: only user edits on a single-axis target are
                    // copied into its MotionParameters.
                    if (SelectedTarget is SingleAxisTargetModel && !_updateFromModel)
                    {
                        isMotionForRefresh = false;
                        (SelectedTarget as SingleAxisTargetModel).MotionParameters.SineStepRunHeld = _sineStepRunHeld;
                    }
                }
            }
        }
        
        /// <summary>
        /// Plain flag with no change notification.
        /// </summary>
        public bool SineTestRunning { get; set; }

        public bool IsConfigSineOnMotorOn
        {
            get { return _isConfigSineOnMotorOn; }
            set
            {
                if (_isConfigSineOnMotorOn != value)
                {
                    _isConfigSineOnMotorOn = value;
                    NotifyPropertyChanged("IsConfigSineOnMotorOn");
                }
            }
        }

        /// <summary>
        /// Read by ResetSine for the position and velocity loop modes, and cleared by
        /// OnActiveChanged when the target's SineMode is 0.
        /// </summary>
        public bool IsConfigSineOnStart
        {
            get { return _isConfigSineOnStart; }
            set
            {
                if (_isConfigSineOnStart != value)
                {
                    _isConfigSineOnStart = value;
                }
            }
        }

        #region Reset Sine

        public event EventHandler ResetSineEvent;

        /// <summary>
        /// The reset event is raised in two cases. In CurrentLoop mode it is raised only when the call
        /// comes from a motor on/off change and IsConfigSineOnMotorOn is set. In PositionLoop and
        /// VelocityLoop modes it is raised whenever IsConfigSineOnStart is set, whatever the source of the call.
        /// </summary>
        protected override void ResetSine(bool isFromMotorOnOff)
        {
            // Example: UnitMode is CurrentLoop and IsConfigSineOnMotorOn is true, but the call is
            // not from a motor on/off change, so no event is raised. In VelocityLoop with
            // IsConfigSineOnStart set, the event is raised. Reserved mode never raises it. The
            // event args are null.
            bool isMotorOnMode = (UnitMode == UnitMode.CurrentLoop && IsConfigSineOnMotorOn);
            bool isNotOnMotorOnMode = (UnitMode == UnitMode.PositionLoop || UnitMode == UnitMode.VelocityLoop) &&
                                      IsConfigSineOnStart;

            if ((isMotorOnMode && isFromMotorOnOff) || isNotOnMotorOnMode)
            {
                ResetSineEvent?.Invoke(this, null);
            }
        }
        #endregion

        #region OnActiveChanged

        protected override void OnActiveChanged(EventArgs e)
        {
            base.OnActiveChanged(e);
            // On deactivation only the base handler runs, and both flags keep their values.
            if (!Active)
            {
                return;
            }

            // A connected single-axis target with SineMode 0 turns off the reset on start, so
            // ResetSine stops raising the event in position and velocity loop modes.
            if (SelectedTarget != null && SelectedTarget.Connected && SelectedTarget is SingleAxisTargetModel &&
                (SelectedTarget as SingleAxisTargetModel).SineMode == 0)
            {
                IsConfigSineOnStart = false;
            }

            // A disabled drive turns off the reset on motor on, so current-loop resets stop until
            // the flag is set again.
            if (DriveStatus == AxisState.Disabled)
            {
                IsConfigSineOnMotorOn = false;
            }
        }

        #endregion



    }
    
}
