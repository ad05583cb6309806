/*
 * Returns the recorder tool to an empty, untitled state. Every chart is stripped of its cursors,
 * riders and signals, then renamed and hidden. After that all charts are unzoomed, and the charts
 * keyed 0 and 1 get default axes and are shown again. The loaded recording and its properties are
 * dropped, and finally the view state is reset. The unzoom and reset-view steps come from
 * ActionsRepository and are skipped without notice when no matching action is found.
 */
using System;

using SyreLio.Controller.Action;
using SyreLio.Recorder.Model;
using DraleLix.Common.EASComponents.Recording;

namespace SyreLio.Recorder.Action.RecorderToolAction
{
    public class ClearRecorderDataAction : IActionBaseExt<RecorderToolModel>
    {
            public void Execute(RecorderToolModel toolModel)
            {
                int i = 0;
                foreach (ChartData chartData in toolModel.DispData.ChartDataList.Values)
                {
                    ClearChart(chartData);
                    // Names are numbered from 1 in the order the chart collection enumerates its
                    // values.
                    chartData.ChartPersistent.Name = string.Format(Properties.Resources.Chart_txt, ++i);
                    chartData.ChartVolatile.Visible = false;
                    chartData.ChartVolatile.Expanded = false;
                }

                // The looked-up action is cast to the tool-model action interface. If the
                // registered action has another type, the cast yields null and no unzooming
                // happens.
                IActionBaseExt<RecorderToolModel> action = ActionsRepository.Instance.GetIAction(typeof(UnZoomAllChartsAction)) as IActionBaseExt<RecorderToolModel>;
                if (action != null)
                {
                    action.Execute(toolModel);
                }

                // Only these two charts become visible again; all others stay hidden by the loop
                // above.
                SetChartToDefaultView(toolModel.DispData.ChartDataList[0]);
                SetChartToDefaultView(toolModel.DispData.ChartDataList[1]);

                toolModel.DispData.UnShownSignalsList.Clear();

                toolModel.DispData.RecordingData = null;
                toolModel.DispData.RecordingProperties = null;
                toolModel.ExtraInfo = Properties.Resources.UNTITLED;
                toolModel.ExtraInfoTooltip = Properties.Resources.UNTITLED;
                toolModel.ColumnsCount = 1;
                toolModel.ScopeLoaded = false;

                IActionBaseExt<RecorderToolModel> actionResetView = ActionsRepository.Instance.GetIAction(typeof(ResetViewStateAction)) as IActionBaseExt<RecorderToolModel>;
                if (actionResetView != null)
                {
                    actionResetView.Execute(toolModel);
                }
            }

            /// <summary>
            /// Nulls both cursors and the rider index, then drops every signal display by removing
            /// one entry at a time from the front.
            /// </summary>
            private void ClearChart(ChartData chartData)
            {
                chartData.ChartVolatile.ConnectedRidersMainActor = false;
                chartData.ChartVolatile.HasMarkerCursor = false;
                chartData.ChartVolatile.RiderIndex = null;
                chartData.ChartVolatile.CursorLeft = null;
                chartData.ChartVolatile.CursorRight = null;

                while (chartData.SignalDisplayDataList.Count > 0)
                {
                    chartData.SignalDisplayDataList.RemoveAt(0);
                }
            }

            private void SetChartToDefaultView(ChartData chartData)
            {
                chartData.ChartPersistent.XAxisName = Properties.Resources.XAXIS_NAME_TIME;
                chartData.ChartPersistent.YAxisName = null;
                chartData.ChartPersistent.XAxisScale = ScaleTypeGallerex.linear;
                chartData.ChartPersistent.XAxisUnitName = Properties.Resources.XAxisUnitName_sec;
                chartData.ChartPersistent.XBaseName = Properties.Resources.XBaseName_Time;
                chartData.ChartPersistent.IsFrequencyChart = false;
                chartData.ChartVolatile.ShowSignalNames = true;
                // The default view is a linear X axis from 0 to 10 and a Y axis from -40 to 40.
                chartData.ChartPersistent.SetXRange(0, 10);
                chartData.ChartPersistent.SetYRange(-40, 40);
                chartData.ChartVolatile.YAxisMinWidth = 40;

                chartData.ChartPersistent.ChartType = ChartType.XY;
                // One empty signal display is added, so each default chart holds a single entry
                // rather than none.
                chartData.SignalDisplayDataList.Add(new SignalDisplayDataEx());
                chartData.ChartVolatile.Visible = true;
            }

            public void Execute()
            {
                throw new NotSupportedException();
            }
    }
}
