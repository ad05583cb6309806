/*
 * Master diagnostics block passed by reference to EtherCATClient.GetDiagnostics; C# structs
 * default to sequential layout, and the fixed byte buffers need unsafe compilation enabled.
 */
namespace SyreLio.EtherCATConfig.Model
{
    public struct ECAT_MASTER_DIAGNOSTIC_INFO_IDL
    {
        public uint dwDiagState;

        public short wNetworkState;

        public ushort wMainSlaveCount;

        public short wRedundancySlaveCount;

        public short wValidLicense;

        public unsafe fixed byte byExpirationDate[32];

        public int nEDLength;

        public unsafe fixed byte byLicensedTo[64];

        public int nLTLength;

        public unsafe fixed byte Reserved[2];
    }
}
