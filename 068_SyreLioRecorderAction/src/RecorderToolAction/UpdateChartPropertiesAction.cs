/*
 * For each chart that has signals, copies the display-wide axis joint setting into the chart. It
 * then recomputes the chart's limits with an action fetched from ActionsRepository:
 * SetChartDataLimitsAction when the axis scale size is Fine, and SetChartScratchLimitsAction
 * otherwise. Charts without signals are left unchanged.
 */
using System;
using SyreLio.Controller.Action;
using SyreLio.Recorder.Model;

namespace SyreLio.Recorder.Action.RecorderToolAction {
    public class UpdateChartPropertiesAction : IActionBaseExt<RecorderToolModel> {
        public void Execute(RecorderToolModel toolModel) {
            
            foreach (var chartData in toolModel.DispData.ChartDataList.Values) {
                
                if(chartData.SignalDisplayDataList != null && chartData.SignalDisplayDataList.Count > 0) {
                    // set axes joint
                    chartData.ChartVolatile.AxisScaleJoint = toolModel.DispData.DisplayMData.AxisScaleJoint;
                    
                    // set axes size
                    if(toolModel.DispData.DisplayMData.AxisScaleSize == AxisScaleSize.Fine) {
                        // The action is looked up by type and cast to the ChartData interface. If
                        // the lookup or cast yields null, the chart's limits are skipped without
                        // error.
                        IActionBaseExt<ChartData> action = ActionsRepository.Instance.GetIAction(typeof(SetChartDataLimitsAction)) as IActionBaseExt<ChartData>;
                        if(action != null) {
                            action.Execute(chartData);
                        }
                    }else {
                        // Any mode other than Fine uses exact scratch limits.
                        IActionBaseExt<ChartData> action = ActionsRepository.Instance.GetIAction(typeof(SetChartScratchLimitsAction)) as IActionBaseExt<ChartData>;
                        if (action != null)
                        {
                            action.Execute(chartData);
                        }
                    }
                    
                    
                }
            }
        }

        /// <summary>
        /// Only the parameterized overload is supported.
        /// </summary>
        public void Execute() {
            throw new NotSupportedException();
        }
    }
}
