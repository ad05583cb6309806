using SyreLio.Communication.Base;

namespace SyreLio.Communication.GMAS.GMASEvents
{
    /// <summary>
    /// Heartbeat for one axis; it carries no payload beyond the axis.
    /// </summary>
    public class GMASComHBeatEvent : GMASComBaseEventData
    {
        public ushort AxisRef { get; set; }

        public GMASComHBeatEvent(ICommunication com, ushort axisRef)
            : base(com, 7 /* not defined in MMC documentation as of now (07/2015), but 7 is documented with indication event */, null)
        {
            AxisRef = axisRef;
        }

        public override string ToString()
        {
            return string.Format("GMASComHBeatEvent for axis {0} ", AxisRef);
        }
    }
}
