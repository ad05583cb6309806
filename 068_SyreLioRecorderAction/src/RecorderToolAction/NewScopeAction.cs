/*
 * Rebuilds the recorder's chart display for the selected target from its current recording setup.
 * The work is handed to DispatchService.Invoke at Render priority and runs under the model's
 * NewScopeMonitor lock. Execute(RecorderToolModel) first copies the setup's timing into the model.
 * When IsNormalStopUpdate is false it also rescales recorded values to display units. It then
 * matches each configured signal to recorded SignalData, attaches it to a chart or to the unshown
 * list, and updates each chart's length, axes, limits, cursors and zoom. The _cursors field hands
 * cloned cursors from ClearDisplaySignals to RestoreCursors within one chart's update. The setup's
 * ClearRequired flag decides whether charts are cleared, and it is reset to false at the end of
 * every run.
 */
using Common.Logging;
using SyreLio.Core;
using SyreLio.Core.Base.Collections;
using SyreLio.Core.Base.Threading;
using SyreLio.Core.UI.Tree;
using SyreLio.Core.UI.WPF.UserUnits;
using SyreLio.Controller.Action;
using SyreLio.Recorder.Action.RecorderToolAction;
using SyreLio.Recorder.Action.Properties;
using SyreLio.Recorder.Model;
using SyreLio.Recorder.Model.Setup;
using SyreLio.Target.Model;
using DraleLix.Common.EASComponents.Recording;
using DraleLix.GMAS.MMCLibDotNET.Recording;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Windows.Threading;
using Action = System.Action;

namespace SyreLio.Recorder.Action.RecorderToolAction
{
	public class NewScopeAction : IActionBaseExt<RecorderToolModel>, IActionBase
	{
		private static readonly ILog log = LogManager.GetLogger(typeof(NewScopeAction));

		/// <summary>
		/// For each chart, this holds the saved left and right cursors and whether the left one was
		/// MainRider1. It is null until the first clear. ClearDisplaySignals replaces it with a new
		/// dictionary on every call, so it holds at most the entry for the chart being updated.
		/// RestoreCursors reads that entry right afterwards.
		/// </summary>
		private Dictionary<ChartData, Tuple<CursorData, CursorData, bool>> _cursors;

		/// <summary>
		/// Does nothing. All the work is in the overload that takes the model.
		/// </summary>
		public void Execute()
		{
		}

