/*
 * Backs the Edit panel of the programming ribbon tab, whose cut, copy, paste, undo, redo,
 * select-all, delete and find buttons forward to editor commands. The editor command to use is
 * picked by the runtime type of Context, which UpdateContext reads from the CommandData array
 * stored when a Context event arrives. ProgrammingModelEvent then refreshes Context, the panel
 * caption and tooltip, and the enabled state of the buttons. Each executed action ends in
 * ExecuteCommandPostProcess, which notifies the editor and re-evaluates the buttons. Find keeps a
 * most-recent-first history of search strings in SearchItems.
 */
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight.Command;
using System.Windows.Input;
using SyreLio.Controller.Command;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Model.Events;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.ContextMenu;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.Tools;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands.Editor;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands.Graphic;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands.Program;
using SyreLio.Ribbons.ViewModel.Properties;
using Key = System.Windows.Input.Key;
using System;

namespace SyreLio.Ribbons.ViewModel.RibbonTabs.GmasProgramming
{
    internal class GmasProgrammingEditPanelVM : GmasProgrammingPanelBaseVM
    {
        #region Fields

        /// <summary>
        /// Enabled state of the find controls, held apart from FindCommand; it is recomputed in
        /// UpdateAccessibility and forced to false in AccessDenied.
        /// </summary>
        private bool _isFindEnabled;
        /// <summary>
        /// History of searched strings, newest first, filled only through InsertTextToFindCombo.
        /// </summary>
        private ObservableCollection<string> _searchItems;
        private string _searchSelectedItem;
        /// <summary>
        /// Text typed in the search box; when it is not empty PrepareFindData prefers it over the
        /// editor's selected text.
        /// </summary>
        private string _searchText;

        #endregion

        #region Properties

