namespace SyreLio.EtherCAT.ConfigurationFile
{
    /// <summary>
    /// Gives access to the SlaveMain a configuration belongs to.
    /// </summary>
    interface ISlaveConfig
    {
        /// <summary>
        /// Slave main
        /// </summary>
        SlaveMain SlaveMain { get; set; }
    }
}
