/*
 * Prepares the recorder tool model by running other actions fetched from ActionsRepository in a
 * fixed order; with no selected target it does nothing. An empty ExtraInfo is first set to the
 * localized untitled text. When AllowSaveRecordingSetups is false, the available resolutions are
 * rebuilt, and then the buffer length and available durations of the current recording setup are
 * adjusted. InitRecorderTargetAndSignals runs last in every case.
 */
using System;
using SyreLio.Controller.Action;
using SyreLio.Recorder.Action;
using SyreLio.Recorder.Model;
using SyreLio.Recorder.Model.Setup;
using SyreLio.Core.Base;

namespace SyreLio.Recorder.Action.RecorderToolAction
{
    public class InitRecorderToolAction : IActionBaseExt<RecorderToolModel>
    {
        /// <summary>
        /// Execute Method
        /// </summary>
        /// <param name="toolModel">The recorder tool model</param>
        public void Execute(RecorderToolModel toolModel)
        {
            if (toolModel.SelectedTarget == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(toolModel.ExtraInfo))
            {
                toolModel.ExtraInfo = Properties.Resources.UNTITLED;
            }

            if (!toolModel.AllowSaveRecordingSetups)
            {
                // Settings are passed as null, so for GMAS and PMAS targets the cycle time comes
                // from the target's parameters.
                var resulotionInitAction = ActionsRepository.Instance.GetIAction(typeof(InitAvailableResolutionsAction)) as IActionBaseExt<Tuple<RecorderToolModel, IRecorderSettings>>;
                if (resulotionInitAction != null)
                {
                    resulotionInitAction.Execute(new Tuple<RecorderToolModel, IRecorderSettings>(toolModel, null));
                }

                // An action missing from the repository or of another interface type is skipped
                // silently. This variable holds AdjustRecorderBufferLengthAction, and the next one
                // holds AdjustRecorderAvailableDurationsAction.
                var initRecorderDurationAction_ = ActionsRepository.Instance.GetIAction(typeof(AdjustRecorderBufferLengthAction)) as IActionBaseExt<RecordingSetup>;
                if (initRecorderDurationAction_ != null)
                {
                    initRecorderDurationAction_.Execute(toolModel.CurrentRecordingSetup);
                }

                var initRecorderBuffAction_ = ActionsRepository.Instance.GetIAction(typeof(AdjustRecorderAvailableDurationsAction)) as IActionBaseExt<RecordingSetup>;
                if (initRecorderBuffAction_ != null)
                {
                    initRecorderBuffAction_.Execute(toolModel.CurrentRecordingSetup);
                }
            }

            var triggerAction = ActionsRepository.Instance.GetIAction(typeof(InitRecorderTargetAndSignals)) as IActionBaseExt<RecorderToolModel>;
            if (triggerAction != null)
            {
                triggerAction.Execute(toolModel);
            }
        }

        /// <summary>
        /// UnSupported Method
        /// </summary>
        public void Execute()
        {
            //Nothing to do intentionally
        }
    }   
}