		public void Execute(RecorderToolModel toolModel)
		{
			DispatchService.Invoke(delegate
			{
				// With no selected target nothing is updated. Every later step indexes
				// RecordingSetups by SelectedTarget or reads its TargetType.
				if (toolModel.SelectedTarget == null)
				{
					return;
				}
				// Locking NewScopeMonitor serialises this rebuild with any other code that locks
				// the same object.
				lock (toolModel.NewScopeMonitor)
				{
					toolModel.ExtraInfo = Resources.UNTITLED;
					toolModel.ExtraInfoTooltip = Resources.UNTITLED;
					// A normal stop update skips the unit rescaling. Inside UpdateChart it also
					// skips ProcessRecordedSignals and ProcessAnalysis.
					if (!toolModel.IsNormalStopUpdate)
					{
						AdjustValuesToUnits(toolModel);
					}
					// On a clear, the analysis charts and the unshown signals are emptied and the
					// recording properties are refilled from the model's selections. These
					// properties get the selections as they were before this run, because the
					// model's SelectedResolution, SamplingTime and SelectedRecordTime are
					// overwritten from the setup further down.
					if (toolModel.CurrentRecordingSetup.ClearRequired)
					{
						toolModel.DispData.RecordingData.AnalysisSignalChartDataList.Clear();
						toolModel.DispData.UnShownSignalsList.Clear();
						// The properties object is created on demand so that the three assignments
						// below have a target.
						if (toolModel.DispData.RecordingProperties == null)
						{
							toolModel.DispData.RecordingProperties = new DraleLix.Common.EASComponents.Recording.RecordingProperties();
						}
						if (toolModel.SelectedResolution != null)
						{
							toolModel.DispData.RecordingProperties.Resolution = toolModel.SelectedResolution.value;
						}
						toolModel.DispData.RecordingProperties.SamplingTime = toolModel.SamplingTime;
						if (toolModel.SelectedRecordTime != null)
						{
							toolModel.DispData.RecordingProperties.RecordingTime = toolModel.SelectedRecordTime.value;
						}
						toolModel.DispData.RecordingFileProperties = null;
						// Zoom is reset only for auto-mode recordings or when the last run used
						// Automatic triggering. Otherwise the user's zoom is kept for the restore in
						// ResetZooms.
						if (IsAutoModeRecording(toolModel) || toolModel.LastRunTriggerMode == TriggerMode.Automatic)
						{
							(ActionsRepository.Instance.GetIAction(typeof(UnZoomAllChartsAction)) as IActionBaseExt<RecorderToolModel>)?.Execute(toolModel);
						}
					}
					// The model's time resolution and length mirror the setup, except that
					// Automatic mode recomputes the length just below.
					toolModel.TimeResolution = toolModel.CurrentRecordingSetup.TimeResolution;
					toolModel.RecordingLength = toolModel.CurrentRecordingSetup.RecordingLength;
					if (toolModel.CurrentRecordingSetup.TriggerSetup != null && toolModel.CurrentRecordingSetup.TriggerSetup.TrigMode == TriggerMode.Automatic)
					{
						// In Automatic trigger mode the length is the number of samples that fit in
						// the buffer, not the setup's RecordingLength. For example, a buffer of 10
						// with a sampling time of 0.001 and a time resolution of 2 gives 10 /
						// 0.002 = 5000 samples.
						toolModel.RecordingLength = (int)(toolModel.CurrentRecordingSetup.RecordingBufferSize / (toolModel.CurrentRecordingSetup.SamplingTime * toolModel.CurrentRecordingSetup.TimeResolution));
					}
					// New StringDouble objects are assigned. The resolution is the effective
					// sample period, and the record time is length × period. For example,
					// TimeResolution 2 and SamplingTime 0.001 give 0.002, and a RecordingLength of
					// 1000 gives 2.
					toolModel.SelectedResolution = new StringDouble();
					toolModel.SelectedRecordTime = new StringDouble();
					toolModel.SelectedResolution.value = toolModel.CurrentRecordingSetup.TimeResolution * toolModel.CurrentRecordingSetup.SamplingTime;
					toolModel.SamplingTime = toolModel.CurrentRecordingSetup.SamplingTime;
					toolModel.SelectedRecordTime.value = (double)toolModel.CurrentRecordingSetup.RecordingLength * toolModel.CurrentRecordingSetup.SamplingTime * toolModel.CurrentRecordingSetup.TimeResolution;
					if (toolModel.CurrentRecordingSetup.TriggerSetup != null && toolModel.CurrentRecordingSetup.TriggerSetup.TrigMode == TriggerMode.Automatic)
					{
						// In Automatic mode the record time shown is the raw RecordingBufferSize.
						// This overrides the length × sampling × resolution product set just
						// above, so this assignment must stay after that one.
						toolModel.SelectedRecordTime.value = toolModel.CurrentRecordingSetup.RecordingBufferSize;
					}
					// A null chart with index -1 resolves the signals configured under key -1 into
					// UnShownSignalsList, not into a chart. This happens before the capacity pass
					// that sizes those unshown signals.
					AdjustYAxis(toolModel, null, -1);
					// Capacity is set both before and after the chart loop. When the computed
					// capacity is not positive, the second pass falls back to each chart's
					// ChartVolatile.RecordingLength as UpdateChart left it.
					UpdateChartsCapacity(toolModel);
					foreach (ChartData chartData in toolModel.DispData.ChartDataList.Values)
					{
						UpdateChart(chartData, toolModel);
					}
					UpdateChartsCapacity(toolModel);
					// The last descriptor is updated only after the chart loop. ResetZooms inside
					// UpdateChart compares the current setup against the previous values, so
					// moving these lines earlier would make every run look unchanged and restore
					// old zooms.
					toolModel.LastRecorderSetupDescriptor.TimeResolution = toolModel.CurrentRecordingSetup.TimeResolution;
					toolModel.LastRecorderSetupDescriptor.RecordingLength = toolModel.CurrentRecordingSetup.RecordingLength;
					// Saved cursors serve only the charts processed in this run.
					if (_cursors != null)
					{
						_cursors.Clear();
					}
					// Visibility and column count are recomputed only after a clear, once every
					// chart has its new signal list.
					if (toolModel.CurrentRecordingSetup.ClearRequired)
					{
						AdjustChartsVisibility(toolModel);
					}
					ChartsUtils.AdjustAxesWidth(toolModel);
					// Clearing the flag last keeps ClearRequired true for every helper above,
					// including those called from UpdateChart.
					toolModel.CurrentRecordingSetup.ClearRequired = false;
					// Saving is prepared except while an Automatic-mode recording is running or
					// auto-stopping.
					if (!IsAutoModeRecording(toolModel))
					{
						ChartsUtils.PrepareSave(toolModel, false);
					}
				}
			}, DispatcherPriority.Render);
		}

		private void UpdateChart(ChartData chartData, RecorderToolModel toolModel)
		{
			RecordingSetup currentRecordingSetup = toolModel.CurrentRecordingSetup;
			// In Automatic mode, a RecordingDisplayTime of 5 with SamplingTime 0.001 and
			// TimeResolution 2 gives a chart length of 5 / 0.002 = 2500. In Normal mode the
			// setup's RecordingLength is used unchanged.
			if (currentRecordingSetup.ClearRequired || currentRecordingSetup.TriggerSetup.TrigMode == TriggerMode.Normal)
			{
				// Charts get a new length only when clearing or in Normal mode. In Automatic mode
				// the length is the number of samples that fit into RecordingDisplayTime rather
				// than RecordingLength.
				chartData.ChartVolatile.RecordingLength = ((currentRecordingSetup.TriggerSetup.TrigMode != TriggerMode.Automatic) ? currentRecordingSetup.RecordingLength : ((int)(currentRecordingSetup.RecordingDisplayTime / (currentRecordingSetup.SamplingTime * currentRecordingSetup.TimeResolution))));
			}
			// ClearDisplaySignals saves this chart's cursors before it drops them. RestoreCursors
			// further down reads them back.
			if (currentRecordingSetup.ClearRequired)
			{
				ClearDisplaySignals(chartData, toolModel);
			}
			// A name from the setup overrides the chart's persisted name only when the setup has
			// an entry for this chart's index.
			if (currentRecordingSetup.ChartsNames != null && currentRecordingSetup.ChartsNames.ContainsKey(chartData.Index))
			{
				chartData.ChartPersistent.Name = currentRecordingSetup.ChartsNames[chartData.Index];
			}
			if (currentRecordingSetup.TriggerSetup.TrigMode == TriggerMode.Automatic)
			{
				// Automatic mode forces the chart into auto-run, showing a sliding window of
				// RecordingDisplayTime.
				chartData.IsAutoRun = true;
				chartData.ChartVolatile.AutoDisplayTime = currentRecordingSetup.RecordingDisplayTime;
			}
			if (!toolModel.IsNormalStopUpdate)
			{
				// Signals are bound to recorded data first, because ProcessAnalysis and the steps
				// below work on the resulting SignalDisplayDataList.
				ProcessRecordedSignals(chartData, toolModel);
				ChartsUtils.ProcessAnalysis(chartData, toolModel);
			}
			// Limits are set once the signals are in place. Cursors are then restored onto the new
			// signal list, and zoom is handled last.
			InitAdditionalDataAndLimits(chartData, toolModel);
			RestoreCursors(chartData, toolModel);
			ResetZooms(chartData, toolModel);
			chartData.IsFirstRec = false;
		}

