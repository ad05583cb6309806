/*
 * Aligns the zoom of secondary charts to the main chart whenever the main chart has its XY link
 * enabled. Only visible charts that are not linked themselves and share the main chart's X axis
 * name are adjusted.
 */
using SyreLio.Controller.Action;
using SyreLio.Recorder.Model;

namespace SyreLio.Recorder.Action.RecorderToolAction
{
    /// <summary>
    /// Adjust zoom of charts, and update chars with new data (if  charts are connected)
    /// </summary>
    public class AdjustZoomOfChartsAction : IActionBaseExt<RecorderToolModel>
    {
        public void Execute(RecorderToolModel toolModel)
        {
            if (toolModel.MainChartData == null || !toolModel.MainChartData.ChartVolatile.ConnectXYMainActor) { return; };

            foreach (ChartData chartData in toolModel.DispData.ChartDataList.Values)
            {
                // Each chart is wrapped separately, so an exception on one is dropped and the
                // remaining charts are still processed.
                try
                {
                    if (!chartData.ChartVolatile.ConnectXYMainActor && toolModel.MainChartData.ChartPersistent.XAxisName == chartData.ChartPersistent.XAxisName && chartData.ChartVolatile.Visible)
                    {
                        ChartsUtils.AdjustZoomOfChart(chartData, toolModel.MainChartData);
                    }
                }
                catch { }
            }
        }

        public void Execute()
        {
        }
    }
}
