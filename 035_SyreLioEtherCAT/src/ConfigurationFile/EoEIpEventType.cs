/*
 * Distinguishes two EoE IP events; IpAddress implicitly takes value 1.
 */
namespace SyreLio.EtherCAT.ConfigurationFile
{
    public enum EoEIpEventType
    {
        StartIPAddress = 0,
        IpAddress
    }
}
