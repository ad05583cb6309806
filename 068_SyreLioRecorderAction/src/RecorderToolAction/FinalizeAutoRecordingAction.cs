/*
 * Wraps up an automatic recording run. It first triggers the auto-save action when the model asks
 * for it. Then, for each visible chart, it refreshes the signal bindings and recomputes the data
 * limits. It also queues a restart zoom that shows only the recorded length at the end of the X
 * range, and takes the chart out of auto-run.
 */
using System;
using System.Linq;

using SyreLio.Controller.Action;
using SyreLio.Recorder.Model;

namespace SyreLio.Recorder.Action.RecorderToolAction
{
    public class FinalizeAutoRecordingAction : IActionBaseExt<RecorderToolModel>
    {
            public void Execute(RecorderToolModel toolModel)
            {
                if (toolModel.NeedSaveAuto)
                {
                    var action = ActionsRepository.Instance.GetIAction(typeof(AutoSaveOnRecorderStopAction)) as AutoSaveOnRecorderStopAction;
                    if (action != null)
                    {
                        action.Execute(toolModel);
                    }
                }

                foreach (var chartData in toolModel.DispData.ChartDataList.Values.Where(s => s.ChartVolatile.Visible))
                {
                    foreach (var signalData in chartData.SignalDisplayDataList)
                    {
                        // Raising the change for SignalData lets anything bound to that property
                        // pick up the finished data.
                        signalData.NotifyPropertyChanged("SignalData");
                    }

                    var action = ActionsRepository.GetInstance().GetIAction(typeof(SetChartDataLimitsAction)) as IActionBaseExt<ChartData>;
                    if (action != null)
                    {
                        action.Execute(chartData);
                    }

                    double length = toolModel.CurrentRecordingSetup.RecordingDuration;
                    // Post-trigger recordings use the display time instead of the full duration as
                    // the visible length.
                    if (toolModel.CurrentRecordingSetup.TriggerSetup != null && toolModel.CurrentRecordingSetup.TriggerSetup.TrigMode == Model.Setup.TriggerMode.Posttrigger)
                    {
                        length = toolModel.CurrentRecordingSetup.RecordingDisplayTime;
                    }

                    // Rounding to 3 decimals keeps tiny floating-point excess from adding a zoom.
                    // Example: a range of 0..10 with length 4 gives x = 0.6 and width 0.4, a zoom
                    // on the last 40 % of the range.
                    if (Math.Round(chartData.ChartPersistent.XRange.Maximum - chartData.ChartPersistent.XRange.Minimum, 3) > length)
                    {
                        double x = (chartData.ChartPersistent.XRange.Maximum - chartData.ChartPersistent.XRange.Minimum - length) / (chartData.ChartPersistent.XRange.Maximum - chartData.ChartPersistent.XRange.Minimum);

                        double width = length / (chartData.ChartPersistent.XRange.Maximum - chartData.ChartPersistent.XRange.Minimum);

                        chartData.ChartVolatile.AddToRestartZoomList(new ZoomRect(x, ZoomRect.Default_X_Y, width, ZoomRect.Default_Width_Height, ZoomType.XAxisZoom));
                    }

                    chartData.IsAutoRun = false;
                    chartData.ChartVolatile.AutoDisplayTime = 0;
                }
            }

            public void Execute()
            {
                throw new NotSupportedException();
            }
    }
}