		/// <summary>
		/// In auto-mode recording, capacity is the smaller of ChartsUtils.CalcMaxForSignal and the
		/// number of samples that fit in the buffer. For example, a limit of 4000 with a buffer of
		/// 10, SamplingTime 0.001 and TimeResolution 2 gives min(4000, 5000) = 4000. Otherwise
		/// capacity is the setup's RecordingLength. Charts fall back to their own RecordingLength
		/// when capacity is not positive. Unshown signals receive the computed value directly.
		/// </summary>
		private void UpdateChartsCapacity(RecorderToolModel toolModel)
		{
			int capacity = -1;
			if (IsAutoModeRecording(toolModel))
			{
				int signalsCollectionCapacity = ChartsUtils.CalcMaxForSignal(toolModel);
				int val = (int)(toolModel.CurrentRecordingSetup.RecordingBufferSize / (toolModel.CurrentRecordingSetup.SamplingTime * toolModel.CurrentRecordingSetup.TimeResolution));
				capacity = Math.Min(signalsCollectionCapacity, val);
			}
			else
			{
				capacity = toolModel.CurrentRecordingSetup.RecordingLength;
			}
			foreach (ChartData chartData in toolModel.DispData.ChartDataList.Values)
			{
				if (capacity > 0)
				{
					chartData.SignalCapacity = capacity;
				}
				else
				{
					chartData.SignalCapacity = chartData.ChartVolatile.RecordingLength;
				}
			}
			foreach (SignalDisplayDataEx unShownSignals in toolModel.DispData.UnShownSignalsList)
			{
				unShownSignals.SignalData.DataCollection.SetCapacity(capacity);
			}
		}

		/// <summary>
		/// Saved zooms are replayed only when both TimeResolution and RecordingLength equal the
		/// previous run's values. Otherwise the saved list is emptied.
		/// </summary>
		private void ResetZooms(ChartData chartData, RecorderToolModel toolModel)
		{
			if (toolModel.CurrentRecordingSetup.TimeResolution == toolModel.LastRecorderSetupDescriptor.TimeResolution && toolModel.CurrentRecordingSetup.RecordingLength == toolModel.LastRecorderSetupDescriptor.RecordingLength)
			{
				chartData.RestartZoom(chartData.ChartVolatile.RestartZoomList);
			}
			else
			{
				chartData.ChartVolatile.RestartZoomList.Clear();
			}
		}

		/// <summary>
		/// Puts cursors saved by ClearDisplaySignals back on the chart through the set-cursor or
		/// set-rider actions, then recolours them to the signal at RiderIndex.
		/// </summary>
		private void RestoreCursors(ChartData chartData, RecorderToolModel toolModel)
		{
			if (_cursors != null && _cursors.ContainsKey(chartData))
			{
				// The flag starts false, so a chart with no signals never gets its cursors back.
				// Plain cursors only need a non-empty list. Riders also need a matching signal.
				bool canRestore = false;
				if (chartData.SignalDisplayDataList.Count > 0)
				{
					canRestore = true;
					if (_cursors[chartData].Item1 is RiderData)
					{
						RiderData riderData = _cursors[chartData].Item1 as RiderData;
						AnalysisModel analysisModel = riderData.SignalDisplayData.AnalysisModel;
						SignalData signalData = riderData.SignalDisplayData.SignalData;
						canRestore = false;
						foreach (SignalDisplayDataEx signalDisplayData in chartData.SignalDisplayDataList)
						{
							// A rider bound to an analysis matches an entry with an equal
							// AnalysisModel. Otherwise it matches by equal SignalMetaData or by
							// equal PIData. Both riders are rebound to the first matching entry,
							// because the entries they pointed at may have been removed by the
							// clear.
							if ((analysisModel != null && analysisModel.Equals(signalDisplayData.AnalysisModel)) || (analysisModel == null && ((signalData.SignalMetaData != null && signalDisplayData.SignalData.SignalMetaData != null && signalData.SignalMetaData.Equals(signalDisplayData.SignalData.SignalMetaData)) || (signalData.PIData != null && signalDisplayData.SignalData != null && signalDisplayData.SignalData.PIData != null && signalData.PIData.Equals(signalDisplayData.SignalData.PIData)))))
							{
								(_cursors[chartData].Item1 as RiderData).SignalDisplayData = signalDisplayData;
								(_cursors[chartData].Item2 as RiderData).SignalDisplayData = signalDisplayData;
								canRestore = true;
								break;
							}
						}
					}
				}
				if (canRestore)
				{
					if (_cursors[chartData].Item1 is RiderData)
					{
						IActionBaseExt<Tuple<ChartData, RiderData, RiderData>> setRiderAction = ActionsRepository.Instance.GetIAction(typeof(SetRiderOnActiveChartAction)) as IActionBaseExt<Tuple<ChartData, RiderData, RiderData>>;
						if (setRiderAction != null)
						{
							setRiderAction.Execute(new Tuple<ChartData, RiderData, RiderData>(chartData, _cursors[chartData].Item1 as RiderData, _cursors[chartData].Item2 as RiderData));
							// Item3 records that the left cursor was MainRider1 when it was saved.
							// In that case both riders become the model's main riders again.
							if (_cursors[chartData].Item3)
							{
								toolModel.MainRider1 = (_cursors[chartData].Item1 as RiderData);
								toolModel.MainRider2 = (_cursors[chartData].Item2 as RiderData);
							}
						}
					}
					else
					{
						IActionBaseExt<Tuple<ChartData, CursorData, CursorData>> setCursorAction = ActionsRepository.Instance.GetIAction(typeof(SetCursorOnActiveChartAction)) as IActionBaseExt<Tuple<ChartData, CursorData, CursorData>>;
						if (setCursorAction != null)
						{
							setCursorAction.Execute(new Tuple<ChartData, CursorData, CursorData>(chartData, _cursors[chartData].Item1, _cursors[chartData].Item2));
						}
					}
				}
			}
			// When both cursors exist and a rider index is set, both cursors take that signal's
			// line colour. Otherwise ConnectedRidersMainActor is turned off.
			if (chartData.ChartVolatile.CursorRight != null && chartData.ChartVolatile.CursorLeft != null && chartData.ChartVolatile.RiderIndex.HasValue)
			{
				CursorData rightCursor = chartData.ChartVolatile.CursorRight;
				CursorData leftCursor = chartData.ChartVolatile.CursorLeft;
				Color color = chartData.SignalDisplayDataList[chartData.ChartVolatile.RiderIndex.Value].LineColor;
				leftCursor.Color = color;
				rightCursor.Color = color;
			}
			else
			{
				chartData.ChartVolatile.ConnectedRidersMainActor = false;
			}
		}

