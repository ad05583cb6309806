/*
 * Models a resolver on port B whose pole pair count, read from CA[32], sets CyclesPerRevolution
 * and through it the counts, in place of the saved Z value. Its frequency index comes from CA[34]
 * or a default, and both values are written back after a save. The glitch filter calculation is
 * disabled, and the multiplication factor may go up to 16.
 */
namespace SyreLio.Tuner.Model.Feedback.Analog
{
    /// <summary>
    /// AQB/AQA specific.
    /// </summary>
    public class ResolverPortBSensorModel : AnalogSensorModel
    {
        private int _resolverPolePairs;
        private int _resolverFrequencyIndex;

        public ResolverPortBSensorModel() : base(SensorID.ResolverPortB)
        {
        }

        public int ResolverPolePairs
        {
            get { return _resolverPolePairs; }
            set
            {
                if (_resolverPolePairs != value)
                {
                    // Zero or negative values become 1; the value also becomes the cycle count,
                    // which recomputes the counts.
                    _resolverPolePairs = value > 0 ? value : 1;
                    CyclesPerRevolution = _resolverPolePairs;
                    OnPropertyChanged("ResolverPolePairs");
                }
            }
        }

        public int ResolverFrequencyIndex
        {
            get { return _resolverFrequencyIndex; }
            set
            {
                if (_resolverFrequencyIndex != value)
                {
                    _resolverFrequencyIndex = value;
                    OnPropertyChanged("ResolverFrequencyIndex");
                }
            }
        }

        protected override void LoadCountsPerRevolutionValue()
        {
            // Counts come from the pole pairs, not from the Z value.
            CyclesPerRevolution = ResolverPolePairs;
            CalculateCountsPerRevolution();
        }

        /// <summary>
        /// Empty override: every inherited trigger of the glitch filter calculation does nothing
        /// for this sensor.
        /// </summary>
        public override void UpdateGlitchFilter(bool initDefaults = false)
        {
        }

        protected override void SetMultiplicationFactor(int ca31)
        {
            MultiplicationFactor = ca31 < 2 ? 2 : (ca31 > 16 ? 16 : ca31);
        }

        protected override void AnalogSensorBeforeInit(bool initDefaults)
        {
            ResolverPolePairs = PageModel.ToolModel.GetBestParamValueAsInteger("CA[32]");
        }

        protected override void AnalogSensorAfterInit(bool initDefaults)
        {
            if (!initDefaults)
            {
                ResolverFrequencyIndex = PageModel.ToolModel.GetBestParamValueAsInteger("CA[34]");
            }
            else // default value planning
            {
                // The default index is 1 when TS is below 75 and 0 otherwise.
                ResolverFrequencyIndex = TS < 75 ? 1 : 0;
            }
        }

        protected override void SensorSpecificAfterSave()
        {
            PageModel.SafelyUpdateParamByFullName("CA[32]", ResolverPolePairs);
            _paramsNames.Add("CA[32]");

            PageModel.SafelyUpdateParamByFullName("CA[34]", ResolverFrequencyIndex);
            _paramsNames.Add("CA[34]");
        }
    }
}
