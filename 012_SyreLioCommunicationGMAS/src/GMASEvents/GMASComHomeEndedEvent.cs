using SyreLio.Communication.Base;

namespace SyreLio.Communication.GMAS.GMASEvents
{
    /// <summary>
    /// Signals that homing finished on one axis.
    /// </summary>
    public class GMASComHomeEndedEvent : GMASComBaseEventData
    {
        public ushort AxisRef { get; set; }

        public GMASComHomeEndedEvent(ICommunication com, ushort axisRef)
            : base(com, 11 /* not defined in MMC documentation as of now (07/2015), but from MDO source code this should be the homeEnded event */, null)
        {
            AxisRef = axisRef;
        }

        public override string ToString()
        {
            return string.Format("GMASComHomeEndedEvent for axis {0}", AxisRef);
        }
    }
}