		/// <summary>
		/// A chart is visible only if it has at least one signal, and hidden charts are also
		/// collapsed. More than three visible charts switch to two columns. For example, 4 visible
		/// charts give 2 columns and 3 give 1.
		/// </summary>
		private void AdjustChartsVisibility(RecorderToolModel toolModel)
		{
			int visibleCount = 0;
			foreach (ChartData chartData in toolModel.DispData.ChartDataList.Values)
			{
				if (chartData.SignalDisplayDataList.Count > 0)
				{
					chartData.ChartVolatile.Visible = true;
					visibleCount++;
				}
				else
				{
					chartData.ChartVolatile.Visible = false;
					chartData.ChartVolatile.Expanded = false;
				}
			}
			if (visibleCount > 3)
			{
				toolModel.ColumnsCount = 2;
			}
			else
			{
				toolModel.ColumnsCount = 1;
			}
		}

		/// <summary>
		/// Reads the setup through RecordingSetups[SelectedTarget], not through
		/// CurrentRecordingSetup. Names are refreshed by UpdateSignalNameByUU before the axes are
		/// adjusted, so AdjustYAxis copies the updated names into new display entries.
		/// </summary>
		private void ProcessRecordedSignals(ChartData chartData, RecorderToolModel toolModel)
		{
			RecordingSetup recordingSetup = toolModel.RecordingSetups[toolModel.SelectedTarget];
			SignalsUtils signalsUtils = new SignalsUtils();
			if (recordingSetup.XAxisSignals != null && recordingSetup.XAxisSignals.ContainsKey(chartData.Index))
			{
				SignalSetup xAxisSignalSetup = recordingSetup.XAxisSignals[chartData.Index] as SignalSetup;
				signalsUtils.UpdateSignalNameByUU(xAxisSignalSetup, true);
			}
			if (toolModel.RecordingSetups[toolModel.SelectedTarget].SignalData.ContainsKey(chartData.Index) && toolModel.RecordingSetups[toolModel.SelectedTarget].SignalData[chartData.Index].Count > 0)
			{
				foreach (SignalSetup signalSetup in toolModel.RecordingSetups[toolModel.SelectedTarget].SignalData[chartData.Index])
				{
					signalsUtils.UpdateSignalNameByUU(signalSetup, true);
				}
			}
			AdjustXAxis(toolModel, chartData);
			AdjustYAxis(toolModel, chartData, chartData.Index);
		}

