/*
 * Recomputes the analysis and the axis limits of every chart of a tool model. For each chart
 * ChartsUtils.ProcessAnalysis runs first, then the limits step uses the
 * SetChartDataLimitsExtAction registered in ActionsRepository together with the current recording
 * setup.
 */
using SyreLio.Controller.Action;
using SyreLio.Recorder.Model;
using SyreLio.Recorder.Model.Setup;

namespace SyreLio.Recorder.Action.RecorderToolAction
{

    /// <summary>
    /// Scale and updates chart axises.
    /// </summary>
    public class AutoScopeAction : IActionBaseExt<RecorderToolModel>
    {
        public void Execute(RecorderToolModel toolModel)
        {
            if (toolModel == null)
            {
                return;
            }
            
            foreach (ChartData chartData in toolModel.DispData.ChartDataList.Values)
            {
                UpdateChart(chartData, toolModel);
            }
        }

        private void UpdateChart(ChartData chartData, RecorderToolModel toolModel)
        {
            ChartsUtils.ProcessAnalysis(chartData, toolModel);
            InitAdditionalDataAndLimits(chartData, toolModel);
        }

        // Init XY chart limits
        private void InitAdditionalDataAndLimits(ChartData chartData, RecorderToolModel toolModel)
        {
            // Without a registered action the limits are left as they are; when it is the concrete
            // SetChartDataLimitsExtAction, IsAuto is set to true on the returned instance before
            // it executes.
            var action = ActionsRepository.GetInstance().GetIAction(typeof(SetChartDataLimitsExtAction)) as
                IActionBaseExt<System.Tuple<ChartData, RecordingSetup>>;
            if (action != null)
            {
                if (action is SetChartDataLimitsExtAction)
                    (action as SetChartDataLimitsExtAction).IsAuto = true;
                action.Execute(new System.Tuple<ChartData, RecordingSetup>(chartData, toolModel.CurrentRecordingSetup));
            }
        }

        public void Execute()
        {
        }
    }
}
