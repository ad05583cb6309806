namespace SyreLio.GmasIEC61131Programming.Model
{
    /// <summary>
    /// Defines presenter of debugging process.
    /// </summary>
    public interface IDebuggingPresenter
    {
        /// <summary>
        /// True switches debugging on, false off.
        /// </summary>
        void EnableDebugging(bool enableDebug);
    }
}
