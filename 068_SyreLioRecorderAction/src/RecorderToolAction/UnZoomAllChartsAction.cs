/*
 * Sets ZoomOutEnabled to false on every chart in the tool model's display data; the parameterless
 * Execute overload throws.
 */
using System;
using SyreLio.Controller.Action;
using SyreLio.Recorder.Model;

namespace SyreLio.Recorder.Action.RecorderToolAction {
    public class UnZoomAllChartsAction : IActionBaseExt<RecorderToolModel> {
        public void Execute(RecorderToolModel toolModel) {
            foreach (var chartData in toolModel.DispData.ChartDataList.Values) {
                chartData.ChartVolatile.ZoomOutEnabled = false;
            }
        }

        public void Execute() {
            throw new NotSupportedException();
        }
    }
}
