using SyreLio.Communication.Base;

namespace SyreLio.Communication.GMAS.GMASEvents
{
    /// <summary>
    /// Reports that one axis node connected.
    /// </summary>
    public class GMASComNodeConnectedEvent : GMASComBaseEventData
    {
        public ushort AxisRef { get; set; }

        public GMASComNodeConnectedEvent(ICommunication com, ushort axisRef)
            : base(com, 18 /* not defined in MMC documentation as of now (07/2015), but 18 is documented with indication event */, null)
        {
            AxisRef = axisRef;
        }

        public override string ToString()
        {
            return string.Format("GMASComNodeConnectedEvent for axis {0} ", AxisRef);
        }
    }
}
