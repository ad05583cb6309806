namespace SyreLio.Tuner.Model.Feedback.SerialAbsolute
{
    /// <summary>
    /// An Enum for collecting almost all parameters from SerialAbsolute sensor. The added name of each member defines the bit-size of the parameter.
    /// When Only one bit width is used for each parameter, there is a specific definition when using boolean.
    /// </summary>
    /// <remarks>
    /// The enumerated configuration is order dependent. It is used by the <see cref="SenirAbsoluteSubFunc"/> delegate to control order of which the enum values are applied.
    /// when highlighting additions, it's vital to know where to add them...
    /// </remarks>
    public enum SensorConfEnum
    {
        BissTemp, //LS_Bit setting for BiSS and Temporal-Data Encoders.
        SSIGrayCode,
        YaskawaType, //Determine Type External BiSS Encoders.
        SerialDataPoll,//SerialData Polling Configuration   0 = Every 2*TS  || 1 = Every TS
        BissMode,//BiSS Mode of operation   0 = C-Mode     || 1 = B-Mode
        BissResType,     //BiSS Resolution type     0 = binary    || 1 = non-binary
        /// <summary>
        /// Kept last so adding it did not shift the values above.
        /// </summary>
        YaskawaTypeInc3
    }
}
