/*
 * Carries a node error report as an event with function ID 15 and no byte payload, holding the
 * axis, a signed error code and an unsigned emergency code.
 */
using SyreLio.Communication.Base;

namespace SyreLio.Communication.GMAS.GMASEvents
{
    public class GMASComNodeErrorEventData : GMASComBaseEventData
    {
        public ushort AxisRef { get; set; }
        public short ErrorCode { get; set; }
        public ushort EmgCode { get; set; }

        /// <summary>
        /// The three values are stored as given, with no range check or byte-order change.
        /// </summary>
        public GMASComNodeErrorEventData(ICommunication com, ushort axisRef, short errCode, ushort emgCode)
            : base(com, 15 /* not defined in MMC documentation as of now (07/2015), but 15 is documented with indication event */, null)
        {
            AxisRef = axisRef;
            ErrorCode = errCode;
            EmgCode = emgCode;
        }

        public override string ToString()
        {
            // The output shows the axis, then Error, then EmgCode, in that order.
            return string.Format("GMASComNodeErrorEvent for axis {0} : Error {1}, EmgCode {2}", AxisRef, ErrorCode, EmgCode);
        }
    }
}
