namespace SyreLio.GmasIEC61131Programming.Model
{
    /// <summary>
    /// Defines provider of BreakpointContext
    /// </summary>
    public interface IBreakpointContextProvider
    {
        /// <summary>
        /// Returns provided content.
        /// </summary>
        /// <returns><see cref="BreakpointLocation"/>.</returns>
        BreakpointLocation GetBreakpointContext();

        /// <summary>
        /// Update context of the provider.
        /// </summary>
        void UpdateBreakpointContext();
    }
}
