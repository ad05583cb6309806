namespace SyreLio.Tools.Model.FunctionBlock
{
    /// <summary>
    /// Function block error / warning
    /// </summary>
    public enum ErrorSeverity
    {
        /// <summary>
        /// Error
        /// </summary>
        Error,
        /// <summary>
        /// Warning
        /// </summary>
        Warning
    }


}
