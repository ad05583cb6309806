/*
 * Sets, for every signal of the active chart, the inclusive range of sample indexes that later
 * statistics cover. Execute looks up the active chart through ActiveNumChart and picks the range
 * rule from the model's statistic mode. Results are not returned: they are written into each
 * signal display's StatisticIndexMin and StatisticIndexMax. Any other mode leaves the indexes
 * untouched.
 */
using System;
using SyreLio.Controller.Action;
using SyreLio.Recorder.Model;

namespace SyreLio.Recorder.Action.RecorderToolAction
{
    public class CalculateStatisticMinMaxIndexes : IActionBaseExt<StatisticSignalsModel>
    {
            public void Execute(StatisticSignalsModel statisticSignalsModel)
            {
                switch (statisticSignalsModel.StatisticMode)
                {
                    case StatisticMode.ActivationAndCursors:
                        this.CalculateStatisticMinMaxIndexesBetweenCursors(statisticSignalsModel.ToolModel.DispData.ChartDataList[statisticSignalsModel.ToolModel.ActiveNumChart]);
                        break;

                    case StatisticMode.ActivationAndWholeSignal:
                        this.CalculateStatisticMinMaxIndexesFullSignal(statisticSignalsModel.ToolModel.DispData.ChartDataList[statisticSignalsModel.ToolModel.ActiveNumChart]);
                        break;
                }
            }
        
            /// <summary>
            /// Covers the whole signal from 0 to Count - 1, so an empty collection gives the range
            /// 0 to -1.
            /// </summary>
            private void CalculateStatisticMinMaxIndexesFullSignal(ChartData chartData)
            {
                for (int i = 0; i < chartData.SignalDisplayDataList.Count; i++)
                {
                    chartData.SignalDisplayDataList[i].StatisticIndexMin = 0;
                    chartData.SignalDisplayDataList[i].StatisticIndexMax = chartData.SignalDisplayDataList[i].SignalData.DataCollection.Count - 1;
                }
            }

        /// <summary>
        /// Finds, per signal, the first sample strictly to the right of the left cursor and the
        /// last sample not beyond the right cursor. Signals without SignalData keep their previous
        /// indexes.
        /// </summary>
        private void CalculateStatisticMinMaxIndexesBetweenCursors(ChartData chartData)
        {
            for (int i = 0; i < chartData.SignalDisplayDataList.Count; i++)
            {
                int indexMin = -1;
                int indexMax = -1;

                // Calculate cursors positions
                double cursorLeftX = Math.Min(chartData.ChartVolatile.CursorLeft.Position.X, chartData.ChartVolatile.CursorRight.Position.X);
                // Taking the min and max of the two positions means the result does not depend on
                // which cursor the user placed on which side.
                double cursorRightX = Math.Max(chartData.ChartVolatile.CursorLeft.Position.X, chartData.ChartVolatile.CursorRight.Position.X);

                if (chartData.SignalDisplayDataList[i].SignalData != null)
                {
                    for (int j = 0; j < chartData.SignalDisplayDataList[i].SignalData.DataCollection.Count; j++)
                    {
                        // The comparison is strict, so a sample exactly at the left cursor is
                        // excluded, while one exactly at the right cursor is kept by the test
                        // below. Example with X = 0,1,2,3,4 and cursors at 1.5 and 3.2: j = 2 sets
                        // indexMin to 2, j = 4 is the first X above 3.2 and sets indexMax to 3,
                        // and then the loop stops.
                        if (cursorLeftX < chartData.SignalDisplayDataList[i].SignalData.DataCollection.GetX(j) && indexMin == -1)
                        {
                            indexMin = j;
                        }
                        if (cursorRightX < chartData.SignalDisplayDataList[i].SignalData.DataCollection.GetX(j))
                        {
                            indexMax = j - 1;
                        }
                        if (indexMin >= 0 && indexMax >= 0)
                        {
                            break;
                        }
                    }
                    // If no sample lies beyond the right cursor, the range runs to the last
                    // sample. If no sample lies beyond the left cursor, the start falls back to 0.
                    if (indexMax == -1)
                    {
                        indexMax = chartData.SignalDisplayDataList[i].SignalData.DataCollection.Count - 1;
                    }
                    if (indexMin == -1)
                    {
                        indexMin = 0;
                    }
                    chartData.SignalDisplayDataList[i].StatisticIndexMin = indexMin;
                    chartData.SignalDisplayDataList[i].StatisticIndexMax = indexMax;
                }
            }
        }

        public void Execute()
        {
            throw new NotSupportedException();
        }
    }
}
