namespace SyreLio.EtherCAT.TreeInformation
{
    /// <summary>
    /// Enable is zero; values follow declaration order.
    /// </summary>
    public enum TreeEtherCATStateBg
    {
        Enable = 0,
        Disable,
        None,
        Disconnect,
        WrongConfig
    }
}