		/// <summary>
		/// Binds each signal configured for a chart to a display entry and to recorded data. With a
		/// null chart, the entries come from and go to UnShownSignalsList, under key chartIndx.
		/// </summary>
		private void AdjustYAxis(RecorderToolModel toolModel, ChartData chartData, int chartIndx)
		{
			int chartIndex = chartData?.Index ?? chartIndx;
			SignalsUtils signalsUtils = new SignalsUtils();
			if (toolModel.RecordingSetups[toolModel.SelectedTarget].SignalData.ContainsKey(chartIndex) && toolModel.RecordingSetups[toolModel.SelectedTarget].SignalData[chartIndex].Count > 0)
			{
				// An existing entry matches when it has no AnalysisModel, the same target axis
				// ref, and either the same metadata signal index and DeveloperID or the same PI
				// in/out type and VarOffset. The loop does not break, so the last matching entry
				// wins. When nothing matches, a new entry is built from the setup's name and
				// colour.
				foreach (SignalSetup signalSetup in toolModel.RecordingSetups[toolModel.SelectedTarget].SignalData[chartIndex])
				{
					SignalDisplayDataEx signalDisplayDataEx = null;
					bool isNewEntry = false;
					if (chartData != null)
					{
						foreach (SignalDisplayDataEx signalDisplayData in chartData.SignalDisplayDataList)
						{
							bool matchesMetaData = signalSetup.MetaData != null && signalDisplayData.SignalData.SignalMetaData != null && signalDisplayData.AnalysisModel == null && signalDisplayData.SignalData.SignalMetaData.SignalIndex == signalSetup.MetaData.SignalIndex && signalDisplayData.SignalData.DeveloperID == signalSetup.DeveloperID;
							bool matchesPIData = signalSetup.PIData != null && signalDisplayData.SignalData.PIData != null && signalDisplayData.AnalysisModel == null && signalSetup.PIData.InOutType == signalDisplayData.SignalData.PIData.InOutType && signalSetup.PIData.VarOffset == signalDisplayData.SignalData.PIData.VarOffset;
							if (signalDisplayData.SignalData != null && signalDisplayData.SignalData.AxisRef == signalsUtils.GetActualTargetAxisRef(signalSetup) && (matchesMetaData || matchesPIData))
							{
								signalDisplayDataEx = signalDisplayData;
							}
						}
						if (signalDisplayDataEx == null)
						{
							signalDisplayDataEx = new SignalDisplayDataEx();
							signalDisplayDataEx.ShowSignalName = true;
							signalDisplayDataEx.LineColor = signalSetup.LineColor;
							signalDisplayDataEx.Name = signalSetup.Name;
							isNewEntry = true;
						}
						UpdateSignalsNameByUU(toolModel, signalSetup, signalDisplayDataEx);
					}
					else
					{
						foreach (SignalDisplayDataEx unShownSignals in toolModel.DispData.UnShownSignalsList)
						{
							bool matchesMetaData = signalSetup.MetaData != null && unShownSignals.SignalData.SignalMetaData != null && unShownSignals.AnalysisModel == null && unShownSignals.SignalData.SignalMetaData.SignalIndex == signalSetup.MetaData.SignalIndex && unShownSignals.SignalData.DeveloperID == signalSetup.DeveloperID;
							bool matchesPIData = signalSetup.PIData != null && unShownSignals.SignalData.PIData != null && unShownSignals.AnalysisModel == null && signalSetup.PIData.InOutType == unShownSignals.SignalData.PIData.InOutType && signalSetup.PIData.VarOffset == unShownSignals.SignalData.PIData.VarOffset;
							if (unShownSignals.SignalData != null && unShownSignals.SignalData.AxisRef == signalsUtils.GetActualTargetAxisRef(signalSetup) && (matchesMetaData || matchesPIData))
							{
								signalDisplayDataEx = unShownSignals;
							}
						}
						if (signalDisplayDataEx == null)
						{
							signalDisplayDataEx = new SignalDisplayDataEx();
							signalDisplayDataEx.ShowSignalName = true;
							signalDisplayDataEx.LineColor = signalSetup.LineColor;
							signalDisplayDataEx.Name = signalSetup.Name;
							isNewEntry = true;
						}
						UpdateSignalsNameByUU(toolModel, signalSetup, signalDisplayDataEx);
					}
					// The first recorded signal with the same axis ref and the same metadata or PI
					// keys becomes the entry's data. It takes the entry's name and the setup's
					// axis ref.
					foreach (SignalData signalData in toolModel.DispData.RecordingData.SignalDataList)
					{
						if (signalData.AxisRef == signalsUtils.GetActualTargetAxisRef(signalSetup))
						{
							if ((signalData.SignalMetaData != null && signalSetup.MetaData != null && signalData.SignalMetaData.SignalIndex == signalSetup.MetaData.SignalIndex && signalData.DeveloperID == signalSetup.DeveloperID) || (signalData.PIData != null && signalSetup.PIData != null && signalData.PIData.InOutType == signalSetup.PIData.InOutType && signalData.PIData.VarOffset == signalSetup.PIData.VarOffset))
							{
								if (signalDisplayDataEx != null && signalDisplayDataEx.SignalData != signalData)
								{
									signalDisplayDataEx.SignalData = signalData;
								}
								if (signalData.SignalMetaData != null && (signalData.SignalMetaData.SignalIndex == 89 || signalData.SignalMetaData.SignalIndex == 90))
								{
									signalData.Name = signalDisplayDataEx.Name;
								}
								if (signalDisplayDataEx == null)
								{
									break;
								}
								signalDisplayDataEx.SignalData.Name = signalDisplayDataEx.Name;
								signalDisplayDataEx.SignalData.AxisRef = signalsUtils.GetActualTargetAxisRef(signalSetup);
								break;
							}
						}
					}
					// New entries are added only after binding. They are added even when no
					// recorded signal matched.
					if (isNewEntry)
					{
						if (chartData == null)
						{
							toolModel.DispData.UnShownSignalsList.Add(signalDisplayDataEx);
						}
						else
						{
							chartData.SignalDisplayDataList.Add(signalDisplayDataEx);
						}
					}
				}
			}
		}

		/// <summary>
		/// On the two drive controller target types, unit text is appended to the setup name.
		/// Indices 2, 3 and 5 get position units, indices 1, 8 and 105 get velocity units, and
		/// index 93 gets velocity units without a units type. Any other index keeps the name
		/// already set on the entry. For example, a setup named "Pos" with index 2 becomes "Pos "
		/// followed by the position unit text.
		/// </summary>
		private void UpdateSignalsNameByUU(RecorderToolModel toolModel, SignalSetup signalSetup, SignalDisplayDataEx signalDisplayData)
		{
			if (toolModel.SelectedTarget.TargetType == TargetType.DriveController || toolModel.SelectedTarget.TargetType == TargetType.DualChannelDriveController)
			{
				switch (signalSetup.MetaData.SignalIndex)
				{
				case 4:
				case 6:
				case 7:
					break;
				case 2:
				case 3:
				case 5:
				{
					string unitNameText = UU_Utils.GetUnitNameText(toolModel.DispData.RecordingData.PositionDisplayUnits, DispalyUnitsType.Position);
					signalDisplayData.Name = $"{signalSetup.Name} {unitNameText}";
					break;
				}
				case 1:
				case 8:
				case 105:
				{
					string unitNameText2 = UU_Utils.GetUnitNameText(toolModel.DispData.RecordingData.VelocityDisplayUnits, DispalyUnitsType.Velocity);
					signalDisplayData.Name = $"{signalSetup.Name} {unitNameText2}";
					break;
				}
				case 93:
				{
					string unitNameText3 = UU_Utils.GetUnitNameText(toolModel.DispData.RecordingData.VelocityDisplayUnits);
					signalDisplayData.Name = $"{signalSetup.Name} {unitNameText3}";
					break;
				}
				}
			}
		}

