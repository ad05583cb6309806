/*
 * Toggles a chart's combined XY zoom flag and clears its X-only and Y-only zoom flags, so at most
 * one zoom mode stays on.
 */
using System;
using SyreLio.Controller.Action;
using SyreLio.Recorder.Model;


namespace SyreLio.Recorder.Action.RecorderToolAction {
    public class SetChartHasZoomInXYAction : IActionBaseExt<ChartData> {
        public void Execute(ChartData chartData) {
            chartData.ChartVolatile.HasZoomInX = false;
            chartData.ChartVolatile.HasZoomInY = false;
            chartData.ChartVolatile.HasZoomInXY = !chartData.ChartVolatile.HasZoomInXY;
        }

        public void Execute() {
            throw new NotSupportedException();
        }
    }
}
