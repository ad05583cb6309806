/*
 * On recorder stop, saves the scope automatically when at least one chart has signal display data.
 * PrepareSaveScopeDataForEdvAction runs first; it is taken from ActionsRepository, or created when
 * none is registered. AutoSaveScopeAction then runs only if the repository provides one, and
 * otherwise nothing is saved.
 */
using SyreLio.Controller.Action;
using SyreLio.Recorder.Model;
using System;
using System.Linq;
using DraleLix.Common.EASComponents.Recording;
namespace SyreLio.Recorder.Action.RecorderToolAction
{
    /// <summary>
    /// Auto save scope to disk when Recorder Stop Action is done.
    /// </summary>
    public class AutoSaveOnRecorderStopAction : IActionBaseExt<RecorderToolModel>
    {
        public void Execute(RecorderToolModel toolModel)
        {
            Func<ChartData, bool> function = ch => ch.SignalDisplayDataList != null && ch.SignalDisplayDataList.Count > 0;
            if (toolModel.DispData.ChartDataList.Values.FirstOrDefault(function) != null)
            {
                // Prepare runs before the save; AutoSaveScopeAction writes only a model it can
                // dequeue from RecordingDataModelQueue.
                var prepareSaveAction = (ActionsRepository.Instance.GetIAction(typeof(PrepareSaveScopeDataForEdvAction)) as IActionBaseExt<RecorderToolModel>) ??
                                new PrepareSaveScopeDataForEdvAction();
                prepareSaveAction.Execute(toolModel);

                IActionBaseExt<RecorderToolModel> autoSaveAction = ActionsRepository.Instance.GetIAction(typeof(AutoSaveScopeAction)) as IActionBaseExt<RecorderToolModel>;
                if (autoSaveAction != null)
                {
                    autoSaveAction.Execute(toolModel);
                }
            }
        }

        public void Execute()
        {
        }
    }
}