		/// <summary>
		/// Sets or clears a chart's X-axis signal. A clear first resets the axis name to the time
		/// label, which stays when no X-axis signal is configured.
		/// </summary>
		private void AdjustXAxis(RecorderToolModel toolModel, ChartData chartData)
		{
			int index = chartData.Index;
			RecordingSetup recordingSetup = toolModel.RecordingSetups[toolModel.SelectedTarget];
			if (recordingSetup.ClearRequired)
			{
				chartData.ChartPersistent.XAxisName = Resources.XAXIS_NAME_TIME;
			}
			if (recordingSetup.XAxisSignals == null || !recordingSetup.XAxisSignals.ContainsKey(index))
			{
				chartData.ChartPersistent.XAxisSignal = null;
				return;
			}
			if (recordingSetup.XAxisSignals[index] is SignalSetup)
			{
				SignalSetup xAxisSignalSetup = recordingSetup.XAxisSignals[index] as SignalSetup;
				if (xAxisSignalSetup != null)
				{
					SignalData signalData = toolModel.DispData.RecordingData.SignalDataList.FirstOrDefault((SignalData s) => s.AxisRef == new SignalsUtils().GetActualTargetAxisRef(xAxisSignalSetup) && ((s.SignalMetaData != null && xAxisSignalSetup.MetaData != null && s.SignalMetaData.SignalIndex == xAxisSignalSetup.MetaData.SignalIndex && s.DeveloperID == xAxisSignalSetup.DeveloperID) || (s.PIData != null && xAxisSignalSetup.PIData != null && s.PIData.InOutType == xAxisSignalSetup.PIData.InOutType && s.PIData.VarOffset == xAxisSignalSetup.PIData.VarOffset)));
					// The X axis signal of a chart with no signals of its own is not recorded.
					if (signalData == null)
					{
						chartData.ChartPersistent.XAxisSignal = null;
						return;
					}
					signalData.Name = xAxisSignalSetup.Name;
					// During auto-mode recording, when fewer samples than RecordingLength arrived
					// and an X-axis signal already exists, the new Y values are appended with X
					// continuing from the last X plus the resolution. For example, a last X of
					// 4.0, a resolution of 0.002 and three samples give 4.002, 4.004 and 4.006.
					// Otherwise the X-axis signal is replaced.
					if (IsAutoModeRecording(toolModel) && signalData.DataCollection.Count < recordingSetup.RecordingLength && chartData.ChartPersistent.XAxisSignal != null)
					{
						List<double> xValues = new List<double>();
						List<double> yValues = new List<double>();
						double resolution = toolModel.SelectedResolution.value;
						double nextX = chartData.ChartPersistent.XAxisSignal.DataCollection.GetX(chartData.ChartPersistent.XAxisSignal.DataCollection.Count - 1) + resolution;
						for (int i = 0; i < signalData.DataCollection.Count; i++)
						{
							xValues.Add(nextX);
							yValues.Add(signalData.DataCollection.GetY(i));
							nextX += resolution;
						}
						chartData.ChartPersistent.XAxisSignal.DataCollection.AppendData(xValues, yValues);
					}
					else
					{
						chartData.ChartPersistent.XAxisSignal = signalData;
						chartData.ChartPersistent.NotifyPropertyChanged("XAxisSignal");
					}
					chartData.ChartPersistent.XAxisName = signalData.Name;
					chartData.ChartPersistent.XBaseName = Resources.XBaseName_X;
					// The unit suffixes follow the same index groups as UpdateSignalsNameByUU. The
					// axis name is then refreshed to include them.
					if (toolModel.SelectedTarget.TargetType == TargetType.DriveController || toolModel.SelectedTarget.TargetType == TargetType.DualChannelDriveController)
					{
						switch (xAxisSignalSetup.MetaData.SignalIndex)
						{
						case 2:
						case 3:
						case 5:
						{
							string unitNameText = UU_Utils.GetUnitNameText(toolModel.DispData.RecordingData.PositionDisplayUnits, DispalyUnitsType.Position);
							signalData.Name = $"{xAxisSignalSetup.Name} {unitNameText}";
							break;
						}
						case 1:
						case 8:
						case 105:
						{
							string unitNameText2 = UU_Utils.GetUnitNameText(toolModel.DispData.RecordingData.VelocityDisplayUnits, DispalyUnitsType.Velocity);
							signalData.Name = $"{xAxisSignalSetup.Name} {unitNameText2}";
							break;
						}
						case 93:
						{
							string unitNameText3 = UU_Utils.GetUnitNameText(toolModel.DispData.RecordingData.VelocityDisplayUnits);
							signalData.Name = $"{xAxisSignalSetup.Name} {unitNameText3}";
							break;
						}
						case 4:
						case 6:
						case 7:
							break;
						}
						chartData.ChartPersistent.XAxisName = signalData.Name;
					}
				}
				else
				{
					chartData.ChartPersistent.XAxisSignal = null;
				}
			}
			else
			{
				chartData.ChartPersistent.XAxisSignal = null;
			}
		}

