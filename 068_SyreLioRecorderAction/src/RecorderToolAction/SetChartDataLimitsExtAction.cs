/*
 * Computes axis limits for a chart from its signals' samples and writes them to the chart's
 * persistent X and Y ranges and to each signal's own range. Execute seeds the limits from the
 * first sample and widens them per signal with XCalculation and YCalculation. AdjustPersistent
 * then pads and extends the limits before Execute applies them, and NeedToUpdateY decides whether
 * Y is touched at all. The public IsAuto flag, set before Execute, leaves X untouched and limits Y
 * to the last screen of samples.
 */
using System;
using System.Linq;
using SyreLio.Recorder.Model;
using SyreLio.Recorder.Model.Setup;
using NationalInstruments.Controls;
using SyreLio.Controller.Action;


namespace SyreLio.Recorder.Action.RecorderToolAction {
	public class SetChartDataLimitsExtAction : IActionBaseExt<Tuple<ChartData, RecordingSetup>> {
		public bool IsAuto;

		public void Execute(Tuple<ChartData, RecordingSetup> param) {
			ChartData chartData = param.Item1;
			RecordingSetup recordingSetup = param.Item2;
			// Limits are computed only when every signal has at least one sample. Otherwise the
			// else branch below applies fixed defaults, so a single empty signal resets the whole
			// chart.
			if (chartData.SignalDisplayDataList != null && chartData.SignalDisplayDataList.Count > 0 &&
				chartData.SignalDisplayDataList.Any(s => s.SignalData == null || s.SignalData.DataCollection.Count == 0) == false) {
				double persistentYMin = 0;
				double persistentYMax = 0;
				double persistentXMin = 0;
				double persistentXMax = 0;
				// Number of samples that fit on one screen. For example, display time 10 with
				// sampling time 0.01 and resolution 1 gives 1000. Without a setup it is 0, which
				// turns off the windowed Y logic.
				var displayLength = recordingSetup != null ? (int)(recordingSetup.RecordingDisplayTime / (recordingSetup.SamplingTime * recordingSetup.TimeResolution)) : 0;
				this.SetDefaultPersistent(chartData, displayLength, ref persistentXMin, ref persistentXMax, ref persistentYMin, ref persistentYMax);
				// Tells XCalculation to overwrite the seeded X limits on the first signal instead
				// of widening them.
				bool firstLoopPassed = false;
				bool needToUpdateY = NeedToUpdateY(chartData, recordingSetup); ;
				foreach (var signalDisplayData in chartData.SignalDisplayDataList) {

					//X calculation
					XCalculation(chartData, signalDisplayData, ref persistentXMin, ref persistentXMax, firstLoopPassed);
					//Y calculation
					if (needToUpdateY) {
						YCalculation(chartData, signalDisplayData, displayLength, ref persistentYMin, ref persistentYMax);
					}

					firstLoopPassed = true;
				}

				// Padding and the minimum X extent are applied after all signals, so they act on
				// the combined range.
				this.AdjustPersistent(chartData, recordingSetup, ref persistentYMin, ref persistentYMax, ref persistentXMax);

				if (!IsAuto) {
					//we cannot have same values for both in persistent X
					if (persistentXMin != persistentXMax) {
						chartData.ChartPersistent.SetXRange(persistentXMin, persistentXMax);
					} else {
						// SetXRange is never given an empty range here: for example, 3..3 becomes
						// 2..4.
						chartData.ChartPersistent.SetXRange(persistentXMin - 1, persistentXMax + 1);
					}
				}

				// Update persistent y scale
				if (needToUpdateY) {
					chartData.ChartPersistent.SetYRange(persistentYMin, persistentYMax);
				}
			} else if (chartData.ChartPersistent != null) {
				if (chartData.ChartPersistent.ChartType == ChartType.Polar) {
					chartData.ChartPersistent.SetXRange(-360, 0);
					chartData.ChartPersistent.SetYRange(-40, 40);
				} else {
					chartData.ChartPersistent.SetXRange(0, 0);

				}
			}

		}


		#region Private methods

