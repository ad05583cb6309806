namespace SyreLio.EtherCAT.ConfigurationFile
{
    /// <summary>
    /// Fmmu type enum
    /// </summary>
    public enum FmmuType
    {
        /// <summary>
        /// Outputs
        /// </summary>
        Outputs = 0,
        /// <summary>
        /// Inputs
        /// </summary>
        Inputs,
        /// <summary>
        /// Mbox state
        /// </summary>
        MBoxState,
        /// <summary>
        /// None
        /// </summary>
        None
    }
}
