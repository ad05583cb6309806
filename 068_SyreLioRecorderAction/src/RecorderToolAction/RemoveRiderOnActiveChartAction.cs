/*
 * Removes rider cursors from a chart while holding a lock on the chart object. Slots holding a
 * RiderData are cleared, and the connected-riders flag drops once both slots are empty. Every
 * signal's value and statistics rows are then reset to Double.MinValue, and RiderIndex is nulled.
 */
using SyreLio.Controller.Action;
using SyreLio.Recorder.Model;
using System;

namespace SyreLio.Recorder.Action.RecorderToolAction
{
    public class RemoveRiderOnActiveChartAction : IActionBaseExt<ChartData>
    {
        #region Instance methods

        #region IAction implementation
        public void Execute(ChartData activeChart)
        {
            // The lock excludes only other code that locks this same ChartData instance.
            lock (activeChart)
            {
                // "is" also matches types derived from RiderData and is false for null, so no
                // separate null check is needed.
                if (activeChart.ChartVolatile.CursorLeft is RiderData)
                {
                    activeChart.ChartVolatile.CursorLeft = null;
                }

                if (activeChart.ChartVolatile.CursorRight is RiderData)
                {
                    activeChart.ChartVolatile.CursorRight = null;
                }

                // If a non-rider cursor remains in either slot, ConnectedRidersMainActor keeps its
                // current value.
                if (activeChart.ChartVolatile.CursorLeft == null && activeChart.ChartVolatile.CursorRight == null)
                {
                    activeChart.ChartVolatile.ConnectedRidersMainActor = false;
                }

                // The rows are reset even when no rider was found, so calling this on a chart
                // without riders still blanks the displayed values.
                foreach (SignalDisplayDataEx tempSignalDisplayDataEx in activeChart.SignalDisplayDataList)
                {
                    activeChart.SignalValuesModel.SetValue(
                        tempSignalDisplayDataEx.Name,
                        tempSignalDisplayDataEx.LineColor,
                        Double.MinValue,
                        Double.MinValue,
                        Double.MinValue,
                        Double.MinValue,
                        Double.MinValue,
                        Double.MinValue);

                    activeChart.SignalStatisticsModel.SetValue(
                        tempSignalDisplayDataEx.Name,
                        tempSignalDisplayDataEx.LineColor,
                        Double.MinValue,
                        Double.MinValue,
                        Double.MinValue,
                        Double.MinValue,
                        Double.MinValue,
                        Double.MinValue,
                        Double.MinValue,
                        Double.MinValue,
                        Double.MinValue);
                }

                // Remove only the rider
                activeChart.ChartVolatile.RiderIndex = null;
            }
        }

        public void Execute()
        {
        }

        #endregion IAction implementation

        #endregion Instance methods
    }
}
