/*
 * Holds the GMAS node descriptions for a single axis and for a group, each paired with the
 * recording setup used for it. The class only stores these four values.
 */
using SyreLio.Recorder.Model.Setup;
using DraleLix.GMAS.MMCLibDotNET;
namespace SyreLio.Recorder.Model
{
    public class GmasGeneralRecordingSetup
    {
        public GmasNodeDescription GmasAxisNodeDescription
        {
            get;
            set;
        }
        public GmasNodeDescription GmasGroupNodeDescription
        {
            get;
            set;
        }
        public RecordingSetup SingleAxisSetup
        {
            get;
            set;
        }
        public RecordingSetup GroupSetup
        {
            get;
            set;
        }
    }
}
