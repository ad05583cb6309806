namespace SyreLio.EtherCAT.Slave_XML
{
    /// <summary>
    /// None is zero, so an unset value means neither complete nor subindex access.
    /// </summary>
    public enum SdoAccessEnum
    {
        /// <summary>
        /// None access
        /// </summary>
        None,
        /// <summary>
        /// Complete access
        /// </summary>
        CompleteAccess,
        /// <summary>
        /// SubIndex access
        /// </summary>
        SubIndexAccess
    }
}
