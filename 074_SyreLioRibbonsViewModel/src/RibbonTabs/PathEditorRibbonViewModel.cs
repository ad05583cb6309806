/*
 * Provides the ribbon tab for the path editor tool. It forwards sheet creation and file saving to
 * a PathEditorToolViewModel and exports its data in two formats. Setting ToolModel is what
 * connects the tab: it stores the tool model and moves the IsRunning-changed subscription to the
 * new runtime model, so the can-execute states refresh whenever the simulation starts or stops.
 * Export to script manager checks the simulation table, asks for a path, and writes a
 * GmasScriptModel in which each row's motion command can be preceded by per-axis wait commands.
 * Save to EDV takes the per-axis position, velocity, acceleration and jerk chart data, builds a
 * RecordingDataModel with one shared time signal and four charts, and writes it with
 * SaveRecording.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Input;
using System.Drawing;
using GalaSoft.MvvmLight.Command;
using log4net;
using SyreLio.Communication.GMAS.GMASScriptManager;
using SyreLio.Core.Model;
using SyreLio.Core.UI.WPF;
using SyreLio.ErrorProcessing;
using SyreLio.GmasScriptManager.Model;
using SyreLio.GmasScriptManager.Model.Commands;
using SyreLio.PathEditor.Model;
using SyreLio.PathEditor.ViewModel;
using SyreLio.PathEditor.ViewModel.Commands;
using SyreLio.Recorder.Model;
using SyreLio.Ribbons.Core.ViewModel;
using SyreLio.Ribbons.ViewModel.Properties;
using SyreLio.View.Model.TableEditor;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using DraleLix.Common.EASComponents.Recording;
using DraleLix.GMAS.MMCLibDotNET;

namespace SyreLio.Ribbons.ViewModel.RibbonTabs
{
    /// <summary>
    /// Implementation of path editor ribbon
    /// </summary>
    public class PathEditorRibbonViewModel : RibbonViewModelBase, IToolRibbonTab
    {
        #region private members
        /// <summary>
        /// Shared by all instances; only the two export methods write to it, and only on failure.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(PathEditorRibbonViewModel));
        /// <summary>
        /// Inner command that does the save-as work; SaveASFileCommand only binds it to the ribbon,
        /// passing the current ToolModel as its parameter.
        /// </summary>
        private CommandImpl _saveAsFileCommand;
        /// <summary>
        /// Inner command behind SaveFileCommand, used the same way as _saveAsFileCommand.
        /// </summary>
        private CommandImpl _saveFileCommand;
        /// <summary>
        /// simulation tool model
        /// </summary>
        private PathEditorToolViewModel _toolModel;

        #endregion
        /// <summary>
        /// Gets or sets the RelayCommand SaveASFileCommand which saves the file under a new name.
        /// </summary>
        public RelayCommand SaveASFileCommand { get; set; }

        /// <summary>
        /// Gets or sets the RelayCommand SaveFileCommand which saves the file.
        /// </summary>
        public RelayCommand SaveFileCommand { get; set; }

        /// <summary>
        /// Command to create new sheet 
        /// </summary>
        public RelayCommand<TableTypeEnum> CreateNewSheetComamnd { get; set; }
        /// <summary>
        /// Command to export to script manager 
        /// </summary>
        public RelayCommand ExportToScriptManagerCommand { get; set; }
        /// <summary>
        /// Command to save to EDV 
        /// </summary>
        public RelayCommand SaveToEDVCommand { get; set; }

        /// <summary>
        /// Fixed help key for this tab, the same for every tool model.
        /// </summary>
        public override string HelpKey
        {
            get { return "EASII_Infrastructure_Ribbon_PathEditorTab"; }
        }

        #region ctor

        /// <summary>
        /// ctor
        /// </summary>
        public PathEditorRibbonViewModel()
        {
            // Every command except ExportToScriptManagerCommand gets a can-execute delegate. A
            // RelayCommand built without one always reports it can execute, so the export button
            // stays enabled even while the simulation runs.
            CreateNewSheetComamnd = new RelayCommand<TableTypeEnum>(OnCreatingNewSheetCmd, OnCreatingNewSheetCmdCanExec);
            SaveASFileCommand = new RelayCommand(SaveAsFileExec, SaveAsFileCanExec);
            // The relay commands read these fields only when invoked, so creating the field after
            // its relay command in this constructor is fine.
            _saveAsFileCommand = new SaveAsPathEditorFile();

            SaveFileCommand = new RelayCommand(SaveFileExec, SaveFileCanExec);
            _saveFileCommand = new SavePathEditorFile();

            ExportToScriptManagerCommand = new RelayCommand(ExportToScriptManagerCommandExec);
            SaveToEDVCommand = new RelayCommand(SaveToEDVCommandExec, SaveToEDVCommandCanExec);
        }
        #endregion

        #region command methods
        /// <summary>
        /// command to perform create sheet in tool model
        /// </summary>
        /// <param name="sheetType">type of sheet to create</param>
        private void OnCreatingNewSheetCmd(TableTypeEnum sheetType)
        {
            // Passes the sheet type on to the tool model's own command. This method does no null
            // check of its own; the paired can-exec method returns false while _toolModel is null.
            _toolModel.CreateNewSheetComamnd.Execute(sheetType);
        }

        /// <summary>
        /// command to verify if the command can execute
        /// </summary>
        /// <param name="obj">type of sheet to create</param>
        /// <returns>true if can execute</returns>
        private bool OnCreatingNewSheetCmdCanExec(TableTypeEnum obj)
        {
            // Each link of the chain is checked before IsRunning is read, so an unset or
            // non-path-editor ToolModel disables the command instead of throwing. The sheet type
            // argument plays no part in the decision.
            if (_toolModel != null && _toolModel.PathSimulationViewModel != null && _toolModel.PathSimulationViewModel.RuntimeModel != null)
            {
                if (_toolModel.PathSimulationViewModel.RuntimeModel.IsRunning == IsRunningState.NotRunning)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// CanExecute is checked again before Execute, so a direct call that skips the button's
        /// enabled state still has to pass the inner command's rule.
        /// </summary>
        private void SaveAsFileExec()
        {
            if (_saveAsFileCommand.CanExecute(ToolModel))
            {
                _saveAsFileCommand.Execute(ToolModel);
            }
        }

        /// <summary>
        /// Ties the button's enabled state to the inner command's rule for the current ToolModel.
        /// </summary>
        private bool SaveAsFileCanExec()
        {
            return _saveAsFileCommand.CanExecute(ToolModel);
        }

        /// <summary>
        /// Same guard pattern as SaveAsFileExec, applied to the plain save command.
        /// </summary>
        private void SaveFileExec()
        {
            if (_saveFileCommand.CanExecute(ToolModel))
            {
                _saveFileCommand.Execute(ToolModel);
            }
        }

        /// <summary>
        /// Enabled state comes from the inner save command's rule for the current ToolModel.
        /// </summary>
        private bool SaveFileCanExec()
        {
            return _saveFileCommand.CanExecute(ToolModel);
        }
        #endregion

        #region ToolModel

        /// <summary>
        /// Gets or sets tool model
        /// </summary>
        public SyreLio.Tools.Model.IToolModel ToolModel
        {
            get
            {
                return _toolModel;
            }
            set
            {
                // The handler is removed from the previous runtime model before the field is
                // replaced. Without this, the old model would keep triggering requeries after the
                // tool switches.
                if (_toolModel != null && _toolModel.PathSimulationViewModel != null)
                {
                    _toolModel.PathSimulationViewModel.RuntimeModel.OnIsRunningChangedEvent -= RuntimeModel_OnIsRunningChangedEvent;
                }

                // The `as` cast leaves _toolModel null for any IToolModel that is not a
                // PathEditorToolViewModel, and every can-exec method then returns false.
                _toolModel = value as PathEditorToolViewModel;

                if (_toolModel != null && _toolModel.PathSimulationViewModel != null)
                {
                    // Subscribes the new runtime model, so changes to its running state reach
                    // RuntimeModel_OnIsRunningChangedEvent.
                    _toolModel.PathSimulationViewModel.RuntimeModel.OnIsRunningChangedEvent += RuntimeModel_OnIsRunningChangedEvent;
                }
                // Raised after the subscription is swapped, so bindings see the new model with its
                // event already wired.
                OnPropertyChanged("ToolModel");
            }
        }
        #endregion

        /// <summary>
        /// Export to script manager command
        /// </summary>
        private void ExportToScriptManagerCommandExec()
        {
            // Validation, the file dialog and the script building all run inside one try block.
            // Any exception along the way is logged with whatever path was chosen (empty if it
            // fails before the dialog) and shown as ExportToScriptManagerFaild.
            var vm = _toolModel.PathSimulationViewModel;
            var pathSimUtils = new PathSimulationUtils();
            string path = "";
            try
            {
                // The validator shows its own error message, so this method just stops.
                if (!ValidateSimulationTableBeforeExport(vm.TableModel.TableRows))
                {
                    return;
                }
                // Only the table name's extension is stripped to seed the dialog, e.g. a Name of
                // "Path1.tbl" suggests "Path1".
                var fileName = vm.TableModel.Name;
                if (!string.IsNullOrEmpty(fileName))
                {
                    fileName = Path.GetFileNameWithoutExtension(fileName);
                }
                // An empty result means the dialog was not confirmed, and nothing is built or
                // written.
                path = OpenSaveScriptFileDialog(fileName);
                
                if (!string.IsNullOrEmpty(path))
                {
                    var scriptModel = new GmasScriptModel();
                    scriptModel.SubscribeToEvents = false;

                    scriptModel.CommandList = new BetterObservableCollection<ScriptCommand>();
                    // Start Index of the row range covered by the next wait. It moves to a wait
                    // row's Index only when that wait actually adds commands, so a wait with an
                    // empty range leaves the start where it was.
                    var waitFromIndex = 0;
                    foreach (PathSimulationTableRowModel row in vm.TableModel.TableRows)
                    {
                        if (row.MotionCommand != null)
                        {
                            // IsCommented is copied from the row's Comment flag. Commented rows
                            // are still appended below, marked as commented, and their Wait flag
                            // is not acted on.
                            row.MotionCommand.IsCommented = row.Comment;
                            if (row.Comment)// add comment command 
                            {
                                row.MotionCommand.IsCommented = true;
                            }
                            else if (row.Wait) // add wait command 
                            {
                                // The rows for a wait run from the last wait point up to, but not
                                // including, the current row. One wait is added for each distinct
                                // axis they target, and then the wait row's own command is added.
                                // The range is chosen by Index, so it can also take in commented
                                // rows. Rows with no command are left out of the range.
                                var rowsForWait = vm.TableModel.TableRows.Where(r => r.Index >= waitFromIndex &&
                                                                                     r.Index < row.Index &&
                                                                                     (r as SyreLio.PathEditor.Model.PathSimulationTableRowModel).MotionCommand != null);
                                // Example: rows 0 (X), 1 (Y) and 2 (X), then row 3 with Wait. The
                                // range 0–2 gives the distinct targets X and Y, so two waits are
                                // added before row 3's command and waitFromIndex becomes 3. A
                                // later wait at row 6 then covers rows 3–5, which includes row 3
                                // itself.
                                if (rowsForWait != null && rowsForWait.Count() > 0)
                                {
                                    // Distinct relies on ScriptTargetModel's own equality. Targets
                                    // keep the order in which they first appear, so the waits
                                    // follow the table order.
                                    var targetsForWait = rowsForWait.Select(x => (x as SyreLio.PathEditor.Model.PathSimulationTableRowModel).MotionCommand.AxisTarget).Distinct();
                                    AddWaitCommandForTargets(scriptModel, targetsForWait);
                                    waitFromIndex = row.Index;
                                }
                            }
                            scriptModel.CommandList.Add(row.MotionCommand);
                        }
                    }
                    // Written once, after every row has been processed. An exception before this
                    // line leaves no file at the path.
                    CommonFunctions.SaveScriptModelToFile(path, scriptModel);
                }
            }
            catch (Exception ex)
            {
                log.Error(string.Format("Fail to ExportToScriptManager in path {0}", path), ex);
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "ExportToScriptManagerFaild", ex.Message);
            }
        }

        /// <summary>
        /// validate simulation table
        /// </summary>
        /// <param name="rows">table rows to validate</param>
        /// <returns>true if table is valid</returns>
        private bool ValidateSimulationTableBeforeExport(IList<TableRowModel> rows)
        {
            // Rows flagged as Comment skip both checks but do not count as exportable. A table
            // that holds only commented rows therefore fails with NoTableRows_Export.
            var hasRowToExport = false;
            // The foreach casts each row to PathSimulationTableRowModel. A row of another type
            // throws, and the caller's catch handles it.
            foreach (PathSimulationTableRowModel item in rows)
            {
                // validate that the target axis was set
                if (item.Target == null)
                {
                    if (item.Comment)
                        continue;
                    // Checking stops at the first invalid row, and its Index is passed as the
                    // message argument.
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "NoTargetInRow_Export", item.Index.ToString());
                    return false;
                }

                // validate that the motion command was set
                if (item.MotionCommand == null)
                {
                    if (item.Comment)
                        continue;
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "NoMotionCommandInRow_Export", item.Index.ToString());
                    return false;
                }
                // Set only for rows that passed both checks.
                hasRowToExport = true;
            }

            if (!hasRowToExport)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "NoTableRows_Export");
                return false;
            }
            return true;
        }

        /// <summary>
        /// add wait command for each target
        /// </summary>
        /// <param name="scriptModel">gmas script model</param>
        /// <param name="targetsForWait">targets for wait command</param>
        private void AddWaitCommandForTargets(GmasScriptModel scriptModel, IEnumerable<ScriptTargetModel> targetsForWait)
        {
            // Each target gets its own wait command, built from Clone() of the WaitStateCommand
            // held by MaestroScriptCommands.Instance, with AxisTarget set to that target.
            foreach (ScriptTargetModel target in targetsForWait.Distinct())
            {
                var waitCmd = (MaestroScriptCommands.Instance.WaitStateCommand.Clone() as WaitStateCommand);
                waitCmd.AxisTarget = target;

                // The axis property, if the command has one, is given a ListItemModel that wraps
                // the target and shows its Name.
                var axisProp = waitCmd.PropertyList.FirstOrDefault(x => x is AxisPropItem);
                if (axisProp != null)
                {
                    var val = new ListItemModel() { Value = target, DisplayName = target.Name };
                    axisProp.SetValue(val);
                }

                // A group target waits on MC_STATE_GROUP.MC_MOVING_GROUP, wrapped in a
                // ListItemModel. A single axis waits on MC_STATE_SINGLE.MC_MOVING, set directly.
                // Each case uses its own property key.
                if (target.IsGroup)
                {
                    waitCmd.PropertyList["WaitedPLCStateMultiple"] = new ListItemModel() { Value = MC_STATE_GROUP.MC_MOVING_GROUP };
                }
                else
                {
                    waitCmd.PropertyList["WaitedPLCStateSingle"] = MC_STATE_SINGLE.MC_MOVING;
                }

                // Waits are appended before the caller adds the wait row's own motion command.
                scriptModel.CommandList.Add(waitCmd);
            }
        }

        /// <summary>
        /// command to save to EDV
        /// </summary>
        private void SaveToEDVCommandExec()
        {
            string path = "";
            try
            {
                // Needs at least one recorder tab whose chart data is initialized. Only the first
                // tab is checked here, although the loop below reads one tab per axis by index.
                if (_toolModel.SelectedMaestroTab.AxesRecorderTabs.Count < 1 || !_toolModel.SelectedMaestroTab.AxesRecorderTabs[0].ChartData.IsInitialized)
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "NoRecordingData");
                    return;
                }

                SaveFileDialog dialog = GetEdvSaveFileDialog(_toolModel.RecorderModel);
                DialogResult result = dialog.ShowDialog();
                // Any result other than OK cancels the save without a message.
                if (result != DialogResult.OK)
                {
                    return;
                }

                // The chosen folder is stored on the recorder model before the directory check
                // below, so it is kept even if the save then stops.
                _toolModel.RecorderModel.RecorderFolder = Path.GetDirectoryName(dialog.FileName);

                path = dialog.FileName;
                // Check whether the Directory of the current file in the path exists, in case any error happen during the creation.
                string directory = Path.GetDirectoryName(path);
                // The dialog allows paths that do not exist (CheckPathExists is false), so a
                // missing folder is caught here and the method returns without a message.
                if (directory != null && !Directory.Exists(directory))
                {
                    return;
                }

                var recordingDataModel = new RecordingDataModel();
                recordingDataModel.FileProperties = new FileProperties();
                recordingDataModel.FileProperties.CreationTime = DateTime.Now;
                recordingDataModel.FileProperties.LastUpdate = DateTime.Now;

                recordingDataModel.RecordingProperties = new RecordingProperties();
                // Sampling time is CycleTime scaled by 1e-6, e.g. a CycleTime of 1000 gives 0.001.
                recordingDataModel.RecordingProperties.SamplingTime = _toolModel.SelectedTarget.Parameters.CycleTime * 1e-6;

                var gapIndex = (_toolModel.SelectedMaestroTab.Settings as PathSimulGeneralSettingsModel).SelectedResolutionIndex;
                // Resolution is the GAP list entry at the selected index multiplied by the
                // sampling time. For example, a GAP of 4 with a sampling time of 0.001 gives
                // 0.004.
                recordingDataModel.RecordingProperties.Resolution = EASApplicationContext.Instance.DefaultSettingsModel.RecorderGeneralSettings.RecorderGAPsList[gapIndex] * recordingDataModel.RecordingProperties.SamplingTime;


                // All signals go into one SignalsDataCollection with ID 1, which holds a
                // dictionary keyed by signal ID. signalID is the single counter that numbers both
                // the data and the names.
                recordingDataModel.SignalsNameList = new Dictionary<int, string>();
                recordingDataModel.SignalsDataCollections = new List<SignalsDataCollection>();
                var signalDataCollectionDitionary = new Dictionary<int, SignalRecordingData>();
                var signalID = 1;
                var signalDataCollectionObject = new SignalsDataCollection(signalID, signalDataCollectionDitionary);
                recordingDataModel.SignalsDataCollections.Add(signalDataCollectionObject);

                recordingDataModel.ChartDataList = new List<RecordingChartData>();

                // The four charts get indices 0–3 and take their names from the tool model. Their
                // signal lists are filled per axis in the loop below.
                var positionChart = new RecordingChartData() { Index = 0, Name = _toolModel.position_chart_name, SignalDisplayDataList = new List<SignalDisplayData>() };
                recordingDataModel.ChartDataList.Add(positionChart);
                var velocityChart = new RecordingChartData() { Index = 1, Name = _toolModel.velocity_chart_name, SignalDisplayDataList = new List<SignalDisplayData>() };
                recordingDataModel.ChartDataList.Add(velocityChart);
                var accChart = new RecordingChartData() { Index = 2, Name = _toolModel.acc_chart_name, SignalDisplayDataList = new List<SignalDisplayData>() };
                recordingDataModel.ChartDataList.Add(accChart);
                var jerkChart = new RecordingChartData() { Index = 3, Name = _toolModel.jerk_chart_name, SignalDisplayDataList = new List<SignalDisplayData>() };
                recordingDataModel.ChartDataList.Add(jerkChart);

                // Called before any chart data is read.
                _toolModel.WaitChartsUpdating();

                // axisIndex pairs each entry of AxesList with the AxesRecorderTabs entry at the
                // same position, and also picks the axis colour.
                var axisIndex = 0;
                //ChartData->convert to signal to be able to be displayed in recorder ui

                foreach (AxisElement item in _toolModel.SelectedMaestroTab.AxesList)
                {
                    var chartData = _toolModel.SelectedMaestroTab.AxesRecorderTabs[axisIndex].ChartData;
                    var color = GetColorByIndex(axisIndex);

                    // Only the first axis adds signal 1, the time signal, taken from the X values
                    // of its position chart. Example with single axis X and then group G: 1 time,
                    // 2–5 X position, velocity, acceleration and jerk, then 6–8 G velocity,
                    // acceleration and jerk.
                    if (signalID == 1)
                    {
                        signalDataCollectionDitionary[signalID] = new SignalRecordingData(signalID, chartData.Position.SignalData.DataCollection.GetXList());
                        recordingDataModel.SignalsNameList.Add(signalID, "Time(sec)");
                        signalID++;
                    }
                    // Group axes have no position signal, so they add three signals instead of
                    // four.
                    if (!item.IsGroup)
                    {
                        signalDataCollectionDitionary[signalID] = new SignalRecordingData(signalID, chartData.Position.SignalData.DataCollection.GetYList());
                        AddSignal(positionChart, recordingDataModel, signalID, positionChart, item.Name, _toolModel.position_chart_name, color);
                        signalID++;
                    }
                    signalDataCollectionDitionary[signalID] = new SignalRecordingData(signalID, chartData.Velocity.SignalData.DataCollection.GetYList());
                    AddSignal(velocityChart, recordingDataModel, signalID, positionChart, item.Name, _toolModel.velocity_chart_name, color);
                    signalID++;

                    signalDataCollectionDitionary[signalID] = new SignalRecordingData(signalID, chartData.Acceleration.SignalData.DataCollection.GetYList());
                    AddSignal(accChart, recordingDataModel, signalID, positionChart, item.Name, _toolModel.acc_chart_name, color);
                    signalID++;

                    signalDataCollectionDitionary[signalID] = new SignalRecordingData(signalID, chartData.Jerk.SignalData.DataCollection.GetYList());
                    AddSignal(jerkChart, recordingDataModel, signalID, positionChart, item.Name, _toolModel.jerk_chart_name, color);
                    signalID++;

                    axisIndex++;
                }

                //recording duration
                int numOfItems = signalDataCollectionDitionary[1].Values.Count;
                // Recording time is the sample count of the time signal multiplied by Resolution,
                // e.g. 500 samples × 0.004 = 2.0.
                recordingDataModel.RecordingProperties.RecordingTime = numOfItems * recordingDataModel.RecordingProperties.Resolution;

                //Save as EDV 
                var saveRecording = new SaveRecording();
                // A false return is logged and reported. A thrown exception lands in the catch
                // below, which uses the same SaveAsEDVFailed message.
                if (!saveRecording.Save(recordingDataModel, path))
                {
                    log.Error(string.Format("Fail to Save As EDV in path {0} :SaveRecording().Save() return false", path));
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "SaveAsEDVFailed");
                }
            }
            catch (Exception ex)
            {
                log.Error(string.Format("Fail to Save As EDV in path {0}", path), ex);
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "SaveAsEDVFailed");
            }
        }

        /// <summary>
        /// verify if the command can execute
        /// </summary>
        /// <returns>true if can execute</returns>
        private bool SaveToEDVCommandCanExec()
        {
            //save to edv allowed only while the simulation is stopped
            if (_toolModel != null
                && _toolModel.PathSimulationViewModel != null
                && _toolModel.PathSimulationViewModel.RuntimeModel != null
                && _toolModel.PathSimulationViewModel.RuntimeModel.IsRunning == IsRunningState.NotRunning
                && _toolModel.SelectedMaestroTab != null)
            {
                // Also requires SelectedMaestroTab. Whether recording data exists is checked only
                // when the command runs.
                return true;
            }
            return false;
        }

        /// <summary>
        /// call command manager invalidated requery suggested to re evaluate the command execution
        /// when simulation status changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RuntimeModel_OnIsRunningChangedEvent(object sender, EventArgs e)
        {
            // Makes WPF re-evaluate CanExecute on commands hooked to CommandManager, so the sheet
            // and EDV buttons change state as the simulation starts or stops.
            CommandManager.InvalidateRequerySuggested();
        }
        /// <summary>
        /// Opens the save as dialog.
        /// </summary>
        /// <returns>The selected path if the dialog was closed with OK, else the enpty string</returns>
        public string OpenSaveScriptFileDialog(string fileName)
        {
            // The dialog starts in the tool model's LoadSavePath with the suggested name. It does
            // not require the file to exist.
            var dlg = new SaveFileDialog()
            {
                Title = SyreLio.GmasScriptManager.Model.Properties.Resources.SaveScriptFileDialogTitle,
                InitialDirectory = _toolModel.SettingsModel.LoadSavePath,
                Filter = SyreLio.GmasScriptManager.Model.Properties.Resources.ScriptFileDialogFilter,
                FileName = fileName,
                CheckFileExists = false
            };

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                var dir = Path.GetDirectoryName(dlg.FileName);
                var filename = Path.GetFileNameWithoutExtension(dlg.FileName);
                // Whatever extension was typed is replaced with ScriptFilesSuffix. For example,
                // "D:\s\a.txt" becomes "D:\s" combined with "a" plus the suffix.
                return Path.Combine(dir, filename + SyreLio.GmasScriptManager.Model.Properties.Resources.ScriptFilesSuffix);
            }
            // An empty string tells the caller to abort.
            return string.Empty;
        }
        /// <summary>
        /// Gets save file dialog for *.EDV files.
        /// </summary>
        /// <param name="toolModel">Simulation tool model reference.</param>        
        /// <returns>Reference to EDV functional save file dialog.</returns>
        private SaveFileDialog GetEdvSaveFileDialog(RecorderToolModel toolModel)
        {
            // The start folder comes from the tool model's LoadSavePath setting.
            string recordingFolder = _toolModel.SettingsModel.LoadSavePath;
            // AddExtension with DefaultExt adds "edv" when none is typed. Path existence is not
            // checked here; SaveToEDVCommandExec checks the directory instead.
            return new SaveFileDialog
            {
                Filter = Resources.Simulation_Recorder_Filter_File_Save,
                Title = "Save To EDV",
                DefaultExt = "edv",
                AddExtension = true,
                CheckFileExists = false,
                CheckPathExists = false,
                InitialDirectory = recordingFolder
            };

        }
        private Color GetColorByIndex(int colorIndex)
        {

            List<Color> colorsList = EASApplicationContext.GetInstance().DefaultSettingsModel.RecorderGeneralSettings.SignalColors;
            // The modulo wraps the palette so any non-negative index maps to a colour, e.g. with 5
            // colours index 7 gives colour 2.
            Color returnValue = colorsList[colorIndex % colorsList.Count];
            return returnValue;

        }
        private void AddSignal(RecordingChartData chartData, RecordingDataModel recordingDataModel, int signalID, RecordingChartData positionChart, string axisName, string chartName, Color lineColor)
        {
            // The signal is shown on the chart passed in with medium, solid lines. Only the ID
            // links it to its data in the signal dictionary.
            chartData.SignalDisplayDataList.Add(new SignalDisplayData
            {
                //Set line color to signal display data
                LineColor = lineColor,
                LineSize = LineWidth.Medium,
                LineType = LineStyleGallerex.Solid,
                SignalID = signalID,
            });

            // Names are stored as "axis.chart". Dictionary.Add throws on a repeated ID, so each
            // call needs a fresh signalID.
            recordingDataModel.SignalsNameList.Add(signalID, axisName + "." + chartName);
        }
    }
}