        public bool IsFindEnabled
        {
            get { return _isFindEnabled; }
            set
            {
                _isFindEnabled = value;
                OnPropertyChanged("IsFindEnabled");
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

        public string SearchSelectedItem
        {
            get { return _searchSelectedItem; }
            set
            {
                _searchSelectedItem = value;
                OnPropertyChanged("SearchSelectedItem");
            }
        }

        public string SearchText
        {
            get { return _searchText; }
            set
            {
                _searchText = value;
                OnPropertyChanged("SearchText");
            }
        }

        public RelayCommand PasteCommand { get; set; }
        public RelayCommand CopyCommand { get; set; }
        public RelayCommand CutCommand { get; set; }
        public RelayCommand UndoCommand { get; set; }
        public RelayCommand RedoCommand { get; set; }
        public RelayCommand SelectAllCommand { get; set; }
        public RelayCommand DeleteSelectedCommand { get; set; }
        public RelayCommand FindCommand { get; set; }
        public RelayCommand<KeyEventArgs> SearchComboBoxKeyDownCommand { get; set; }

        #endregion


        /// <summary>
        /// Creates SearchItems before any find can run, since InsertTextToFindCombo calls Contains
        /// and Insert on it. SearchComboBoxKeyDownCommand gets no can-execute predicate, so
        /// MvvmLight's RelayCommand treats it as always executable.
        /// </summary>
        public GmasProgrammingEditPanelVM()
        {
            Text = Resources.ProgrammingToolStripPanelEditName;

            SearchItems = new ObservableCollection<string>();

            PasteCommand = new RelayCommand(PasteExec, PasteCanExec);
            CopyCommand = new RelayCommand(CopyExec, CopyCanExec);
            CutCommand = new RelayCommand(CutExec, CutCanExec);
            UndoCommand = new RelayCommand(UndoExec, UndoCanExec);
            RedoCommand = new RelayCommand(RedoExec, RedoCanExec);
            SelectAllCommand = new RelayCommand(SelectAllExec, SelectAllCanExec);
            DeleteSelectedCommand = new RelayCommand(DeleteSelectedExec, DeleteSelectedCanExec);
            FindCommand = new RelayCommand(FindExec, FindCanExec);

            SearchComboBoxKeyDownCommand = new RelayCommand<KeyEventArgs>(SearchComboBoxKeyDownExec);
        }

        /// <summary>
        /// Each CanExec method resolves the editor command again from the current Context on every
        /// query. It reports false when no command matches that context type, and otherwise passes
        /// the last CommandData to the editor command's own CanExecute.
        /// </summary>
        private bool PasteCanExec()
        {
            var command = GetPasteCommand();
            return (command != null) && command.CanExecute(CommandData);
        }

        private bool CopyCanExec()
        {
            var command = GetCopyCommand();
            return (command != null) && command.CanExecute(CommandData);
        }

        private bool CutCanExec()
        {
            var command = GetCutCommand();
            return (command != null) && command.CanExecute(CommandData);
        }

        private bool UndoCanExec()
        {
            var command = GetUndoCommand();
            return (command != null) && command.CanExecute(CommandData);
        }

        private bool RedoCanExec()
        {
            var command = GetRedoCommand();
            return (command != null) && command.CanExecute(CommandData);
        }

        private bool SelectAllCanExec()
        {
            var command = GetSelectAllCommand();
            return (command != null) && command.CanExecute(CommandData);
        }

        private bool DeleteSelectedCanExec()
        {
            var command = GetDeleteSelectedCommand();
            return (command != null) && command.CanExecute(CommandData);
        }

        private bool FindCanExec()
        {
            var command = GetFindCommand();
            return (command != null) && command.CanExecute(CommandData);
        }

        #region Execution

        /// <summary>
        /// Each Exec method looks up the matching command again from the current Context, runs it
        /// with CommandData, then calls ExecuteCommandPostProcess.
        /// </summary>
        private void PasteExec()
        {
            var command = GetPasteCommand();
            command.Execute(CommandData);
            ExecuteCommandPostProcess(command, CommandData);
        }

        private void CopyExec()
        {
            var command = GetCopyCommand();
            command.Execute(CommandData);
            ExecuteCommandPostProcess(command, CommandData);
        }

        private void CutExec()
        {
            var command = GetCutCommand();
            command.Execute(CommandData);
            ExecuteCommandPostProcess(command, CommandData);
        }

        private void UndoExec()
        {
            var command = GetUndoCommand();
            command.Execute(CommandData);
            ExecuteCommandPostProcess(command, CommandData);
        }

        private void RedoExec()
        {
            var command = GetRedoCommand();
            command.Execute(CommandData);
            ExecuteCommandPostProcess(command, CommandData);
        }

        private void SelectAllExec()
        {
            var command = GetSelectAllCommand();
            command.Execute(CommandData);
            ExecuteCommandPostProcess(command, CommandData);
        }

        private void DeleteSelectedExec()
        {
            var command = GetDeleteSelectedCommand();
            command.Execute(CommandData);
            ExecuteCommandPostProcess(command, CommandData);
        }

        /// <summary>
        /// Find does not go straight to the command, because OnFind first builds a parameter
        /// holding the search string.
        /// </summary>
        private void FindExec()
        {
            OnFind();
        }

        /// <summary>
        /// Only the Return key starts a search; every other key is ignored, so typing in the combo
        /// box never searches.
        /// </summary>
        private void SearchComboBoxKeyDownExec(KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                OnFind();
        }

        #endregion

        #region Command Methods

        public override void CommandDataFromActiveProject()
        {
            // not used - context found from command data
        }

        /// <summary>
        /// parameters[0] must be a ProgrammingModelEventType. On a Context event the whole array
        /// becomes CommandData and is not examined here; UpdateContext later reads the context
        /// object from it. On a FindText event the string at index 3 is put in the search history,
        /// so arrays shorter than four entries are dropped. Any other event type leaves all state
        /// unchanged.
        /// </summary>
        public override void CommandDataFromEventData(object[] parameters)
        {
            var eventId = (ProgrammingModelEventType) parameters[0];

            if (eventId == ProgrammingModelEventType.Context)
            {
                CommandData = parameters;
                return;
            }

            if (eventId == ProgrammingModelEventType.FindText)
            {
                if (parameters.Length < 4)
                    return; // wrong parameters num
                InsertTextToFindCombo((string) parameters[3]);
            }
        }

        /// <summary>
        /// The Context case must refresh Context before UpdatePanelText, because the caption and
        /// tooltip are built from it. AccessDenied clears AccessibleForProgrammingEvents, and after
        /// that only AccessAllowed recomputes the buttons; the Context case and the default case
        /// skip UpdateAccessibility while access is denied.
        /// </summary>
        public override void ProgrammingModelEvent(ProgrammingModelEventType eventType)
        {
            switch (eventType)
            {
                case ProgrammingModelEventType.Context:
                    UpdateContext();
                    UpdatePanelText();
                    if (AccessibleForProgrammingEvents)
                        UpdateAccessibility();
                    break;

                case ProgrammingModelEventType.AccessDenied:
                    AccessibleForProgrammingEvents = false;
                    AccessDenied();
                    break;

                case ProgrammingModelEventType.AccessAllowed:
                    AccessibleForProgrammingEvents = true;
                    UpdateAccessibility();
                    break;

                default:
                    if (AccessibleForProgrammingEvents)
                        UpdateAccessibility();
                    break;
            }
        }

        /// <summary>
        /// Checks the context types in a fixed order and the first match wins; a context of no
        /// listed type falls back to the base tooltip. The program, substep and graphic formats
        /// take three arguments including the project name, while the variables, data types,
        /// profiles and global defines formats take two.
        /// </summary>
        public override string GetToolTipText()
        {
            if (Context is ProgramModel)
            {
                return string.Format(Resources.EditProgramPanelToolTip,
                    Resources.ProgrammingToolStripPanelEditName,
                    ((ProgramModel) Context).Project.Name,
                    GetProgramContextName());
            }

            if (Context is ProgramContainer)
            {
                return string.Format(Resources.EditSubstepProgramPanelToolTip,
                    Resources.ProgrammingToolStripPanelEditName,
                    ((ProgramContainer) Context).Project.Name,
                    GetLevelTwoProgramContextName());
            }

            if (Context is GraphicModel)
            {
                return string.Format(Resources.EditGraphicPanelToolTip,
                    Resources.ProgrammingToolStripPanelEditName,
                    ((GraphicModel) Context).Project.Name,
                    GetGraphicContextName());
            }
            
            if (Context is DictionaryControl)
            {
                return string.Format(Resources.EditVariablesPanelToolTip,
                    Resources.ProgrammingToolStripPanelEditName,
                    GetDictionaryContextName());
            }
            if (Context is StructModel)
            {
                return string.Format(Resources.EditDataTypesPanelToolTip,
                    Resources.ProgrammingToolStripPanelEditName,
                    GetDataTypesEditorContextName());
            }

            if (Context is ProfilesEditorView)
            {
                return string.Format(Resources.EditProfilesPanelToolTip,
                    Resources.ProgrammingToolStripPanelEditName,
                    GetProfilesContextName());
            }
            
            if (Context is ProjectModel)
            {
                return string.Format(Resources.EditGlobalDefinesPanelToolTip,
                    Resources.ProgrammingToolStripPanelEditName,
                    GetGlobalDefinesContextName());
            }

            return base.GetToolTipText();
        }

        /// <summary>
        /// For a program, substep container or graphic, the caption is the panel name followed by
        /// the context name in brackets; a panel name X and program Main give "X [Main]". The other
        /// listed contexts reuse their tooltip format strings as the caption, and an unknown or
        /// null context shows the bare panel name. FireUpdateToolTipText at the end makes the
        /// tooltip follow the new context as well.
        /// </summary>
        private void UpdatePanelText()
        {
            if (Context is ProgramModel)
            {
                Text = string.Format("{0} [{1}]",
                    Resources.ProgrammingToolStripPanelEditName, 
                    GetProgramContextName());
            }
            else if (Context is ProgramContainer)
            {
                Text = string.Format("{0} [{1}]",
                    Resources.ProgrammingToolStripPanelEditName, 
                    GetLevelTwoProgramContextName());
            }
            else if (Context is GraphicModel)
            {
                Text = string.Format("{0} [{1}]",
                    Resources.ProgrammingToolStripPanelEditName, 
                    GetGraphicContextName());
            }
            else if (Context is DictionaryControl)
            {
                Text = string.Format(Resources.EditVariablesPanelToolTip,
                    Resources.ProgrammingToolStripPanelEditName,
                    GetDictionaryContextName());
            }
            else if (Context is StructModel)
            {
                Text = string.Format(Resources.EditDataTypesPanelToolTip,
                    Resources.ProgrammingToolStripPanelEditName,
                    GetDataTypesEditorContextName());
            }
            else if (Context is ProfilesEditorView)
            {
                Text = string.Format(Resources.EditProfilesPanelToolTip,
                    Resources.ProgrammingToolStripPanelEditName,
                    GetProfilesContextName());
            }
            else if (Context is ProjectModel)
            {
                Text = string.Format(Resources.EditGlobalDefinesPanelToolTip,
                    Resources.ProgrammingToolStripPanelEditName,
                    GetGlobalDefinesContextName());
            }
            else
            {
                Text = Resources.ProgrammingToolStripPanelEditName;    
            }

            FireUpdateToolTipText();
        }

        /// <summary>
        /// IsFindEnabled is set from the same check FindCommand uses, so the find controls and the
        /// Find button agree after each refresh.
        /// </summary>
        private void UpdateAccessibility()
        {
            IsFindEnabled = FindCanExec();

            RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Turns off the find controls directly; the buttons are then requeried through their
        /// CanExec methods.
        /// </summary>
        private void AccessDenied()
        {
            IsFindEnabled = false;

            RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Makes WPF query every command's CanExec again, so the buttons follow a changed Context
        /// or access state.
        /// </summary>
        private void RaiseCanExecuteChanged()
        {
            PasteCommand.RaiseCanExecuteChanged();
            CopyCommand.RaiseCanExecuteChanged();
            CutCommand.RaiseCanExecuteChanged();
            UndoCommand.RaiseCanExecuteChanged();
            RedoCommand.RaiseCanExecuteChanged();
            SelectAllCommand.RaiseCanExecuteChanged();
            DeleteSelectedCommand.RaiseCanExecuteChanged();
            FindCommand.RaiseCanExecuteChanged();
            SearchComboBoxKeyDownCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Tells the editor tool model that the context may have changed, then runs DoEvents to
        /// handle pending Windows Forms messages before the buttons are re-evaluated. Accessibility
        /// is recomputed only while programming events are allowed. The command and parameter
        /// arguments are not used here.
        /// </summary>
        public override void ExecuteCommandPostProcess(ICommand command, object parameter)
        {
            ToolModel.FireUpdateEditorContext(Context);
            System.Windows.Forms.Application.DoEvents();
            if (AccessibleForProgrammingEvents)
                UpdateAccessibility();
        }

        #endregion

        #region Find

        /// <summary>
        /// When PrepareFindData finds no search string it returns null, and the find command gets
        /// plain CommandData instead.
        /// </summary>
        private void OnFind()
        {
            var command = GetFindCommand();
            var parameter = PrepareFindData() ?? CommandData;
            command.Execute(parameter);
            ExecuteCommandPostProcess(command, parameter);
        }

        /// <summary>
        /// Picks the search string in this order: typed SearchText first, then text the current
        /// editor returns from GetTextForFinding. The first non-empty one is appended to a copy of
        /// CommandData through BaseCommandParameterConverter.AddString, added to the history and
        /// announced with FireFindText. If both are empty, null is returned.
        /// </summary>
        private object[] PrepareFindData()
        {
            object[] parameter = null;
            if (!string.IsNullOrEmpty(SearchText))
            {
                parameter = BaseCommandParameterConverter.AddString(SearchText, CommandData);
                InsertTextToFindCombo(SearchText);
                ToolModel.FireFindText(SearchText);
            }

            if (parameter == null)
            {
                // Editor text is only used when the context is an IEditorContextOwner with an
                // editor context and an editor; otherwise the parameter stays null.
                var editorOwner = Context as IEditorContextOwner;
                if (editorOwner != null && 
                    editorOwner.EditorContext != null &&
                    editorOwner.EditorContext.Editor != null)
                {
                    var selectedText = editorOwner.EditorContext.Editor.GetTextForFinding();
                    if (!string.IsNullOrEmpty(selectedText))
                    {
                        parameter = BaseCommandParameterConverter.AddString(selectedText, CommandData);
                        InsertTextToFindCombo(selectedText);
                        ToolModel.FireFindText(selectedText);
                    }   
                }
            }

            return parameter;
        }

        /// <summary>
        /// Adds a new string at the top and selects it; a string already in the list keeps its
        /// place and is only selected. For example, with items ["b", "a"], inserting "a" leaves the
        /// list as it is and selects "a", while inserting "c" gives ["c", "b", "a"]. The list has
        /// no size limit, and empty strings are not filtered here.
        /// </summary>
        private void InsertTextToFindCombo(string text)
        {
            if (SearchItems.Contains(text))
            {
                SearchSelectedItem = text;
                return;
            }

            SearchItems.Insert(0, text);
            SearchSelectedItem = text;
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// The current editor context object. Its runtime type decides which editor commands,
        /// caption and tooltip the panel uses, and it is null until a Context event has been
        /// handled.
        /// </summary>
        public object Context { get; protected set; }

        /// <summary>
        /// Is done upon attaching to a text editor (AttachTextEditor)
        /// IECProgramming UI event updating the editor context
        /// </summary>
        private void UpdateContext()
        {
            Context = BaseCommandParameterConverter.GetParameter(CommandData, 3u);
        }

        /// <summary>
        /// The context-name helpers return an empty string when Context is not of the expected type
        /// or a needed reference along the chain is null, so the string.Format calls above never
        /// get null.
        /// </summary>
        private string GetProgramContextName()
        {
            var programContext = Context as ProgramModel;
            return (programContext == null) ? string.Empty : programContext.Name;
        }

        private string GetLevelTwoProgramContextName()
        {
            var programContext = Context as ProgramContainer;
            return (programContext == null) ? string.Empty : programContext.Name;
        }

        private string GetGraphicContextName()
        {
            var graphicContext = Context as GraphicModel;
            
            return (graphicContext != null) ? graphicContext.NameWithoutExtension : string.Empty;
        }

        /// <summary>
        /// The profiles name is taken from the profiles view model's project, and each link of that
        /// chain is checked for null.
        /// </summary>
        private string GetProfilesContextName()
        {
            var profilesContext = Context as ProfilesEditorView;
            return (profilesContext != null && profilesContext.ViewModel != null &&
                profilesContext.ViewModel.Project != null) ? profilesContext.ViewModel.Project.Name : string.Empty;
        }

        private string GetDictionaryContextName()
        {
            var varContext = Context as DictionaryControl;
            return (varContext != null && varContext.Project != null) ? varContext.Project.Name : string.Empty;
        }

        private string GetDataTypesEditorContextName()
        {
            var dataTypesContext = Context as StructModel;
            return (dataTypesContext != null && dataTypesContext.Project != null) ? dataTypesContext.Project.Name : string.Empty;
        }

        private string GetGlobalDefinesContextName()
        {
            var definesContext = Context as ProjectModel;
            return (definesContext != null) ? definesContext.Name : string.Empty;
        }

        /// <summary>
        /// Chooses the cut command for program and substep contexts, graphics, the variables
        /// dictionary or global defines. StructModel, ProfilesEditorView and unknown contexts get
        /// null, which disables Cut.
        /// </summary>
        private ICommand GetCutCommand()
        {
            ICommand command = null;
            if (Context is ProgramModel || Context is ProgramContainer)
                command = CommandRepository.Instance.GetCommand(typeof(EditProgramCutIECCommand));
            else if (Context is GraphicModel)
                command = CommandRepository.Instance.GetCommand(typeof(EditGraphicCutIECCommand));
            else if (Context is DictionaryControl)
                command = CommandRepository.Instance.GetCommand(typeof(CutVariableIECCommand));
            else if (Context is ProjectModel)
                command = CommandRepository.Instance.GetCommand(typeof(GlobalDefinesEditorCutIECCommand));
            return command;
        }

        private ICommand GetCopyCommand()
        {
            ICommand command = null;
            if (Context is ProgramModel || Context is ProgramContainer)
                command = CommandRepository.Instance.GetCommand(typeof(EditProgramCopyIECCommand));
            else if (Context is GraphicModel)
                command = CommandRepository.Instance.GetCommand(typeof(EditGraphicCopyIECCommand));
            else if (Context is DictionaryControl)
                command = CommandRepository.Instance.GetCommand(typeof(CopyVariableIECCommand));
            else if (Context is ProjectModel)
                command = CommandRepository.Instance.GetCommand(typeof(GlobalDefinesEditorCopyIECCommand));
            return command;
        }

        private ICommand GetPasteCommand()
        {
            ICommand command = null;
            if (Context is ProgramModel || Context is ProgramContainer)
                command = CommandRepository.Instance.GetCommand(typeof(EditProgramPasteIECCommand));
            else if (Context is GraphicModel)
                command = CommandRepository.Instance.GetCommand(typeof(EditGraphicPasteIECCommand));
            else if (Context is DictionaryControl)
                command = CommandRepository.Instance.GetCommand(typeof(PasteVariableIECCommand));
            else if (Context is ProjectModel)
                command = CommandRepository.Instance.GetCommand(typeof(GlobalDefinesEditorPasteIECCommand));
            return command;
        }
        
        /// <summary>
        /// There is no branch for DictionaryControl, so Select All is disabled in the variables
        /// editor even though the other clipboard commands work there.
        /// </summary>
        private ICommand GetSelectAllCommand()
        {
            ICommand command = null;
            if (Context is ProgramModel || Context is ProgramContainer)
                command = CommandRepository.Instance.GetCommand(typeof(EditProgramSelectAllIECCommand));
            else if (Context is GraphicModel)
                command = CommandRepository.Instance.GetCommand(typeof(EditGraphicSelectAllIECCommand));
            else if (Context is ProjectModel)
                command = CommandRepository.Instance.GetCommand(typeof(GlobalDefinesEditorSelectAllIECCommand));
            return command;
        }

        /// <summary>
        /// Uses the same command types as GetCutCommand, so Delete runs the context's cut command
        /// and has the same availability as Cut.
        /// </summary>
        private ICommand GetDeleteSelectedCommand()
        {
            ICommand command = null;
            if (Context is ProgramModel || Context is ProgramContainer)
                command = CommandRepository.Instance.GetCommand(typeof(EditProgramCutIECCommand));
            else if (Context is GraphicModel)
                command = CommandRepository.Instance.GetCommand(typeof(EditGraphicCutIECCommand));
            else if (Context is DictionaryControl)
                command = CommandRepository.Instance.GetCommand(typeof(CutVariableIECCommand));
            else if (Context is ProjectModel)
                command = CommandRepository.Instance.GetCommand(typeof(GlobalDefinesEditorCutIECCommand));
            return command;
        }

        private ICommand GetUndoCommand()
        {
            ICommand command = null;
            if (Context is ProgramModel || Context is ProgramContainer)
                command = CommandRepository.Instance.GetCommand(typeof(EditProgramUndoIECCommand));
            else if (Context is GraphicModel)
                command = CommandRepository.Instance.GetCommand(typeof(EditGraphicUndoIECCommand));
            else if (Context is DictionaryControl)
                command = CommandRepository.Instance.GetCommand(typeof(UndoVariableIECCommand));
            else if (Context is ProjectModel)
                command = CommandRepository.Instance.GetCommand(typeof(GlobalDefinesEditorUndoIECCommand));
            return command;
        }

        private ICommand GetRedoCommand()
        {
            ICommand command = null;
            if (Context is ProgramModel || Context is ProgramContainer)
                command = CommandRepository.Instance.GetCommand(typeof(EditProgramRedoIECCommand));
            else if (Context is GraphicModel)
                command = CommandRepository.Instance.GetCommand(typeof(EditGraphicRedoIECCommand));
            else if (Context is DictionaryControl)
                command = CommandRepository.Instance.GetCommand(typeof(RedoVariableIECCommand));
            else if (Context is ProjectModel)
                command = CommandRepository.Instance.GetCommand(typeof(GlobalDefinesEditorRedoIECCommand));
            return command;
        }

        /// <summary>
        /// All program, substep, graphic and global-defines contexts share one find-and-replace
        /// command. Variables, data types and profiles contexts get null, so Find and IsFindEnabled
        /// are off there.
        /// </summary>
        private ICommand GetFindCommand()
        {
            ICommand command = null;
            if (Context is ProgramModel || Context is ProgramContainer || Context is GraphicModel || Context is ProjectModel)
                command = CommandRepository.Instance.GetCommand(typeof(FindAndReplaceIECCommand));
            return command;
        }

        #endregion
    }
}
