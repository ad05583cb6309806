/*
 * Twelve Int32 values forming the RTStat part of ECAT_STATISTICS_IDL, which GetStatistics fills by
 * reference; since every field is four bytes, sequential layout leaves no padding.
 */
using System;
using System.Runtime.InteropServices;

namespace SyreLio.EtherCATConfig.Model
{
    [StructLayout(LayoutKind.Sequential)]
    public struct ECAT_RT_STATISTICS_IDL
    {
        public Int32 dwAvgCycleTime;
        public Int32 dwAvgCycleJitter;
        public Int32 dwMinCycleTime;
        public Int32 dwMaxCycleTime;
        public Int32 dwAvgSubCycleTime;
        public Int32 dwAvgSubCycleJitter;
        public Int32 dwMinSubCycleTime;
        public Int32 dwMaxSubCycleTime;
        public Int32 dwSendErrors;
        public Int32 dwReceiveErrors;
        public Int32 dwWrongWC;
        public Int32 dwParseErrors;
    }
}
