using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using global::Common.Logging;
using DraleLix.Drive.EASComponents.DriveCompiler;
using DraleLix.Drive.EASComponents.UploadsAndDownloads;
using SyreLio.Core.Base.Interfaces;
using SyreLio.Core.Base.Utils;
using SyreLio.Core.Messages;
using SyreLio.Core.Programs;
using SyreLio.DriveProgramming.Debugger;
using SyreLio.DriveProgramming.Model.Interface;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using SyreLio.Workspace.Model;

namespace SyreLio.DriveProgramming.Model
{
    /// <summary>
    /// The drive programming tool: the solution of drive projects, the open program tabs, the
    /// output and search panes, the debugger and the two state machines (debug, build/download)
    /// that the commands drive. The views and commands reach everything through this model and
    /// listen to its events.
    /// </summary>
    public partial class DriveUPtoolModel : ToolModel
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(DriveUPtoolModel));

        #region Fields

        private SolutionModel _solution;
        private readonly DebugModel _debugModel;
        private readonly ProgramTabsModel _programTabsModel = new ProgramTabsModel();
        private readonly OutputModel _outputModel = new OutputModel();
        private readonly SearchModel _searchModel = new SearchModel();
        private readonly StateMachine<SmPayload, DebugStates> _debugSM;
        private readonly StateMachine<SmPayload, BuildStates> _buildSM;
        private readonly Dictionary<string, RecordVariableMapContext> _recordVariables = new Dictionary<string, RecordVariableMapContext>();
        private TargetModel _activeTarget;
        private DriveProjectModel _selectedProject;
        private IProgramEditorModel _activeEditorModel;
        private int _currentEditorLine = -1;

        #endregion

        #region Events

        public event ActiveDeviceChanged OnActiveDeviceChanged;
        public event ActiveProjectChanged OnActiveProjectChanged;
        public event AddFileHandler AddFileEvent;
        public event AddFileHandler CloseFileEvent;
        public event EventHandler CloseAllFileEvent;
        public event EventHandler CopyEvent;
        public event EventHandler CutEvent;
        public event EventHandler PasteEvent;
        public event EventHandler UndoEvent;
        public event EventHandler RedoEvent;
        public event EventHandler PrintEvent;
        public event EventHandler OutputClearEvent;
        public event EventHandler OnUpdateUI;
        public event BreakpointAddedHandler OnBreakpointAdded;
        public event OnCompilerResponse OnCompilerMessage;
        public event DebugModel_CurrentFileOrLineChanged OnDebugModel_CurrentFileOrLineChanged;
        public event DebugModel_DebuggerMessageReceived OnDebugModel_DebuggerMessageReceived;
        public event DebugModel_DebuggerStatusChanged OnDebugModel_DebuggerStatusChanged;
        public event DownloadStarted OnDownloadStarted;
        public event DownloadProgress OnDownloadProgress;
        public event DownloadFinished OnDownloadFinished;
        public event DownloadFailed OnDownloadFailed;
        public event OutputBaseMessageHandler OnOutputBaseMessage;
        public event OutputCompileMessageHandler OnOutputCompileMessage;
        public event OutputStringMessageHandler OnOutputStringMessage;
        public event SolutionModel_ProjectPropertiesChanged OnSolutionModel_ProjectPropertiesChanged;
        public event EditorModelChangeHandler OnViewModel_EditorTabChanged;
        public event SubscribeToTreeSelectionModelsEventsHandler SubscribeToTreeSelectionModelsEventsEvent;

        #endregion

        public DriveUPtoolModel()
        {
            _debugModel = new DebugModel();
            _debugModel.OnCurrentFileChanged += DebugModel_CurrentFileOrLineChanged;
            _debugModel.OnCurrentLineChanged += DebugModel_CurrentFileOrLineChanged;
            _debugModel.OnDebuggerStatusChanged += DebugModel_DebuggerStatusChanged;
            _debugModel.OnDebuggerMessageReceived += DebugModel_DebuggerMessageReceived;

            _debugSM = new StateMachine<SmPayload, DebugStates>("DriveUPDebug");
            DriveProgrammingStateEvets debugEvents = new DriveProgrammingStateEvets(_debugSM, this);
            var dh = new Dictionary<DebugStates, StateHolder<SmPayload, DebugStates>>();
            foreach (DebugStates state in Enum.GetValues(typeof(DebugStates)))
                dh[state] = _debugSM.AddState(state, null);
            dh[DebugStates.Idle].OnEnter = debugEvents.Idle_OnEnter;
            var holder = dh[DebugStates.StartDebugging];
            holder.CanChange = debugEvents.StartDebugging_CanChangeState;
            holder.OnEnter = debugEvents.StartDebugging_OnEnter;
            dh[DebugStates.StartDebuggingFinish].OnEnter = debugEvents.StartDebuggingFinish_OnEnter;
            dh[DebugStates.DebugBreakOnError].OnEnter = debugEvents.DebugBreakOnError_OnEnter;
            holder = dh[DebugStates.AttachStart];
            holder.CanChange = debugEvents.AttachStart_CanChangeState;
            holder.OnEnter = debugEvents.AttachStart_OnEnter;
            dh[DebugStates.AttachFinish].OnEnter = debugEvents.AttachFinish_onEnter;
            holder = dh[DebugStates.Detach];
            holder.CanChange = debugEvents.Detach_CanChangeState;
            holder.OnEnter = debugEvents.Detach_OnEnter;
            dh[DebugStates.PauseStart].OnEnter = debugEvents.DebugPauseStart_OnEnter;

            _buildSM = new StateMachine<SmPayload, BuildStates>("DriveUPBuild");
            DriveProgrammingStateEvets buildEvents = new DriveProgrammingStateEvets(_buildSM, this);
            var bh = new Dictionary<BuildStates, StateHolder<SmPayload, BuildStates>>();
            foreach (BuildStates state in Enum.GetValues(typeof(BuildStates)))
                bh[state] = _buildSM.AddState(state, null);
            bh[BuildStates.Idle].OnEnter = buildEvents.Idle_OnEnter;
            var buildHolder = bh[BuildStates.StartProgram];
            buildHolder.CanChange = buildEvents.StartProgram_CanChangeState;
            buildHolder.OnEnter = buildEvents.StartProgram_OnEnter;
            buildHolder.OnExit = buildEvents.StartProgram_OnExit;
            bh[BuildStates.StopRun].OnEnter = buildEvents.StopRun_OnEnter;
            bh[BuildStates.Compiling].OnEnter = buildEvents.Compiling_OnEnter;
            bh[BuildStates.CompilingFinish].OnEnter = buildEvents.CompilingFinish_OnEnter;
            bh[BuildStates.CompilingError].OnEnter = buildEvents.CompilingError_OnEnter;
            buildHolder = bh[BuildStates.Build];
            buildHolder.CanChange = buildEvents.Build_CanChangeState;
            buildHolder.OnEnter = buildEvents.Build_OnEnter;
            buildHolder = bh[BuildStates.Downloading];
            buildHolder.CanChange = buildEvents.Downloading_CanChangeState;
            buildHolder.OnEnter = buildEvents.Downloading_OnEnter;
            bh[BuildStates.DownloadingStarted].OnEnter = buildEvents.DownloadingStarted_OnEnter;
            bh[BuildStates.DownloadingFinished].OnEnter = buildEvents.DownloadingFinish_OnEnter;
            bh[BuildStates.DownloadError].OnEnter = buildEvents.DownloadFailed_OnEnter;

            _debugSM.Start(DebugStates.Idle, new SmPayload(null));
            _buildSM.Start(BuildStates.Idle, new SmPayload(null));

            Solution = new SolutionModel();
            _userProgramModel.OnDriveProjectRelationsipChanged += (type, link) =>
            {
                if (_activeTarget != null && link != null && link.Target == _activeTarget.Name)
                    ActivateLinkedProject();
            };
            ConnectActionEndedEventData.Subscribe(OnConnectActionEnded);
            // A drive taken out of the workspace (or left by a workspace that closes) is no longer the active drive.
            MainModel.Instance.Workspace.RemoveTargetEvent += (s, e) =>
            {
                if (e.Target != null && e.Target == _activeTarget)
                    ActiveTarget = null;
            };
        }

        #region Properties

        public SolutionModel Solution
        {
            get { return _solution; }
            set
            {
                if (_solution == value)
                    return;
                if (_solution != null)
                {
                    _solution.OnChangeActive -= Solution_OnChangeActive;
                    _solution.OnProjectChanged -= Solution_OnProjectChanged;
                }
                _solution = value;
                if (_solution != null)
                {
                    _solution.OnChangeActive += Solution_OnChangeActive;
                    _solution.OnProjectChanged += Solution_OnProjectChanged;
                }
            }
        }

        public DebugModel DebugModel
        {
            get { return _debugModel; }
        }

        public ProgramTabsModel ProgramTabsModel
        {
            get { return _programTabsModel; }
        }

        public OutputModel OutputModel
        {
            get { return _outputModel; }
        }

        public SearchModel SearchModelRef
        {
            get { return _searchModel; }
        }

        public StateMachine<SmPayload, DebugStates> DebugSM
        {
            get { return _debugSM; }
        }

        public StateMachine<SmPayload, BuildStates> BuildSM
        {
            get { return _buildSM; }
        }

        public WorkspaceModel Workspace
        {
            get { return MainModel.Instance.Workspace; }
        }

        /// <summary>
        /// The drive the programs run on and are debugged on. Setting another reads its program
        /// status, makes the project linked to it the active project and raises
        /// OnActiveDeviceChanged.
        /// </summary>
        public TargetModel ActiveTarget
        {
            get { return _activeTarget; }
            set
            {
                if (_activeTarget == value)
                    return;
                _activeTarget = value;
                ReadProgramStatus();
                ActivateLinkedProject();
                OnPropertyChanged("ActiveTarget");
                if (OnActiveDeviceChanged != null)
                    OnActiveDeviceChanged(value);
            }
        }

        public SingleAxisTargetModel ActiveSingleAxisTargetModel
        {
            get { return _activeTarget as SingleAxisTargetModel; }
        }

        public DriveProjectModel ActiveProject
        {
            get { return _solution != null ? _solution.ActiveProject : null; }
            set
            {
                if (_solution != null)
                    _solution.ActiveProject = value;
            }
        }

        /// <summary>
        /// The project selected in the solution tree (may differ from the active one).
        /// </summary>
        public DriveProjectModel SelectedProject
        {
            get { return _selectedProject; }
            set
            {
                _selectedProject = value;
                OnPropertyChanged("SelectedProject");
            }
        }

        /// <summary>
        /// The node that was right-clicked; context menu commands act on it. Null when the last
        /// action came from the keyboard.
        /// </summary>
        public TreeSelectionResults RightClickSelectionResults { get; set; }

        /// <summary>
        /// The function key (F1..F12) that the key-down command is to handle.
        /// </summary>
        public System.Windows.Forms.KeyEventArgs PressedFunctionalKey { get; set; }

        /// <summary>
        /// The model of the tab on top, or null.
        /// </summary>
        public IProgramEditorModel ActiveEditorModel
        {
            get { return _activeEditorModel; }
            set { _activeEditorModel = value; }
        }

        /// <summary>
        /// The editor line the view hands to the breakpoint commands (the caret line, or the line
        /// of a margin click); -1 when none.
        /// </summary>
        public int CurrentEditorLine
        {
            get { return _currentEditorLine; }
            set { _currentEditorLine = value; }
        }

        public bool IsDownloading { get; private set; }

        public bool IsDebugModelProjectSameAsActiveProject
        {
            get { return _debugModel.ProjectModel != null && _debugModel.ProjectModel == ActiveProject; }
        }

        #endregion

        #region Projects and editors

        public static string GetLocation()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        public DriveProjectModel GetProjectModelByName(string name)
        {
            return _solution != null ? _solution.GetProjectByName(name) : null;
        }

        /// <summary>
        /// The project the editor's file belongs to: the one set on the editor model, else the
        /// first project whose program the file is.
        /// </summary>
        public DriveProjectModel GetProjectModel(IProgramEditorModel editorModel)
        {
            if (editorModel == null)
                return null;
            if (editorModel.ActiveProject != null)
                return editorModel.ActiveProject;
            if (_solution == null)
                return null;
            return _solution.ProjectList.FirstOrDefault(p => string.Equals(p.ActiveProgramPath, editorModel.FilePath, StringComparison.OrdinalIgnoreCase));
        }

        public IProgramEditorModel GetProgramEditorModel(string file)
        {
            return _programTabsModel.GetEditorModel(file);
        }

        public IEditor GetEditor(string file)
        {
            return _programTabsModel.EditorModelMap.GetEditor(_programTabsModel.GetEditorModel(file));
        }

        public IEditor GetEditor(DriveProjectModel project)
        {
            return project != null ? GetEditor(project.ActiveProgramPath) : null;
        }

        /// <summary>
        /// True when the project selected in the tree is the active one.
        /// </summary>
        public bool SelectedIsActive()
        {
            return _selectedProject != null && _selectedProject == ActiveProject;
        }

        /// <summary>
        /// Called by the view when another tab comes on top (null when none is left).
        /// </summary>
        public void OnSelectedTabChanged(IProgramEditorModel editorModel)
        {
            _activeEditorModel = editorModel;
            _programTabsModel.TopFile = editorModel != null ? editorModel.FilePath : null;
            if (OnViewModel_EditorTabChanged != null)
                OnViewModel_EditorTabChanged(editorModel);
        }

        /// <summary>
        /// Closes the file's tab before the file is removed from its project.
        /// </summary>
        public void CloseBeforeRemove(string path)
        {
            if (_programTabsModel.GetEditorModel(path) == null)
                return;
            if (CloseFileEvent != null)
                CloseFileEvent(path);
            _programTabsModel.RemoveFile(path);
        }

        public void Call_AddFile(string fileName)
        {
            if (AddFileEvent != null)
                AddFileEvent(fileName);
        }

        public void Call_CloseFile(string fileName)
        {
            if (CloseFileEvent != null)
                CloseFileEvent(fileName);
        }

        public void Call_CloseAllFile()
        {
            Raise(CloseAllFileEvent);
        }

        public void Call_CopyCommand() { Raise(CopyEvent); }

        public void Call_CutCommand() { Raise(CutEvent); }

        public void Call_PasteCommand() { Raise(PasteEvent); }

        public void Call_UndoCommand() { Raise(UndoEvent); }

        public void Call_RedoCommand() { Raise(RedoEvent); }

        public void Call_PrintCommand() { Raise(PrintEvent); }

        public void Call_OutputClear() { Raise(OutputClearEvent); }

        public void FireUpdateUI() { Raise(OnUpdateUI); }

        private void Raise(EventHandler handler)
        {
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        public void CallSubscribeToTreeSelectionModelsEvents(IList<SyreLio.Core.UI.Tree.TreeSelectionModel> selectionModels, bool subscribe)
        {
            if (SubscribeToTreeSelectionModelsEventsEvent != null)
                SubscribeToTreeSelectionModelsEventsEvent(selectionModels, subscribe);
        }

        /// <summary>
        /// The handlers take the solution tree's selection first and the device tree's second; the
        /// toolset gives the tool's own selection to its first tree, the device tree.
        /// </summary>
        protected override void SubscribeToTreeSelectionModelsEvents(bool subscribe)
        {
            base.SubscribeToTreeSelectionModelsEvents(subscribe);
            if (TreeSelectionModels.Count > 0)
                CallSubscribeToTreeSelectionModelsEvents(new SyreLio.Core.UI.Tree.TreeSelectionModel[] { null, TreeSelectionModels[0] }, subscribe);
        }

        /// <summary>
        /// The active project is the one linked to the active drive, none when it has none.
        /// </summary>
        private void ActivateLinkedProject()
        {
            ActiveProject = _activeTarget != null ? DriveProgrammingUtils.GetLinkedProjectOfTarget(this, _activeTarget) : null;
        }

        /// <summary>
        /// The active drive's program status, as the drive tells it.
        /// </summary>
        private void ReadProgramStatus()
        {
            SingleAxisTargetModel target = ActiveSingleAxisTargetModel;
            if (target != null && target.Connected)
                target.ReadParameter(SingleAxisTargetModel.PARAM_PROGRAM_STATUS);
        }

        private void OnConnectActionEnded(ConnectActionEndedEventData data)
        {
            if (data.Target != null && data.Target == _activeTarget)
                ReadProgramStatus();
        }

        #endregion

        #region Breakpoints

        public void FireBreakpointAdded(IEditor editor, Breakpoint brp)
        {
            if (OnBreakpointAdded != null)
                OnBreakpointAdded(editor, brp);
        }

        /// <summary>
        /// Shows the project's breakpoints again in the editors of their files.
        /// </summary>
        public void RefreshBreakpoints(DriveProjectModel project)
        {
            if (project == null || project.Breakpoints == null)
                return;
            foreach (Breakpoint brp in project.Breakpoints)
            {
                IEditor editor = GetEditor(brp.Path);
                if (editor != null)
                    FireBreakpointAdded(editor, brp);
            }
        }

        /// <summary>
        /// When the project is being debugged, sends its breakpoints to the drive again (all are
        /// removed first).
        /// </summary>
        public void ReInitializeBreakpoints(DriveProjectModel project)
        {
            if (project == null || _debugModel.ProjectModel != project || !_debugModel.IsRunning())
                return;
            _debugModel.RemoveAllBreakpoints();
            if (project.Breakpoints != null)
            {
                foreach (Breakpoint bp in project.Breakpoints)
                    _debugModel.AddBreakpoint(bp.Line - 1);
            }
        }

        #endregion

        #region Debugging

        public bool StartDebugSession(TargetModel target, DriveProjectModel project)
        {
            return _debugModel.StartDebugSession(target, project);
        }

        /// <summary>
        /// Attaches the debugger to the program running on the active drive.
        /// </summary>
        public void AttachDebugger()
        {
            bool attached = _debugModel.StartDebugging(ActiveTarget, ActiveProject) &&
                            _debugModel.Debugger.SendDebugCommand(DebugCommandID.ATTACH_TO_PROCCESS, null);
            _debugSM.ChangeState(attached ? DebugStates.RunUnderDebug : DebugStates.Idle);
        }

        public void DetachDebugger()
        {
            if (_debugModel.Debugger != null)
                _debugModel.Debugger.SendDebugCommand(DebugCommandID.DETACH_FROM_PROCCESS, null);
            _debugSM.ChangeState(DebugStates.Detach);
        }

        /// <summary>
        /// Lets the program under debug run on.
        /// </summary>
        public void GoDebugger()
        {
            if (_debugModel.Debugger != null)
                _debugModel.Debugger.SendDebugCommand(DebugCommandID.GO_COMMAND, null);
        }

        private void DebugModel_CurrentFileOrLineChanged(string file, int line)
        {
            if (OnDebugModel_CurrentFileOrLineChanged != null)
                OnDebugModel_CurrentFileOrLineChanged(file, line);
        }

        private void DebugModel_DebuggerStatusChanged(DebuggerStatuses status)
        {
            if (OnDebugModel_DebuggerStatusChanged != null)
                OnDebugModel_DebuggerStatusChanged(status);
        }

        private void DebugModel_DebuggerMessageReceived(string message)
        {
            if (OnDebugModel_DebuggerMessageReceived != null)
                OnDebugModel_DebuggerMessageReceived(message);
        }

        #endregion

        #region Compile and download

        /// <summary>
        /// True when the project's program must be compiled for the target: it never was (or was
        /// changed since), or the image for the target's firmware is missing.
        /// </summary>
        public bool IsCompilationNeeded(DriveProjectModel project, TargetModel target)
        {
            if (project == null)
                return false;
            if (project.CompilationTime.Ticks == 0 || project.CompilationTime == DateTime.MinValue)
                return true;
            if (project.ModificationTime > project.CompilationTime)
                return true;
            string image = DriveProgrammingUtils.GetImagePath(project, target);
            return string.IsNullOrEmpty(image) || !File.Exists(image);
        }

        /// <summary>
        /// Compiler callback: forwards the response, shows it in the output, and moves the build
        /// machine when the compile ends (on its finish, once). A success stamps the project's
        /// compile time; a compile with errors ends back in Idle without one.
        /// </summary>
        public void OnCompilerResponse(CompileResponse response)
        {
            if (response == null)
                return;
            if (OnCompilerMessage != null)
                OnCompilerMessage(response);
            _outputModel.AddMessage(response);

            switch (response.Response)
            {
                case ResponseType.Error:
                    _buildSM.ChangeState(BuildStates.CompilingError);
                    break;
                case ResponseType.Success:
                    DriveProjectModel project = GetProjectModelByName(response.Message) ?? ActiveProject;
                    if (project != null)
                        project.CompilationTime = DateTime.Now;
                    break;
                case ResponseType.Finish:
                    _buildSM.ChangeState(_buildSM.IsCurrentState(BuildStates.CompilingError) ? BuildStates.Idle : BuildStates.CompilingFinish);
                    break;
            }
        }

        /// <summary>
        /// Downloads the program image to the active drive and follows the transfer with the
        /// download events and the build machine.
        /// </summary>
        public void DownloadProgram(string path)
        {
            SingleAxisTargetModel target = ActiveSingleAxisTargetModel;
            string error = null;
            IUploadDownloadModel transfer = target != null ? target.DownloadProgram(path, out error) : null;
            if (transfer == null)
            {
                InvokeOutputMessage(string.IsNullOrEmpty(error) ? "Download failed" : error);
                _buildSM.ChangeState(BuildStates.DownloadError);
                return;
            }

            transfer.OnStart += (s, e) =>
            {
                IsDownloading = true;
                _buildSM.ChangeState(BuildStates.DownloadingStarted);
                if (OnDownloadStarted != null) OnDownloadStarted(transfer);
            };
            transfer.OnProgress += (s, e) =>
            {
                if (OnDownloadProgress != null) OnDownloadProgress(transfer);
            };
            transfer.OnFinish += (s, e) =>
            {
                IsDownloading = false;
                DownloadFinishedForTarget(target);
                if (OnDownloadFinished != null) OnDownloadFinished(transfer);
                _buildSM.ChangeState(BuildStates.DownloadingFinished);
            };
            EventHandler<EventArgs> failed = (s, e) =>
            {
                IsDownloading = false;
                if (OnDownloadFailed != null) OnDownloadFailed(transfer);
                _buildSM.ChangeState(BuildStates.DownloadError);
            };
            transfer.OnFailed += failed;
            transfer.OnCancel += failed;

            DraleLix.Drive.EASComponents.IDriveErrorObject errorObject;
            if (!transfer.Start(out errorObject))
            {
                IsDownloading = false;
                if (errorObject != null)
                    InvokeOutputMessage(errorObject.ToString());
                if (OnDownloadFailed != null) OnDownloadFailed(transfer);
                _buildSM.ChangeState(BuildStates.DownloadError);
            }
        }

        /// <summary>
        /// Keeps the accepted record variables mapping for the drive.
        /// </summary>
        public void SetRecordVariables(SingleAxisTargetModel target, RecordVariableMapContext mapping)
        {
            if (target == null)
                return;
            _recordVariables[target.Name] = mapping;
        }

        public RecordVariableMapContext GetRecordVariables(TargetModel target)
        {
            RecordVariableMapContext mapping;
            return target != null && _recordVariables.TryGetValue(target.Name, out mapping) ? mapping : null;
        }

        #endregion

        #region Output

        // The output's handlers (the view model's) add the message to the output.

        public void InvokeOutputMessage(string message)
        {
            if (OnOutputStringMessage != null)
                OnOutputStringMessage(message);
        }

        public void InvokeOutputMessage(CompilingMessage message)
        {
            if (OnOutputCompileMessage != null)
                OnOutputCompileMessage(message);
        }

        public void InvokeOutputMessage(BaseMessage message)
        {
            if (OnOutputBaseMessage != null)
                OnOutputBaseMessage(message);
        }

        #endregion

        #region Solution events

        private void Solution_OnChangeActive(DriveProjectModel model)
        {
            if (OnActiveProjectChanged != null)
                OnActiveProjectChanged(model);
        }

        private void Solution_OnProjectChanged(TypeOfChanges type, DriveProjectModel model)
        {
            if (OnSolutionModel_ProjectPropertiesChanged != null)
                OnSolutionModel_ProjectPropertiesChanged(type, model);
        }

        #endregion
    }
}
