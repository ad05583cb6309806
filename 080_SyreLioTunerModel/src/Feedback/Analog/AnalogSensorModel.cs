/*
 * Models an analog feedback sensor and keeps its resolution settings, derived counts and glitch
 * filter in step with drive parameters. The multiplication factor from CA[31] combines with
 * CyclesPerRevolution on rotary axes or MicronsPerCycle on linear ones to give CountsPerRevolution
 * or CountsPerMM. Only the cycle setting is saved as the Z value, and the counts are recomputed on
 * load. UpdateGlitchFilter derives the glitch filter from generic motor settings and writes it to
 * CA[50] scaled by four; it runs again whenever those settings, IsOnLoad or the socket's sensor
 * type change. The init hooks load the factor before subclass setup, and the glitch filter and
 * absolute offset after it.
 */
using System;
using Common.Logging;
using SyreLio.Target;
using SyreLio.Tuner.Model.Commutation;

namespace SyreLio.Tuner.Model.Feedback.Analog
{
    public class AnalogSensorModel : SensorBaseModel
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(AnalogSensorModel));

        /// <summary>
        /// Glitch filter in the model's own scale; CA[50] holds four times this value, written by
        /// SaveGlitchFilter and divided by four on load.
        /// </summary>
        private int _glitchFilter;
        private int _multiplicationFactor;
        private int _cyclesPerRevolution;
        private float _micronsPerCycle;
        private int _absolutePositionOffset;

        protected AnalogSensorModel(SensorID sensorID) : base(sensorID)
        {
        }

        public int GlitchFilter
        {
            get { return _glitchFilter; }
            set
            {
                if (_glitchFilter != value)
                {
                    _glitchFilter = value;
                    OnPropertyChanged("GlitchFilter");
                }
            }
        }

        public int MultiplicationFactor
        {
            get { return _multiplicationFactor; }
            set
            {
                if (_multiplicationFactor != value)
                {
                    _multiplicationFactor = value;
                    // Outside init, a factor change recomputes the counts for the active geometry
                    // and writes CA[31] at once, recording its name in _paramsNames; during init
                    // only the subclass hook and the change notification run.
                    if (!OnInit)
                    {
                        if (IsLinear)
                            CalculateCountsPerMM();
                        else
                            CalculateCountsPerRevolution();
                        PageModel.SafelyUpdateParamByFullName("CA[31]", _multiplicationFactor);
                        _paramsNames.Add("CA[31]");
                    }
                    OnMultiplicationFactorChanged();
                    OnPropertyChanged("MultiplicationFactor");
                }
            }
        }

        /// <summary>
        /// Cycles Per Revolution.
        /// </summary>
        public int CyclesPerRevolution
        {
            get { return _cyclesPerRevolution; }
            set
            {
                if (_cyclesPerRevolution != value)
                {
                    _cyclesPerRevolution = value;
                    // Counts are recomputed even during init, so CountsPerRevolution follows a
                    // loaded cycle count; the glitch filter, which scales with cycles, is
                    // refreshed only outside init.
                    CalculateCountsPerRevolution();
                    if (!OnInit)
                    {
                        UpdateGlitchFilter(false);
                    }
                    OnPropertyChanged("CyclesPerRevolution");
                }
            }
        }

        /// <summary>
        /// Microns Per Cycle.
        /// </summary>
        public float MicronsPerCycle
        {
            get { return _micronsPerCycle; }
            set
            {
                if (_micronsPerCycle != value)
                {
                    _micronsPerCycle = value;
                    // CountsPerMM is recomputed on every change, while the glitch filter update
                    // waits until init is over.
                    CalculateCountsPerMM();
                    if (!OnInit)
                    {
                        UpdateGlitchFilter(false);
                    }
                    OnPropertyChanged("MicronsPerCycle");
                }
            }
        }

        /// <summary>
        /// Absolute position offset for Analog serial sensors.
        /// </summary>
        public int AbsolutePositionOffset
        {
            set
            {
                if (_absolutePositionOffset != value)
                {
                    _absolutePositionOffset = value;
                    // The offset is persisted on every change, including during init; an unchanged
                    // value is neither saved nor announced.
                    SaveAbsolutePositionOffset(_absolutePositionOffset);
                    OnPropertyChanged("AbsolutePositionOffset");
                }
            }
            get
            {
                return _absolutePositionOffset;
            }
        }

        /// <summary>
        /// Hook run after every change of the multiplication factor, inside or outside init, before
        /// PropertyChanged is raised.
        /// </summary>
        protected virtual void OnMultiplicationFactorChanged()
        {
        }

        protected void CalculateCountsPerRevolution()
        {
            // Counts are cycles times 2 to the power of the factor, truncated to int: 1024 cycles
            // with factor 10 gives 1024 × 1024 = 1048576.
            CountsPerRevolution = (int)(CyclesPerRevolution * Math.Pow(2, MultiplicationFactor));
        }

        private void CalculateCountsPerMM()
        {
            // A zero cycle length gives 0 instead of dividing by zero; otherwise the result is
            // 2^factor × 1000 / microns, so factor 10 and 20 microns give 1024 × 1000 / 20 =
            // 51200.
            CountsPerMM = MicronsPerCycle == 0.0f ? 0.0f : (float)Math.Pow(2, MultiplicationFactor) * 1000.0f / MicronsPerCycle;
        }

        protected virtual void SetMultiplicationFactor(int ca31)
        {
            // Clamps the CA[31] value to 2..14, so 1 becomes 2 and 20 becomes 14; subclasses
            // override the range.
            MultiplicationFactor = ca31 < 2 ? 2 : (ca31 > 14 ? 14 : ca31);
        }

        protected override void SensorSpecificBeforeInit(bool initDefaults)
        {
            // The factor is loaded before the subclass hook, so subclass setters that recompute
            // counts already use the loaded factor.
            SetMultiplicationFactor(PageModel.ToolModel.GetBestParamValueAsInteger("CA[31]"));
            AnalogSensorBeforeInit(initDefaults);
        }

        protected override void SensorSpecificAfterInit(bool initDefaults)
        {
            // With defaults the filter is recomputed from motor settings (the true argument lets
            // it run during init); otherwise CA[50] is read back and divided by four, so 400000
            // becomes 100000.
            if (initDefaults)
                UpdateGlitchFilter(true);
            else
                GlitchFilter = PageModel.ToolModel.GetBestParamValueAsInteger("CA[50]") / 4;
            SetAbsolutePositionOffset(initDefaults);

            AnalogSensorAfterInit(initDefaults);
        }

        protected virtual void AnalogSensorBeforeInit(bool initDefaults)
        {
        }

        protected virtual void AnalogSensorAfterInit(bool initDefaults)
        {
        }

        private void SetAbsolutePositionOffset(bool InitDefaults)
        {
            // The offset comes from a parameter named after the socket number, so socket 2 reads
            // CA[92]; with defaults, the SerialPanasoniIncremental sensor or no socket, it is
            // zero.
            if (!InitDefaults && SensorID != SensorID.SerialPanasoniIncremental && Socket != null)
            {
                string param = string.Format("CA[9{0}]", (int)Socket.SocketNum);
                AbsolutePositionOffset = PageModel.ToolModel.GetBestParamValueAsInteger(param);
            }
            else
            {
                AbsolutePositionOffset = 0;
                // The setter saves only on a change, so an offset that was already zero would not
                // be saved; the explicit call makes defaults persist zero.
                if (InitDefaults)
                {
                    SaveAbsolutePositionOffset(AbsolutePositionOffset);
                }
            }
        }

        public override void InitSensorFilter(bool initDefault)
        {
            if (initDefault)
            {
                // Defaults select the F4 FIR window; otherwise the base class loads the setting.
                FIRFilterWindowSize = SocketFilterWindowSize.F4;
            }
            else
            {
                base.InitSensorFilter(initDefault);
            }
        }

        protected override void SaveCountsPerRevolutionValue()
        {
            // The Z value holds the cycle setting, not the counts; loading recomputes the counts
            // from it and the factor.
            SaveZValue(CyclesPerRevolution);
        }

        protected override void SaveCountsPerMMValue()
        {
            // Linear sensors store microns per cycle in the Z value the same way.
            SaveZValue(MicronsPerCycle);
        }

        protected override void LoadCountsPerRevolutionValue()
        {
            // The setter recomputes only when the value changes, so this explicit call refreshes
            // the counts when the stored cycles equal the current ones.
            CyclesPerRevolution = (int)GetZValue();
            CalculateCountsPerRevolution();
        }

        protected override void LoadCountsPerMMValue()
        {
            MicronsPerCycle = (float)GetZValue();
            CalculateCountsPerMM();
        }

        public virtual void UpdateGlitchFilter(bool initDefaults = false)
        {
            // Does nothing without a socket, and does nothing during init unless called for
            // defaults.
            if (Socket == null || (OnInit && !initDefaults)) return;
            // With no control function assigned, the filter is set to 250000 and is not written to
            // CA[50].
            if (ControlFunctions == (int)ControlFunctionEnum.None) { GlitchFilter = 250000; return; }
            try
            {
                float glitchFilter;
                // Rotary: speed × 100 × cycles; linear: speed × (1000 / microns) × 100, or 0 when
                // microns per cycle is zero, which the clamp then raises to the floor.
                if (!IsLinear)
                    glitchFilter = GenericModel.MaxMotorSpeed * 100.0f * CyclesPerRevolution;
                else
                    glitchFilter = MicronsPerCycle != 0 ? (GenericModel.MaxMotorSpeed * (1000.0f / MicronsPerCycle) * 100.0f) : 0;
                if (GenericModel.IsRotaryOnMotor) glitchFilter /= 60.0f;
                if (IsOnLoad) glitchFilter *= GenericModel.CA18Factor;
                // Clamped to 30000..18750000. Example: a rotary axis at speed 3000 with 1024
                // cycles gives 307200000, divided by 60 on a rotary motor to 5120000, which is
                // inside the range.
                glitchFilter = Math.Min(Math.Max(glitchFilter, 30000.0f), 18750000.0f);
                GlitchFilter = (int)glitchFilter;
                SaveGlitchFilter();
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so event handlers that trigger the update
                // never see them.
                log.Error("Exception in UpdateGlitchFilter()", ex);
            }
        }

        protected override void AfterIsOnLoadChanged()
        {
            UpdateGlitchFilter();
        }

        protected override AutoPhasingID GetNoHallsCommutationMethod()
        {
            return AutoPhasingID.AnalogHalls;
        }

        protected override void Socket_SensorTypeChanged(object sender, SensorTypeEventArgs e)
        {
            base.Socket_SensorTypeChanged(sender, e);
            UpdateGlitchFilter();
        }

        private void SaveGlitchFilter()
        {
            // Writes the filter scaled by four, the inverse of the division on load, and records
            // CA[50] in _paramsNames.
            PageModel.SafelyUpdateParamByFullName("CA[50]", GlitchFilter * 4);
            _paramsNames.Add("CA[50]");
        }

        #region Events

        protected override void RegisterGenericModelEvents()
        {
            base.RegisterGenericModelEvents();
            // A change to any of these three motor settings recomputes the glitch filter; the
            // unregister method must remove exactly the same handlers.
            GenericModel.IsRotaryOnMotorChanged += GenericModel_FilterParamChanged;
            GenericModel.MaxMotorSpeedChanged += GenericModel_FilterParamChanged;
            GenericModel.CA18FactorChanged += GenericModel_FilterParamChanged;
        }

        protected override void UnregisterGenericModelEvents()
        {
            base.UnregisterGenericModelEvents();
            GenericModel.IsRotaryOnMotorChanged -= GenericModel_FilterParamChanged;
            GenericModel.MaxMotorSpeedChanged -= GenericModel_FilterParamChanged;
            GenericModel.CA18FactorChanged -= GenericModel_FilterParamChanged;
        }

        void GenericModel_FilterParamChanged(object sender, System.EventArgs e)
        {
            UpdateGlitchFilter();
        }
        #endregion
    }
}
