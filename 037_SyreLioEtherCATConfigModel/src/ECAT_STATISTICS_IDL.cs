/*
 * Holds the three statistics structs in this order; GetStatistics fills it by reference.
 */
namespace SyreLio.EtherCATConfig.Model
{
    public struct ECAT_STATISTICS_IDL
    {
        public ECAT_LINK_STATISTICS_IDL LinkStat;
        public ECAT_RT_STATISTICS_IDL RTStat;
        public ECAT_SYSTEM_STATISTICS_IDL SysStat;
    }
}
