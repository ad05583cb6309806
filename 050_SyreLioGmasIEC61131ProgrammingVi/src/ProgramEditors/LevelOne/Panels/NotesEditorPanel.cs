using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Threading;
using SyreLio.Controller.Command;
using SyreLio.Core.Base.Elements;
using SyreLio.GmasIEC61131Programming.Helper.Tools;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.ContextMenu;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelTwo;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.Tools;
using SyreLio.GmasIEC61131Programming.View.TabContainer;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands.Editor;
using SyreLio.GmasIEC61131Programming.ViewModel.Menu;
using SyreLio.GmasIEC61131Programming.Wrappers;
using SyreLio.GmasIEC61131Programming.Wrappers.W5;
using SyreLio.GmasIEC61131Programming.Wrappers.WinAPI;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors;
using Options = SyreLio.GmasIEC61131Programming.Model.Options;


namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Panels
{
    /// <summary>
    /// Notes editor.
    /// </summary>
    public class NotesEditorPanel : UserControl, IBaseEditor, IDebuggingPresenter, IPOUEditor, IBreakpointContextProvider, IEditorContextProvider, IEditorContextOwner, IContextMenuOwner, IContextMenuPresenter, IModifiable, ILoadLayout, ISfcLevelTwoEditorParamsOwner
    {
        #region Constants

        /// <summary>
        /// Child window ID given to CreateWnd. WndProc matches it against the low word of
        /// WM_COMMAND, so both must stay the same value.
        /// </summary>
        private const int WindowID = 1000;

        #endregion //Constants

        #region Fields

        /// <summary>
        /// Initial program text.
        /// </summary>
        private string initialProgramText;
        /// <summary>
        /// Initial error message.
        /// </summary>
        private string initialErrorMessage;
        /// <summary>
        /// Force load when UI will be created.
        /// </summary>
        private bool needLoadProgram;
        /// <summary>
        /// Selection change timer.
        /// </summary>
        private DispatcherTimer selectionTimer;
        /// <summary>
        /// Weak referenced view model.
        /// </summary>
        private WeakReference weakRef;
        /// <summary>
        /// The selection changed.
        /// </summary>
        public SmartWeakEvent<SelectEditorEventHandler<SelectEditorEventArgs>> SelectionChanged = new SmartWeakEvent<SelectEditorEventHandler<SelectEditorEventArgs>>();

        #endregion //Fields

        #region Constructors

        public NotesEditorPanel()
        {
            Initialize();
        }

        public NotesEditorPanel(ProgrammingModel programmingModel)
        {
            ProgrammingModel = programmingModel;
            Initialize();
        }

        #endregion //Constructors

        #region Methods

        private void Initialize()
        {
            InitializeComponent();

            InitializeContextMenu();
            InitializeSelection();
        }

        private void InitializeContextMenu()
        {
            // A fresh strip is created per panel and passed into every context-menu command call.
            ContextMenuObject = new ContextMenuStrip();
            ContextMenuCommand = CommandRepository.Instance.GetCommand(typeof(ShowContextMenuNotesEditorIECCommand));
        }

        private void InitializeSelection()
        {
            Modified = new SmartWeakEvent<EventHandler>();
            // 100 ms window used to collapse repeated selection notifications into one report. The
            // DispatcherTimer ticks on the dispatcher of the thread that created it.
            selectionTimer = new DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 0, 100) };
            selectionTimer.Tick += OnSelectionTick;
        }

        private void CreateInnerEditor()
        {
            // Created here and not in the constructor, because the native window needs this
            // control's Handle as its parent.
            InnerEditor = new EditStEx();

            // create
            InnerEditor.CreateWnd(0x50800000u, 0, 0, 50, 50, Handle, WindowID);
            InnerEditor.SetAutoEdit(60u);

            // show line numbers
            if (Options.GdiOptions.ShowLineNumbersInST)
            {
                InnerEditor.SetInfos(2u, new IntPtr(1));
            }
        }

        /// <summary>
        /// Before OnLoad there is no editor to size. OnLoad calls this again once the editor
        /// exists.
        /// </summary>
        private void ResizeInnerEditor()
        {
            if (InnerEditor == null)
            {
                return;
            }

            // resize
            InnerEditor.MoveWindow(ClientRectangle.Left, ClientRectangle.Top, ClientRectangle.Width, ClientRectangle.Height);
        }

        public void OpenProgram(IProjectContainer model)
        {
            // Evaluated before InnerModel changes, so this checks the project of the program being
            // replaced.
            if (IsProjectConnected)
            {
                // disable debug
                EnableDebugging(false);
            }

            // set model
            InnerModel = model;

            // open program
            OpenProgram();
        }

        public void OpenProgram(IProjectContainer model, string text)
        {
            initialProgramText = text;

            OpenProgram(model);
        }

        /// <summary>
        /// Needs the native editor, which exists only after OnLoad. Before that the call is
        /// remembered in needLoadProgram and replayed by OnLoad, but only if a program model is
        /// set.
        /// </summary>
        protected void OpenProgram()
        {
            if (InnerEditor == null)
            {
                // OnLoad replays OpenProgram only when this is true. A model that has not been set
                // yet, or has already been collected, means nothing is loaded.
                needLoadProgram = ProgramModel != null;
                return;
            }

            // project
            InnerEditor.SetProjectPath(ProgramFolder);
            InnerEditor.SetID(ProgramID);

            // load
            if (string.IsNullOrEmpty(initialProgramText))
            {
                InnerEditor.Load(ProgramPath);
            }
            else
            {
                InnerEditor.SetText(initialProgramText);
                initialProgramText = string.Empty;
            }

            // update editor context
            UpdateEditorContext();

            // update breakpoint context
            UpdateBreakpointContext();

            // resize
            ResizeInnerEditor();

            // show pos
            ShowInitialPos();

            // debug
            if (ProjectModel == null)
            {
                return;
            }

            // enable debug
            EnableDebugging(ProjectModel.IsProjectApplicationRun);
        }

        private void ShowInitialPos()
        {
            if (string.IsNullOrEmpty(initialErrorMessage))
            {
                return;
            }

            ShowError(initialErrorMessage);
            initialErrorMessage = string.Empty;
        }

        public void SaveProgram()
        {
            // IsModified is false while debugging, so nothing is saved during a debug session even
            // if the text differs.
            if (ProgramModel == null || InnerEditor == null || !IsModified)
            {
                return;
            }

            // remove read only
            FileHelper.RemoveReadOnlyAttribute(ProgramPath);

            // save
            InnerEditor.Save(ProgramPath);

            // source model as bytes
            ProgramModel.SaveProgram();

            // reset modified flag
            InnerEditor.SetModified(false);

            // update editor context
            UpdateEditorContext();
        }

        /// <summary>
        /// Only detaches the project path. It neither saves nor discards unsaved text.
        /// </summary>
        public void CloseProgram()
        {
            if (InnerEditor == null)
            {
                return;
            }

            // project
            InnerEditor.SetProjectPath(string.Empty);
        }

        public void EnableDebugging(bool enableDebug)
        {
            if (InnerEditor == null)
            {
                return;
            }

            // enable debug
            InnerEditor.SetDebug(enableDebug);

            // make all the project read-only, in case the project is read-only
            InnerEditor.SetReadOnly(IsReadOnlyProject || enableDebug);

            // change tooltip type by debug
            W5TooltipInfos infos = new W5TooltipInfos(enableDebug ? Options.GdiOptions.TooltipDebug : Options.GdiOptions.TooltipEdit);
            W5TooltipInfos.SetInfo(InnerEditor, infos);
        }

        public void SetProperties(string properties)
        {
            if (InnerEditor == null)
            {
                return;
            }

            // change properties
            InnerEditor.SetProperties(properties);
        }

        /// <summary>
        /// Before the editor exists, only the last message is kept. A later call overwrites it, and
        /// it is shown once by ShowInitialPos.
        /// </summary>
        public void ShowError(string error)
        {
            if (InnerEditor == null)
            {
                initialErrorMessage = error;
                return;
            }

            // set focus
            CWnd.SendMessage(InnerEditor.Handle, CWnd.WM_SETFOCUS, IntPtr.Zero, IntPtr.Zero);

            // locate error
            InnerEditor.LocateError(error);
        }

        public void ShowBreakpoints()
        {
        }

        #endregion //Methods

        #region Properties

        /// <summary>
        /// Gets an indicator of modified source code state.
        /// </summary>
        public bool IsModified
        {
            get
            {
                // Debug mode hides edits. A panel in debug never counts as modified, whatever the
                // editor holds.
                return InnerEditor != null && InnerEditor.IsModified() && !InnerEditor.IsDebug();
            }
        }

        /// <summary>
        /// Gets an indicator that some source code is selected.
        /// </summary>
        public bool HasSelection
        {
            get
            {
                return InnerEditor != null && InnerEditor.HasSelection();
            }
        }

        /// <summary>
        /// Gets inner HWND for hooks.
        /// </summary>
        public IntPtr InnerHWND
        {
            get
            {
                return InnerEditor == null ? IntPtr.Zero : InnerEditor.Handle;
            }
        }

        /// <summary>
        /// Gets the editor.
        /// </summary>
        public Edit InnerEditor { get; private set; }

        /// <summary>
        /// Gets the editor EX,
        /// also included SFC.
        /// </summary>
        public EditStEx InnerEditorEx
        {
            get
            {
                return InnerEditor as EditStEx;
            }
        }

        /// <summary>
        /// Gets the inner model.
        /// </summary>
        public IProjectContainer InnerModel
        {
            // The panel holds the model only weakly and does not keep it alive. Once it is
            // collected, every property derived from it returns null, 0 or an empty string, and
            // most methods become no-ops.
            get
            {
                // make sure the model is alive
                if (weakRef == null || !weakRef.IsAlive)
                {
                    return null;
                }

                // return model
                return weakRef.Target as IProjectContainer;
            }
            private set
            {
                // keep weak reference
                weakRef = new WeakReference(value);
            }
        }

        /// <summary>
        /// Gets the progrmaming model.
        /// </summary>
        public ProgrammingModel ProgrammingModel { get; set; }

        /// <summary>
        /// Gets the program model.
        /// </summary>
        public ProgramModel ProgramModel
        {
            get
            {
                // Any IProjectContainer that is not a ProgramModel gives null here, which also
                // disables saving, context updates and selection reports.
                return InnerModel as ProgramModel;
            }
            set
            {
                InnerModel = value;
            }
        }

        /// <summary>
        /// Gets the project model.
        /// </summary>
        public ProjectModel ProjectModel
        {
            get
            {
                return ProgramModel == null ? null : ProgramModel.Project;
            }
        }

        /// <summary>
        /// Gets the database client if the program is associated with a project.
        /// </summary>
        public uint DatabaseClient
        {
            get
            {
                return ProjectModel == null ? 0 : ProjectModel.DatabaseClient;
            }
        }

        /// <summary>
        /// Gets the database project if the program is associated with a project.
        /// </summary>
        public uint DatabaseProject
        {
            get
            {
                return ProjectModel == null ? 0 : ProjectModel.DatabaseProject;
            }
        }

        /// <summary>
        /// Gets whether the project is read-only. 
        /// </summary>
        public bool IsReadOnlyProject
        {
            get
            {
                return ProjectModel != null && ProjectModel.ReadOnly;
            }
        }

        /// <summary>
        /// Gets whether the project is connected. 
        /// </summary>
        public bool IsProjectConnected
        {
            get
            {
                return ProjectModel != null && ProjectModel.IsProjectConnected;
            }
        }

        /// <summary>
        /// Gets the program path.
        /// </summary>
        public string ProgramPath
        {
            get
            {
                return ProgramModel == null ? string.Empty : ProgramModel.Path;
            }
        }

        /// <summary>
        /// Get the program folder.
        /// </summary>
        public string ProgramFolder
        {
            get
            {
                return ProgramModel == null ? string.Empty : ProgramModel.Folder;
            }
        }

        /// <summary>
        /// Gets the program name.
        /// </summary>
        public string ProgramName
        {
            get
            {
                return ProgramModel == null ? string.Empty : ProgramModel.Name;
            }
        }

        /// <summary>
        /// Gets the program id.
        /// </summary>
        public uint ProgramID
        {
            get
            {
                return ProgramModel == null ? 0 : ProgramModel.ProgramID;
            }
        }

        /// <summary>
        /// Gets the program language.
        /// </summary>
        public ProgramLanguage ProgramLanguage
        {
            get
            {
                return ProgramModel == null ? ProgramLanguage.None : ProgramModel.ProgramLanguage;
            }
        }

        /// <summary>
        /// Gets or sets programming tools.
        /// </summary>
        public ProgrammingToolsView ProgrammingTools
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the properties control.
        /// </summary>
        public PropertiesControl PropertiesControl
        {
            get
            {
                // get tools
                ProgrammingToolsView tools = ProgrammingTools;
                if (tools == null || tools.ViewModel == null)
                {
                    return null;
                }

                // return
                return tools.ViewModel.Properties;
            }
        }

        /// <summary>
        /// Gets the dictionary control.
        /// </summary>
        public DictionaryControl DictionaryControl
        {
            get
            {
                // get tools
                ProgrammingToolsView tools = ProgrammingTools;
                if (tools == null || tools.ViewModel == null)
                {
                    return null;
                }

                // return
                return tools.ViewModel.Dictionary;
            }
        }

        /// <summary>
        /// Gets the sfc level two program model.
        /// </summary>
        public SfcLevelTwoProgramModel SfcLevelTwoProgram
        {
            get
            {
                // check the language
                if (ProgramLanguage != ProgramLanguage.SFC)
                {
                    return null;
                }

                // make
                return SfcLevelTwoProgramModel.MakeSfcLevelTwoProgram(ProgramModel, this);
            }
        }

        #endregion //Properties

        #region IBreakpointContextProvider

        /// <summary>
        /// Gets the current breakpoint context.
        /// </summary>
        /// <returns>The new current breakpoint context.</returns>
        public BreakpointLocation GetBreakpointContext()
        {
            // Notes carry no breakpoints, so UpdateBreakpointContext always sets the program's
            // breakpoint context to null.
            return null;
        }

        /// <summary>
        /// Updates breakpoint context to the current program model.
        /// </summary>
        public void UpdateBreakpointContext()
        {
            if (ProgramModel != null)
            {
                ProgramModel.BreakpointContext = GetBreakpointContext();
            }
        }

        #endregion //IBreakpointContextProvider

        #region IEditorContextProvider

        /// <summary>
        /// Gets an editor context.
        /// </summary>
        public IEditorContext EditorContext
        {
            get
            {
                return ProgramModel == null ? null : ProgramModel.EditorContext;
            }
        }

        /// <summary>
        /// Updates editor context.
        /// </summary>
        public void UpdateEditorContext()
        {
            if (ProgramModel != null && InnerEditor != null)
            {
                ProgramModel.EditorContext = EditorContextHelper.CreateEditorContext(InnerEditor);
            }
        }

        protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
        {
            if (InnerEditor == null)
            {
                return;
            }


            // Modifiers is compared for equality, so a shortcut with an extra modifier (for
            // example Ctrl+Shift+Z) does not match these branches.
            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.Z)
            {
                // undo - ctrl + z
                if (InnerEditor.CanUndo())
                {
                    InnerEditor.Undo();
                }
                return;
            }
            else if (e.Modifiers == Keys.Control && e.KeyCode == Keys.Y)
            {
                // redo - ctrl + y
                if (InnerEditor.CanRedo())
                {
                    InnerEditor.Redo();
                }
                return;
            }
            else if ((e.Modifiers == Keys.Control && e.KeyCode == Keys.C) ||
                     (e.Modifiers == Keys.Control && e.KeyCode == Keys.Insert))
            {
                // copy - ctrl + c | ctrl + insert
                if (InnerEditor.CanCopy())
                {
                    InnerEditor.Copy();
                }
                return;
            }
            else if ((e.Modifiers == Keys.Control && e.KeyCode == Keys.V) ||
                     (e.Modifiers == Keys.Shift && e.KeyCode == Keys.Insert))
            {
                // paste - ctrl + v | shift + insert
                if (InnerEditor.CanPaste())
                {
                    InnerEditor.Paste();
                }
                return;
            }
            else if ((e.Modifiers == Keys.Control && e.KeyCode == Keys.X) ||
                     (e.Modifiers == Keys.Shift && e.KeyCode == Keys.Delete))
            {
                // cut - ctrl + x | shift + delete
                if (InnerEditor.CanCut())
                {
                    InnerEditor.Cut();
                }
                return;
            }
            else if (e.Modifiers == Keys.Control && e.KeyCode == Keys.D)
            {
                // duplicate - ctrl + d
                if (InnerEditor.CanCut())
                {
                    InnerEditor.Copy();
                    InnerEditor.Paste();
                }
                return;
            }
            else if (e.Modifiers == Keys.Control && e.KeyCode == Keys.A)
            {
                // select all - ctrl + a
                if (InnerEditor.CanSelectAll())
                {
                    InnerEditor.SelectAll();
                }
                return;
            }
            else if (e.Modifiers == Keys.Control && e.KeyCode == Keys.Space)
            {
                // autocomplete - ctrl + space
                InnerEditor.AutoComplete();
                return;
            }
            else if (e.Modifiers == Keys.Control && e.KeyCode == Keys.S)
            {
                // save - ctrl + s
                if (InnerEditor.CanSave())
                {
                    // sfc?
                    if (SfcLevelTwoHelper.IsSfcLevelTwo(this))
                    {
                        InvokeModified(new SfcLevelTwoEventArgs(SfcLevelTwoEventType.SaveLevelTwo));
                    }
                    else
                    {
                        SaveProgram();
                    }
                }
                return;
            }
            else if (e.Modifiers == Keys.Control && e.KeyCode == Keys.OemQuestion)
            {
                // comments - ctrl + /
                if (InnerEditor.CanInsertComment())
                {
                    InnerEditor.InsertComment();
                }
                return;
            }
            else if (CmdKeyProcessor.DefaultKeyProcess(ProgrammingModel, e))
            {
                return;
            }

            base.OnPreviewKeyDown(e);
        }

        private bool ProcessFindKey()
        {
            // get command
            ICommand command = CommandRepository.Instance.GetCommand(typeof(FindAndReplaceInEditorIECCommand));
            if (command != null)
            {
                // get selected text
                string selection = InnerEditor.GetSelText();
                object[] parameter;
                if (string.IsNullOrEmpty(selection))
                {
                    parameter = new object[] { ProgrammingModel, InnerEditor };
                }
                else
                {
                    parameter = new object[] { ProgrammingModel, InnerEditor, selection };
                }

                // execute command
                if (command.CanExecute(parameter))
                {
                    command.Execute(parameter);

                    // stop processing
                    return true;
                }
            }

            return false;
        }

        public bool LoadLayout
        {
            get;
            set;
        }

        public SfcLevelTwoEditorParams LevelTwoEditorParams
        {
            get;
            set;
        }

        #endregion

        #region Events

        /// <summary>
        /// Handles the Load event of the EditorPanel control.
        /// Occours when the control has been creating.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnLoad(object sender, EventArgs e)
        {
            // create editor
            CreateInnerEditor();

            // resize
            ResizeInnerEditor();

            // maybe we need to load program because of UI painting
            if (!needLoadProgram)
            {
                return;
            }

            // open program
            OpenProgram();
            // Cleared after the replay so a later Load does not open the program a second time.
            needLoadProgram = false;
        }

        /// <summary>
        /// Handles the Resize event of the EditorPanel control.
        /// Occours when the control is resized.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnResize(object sender, EventArgs e)
        {
            ResizeInnerEditor();
        }

        /// <summary>
        /// Handles the selection tick.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnSelectionTick(object sender, EventArgs e)
        {
            // Stopping first makes the timer one-shot, so the next notification in WndProc can
            // start it again.
            selectionTimer.Stop();
            // A hidden panel does not report selection. If it was hidden when the timer fired,
            // that report is dropped rather than delayed.
            if (this.Visible)
            {
                InvokeSelectionChanged();
            }
        }

        public void InvokeSelectionChanged()
        {
            // No selection is reported while the project is being forced out of debugging.
            if (ProjectModel != null && ProjectModel.IsForceToStopDebugging)
            {
                return;
            }

            if (ProgramModel == null)
            {
                return;
            }

            // update editor context
            UpdateEditorContext();

            // update breakpoint context
            UpdateBreakpointContext();

            // sfc?
            NamedElement item;
            // For SFC level two a new wrapper is made on every report, so listeners receive a
            // different instance each time.
            if (ProgramLanguage == ProgramLanguage.SFC)
            {
                item = SfcLevelTwoProgramModel.MakeSfcLevelTwoProgram(ProgramModel, this);
            }
            else
            {
                item = ProgramModel;
            }

            // fire event
            SelectionChanged.Raise(this, new SelectEditorEventArgs(item));

            // refresh design object selection
            ProgrammingModel.FireChangeContext(item);
        }

        /// <summary>
        /// The source-code sent a modified event.
        /// </summary>
        public SmartWeakEvent<EventHandler> Modified
        {
            get;
            set;
        }

        /// <summary>
        /// Invokes the modified event.
        /// </summary>
        public void InvokeModified(EventArgs e)
        {
            Modified.Raise(this, e);
        }

        /// <summary>
        /// Invokes the modified event.
        /// </summary>
        public void InvokeModified(EventArgs e, bool modified)
        {
            // Needs the editor to exist. The flag is set before listeners run, so they see the new
            // modified state.
            InnerEditor.SetModified(modified);
            InvokeModified(e);
        }

        #endregion //Events

        #region Handle Messages

        /// <summary>
        /// Wrap for window proccess messages tap.
        /// </summary>
        /// <param name="m">The WM message.</param>
        protected override void WndProc(ref Message m)
        {
            if ((m.Msg == CWnd.WM_COMMAND) && (ProgrammingModel != null))
            {
                // WM_COMMAND packs the control ID in the low word of wParam and the notification
                // code in the high word. For example, wParam 0x000303E8 gives nId 1000 and nCmd 3.
                uint wParam = (uint)(int)m.WParam;
                uint nId = wParam & 0xffff;
                uint nCmd = wParam >> 16;

                // Only notifications from the editor created with WindowID are handled here. Other
                // WM_COMMAND messages pass straight to base.WndProc.
                if (nId == WindowID)
                {
                    switch (nCmd)
                    {
                        case 4:
                        case 5:
                        case 6:
                        case 7:
                            break;

                        case 2:
                            ShowContextMenu();
                            break;

                        case 3:
                            // The timer is started only if it is not already running. A burst of
                            // these notifications therefore gives one selection report about 100
                            // ms after the first one, because OnSelectionTick stops the timer.
                            if (!selectionTimer.IsEnabled)
                            {
                                selectionTimer.Start();
                            }
                            break;
                        case 20:
                            // Unlike the timer path, this reports selection at once. Modified is
                            // raised even when the panel is hidden.
                            if (this.Visible)
                            {
                                InvokeSelectionChanged();
                            }
                            InvokeModified(EventArgs.Empty);
                            break;
                        case 8:
                            // invoke
                            InvokeSelectionChanged();

                            //Highlight code in ProjectTree only if FindPouInTheTree is True in the options
                            if (Options.GdiOptions.FindPouInTheTree)
                            {
                                // LoadLayout is a one-shot flag. The first notification after it
                                // is set skips the tree highlight and clears it, and later
                                // notifications highlight again.
                                if (LoadLayout)
                                {
                                    LoadLayout = false; //if it's a load to a specific line of code - we skip highlight
                                }
                                else
                                {
                                    ProgrammingModel.FireFindPouInTheTree(InnerModel);
                                }
                            }

                            break;
                        default:
                            break;
                    }

                }

            }
            // Always reached, including for commands handled above, so default processing still
            // runs.
            base.WndProc(ref m);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Context menu command
        /// </summary>
        public ICommand ContextMenuCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Owner of context menu
        /// </summary>
        public ContextMenuStrip ContextMenuObject
        {
            get;
            set;
        }

        public void ShowContextMenu(Control owner, Point point, object context)
        {
            object[] parameter;
            string selection = InnerEditor.GetSelText();
            // The selection is added to the parameter array only when non-empty. This adds one
            // element and shifts owner and point one position later.
            if (string.IsNullOrEmpty(selection))
            {
                // no selection
                parameter = new object[] { ContextMenuObject, ProgrammingModel, context, owner, point };
            }
            else
            {
                // with selection
                parameter = new object[] { ContextMenuObject, ProgrammingModel, context, selection, owner, point };
            }

            // show
            ShowContextMenu(parameter);
        }

        public void ShowContextMenu(Point point, object context)
        {
            object[] parameter;
            string selection = InnerEditor.GetSelText();
            // Same layout rule as the other overloads: selected text, when present, goes right
            // after the context.
            if (string.IsNullOrEmpty(selection))
            {

                parameter = new object[] { ContextMenuObject, ProgrammingModel, context, point };
            }
            else
            {
                // with selection
                parameter = new object[] { ContextMenuObject, ProgrammingModel, context, selection, point };
            }

            // show
            ShowContextMenu(parameter);
        }

        public void ShowContextMenu(object context)
        {
            object[] parameter;
            string selection = InnerEditor.GetSelText();
            // Same layout rule as the other overloads: selected text, when present, is appended
            // after the context.
            if (string.IsNullOrEmpty(selection))
            {
                // no selection
                parameter = new object[] { ContextMenuObject, ProgrammingModel, context };
            }
            else
            {
                // with selection
                parameter = new object[] { ContextMenuObject, ProgrammingModel, context, selection };
            }

            // show
            ShowContextMenu(parameter);
        }

        private void ShowContextMenu(object[] parameter)
        {
            // With no command, or one that refuses these parameters, no menu is shown.
            if (ContextMenuCommand == null || !ContextMenuCommand.CanExecute(parameter))
            {
                return;
            }

            ContextMenuCommand.Execute(parameter);
        }

        private void ShowContextMenu()
        {
            if (ProgramModel == null)
            {
                return;
            }

            // update breakpoint context
            UpdateBreakpointContext();

            // update project context
            UpdateEditorContext();

            // get location of context menu
            Point point = Control.MousePosition;

            // sfc or not
            if (ProgramLanguage != ProgramLanguage.SFC)
            {
                ShowContextMenu(this, point, ProgramModel);
            }
            else
            {
                ShowContextMenu(this, point, SfcLevelTwoProgram);
            }
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // NotesEditorPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "NotesEditorPanel";
            this.Size = new System.Drawing.Size(640, 480);
            this.Load += new System.EventHandler(this.OnLoad);
            this.Resize += new System.EventHandler(this.OnResize);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
