/*
 * Identifies configuration pages with values 0 to 17 in declaration order. None is last, so
 * default(EtherCATConfigPageModelID) is Master, not None.
 */
namespace SyreLio.EtherCATConfig.Model
{
    public enum EtherCATConfigPageModelID
    {
        Master,
        MasterDiagnostic,
        QuickSettings,
        ProcessImage,
        Cyclic,
        MasterDistributedClocks,
        SystemInformation,
        Slave,
        SlaveState,
        SlaveDiagnostic,
        FMMU,
        Mailbox,
        InitCommands,
        SlaveDistributedClocks,
        Memory,
        Eeprom,
        ModularDevice,
        /// <summary>No page: the master's pages before any was shown.</summary>
        None,
    }
}