		private void SetDefaultPersistent(ChartData chartData,int displayLength ,ref double persistentXMin, 
			ref double persistentXMax ,ref double persistentYMin ,ref double persistentYMax) {
			if (chartData.ChartPersistent.ChartType == ChartType.Polar) {
				persistentXMin = -360;
				persistentXMax = 0;
				// Polar Y is seeded from the first sample but is never narrower than -40..40.
				persistentYMin = Math.Min(chartData.SignalDisplayDataList[0].SignalData.DataCollection.GetY(0), -40);
				persistentYMax = Math.Max(chartData.SignalDisplayDataList[0].SignalData.DataCollection.GetY(0), 40);
			} else {
				persistentXMin = chartData.SignalDisplayDataList[0].SignalData.DataCollection.GetX(0);
				persistentXMax = chartData.SignalDisplayDataList[0].SignalData.DataCollection.GetX(0);
				if(IsAuto && displayLength!=0&& chartData.SignalDisplayDataList[0].SignalData.DataCollection.Count - displayLength>0)
				{
					// In auto mode with more samples than fit on screen, Y is seeded from the
					// first visible sample. For example, 1500 samples with displayLength 1000 seed
					// from index 500.
					persistentYMin = chartData.SignalDisplayDataList[0].SignalData.DataCollection.GetY(chartData.SignalDisplayDataList[0].SignalData.DataCollection.Count - displayLength);
					persistentYMax = chartData.SignalDisplayDataList[0].SignalData.DataCollection.GetY(chartData.SignalDisplayDataList[0].SignalData.DataCollection.Count - displayLength);
				}
				else
				{
					persistentYMin = chartData.SignalDisplayDataList[0].SignalData.DataCollection.GetY(0);
					persistentYMax = chartData.SignalDisplayDataList[0].SignalData.DataCollection.GetY(0);
				}

			}
		}

		private void XCalculation(ChartData chartData, SignalDisplayDataEx signalDisplayData, ref double persistentXMin, ref double persistentXMax, bool firstLoopPassed) {
			if (IsAuto) {
				return;
			}
			// Polar charts keep the fixed -360..0 seed.
			if (chartData.ChartPersistent.ChartType != ChartType.Polar) {
				double signalXMin = 0;
				double signalXMax = 0;
				// When a separate X-axis signal has data, its Y values give the X limits, so X
				// spans that signal's value range instead of this signal's X positions.
				if (chartData.ChartPersistent.XAxisSignal != null && chartData.ChartPersistent.XAxisSignal.DataCollection.Count > 0) {
					signalXMin = chartData.ChartPersistent.XAxisSignal.DataCollection.GetYMin();
					signalXMax = chartData.ChartPersistent.XAxisSignal.DataCollection.GetYMax();
				} else {
					signalXMin = signalDisplayData.SignalData.DataCollection.GetXMin();
					signalXMax = signalDisplayData.SignalData.DataCollection.GetXMax();
				}
				if (firstLoopPassed) {
					persistentXMin = Math.Min(signalXMin, persistentXMin);
					persistentXMax = Math.Max(signalXMax, persistentXMax);
				} else {
					persistentXMin = signalXMin;
					persistentXMax = signalXMax;

				}

			}

		}
		private void YCalculation(ChartData chartData, SignalDisplayDataEx signalDisplayData, int displayLength, ref double persistentYMin, ref double persistentYMax) {
			// Update signal scale
			double signalYMinVal;
			double signalYMaxVal;
			if (IsAuto && displayLength!=0&& signalDisplayData.SignalData.DataCollection.Count - displayLength>0)
			{
				// Min and max come from the GetYRange values between Count - displayLength and
				// Count, which are the samples on the last screen.
				var y=signalDisplayData.SignalData.DataCollection.GetYRange(signalDisplayData.SignalData.DataCollection.Count - displayLength, signalDisplayData.SignalData.DataCollection.Count);

				signalYMinVal= y.Min();
				signalYMaxVal=y.Max();
			}
			else
			{
				signalYMinVal = signalDisplayData.SignalData.DataCollection.GetYMin();
				signalYMaxVal = signalDisplayData.SignalData.DataCollection.GetYMax();
			}

			// if y max and min are same value => only change scale if it's != 0
			if (signalYMinVal == signalYMaxVal) {
				if (signalYMinVal != 0) {
					// amplify the scale
					signalYMinVal = signalYMinVal - Math.Abs(signalYMinVal) * 0.1;
					signalYMaxVal = signalYMaxVal + Math.Abs(signalYMaxVal) * 0.1;
				} else {
					signalYMinVal = -1;
					signalYMaxVal = 1;
				}
			}
			var signalYScaleDiff = signalYMaxVal - signalYMinVal;

			// PaddingMax and PaddingMin are percentages of the span. For example, span 10 with
			// PaddingMax 5 adds 0.5 on top.
			var topPadding = signalYScaleDiff * chartData.ChartVolatile.PaddingMax / 100;// back to normalized values
			var bottomPadding = signalYScaleDiff * chartData.ChartVolatile.PaddingMin / 100;// back to normalized values

			signalDisplayData.SetSignalRange(signalYMinVal - bottomPadding, signalYMaxVal + topPadding);

			// Update persistent y scale
			persistentYMin = Math.Min(signalYMinVal, persistentYMin);
			persistentYMax = Math.Max(signalYMaxVal, persistentYMax);
		}

