/*
 * Sets a chart's persistent X and Y ranges, and each signal's range, to the exact min and max of
 * the sampled data, with no per-signal padding. Execute seeds the limits from the first signal's
 * first sample, widens them over every signal that has samples, then applies X directly. Y is
 * applied through a sign-dependent rule: all-positive data is anchored at 0 from below and
 * all-negative data at 0 from above. Padding from the chart's PaddingMax or PaddingMin percentage
 * is added only on the side away from zero, and only for non-polar charts.
 */
using System;
using System.Linq;
using SyreLio.Recorder.Model;
using SyreLio.Recorder.Model.Setup;
using NationalInstruments.Controls;
using SyreLio.Controller.Action;

namespace SyreLio.Recorder.Action.RecorderToolAction {
    public class SetChartScratchLimitsAction : IActionBaseExt<ChartData> {

        public void Execute(ChartData chartData) {
            // Only the first signal is checked for data here; later signals without samples
            // are skipped below.
            if (chartData.SignalDisplayDataList != null && chartData.SignalDisplayDataList.Count > 0 && chartData.SignalDisplayDataList[0].SignalData != null && 
                    chartData.SignalDisplayDataList[0].SignalData.DataCollection.Count > 0)
            {
                double persistentYMin;
                double persistentYMax;
                double persistentXMin;
                double persistentXMax;
                // Polar seeding fixes X to -360..0 and keeps Y at least -40..40.
                if (chartData.ChartPersistent.ChartType == ChartType.Polar)
                {
                    persistentXMin = -360;
                    persistentXMax = 0;
                    persistentYMin = Math.Min(chartData.SignalDisplayDataList[0].SignalData.DataCollection.GetY(0), -40);
                    persistentYMax = Math.Max(chartData.SignalDisplayDataList[0].SignalData.DataCollection.GetY(0), 40);
                }
                else 
                {
                    persistentXMin = chartData.SignalDisplayDataList[0].SignalData.DataCollection.GetX(0);
                    persistentXMax = chartData.SignalDisplayDataList[0].SignalData.DataCollection.GetX(0);
                    persistentYMin = chartData.SignalDisplayDataList[0].SignalData.DataCollection.GetY(0);
                    persistentYMax = chartData.SignalDisplayDataList[0].SignalData.DataCollection.GetY(0);
                }

                
                foreach (var signalDisplayData in chartData.SignalDisplayDataList)
                {
                    if (signalDisplayData.SignalData == null || signalDisplayData.SignalData.DataCollection.Count == 0)
                    {
                        continue;
                    }
                    // Polar charts keep the fixed X seed.
                    if (chartData.ChartPersistent.ChartType != ChartType.Polar)
                    {
                        //X calculation
                        double signalXMin = signalDisplayData.SignalData.DataCollection.GetXList().ToList().Min();
                        double signalXMax = signalDisplayData.SignalData.DataCollection.GetXList().ToList().Max();
                        persistentXMin = Math.Min(signalXMin, persistentXMin);
                        persistentXMax = Math.Max(signalXMax, persistentXMax);
                    }

                    // Update signal scale
                    double signalYMin = signalDisplayData.SignalData.DataCollection.GetYList().ToList().Min();
                    double signalYMax = signalDisplayData.SignalData.DataCollection.GetYList().ToList().Max();
                    signalDisplayData.SetSignalRange(signalYMin, signalYMax);
                    // Update persistent y scale
                    persistentYMin = Math.Min(signalDisplayData.SignalRange.Minimum, persistentYMin);
                    persistentYMax = Math.Max(signalDisplayData.SignalRange.Maximum, persistentYMax);
                    
                }

                // X takes the exact data extent, without padding.
                chartData.ChartPersistent.SetXRange(persistentXMin, persistentXMax);
                double topPadding = 0;
                double bottomPadding = 0;
                // For strictly positive data, Y starts at 0 and only the top is padded. For
                // example, 2..8 with PaddingMax 10 gives 0..8.8; polar charts get 0..8.
                if (persistentYMin > 0 && persistentYMax > 0)
                {
                    if (chartData.ChartPersistent.ChartType != ChartType.Polar)
                    {
                        double y = Math.Abs(persistentYMax);
                        topPadding = y * chartData.ChartVolatile.PaddingMax / 100;
                        bottomPadding = y * chartData.ChartVolatile.PaddingMin / 100;
                    }

                    if (chartData.ChartPersistent.ChartType != ChartType.Polar)
                    {
                        persistentYMax += topPadding;
                    }

                    chartData.ChartPersistent.SetYRange(0, persistentYMax);
                }
                else if (persistentYMin < 0 && persistentYMax < 0)
                {
                    if (chartData.ChartPersistent.ChartType != ChartType.Polar)
                    {
                        // Strictly negative data mirrors the positive case: Y ends at 0 and the
                        // bottom is padded by PaddingMin percent of the absolute minimum. For
                        // example, -8..-2 with PaddingMin 10 gives -8.8..0.
                        double y = Math.Abs(persistentYMin);
                        topPadding = y * chartData.ChartVolatile.PaddingMax / 100;
                        bottomPadding = y * chartData.ChartVolatile.PaddingMin / 100;
                    }
                    if (chartData.ChartPersistent.ChartType != ChartType.Polar)
                    {
                        persistentYMin -= bottomPadding;
                    }

                    chartData.ChartPersistent.SetYRange(persistentYMin, 0);
                }
                else
                {

                    // Covers data that touches or crosses zero, such as 0..8 or -3..5, which falls
                    // through both strict-sign tests above.
                    if (chartData.ChartPersistent.ChartType != ChartType.Polar)
                    {
                        persistentYMax += topPadding;
                        persistentYMin -= bottomPadding;
                    }
                    chartData.ChartPersistent.SetYRange(persistentYMin, persistentYMax);
                }
           
            }
            
        }
        /// <summary>
        /// Only the parameterized overload is supported.
        /// </summary>
        public void Execute()
        {
            throw new NotSupportedException();
        }
    }
}