		/// <summary>
		/// Looks up a resource string keyed as the enum type name, an underscore and the member
		/// name, for example "TriggerMode_Automatic". ResourceManager.GetString returns null when
		/// there is no such key.
		/// </summary>
		private string GetDisplayName(Enum item)
		{
			Type type = item.GetType();
			return Resources.ResourceManager.GetString($"{type.Name}_{Enum.GetName(type, item)}");
		}

		/// <summary>
		/// Only signals whose metadata index is in this list reach the switch in
		/// AdjustValuesToUnits. A new case in that switch has no effect unless its index is also
		/// added here.
		/// </summary>
		private List<int> _signalsWithSpecialUnits = new List<int>
		{
			1,
			2,
			3,
			5,
			8,
			89,
			90,
			93,
			105,
			194,
			213
		};

		/// <summary>
		/// Replaces the data of each listed signal on drive controller targets. X values are kept,
		/// and Y values are scaled by the unit factor for that index. The data is replaced in
		/// place, so every call rescales the current values again.
		/// </summary>
		private void AdjustValuesToUnits(RecorderToolModel toolModel)
		{
			if (toolModel.SelectedTarget.TargetType == TargetType.DriveController || toolModel.SelectedTarget.TargetType == TargetType.DualChannelDriveController)
			{
				foreach (SignalData signalData in toolModel.DispData.RecordingData.SignalDataList.Where((SignalData s) => s.SignalMetaData != null && _signalsWithSpecialUnits.Contains(s.SignalMetaData.SignalIndex)))
				{
					List<double> xValues = new List<double>();
					List<double> yValues = new List<double>();
					// Velocity, position and volt indices divide by their factor, for example Y
					// 2000 with a factor of 1000 becomes 2. Index 194 takes the square root first,
					// so Y 16 with a volt factor of 2 becomes 2. Index 213 multiplies by its
					// current factor instead.
					switch (signalData.SignalMetaData.SignalIndex)
					{
					case 1:
					case 8:
					case 93:
					case 105:
						for (int j = 0; j < signalData.DataCollection.Count; j++)
						{
							xValues.Add(signalData.DataCollection.GetX(j));
							yValues.Add(signalData.DataCollection.GetY(j) / toolModel.DispData.RecordingData.VelocityUnitFactor);
						}
						break;
					case 2:
					case 3:
					case 5:
						for (int i = 0; i < signalData.DataCollection.Count; i++)
						{
							xValues.Add(signalData.DataCollection.GetX(i));
							yValues.Add(signalData.DataCollection.GetY(i) / toolModel.DispData.RecordingData.PositionUnitFactor);
						}
						break;
					case 89:
					case 90:
					{
						for (int l = 0; l < signalData.DataCollection.Count; l++)
						{
							xValues.Add(signalData.DataCollection.GetX(l));
							yValues.Add(signalData.DataCollection.GetY(l) / toolModel.DispData.RecordingData.VoltUnitFactor);
						}
						break;
					}
					case 194:
					{
						for (int m = 0; m < signalData.DataCollection.Count; m++)
						{
							xValues.Add(signalData.DataCollection.GetX(m));
							yValues.Add(Math.Sqrt(signalData.DataCollection.GetY(m)) / toolModel.DispData.RecordingData.VoltUnitFactor);
						}
						break;
					}
					case 213:
					{
						// When the factor is 1.0 SetData is skipped, so the data is left unchanged.
						if (toolModel.DispData.RecordingData.FilteredRMS_CurrentFactor != 1.0)
						{
							for (int n = 0; n < signalData.DataCollection.Count; n++)
							{
								xValues.Add(signalData.DataCollection.GetX(n));
								yValues.Add(signalData.DataCollection.GetY(n) * toolModel.DispData.RecordingData.FilteredRMS_CurrentFactor);
							}
						}
						else
							continue;
						break;
					}
					case 4:
					case 6:
					case 7:
						continue;
					}
					// The whole series is swapped for the newly built lists.
					signalData.DataCollection.SetData(xValues, yValues);
				}
			}
		}

		/// <summary>
		/// During auto- or normal-mode recording, the extended limits action runs with the current
		/// setup, and IsAuto is forced to false when the concrete type allows it. Otherwise the
		/// plain limits action runs. In both cases the visible X and Y ranges are then taken from
		/// the persisted ones.
		/// </summary>
		private void InitAdditionalDataAndLimits(ChartData chartData, RecorderToolModel toolModel)
		{
			if (IsAutoModeRecording(toolModel) || IsNormalModeRecording(toolModel))
			{
				IActionBaseExt<Tuple<ChartData, RecordingSetup>> setLimitsExtAction = ActionsRepository.GetInstance().GetIAction(typeof(SetChartDataLimitsExtAction)) as IActionBaseExt<Tuple<ChartData, RecordingSetup>>;
				if (setLimitsExtAction != null)
				{
					if (setLimitsExtAction is SetChartDataLimitsExtAction)
					{
						(setLimitsExtAction as SetChartDataLimitsExtAction).IsAuto = false;
					}
					setLimitsExtAction.Execute(new Tuple<ChartData, RecordingSetup>(chartData, toolModel.CurrentRecordingSetup));
				}
			}
			else
			{
				IActionBaseExt<ChartData> setLimitsAction = ActionsRepository.GetInstance().GetIAction(typeof(SetChartDataLimitsAction)) as IActionBaseExt<ChartData>;
				if (setLimitsAction != null)
				{
					setLimitsAction.Execute(chartData);
				}
			}
			chartData.ChartVolatile.XRange = chartData.ChartPersistent.XRange;
			chartData.ChartVolatile.YRange = chartData.ChartPersistent.YRange;
		}

