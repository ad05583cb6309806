/*
 * Backs the script manager ribbon tab by exposing one RelayCommand per ribbon button and a set of
 * enable flags, and keeps those flags in step with the attached tool model. Each button's Exec
 * method fetches a shared command object from CommandRepository by type and executes it against
 * the current GmasScriptManagerToolModel, so the ribbon holds no editing or run logic of its own.
 * Assigning ToolModel moves event subscriptions from the old tool, its script model and its
 * runtime model to the new ones. Later script model swaps and target swaps move their own
 * subscriptions the same way. Most of these change handlers end in UpdateButtons, which recomputes
 * the file, edit and run panel flags on the UI thread and writes some flags to this class and some
 * back onto the tool model.
 */
using System;
using System.Windows;

using GalaSoft.MvvmLight.Command;

using SyreLio.Ribbons.Core.ViewModel;
using SyreLio.Communication.Base;
using SyreLio.Core.Base.Prism;
using SyreLio.GmasScriptManager.Model;
using SyreLio.GmasScriptManager.Command.FileCommands;
using SyreLio.GmasScriptManager.Command;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.MultiAxesMotion;
using SyreLio.Controller.Command;
using SyreLio.GmasScriptManager.Command.RunCommands;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using System.Collections.Generic;
using System.Linq;
using SyreLio.GmasScriptManager.Model.Commands;

namespace SyreLio.Ribbons.ViewModel.RibbonTabs
{
    public class MaestroScriptManagerRibbonViewModel : RibbonViewModelBase, IToolRibbonTab
    {
        #region Fields

        /// <summary>
        /// Child view model for the multi-axes motion controls. The constructor creates it before
        /// any tool is attached, because the ToolModel setter writes the tool's axes status model
        /// into it.
        /// </summary>
        private MaestroMultiAxesMotionBaseRibbonViewModel _gmasAxsMotion;
        /// <summary>
        /// Backing fields for the enable flags this class owns. UpdateButtons writes the remaining
        /// button flags (Delete, Move, Duplicate, Run, Stop and so on) onto the tool model instead.
        /// </summary>
        private bool _insertAndAddButtonIsEnabled;
        private bool _saveAllButtonIsEnabled;
        private bool _deleteAllButtonIsEnabled, _variablesButtonIsEnabled;
        private bool _redoButtonIsEnabled, _undoButtonIsEnabled, _commentButtonIsEnabled, _unCommentButtonIsEnabled, _renumberButtonIsEnabled;

        /// <summary>
        /// Holds the attached tool, or null until ToolModel is given a GmasScriptManagerToolModel.
        /// UpdateButtons dereferences it without a null check. The ToolModel setter attaches the
        /// handlers that call UpdateButtons only after it has stored a non-null tool.
        /// </summary>
        private GmasScriptManagerToolModel _toolModel;

        /// <summary>
        /// Replacing the child view model raises a change notification, so the ribbon rebinds to
        /// the new instance.
        /// </summary>
        public MaestroMultiAxesMotionBaseRibbonViewModel GmasAxesMotion
        {
            get { return _gmasAxsMotion; }
            set
            {
                _gmasAxsMotion = value;
                OnPropertyChanged("GmasAxesMotion");
            }
        }

        /// <summary>
        /// Each enable flag raises PropertyChanged with its own name as a literal string. Renaming
        /// a property without changing its string stops the bound button from refreshing.
        /// </summary>
        public bool InsertAndAddButtonIsEnabled
        {
            get { return _insertAndAddButtonIsEnabled; }
            set
            {
                _insertAndAddButtonIsEnabled = value;
                OnPropertyChanged("InsertAndAddButtonIsEnabled");
            }
        }

        public bool SaveAllButtonIsEnabled
        {
            get { return _saveAllButtonIsEnabled; }
            set
            {
                _saveAllButtonIsEnabled = value;
                OnPropertyChanged("SaveAllButtonIsEnabled");
            }
        }

        public bool DeleteAllButtonIsEnabled
        {
            get { return _deleteAllButtonIsEnabled; }
            set
            {
                _deleteAllButtonIsEnabled = value;
                OnPropertyChanged("DeleteAllButtonIsEnabled");
            }
        }

        public bool VariablesButtonIsEnabled
        {
            get { return _variablesButtonIsEnabled; }
            set
            {
                _variablesButtonIsEnabled = value;
                OnPropertyChanged("VariablesButtonIsEnabled");
            }
        }

        public bool RedoButtonIsEnabled
        {
            get { return _redoButtonIsEnabled; }
            set
            {
                _redoButtonIsEnabled = value;
                OnPropertyChanged("RedoButtonIsEnabled");
            }
        }

        public bool UndoButtonIsEnabled
        {
            get { return _undoButtonIsEnabled; }
            set
            {
                _undoButtonIsEnabled = value;
                OnPropertyChanged("UndoButtonIsEnabled");
            }
        }

