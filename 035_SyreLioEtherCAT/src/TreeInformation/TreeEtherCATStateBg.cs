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
        WrongConfig,
        /// <summary>The slave answered and its ERROR bit is clear.</summary>
        Init,
        /// <summary>The slave answered with its ERROR bit set, or is not operational while the
        /// master runs with a wrong configuration.</summary>
        SlaveInError,
        /// <summary>The slave is missing from the bus or its state could not be read.</summary>
        ErrorSlave,
        // The diagnostic page's names for the same states, by the colour it shows them in.
        TsNone = Init,
        TsRed = SlaveInError,
        TsGrey = ErrorSlave,
        TsOrange = ErrorSlave + 1
    }
}
