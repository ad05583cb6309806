/*
 * Backs the Find panel of the programming ribbon. It keeps a search box with a history list and
 * passes a search string to the find-and-replace command taken from CommandRepository. A Context
 * event first stores its data as CommandData, and then pulls the edited item from slot 3 of that
 * data. That item decides the panel text, the tooltip and whether any find command exists. A
 * search takes the typed text or, failing that, the editor's text for finding, records it in the
 * history and executes the command, while access events switch the Find controls off or re-check
 * them.
 */
namespace SyreLio.Ribbons.ViewModel.RibbonTabs.GmasProgramming
{
    using System.Collections.ObjectModel;
    using System.Windows.Input;
    using SyreLio.Controller.Command;
    using SyreLio.GmasIEC61131Programming.Model;
    using SyreLio.GmasIEC61131Programming.Model.Events;
    using SyreLio.GmasIEC61131Programming.ViewModel.Commands;
    using SyreLio.GmasIEC61131Programming.ViewModel.Commands.Editor;
    using GalaSoft.MvvmLight.Command;

    internal class GmasProgrammingFindPanelVM : GmasProgrammingPanelBaseVM
    {
        /// <summary>
        /// Enable state of the Find controls; within this class it is set only by
        /// UpdateAccessibility from FindCanExec, or forced false by AccessDenied.
        /// </summary>
        private bool _isFindEnabled;

        public bool IsFindEnabled
        {
            get { return _isFindEnabled; }
            set
            {
                _isFindEnabled = value;
                this.OnPropertyChanged("IsFindEnabled");
            }
        }

        /// <summary>
        /// History of searched strings; InsertTextToFindCombo puts new entries at index 0, and
        /// nothing in this class removes entries.
        /// </summary>
        private ObservableCollection<string> _searchItems;

        public ObservableCollection<string> SearchItems
        {
            get { return _searchItems; }
            set
            {
                _searchItems = value;
                this.OnPropertyChanged("SearchItems");
            }
        }

        private string _searchSelectedItem;

        public string SearchSelectedItem
        {
            get { return _searchSelectedItem; }
            set
            {
                _searchSelectedItem = value;
                this.OnPropertyChanged("SearchSelectedItem");
            }
        }

        /// <summary>
        /// Text typed in the search box; PrepareFindData uses it in preference to editor text
        /// whenever it is non-empty.
        /// </summary>
        private string _searchText;

        public string SearchText
        {
            get { return _searchText; }
            set
            {
                _searchText = value;
                this.OnPropertyChanged("SearchText");
            }
        }

        public RelayCommand FindCommand { get; set; }

        /// <summary>
        /// Lets the combo box start a search on Enter without pressing the Find button.
        /// </summary>
        public RelayCommand<KeyEventArgs> SearchComboBoxKeyDownCommand { get; set; }

        /// <summary>
        /// SearchItems is created here because InsertTextToFindCombo reads it without a null check,
        /// and a FindText event or a search may reach it first.
        /// </summary>
        public GmasProgrammingFindPanelVM()
        {
            this.Text = Properties.Resources.ProgrammingToolStripPanelFindName;
            this.SearchItems = new ObservableCollection<string>();
            this.FindCommand = new RelayCommand(this.FindExec, this.FindCanExec);
            this.SearchComboBoxKeyDownCommand = new RelayCommand<KeyEventArgs>(this.SearchComboBoxKeyDownExec);
        }

        /// <summary>
        /// Find is possible only when a find command exists for the current Context and that
        /// command accepts the stored CommandData; before any Context is set, the answer is false.
        /// </summary>
        private bool FindCanExec()
        {
            ICommand command = this.GetFindCommand();

            if (command == null)
            {
                return false;
            }

            return command.CanExecute(this.CommandData);
        }

        private void FindExec()
        {
            this.Search();
        }

        /// <summary>
        /// Only the Return key starts a search; every other key is ignored so that typing is
        /// unaffected.
        /// </summary>
        private void SearchComboBoxKeyDownExec(KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                this.Search();
            }
        }

        /// <summary>
        /// Runs the find command with the search text added to CommandData when there is text, and
        /// with CommandData alone otherwise; with an unsupported Context it does nothing.
        /// </summary>
        private void Search()
        {
            ICommand command = this.GetFindCommand();

            if (command == null)
            {
                return;
            }

            object[] parameters = this.PrepareFindData();
            command.Execute(parameters ?? this.CommandData);
        }

