namespace SyreLio.EtherCAT.ConfigurationFile
{
    /// <summary>
    /// Automatically is zero, so it is the default value.
    /// </summary>
    public enum TypeSetEoeIpStartAddress
    {
        /// <summary>
        /// Automatically
        /// </summary>
        Automatically = 0,
        /// <summary>
        /// Custom
        /// </summary>
        Custom
    }
}
