/*
 * Names two profiles; ds301 implicitly takes value 1 after ds402.
 */
namespace SyreLio.EtherCAT.ConfigurationFile
{
    public enum DsTypeEnum
    {
        ds402=0,
        ds301
    }
}
