using SyreLio.Communication.Base;

namespace SyreLio.Communication.GMAS.GMASEvents
{
    /// <summary>
    /// Function-block notification for one axis with a signed event code.
    /// </summary>
    public class GMASComFBNotificationEventData : GMASComBaseEventData
    {
        public ushort AxisRef { get; set; }
        public int Eventcode { get; set; }

        public GMASComFBNotificationEventData(ICommunication com, ushort axisRef, int eventcode)
            : base(com, 21 /* not defined in MMC documentation as of now (07/2015), but 21 seems to be the control app event, i.e. after configuring the control app with MMCDownloadControlApp */, null)
        {
            AxisRef = axisRef;
            Eventcode = eventcode;
        }

        public override string ToString()
        {
            return string.Format("GMASComFBNotificationEventData for axis {0} Errorid {1}", AxisRef, Eventcode);
        }
    }
}
