using SyreLio.Communication.Base;

namespace SyreLio.Communication.GMAS.GMASEvents
{
    /// <summary>
    /// Emergency notification for one axis; the code is kept exactly as delivered.
    /// </summary>
    public class GMASComEmergencyEvent : GMASComBaseEventData
    {
        public ushort AxisRef { get; set; }
        public ushort ErrorCode { get; set; }

        /// <summary>
        /// The semcycode argument is stored as ErrorCode.
        /// </summary>
        public GMASComEmergencyEvent(ICommunication com, ushort axisRef, ushort semcycode)
            : base(com, 5 /* not defined in MMC documentation as of now (07/2015), but 5 is documented with indication event */, null)
        {
            AxisRef = axisRef;
            ErrorCode = semcycode;
        }

        public override string ToString()
        {
            return string.Format("GMASComEmergencyEvent for axis {0} : Emergency Error Code {1}", AxisRef, ErrorCode);
        }
    }
}
