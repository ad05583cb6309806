/*
 * Toggles X-only zoom on a chart and clears the Y and XY zoom flags, so at most the X flag is left
 * set; toggling while X is already on turns all three off.
 */
using SyreLio.Controller.Action;
using SyreLio.Recorder.Model;

namespace SyreLio.Recorder.Action.RecorderToolAction
{
    public class SetChartHasZoomInXAction : IActionBaseExt<ChartData>
    {
        public void Execute(ChartData chartData)
        {
            chartData.ChartVolatile.HasZoomInX = !chartData.ChartVolatile.HasZoomInX;
            chartData.ChartVolatile.HasZoomInY = false;
            chartData.ChartVolatile.HasZoomInXY = false;
        }

        #region Not Implemented
        public void Execute()
        {
            throw new System.NotSupportedException();
        }
        #endregion
    }
}
