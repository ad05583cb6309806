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
            // Saves only when at least one chart has signals to display.
            if (toolModel.DispData.ChartDataList.Values.FirstOrDefault(function) != null)
            {
                // Falls back to a new preparation action when none is registered; the save step
                // itself is skipped if no save action is registered.
                var function3 = (ActionsRepository.Instance.GetIAction(typeof(PrepareSaveScopeDataForEdvAction)) as IActionBaseExt<RecorderToolModel>) ??
                                new PrepareSaveScopeDataForEdvAction();
                function3.Execute(toolModel);

                IActionBaseExt<RecorderToolModel> function2 = ActionsRepository.Instance.GetIAction(typeof(AutoSaveScopeAction)) as IActionBaseExt<RecorderToolModel>;
                if (function2 != null)
                {
                    function2.Execute(toolModel);
                }
            }
        }

        public void Execute()
        {
        }
    }
}
