namespace SyreLio.EtherCAT.ConfigurationFile
{
    /// <summary>
    /// Adp type
    /// </summary>
    public enum AdpType
    {
        /// <summary>
        /// Auto Increment
        /// </summary>
        AutoInc = 0,
        /// <summary>
        /// Reserved
        /// </summary>
        Null = 1,
        /// <summary>
        /// Physical
        /// </summary>
        Physical = 1001
    }
}
