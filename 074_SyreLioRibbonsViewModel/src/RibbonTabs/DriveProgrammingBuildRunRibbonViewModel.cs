/*
 * Backs a ribbon tab for building, running and debugging drive programs, and for searching their
 * source. Each button command looks up a shared command object in CommandRepository by its type
 * and runs it, or asks whether it can run, against the current DriveUPtoolModel. Events from the
 * tool model, the active target, the program editor and the messenger's CommunicationEvent mostly
 * just publish UpdateToolModelUIEvent. OnUpdateUI raises CanExecuteChanged on every command so the
 * buttons query their enabled state again. The ToolModel, ActiveTargetModel and ActiveEditorModel
 * setters detach handlers from the old object before attaching them to the new one. Debugger state
 * changes switch the start button between its start and continue text.
 */
#region Using Directives

using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows.Input;
using SyreLio.Controller.Command;
using SyreLio.DriveProgramming.Command;
using SyreLio.DriveProgramming.Model;
using SyreLio.DriveProgramming.Model.Interface;
using SyreLio.Main.Model;
using SyreLio.Ribbons.Core.ViewModel;
using SyreLio.Core.Base.Prism;
using SyreLio.Tools.Model;
using SyreLio.Workspace.Model;
using GalaSoft.MvvmLight.Command;
using SyreLio.Ribbons.ViewModel.Properties;
using SyreLio.Core.Programs;
using SyreLio.Target.Model;
using DraleLix.Drive.EASComponents.UploadsAndDownloads;
using SyreLio.Core.Base.Utils;
using SyreLio.Core.Base.Threading;
using SyreLio.Core;
using Microsoft.Practices.Prism.Events;

#endregion

