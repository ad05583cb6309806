/*
 * Fills a chart's cursor readout and statistics tables, one row per non-virtual signal. For each
 * signal it maps both cursors to sample indexes. It uses an exact match when a rider is attached
 * to that signal, and otherwise finds the segment that contains each cursor's X. It then writes
 * the two points and their deltas to SignalValuesModel. Min, max, mean, standard deviation, RMS
 * and peak-to-peak of the samples between the two points go to SignalStatisticsModel. A signal
 * with no usable data only produces a log warning.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;

using Common.Logging;

using SyreLio.Controller.Action;
using SyreLio.Recorder.Model;
using DraleLix.Common.EASComponents.Recording;

namespace SyreLio.Recorder.Action.RecorderToolAction
{
  public class CalculateValuesAndStatisticsAction : IActionBaseExt<ChartData>
  {
    private static readonly ILog log = LogManager.GetLogger(typeof(CalculateValuesAndStatisticsAction));

    [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1313:ParameterNamesMustBeginWithLowerCaseLetter", Justification = "Reviewed.")]
    public void Execute(ChartData chartData)
    {
      for (int i = 0; i < chartData.SignalDisplayDataList.Count; i++)
      {
        SignalDisplayDataEx signalDisplayData = chartData.SignalDisplayDataList[i];

        // skip virtual signals
        if (signalDisplayData.VirtualSignal)
        {
          continue;
        }

        int leftCursorIndex = -1;
        int rightLeftCursorIndex = -1;

        // In case that chart is closing it can happen that cursors are null in controller, 
        // so we protect against it.
        if (chartData.ChartVolatile.CursorLeft == null || chartData.ChartVolatile.CursorRight == null)
        {
          // This returns from the whole method rather than continuing, so every signal after this
          // point is left without updated values.
          return;
        }

        double cursorLeftX = chartData.ChartVolatile.CursorLeft.Position.X;
        double cursorRightX = chartData.ChartVolatile.CursorRight.Position.X;

        // read data from signal list
        SignalData signalData = signalDisplayData.SignalData;

        // We have to take data from x axes if the XaxisSignal is defined (scope signal e.g.)
        List<double> XaxisData = null;
        List<double> YaxisData = null;
        if (signalData != null)
        {
          // When the chart has an X-axis signal, its Y values serve as the X coordinates for every
          // signal. X and Y then come from different collections and are paired by index.
          XaxisData = chartData.ChartPersistent.XAxisSignal != null ? chartData.ChartPersistent.XAxisSignal.DataCollection.GetYList() : signalData.DataCollection.GetXList();
          YaxisData = signalDisplayData.SignalData.DataCollection.GetYList();
        }

        if ((XaxisData != null) && (XaxisData.Count > 0) && (YaxisData != null) && (YaxisData.Count > 0))
        {
          double actualLeftCursorY = 0;
          double actualLeftCursorX = 0;
          double actualRightCursorY = 0;
          double actualRightCursorX = 0;

          // in case that is a RiderData and relation to the chart for which we calculate the values
          if (chartData.ChartVolatile.CursorLeft is RiderData && ((RiderData)chartData.ChartVolatile.CursorLeft).SignalDisplayData == signalDisplayData)
          {
            // A rider sits on a real sample, so each do-while calls IndexOf starting just after
            // the previous hit until the Y value also matches. This finds the correct sample when
            // X values repeat. The search stops at the last index even if Y differs, and yields -1
            // when X is absent.
            actualLeftCursorX = cursorLeftX;
            actualLeftCursorY = chartData.ChartVolatile.CursorLeft.Position.Y;
            do
            {
              leftCursorIndex = XaxisData.IndexOf(actualLeftCursorX, leftCursorIndex + 1);
            }
            while ((leftCursorIndex >= 0) && ((leftCursorIndex + 1 < XaxisData.Count) && YaxisData[leftCursorIndex] != actualLeftCursorY));

            actualRightCursorX = cursorRightX;
            actualRightCursorY = chartData.ChartVolatile.CursorRight.Position.Y;
            do
            {
              rightLeftCursorIndex = XaxisData.IndexOf(actualRightCursorX, rightLeftCursorIndex + 1);
            }
            while ((rightLeftCursorIndex >= 0) && ((rightLeftCursorIndex + 1 < XaxisData.Count) && YaxisData[rightLeftCursorIndex] != actualRightCursorY));
          }

          // otherwise
          if (leftCursorIndex == -1 || rightLeftCursorIndex == -1)
          {
            // Runs when either exact search failed. Only an index still at -1 is searched here,
            // but both displayed points are then read back from the samples rather than from the
            // cursor positions.
            for (int j = 0; j < XaxisData.Count - 1; j++)
            {
              double actualXEntry = XaxisData[j];
              double actualnXEntry = XaxisData[j + 1];
              // Matches the segment j..j+1 that the cursor falls in, whether X rises or falls, and
              // picks the segment's first sample. Example: with X = 0, 0.1, 0.2 and the cursor at
              // 0.15, j = 1, so the readout shows sample 1 rather than an interpolated value.
              if ((leftCursorIndex == -1) && ((actualXEntry <= cursorLeftX) && (actualnXEntry > cursorLeftX) || (actualXEntry >= cursorLeftX) && (actualnXEntry < cursorLeftX)))
              {
                leftCursorIndex = j;
              }

              if ((rightLeftCursorIndex == -1) && ((actualXEntry <= cursorRightX) && (actualnXEntry > cursorRightX) || (actualXEntry >= cursorRightX) && (actualnXEntry < cursorRightX)))
              {
                rightLeftCursorIndex = j;
              }

              if ((leftCursorIndex >= 0) && (rightLeftCursorIndex >= 0))
              {
                break;
              }
            }

            // A cursor outside every segment takes sample 0 if it is at or before the first X, and
            // otherwise the last sample. This also covers a cursor exactly on the final X.
            if (leftCursorIndex == -1)
            {
              leftCursorIndex = (cursorLeftX <= XaxisData[0]) ? 0 : XaxisData.Count - 1;
            }

            if (rightLeftCursorIndex == -1)
            {
              rightLeftCursorIndex = (cursorRightX <= XaxisData[0]) ? 0 : XaxisData.Count - 1;
            }

            actualLeftCursorY = YaxisData[leftCursorIndex];
            actualLeftCursorX = XaxisData[leftCursorIndex];
            actualRightCursorY = YaxisData[rightLeftCursorIndex];
            actualRightCursorX = XaxisData[rightLeftCursorIndex];
          }

          Color color = signalDisplayData.LineColor;
          // These deltas are signed, right minus left, whereas the statistics row below receives
          // the absolute X span.
          double deltaX = actualRightCursorX - actualLeftCursorX;
          double deltaY = actualRightCursorY - actualLeftCursorY;

          chartData.SignalValuesModel.SetValue(signalDisplayData.Name, color, actualLeftCursorX, actualLeftCursorY, actualRightCursorX, actualRightCursorY, deltaX, deltaY);

          // statistic
          double average = 0;
          double min = double.MaxValue;
          double max = double.MinValue;
          double sdSig1 = 0;
          double rms = 0;
          int start = Math.Min(leftCursorIndex, rightLeftCursorIndex);
          int stop = Math.Max(leftCursorIndex, rightLeftCursorIndex);
          // When both cursors land on one sample, min, max and mean all equal that sample, while
          // standard deviation and RMS stay 0.
          if (leftCursorIndex == rightLeftCursorIndex)
          {
            min = YaxisData[leftCursorIndex];
            max = YaxisData[leftCursorIndex];
            average = YaxisData[leftCursorIndex];
          }
          else
          {
            for (int c = start; c <= stop; c++)
            {
              double val = YaxisData[c];
              average += val;

              // Max starts at double.MinValue and min at double.MaxValue, so the first sample sets
              // both.
              if (val >= max)
              {
                max = val;
              }

              if (val < min)
              {
                min = val;
              }
            }

            // The range start..stop is inclusive. Example: samples 1, 2, 3 give mean 2, a
            // population standard deviation of sqrt(2/3) ≈ 0.816 (divided by N, not N - 1) and an
            // RMS of sqrt(14/3) ≈ 2.16.
            average = average / Math.Max(1, (stop - start + 1));

            for (int c = start; c <= stop; c++)
            {
              double val = YaxisData[c];
              double deviation = val - average;
              sdSig1 += (deviation * deviation);
              rms += (val * val);
            }

            sdSig1 = Math.Sqrt(sdSig1 / Math.Max(1, (stop - start + 1)));
            rms = Math.Sqrt(rms / Math.Max(1, (stop - start + 1)));
          }

          chartData.SignalStatisticsModel.SetValue(signalDisplayData.Name, color, actualLeftCursorX, actualRightCursorX, Math.Abs(actualRightCursorX - actualLeftCursorX), min, max, average, sdSig1, rms, max - min);
        }
        else
        {
          log.Warn("Problematic signal data values for signal " + (signalData == null ? "NULL" : signalData.Name));
        }
      }
    }

    public void Execute()
    {
      throw new NotSupportedException();
    }
  }
}
