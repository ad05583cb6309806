/*
 * Mirrors a set of drive parameters from the EA, GO, CA, OL, VH and FF arrays into an
 * EmulationPageModel and writes the user's edits back. GetDriveData copies the raw values with
 * model events detached, then re-attaches them and derives the socket list, working mode, sensor,
 * ratio, capture sensor and glitch filter. Later edits to the model flow through
 * Model_PropertyChanged, which recalculates dependent values and writes GO and CA parameters,
 * while Model_ParameterChanged forwards the model's parameter edits to the tool model. Changes
 * made elsewhere arrive through ParamUpdated and update the model in the other direction.
 * ApplyChangedParams sends GO and EA[1] in a fixed order around the base apply, and _captureSensor
 * and _lastGlitchFilter carry state between these paths.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using SyreLio.ApplicationTools.Model;
using SyreLio.ApplicationTools.Model.Emulation;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.Base.Utils;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Core.WPF;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tuner.CurrentPageModel.Model;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.Feedback;
#endregion

namespace SyreLio.ApplicationTools.ViewModel
{
    /// <summary>
    /// Handlers are attached only to the current model instance, so model writes made while they
    /// are detached do not reach Model_PropertyChanged or the parameter forwarding.
    /// </summary>
    public class EmulationPageVM : ApplicationToolsBaseVM
    {
        #region Fields

        /// <summary>
        /// Backing store for Model; replace it through the setter so that event subscriptions
        /// follow the instance.
        /// </summary>
        private EmulationPageModel model;
        /// <summary>
        /// Set by CalculateDenominator to 2 raised to the model's Denominator; used as the divisor
        /// in CalculateRatio.
        /// </summary>
        private double _calculatedDenominator;
        /// <summary>
        /// Numerator divided by CalculatedDenominator; it feeds both the pulse width and the glitch
        /// filter formulas.
        /// </summary>
        private double _calculatedRatio;
        private ObservableCollection<ComboObject> _workingModes;
        /// <summary>
        /// Five sockets built in the constructor; UpdateSocketsList fills in their names and
        /// buffering flags, and SetSensor chooses among them.
        /// </summary>
        private ObservableCollection<EmulationSocketModel> _sockets;
        private ObservableCollection<ComboObject> _emulationWaveTypes;
        private ObservableCollection<ComboObject> _emulationDirections;
        private ObservableCollection<ComboObject> _pwmSources;
        private ObservableCollection<ComboObject> _pwmPeriods;
    
        private bool _pulseWidthEnabled;
        private bool _workingModeEnabled;
        private bool _emulationEnabled;
        private bool _isPWMMode;
        private bool _hasSensorForEmulation;
        private bool _isVelocityPWM;

        private List<DigitalOutputModel> outputsModels;

        private delegate void VoidDelegate();
        /// <summary>
        /// 0 when no capture slot uses a quadrature port encoder, otherwise the integer SensorID
        /// (EncoderQuadPortA or EncoderQuadPortB) found or assigned; it decides whether the glitch
        /// filter goes to CA[50] or CA[51].
        /// </summary>
        private int _captureSensor;
        /// <summary>
        /// Last computed glitch filter value; it starts at -1 so that the first calculation always
        /// counts as a change.
        /// </summary>
        private int _lastGlitchFilter;
        /// <summary>
        /// Wave types offered when a connected drive's firmware is below
        /// ErrorBitMaskFirmwareVersion; it leaves out PWM_100, PWM_50 and External.
        /// </summary>
        private Array _noPWMTypes;
        #endregion

        #region Properties

        public EmulationPageModel Model
        {
            get { return model; }
            set
            {
                // Detaches from the old model before attaching to the new one, so a replaced model
                // stops driving this page and never holds two subscriptions from it.
                if (model != value)
                {
                    if (model != null)
                        UnRegisterModelEvents();
                    model = value;
                    if (model != null)
                        RegisterModelEvents();
                }
            }
        }

        public double CalculatedDenominator
        {
            get { return _calculatedDenominator; }
            set
            {
                if (_calculatedDenominator != value)
                {
                    _calculatedDenominator = value;
                    RaisePropertyChanged("CalculatedDenominator");
                }
            }
        }

        public double CalculatedRatio
        {
            get { return _calculatedRatio; }
            set
            {
                if (_calculatedRatio != value)
                {
                    _calculatedRatio = value;
                    RaisePropertyChanged("CalculatedRatio");
                }
            }
        }

        public ObservableCollection<ComboObject> WorkingModes
        {
            get { return _workingModes; }
            set
            {
                if (_workingModes != value)
                {
                    _workingModes = value;
                    RaisePropertyChanged("WorkingModes");
                }
            }
        }

        public ObservableCollection<EmulationSocketModel> Sockets
        {
            get { return _sockets; }
            set
            {
                if (_sockets != value)
                {
                    _sockets = value;
                    RaisePropertyChanged("Sockets");
                }
            }
        }

        public ObservableCollection<ComboObject> EmulationWaveTypes
        {
            get { return _emulationWaveTypes; }
            set
            {
                if (_emulationWaveTypes != value)
                {
                    _emulationWaveTypes = value;
                    RaisePropertyChanged("EmulationWaveTypes");
                }
            }
        }

        public ObservableCollection<ComboObject> EmulationDirections
        {
            get { return _emulationDirections; }
            set
            {
                if (_emulationDirections != value)
                {
                    _emulationDirections = value;
                    RaisePropertyChanged("EmulationDirections");
                }
            }
        }

        public ObservableCollection<ComboObject> PWMSources
        {
            get { return _pwmSources; }
            set
            {
                if (_pwmSources != value)
                {
                    _pwmSources = value;
                    RaisePropertyChanged("PWMSources");
                }
            }
        }

        public ObservableCollection<ComboObject> PWMPeriods
        {
            get { return _pwmPeriods; }
            set
            {
                if (_pwmPeriods != value)
                {
                    _pwmPeriods = value;
                    RaisePropertyChanged("PWMPeriods");
                }
            }
        }

        /// <summary>
        /// Gates CalculatePulseWidth; true only for the Quadrature and Up_Down wave types.
        /// </summary>
        public bool PulseWidthEnabled
        {
            get { return _pulseWidthEnabled; }
            set
            {
                if (_pulseWidthEnabled != value)
                {
                    _pulseWidthEnabled = value;
                    RaisePropertyChanged("PulseWidthEnabled");
                }
            }
        }

        /// <summary>
        /// True only while at least one socket holds a feedback-buffering sensor (see
        /// UpdateSocketsList); SetWorkingMode and UpdateAfterFeedbackChanged fall back to Emulation
        /// when it is false.
        /// </summary>
        public bool WorkingModeEnabled
        {
            get { return _workingModeEnabled; }
            set
            {
                if (_workingModeEnabled != value)
                {
                    _workingModeEnabled = value;
                    RaisePropertyChanged("WorkingModeEnabled");
                }
            }
        }

        /// <summary>
        /// False for Disabled and External. When it turns false the capture flag is cleared, and an
        /// incoming EA[8] value of 1 is then treated as false.
        /// </summary>
        public bool EmulationEnabled
        {
            get { return _emulationEnabled; }
            set
            {
                if (_emulationEnabled != value)
                {
                    _emulationEnabled = value;
                    RaisePropertyChanged("EmulationEnabled");
                }
            }
        }

        /// <summary>
        /// True for PWM_100 and PWM_50.
        /// </summary>
        public bool IsPWMMode
        {
            get { return _isPWMMode; }
            set
            {
                if (_isPWMMode != value)
                {
                    _isPWMMode = value;
                    RaisePropertyChanged("IsPWMMode");
                }
            }
        }

        /// <summary>
        /// True when any socket with a positive SocketNum holds a sensor other than Undefined or a
        /// quadrature port encoder.
        /// </summary>
        public bool HasSensorForEmulation
        {
            get { return _hasSensorForEmulation; }
            set
            {
                if (_hasSensorForEmulation != value)
                {
                    _hasSensorForEmulation = value;
                    RaisePropertyChanged("HasSensorForEmulation");
                }
            }
        }

        /// <summary>
        /// True for the Velocity and VelocityCommand sources; recomputed on load and whenever
        /// PWMSource changes.
        /// </summary>
        public bool IsVelocityPWM
        {
            get { return _isVelocityPWM; }
            set
            {
                if (_isVelocityPWM != value)
                {
                    _isVelocityPWM = value;
                    RaisePropertyChanged("IsVelocityPWM");
                }
            }
        }

        /// <summary>
        /// Holds digital outputs 14, 15 and 16; LoadOutputModels refreshes them from OL and GO.
        /// </summary>
        public List<DigitalOutputModel> OutputsModels
        {
            get { return outputsModels; }
            set { outputsModels = value; }
        }

        #endregion

        #region Constructor

        public EmulationPageVM()
        {
            // The collections are created before the combo setup below, because those calls
            // receive them as arguments.
            _workingModes = new ObservableCollection<ComboObject>();
            _sockets = new ObservableCollection<EmulationSocketModel>();
            _emulationWaveTypes = new ObservableCollection<ComboObject>();
            _emulationDirections = new ObservableCollection<ComboObject>();
            _pwmSources = new ObservableCollection<ComboObject>();
            _pwmPeriods = new ObservableCollection<ComboObject>();
            outputsModels = new List<DigitalOutputModel>();
            _lastGlitchFilter = -1;
            _noPWMTypes = new[]{EmulationWaveType.Disabled, EmulationWaveType.Pulse_Direction, EmulationWaveType.Quadrature, EmulationWaveType.Up_Down };
            ApplicationToolsPageID = ApplicationToolsPageID.Emulation;
            // Assigning through Model attaches the handlers to the new instance.
            Model = new EmulationPageModel();
            PropertyNames = new List<string>{"EmulationPulseWidth", "Numerator",
                    "Denominator", "Sensor", "GlitchFilter", "DutyLowLimit", "DutyHighLimit", "VelocityMin", "VelocityMax",
                    "CurrentMin", "CurrentMax"};
            // The wave type list starts with every EmulationWaveType value; FillPossibleWaveTypes
            // narrows it later according to the firmware.
            ComboListGenerator.SetupComboBox<EmulationWaveType>(EmulationWaveTypes, typeof(EmulationWaveType), Properties.Resources.ResourceManager);
            ComboListGenerator.SetupComboBox(WorkingModes, typeof(EmulationWorkingMode), Properties.Resources.ResourceManager);
            ComboListGenerator.SetupComboBox(EmulationDirections, typeof(EmulationDirection), Properties.Resources.ResourceManager);
            ComboListGenerator.SetupComboBox(PWMSources, typeof(PWMSource), Properties.Resources.ResourceManager);
            ComboListGenerator.SetupComboBox(PWMPeriods, typeof(PWMPeriod), Properties.Resources.ResourceManager);
            // All three outputs share this one IOComboItemsModel instance.
            IOComboItemsModel ports = new IOComboItemsModel();
            // Outputs 14, 15 and 16 are the same indices read from OL and GO and written by
            // UpdateGO.
            for (int outputNum = 14;
                outputNum < 17;
                outputNum++)
            {
                OutputsModels.Add(new DigitalOutputModel { OutputNumber = outputNum, ComboItemsModel = ports});
            }
            // Sockets are built with indices 0 to 4; the first of them is the one SetSensor drops
            // for the PWM types unless the source is Velocity.
            for (int i = 0; i < 5; i++)
            {
                Sockets.Add(new EmulationSocketModel(i));
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Handlers are detached while the raw EA values are copied, so these assignments neither
        /// recalculate anything nor write parameters back. They are re-attached before the
        /// derivation steps, which can therefore still cause handler-driven writes. The order
        /// matters: UpdateSocketsList sets WorkingModeEnabled, which SetWorkingMode reads;
        /// SetSensor depends on WorkingMode; CalculateRatio needs CalculatedDenominator; and
        /// FindCaptureSensor must set _captureSensor before the capture flag is checked.
        /// </summary>
        public override void GetDriveData(UpdateSource source)
        {
            UnRegisterModelEvents();
            // The wave type list is rebuilt only on a target selection, a page change or a
            // connection; other update sources reuse the existing list.
            switch (source)
            {
                case UpdateSource.SelectedTargetChanged:
                case UpdateSource.CurrentPageChanged:
                case UpdateSource.TargetConnection:
                    FillPossibleWaveTypes();
                    break;
            }

            model.EmulationWaveType = (EmulationWaveType)ToolModel.GetBestParamValueAsInteger("EA[1]");
            model.UseEmulationForCapture = ToolModel.GetBestParamValueAsInteger("EA[8]") == 1;
            model.EmulationPulseWidth = ToolModel.GetBestParamValueAsInteger("EA[2]");
            model.EA3 = ToolModel.GetBestParamValueAsInteger("EA[3]");
            // EA[6] is read as a double; Convert.ToUInt64 rounds it to the nearest integer and
            // throws OverflowException if the rounded value is negative or too large.
            model.Numerator = Convert.ToUInt64(ToolModel.GetBestParamValueAsDouble("EA[6]"));
            model.Denominator = ToolModel.GetBestParamValueAsInteger("EA[7]");
            
            #region PWM fields

            // PWM parameters are read only when there is no drive, the drive is disconnected, or
            // its firmware is at least ErrorBitMaskFirmwareVersion, which is the same test that
            // keeps the PWM types in the wave list. Otherwise the model keeps its previous PWM
            // values.
            if (ToolModel.SelectedDrive == null ||
                    !ToolModel.SelectedDrive.Connected ||
                    ToolModel.SelectedDrive.FirmwareMainVersion >= NotationConventions.ErrorBitMaskFirmwareVersion)
            {
                model.PWMSource = (PWMSource)ToolModel.GetBestParamValueAsInteger("EA[9]");
                // Undefined raw values fall back to defaults: an EA[9] value outside PWMSource
                // becomes VelocityCommand, and an EA[10] value outside PWMPeriod becomes P1000.
                if (!Enum.IsDefined(typeof(PWMSource), model.PWMSource))
                    model.PWMSource = PWMSource.VelocityCommand;
                model.PWMPeriod = (PWMPeriod)ToolModel.GetBestParamValueAsInteger("EA[10]");
                if (!Enum.IsDefined(typeof(PWMPeriod), model.PWMPeriod))
                    model.PWMPeriod = PWMPeriod.P1000;
                model.VelocityMin = ToolModel.GetBestParamValueAsInteger("EA[12]");
                model.VelocityMax = ToolModel.GetBestParamValueAsInteger("EA[13]");
                model.CurrentMin = ToolModel.GetBestParamValueAsInteger("EA[14]");
                model.CurrentMax = ToolModel.GetBestParamValueAsInteger("EA[15]");
                model.DutyLowLimit = ToolModel.GetBestParamValueAsInteger("EA[16]");
                model.DutyHighLimit = ToolModel.GetBestParamValueAsInteger("EA[17]");
            }
            #endregion

            RegisterModelEvents();

            UpdateSocketsList();
            SetWorkingMode();
            // With onLoad true, an EA[4] socket that is not valid for the current mode also forces
            // the wave type to Disabled.
            SetSensor(true);
            CalculateDenominator();
            CalculateRatio();

            FindCaptureSensor();

            // With update false, the computed value only primes _lastGlitchFilter, and
            // model.GlitchFilter keeps what FindCaptureSensor read from CA[50] or CA[51]. A later
            // call that yields the same number will not write it either.
            CalculateGlitchFilter(false);

            // The capture flag is dropped when no CA[41] to CA[44] slot holds a quadrature port
            // encoder, or when emulation is Disabled.
            if (model.UseEmulationForCapture && _captureSensor == 0)
                model.UseEmulationForCapture = false;

            // These flags repeat the EmulationWaveType handler's logic, because that handler was
            // detached while the wave type was loaded.
            PulseWidthEnabled = model.EmulationWaveType == EmulationWaveType.Quadrature || model.EmulationWaveType == EmulationWaveType.Up_Down;
            EmulationEnabled = model.EmulationWaveType != EmulationWaveType.Disabled && model.EmulationWaveType != EmulationWaveType.External;
            IsPWMMode = model.EmulationWaveType == EmulationWaveType.PWM_100 ||
                        model.EmulationWaveType == EmulationWaveType.PWM_50;
            IsVelocityPWM = Model.PWMSource == PWMSource.Velocity || Model.PWMSource == PWMSource.VelocityCommand;

            // Outputs 14 to 16 are refreshed last, after any GO writes made by the steps above.
            LoadOutputModels();
        }

        /// <summary>
        /// Only a connected drive with firmware below the threshold counts as incompatible; with no
        /// drive, or a disconnected one, the full list is kept. The list is rebuilt only when its
        /// content does not match. A full list is recognised by containing PWM_100, and a reduced
        /// one by lacking PWM_100 while having at least _noPWMTypes.Length items. For example, an
        /// old-firmware drive with a full list is rebuilt down to the four reduced types.
        /// </summary>
        private void FillPossibleWaveTypes()
        {
            var compatible = true;
            if (ToolModel.SelectedDrive != null &&
                    ToolModel.SelectedDrive.Connected &&
                    ToolModel.SelectedDrive.FirmwareMainVersion < NotationConventions.ErrorBitMaskFirmwareVersion)
            {
                compatible = false;
            }
            if (compatible)
            {
                if (!EmulationWaveTypes.Any(x => (EmulationWaveType)x.EnumValue == EmulationWaveType.PWM_100))
                    ComboListGenerator.SetupComboBox<EmulationWaveType>(EmulationWaveTypes, typeof(EmulationWaveType), Properties.Resources.ResourceManager);

            }
            else
            {
                if (EmulationWaveTypes.Count < _noPWMTypes.Length || EmulationWaveTypes.Any(x => (EmulationWaveType)x.EnumValue == EmulationWaveType.PWM_100))
                    ComboListGenerator.SetupComboBox<EmulationWaveType>(EmulationWaveTypes, Properties.Resources.ResourceManager, _noPWMTypes);

            }
        }
        /// <summary>
        /// For each output, OL[n] gives the logic level. A positive GO[n] maps to
        /// OutputFunctionalBehavior offset by 10, so GO[14] = 3 gives enum value 13; a GO value of
        /// zero or below derives the behaviour from the logic level instead.
        /// </summary>
        private void LoadOutputModels()
        {
            int logicLevel;
            foreach (DigitalOutputModel outputModel in outputsModels)
            {
                logicLevel = ToolModel.GetBestParamValueAsInteger("OL[" + outputModel.OutputNumber + "]");
                outputModel.LogicLevel = IOHelper.IsHighLogicLevel(logicLevel)
                    ? IOEnums.LogicLevel.HighLevel
                    : IOEnums.LogicLevel.LowLevel;
                int goValue = ToolModel.GetBestParamValueAsInteger(string.Format("GO[{0}]", outputModel.OutputNumber));
                if (goValue > 0)
                    outputModel.OutputFunctionalBehavior =
                        (OutputFunctionalBehavior) (goValue + 10);
                else
                    outputModel.OutputFunctionalBehavior = IOHelper.GetOutputFunctionalBehavior(logicLevel);
            }
        }

        /// <summary>
        /// FeedbackBuffering requires GO[14] and GO[15] to be both EncoderEmulation or both
        /// HallEmulation, and WorkingModeEnabled to be true. Mixed values, such as one encoder and
        /// one hall, give Emulation, and GO[16] is not consulted.
        /// </summary>
        private void SetWorkingMode()
        {
            int port1 = ToolModel.GetBestParamValueAsInteger("GO[14]");
            int port2 = ToolModel.GetBestParamValueAsInteger("GO[15]");
            bool isFeedbackBuffering = (port1 == (int)ControllerOutputFunctions.EncoderEmulation &&
                                        port2 == (int)ControllerOutputFunctions.EncoderEmulation) ||
                                       (port1 == (int)ControllerOutputFunctions.HallEmulation &&
                                        port2 == (int)ControllerOutputFunctions.HallEmulation);
            if (isFeedbackBuffering && WorkingModeEnabled)
                model.WorkingMode = EmulationWorkingMode.FeedbackBuffering;
            else
                model.WorkingMode = EmulationWorkingMode.Emulation;
        }

        /// <summary>
        /// Resets _captureSensor first. When capture is on and emulation is not Disabled, it scans
        /// CA[41] to CA[44] (the string "CA[4" + i + "]") and keeps the first quadrature port
        /// encoder. That encoder's port picks CA[50] or CA[51] as the source of model.GlitchFilter.
        /// If none is found, _captureSensor stays 0 and the glitch filter is left unchanged.
        /// </summary>
        private void FindCaptureSensor()
        {
            _captureSensor = 0;
            if (model.UseEmulationForCapture && model.EmulationWaveType != EmulationWaveType.Disabled)
            {
                for (var i = 1; i <= 4; i++)
                {
                    var sensor = ToolModel.GetBestParamValueAsInteger("CA[4" + i + "]");
                    if (sensor == (int)SensorID.EncoderQuadPortB || sensor == (int)SensorID.EncoderQuadPortA)
                    {
                        _captureSensor = sensor;
                        break;
                    }
                }
                if (_captureSensor == (int) (SensorID.EncoderQuadPortB))
                    model.GlitchFilter = ToolModel.GetBestParamValueAsInteger("CA[50]");
                else if (_captureSensor == (int) (SensorID.EncoderQuadPortA))
                    model.GlitchFilter = ToolModel.GetBestParamValueAsInteger("CA[51]");
            }
        }

        /// <summary>
        /// Chooses the sockets valid for the current mode: buffering sockets in FeedbackBuffering;
        /// all sockets for the PWM types, minus the first unless the source is Velocity; otherwise
        /// the sockets that have a sensor name. EA[4] is kept when it matches a valid socket;
        /// otherwise the first valid socket is used, or Sensor becomes -1 when none is valid. With
        /// onLoad set, an unchanged Sensor is announced again so the Sensor handler still runs.
        /// </summary>
        private void SetSensor(bool onLoad = false)
        {
            List<EmulationSocketModel> relevantSockets;
            if (model.WorkingMode == EmulationWorkingMode.FeedbackBuffering)
            {
                relevantSockets = Sockets.Where(x => x.IsForFeedbackBuffering).ToList();
            }
            else if (model.EmulationWaveType == EmulationWaveType.PWM_100 || model.EmulationWaveType == EmulationWaveType.PWM_50)
            {
                relevantSockets = Sockets.ToList();
                if (model.PWMSource != PWMSource.Velocity)
                    relevantSockets.Remove(Sockets[0]);
            }
            else
            {
                relevantSockets = Sockets.Where(x => !String.IsNullOrEmpty(x.SensorName)).ToList();
            }
            var socket = ToolModel.GetBestParamValueAsInteger("EA[4]");
            // For example, if EA[4] is 3 but only sockets with SocketNum 1 and 2 are valid, Sensor
            // becomes 1, and on load the wave type becomes Disabled.
            if (!relevantSockets.Any(x => x.SocketNum == socket))
            {
                if (onLoad)
                    model.EmulationWaveType = EmulationWaveType.Disabled;
                if (relevantSockets.Count > 0)
                    socket = relevantSockets[0].SocketNum;
                else
                {
                    // -1 marks that no valid socket exists; the method returns before the
                    // comparison below.
                    model.Sensor = -1;
                    return;
                }
            }

            if (model.Sensor != socket)
                model.Sensor = socket;
            else if (onLoad)
                model.OnPropertyChanged("Sensor", true);
        }

        private void CalculateDenominator()
        {
            // For example, Denominator 3 gives 8. Math.Pow works in double, so large exponents do
            // not overflow an integer.
            CalculatedDenominator = Math.Pow(2, model.Denominator);
        }

        private void CalculateRatio()
        {
            // For example, Numerator 3 over 8 gives 0.375. The division is done in double because
            // the divisor is double, and it must run after CalculateDenominator.
            CalculatedRatio = model.Numerator / CalculatedDenominator;
        }

        /// <summary>
        /// Paired with UnRegisterModelEvents in the Model setter and in GetDriveData, so each model
        /// holds at most one subscription from this page.
        /// </summary>
        private void RegisterModelEvents()
        {
            model.ParameterChanged += Model_ParameterChanged;
            model.PropertyChanged += Model_PropertyChanged;
        }

        private void UnRegisterModelEvents()
        {
            model.ParameterChanged -= Model_ParameterChanged;
            model.PropertyChanged -= Model_PropertyChanged;
        }

        /// <summary>
        /// Several branches set other model properties (EmulationWaveType, Sensor,
        /// UseEmulationForCapture), which re-enter this handler. For example, switching WorkingMode
        /// to FeedbackBuffering writes GO, then sets the wave type to Disabled, which runs the
        /// EmulationWaveType branch and clears capture, and then picks a sensor.
        /// </summary>
        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // The glitch filter depends on whether the sensor appears in CA[45] or CA[46], and
                // in buffering mode the GO function depends on the port of the sensor's slot.
                case "Sensor":
                        CalculateGlitchFilter();
                        if (model.WorkingMode == EmulationWorkingMode.FeedbackBuffering)
                        {
                            UpdateGO();
                        }
                        break;
                case "WorkingMode":
                    // When switching back to Emulation, GO takes Free or OutputGeneration from the
                    // current wave type.
                    UpdateGO();
                    if (model.WorkingMode == EmulationWorkingMode.FeedbackBuffering)
                        model.EmulationWaveType = EmulationWaveType.Disabled;
                    SetSensor();
                    break;
                case "PWMSource":
                    SetSensor();
                    IsVelocityPWM = this.Model.PWMSource == PWMSource.Velocity ||
                                    this.Model.PWMSource == PWMSource.VelocityCommand;
                    break;
                case "EmulationWaveType":
                    UpdateGO();
                    PulseWidthEnabled = model.EmulationWaveType == EmulationWaveType.Quadrature || model.EmulationWaveType == EmulationWaveType.Up_Down;
                    EmulationEnabled = model.EmulationWaveType != EmulationWaveType.Disabled &&
                                       model.EmulationWaveType != EmulationWaveType.External;
                    IsPWMMode = model.EmulationWaveType == EmulationWaveType.PWM_100 ||
                                model.EmulationWaveType == EmulationWaveType.PWM_50;
                    // Disabled or External clears capture; other types recompute the pulse width
                    // and glitch filter. SetSensor runs afterwards because the valid sockets
                    // depend on whether the type is a PWM type.
                    if (!EmulationEnabled)
                    {
                        model.UseEmulationForCapture = false;
                    }
                    else
                    {
                        CalculatePulseWidth();
                        CalculateGlitchFilter();
                    }
                    SetSensor();
                    break;
                case "Numerator":
                    CalculateRatio();
                    CalculatePulseWidth();
                    // Only for Pulse_Direction is the glitch filter recomputed when the ratio
                    // changes here.
                    if (model.EmulationWaveType == EmulationWaveType.Pulse_Direction)
                        CalculateGlitchFilter();
                    break;
                case "Denominator":
                    CalculateDenominator();
                    CalculateRatio();
                    CalculatePulseWidth();
                    if (model.EmulationWaveType == EmulationWaveType.Pulse_Direction)
                        CalculateGlitchFilter();
                    break;
                case "UseEmulationForCapture":
                    // Turning capture on claims a free slot through SetCaptureSensor. Turning it
                    // off writes 0 to the first CA[41] to CA[44] slot that holds a quadrature port
                    // encoder.
                    if (model.UseEmulationForCapture)
                        SetCaptureSensor();
                    else
                    {
                        for (var i = 1; i <= 4; i++)
                        {
                            var sensor = ToolModel.GetBestParamValueAsInteger("CA[4" + i + "]");
                            if (sensor == (int)SensorID.EncoderQuadPortB || sensor == (int)SensorID.EncoderQuadPortA)
                            {
                                SafelyUpdateParamByFullName("CA[4" + i + "]", 0);
                                break;
                            }
                        }
                    }
                    break;
                case "GlitchFilter":
                    // Writes to the capture register that matches _captureSensor; nothing is
                    // written while _captureSensor is 0.
                    if (_captureSensor == (int)SensorID.EncoderQuadPortB)
                        SafelyUpdateParamByFullName("CA[50]",model.GlitchFilter);
                    else if (_captureSensor == (int)SensorID.EncoderQuadPortA)
                        SafelyUpdateParamByFullName("CA[51]",model.GlitchFilter);
                    break;
            }
        }

        /// <summary>
        /// Runs only for Quadrature and Up_Down. PW = 1,000,000 / (2 × VH[2] × ratio), with VH[2]
        /// scaled by the DS402 velocity factor when that is in use; PW is 0 when either factor is 0
        /// and is capped at 133.12. PW then maps to EmulationPulseWidth in three bands: below 0.027
        /// gives 2, below 1 gives floor(PW / 0.0133), and otherwise floor(PW / 1.04 + 74).
        /// </summary>
        private void CalculatePulseWidth()
        {
            if (PulseWidthEnabled)
            {
                double vn = ToolModel.GetBestParamValueAsInteger("VH[2]");
                if (ToolModel.SelectedDrive != null && ToolModel.SelectedDrive.DS402UnitsModel.UseDS402Units)
                    vn *= ToolModel.SelectedDrive.DS402UnitsModel.VelocityUnitsFactor;
                var PW = 0.0;
                if ((CalculatedRatio != 0) && (vn != 0))
                {
                    PW = 1000000 / (2 * vn * CalculatedRatio);
                }
                if (PW > 133.12)
                    PW = 133.12;
                // Examples: VH[2] = 100000 with ratio 1 gives PW 5, then floor(4.807 + 74) = 78.
                // VH[2] = 1000000 with ratio 1 gives PW 0.5, then floor(37.59) = 37. A zero
                // velocity gives PW 0, hence 2.
                if (PW < 0.027)
                    Model.EmulationPulseWidth = 2;
                else if (PW < 1)
                    Model.EmulationPulseWidth = Convert.ToInt32(Math.Floor(PW / 0.0133));
                else
                    Model.EmulationPulseWidth = Convert.ToInt32(Math.Floor((PW / 1.04) + 74));
            }
        }

        /// <summary>
        /// Scans CA[41] to CA[44], remembering the first Undefined slot and whether any sensor sits
        /// on port A or port B; other ports are ignored. It prefers EncoderQuadPortA when port A is
        /// unused, then EncoderQuadPortB when port B is unused, writes the choice to the free slot
        /// and recomputes the glitch filter. With no free slot, or both ports busy, it shows an
        /// error and clears the capture flag, which re-enters the capture-off branch of
        /// Model_PropertyChanged.
        /// </summary>
        private void SetCaptureSensor()
        {
            var emulationPort = false;
            var measurementPort = false;
            var freeSensor = 0;
            for (var i = 1; i <= 4; i++)
            {
                var sensor = (SensorID)ToolModel.GetBestParamValueAsInteger("CA[4" + i + "]");
                if (sensor == SensorID.Undefined)
                {
                    if(freeSensor == 0)
                        freeSensor = i;
                    continue;
                }
                switch (
                    SensorUtils.GetPortBySensorID(sensor))
                {
                    case DrivePort.A:
                        emulationPort = true;
                        break;
                    case DrivePort.B:
                        measurementPort = true;
                        break;
                    default:
                        continue;
                }
            }
            // For example, with CA[41] Undefined and CA[42] on port A, slot 1 is free and port B
            // unused, so CA[41] is set to EncoderQuadPortB.
            if (freeSensor > 0)
            {
                if (!emulationPort)
                    _captureSensor = (int)SensorID.EncoderQuadPortA;
                else if (!measurementPort)
                    _captureSensor = (int)SensorID.EncoderQuadPortB;
                else
                {
                    _captureSensor = 0;
                    MessagePanel.ShowErrorMessagePanel(Properties.Resources.NoAvailablePort, Properties.Resources.NoAvailablePort);
                    model.UseEmulationForCapture = false;
                }
                if(_captureSensor > 0)
                {
                    SafelyUpdateParamByFullName("CA[4" + freeSensor + "]", _captureSensor);
                    CalculateGlitchFilter();
                }
            }
            else
            {
                _captureSensor = 0;
                MessagePanel.ShowErrorMessagePanel(Properties.Resources.NoAvailablePort, Properties.Resources.NoAvailableSocket);
                model.UseEmulationForCapture = false;
            }

        }

        /// <summary>
        /// Does nothing while emulation is Disabled or capture is off. When the selected socket
        /// equals CA[45] or CA[46], the value is VH[2] × ratio × 10, multiplied by FF[3] when only
        /// CA[46] matches and by the DS402 factor when that is in use. Otherwise it is a fixed
        /// 10,000,000. The result is clamped to the range 120000 to 75000000.
        /// </summary>
        private void CalculateGlitchFilter(bool update = true)
        {
            if (model.EmulationWaveType == EmulationWaveType.Disabled || !model.UseEmulationForCapture)
                return;
            double glitchFilter = 0;
            var dir = ToolModel.GetBestParamValueAsInteger("CA[45]");
            var step = ToolModel.GetBestParamValueAsInteger("CA[46]");
            if (dir == model.Sensor || step == model.Sensor) // If look at directed encoder
            {
                double velocity = ToolModel.GetBestParamValueAsInteger("VH[2]");
                if (dir != step && step == model.Sensor) // if forward - backward
                {
                    velocity *= ToolModel.GetBestParamValueAsInteger("FF[3]");
                }
                if (ToolModel.SelectedDrive != null && ToolModel.SelectedDrive.DS402UnitsModel.UseDS402Units)
                    velocity *= ToolModel.SelectedDrive.DS402UnitsModel.VelocityUnitsFactor;
                // For example, VH[2] = 50000 with ratio 0.5 gives 250000, which is in range; VH[2]
                // = 1000 with ratio 1 gives 10000, which is raised to 120000.
                glitchFilter = velocity * CalculatedRatio * 10;
            }
            else // Dir and Pulse
            {
                glitchFilter = 10000000;
            }
            // Limit
            if (glitchFilter < 120000)
                glitchFilter = 120000;
            else if (glitchFilter > 75000000)
                glitchFilter = 75000000;
            // model.GlitchFilter is written only when the integer value changes and update is
            // true; that write runs the GlitchFilter branch, which sends CA[50] or CA[51].
            if (_lastGlitchFilter != (int) glitchFilter)
            {
                _lastGlitchFilter = (int) glitchFilter;
                if(update)
                    model.GlitchFilter = _lastGlitchFilter;
            }
        }

        private void Model_ParameterChanged(string ChangedParamName, object value)
        {
            // Each parameter change the model reports is passed to the tool model by its full
            // name.
            SafelyUpdateParamByFullName(ChangedParamName, value);
        }

        /// <summary>
        /// In Emulation mode the function is Free when the wave type is Disabled and
        /// OutputGeneration otherwise. In buffering mode it is HallEmulation when the sensor's
        /// CA[4n] slot is on port A, and EncoderEmulation otherwise. GO[14] and GO[15] are both
        /// passed the value, GO[16] only when CA[82] is 0, and the outputs are then reloaded.
        /// SetWorkingMode reads these same codes back from GO[14] and GO[15].
        /// </summary>
        private void UpdateGO()
        {
            int controllerOutputFunction;
            if (model.WorkingMode == EmulationWorkingMode.Emulation)
            {
                if (model.EmulationWaveType == EmulationWaveType.Disabled)
                    controllerOutputFunction = (int) ControllerOutputFunctions.Free;
                else
                    controllerOutputFunction = (int) ControllerOutputFunctions.OutputGeneration;
            }
            else
            {

                if (SensorUtils.GetPortBySensorID((SensorID)ToolModel.GetBestParamValueAsInteger("CA[4" + model.Sensor + "]")) == DrivePort.A)
                    controllerOutputFunction = (int)ControllerOutputFunctions.HallEmulation;
                else
                    controllerOutputFunction = (int)ControllerOutputFunctions.EncoderEmulation;
            }
                SafelyUpdateParamByFullName("GO[14]", controllerOutputFunction);
                SafelyUpdateParamByFullName("GO[15]", controllerOutputFunction);
            if (ToolModel.GetBestParamValueAsInteger("CA[82]") == 0)
                SafelyUpdateParamByFullName("GO[16]", controllerOutputFunction);
            LoadOutputModels();
        }
        #endregion

        #region Event Handlers

        protected override void OnToolModelChange(ParametersToolModelWithPages oldValue)
        {
            base.OnToolModelChange(oldValue);
            // Keeps the model's ToolModel reference in step with the page's.
            Model.ToolModel = ToolModel;
        }

        private void UpdateSocketsList()
        {
            // Invoke runs the body synchronously on the application's dispatcher thread. The
            // socket with SocketNum 0 is left untouched; each other socket reads CA[4n]. Undefined
            // or quadrature port sensors clear the name and buffering flag. Any other sensor gets
            // a display name from the resource key "<SensorID>_DisplayName" and a buffering flag
            // from IsFeedbackBufferingSensor.
            Application.Current.Dispatcher.Invoke(() =>
            {
                var hasSensorForEmulation = false;
                foreach (var socket in Sockets)
                {
                    if (socket.SocketNum > 0)
                    {
                        var sensorID = (SensorID) ToolModel.GetBestParamValueAsInteger("CA[4" + socket.SocketNum + "]");
                        switch (sensorID)
                        {
                            case SensorID.Undefined:
                            case SensorID.EncoderQuadPortB:
                            case SensorID.EncoderQuadPortA:
                                break;
                            default:
                                hasSensorForEmulation = true;
                                socket.SensorName = Tuner.Model.Properties.Resources.ResourceManager.GetString(sensorID + "_DisplayName");
                                socket.IsForFeedbackBuffering = IsFeedbackBufferingSensor(sensorID);
                                // continue skips the clearing lines that follow the switch.
                                continue;
                        }
                        socket.SensorName = null;
                        socket.IsForFeedbackBuffering = false;
                    }
                }
                HasSensorForEmulation = hasSensorForEmulation;
                // Recomputed after every socket is updated; SetWorkingMode reads it.
                WorkingModeEnabled = Sockets.Any(x => x.IsForFeedbackBuffering);
            });
        }

        /// <summary>
        /// Only the listed sensor IDs return true, so only sockets holding them are selectable in
        /// FeedbackBuffering mode.
        /// </summary>
        private bool IsFeedbackBufferingSensor(SensorID sensorId)
        {
            switch (sensorId)
            {
                case SensorID.GallerexThirdPartyFeedbackEncoder:
                case SensorID.EncoderWith2Halls:
                case SensorID.Halls:
                case SensorID.Resolver:
                case SensorID.AnalogSinCos:
                case SensorID.TyFiveBitEncoder:
                case SensorID.AbsoluteEnDat:
                case SensorID.Biss_C_Unidirectional:
                case SensorID.FffEncoder:
                    return true;
                default:
                    return false;
            }

        }

        public override bool ApplyChangedParams()
        {
            // When any of the page's parameters changed, ParamChangingByTool is set for the
            // duration so that ParamUpdated ignores this page's own echoes. The finally block
            // resets it even if sending throws.
            var value = true;
            if (ToolModel.ChangedParams.ContainsAtLeastOne(ParamsNames))
            {
                ToolModel.ParamChangingByTool = true;
                try
                {
                    #region Make sure GO value sent before EA1
                    if (ToolModel.ChangedParams.Contains("GO", 14))
                    {
                        // Each changed GO[14] to GO[16] is read, sent as 0 and then queued back
                        // with the saved value when that value is positive; a saved value of 0 or
                        // below stays at 0.
                        for (int goIndex = 14; goIndex <= 16; goIndex++)
                        {
                            // Save value
                            string goParamFullName = "GO[" + goIndex + "]";
                            if (!ToolModel.ChangedParams.Contains(goParamFullName))
                                continue;
                            int inSaving = ToolModel.GetBestParamValueAsInteger(goParamFullName);
                            // Reset to zero (to make sure a change has been made)
                            ToolModel.SendParamCheckErr(goParamFullName, 0, false);
                            // Update back
                            if (inSaving > 0) // Value as supposed to be
                                SafelyUpdateParamByFullName(goParamFullName, inSaving);
                        }
                    }
                    #endregion

                    #region Make sure value sent before EA1
                    // EA[1] is captured before being sent as 0; the other changes are applied,
                    // then the original value is queued and applied in a second pass. Because &&
                    // short-circuits, the second pass is skipped if the first fails, and the
                    // result is true only if both succeed.
                    var waveType = ToolModel.GetBestParamValueAsInteger("EA[1]");
                    ToolModel.SendParamCheckErr("EA[1]", 0, false);
                    value = base.ApplyChangedParams();
                    SafelyUpdateParamByFullName("EA[1]", waveType);
                    value = value && base.ApplyChangedParams();
                    #endregion
                }
                finally
                {
                    ToolModel.ParamChangingByTool = false;
                }
            }
            else
            {
                // No page parameter changed, so the plain base apply is used.
                value = base.ApplyChangedParams();
            }

            return value;
        }

        public override void ChangedParamUpdated(object sender, ParameterChangedEventArgs args)
        {
            base.ChangedParamUpdated(sender, args);
            // Updates that arrive while another page is current are routed to ParamUpdated, so
            // this page's model stays in step; null new values are ignored.
            if (!IsCurrentPage && args.NewValue != null)
                ParamUpdated(args);
        }

        protected override void ToolModel_SelectedTargetChanged(object sender, TargetSelectionEventArgs eventArgs)
        {
            base.ToolModel_SelectedTargetChanged(sender, eventArgs);

            // Moves the PropertyChanged subscription from the old drive to the newly selected one,
            // so only the selected drive's feedback state triggers updates here.
            var oldDrive = eventArgs.OldTarget as SingleAxisTargetModel;
            if (oldDrive != null)
                oldDrive.PropertyChanged -= SelectedDrive_PropertyChanged;
            if (ToolModel.SelectedDrive != null)
                ToolModel.SelectedDrive.PropertyChanged += SelectedDrive_PropertyChanged;

        }
        private void SelectedDrive_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only FeedbackInProgress is handled; other drive property changes are ignored.
            switch (e.PropertyName)
            {
                case "FeedbackInProgress":
                    UpdateAfterFeedbackChanged();
                    break;
            }
        }

        /// <summary>
        /// Skips echoes of this page's own writes while it is current, and every update made while
        /// no drive is selected. CA[41] to CA[44] rebuild the sockets; CA[45] and CA[46] recompute
        /// the glitch filter; CA[50] and CA[51] are copied into the model only when they match the
        /// capture port. EA values are copied into model properties, whose handlers then run.
        /// </summary>
        protected override void ParamUpdated(ParameterChangedEventArgs args)
        {
            if((IsCurrentPage && ToolModel.ParamChangingByTool) || ToolModel.SelectedDrive == null)
                return;
            switch (args.Name)
            {
                case "CA":
                    if (args.Index >= 41 && args.Index <= 44) // Feedback changed
                        UpdateAfterFeedbackChanged();
                    else if (args.Index == 45 || args.Index == 46)
                        CalculateGlitchFilter();
                    else if (args.Index == 50 && _captureSensor == (int)SensorID.EncoderQuadPortB)
                    {
                        // This is a direct unbox, unlike the Convert.ToInt32 calls used for EA
                        // values, so NewValue must hold a boxed int here.
                        model.GlitchFilter = (int) args.NewValue;
                    }
                    else if (args.Index == 51 && _captureSensor == (int)SensorID.EncoderQuadPortA)
                    {
                        model.GlitchFilter = (int) args.NewValue;
                    }
                    break;
                case "EA":
                    switch (args.Index)
                    {
                        case 1:
                            model.EmulationWaveType =
                                (EmulationWaveType)Convert.ToInt32(args.NewValue);
                            break;
                        case 2:
                            model.EmulationPulseWidth = Convert.ToInt32(args.NewValue);
                            break;
                        case 3:
                            model.EA3 = Convert.ToInt32(args.NewValue);
                            break;
                        case 4:
                            // EA[4] is not copied into the model; it reselects the sensor through
                            // the valid-socket rules.
                            SetSensor();
                            break;
                        case 6:
                            model.Numerator = Convert.ToUInt64(args.NewValue);
                            break;
                        case 7:
                            model.Denominator = Convert.ToInt32(args.NewValue);
                            break;
                        case 8:
                            // An EA[8] value of 1 is honoured only while emulation is enabled.
                            model.UseEmulationForCapture = Convert.ToInt32(args.NewValue) == 1 && EmulationEnabled;
                            break;
                        case 9:
                            model.PWMSource = (PWMSource) Convert.ToInt32(args.NewValue);
                              break;
                        case 10:
                            model.PWMPeriod = (PWMPeriod)Convert.ToInt32(args.NewValue);
                            break;
                        case 12:
                            model.VelocityMin = Convert.ToInt32(args.NewValue);
                            break;
                        case 13:
                            model.VelocityMax = Convert.ToInt32(args.NewValue);
                            break;
                        case 14:
                            model.CurrentMin = Convert.ToInt32(args.NewValue);
                            break;
                        case 15:
                            model.CurrentMax = Convert.ToInt32(args.NewValue);
                            break;
                        case 16:
                            model.DutyLowLimit = Convert.ToInt32(args.NewValue);
                            break;
                        case 17:
                            model.DutyHighLimit = Convert.ToInt32(args.NewValue);
                            break;
                    }
                    break;
                case "GO":
                    switch (args.Index)
                    {
                        case 14:
                        case 15:
                        case 16:
                            // GO[14] to GO[16] recompute the working mode and reload the outputs;
                            // SetWorkingMode itself reads only GO[14] and GO[15].
                            SetWorkingMode();
                            LoadOutputModels();
                            break;
                    }
                    break;
                case "VH":
                    // VH[2] and FF[3] are the velocity inputs of the glitch filter.
                    if (args.Index == 2)
                        CalculateGlitchFilter();
                    break;
                case "FF":
                    if(args.Index == 3)
                        CalculateGlitchFilter();
                    break;
                case "OL":
                    switch (args.Index)
                    {
                        case 14:
                        case 15:
                        case 16:
                            LoadOutputModels();
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Does nothing while a feedback operation is in progress; afterwards it re-runs the
        /// load-time chain. That chain rebuilds the sockets and reselects the sensor with onLoad,
        /// so an invalid EA[4] disables emulation, and finds the capture sensor again. It drops
        /// capture or buffering mode when they are no longer supported and recomputes the glitch
        /// filter with update on. It requires a selected drive; ParamUpdated checks for one before
        /// calling.
        /// </summary>
        private void UpdateAfterFeedbackChanged()
        {
            if (!ToolModel.SelectedDrive.FeedbackInProgress)
            {
                UpdateSocketsList();
                SetSensor(true);
                FindCaptureSensor();
                if (model.UseEmulationForCapture && _captureSensor == 0)
                    model.UseEmulationForCapture = false;
                if (model.WorkingMode == EmulationWorkingMode.FeedbackBuffering && !WorkingModeEnabled)
                    model.WorkingMode = EmulationWorkingMode.Emulation;
                CalculateGlitchFilter();
            }
        }
        #endregion
    }
}
