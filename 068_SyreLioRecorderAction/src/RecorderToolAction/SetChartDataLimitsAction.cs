/*
 * Forwards a chart-data limits request to the repository's SetChartDataLimitsExtAction, switching
 * off IsAuto first when that exact type is returned, and does nothing when the repository yields
 * no matching action.
 */
using SyreLio.Controller.Action;
using SyreLio.Recorder.Model;

namespace SyreLio.Recorder.Action.RecorderToolAction
{
    public class SetChartDataLimitsAction : IActionBaseExt<ChartData>
    {
        public void Execute(ChartData chartData)
        {
            IActionBaseExt<System.Tuple<ChartData, Model.Setup.RecordingSetup>> setChartDataLimitsExtAction = ActionsRepository.GetInstance().GetIAction(typeof(SetChartDataLimitsExtAction)) as IActionBaseExt<System.Tuple<ChartData, Model.Setup.RecordingSetup>>;
            if (setChartDataLimitsExtAction != null)
            {
                //to avoid refresh chart data too often
                SetChartDataLimitsExtAction action = setChartDataLimitsExtAction as SetChartDataLimitsExtAction;
                if (action != null)
                {
                    action.IsAuto = false;
                }

                //force recalculation of interpolation and buffer indexes
                setChartDataLimitsExtAction.Execute(new System.Tuple<ChartData, Model.Setup.RecordingSetup>(chartData, null));
            }
        }

        #region Not Implemented
        public void Execute()
        {
            throw new System.NotSupportedException();
        }
        #endregion
    }
}