        /// <summary>
        /// Left empty because this panel takes its context only from event data, not from the
        /// active project.
        /// </summary>
        public override void CommandDataFromActiveProject()
        {
        }

        /// <summary>
        /// parameters[0] must hold the event type. A Context event replaces CommandData, which
        /// ProgrammingModelEvent(Context) reads afterwards, so this call must come first for the
        /// new context to take effect.
        /// </summary>
        public override void CommandDataFromEventData(object[] parameters)
        {
            ProgrammingModelEventType eventType = (ProgrammingModelEventType)parameters[0];

            if (eventType == ProgrammingModelEventType.Context)
            {
                this.CommandData = parameters;
                return;
            }

            // A FindText event needs at least four slots, and the text in slot 3 goes into the
            // history; for example, a three-item array is ignored.
            if (eventType == ProgrammingModelEventType.FindText)
            {
                if (parameters.Length < 4)
                {
                    return;
                }

                this.InsertTextToFindCombo((string)parameters[3]);
            }
        }

        /// <summary>
        /// Context reloads Context, the caption and the tooltip, but re-checks Find only while
        /// access is allowed. AccessDenied and AccessAllowed flip that gate, and every other event
        /// re-checks only while it is open.
        /// </summary>
        public override void ProgrammingModelEvent(ProgrammingModelEventType eventType)
        {
            switch (eventType)
            {
                case ProgrammingModelEventType.Context:
                    this.UpdateContext();
                    this.UpdatePanelText();

                    if (this.AccessibleForProgrammingEvents)
                    {
                        this.UpdateAccessibility();
                    }

                    break;
                case ProgrammingModelEventType.AccessDenied:
                    this.AccessibleForProgrammingEvents = false;
                    this.AccessDenied();
                    break;
                case ProgrammingModelEventType.AccessAllowed:
                    this.AccessibleForProgrammingEvents = true;
                    this.UpdateAccessibility();
                    break;
                default:
                    if (this.AccessibleForProgrammingEvents)
                    {
                        this.UpdateAccessibility();
                    }

                    break;
            }
        }

        private void UpdateAccessibility()
        {
            this.IsFindEnabled = this.FindCanExec();
        }

        private void AccessDenied()
        {
            this.IsFindEnabled = false;
        }

        /// <summary>
        /// The first matching Context type picks the resource format. A ProjectModel context shows
        /// only the global defines name, without a project name, and a null or unknown Context
        /// gives the plain panel name.
        /// </summary>
        public override string GetToolTipText()
        {
            if (this.Context is ProgramModel)
            {
                return string.Format(Properties.Resources.FindInProgramPanelToolTip, (this.Context as ProgramModel).Project.Name, this.GetProgramContextName());
            }
            else if (this.Context is ProgramContainer)
            {
                return string.Format(Properties.Resources.FindInSubstepProgramPanelToolTip, (this.Context as ProgramContainer).Project.Name, this.GetLevelTwoProgramContextName());
            }
            else if (this.Context is GraphicModel)
            {
                return string.Format(Properties.Resources.FindInGraphicPanelToolTip, (this.Context as GraphicModel).Project.Name, this.GetGraphicContextName());
            }
            else if (this.Context is ProjectModel)
            {
                return string.Format(Properties.Resources.FindInGlobalDefinesPanelToolTip, this.GetGlobalDefinesContextName());
            }

            return Properties.Resources.ProgrammingToolStripPanelFindName;
        }

        /// <summary>
        /// Refreshes the caption and then requests a tooltip refresh, so both follow the same
        /// Context.
        /// </summary>
        private void UpdatePanelText()
        {
            if (this.Context is ProgramModel)
            {
                this.Text = string.Format(Properties.Resources.FindPanelText, this.GetProgramContextName());
            }
            else if (this.Context is ProgramContainer)
            {
                this.Text = string.Format(Properties.Resources.FindPanelText, this.GetLevelTwoProgramContextName());
            }
            else if (this.Context is GraphicModel)
            {
                this.Text = string.Format(Properties.Resources.FindPanelText, this.GetGraphicContextName());
            }
            else if (this.Context is ProjectModel)
            {
                this.Text = string.Format(Properties.Resources.FindGlobalDefinesPanelText, this.GetGlobalDefinesContextName());
            }
            else
            {
                this.Text = Properties.Resources.ProgrammingToolStripPanelFindName;
            }

            this.FireUpdateToolTipText();
        }

