/*
 * Enumerates three cyclic command choices, with explicit values 0 to 2.
 */
namespace SyreLio.EtherCAT.ConfigurationFile
{
    public enum CyclicTypes
    {
        RDLRW = 0,
        LRW = 1,
        FPRD_FPWR = 2
    }
}
