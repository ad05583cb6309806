/*
 * Turns XY linking of charts on or off from the active chart's ConnectXYMainActor flag, using the
 * same one-driver rule as the rider link: the flag is cleared on every other chart. When linking
 * is on, the active chart becomes MainChartData and AdjustZoomOfChartsAction runs on the tool
 * model. When it is off, MainChartData is set to null regardless of which action set it.
 */
using System;

using SyreLio.Controller.Action;
using SyreLio.Recorder.Model;

namespace SyreLio.Recorder.Action.RecorderToolAction
{
    public class ConnectXYAction : IActionBaseExt<RecorderToolModel>
    {
            public void Execute(RecorderToolModel toolModel)
            {
                for (int i = 0; i < toolModel.DispData.ChartDataList.Count; i++)
                {
                    if (i != toolModel.ActiveNumChart)
                    {
                        toolModel.DispData.ChartDataList[i].ChartVolatile.ConnectXYMainActor = false;
                    }
                }

                if (toolModel.DispData.ChartDataList[toolModel.ActiveNumChart].ChartVolatile.ConnectXYMainActor)
                {
                    toolModel.MainChartData = toolModel.DispData.ChartDataList[toolModel.ActiveNumChart];
                    IActionBaseExt<RecorderToolModel> action = ActionsRepository.Instance.GetIAction(typeof(AdjustZoomOfChartsAction)) as IActionBaseExt<RecorderToolModel>;
                    if (action != null)
                    {
                        action.Execute(toolModel);
                    }
                }
                else
                {
                    toolModel.MainChartData = null;
                }
            }

            public void Execute()
            {
                throw new NotSupportedException();
            }
    }
}
