using SyreLio.Communication.Base;

namespace SyreLio.Communication.GMAS.GMASEvents
{
    /// <summary>
    /// End of a motion on one axis, with a signed error id.
    /// </summary>
    public class GMASComMotionEndedEvent : GMASComBaseEventData
    {
        public ushort AxisRef { get; set; }
        public short ErrorId { get; set; }

        public GMASComMotionEndedEvent(ICommunication com, ushort axisRef, short errorId)
            : base(com, 6 /* not defined in MMC documentation as of now (07/2015), but 6 is documented with indication event */, null)
        {
            AxisRef = axisRef;
            ErrorId = errorId;
        }

        public override string ToString()
        {
            return string.Format("GMASComMotionEndedEvent for axis {0} {1}", AxisRef, ErrorId);
        }
    }
}