        public bool CommentButtonIsEnabled
        {
            get { return _commentButtonIsEnabled; }
            set
            {
                _commentButtonIsEnabled = value;
                OnPropertyChanged("CommentButtonIsEnabled");
            }
        }

        public bool UnCommentButtonIsEnabled
        {
            get { return _unCommentButtonIsEnabled; }
            set
            {
                _unCommentButtonIsEnabled = value;
                OnPropertyChanged("UnCommentButtonIsEnabled");
            }
        }

        public bool RenumberButtonIsEnabled
        {
            get { return _renumberButtonIsEnabled; }
            set
            {
                _renumberButtonIsEnabled = value;
                OnPropertyChanged("RenumberButtonIsEnabled");
            }
        }

        #endregion

        #region Commands

        #region Command: NewScriptFileCommand

        /// <summary>
        /// These command properties are assigned once in InitCommands. None is given a canExecute
        /// predicate, so button availability comes from the IsEnabled flags computed in
        /// UpdateButtons.
        /// </summary>
        public RelayCommand NewScriptFileCommand { get; set; }

        #endregion

        #region Command: LoadScriptFileCommand

        public RelayCommand LoadScriptFileCommand { get; set; }

        #endregion

        #region Command: SaveScriptFileCommand

        public RelayCommand SaveScriptFileCommand { get; set; }

        #endregion

        #region Command: SaveAsScriptFileCommand

        public RelayCommand SaveAsScriptFileCommand { get; set; }

        #endregion

        #region Command: SaveAllScriptFileCommand

        public RelayCommand SaveAllScriptFileCommand { get; set; }

        #endregion

        #region Command: RunScriptCommand

        public RelayCommand RunScriptCommand { get; set; }

        #endregion

        #region Command: StopScriptCommand

        public RelayCommand StopScriptCommand { get; set; }

        #endregion

        #region Command: PauseScriptCommand

        public RelayCommand PauseScriptCommand { get; set; }

        #endregion

        #region Command: StepOverScriptCommand

        public RelayCommand StepOverScriptCommand { get; set; }

        #endregion

        #region Command: RunToCursorScriptCommand

        public RelayCommand RunToCursorScriptCommand { get; set; }

        #endregion

        #region Command: RunFromCursorScriptCommand

        public RelayCommand RunFromCursorScriptCommand { get; set; }

        #endregion

        #region Command: InsertScriptCommand

        public RelayCommand InsertScriptCommand { get; set; }

        #endregion

        #region Command: AddScriptCommand

        public RelayCommand AddScriptCommand { get; set; }

        #endregion

        #region Command: DeleteScriptCommand

        public RelayCommand DeleteScriptCommand { get; set; }

        #endregion

        #region Command: DeleteAllScriptCommand

        public RelayCommand DeleteAllScriptCommand { get; set; }

        #endregion

        #region Command: AddScriptVariablesCommand

        public RelayCommand AddScriptVariablesCommand { get; set; }

        #endregion

        #region Command: MoveUpScriptCommand

        public RelayCommand MoveUpScriptCommand { get; set; }

        #endregion

        #region Command: MoveDownScriptCommand

        public RelayCommand MoveDownScriptCommand { get; set; }

        #endregion

        #region Command: CommentScriptCommand

        public RelayCommand CommentScriptCommand { get; set; }

        #endregion

        #region Command: UnCommentScriptCommand

        public RelayCommand UnCommentScriptCommand { get; set; }

        #endregion

        #region Command: DuplicateAfterScriptCommand

        public RelayCommand DuplicateAfterScriptCommand { get; set; }

        #endregion

        #region Command: DuplicateScriptCommand

        public RelayCommand DuplicateScriptCommand { get; set; }

        #endregion

        #region Command: RenumberScriptCommand

        public RelayCommand RenumberScriptCommand { get; set; }

        #endregion

        #region Command: UndoCommand

        public RelayCommand UndoCommand { get; set; }

        #endregion

        #region Command: RedoCommand

        public RelayCommand RedoCommand { get; set; }

        #endregion

        #region Command: SwitchLoactionCommand

        /// <summary>
        /// Bound to SwitchLoactionExec. UpdateButtons computes no enable flag for this button.
        /// </summary>
        public RelayCommand SwitchLoactionCommand { get; set; }

        #endregion

        #endregion

        #region Ctor

        /// <summary>
        /// GmasAxesMotion must exist before ToolModel is assigned, because the setter writes into
        /// it. The Messenger subscription uses ThreadOption.UIThread, so OnUpdateUI runs on the UI
        /// thread whichever thread publishes UpdateToolModelUIEvent.
        /// </summary>
        public MaestroScriptManagerRibbonViewModel()
        {
            InitCommands();
            GmasAxesMotion = new MaestroMultiAxesMotionBaseRibbonViewModel();
            Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Subscribe(OnUpdateUI, Microsoft.Practices.Prism.Events.ThreadOption.UIThread);
        }

        #endregion

        #region Init Command Methods

