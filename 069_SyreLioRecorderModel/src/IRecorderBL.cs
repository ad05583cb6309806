using SyreLio.Controller.Action;

namespace SyreLio.Recorder.Model
{
    /// <summary>
    /// The recording logic behind a recorder tool (one for drives, one for GMAS controllers).
    /// </summary>
    public interface IRecorderBL
    {
        RecorderToolModel ToolModel { get; set; }
        bool IsActive { get; }
        IActionBaseExt<RecorderToolModel> DataCopyAction { get; set; }
        bool InitRecorder();
        void StopRecording();
    }
}
