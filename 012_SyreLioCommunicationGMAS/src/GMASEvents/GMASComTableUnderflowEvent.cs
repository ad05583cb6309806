using SyreLio.Communication.Base;

namespace SyreLio.Communication.GMAS.GMASEvents
{
    /// <summary>
    /// Reports that an axis ran out of table entries.
    /// </summary>
    public class GMASComTableUnderflowEvent : GMASComBaseEventData
    {
        public ushort AxisRef { get; set; }

        public GMASComTableUnderflowEvent(ICommunication com, ushort axisRef)
            : base(com, 17 /* not defined in MMC documentation as of now (07/2015), but 17 is documented with indication event */, null)
        {
            AxisRef = axisRef;
        }

        public override string ToString()
        {
            return string.Format("GMASComTableUnderflowEvent for axis {0} ", AxisRef);
        }
    }
}
