/*
 * The sequential ANSI layout mirrors a native master diagnostic record for interop. Field order
 * and field sizes must match that record exactly.
 */
using System;
using System.Runtime.InteropServices;

namespace SyreLio.EtherCAT.TreeInformation
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct MasterDiagnosticInfo
    {
        public uint dwDiagState;
        public Int16 wNetworkState;
        public UInt16 wMainSlaveCount;
        public Int16 wRedundancySlaveCount;
        public Int16 wValidLicense;
        /// <summary>
        /// The marshaler needs exactly 20 elements here when this struct is passed to native code.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public Byte[] byExpirationDate;
        public int nEDLength;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public Byte[] byLicensedTo;
        public int nLTLength;
    }
}
