/*
 * Closes a chart by hiding it, clearing its rider-connection flag and removing its signal displays
 * one at a time. The ChartData object is not modified beyond these fields.
 */
using System;

using SyreLio.Controller.Action;
using SyreLio.Recorder.Model;

namespace SyreLio.Recorder.Action.RecorderToolAction
{
    public class CloseChartAction : IActionBaseExt<ChartData>
    {
            public void Execute(ChartData chartData)
            {
                chartData.ChartVolatile.ConnectedRidersMainActor = false;
                chartData.ChartVolatile.Visible = false;
                while (chartData.SignalDisplayDataList.Count > 0)
                {
                    chartData.SignalDisplayDataList.RemoveAt(0);
                }
            }

            public void Execute()
            {
                throw new NotSupportedException();
            }
    }
}
