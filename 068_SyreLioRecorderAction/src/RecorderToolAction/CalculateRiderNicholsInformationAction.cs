/*
 * Builds the X-axis caption addition of a chart from its left and right cursors. Nichols charts
 * show the cursor distance in X and Y plus the frequency at the left cursor's point. Other charts
 * show the time difference from the chart's SignalValues entry, the Y distance and the matching
 * frequency. Nothing is set when a cursor is missing, when the cursors of a Nichols chart are not
 * both RiderData, or when SignalValuesTable is empty.
 */
using SyreLio.Controller.Action;
using SyreLio.Recorder.Action.Properties;
using SyreLio.Recorder.Model;
using System;
using System.Linq;
using DraleLix.Common.EASComponents.Recording;

namespace SyreLio.Recorder.Action.RecorderToolAction
{
    /// <summary>
    /// Updates charts Nickols info
    /// </summary>
    public class CalculateRiderNicholsInformationAction : IActionBaseExt<ChartData>
    {
        public void Execute(ChartData chartData)
        {
            if (chartData == null || chartData.ChartVolatile == null || chartData.ChartVolatile.CursorLeft == null || chartData.ChartVolatile.CursorRight == null ||
                ((!(chartData.ChartVolatile.CursorLeft is RiderData) || !(chartData.ChartVolatile.CursorRight is RiderData)) && chartData.ChartPersistent.ChartType == ChartType.Nichols))
            {
                return;
            }

            if (chartData.SignalValuesModel.SignalValuesTable.Count > 0)
            {
                SignalDisplayDataEx signalDisplayDataTemp;
                // The referenced signal is the left rider's own signal, or the chart's first
                // display signal when the left cursor is not a RiderData.
                if (chartData.ChartVolatile.CursorLeft is RiderData)
                {
                    signalDisplayDataTemp = (chartData.ChartVolatile.CursorLeft as RiderData).SignalDisplayData;
                }
                else
                {
                    signalDisplayDataTemp = chartData.SignalDisplayDataList[0];
                }

                if (chartData.ChartPersistent.ChartType == ChartType.Nichols)
                {
                    int pointIndex = -1;
                    if (signalDisplayDataTemp.SignalData != null)
                    {
                        int i = 0;
                        // Finds the first sample whose X equals the left cursor's X exactly, with
                        // no tolerance; a cursor lying between samples falls back to index 0.
                        while (i < signalDisplayDataTemp.SignalData.DataCollection.Count)
                        {
                            var point = chartData.ChartVolatile.CursorLeft.Position;
                            if (point.X == signalDisplayDataTemp.SignalData.DataCollection.GetX(i) && pointIndex == -1)
                            {
                                pointIndex = i;
                            }
                            if (pointIndex >= 0)
                                break;
                            i++;
                        }
                        if (pointIndex == -1)
                        {
                            pointIndex = 0;
                        }
                    }
                    // The caption is set only when SignalData is present, and with no match the
                    // frequency at index 0 is shown.
                    if (signalDisplayDataTemp.SignalData != null && signalDisplayDataTemp.SignalData.FrequencyValues != null)
                    {
                        chartData.ChartVolatile.XAxisCaptionAddition = string.Format(Resources.Nichols_Xaxis_caption, 
                            Math.Abs(chartData.ChartVolatile.CursorLeft.Position.X- chartData.ChartVolatile.CursorRight.Position.X), 
                            Math.Abs(chartData.ChartVolatile.CursorLeft.Position.Y - chartData.ChartVolatile.CursorRight.Position.Y), 
                            signalDisplayDataTemp.SignalData.FrequencyValues[pointIndex]);
                    }
                }
                else
                {
                    // Matched to the referenced signal by name; Diff may be negative, so its
                    // absolute value is used as the time.
                    SignalValues signalValues =
                        chartData.SignalValuesModel.SignalValuesTable.FirstOrDefault((SignalValues x) => x.SignalName == signalDisplayDataTemp.Name);

                    double time = Math.Abs(signalValues.Diff);
                    var pointTemp = chartData.ChartVolatile.CursorLeft.Position;
                    double valueDelta = Math.Abs(pointTemp.Y - chartData.ChartVolatile.CursorRight.Position.Y);

                    if (chartData.ChartPersistent.IsFrequencyChart)
                    {
                        // Frequency is 1 / time, with 0 when the time difference is 0; e.g. a Diff
                        // of -0.004 gives a time of 0.004 and a frequency of 250.
                        double valueFreq = ((time == 0.0) ? 0.0 : (1.0 / time));
                        // The frequency chart format receives frequency, Y delta and time in that
                        // order, while the other formats receive time first and frequency last.
                        chartData.ChartVolatile.XAxisCaptionAddition = String.Format(Resources.Frequency_Xaxis_caption, valueFreq, valueDelta, time);
                    }
                    else
                    {
                        // A chart plotted against a signal on its X axis uses its own caption
                        // format.
                        string format = chartData.ChartPersistent.XAxisSignal != null ? Resources.XAxisSignal_Xaxis_caption : Resources.Xaxis_caption;
                        double valueFreq = ((time == 0.0) ? 0.0 : (1.0 / time));
                        chartData.ChartVolatile.XAxisCaptionAddition = string.Format(format, time, valueDelta, valueFreq);
                    }
                }
            }
        }

        public void Execute()
        {
        }
    }
}
