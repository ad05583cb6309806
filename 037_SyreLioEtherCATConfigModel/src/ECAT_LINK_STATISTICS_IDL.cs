using System;
using System.Runtime.InteropServices;

namespace SyreLio.EtherCATConfig.Model
{
    /// <summary>
    /// Sequential layout keeps field order identical to the native record; fields must not be
    /// reordered or resized.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ECAT_LINK_STATISTICS_IDL
    {
        /// <summary>
        /// This 16-bit field comes first, so the alignment padding after it is part of the native
        /// layout.
        /// </summary>
        public Int16 wFramesPerSecond;  // The number of frames sent per second.
        public Int32 dwRxPackets;       // Total number of packets received.
        public Int32 dwTxPackets;       // Total number of packets transmitted.
        public Int32 dwRxBytes;         // Total number of bytes received.
        public Int32 dwTxBytes;         // Total number of bytes transmitted.
        public Int32 dwRxErrors;        // Bad packets received.
        public Int32 dwTxErrors;        // Packet transmit problems.
        public Int32 dwRxDropped;       // No space in linux buffers. (Not applicable, always zero)
        public Int32 dwTxDropped;       // No space available in linux. (Not applicable, always zero)
        public Int32 dwMulticast;       // Multicast packets received.
        public Int32 dwCollisions;      // collisions. (Not applicable, always zero)
    }
}
