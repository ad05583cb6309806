using SyreLio.Communication.Base;

namespace SyreLio.Communication.GMAS.GMASEvents
{
    /// <summary>
    /// End of node initialisation for one axis.
    /// </summary>
    public class GMASComNodeInitFinishedEventData : GMASComBaseEventData
    {
        public ushort AxisRef { get; set; }
        /// <summary>
        /// Stored as long, although the constructor takes a ushort, so any value from 0 to 65535
        /// fits without loss.
        /// </summary>
        public long Errorid { get; set; }

        public GMASComNodeInitFinishedEventData(ICommunication com, ushort axisRef, ushort errorid)
            : base(com, 20 /* not defined in MMC documentation as of now (07/2015), but 20 is documented with indication event */, null)
        {
            AxisRef = axisRef;
            Errorid = errorid;
        }

        public override string ToString()
        {
            return string.Format("GMASComNodeInitFinishedEventData for axis {0} Errorid {1}", AxisRef, Errorid);
        }
    }
}
