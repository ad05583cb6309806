/*
 * A two-state watchdog switch: Disable is zero, and Enable implicitly one.
 */
namespace SyreLio.EtherCAT.ConfigurationFile
{
    public enum WatchdogStateEnum
    {
        Disable=0,
        Enable
    }
}
