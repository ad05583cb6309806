namespace SyreLio.Tuner.Model.Feedback
{
    /// <summary>
    /// Names of the sensor properties, as the property changes and the property grid items carry them.
    /// </summary>
    public static class ConstFeedback
    {
        public const string CancelFrequencyLimitPropertyName = "CancelFrequencyLimit";
        public const string ClockFrequencyPropertyName = "ClockFrequency";
        public const string ControlFunctionsPropertyName = "ControlFunctions";
        public const string CountsPerMMPropertyName = "CountsPerMM";
        public const string CountsPerRevolutionPropertyName = "CountsPerRevolution";
        public const string CyclesPerRevolutionPropertyName = "CyclesPerRevolution";
        public const string EncoderTypeName = "EncoderType";
        public const string HighBitsMaskPropertyName = "HighBitsMask";
        public const string InputFilterFrequencyPropertyName = "InputFilterFrequency";
        public const string InputFilterSecondParamPropertyName = "InputFilterSecondParam";
        public const string InputFilterThirdParamPropertyName = "InputFilterThirdParam";
        public const string InputFilterTypePropertyName = "InputFilterType";
        public const string InputGlitchFilter120PropertyName = "InputGlitchFilter120";
        public const string InputGlitchFilter160PropertyName = "InputGlitchFilter160";
        public const string InputGlitchFilter360PropertyName = "InputGlitchFilter360";
        public const string InputGlitchFilter680PropertyName = "InputGlitchFilter680";
        public const string IsGantryMasterDualLoopPropertyName = "IsGantryMasterDualLoop";
        public const string IsOnLoadPropertyName = "IsOnLoad";
        public const string IsOnMotorPropertyName = "IsOnMotor";
        public const string LinesPerRevolutionPropertyName = "LinesPerRevolution";
        public const string MicronsPerCountPropertyName = "MicronsPerCount";
        public const string MicronsPerCyclePropertyName = "MicronsPerCycle";
        public const string NegativeDeadBandPropertyName = "NegativeDeadBand";
        public const string PositiveDeadBandPropertyName = "PositiveDeadBand";
        public const string ResolutionTypeName = "ResolutionType";
        public const string ResolverFrequencyIndexPropertyName = "ResolverFrequencyIndex";
        public const string RotaryMultiturnResolutionPropertyName = "RotaryMultiturnResolution";
        public const string SensorTypePropertyName = "SensorType";
        public const string TSPropertyName = "TS";
    }
}
