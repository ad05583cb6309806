/*
 * Base model for quadrature encoders: it derives a glitch filter from the generic motor settings
 * and the encoder counts and keeps it in a parameter whose name each subclass supplies. Two
 * virtual conversions map between the filter and its parameter value. The setter sends every value
 * through both, so the model holds only values the parameter can represent. The filter is
 * recomputed and written at once when motor speed, rotary-on-motor, CA18Factor, IsOnLoad,
 * resolution or sensor type change. Counts are saved as the Z value divided by four and multiplied
 * by four on load.
 */
using System;
using Common.Logging;
using SyreLio.Target;
using SyreLio.Tuner.Model.Commutation;

namespace SyreLio.Tuner.Model.Feedback.EncoderQuad
{
    public class EncoderQuadSensorModel : SensorBaseModel
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(EncoderQuadSensorModel));

        private int _glitchFilter;

        protected EncoderQuadSensorModel(SensorID sensorID) : base(sensorID)
        {
        }

        protected virtual string GlitchFilterParamName
        {
            // Empty in this class; subclasses must override it, since loading and saving the
            // filter use this name.
            get { return string.Empty; }
        }

        public int GlitchFilter
        {
            get { return _glitchFilter; }
            set
            {
                if (_glitchFilter != value)
                {
                    // The change check compares the raw value, but the field stores the
                    // round-tripped one; with the identity conversions of this class the two are
                    // equal.
                    _glitchFilter = ConvertParameterToGlitchFilterValue(ConvertGlitchFilterToParameterValue(value));
                    OnPropertyChanged("GlitchFilter");
                }
            }
        }

        public override void InitSensorFilter(bool initDefault)
        {
            if (initDefault)
            {
                // Default FIR window is F4 for gantry axes and Disabled (0) otherwise.
                FIRFilterWindowSize = GenericModel.AxisControlConfig == AxisControlEnum.Gantry ? SocketFilterWindowSize.F4 : SocketFilterWindowSize.Disabled;
            }
            else
            {
                base.InitSensorFilter(initDefault);
            }
        }

        protected override void SaveCountsPerRevolutionValue()
        {
            // Integer division: 4096 counts are saved as 1024, and 4097 also becomes 1024.
            SaveZValue(CountsPerRevolution / 4);
        }

        protected override void LoadCountsPerRevolutionValue()
        {
            CountsPerRevolution = (int)GetZValue() * 4;
        }

        protected override void SensorSpecificAfterInit(bool initDefaults)
        {
            if (initDefaults)
                UpdateGlitchFilter(true);
            else
                GlitchFilter = ConvertParameterToGlitchFilterValue(PageModel.ToolModel.GetBestParamValueAsInteger(GlitchFilterParamName));
        }
        
        protected virtual int ConvertParameterToGlitchFilterValue(int paramValue)
        {
            return paramValue;
        }

        protected virtual int ConvertGlitchFilterToParameterValue(int glitchValue)
        {
            return glitchValue;
        }

        protected override void SensorSpecificAfterSave()
        {
            PageModel.SafelyUpdateParamByFullName(GlitchFilterParamName, ConvertGlitchFilterToParameterValue(GlitchFilter));
            _paramsNames.Add(GlitchFilterParamName);
        }

        public void UpdateGlitchFilter(bool initDefaults = false)
        {
            // Does nothing without a socket, and does nothing during init unless called for
            // defaults.
            if (Socket == null || (OnInit && !initDefaults)) return;
            if (ControlFunctions == (int)ControlFunctionEnum.None)
            {
                // With no control function the filter is set to 10000000 and is not written to the
                // parameter.
                GlitchFilter = 10000000;
                return;
            }
            try
            {
                float glitchFilter;
                // Rotary example: speed 3000 × 10 × 4096 counts = 122880000, divided by 60 on a
                // rotary motor to 2048000, which is inside the base range.
                if (IsLinear)
                    glitchFilter = GenericModel.MaxMotorSpeed * CountsPerMM * 10.0f;
                else
                    glitchFilter = GenericModel.MaxMotorSpeed * 10.0f * CountsPerRevolution;
                if (GenericModel.IsRotaryOnMotor) glitchFilter /= 60.0f;
                if (IsOnLoad) glitchFilter *= GenericModel.CA18Factor;
                glitchFilter = SaturateFilter(glitchFilter);
                GlitchFilter = (int) glitchFilter;
                // Writes the new value to the parameter at once through the save hook.
                SensorSpecificAfterSave();
            }
            catch (Exception ex)
            {
                log.Error("Exception in UpdateGlitchFilter()", ex);
            }
        }

        protected virtual float SaturateFilter(float filter)
        {
            // Default range 120000..75000000; subclasses may narrow it.
            return Math.Min(Math.Max(filter, 120000.0f), 75000000.0f);
        }

        protected override void AfterIsOnLoadChanged()
        {
            UpdateGlitchFilter();
        }

        protected override void OnResolutionChanged()
        {
            base.OnResolutionChanged();
            // A resolution change alters the counts, so the filter that depends on them is
            // recomputed.
            UpdateGlitchFilter();
        }

        protected override void Socket_SensorTypeChanged(object sender, SensorTypeEventArgs e)
        {
            base.Socket_SensorTypeChanged(sender, e);
            UpdateGlitchFilter();
        }

        #region Events

        protected override void RegisterGenericModelEvents()
        {
            base.RegisterGenericModelEvents();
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

        void GenericModel_FilterParamChanged(object sender, EventArgs e)
        {
            UpdateGlitchFilter();
        }
        #endregion

    }
}