        /// <summary>
        /// Wires each ribbon command to its parameterless Exec method. Adding a ribbon button means
        /// adding a property above, a line here and an Exec method below.
        /// </summary>
        private void InitCommands()
        {
            InsertScriptCommand = new RelayCommand(InsertScriptExec);
            AddScriptCommand = new RelayCommand(AddScriptExec);
            DeleteScriptCommand = new RelayCommand(DeleteScriptExec);
            DeleteAllScriptCommand = new RelayCommand(DeleteAllScriptExec);
            MoveUpScriptCommand = new RelayCommand(MoveUpScriptExec);
            MoveDownScriptCommand = new RelayCommand(MoveDownScriptExec);
            CommentScriptCommand = new RelayCommand(CommentScriptExec);
            UnCommentScriptCommand = new RelayCommand(UnCommentScriptExec);
            RenumberScriptCommand = new RelayCommand(RenumberScriptExec);

            RedoCommand = new RelayCommand(RedoScriptExec);
            UndoCommand = new RelayCommand(UndoScriptExec);

            AddScriptVariablesCommand = new RelayCommand(AddScriptVariablesExec);
            DuplicateAfterScriptCommand = new RelayCommand(DuplicateAfterScriptExec);
            DuplicateScriptCommand = new RelayCommand(DuplicateScriptExec);
            SwitchLoactionCommand = new RelayCommand(SwitchLoactionExec);

            RunFromCursorScriptCommand = new RelayCommand(RunFromCursorScriptExec);
            RunToCursorScriptCommand = new RelayCommand(RunToCursorScriptExec);
            StepOverScriptCommand = new RelayCommand(StepOverScriptExec);
            PauseScriptCommand = new RelayCommand(PauseScriptExec);
            StopScriptCommand = new RelayCommand(StopScriptExec);
            RunScriptCommand = new RelayCommand(RunScriptExec);

            NewScriptFileCommand = new RelayCommand(NewScriptFileExec);
            LoadScriptFileCommand = new RelayCommand(LoadScriptFileExec);
            SaveScriptFileCommand = new RelayCommand(SaveScriptFileExec);
            SaveAsScriptFileCommand = new RelayCommand(SaveAsScriptFileExec);
            SaveAllScriptFileCommand = new RelayCommand(SaveAllScriptFileExec);
        }

        #endregion

        #region Methods

        #region Events Handlers

        /// <summary>
        /// Raised when the current command's comment state toggles. Only the edit panel is
        /// refreshed, because only Comment and UnComment read the IsCommented state of the
        /// selection.
        /// </summary>
        private void _toolModel_IsCommentedChangedEvent(object sender, EventArgs e)
        {
            UpdateButtons(false, true, false);
        }

        /// <summary>
        /// A new script file changes the file name used by the Save flag as well as the script the
        /// edit and run flags read, so all three panels are refreshed.
        /// </summary>
        private void ToolModel_ScriptFileChangedEvent(object source, EventArgs args)
        {
            UpdateButtons(true, true, true);
        }

        /// <summary>
        /// Moves the command list, selection and undo/redo subscriptions from the outgoing script
        /// model to the incoming one. Only the script model the tool currently holds then drives
        /// button updates. Either side may be null, for example when there is no previous model.
        /// </summary>
        private void ToolModel_ScriptModelChangedEvent(object source, ScriptModelChangedEventArgs args)
        {
            if (args.OldGmasScriptModel != null)
            {
                args.OldGmasScriptModel.CommandListCollectionChangedEvent -= ScriptModel_ScriptCommandsChanged;
                args.OldGmasScriptModel.SelectedCommandsChangedEvent -= ScriptModel_ScriptCommandsChanged;
                args.OldGmasScriptModel.CanUndoRedoChangedEvent -= ScriptModel_CanUndoRedoChanged;
            }
            if (args.GmasScriptModel != null)
            {
                args.GmasScriptModel.CommandListCollectionChangedEvent += ScriptModel_ScriptCommandsChanged;
                args.GmasScriptModel.SelectedCommandsChangedEvent += ScriptModel_ScriptCommandsChanged;
                args.GmasScriptModel.CanUndoRedoChangedEvent += ScriptModel_CanUndoRedoChanged;
            }
            UpdateButtons();
        }

        /// <summary>
        /// The available command feeds only InsertAndAddButtonIsEnabled, so only the edit panel is
        /// refreshed.
        /// </summary>
        private void ToolModel_AvailableCommandChanged(object source, EventArgs args)
        {
            UpdateButtons(false, true, false);
        }

        /// <summary>
        /// Shared by command list changes and selection changes. Removing before adding leaves the
        /// current command with exactly one subscription from this handler, even when the same
        /// command stays current across many events. UpdateButtons(false) skips the file panel,
        /// whose flags do not read the command list or the selection.
        /// </summary>
        private void ScriptModel_ScriptCommandsChanged(object source, EventArgs args)
        {
            if (_toolModel.ScriptModel.CurrentCommand != null)
            {
                _toolModel.ScriptModel.CurrentCommand.IsCommentedChangedEvent -= _toolModel_IsCommentedChangedEvent;
                _toolModel.ScriptModel.CurrentCommand.IsCommentedChangedEvent += _toolModel_IsCommentedChangedEvent;
            }
            UpdateButtons(false);
        }

