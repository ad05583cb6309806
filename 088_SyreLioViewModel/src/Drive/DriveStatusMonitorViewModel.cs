/*
 * Links a status-monitor tool model to a background worker that reads data from drive targets, and
 * saves and restores the monitor grid on disk. When the tool becomes active, the worker starts and
 * a grid file is loaded. The file is named after the current activity and toolset, or is a fixed
 * file when the tool is floating. When the tool becomes inactive or hidden, the grid is written
 * back. Edits to grid rows schedule bulk reads for the targets involved. Workspace changes rebuild
 * the list of target names the rows can choose from. The activity and toolset recorded when the
 * tool is shown decide where a non-floating grid is saved, so a save before the first show uses
 * default values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Common.Logging;
using SyreLio.Activity.Model;
using SyreLio.Controller.Command;
using SyreLio.Core.Base.Collections;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.Base.Threading;
using SyreLio.Core.UI.WPF.LoadScriptDialog;
using SyreLio.Main.Model;
using SyreLio.Settings.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Action;
using SyreLio.Tools.Action.CustomCommands;
using SyreLio.Tools.Command.Drive.StatusMonitor;
using SyreLio.Tools.Model;

namespace SyreLio.View.Model.Drive
{
    public class DriveStatusMonitorViewModel : INotifyPropertyChanged
    {
        #region Fields

        private static readonly ILog log = LogManager.GetLogger(typeof(DriveStatusMonitorViewModel));

        /// <summary>
        /// Created once in the constructor. Activate starts it with the tool model and Deactivate
        /// stops it; row handlers send it reads and deletions.
        /// </summary>
        private DriveStatusMonitorWorker _worker;
        /// <summary>
        /// Recorded each time the tool becomes visible. SaveTargetScriptsMonitor builds its path
        /// from these rather than from the current activity, so a save after the activity changes
        /// still goes to the file of the last show.
        /// </summary>
        private ActivityType currentActivityType;
        private string currentToolsetName;
        private StatusMonitorToolModel _toolModel;
        #endregion

        #region Constructor

        public DriveStatusMonitorViewModel()
        {
            _worker = new DriveStatusMonitorWorker();
            ChangePinnedStateCommand = CommandRepository.Instance.GetCommand(typeof(ChangePinnedStateCommand));
        }

        #endregion

        #region Properties

        public System.Windows.Input.ICommand ChangePinnedStateCommand { get; set; }

        /// <summary>
        /// The old model's handlers are removed before the swap, and that includes the handlers on
        /// the shared workspace. Replacing the model therefore leaves one subscription per
        /// workspace event, not one per model ever assigned.
        /// </summary>
        public StatusMonitorToolModel ToolModel
        {
            get
            {
                return _toolModel;
            }
            set
            {
                if (_toolModel != null)
                {
                    UnregisterToToolModelEvents();
                }

                _toolModel = value;

                if (_toolModel != null)
                {
                    RegisterToToolModelEvents();
                }

                NotifyPropertyChanged("ToolModel");
            }
        }

        /// <summary>
        /// Activation starts the worker, then initialises the data, then loads the saved grid.
        /// Deactivation stops the worker first and then saves the grid.
        /// </summary>
        private void ToolModel_ActiveChanged(object sender, EventArgs args)
        {
            if (_toolModel != null)
            {
                if (_toolModel.Active)
                {
                    Activate();

                    _toolModel.InitData();
                    LoadTargetScriptsMonitor();
                }
                else
                {
                    Deactivate();
                    SaveTargetScriptsMonitor();
                }
            }
        }

        /// <summary>
        /// Showing the tool refreshes the target names and records the activity and toolset used
        /// for later saves. Hiding it saves the grid.
        /// </summary>
        void _toolModel_VisibleChanged(object sender, EventArgs e)
        {
            if (_toolModel.Visible)
            {
                UpdateTargetsInToolModel();
                currentActivityType = MainModel.Instance.CurrentActivity.MyActivityType;
                currentToolsetName = MainModel.Instance.CurrentActivity.CurrentToolset.Name;

            }
            else
                SaveTargetScriptsMonitor();
        }

        /// <summary>
        /// Handles the workspace's loaded, target-added and target-removed events. The name list is
        /// rebuilt only while the tool is visible and the workspace is loaded.
        /// </summary>
        private void Workspace_LoadedChanged(object sender, EventArgs e)
        {
            if (ToolModel.Visible && MainModel.Instance.Workspace.Loaded)
            {
                UpdateTargetsInToolModel();
            }
        }

        /// <summary>
        /// Three of these subscriptions are on the MainModel workspace rather than the tool model.
        /// UnregisterToToolModelEvents must undo each one, or the view model keeps receiving
        /// workspace events after the model is replaced.
        /// </summary>
        private void RegisterToToolModelEvents()
        {
            _toolModel.ActiveChanged += ToolModel_ActiveChanged;
            _toolModel.VisibleChanged += _toolModel_VisibleChanged;

            MainModel.Instance.Workspace.LoadedChanged += Workspace_LoadedChanged;
            MainModel.Instance.Workspace.RemoveTargetEvent += Workspace_LoadedChanged;
            MainModel.Instance.Workspace.AddTargetEvent += Workspace_LoadedChanged;
            _toolModel.RowPropertyChanged += statusRow_PropertyChanged;
            _toolModel.RowsDeletedEvent += statusRow_RowsDeleted;
        }

        private void UnregisterToToolModelEvents()
        {
            _toolModel.ActiveChanged -= ToolModel_ActiveChanged;
            _toolModel.VisibleChanged -= _toolModel_VisibleChanged;

            MainModel.Instance.Workspace.LoadedChanged -= Workspace_LoadedChanged;
            MainModel.Instance.Workspace.RemoveTargetEvent -= Workspace_LoadedChanged;
            MainModel.Instance.Workspace.AddTargetEvent -= Workspace_LoadedChanged;
            _toolModel.RowPropertyChanged -= statusRow_PropertyChanged;
            _toolModel.RowsDeletedEvent -= statusRow_RowsDeleted;
        }

        private void statusRow_RowsDeleted(object sender, List<StatusMonitorGridRow> rows)
        {
            _worker.RowsDeleted(rows);
        }

        /// <summary>
        /// While rows are being moved, their property changes are ignored, so no reads are
        /// scheduled and no echo text is set.
        /// </summary>
        private void statusRow_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_toolModel.RowsMove)
                return;

            StatusMonitorGridRow row = sender as StatusMonitorGridRow;
            if (row == null)
                return;
            switch (e.PropertyName)
            {
                case "Signal":
                    if (row.TargetName != NotationConventions.NoneAstr)
                        _worker.ScheduleBulkRead(row.TargetName);
                    else
                        row.Echo = Tools.Action.Properties.Resource.NoTargetSelected1;
                    break;
                // Both the previous and the new target get a read, so each refreshes its own rows.
                // The validity check runs in between, so Echo shows the state of the new target.
                case "TargetName":
                    if (row.OldTargetName != NotationConventions.NoneAstr)
                        _worker.ScheduleBulkRead(row.OldTargetName);
                    CheckTargetValidForRead(row);
                    if (row.TargetName != NotationConventions.NoneAstr)
                        _worker.ScheduleBulkRead(row.TargetName);
                    break;
                case "TargetText":
                    _toolModel.UpdateTargetsList(row);
                    break;
                case "SingalText":
                    break;
                case "IsSelected":
                    _toolModel.SetRowSelectedIndexes();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Echo is set by the first check that fails, in this order: no target, unknown target, not
        /// connected, data load on. A target that passes all four checks leaves Echo unchanged.
        /// </summary>
        private void CheckTargetValidForRead(StatusMonitorGridRow row)
        {
            if (row.TargetName == NotationConventions.NoneAstr)
            {
                row.Echo = Tools.Action.Properties.Resource.NoTargetSelected1;
                return;
            }

            var target = _worker.getTarget(row.TargetName);
            if (target == null)
            {
                row.Echo = String.Format(Tools.Action.Properties.Resource.TargetIllegal, row.TargetName);
                return;
            }

            if (!target.Connected)
            {
                row.Echo = row.Echo = String.Format(Tools.Action.Properties.Resource.NoConnection, target);
                return;
            }

            if (target.DataLoadOn)
            {
                row.Echo = Tools.Action.Properties.Resource.DataLoadOnMessage;
                return;
            }
        }

        /// <summary>
        /// Every row is validated, but each target is read only once. For rows on targets A, A and
        /// the none entry, the set holds A and none, so only ScheduleBulkRead("A") is called.
        /// </summary>
        void ScheduleBulkReadForAllRowsOnStartup()
        {
            HashSet<string> targetsNames = new HashSet<string>();

            foreach (StatusMonitorGridRow row in _toolModel.StatusMonitorGrid)
            {
                CheckTargetValidForRead(row);

                targetsNames.Add(row.TargetName);
            }

            foreach (string targetName in targetsNames)
            {
                if (targetName != NotationConventions.NoneAstr)
                    _worker.ScheduleBulkRead(targetName);
            }
        }

        #endregion

        #region Functions

        public void Activate()
        {
            _worker.Start(_toolModel);
        }

        /// <summary>
        /// Clearing PropertyChanged drops every listener. NotifyPropertyChanged raises nothing
        /// afterwards until a handler subscribes again.
        /// </summary>
        public void Deactivate()
        {
            PropertyChanged = null;
            _worker.Stop();
        }

        #region Save\Load Methods
        /// <summary>
        /// Runs through the dispatcher. The workspace fills the model's Targets list through the
        /// ref argument, then TargetsNames is rebuilt from it and reads are scheduled for all rows.
        /// </summary>
        private void UpdateTargetsInToolModel()
        {
            DispatchService.Invoke(() =>
            {
                MainModel.Instance.Workspace.Targets.GetSingleAxisTargetTargets(ref _toolModel.Targets);

                if (_toolModel != null && _toolModel.TargetsNames != null && _toolModel.TargetsNames.Count > 0)
                {
                    _toolModel.TargetsNames.Clear();
                }

                // The none entry is always the first name, placed ahead of the real targets.
                _toolModel.TargetsNames.Add(NotationConventions.NoneAstr);

                string name;
                foreach (TargetModel target in _toolModel.Targets)
                {
                    name = target.Name;
                    // Two targets with the same name give only one entry.
                    if (!_toolModel.TargetsNames.Contains(name))
                    {
                        _toolModel.TargetsNames.Add(name);
                    }
                }

                ScheduleBulkReadForAllRowsOnStartup();
            });

        }

        /// <summary>
        /// A floating tool always uses FloatingTool_Scripts.smc. A docked tool uses the current
        /// activity type and toolset name. A missing file loads nothing, and any exception is
        /// logged and not rethrown.
        /// </summary>
        private void LoadTargetScriptsMonitor()
        {
            try
            {
                // Get file path
                log.Debug("Load Scripts monitor from disk");
                string filePath = string.Empty;
                if (ToolModel.IsFloating)
                {
                    filePath = GetStatusMonitorFilePath("FloatingTool", "Scripts");
                }
                else
                {
                    filePath = GetStatusMonitorFilePath(MainModel.Instance.CurrentActivity.MyActivityType.ToString(), MainModel.Instance.CurrentActivity.CurrentToolset.Name);
                }

                // Load file (if exists)
                if (File.Exists(filePath))
                {
                    try
                    {
                        // The grid is replaced by the file's content rather than merged with it.
                        CustomCommandsUtils.LoadStatusMonitorFile(filePath, this.ToolModel, LoadScriptDialogAction.LoadReplaceFile);

                        // load data only at the first time in a tab. Next, we use the in-memory data.
                        if (_toolModel.StatusMonitorGrid.Count == 0)
                            _toolModel.InitData();
                    }
                    catch (Exception)
                    {
                        log.Error("Exception while trying to load scripts");
                    }
                }
            }
            catch
            {
                log.Error("Exception while trying to load scripts");
            }
        }

        /// <summary>
        /// Any existing file is deleted, and then the grid is written to the same path. Exceptions
        /// from either step are only logged.
        /// </summary>
        private void SaveTargetScriptsMonitor()
        {
            try
            {
                // Get filePath
                log.Debug("Save Scripts monitor to disk ");

                string filePath = string.Empty;
                if (ToolModel.IsFloating)
                {
                    filePath = GetStatusMonitorFilePath("FloatingTool", "Scripts");
                }
                else
                {
                    filePath = GetStatusMonitorFilePath(currentActivityType.ToString(), currentToolsetName);
                }

                // Delete file (if exists)
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }

                // Save Data
                try
                {
                    CustomCommandsUtils.SaveStatusMonitorToFile(filePath, ToolModel);
                }
                catch (Exception)
                {
                    log.Error("Exception while trying to save scripts");
                }

            }
            catch
            {
                log.Error("Exception while trying to save scripts");
            }
        }

        private static string GetStatusMonitorFilePath(string activityName, string toolsetName)
        {
            // Creates the folder on first use. For example, activity Setup and toolset Basic give
            // LocalApplicationData\SyreLio\Application Studio\Status Monitor\Setup_Basic.smc.
            string statusMonitorFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"SyreLio\Application Studio\", @"Status Monitor");

            if (!Directory.Exists(statusMonitorFolderPath))
            {
                Directory.CreateDirectory(statusMonitorFolderPath);
            }

            // Names are joined as they are. An activity "Setup" with toolset "Basic" gives
            // "Setup_Basic.smc".
            string fileName = activityName + "_" + toolsetName + ".smc";
            string filePath = Path.Combine(statusMonitorFolderPath, fileName);
            return filePath;
        }
        #endregion

        #endregion
        #region Notify Property Changed

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
