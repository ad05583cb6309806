/*
 * Plain holder for a recording's sampling time, length and time resolution.
 */
namespace SyreLio.Recorder.Model.Setup
{
    public class RecordingSetupDescriptor
    {
        public double SamplingTime { get; set; }
        public int RecordingLength { get; set; }
        public int TimeResolution { get; set; }
    }
}