namespace SyreLio.Ribbons.ViewModel.RibbonTabs
{
    public class DriveProgrammingBuildRunRibbonViewModel :
        RibbonViewModelBase, IToolRibbonTab
    {
        #region Fields

        /// <summary>
        /// Shared logger. Only the download start and finish handlers write to it, each logging the
        /// transfer's ToString() at info level.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof (DriveProgrammingBuildRunRibbonViewModel));

        /// <summary>
        /// Text in the search combo box. Search copies it into the search model before the find
        /// command runs, and a finished search writes the model's current search back here.
        /// </summary>
        private string _searchText;
        /// <summary>
        /// Drop-down history for the search box. SearchModelRef_OnSearchFinished clears it and
        /// fills it again from the search model's History.
        /// </summary>
        private ObservableCollection<string> _searchItems;
        /// <summary>
        /// Tooltip for the start-debugging button. It has three writers: the constructor, the
        /// debugger-status handler and the debug state-machine handler, so the last of them to run
        /// decides what is shown.
        /// </summary>
        private string _startDebuggingToolTipText;
        private string _startDebuggingText;

        private WorkspaceModel _workspace;
        /// <summary>
        /// The current tool model, typed. It is null while no tool model is set, and also when the
        /// value given to ToolModel is not a DriveUPtoolModel.
        /// </summary>
        private DriveUPtoolModel _toolModel;
        /// <summary>
        /// Target whose PropertyChanged is watched. CommunicationEvent data is compared against it
        /// to decide whether to refresh.
        /// </summary>
        private TargetModel _activeTargetModel;
        /// <summary>
        /// Program editor of the active document tab, replaced whenever the tool model reports an
        /// editor tab change.
        /// </summary>
        private IProgramEditorModel _pem;

        #endregion //Fields

        #region Properties

        /// <summary>
        /// Each of these bindable properties raises PropertyChanged with its own name after storing
        /// the value, so the ribbon controls bound to it update.
        /// </summary>
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                _searchText = value;
                OnPropertyChanged("SearchText");
            }
        }
        public ObservableCollection<string> SearchItems
        {
            get { return _searchItems; }
            set
            {
                _searchItems = value;
                OnPropertyChanged("SearchItems");
            }
        }

        public string StartDebuggingToolTipText
        {
            get { return _startDebuggingToolTipText; }
            set
            {
                _startDebuggingToolTipText = value;
                OnPropertyChanged("StartDebuggingToolTipText");
            }
        }

        public string StartDebuggingText
        {
            get { return _startDebuggingText; }
            set
            {
                _startDebuggingText = value;
                OnPropertyChanged("StartDebuggingText");
            }
        }

        /// <summary>
        /// All of these commands are created once in InitCommands. OnUpdateUI dereferences each
        /// one, so it must not run before the constructor has finished.
        /// </summary>
        public RelayCommand BuildCommand { get; set; }
        public RelayCommand CompileCommand { get; set; }
        public RelayCommand StartDebuggingCommand { get; set; }
        public RelayCommand StartRunningCommand { get; set; }
        public RelayCommand BreakDebuggingCommand { get; set; }
        public RelayCommand StopProgramOrDebuggingCommand { get; set; }
        public RelayCommand ToBreakLineCommand { get; set; }
        public RelayCommand AttachCommand { get; set; }
        public RelayCommand DetachCommand { get; set; }
        public RelayCommand MapRecordableVariablesCommand { get; set; }
        public RelayCommand StepOverCommand { get; set; }
        public RelayCommand StepIntoCommand { get; set; }
        public RelayCommand StepOutCommand { get; set; }
        public RelayCommand RunToCursorCommand { get; set; }
        public RelayCommand SetBreakpointCommand { get; set; }
        public RelayCommand RemoveBreakpointCommand { get; set; }
        public RelayCommand RemoveAllBreakpointsCommand { get; set; }
        public RelayCommand ClearProgramInDriveCommand { get; set; }
        public RelayCommand FindCommand { get; set; }
        /// <summary>
        /// Takes the KeyEventArgs from the search combo box's key-down binding. It has no
        /// can-execute predicate, so it is always enabled.
        /// </summary>
        public RelayCommand<KeyEventArgs> SearchComboBoxKeyDownCommand { get; set; }

        #endregion Properties

        #region Constructor

        public DriveProgrammingBuildRunRibbonViewModel()
        {
            SearchItems = new ObservableCollection<string>();
            StartDebuggingText = Resources.DriveProgrammingRibbon_startDebuggingButtonText;
            StartDebuggingToolTipText = Resources.DriveProgrammingRibbon_startDebuggingButtonTooltipText;
            // _toolModel is still null here, so the Workspace setter only stores the workspace and
            // adds no project-relationship handler.
            Workspace = MainModel.Instance.Workspace;

            // ThreadOption.UIThread makes Prism deliver the event on the UI thread. That makes it
            // safe for the handler to publish a UI refresh even when the event was raised
            // elsewhere.
            Messenger.Instance.GetEvent<CommunicationEvent>().Subscribe(_activeTargetModel_CommunicationEvent, ThreadOption.UIThread);
            // Each command gets one Exec method, which runs the repository command, and one
            // CanExec method, which asks that same repository command whether it can run against
            // the tool model.
            InitCommands();
        }
        #endregion

        #region Commands

        void InitCommands()
        {
            BuildCommand = new RelayCommand(BuildExec, BuildCanExec);
            CompileCommand = new RelayCommand(CompileExec, CompileCanExec);
            StartDebuggingCommand = new RelayCommand(StartDebuggingExec, StartDebuggingCanExec);
            StartRunningCommand = new RelayCommand(StartRunningExec, StartRunningCanExec);
            BreakDebuggingCommand = new RelayCommand(BreakDebuggingExec, BreakDebuggingCanExec);
            StopProgramOrDebuggingCommand = new RelayCommand(StopProgramOrDebuggingExec, StopProgramOrDebuggingCanExec);
            ToBreakLineCommand = new RelayCommand(ToBreakLineExec, ToBreakLineCanExec);
            AttachCommand = new RelayCommand(AttachExec, AttachCanExec);
            DetachCommand = new RelayCommand(DetachExec, DetachCanExec);
            MapRecordableVariablesCommand = new RelayCommand(MapRecordableVariablesExec, MapRecordableVariablesCanExec);
            StepOverCommand = new RelayCommand(StepOverExec, StepOverCanExec);
            StepIntoCommand = new RelayCommand(StepIntoExec, StepIntoCanExec);
            StepOutCommand = new RelayCommand(StepOutExec, StepOutCanExec);
            RunToCursorCommand = new RelayCommand(RunToCursorExec, RunToCursorCanExec);
            SetBreakpointCommand = new RelayCommand(SetBreakpointExec, SetBreakpointCanExec);
            RemoveBreakpointCommand = new RelayCommand(RemoveBreakpointExec, RemoveBreakpointCanExec);
            RemoveAllBreakpointsCommand = new RelayCommand(RemoveAllBreakpointsExec, RemoveAllBreakpointsCanExec);
            ClearProgramInDriveCommand = new RelayCommand(ClearProgramInDriveExec, ClearProgramInDriveCanExec);
            FindCommand = new RelayCommand(FindExec, FindCanExec);
            SearchComboBoxKeyDownCommand = new RelayCommand<KeyEventArgs>(SearchComboBoxKeyDownExec);
        }

        void ClearProgramInDriveExec()
        {
            // This is one of the few Exec methods that check for a missing repository command;
            // when the command is absent the call is silently skipped.
            var command = CommandRepository.Instance.GetCommand(typeof(ClearProgramInDriveCommand));
            if (command != null)
            {
                // Clears any earlier right-click selection on the tool model before the
                // clear-program command receives it.
                _toolModel.RightClickSelectionResults = null;
                command.Execute(_toolModel);
            }

        }
        
        void MapRecordableVariablesExec()
        {
            // Like most Exec methods, this one uses the repository command without a null check.
            // It relies on the matching CanExec having returned false, which disables the button,
            // when the command is missing.
            var command = CommandRepository.Instance.GetCommand(typeof (MapGlobalVarsCommand));
            command.Execute(_toolModel);
            // Publishing after execution lets every subscriber refresh; this view model's buttons
            // are re-enabled or disabled through OnUpdateUI.
            Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(ToolModel);
        }
        void ToBreakLineExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof (GoToBreakLineCommand));
            command.Execute(_toolModel);
            Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(ToolModel);
        }
        void DetachExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(DetachDebuggerCommand));
            command.Execute(_toolModel);
            Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(ToolModel);

        }

        void AttachExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(AttachDebuggerCommand));
            command.Execute(_toolModel);
            Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(ToolModel);
        }

        void FindExec()
        {
            // The ribbon find button and the Enter key in the search box both go through Search,
            // so they behave the same way.
            Search();
        }

        void Search()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(FindCommand));

            // The search text is handed to the tool model's search model before the command runs,
            // so the find command searches for what the user typed.
            _toolModel.SearchModelRef.CurrentSearch = SearchText;
            // The finished handler is attached on every search and removes itself when it fires,
            // so each search delivers its result to this view model once. Delegate equality by
            // target and method is what lets the fresh delegate created in the removal match this
            // one.
            _toolModel.SearchModelRef.OnSearchFinished += new SearchModel.SearchFinished(SearchModelRef_OnSearchFinished); 

            command.Execute(_toolModel);
            Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(ToolModel);
            
        }

        void SearchComboBoxKeyDownExec(KeyEventArgs e)
        {
            // Only the Return key starts a search, and only while the find command reports it can
            // run. Other keys reach the combo box unchanged.
            if(e.Key == Key.Return && FindCanExec())
            {
                Search();
            }
        }

        void SearchModelRef_OnSearchFinished(SearchModel model)
        {
            // Detaches at once so the next Search attaches exactly one handler again. Without
            // this, handlers would pile up and fill the history once for each earlier search.
            _toolModel.SearchModelRef.OnSearchFinished -= new SearchModel.SearchFinished(SearchModelRef_OnSearchFinished); 
            // A null model leaves both the search text and the history untouched.
            if (model == null) {return; }
            // The history list is rebuilt from scratch. For example, model.History of "speed" and
            // "pos" leaves SearchItems as exactly those two entries, and an empty or null History
            // leaves SearchItems empty.
            SearchItems.Clear();
            SearchText = model.CurrentSearch;
            if(model.History == null || model.History.Count == 0) { return; }
            foreach (string str in model.History)
            {            
                SearchItems.Add(str);            
            }
        }

        void StartRunningExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof (StartProgramCommand));
            command.Execute(_toolModel);
            Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(ToolModel);
        }
        void BreakDebuggingExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof (BreakDebugCommand));
            command.Execute(_toolModel);
            Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(ToolModel);
        }
        void RunToCursorExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof (RunToCursorCommand));
            command.Execute(_toolModel);
            Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(ToolModel);
        }
        void StepOutExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof (StepOutCommand));
            command.Execute(_toolModel);
            Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(ToolModel);
        }
        void StepIntoExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof (StepInCommand));
            command.Execute(_toolModel);
            Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(ToolModel);
        }
        void StepOverExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof (StepOverCommand));
            command.Execute(_toolModel);
            Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(ToolModel);
        }
        void RemoveAllBreakpointsExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(RemoveAllBreakpointsCommand));
            command.Execute(_toolModel);
            Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(ToolModel);
        }
        void RemoveBreakpointExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(RemoveBreakpointCommand));
            command.Execute(_toolModel);
            Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(ToolModel);
        }
        void SetBreakpointExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof (AddBreakpointCommand));
            command.Execute(_toolModel);
            Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(ToolModel);
        }
        void StopProgramOrDebuggingExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof (StopDebugCommand));
            command.Execute(_toolModel);
            Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(ToolModel);
        }

        void StartDebuggingExec()
        {
            // The cast yields null only when no DriveUPtoolModel is set, because the backing field
            // is already typed. In that case nothing runs and no refresh is published.
            var uptoolmodel = ToolModel as DriveUPtoolModel;
            if (uptoolmodel == null) return;
            var command = CommandRepository.Instance.GetCommand(typeof (StartDebugCommand));
            command.Execute(_toolModel);
            Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(ToolModel);
        }

        /// <summary>
        /// Unlike the run and debug actions, build and compile publish no UpdateToolModelUIEvent
        /// after executing the command.
        /// </summary>
        void BuildExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof (BuildCommand));
            command.Execute(_toolModel);
        }
        void CompileExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(CompileCommand));
            command.Execute(_toolModel);
        }

        /// <summary>
        /// Every CanExec method follows this pattern. A command missing from the repository
        /// disables its button; otherwise the repository command decides, given the current tool
        /// model, which may be null.
        /// </summary>
        bool BuildCanExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(BuildCommand));
            if (command == null) return false;
            return command.CanExecute(ToolModel);
        }
        bool CompileCanExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(CompileCommand));
            if (command == null) return false;
            return command.CanExecute(ToolModel);
        }

        bool StartDebuggingCanExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(StartDebugCommand));
            if (command == null) return false;
            return command.CanExecute(ToolModel);
        }

        bool StartRunningCanExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(StartProgramCommand));
            if (command == null) return false;
            return command.CanExecute(ToolModel);
        }

        bool BreakDebuggingCanExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(BreakDebugCommand));
            if (command == null) return false;
            return command.CanExecute(ToolModel);
        }

        bool StopProgramOrDebuggingCanExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(StopDebugCommand));
            if (command == null) return false;
            return command.CanExecute(ToolModel);
        }
        bool ToBreakLineCanExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof (GoToBreakLineCommand));
            if (command == null) return false;
            return command.CanExecute(ToolModel);
        }
        bool AttachCanExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(AttachDebuggerCommand));
            if (command == null) return false;
            return command.CanExecute(ToolModel);
        }
        bool DetachCanExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(DetachDebuggerCommand));
            if (command == null) return false;
            return command.CanExecute(ToolModel);
        }

        bool MapRecordableVariablesCanExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof (MapGlobalVarsCommand));
            if (command == null) return false;
            return command.CanExecute(ToolModel);
        }

        bool StepOverCanExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof (StepOverCommand));
            if (command == null) return false;
            return command.CanExecute(ToolModel);
        }
        bool StepIntoCanExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(StepInCommand));
            if (command == null) return false;
            return command.CanExecute(ToolModel);
        }
        bool StepOutCanExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof (StepOutCommand));
            if (command == null) return false;
            return command.CanExecute(ToolModel);
        }
        bool RunToCursorCanExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof (RunToCursorCommand));
            if (command == null) return false;
            return command.CanExecute(ToolModel);
        }
        bool SetBreakpointCanExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof (AddBreakpointCommand));
            if (command == null) return false;
            return command.CanExecute(ToolModel);
        }
        bool RemoveBreakpointCanExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof (RemoveBreakpointCommand));
            if (command == null) return false;
            return command.CanExecute(ToolModel);
        }
        bool RemoveAllBreakpointsCanExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof (RemoveAllBreakpointsCommand));
            if (command == null) return false;
            return command.CanExecute(ToolModel);
        }
        bool ClearProgramInDriveCanExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(ClearProgramInDriveCommand));
            if (command == null) return false;
            return command.CanExecute(ToolModel);
        }

        bool FindCanExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(FindCommand));
            if (command == null) return false;
            return command.CanExecute(ToolModel);
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Raising CanExecuteChanged makes WPF call each CanExec again, and each of those looks the
        /// command up in the repository anew. The whole ribbon's enabled state therefore follows
        /// the tool model as it is at this moment.
        /// </summary>
        protected override void OnUpdateUI(IToolModel toolModel)
        {
            BuildCommand.RaiseCanExecuteChanged();
            CompileCommand.RaiseCanExecuteChanged();
            StartDebuggingCommand.RaiseCanExecuteChanged();
            StartRunningCommand.RaiseCanExecuteChanged();
            BreakDebuggingCommand.RaiseCanExecuteChanged();
            StopProgramOrDebuggingCommand.RaiseCanExecuteChanged();
            ToBreakLineCommand.RaiseCanExecuteChanged();
            AttachCommand.RaiseCanExecuteChanged();
            DetachCommand.RaiseCanExecuteChanged();
            MapRecordableVariablesCommand.RaiseCanExecuteChanged();
            StepOverCommand.RaiseCanExecuteChanged();
            StepIntoCommand.RaiseCanExecuteChanged();
            StepOutCommand.RaiseCanExecuteChanged();
            RunToCursorCommand.RaiseCanExecuteChanged();
            SetBreakpointCommand.RaiseCanExecuteChanged();
            RemoveBreakpointCommand.RaiseCanExecuteChanged();
            RemoveAllBreakpointsCommand.RaiseCanExecuteChanged();
            ClearProgramInDriveCommand.RaiseCanExecuteChanged();
            FindCommand.RaiseCanExecuteChanged();
            SearchComboBoxKeyDownCommand.RaiseCanExecuteChanged();
        }

        #endregion

        #region Event Handlers

        void DriveProgrammingBuildRunRibbon_VisibleChanged(object sender, EventArgs e)
        {

        }
        void _toolModel_OnDebugModel_DebuggerStatusChanged(DebuggerStatuses status)
        {
            // No refresh is published and the tooltip keeps its text while no DriveUPtoolModel is
            // set.
            if (ToolModel == null) return;
            Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(ToolModel);

            // Statuses not listed here leave the tooltip text as it was.
            switch (status)
            {
                case DebuggerStatuses.GettingBreakPointsOffset:
                case DebuggerStatuses.NoDebugging:
                case DebuggerStatuses.GettingVariables:
                    StartDebuggingToolTipText = Resources.StartDebuggingButtonText;
                    break;
                case DebuggerStatuses.Running:
                case DebuggerStatuses.Stopping:
                case DebuggerStatuses.Stopped:
                    StartDebuggingToolTipText = Resources.GoButtonText;
                    break;
            }
        }

        void _toolModel_OnDownloadFinished(IUploadDownloadModel data)
        {
            // Also used for OnDownloadFailed, so a failed download is logged and refreshes the
            // buttons in the same way as a successful one.
            log.Info(data.ToString());
            Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(ToolModel);
        }
        void _toolModel_OnDownloadStarted(IUploadDownloadModel data)
        {
            log.Info(data.ToString());
            Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(ToolModel);
        }

        void _toolModel_OnActiveProjectChanged(DriveProjectModel model)
        {
            Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(ToolModel);
        }

        void _toolModel_OnSelectedProjectChanged(DriveProjectModel model)
        {
            Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(ToolModel);
        }

        void _toolModel_OnActiveDeviceChanged(TargetModel model)
        {
            // The new device goes through the ActiveTargetModel setter, which moves the
            // PropertyChanged subscription to it, before the refresh is published.
            ActiveTargetModel = model;
            Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(ToolModel);
        }
        #endregion
        
        #region Properties

        public WorkspaceModel Workspace
        {
            get
            {
                return _workspace;
            }
            set
            {
                // Moves the project-relationship handler off the tool model's UserProgramModel and
                // back on around storing the workspace. While _toolModel is null, only the
                // assignment happens.
                if (_toolModel != null)
                {
                    _toolModel.UserProgramModel.OnDriveProjectRelationsipChanged -= OnDriveProjectRelationsipChanged;
                }
                _workspace = value;
                if (_toolModel != null)
                {
                    _toolModel.UserProgramModel.OnDriveProjectRelationsipChanged += OnDriveProjectRelationsipChanged;
                }
            }
        }

        public IToolModel ToolModel
        {
            get
            {
                return _toolModel;
            }
            // Handlers are removed from the old tool model before the field changes, so the old
            // model no longer triggers refreshes. A value that is not a DriveUPtoolModel leaves
            // the field null and subscribes nothing.
            set
            {
                // Unsubscribe events
                if (_toolModel != null)
                {
                    UnsubscribeToolModelEvents();
                }

                // Update the value
                _toolModel = value as DriveUPtoolModel;

                // Subscribe events
                if (_toolModel != null)
                {
                    SubscribeToolModelEvents();
                }
            }
        }

        public TargetModel ActiveTargetModel
        {
            get { return _activeTargetModel; }
            set
            {
                // Dereferences _toolModel, so a tool model must already be set. The shown caller
                // is the active-device handler, which is attached only while a tool model is set.
                // When a search model exists, its load callback is registered and the load event
                // is raised to fill the search history.
                if (_toolModel.SearchModelRef != null)
                {
                    _toolModel.SearchModelRef.SubscribeToLoadEvent(SearchModelRef_OnSearchFinished);
                    _toolModel.SearchModelRef.CallLoadEvent();
                }
                // Moves the PropertyChanged handler from the old target to the new one. A null
                // value just detaches it.
                if (_activeTargetModel != null) // Unsubscribe events
                {
                    _activeTargetModel.PropertyChanged -= _activeTargetModel_PropertyChanged;
                }

                _activeTargetModel = value;

                if (_activeTargetModel != null) // Subscribe events
                {
                    _activeTargetModel.PropertyChanged += _activeTargetModel_PropertyChanged;
                }
            }
        }

        void _activeTargetModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only program status and motor-enabled changes on the target trigger a refresh. Every
            // other property change is ignored.
            switch (e.PropertyName)
            {
                case "ProgramStatus":
                case "MotorIsEnabled":

                    Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(ToolModel);
                    break;

                default:
                    break;
            }
        }
        void OnDriveProjectRelationsipChanged(TypeOfChanges type,DriveProjectRelationshipModel model)
        {
            Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(ToolModel);
        }

        void _activeTargetModel_CommunicationEvent(CommunicationEventData data)
        {
            // Communication events arrive for every target through the shared messenger. Only
            // those about the current ActiveTargetModel cause a refresh, and a null target in the
            // data is ignored.
            if (data.TargetModel != null && data.TargetModel == ActiveTargetModel)
            {
                Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(ToolModel);
            }
        }


        void _activeTargetModel_ProgramStatusEvent(object sender, ProgramStatusEventArgs args)
        {
            Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(ToolModel);
        }

        /// <summary>
        /// Precondition: _toolModel is non-null. The ToolModel setter checks this before calling
        /// here.
        /// </summary>
        void SubscribeToolModelEvents()
        {
            _toolModel.OnActiveDeviceChanged += _toolModel_OnActiveDeviceChanged;
            _toolModel.OnActiveProjectChanged += _toolModel_OnActiveProjectChanged;
            _toolModel.VisibleChanged += _toolModel_VisibleChanged;
            _toolModel.OnSolutionModel_ProjectPropertiesChanged += _toolModel_OnSolutionModel_ProjectPropertiesChanged;
            _toolModel.OnDownloadStarted += _toolModel_OnDownloadStarted;
            _toolModel.OnDownloadFinished += _toolModel_OnDownloadFinished;
            // Failure is routed to the finish handler, which logs the data and publishes a
            // refresh.
            _toolModel.OnDownloadFailed += _toolModel_OnDownloadFinished;
            _toolModel.OnDebugModel_DebuggerStatusChanged += _toolModel_OnDebugModel_DebuggerStatusChanged;
            _toolModel.OnViewModel_EditorTabChanged += _toolModel_OnViewModel_EditorTabChanged;
            _toolModel.UserProgramModel.OnDriveProjectRelationsipChanged += OnDriveProjectRelationsipChanged;
            _toolModel.OnUpdateUI += _toolModel_OnUpdateUI;
            _toolModel.DebugSM.OnStateChanged += DebugSM_OnStateChanged;
        }

        /// <summary>
        /// May be raised off the UI thread, so the bound text properties are set through
        /// DispatchService. Any state other than StopOnBreakpoint restores the default start text.
        /// </summary>
        void DebugSM_OnStateChanged(DebugStates oldState, DebugStates newState, string name)
        {
            // DispatchService.Invoke runs the assignments through the dispatcher, so the bound
            // text properties are not changed from a worker thread.
            DispatchService.Invoke(() =>
            {
                if (newState == DebugStates.StopOnBreakpoint)
                {
                    StartDebuggingText = Resources.DriveProgrammingRibbon_startDebuggingButtonContinueText;
                    StartDebuggingToolTipText =
                        Resources.DriveProgrammingRibbon_startDebuggingButtonContinueTooltipText;
                }
                else
                {
                    StartDebuggingText = Resources.DriveProgrammingRibbon_startDebuggingButtonText;
                    StartDebuggingToolTipText =
                        Resources.DriveProgrammingRibbon_startDebuggingButtonTooltipText;
                }
            });
        }

        void _toolModel_OnUpdateUI(object sender, EventArgs e)
        {
            Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(ToolModel);
        }

        /// <summary>
        /// Forwards to the selected-project handler, which publishes a refresh. The change type and
        /// the model are not used.
        /// </summary>
        void _toolModel_OnSolutionModel_ProjectPropertiesChanged(TypeOfChanges type, DriveProjectModel model)
        {
            _toolModel_OnSelectedProjectChanged(model);
        }

        /// <summary>
        /// Precondition: _toolModel is non-null. Besides undoing the subscriptions, it also removes
        /// the search-model load callback that the ActiveTargetModel setter registers, when a
        /// search model exists.
        /// </summary>
        void UnsubscribeToolModelEvents()
        {
            _toolModel.OnActiveDeviceChanged -= _toolModel_OnActiveDeviceChanged;
            _toolModel.OnActiveProjectChanged -= _toolModel_OnActiveProjectChanged;
            _toolModel.VisibleChanged -= _toolModel_VisibleChanged;
            _toolModel.OnSolutionModel_ProjectPropertiesChanged -= _toolModel_OnSolutionModel_ProjectPropertiesChanged;
            _toolModel.OnDownloadStarted -= _toolModel_OnDownloadStarted;
            _toolModel.OnDownloadFinished -= _toolModel_OnDownloadFinished;
            _toolModel.OnDownloadFailed -= _toolModel_OnDownloadFinished;
            _toolModel.OnDebugModel_DebuggerStatusChanged -= _toolModel_OnDebugModel_DebuggerStatusChanged;
            _toolModel.OnViewModel_EditorTabChanged -= _toolModel_OnViewModel_EditorTabChanged;
            if(_toolModel.SearchModelRef != null)
            {            
                _toolModel.SearchModelRef.UnSubscribeToLoadEvent(SearchModelRef_OnSearchFinished);            
            }
            _toolModel.UserProgramModel.OnDriveProjectRelationsipChanged -= OnDriveProjectRelationsipChanged;
            _toolModel.OnUpdateUI -= _toolModel_OnUpdateUI;

        }

        /// <summary>
        /// Visibility changes while the tab is hidden publish nothing, so hiding the tab causes no
        /// refresh.
        /// </summary>
        void _toolModel_VisibleChanged(object sender, EventArgs e)
        {
            // Updates UI if the model is visible
            if (_toolModel.Visible)
            {
                Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(ToolModel);
            }
        }
        #endregion
        /// <summary>
        /// Keep Editor Model as reference
        /// </summary>
        public IProgramEditorModel ActiveEditorModel
        {
            get
            {
                return _pem;
            }
            set
            {
                // Detaching from the old editor before replacing the field keeps the old editor
                // from holding handlers into this view model. Passing null just detaches.
                UnRegisterEdirtorModelEvents();
                _pem = value;
                RegisterEdirtorModelEvents();
            }
        }
        /// <summary>
        /// Register to Editor model
        /// </summary>
        private void RegisterEdirtorModelEvents()
        {
            // The null guard lets ActiveEditorModel be set to null, or first set while no editor
            // was stored, without failing.
            if (_pem == null)
                return;
            _pem.IsReadOnlyChangedEvent += _pem_IsReadOnlyChangedEvent;
            _pem.IsCanRedoChangedEvent += _pem_IsCanRedoChangedEvent; ;
            _pem.IsCanUndoChangedEvent += _pem_IsCanUndoChangedEvent; ;

        }
        /// <summary>
        /// UnRegister from Editor model
        /// </summary>
        private void UnRegisterEdirtorModelEvents()
        {
            // Same guard as registration: with no stored editor there is nothing to detach.
            if (_pem == null)
                return;
            _pem.IsReadOnlyChangedEvent -= _pem_IsReadOnlyChangedEvent;
            _pem.IsCanRedoChangedEvent -= _pem_IsCanRedoChangedEvent; ;
            _pem.IsCanUndoChangedEvent -= _pem_IsCanUndoChangedEvent; ;

        }
        /// <summary>
        /// Call back to can redo event
        /// </summary>
        private void _pem_IsCanRedoChangedEvent(IProgramEditorModel editorModel)
        {
        }
        /// <summary>
        /// Call back to can undo event
        /// </summary>
        private void _pem_IsCanUndoChangedEvent(IProgramEditorModel editorModel)
        {
        }
        /// <summary>
        /// Call back to Readonly event
        /// </summary>
        private void _pem_IsReadOnlyChangedEvent(IProgramEditorModel editorModel)
        {
        }
        /// <summary>
        /// When Active Document tab is changed
        /// </summary>
        void _toolModel_OnViewModel_EditorTabChanged(IProgramEditorModel pem)
        {
            // Stores the newly active editor, which moves the editor event handlers to it, and
            // then publishes a refresh so the command states reflect the new document.
            ActiveEditorModel = pem;
            Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(ToolModel);
        }

        /// <summary>
        /// Get help key
        /// </summary>
        /// <returns>Help key</returns>
        public override string HelpKey
        {
            get
            {
                // Fixed key that identifies this ribbon tab's help entry.
                return "EASII_Infrastructure_Ribbon_DriveProgrammingTab";
            }
        }
    }
}
