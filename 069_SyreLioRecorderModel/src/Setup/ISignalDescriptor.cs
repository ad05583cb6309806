
/*
 * Exposes a signal's name with its data and analysis model, read-only.
 */
namespace SyreLio.Recorder.Model.Setup
{
    public interface ISignalDescriptor
    {
        string Name { get; }
        SignalData SignalData { get; }
        AnalysisModel AnalysisModel { get; }
    }
}
