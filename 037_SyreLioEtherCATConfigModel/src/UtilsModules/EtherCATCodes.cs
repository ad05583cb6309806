namespace SyreLio.EtherCATConfig.Model.UtilsModules
{
    /// <summary>
    /// Result codes of the master's calls.
    /// </summary>
    public enum EtherCATErrorCodes
    {
        EC_E_NOERROR = 0
    }

    /// <summary>
    /// The bits of a slave's AL status byte: the state in the low nibble, the error flag above it.
    /// </summary>
    public enum EtherCATStatesEnum
    {
        INIT = 0x01,
        PRE_OPERATIONAL = 0x02,
        BOOTSTRAP = 0x03,
        SAFE_OPERATIONAL = 0x04,
        OPERATIONAL = 0x08,
        ERROR = 0x10
    }

    /// <summary>
    /// Addresses of the slave controller's state machine registers.
    /// </summary>
    public enum EtherCATEsmRegisters
    {
        AL_STATUS_CODE_0x134 = 0x134
    }
}
