/*
 * Three Int32 values forming the SysStat part of ECAT_STATISTICS_IDL, filled by GetStatistics.
 */
using System;
using System.Runtime.InteropServices;

namespace SyreLio.EtherCATConfig.Model
{
    [StructLayout(LayoutKind.Sequential)]
    public struct ECAT_SYSTEM_STATISTICS_IDL
    {
        public Int32 dwCPULoad;
        public Int32 dwBusLoad;
        public Int32 dwRespondTimeUs;
    }
}
