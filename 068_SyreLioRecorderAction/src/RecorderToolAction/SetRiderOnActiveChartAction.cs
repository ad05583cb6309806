/*
 * Places a chart's left and right rider cursors. A supplied rider is installed and moved back into
 * the visible X range if it lies outside it. A missing rider is created on the chosen signal at a
 * quarter (left) or three quarters (right) of the visible X and Y ranges. Its X is snapped by
 * GetClosestValue to a sample of the rider's signal, or of the chart's X-axis signal when one is
 * set. The chart then stores the selected signal's index and clears its marker-cursor flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyreLio.Controller.Action;
using SyreLio.Recorder.Model;

namespace SyreLio.Recorder.Action.RecorderToolAction
{
    public class SetRiderOnActiveChartAction : IActionBaseExt<Tuple<ChartData, RiderData, RiderData>>
    {
        /// <summary>
        /// Item1 is the chart; Item2 and Item3 are the left and right riders, and either may be
        /// null.
        /// </summary>
        public void Execute(Tuple<ChartData, RiderData, RiderData> param)
        {
            ChartData chartData = param.Item1;
            RiderData left = param.Item2;
            RiderData right = param.Item3;

            int riderIndex = 0;

            // if no rider has been selected - select first signal  in signal display data
            SignalDisplayDataEx signalDisplayDataToSelect = left?.SignalDisplayData ??
                                                          chartData.SignalDisplayDataList.FirstOrDefault(x => !x.VirtualSignal);

            // Gives -1 when there is no left rider and no non-virtual signal, or when the left
            // rider's signal is not in this chart's list; the value is stored as RiderIndex at the
            // end.
            riderIndex = chartData.SignalDisplayDataList.IndexOf(signalDisplayDataToSelect);

            if (left == null)
            {
                // Falls back to the first entry when no non-virtual signal exists, so the chart
                // needs at least one signal display entry here.
                RiderData riderData = new RiderData("R1", signalDisplayDataToSelect ?? chartData.SignalDisplayDataList[0], CursorType.Left);
                // With an X-axis signal, the chart's X values are that signal's Y values, so those
                // are the snapping candidates; otherwise the rider's own sample X values are used.
                List<double> listData = chartData.ChartPersistent.XAxisSignal == null
                                                ? riderData.SignalDisplayData.SignalData.DataCollection.GetXList()
                                                : chartData.ChartPersistent.XAxisSignal.DataCollection.GetYList();
                // Only a NaN position is replaced. With an XRange of 0..100 the target is 0 + 100
                // * 0.25 = 25, which is then snapped to a nearby sample.
                double x = double.IsNaN(riderData.Position.X)
                               ? GetClosestValue(listData, chartData.ChartVolatile.XRange.Minimum + (chartData.ChartVolatile.XRange.Maximum - chartData.ChartVolatile.XRange.Minimum) * 0.25, chartData.ChartVolatile.XRange.Maximum)
                               : riderData.Position.X;
                double y = double.IsNaN(riderData.Position.Y)
                               ? chartData.ChartVolatile.YRange.Minimum + (chartData.ChartVolatile.YRange.Maximum - chartData.ChartVolatile.YRange.Minimum) * 0.25
                               : riderData.Position.Y;

                riderData.Position = new System.Windows.Point(x, y);
                chartData.ChartVolatile.CursorLeft = riderData;
                chartData.ChartVolatile.CursorLeft.NotifyPropertyChanged("XPosition");
            }
            else
            {
                chartData.ChartVolatile.CursorLeft = left;
                // For a supplied rider only X is corrected: inside the range it is kept, and
                // outside it moves to the 25% point, e.g. 25 for an XRange of 0..100.
                if (chartData.ChartVolatile.CursorLeft.Position.X < chartData.ChartVolatile.XRange.Minimum || chartData.ChartVolatile.CursorLeft.Position.X > chartData.ChartVolatile.XRange.Maximum)
                    chartData.ChartVolatile.CursorLeft.SetX(chartData.ChartVolatile.XRange.Minimum + (chartData.ChartVolatile.XRange.Maximum - chartData.ChartVolatile.XRange.Minimum) * 0.25);
                if (!(chartData.ChartVolatile.CursorLeft is RiderData))
                {
                    if (chartData.ChartVolatile.CursorLeft.Position.Y < chartData.ChartVolatile.YRange.Minimum || chartData.ChartVolatile.CursorLeft.Position.Y > chartData.ChartVolatile.YRange.Maximum)
                        chartData.ChartVolatile.CursorLeft.SetY(chartData.ChartVolatile.YRange.Minimum + (chartData.ChartVolatile.YRange.Maximum - chartData.ChartVolatile.YRange.Minimum) * 0.25);
                }
            }

            if (right == null)
            {
                // Works like the left branch, but the rider is named R2 and placed at 75% of each
                // range, e.g. an X target of 75 for 0..100, so two new riders start apart.
                RiderData riderData = new RiderData("R2", signalDisplayDataToSelect ?? chartData.SignalDisplayDataList[0], CursorType.Right);
                List<double> listData = chartData.ChartPersistent.XAxisSignal == null
                                                ? riderData.SignalDisplayData.SignalData.DataCollection.GetXList()
                                                : chartData.ChartPersistent.XAxisSignal.DataCollection.GetYList();
                double x = double.IsNaN(riderData.Position.X)
                               ? GetClosestValue(listData, chartData.ChartVolatile.XRange.Minimum + (chartData.ChartVolatile.XRange.Maximum - chartData.ChartVolatile.XRange.Minimum) * 0.75, chartData.ChartVolatile.XRange.Maximum)
                               : riderData.Position.X;
                double y = double.IsNaN(riderData.Position.Y)
                               ? chartData.ChartVolatile.YRange.Minimum + (chartData.ChartVolatile.YRange.Maximum - chartData.ChartVolatile.YRange.Minimum) * 0.75
                               : riderData.Position.Y;
                riderData.Position = new System.Windows.Point(x, y);
                chartData.ChartVolatile.CursorRight = riderData;
                chartData.ChartVolatile.CursorRight.NotifyPropertyChanged(@"XPosition");
            }
            else
            {
                chartData.ChartVolatile.CursorRight = right;

                if (chartData.ChartVolatile.CursorRight.Position.X < chartData.ChartVolatile.XRange.Minimum || chartData.ChartVolatile.CursorRight.Position.X > chartData.ChartVolatile.XRange.Maximum)
                    chartData.ChartVolatile.CursorRight.SetX(chartData.ChartVolatile.XRange.Minimum + (chartData.ChartVolatile.XRange.Maximum - chartData.ChartVolatile.XRange.Minimum) * 0.75);
                if (!(chartData.ChartVolatile.CursorRight is RiderData))
                {
                    if (chartData.ChartVolatile.CursorRight.Position.Y < chartData.ChartVolatile.YRange.Minimum || chartData.ChartVolatile.CursorRight.Position.Y > chartData.ChartVolatile.YRange.Maximum)
                        chartData.ChartVolatile.CursorRight.SetY(chartData.ChartVolatile.YRange.Minimum + (chartData.ChartVolatile.YRange.Maximum - chartData.ChartVolatile.YRange.Minimum) * 0.75);
                }
            }

            chartData.ChartVolatile.RiderIndex = riderIndex;
            chartData.ChartVolatile.HasMarkerCursor = false;
        }

        /// <summary>
        /// Finds the first adjacent pair that the target crosses, rising or falling, then picks
        /// between the sample at that index and the one before it. For [0,10,20,30] and a target of
        /// 25 the loop stops at i = 2 (20 ≤ 25 &lt; 30); 20 is 5 away versus 15 for 10, and it is
        /// below max, so 20 is returned. With no crossing, i ends on the last index. The list must
        /// not be empty.
        /// </summary>
        private static double GetClosestValue(List<double> sourceValues, double targetValue, double max)
        {
            int i;
            for (i = 0; i < sourceValues.Count - 1; i++)
            {
                double curValue = sourceValues[i];
                double nextValue = sourceValues[i + 1];
                if ((curValue <= targetValue && nextValue > targetValue) || (curValue >= targetValue && nextValue < targetValue))
                {
                    break;
                }
            }

            // A crossing at the first pair has no earlier sample to compare, so the first value is
            // returned.
            if (i == 0)
                return sourceValues[0];

            // The sample at i wins only when it is strictly closer and below max; on a tie, or at
            // or above max, the earlier sample is returned.
            if (Math.Abs(sourceValues[i] - targetValue) < Math.Abs(sourceValues[i - 1] - targetValue) && sourceValues[i] < max)
                return sourceValues[i];
            return sourceValues[i - 1];
        }

        /// <summary>
        /// Does nothing; all work is done by the overload that takes the tuple.
        /// </summary>
        public void Execute()
        {
        }

    }
}
