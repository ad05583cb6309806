/*
 * Places the two marker cursors on a chart the first time it runs for that chart, while holding a
 * lock on the chart data. A missing cursor is created as C1 (value cursor) at 20% or C2 (time
 * cursor) at 80% of the visible X and Y ranges. A supplied cursor is kept, but any coordinate
 * outside the range moves to that same 20% or 80% point. Setting HasMarkerCursor makes later calls
 * do nothing until the flag is cleared.
 */
using System;

using SyreLio.Controller.Action;
using SyreLio.Recorder.Model;

namespace SyreLio.Recorder.Action.RecorderToolAction
{
    public class SetCursorOnActiveChartAction : IActionBaseExt<Tuple<ChartData, CursorData, CursorData>>
    {
        public void Execute(Tuple<ChartData, CursorData, CursorData> param)
        {
            ChartData chartDataCopy;
            // The lock is on the ChartData object itself, so it serializes with any other code
            // that locks that instance; chartDataCopy holds the same reference, not a copy.
            lock (chartDataCopy = param.Item1)
            {
                var chartData = param.Item1;
                var cursorDataLeft = param.Item2;
                var cursorDataRight = param.Item3;

                if (!chartData.ChartVolatile.HasMarkerCursor)
                    {
                        var xMinValue = chartData.ChartVolatile.XRange.Minimum;
                        var yMinValue = chartData.ChartVolatile.YRange.Minimum;
                        // For example, an X range of 0..10 and a Y range of -5..5 give distances
                        // of 10 and 10, so the 20% point is (2, -3) and the 80% point is (8, 3).
                        var xDistance = chartData.ChartVolatile.XRange.Maximum - chartData.ChartVolatile.XRange.Minimum;
                        var yDistance = chartData.ChartVolatile.YRange.Maximum - chartData.ChartVolatile.YRange.Minimum;

                        if (cursorDataLeft == null)
                        {
                            //Default C1 cursor position
                            cursorDataLeft = new CursorData("C1", CursorType.ValueCursor);

                            // The fallback applies only when the new cursor's coordinate is NaN; a
                            // coordinate already set by the constructor is kept.
                            var x = (!double.IsNaN(cursorDataLeft.Position.X) ? cursorDataLeft.Position.X : xMinValue + xDistance * 0.2);
                            var y = (!double.IsNaN(cursorDataLeft.Position.Y) ? cursorDataLeft.Position.Y : yMinValue + yDistance * 0.2);

                            cursorDataLeft.Position = new System.Windows.Point(x, y);

                            chartData.ChartVolatile.CursorLeft = cursorDataLeft;
                        }
                        else
                        {
                            //Set CursorData from SettingsViewModel
                            chartData.ChartVolatile.CursorLeft = cursorDataLeft;

                            // Bounds are inclusive, so a coordinate equal to Minimum or Maximum
                            // stays. X and Y are checked separately, so an in-range X survives
                            // while an out-of-range Y is reset.
                            if (chartData.ChartVolatile.CursorLeft.Position.X > chartData.ChartVolatile.XRange.Maximum ||
                                chartData.ChartVolatile.CursorLeft.Position.X < chartData.ChartVolatile.XRange.Minimum)
                            {
                                chartData.ChartVolatile.CursorLeft.SetX(xMinValue + xDistance * 0.2);
                            }
                            if (chartData.ChartVolatile.CursorLeft.Position.Y > chartData.ChartVolatile.YRange.Maximum ||
                                chartData.ChartVolatile.CursorLeft.Position.Y < chartData.ChartVolatile.YRange.Minimum)
                            {
                                chartData.ChartVolatile.CursorLeft.SetY(yMinValue + yDistance * 0.2);
                            }
                        }

                        // The right cursor follows the same steps, using the 80% point.
                        if (cursorDataRight == null)
                        {
                            //Default C2 cursor position
                            cursorDataRight = new CursorData("C2", CursorType.TimeCursor);

                            var x = (!double.IsNaN(cursorDataRight.Position.X) ? cursorDataRight.Position.X : xMinValue + xDistance * 0.8);
                            var y = (!double.IsNaN(cursorDataRight.Position.Y) ? cursorDataRight.Position.Y : yMinValue + yDistance * 0.8);

                            cursorDataRight.Position = new System.Windows.Point(x, y);

                            chartData.ChartVolatile.CursorRight = cursorDataRight;
                        }
                        else
                        {
                            //Set CursorData from SettingsViewModel
                            chartData.ChartVolatile.CursorRight = cursorDataRight;

                            if (chartData.ChartVolatile.CursorRight.Position.X > chartData.ChartVolatile.XRange.Maximum ||
                                chartData.ChartVolatile.CursorRight.Position.X < chartData.ChartVolatile.XRange.Minimum)
                            {
                                chartData.ChartVolatile.CursorRight.SetX(xMinValue + xDistance * 0.8);
                            }
                            if (chartData.ChartVolatile.CursorRight.Position.Y > chartData.ChartVolatile.YRange.Maximum ||
                                chartData.ChartVolatile.CursorRight.Position.Y < chartData.ChartVolatile.YRange.Minimum)
                            {
                                chartData.ChartVolatile.CursorRight.SetY(yMinValue + yDistance * 0.8);
                            }
                        }

                        chartData.ChartVolatile.HasMarkerCursor = true;
                        // RiderIndex is cleared in the same locked step that marks the cursors as
                        // placed.
                        chartData.ChartVolatile.RiderIndex = null;
                    }
            }
        }

        #region Not Implemented
        /// <summary>
        /// Unsupported; use the tuple overload instead.
        /// </summary>
        public void Execute()
        {
            throw new System.NotSupportedException();
        }
        #endregion
    }
}