        /// <summary>
        /// Returns null when neither the search box nor the editor yields text, and Search then
        /// falls back to bare CommandData. Accepted text is added to the history and announced
        /// through ToolModel.FireFindText before it is returned. For example, SearchText "x" gives
        /// CommandData plus "x" even when the editor has a selection.
        /// </summary>
        private object[] PrepareFindData()
        {
            object[] parameters = null;

            if (!string.IsNullOrEmpty(this.SearchText))
            {
                parameters = BaseCommandParameterConverter.AddString(this.SearchText, this.CommandData);
                this.InsertTextToFindCombo(this.SearchText);
                this.ToolModel.FireFindText(this.SearchText);
            }

            if (parameters == null)
            {
                IEditorContextOwner editorContextOwner = this.Context as IEditorContextOwner;

                // Each link of Context, EditorContext and Editor is checked, because the context
                // may not be an editor owner or may have no open editor.
                if (editorContextOwner != null && editorContextOwner.EditorContext != null && editorContextOwner.EditorContext.Editor != null)
                {
                    string selectedText = editorContextOwner.EditorContext.Editor.GetTextForFinding();

                    if (!string.IsNullOrEmpty(selectedText))
                    {
                        parameters = BaseCommandParameterConverter.AddString(selectedText, this.CommandData);
                        this.InsertTextToFindCombo(selectedText);
                        this.ToolModel.FireFindText(selectedText);
                    }
                }
            }

            return parameters;
        }

        /// <summary>
        /// Known text is only selected, not moved, and new text goes to the front. For example,
        /// ["b","a"] plus "a" stays ["b","a"] with "a" selected, while plus "c" it becomes
        /// ["c","b","a"]. This also keeps the same text arriving again through a FindText event
        /// from creating a duplicate.
        /// </summary>
        private void InsertTextToFindCombo(string text)
        {
            if (this.SearchItems.Contains(text))
            {
                this.SearchSelectedItem = text;
                return;
            }

            this.SearchItems.Insert(0, text);
            this.SearchSelectedItem = this.SearchItems[0];
        }

        /// <summary>
        /// Edited item taken from CommandData slot 3; a null Context or any other type leaves Find
        /// without a command.
        /// </summary>
        public object Context { get; protected set; }

        private void UpdateContext()
        {
            this.Context = BaseCommandParameterConverter.GetParameter(this.CommandData, 3u);
        }

        /// <summary>
        /// Returns an empty string when Context is not a ProgramModel; the three name getters below
        /// follow the same pattern for their own types.
        /// </summary>
        private string GetProgramContextName()
        {
            if (this.Context is ProgramModel)
            {
                return (this.Context as ProgramModel).Name;
            }

            return string.Empty;
        }

        private string GetLevelTwoProgramContextName()
        {
            if (this.Context is ProgramContainer)
            {
                return (this.Context as ProgramContainer).Name;
            }

            return string.Empty;
        }

        private string GetGraphicContextName()
        {
            var programContex = this.Context as GraphicModel;

            if (programContex != null)
            {
                // Graphic names are shown without their file extension.
                return programContex.NameWithoutExtension;
            }

            return string.Empty;
        }

        private string GetGlobalDefinesContextName()
        {
            if (this.Context is ProjectModel)
            {
                return (this.Context as ProjectModel).Name;
            }

            return string.Empty;
        }

        /// <summary>
        /// Only these four context types get the find-and-replace command; any other Context
        /// returns null, which disables Find and makes Search a no-op.
        /// </summary>
        private ICommand GetFindCommand()
        {
            ICommand command = null;

            if (this.Context is ProgramModel ||
                this.Context is ProgramContainer ||
                this.Context is GraphicModel ||
                this.Context is ProjectModel)
            {
                command = CommandRepository.Instance.GetCommand(typeof(FindAndReplaceIECCommand));
            }

            return command;
        }
    }
}
