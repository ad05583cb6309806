using System;
using SyreLio.Communication.Base;

namespace SyreLio.Communication.GMAS.GMASEvents
{
    /// <summary>
    /// End of a touch-probe capture on one axis, with the captured position as a 64-bit value.
    /// </summary>
    public class GMASComTouchProbeEndedEvent : GMASComBaseEventData
    {
        public ushort AxisRef { get; set; }
        public Int64 LPosition { get; set; }

        public GMASComTouchProbeEndedEvent(ICommunication com, ushort axisRef, Int64 lPosition)
            : base(com, 7 /* not defined in MMC documentation as of now (07/2015), but seems to be TOUCH_PROBE_ENDED_EVENT from MDO source code */, null)
        {
            AxisRef = axisRef;
            LPosition = lPosition;
        }

        public override string ToString()
        {
            return string.Format("GMASComTouchProbeEndedEvent for axis {0} {1}", AxisRef, LPosition);
        }
    }
}
