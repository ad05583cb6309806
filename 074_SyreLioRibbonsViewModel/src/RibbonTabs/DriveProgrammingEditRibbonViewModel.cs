/*
 * Backs the drive-programming edit ribbon tab. It exposes bindable enable flags, the search text
 * and the search history, and it relays each ribbon button to a command that it looks up by type
 * in CommandRepository, passing the current tool model. The two Messenger events subscribed in the
 * constructor, the tool model's events and the active editor's events all feed EditEnabledButtons,
 * which copies the editor's undo, redo, cut, copy and read-only state into the flags. The editing
 * actions, project removal and search publish UpdateToolModelUIEvent afterwards, and this instance
 * receives that event too, through OnUpdateUI. ToolModel must hold a DriveUPtoolModel before
 * commands or target changes run, because those paths dereference it.
 */
using System.ComponentModel;
using System.Windows.Input;
using SyreLio.Controller.Command;
using SyreLio.Core.Base.Prism;
using SyreLio.Core.Programs;
using SyreLio.DriveProgramming.Command;
using SyreLio.DriveProgramming.Model;
using SyreLio.DriveProgramming.Model.Interface;
using SyreLio.Ribbons.Core.ViewModel;
using SyreLio.Target.Model;
using SyreLio.Tools.Model;
using GalaSoft.MvvmLight.Command;
using log4net;
using Microsoft.Practices.Prism.Events;
using System.Collections.ObjectModel;
using DraleLix.Drive.EASComponents.UploadsAndDownloads;