        /// <summary>
        /// Running state feeds canLoadCommand, which gates most flags in every panel, so all panels
        /// are refreshed.
        /// </summary>
        private void RuntimeModel_RunningStateChangedEvent(GmasScriptRunningState oldState, GmasScriptRunningState newState)
        {
            UpdateButtons();
        }

        /// <summary>
        /// Refreshes only the run panel, which is where the selected target's Connected state is
        /// read.
        /// </summary>
        private void ToolModel_CommunicationChangedEvent(object source, CommunicationEventArgs args)
        {
            UpdateButtons(false, false);
        }        

        /// <summary>
        /// Recomputes button flags from the tool's current state. The three arguments choose which
        /// panels to refresh, and the selection scan runs only when the edit panel or the run panel
        /// is requested. Dispatcher.Invoke runs the body synchronously on the UI thread, so every
        /// flag raises its notification there even when the triggering event came from another
        /// thread.
        /// </summary>
        private void UpdateButtons(bool updateFilePanel = true, bool updateEditPanel = true, bool updateRunPanel = true)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
            var haveFileName = !String.IsNullOrEmpty(_toolModel.ScriptFileName);
            var state = _toolModel.RuntimeModel.RunningState;
            // canLoadCommand is true when the runtime holds a different GMAS target than this
            // tool's. Otherwise it is true only when the runtime is in a stopped state. Example:
            // the same target with a running script gives false, which disables New, Load, Save,
            // most edit buttons and the step and cursor runs. Selecting another target in the tool
            // makes it true again.
            var canLoadCommand = _toolModel.SelectedGmasTarget != _toolModel.RuntimeModel.SelectedGmasTarget ? true : GmasScriptRuntimeModel.IsStoppedState(state);

            if (updateFilePanel)
            {
                // New and Load also need a selected target. Save also needs a file name and a
                // loaded script. Save All needs a non-null, non-empty multi-script list, and the
                // null check comes before Any().
                _toolModel.NewLoadButtonEnabled = _toolModel.SelectedTarget == null ? false : canLoadCommand;
                _toolModel.SaveButtonEnabled = haveFileName && canLoadCommand != false && _toolModel.HaveScript;
                SaveAllButtonIsEnabled = _toolModel.MultyScriptModelList == null ? false :
                                         !_toolModel.MultyScriptModelList.Any()  ? false :
                                         canLoadCommand;
            }

