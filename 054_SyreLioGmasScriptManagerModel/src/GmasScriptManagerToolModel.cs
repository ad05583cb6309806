/*
 * Keeps, for each selected controller target, a list of open scripts and one default script entry,
 * and switches the editor's current script model, file name and path whenever the selected target
 * changes. Two maps hold this state: GmasMultyScriptModelList holds each target's script
 * collection and _scriptModelList holds each target name's default entry. Workspace load, target
 * removal and target selection rebuild, prune or fill both maps, and script paths are written per
 * target under the workspace folder and read back through LoadFromWorkspace handlers. A runtime
 * model executes the current script; its state changes refresh the status bar and decide whether
 * property edits are recorded for undo. The OnLoadFromXml flag is raised around bulk command
 * activation so that undo recording, script switching and axis-parameter copying stay quiet;
 * callers set it before activating commands and restore it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using SyreLio.Communication.Base;
using SyreLio.Communication.GMAS;
using SyreLio.Communication.GMAS.GMASScriptManager;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Collections;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Base.Prism;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.Model;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.GmasScriptManager.Model.Commands;
using SyreLio.GmasScriptManager.Model.Properties;
using SyreLio.GmasScriptManager.Model.UndoCommands;
using SyreLio.Main.Model;
using SyreLio.Settings.Model;
using SyreLio.Settings.Model.ToolSettings;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Tools.Model.MultiAxesMotion;
using DraleLix.Common.EASComponents.Personality;
using DraleLix.GMAS.MMCLibDotNET.Personality;
using GalaSoft.MvvmLight.Command;
using Microsoft.Practices.Prism.Events;
using Common.Logging;
using System.Xaml;
using System.Xml;
using System.IO;
// Both SyreLio.Communication.Base and the controller library declare this enum; the buffer mode
// lists hold the library's.
using MC_BUFFERED_MODE_ENUM = DraleLix.GMAS.MMCLibDotNET.MC_BUFFERED_MODE_ENUM;

namespace SyreLio.GmasScriptManager.Model
{
    /// <summary>
    /// GMAS script manager tool model.
    /// </summary>
    public class GmasScriptManagerToolModel : ToolModel, IBulkReadDesigner
    {
        /// <summary>
        /// Folder under the workspace directory; SavePathsAtWorkspace appends the target key's
        /// string form to it, giving one subfolder per target.
        /// </summary>
        private const string TARGET_FOLDER = "\\Targets\\";
        private const string GMAS_SCRIPT_SUFFIX = ".gsm";
        /// <summary>
        /// File written in each target's folder, holding the serialized list of that target's
        /// script paths.
        /// </summary>
        private const string GMAS_SCRIP_DEFAULTNAME = "DefaultGmasScript.xml";

        /// <summary>
        /// Occurs when user want to deactivate tool while running script.
        /// </summary>
        public event CanDeactivateRunningScriptHandler CanDeactivateRunningScript;

        /// <summary>
        /// Occurs when the script command set changes.
        /// </summary>
        public event EventHandler AvailableCommandChangedEvent;

        /// <summary>
        /// Occurs when the file relative path changes.
        /// </summary>
        public event EventHandler ScriptFileChangedEvent;

        /// <summary>
        /// Occurs when the script model is changed
        /// </summary>
        public event EventHandler<ScriptModelChangedEventArgs> ScriptModelChangedEvent;

        /// <summary>
        /// Occurs when the selected axis target is changed
        /// </summary>
        public event EventHandler SelectedAxisTargetChangedEvent;

        /// <summary>
        /// Occurs when the communication is changed
        /// </summary>
        public event EventHandler<CommunicationEventArgs> CommunicationChangedEvent;

        /// <summary>
        /// Occurs when the version is changed
        /// </summary>
        public event EventHandler VersionChangedEvent;
        /// <summary>
        /// Raised when the target map goes from empty to non-empty or becomes empty, when the
        /// stored HaveScript value changes, when AvailableCommand is set, and after
        /// ChangedGmasScriptModel switches scripts.
        /// </summary>
        public event UpdateRibbon HaveScriptChangedEvent;

        /// <summary>
        /// Registers an already built script model as an open script of the selected target and
        /// makes it current. The flag is raised so handlers that check OnLoadFromXml stay quiet
        /// while the entry is added and the current model, path and name are replaced; the previous
        /// flag value is restored rather than cleared, so a call made inside another load keeps
        /// that load's state.
        /// </summary>
        public void AddScriptModel(GmasScriptModel scriptModel, string path, string fileName, int scriptIndex = -1)
        {
            bool tempOnLoadFromXml = OnLoadFromXml;
            OnLoadFromXml = true;

            scriptModel.IsSelected = true;

            var script = new DefualtLoadGmasScriptModel()
            {
                GmasFileName = fileName,
                GmasScriptModel = scriptModel,
                GmasPath = path,
            };

            // An index of -1 appends to the end; any other value inserts at that position and
            // moves later entries down.
            if (scriptIndex == -1)
            {
                // Adding raises CollectionChanged, which recomputes HaveScript through
                // MultyScriptModelList_CollectionChanged.
                _multyScriptModelList.Add(script);
            }
            else
            {
                _multyScriptModelList.Insert(scriptIndex, script);
            }

            // The model is replaced first, so the status bar refresh triggered by the file name
            // setter runs against the new model.
            ScriptModel = scriptModel;
            ScriptFilePath = path;
            ScriptFileName = fileName;

            OnLoadFromXml = tempOnLoadFromXml;
        }

        #region Private Members

        /// <summary>
        /// Is the current taget is running, and if there other target that is running 
        /// </summary>
        private IsRunningState _isRunCurrentTarget = IsRunningState.NotRunning;

        /// <summary>
        /// The axes.
        /// </summary>
        private IList<ITargetModel> _axisTargets = new List<ITargetModel>();

        /// <summary>
        /// Script file name.
        /// </summary>
        private string _scriptFileName = string.Empty;

        /// <summary>
        /// The default loaded script of each target, by target name.
        /// </summary>
        private Dictionary<string, DefualtLoadGmasScriptModel> _scriptModelList;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="GmasScriptManagerToolModel"/> class.
        /// </summary>
        public GmasScriptManagerToolModel()
        {
            // The script model must exist before InitGmasScriptList, because AddGmasToDictionay
            // stores _scriptModel in the target's default entry, and before
            // SetGmasScriptRuntimeModel, which wraps that same model.
            MainModel.Instance.Workspace.LoadedChanged -= WorkspaceLoaded;
            _scriptModel = new GmasScriptModel();
            _scriptModel.PropItemModelValueChangededEvent -= _scriptModel_PropItemModelValueChangededEvent;
            _scriptModel.PropItemModelValueChangededEvent += _scriptModel_PropItemModelValueChangededEvent;
            _scriptModel.CommentChangeEvent -= _scriptModel_CommentChangeEvent;
            _scriptModel.CommentChangeEvent += _scriptModel_CommentChangeEvent;
            InitGmasScriptList();
            SetGmasScriptRuntimeModel(_scriptModel);
            // Toggles ChangeVersion and raises VersionChangedEvent once, so listeners start from a
            // version-change notification.
            SelectedGmasTarget_VersionChanged(this, null);
            MainModel.Instance.Workspace.LoadedChanged += WorkspaceLoaded;
            MainModel.Instance.Workspace.RemoveTargetEvent += Workspace_RemoveTargetEvent;
            // Communication events are delivered on the UI thread; axis property events use
            // Prism's default, the publishing thread.
            Messenger.Instance.GetEvent<CommunicationEvent>().Subscribe(SelectedGmasTarget_CommunicationChanged, ThreadOption.UIThread);
            Messenger.Instance.GetEvent<AxisPropItemChangedEvent>().Subscribe(ScriptCommand_AxisPropItemChanged);

            // Context-menu commands for closing one script, all other scripts, or all scripts of
            // the selected target; each goes through CheckBeforeRemoveScripts first.
            Remove = new RelayCommand<DefualtLoadGmasScriptModel>(scriptModel => RemoveScript(scriptModel));
            RemoveAllButThis = new RelayCommand<DefualtLoadGmasScriptModel>(scriptModel => RemoveAllScriptBut(scriptModel));
            RemoveAll = new RelayCommand(() => RemoveAllScript());
        }

        /// <summary>
        /// On each workspace load both maps are replaced by empty ones, so entries of earlier
        /// targets are dropped, and the selected target is registered again with its saved paths.
        /// Unloading does nothing here.
        /// </summary>
        private void WorkspaceLoaded(object sender, EventArgs eventArgs)
        {
            if (MainModel.Instance.Workspace.Loaded)
            {
                InitGmasScriptList();
            }
        }

        /// <summary>
        /// Only Maestro targets that have a script collection are removed. The collection map is
        /// keyed by target object while the default-entry map is keyed by target name, so each is
        /// cleared with its own key. When the last target goes, HaveScriptChangedEvent is raised so
        /// ribbon state can follow.
        /// </summary>
        private void Workspace_RemoveTargetEvent(object sender, TargetModelEventArgs e)
        {
            if (e.Target is MaestroTargetModel && GmasMultyScriptModelList.ContainsKey(e.Target))
            {
                GmasMultyScriptModelList.Remove(e.Target);

                if (_scriptModelList.ContainsKey(e.Target.Name))
                {
                    _scriptModelList.Remove(e.Target.Name);
                }

                if (!GmasMultyScriptModelList.Any() && HaveScriptChangedEvent != null)
                {
                    HaveScriptChangedEvent();
                }
            }
        }

        /// <summary>
        /// Replaces both maps with empty ones and then registers the selected target, if any.
        /// </summary>
        private void InitGmasScriptList()
        {
            _scriptModelList = new Dictionary<string, DefualtLoadGmasScriptModel>();
            GmasMultyScriptModelList = new Dictionary<TargetModel, BetterObservableCollection<DefualtLoadGmasScriptModel>>();
            AddGmasToDictionay();
        }

        /// <summary>
        /// Builds a new runtime model around the _scriptModel field, bound to the selected target,
        /// and routes its target, running-state and message changes to UpdateStatusBar.
        /// </summary>
        public void SetGmasScriptRuntimeModel(GmasScriptModel scriptModel)
        {
            _runtimeModel = new GmasScriptRuntimeModel(_scriptModel);
            _runtimeModel.SelectedGmasTarget = SelectedGmasTarget;
            _runtimeModel.SelectedGmasTargetChangedEvent += RuntimeModel_DetailsChanged;
            _runtimeModel.RunningStateChangedEvent += RuntimeModel_RunningStateChangedEvent;
            _runtimeModel.MessageChangedEvent += RuntimeModel_DetailsChanged;
        }

        /// <summary>
        /// Registers the selected target in both maps; does nothing when no target is selected.
        /// Name and path are cleared first, then filled from the workspace if saved scripts exist,
        /// with the settings' load/save folder as fallback path. Dictionary.Add throws on a
        /// duplicate key, so both callers reach it only with fresh maps (InitGmasScriptList) or
        /// when the target name is not yet in _scriptModelList (OnSelectedTargetChanged).
        /// </summary>
        private void AddGmasToDictionay()
        {
            if (SelectedGmasTarget != null)
            {
                ScriptFilePath = string.Empty;
                ScriptFileName = string.Empty;

                // True when the workspace handlers put at least one script into
                // MultyScriptModelList; in that case ChangedGmasScriptModel has already made the
                // last of them current.
                bool loadedFromWorkspace = LoadPathFromWorkspace();

                if (string.IsNullOrEmpty(ScriptFilePath))
                {
                    ScriptFilePath = SettingsModel.LoadSavePath;
                }

                // The default entry takes the model current at this point, which is the last
                // loaded script when the workspace supplied any.
                _scriptModelList.Add(SelectedGmasTarget.Name, new DefualtLoadGmasScriptModel()
                {
                    GmasFileName = ScriptFileName,
                    GmasPath = ScriptFilePath,
                    GmasScriptModel = _scriptModel
                });

                // Emptiness is captured before the Add, so the event fires only on the change from
                // no targets to one.
                bool wasEmpty = !GmasMultyScriptModelList.Any();
                // The map stores the same collection instance that MultyScriptModelList refers to,
                // so later adds and removals through MultyScriptModelList are seen through the map
                // as well.
                GmasMultyScriptModelList.Add(SelectedGmasTarget, MultyScriptModelList);

                if (wasEmpty && HaveScriptChangedEvent != null)
                {
                    HaveScriptChangedEvent();
                }

                // With nothing loaded from the workspace, a new script is started through
                // CommonFunctions.NewScriptFile.
                if (!loadedFromWorkspace)
                {
                    CommonFunctions.NewScriptFile(this);
                }
            }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // Each time the tool is hidden, the script paths of all targets are written to the
            // workspace.
            if (!Visible)
            {
                SavePathsAtWorkspace();
            }
        }

        /// <summary>
        /// Removes one script after the unsaved-changes check. When the user chooses to save, the
        /// check removes the entry itself and returns false, so the Remove here does not run twice.
        /// </summary>
        public void RemoveScript(DefualtLoadGmasScriptModel scriptModel)
        {
            List<DefualtLoadGmasScriptModel> scripts = new List<DefualtLoadGmasScriptModel>();
            scripts.Add(scriptModel);

            if (CheckBeforeRemoveScripts(scripts))
            {
                MultyScriptModelList.Remove(scriptModel);
            }
        }

        /// <summary>
        /// Keeps only the given script. On a true result the list is cleared and the kept entry
        /// added back, which raises CollectionChanged twice: HaveScript goes false and then true,
        /// and HaveScriptChangedEvent may fire for each step.
        /// </summary>
        private void RemoveAllScriptBut(DefualtLoadGmasScriptModel scriptModel)
        {
            if (CheckBeforeRemoveScripts(MultyScriptModelList.Where(x => x != scriptModel).ToList()))
            {
                MultyScriptModelList.Clear();
                MultyScriptModelList.Add(scriptModel);
            }
        }

        /// <summary>
        /// Closes every script of the selected target after the unsaved-changes check.
        /// </summary>
        private void RemoveAllScript()
        {
            if (CheckBeforeRemoveScripts(MultyScriptModelList.ToList()))
            {
                MultyScriptModelList.Clear();
            }
        }

        /// <summary>
        /// Returns true when the caller may remove all given scripts, false when it must not. False
        /// covers Cancel, a dismissed save dialog, and Yes, where this method has already removed
        /// the clean scripts and each saved dirty one itself. Example: three scripts with one dirty
        /// and Yes chosen: the two clean ones are removed, the dirty one is saved and removed, and
        /// false is returned so the caller removes nothing more.
        /// </summary>
        private bool CheckBeforeRemoveScripts(List<DefualtLoadGmasScriptModel> scripts)
        {
            // A deferred LINQ query: the IsDirty filter is evaluated again at Count(), in the name
            // loop and in the save loop.
            IEnumerable<DefualtLoadGmasScriptModel> dirtyScripts = scripts.Where(x => x.GmasScriptModel.IsDirty);

            if (dirtyScripts.Count() > 0)
            {
                StringBuilder fileNames = new StringBuilder();
                foreach (var script in dirtyScripts)
                {
                    // One file name per line is inserted into the unsaved-changes message.
                    fileNames.AppendLine(script.GmasFileName);
                }

                DialogResult result = MessagePanel.ShowQuestionMessagePanel(Resources.ScriptNotSavedTitle, String.Format(Resources.ScriptNotSavedMessage, fileNames.ToString()), MessageBoxButtons.YesNoCancel);

                switch (result)
                {
                    case DialogResult.Yes:
                        // Clean scripts are removed before any saving, so they are gone even if a
                        // later save dialog is dismissed.
                        foreach (var script in scripts.Where(x => !x.GmasScriptModel.IsDirty))
                        {
                            MultyScriptModelList.Remove(script);
                        }

                        foreach (var script in dirtyScripts)
                        {
                            // Rebuilds the file's expected location from the entry; a folder
                            // "C:\\Scripts" and name "Axis1" give "C:\\Scripts\\Axis1" followed by
                            // the resource suffix.
                            string filePath = Path.Combine(script.GmasPath, script.GmasFileName + Resources.ScriptFilesSuffix);
                            bool isNewFile = false;

                            // A file that does not exist on disk (never saved) needs a location
                            // chosen by the user.
                            if (!File.Exists(filePath))
                            {
                                filePath = CommonFunctions.OpenSaveScriptFileDialog(this);
                                isNewFile = true;
                            }

                            // An empty path means the dialog produced no file; the loop stops, and
                            // the scripts already saved stay removed while the rest stay open.
                            if (string.IsNullOrEmpty(filePath))
                            {
                                return false;
                            }

                            CommonFunctions.SaveScriptModelToFile(filePath, script.GmasScriptModel);
                            // For a newly chosen file the entry takes the new name and folder, is
                            // marked saved, the folder becomes the default load/save folder, and
                            // the workspace path file is rewritten.
                            if (isNewFile)
                            {
                                script.GmasFileName = Path.GetFileNameWithoutExtension(filePath);
                                script.GmasPath = Path.GetDirectoryName(filePath);
                                script.IsSavedFile = true;
                                SettingsModel.LoadSavePath = script.GmasPath;
                                SavePathsAtWorkspace();
                            }

                            MultyScriptModelList.Remove(script);
                        }

                        // False because every script in the list has already been removed here.
                        return false;
                    case DialogResult.No:
                        // No discards the changes and lets the caller remove the scripts.
                        return true;
                    case DialogResult.Cancel:
                        return false;
                }
            }

            // Nothing dirty, so removal can go ahead without asking.
            return true;
        }

        /// <summary>
        /// Single-script form of the unsaved-changes check. Only Cancel returns false; Yes returns
        /// true whether or not a file path was obtained, and with no path nothing is written.
        /// </summary>
        private bool CheckBeforeRemoveScript(DefualtLoadGmasScriptModel scriptModel)
        {
            if (scriptModel.GmasScriptModel.IsDirty)
            {
                DialogResult result = MessagePanel.ShowQuestionMessagePanel(Resources.ScriptNotSavedTitle, String.Format(Resources.ScriptNotSavedMessage, scriptModel.GmasFileName), MessageBoxButtons.YesNoCancel);

                switch (result)
                {
                    case DialogResult.Yes:
                        string filePath = Path.Combine(scriptModel.GmasPath, scriptModel.GmasFileName + Resources.ScriptFilesSuffix);
                        bool isNewFile = false;

                        if (!File.Exists(filePath))
                        {
                            filePath = CommonFunctions.OpenSaveScriptFileDialog(this);
                            isNewFile = true;
                        }

                        if (!string.IsNullOrEmpty(filePath))
                        {
                            CommonFunctions.SaveScriptModelToFile(filePath, scriptModel.GmasScriptModel);
                            if (isNewFile)
                            {
                                scriptModel.GmasFileName = Path.GetFileNameWithoutExtension(filePath);
                                scriptModel.GmasPath = Path.GetDirectoryName(filePath);
                                scriptModel.IsSavedFile = true;
                                SettingsModel.LoadSavePath = scriptModel.GmasPath;
                                SavePathsAtWorkspace();
                            }
                        }

                        return true;
                    case DialogResult.No:
                        return true;
                    case DialogResult.Cancel:
                        return false;
                }
            }

            return true;
        }

        #region Public Members
        /// <summary>
        /// Each target's collection of open scripts; the selected target's entry is the same
        /// instance as MultyScriptModelList.
        /// </summary>
        public Dictionary<TargetModel, BetterObservableCollection<DefualtLoadGmasScriptModel>> GmasMultyScriptModelList { get; set; }
        #endregion

        #region MultyDefualtScriptModelList

        // Holds the script list of the selected target.
        private BetterObservableCollection<DefualtLoadGmasScriptModel> _multyScriptModelList;

        /// <summary>
        /// Gets or sets the MultyDefualtScriptModelList.
        /// </summary>
        public BetterObservableCollection<DefualtLoadGmasScriptModel> MultyScriptModelList
        {
            get
            {
                return _multyScriptModelList;
            }

            // The change handler moves from the old collection to the new one. Removing before
            // adding keeps a single subscription even when the same collection is assigned again.
            set
            {
                if (_multyScriptModelList != null)
                {
                    _multyScriptModelList.CollectionChanged -= MultyScriptModelList_CollectionChanged;
                }

                _multyScriptModelList = value;

                if (_multyScriptModelList != null)
                {
                    _multyScriptModelList.CollectionChanged -= MultyScriptModelList_CollectionChanged;
                    _multyScriptModelList.CollectionChanged += MultyScriptModelList_CollectionChanged;
                }

                OnPropertyChanged("MultyScriptModelList");
            }
        }
        #endregion

        #region RemoveAll
        /// <summary>
        /// Gets or sets the RemoveAll.
        /// </summary>
        public RelayCommand RemoveAll { get; set; }
        #endregion

        #region Remove
        /// <summary>
        /// Gets or sets the Remove.
        /// </summary>
        public RelayCommand<DefualtLoadGmasScriptModel> Remove { get; set; }
        #endregion  

        #region RemoveAllButThis
        /// <summary>
        /// Gets or sets the RemoveAllButThis.
        /// </summary>
        public RelayCommand<DefualtLoadGmasScriptModel> RemoveAllButThis { get; set; }
        #endregion

        #region CanDoUndoRedo

        // hold if the current selected taregt run the scipt
        private bool canDoUndoRedo = false;

        /// <summary>
        /// Gets or sets the canDoUndoRedo.
        /// </summary>
        public bool CanDoUndoRedo
        {
            // Set by UpdateStatusBar: false only while the runtime model runs a script on the
            // selected target.
            get
            {
                return canDoUndoRedo;
            }
            set
            {
                canDoUndoRedo = value;
                OnPropertyChanged("CanDoUndoRedo");
            }
        }
        #endregion

        #region IsRunning

        // holds if the tool is running.
        private bool isRunning = false;

        /// <summary>
        /// Gets or sets the IsRunning.
        /// </summary>
        public bool IsRunning
        {
            get { return isRunning; }
            // StartRunning or StopRunning is raised on every assignment, even when the value does
            // not change.
            set
            {
                isRunning = value;
                if (value)
                    StartRunning(this, EventArgs.Empty);
                else StopRunning(this, EventArgs.Empty);
            }
        }
        #endregion

        #region UndoRedoMode

        // holds if the undo/redo mode is on.
        private bool undoRedoMode = false;

        /// <summary>
        /// Gets or sets the UndoRedoMode.
        /// </summary>
        public bool UndoRedoMode
        {
            // While true, property edits are not recorded as undo actions; SetGMASCommunication
            // sets it around its updates.
            get { return undoRedoMode; }
            set { undoRedoMode = value; }
        }
        #endregion

        #region StartRunning

        /// <summary>
        /// Occurs when the tool starts running.
        /// </summary>
        public event EventHandler StartRunning;

        #endregion

        #region StopRunning

        /// <summary>
        /// Occurs when the tool stops running.
        /// </summary>
        public event EventHandler StopRunning;

        #endregion

        #region CounterForFolder
        /// <summary>
        /// Gets or sets the CounterForFolder.
        /// </summary>
        public int CounterForFolder { get; set; }
        #endregion

        #region IsRunCurrentTarget
        /// <summary>
        /// gets or sets the is the current taget is running, and if there other target that is running .
        /// </summary>
        public IsRunningState IsRunCurrentTarget
        {
            get
            {
                return _isRunCurrentTarget;
            }
            set
            {
                _isRunCurrentTarget = value;
                OnPropertyChanged("IsRunCurrentTarget");
            }
        }
        #endregion

        #region RunEnabled
        // Holds the value of the run enabled.
        private bool _runEnabled;

        /// <summary>
        /// Gets or sets the RunEnabled.
        /// </summary>
        public bool RunEnabled
        {
            get
            {
                return _runEnabled;
            }

            set
            {
                _runEnabled = value;
                OnPropertyChanged("RunEnabled");
            }

        }
        #endregion

        #region HaveScript
        // Private variable
        private bool haveScript = false;

        /// <summary>
        /// Gets or sets the HaveScript.
        /// </summary>
        public bool HaveScript
        {
            // The getter ignores the backing field and reads the list count, so the two can
            // differ: setting false while scripts are open still reads back true. The field serves
            // only to detect changes for HaveScriptChangedEvent.
            get
            {
                if (MultyScriptModelList == null)
                {
                    return false;
                }

                return !(MultyScriptModelList.Count == 0);
            }

            set
            {
                bool needToInvoke = false;

                // The event is raised only when listeners exist and the new value differs from the
                // stored field; PropertyChanged is raised on every set.
                if (HaveScriptChangedEvent != null && value != haveScript)
                {
                    needToInvoke = true;
                }

                haveScript = value;
                OnPropertyChanged("HaveScript");

                if (needToInvoke)
                {
                    HaveScriptChangedEvent();
                }
            }
        }
        #endregion

        #region onLoadFromXml

        /// <summary>
        /// Raised around bulk activation of commands; while true, undo recording,
        /// ChangedGmasScriptModel and axis-parameter copying return early.
        /// </summary>
        private bool onLoadFromXml = false;

        /// <summary>
        /// Gets or sets whether scripts are being loaded.
        /// </summary>
        public bool OnLoadFromXml
        {
            get
            {
                return onLoadFromXml;
            }

            set
            {
                onLoadFromXml = value;
            }

        }
        #endregion

        #region RunFromCursorButtonEnabled
        // Holds the value of the run from cursor button enabled.
        private bool _runFromCursorButtonEnabled;

        /// <summary>
        /// Gets or sets the RunFromCursorButtonEnabled.
        /// </summary>
        public bool RunFromCursorButtonEnabled
        {
            // Like the other button flags here, it only stores the value and raises
            // PropertyChanged; nothing in this class computes it.
            get
            {
                return _runFromCursorButtonEnabled;
            }

            set
            {
                _runFromCursorButtonEnabled = value;
                OnPropertyChanged("RunFromCursorButtonEnabled");
            }

        }
        #endregion

        #region RunToCursorButtonEnabled
        // Holds the value of the run to cursor button enabled.
        private bool _runToCursorButtonEnabled;

        /// <summary>
        /// Gets or sets the RunToCursorButtonEnabled.
        /// </summary>
        public bool RunToCursorButtonEnabled
        {
            get
            {
                return _runToCursorButtonEnabled;
            }

            set
            {
                _runToCursorButtonEnabled = value;
                OnPropertyChanged("RunToCursorButtonEnabled");
            }

        }
        #endregion

        #region StepOverButtonEnabled
        // Holds the value of the step over button enabled.
        private bool _stepOverButtonEnabled;

        /// <summary>
        /// Gets or sets the StepOverButtonEnabled.
        /// </summary>
        public bool StepOverButtonEnabled
        {
            get
            {
                return _stepOverButtonEnabled;
            }

            set
            {
                _stepOverButtonEnabled = value;
                OnPropertyChanged("StepOverButtonEnabled");
            }

        }
        #endregion

        #region DuplicateEnabled
        // Holds the value of the duplicate enabled.
        private bool _duplicateEnabled;

        /// <summary>
        /// Gets or sets the DuplicateEnabled.
        /// </summary>
        public bool DuplicateEnabled
        {
            get
            {
                return _duplicateEnabled;
            }

            set
            {
                _duplicateEnabled = value;
                OnPropertyChanged("DuplicateEnabled");
            }

        }
        #endregion

        #region DuplicateButtonEnabled
        // Holds the value of the duplicate button enabled.
        private bool _duplicateButtonEnabled;

        /// <summary>
        /// Gets or sets the DuplicateButtonEnabled.
        /// </summary>
        public bool DuplicateButtonEnabled
        {
            get
            {
                return _duplicateButtonEnabled;
            }

            set
            {
                _duplicateButtonEnabled = value;
                OnPropertyChanged("DuplicateButtonEnabled");
            }

        }
        #endregion

        #region DuplicateEndButtonEnabled
        // Holds the value of the duplicate end button enabled.
        private bool _duplicateEndButtonEnabled;

        /// <summary>
        /// Gets or sets the DuplicateEndButtonEnabled.
        /// </summary>
        public bool DuplicateEndButtonEnabled
        {
            get
            {
                return _duplicateEndButtonEnabled;
            }

            set
            {
                _duplicateEndButtonEnabled = value;
                OnPropertyChanged("DuplicateEndButtonEnabled");
            }

        }
        #endregion

        #region DeleteButtonEnabled
        // Holds the value of the delete button enabled.
        private bool _deleteButtonEnabled;

        /// <summary>
        /// Gets or sets the DeleteButtonEnabled.
        /// </summary>
        public bool DeleteButtonEnabled
        {
            get
            {
                return _deleteButtonEnabled;
            }

            set
            {
                _deleteButtonEnabled = value;
                OnPropertyChanged("DeleteButtonEnabled");
            }

        }
        #endregion

        #region NewLoadButtonEnabled
        // Holds the value of the new load button enabled.
        private bool _newLoadButtonEnabled;

        /// <summary>
        /// Gets or sets the NewLoadButtonEnabled.
        /// </summary>
        public bool NewLoadButtonEnabled
        {
            get
            {
                return _newLoadButtonEnabled;
            }

            set
            {
                _newLoadButtonEnabled = value;
                OnPropertyChanged("NewLoadButtonEnabled");
            }

        }
        #endregion

        #region SaveButtonEnabled
        // Holds the value of the save button enabled.
        private bool _saveButtonEnabled;

        /// <summary>
        /// Gets or sets the SaveButtonEnabled.
        /// </summary>
        public bool SaveButtonEnabled
        {
            get
            {
                return _saveButtonEnabled;
            }

            set
            {
                _saveButtonEnabled = value;
                OnPropertyChanged("SaveButtonEnabled");
            }

        }
        #endregion

        #region MoveUpButtonEnabled
        // Holds the value of the move up button enabled.
        private bool _moveUpButtonEnabled;

        /// <summary>
        /// Gets or sets the MoveUpButtonEnabled.
        /// </summary>
        public bool MoveUpButtonEnabled
        {
            get
            {
                return _moveUpButtonEnabled;
            }

            set
            {
                _moveUpButtonEnabled = value;
                OnPropertyChanged("MoveUpButtonEnabled");
            }

        }
        #endregion

        #region MoveDownButtonEnabled
        // Holds the value of the move down button enabled.
        private bool _moveDownButtonEnabled;

        /// <summary>
        /// Gets or sets the MoveDownButtonEnabled.
        /// </summary>
        public bool MoveDownButtonEnabled
        {
            get
            {
                return _moveDownButtonEnabled;
            }

            set
            {
                _moveDownButtonEnabled = value;
                OnPropertyChanged("MoveDownButtonEnabled");
            }

        }
        #endregion

        #region UndoButtonEnabled
        // Holds the value of the undo button enabled.
        private bool _undoButtonEnabled;

        /// <summary>
        /// Gets or sets the UndoButtonEnabled.
        /// </summary>
        public bool UndoButtonEnabled
        {
            get
            {
                return _undoButtonEnabled;
            }

            set
            {
                _undoButtonEnabled = value;
                OnPropertyChanged("UndoButtonEnabled");
            }

        }
        #endregion

        #region RedoButtonEnabled
        // Holds the value of the redo button enabled.
        private bool _redoButtonEnabled;

        /// <summary>
        /// Gets or sets the RedoButtonEnabled.
        /// </summary>
        public bool RedoButtonEnabled
        {
            get
            {
                return _redoButtonEnabled;
            }

            set
            {
                _redoButtonEnabled = value;
                OnPropertyChanged("RedoButtonEnabled");
            }

        }
        #endregion

        #region RunButtonEnabled
        // Holds the value of the run button enabled.
        private bool _runButtonEnabled;

        /// <summary>
        /// Gets or sets the RunButtonEnabled.
        /// </summary>
        public bool RunButtonEnabled
        {
            get
            {
                return _runButtonEnabled;
            }

            set
            {
                _runButtonEnabled = value;
                OnPropertyChanged("RunButtonEnabled");
            }

        }
        #endregion

        #region StopButtonEnabled
        // Holds the value of the stop button enabled.
        private bool _stopButtonEnabled;

        /// <summary>
        /// Gets or sets the StopButtonEnabled.
        /// </summary>
        public bool StopButtonEnabled
        {
            get
            {
                return _stopButtonEnabled;
            }

            set
            {
                _stopButtonEnabled = value;
                OnPropertyChanged("StopButtonEnabled");
            }

        }
        #endregion

        #region PauseButtonEnabled
        // Holds the value of the pause button enabled.
        private bool _pauseButtonEnabled;

        /// <summary>
        /// Gets or sets the PauseButtonEnabled.
        /// </summary>
        public bool PauseButtonEnabled
        {
            get
            {
                return _pauseButtonEnabled;
            }

            set
            {
                _pauseButtonEnabled = value;
                OnPropertyChanged("PauseButtonEnabled");
            }

        }
        #endregion

        #region SettingsModel

        /// <summary>
        /// The tool settings.
        /// </summary>
        private GmasScriptManagerToolSettingsModel _settingsModel;

        /// <summary>
        /// Gets or sets the settings.
        /// </summary>
        /// <value>A Settings instance.</value>
        public override ToolSettingsModel SettingsModel
        {
            // Loaded on first access from the current settings by this tool's ID. When no entry
            // exists, a new one is created, its folders are reset from the user file settings, and
            // it is stored under the ID so later lookups find the same instance. An existing entry
            // of another type yields null through the as-cast, so the lookup repeats on the next
            // access.
            get
            {
                if (_settingsModel == null)
                {
                    SettingsModel settingsModel = EASApplicationContext.Instance.CurrentSettingsModel;

                    if (settingsModel.ToolSettings.ContainsKey(ID))
                    {
                        _settingsModel = settingsModel.ToolSettings[ID] as GmasScriptManagerToolSettingsModel;
                    }
                    else
                    {
                        _settingsModel = new GmasScriptManagerToolSettingsModel();
                        _settingsModel.ResetFolders(settingsModel.UserFilesSettings);
                        settingsModel.ToolSettings[ID] = _settingsModel;
                    }

                }

                return _settingsModel;
            }

            set
            {
                // A value of any other settings type is stored as null, which makes the next get
                // look the settings up again.
                _settingsModel = value as GmasScriptManagerToolSettingsModel;
            }

        }
        #endregion

        #region Axis Tool Objects

        /// <summary>
        /// the Axes status model.
        /// </summary>
        private GmasMultiAxesMotionToolModel _axesStatusModel;

        /// <summary>
        /// Gets or sets the AxesStatusModel.
        /// </summary>
        public GmasMultiAxesMotionToolModel AxesStatusModel
        {
            // Must be set before the tool is activated or a target selected, since OnActiveChanged
            // and OnSelectedTargetChanged use it without a null check.
            get
            {
                return _axesStatusModel;
            }

            set
            {
                _axesStatusModel = value;
                OnPropertyChanged("AxesStatusModel");
            }

        }

        /// <summary>
        /// Gets or sets the axes targets.
        /// </summary>
        public IList<ITargetModel> AxisTargets
        {
            get
            {
                return _axisTargets;
            }

            // UpdateAxes runs before PropertyChanged, so listeners see commands already remapped
            // to the new axes.
            private set
            {
                _axisTargets = value;
                UpdateAxes();
                OnPropertyChanged("AxisTargets");
            }
        }

        private TargetModel _selectedGmasTarget;

        /// <summary>
        /// Gets or sets the gmas.
        /// </summary>
        public TargetModel SelectedGmasTarget
        {
            get
            {
                return _selectedGmasTarget;
            }

            // Targets are compared by Name, so assigning a different instance with the same name
            // keeps the current one. The version handler moves to the new target, and a version
            // change is raised when a first target has a known version, when a switch changes the
            // version, or when clearing drops a known version. Example: old "1.2" to a new target
            // also "1.2" raises nothing; old "1.2" to null raises once.
            set
            {
                if (_selectedGmasTarget == null)
                {
                    if (value != null)
                    {
                        _selectedGmasTarget = value;
                        _selectedGmasTarget.VersionChanged += SelectedGmasTarget_VersionChanged;
                        if (!string.IsNullOrEmpty(SelectedGmasTarget.Version) && SelectedGmasTarget.Version != NotationConventions.Unknown)
                            SelectedGmasTarget_VersionChanged(this, null);
                    }
                }
                else if (value == null || _selectedGmasTarget.Name != value.Name)
                {
                    _selectedGmasTarget.VersionChanged -= SelectedGmasTarget_VersionChanged;
                    string oldVersion = _selectedGmasTarget.Version;
                    _selectedGmasTarget = value;
                    if (_selectedGmasTarget != null)
                    {
                        _selectedGmasTarget.VersionChanged += SelectedGmasTarget_VersionChanged;
                        if (oldVersion != _selectedGmasTarget.Version)
                            SelectedGmasTarget_VersionChanged(this, null);
                    }
                    else if (!string.IsNullOrEmpty(oldVersion) && oldVersion != NotationConventions.Unknown)
                        SelectedGmasTarget_VersionChanged(this, null);
                }
                // PropertyChanged is raised on every assignment, including ones that change
                // nothing.
                OnPropertyChanged("SelectedGmasTarget");
            }
        }

        /// <summary>
        /// holds the current slected axis target
        /// </summary>
        private ITargetModel _selectedAxisTarget;

        /// <summary>
        /// Gets or sets the SelectedAxisTarget.
        /// </summary>
        public ITargetModel SelectedAxisTarget
        {
            get
            {
                return _selectedAxisTarget;
            }

            // Compared by Name as well; PropertyChanged and SelectedAxisTargetChangedEvent are
            // raised only on an actual change, including a change to null.
            set
            {
                if (_selectedAxisTarget == null)
                {
                    if (value != null)
                    {
                        _selectedAxisTarget = value;
                        OnPropertyChanged("SelectedAxisTarget");
                        OnSelectedAxisTargetChangedEvent();
                    }
                }
                else if (value == null || _selectedAxisTarget.Name != value.Name)
                {
                    _selectedAxisTarget = value;
                    OnPropertyChanged("SelectedAxisTarget");
                    OnSelectedAxisTargetChangedEvent();
                }
            }
        }
        #endregion

        #region Script Commands Objects

        /// <summary>
        /// Gets the group commands.
        /// </summary>
        public ScriptCommandRepository GroupCommandRepository
        {
            // The repositories belong to the MaestroScriptCommands singleton, so every tool
            // instance sees the same command sets.
            get { return MaestroScriptCommands.Instance.GroupCommandRepository; }
        }

        /// <summary>
        /// Gets the axis commands.
        /// </summary>
        public ScriptCommandRepository AxisCommandRepository
        {
            get { return MaestroScriptCommands.Instance.AxisCommandRepository; }
        }

        /// <summary>
        /// Gets the io commands.
        /// </summary>
        public ScriptCommandRepository IOCommandRepository
        {
            get { return MaestroScriptCommands.Instance.IOCommandRepository; }
        }

        /// <summary>
        /// Gets the independent commands.
        /// </summary>
        public ScriptCommandRepository IndependentCommandRepository
        {
            get { return MaestroScriptCommands.Instance.IndependentCommandRepository; }
        }

        #endregion

        #region Script Objects

        /// <summary>
        /// Holds the file relative path.
        /// </summary>
        private string _scriptFilePath;

        /// <summary>
        /// Gets or sets the file relative path.
        /// </summary>
        public string ScriptFilePath
        {
            get
            {
                return _scriptFilePath;
            }

            // Every set raises ScriptFileChangedEvent and then PropertyChanged, even with an
            // unchanged value.
            set
            {
                _scriptFilePath = value;
                OnScriptFileChangedEvent();
                OnPropertyChanged("ScriptFilePath");
            }
        }

        /// <summary>
        /// Gets or sets the script file name. (just file name without the path)
        /// </summary>
        public string ScriptFileName
        {
            get
            {
                return _scriptFileName;
            }

            // The status bar is refreshed first so it shows the new name.
            set
            {
                _scriptFileName = value;
                UpdateStatusBar();
                OnScriptFileChangedEvent();
                OnPropertyChanged("ScriptFileName");
            }
        }

        /// <summary>
        /// Holds the script model.
        /// </summary>
        private GmasScriptModel _scriptModel;

        /// <summary>
        /// Gets or sets the script model.
        /// </summary>
        public GmasScriptModel ScriptModel
        {
            get
            {
                return _scriptModel;
            }

            // Replacing the model moves the validity, comment and property-change subscriptions
            // from the old model to the new one, reloads the personality parameters for the
            // target's version, and then reports both models. Assigning the same instance does
            // nothing; assigning null only unhooks the old model.
            set
            {
                if (_scriptModel != value)
                {
                    if (_scriptModel != null)
                    {
                        _scriptModel.ValidScriptFileChangedEvent -= _scriptModel_ValidScriptFileChangedEvent;
                        _scriptModel.CommentChangeEvent -= _scriptModel_CommentChangeEvent;
                        _scriptModel.PropItemModelValueChangededEvent -= _scriptModel_PropItemModelValueChangededEvent;
                    }

                    GmasScriptModel oldGmasScriptModel = _scriptModel;
                    _scriptModel = value;

                    if (_scriptModel != null)
                    {
                        _scriptModel.ValidScriptFileChangedEvent += _scriptModel_ValidScriptFileChangedEvent;
                        _scriptModel.CommentChangeEvent -= _scriptModel_CommentChangeEvent;
                        _scriptModel.CommentChangeEvent += _scriptModel_CommentChangeEvent;
                        _scriptModel.PropItemModelValueChangededEvent -= _scriptModel_PropItemModelValueChangededEvent;
                        _scriptModel.PropItemModelValueChangededEvent += _scriptModel_PropItemModelValueChangededEvent;
                        SetParameters();
                    }

                    OnScriptModelChangedEvent(oldGmasScriptModel, _scriptModel);
                    OnPropertyChanged("ScriptModel");
                }
            }
        }

        /// <summary>
        /// holds the available command
        /// </summary>
        private ScriptCommand _availableCommand;

        /// <summary>
        /// Gets or sets the AvailableCommand.
        /// </summary>
        public ScriptCommand AvailableCommand
        {
            get
            {
                return _availableCommand;
            }

            // Raises AvailableCommandChangedEvent and then HaveScriptChangedEvent on every set.
            set
            {
                _availableCommand = value;
                OnAvailableCommandChangedEvent();
                if (HaveScriptChangedEvent != null)
                {
                    HaveScriptChangedEvent();
                }
            }
        }

        /// <summary>
        /// Holds the script runtime model.
        /// </summary>
        private GmasScriptRuntimeModel _runtimeModel;

        /// <summary>
        /// Gets the script runtime model.
        /// </summary>
        public GmasScriptRuntimeModel RuntimeModel
        {
            get
            {
                return _runtimeModel;
            }
        }

        #endregion
        public static List<string> NonEditableAliasesList { get; private set; }

        /// <summary>
        /// Copies the current name and path into the selected target's default entry and stores
        /// whether the file is saved. SelectedGmasTarget must be set whenever the map exists, since
        /// its Name is read. A saved file's folder becomes the default load/save folder.
        /// </summary>
        public void SetDefualtPathAfterSaveOrLoad(bool isSaved)
        {
            if (_scriptModelList != null && _scriptModelList.ContainsKey(SelectedGmasTarget.Name))
            {
                _scriptModelList[SelectedGmasTarget.Name].GmasFileName = ScriptFileName;
                _scriptModelList[SelectedGmasTarget.Name].GmasPath = ScriptFilePath;
                _scriptModelList[SelectedGmasTarget.Name].IsSavedFile = isSaved;
            }

            if (isSaved)
            {
                SettingsModel.LoadSavePath = ScriptFilePath;
            }
        }

        /// <summary>
        /// Makes an open script current for editing. Ignored while OnLoadFromXml is set, which
        /// keeps nested loads from switching models. Resetting the flag to false rather than
        /// restoring it matches the earlier value, because the method only proceeds when the flag
        /// was false.
        /// </summary>
        public void ChangedGmasScriptModel(DefualtLoadGmasScriptModel defualtScriptModel)
        {
            if (defualtScriptModel != null && !OnLoadFromXml)
            {
                ScriptModel = defualtScriptModel.GmasScriptModel;
                // The axes and parameters managers are emptied, and then every command of this
                // model is activated again for this tool.
                ScriptModel.AxesManager.ClearAxes();
                ScriptModel.ParametersManager.ClearParameters();
                OnLoadFromXml = true;
                foreach (ScriptCommand command in ScriptModel.CommandList)
                {
                    ScriptCommandFactory.ActivateCommand(this, command);
                }

                OnLoadFromXml = false;

                // Path and name come from the entry, so the status bar and file listeners show the
                // switched script.
                ScriptFileName = defualtScriptModel.GmasFileName;
                ScriptFilePath = defualtScriptModel.GmasPath;

                if (HaveScriptChangedEvent != null)
                {
                    HaveScriptChangedEvent();
                }
            }

        }

        /// <summary>
        /// Leaves the selection alone if any open script is already selected. Otherwise the first
        /// one is selected and made current through the ScriptModel setter, without activating its
        /// commands again as ChangedGmasScriptModel does. An empty list changes nothing.
        /// </summary>
        public void SetDefultSelectedScript()
        {
            foreach (var script in MultyScriptModelList)
            {
                if (script.GmasScriptModel.IsSelected) return;
            }

            if (MultyScriptModelList.Count > 0 && MultyScriptModelList.First() != null)
            {
                MultyScriptModelList.First().GmasScriptModel.IsSelected = true;
                ScriptModel = MultyScriptModelList.First().GmasScriptModel;
                ScriptFileName = MultyScriptModelList.First().GmasFileName;
                ScriptFilePath = MultyScriptModelList.First().GmasPath;
            }            
        }       

        #region Private Methods

        /// <summary>
        /// Mirrors the tool's selected target into SelectedGmasTarget. A target already known by
        /// name gets its default script and collection back with commands activated again; an
        /// unknown target gets a new model and collection and is registered through
        /// AddGmasToDictionay. With no target, an empty model and list are set and HaveScript is
        /// cleared.
        /// </summary>
        protected override void OnSelectedTargetChanged(TargetSelectionEventArgs e)
        {
            base.OnSelectedTargetChanged(e);

            SelectedGmasTarget = SelectedTarget;

            if (SelectedTarget != null)
            {
                if (e.OldTarget == null && SelectedTarget.Communication != null && _runtimeModel.SelectedGmasTarget != SelectedGmasTarget)
                {
                    // The runtime model receives the target's communication only on the first
                    // selection, when it is not yet bound to this target.
                    RuntimeModel.GMASCommunication = SelectedTarget.Communication as IGMASCommunication;
                }

                if(_scriptModelList != null && _scriptModelList.ContainsKey(SelectedGmasTarget.Name))
                {
                    ScriptModel = _scriptModelList[SelectedGmasTarget.Name].GmasScriptModel;
                    ScriptModel.AxesManager.ClearAxes();
                    ScriptModel.ParametersManager.ClearParameters();

                    // The flag is raised during activation and then restored to its earlier value,
                    // so property changes made while activating are not recorded as undo actions.
                    bool tempOnLoadFromXml = OnLoadFromXml;
                    OnLoadFromXml = true;

                    foreach (ScriptCommand command in ScriptModel.CommandList)
                    {
                        ScriptCommandFactory.ActivateCommand(this, command);
                    }

                    OnLoadFromXml = tempOnLoadFromXml;
                    ScriptFilePath = _scriptModelList[SelectedGmasTarget.Name].GmasPath;
                    ScriptFileName = _scriptModelList[SelectedGmasTarget.Name].GmasFileName;

                    // Throws KeyNotFoundException if the collection map holds no entry for this
                    // target object, since the two maps are keyed differently.
                    MultyScriptModelList = GmasMultyScriptModelList[SelectedGmasTarget];

                    // HaveScript reads the list count, so raising PropertyChanged refreshes
                    // bindings without touching its backing field.
                    OnPropertyChanged("HaveScript");
                }
                else 
                {
                    // The new model must be current before AddGmasToDictionay, which stores
                    // ScriptModel in the new default entry.
                    ScriptModel = new GmasScriptModel();

                    MultyScriptModelList = new BetterObservableCollection<DefualtLoadGmasScriptModel>();

                    _multyScriptModelList.CollectionChanged -= MultyScriptModelList_CollectionChanged;
                    _multyScriptModelList.CollectionChanged += MultyScriptModelList_CollectionChanged;

                    AddGmasToDictionay();
                }
                // The runtime model is bound to a target only on the first selection; later
                // switches between targets leave it on its target, so a running script keeps
                // running there.
                if (e.OldTarget == null && _runtimeModel.SelectedGmasTarget != SelectedGmasTarget)
                {
                    _runtimeModel.SelectedGmasTarget = SelectedGmasTarget;
                    _runtimeModel.ScriptModel = ScriptModel;
                }
                AxesStatusModel.SelectedTarget = SelectedTarget;
                SetParameters();
            }
            else 
            {
                ScriptModel = new GmasScriptModel();

                MultyScriptModelList = new BetterObservableCollection<DefualtLoadGmasScriptModel>();

                // Updates the backing field, so HaveScriptChangedEvent fires if scripts had been
                // open before.
                HaveScript = false;
            }
        }

        /// <summary>
        /// Every add, removal or clear recomputes HaveScript from the count.
        /// </summary>
        private void MultyScriptModelList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            HaveScript = MultyScriptModelList.Count > 0;
        }

        protected void OnSelectedAxisTargetChangedEvent()
        {
            if(SelectedAxisTargetChangedEvent != null)
            {
                SelectedAxisTargetChangedEvent(this, EventArgs.Empty);
            }
        }

        private void OnAvailableCommandChangedEvent()
        {
            if (AvailableCommandChangedEvent != null)
            {
                AvailableCommandChangedEvent(this, EventArgs.Empty);
            }
        }

        private void OnScriptFileChangedEvent()
        {
            if (ScriptFileChangedEvent != null)
            {
                ScriptFileChangedEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Passes both the replaced model and the new one; either may be null.
        /// </summary>
        private void OnScriptModelChangedEvent(GmasScriptModel oldGmasScriptModel, GmasScriptModel newGmasScriptModel)
        {
            if (ScriptModelChangedEvent != null)
            {
                ScriptModelChangedEvent(this, new ScriptModelChangedEventArgs(oldGmasScriptModel, newGmasScriptModel));
            }
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Called when active changed.
        /// </summary>
        /// <param name="e">An EventArgs instance.</param>
        protected override void OnActiveChanged(EventArgs e)
        {
            // The axes status model is activated and deactivated together with this tool.
            base.OnActiveChanged(e);
            if (Active)
            {
                AxesStatusModel.Activate();
            }
            else
            {
                AxesStatusModel.Deactivate();
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Throws KeyNotFoundException if no default entry exists for the target's name.
        /// </summary>
        public string GetScirptNameByGmasName(TargetModel selectedGmasTarget)
        {
            return _scriptModelList[selectedGmasTarget.Name].GmasFileName;
        }
        /// <summary>
        /// Deactivation is refused only while the runtime model is in Run state and a
        /// CanDeactivateRunningScript handler returns false. Without a handler, or in any other
        /// state such as Pause or Step, deactivation is allowed.
        /// </summary>
        public override bool CanDeactivate()
        {
            return _runtimeModel.RunningState != GmasScriptRunningState.Run ||
                CanDeactivateRunningScript == null || CanDeactivateRunningScript(this, EventArgs.Empty);
        }
        /// <summary>
        /// Collects the dirty scripts of every target, not only the selected one, as saveable files
        /// of this tool. When nothing is dirty, the workspace path files are written at once.
        /// </summary>
        public override List<FileModel> GetUnsavedFiles() 
        {
            List<FileModel> files = new List<FileModel>();
            foreach (var model in GmasMultyScriptModelList)
            {
                foreach (var script in model.Value)
                {
                    if(script.GmasScriptModel.IsDirty)
                    {
                        var file = new FileModel()
                        {
                            ToolModel = this.ID,
                            FileName = script.GmasFileName,
                            CanBeSaved = true
                        };
                        files.Add(file);
                    }
                }
            }
            if (files.Count == 0)
            {
                SavePathsAtWorkspace();
            }

            return files;
        }

        public override void ChangeIsDirtyFileAfterCancel()
        {
        }

        /// <summary>
        /// Keeps AxisTargets in line with the given controller children. isTheSame becomes true
        /// when the filtered set differs from the current one; a changed set is sorted by name and
        /// assigned, otherwise the existing axes only refresh their units, PI variables and command
        /// properties. An empty input clears the list and selection only if axes were listed
        /// before.
        /// </summary>
        public void UpdateAxisTargets(TargetModelsCollection axisTargets)
        {
            // Create an axes collection.
            IList<ITargetModel> tempAxis = new List<ITargetModel>();
            
            // If there are no axes return.
            if (axisTargets.Count == 0)
            {
                if (_axisTargets.Count > 0)
                {
                    AxisTargets = tempAxis;
                    SelectedAxisTarget = null;
                }
            }
            else
            {
                // Check if the Axis Target list is changed.
                bool isTheSame = false;

                // Go over all axes.
                foreach (TargetModel axis in axisTargets)
                {
                    // Only the three drive network types and groups are kept as axis targets; any
                    // other child is skipped.
                    if ((axis.TargetType == TargetType.DriveNGGMASNetwork) || (axis.TargetType == TargetType.DriveSimpleIQGMASNetwork) ||
                        (axis.TargetType == TargetType.DriveIOGMASNetwork) || (axis.TargetType == TargetType.Group))
                    {
                        tempAxis.Add(axis);
                        // A group also counts as changed when its axis count differs from the
                        // number of axes its script target holds, so a group that gained or lost a
                        // member is remapped.
                        if (!AxisTargets.Contains(axis) || ((axis.TargetType == TargetType.Group) && (((GMASGroupTargetModel)axis).Axes.Count != ScriptModel.AxesManager.GetScriptTarget(axis).NumAxes)))
                        {
                            isTheSame = true;
                        }
                    }
                }

                // A target that is listed now but missing from the new set is also a change.
                foreach (var target in AxisTargets)
                {
                    if (!tempAxis.Contains(target))
                    {
                        isTheSame = true;
                    }
                }

                if (isTheSame)
                {
                    // Update axis list only if the axes were changed.
                    AxisTargets = tempAxis.ToList().OrderBy(x => x.Name).ToList();

                    // if there is no selected axes
                    if ((SelectedAxisTarget == null) || (!tempAxis.Contains(SelectedAxisTarget)))
                    {
                        // selecte the first target on the tool ribbon
                        // notes that it not always index = 0 because the axe is sort by name
                        SelectedAxisTarget = AxisTargets.Count > 0 ? AxisTargets[0] : null;
                    }
                }
                else       // with no change in the axis
                {
                    // Update the script target of all the axes
                    ScriptModel.AxesManager.UpdateScriptTargetsUU(AxisTargets);      // update the UU value if exist (UU1, UU2)
                    ScriptModel.AxesManager.UpdateScriptTargetsPIVaiables(AxisTargets);      // update the PI variables

                    // update all the commands property
                    foreach (ScriptCommand command in ScriptModel.CommandList)
                    {
                        ScriptCommandFactory.SetAxisProperties(AxisTargets, SelectedAxisTarget, command.PropertyList, false, ScriptModel.AxesManager);
                        ScriptCommandFactory.UpdatePIVariblesProperties(command.PropertyList);
                    }
                }
            }
        }

        private List<string> LoadMultyPaths(string path)
        {
            try
            {
                using (XamlXmlReader reader = new XamlXmlReader(path))
                {
                    string multyScriptModels = XamlServices.Load(reader) as string;
                    reader.Close();
                    return new List<string>(multyScriptModels.Split(new string[] { "**/folder/**" }, StringSplitOptions.RemoveEmptyEntries));
                }
            }
            catch
            {
                OnLoadFromXml = false;
            }

            return null;
        }

        /// <summary>
        /// Raises LoadFromWorkspace with OnLoadFromXml set, so its handlers fill
        /// MultyScriptModelList without recording undo. The flag is cleared before
        /// ChangedGmasScriptModel is called, because that method does nothing while the flag is
        /// set; the last loaded script then becomes current.
        /// </summary>
        private bool LoadPathFromWorkspace()
        {
            OnLoadFromXml = true;
            if (SelectedGmasTarget != null)
            { 
                OnLoadFromWorkspace();
            }
            OnLoadFromXml = false;

            if(MultyScriptModelList != null && MultyScriptModelList.Count != 0)
            {
                ChangedGmasScriptModel(MultyScriptModelList.Last());
            }

            return MultyScriptModelList.Count > 0;
        }

        /// <summary>
        /// LoadPathFromWorkspace raises it and afterwards checks MultyScriptModelList to see
        /// whether anything was loaded.
        /// </summary>
        public event EventHandler LoadFromWorkspace;

        protected void OnLoadFromWorkspace()
        {
            if(LoadFromWorkspace != null)
            {
                LoadFromWorkspace(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Records an undo action for each property edit, except during undo/redo replay, during
        /// loading, or while the runtime model is not stopped on the selected target. Example: a
        /// script running on another target does not block recording here, while one running on the
        /// selected target does.
        /// </summary>
        private void _scriptModel_PropItemModelValueChangededEvent(object oldValue, string name, ScriptCommand command)
        {
            if (UndoRedoMode || OnLoadFromXml ||
                (SelectedGmasTarget == RuntimeModel.SelectedGmasTarget ? !GmasScriptRuntimeModel.IsStoppedState(RuntimeModel.RunningState) : false)) //if script is running
            {
                return;
            }

            //Add the undo command
            PropertyValueChangeUndoAction undo = new PropertyValueChangeUndoAction();
            undo.AddChangedTheProperty(oldValue, name, command);
            ScriptModel.UndoRedoManager.AddUndoCommand(undo);
        }

        /// <summary>
        /// Builds the paths string of multy gmas scripts.
        /// </summary>
        public string SaveMultyScripts(ObservableCollection<DefualtLoadGmasScriptModel> list)
        {
            string listToString = "";
            foreach (var script in list)
            {
                listToString += script.DefualtLoadPath + "**/folder/**";   
            }

            return listToString;
        }
        #endregion

        /// <summary>
        /// Writes every target's path list to its own folder under the workspace directory. Nothing
        /// is written while no default entry exists. Only the file write is inside the try; its
        /// failures are ignored and the next target is processed.
        /// </summary>
        public void SavePathsAtWorkspace()
        {
            if (_scriptModelList != null && _scriptModelList.Count > 0)
            {
                string path = Path.GetDirectoryName(MainModel.Instance.Workspace.Path);
                foreach (var targetScript in GmasMultyScriptModelList)
                {
                    // The folder name is the target key's string form appended to the Targets
                    // folder.
                    string targetScriptPath = path + TARGET_FOLDER + targetScript.Key;
                    if (!Directory.Exists(targetScriptPath))
                    {
                        Directory.CreateDirectory(targetScriptPath);
                    }

                    if (Directory.Exists(targetScriptPath))
                    {
                        try
                        {
                            using (XmlWriter writer = XmlWriter.Create(targetScriptPath + "\\" + GMAS_SCRIP_DEFAULTNAME))
                            {
                                XamlServices.Save(writer, SaveMultyScripts(targetScript.Value));
                            }
                        }
                        catch {}
                    }
                }
            }
        }

        /// <summary>
        /// Posts "file name, running state" to the status bar while the tool is visible; a missing
        /// file name shows as Unknown. The running state is read from the runtime model only when
        /// it is bound to the selected target; otherwise the script counts as stopped. An error
        /// message takes precedence over an info message, and both are shown only for the runtime's
        /// own target.
        /// </summary>
        public void UpdateStatusBar()
        {
            if (Visible)
            {
                string scriptFileName = String.IsNullOrEmpty(ScriptFileName) ? NotationConventions.Unknown : ScriptFileName;
                string runningState = String.Empty;

                bool isSelectedTarget = RuntimeModel.SelectedGmasTarget == SelectedGmasTarget;
                if (!isSelectedTarget)
                {
                    runningState = Tools.Model.Properties.Resources.ScriptManagerStoppedStatus;
                }
                else
                {
                    // Stop and Error show as stopped, Run and Step as running, Pause as paused;
                    // any other state leaves the state text empty.
                    switch (RuntimeModel.RunningState)
                    {
                        case GmasScriptRunningState.Stop:
                        case GmasScriptRunningState.Error:
                            runningState = Tools.Model.Properties.Resources.ScriptManagerStoppedStatus;
                            break;
                        case GmasScriptRunningState.Run:
                        case GmasScriptRunningState.Step:
                            runningState = Tools.Model.Properties.Resources.ScriptManagerRunningStatus;
                            break;
                        case GmasScriptRunningState.Pause:
                            runningState = Tools.Model.Properties.Resources.ScriptManagerPausedStatus;
                            break;
                    }
                }
                string msg = String.Format(Tools.Model.Properties.Resources.ScriptManagerStatusFormat, scriptFileName, runningState);
                EASApplicationContext.Instance.StatusModel.PostDefaultMessage(msg);

                if (isSelectedTarget && !String.IsNullOrEmpty(RuntimeModel.ErrorMessage))
                {
                    msg = msg + " " + RuntimeModel.ErrorMessage;
                    EASApplicationContext.Instance.StatusModel.Error(msg);
                }
                else if (isSelectedTarget && !String.IsNullOrEmpty(RuntimeModel.InfoMessage))
                {
                    msg = msg + " " + RuntimeModel.InfoMessage;
                    EASApplicationContext.Instance.StatusModel.PostPersistentMessage(Core.Model.StatusModel.StatusEnum.NotDefined, msg);
                }

                // Undo/redo stays allowed when the runtime model is on another target; on the
                // selected target it is allowed only in a stopped state. While the tool is hidden
                // this is not updated.
                CanDoUndoRedo = SelectedGmasTarget == RuntimeModel.SelectedGmasTarget ? GmasScriptRuntimeModel.IsStoppedState(RuntimeModel.RunningState) : true;
            }
        }

        /// <summary>
        /// Loads the parameter dictionary of the personality that matches the target version, using
        /// "Default" when no target is selected or the version is empty or Unknown. Parameters are
        /// cleared in every case, but the dictionary is replaced only when a personality is found,
        /// so otherwise the earlier one stays.
        /// </summary>
        public void SetParameters()
        {
            string version = "Default";
            if (SelectedGmasTarget != null && !string.IsNullOrEmpty(SelectedTarget.Version) && SelectedTarget.Version != NotationConventions.Unknown)
            {
                version = SelectedTarget.Version;
            }

            MaestroPersonality personality = (MaestroPersonality)PersonalitiesRepository.Instance.GetPersonality(DeviceType.EAS, version);
            ScriptModel.ParametersManager.ClearParameters();
            if (personality != null)
            {
                ScriptModel.ParametersDictionary = personality.ParametersDictionary;
            }
        }

        /// <summary>
        /// Refreshes the runtime model's communication when it is bound to the selected target, and
        /// remaps axes on Connect. UndoRedoMode is held true meanwhile so the resulting property
        /// changes are not recorded as undo actions.
        /// </summary>
        public void SetGMASCommunication(CommunicationEventType communicationType)
        {
            UndoRedoMode = true;

            if (_runtimeModel.SelectedGmasTarget == SelectedGmasTarget)
            {
                RuntimeModel.GMASCommunication = SelectedTarget.Communication as IGMASCommunication;
            }

            if (communicationType == CommunicationEventType.Connect)
            {
                UpdateAxes();
            }

            UndoRedoMode = false;
        }

        /// <summary>
        /// Sorts each category's items by name, and the items of subcategories one level down;
        /// deeper levels keep their order. The repository is changed in place and the same instance
        /// is returned.
        /// </summary>
        private ScriptCommandRepository SortRepository(ScriptCommandRepository repository)
        {
            foreach (var category in repository.Categories)
            {
                category.Items = category.Items.OrderBy(i => i.Name).ToList();
                foreach (var item in category.Items)
                {
                    if (item is ScriptCommandCategory)
                    {
                        ((ScriptCommandCategory)item).Items = ((ScriptCommandCategory)item).Items.OrderBy(si => si.Name).ToList();
                    }
                }
            }

            return repository;
        }

        #region Private Methods
        /// <summary>
        /// Rebuilds the script's axis bindings from AxisTargets, but only while SelectedGmasTarget
        /// is the same object as the tool's SelectedTarget. For each command the axis and
        /// PI-variable properties are set again, and every property whose name contains "Node"
        /// rebuilds its axes array.
        /// </summary>
        private void UpdateAxes()
        {
            if (SelectedGmasTarget == SelectedTarget)
            {
                ScriptModel.AxesManager.ClearAxes();
                foreach (ScriptCommand command in ScriptModel.CommandList)
                {
                    ScriptCommandFactory.SetAxisProperties(AxisTargets, SelectedAxisTarget, command.PropertyList, false, ScriptModel.AxesManager);
                    ScriptCommandFactory.UpdatePIVariblesProperties(command.PropertyList);

                    IEnumerable<IPropItem> props = command.PropertyList.Where(x => x.Name.Contains("Node"));
                    // The flag is raised per command and restored to its earlier value, so array
                    // changes are not recorded as undo actions.
                    bool tempOnLoadFromXml = OnLoadFromXml;
                    OnLoadFromXml = true;
                    foreach (IPropItem prop in props)
                    {
                        ScriptCommandFactory.SetAxesArray(AxisTargets, prop, ScriptModel.AxesManager);
                    }
                    OnLoadFromXml = tempOnLoadFromXml;

                }
            }
        }

        /// <summary>
        /// While a script runs, copies the motion settings of the axis or group picked in a motion
        /// command into that command's other properties. It returns early for non-motion commands,
        /// during loading, when the runtime model is not running, when the value is not a script
        /// target, or when no listed axis target matches.
        /// </summary>
        private void ScriptCommand_AxisPropItemChanged(AxisPropItemChangedEventData data)
        {
            /////////////////////////////////////////////////////////////////////////
            //update the tab referance when the script target or the target selction in the tool ribon change
            /////////////////////////////////////////////////////////////////////////
            if (!ScriptCommandFactory.IsMotionCommand(data.ScriptCommand))
            {
                return;
            }

            if (OnLoadFromXml || RuntimeModel.IsRunning == IsRunningState.NotRunning)
            {
                return;
            }

            var targetModel = data.AxisPropItem.Value.Value as ScriptTargetModel;
            if (targetModel == null)
            {
                return;
            }

            GMASChildTargetModel changed = null;
            foreach (ITargetModel target in AxisTargets)
            {
                // IDs are compared together with whether the target is a group, so an axis and a
                // group sharing an ID are not confused.
                if (target.ID == targetModel.ID && (target.TargetType == TargetType.Group) == targetModel.IsGroup)
                {
                    changed = target as GMASChildTargetModel;
                    break;
                }
            }

            if(changed == null)
            {
                return;
            }

            // Commands whose ID starts with "Hom" take the homing position, velocity, acceleration
            // and buffer mode instead of the normal motion values.
            var isHom = data.ScriptCommand.ID.StartsWith("Hom");
            foreach (IPropItem propItem in data.ScriptCommand.PropertyList)
            {
                string name = propItem.Name;
                switch (name)
                {
                    case "Position":
                        // Position exists only in axis motion parameters; for a group the property
                        // is skipped.
                        if (!(changed.MotionParameters is GmasAxisMotionModel)) continue;
                        if (isHom)
                        {
                            propItem.SetValue(((GmasAxisMotionModel)changed.MotionParameters).HomePosition);
                        }
                        else if (data.ScriptCommand.ID == "MoveAbsoluteRepCommand")
                        {
                            propItem.SetValue((changed.MotionParameters as GmasAxisMotionModel).AbsolutePosition2);
                        }
                        else
                        {
                            propItem.SetValue((changed.MotionParameters as GmasAxisMotionModel).AbsolutePosition1);
                        }
                        break;
                    case "Velocity":
                        propItem.SetValue(isHom ? changed.MotionParameters.HomeVelocity : changed.MotionParameters.Speed);
                        break;
                    case "BufferMode":

                        // The filter enum is converted to the library's buffer mode, and the list
                        // entry holding that value is selected; if none matches, the property
                        // keeps its value.
                        MC_FILTER_BUFFERED_MODE_ENUM mode = isHom ? changed.MotionParameters.HomeBufferedMode : changed.MotionParameters.BufferedMode;
                        MC_BUFFERED_MODE_ENUM bufferValue = ConvFilterEnumToEnumValue(mode);
                        foreach (ListItemModel block in propItem.ValuesList)
                        {
                            if (bufferValue == (MC_BUFFERED_MODE_ENUM)block.Value)
                            {
                                propItem.SetValue(block);
                                break;
                            }
                        }
                        break;
                    case "Direction":
                        propItem.SetValue(changed.MotionParameters.Direction);
                        break;
                    case "Acceleration":
                        propItem.SetValue(isHom ? changed.MotionParameters.HomeAcceleration : changed.MotionParameters.Acceleration);
                        break;
                    case "Deceleration":
                        propItem.SetValue(changed.MotionParameters.Deceleration);
                        break;
                    case "Jerk":
                        propItem.SetValue(changed.MotionParameters.Jerk);
                        break;
                    case "HomingMethod":
                        // Selects the list entry whose value equals the target's homing method;
                        // with no match the value is kept.
                        foreach (ListItemModel block in propItem.ValuesList)
                        {
                            if (changed.MotionParameters.HomingMethod == (HomingMethodEnum)block.Value)
                            {
                                propItem.SetValue(block);
                                break;
                            }
                        }
                        break;
                    case "DistanceLimit":
                        // Converted to float, matching the property's type.
                        propItem.SetValue(Convert.ToSingle(changed.MotionParameters.DistanceLimit));
                        break;
                    case "TorqueLimit":
                        propItem.SetValue(changed.MotionParameters.TorqueLimit);
                        break;
                    case "TimeLimit":
                        // Converted to an unsigned 32-bit value.
                        propItem.SetValue(Convert.ToUInt32(changed.MotionParameters.TimeLimit));
                        break;
                    case "VelocityHigh":
                        propItem.SetValue(Convert.ToSingle(changed.MotionParameters.VelocityHigh));
                        break;
                    case "VelocityLow":
                        propItem.SetValue(Convert.ToSingle(changed.MotionParameters.VelocityLow));
                        break;
                    case "DetectionVelocityLimit":
                        propItem.SetValue(changed.MotionParameters.DetectionVelocityLimit);
                        break;
                    case "DetectionTimeLimit":
                        propItem.SetValue(Convert.ToUInt32(changed.MotionParameters.DetectionTimeLimit));
                        break;
                    case "ExecDelayMs":
                        // The execution delay takes the target's dwell time.
                        propItem.SetValue(changed.MotionParameters.DwellTime);
                        break;
                    case "Distance":
                        if (!(changed.MotionParameters is GmasAxisMotionModel)) continue;
                        propItem.SetValue(((GmasAxisMotionModel)changed.MotionParameters).RelativePosition);
                        break;
                    case "PositionArray":
                        // Fills a 16-slot array with the first absolute position of each group
                        // member, in the group's axis order, using the member found by name in
                        // AxisTargets. Members not found are skipped without leaving a gap, and
                        // unused slots stay 0; a group of three axes fills slots 0 to 2.
                        var grp = changed as GMASGroupTargetModel;
                        var positionArray = new double[16];
                        var i = 0;
                        foreach (var axis in grp.Axes.Values)
                        {
                            foreach (var target in AxisTargets)
                            {
                                if (target.Name == axis.Name)
                                {
                                    positionArray[i] = ((target as GMASNetworkTargetModel).MotionParameters as GmasAxisMotionModel).AbsolutePosition1;
                                    i++;
                                    break;
                                }
                            }
                        }
                        propItem.SetValue(positionArray);
                        break;
                    case "DistanceArray":
                        // Same as PositionArray, but with each member's relative position.
                        var group = changed as GMASGroupTargetModel;
                        var distanceArray = new double[16];
                        var distanceIndex = 0;
                        foreach (var axis in group.Axes.Values)
                        {
                            foreach (var target in AxisTargets)
                            {
                                if (target.Name == axis.Name)
                                {
                                    distanceArray[distanceIndex] = ((target as GMASNetworkTargetModel).MotionParameters as GmasAxisMotionModel).RelativePosition;
                                    distanceIndex++;
                                    break;
                                }
                            }
                        }
                        propItem.SetValue(distanceArray);
                        break;
                    case "TransitionMode":
                        // Selects the list entry equal to the group's transition mode; with no
                        // match the value is kept.
                        foreach (ListItemModel item in propItem.ValuesList)
                        {
                            if ((changed.MotionParameters as GmasGroupMotionModel).TransitionMode == (NC_TRANSITION_MODE_ENUM)item.Value)
                            {
                                propItem.SetValue(item);
                                break;
                            }
                        }
                        break;
                    case "CoordSystem":
                        // Coordinate system exists only for group motion; an axis skips this
                        // property.
                        var motion = changed.MotionParameters as GmasGroupMotionModel;
                        if (motion == null)
                        {
                            continue;
                        }
                        propItem.SetValue(motion.CoordSystem);
                        break;
                    case "TargetTorque":
                        // Target torque is copied only for axis motion, from the first torque
                        // command.
                        if (changed.MotionParameters is GmasAxisMotionModel)
                        {
                            propItem.SetValue(((GmasAxisMotionModel)changed.MotionParameters).TorqueCommand1);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Aborting and buffered map to their library values; every other filter value maps to
        /// Unbuffered.
        /// </summary>
        private MC_BUFFERED_MODE_ENUM ConvFilterEnumToEnumValue(MC_FILTER_BUFFERED_MODE_ENUM filterEnumVal)
        {
            switch (filterEnumVal)
            {
                case MC_FILTER_BUFFERED_MODE_ENUM.MC_ABORTING_MODE: return MC_BUFFERED_MODE_ENUM.Aborting;
                case MC_FILTER_BUFFERED_MODE_ENUM.MC_BUFFERED_MODE: return MC_BUFFERED_MODE_ENUM.Buffered;
                default: return MC_BUFFERED_MODE_ENUM.Unbuffered;
            }
        }

        /// <summary>
        /// Communication events of other targets are ignored; only the selected target object
        /// raises CommunicationChangedEvent.
        /// </summary>
        private void SelectedGmasTarget_CommunicationChanged(CommunicationEventData data)
        {
            if (data.TargetModel != null && data.TargetModel == SelectedGmasTarget)
                OnCommunicationChangedEvent(new CommunicationEventArgs(data.CommunicationEventType));
        }

        /// <summary>
        /// A event handler for the communication changed event.
        /// </summary>
        private void OnCommunicationChangedEvent(CommunicationEventArgs args)
        {
            if (CommunicationChangedEvent != null)
            {
                CommunicationChangedEvent(this, args);
            }
        }

        #region ChangeVersion

        // Holds the value of ChangeVersion.
        private bool changeVersion = false;

        /// <summary>
        /// Gets or sets the ChangeVersion.
        /// </summary>
        public bool ChangeVersion
        {
            get
            {
                return changeVersion;
            }
            set
            {
                changeVersion = value;
                OnPropertyChanged("ChangeVersion");
            }
        }
        #endregion

        /// <summary>
        /// ChangeVersion is toggled rather than set, so each version change gives a new value and a
        /// PropertyChanged that bindings react to.
        /// </summary>
        private void SelectedGmasTarget_VersionChanged(object sender, EventArgs e)
        {
            ChangeVersion = !ChangeVersion;
            OnVersionChangedEvent();
        }

        private void OnVersionChangedEvent()
        {
            if (VersionChangedEvent != null)
            {
                VersionChangedEvent(this, EventArgs.Empty);
            }
        }
        #endregion

        /// <summary>
        /// Every running-state change refreshes the status text and the undo/redo permission.
        /// </summary>
        private void RuntimeModel_RunningStateChangedEvent(GmasScriptRunningState oldState, GmasScriptRunningState newState)
        {
            UpdateStatusBar();
        }

        private void RuntimeModel_DetailsChanged(object sender, EventArgs e)
        {
            UpdateStatusBar();
        }

        /// <summary>
        /// The runtime model's validity follows the current script's validity.
        /// </summary>
        private void _scriptModel_ValidScriptFileChangedEvent(object sender, EventArgs e)
        {
            RuntimeModel.IsValidRunning = ScriptModel.IsValid;
        }

        /// <summary>
        /// Records an undo action for each comment change, holding the command's comment as it is
        /// when the event is raised; a null comment is stored as an empty string. Unlike property
        /// edits, this recording is not suppressed during loading or while running.
        /// </summary>
        private void _scriptModel_CommentChangeEvent(ScriptCommand command)
        {
            if (command.Comment != null)
            {
                ScriptModel.UndoRedoManager.AddUndoCommand(new CommentPropertyCommandUndoAction()
                {
                    Command = command,
                    OldComment = String.Copy(command.Comment),
                });
            }
            else
            {
                ScriptModel.UndoRedoManager.AddUndoCommand(new CommentPropertyCommandUndoAction()
                {
                    Command = command,
                    OldComment = ""
                });
            }
        }

        #region IBulkReadDesigner

        private List<BulkReadParam> _bulkReadParams;

        /// <summary>
        /// Get / Set target last bulk read parameters
        /// </summary>
        public List<BulkReadParam> BulkReadParams
        {
            // Returns parameters only for a Maestro target in the TwoBuffers bulk read mode,
            // otherwise null. The list is built on first qualifying access, the target is marked
            // as needing bulk read configuration, and the same list is returned afterwards.
            // Assigned values are ignored.
            get
            {
                MaestroTargetModel target = SelectedTarget as MaestroTargetModel;
                if (target == null || target.GMASBulkReadWorkingMode != GmasBulkReadModes.TwoBuffers)
                {
                    // no need to assign bulk read is target is not present or is not in mode 3 (callback)
                    return null;
                }

                if (_bulkReadParams == null)
                {
                    _bulkReadParams = BulkReadClientHelper.CreateParams(target.GMASBulkReadWorkingMode);
                    target.IsBulkReadNeedBeConfigured = true;
                }
                return _bulkReadParams;
            }
            set { }
        }

        /// <summary>
        /// Bulk read configuration
        /// </summary>
        public List<TargetModel> BulkReadConfig
        {
            // Returns null when the axes status model has no design entries. Otherwise it collects
            // the selected target of each entry that is a GMAS node, skipping one whose axis
            // reference is already in the list. Assigned values are ignored.
            get
            {
                if (AxesStatusModel == null || AxesStatusModel.DesignList == null || AxesStatusModel.DesignList.Count == 0)
                {
                    return null;
                }

                List<TargetModel> tempTargets = new List<TargetModel>();
                TargetModel targetModel;
                foreach (AxisMotionBaseToolModel axis in AxesStatusModel.DesignList)
                {
                    targetModel = axis.SelectedTarget;
                    if (targetModel is IGmasNodeModel && !BulkReadClientHelper.Contains(tempTargets, (targetModel as IGmasNodeModel).AxisReference))
                    {
                        tempTargets.Add(targetModel);
                    }
                }
                return tempTargets;
            }
            set { }
        }

        #endregion

        #region LOG

        private static readonly ILog log = LogManager.GetLogger(typeof(GmasScriptManagerToolModel));

        #endregion

        #region HelpKey

        /// <summary>
        /// Chooses the help topic in a fixed order: no script or current command gives the tool's
        /// topic; a function block with a name gives the prefix plus that name, so "Ramp" gives
        /// "IEC_Ramp"; then a selected axis gives single-axis commands and a selected group
        /// multiple-axes commands; otherwise the editing area topic.
        /// </summary>
        public override string HelpKey
        {
            get
            {
                if (ScriptModel == null || ScriptModel.CurrentCommand == null)
                {
                    return "GmasScriptManagerToolModel";
                }

                if (ScriptModel.CurrentCommand is FunctionBlockCommand)
                {
                    string functionBlockName = (ScriptModel.CurrentCommand as FunctionBlockCommand).FunctionBlockName;

                    if (!String.IsNullOrWhiteSpace(functionBlockName))
                    {
                        return helpPrefix + functionBlockName;
                    }
                }

                if (SelectedAxisTarget != null)
                {
                    if (SelectedAxisTarget.TargetType != TargetType.Group)
                    {
                        return "GMASScriptManagerSingleAxisCommands";
                    }

                    return "GMASScriptManagerMultipleAxesCommands";
                }

                return "GMASScriptManagerScriptEditingArea";
            }
        }
        #endregion

        /// <summary>
        /// Prefix that HelpKey puts before a function block name.
        /// </summary>
        private readonly string helpPrefix = "IEC_";
    }
}
