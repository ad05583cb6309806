/*
 * Backs the WPF drive-programming view by attaching to a DriveUPtoolModel and turning its events
 * into bindable view state, commands and re-raised events. Assigning ToolModel detaches handlers
 * from the previous model and attaches them to the new one; EditorPages and SearchModel read
 * _toolModel without a null check, so a tool model must be set before the view binds to them.
 * Compiler, debugger, download and plain text messages go through the ToOutput overloads into the
 * tool model's OutputModel. Editor actions such as copy, print and undo are forwarded as this
 * class's own events. Selections in the solution and device trees set the selected project, open
 * editor tabs and set the active target, and picking an editor tab selects the matching solution
 * tree node.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using System.Windows.Input;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.WindowsAPICodePack.Dialogs;
using SyreLio.Core.Messages;
using SyreLio.Core.Base.Prism;
using SyreLio.Core.Base.Threading;
using SyreLio.Core.Programs;
using SyreLio.Tools.Model;
using SyreLio.Core.UI;
using SyreLio.Core.Base;
using SyreLio.Main.Model;
using SyreLio.Workspace.Model;
using SyreLio.DriveProgramming.Model;
using SyreLio.DriveProgramming.Model.Interface;
using SyreLio.Settings.Model;
using DraleLix.Drive.EASComponents.Personality;
using SyreLio.Target.Model;
using DraleLix.Drive.EASComponents.DriveCompiler;
using SyreLio.Core.Base.Interfaces;
using SyreLio.Core.UI.Tree;
using SyreLio.DriveProgramming.Model.SolutionTree;
using DraleLix.Common.EASComponents.Personality;
using SyreLio.Core.UI.Selection;
using DraleLix.Drive.EASComponents.UploadsAndDownloads;
using SyreLio.DriveProgramming.Model.DeviceTree;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Core.Base.Utils;
using System.ComponentModel;
using SelectionChangedEventArgs = SyreLio.Core.UI.Selection.SelectionChangedEventArgs;

namespace SyreLio.DriveProgramming.ViewModel
{
    public class DriveProgrammingViewModel : ObservableObject, IMessageConsumer, IMessageProducer
    {
        #region Properties

        /// <summary>
        /// Raised with the tool model's original sender and args when the tool model fires
        /// CopyEvent, so the view can run the copy on its focused editor; the events below follow
        /// the same pattern.
        /// </summary>
        public event EventHandler CopyCommandEvent;
        public event EventHandler CutCommandEvent;
        public event EventHandler PasteCommandEvent;
        public event EventHandler PrintCommandEvent;
        public event EventHandler UndoCommandEvent;
        public event EventHandler RedoCommandEvent;

        /// <summary>
        /// One logger shared by all instances; state-machine transitions go to Debug, an empty
        /// workspace property name goes to Warn.
        /// </summary>
        private static readonly Common.Logging.ILog log = Common.Logging.LogManager.GetLogger(typeof(DriveProgrammingViewModel));

        /// <summary>
        /// Builds every command before anything binds to it; ToolModel is not set here and must be
        /// assigned before any member that reads _toolModel is used.
        /// </summary>
        public DriveProgrammingViewModel()
        {
            CmdSherchItemDoubleClick = new DelegateCommand(OnSearchItemDoubleClick);
            CmdOutputMessageDoubleClick = new DelegateCommand(OnOutputMessageDoubleClick);
            _editorPages = null;
            _SelectedEditorModel = null;
            cmdCloseTabPage = new DelegateCommand<object>(OnCmdCloseTab);
            cmdCloseAllTabPage = new DelegateCommand<object>(OnCmdCloseAllTab);
            cmdCloseAllButThisTabPage = new DelegateCommand<object>(OnCmdCloseAllButThisTab);
            cmdClearOutput = new DelegateCommand(OnCmdClearOutput);
            cmdClearSearch = new DelegateCommand(OnCmdClearSearch);
            // Subscribes at construction, so messages from the shared Messenger can arrive before
            // a tool model exists; OnBaseMessage checks OutputModel for null to cope with that.
            Messenger.Instance.GetEvent<BaseMessageNotification>().Subscribe(OnBaseMessage);
        }

        public ICommand cmdCloseTabPage
        {
            get;
            set;
        }

        /// <summary>
        /// Reaches the tab through the menu item's parent ContextMenu and its PlacementTarget. If
        /// any step is not the expected type (parameter not a MenuItem, parent not a ContextMenu,
        /// target not an IProgramEditorModelContainer), the command does nothing.
        /// </summary>
        private void OnCmdCloseTab(object p)
        {
            MenuItem MenuSource = p as MenuItem;
            if (MenuSource != null)
            {
                System.Windows.Controls.ContextMenu passContextMenu = MenuSource.Parent as System.Windows.Controls.ContextMenu;

                if (passContextMenu != null)
                {
                    IProgramEditorModelContainer Container = passContextMenu.PlacementTarget as IProgramEditorModelContainer;

                    if (Container != null)
                    {
                        Container.Close();
                    }
                }
            }
        }

        public ICommand cmdCloseAllTabPage { get; set; }
        /// <summary>
        /// Same MenuItem, ContextMenu, PlacementTarget walk as OnCmdCloseTab, but asks the
        /// container to close every tab.
        /// </summary>
        private void OnCmdCloseAllTab(object p)
        {
            MenuItem MenuSource = p as MenuItem;

            if (MenuSource != null)
            {
                System.Windows.Controls.ContextMenu passContextMenu = MenuSource.Parent as System.Windows.Controls.ContextMenu;

                if (passContextMenu != null)
                {
                    IProgramEditorModelContainer Container = passContextMenu.PlacementTarget as IProgramEditorModelContainer;

                    if (Container != null)
                    {
                        Container.CloseAll();
                    }
                }
            }
        }

        public ICommand cmdCloseAllButThisTabPage { get; set; }
        /// <summary>
        /// Same lookup as OnCmdCloseTab; the container right-clicked is the one that stays open.
        /// </summary>
        private void OnCmdCloseAllButThisTab(object p)
        {
            MenuItem MenuSource = p as MenuItem;

            if (MenuSource != null)
            {
                System.Windows.Controls.ContextMenu passContextMenu = MenuSource.Parent as System.Windows.Controls.ContextMenu;

                if (passContextMenu != null)
                {
                    IProgramEditorModelContainer Container = passContextMenu.PlacementTarget as IProgramEditorModelContainer;

                    if (Container != null)
                    {
                        Container.CloseAllButThis();
                    }
                }
            }
        }

        public ICommand cmdClearOutput { get; private set; }
        private void OnCmdClearOutput()
        {
            OutputModel.Clear();
        }

        public ICommand cmdClearSearch { get; private set; }
        /// <summary>
        /// Clears only the result list and keeps the search model itself, so later searches reuse
        /// the same collection the view is bound to.
        /// </summary>
        private void OnCmdClearSearch()
        {
            if (SearchModel != null && SearchModel.ResultList != null)
            {
                SearchModel.ResultList.Clear();
            }
        }
        #endregion

        /// <summary>
        /// Holds only a DriveUPtoolModel; the public setter turns any other IToolModel into null
        /// here.
        /// </summary>
        private DriveUPtoolModel _toolModel;

        public IToolModel ToolModel
        {
            get
            {
                return _toolModel;
            }

            // The value is cast before the comparison, so assigning a non-DriveUPtoolModel while
            // one is set counts as a change and detaches all handlers. Assigning the same instance
            // again does nothing, which keeps handlers from being attached twice.
            set
            {
                DriveUPtoolModel newValue = value as DriveUPtoolModel;
                if (newValue != _toolModel)
                {
                    //Unregister from previous tool model events
                    UnregisterEvents();

                    _toolModel = newValue;

                    //Register to new events
                    RegisterEvents();
                }
            }
        }

        /// <summary>
        /// Attaches to the tool model, its Solution, its SearchModel, the active project's
        /// WatchModel and the debug and build state machines. Solution and the search model are
        /// used without null checks; the watch model and state machines are checked for null first.
        /// </summary>
        private void RegisterEvents()
        {
            if (_toolModel != null)
            {
                _toolModel.ActiveChanged += ActiveChanged;
                _toolModel.SubscribeToTreeSelectionModelsEventsEvent += SubscribeToTreeSelectionModelsEvents;
                _toolModel.AddFileEvent += AddFileEventHandler;
                _toolModel.CloseFileEvent += CloseFileEvent;
                _toolModel.CloseAllFileEvent += CloseAllFileEvent;
                _toolModel.OnActiveProjectChanged += _toolModel_OnActiveProjectChanged;
                _toolModel.OnCompilerMessage += _toolModel_OnCompilerMessage;
                _toolModel.CopyEvent += CopyEventHandler;
                _toolModel.PrintEvent += _toolModel_PrintEvent;
                _toolModel.CutEvent += CutEventHandler;
                _toolModel.PasteEvent += PasteEventHandler;
                _toolModel.UndoEvent += _toolModel_UndoEvent;
                _toolModel.RedoEvent += _toolModel_RedoEvent;
                _toolModel.OutputClearEvent += _toolModel_OutputClearEvent;

                // All three output events route to the overloaded ToOutput, and overload
                // resolution picks the one matching each event's delegate parameter type.
                _toolModel.OnOutputCompileMessage += ToOutput;
                _toolModel.OnOutputStringMessage += ToOutput;
                _toolModel.OnOutputBaseMessage += ToOutput;
                
                _toolModel.OnDownloadStarted += DownloadStarted;
                _toolModel.OnDownloadProgress += DownloadProgress;
                _toolModel.OnDownloadFinished += DownloadFinished;
                _toolModel.OnDownloadFailed += DownloadFailed;
                _toolModel.Solution.OnProjectRemoved += Solution_OnProjectRemoved;
                _toolModel.Solution.OnProjectAdded += Solution_OnProjectAdded;
                // Removing before adding keeps these two debugger handlers attached exactly once,
                // even if RegisterEvents runs again on the same tool model.
                _toolModel.OnDebugModel_DebuggerMessageReceived -= _toolModel_OnDebugModel_DebuggerMessageReceived;
                _toolModel.OnDebugModel_DebuggerStatusChanged -= _toolModel_OnDebugModel_DebuggerStatusChanged;
                _toolModel.OnDebugModel_DebuggerMessageReceived += _toolModel_OnDebugModel_DebuggerMessageReceived;
                _toolModel.OnDebugModel_DebuggerStatusChanged += _toolModel_OnDebugModel_DebuggerStatusChanged;

                SearchModel.OnSearchStarted += SearchStarted;
                SearchModel.OnSearchFinished += SearchEnded;

                // WatchModel is looked up through the currently active project, so the handler is
                // attached to that project's watch model as of this call.
                if (WatchModel!= null)
                {
                    WatchModel.OnWatchModelLoaded += WatchModelLoaded;
                }
                //Attatch Machine event
                if (_toolModel.DebugSM != null)
                {
                    _toolModel.DebugSM.OnStateChanged += StateMachine_OnDebugStateChanged;
                }
                if (_toolModel.BuildSM != null)
                {
                    _toolModel.BuildSM.OnStateChanged += StateMachine_OnBuildStateChanged;
                }
            }
        }



        /// <summary>
        /// Logs the transition in the form "name-[old] -&gt; [new]"; for example, a name "Debug"
        /// moving from Idle to Running logs "Debug-[Idle] -&gt; [Running]". It then asks the tool
        /// model to refresh command states.
        /// </summary>
        private void StateMachine_OnDebugStateChanged(DebugStates oldState, DebugStates newState,string name)
        {
            string msg = string.Format("{2}-[{0}] -> [{1}]", oldState, newState, name);
            log.Debug(msg);
            _toolModel.FireUpdateUI();
        }

        /// <summary>
        /// Same log format and UI refresh as the debug state handler, for build state transitions.
        /// </summary>
        private void StateMachine_OnBuildStateChanged(BuildStates oldState, BuildStates newState,string name)
        {
            string msg = string.Format("{2}-[{0}] -> [{1}]", oldState, newState, name);
            log.Debug(msg);
            _toolModel.FireUpdateUI();
        }


        /// <summary>
        /// Only a Completed response changes anything: it moves the tabbed view to index 0.
        /// SearchEnded moves the same view to index 1, so whichever event fires last decides the
        /// visible pane.
        /// </summary>
        private void _toolModel_OnCompilerMessage(CompileResponse response)
        {
            //update tab to 0 on complete
            if (response.Response == ResponseType.Completed)
            {
                this.SelectedTabedlViewIndex = 0;
            }

        }

        /// <summary>
        /// Pushes the new active project's watch model into the watch view when it has one.
        /// Breakpoints are refreshed only when the editor now shown displays that project's active
        /// program; otherwise they stay as they are.
        /// </summary>
        private void _toolModel_OnActiveProjectChanged(DriveProjectModel model)
        {
            if (model != null)
            {
                if (model.WatchModel != null)
                {
                    WatchViewModel.AcceptLoadedModel(model.WatchModel);
                }

                //update breakpoints
                if (SelectedEditorModel != null && SelectedEditorModel.FilePath == model.ActiveProgramPath)
                {
                    _toolModel.RefreshBreakpoints(model);
                }
            }
        }

        /// <summary>
        /// Mirrors RegisterEvents on the current _toolModel; the watch model is looked up again
        /// through the active project, so the one detached is the one active at this moment.
        /// </summary>
        private void UnregisterEvents()
        {
            if (_toolModel != null)
            {
                _toolModel.ActiveChanged -= ActiveChanged;
                _toolModel.SubscribeToTreeSelectionModelsEventsEvent -= SubscribeToTreeSelectionModelsEvents;
                _toolModel.AddFileEvent -= AddFileEventHandler;
                _toolModel.CloseFileEvent -= CloseFileEvent;
                _toolModel.CloseAllFileEvent -= CloseAllFileEvent;
                _toolModel.OnActiveProjectChanged -= _toolModel_OnActiveProjectChanged;
                _toolModel.CopyEvent -= CopyEventHandler;
                _toolModel.PrintEvent -= _toolModel_PrintEvent;
                _toolModel.CutEvent -= CutEventHandler;
                _toolModel.PasteEvent -= PasteEventHandler;
                _toolModel.UndoEvent -= _toolModel_UndoEvent;
                _toolModel.RedoEvent -= _toolModel_RedoEvent;
                _toolModel.OutputClearEvent -= _toolModel_OutputClearEvent;
                _toolModel.OnOutputCompileMessage -= ToOutput;
                _toolModel.OnOutputStringMessage -= ToOutput;
                _toolModel.OnOutputBaseMessage -= ToOutput;
                _toolModel.OnDownloadStarted -= DownloadStarted;
                _toolModel.OnDownloadProgress -= DownloadProgress;
                _toolModel.OnDownloadFinished -= DownloadFinished;
                _toolModel.OnDownloadFailed -= DownloadFailed;
                _toolModel.Solution.OnProjectRemoved -= Solution_OnProjectRemoved;
                _toolModel.Solution.OnProjectAdded -= Solution_OnProjectAdded;
                _toolModel.OnDebugModel_DebuggerMessageReceived -= _toolModel_OnDebugModel_DebuggerMessageReceived;
                _toolModel.OnDebugModel_DebuggerStatusChanged -= _toolModel_OnDebugModel_DebuggerStatusChanged;

                SearchModel.OnSearchStarted -= SearchStarted;
                SearchModel.OnSearchFinished -= SearchEnded;

                if (WatchModel!= null)
                {
                    WatchModel.OnWatchModelLoaded -= WatchModelLoaded;
                }

                if (_toolModel.DebugSM != null)
                {
                    _toolModel.DebugSM.OnStateChanged -= StateMachine_OnDebugStateChanged;
                }
                if (_toolModel.BuildSM != null)
                {
                    _toolModel.BuildSM.OnStateChanged -= StateMachine_OnBuildStateChanged;
                }
            }
        }

        /// <summary>
        /// Index of the selected pane in the tabbed view; compile completion sets it to 0 and a
        /// finished search sets it to 1.
        /// </summary>
        private int _selectedTabedlViewIndex;

        public int SelectedTabedlViewIndex
        {
            get
            {
                return _selectedTabedlViewIndex;
            }
            // Raises PropertyChanged even when the value is unchanged, so re-setting the same
            // index still notifies the view.
            set
            {
                _selectedTabedlViewIndex = value;
                RaisePropertyChanged("SelectedTabedlViewIndex");
            }
        }

        /// <summary>
        /// Cached tab list; null until first read and rebuilt whenever the editor map reports a
        /// change.
        /// </summary>
        private ObservableCollection<IProgramEditorModel> _editorPages;
        public ObservableCollection<IProgramEditorModel> EditorPages
        {
            // Rebuilds on the first read or when EditorModelMap.IsChanged is set. Only keys with a
            // non-null editor become pages. The flag is cleared after the rebuild, so later reads
            // return the same collection until the map changes again; a new collection instance is
            // created each time, so the view sees it only after a PropertyChanged for EditorPages
            // (see InvalidateEditorPages).
            get
            {
                if ((_editorPages == null) || (_toolModel.ProgramTabsModel.EditorModelMap.IsChanged))
                {
                    _editorPages = new ObservableCollection<IProgramEditorModel>();

                    foreach ( IProgramEditorModel key in _toolModel.ProgramTabsModel.EditorModelMap.Keys)
                    {
                        if (_toolModel.ProgramTabsModel.EditorModelMap.GetEditor(key) != null)
                        {
                            _editorPages.Add(key);
                        }
                    }

                    _toolModel.ProgramTabsModel.EditorModelMap.IsChanged = false;
                }

                return _editorPages;
            }
        }

        private object _SelectedEditorPage;
        public object SelectedEditorPage
        {
            get
            {
                return _SelectedEditorPage;
            }

            // The backing field is set first, because the SelectedEditorModel getter reads
            // SelectedEditorPage. Updating it later would make the tree sync below use the
            // previous tab.
            set
            {
                _SelectedEditorPage = value;
                TabItem newTab = value as TabItem;

                if (newTab != null)
                {
                    // The tab item itself is the container, so the file it shows becomes the tab
                    // model's TopFile.
                    IProgramEditorModelContainer editor = newTab as IProgramEditorModelContainer;
                    if (editor != null)
                    {
                        _toolModel.ProgramTabsModel.TopFile = editor.ProgramEditorModel.FilePath;
                    }
                }

                // attempt to select the matching file in file tree
                if (SelectedEditorModel != null)
                {
                    // With no selected project the comparison uses an empty path, so any open
                    // editor with a path counts as different and the tree sync runs.
                    string prjActivePath = (_toolModel.SelectedProject != null) ? _toolModel.SelectedProject.ActiveProgramPath : String.Empty;
                    if (!(CommonUtils.PathEquals( SelectedEditorModel.FilePath,prjActivePath )))
                    {
                        // Picks the first project whose active program path matches the editor's
                        // file. If none match, GetTreeNode receives null, and the selection is
                        // cleared on the solution tree, which is entry 0 of TreeSelectionModels.
                        IEnumerable<DriveProjectModel> selectedProjectModels =
                            _toolModel.Solution.ProjectList.Where(p => CommonUtils.PathEquals( p.ActiveProgramPath,SelectedEditorModel.FilePath));
                        DriveProjectModel selectedProjectModel = selectedProjectModels.FirstOrDefault();

                        TreeNodeModel node = _toolModel.Solution.GetTreeNode(selectedProjectModel);


                        if (node != null)
                        {
                            _toolModel.TreeSelectionModels[0].SelectItem(node, true, false);
                        }
                        else
                        {
                            _toolModel.TreeSelectionModels[0].SelectItem(null, true, false);
                        }
                    }
                }

                RaisePropertyChanged("SelectedEditorPage");
            }
        }

        private IProgramEditorModel _SelectedEditorModel;
        public IProgramEditorModel SelectedEditorModel
        {
            // A container tab takes priority: its model is returned and any stored fallback is
            // dropped. For example, if a model was set directly and then a tab is selected, that
            // earlier model is discarded. The stored value is returned only while the selected
            // page is not a container.
            get
            {
                IProgramEditorModel newModel = null;
                IProgramEditorModelContainer tab = SelectedEditorPage as IProgramEditorModelContainer;

                if (tab != null)
                {
                    _SelectedEditorModel = null;
                    newModel = tab.ProgramEditorModel;
                }
                else
                {
                    newModel = _SelectedEditorModel;
                }

                return newModel;
            }

            set
            {
                _SelectedEditorModel = value;
            }
        }

        /// <summary>
        /// Goes through the public ToolModel property, so the result is null when no
        /// DriveUPtoolModel is set.
        /// </summary>
        public ProgramTabsModel ProgramTabsModel
        {
            get
            {
                DriveUPtoolModel toolModel = ToolModel as DriveUPtoolModel;
                if (toolModel != null)
                {
                    return toolModel.ProgramTabsModel;
                }
                return null;
            }
        }

        public DebugModel DebugModel
        {
            get
            {
                if (_toolModel != null)
                {
                    return _toolModel.DebugModel;
                }
                return null;
            }
        }

        #region Search

        public DelegateCommand CmdSherchItemDoubleClick { get; set; }

        #endregion Search

        #region Message

        public DelegateCommand CmdOutputMessageDoubleClick { get; set; }

        public object SelectedOutputMessage
        {
            get
            {
                return _SelectedOutputMessage;
            }

            set
            {
                _SelectedOutputMessage = value;
                RaisePropertyChanged("SelectedOutputMessage");
            }
        }
        private object _SelectedOutputMessage;

        /// <summary>
        /// Publishes the selected output entry as-is on the shared Messenger; whichever subscriber
        /// handles GoToLineNotification decides how to interpret it.
        /// </summary>
        private void OnOutputMessageDoubleClick()
        {
            if (SelectedOutputMessage != null)
            {
                Messenger.Instance.GetEvent<GoToLineNotification>().Publish(SelectedOutputMessage);
            }
        }

        /// <summary>
        /// Declared for IMessageProducer and raised only through InvokeNewMessage.
        /// </summary>
        public event MessageHandler NewMessage;

        /// <summary>
        /// Only TargetVariableWatch messages that really are DebuggerVariableWatch instances are
        /// acted on; they are handed to ShowMessage through DispatchService.Invoke. Every other
        /// message type is ignored.
        /// </summary>
        public void ReceiveMessage(BaseMessage message)
        {
            switch (message.MessageType)
            {
                case MessageType.TargetVariableWatch:
                    var dvv = message as DebuggerVariableWatch;
                    if (dvv != null)
                    {
                        DispatchService.Invoke(() =>
                        {
                            ShowMessage(dvv);
                        });
                    }
                    break;

                default:
                    break;
            }
        }

        public MessageFilter MessageFilter { get; set; }

        private void ShowMessage(BaseMessage message)
        {
        }

        /// <summary>
        /// Publishes the search model's selected result on the same GoToLineNotification channel
        /// that output messages use; with nothing selected, nothing is published.
        /// </summary>
        private void OnSearchItemDoubleClick()
        {
            SearchResult res = SearchModel.SelectedSerchResult;
            if (res != null)
            {
                Messenger.Instance.GetEvent<GoToLineNotification>().Publish( res);
            }
        }

        private void InvokeNewMessage(BaseMessage message)
        {
            if (NewMessage != null)
            {
                NewMessage(message);
            }
        }
        #endregion //Message

        /// <summary>
        /// Reads _toolModel directly, so using it before a tool model is assigned throws.
        /// </summary>
        public SearchModel SearchModel
        {
            get
            {
                return _toolModel.SearchModelRef;
            }
        }

        /// <summary>
        /// EditorPages raises no change notification on its own, so callers that change the editor
        /// map call this to make the view read it again.
        /// </summary>
        public void InvalidateEditorPages()
        {
            RaisePropertyChanged("EditorPages");
        }

        /// <summary>
        /// Follows tool model, Solution and ActiveProject, returning null as soon as any link is
        /// missing; the value therefore depends on which project is active at the time of the call.
        /// </summary>
        public WatchModel WatchModel
        {
            get
            {
                if (_toolModel != null)
                {
                    SolutionModel solutionModel = _toolModel.Solution;
                    if (solutionModel != null)
                    {
                        DriveProjectModel activeProject = solutionModel.ActiveProject;
                        if (activeProject != null)
                        {
                            return activeProject.WatchModel;
                        }
                    }
                }
                return null;
            }
        }

        #region Event

        /// <summary>
        /// On activation, takes the tool model's user program model, starts listening to the
        /// workspace and loads the search model with the workspace path. On deactivation, stops
        /// listening but keeps UserProgramModel, which is replaced only on the next activation.
        /// </summary>
        void ActiveChanged(object sender, EventArgs args)
        {
            if (_toolModel.Active)
            {
                WorkspaceModel mainWorkspace = MainModel.Instance.Workspace;
                UserProgramModel = _toolModel.UserProgramModel;
                mainWorkspace.PropertyChanged += WorkspacePropertyChanged;
                SearchModel.LoadModel(mainWorkspace.Path, _toolModel);
            }
            else
            {
                WorkspaceModel mainWorkspace = MainModel.Instance.Workspace;
                UnregisterUserProgramModelEvents();
                mainWorkspace.PropertyChanged -= WorkspacePropertyChanged;
            }
        }

        /// <summary>
        /// The only check made is for an empty property name, which is logged as a warning.
        /// </summary>
        void WorkspacePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string changedPropertyName = e.PropertyName;

            if (string.IsNullOrEmpty(changedPropertyName))
            {
                log.Warn("Got PropertyChanged event with empty property name");
                return;
            }
        }

        /// <summary>
        /// Tool-model file requests go straight to the program tabs model, which owns the open-file
        /// set.
        /// </summary>
        void AddFileEventHandler(string fileName)
        {
            _toolModel.ProgramTabsModel.AddFile(fileName);
        }

        void CloseFileEvent(string fileName)
        {
            _toolModel.ProgramTabsModel.RemoveFile(fileName);

        }

        /// <summary>
        /// Closes every open file through the tabs model; the sender and args are not used.
        /// </summary>
        void CloseAllFileEvent(object sender, EventArgs e)
        {
            _toolModel.ProgramTabsModel.RemoveAll();
        }

        void UserProgramModel_OnActiveTargetChanged(string targetName)
        {
            if (string.IsNullOrEmpty(targetName))
            {
                return;
            }
            if (targetName.Contains('.'))
            {
                string gatewayName = targetName.Substring(0, targetName.IndexOf('.')); //targetName = MtGatewayName.Child
                TargetModel target = MainModel.Instance.Workspace.Targets.GetMaestroGatewayChild(gatewayName, targetName);
                _toolModel.ActiveTarget = target;
            }
            else
            {
                try
                {
                    if (MainModel.Instance.Workspace.Targets.Contains(targetName, false))
                        _toolModel.ActiveTarget = MainModel.Instance.Workspace.Targets[targetName];
                }
                catch (Exception e)
                {
                    log.Fatal(this, e);
                }
            }
        }

        void Solution_OnSolutionLoaded(SolutionModel solutionModel)
        {
            if (solutionModel != null)
            {
                if (solutionModel.InvalidPathes != null)
                {
                    if (solutionModel.InvalidPathes.Count > 0)
                    {
                        foreach (string end in solutionModel.InvalidPathes)
                        {
                            ToOutput("Project " + end + " not found and removed from Solution");
                        }
                    }
                }
            }
        }

        //Solution event
        void Solution_OnProjectChanged(TypeOfChanges type, DriveProjectModel model)
        {
            switch (type)
            {
                case TypeOfChanges.Added:
                    if (_toolModel != null && _toolModel.ProgramTabsModel != null)
                    {
                        _toolModel.ProgramTabsModel.AddFile(model.ActiveProgramPath);
                    }
                    else
                    {
                        log.Error("Fail to Add program");
                    }
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Removes every relationship in UserProgramModel whose project matches the removed one by
        /// both name and ID. Returns early when there is no workspace, no user program model or no
        /// relationships.
        /// </summary>
        void Solution_OnProjectRemoved(DriveProjectModel link)
        {
            if(MainModel.Instance.Workspace == null || UserProgramModel == null||UserProgramModel.TargetProjectRelationships.Count<=0)
            {
                return;
            }

            // Matches are collected first and removed in a second loop, because removing entries
            // while enumerating TargetProjectRelationships would invalidate the enumeration.
            ArrayList projects = new ArrayList();
            foreach (KeyValuePair<string, DriveProjectRelationshipModel> kvp in UserProgramModel.TargetProjectRelationships)
            {
                if (kvp.Value != null && kvp.Value.Project != null &&
                    kvp.Value.Project.ProjectName == link.ProjectName && 
                    kvp.Value.Project.ProjectID == link.ProjectID)
                {
                    projects.Add(kvp.Value);
                }
            }

            foreach (DriveProjectRelationshipModel model in projects)
            {
                UserProgramModel.RemoveProjectToRelationShipFromCollection(model.Target, model.Project);
            }
        }

        void Solution_OnProjectAdded(DriveProjectModel link)
        {
        }

        /// <summary>
        /// Index 0 is treated as the solution tree and index 1 as the device tree. Only the
        /// solution tree also gets SelectionChanging. A missing or null entry is skipped, so an
        /// empty list does nothing.
        /// </summary>
        void SubscribeToTreeSelectionModelsEvents(IList<TreeSelectionModel> selectionModels, bool subscribe)
        {
            if (selectionModels.Count > 0 && selectionModels[0] != null)
            {
                TreeSelectionModel solutionTreeSelection = selectionModels[0];
                if (subscribe)
                {
                    solutionTreeSelection.SelectionChanged += solutionTree_SelectionChanged;
                    solutionTreeSelection.SelectionChanging += selection_SelectionChanging;
                }
                else
                {
                    solutionTreeSelection.SelectionChanged -= solutionTree_SelectionChanged;
                    solutionTreeSelection.SelectionChanging -= selection_SelectionChanging;
                }
            }

            if (selectionModels.Count > 1 && selectionModels[1] != null)
            {
                TreeSelectionModel deviceTreeSelection = selectionModels[1];
                if (subscribe)
                {
                    deviceTreeSelection.SelectionChanged += deviceTree_SelectionChanged;
                }
                else
                {
                    deviceTreeSelection.SelectionChanged -= deviceTree_SelectionChanged;
                }
            }
        }

        /// <summary>
        /// Runs before the solution tree selection moves. Only when moving from one project node to
        /// another project node is the active project's program status reported as false through
        /// the Solution; all other moves, or a missing current or next node, do nothing.
        /// </summary>
        void selection_SelectionChanging(object sender, SelectionChangingEventArgs e)
        {
            SolutionTreeNodeModel selectedItem = ( sender as TreeSelectionModel).SelectedItem as SolutionTreeNodeModel;
            if (selectedItem == null)
            {
                return;
            }

            SolutionTreeNodeModel optionalItem = e.Item as SolutionTreeNodeModel;
            if (optionalItem == null)
            {
                return;
            }

            if (selectedItem.NodeType == TreeNodeType.Project && optionalItem.NodeType == TreeNodeType.Project)
            {
                if (_toolModel.Solution.ActiveProject != null)
                {
                    _toolModel.Solution.InvokeProgramStatusChanged(_toolModel.Solution.ActiveProject, _toolModel.Solution.ActiveProject.ActiveProgramPath, false);
                }
            }
        }

        /// <summary>
        /// Acts only on nodes that become selected. A Project node becomes the selected project if
        /// none is set or its name differs; projects are compared by ProjectName only. Its active
        /// program is then opened.
        /// </summary>
        void solutionTree_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SolutionTreeNodeModel currentNode = e.Item as SolutionTreeNodeModel;
            if (currentNode != null && _toolModel != null && _toolModel.Solution != null && e.Selected)
            {
                switch (currentNode.NodeType)
                {
                    case TreeNodeType.Project:
                        if (currentNode.Model != null)
                        {
                            if (_toolModel.SelectedProject == null)
                            {
                                _toolModel.SelectedProject = currentNode.Model;
                            }
                            else if (_toolModel.SelectedProject.ProjectName != currentNode.Model.ProjectName)
                            {
                                _toolModel.SelectedProject = currentNode.Model;
                            }
                        }
                        // add open file
                        if (currentNode.Model != null && (!String.IsNullOrEmpty(currentNode.Model.ActiveProgramPath)))
                        {
                            _toolModel.ProgramTabsModel.AddFile(currentNode.Model.ActiveProgramPath);
                        }

                        break;
                    // Clicking a program node selects its parent project only while the debugger
                    // is not running, so the project cannot change mid-debug; the program file is
                    // opened either way.
                    case TreeNodeType.ActiveProgram:
                        SolutionTreeNodeModel parent = currentNode.ParentNode as SolutionTreeNodeModel;
                        if (parent != null && _toolModel.DebugModel.IsRunning() == false)
                        {
                            _toolModel.SelectedProject = parent.Model;
                        }
                        // add open file
                        if (!String.IsNullOrEmpty(currentNode.ProgramPath))
                        {
                            _toolModel.ProgramTabsModel.AddFile(currentNode.ProgramPath);
                        }

                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Requires a user program model. A Target node becomes the active target when it differs
        /// from the current one. A Model node makes its parent's target active, but only when that
        /// parent is a Target node.
        /// </summary>
        void deviceTree_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DeviceTreeNodeModel selectedItem = e.Item as DeviceTreeNodeModel;
            if (selectedItem != null && UserProgramModel != null)
            {
                if (selectedItem.NodeType == TreeNodeType.Target)
                {
                    if (_toolModel.ActiveTarget != selectedItem.Target)
                    {
                        _toolModel.ActiveTarget = selectedItem.Target;
                    }
                }
                else if (selectedItem.NodeType == TreeNodeType.Model)
                {
                    DeviceTreeNodeModel Parent = selectedItem.ParentNode as DeviceTreeNodeModel;

                    if (Parent != null)
                    {
                        if (Parent.NodeType == TreeNodeType.Target)
                        {
                            _toolModel.ActiveTarget = Parent.Target;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Null messages are dropped. A debugger machine status with a positive error code gets its
        /// description looked up before it is queued. For example, code 17 is passed as "17" to the
        /// single-axis target's GetErrorText, and the result is written into the message itself.
        /// </summary>
        void ToOutput(BaseMessage msg)
        {
            if (msg == null)
            {
                return;
            }

            DebuggerMachineStatusMessage machineMessage = msg as DebuggerMachineStatusMessage;
            // for debugger error messages replace error code with error description
            if ((machineMessage != null) && (machineMessage.ErrorCode > 0) && (ToolModel.SelectedTarget != null))
            {
                 SingleAxisTargetModel sdTarget = ToolModel.SelectedTarget as SingleAxisTargetModel;
                 if (sdTarget != null)
                 {
                     string errorCodeAsText = machineMessage.ErrorCode.ToString();
                     machineMessage.ErrorDescription = sdTarget.GetErrorText(errorCodeAsText);
                 }
            }

            if (OutputModel != null)
            {
                OutputModel.AddMessage(msg);
            }
        }

        /// <summary>
        /// A message with ID 0, or with ID 2 while an output model exists, clears the output pane
        /// before being added, so that message starts a fresh listing.
        /// </summary>
        void ToOutput(CompilingMessage msg)
        {
            if (msg == null)
            {
                return;
            }

            if (msg.ID == 0 || msg.ID == 2 && OutputModel != null)
            {
                OutputModel.Clear();
            }

            if (OutputModel != null)
            {
                OutputModel.AddMessage(msg);
            }
        }

        /// <summary>
        /// Plain text output from downloads, debugger strings and solution loading; nothing is
        /// written while no tool model is set.
        /// </summary>
        void ToOutput(string msg)
        {
            if (OutputModel != null)
            {
                OutputModel.AddMessage(msg);
            }
        }

        /// <summary>
        /// The output pane belongs to the tool model, so it changes whenever ToolModel is
        /// reassigned and is null before that.
        /// </summary>
        public OutputModel OutputModel
        {
            get
            {
                if (_toolModel != null)
                {
                    return _toolModel.OutputModel;
                }
                return null;
            }
        }

        #endregion

        /// <summary>
        /// Re-raises the tool model's print request with the original sender so the view can print
        /// its current editor; the handlers below do the same for copy, cut, paste, undo and redo.
        /// </summary>
        void _toolModel_PrintEvent(object sender, EventArgs e)
        {
            if (PrintCommandEvent != null)
            {
                PrintCommandEvent(sender, e);
            }
        }

        void CopyEventHandler(object sender, EventArgs args)
        {
            if (CopyCommandEvent != null)
            {
                CopyCommandEvent(sender, args);
            }
        }

        void CutEventHandler(object sender, EventArgs args)
        {
            if (CutCommandEvent != null)
            {
                CutCommandEvent(sender, args);
            }
        }

        void PasteEventHandler(object sender, EventArgs args)
        {
            if (PasteCommandEvent != null)
            {
                PasteCommandEvent(sender, args);
            }
        }

        void _toolModel_UndoEvent(object sender, EventArgs e)
        {
            if (UndoCommandEvent != null)
            {
                UndoCommandEvent(sender, e);
            }
        }

        void _toolModel_RedoEvent(object sender, EventArgs e)
        {
            if (RedoCommandEvent != null)
            {
                RedoCommandEvent(sender, e);
            }
        }

        void _toolModel_OutputClearEvent(object sender, EventArgs e)
        {
            OutputModel.Clear();
        }

        /// <summary>
        /// Connected, downloading, running and debugging count as busy and call StartProcess; every
        /// other status calls EndProcess. Breakpoints for the selected project are refreshed after
        /// every status change.
        /// </summary>
        void _toolModel_OnDebugModel_DebuggerStatusChanged(DebuggerStatuses status)
        {
            switch (status)
            {
                case DebuggerStatuses.connected:
                case DebuggerStatuses.downloading:
                case DebuggerStatuses.running:
                case DebuggerStatuses.debugging:
                    StartProcess();
                    break;
                default:
                    EndProcess();
                    break;
            }
            _toolModel.RefreshBreakpoints(_toolModel.SelectedProject);
        }

        /// <summary>
        /// Debugger text goes through the string ToOutput overload, so it is subject to the same
        /// output-model null check.
        /// </summary>
        void _toolModel_OnDebugModel_DebuggerMessageReceived(string message)
        {
            ToOutput(message);
        }

        void _toolModel_OnCompilationPassed(CompilingMessage msg)
        {
            ToOutput(msg);
            EndProcess();

            ProgramImageInfo imageInfo = ProgramImageInfo.Load(msg.ImagePath);
            if (_toolModel.ActiveTarget != null)
            {
                //Output the user program size
                DeviceType deviceType = PersonalityUtils.GetTargetDeviceType(_toolModel.ActiveTarget);
                PersonalityBase personality = PersonalitiesRepository.Instance.GetDefaultPersonality(deviceType);
                DrivePersonalityModel drivePersonality = personality as DrivePersonalityModel;

                if (drivePersonality != null)
                {
                    GetUintValueFromDictionary(drivePersonality.CompilerSetupMetaDataDictionary, "TextSpace");
                    GetUintValueFromDictionary(drivePersonality.CompilerSetupMetaDataDictionary, "CodeSpace");
                    GetUintValueFromDictionary(drivePersonality.CompilerSetupMetaDataDictionary, "DataSpace");
                    uint maxSize = GetUintValueFromDictionary(drivePersonality.CompilerSetupMetaDataDictionary, "UserProgMaxSize");
                    string message = String.Format("Program occupies {0}, out of {1} bytes", imageInfo.LastAddr, maxSize);
                    ToOutput(message);
                }
            }
        }

        private uint GetUintValueFromDictionary(Dictionary<string, string> dict, string name)
        {
            if (dict.Keys.Contains(name))
            {
                return uint.Parse(dict[name]);
            }
            return 0;
        }

        /// <summary>
        /// Announces the start in the output pane. A download to a target file is tagged as a file
        /// start instead of a general start. The status bar progress is reset to 0 before the
        /// operation reports any percent.
        /// </summary>
        private void DownloadStarted(IUploadDownloadModel data)
        {
            DownloaderInformationMessage msg = new DownloaderInformationMessage(MessageType.DownloaderStart);
            msg.Path = data.StorePath;
            if ( data.OperationType == OPERATION_TYPE.DownloadToTargetFile)
            {
                msg.MessageType = MessageType.DownloaderFileStart;
            }

            ToOutput(msg);

            MainModel.GetInstance().StatusModel.Progress = 0;

            StartProcess(false);
        }

        /// <summary>
        /// Copies the operation's percent straight into the shared status bar progress.
        /// </summary>
        private void DownloadProgress(IUploadDownloadModel data)
        {
            MainModel.GetInstance().StatusModel.Progress = data.Percent;
        }

        /// <summary>
        /// Writes a line of the form "&lt;description&gt; from &lt;path&gt; &lt;status&gt;"; for
        /// example "Program from C:\a.bin Timeout". It then resets progress and ends the busy
        /// state.
        /// </summary>
        void DownloadFailed(IUploadDownloadModel data)
        {
            ToOutput(data.Description + " from " + data.StorePath + " " + data.OperationStatus);
            MainModel.GetInstance().StatusModel.Progress = 0;
            EndProcess();
        }

        /// <summary>
        /// Sets progress to 100 and, for a download to a target file, opens the stored file in a
        /// tab through the dispatcher. It then posts the end message (tagged as a file end in the
        /// same case) and resets progress to 0, so the bar does not stay at 100 after completion.
        /// </summary>
        void DownloadFinished(IUploadDownloadModel data)
        {
            MainModel.GetInstance().StatusModel.Progress = 100;
            if (data.OperationType == OPERATION_TYPE.DownloadToTargetFile)
            {
                DispatchService.Invoke(() =>
                {
                    _toolModel.ProgramTabsModel.AddFile(data.StorePath);                   
                });
            }

            DownloaderInformationMessage msg = new DownloaderInformationMessage(MessageType.DownloaderEnd);
            msg.Path = data.StorePath;
            if (data.OperationType == OPERATION_TYPE.DownloadToTargetFile)
            {
                msg.MessageType = MessageType.DownloaderFileEnd;
            }

            ToOutput(msg);

            MainModel.GetInstance().StatusModel.Progress = 0;

            EndProcess();
        }

        private DriveUPModel _userProgramModel;
        public DriveUPModel UserProgramModel
        {
            get
            {
                return _userProgramModel;
            }

            // Detaches from the old model before storing the new one and attaches only when the
            // new value is non-null, so assigning null simply detaches.
            set
            {
                if (_userProgramModel != null)
                {
                    UnregisterUserProgramModelEvents();
                }

                _userProgramModel = value;

                if (_userProgramModel != null)
                {
                    RegisterUserProgramModelEvents();
                }
            }
        }

        private void RegisterUserProgramModelEvents()
        {
            if (_userProgramModel == null)
            {
                log.Warn("No user Model");
            }
        }

        private void UnregisterUserProgramModelEvents()
        {
            if (_userProgramModel == null)
            {
                log.Warn("No user Model");
            }
        }

        #region Process-Wait-Locker
        void StartProcess(bool forceStart = true)
        {
        }

        void EndProcess()
        {
        }
        #endregion

        void SearchStarted(SearchModel model)
        {
        }
        /// <summary>
        /// A finished search switches the tabbed view to index 1, the counterpart of the
        /// compile-completion switch to 0.
        /// </summary>
        void SearchEnded(SearchModel model)
        {
            SelectedTabedlViewIndex = 1;
        }

        /// <summary>
        /// Forwards a freshly loaded watch model to the watch view when one is set; without a watch
        /// view the model is ignored.
        /// </summary>
        void WatchModelLoaded(WatchModel model)
        {
            if (WatchViewModel != null)
            {
                WatchViewModel.AcceptLoadedModel(model);
            }
        }

        /// <summary>
        /// Set from outside; _toolModel_OnActiveProjectChanged reads it without a null check, while
        /// WatchModelLoaded checks for null first.
        /// </summary>
        public WatchViewModel WatchViewModel { get; set; }

        /// <summary>
        /// Only messages whose ToString text starts with "Drive Error" go to the output pane.
        /// Nothing is written while no tool model is set.
        /// </summary>
        private void OnBaseMessage(BaseMessage data)
        {
            if (data != null)
            {
                // The filter works on the message's ToString text, so a message type whose
                // ToString does not start with the exact, case-sensitive prefix never reaches the
                // output pane.
                string dataString = data.ToString();
                if (!String.IsNullOrEmpty(dataString))
                {
                    if (dataString.StartsWith("Drive Error") && OutputModel != null)
                    {
                        OutputModel.AddMessage(data);
                    }
                }
            }
        }
    }
}
