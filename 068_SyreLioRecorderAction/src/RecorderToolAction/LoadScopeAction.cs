/*
 * Lets the user pick a saved recorder chart file and replaces the signals shown in the recorder
 * charts with that file's contents. Execute shows the dialog, checks the extension and that the
 * file exists, and runs the auto-clear-save action. It then clears the current signals and calls
 * LoadValues. LoadValues reads the file through ExportImportChart, moves chart settings and
 * signals into the model's charts, and rebuilds the recording and hidden-signal data. It then
 * reruns the stored analyses in dependency order and sets chart limits and the active chart. Any
 * exception during loading runs the clear-recorder-data action and is reported through
 * SendMessageAndLog.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Common.Logging;
using SyreLio.Communication.Base;
using SyreLio.Communication.Drive;
using SyreLio.Controller.Action;
using SyreLio.ErrorProcessing;
using SyreLio.Recorder.Action.Exceptions;
using SyreLio.Recorder.Action.Properties;
using SyreLio.Recorder.Model;
using SyreLio.Target.Model;
using SyreLio.Tools.Model;
using DraleLix.Common.EASComponents.Personality;

namespace SyreLio.Recorder.Action.RecorderToolAction
{
    public class LoadScopeAction : IActionBaseExt<RecorderToolModel>
    {
        private static readonly ILog log = LogManager.GetLogger(typeof (LoadScopeAction));

        /// <summary>
        /// Created on the first Execute and then reused, so filter and title are set only once.
        /// </summary>
        private OpenFileDialog _openFileDialog;
        private string _lastFolder;

        /// <summary>
        /// Analyses already run during the current LoadValues call. LoadValues creates a fresh list
        /// before the analysis pass, and both ProssecAnalysis and IsDependsOnAnalysis read it, so
        /// they only work after that point.
        /// </summary>
        private List<AnalysisModel> ProssecedAnalysis; 

        public void Execute()
        {
            
        }

        public void Execute(RecorderToolModel toolModel)
        {
            log.Debug("Inside LoadScopeAction.Execute");

            if (_openFileDialog == null)
            {
                _openFileDialog = GetOpenFileDialog(toolModel);
            }

            // Set again on every call from the model, so the dialog opens in the folder of the
            // last loaded file.
            _openFileDialog.InitialDirectory = toolModel.RecorderFolder;

            if (_openFileDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            // The dialog does not enforce its filter on typed names, so the chosen extension is
            // checked here against the filter patterns.
            if (!IsFileExtensionMatchesFilter(_openFileDialog))
            {
                log.Error("Invalid file type");
                ErrorDispatchingService.Instance.ShowErrorMessage(
                    SyreLio.ErrorProcessing.MessageCategoryEnum.InvalidDataOrValue, true, "loadScopeInvalidFileType",
                    string.Empty);
                return;
            }

            if (!string.IsNullOrEmpty(_openFileDialog.InitialDirectory))
            {
                _openFileDialog.InitialDirectory = null;
            }

            // Stored before the existence check, so the next dialog opens in this folder even if
            // loading then fails.
            toolModel.RecorderFolder = Path.GetDirectoryName(_openFileDialog.FileName);

            string pathFile = _openFileDialog.FileName;

            // Needed because the dialog is built with CheckFileExists and CheckPathExists turned
            // off.
            if (!File.Exists(pathFile))
            {
                SendMessageAndLog(Resources.Load_Scope_Action, Resources.Invalid_path_, null, true, false);
                return;
            }

            // Runs while the previously loaded signals are still in the charts, because
            // ClearDisplaySignals is called only after it.
            var autoClearSaveAction = ActionsRepository.Instance.GetIAction(typeof(AutoClearSaveScopeAction)) as IActionBaseExt<RecorderToolModel>;
            if (autoClearSaveAction != null)
            {
                autoClearSaveAction.Execute(toolModel);
            }

            ClearDisplaySignals(toolModel);

            try
            {
                LoadValues(toolModel, pathFile);
                ChartsUtils.AdjustAxesWidth(toolModel);
            }
            catch (Exception ex)
            {
                var clearAction = ActionsRepository.Instance.GetIAction(typeof (ClearRecorderDataAction)) as IActionBaseExt<RecorderToolModel>;
                if (clearAction != null)
                {
                    clearAction.Execute(toolModel);
                }

                // IO and SpecifiedMessageException errors show their exception text and override
                // the details. Any other exception is only logged with an empty user text.
                if (ex is IOException)
                {
                    SendMessageAndLog(Resources.Load_Scope_Action, null, ex, true, true);
                }
                else if (ex is SpecifiedMessageException)
                {
                    SendMessageAndLog(Resources.Load_Scope_Action, null, ex, true, true);
                }
                else
                {
                    SendMessageAndLog(Resources.Load_Scope_Action, null, ex, false, false);
                }
            }
        }

        /// <summary>
        /// Filter strings alternate description and pattern, so the odd indexes hold patterns.
        /// Pattern "*.abc" splits on '*' into "" and ".abc", and ".abc" is compared with the file's
        /// extension. The comparison is case-sensitive, so ".ABC" does not match. Only the text
        /// between the first and second '*' of each pattern is used.
        /// </summary>
        private bool IsFileExtensionMatchesFilter(OpenFileDialog openFileDialog)
        {
            var extenstion = Path.GetExtension(openFileDialog.FileName);
            var filterStrings = openFileDialog.Filter.Split('|');
            for (int i = 1; i < filterStrings.Length; i = i + 2)
            {
                var filterString = filterStrings[i];
                if (filterString.Split('*')[1].Equals(extenstion))
                {
                    return true;
                }
            }
            return false;
        }

		/// <summary>
		/// Public so LoadScopeActionEx can load a known path without the dialog. If LoadSavedChart
		/// returns false, it returns without touching the model.
		/// </summary>
		public void LoadValues(RecorderToolModel toolModel, string pathFile)
		{
			var exportImpoert = new ExportImportChart("", "Recorder") { FileName = pathFile, ToolModel = toolModel };

			if (!exportImpoert.LoadSavedChart())
			{
				return;
			}

			toolModel.DispData.RecordingProperties = exportImpoert.RecordingProperties;
			toolModel.DispData.RecordingFileProperties = exportImpoert.FileProperties;

			// DateTime.MinValue is taken to mean the file stored no creation time, so the file
			// system's creation time is used instead.
			if (toolModel.DispData.RecordingFileProperties.CreationTime.Equals(DateTime.MinValue))
			{
				toolModel.DispData.RecordingFileProperties.CreationTime = File.GetCreationTime(pathFile);
			}

			// The view state is reset before the charts are refilled, so the reset does not act on
			// the new signals.
			var resetViewAction = ActionsRepository.Instance.GetIAction(typeof (ResetViewStateAction)) as IActionBaseExt<RecorderToolModel>;
			if (resetViewAction != null)
			{
				resetViewAction.Execute(toolModel);
			}
			// Only non-negative keys are copied, and each must already exist in the model's
			// ChartDataList. SignalCapacity is the point count of the chart's first imported
			// signal.
			foreach (int key in exportImpoert.ChartDataList.Keys)
			{
				if (key > -1)
				{
					ChartData chartData = toolModel.DispData.ChartDataList[key];
					chartData.ChartPersistent = exportImpoert.ChartDataList[key].ChartPersistent;
                    // After the handover, the imported chart settings object is referenced only by
                    // the model's chart.
                    exportImpoert.ChartDataList[key].ChartPersistent = null;
                    chartData.SignalCapacity = exportImpoert.ChartDataList[key].SignalDisplayDataList[0].SignalData.DataCollection.Count;

					var list = exportImpoert.ChartDataList[key].SignalDisplayDataList;
					foreach (var signalDisplayData in list)
					{
						chartData.SignalDisplayDataList.Add(signalDisplayData);
					}
					// Emptying the import list after copying leaves each signal display object
					// held only by the model's chart.
					while (exportImpoert.ChartDataList[key].SignalDisplayDataList.Count > 0)
					{
						exportImpoert.ChartDataList[key].SignalDisplayDataList.RemoveAt(0);
					}
				}
			}

			toolModel.DispData.RecordingData = new RecordingData
			{
				SignalDataList = exportImpoert.LoadedSignals
			};

			// Signals stored in the file but not placed on any chart are wrapped so they can be
			// listed for the user to add later.
			toolModel.DispData.UnShownSignalsList = new List<SignalDisplayDataEx>();
			foreach (SignalData signal in exportImpoert.UnShownSignals)
			{
				toolModel.DispData.UnShownSignalsList.Add(new SignalDisplayDataEx { Name = signal.Name, SignalData = signal });
			}

			// Must run before SetChartDataLimits, which picks the active chart by visibility.
			AdjustChartsVisibility(toolModel);

            ProssecedAnalysis = new List<AnalysisModel>();
		    foreach (var analysisModel in toolModel.DispData.RecordingData.AnalysisSignalChartDataList)
		    {
                // Skips analyses that already ran as a dependency of an earlier one in this list.
                if (!ProssecedAnalysis.Contains(analysisModel))
                    ProssecAnalysis(toolModel, analysisModel);
            }

            SetChartDataLimits(toolModel);
            
            // Only the part after the last backslash is shown, so "C:\data\run1.xyz" gives
            // "run1.xyz". The tooltip keeps the full path.
            toolModel.ExtraInfo = exportImpoert.FileName.Substring(exportImpoert.FileName.LastIndexOf('\\') + 1);
            toolModel.ExtraInfoTooltip = exportImpoert.FileName;
		}

        /// <summary>
        /// Runs the analysis after running every analysis it depends on first, recursing through
        /// ProssecAnalysis. It then points each chart's first signal tied to this analysis at the
        /// result and names the result after the analysis. The analysis is marked processed even
        /// when no action exists for its type.
        /// </summary>
        private void ProssecAnalysis(RecorderToolModel toolModel, AnalysisModel analysisModel)
        {
            var analysisAction = new AnalysisUtils().GetAnalysisActionByType(analysisModel.Type);
            if (analysisAction != null)
            {
                AnalysisModel dependedAnalysisModel;
                // Each call returns only the first unresolved dependency. After that dependency is
                // processed, the next call copies its data into the input and moves on, until no
                // dependencies remain.
                while (IsDependsOnAnalysis(toolModel, analysisModel, out dependedAnalysisModel))
                {
                    ProssecAnalysis(toolModel, dependedAnalysisModel);
                }
 
                analysisAction.Execute(analysisModel);
                
                foreach (var chartData in toolModel.DispData.ChartDataList.Values)
                {
                    foreach (var signalDisplayDataEx in chartData.SignalDisplayDataList)
                    {
                        // Only the first matching signal in each chart is replaced, because of the
                        // break.
                        if (signalDisplayDataEx.AnalysisModel != analysisModel) continue;
                        signalDisplayDataEx.SignalData = analysisModel.ResultSignal;
                        break;
                    }
                }
                // The result's metadata is replaced by a new object that carries only the analysis
                // name.
                analysisModel.ResultSignal.SignalMetaData = new SignalMetaData();
                analysisModel.ResultSignal.SignalMetaData.Name = analysisModel.Name;
                analysisModel.ResultSignal.Name = analysisModel.Name;
              
                
            }
            ProssecedAnalysis.Add(analysisModel);
        }

        /// <summary>
        /// An input signal with no data points is treated as the result of another analysis whose
        /// name equals the trimmed signal name. If that analysis is already processed, its X values
        /// and result Y values are copied into the input, and this analysis gets a copy of its X
        /// values. Otherwise it is returned as the pending dependency. Example: B has an empty
        /// input named "A " and A is not processed, so A is returned. Once A has run, the next call
        /// fills the input and returns false.
        /// </summary>
        private bool IsDependsOnAnalysis(RecorderToolModel toolModel, AnalysisModel analysisModel, out AnalysisModel dependedAnalysisModel)
        {
            foreach (SignalData signal in analysisModel.CollectionOne)
            {
                if (signal.DataCollection.Count == 0)
                {
                    AnalysisModel dependedAnalysiModel = toolModel.DispData.RecordingData.AnalysisSignalChartDataList.Find(x => x.Name == signal.Name.Trim());
                    if (ProssecedAnalysis.Contains(dependedAnalysiModel))
                    {
                        signal.DataCollection.SetData(dependedAnalysiModel.XValues, dependedAnalysiModel.ResultSignal.DataCollection.GetYList());
                        analysisModel.XValues = new List<double>(dependedAnalysiModel.XValues);
                    }
                    else
                    {
                        dependedAnalysisModel = dependedAnalysiModel;
                        return true;
                    }

                }
            }
            // Same resolution for the second input collection. It runs only after every empty
            // input in CollectionOne is resolved.
            foreach (SignalData signal in analysisModel.CollectionTwo)
            {
                if (signal.DataCollection.Count == 0)
                {
                    AnalysisModel dependedAnalysiModel = toolModel.DispData.RecordingData.AnalysisSignalChartDataList.Find(x => x.Name == signal.Name.Trim());
                    if (ProssecedAnalysis.Contains(dependedAnalysiModel))
                    {
                        signal.DataCollection.SetData(dependedAnalysiModel.XValues, dependedAnalysiModel.ResultSignal.DataCollection.GetYList());
                        analysisModel.XValues = new List<double>(dependedAnalysiModel.XValues);
                    }
                    else
                    {
                        dependedAnalysisModel = dependedAnalysiModel;
                        return true;
                    }
                }
            }
            dependedAnalysisModel = null;
            return false;
        }

        /// <summary>
        /// While the current active chart is hidden, the first visible chart met in key order
        /// becomes active, and later charts no longer replace it.
        /// </summary>
        private void SetChartDataLimits(RecorderToolModel toolModel)
        {
            foreach (int key in toolModel.DispData.ChartDataList.Keys)
            {
                ChartData chartData = toolModel.DispData.ChartDataList[key];
                InitAdditionalDataAndLimits(chartData);
                if (!toolModel.DispData.ChartDataList[toolModel.ActiveNumChart].ChartVolatile.Visible && chartData.ChartVolatile.Visible)
                {
                    toolModel.ActiveNumChart = key;
                }
            }
        }

        /// <summary>
        /// Protected and static so LoadScopeActionEx can clear before its own load. Cursors, rider
        /// and X-axis signal are reset too, so nothing points into the old data.
        /// </summary>
        protected static void ClearDisplaySignals(RecorderToolModel toolModel)
        {
            foreach (ChartData chartData in toolModel.DispData.ChartDataList.Values)
            {
                chartData.ChartVolatile.HasMarkerCursor = false;
                chartData.ChartVolatile.RiderIndex = null;
                chartData.ChartVolatile.CursorLeft = null;
                chartData.ChartVolatile.CursorRight = null;
                while (chartData.SignalDisplayDataList.Count > 0)
                {
                    chartData.SignalDisplayDataList.RemoveAt(chartData.SignalDisplayDataList.Count - 1);
                }
                chartData.ChartPersistent.XAxisSignal = null;
            }
        }

        /// <summary>
        /// Limits are computed only for charts that have signals. Empty charts keep their previous
        /// limits.
        /// </summary>
        private void InitAdditionalDataAndLimits(ChartData chartData)
        {
            if (chartData.SignalDisplayDataList != null && chartData.SignalDisplayDataList.Count > 0)
            {
                var setChartDataLimitsAction = ActionsRepository.GetInstance().GetIAction(typeof(SetChartDataLimitsAction)) as IActionBaseExt<ChartData>;
                if (setChartDataLimitsAction != null)
                {
                    setChartDataLimitsAction.Execute(chartData);
                }
            }
        }

        /// <summary>
        /// A chart is visible only if it received signals. With more than three visible charts the
        /// layout uses two columns, so 4 charts give 2 columns and 3 charts give 1.
        /// </summary>
        private void AdjustChartsVisibility(RecorderToolModel toolModel)
        {
            int count = 0;
            foreach (ChartData chartData in toolModel.DispData.ChartDataList.Values)
            {
                if (chartData.SignalDisplayDataList.Count > 0)
                {
                    chartData.ChartVolatile.Visible = true;
                    ++count;
                }
                else
                {
                    //NationalInstruments.Controls.Graph hides the expanded chart and this doesn't show it when another signal is added. 
                    chartData.ChartVolatile.Visible = false;
                    chartData.ChartVolatile.Expanded = false;
                }
            }

            if (count > 3)
            {
                toolModel.ColumnsCount = 2;
            }
            else
            {
                toolModel.ColumnsCount = 1;
            }
        }

        /// <summary>
        /// Existence checks are off here and done in Execute instead.
        /// </summary>
        private OpenFileDialog GetOpenFileDialog(RecorderToolModel toolModel)
        {
            return new OpenFileDialog()
            {
                Filter = Resources.Recorder_Filter_File_Load,
                Title = Resources.Load_Scope_Title,
                DefaultExt = ".GallerexWS",
                AddExtension = true,
                CheckFileExists = false,
                CheckPathExists = false,
                RestoreDirectory = false
            };
        }

        /// <summary>
        /// A null text concatenates as empty in C#. With text null, showException true and
        /// ex.Message "Access denied", the message is " Access denied". The error message object is
        /// borrowed from the factory and handed back after it is shown.
        /// </summary>
        private void SendMessageAndLog(string caption, string text, Exception ex, bool ovverideDetails, bool showException)
        {
            log.Error(caption + text, ex);
            InternalErrorMessage iErrorMessage = InternalErrorMessageFactory.Instance.BorrowErrorMessage(
                    MessageCategoryEnum.InvalidDataOrValue,
                    true, "loadScopeGeneral",
                    text + ((showException && ex != null) ? (" " + ex.Message) : string.Empty));
            if (ovverideDetails)
            {
                iErrorMessage.DetailsMessage = text + ((showException && ex != null) ? (" " + ex.Message) : string.Empty);
            }
            ErrorDispatchingService.Instance.ShowErrorMessage(iErrorMessage, null, false);
            InternalErrorMessageFactory.Instance.ReturnErrorMessage(iErrorMessage);
        }
    }
}
