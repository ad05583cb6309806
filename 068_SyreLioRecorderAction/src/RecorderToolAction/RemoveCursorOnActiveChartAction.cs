/*
 * Removes plain cursors from a chart. Any left or right slot that holds exactly a CursorData is
 * cleared, every signal's value and statistics rows are reset to Double.MinValue, and the
 * marker-cursor flag is turned off.
 */
using SyreLio.Controller.Action;
using SyreLio.Recorder.Model;
using System;

namespace SyreLio.Recorder.Action.RecorderToolAction
{
    public class RemoveCursorOnActiveChartAction : IActionBaseExt<ChartData>
    {
        #region Instance methods

        #region IAction implementation
        public void Execute(ChartData activeChart)
        {
            // GetType().Equals matches only the exact CursorData type, so an object of a type
            // derived from it stays in the slot, unlike an "is" test. The null check comes first
            // because GetType on null would throw.
            if (activeChart.ChartVolatile.CursorLeft != null && activeChart.ChartVolatile.CursorLeft.GetType().Equals(typeof(CursorData)))
            {
                activeChart.ChartVolatile.CursorLeft = null;
            }

            if (activeChart.ChartVolatile.CursorRight != null && activeChart.ChartVolatile.CursorRight.GetType().Equals(typeof(CursorData)))
            {
                activeChart.ChartVolatile.CursorRight = null;
            }

            foreach (SignalDisplayDataEx tempSignalDisplayDataEx in activeChart.SignalDisplayDataList)
            {
                // The reset runs for every listed signal even when neither slot held a cursor. All
                // six value fields and all nine statistics fields get Double.MinValue.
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

            // The flag is cleared unconditionally, even if a slot kept a non-CursorData object.
            activeChart.ChartVolatile.HasMarkerCursor = false;
        }

        public void Execute()
        {
        }

        #endregion IAction implementation

        #endregion Instance methods
    }
}
