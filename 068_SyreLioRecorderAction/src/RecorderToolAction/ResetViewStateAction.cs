/*
 * Clears the recorder's view state. Each visible chart first has the repository's rider-removal
 * action run on it. Every chart then has all zoom, zoom-out and rider/XY connection flags turned
 * off. Finally the tool model's main chart and both main riders are dropped.
 */
using SyreLio.Controller.Action;
using SyreLio.Recorder.Model;

namespace SyreLio.Recorder.Action.RecorderToolAction
{
    public class ResetViewStateAction : IActionBaseExt<RecorderToolModel>
    {
        public void Execute(RecorderToolModel toolModel)
        {
            foreach (ChartData chartData in toolModel.DispData.ChartDataList.Values)
            {
                // Rider removal runs only for visible charts, and it is skipped without notice
                // when the repository returns no matching action.
                if (chartData.ChartVolatile.Visible)
                {
                    var removeAction = ActionsRepository.Instance.GetIAction(typeof(RemoveRiderOnActiveChartAction)) as IActionBaseExt<ChartData>;
                    if (removeAction != null)
                    {
                        removeAction.Execute(chartData);
                    }
                }

                chartData.ChartVolatile.HasZoomInX = false;
                chartData.ChartVolatile.HasZoomInXY = false;
                chartData.ChartVolatile.HasZoomInY = false;
                chartData.ChartVolatile.ConnectedRidersMainActor = false;
                chartData.ChartVolatile.ConnectXYMainActor = false;
                chartData.ChartVolatile.ZoomOutEnabled = false;
            }

            toolModel.MainChartData = null;
            toolModel.MainRider1 = null;
            toolModel.MainRider2 = null;
        }

        public void Execute() { }
    }
}
