/*
 * Keeps a bindable mirror of the selected single-axis drive's motion, homing and status values,
 * and writes user edits back to that drive. When the selection changes, OnSelectedTargetChanged
 * moves the PropertyChanged, parameter-update, motion-parameter and load/reset subscriptions from
 * the old drive to the new one. RefreshParametersOnce then copies every value across. After that,
 * TargetModel_PropertyChanged routes each drive property change to the matching property here,
 * while communication events and the status register recompute DriveStatus, TunerState and the
 * status texts. Two flags, _updateFromModel and isMotionForRefresh, stop values copied from the
 * drive's MotionParameters from being written straight back into it.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Common.Logging;
using Gallerex.Spring.Data;
using SyreLio.Communication.Base;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Prism;
using SyreLio.Core.Base.Strings;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model;
using SyreLio.Target.Model.ErrorHandling;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model.MultiAxesMotion;
using SyreLio.Tools.Model.Properties;
using DraleLix.Drive.EASComponents;
using System.Collections.Generic;

namespace SyreLio.Tools.Model.Drive
{
    /// <summary>
    /// System Motion
    /// </summary>
    public class AxisMotionToolModel : AxisMotionBaseToolModel
    {
        #region Parametrs

        /// <summary>
        /// Each name is the change-notification name raised by the matching property. Many of them
        /// are also the drive property names matched as case labels in TargetModel_PropertyChanged,
        /// so renaming one breaks that routing as well as any bindings.
        /// </summary>
        public const string PARAM_ABSOLUTE_POSITION1 = "AbsolutePosition1";
        public const string PARAM_ABSOLUTE_POSITION2 = "AbsolutePosition2";
        public const string PARAM_RELATIVE_POSITION = "RelativePosition";
        public const string PARAM_SPEED = "Speed";
        public const string PARAM_ACCELERATION = "Acceleration";
        public const string PARAM_DECELERATION = "Deceleration";
        public const string PARAM_STOP_DECELERATION = "StopDeceleration";
        public const string PARAM_SMOOTH = "SmoothFactor";
        public const string PARAM_DWELL_TIME = "DwellTime";
        public const string PARAM_CURRENT = "DisplayCurrent";
        public const string PARAM_ACCELERATION_DECELERATION = "AccelerationDeceleration";
        public const string PARAM_HOMING_OFSET = "HomingOffset";
        public const string PARAM_HOMING_METHOD = "HomingMethod";
        public const string PARAM_POSITION_LIMIT = "HomingPositionLimit";
        public const string PARAM_TORQUE_LIMIT = "HomingTorqueLimit";
        public const string PARAM_TIME_LIMIT = "HomingTimeLimit";
        public const string PARAM_HOMING_ACCELERATION = "HomingAcceleration";
        public const string PARAM_HIGH_SPEED = "HighSpeed";
        public const string PARAM_LOW_SPEED = "LowSpeed";
        public const string PARAM_DETECTION_VELOCITY_LIMIT = "DetectionVelocityLimit";
        public const string PARAM_DETECTION_TIME_LIMIT = "DetectionTimeLimit";
        public const string PARAM_HOLDING_TORQUE_IN_STAND_STILL = "HoldingTorqueInStandStill";
        public const string PARAM_TORQUE_WHILE_IN_CONSTANT_SPEED = "TorqueWhileInConstantSpeed";
        public const string PARAM_TORQUE_WHILE_ACCELERATING = "TorqueWhileAccelerating";
        public const string PARAM_ACCELERATION_CURRENT_FEED_FORWARD = "AccelerationCurrentFeedForward";
        public const string PARAM_VELOCITY_CURRENT_FEED_FORWARD = "VelocityCurrentFeedForward";

        #endregion

        #region Events

        /// <summary>
        /// Raised from TargetModel_PropertyChanged on every DataLoadOn change of the selected
        /// drive, with the drive as sender and empty arguments. It fires before the refresh that
        /// follows a finished load.
        /// </summary>
        public event EventHandler DataLoadOnChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Null when nothing is selected or the selection is not a SingleAxisTargetModel. The
        /// setters that write drive parameters through it test for null first, so without a drive
        /// their values stay local.
        /// </summary>
        public SingleAxisTargetModel SelectedDrive { get { return SelectedTarget as SingleAxisTargetModel; } }

        /// <summary>
        /// Gets whether drive is not SimplIQ
        /// </summary>
        public bool IsNotSimpliQ
        {
            get { return _isNotSimpliQ; }
            set
            {
                if (_isNotSimpliQ != value)
                {
                    // The field is stored before the calls because CheckForHoming and
                    // AddOrRemoveStepperModes (through InitDriveAvailableValues) read
                    // IsNotSimpliQ. When it turns false, homing is switched off and the rebuilt
                    // mode list never gains StepperApp.
                    _isNotSimpliQ = value;
                    CheckForHoming();
                    CheckForSimpliQ();
                    InitDriveAvailableValues();
                    NotifyPropertyChanged("IsNotSimpliQ");
                }
            }
        }

        public bool IsZeroEnable
        {
            get { return _isZeroEnable; }
            set
            {
                if (_isZeroEnable != value)
                {
                    // A disconnected drive forces the flag to false even when true is requested.
                    // The check runs only when the requested value differs from the stored one.
                    if (DriveStatus == AxisState.Disconnected)
                    {
                        _isZeroEnable = false;
                    }
                    else
                    {
                        _isZeroEnable = value;
                    }
                    NotifyPropertyChanged("IsZeroEnable");
                }
            }
        }

        public bool IsHomingEnable
        {
            get { return _isHomingEnable; }
            set
            {
                // There is no change check, so every assignment notifies; CheckForHoming assigns
                // this on many status updates.
                _isHomingEnable = value;
                NotifyPropertyChanged("IsHomingEnable");
            }
        }

        public bool IsForMove
        {
            get { return _isForMove; }
            set
            {
                // A requested value sticks only while IsTarget is true, which is why
                // RefreshParametersOnce sets IsTarget before calling SetIsForMove.
                if (!IsTarget)
                {
                    _isForMove = false; //not to open coefficents (Position) while status: no selected drive
                }
                else
                {
                    _isForMove = value;
                }
                NotifyPropertyChanged("IsForMove");
            }
        }

        public bool IsNotCurrentMode
        {
            get { return _isNotCurrentMode; }
            set
            {
                // Same rule as IsForMove: without a selected drive this stays false whatever is
                // requested.
                if (!IsTarget)
                {
                    _isNotCurrentMode = false; //not to open coefficents (Position) while status: no selected drive
                }
                else
                {
                    _isNotCurrentMode = value;
                }
                NotifyPropertyChanged("IsNotCurrentMode");
            }
        }

        public bool IsTarget
        {
            get { return _isTarget; }
            set
            {
                if (IsTarget != value)
                {
                    _isTarget = value;
                    NotifyPropertyChanged("IsTarget");
                }
            }
        }

        public bool IsRepetitiveEnable
        {
            get { return _isRepetitiveEnable; }
            set
            {
                _isRepetitiveEnable = value;
                NotifyPropertyChanged("IsRepetitiveEnable");
            }
        }

        public bool IsLeftJoggingMarking
        {
            get { return _isLeftJoggingMarking; }
            set
            {
                if (_isLeftJoggingMarking != value)
                {
                    _isLeftJoggingMarking = value;
                    NotifyPropertyChanged("IsLeftJoggingMarking");
                }
            }
        }

        public bool IsRightJoggingMarking
        {
            get { return _isRightJoggingMarking; }
            set
            {
                if (_isRightJoggingMarking != value)
                {
                    _isRightJoggingMarking = value;
                    NotifyPropertyChanged("IsRightJoggingMarking");
                }
            }
        }

        public bool IsZENTETOR_Drive
        {
            get { return _isZENTETOR_Drive; }
            set
            {
                _isZENTETOR_Drive = value;
                NotifyPropertyChanged("IsZENTETOR_Drive");
            }
        }

        bool _isZeroEnable;
        bool _isHomingEnable;
        /// <summary>
        /// Starts true so that homing and the StepperApp check are allowed until a refresh detects
        /// a SimplIQ drive. _isForMove and _isNotCurrentMode start true to match the PositionLoop
        /// default of _unitMode.
        /// </summary>
        bool _isNotSimpliQ = true;
        bool _isForMove = true;
        bool _isNotCurrentMode = true;
        bool _isTarget;
        bool _isRepetitiveEnable;
        bool _isLeftJoggingMarking;
        bool _isRightJoggingMarking;
        bool _isZENTETOR_Drive;
        /// <summary>
        /// SetStatus clears this on each call and sets it again for every case that detects
        /// movement; CheckForHoming and the IsZeroEnable update read it afterwards.
        /// </summary>
        bool _isInMotion = false;
        AxisState _driveStatus = AxisState.Disconnected;
        /// <summary>
        /// Remembers a unit-mode mismatch across a disable. SetTunerState sets it when the drive is
        /// disabled while in EnableAndNotSameUM, and the next enable restores that state. Any
        /// TunerState assignment clears it.
        /// </summary>
        private bool _needUpdateTunerState = false;
        AxisTunerState _tunerState = AxisTunerState.Disconnected;
        UnitMode _unitMode = UnitMode.PositionLoop;
        double _position;
        float _velocityOfMainFeedback;
        float _activeCurrent;
        int _programStatus;
        int _ov2;
        string _statusTxt = "";
        string _programStatusTxt = "";
        private string _errorStatus;
        double _absolutePosition1;
        double _absolutePosition2;
        bool _absoluteIsRepetitive;
        double _relativePosition;
        bool _relativeIsRepetitive;
        bool _joggingRunHeld = true;
        double _joggingSpeed;
        double _dwellTime;
        float _current;
        double _acceleration;
        double _deceleration;
        double _stopDeceleration;
        int _smoothFactor;
        double _accelerationDeceleration;
        private int _statusRegister;
        private bool _rls;
        private bool _fls;
        float _holdingTorqueInStandStill;
        float _torqueWhileInConstantSpeed;
        float _torqueWhileAccelerating;
        float _accelerationCurrentFeedForward;
        float _velocityCurrentFeedForward;
        float _currentLimitParameter1;
        float _pL1;
        private int _FieldbusState;
        int _homingOffset;
        uint _homingAcceleration;
        float _homingTorqueLimit;
        int _homingPositionLimit;
        int _homingTimeLimit;
        float _detectionVelocityLimit;
        int _detectionTimeLimit;
        HomingMethodEnum _homingMethod = HomingMethodEnum.HomingMethod1;
        uint _highSpeed;
        uint _lowSpeed;
        /// <summary>
        /// True only while motionModel_PropertyChanged copies values from the motion model. While
        /// it is set, the setters skip writing to the drive and to MotionParameters, so copied
        /// values do not bounce back.
        /// </summary>
        protected bool _updateFromModel;
        /// <summary>
        /// Cleared just before a local edit is stored into MotionParameters.
        /// motionModel_PropertyChanged then ignores the next notification and sets this back to
        /// true instead of copying values back over the view.
        /// </summary>
        protected bool isMotionForRefresh = true;

        public AxisMotionToolModel()
        {
            // While no SingleAxisTargetModel is selected, the list holds only the position,
            // velocity and current loop modes until a refresh rebuilds it.
            InitDriveAvailableValues();
            // Communication events for all targets arrive here; the handler filters them down to
            // the selected drive.
            Messenger.Instance.GetEvent<CommunicationEvent>().Subscribe(AxisMotionToolModel_CommunicationEvent);
        }

        /// <summary>
        /// InitDriveAvailableValues replaces the whole collection, so bindings depend on the
        /// explicit DriveModeAvailableValues notification. AddOrRemoveStepperModes, by contrast,
        /// edits the current instance in place on the UI dispatcher.
        /// </summary>
        public ObservableCollection<KeyValuePair<UnitMode, string>> DriveModeAvailableValues { get; set; }

        public AxisState DriveStatus
        {
            get { return _driveStatus; }
            set
            {
                if (_driveStatus != value)
                {
                    _driveStatus = value;
                    // The new state is stored before CheckForHoming reads it; homing is only
                    // offered while the drive is enabled.
                    CheckForHoming();
                    var driveModel = SelectedTarget as SingleAxisTargetModel;
                    // On a disable, the DS402 check raises HomeDS402StopEvent if the drive reports
                    // InHome, and the derived class gets ResetSine(true).
                    if (_driveStatus == AxisState.Disabled)
                    {
                        if (driveModel != null)
                        {
                            CheckHomeDS402(driveModel.StatusWord, driveModel.InHome);
                        }
                        ResetSine(true);
                    }
                    // The tuner state is recomputed on every change except a move to Enable while
                    // the mismatch state is shown. That exception keeps EnableAndNotSameUM from
                    // being replaced by plain Enable.
                    if (_driveStatus != AxisState.Enable || TunerState != AxisTunerState.EnableAndNotSameUM)
                    {
                        SetTunerState();
                    }
                    if (_driveStatus == AxisState.Disconnected)
                    {
                        IsZeroEnable = false;
                    }
                    NotifyPropertyChanged("DriveStatus");
                }
            }
        }

        /// <summary>
        /// Set only by SetTunerState in this class and cleared by every TunerState assignment; it
        /// is read on the next enable.
        /// </summary>
        public bool NeedUpdateTunerState
        {
            get { return _needUpdateTunerState; }
            set { _needUpdateTunerState = value; }
        }

        public void SetTunerState()
        {
            switch (DriveStatus)
            {
                case AxisState.Disabled:
                    // TunerState is assigned before the flag is set because the TunerState setter
                    // clears the flag; in the reverse order the remembered mismatch would be lost.
                    // Example: EnableAndNotSameUM, then Disabled sets the flag, then Enable gives
                    // EnableAndNotSameUM again.
                    var oldTunerState = TunerState;
                    TunerState = AxisTunerState.Disabled;
                    if (oldTunerState == AxisTunerState.EnableAndNotSameUM)
                    {
                        NeedUpdateTunerState = true;
                    }
                    break;
                case AxisState.Enable:
                    if (NeedUpdateTunerState)
                    {
                        TunerState = AxisTunerState.EnableAndNotSameUM;
                    }
                    else
                    {
                        TunerState = AxisTunerState.Enable;
                    }
                    break;
                case AxisState.Disconnected:
                    TunerState = AxisTunerState.Disconnected;
                    break;
            }
        }

        public AxisTunerState TunerState
        {
            get { return _tunerState; }
            set
            {
                // The text is written before _tunerState changes because the StatusTxt setter
                // ignores writes while the state is already EnableAndNotSameUM. If the field were
                // assigned first, the WrongUnitMode text would be blocked.
                if (value == AxisTunerState.EnableAndNotSameUM)
                {
                    StatusTxt = Resources.WrongUnitMode;
                }
                _tunerState = value;
                // Every assignment, even of the same state, drops the pending mismatch flag;
                // SetTunerState relies on setting it again afterwards.
                NeedUpdateTunerState = false;
                NotifyPropertyChanged("TunerState");
            }
        }

        public double Position
        {
            get { return _position; }
            set
            {
                if (_position != value)
                {
                    _position = value;
                    NotifyPropertyChanged("Position");
                }
            }
        }

        public UnitMode UnitMode
        {
            get { return _unitMode; }
            set
            {
                if (_unitMode != value)
                {
                    _unitMode = value;
                    // OnUnitModeChange runs before the notification, so IsForMove,
                    // IsNotCurrentMode and homing availability already match the new mode when
                    // listeners react.
                    OnUnitModeChange();
                    NotifyPropertyChanged("UnitMode");
                }
            }
        }

        public virtual void SetTabNumber(UnitMode unitMode) { }

        public float Velocity
        {
            get { return _velocityOfMainFeedback; }
            set
            {
                if (_velocityOfMainFeedback != value)
                {
                    _velocityOfMainFeedback = value;
                    NotifyPropertyChanged("Velocity");
                }
            }
        }

        public float ActiveCurrent
        {
            get { return _activeCurrent; }
            set
            {
                if (_activeCurrent != value)
                {
                    _activeCurrent = value;
                    NotifyPropertyChanged("ActiveCurrent");
                }
            }
        }

        public int Status
        {
            get { return _programStatus; }
            set
            {
                if (_programStatus != value)
                {
                    _programStatus = value;
                    // Setting a new code also rewrites ProgramStatusTxt. An unchanged code leaves
                    // the text alone, which is why RefreshParametersOnce calls SetProgramStatus
                    // explicitly.
                    SetProgramStatus(_programStatus);
                    NotifyPropertyChanged("Status");
                }
            }
        }

        public int OV2
        {
            get { return _ov2; }
            set
            {
                if (_ov2 != value)
                {
                    _ov2 = value;
                    // OV2 is the operation-mode code that SetStatus switches on. An unchanged
                    // value skips the recompute, so code that needs fresh text calls
                    // SetStatus(OV2) itself.
                    SetStatus(_ov2);
                    NotifyPropertyChanged("OV2");
                }
            }
        }

        public string StatusTxt
        {
            get { return _statusTxt; }
            set
            {
                // While the tuner shows a unit-mode mismatch, every write is ignored, so the
                // WrongUnitMode text set by TunerState stays visible over the results of
                // SetStatus.
                if (_statusTxt != value && TunerState != AxisTunerState.EnableAndNotSameUM)
                {
                    _statusTxt = value;
                    // Only non-empty texts on a connected target are logged, so clearing the text
                    // adds no log line.
                    if (!string.IsNullOrEmpty(_statusTxt) && SelectedTarget.Connected)
                    {
                        log.Debug("Drive " + SelectedTarget + ": Motion status = " + _statusTxt);
                    }
                    NotifyPropertyChanged("StatusTxt");
                }
            }
        }

        public string ProgramStatusTxt
        {
            get { return _programStatusTxt; }
            set
            {
                if (_programStatusTxt != value)
                {
                    _programStatusTxt = value;
                    NotifyPropertyChanged("ProgramStatusTxt");
                }
            }
        }

        public string ErrorStatus
        {
            get { return _errorStatus; }
            set
            {
                if (_errorStatus != value)
                {
                    _errorStatus = value;
                    NotifyPropertyChanged("ErrorStatus");
                }
            }
        }

        public double AbsolutePosition1
        {
            get { return _absolutePosition1; }
            set
            {
                if (_absolutePosition1 != value)
                {
                    _absolutePosition1 = value;
                    NotifyPropertyChanged(PARAM_ABSOLUTE_POSITION1);
                    // Values copied from the motion model (with _updateFromModel set) are not
                    // written back. A user edit is stored into the selected drive's
                    // MotionParameters after clearing isMotionForRefresh, so the motion-model
                    // notification that follows is skipped once.
                    if (SelectedTarget != null && !_updateFromModel)
                    {
                        isMotionForRefresh = false;
                        (SelectedTarget as SingleAxisTargetModel).MotionParameters.AbsolutePosition1 = _absolutePosition1;
                    }
                }
            }
        }

        public double AbsolutePosition2
        {
            get { return _absolutePosition2; }
            set
            {
                if (_absolutePosition2 != value)
                {
                    _absolutePosition2 = value;
                    NotifyPropertyChanged(PARAM_ABSOLUTE_POSITION2);
                    // Same write-back and skip-once rule as AbsolutePosition1.
                    if (SelectedTarget != null && !_updateFromModel)
                    {
                        isMotionForRefresh = false;
                        (SelectedTarget as SingleAxisTargetModel).MotionParameters.AbsolutePosition2 = _absolutePosition2;
                    }
                }
            }
        }

        public bool AbsoluteIsRepetitive
        {
            get { return _absoluteIsRepetitive; }
            set
            {
                if (_absoluteIsRepetitive != value)
                {
                    _absoluteIsRepetitive = value;
                    NotifyPropertyChanged("AbsoluteIsRepetitive");
                    if (SelectedTarget != null && !_updateFromModel)
                    {
                        isMotionForRefresh = false;
                        (SelectedTarget as SingleAxisTargetModel).MotionParameters.AbsoluteIsRepetitive = _absoluteIsRepetitive;
                    }
                }
            }
        }

        public double RelativePosition
        {
            get { return _relativePosition; }
            set
            {
                if (_relativePosition != value)
                {
                    _relativePosition = value;
                    NotifyPropertyChanged(PARAM_RELATIVE_POSITION);
                    if (SelectedTarget != null && !_updateFromModel)
                    {
                        isMotionForRefresh = false;
                        (SelectedTarget as SingleAxisTargetModel).MotionParameters.RelativePosition = _relativePosition;
                    }
                }
            }
        }

        public bool RelativeIsRepetitive
        {
            get { return _relativeIsRepetitive; }
            set
            {
                if (_relativeIsRepetitive != value)
                {
                    _relativeIsRepetitive = value;
                    NotifyPropertyChanged("RelativeIsRepetitive");
                    // Repetitive flags use the same write-back rule; IsRepetitiveEnable, set
                    // during refresh, decides whether they are offered.
                    if (SelectedTarget != null && !_updateFromModel)
                    {
                        isMotionForRefresh = false;
                        (SelectedTarget as SingleAxisTargetModel).MotionParameters.RelativeIsRepetitive = _relativeIsRepetitive;
                    }
                }
            }
        }

        public bool JoggingRunHeld
        {
            get { return _joggingRunHeld; }
            set
            {
                if (_joggingRunHeld != value)
                {
                    _joggingRunHeld = value;
                    NotifyPropertyChanged("JoggingRunHeld");
                    if (SelectedTarget != null && !_updateFromModel)
                    {
                        isMotionForRefresh = false;
                        (SelectedTarget as SingleAxisTargetModel).MotionParameters.JoggingRunHeld = _joggingRunHeld;
                    }
                }
            }
        }

        public double Speed
        {
            get { return _joggingSpeed; }
            set
            {
                if (_joggingSpeed != value)
                {
                    // Zero and negative inputs are stored as 0; for example, -20 is stored as 0.
                    // The equality test compares the raw input with the stored value, so assigning
                    // -20 again repeats the clamp and the notification.
                    if (value > 0)
                    {
                        _joggingSpeed = value;
                    }
                    else
                    {
                        _joggingSpeed = 0;
                    }
                    // Edits that do not come from the motion model go to the drive as
                    // PTPProfilerSpeed. With no SingleAxisTargetModel selected, the value stays
                    // local.
                    if (!_updateFromModel)
                    {
                        if (SelectedDrive != null)
                        {
                            SelectedDrive.PTPProfilerSpeed = value;
                        }
                    }

                    NotifyPropertyChanged(PARAM_SPEED);
                }
            }
        }

        public double DwellTime
        {
            get { return _dwellTime; }
            set
            {
                if (_dwellTime != value)
                {
                    _dwellTime = value;
                    if (!_updateFromModel)
                    {
                        if (SelectedDrive != null)
                        {
                            SelectedDrive.DwellTime = value;
                        }
                    }

                    NotifyPropertyChanged(PARAM_DWELL_TIME);
                }
            }
        }

        public float Current
        {
            get { return _current; }
            set
            {
                if (_current != value)
                {
                    _current = value;
                    NotifyPropertyChanged("Current");
                    // The value lands in CurrentTorqueCommand1 of the motion parameters, under the
                    // same skip-once rule as the position fields.
                    if (SelectedTarget != null && !_updateFromModel)
                    {
                        isMotionForRefresh = false;
                        (SelectedTarget as SingleAxisTargetModel).MotionParameters.CurrentTorqueCommand1 = _current;
                    }
                }
            }
        }

        public double Acceleration
        {
            get { return _acceleration; }
            set
            {
                if (_acceleration != value)
                {
                    _acceleration = value;
                    // Same pattern as Speed: the local field changes first, then the selected
                    // drive receives the value unless _updateFromModel is set. The remaining ramp,
                    // torque and homing setters below follow this pattern too.
                    if (!_updateFromModel)
                    {
                        if (SelectedDrive != null)
                        {
                            SelectedDrive.Acceleration = value;
                        }
                    }

                    NotifyPropertyChanged(PARAM_ACCELERATION);
                }
            }
        }

        public double Deceleration
        {
            get { return _deceleration; }
            set
            {
                if (_deceleration != value)
                {
                    _deceleration = value;
                    if (!_updateFromModel)
                    {
                        if (SelectedDrive != null)
                        {
                            SelectedDrive.Deceleration = value;
                        }
                    }

                    NotifyPropertyChanged(PARAM_DECELERATION);
                }
            }
        }

        public double StopDeceleration
        {
            get { return _stopDeceleration; }
            set
            {
                if (_stopDeceleration != value)
                {
                    _stopDeceleration = value;
                    if (!_updateFromModel)
                    {
                        if (SelectedDrive != null)
                        {
                            SelectedDrive.StopDeceleration = value;
                        }
                    }

                    NotifyPropertyChanged(PARAM_STOP_DECELERATION);
                }
            }
        }

        public int SmoothFactor
        {
            get { return _smoothFactor; }
            set
            {
                if (_smoothFactor != value)
                {
                    _smoothFactor = value;
                    if (!_updateFromModel)
                    {
                        if (SelectedDrive != null)
                        {
                            SelectedDrive.SmoothFactor = value;
                        }
                    }

                    NotifyPropertyChanged(PARAM_SMOOTH);
                }
            }
        }

        public double AccelerationDeceleration
        {
            get { return _accelerationDeceleration; }
            set
            {
                if (_accelerationDeceleration != value)
                {
                    _accelerationDeceleration = value;
                    NotifyPropertyChanged(PARAM_ACCELERATION_DECELERATION);
                }
                // The drive write sits outside the change test, so every assignment, even of an
                // equal value, sets both Acceleration and Deceleration on the drive.
                // OnUnitModeChange and RefreshParametersOnce fill this from the drive's
                // Acceleration in Stepper mode.
                if (!_updateFromModel)
                {
                    if (SelectedDrive != null)
                    {
                        SelectedDrive.Acceleration = value;
                        SelectedDrive.Deceleration = value;
                    }
                }
            }
        }

        public int StatusRegister
        {
            get { return _statusRegister; }
            set
            {
                if (_statusRegister != value)
                {
                    // The register is stored before SetStatus runs, because SetStatus and
                    // CheckForMarkingJogging read it through the velocity and profiler-movement
                    // bits. ProcessStatusRegister reads the drive's own register. No change
                    // notification is raised for StatusRegister itself.
                    _statusRegister = value;
                    ProcessStatusRegister();
                    SetStatus(_ov2);
                }
            }
        }

        public bool Rls
        {
            get { return _rls; }
            set
            {
                if (_rls != value)
                {
                    _rls = value;
                    NotifyPropertyChanged("Rls");
                }
            }
        }

        public bool Fls
        {
            get { return _fls; }
            set
            {
                if (_fls != value)
                {
                    _fls = value;
                    NotifyPropertyChanged("Fls");
                }
            }
        }

        public float HoldingTorqueInStandStill
        {
            get { return _holdingTorqueInStandStill; }
            set
            {
                if (_holdingTorqueInStandStill != value)
                {
                    _holdingTorqueInStandStill = value;
                    if (!_updateFromModel)
                    {
                        if (SelectedDrive != null)
                        {
                            SelectedDrive.HoldingTorqueInStandStill = value;
                        }
                    }

                    NotifyPropertyChanged(PARAM_HOLDING_TORQUE_IN_STAND_STILL);
                }
            }
        }

        public float TorqueWhileInConstantSpeed
        {
            get { return _torqueWhileInConstantSpeed; }
            set
            {
                if (_torqueWhileInConstantSpeed != value)
                {
                    _torqueWhileInConstantSpeed = value;
                    if (!_updateFromModel)
                    {
                        if (SelectedDrive != null)
                        {
                            SelectedDrive.TorqueWhileInConstantSpeed = value;
                        }
                    }

                    NotifyPropertyChanged(PARAM_TORQUE_WHILE_IN_CONSTANT_SPEED);
                }
            }
        }

        public float TorqueWhileAccelerating
        {
            get { return _torqueWhileAccelerating; }
            set
            {
                if (_torqueWhileAccelerating != value)
                {
                    _torqueWhileAccelerating = value;
                    if (!_updateFromModel)
                    {
                        if (SelectedDrive != null)
                        {
                            SelectedDrive.TorqueWhileAccelerating = value;
                        }
                    }

                    NotifyPropertyChanged(PARAM_TORQUE_WHILE_ACCELERATING);
                }
            }
        }

        public float AccelerationCurrentFeedForward
        {
            get { return _accelerationCurrentFeedForward; }
            set
            {
                if (_accelerationCurrentFeedForward != value)
                {
                    _accelerationCurrentFeedForward = value;
                    if (!_updateFromModel)
                    {
                        if (SelectedDrive != null)
                        {
                            SelectedDrive.AccelerationCurrentFeedForward = value;
                        }
                    }

                    NotifyPropertyChanged(PARAM_ACCELERATION_CURRENT_FEED_FORWARD);
                }
            }
        }

        public float VelocityCurrentFeedForward
        {
            get { return _velocityCurrentFeedForward; }
            set
            {
                if (_velocityCurrentFeedForward != value)
                {
                    _velocityCurrentFeedForward = value;
                    if (!_updateFromModel)
                    {
                        if (SelectedDrive != null)
                        {
                            SelectedDrive.VelocityCurrentFeedForward = value;
                        }
                    }

                    NotifyPropertyChanged(PARAM_VELOCITY_CURRENT_FEED_FORWARD);
                }
            }
        }

        /// <summary>
        /// Gets max available homing torque limit
        /// </summary>
        public float MaxHomingTorqueLimit
        {
            // Takes the smaller of PL[1] and 50 times CL[1]; for example, PL1 = 40 and
            // CurrentLimitParameter1 = 0.5 give Math.Min(40, 25) = 25. Both setters below raise
            // MaxHomingTorqueLimit, so bound limits follow either input.
            get { return Math.Min(_pL1, _currentLimitParameter1 * 50); }
        }

        /// <summary>
        /// Gets or sets the CurrentLimitParameter1 (CL[1])
        /// </summary>
        public float CurrentLimitParameter1
        {
            get { return _currentLimitParameter1; }
            set
            {
                if (value != _currentLimitParameter1)
                {
                    _currentLimitParameter1 = value;
                    NotifyPropertyChanged("CurrentLimitParameter1");
                    NotifyPropertyChanged("MaxHomingTorqueLimit");
                }
            }
        }

        /// <summary>
        /// Gets or sets the PL1 (PL[1])
        /// </summary>
        public float PL1
        {
            get { return _pL1; }
            set
            {
                if (_pL1 != value)
                {
                    _pL1 = value;
                    NotifyPropertyChanged("PL1");
                    NotifyPropertyChanged("MaxHomingTorqueLimit");
                }
            }
        }

        /// <summary>
        /// Gets or sets  the fieldbus state
        /// </summary>
        public int FieldbusState
        {
            get { return _FieldbusState; }
            set
            {
                if (_FieldbusState != value)
                {
                    _FieldbusState = value;
                    NotifyPropertyChanged("FieldbusState");
                }
            }
        }

        /// <summary>
        /// Gets or sets Homing Method
        /// </summary>
        public HomingMethodEnum HomingMethod
        {
            get { return _homingMethod; }
            set
            {
                // Values that are not defined members of HomingMethodEnum are dropped silently and
                // the previous method stays. This is what happens when Enum.Parse in
                // RefreshParametersOnce turns an unknown drive number into an undefined enum
                // value.
                if (Enum.IsDefined(typeof(HomingMethodEnum), value))
                {
                    if (_homingMethod != value)
                    {
                        _homingMethod = value;
                        if (!_updateFromModel)
                        {
                            if (SelectedDrive != null)
                            {
                                // The drive stores the method as its integer value.
                                SelectedDrive.HomingMethod = (int)value;
                            }
                        }

                        NotifyPropertyChanged(PARAM_HOMING_METHOD);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets Homing Offset
        /// </summary>
        public int HomingOffset
        {
            get { return _homingOffset; }
            set
            {
                if (_homingOffset != value)
                {
                    _homingOffset = value;
                    if (!_updateFromModel)
                    {
                        if (SelectedDrive != null)
                        {
                            SelectedDrive.HomingOffset = value;
                        }
                    }

                    NotifyPropertyChanged(PARAM_HOMING_OFSET);
                }
            }
        }

        /// <summary>
        /// Gets or sets Homing Acceleration
        /// </summary>
        public uint HomingAcceleration
        {
            get { return _homingAcceleration; }
            set
            {
                if (_homingAcceleration != value)
                {
                    _homingAcceleration = value;
                    if (!_updateFromModel)
                    {
                        if (SelectedDrive != null)
                        {
                            SelectedDrive.HomingAcceleration = value;
                        }
                    }

                    NotifyPropertyChanged(PARAM_HOMING_ACCELERATION);
                }
            }
        }

        /// <summary>
        /// Gets or sets Homing TorqueLimit
        /// </summary>
        public float HomingTorqueLimit
        {
            get { return _homingTorqueLimit; }
            set
            {
                if (_homingTorqueLimit != value)
                {
                    _homingTorqueLimit = value;
                    if (!_updateFromModel)
                    {
                        if (SelectedDrive != null)
                        {
                            SelectedDrive.HomingTorqueLimit = value;
                        }
                    }

                    NotifyPropertyChanged(PARAM_TORQUE_LIMIT);
                }
            }
        }

        /// <summary>
        /// Gets or sets Homing PositionLimit
        /// </summary>
        public int HomingPositionLimit
        {
            get { return _homingPositionLimit; }
            set
            {
                if (_homingPositionLimit != value)
                {
                    _homingPositionLimit = value;
                    if (!_updateFromModel)
                    {
                        if (SelectedDrive != null)
                        {
                            SelectedDrive.HomingPositionLimit = value;
                        }
                    }

                    NotifyPropertyChanged(PARAM_POSITION_LIMIT);
                }
            }
        }

        /// <summary>
        /// Gets or sets Homing TimeLimit
        /// </summary>
        public int HomingTimeLimit
        {
            get { return _homingTimeLimit; }
            set
            {
                if (_homingTimeLimit != value)
                {
                    _homingTimeLimit = value;
                    if (!_updateFromModel)
                    {
                        if (SelectedDrive != null)
                        {
                            SelectedDrive.HomingTimeLimit = value;
                        }
                    }

                    NotifyPropertyChanged(PARAM_TIME_LIMIT);
                }
            }
        }

        /// <summary>
        /// Gets or sets Homing DetectionVelocityLimit
        /// </summary>
        public float DetectionVelocityLimit
        {
            get { return _detectionVelocityLimit; }
            set
            {
                if (_detectionVelocityLimit != value)
                {
                    _detectionVelocityLimit = value;
                    if (!_updateFromModel)
                    {
                        if (SelectedDrive != null)
                        {
                            // The drive property is named HomingDetectionVelocityLimit, unlike the
                            // local name, so TargetModel_PropertyChanged matches it by a literal
                            // string rather than by the constant.
                            SelectedDrive.HomingDetectionVelocityLimit = value;
                        }
                    }

                    NotifyPropertyChanged(PARAM_DETECTION_VELOCITY_LIMIT);
                }
            }
        }

        /// <summary>
        /// Gets or sets Homing DetectionTimeLimit
        /// </summary>
        public int DetectionTimeLimit
        {
            get { return _detectionTimeLimit; }
            set
            {
                if (_detectionTimeLimit != value)
                {
                    _detectionTimeLimit = value;
                    if (!_updateFromModel)
                    {
                        if (SelectedDrive != null)
                        {
                            SelectedDrive.HomingDetectionTimeLimit = value;
                        }
                    }

                    NotifyPropertyChanged(PARAM_DETECTION_TIME_LIMIT);
                }
            }
        }

        /// <summary>
        /// Gets or sets High speed
        /// </summary>
        public uint HighSpeed
        {
            get { return _highSpeed; }
            set
            {
                if (_highSpeed != value)
                {
                    _highSpeed = value;
                    if (!_updateFromModel)
                    {
                        if (SelectedDrive != null)
                        {
                            SelectedDrive.HighSpeed = value;
                        }
                    }

                    NotifyPropertyChanged(PARAM_HIGH_SPEED);
                }
            }
        }

        /// <summary>
        /// Gets or sets Low speed
        /// </summary>
        public uint LowSpeed
        {
            get { return _lowSpeed; }
            set
            {
                if (_lowSpeed != value)
                {
                    _lowSpeed = value;
                    if (!_updateFromModel)
                    {
                        if (SelectedDrive != null)
                        {
                            SelectedDrive.LowSpeed = value;
                        }
                    }

                    NotifyPropertyChanged(PARAM_LOW_SPEED);
                }
            }
        }

        /// <summary>
        /// The drive whose events are currently subscribed. It is compared with each new selection
        /// and replaced only after base.OnSelectedTargetChanged has received it as the old target.
        /// </summary>
        private SingleAxisTargetModel _oldTarget;

        /// <summary>
        /// When true, OnSelectedTargetChanged returns at once: there is no rebinding, no refresh
        /// and no SelectedTarget notification.
        /// </summary>
        public bool NoRelateTargetSelectionChanging { get; set; }

        #endregion

        #region ActionMethods

        protected override void OnSelectedTargetChanged(TargetSelectionEventArgs e)
        {
            if (NoRelateTargetSelectionChanging)
                return;
            // Re-selecting the same drive skips rebinding and refresh but still raises the
            // SelectedTarget notification at the end.
            if (_oldTarget == null || !_oldTarget.Equals(e.NewTarget))
            {
                #region event handling

                // Each handler added below is removed from the previous drive, so a drive that is
                // no longer selected stops feeding this model. The motion-model handler is removed
                // from whichever MotionParameters instance the drive currently holds.
                if (_oldTarget != null)
                {
                    if (_oldTarget != null)
                    {
                        _oldTarget.PropertyChanged -= TargetModel_PropertyChanged;
                    }
                    _oldTarget.UpToDateParamsContainer.ParameterUpdatedEvent -=
                        UpToDateParamsContainer_ParameterUpdatedEvent;
                    _oldTarget.MotionParametersChanged -= OnMotionParametersChanged;
                    _oldTarget.MotionParameters.PropertyChanged -= motionModel_PropertyChanged;
                    _oldTarget.LoadDriveCalledEvent -= LoadOrOrResetCalled;
                    _oldTarget.ResetCalledEvent -= LoadOrOrResetCalled;
                }

                if (e.NewTarget != null)
                {
                    if (e.NewTarget != null)
                    {
                        e.NewTarget.PropertyChanged += TargetModel_PropertyChanged;
                    }

                    // The extra subscriptions need a SingleAxisTargetModel. Any other target type
                    // gets only the plain PropertyChanged hook, and TargetModel_PropertyChanged
                    // ignores senders of other types.
                    if (e.NewTarget is SingleAxisTargetModel)
                    {
                        (e.NewTarget as SingleAxisTargetModel).UpToDateParamsContainer.ParameterUpdatedEvent +=
                            UpToDateParamsContainer_ParameterUpdatedEvent;
                        ((SingleAxisTargetModel) e.NewTarget).MotionParametersChanged += OnMotionParametersChanged;
                        ((SingleAxisTargetModel) e.NewTarget).MotionParameters.PropertyChanged +=
                            motionModel_PropertyChanged;
                        (e.NewTarget as SingleAxisTargetModel).LoadDriveCalledEvent += LoadOrOrResetCalled;
                        (e.NewTarget as SingleAxisTargetModel).ResetCalledEvent += LoadOrOrResetCalled;
                    }
                }
                else //no selected drive
                {
                    // With no drive selected, the unit mode returns to PositionLoop so the
                    // mode-dependent flags reset.
                    UnitMode = UnitMode.PositionLoop;
                }

                #endregion

                #region parameters posting in controls

                // Values are copied now only when no drive is selected or the drive is not loading
                // data. During a load the status shows Disconnected, and the copy happens when the
                // DataLoadOn change reaches TargetModel_PropertyChanged. A non-null target that is
                // not a SingleAxisTargetModel also takes the Disconnected branch.
                if (e.NewTarget == null || (e.NewTarget is SingleAxisTargetModel && !((SingleAxisTargetModel) e.NewTarget).DataLoadOn))
                {
                    RefreshParametersOnce();
                }
                else
                {
                    DriveStatus = AxisState.Disconnected;
                }
                #endregion

                #region other

                // The base class receives _oldTarget as the previous target, so this call must
                // come before _oldTarget is replaced on the next line.
                base.OnSelectedTargetChanged(new TargetSelectionEventArgs(_oldTarget, e.NewTarget));

                _oldTarget = e.NewTarget as SingleAxisTargetModel;

                SetIsZENTETOR_Drive();
            }

            #endregion

            // Raised whether or not the target actually changed, as long as
            // NoRelateTargetSelectionChanging is false.
            NotifyPropertyChanged("SelectedTarget");
        }

        protected virtual void UpToDateParamsContainer_ParameterUpdatedEvent(object sender, ParameterChangedEventArgs args)
        {
            // CA[28] is the value MotorTypeHelper.IsDCMotor tests, so a change decides again
            // whether StepperApp is offered. int.Parse throws FormatException if the new value's
            // text is not an integer.
            if (args.Name == "CA" && args.Index == 28)
            {
                AddOrRemoveStepperModes(int.Parse(args.NewValue.ToString()));
                NotifyPropertyChanged("DriveModeAvailableValues");
            }
        }

        private void LoadOrOrResetCalled(object sender, EventArgs e)
        {
            // Both a drive load and a reset trigger a full re-copy of the drive's values.
            RefreshParametersOnce();
        }

        private void AxisMotionToolModel_CommunicationEvent(CommunicationEventData data)
        {
            // Only events for the selected target are handled, and none while that drive is
            // loading data.
            if (data.TargetModel != null && data.TargetModel == SelectedTarget)
            {
                if (SelectedTarget == null || !((SingleAxisTargetModel)SelectedTarget).DataLoadOn)
                {
                    switch (data.CommunicationEventType)
                    {
                        case CommunicationEventType.TargetInitializationCompleted:
                            // After initialization, the state follows the drive's enabled flag;
                            // attaching a target resets it to Disconnected.
                            if (((SingleAxisTargetModel) (data.TargetModel)).CurrentStatus.MotorIsEnabled)
                            {
                                DriveStatus = AxisState.Enable;
                            }
                            else
                            {
                                DriveStatus = AxisState.Disabled;
                            }
                            break;
                        case CommunicationEventType.TargetAttachedEvent:
                            DriveStatus = AxisState.Disconnected;
                            break;
                    }

                    // A separate switch lets initialization both set DriveStatus and refresh.
                    // Status letters only refresh, which recomputes DriveStatus through
                    // ProcessStatusRegister.
                    switch (data.CommunicationEventType)
                    {
                        case CommunicationEventType.TargetInitializationCompleted:
                        case CommunicationEventType.CurrentStatusLetterReceived:
                        case CommunicationEventType.CurrentStatusEmergencyLetterReceived:
                            RefreshParametersOnce();
                            break;
                    }
                }
            }
        }

        private void OnMotionParametersChanged(object sender, MotionParametersEventArgs e)
        {
            // The subscription moves from the replaced MotionModel to the new one before the
            // values are copied, so later changes on the new model keep arriving.
            e.OldMotionModel.PropertyChanged -= motionModel_PropertyChanged;
            e.NewMotionModel.PropertyChanged += motionModel_PropertyChanged;
            setMotionParameters(e.NewMotionModel);
        }

        protected void SetStatus(int status = -10)
        {
            var targetModel = SelectedTarget as SingleAxisTargetModel;
            // -10 is the "no status" sentinel and also the default. The sentinel, or the absence
            // of a SingleAxisTargetModel, clears the text and returns before the homing,
            // jogging-marking and zeroing updates below.
            if (status == -10 || targetModel == null)
            {
                StatusTxt = "";
                return;
            }

            // Cleared first; only cases that detect movement set it again. It feeds IsZeroEnable
            // and CheckForHoming after the switch.
            _isInMotion = false;
            // A disabled PTP motion status overrides the operation mode entirely.
            if (targetModel.MotionStatus == DriveMotionStatuses.MsPtpDisabled)
            {
                StatusTxt = Resources.DriveMotionStatus_Disabled;
            }
            else
            {
                // In-target and movement suffixes are added only for the single-axis subclass.
                bool IsSingle = this is SingleAxisMotionToolModel;
                switch (status)
                {
                    case (int)DriveOperationModes.Jogging:
                        // VelocityCommand decides between standstill and motion. For example, in
                        // the single-axis tool with VelocityCommand 0 and MsPtpOperational, the
                        // text is StandStil_Text + And + InTarget_Text. A non-zero command also
                        // appends the velocity display name.
                        if (targetModel.VelocityCommand == 0)
                        {
                            StatusTxt = Resources.StandStil_Text;
                        }
                        else
                        {
                            StatusTxt = Resources.InMotion_Text;
                            _isInMotion = true;
                        }
                        if (IsSingle && targetModel.MotionStatus == DriveMotionStatuses.MsPtpOperational)
                        {
                            StatusTxt = StatusTxt + Resources.And + Resources.InTarget_Text;
                            if (targetModel.VelocityCommand != 0)
                            {
                                StatusTxt = StatusTxt + " " + Resources.VelocityProperty_DispalyName;
                            }
                        }
                        break;

                    case (int)DriveOperationModes.TorqueMode:
                        if (targetModel.FirmwareMainVersion >= new Version("01.01.07.14"))
                        {
                            var inMotion = StatusRegister & (int)TargetStatusWord.SW_MOTOR_VELOCITY_IS_NOT_0;
                            if (inMotion == 0)
                            {
                                StatusTxt = Resources.StandStil_Text;
                            }
                            else
                            {
                                StatusTxt = Resources.InMotion_Text;
                                _isInMotion = true;
                            }
                            if (IsSingle && targetModel.MotionStatus == DriveMotionStatuses.MsPtpOperational)
                            {
                                StatusTxt += Resources.And + Resources.InTarget_Text + " " + Resources.TorqueProperty_DispalyName;
                            }
                        }
                        else
                        {
                            if (targetModel.MotionStatus == DriveMotionStatuses.MsPtpOperational)
                            {
                                StatusTxt = Resources.InTarget_Text + " " + Resources.TorqueProperty_DispalyName;
                            }
                            else
                            {
                                StatusTxt = Resources.DriveMotionStatus_Enabled;
                            }
                        }
                        break;

                    case (int)DriveOperationModes.HomingMode:
                        // A homing error takes precedence: the error text is set, and the break
                        // skips the motion suffix.
                        var isHomeError = targetModel.StatusWord & (int)TargetStatusWord.SW_HOMING_ERROR;
                        if (isHomeError != 0)
                        {
                            StatusTxt = Resources.DriveMotionStatus_HomeError;
                            break;
                        }
                        var isHomeUnattained = targetModel.StatusWord & (int) TargetStatusWord.SW_HOMING_UNATTAINED;
                        var isHomeAchieve = targetModel.StatusWord & (int)TargetStatusWord.SW_HOMING_ACHIEVED;
                        // An achieved home gives HomeAttained. Otherwise a set unattained bit
                        // gives HomeMode, and a clear one gives the plain homing display name.
                        if (isHomeAchieve == 0)
                        {
                            if (isHomeUnattained == 0)
                            {
                                StatusTxt = Resources.HomingProperty_DispalyName;
                            }
                            else
                            {
                                StatusTxt = Resources.DriveMotionStatus_HomeMode;
                            }
                        }
                        else
                        {
                            StatusTxt = Resources.DriveMotionStatus_HomeAttained;
                        }

                        // In the single-axis tool, a clear unattained bit counts as moving and a
                        // set one as standstill. For example, achieved with unattained clear gives
                        // HomeAttained + Comma + InMotion_Text.
                        if (IsSingle)
                        {
                            if (isHomeUnattained == 0)
                            {
                                StatusTxt = StatusTxt + Resources.Comma + Resources.InMotion_Text;
                                _isInMotion = true;
                            }
                            else
                            {
                                StatusTxt = StatusTxt + Resources.Comma + Resources.StandStil_Text;
                            }
                        }
                        break;

                    // Velocity-type modes and sinusoidal commutation decide only on
                    // VelocityCommand.
                    case (int)DriveOperationModes.ProfileVelocity:
                    case (int)DriveOperationModes.CyclicSynchronousVelocity:
                    case (int)DriveOperationModes.SinusoidalCommutation:
                        if (targetModel.VelocityCommand == 0)
                        {
                            StatusTxt = Resources.StandStil_Text;
                        }
                        else
                        {
                            StatusTxt = Resources.InMotion_Text;
                            _isInMotion = true;
                        }
                        break;
                    case (int)DriveOperationModes.CyclicSynchronousTorque:
                        // Uses the same firmware split as TorqueMode but adds no in-target text;
                        // older firmware shows the enabled text.
                        if (targetModel.FirmwareMainVersion >= new Version("01.01.07.14"))
                        {
                            var inMotion = StatusRegister & (int)TargetStatusWord.SW_MOTOR_VELOCITY_IS_NOT_0;
                            if (inMotion == 0)
                            {
                                StatusTxt = Resources.StandStil_Text;
                            }
                            else
                            {
                                StatusTxt = Resources.InMotion_Text;
                                _isInMotion = true;
                            }
                        }
                        else
                        {
                            StatusTxt = Resources.DriveMotionStatus_Enabled;
                        }
                        break;
                    case (int)DriveOperationModes.TwoPhasePointToPoint:
                        // Any other MotionStatus leaves StatusTxt as an earlier call set it.
                        switch (targetModel.MotionStatus)
                        {
                            case DriveMotionStatuses.MsPtpInProgress:
                                StatusTxt = Resources.InMotion_Text;
                                _isInMotion = true;
                                break;
                            case DriveMotionStatuses.MsPtpEnabled:
                                StatusTxt = Resources.StandStil_Text;
                                break;
                            case DriveMotionStatuses.MsPtpOperational:
                                StatusTxt = Resources.DriveMotionStatus_TargetReached;
                                break;
                        }
                        break;
                    default:
                        // Unknown mode codes clear the text.
                        StatusTxt = "";
                        break;
                }
            }
            // These run after the switch: CheckForHoming reads _isInMotion, and
            // CheckForMarkingJogging reads StatusRegister and OV2. A moving axis disables zeroing.
            CheckForHoming();
            CheckForMarkingJogging();
            IsZeroEnable = !_isInMotion;
        }

        protected bool IsStatusOk(int checkStatus)
        {
            // Returns true for the eight operation modes that SetStatus formats explicitly; any
            // other code gives false.
            switch (checkStatus)
            {
                case (int)DriveOperationModes.ProfileVelocity:
                case (int)DriveOperationModes.CyclicSynchronousVelocity:
                case (int)DriveOperationModes.Jogging:
                case (int)DriveOperationModes.HomingMode:
                case (int)DriveOperationModes.CyclicSynchronousTorque:
                case (int)DriveOperationModes.SinusoidalCommutation:
                case (int)DriveOperationModes.TwoPhasePointToPoint:
                case (int)DriveOperationModes.TorqueMode:
                    return true;
                default:
                    return false;
            }
        }

        public void SetProgramStatus(int status)
        {
            // Codes outside the four known program states, such as the -10 sentinel used on
            // refresh, clear the text.
            switch (status)
            {
                case (int)ProgramStatuses.Halted://0
                    ProgramStatusTxt = Resources.DriveProgramStatus_Halted;
                    break;
                case (int)ProgramStatuses.ProgramNotExist://-2
                    ProgramStatusTxt = Resources.DriveProgramStatus_NotExist;
                    break;
                case (int)ProgramStatuses.Running://1
                    ProgramStatusTxt = Resources.DriveProgramStatus_Running;
                    break;
                case (int)ProgramStatuses.Stopped://-1
                    ProgramStatusTxt = Resources.DriveProgramStatus_Stopped;
                    break;
                default:
                    ProgramStatusTxt = "";
                    break;
            }
        }

        protected virtual void OnUnitModeChange()
        {
            // SetIsForMove and CheckForHoming both read the new _unitMode. In Stepper mode the
            // combined ramp is seeded from the drive's Acceleration, and through that setter the
            // value is also written to the drive's acceleration and deceleration.
            SetIsForMove(_unitMode);
            CheckForHoming();
            var driveModel = SelectedTarget as SingleAxisTargetModel;
            if (driveModel != null && this.UnitMode == UnitMode.Stepper)
            {
                AccelerationDeceleration = driveModel.Acceleration;
            }
        }

        /// <summary>
        /// Initializes the available drive modes
        /// </summary>
        protected virtual void InitDriveAvailableValues()
        {
            // A fresh collection is built each time. The three loop modes are always included;
            // StepperApp is added only when AddOrRemoveStepperModes allows it for the selected
            // drive's CA[28].
            DriveModeAvailableValues = new ObservableCollection<KeyValuePair<UnitMode, string>>();
            DriveModeAvailableValues.Add(new KeyValuePair<UnitMode, string>(UnitMode.PositionLoop, Resources.STR_DRIVE_MODE_POSITION_LOOP));
            DriveModeAvailableValues.Add(new KeyValuePair<UnitMode, string>(UnitMode.VelocityLoop, Resources.STR_DRIVE_MODE_VELOCITY_LOOP));
            DriveModeAvailableValues.Add(new KeyValuePair<UnitMode, string>(UnitMode.CurrentLoop, Resources.STR_DRIVE_MODE_CURRENT_LOOP));

            if (SelectedTarget is SingleAxisTargetModel)
            {
                var ca28 = ((SingleAxisTargetModel)SelectedTarget).GetBestParamValueAsInteger("CA[28]");
                AddOrRemoveStepperModes(ca28);
            }
            NotifyPropertyChanged("DriveModeAvailableValues");
        }

        protected virtual void AddOrRemoveStepperModes(int ca28)
        {
            // Invoke runs the change on the UI dispatcher and blocks until it is done, so the
            // collection bound to the view is edited on its owning thread.
            Application.Current.Dispatcher.Invoke(
                  () =>
                  {
                      // StepperApp is handled only for non-SimplIQ drives with firmware at least
                      // StepperFirmwareVersion; otherwise the list is left as it is. A DC motor
                      // code removes the entry, and any other code adds it once, so repeated calls
                      // never duplicate it.
                      if (IsNotSimpliQ && ((SingleAxisTargetModel)SelectedTarget).FirmwareMainVersion >= NotationConventions.StepperFirmwareVersion)
                      {
                          if (MotorTypeHelper.IsDCMotor(ca28))
                          {
                              if (DriveModeAvailableValues.Any(x => x.Key == UnitMode.StepperApp))
                              {
                                  DriveModeAvailableValues.Remove(DriveModeAvailableValues.First(x => x.Key == UnitMode.StepperApp));
                              }
                          }
                          else
                          {
                              if (!DriveModeAvailableValues.Any(x => x.Key == UnitMode.StepperApp))
                              {
                                  DriveModeAvailableValues.Add(new KeyValuePair<UnitMode, string>(UnitMode.StepperApp, Resources.STR_DRIVE_MODE_STEPPER_APP));
                              }
                          }
                      }
                  }
            );
        }

        /// <summary>
        /// Executes when property was change in selected target
        /// </summary>
        protected virtual void TargetModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Senders that are not SingleAxisTargetModel are ignored. Each case copies one drive
            // property into the matching local property, whose setter raises its own notification.
            if (sender is SingleAxisTargetModel)
            {
                switch (e.PropertyName)
                {
                    case "LastParameterError":
                        if (SelectedDrive.LastParameterError != null)
                        {
                            // While parameters are being updated, error details are collected line
                            // by line in ErrorsOnUpdate instead of being shown.
                            if (_onUpdateParameters)
                            {
                                ErrorsOnUpdate = ErrorsOnUpdate + SelectedDrive.LastParameterError.Details + "\r\n";
                            }
                            else
                            {
                                bool IsSingleAxis = this is SingleAxisMotionToolModel;
                                bool shouldReport = false;
                                // Outside an update, a popup appears only from a visible
                                // single-axis tool or an active multi-axis tool, so hidden or
                                // inactive tools stay silent.
                                if (IsSingleAxis && Visible)
                                {
                                    shouldReport = true;
                                }
                                if (!IsSingleAxis && Active)
                                {
                                    shouldReport = true;
                                }
                                if (shouldReport)
                                {
                                    ErrorDispatchingService.Instance.ShowErrorMessage(SelectedDrive.LastParameterError);
                                }
                            }
                        }
                        break;
                    case "PTPProfilerSpeed":
                        Speed = ((SingleAxisTargetModel)sender).PTPProfilerSpeed;
                        break;
                    case PARAM_ACCELERATION:
                        Acceleration = ((SingleAxisTargetModel)sender).Acceleration;
                        break;
                    case PARAM_DECELERATION:
                        Deceleration = ((SingleAxisTargetModel)sender).Deceleration;
                        break;
                    case PARAM_STOP_DECELERATION:
                        StopDeceleration = ((SingleAxisTargetModel)sender).StopDeceleration;
                        break;
                    case PARAM_SMOOTH:
                        SmoothFactor = ((SingleAxisTargetModel)sender).SmoothFactor;
                        break;
                    case "MainPosition":
                        Position = ((SingleAxisTargetModel)sender).MainPosition;
                        break;
                    case "MainPositionUU":
                        Position = ((SingleAxisTargetModel)sender).MainPositionUU;
                        break;
                    case "VelocityOfMainFeedbackUU":
                        // The user-unit velocity is cast to int, dropping the fraction: 12.7
                        // becomes 12 before it is stored as a float.
                        Velocity = (int)((SingleAxisTargetModel)sender).VelocityOfMainFeedbackUU;
                        break;
                    case "VelocityOfMainFeedback":
                        Velocity = ((SingleAxisTargetModel)sender).VelocityOfMainFeedback;
                        break;
                    case "ActiveCurrent":
                        ActiveCurrent = ((SingleAxisTargetModel)sender).ActiveCurrent;
                        break;
                    case "ProgramStatus":
                        Status = ((SingleAxisTargetModel)sender).ProgramStatus;
                        break;
                    case "OV2":
                        OV2 = ((SingleAxisTargetModel)sender).OV2;
                        break;
                    case "LastDriveFault":
                        setLastDriveFault(((SingleAxisTargetModel)sender));
                        break;
                    case "StatusRegister":
                        StatusRegister = ((SingleAxisTargetModel)sender).StatusRegister;
                        break;
                    case "UnitMode":
                        UnitMode = (UnitMode)((SingleAxisTargetModel)sender).UnitMode;
                        break;
                    case "InputPorts":
                        // Limit-switch bits sit higher on multi-axis boards. For example,
                        // InputPorts 0x0440 sets Fls on a board (bit 0x400) and also on other
                        // drives (bit 0x40); Rls needs 0x800 or 0x80 respectively.
                        if (((Target.Model.TargetModel)sender).TargetType == TargetType.MULTI_AXIS_BOARD || ((TargetModel)sender).TargetType == TargetType.MULTI_AXIS_BOARD_OVER_ECAT)
                        {
                            Fls = (((SingleAxisTargetModel)sender).InputPorts & 0x400) == 0x400;
                            Rls = (((SingleAxisTargetModel)sender).InputPorts & 0x800) == 0x800;
                        }
                        else
                        {
                            Fls = (((SingleAxisTargetModel)sender).InputPorts & 0x40) == 0x40;
                            Rls = (((SingleAxisTargetModel)sender).InputPorts & 0x80) == 0x80;
                        }
                        break;
                    case "StatusWord":
                        // StatusWord feeds both the DS402 homing stop check and the homing text
                        // built by SetStatus.
                        CheckHomeDS402(((SingleAxisTargetModel)sender).StatusWord, ((SingleAxisTargetModel)sender).InHome);
                        SetStatus(OV2);
                        break;
                    case "MotionStatus":
                    case "VelocityCommand":
                        SetStatus(OV2);
                        break;
                    case "InHome":
                        CheckForHoming();
                        break;
                    case PARAM_HOMING_METHOD:
                        HomingMethod = (HomingMethodEnum)((SingleAxisTargetModel)sender).HomingMethod;
                        break;
                    case PARAM_HOMING_OFSET:
                        HomingOffset = ((SingleAxisTargetModel)sender).HomingOffset;
                        break;
                    case PARAM_HOMING_ACCELERATION:
                        HomingAcceleration = ((SingleAxisTargetModel)sender).HomingAcceleration;
                        break;
                    case PARAM_TORQUE_LIMIT:
                        HomingTorqueLimit = ((SingleAxisTargetModel)sender).HomingTorqueLimit;
                        break;
                    case PARAM_POSITION_LIMIT:
                        HomingPositionLimit = ((SingleAxisTargetModel)sender).HomingPositionLimit;
                        break;
                    case PARAM_TIME_LIMIT:
                        HomingTimeLimit = ((SingleAxisTargetModel)sender).HomingTimeLimit;
                        break;
                    case "HomingDetectionVelocityLimit":
                        DetectionVelocityLimit = SelectedDrive.HomingDetectionVelocityLimit;
                        break;
                    case "HomingDetectionTimeLimit":
                        DetectionTimeLimit = SelectedDrive.HomingDetectionTimeLimit;
                        break;
                    case PARAM_HIGH_SPEED:
                        HighSpeed = ((SingleAxisTargetModel)sender).HighSpeed;
                        break;
                    case PARAM_LOW_SPEED:
                        LowSpeed = ((SingleAxisTargetModel)sender).LowSpeed;
                        break;
                    case PARAM_DWELL_TIME:
                        DwellTime = ((SingleAxisTargetModel)sender).DwellTime;
                        break;
                    case PARAM_HOLDING_TORQUE_IN_STAND_STILL:
                        HoldingTorqueInStandStill = ((SingleAxisTargetModel)sender).HoldingTorqueInStandStill;
                        break;
                    case PARAM_TORQUE_WHILE_IN_CONSTANT_SPEED:
                        TorqueWhileInConstantSpeed = ((SingleAxisTargetModel)sender).TorqueWhileInConstantSpeed;
                        break;
                    case PARAM_TORQUE_WHILE_ACCELERATING:
                        TorqueWhileAccelerating = ((SingleAxisTargetModel)sender).TorqueWhileAccelerating;
                        break;
                    case PARAM_ACCELERATION_CURRENT_FEED_FORWARD:
                        AccelerationCurrentFeedForward = ((SingleAxisTargetModel)sender).AccelerationCurrentFeedForward;
                        break;
                    case PARAM_VELOCITY_CURRENT_FEED_FORWARD:
                        VelocityCurrentFeedForward = ((SingleAxisTargetModel)sender).VelocityCurrentFeedForward;
                        break;
                    case "CurrentLimitParameter1":
                        CurrentLimitParameter1 = ((SingleAxisTargetModel)sender).CurrentLimitParameter1;
                        break;
                    case "PL1":
                        PL1 = ((SingleAxisTargetModel)sender).PL1;
                        break;
                    case "DataLoadOn":
                        // The event fires on every DataLoadOn change, but values are re-copied
                        // only once the load has finished, which completes the deferral made in
                        // OnSelectedTargetChanged.
                        if (DataLoadOnChanged != null)
                        {
                            DataLoadOnChanged(sender, EventArgs.Empty);
                        }
                        if (!((SingleAxisTargetModel)sender).DataLoadOn)
                        {
                            RefreshParametersOnce();
                        }
                        break;
                    case "FieldbusState":
                        FieldbusState = ((SingleAxisTargetModel)sender).FieldbusState;
                        break;
                    case "SineMode":
                        // When sine mode returns to 0, the derived class can reset its sine state;
                        // isFromStop is false here, unlike the disable path in DriveStatus.
                        if (((SingleAxisTargetModel)sender).SineMode == 0)
                        {
                            ResetSine(false);
                        }
                        break;
                    case "Version":
                        SetIsZENTETOR_Drive();
                        break;
                }
            }
        }

        private void setLastDriveFault(SingleAxisTargetModel targetModel)
        {
            // The analyzer runs on the drive first. The shown text then comes from
            // CurrentStatus.ErrorStatus and LastErrorMessage, with NoneError when no error is
            // flagged.
            DeviceErrorProcessor.Instance.AnalyzeDriveErrorCode(targetModel);
            if (targetModel.CurrentStatus.ErrorStatus)
            {
                ErrorStatus = targetModel.LastErrorMessage.ErrorMessage;
            }
            else
            {
                ErrorStatus = Resources.NoneError;
            }
        }

        private void SetIsZENTETOR_Drive()
        {
            // True when the drive's Version text contains either ZENTETOR option string; a missing
            // target or version gives false. Because && binds tighter than ||, each half carries
            // its own null checks.
            IsZENTETOR_Drive = SelectedTarget != null && SelectedTarget.Version != null && SelectedTarget.Version.Contains(NotationConventions.ZENTETOR_DriveVersionOption1) ||
                           SelectedTarget != null && SelectedTarget.Version != null && SelectedTarget.Version.Contains(NotationConventions.ZENTETOR_DriveVersionOption2);
        }

        #endregion

        /// <summary>
        /// Refresh form
        /// </summary>
        public virtual void RefreshParametersOnce()
        {
            var driveModel = SelectedTarget as SingleAxisTargetModel;

            // Copies every value from the drive. Because _updateFromModel is false here, the
            // setters also pass changed values to their drive write-back.
            if (driveModel != null)
            {
                Acceleration = driveModel.Acceleration;
                Deceleration = driveModel.Deceleration;
                StopDeceleration = driveModel.StopDeceleration;
                SmoothFactor = driveModel.SmoothFactor;
                if (this.UnitMode == UnitMode.Stepper)
                {
                    AccelerationDeceleration = driveModel.Acceleration;
                }

                ActiveCurrent = driveModel.ActiveCurrent;
                DwellTime = driveModel.DwellTime;
                setLastDriveFault(driveModel);

                // When IsGoldOrPlatDrive is true, the UU properties are used for both position and
                // velocity.
                if (driveModel.IsGoldOrPlatDrive())
                {
                    Position = driveModel.MainPositionUU;
                }
                else
                {
                    Position = driveModel.MainPosition;
                }
                Status = driveModel.ProgramStatus;
                Speed = driveModel.PTPProfilerSpeed;
                StatusRegister = driveModel.StatusRegister;
                if (driveModel.IsGoldOrPlatDrive())
                {
                    Velocity = (int)driveModel.VelocityOfMainFeedbackUU;
                }
                else
                {
                    Velocity = driveModel.VelocityOfMainFeedback;
                }
                
                HomingAcceleration = driveModel.HomingAcceleration;
                // A method of 0 is skipped and the current method kept. Other numbers go through
                // Enum.Parse of their decimal text, and the setter drops any value not defined in
                // HomingMethodEnum.
                if (driveModel.HomingMethod != 0)
                {
                    HomingMethod = (HomingMethodEnum)Enum.Parse(typeof(HomingMethodEnum), driveModel.HomingMethod.ToString());
                }
                HomingOffset = driveModel.HomingOffset;
                HighSpeed = driveModel.HighSpeed;
                LowSpeed = driveModel.LowSpeed;
                // Position and time limits are copied when the drive is offline or the connected
                // firmware is at least LorvolinIncrementalFirmwareVersion; otherwise the previous
                // values stay.
                if (!driveModel.Connected || (driveModel.Connected && driveModel.FirmwareMainVersion >= NotationConventions.LorvolinIncrementalFirmwareVersion))
                {
                    HomingPositionLimit = driveModel.HomingPositionLimit;
                    HomingTimeLimit = driveModel.HomingTimeLimit;
                }
                HomingTorqueLimit = driveModel.HomingTorqueLimit;
                DetectionVelocityLimit = driveModel.HomingDetectionVelocityLimit;
                DetectionTimeLimit = driveModel.HomingDetectionTimeLimit;
                OV2 = driveModel.OV2;

                FieldbusState = driveModel.FieldbusState;
                if (driveModel.TargetType == TargetType.MULTI_AXIS_BOARD || driveModel.TargetType == TargetType.MULTI_AXIS_BOARD_OVER_ECAT)
                {
                    Fls = (driveModel.InputPorts & 0x400) == 0x400;
                    Rls = (driveModel.InputPorts & 0x800) == 0x800;
                }
                else
                {
                    Fls = (driveModel.InputPorts & 0x40) == 0x40;
                    Rls = (driveModel.InputPorts & 0x80) == 0x80;
                }

                // On a connected drive, the stepper torque and feed-forward values need firmware
                // strictly above StepperFirmwareVersion; offline they are always copied.
                if (!driveModel.Connected || driveModel.FirmwareMainVersion > NotationConventions.StepperFirmwareVersion)
                {
                    HoldingTorqueInStandStill = driveModel.HoldingTorqueInStandStill;
                    TorqueWhileInConstantSpeed = driveModel.TorqueWhileInConstantSpeed;
                    TorqueWhileAccelerating = driveModel.TorqueWhileAccelerating;
                    AccelerationCurrentFeedForward = driveModel.AccelerationCurrentFeedForward;
                    VelocityCurrentFeedForward = driveModel.VelocityCurrentFeedForward;
                }

                CurrentLimitParameter1 = driveModel.CurrentLimitParameter1;
                PL1 = driveModel.PL1;

                // Called explicitly because the Status, OV2 and StatusRegister setters skip their
                // work when the copied value is unchanged.
                SetProgramStatus(Status); //used in set program status
                SetStatus(OV2);  //used in set status
                ProcessStatusRegister();

                // The mode list is rebuilt for the current drive before the drive's unit mode is
                // applied, so the check below tests against the up-to-date list.
                InitDriveAvailableValues();
                if (driveModel.UnitMode != 0)
                {
                    this.UnitMode = (UnitMode)driveModel.UnitMode;
                }
                // If the current mode is not in the list, FirstOrDefault yields default(UnitMode),
                // which is 0, and the first entry (PositionLoop) is chosen. For example,
                // StepperApp on a drive whose CA[28] marks a DC motor falls back to PositionLoop.
                if (DriveModeAvailableValues.Select(m => m.Key).Where(k => k == UnitMode).FirstOrDefault() == 0)
                {
                    UnitMode = DriveModeAvailableValues[0].Key;
                }

               
                // Repetitive motion needs a drive that is not a multi-axis board, has an
                // NGDriveType other than None, and runs firmware above 01.01.04.60.
                IsRepetitiveEnable = driveModel.TargetType != TargetType.MULTI_AXIS_BOARD &&
                                     driveModel.TargetType != TargetType.MULTI_AXIS_BOARD_OVER_ECAT &&
                                     driveModel.NGDriveType != HardwareType.None &&
                                     driveModel.FirmwareMainVersion > new Version("01.01.04.60");

                // Set last: a change re-runs the homing check and rebuilds the mode list for the
                // SimplIQ state.
                IsNotSimpliQ = !driveModel.IsSimplIQDrive();
            }
            else // no selected drive
            {
                #region Nulling
                // With no drive, every value is reset to zero or its default; SelectedDrive is
                // null, so nothing is written to any drive.
                Acceleration = 0;
                Deceleration = 0;
                StopDeceleration = 0;
                SmoothFactor = 0;
                AccelerationDeceleration = 0;
                ActiveCurrent = 0;
                DwellTime = 0;
                ErrorStatus = Resources.NoneError;

                Position = 0;
                Status = 0;
                Speed = 0;
                OV2 = 0;
                StatusRegister = 0;
                Velocity = 0;

                // Disconnected also resets the tuner state and blocks zeroing; the -10 sentinel
                // clears both status texts.
                DriveStatus = AxisState.Disconnected;
                UnitMode = UnitMode.PositionLoop;
                SetProgramStatus(-10);
                SetStatus(-10);
                HomingAcceleration = 0;
                HomingMethod = HomingMethodEnum.HomingMethod1;
                HomingOffset = 0;
                HighSpeed = 0;
                LowSpeed = 0;

                HomingPositionLimit = 0;
                HomingTimeLimit = 0;
                HomingTorqueLimit = 0;

                Fls = false;
                Rls = false;
                HoldingTorqueInStandStill = 0;
                TorqueWhileInConstantSpeed = 0;
                TorqueWhileAccelerating = 0;
                AccelerationCurrentFeedForward = 0;
                VelocityCurrentFeedForward = 0;
                FieldbusState = 0;
                IsRepetitiveEnable = false;
                #endregion
            }

            // A known but offline drive keeps its copied values but shows no status text,
            // replacing what SetStatus(OV2) produced above.
            if (driveModel != null && !driveModel.Connected)
            {
                SetProgramStatus(-10);
                SetStatus(-10);
            }

            // The NoneName placeholder drive counts as no drive. IsTarget is set before
            // SetIsForMove because those flags stay false while IsTarget is false.
            if (driveModel == null || driveModel.Name == Resources.NoneName)
            {
                IsTarget = false;
                IsForMove = false;
                IsNotCurrentMode = false;
            }
            else
            {
                IsTarget = true;
                SetIsForMove(UnitMode);
            }

            // Finally, the motion-parameter fields are copied from the drive's MotionParameters.
            SetParameters();
        }

        /// <summary>
        /// Set motion parameters
        /// </summary>
        /// <param name="motionModel"></param>
        public virtual void setMotionParameters(MotionModel motionModel)
        {
            // Only motionModel_PropertyChanged calls this with _updateFromModel set. When called
            // from SetParameters or OnMotionParametersChanged, changed values also go back into
            // MotionParameters through the setters.
            AbsolutePosition1 = motionModel.AbsolutePosition1;
            AbsolutePosition2 = motionModel.AbsolutePosition2;
            AbsoluteIsRepetitive = motionModel.AbsoluteIsRepetitive;
            RelativePosition = motionModel.RelativePosition;
            RelativeIsRepetitive = motionModel.RelativeIsRepetitive;
            JoggingRunHeld = motionModel.JoggingRunHeld;
            Current = motionModel.CurrentTorqueCommand1;
        }

        private void motionModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The notification that follows a local edit is skipped once and the flag is rearmed,
            // so the model does not overwrite the view with the value it just received.
            if (!isMotionForRefresh)
            {
                isMotionForRefresh = true;
                return;
            }
            MotionModel selectedModel = null;
            var selectedDrive = SelectedTarget as SingleAxisTargetModel;
            if (selectedDrive != null)
            {
                selectedModel = selectedDrive.MotionParameters;
            }

            if (selectedModel == null)
            {
                return;
            }
            // try/finally returns _updateFromModel to false even if a setter throws; otherwise
            // later user edits would never reach the drive.
            try
            {
                _updateFromModel = true;
                setMotionParameters(selectedModel);
            }
            finally
            {
                _updateFromModel = false;
            }
        }

        protected virtual void ProcessStatusRegister()
        {
            if (SelectedTarget != null && SelectedTarget.Connected)
            {
                // Enable when the SW_MOTOR_ENABLED bit is set in the drive's own StatusRegister,
                // Disabled otherwise. No target, or a disconnected one, gives Disconnected.
                DriveStatus = (((SingleAxisTargetModel)SelectedTarget).StatusRegister & (int)TargetStatusWord.SW_MOTOR_ENABLED) == (int)TargetStatusWord.SW_MOTOR_ENABLED
                        ? AxisState.Enable
                        : AxisState.Disabled;
            }
            else
            {
                DriveStatus = AxisState.Disconnected;
            }
        }

        private void SetIsForMove(UnitMode unitMode)
        {
            // IsNotCurrentMode is true except in CurrentLoop. IsForMove is true only for
            // PositionLoop, Stepper and StepperApp. Both setters still force false while no target
            // is selected.
            IsNotCurrentMode = true;
            switch (unitMode)
            {
                case UnitMode.PositionLoop:
                    IsForMove = true;
                    break;
                case UnitMode.Stepper:
                    IsForMove = true;
                    break;
                case UnitMode.StepperApp:
                    IsForMove = true;
                    break;
                case UnitMode.CurrentLoop:
                    IsForMove = false;
                    IsNotCurrentMode = false;
                    break;
                case UnitMode.VelocityLoop:
                    IsForMove = false;
                    break;
                default:
                    IsForMove = false;
                    break;
            }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // Each time the tool becomes visible, the motion parameters are copied again from the
            // selected drive.
            if (Visible)
            {
                SetParameters();
            }
        }

        public void SetParameters()
        {
            // Does nothing unless a SingleAxisTargetModel is selected.
            if (SelectedTarget is SingleAxisTargetModel)
            {
                setMotionParameters(((SingleAxisTargetModel)SelectedTarget).MotionParameters);
            }
        }

        protected void CheckForHoming()
        {
            // SimplIQ drives never offer homing. Otherwise homing needs an enabled drive in
            // PositionLoop or VelocityLoop that is neither in home nor moving; with no drive
            // model, the in-home and motion tests are skipped.
            if (!IsNotSimpliQ)
            {
                IsHomingEnable = false;
                return;
            }
            if ((DriveStatus == AxisState.Enable && UnitMode == UnitMode.PositionLoop) || (DriveStatus == AxisState.Enable && UnitMode == UnitMode.VelocityLoop))
            {
                var driveModel = SelectedTarget as SingleAxisTargetModel;
                if (driveModel != null)
                {
                    if (driveModel.InHome || _isInMotion)
                    {
                        IsHomingEnable = false;
                    }
                    else
                    {
                        IsHomingEnable = true;
                    }
                }
                else
                {
                    IsHomingEnable = true;
                }
            }
            else
            {
                IsHomingEnable = false;
            }
        }

        protected virtual void CheckForSimpliQ() { }

        protected void CheckForMarkingJogging()
        {
            int isMarking = StatusRegister & (int) TargetStatusWord.SW_PROFILER_GROUP_MOVEMENT_IN_PROGRESS;
            var driveModel = SelectedTarget as SingleAxisTargetModel;
            if (driveModel != null && driveModel.Connected && driveModel.FirmwareMainVersion >= new Version("01.01.07.14") && isMarking == (int)TargetStatusWord.SW_PROFILER_GROUP_MOVEMENT_IN_PROGRESS)
            {
                if (driveModel.VelocityCommand != 0 && OV2 == (int)DriveOperationModes.Jogging)
                {
                    if (driveModel.VelocityCommand < 0)
                    {
                        IsLeftJoggingMarking = true;
                        IsRightJoggingMarking = false;
                    }
                    else
                    {
                        IsLeftJoggingMarking = false;
                        IsRightJoggingMarking = true;
                    }
                }
                else
                {
                    IsLeftJoggingMarking = false;
                    IsRightJoggingMarking = false;
                }
            }
            else
            {
                IsLeftJoggingMarking = false;
                IsRightJoggingMarking = false;
            }
        }

        protected virtual void ResetSine(bool isFromStop) { }

        #region HomeDS402Stop

        /// <summary>
        /// Raised with null event args when CheckHomeDS402 decides that DS402 homing should stop.
        /// </summary>
        public event EventHandler HomeDS402StopEvent;

        private void CheckHomeDS402(int sw, bool inHome)
        {
            // Nothing happens unless the drive reports InHome.
            if (!inHome)
            {
                return;
            }
            int homingError;
            int state;
            homingError = (sw & (int)TargetStatusWord.SW_HOMING_ERROR);
            // state keeps only the unattained and achieved bits. The stop fires on the
            // homing-error bit, on state equal to 5 << 10 (0x1400), or when DriveStatus is
            // Disabled.
            state = sw & ((int)TargetStatusWord.SW_HOMING_UNATTAINED | (int)TargetStatusWord.SW_HOMING_ACHIEVED);

            if (homingError == (int)TargetStatusWord.SW_HOMING_ERROR || state == 5 << 10 || DriveStatus == AxisState.Disabled)
            {
                if (HomeDS402StopEvent != null)
                {
                    HomeDS402StopEvent(this, null);
                }
            }
            // A homing error also shows a Faults-category message, after the stop event.
            if (homingError == (int)TargetStatusWord.SW_HOMING_ERROR)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Faults, true, "MultiMotion", Resources.HomeDS402, Resources.Homingerror);
            }
        }

        #endregion

        #region Help

        public override string HelpKey
        {
            get
            {
                // Help switches to the profiler topic while the parameters dialog is open.
                if (IsParametersDialogOpen)
                {
                    return "DriveMotionProfiler";
                }
                return "DriveMultiAxesMotionToolModel";
            }
        }

        #endregion

        /// <summary>
        /// Used by the StatusTxt setter to log motion status changes.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(AxisMotionToolModel));
    }
}
