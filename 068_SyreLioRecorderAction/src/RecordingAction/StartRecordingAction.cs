/*
 * Starts a recording on the selected target through the recorder business layer passed to Execute.
 * It needs a connected target and a non-empty signal list, then calls InitRecorder and copies its
 * result into the target's recording flag, the target lock and the model's IsInRecording flag.
 */
using System;
using SyreLio.Controller.Action;
using SyreLio.ErrorProcessing;
using SyreLio.Recorder.Action.Properties;
using SyreLio.Recorder.Model;
using SyreLio.Tools.Model;


namespace SyreLio.Recorder.Action.RecordingAction
{
    public class StartRecordingAction : IActionBaseExt<IRecorderBL>
    {
        public void Execute(IRecorderBL param)
        {
            IRecorderBL recoderBL = param;
            RecorderToolModel recoderToolModel = param.ToolModel;

            //  3.3.07 - not possible to start recording when the target is disconnected.
            if (recoderToolModel.SelectedTarget == null || !recoderToolModel.SelectedTarget.Connected)
            {
                // A missing or disconnected target returns without a message and without touching
                // any recording flag.
                return;
            }

            //  3.3.08 - indication that the recording has been cancelled when there are no signals in the signal list
            if (recoderToolModel.RecordingSetups[recoderToolModel.SelectedTarget].GetSignalCount() == 0)
            {
                // RecordingSetups is keyed by the selected target, so only that target's own
                // signal count is checked.
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.USER_ERROR, true, "recordingEmptySignalList");
                recoderToolModel.SelectedTarget.IsInRecordingMode = false;
                return;
            }

            //  1.33.01 - catch exceptions if exist   
            try
            {
                recoderToolModel.SelectedTarget.IsInRecordingMode = recoderBL.InitRecorder();
                // The target stays locked only while InitRecorder reported success.
                recoderToolModel.IsTargetLocked = recoderToolModel.SelectedTarget.IsInRecordingMode;
            }
            catch
            {
                // Any exception from InitRecorder lands here, and IsTargetLocked keeps whatever
                // value it had before.
                recoderToolModel.SelectedTarget.IsInRecordingMode = false;
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.USER_ERROR, true, "recorderInitializationFailed", Resources.ERR_RECORDER_INITIALIZATION_ERROR);
            }
            finally
            {
                // Runs whether InitRecorder returned or threw, so IsInRecording ends equal to the
                // target's flag.
                recoderToolModel.IsInRecording = recoderToolModel.SelectedTarget.IsInRecordingMode;
            }
        }

        /// <summary>
        /// Does nothing; recording is started by the overload that takes IRecorderBL.
        /// </summary>
        public void Execute()
        {
        }
    }
}
