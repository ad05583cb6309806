/*
 * Sets up the recorder's chart slots for Nichols or Bode frequency-response views, adds or
 * refreshes named signals on a chart, removes signals that no longer match a plant list, and saves
 * and restores rider cursors keyed by chart type and chart index. Charts are addressed by fixed
 * keys in DisplayData.ChartDataList: the Nichols and Bode setups reconfigure keys 0, 1 and 2, and
 * the verification settings widen the Y ranges of keys 0 and 1. Range limits and rider placement
 * are handed to actions fetched from ActionsRepository; when the repository returns nothing of the
 * expected interface, that step is skipped. A static list stops ResetZooms from running again for
 * a chart while it is already running for that chart.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SyreLio.Controller.Action;
using SyreLio.Recorder.Action.RecorderToolAction;
using SyreLio.Settings.Model.Tuner;
using SyreLio.Tuner.A;
using SyreLio.Tuner.A.AG;
using Point = System.Windows.Point;
using SyreLio.Core.Model;
using SyreLio.Core.UI.Tree;
using SyreLio.Recorder.Model;
using SyreLio.Tuner.ViewModel.Properties;
using NationalInstruments.Controls;
using DraleLix.Common.EASComponents.Recording;
using Color = System.Drawing.Color;

namespace SyreLio.Tuner.ViewModel
{
	public static class ChartingHelper
	{
		/// <summary>
		/// Holds the charts whose zoom list is being reset, so that a call to SetChartDataLimits
		/// for the same chart, made while ResetZooms runs, skips the reset. It is static and shared
		/// by every chart.
		/// </summary>
		private static List<ChartData> chartsInResetZoom = new List<ChartData>();

		/// <summary>
		/// Drops the rider state and every signal while holding a lock on the ChartData instance,
		/// so other code that locks the same instance cannot interleave with the reset. On an
		/// already empty list the loop does nothing.
		/// </summary>
		public static void ClearChart(ChartData chartData)
		{
			lock(chartData)
			{
				chartData.ChartVolatile.ConnectedRidersMainActor = false;
				chartData.ChartVolatile.HasMarkerCursor = false;
				chartData.ChartVolatile.RiderIndex = null;
				chartData.ChartVolatile.CursorLeft = null;
				chartData.ChartVolatile.CursorRight = null;

				while(chartData.SignalDisplayDataList.Count > 0)
				{
					chartData.SignalDisplayDataList.RemoveAt(0);
				}
			}
		}

		/// <summary>
		/// Uses key 0 as the only plot, with phase in degrees on the X axis and magnitude in dB on
		/// the Y axis, and hides and collapses key 1. Key 2 is left as it is.
		/// </summary>
		public static void SetNicholsCharting(this RecorderToolModel recorderModel)
		{
			var velocityChartData = recorderModel.DispData.ChartDataList[0];
			var emptyChartData = recorderModel.DispData.ChartDataList[1];
			ClearChart(emptyChartData);
			emptyChartData.ChartVolatile.Visible = false;
			emptyChartData.ChartVolatile.Expanded = false;

			ClearChart(velocityChartData);
			velocityChartData.ChartPersistent.XAxisName = Resources.PhaseDeg;
			velocityChartData.ChartPersistent.YAxisName = Resources.MagnitudedB;
			velocityChartData.ChartPersistent.XAxisScale = ScaleTypeGallerex.Linear;
			velocityChartData.ChartPersistent.XAxisUnitName = Resources.XAxisUnitName_sec;
			velocityChartData.ChartPersistent.XBaseName = Resources.XBaseName_Time;
			velocityChartData.ChartPersistent.IsFrequencyChart = false;
			velocityChartData.ChartVolatile.ShowSignalNames = false;
			velocityChartData.ChartPersistent.ChartType = ChartType.Nichols;
		}

		/// <summary>
		/// Key 0 holds magnitude, key 1 phase and key 2 amplitude, all on a base-10 logarithmic
		/// frequency axis. Keys 0 and 1 are always made visible again, which undoes the hiding of
		/// key 1 by the Nichols setup. Key 2 is shown only when showAmplitude is true.
		/// </summary>
		public static void SetBodeCharting(this RecorderToolModel recorderModel, bool showAmplitude = false)
		{
			var velocityChartData = recorderModel.DispData.ChartDataList[0];
			var positionChartData = recorderModel.DispData.ChartDataList[1];
			var amplitudeChartData = recorderModel.DispData.ChartDataList[2];

			ClearChart(velocityChartData);
			velocityChartData.ChartVolatile.Visible = true;
			velocityChartData.ChartPersistent.YAxisName = Resources.MagnitudedB;
			velocityChartData.ChartPersistent.XAxisName = Resources.FrequencyHz;
			velocityChartData.ChartPersistent.XAxisScale = ScaleTypeGallerex.Logarithmic10;
			velocityChartData.ChartPersistent.XAxisUnitName = Resources.XAxisUnitName_Hz;
			velocityChartData.ChartPersistent.XBaseName = Resources.XBaseName_Frequency;
			velocityChartData.ChartPersistent.IsFrequencyChart = true;
			velocityChartData.ChartVolatile.ShowSignalNames = false;
			velocityChartData.ChartPersistent.ChartType = ChartType.Bode;

			ClearChart(positionChartData);
			positionChartData.ChartVolatile.Visible = true;
			positionChartData.ChartPersistent.YAxisName = Resources.PhaseDeg;
			positionChartData.ChartPersistent.XAxisName = Resources.FrequencyHz;
			positionChartData.ChartPersistent.XAxisScale = ScaleTypeGallerex.Logarithmic10;
			positionChartData.ChartPersistent.XAxisUnitName = Resources.XAxisUnitName_Hz;
			positionChartData.ChartPersistent.XBaseName = Resources.XBaseName_Frequency;
			positionChartData.ChartPersistent.IsFrequencyChart = true;
			positionChartData.ChartVolatile.ShowSignalNames = false;
			positionChartData.ChartPersistent.ChartType = ChartType.Bode;

			ClearChart(amplitudeChartData);
			amplitudeChartData.ChartVolatile.Visible = showAmplitude;
			amplitudeChartData.ChartPersistent.YAxisName = Resources.AmplitudeAmp;
			amplitudeChartData.ChartPersistent.XAxisName = Resources.FrequencyHz;
			amplitudeChartData.ChartPersistent.XAxisScale = ScaleTypeGallerex.Logarithmic10;
			amplitudeChartData.ChartPersistent.XAxisUnitName = Resources.XAxisUnitName_Hz;
			amplitudeChartData.ChartPersistent.XBaseName = Resources.XBaseName_Frequency;
			amplitudeChartData.ChartPersistent.IsFrequencyChart = true;
			amplitudeChartData.ChartVolatile.ShowSignalNames = false;
			amplitudeChartData.ChartPersistent.ChartType = ChartType.Bode;
		}


		/// <summary>
		/// Keeps at most one entry per (ChartType, chartIndex) pair in ridersDetails. When a rider
		/// is active and no entry exists, the current cursor pair is stored; an existing entry is
		/// kept unchanged and is not updated. When no rider is active, any entry for that pair is
		/// removed. A null list does nothing.
		/// </summary>
		public static void SaveRiders(List<ChartRiderDetails> ridersDetails, ChartData chartData, int chartIndex)
		{
			if (ridersDetails == null)
				return;

			if (chartData.ChartVolatile.RiderIndex != null)
			{
				ChartRiderDetails chartRiderDetails =
					ridersDetails.FirstOrDefault(x => x.ChartType == chartData.ChartPersistent.ChartType && x.ChartIndex == chartIndex);
				if (chartRiderDetails == null)
				{
					chartRiderDetails = new ChartRiderDetails();
					chartRiderDetails.ChartIndex = chartIndex;
					chartRiderDetails.ChartType = chartData.ChartPersistent.ChartType;
					// The cast with as gives null when the cursor is not a RiderData.
					chartRiderDetails.Rider1 = chartData.ChartVolatile.CursorLeft as RiderData;
					chartRiderDetails.Rider2 = chartData.ChartVolatile.CursorRight as RiderData;
					ridersDetails.Add(chartRiderDetails);
				}
			}
			else
			{
				ridersDetails.RemoveAll(
					x => x.ChartType == chartData.ChartPersistent.ChartType && x.ChartIndex == chartIndex);
			}
		}

		/// <summary>
		/// Signals are rebuilt when charts are refilled, so the saved riders still point at old
		/// signal objects. For each chart that has signals, the saved entry is rebound to the
		/// current signal with the same name, and then SetRiderOnActiveChartAction places the
		/// riders. For example, a Rider1 saved on an old signal named "P1" is moved to the new "P1"
		/// signal in the list.
		/// </summary>
		public static void RestoreCursors(RecorderToolModel toolModel, List<ChartRiderDetails> ridersDetails)
		{
			if (ridersDetails != null && ridersDetails.Count > 0)
			{
				foreach (int chartIndex in toolModel.DispData.ChartDataList.Keys)
				{
					ChartData chartData = toolModel.DispData.ChartDataList[chartIndex];
					bool riderRestored = false;

					if (chartData.SignalDisplayDataList.Count > 0)
					{
						ChartRiderDetails riderDetails =
							ridersDetails.FirstOrDefault(x => x.ChartType == chartData.ChartPersistent.ChartType && x.ChartIndex == chartIndex);
						if (riderDetails != null && riderDetails.Rider1.SignalDisplayData != null)
						{
							foreach (SignalDisplayDataEx signal in chartData.SignalDisplayDataList)
							{
								// Matching uses only Rider1's signal name, and both riders are
								// then bound to that same signal.
								if (riderDetails.Rider1.SignalDisplayData.Name.Equals(signal.Name))
								{
									riderDetails.Rider1.SignalDisplayData = signal;
									riderDetails.Rider2.SignalDisplayData = signal;
									riderRestored = true;
									break;
								}
							}
						}

						// A chart is skipped when it has no saved entry or no signal matches the
						// name.
						if (riderRestored)
						{
							var setRiderOnActiveChartAction =
								ActionsRepository.Instance.GetIAction(typeof(SetRiderOnActiveChartAction)) as
								IActionBaseExt<Tuple<ChartData, RiderData, RiderData>>;
							if (setRiderOnActiveChartAction != null)
							{
								setRiderOnActiveChartAction.Execute(new Tuple<ChartData, RiderData, RiderData>(chartData, riderDetails.Rider1, riderDetails.Rider2));
							}
						}
					}
				}
			}
		}


		/// <summary>
		/// Only widens the Y ranges and never narrows them. For example, a magnitude range of
		/// -40..10 with limits of -60..20 first gets its minimum set to -60, then its maximum set
		/// to 20.
		/// </summary>
		private static void SetChartsLimitsByVerificationSettings(DisplayData displayData)
		{
			VelocityBodeVerificationSettings verificationSettings =
							EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.VelocityBodeVerificationSettings;

			Range<double> axisRange = displayData.ChartDataList[0].ChartPersistent.YRange;
			if (axisRange.Minimum > verificationSettings.AxisLimitMinDB)
			{
				displayData.ChartDataList[0].ChartPersistent.SetYRange(verificationSettings.AxisLimitMinDB, null);
			}

			// YRange is read again here because the SetYRange call above may have replaced it.
			if (displayData.ChartDataList[0].ChartPersistent.YRange.Maximum < verificationSettings.AxisLimitMaxDB)
			{
				displayData.ChartDataList[0].ChartPersistent.SetYRange(null, verificationSettings.AxisLimitMaxDB);
			}

			if (displayData.ChartDataList[1].ChartPersistent.YRange.Minimum > verificationSettings.AxisLimitMinPhase)
			{
				displayData.ChartDataList[1].ChartPersistent.SetYRange(verificationSettings.AxisLimitMinPhase, null);
			}

			if (displayData.ChartDataList[1].ChartPersistent.YRange.Maximum < verificationSettings.AxisLimitMaxPhase)
			{
				displayData.ChartDataList[1].ChartPersistent.SetYRange(null, verificationSettings.AxisLimitMaxPhase);
			}
		}

		/// <summary>
		/// Copies the persistent ranges into the volatile ones, so the limits action starts from
		/// the saved ranges. After that, the verification widening is applied when checkSettings is
		/// true. Finally, either the zooms are reset or the restart zoom list is cleared.
		/// </summary>
		public static void SetChartDataLimits(this ChartData chartData, bool dataOnly, bool checkSettings = false, DisplayData displayData = null)
		{
			chartData.ChartVolatile.XRange = chartData.ChartPersistent.XRange;
			chartData.ChartVolatile.YRange = chartData.ChartPersistent.YRange;

			var setChartDataPointsAction =
	ActionsRepository.Instance.GetIAction(typeof(SetChartDataLimitsAction)) as IActionBaseExt<ChartData>;

			if (setChartDataPointsAction != null)
			{
				setChartDataPointsAction.Execute(chartData);
			}

		    // When checkSettings is true, displayData must not be null, because the helper reads
		    // ChartDataList from it.
		    if (checkSettings)
		    {
                SetChartsLimitsByVerificationSettings(displayData);
		    }

			// A data-only refresh on a zoomed chart keeps the zoom history through ResetZooms. Any
			// other call discards that history.
			if (dataOnly && chartData.ChartVolatile.ZoomOutEnabled)
			{
				if (!chartsInResetZoom.Contains(chartData))
				{
					chartsInResetZoom.Add(chartData);
					ResetZooms(chartData);
					chartsInResetZoom.Remove(chartData);
				}
			}
			else
			{
				chartData.ChartVolatile.RestartZoomList.Clear();
			}
		}

		/// <summary>
		/// The zoom rectangles are copied before ZoomOutEnabled is turned off. RestartZoomList then
		/// gets a new collection instance with the same rectangles, instead of the existing
		/// collection being changed in place.
		/// </summary>
		private static void ResetZooms(ChartData chartData)
		{
			ObservableCollection<ZoomRect> tmpRestartZoomList = new ObservableCollection<ZoomRect>(chartData.ChartVolatile.RestartZoomList);
			chartData.ChartVolatile.ZoomOutEnabled = false;
			chartData.ChartVolatile.RestartZoomList = new ObservableCollection<ZoomRect>(tmpRestartZoomList);
		}

		public static void AddSignalToChart(this ChartData chartData, BasePlantWrapper plantWrapper, List<double> xValues, List<double> yValues, bool dataOnly, bool lineStyleDot)
		{
			AddSignalToChart(chartData, plantWrapper, xValues, yValues, null, dataOnly, lineStyleDot);
		}

		/// <summary>
		/// Builds a System.Drawing.Color from the plant wrapper's A, R, G and B channels, then
		/// forwards to the overload that takes a name.
		/// </summary>
		public static void AddSignalToChart(this ChartData chartData, BasePlantWrapper plantWrapper, List<double> xValues, List<double> yValues, List<double> freqValues, bool dataOnly, bool lineStyleDot = false)
		{
			string name = plantWrapper.Name;
			var colorM = plantWrapper.Color;
			var color = Color.FromArgb(colorM.A, plantWrapper.Color.R, plantWrapper.Color.G, plantWrapper.Color.B);
			AddSignalToChart(chartData, name, color, xValues, yValues, freqValues, dataOnly, lineStyleDot);
		}

		public static void AddSignalToChart(this ChartData chartData, string name, System.Drawing.Color color, List<double> xValues, List<double> yValues, bool dataOnly, bool virtualSignal = false)
		{
			AddSignalToChart(chartData, name, color, xValues, yValues, null, dataOnly, false, virtualSignal);
		}

		/// <summary>
		/// When dataOnly is true, an existing signal with the same name is reused, and only its
		/// points and frequency values are replaced. Its colour, line style and virtual flag stay
		/// as they were. Otherwise a new signal is always created, so the same name can appear more
		/// than once.
		/// </summary>
		public static void AddSignalToChart(this ChartData chartData, string name, Color color, List<double> xValues, List<double> yValues, List<double> freqValues, bool dataOnly, bool lineStyleDot, bool virtualSignal = false)
		{
			SignalDisplayDataEx signalDisplayData = null;

			if (dataOnly)
			{
				signalDisplayData = chartData.SignalDisplayDataList.FirstOrDefault(x => x.Name == name);
			}

			bool addNewSignal = false;
			if (signalDisplayData == null)
			{
				signalDisplayData = new SignalDisplayDataEx();
				signalDisplayData.Name = name;
				signalDisplayData.LineColor = color;
				signalDisplayData.VirtualSignal = virtualSignal;
				if (lineStyleDot)
				{
					signalDisplayData.LineType = LineStyleGallerex.Dash;
				}
				addNewSignal = true;
			}

			if (signalDisplayData.SignalData == null)
			{
				signalDisplayData.SignalData = new SignalData(); ;
			}
			signalDisplayData.SignalData.DataCollection.SetData(xValues, yValues);
			// A null freqValues keeps any frequency values the reused signal already had.
			if (freqValues != null)
				signalDisplayData.SignalData.FrequencyValues = freqValues;

			// A new signal is appended only after its data has been set.
			if (addNewSignal)
			{
				chartData.SignalDisplayDataList.Add(signalDisplayData);
			}
		}


		/// <summary>
		/// An empty plant list clears all signals and both cursors. Otherwise the loop walks from
		/// the end of the list, so removing an item does not shift the indexes still to be visited.
		/// </summary>
		public static void RemoveExtraSignalsFromChart(this ChartData chartData, List<BasePlantWrapper> plants)
		{
			RiderData rightRider = chartData.ChartVolatile.CursorRight as RiderData;
			RiderData leftRider = chartData.ChartVolatile.CursorLeft as RiderData;

			if (plants.Count == 0)
			{
				if (rightRider != null)
				{
					chartData.ChartVolatile.CursorRight = null;
					chartData.ChartVolatile.RiderIndex = null;
					chartData.ChartVolatile.ConnectedRidersMainActor = false;
				}
				if (leftRider != null)
				{
					chartData.ChartVolatile.CursorLeft = null;
				}
				chartData.SignalDisplayDataList.Clear();
			}
			else
			{
				for (int index = chartData.SignalDisplayDataList.Count - 1; index >= 0; index--)
				{
					SignalDisplayDataEx signal = chartData.SignalDisplayDataList[index];
					// Virtual signals are never removed here. A real signal is removed when no
					// plant has its name, or when its plant is a velocity identification plant
					// whose PlantSize is 0.
					if (!signal.VirtualSignal)
					{
						BasePlantWrapper plantWrapper = plants.FirstOrDefault(p => p.Name == signal.Name);
						if (plantWrapper == null ||
							(plantWrapper is VelocityPlantIdentWrapper &&
							(plantWrapper as VelocityPlantIdentWrapper).Data.PlantSize == 0))
						{
							// Releasing the right cursor also clears RiderIndex and the
							// connected-riders flag. Releasing the left cursor only clears that
							// cursor.
							if (rightRider != null && rightRider.SignalDisplayData == signal)
							{
								chartData.ChartVolatile.CursorRight = null;
								chartData.ChartVolatile.RiderIndex = null;
								chartData.ChartVolatile.ConnectedRidersMainActor = false;
							}
							if (leftRider != null && leftRider.SignalDisplayData == signal)
							{
								chartData.ChartVolatile.CursorLeft = null;
							}
							chartData.SignalDisplayDataList.Remove(signal);
						}
					}
				}
			}
		}

		/// <summary>
		/// Makes the selected signal's line width Two and moves the rider onto it, and sets the
		/// unselected signal's width back to One. A null or empty name, or a name with no matching
		/// signal, leaves that side unchanged.
		/// </summary>
		public static void SelectSignalInChart(ChartData chartData, string selectedPlantName, string unSelectedPlantName = null)
		{
			Func<string, SignalDisplayDataEx> getSignalData =
						name =>
						{
							if (string.IsNullOrEmpty(name))
								return null;

							return chartData.SignalDisplayDataList.FirstOrDefault((SignalDisplayDataEx x) => x.Name == name);
						};

			SignalDisplayDataEx selectedSignalData = getSignalData(selectedPlantName);
			SignalDisplayDataEx unSelectedSignalData = getSignalData(unSelectedPlantName);

			if (selectedSignalData != null)
			{
				SetRiderToSelectedPlant(chartData, selectedPlantName);
				selectedSignalData.LineSize = LineWidth.Two;
			}

			if (unSelectedSignalData != null)
			{
				unSelectedSignalData.LineSize = LineWidth.One;
			}
		}

		/// <summary>
		/// Passes the first signal with the given name to SetRiderToSignal, or null when no signal
		/// has that name.
		/// </summary>
		public static void SetRiderToSelectedPlant(ChartData chartData, string selectedPlantName)
		{
			chartData.SetRiderToSignal(chartData.SignalDisplayDataList.FirstOrDefault((SignalDisplayDataEx x) => x.Name == selectedPlantName));
		}
	}
}