namespace SyreLio.Ribbons.ViewModel.RibbonTabs
{
    /// <summary>
    /// Each property setter here raises OnPropertyChanged with the property name on every
    /// assignment, even when the value does not change.
    /// </summary>
    public class DriveProgrammingEditRibbonViewModel : RibbonViewModelBase, IToolRibbonTab, INotifyPropertyChanged
    {
        /// <summary>
        /// Search copies this text into the search model, and a finished search writes the model's
        /// current search back here.
        /// </summary>
        private string _searchText;
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                _searchText = value;
                OnPropertyChanged("SearchText");
            }
        }

        /// <summary>
        /// Drop-down history of the search box. It is created in the constructor and refilled from
        /// the search model's History each time a search or a history load finishes.
        /// </summary>
        private ObservableCollection<string> _searchItems;
        public ObservableCollection<string> SearchItems
        {
            get { return _searchItems; }
            set
            {
                _searchItems = value;
                OnPropertyChanged("SearchItems");
            }
        }

        /// <summary>
        /// Enabled state of the upload button, kept apart from UploadProgramCommand's CanExecute.
        /// It stays false until a tool model update, a device change or a communication event
        /// reports a connected target.
        /// </summary>
        private bool _uploadProgramIsEnabled;
	    public bool UploadProgramIsEnabled
	    {
	        get { return _uploadProgramIsEnabled; }
	        set
	        {
	            _uploadProgramIsEnabled = value;
                OnPropertyChanged("UploadProgramIsEnabled");
	        }
	    }
        
        #region	Public Commands

        /// <summary>
        /// The commands are built in InitCommands. Those created with a CanExec method ask the
        /// repository command whether it can run on the current tool model. The rest are always
        /// executable under RelayCommand, and their buttons depend on the matching IsEnabled flags.
        /// </summary>
        public RelayCommand PrintCommand { get; set; }
        public RelayCommand RemoveProjectCommand { get; set; }
        public RelayCommand PasteCommand { get; set; }
        public RelayCommand CutCommand { get; set; }
        public RelayCommand CopyCommand { get; set; }
        public RelayCommand UploadProgramCommand { get; set; }
        public RelayCommand OpenFileCommand { get; set; }
        public RelayCommand NewProjectCommand { get; set; }
        public RelayCommand SaveProjectCommand { get; set; }
        public RelayCommand SaveAllProjectsCommand { get; set; }
        public RelayCommand OpenProjectCommand { get; set; }
        public RelayCommand NewProgramCommand { get; set; }
        public RelayCommand OpenProgramCommand { get; set; }
        public RelayCommand SaveFileCommand { get; set; }
        public RelayCommand SaveAsFileCommand { get; set; }
        public RelayCommand SaveProjectAsCommand { get; set; }
        public RelayCommand UndoCommand { get; set; }
        public RelayCommand RedoCommand { get; set; }
        public RelayCommand FindCommand { get; set; }
        /// <summary>
        /// Takes the raw KeyEventArgs from the search box so that the handler can filter by key.
        /// </summary>
        public RelayCommand<KeyEventArgs> SearchComboBoxKeyDownCommand { get; set; }
        #endregion

        #region Logging
        /// <summary>
        /// Shared logger. Here it only records the data of download start, finish and failure
        /// events.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(DriveProgrammingEditRibbonViewModel));
        #endregion

        #region Private Members
       
	    /// <summary>
	    /// All five edit flags start true, so the buttons are enabled until EditEnabledButtons
	    /// first runs. When no editor is active, that method turns off undo, redo, cut and copy but
	    /// leaves paste as it was.
	    /// </summary>
	    private bool _pasteIsEnabled = true;
        private bool _undoIsEnabled = true;
        private bool _redoIsEnabled = true;
        private bool _cutIsEnabled = true;
        private bool _copyIsEnabled = true;

        public bool PasteIsEnabled
        {
            get { return _pasteIsEnabled; }
            set
            {
                _pasteIsEnabled = value;
                OnPropertyChanged("PasteIsEnabled");
            }
        }

        public bool UndoIsEnabled
        {
            get { return _undoIsEnabled; }
            set
            {
                _undoIsEnabled = value;
                OnPropertyChanged("UndoIsEnabled");
            }
        }

        public bool RedoIsEnabled
        {
            get { return _redoIsEnabled; }
            set
            {
                _redoIsEnabled = value;
                OnPropertyChanged("RedoIsEnabled");
            }
        }

        public bool CutIsEnabled
        {
            get { return _cutIsEnabled; }
            set
            {
                _cutIsEnabled = value;
                OnPropertyChanged("CutIsEnabled");
            }
        }

        public bool CopyIsEnabled
        {
            get { return _copyIsEnabled; }
            set
            {
                _copyIsEnabled = value;
                OnPropertyChanged("CopyIsEnabled");
            }
        }

        #endregion

        #region C-TOR
        /// <summary>
        /// Both Messenger subscriptions use ThreadOption.UIThread, so the handlers run on the UI
        /// thread. Those handlers change bound properties and SearchItems.
        /// </summary>
        public DriveProgrammingEditRibbonViewModel()
        {
            SyreLio.Core.Base.Prism.Messenger.Instance.GetEvent<CommunicationEvent>().Subscribe(_activeTargetModel_CommunicationEvent, ThreadOption.UIThread);
            SyreLio.Core.Base.Prism.Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Subscribe(OnUpdateUI, ThreadOption.UIThread);
            
            InitCommands(); //command registration

            // Created before any search can finish, because the search handlers clear and fill
            // this collection.
            SearchItems = new ObservableCollection<string>();
        }
        #endregion

        #region Private Methods
        private void InitCommands()
        {
            //Undo & Redo & Paste & Cut & Copy
            UndoCommand = new RelayCommand(UndoExec);
            RedoCommand = new RelayCommand(RedoExec);
            PasteCommand = new RelayCommand(PasteExec);
            CutCommand = new RelayCommand(CutExec);
            CopyCommand = new RelayCommand(CopyExec);

            //file
            OpenFileCommand = new RelayCommand(OpenFileExec);

            //solution
            NewProjectCommand = new RelayCommand(NewProjectExec);
            OpenProjectCommand = new RelayCommand(OpenProjectExec);

            //project
            PrintCommand = new RelayCommand(PrintExec, PrintCanExec);
            RemoveProjectCommand = new RelayCommand(RemoveProjectExec, RemoveProjectCanExec);
            UploadProgramCommand = new RelayCommand(UploadProgramExec, UploadProgramCanExec);
            SaveProjectCommand = new RelayCommand(SaveProjectExec, SaveProjectCanExec);
            SaveAllProjectsCommand = new RelayCommand(SaveAllProjectsExec, SaveAllProjectsCanExec);

            NewProgramCommand = new RelayCommand(NewProgramExec, NewProgramCanExec);
            OpenProgramCommand = new RelayCommand(OpenProgramExec, OpenProgramCanExec);

            SaveFileCommand = new RelayCommand(SaveFileExec, SaveFileCanExec);
            SaveAsFileCommand = new RelayCommand(SaveAsFileExec, SaveAsFileCanExec);
            SaveProjectAsCommand = new RelayCommand(SaveProjectAsExec, SaveProjectAsCanExec);

            //find
            FindCommand = new RelayCommand(FindExec, FindCanExec);
            SearchComboBoxKeyDownCommand = new RelayCommand<KeyEventArgs>(SearchComboBoxKeyDownExec);
        }

        /// <summary>
        /// Inside typeof, the name resolves to a command type from the imported namespaces and not
        /// to this class's PrintCommand property, because type-name lookup ignores properties. The
        /// same holds for every typeof below.
        /// </summary>
        private void PrintExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(PrintCommand));
            command.Execute(_toolModel);
        }
        /// <summary>
        /// After removing, this method publishes UpdateToolModelUIEvent with the tool model. This
        /// instance is itself subscribed, so OnUpdateUI runs and recomputes the edit and upload
        /// flags.
        /// </summary>
        private void RemoveProjectExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(RemoveProjectCommand));
            command.Execute(_toolModel);
            Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(ToolModel);
        }

        /// <summary>
        /// Undo, Redo, Paste, Cut and Copy follow one pattern: run the repository command on the
        /// tool model, then publish UpdateToolModelUIEvent so that every subscriber, this one
        /// included, refreshes its buttons.
        /// </summary>
        private void UndoExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(UndoCommand));
            command.Execute(_toolModel);
            Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(ToolModel);
        }

        private void RedoExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(RedoCommand));
            command.Execute(_toolModel);
            Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(ToolModel);
        }

        private void PasteExec()
        {
           var command = CommandRepository.Instance.GetCommand(typeof(PasteCommand));
           command.Execute(_toolModel);
           Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(ToolModel);
        }

        private void CutExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(CutCommand));
            command.Execute(_toolModel);
            Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(ToolModel);
        }
        private void CopyExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(CopyCommand));
            command.Execute(_toolModel);
            Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(ToolModel);
        }

        /// <summary>
        /// Unlike the edit commands, this path does nothing when the repository has no such
        /// command. Otherwise it clears RightClickSelectionResults before running, so the command
        /// gets the tool model without a right-click selection result in place.
        /// </summary>
        private void UploadProgramExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(UploadCommand));
            if (command != null)
            {
                _toolModel.RightClickSelectionResults = null;
                command.Execute(_toolModel);
            }
        }

        /// <summary>
        /// OpenFile, NewProject, SaveProject, SaveAllProjects and OpenProject run their command and
        /// publish nothing afterwards. Button state then changes only through the tool model's own
        /// events.
        /// </summary>
        private void OpenFileExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(OpenFileCommand));
            command.Execute(_toolModel);
        }

        private void NewProjectExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(NewProjectCommand));
            command.Execute(_toolModel);
        }

        private void SaveProjectExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(SaveActiveProjectCommand));
            command.Execute(_toolModel);
        }

        private void SaveAllProjectsExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(SaveAllProjectsCommand));
            command.Execute(_toolModel);
        }

        private void OpenProjectExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(OpenProjectCommand));
            command.Execute(_toolModel);
        }

        /// <summary>
        /// NewProgram, OpenProgram, SaveFile, SaveAsFile and SaveProjectAs repeat the upload
        /// pattern: skip when the repository lacks the command, otherwise clear the right-click
        /// selection and execute.
        /// </summary>
        private void NewProgramExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(NewProgramCommand));
            if (command != null)
            {
                _toolModel.RightClickSelectionResults = null;
                command.Execute(_toolModel);
            }
        }

        private void OpenProgramExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(OpenProgramCommand));
            if (command != null)
            {
                _toolModel.RightClickSelectionResults = null;
                command.Execute(_toolModel);
            }
        }
        
        private void SaveFileExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(SaveFileCommand));
            if (command != null)
            {
                _toolModel.RightClickSelectionResults = null;
                command.Execute(_toolModel);
            }
        }

        private void SaveAsFileExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(SaveFileAsCommand));
            if (command != null)
            {
                _toolModel.RightClickSelectionResults = null;
                command.Execute(_toolModel);
            }
        }

        private void SaveProjectAsExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(SaveProjectAsCommand));
            if (command != null)
            {
                _toolModel.RightClickSelectionResults = null;
                command.Execute(_toolModel);
            }

        }
        #endregion

        #region Editing Property Executions

        /// <summary>
        /// Every CanExec method reports false when the repository has no command of that type.
        /// Otherwise it defers to that command's CanExecute with the current ToolModel, which is
        /// null when no DriveUPtoolModel is set.
        /// </summary>
        private bool PrintCanExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(PrintCommand));
            if (command == null)
            {
                return false;
            }
            return command.CanExecute(ToolModel);
        }
        private bool RemoveProjectCanExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(RemoveProjectCommand));
            if (command == null)
            {
                return false;
            }
            return command.CanExecute(ToolModel);
        }
        private bool SaveProjectAsCanExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(SaveProjectAsCommand));
            if (command == null)
            {
                return false;
            }
            return command.CanExecute(ToolModel);
        }
        
        private bool UploadProgramCanExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(UploadCommand));
            if (command == null)
            {
                return false;
            }
            return command.CanExecute(ToolModel);
        }

        private bool SaveAsFileCanExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(SaveFileAsCommand));
            if (command == null)
            {
                return false;
            }
            return command.CanExecute(ToolModel);
        }

        private bool SaveFileCanExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(SaveFileCommand));
            if (command == null)
            {
                return false;
            }
            return command.CanExecute(ToolModel);
        }
        private bool SaveProjectCanExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(SaveProjectCommand));
            if (command == null)
            {
                return false;
            }
            return command.CanExecute(ToolModel);
        }

        private bool SaveAllProjectsCanExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(SaveAllProjectsCommand));
            if (command == null)
            {
                return false;
            }
            return command.CanExecute(ToolModel);
        }

        private bool NewProgramCanExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(NewProgramCommand));
            if (command == null)
            {
                return false;
            }
            return command.CanExecute(ToolModel);
        }

        private bool OpenProgramCanExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(OpenProgramCommand));
            if (command == null)
            {
                return false;
            }
            return command.CanExecute(ToolModel);
        }

        #endregion Executions

        #region Search

        /// <summary>
        /// The Find button and the Return key both go through Search, so both start a search the
        /// same way.
        /// </summary>
        private void FindExec()
        {
            Search();
        }

        /// <summary>
        /// Copies SearchText into the search model, then adds a one-shot handler to
        /// OnSearchFinished before executing, so a search that completes during Execute still
        /// reaches the handler. The handler removes itself, so once the search finishes this call
        /// leaves no subscription behind.
        /// </summary>
        private void Search()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(FindCommand));
            _toolModel.SearchModelRef.CurrentSearch = SearchText;
            _toolModel.SearchModelRef.OnSearchFinished += SearchModelRef_OnSearchFinished;
            command.Execute(_toolModel);
            Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(ToolModel);
        }

        private void SearchComboBoxKeyDownExec(KeyEventArgs e)
        {
            // Only Return starts a search, and only when a search can run; other keys in the
            // search box are ignored.
            if (e.Key == Key.Return && FindCanExec())
            {
                Search();
            }
        }

        /// <summary>
        /// Handles both a finished search and a history load triggered from ActiveTargetModel. It
        /// first detaches itself from OnSearchFinished and returns on a null model. Otherwise it
        /// clears SearchItems, restores SearchText from the model and copies History in order. For
        /// example, a History of "a", "b" gives SearchItems "a", "b", while a null or empty History
        /// leaves the list empty but still sets the text.
        /// </summary>
        void SearchModelRef_OnSearchFinished(SearchModel model)
        {
            _toolModel.SearchModelRef.OnSearchFinished -= SearchModelRef_OnSearchFinished;
            if (model == null)
                return;
            SearchItems.Clear();
            SearchText = model.CurrentSearch;
            if (model.History == null || model.History.Count == 0)
                return;
            foreach (var item in model.History)
            {
                SearchItems.Add(item);
            }
        }

        private bool FindCanExec()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(FindCommand));
            if (command == null)
            {
                return false;
            }
            return command.CanExecute(ToolModel);
        }

        #endregion Search

        #region ToolModelSetter
        /// <summary>
        /// Typed reference behind ToolModel. It is null whenever the assigned model is not a
        /// DriveUPtoolModel.
        /// </summary>
        private DriveUPtoolModel _toolModel;
        /// <summary>
        /// The target whose communication events update this tab. It is set through
        /// ActiveTargetModel when the device changes.
        /// </summary>
        private TargetModel _activeTargetModel;

        /// <summary>
        /// Runs for every UpdateToolModelUIEvent, including the ones this class publishes. The
        /// upload flag comes from the published model's selected target: a connected target gives
        /// true, and a null model or no target gives false.
        /// </summary>
        private void OnUpdateUI(IToolModel toolModel)
        {
            EditEnabledButtons();
            UploadProgramIsEnabled = toolModel != null && toolModel.SelectedTarget != null && toolModel.SelectedTarget.Connected;
        }

        private void _toolModel_OnDebugModel_DebuggerStatusChanged(DebuggerStatuses status)
        {
            EditEnabledButtons();
        }

        /// <summary>
        /// Also handles OnDownloadFailed, so a failed download is logged and refreshes the buttons
        /// just as a finished one does.
        /// </summary>
        private void _toolModel_OnDownloadFinished(IUploadDownloadModel data)
        {
            log.Info(data.ToString());
            EditEnabledButtons();
        }

        private void _toolModel_OnDownloadStarted(IUploadDownloadModel data)
        {
            log.Info(data.ToString());
            EditEnabledButtons();
        }

        private void _toolModel_OnActiveProjectChanged(DriveProjectModel model)
        {
            EditEnabledButtons();
        }

        /// <summary>
        /// Assigning ActiveTargetModel first reloads the search history through the search model.
        /// The flags then follow the new device's connection state, and a null device disables
        /// upload.
        /// </summary>
        private void _toolModel_OnActiveDeviceChanged(TargetModel targetModel)
        {
            ActiveTargetModel = targetModel;
            EditEnabledButtons();
            UploadProgramIsEnabled = targetModel != null && targetModel.Connected;
        }

        /// <summary>
        /// The setter detaches this instance from the previous model before replacing it, so the
        /// old model no longer calls these handlers. A value that is not a DriveUPtoolModel is
        /// stored as null, subscribes nothing and makes the getter return null.
        /// </summary>
        public IToolModel ToolModel
        {
            get { return _toolModel; }
            set
            {
                if (_toolModel != null)
                {
                    UnsubscribeToolModelEvents();
                }

                _toolModel = value as DriveUPtoolModel;

                if (_toolModel != null)
                {

                    SubscribeToolModelEvents();
                }
            }
        }

        /// <summary>
        /// The setter needs a non-null tool model because it reads SearchModelRef first. When a
        /// search model exists, it registers the finish handler for the load event and triggers a
        /// load, which refills SearchItems.
        /// </summary>
        public TargetModel ActiveTargetModel
        {
            get { return _activeTargetModel; }
            set
            {
                if (_toolModel.SearchModelRef != null)
                {
                    _toolModel.SearchModelRef.SubscribeToLoadEvent(SearchModelRef_OnSearchFinished);
                    _toolModel.SearchModelRef.CallLoadEvent();
                }
                _activeTargetModel = value;
            }
        }

        /// <summary>
        /// Acts only on events about the target currently active in this tab; events for other
        /// targets or without a target are ignored. The upload flag then follows that target's
        /// Connected state.
        /// </summary>
        private void _activeTargetModel_CommunicationEvent(CommunicationEventData data)
        {
            if (data != null && data.TargetModel != null && Equals(data.TargetModel, ActiveTargetModel))
            {
                EditEnabledButtons();
                UploadProgramIsEnabled = ActiveTargetModel != null && ActiveTargetModel.Connected;
            }
        }

        /// <summary>
        /// Lists the tool-model events that refresh this tab. UnsubscribeToolModelEvents removes
        /// the same eight handlers, so any handler added here needs a matching removal there.
        /// </summary>
        private void SubscribeToolModelEvents()
        {
                _toolModel.OnActiveDeviceChanged += _toolModel_OnActiveDeviceChanged;
                _toolModel.OnActiveProjectChanged += _toolModel_OnActiveProjectChanged;
                _toolModel.VisibleChanged += _toolModel_VisibleChanged;
                _toolModel.OnViewModel_EditorTabChanged += _toolModel_OnViewModel_EditorTabChanged;

                _toolModel.OnDownloadStarted += _toolModel_OnDownloadStarted;
                _toolModel.OnDownloadFinished += _toolModel_OnDownloadFinished;
                _toolModel.OnDownloadFailed += _toolModel_OnDownloadFinished;
                _toolModel.OnDebugModel_DebuggerStatusChanged += _toolModel_OnDebugModel_DebuggerStatusChanged;
        }

        private void _toolModel_OnCompilationFinished()
        {
            if (_toolModel.Visible)
            {
                EditEnabledButtons();
            }
        }

        /// <summary>
        /// Refreshes only when the tool model becomes visible; hiding it leaves the flags
        /// untouched.
        /// </summary>
        private void _toolModel_VisibleChanged(object sender, System.EventArgs e)
        {
            if (_toolModel.Visible) EditEnabledButtons();
        }

        private void _toolModel_ProgramStatusEvent(object sender, ProgramStatusEventArgs args)
        {
            EditEnabledButtons();
        }

        /// <summary>
        /// Copies the editor state into the flags, writing each flag only when it differs, so
        /// PropertyChanged fires only on a real change. For example, a read-only editor with paste
        /// currently enabled sets PasteIsEnabled to false, and a later call with the same state
        /// raises nothing.
        /// </summary>
        private void EditEnabledButtons()
        {
            if (ActiveEditorModel == null)
            {
                UndoIsEnabled = false;
                RedoIsEnabled = false;
                CutIsEnabled = false;
                CopyIsEnabled = false;
                return;
            }

            // Paste follows the editor's read-only state rather than a can-paste value, so a
            // writable editor means paste is on.
            if ((PasteIsEnabled != (!ActiveEditorModel.IsReadOnly)))
                PasteIsEnabled = !ActiveEditorModel.IsReadOnly;

            if (UndoIsEnabled != ActiveEditorModel.CanUndo)
                UndoIsEnabled = ActiveEditorModel.CanUndo;

            if (RedoIsEnabled != ActiveEditorModel.CanRedo)
                RedoIsEnabled = ActiveEditorModel.CanRedo;

            if (CutIsEnabled != ActiveEditorModel.CanCut)
                CutIsEnabled = ActiveEditorModel.CanCut;

            if (CopyIsEnabled != ActiveEditorModel.CanCopy)
                CopyIsEnabled = ActiveEditorModel.CanCopy;
        }

        /// <summary>
        /// The editor currently shown. Its change events stay hooked only while it is the active
        /// one.
        /// </summary>
        private IProgramEditorModel _pem;

        /// <summary>
        /// The setter unhooks the old editor before replacing it, so an editor in the background
        /// can no longer change the flags. It then hooks the new one and recomputes the flags;
        /// assigning null turns off undo, redo, cut and copy.
        /// </summary>
        public IProgramEditorModel ActiveEditorModel
        {
            get { return _pem; }
            set
            {
                UnRegisterEdirtorModelEvents();

                _pem = value;

                RegisterEdirtorModelEvents();

                EditEnabledButtons();
            }
        }

        /// <summary>
        /// Only read-only, can-undo and can-redo changes are hooked. The cut and copy flags pick up
        /// new editor state only when one of these events or another refresh calls
        /// EditEnabledButtons.
        /// </summary>
        void RegisterEdirtorModelEvents()
        {
            if (_pem == null)
                return;

            _pem.IsReadOnlyChangedEvent += _pem_IsReadOnlyChangedEvent;
            _pem.IsCanRedoChangedEvent += _pem_IsCanRedoChangedEvent;
            _pem.IsCanUndoChangedEvent += _pem_IsCanUndoChangedEvent;
        }

        void UnRegisterEdirtorModelEvents()
        {
            if (_pem == null)
                return;

            _pem.IsReadOnlyChangedEvent -= _pem_IsReadOnlyChangedEvent;
            _pem.IsCanRedoChangedEvent -= _pem_IsCanRedoChangedEvent;
            _pem.IsCanUndoChangedEvent -= _pem_IsCanUndoChangedEvent;
        }

        private void _pem_IsCanRedoChangedEvent(IProgramEditorModel editorModel)
        {
            EditEnabledButtons();
        }

        private void _pem_IsCanUndoChangedEvent(IProgramEditorModel editorModel)
        {
            EditEnabledButtons();
        }

        private void _pem_IsReadOnlyChangedEvent(IProgramEditorModel editorModel)
        {
            EditEnabledButtons();
        }

        /// <summary>
        /// Switching editor tabs makes the new tab's editor active. The extra EditEnabledButtons
        /// call normally writes nothing, because the setter has just synced the flags.
        /// </summary>
        private void _toolModel_OnViewModel_EditorTabChanged(IProgramEditorModel pem)
        {
            ActiveEditorModel = pem;
            EditEnabledButtons();
        }

        #endregion ToolModelSetter

        #region Unsubscribing
        /// <summary>
        /// Also removes the finish handler from the search model's load event, which
        /// ActiveTargetModel registered. The old tool model's search model then stops refilling
        /// this tab's history.
        /// </summary>
        private void UnsubscribeToolModelEvents()
        {
                _toolModel.OnActiveDeviceChanged -= _toolModel_OnActiveDeviceChanged;
                _toolModel.OnActiveProjectChanged -= _toolModel_OnActiveProjectChanged;
               _toolModel.VisibleChanged -= _toolModel_VisibleChanged;
                _toolModel.OnDownloadStarted -= _toolModel_OnDownloadStarted;
                _toolModel.OnDownloadFinished -= _toolModel_OnDownloadFinished;
                _toolModel.OnDownloadFailed -= _toolModel_OnDownloadFinished;
                _toolModel.OnDebugModel_DebuggerStatusChanged -= _toolModel_OnDebugModel_DebuggerStatusChanged;
                _toolModel.OnViewModel_EditorTabChanged -= _toolModel_OnViewModel_EditorTabChanged;
                if (_toolModel.SearchModelRef != null)
                {
                    _toolModel.SearchModelRef.UnSubscribeToLoadEvent(SearchModelRef_OnSearchFinished);
                }
        }
        #endregion Unsubscribing

        #region help

        /// <summary>
        /// Constant help key for this tab, overriding the base class value.
        /// </summary>
        public override string HelpKey
        {
            get { return "EASII_Infrastructure_Ribbon_DriveProgrammingTab"; }
        }

        #endregion
    }
}