            if (updateEditPanel || updateRunPanel)
            {
                // A single pass over the selection collects each selected command's index in
                // CommandList. It also records whether the selection holds commented commands,
                // uncommented commands or both.
                bool haveCommented = false, haveUnCommented = false;

                var totalCount = _toolModel.ScriptModel.CommandList.Count;
                int selectedCount = 0, firstSelectedIndex = -1;
                var selectedIndexes = new List<int>();
                if (_toolModel.ScriptModel.SelectedCommands != null)
                {
                    selectedCount = _toolModel.ScriptModel.SelectedCommands.Count;
                    if (selectedCount > 0)
                    {
                        foreach (ScriptCommand cmd in _toolModel.ScriptModel.SelectedCommands)
                        {
                            selectedIndexes.Add(_toolModel.ScriptModel.CommandList.IndexOf(cmd));
                            if (cmd.IsCommented)
                                haveCommented = true;
                            else haveUnCommented = true;
                        }
                        // After sorting, the first and last entries give the topmost and
                        // bottommost selected rows, whatever order the selection was made in.
                        // Example: selection order {4, 1} becomes [1, 4], so firstSelectedIndex is
                        // 1.
                        selectedIndexes.Sort();
                        firstSelectedIndex = selectedIndexes[0];
                    }
                }
                if (updateEditPanel)
                {
                    // True when the tool has an available command to insert or add.
                    var contains = _toolModel.AvailableCommand != null;

                    // Unlike the other edit flags, Variables does not read canLoadCommand. It
                    // needs only a file name and a loaded script.
                    VariablesButtonIsEnabled = haveFileName && _toolModel.HaveScript;
                    InsertAndAddButtonIsEnabled = contains && canLoadCommand != false && _toolModel.HaveScript;
                    // Delete and both Duplicate flags share one value: a non-empty selection,
                    // canLoadCommand true and a loaded script.
                    _toolModel.DeleteButtonEnabled = _toolModel.DuplicateButtonEnabled = _toolModel.DuplicateEndButtonEnabled
                        = selectedCount > 0 && canLoadCommand != false && _toolModel.HaveScript;
                    DeleteAllButtonIsEnabled = totalCount > 0 && canLoadCommand != false && _toolModel.HaveScript;
                    // MoveDown compares the bottommost selected index with the last row, and
                    // MoveUp compares the topmost with row 0. The selectedCount > 0 test
                    // short-circuits before selectedIndexes is indexed, so an empty selection
                    // never reads the empty list. Example with 5 commands and rows [1, 4]
                    // selected: MoveUp is enabled (1 > 0) and MoveDown is not (4 is not below 4).
                    _toolModel.MoveDownButtonEnabled = selectedCount > 0 && selectedIndexes[selectedCount - 1] < (totalCount - 1) && canLoadCommand != false && _toolModel.HaveScript;
                    _toolModel.MoveUpButtonEnabled = selectedCount > 0 && firstSelectedIndex > 0 && canLoadCommand != false && _toolModel.HaveScript;
                    // The Count test short-circuits before Max, so Max is never called on an empty
                    // counter collection. Renumber then needs at least one counter value above 1.
                    RenumberButtonIsEnabled = _toolModel.ScriptModel.CommandCounters.Count > 0 &&
                                              _toolModel.ScriptModel.CommandCounters.Values.Max() > 1 &&
                                              canLoadCommand != false && _toolModel.HaveScript;


                    // The conditional operator binds looser than &&, so this reads (CanRedo &&
                    // HaveScript) ? canLoadCommand : false. The same result goes both to the tool
                    // model and to this class's flag. Undo on the next line has the same shape.
                    RedoButtonIsEnabled = _toolModel.RedoButtonEnabled = _toolModel.ScriptModel.UndoRedoManager.CanRedo && _toolModel.HaveScript ? canLoadCommand : false;
                    UndoButtonIsEnabled = _toolModel.UndoButtonEnabled = _toolModel.ScriptModel.UndoRedoManager.CanUndo && _toolModel.HaveScript ? canLoadCommand : false;
                    // Comment needs at least one uncommented command in the selection, and
                    // UnComment needs at least one commented command. A mixed selection enables
                    // both.
                    CommentButtonIsEnabled = haveUnCommented && canLoadCommand != false && _toolModel.HaveScript;
                    UnCommentButtonIsEnabled = haveCommented && canLoadCommand != false && _toolModel.HaveScript;
                    // The Duplicate group is enabled when either of its two buttons is enabled.
                    if (!_toolModel.DuplicateButtonEnabled && !_toolModel.DuplicateEndButtonEnabled)
                        _toolModel.DuplicateEnabled = false;
                    else _toolModel.DuplicateEnabled = true;
                }

                if(updateRunPanel)
                {
                    // haveSelectedTarget requires a connected target in operational mode.
                    // haveRunningScriptThisTool means the runtime is running a script on this
                    // tool's own GMAS target.
                    var runningState = GmasScriptRuntimeModel.IsRunningState(state);

                    var haveSelectedTarget = _toolModel.SelectedTarget != null && _toolModel.SelectedTarget.Connected && (_toolModel.SelectedTarget as MaestroTargetModel).IsOperationalMode;
                    var haveRunningScriptThisTool = runningState && _toolModel.SelectedGmasTarget == _toolModel.RuntimeModel.SelectedGmasTarget;

                    // Run requires a ready target, at least one command and a loaded script. It is
                    // blocked when a script is running on this tool's target, unless
                    // canLoadCommand allows it.
                    _toolModel.RunButtonEnabled = haveSelectedTarget && totalCount > 0 &&
                                                  (!haveRunningScriptThisTool || canLoadCommand) && _toolModel.HaveScript;

                    // Stop is offered while a script runs on this tool's target, or while the
                    // runtime is paused on that target. By operator precedence, HaveScript applies
                    // only to the paused case.
                    _toolModel.StopButtonEnabled = haveRunningScriptThisTool ||
                                                   (_toolModel.SelectedGmasTarget == _toolModel.RuntimeModel.SelectedGmasTarget && state == GmasScriptRunningState.Pause && _toolModel.HaveScript);

                    _toolModel.PauseButtonEnabled = haveRunningScriptThisTool && _toolModel.HaveScript;

                    // Step Over allows an empty selection or a single selected command, while both
                    // cursor runs need exactly one. Run To Cursor also excludes row 0 and, on this
                    // tool's own target, the Pause state.
                    _toolModel.StepOverButtonEnabled = haveSelectedTarget && totalCount > 0 &&
                                                       selectedCount < 2 && canLoadCommand != false && _toolModel.HaveScript;

                    _toolModel.RunFromCursorButtonEnabled = haveSelectedTarget && selectedCount == 1 &&
                                                            canLoadCommand != false && _toolModel.HaveScript;

                    _toolModel.RunToCursorButtonEnabled = haveSelectedTarget && selectedCount == 1 && firstSelectedIndex > 0 && canLoadCommand != false &&
                                                          (_toolModel.SelectedGmasTarget != _toolModel.RuntimeModel.SelectedGmasTarget ||
                                                          (_toolModel.SelectedGmasTarget == _toolModel.RuntimeModel.SelectedGmasTarget && state != GmasScriptRunningState.Pause)) && _toolModel.HaveScript;

                    // RunEnabled summarises the step and cursor buttons: it is true when any of
                    // the three is enabled.
                    if (!_toolModel.StepOverButtonEnabled && !_toolModel.RunFromCursorButtonEnabled &&
                        !_toolModel.RunToCursorButtonEnabled)
                        _toolModel.RunEnabled = false;
                    else _toolModel.RunEnabled = true;
                    // The conditional operator binds looser than &&, so the value is IsRunning only
                    // when the runtime holds this same script model and is running.
                    _toolModel.IsRunCurrentTarget = (_toolModel.ScriptModel == _toolModel.RuntimeModel.ScriptModel) &&
                                                    runningState ? IsRunningState.IsRunning : IsRunningState.NotRunning;
                }
            }
            });
        }

        private delegate void UpdateButtonsCallback(bool updateFilePanel, bool updateEditPanel, bool updateRunPanel);

        #endregion

        #region Execution Methods

        /// <summary>
        /// Gives the runtime the current script before executing, so the runtime runs what this
        /// tool shows and IsRunCurrentTarget can match it afterwards. UndoRedoMode is set while
        /// Execute runs and is cleared after Execute returns.
        /// </summary>
        private void RunScriptExec()
        {
            _toolModel.UndoRedoMode = true;
            _toolModel.RuntimeModel.ScriptModel = _toolModel.ScriptModel;
            // Inside typeof the name is resolved only as a type. RunScriptCommand here is
            // therefore the command class from the imported namespaces, not this class's
            // RelayCommand property of the same name. The same holds for the other Exec methods.
            var command = CommandRepository.Instance.GetCommand(typeof(RunScriptCommand));
            command.Execute(_toolModel);
            _toolModel.UndoRedoMode = false;
        }

        /// <summary>
        /// Stop and Pause do not reassign the runtime's script model. They act on whatever script
        /// model the runtime already holds.
        /// </summary>
        private void StopScriptExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(StopScriptCommand));
            command.Execute(_toolModel);
        }

        /// <summary>
        /// The editing buttons share one pattern: fetch the shared command instance for the type
        /// from CommandRepository and execute it with the tool model as its only argument.
        /// </summary>
        private void AddScriptExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(AddScriptCommandCommand));
            command.Execute(_toolModel);            
        }

        private void DeleteScriptExec()
        {
            var command = (DeleteScriptCommandCommand)CommandRepository.Instance.GetCommand(typeof(DeleteScriptCommandCommand));
            command.Execute(_toolModel);
        }

        private void DeleteAllScriptExec()
        {
            var command = (DeleteAllScriptCommandCommand)CommandRepository.Instance.GetCommand(typeof(DeleteAllScriptCommandCommand));
            command.Execute(_toolModel);
        }

        private void MoveUpScriptExec()
        {
            var command = (MoveUpScriptCommandCommand)CommandRepository.Instance.GetCommand(typeof(MoveUpScriptCommandCommand));
            command.Execute(_toolModel);
        }

        private void MoveDownScriptExec()
        {
            var command = (MoveDownScriptCommandCommand)CommandRepository.Instance.GetCommand(typeof(MoveDownScriptCommandCommand));
            command.Execute(_toolModel);
        }

        private void CommentScriptExec()
        {
            var command = (CommentScriptCommandCommand)CommandRepository.Instance.GetCommand(typeof(CommentScriptCommandCommand));
            command.Execute(_toolModel);
        }

        private void UnCommentScriptExec()
        {
            var command = (UnCommentScriptCommandCommand)CommandRepository.Instance.GetCommand(typeof(UnCommentScriptCommandCommand));
            command.Execute(_toolModel);
        }

        private void RenumberScriptExec()
        {
            var command = (RenumberScriptCommandCommand)CommandRepository.Instance.GetCommand(typeof(RenumberScriptCommandCommand));
            command.Execute(_toolModel);
        }

        /// <summary>
        /// Undo and redo bypass CommandRepository and call the script model's undo/redo manager
        /// directly. Each then refreshes all panels explicitly.
        /// </summary>
        private void RedoScriptExec()
        {
            _toolModel.ScriptModel.UndoRedoManager.Redo(_toolModel);
            UpdateButtons();
        }

        private void UndoScriptExec()
        {
            _toolModel.ScriptModel.UndoRedoManager.Undo(_toolModel);
            UpdateButtons();
        }

        private void AddScriptVariablesExec()
        {
            var command = (AddScriptVariablesCommand)CommandRepository.Instance.GetCommand(typeof(AddScriptVariablesCommand));
            command.Execute(_toolModel);                             
        }

        private void DuplicateAfterScriptExec()
        {
            var command = (DuplicateAfterScriptCommandCommand)CommandRepository.Instance.GetCommand(typeof(DuplicateAfterScriptCommandCommand));
            command.Execute(_toolModel);
        }

        private void DuplicateScriptExec()
        {
            var command = (DuplicateScriptCommandCommand)CommandRepository.Instance.GetCommand(typeof(DuplicateScriptCommandCommand));
            command.Execute(_toolModel);
        }

        private void SwitchLoactionExec()
        {
            var command = (SwitchLoactionCommand)CommandRepository.Instance.GetCommand(typeof(SwitchLoactionCommand));
            command.Execute(_toolModel);
        }

        /// <summary>
        /// Like Run, the cursor runs and Step Over first point the runtime at this tool's script
        /// model.
        /// </summary>
        private void RunFromCursorScriptExec()
        {
            _toolModel.RuntimeModel.ScriptModel = _toolModel.ScriptModel;
            var command = CommandRepository.Instance.GetCommand(typeof(RunFromCursorScriptCommand));
            command.Execute(_toolModel);
        }

        private void RunToCursorScriptExec()
        {
            _toolModel.RuntimeModel.ScriptModel = _toolModel.ScriptModel;
            var command = CommandRepository.Instance.GetCommand(typeof(RunToCursorScriptCommand));
            command.Execute(_toolModel);
        }

        /// <summary>
        /// Here the command is fetched before the runtime's script model is assigned. The order has
        /// no effect, because the lookup depends only on the type.
        /// </summary>
        private void StepOverScriptExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(StepScriptCommand));
            _toolModel.RuntimeModel.ScriptModel = _toolModel.ScriptModel;
            command.Execute(_toolModel);
        }

        private void PauseScriptExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(PauseScriptCommand));
            command.Execute(_toolModel);
        }

        private void InsertScriptExec()
        {
            var command = (InsertScriptCommandCommand)CommandRepository.Instance.GetCommand(typeof(InsertScriptCommandCommand));
            command.Execute(_toolModel);
        }

        private void NewScriptFileExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(NewScriptFileCommand));
            command.Execute(_toolModel);
        }

        private void LoadScriptFileExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(LoadScriptFileCommand));
            command.Execute(_toolModel);
        }

        private void SaveScriptFileExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(SaveScriptFileCommand));
            command.Execute(_toolModel);
        }

        private void SaveAsScriptFileExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(SaveAsScriptFileCommand));
            command.Execute(_toolModel);
        }

        /// <summary>
        /// Save All uses SaveScriptFileOnExistCommand, not the command type that Save uses.
        /// </summary>
        private void SaveAllScriptFileExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(SaveScriptFileOnExistCommand));
            command.Execute(_toolModel);
        }

        #endregion

        #endregion

        #region IToolRibbonTab Implementation

        public IToolModel ToolModel
        {
            get { return _toolModel; }

            set
            {
                // Detaches from the outgoing tool, its current script model and its runtime model.
                // ToolModel_ScriptModelChangedEvent keeps the script subscriptions on the tool's
                // current script model, so that model is the one to detach here.
                if (_toolModel != null)
                {
                    _toolModel.AxesStatusModel.PropertyChanged -= AxesStatusModel_PropertyChanged;
                    _toolModel.SelectedTargetChanged -= _toolModel_SelectedTargetChanged;
                    _toolModel.ScriptFileChangedEvent -= ToolModel_ScriptFileChangedEvent;
                    _toolModel.ScriptModelChangedEvent -= ToolModel_ScriptModelChangedEvent;
                    _toolModel.AvailableCommandChangedEvent -= ToolModel_AvailableCommandChanged;
                    _toolModel.CommunicationChangedEvent -= ToolModel_CommunicationChangedEvent;
                    _toolModel.HaveScriptChangedEvent -= _toolModel_HaveScriptChangedEvent;

                    if(_toolModel.ScriptModel != null)
                    {
                        _toolModel.ScriptModel.CommandListCollectionChangedEvent -= ScriptModel_ScriptCommandsChanged;
                        _toolModel.ScriptModel.SelectedCommandsChangedEvent -= ScriptModel_ScriptCommandsChanged;
                        _toolModel.ScriptModel.CanUndoRedoChangedEvent -= ScriptModel_CanUndoRedoChanged;
                    }

                    if (_toolModel.RuntimeModel != null)
                    {
                        _toolModel.RuntimeModel.RunningStateChangedEvent -= RuntimeModel_RunningStateChangedEvent;
                        _toolModel.RuntimeModel.IsVaildRunningEvent -= RuntimeModel_IsVaildRunningEvent;
                    }
                }
                // The as cast stores null for any value that is not a GmasScriptManagerToolModel.
                // In that case nothing is attached and no button update runs, but the change
                // notification is still raised.
                _toolModel = value as GmasScriptManagerToolModel;

                if (_toolModel != null)
                {
                    // Run, Stop and Step can run only once they are given the tool, whose state they watch.
                    ((ICommandWithToolModel)CommandRepository.Instance.GetCommand(typeof(RunScriptCommand))).ToolModel = _toolModel;
                    ((ICommandWithToolModel)CommandRepository.Instance.GetCommand(typeof(StopScriptCommand))).ToolModel = _toolModel;
                    ((ICommandWithToolModel)CommandRepository.Instance.GetCommand(typeof(StepScriptCommand))).ToolModel = _toolModel;
                    // Flags are refreshed from the new tool before its events are subscribed. The
                    // next line reads back the field just stored, through the ToolModel getter, to
                    // pass the axes status model to the motion child.
                    UpdateButtons();
                    GmasAxesMotion.ToolModel = (ToolModel as GmasScriptManagerToolModel).AxesStatusModel;

                    // These subscriptions match the detach list above, so a later reassignment
                    // removes each one.
                    _toolModel.AxesStatusModel.PropertyChanged += AxesStatusModel_PropertyChanged;
                    _toolModel.SelectedTargetChanged += _toolModel_SelectedTargetChanged;
                    _toolModel.ScriptFileChangedEvent += ToolModel_ScriptFileChangedEvent;
                    _toolModel.ScriptModelChangedEvent += ToolModel_ScriptModelChangedEvent;
                    _toolModel.AvailableCommandChangedEvent += ToolModel_AvailableCommandChanged;
                    _toolModel.CommunicationChangedEvent += ToolModel_CommunicationChangedEvent;
                    _toolModel.HaveScriptChangedEvent += _toolModel_HaveScriptChangedEvent;

                    if(_toolModel.ScriptModel != null)
                    {
                        _toolModel.ScriptModel.CommandListCollectionChangedEvent += ScriptModel_ScriptCommandsChanged;
                        _toolModel.ScriptModel.SelectedCommandsChangedEvent += ScriptModel_ScriptCommandsChanged;
                        _toolModel.ScriptModel.CanUndoRedoChangedEvent += ScriptModel_CanUndoRedoChanged;
                    }

                    if (_toolModel.RuntimeModel != null)
                    {
                        _toolModel.RuntimeModel.RunningStateChangedEvent += RuntimeModel_RunningStateChangedEvent;
                        _toolModel.RuntimeModel.IsVaildRunningEvent += RuntimeModel_IsVaildRunningEvent;
                    }
                }

                OnPropertyChanged("ToolModel");
            }
        }

        /// <summary>
        /// Changes in undo/redo availability, script presence and valid running each refresh all
        /// panels.
        /// </summary>
        private void ScriptModel_CanUndoRedoChanged()
        {
            UpdateButtons();
        }

        private void _toolModel_HaveScriptChangedEvent()
        {
            UpdateButtons();
        }

        private void RuntimeModel_IsVaildRunningEvent(object sender, EventArgs e)
        {
            UpdateButtons();
        }

        /// <summary>
        /// ResetOrderIsEnabled follows whether any target is selected. The PropertyChanged
        /// subscription moves from the old target to the new one, so operational mode changes on
        /// the selected target refresh the buttons. This handler does not call UpdateButtons
        /// itself.
        /// </summary>
        private void _toolModel_SelectedTargetChanged(object sender, TargetSelectionEventArgs eventArgs)
        {
            if (_toolModel.SelectedTarget == null)
                GmasAxesMotion.ResetOrderIsEnabled = false;
            else
                GmasAxesMotion.ResetOrderIsEnabled = true;

            if (eventArgs.OldTarget != null)
            {
                eventArgs.OldTarget.PropertyChanged -= SelectedTarget_IsOperationalModePropertyChanged;
            }

            if (eventArgs.NewTarget != null)
            {
                eventArgs.NewTarget.PropertyChanged += SelectedTarget_IsOperationalModePropertyChanged;
            }
        }

        /// <summary>
        /// Only IsOperationalMode matters here, because haveSelectedTarget in UpdateButtons reads
        /// it. Other property changes on the target are ignored.
        /// </summary>
        private void SelectedTarget_IsOperationalModePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsOperationalMode")
            {
                UpdateButtons();
            }
        }

        /// <summary>
        /// Copies the axes status model's column count and start axis, as text, into the motion
        /// child's text boxes on the UI thread. sender is cast to GmasMultiAxesMotionToolModel, the
        /// type whose two values are read.
        /// </summary>
        private void AxesStatusModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                if (e.PropertyName == "CurrentNumOfColumns")
                {
                    GmasAxesMotion.AxisTextBoxText = ((GmasMultiAxesMotionToolModel)sender).CurrentNumOfColumns.ToString();
                }
                else if (e.PropertyName == "StartFromAxis")
                {
                    GmasAxesMotion.StartAxisTextBoxText = ((GmasMultiAxesMotionToolModel)sender).StartFromAxis.ToString();
                }
            });
        }

        #endregion
        #region Properties

        /// <summary>
        /// Returns this tab's constant help key in place of the base class value.
        /// </summary>
        public override string HelpKey
        {
            get { return "EASII_Infrastructure_Ribbon_ScriptManagerdTab"; }
        }

        #endregion
    }
}
