// Stand-in for the motion controller library (DraleLix.GMAS.MMCLibDotNET.InternalArgs): the reply of
// a raw CAN exchange.
namespace DraleLix.GMAS.MMCLibDotNET.InternalArgs
{
    public class SendReceiveCANRawData
    {
        public byte[] Data { get; set; }
        public byte DataLength { get; set; }
        public ushort Status { get; set; }
        public short ErrorID { get; set; }
    }
}