		private void AdjustPersistent(ChartData chartData, RecordingSetup recordingSetup, ref double persistentYMin,
			ref double persistentYMax, ref double persistentXMax) {
			if (chartData.ChartPersistent.ChartType != ChartType.Polar) {
				var persistentYScaleDiff = persistentYMax - persistentYMin;
				var topPadding = persistentYScaleDiff * chartData.ChartVolatile.PaddingMax / 100;// back to normalized values
				var bottomPadding = persistentYScaleDiff * chartData.ChartVolatile.PaddingMin / 100;// back to normalized values
				persistentYMin -= bottomPadding;
				persistentYMax += topPadding;
			}

			// Applies to time-based charts only. The X axis is stretched to at least one screen in
			// oscilloscope mode, or to the whole recording otherwise.
			if (chartData.ChartPersistent.XAxisSignal == null &&
				chartData.ChartPersistent.ChartType != ChartType.Polar &&
				!chartData.ChartPersistent.IsFrequencyChart &&
				recordingSetup != null) {
				if (recordingSetup.TriggerSetup != null && recordingSetup.TriggerSetup.TrigMode == TriggerMode.Oscilloscope)
					persistentXMax = Math.Max(persistentXMax, recordingSetup.RecordingDisplayTime);
				else
					persistentXMax = Math.Max(persistentXMax, recordingSetup.RecordingDuration);
			}
		}

		/// <summary>
		/// Y is frozen only when the freeze flag is on and a trigger setup exists. In oscilloscope
		/// mode that happens once the first signal passes one screen of X, and in Normal mode after
		/// the first recording; every other case updates Y.
		/// </summary>
		private bool NeedToUpdateY(ChartData chartData,RecordingSetup recordingSetup) {
			bool needToUpdateY = true; 

			// should check if isYScaleFreeze to update/not
			if (chartData.ChartVolatile.IsYScaleFreeze && recordingSetup != null
				 && recordingSetup.TriggerSetup != null) {
				if (recordingSetup.TriggerSetup.TrigMode == TriggerMode.Oscilloscope &&
					chartData.SignalDisplayDataList != null && chartData.SignalDisplayDataList.Count > 0 &&
					chartData.SignalDisplayDataList[0].SignalData.DataCollection.GetXMax() >
					recordingSetup.RecordingDisplayTime) {// scope is more than one screen 
					needToUpdateY = false;
				} else if (recordingSetup.TriggerSetup.TrigMode == TriggerMode.Normal && !chartData.IsFirstRec) {
					needToUpdateY = false;
				}
			}
			return needToUpdateY;
		}

		/// <summary>
		/// Only the parameterized overload is supported.
		/// </summary>
		public void Execute() {
			throw new NotSupportedException();
		}

		#endregion
	}
}