		/// <summary>
		/// Clears one chart for a new recording. Cursors may be saved first, then the cursor state
		/// is dropped, signals no longer in the setup are removed, and the data of kept signals is
		/// emptied.
		/// </summary>
		private void ClearDisplaySignals(ChartData chartData, RecorderToolModel toolModel)
		{
			_cursors = new Dictionary<ChartData, Tuple<CursorData, CursorData, bool>>();
			int index = chartData.Index;
			if (toolModel.CurrentRecordingSetup.ClearRequired)
			{
				List<SignalDisplayDataEx> entriesToRemove = new List<SignalDisplayDataEx>();
				if (toolModel.CurrentRecordingSetup.TriggerSetup.TrigMode != TriggerMode.Automatic || !toolModel.SelectedTarget.IsInRecordingMode)
				{
					if (chartData.ChartVolatile.CursorLeft != null)
					{
						// Cursors are cloned before they are cleared so they can be restored after
						// new data arrives. They are not saved during an active Automatic-mode
						// recording. Item3 marks whether the left cursor was the main rider.
						_cursors.Add(chartData, new Tuple<CursorData, CursorData, bool>(chartData.ChartVolatile.CursorLeft.Clone() as CursorData, chartData.ChartVolatile.CursorRight.Clone() as CursorData, chartData.ChartVolatile.CursorLeft == toolModel.MainRider1));
					}
				}
				chartData.ChartVolatile.CursorLeft = null;
				chartData.ChartVolatile.CursorRight = null;
				chartData.ChartVolatile.HasMarkerCursor = false;
				chartData.ChartVolatile.RiderIndex = null;
				SignalsUtils signalsUtils = new SignalsUtils();
				// An entry is kept if its data matches one of this chart's setup signals by
				// DeveloperID, axis ref, and equal metadata or equal PI type and offset, and then
				// it takes the setup's name and colour. It is also kept if its name equals an
				// analysis setup's name. Entries without SignalData are always removed.
				foreach (SignalDisplayDataEx signalDisplayData in chartData.SignalDisplayDataList)
				{
					bool keep = false;
					if (signalDisplayData.SignalData != null)
					{
						if (toolModel.CurrentRecordingSetup.SignalData.ContainsKey(index))
						{
							SerializableList<SignalSetup> signalCollection = toolModel.CurrentRecordingSetup.SignalData[index];
							SignalSetup signalSetup = signalCollection.Where((SignalSetup s) => s.DeveloperID == signalDisplayData.SignalData.DeveloperID && signalsUtils.GetActualTargetAxisRef(s) == signalDisplayData.SignalData.AxisRef && ((s.MetaData != null && signalDisplayData.SignalData.SignalMetaData != null && s.MetaData.Equals(signalDisplayData.SignalData.SignalMetaData)) || (s.PIData != null && signalDisplayData.SignalData.PIData != null && s.PIData.InOutType == signalDisplayData.SignalData.PIData.InOutType && s.PIData.VarOffset == signalDisplayData.SignalData.PIData.VarOffset))).FirstOrDefault();
							if (signalSetup != null)
							{
								keep = true;
								signalDisplayData.Name = signalSetup.Name;
								signalDisplayData.LineColor = signalSetup.LineColor;
							}
						}
						if (!keep && toolModel.CurrentRecordingSetup.AnalysisSetupModels.ContainsKey(index))
						{
							SerializableList<AnalysisSetupModel> analysisSetupCollection = toolModel.CurrentRecordingSetup.AnalysisSetupModels[index];
							if (analysisSetupCollection.Any((AnalysisSetupModel s) => s.Name == signalDisplayData.Name))
							{
								keep = true;
							}
						}
					}
					if (!keep)
					{
						entriesToRemove.Add(signalDisplayData);
					}
					else
					{
						signalDisplayData.SignalData.DataCollection.Clear();
					}
				}
				// Removal happens after the loop, so the list is not changed while it is being
				// enumerated.
				foreach (SignalDisplayDataEx entry in entriesToRemove)
				{
					chartData.SignalDisplayDataList.Remove(entry);
				}
				chartData.ChartVolatile.XRange = chartData.ChartPersistent.XRange;
				chartData.ChartVolatile.YRange = chartData.ChartPersistent.YRange;
			}
		}

		/// <summary>
		/// Auto mode means Automatic triggering while the target is recording or an auto stop is in
		/// progress.
		/// </summary>
		private bool IsAutoModeRecording(RecorderToolModel toolModel)
		{
			bool isAutomaticTrigger = toolModel.CurrentRecordingSetup.TriggerSetup.TrigMode == TriggerMode.Automatic;
			bool isRecording = toolModel.SelectedTarget.IsInRecordingMode || toolModel.IsAutoOnStoping;
			if (!isAutomaticTrigger)
			{
				return false;
			}
			return isRecording;
		}

		/// <summary>
		/// True only for Normal triggering while the target is in recording mode. Unlike
		/// IsAutoModeRecording, an auto stop in progress does not count.
		/// </summary>
		private bool IsNormalModeRecording(RecorderToolModel toolModel)
		{
			bool isNormalTrigger = toolModel.CurrentRecordingSetup.TriggerSetup.TrigMode == TriggerMode.Normal;
			bool isInRecordingMode = toolModel.SelectedTarget.IsInRecordingMode;
			if (!isNormalTrigger)
			{
				return false;
			}
			return isInRecordingMode;
		}
	}
}
