using SyreLio.Communication.Base;
using DraleLix.GMAS.MMCLibDotNET;

namespace SyreLio.Communication.GMAS.GMASEvents
{
    /// <summary>
    /// Wraps event bytes that could not be matched to a known event so they can still be logged.
    /// </summary>
    public class GMASComInvalidEventData : GMASComBaseEventData
    {
        public GMASComInvalidEventData(ICommunication com, byte[] data)
            : base(com, 65535/* not defined in MMC documentation as of now (07/2015), but 65535 is documented for invalid event */, data)
        {
        }

        public override string ToString()
        {
            // Dumps the raw bytes, since there is no struct layout to decode them into.
            return string.Format("GMASComInvalidEventData. Event Data: {0}", StructHelper.GetStructInfo(Data));
        }
    }
}
