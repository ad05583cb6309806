/*
 * Carries one received PDO as an event with function ID 8 and no byte payload, holding the axis, a
 * group ID and two UNPDODAT values.
 */
using SyreLio.Communication.Base;
using DraleLix.GMAS.MMCLibDotNET;

namespace SyreLio.Communication.GMAS.GMASEvents
{
    public class GMASComPDOReceiveEventData : GMASComBaseEventData
    {
        public ushort AxisRef { get; set; }
        public ushort GrpID { get; set; }
        public UNPDODAT Data1 { get; set; }
        public UNPDODAT Data2 { get; set; }

        /// <summary>
        /// The UNPDODAT values are stored unchanged, with no byte-order adjustment even though the
        /// base knows IsBigEndian.
        /// </summary>
        public GMASComPDOReceiveEventData(ICommunication com, ushort axisRef, ushort usGrpID, UNPDODAT unDat1, UNPDODAT unDat2)
            : base(com, 8 /* not defined in MMC documentation as of now (07/2015), but 8 is documented with indication event */, null)
        {
            AxisRef = axisRef;
            GrpID = usGrpID;
            Data1 = unDat1;
            Data2 = unDat2;
        }

        public override string ToString()
        {
            // Data1 and Data2 print through their own ToString, so the text depends on how
            // UNPDODAT formats itself.
            return string.Format("GMASComPDOReceiveEventData for axis {0} : GrpID {1}, Data1 {2}, Data2 {3}", AxisRef, GrpID, Data1, Data2);
        }
    }
}
