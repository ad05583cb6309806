/*
 * The sequential layout mirrors a native per-slave diagnostic record: a state word, then error
 * counters for ports 0 to 3, forwarded RX errors, and two unit error counts.
 */
using System.Runtime.InteropServices;

namespace SyreLio.EtherCAT.TreeInformation
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct SlaveDiagnosticInfo
    {
        public int dwDiagState;
        /// <summary>
        /// Each counter is a single byte, so it holds 0 to 255. Field order sets the native
        /// offsets, so reordering fields breaks interop.
        /// </summary>
        public byte byRXErrorsPort0;
        public byte byInvalidFramesPort0;
        public byte byLostLinkErrorsPort0;

        public byte byRXErrorsPort1;
        public byte byInvalidFramesPort1;
        public byte byLostLinkErrorsPort1;

        public byte byRXErrorsPort2;
        public byte byInvalidFramesPort2;
        public byte byLostLinkErrorsPort2;

        public byte byRXErrorsPort3;
        public byte byInvalidFramesPort3;
        public byte byLostLinkErrorsPort3;

        public byte byForwardedRXErrorsPort0;
        public byte byForwardedRXErrorsPort1;
        public byte byForwardedRXErrorsPort2;
        public byte byForwardedRXErrorsPort3;

        public byte byProcessingUnitErrors;
        public byte byPDIErrors;
    }
}
