using DraleLix.Common.EASComponents.Recording;
using SyreLio.Recorder.Model;

namespace SyreLio.Recorder.Command
{
    /// <summary>
    /// Starts a recording at once, whatever trigger the recording setup holds: the trigger type is
    /// immediate for the start alone and is put back afterwards.
    /// </summary>
    public class StartImmediateCommand : StartCommand
    {
        protected override void StartRecording(RecorderToolModel recorderToolModel)
        {
            TriggerSetupType setupType = recorderToolModel.CurrentRecordingSetup.TriggerSetup.Type;
            try
            {
                recorderToolModel.CurrentRecordingSetup.TriggerSetup.Type = TriggerSetupType.tstImmediateRecording;
                base.StartRecording(recorderToolModel);
            }
            finally
            {
                recorderToolModel.CurrentRecordingSetup.TriggerSetup.Type = setupType;
            }
        }
    }
}
