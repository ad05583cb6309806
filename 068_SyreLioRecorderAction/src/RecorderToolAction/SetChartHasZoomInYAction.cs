/*
 * Toggles Y-only zoom on a chart and clears the X and XY zoom flags, so at most the Y flag is left
 * set; toggling while Y is already on turns all three off.
 */
using SyreLio.Controller.Action;
using SyreLio.Recorder.Model;

namespace SyreLio.Recorder.Action.RecorderToolAction
{
    public class SetChartHasZoomInYAction : IActionBaseExt<ChartData>
    {
        public void Execute(ChartData chartData)
        {
            chartData.ChartVolatile.HasZoomInX = false;
            chartData.ChartVolatile.HasZoomInY = !chartData.ChartVolatile.HasZoomInY;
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
