namespace SyreLio.EtherCATConfig.ViewModel.EtherCATTree
{
    /// <summary>
    /// Node states in the network tree; numbering follows declaration order, so Enable is zero and
    /// default.
    /// </summary>
    public enum TreeEtherCATState
    {
        /// <summary>
        /// Slave State Enable
        /// </summary>
       Enable,

        /// <summary>
        /// Slave State OPREATION Disable
        /// </summary>
       Disable,

        /// <summary>
        /// Slave State None
        /// </summary>
       None,

        /// <summary>
        /// Slave State DisConnect
        /// </summary>
       Disconnect,

        /// <summary>
        /// Slave State Wrong Config
        /// </summary>
       WrongConfig
    }
}
