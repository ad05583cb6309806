/*
 * Hosts a native SFC graphical editor window inside a WinForms panel and connects it to the
 * program, project and tool models. The inner editor comes from GetInnerEditor as an EditSfcEx.
 * AddEditor creates its child window with control id WindowID, so the editor reports user actions
 * as WM_COMMAND messages. WndProc decodes these into context menus, double-click events, dialogs
 * and throttled selection updates. OpenProgram loads either the supplied text or the file into the
 * inner editor; when the editor does not exist yet, the load waits for OnLoad, and ShowError
 * stores its message for OpenProgram to show later. EnableDebugging sets debug mode, read-only
 * state, UDFB instance names and tooltips together, and SaveProgram writes the editor back to
 * ProgramPath and clears the modified flag.
 */
namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Panels
{
    using System;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using System.Windows.Input;
    using System.Windows.Threading;

    using SyreLio.Controller.Command;
    using SyreLio.Core.Base.Elements;
    using SyreLio.GmasIEC61131Programming.Helper.Tools;
    using SyreLio.GmasIEC61131Programming.Model;
    using SyreLio.GmasIEC61131Programming.Model.Options;
    using SyreLio.GmasIEC61131Programming.View.ProgramEditors.ContextMenu;
    using SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelTwo;
    using SyreLio.GmasIEC61131Programming.View.ProgramEditors.Tools;
    using SyreLio.GmasIEC61131Programming.View.Properties;
    using SyreLio.GmasIEC61131Programming.View.TabContainer;
    using SyreLio.GmasIEC61131Programming.ViewModel.Commands.Editor;
    using SyreLio.GmasIEC61131Programming.ViewModel.Menu;
    using SyreLio.GmasIEC61131Programming.ViewModel.Tree;
    using SyreLio.GmasIEC61131Programming.Wrappers.K5;
    using SyreLio.GmasIEC61131Programming.Wrappers.W5;
    using SyreLio.GmasIEC61131Programming.Wrappers.WinAPI;
    using static SyreLio.GmasIEC61131Programming.Wrappers.WinAPI.Types;

    public class SfcEditorPanel : EditorPanel, IBaseEditor, IDebuggingPresenter, IPOUEditor, IBreakpointContextProvider, IEditorContextProvider, IEditorContextOwner, IContextMenuOwner, IContextMenuPresenter, IModifiable, ILoadLayout
    {
        #region Constants

        /// <summary>
        /// Control id given to the child SFC window in AddEditor; WndProc handles only WM_COMMAND
        /// messages whose low word equals this value. OpenProgram also uses it as a 1000
        /// millisecond delay before showing a stored error.
        /// </summary>
        private const int WindowID = 1000;

        /// <summary>
        /// The child window notifies this panel through this message; wParam carries the control id
        /// in its low word and an event code in its high word.
        /// </summary>
        private const int WmCommand = 0x0111;

        private const int ClearErrorMessage = 7;

        /// <summary>
        /// Event codes read from the high word of the WM_COMMAND wParam; WndProc switches on them.
        /// </summary>
        private const uint AoeDoubleClicked = 1;

        private const uint AoeContextMenu = 2;

        private const uint AoeSelectionChanged = 3;

        private const uint AoeEditVars = 6;

        private const uint AoeEditFB = 7;

        private const uint AoeDirectInitialize = 8;

        private const uint AoeMoveEdit = 20;

        private const uint AoeDoubleClickedForms = 30;

        private const uint AoeDoubleClickedAllCode = 31;

        private const uint AoeDoubleClickedAllDecl = 32;

        private const uint AoeDoubleClickedEditCode = 33;

        private const uint AoeDoubleClickedEditDecl = 34;

        /// <summary>
        /// dwOptions value for the variable dialog in ShowVarDialog; VarDialogCreateImmediately is
        /// used instead when createImmediately is true.
        /// </summary>
        private const uint VarDialogInsertSymbol = 75;

        private const uint VarDialogCreateImmediately = 203;

        #endregion

        #region Private Fields

        /// <summary>
        /// Text to load instead of the file at ProgramPath. OpenProgram uses it once and then
        /// empties it, so a later reopen reads the file.
        /// </summary>
        private string initialProgramText;

        /// <summary>
        /// Error stored by ShowError while no inner editor exists; OpenProgram shows it once the
        /// editor is ready and then clears it.
        /// </summary>
        private string initialErrorMessage;

        /// <summary>
        /// Set when OpenProgram ran before the inner editor existed; OnLoad resets it and then
        /// opens the program.
        /// </summary>
        private bool needLoadProgram;

        /// <summary>
        /// One-shot timer that merges a burst of selection notifications from the inner window into
        /// one properties refresh and one SelectionChanged raise.
        /// </summary>
        private DispatcherTimer selectionTimer;

        private WeakReference weakRef;

        private System.ComponentModel.IContainer components;

        #endregion

        #region Events

        /// <summary>
        /// Raised by InvokeSelectionChanged with the current ProgramModel as event data.
        /// </summary>
        public SmartWeakEvent<SelectEditorEventHandler<SelectEditorEventArgs>> SelectionChanged = new SmartWeakEvent<SelectEditorEventHandler<SelectEditorEventArgs>>();

        /// <summary>
        /// Raised for double clicks in the inner window; handlers read
        /// DoubleClickInnerEventQualifier to learn which kind of double click occurred.
        /// </summary>
        public SmartWeakEvent<EventHandler> DoubleClickInnerEvent = new SmartWeakEvent<EventHandler>();

        #endregion

        public SfcEditorPanel()
        {
            this.Initialize();
        }

        /// <summary>
        /// InitializeComponent runs first so that the Load and Resize handlers are wired before
        /// anything else; InitializeSelection also creates the Modified event used by
        /// InvokeModified.
        /// </summary>
        private void Initialize()
        {
            this.InitializeComponent();
            this.InitializeContextMenu();
            this.InitializeSelection();
        }

        private void InitializeContextMenu()
        {
            this.ContextMenuObject = new ContextMenuStrip();
            // The command is looked up once here; ShowContextMenu does nothing if it is null.
            this.ContextMenuCommand = CommandRepository.Instance.GetCommand(typeof(ShowContextMenuSfcIECCommand));
        }

        private void InitializeSelection()
        {
            this.Modified = new SmartWeakEvent<EventHandler>();
            // The first notification starts the timer and the tick stops it, so every notification
            // within 100 ms of that first one produces a single update.
            this.selectionTimer = new DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 0, 100) };
            this.selectionTimer.Tick += this.OnSelectionTick;
        }

        #region Public Members

        #region Overrides of EditorPanel

        /// <summary>
        /// Returns empty until both the inner editor and the program model exist. The instance is
        /// appended only while debugging a UDFB: "Name (Lang) [parent/instance]", "Name (Lang)
        /// [instance]" when there is no parent, or a resource text when no instance is set.
        /// </summary>
        public override string GetTitle()
        {
            if (this.InnerEditor == null || this.ProgramModel == null)
            {
                return string.Empty;
            }

            if (this.InnerEditor.IsDebug())
            {
                if (this.IsUDFB)
                {
                    var instance = this.InnerEditor.GetInstance();

                    if (!string.IsNullOrEmpty(instance))
                    {
                        string parent = this.InnerEditor.GetParent();

                        if (!string.IsNullOrEmpty(parent))
                        {
                            return string.Format("{0} ({1}) [{2}/{3}]", this.ProgramName, ProgramTreeNodeModel.GetLanguageSymbol(this.ProgramModel), parent, instance);
                        }
                        
                        return string.Format("{0} ({1}) [{2}]", this.ProgramName, ProgramTreeNodeModel.GetLanguageSymbol(this.ProgramModel), instance);
                    }

                    return string.Format(Resources.SfcEditorPanel_GetTitle_No_Instance, this.ProgramName, ProgramTreeNodeModel.GetLanguageSymbol(this.ProgramModel));
                }

                return string.Format("{0} ({1})", this.ProgramName, ProgramTreeNodeModel.GetLanguageSymbol(this.ProgramModel));
            }

            return string.Format("{0} ({1})", this.ProgramName, ProgramTreeNodeModel.GetLanguageSymbol(this.ProgramModel));
        }

        protected override Edit GetInnerEditor()
        {
            return new EditSfcEx();
        }

        public override void AddEditor()
        {
            // Creates the native child window at 50 by 50 with this panel as parent and control id
            // WindowID; ResizeInnerEditor later gives it its real size.
            this.InnerEditorSFC.CreateNewSfcWnd(0x50800000, 0, 0, 50, 50, this.Handle, WindowID);
        }

        public override void OpenByProgram(IProjectContainer component)
        {
            // Configures the inner editor before OpenProgram loads content into it.
            this.InnerEditor.SetAutoEdit(uint.MaxValue);
            this.InnerEditor.SetSFCSettings2(1);
            this.OpenProgram(component);
        }

        private void ResizeInnerEditor()
        {
            if (this.InnerEditor == null)
            {
                return;
            }

            // Fills the whole client area; this runs on load, on every resize and after each
            // program open.
            this.InnerEditor.MoveWindow(this.ClientRectangle.Left, this.ClientRectangle.Top, this.ClientRectangle.Width, this.ClientRectangle.Height);
        }

        public override bool AllowGraphic
        {
            get
            {
                return true;
            }
        }

        #endregion

        #region IPOUEditor implementation

        public void OpenProgram(IProjectContainer model)
        {
            // Debug mode is switched off before the reload; the parameterless OpenProgram turns it
            // back on at the end when the project application is running.
            if (this.IsProjectConnected)
            {
                this.EnableDebugging(false);
            }

            this.OpenProgram();
        }

        public void OpenProgram(IProjectContainer model, string text)
        {
            // Stored so the parameterless OpenProgram loads this text instead of the file and then
            // empties it.
            this.initialProgramText = text;
            this.OpenProgram(model);
        }

        protected void OpenProgram()
        {
            // Without an inner editor the load waits for OnLoad, but only when a program model
            // exists to be loaded.
            if (this.InnerEditor == null)
            {
                this.needLoadProgram = this.ProgramModel != null;
                return;
            }

            this.InnerEditor.SetProjectPath(this.ProgramFolder);
            this.InnerEditor.SetID(this.ProgramID);

            // The parent program name is passed only for child programs, those with ParentID
            // greater than 0.
            if (this.ParentID > 0)
            {
                this.InnerEditor.SetParent(this.ParentProgramName);
            }

            if (string.IsNullOrEmpty(this.initialProgramText))
            {
                this.InnerEditor.Load(this.ProgramPath);
            }
            else
            {
                this.InnerEditor.SetText(this.initialProgramText);
                this.initialProgramText = string.Empty;
            }

            this.InnerEditor.SetGrid(GdiOptions.ShowGrid);

            // The editor context, breakpoint context and size are refreshed after the content is
            // loaded, so they reflect the new program.
            this.UpdateEditorContext();
            this.UpdateBreakpointContext();
            this.ResizeInnerEditor();

            this.Select();

            if (!string.IsNullOrEmpty(this.initialErrorMessage))
            {
                // A stored error is shown on a thread-pool task after a WindowID (1000 ms) sleep
                // and is then cleared.
                Task.Factory.StartNew(() =>
                    {
                        Thread.Sleep(WindowID);
                        this.ShowError(this.initialErrorMessage);
                        this.initialErrorMessage = string.Empty;
                    });
            }

            if (this.ProjectModel == null)
            {
                return;
            }

            // Debug state follows whether the project application is running; this step is skipped
            // when there is no project.
            this.EnableDebugging(this.ProjectModel.IsProjectApplicationRun);
        }

        /// <summary>
        /// Does nothing unless the model and editor exist and IsModified is true, which it never is
        /// while debugging. The read-only attribute is removed before the editor writes the file,
        /// then the model saves its part, and only after that is the modified flag cleared.
        /// </summary>
        public void SaveProgram()
        {
            if (this.ProgramModel == null || this.InnerEditor == null || !this.IsModified)
            {
                return;
            }

            FileHelper.RemoveReadOnlyAttribute(this.ProgramPath);
            this.InnerEditor.Save(this.ProgramPath);
            this.ProgramModel.SaveProgram();
            this.InnerEditor.SetModified(false);
            this.UpdateEditorContext();
        }

        public void CloseProgram()
        {
            if (this.InnerEditor == null)
            {
                return;
            }

            // Closing only clears the project path in the inner editor; the editor itself stays in
            // place.
            this.InnerEditor.SetProjectPath(string.Empty);
        }

        /// <summary>
        /// The editor is read-only whenever the project is read-only; otherwise read-only follows
        /// the debug flag. For example, a writable project with enableDebug false stays editable,
        /// while a read-only project is read-only in both modes. Tooltips switch between the debug
        /// and edit options.
        /// </summary>
        public void EnableDebugging(bool enableDebug)
        {
            if (this.InnerEditor == null)
            {
                return;
            }

            this.InnerEditor.SetDebug(enableDebug);
            this.InnerEditor.SetReadOnly(this.IsReadOnlyProject ? true : enableDebug);

            if (this.IsUDFB)
            {
                this.EnableDebuggingUDFB(enableDebug);
            }

            var info = new W5TooltipInfos(enableDebug ? GdiOptions.TooltipDebug : GdiOptions.TooltipEdit);
            W5TooltipInfos.SetInfo(this.InnerEditor, info);
        }

        /// <summary>
        /// Picks the instance to monitor: the model's initial instance if there is one, otherwise
        /// the collected instance when exactly one exists. With none or several, parent and
        /// instance are cleared, which GetTitle shows with the no-instance text. Leaving debug mode
        /// clears them too, and a level-two event is raised afterwards in every case.
        /// </summary>
        private void EnableDebuggingUDFB(bool enableDebug)
        {
            if (enableDebug)
            {
                var instanceModel = this.ProgramModel.FindInitialInstance();

                if (instanceModel == null)
                {
                    var instances = UDFBInstances.CollectInstances(this.ProgramModel, true);
                    
                    if (instances != null && instances.Count == 1)
                    {
                        this.InnerEditor.SetParent(instances[0].InstanceParent);
                        this.InnerEditor.SetInstance(instances[0].InstanceName);
                    }
                    else
                    {
                        this.InnerEditor.SetParent(string.Empty);
                        this.InnerEditor.SetInstance(string.Empty);
                    }
                }
                else
                {
                    this.InnerEditor.SetParent(instanceModel.InstanceParent);
                    this.InnerEditor.SetInstance(instanceModel.InstanceName);
                }
            }
            else
            {
                this.InnerEditor.SetParent(string.Empty);
                this.InnerEditor.SetInstance(string.Empty);
            }

            this.InvokeModified(new SfcLevelTwoEventArgs());
        }

        public void SetProperties(string properties)
        {
            if (this.InnerEditor == null)
            {
                return;
            }

            this.InnerEditor.SetProperties(properties);
        }

        public void ShowError(string error)
        {
            if (this.InnerEditor == null)
            {
                this.initialErrorMessage = error; // show the error message instead of IC-editor if the SFC editor is deferred
                return;
            }

            // Sends the ClearErrorMessage message to the inner window before LocateError marks the
            // new error.
            CWnd.SendMessage(this.InnerEditor.Handle, ClearErrorMessage, IntPtr.Zero, IntPtr.Zero);
            this.InnerEditor.LocateError(error);
        }

        public void ShowBreakpoints()
        {
            // Breakpoints in SFC are not supported
        }

        #endregion

        #region Public Properties

        public bool IsModified
        {
            get
            {
                // False while debugging even if the editor reports changes, so SaveProgram skips
                // saving in debug mode.
                return this.InnerEditor != null && this.InnerEditor.IsModified() && !this.InnerEditor.IsDebug();
            }
        }

        public bool HasSelection
        {
            get
            {
                return this.InnerEditor != null && this.InnerEditor.HasSelection();
            }
        }

        public IntPtr InnerHWND
        {
            get { return this.InnerEditor == null ? IntPtr.Zero : this.InnerEditor.Handle; }
        }

        public EditSFC InnerEditorSFC
        {
            get { return this.InnerEditor as EditSFC; }
        }

        public ProgramModel ProgramModel
        {
            get { return this.InnerModel as ProgramModel; }
        }

        public ProjectModel ProjectModel
        {
            get { return this.ProgramModel == null ? null : this.ProgramModel.Project; }
        }

        public uint DatabaseClient
        {
            // 0 when there is no project; together with DatabaseProject it is passed to every
            // DBSrv call in ShowVarDialog.
            get { return this.ProjectModel != null ? this.ProjectModel.DatabaseClient : 0; }
        }

        public uint DatabaseProject
        {
            get { return this.ProjectModel != null ? this.ProjectModel.DatabaseProject : 0; }
        }

        public bool IsReadOnlyProject
        {
            get { return this.ProjectModel != null && this.ProjectModel.ReadOnly; }
        }

        public bool IsProjectConnected
        {
            get { return this.ProjectModel != null && this.ProjectModel.IsProjectConnected; }
        }

        public string ProgramPath
        {
            get { return this.ProgramModel == null ? string.Empty : this.ProgramModel.Path; }
        }

        public string ProgramFolder
        {
            get { return this.ProgramModel == null ? string.Empty : this.ProgramModel.Folder; }
        }

        public string ProgramName
        {
            get { return this.ProgramModel == null ? string.Empty : this.ProgramModel.Name; }
        }

        public uint ProgramID
        {
            get { return this.ProgramModel == null ? 0 : this.ProgramModel.ProgramID; }
        }

        public uint GroupID
        {
            get { return this.ProgramModel == null ? 0 : this.ProgramModel.GroupID; }
        }

        public uint ParentID
        {
            get { return this.ProgramModel == null ? 0 : this.ProgramModel.ParentID; }
        }

        public string ParentProgramName
        {
            get { return this.ProgramModel == null ? string.Empty : this.ProgramModel.ParentProgramName; }
        }

        public bool IsUDFB
        {
            get { return this.ProgramModel != null && this.ProgramModel.IsUDFB(); }
        }

        public ProgrammingToolsView ProgrammingTools
        {
            get; set;
        }

        /// <summary>
        /// Null when the tools view or its view model is not set; UpdateGraphicProperties then
        /// leaves the properties untouched.
        /// </summary>
        public PropertiesControl PropertiesControl
        {
            get
            {
                ProgrammingToolsView programmingTools = this.ProgrammingTools;

                if (programmingTools != null && programmingTools.ViewModel != null)
                {
                    return programmingTools.ViewModel.Properties;
                }

                return null;
            }
        }

        public DictionaryControl DictionaryControl
        {
            get
            {
                ProgrammingToolsView programmingTools = this.ProgrammingTools;

                if (programmingTools != null && programmingTools.ViewModel != null)
                {
                    return programmingTools.ViewModel.Dictionary;
                }

                return null;
            }
        }

        #endregion
        #region Region IBreakpointContextProvider

        /// <summary>
        /// Returns null, so this panel supplies no breakpoint location, matching the empty
        /// ShowBreakpoints and UpdateBreakpointContext.
        /// </summary>
        public BreakpointLocation GetBreakpointContext()
        {
            return null;
        }

        public void UpdateBreakpointContext()
        {
        }

        #endregion

        #region Region IEditorContextProvider

        public IEditorContext EditorContext
        {
            get
            {
                if (this.ProgramModel != null)
                {
                    return this.ProgramModel.EditorContext;
                }
                
                return null;
            }
        }

        /// <summary>
        /// The context is rebuilt from the inner editor on every call; it runs after opening, after
        /// saving, on selection changes and before showing the context menu.
        /// </summary>
        public void UpdateEditorContext()
        {
            if (this.ProgramModel != null && this.InnerEditor != null)
            {
                this.ProgramModel.EditorContext = EditorContextHelper.CreateEditorContext(this.InnerEditor);
            }
        }

        #endregion
        
        /// <summary>
        /// One-shot flag consumed by the AoeDirectInitialize branch of WndProc to skip a single
        /// FireFindPouInTheTree call.
        /// </summary>
        public bool LoadLayout { get; set; }

        #endregion
        #region Private Members

        #region Event Handlers

        /// <summary>
        /// Shortcuts reach the inner editor only while focus is inside this panel, and each is
        /// guarded by its Can check. Keys that no branch handles go to CmdKeyProcessor, and reach
        /// the base handler only if CmdKeyProcessor did not process them.
        /// </summary>
        protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
        {
            if (this.InnerEditor == null)
            {
                return;
            }

            if (this.ContainsFocus)
            {
                if (e.Modifiers == Keys.Control && e.KeyCode == Keys.Z)
                {
                    if (this.InnerEditor.CanUndo())
                    {
                        this.InnerEditor.Undo();
                    }
                }
                else if (e.Modifiers == Keys.Control && e.KeyCode == Keys.Y)
                {
                    if (this.InnerEditor.CanRedo())
                    {
                        this.InnerEditor.Redo();
                    }
                }
                else if ((e.Modifiers == Keys.Control && e.KeyCode == Keys.C) || (e.Modifiers == Keys.Control && e.KeyCode == Keys.Insert))
                {
                    if (this.InnerEditor.CanCopy())
                    {
                        this.InnerEditor.Copy();
                    }
                }
                else if ((e.Modifiers == Keys.Control && e.KeyCode == Keys.V) || (e.Modifiers == Keys.Shift && e.KeyCode == Keys.Insert))
                {
                    if (this.InnerEditor.CanPaste())
                    {
                        this.InnerEditor.Paste();
                    }
                }
                else if ((e.Modifiers == Keys.Control && e.KeyCode == Keys.X) || (e.Modifiers == Keys.Shift && e.KeyCode == Keys.Delete))
                {
                    if (this.InnerEditor.CanCut())
                    {
                        this.InnerEditor.Cut();
                    }
                }
                else if (e.Modifiers == Keys.Control && e.KeyCode == Keys.D)
                {
                    // Ctrl+D duplicates the selection by copying and then pasting it; CanCut is
                    // checked first.
                    if (this.InnerEditor.CanCut())
                    {
                        this.InnerEditor.Copy();
                        this.InnerEditor.Paste();
                    }
                }
                else if (e.Modifiers == Keys.Control && e.KeyCode == Keys.F && this.ProcessFindKey())
                {
                    return;
                }
                else if (e.Modifiers == Keys.Control && e.KeyCode == Keys.A)
                {
                    if (this.InnerEditor.CanSelectAll())
                    {
                        this.InnerEditor.SelectAll();
                    }
                }
                else if (e.Modifiers == Keys.Control && e.KeyCode == Keys.S)
                {
                    // Ctrl+S does not save here; it raises a SaveLevelTwo event for the owner to
                    // handle.
                    if (this.InnerEditor.CanSave())
                    {
                        this.InvokeModified(new SfcLevelTwoEventArgs(SfcLevelTwoEventType.SaveLevelTwo));
                    }
                }
                else if (e.KeyCode == Keys.Escape)
                {
                    // Escape calls Check(0) on the inner editor and then asks the owner to update
                    // its UI.
                    this.InnerEditor.Check(0);
                    this.InvokeModified(new SfcLevelTwoEventArgs(SfcLevelTwoEventType.UpdateUI));
                }
                else
                {
                    if (CmdKeyProcessor.DefaultKeyProcess(this.ProgrammingModel, e))
                    {
                        return;
                    }

                    base.OnPreviewKeyDown(e);
                }
            }
        }

        /// <summary>
        /// The text for finding is passed as a third parameter only when it is non-empty, so the
        /// command receives two or three items. Returns true only when the command exists and has
        /// executed.
        /// </summary>
        private bool ProcessFindKey()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(FindAndReplaceIECCommand));
            if (command != null)
            {
                string text = this.InnerEditor != null ? this.InnerEditor.GetTextForFinding() : string.Empty;
                object[] parameters = string.IsNullOrEmpty(text) ?
                    new object[] { this.ProgrammingModel, this.ProgramModel } : new object[] { this.ProgrammingModel, this.ProgramModel, text };
                if (command.CanExecute(parameters))
                {
                    command.Execute(parameters);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Runs once the panel has loaded: it sizes the inner editor and finishes any program load
        /// that OpenProgram put off.
        /// </summary>
        private void OnLoad(object sender, EventArgs e)
        {
            this.GetInnerEditor();
            this.ResizeInnerEditor();

            if (!this.needLoadProgram)
            {
                return;
            }

            this.needLoadProgram = false;
            this.OpenProgram();
        }

        private void OnResize(object sender, EventArgs e)
        {
            this.ResizeInnerEditor();
        }

        private void OnSelectionTick(object sender, EventArgs e)
        {
            // The timer is stopped first so each burst fires once; properties are refreshed even
            // when the panel is hidden, but SelectionChanged is raised only when it is visible.
            this.selectionTimer.Stop();
            this.UpdateGraphicProperties();

            if (this.Visible)
            {
                this.InvokeSelectionChanged();
            }
        }

        #endregion
        
        public void InvokeSelectionChanged()
        {
            // Skipped while the project is being forced out of debugging; otherwise it refreshes
            // the context, raises SelectionChanged and tells ProgrammingModel about the change.
            if (this.ProjectModel != null && this.ProjectModel.IsForceToStopDebugging)
            {
                return;
            }

            this.UpdateEditorContext();
            this.SelectionChanged.Raise(this, new SelectEditorEventArgs(this.ProgramModel));
            this.ProgrammingModel.FireChangeContext(this.ProgramModel);
        }

        public void InvokeModified(EventArgs e, bool modified)
        {
            // The flag is set before the event is raised, so handlers see the new state.
            this.InnerEditor.SetModified(modified);
            this.InvokeModified(e);
        }

        public int DoubleClickInnerEventQualifier { get; set; }

        private void FireDoubleClickInnerEvent(int qualifier)
        {
            // The qualifier is stored before raising: 0 for a plain double click, or the event
            // code 30 to 34 for the other kinds.
            this.DoubleClickInnerEventQualifier = qualifier;
            this.DoubleClickInnerEvent.Raise(this, EventArgs.Empty);
        }

        /// <summary>
        /// Only WM_COMMAND with a ProgrammingModel present is decoded: the low 16 bits of wParam
        /// are the control id and the high 16 bits the event code. For example, wParam 0x000303E8
        /// gives item 1000 (WindowID) and event 3, AoeSelectionChanged. Other messages go straight
        /// to base.WndProc.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WmCommand && this.ProgrammingModel != null)
            {
                uint wParam = (uint)(int)m.WParam;
                uint item = wParam & 0xffff;
                uint wmEvent = wParam >> 16;

                if (item == WindowID)
                {
                    switch (wmEvent)
                    {
                        case AoeContextMenu:
                            this.ShowContextMenu();
                            break;

                        case AoeDoubleClicked:
                            this.FireDoubleClickInnerEvent(0);
                            break;

                        case AoeDoubleClickedForms:
                        case AoeDoubleClickedAllCode:
                        case AoeDoubleClickedAllDecl:
                        case AoeDoubleClickedEditCode:
                        case AoeDoubleClickedEditDecl:
                            this.FireDoubleClickInnerEvent((int)wmEvent);
                            break;

                        case AoeSelectionChanged:
                            // Because the timer starts only when idle, it fires 100 ms after the
                            // first notification of a burst, not after the last one.
                            if (!this.selectionTimer.IsEnabled)
                            {
                                this.selectionTimer.Start();
                            }

                            break;

                        case AoeEditVars:
                            this.ShowVarDialog();
                            break;

                        case AoeEditFB:
                            // With Ctrl held, the panel tries to open the UDFB source; on success
                            // it returns without calling base.WndProc, otherwise it falls back to
                            // the function block dialog.
                            if ((Control.ModifierKeys & Keys.Control) == Keys.Control)
                            {
                                if (this.ShowFBCode())
                                {
                                    return;
                                }
                            }

                            this.ShowFBDialog();
                            break;

                        case AoeDirectInitialize:
                            this.InvokeSelectionChanged();
                            // The first initialization after a layout load consumes LoadLayout and
                            // does not locate the POU in the tree; later initializations do locate
                            // it.
                            if (GdiOptions.FindPouInTheTree)
                            {
                                if (this.LoadLayout)
                                {
                                    this.LoadLayout = false;
                                }
                                else
                                {
                                    this.ProgrammingModel.FireFindPouInTheTree(this.InnerModel);
                                }
                            }

                            break;

                        case AoeMoveEdit:
                            // The selection is passed on only while the panel is visible and not
                            // being removed; the modified event is raised either way.
                            if (this.Visible && !this.WhileRemoving)
                            {
                                this.InvokeSelectionChanged();
                            }

                            this.InvokeModified(new SfcLevelTwoEventArgs());
                            break;
                    }
                }
            }

            base.WndProc(ref m);
        }

        /// <summary>
        /// Both the properties and the type name must be non-empty; otherwise the control is set to
        /// blanks, which clears the previous selection's properties.
        /// </summary>
        private void UpdateGraphicProperties()
        {
            string properties = this.InnerEditor.GetProperties();
            string typeName = this.InnerEditor.GetTypeName();

            if (this.PropertiesControl != null)
            {
                if (!string.IsNullOrEmpty(properties) && !string.IsNullOrEmpty(typeName))
                {
                    this.PropertiesControl.SetGraphicProperties(typeName, properties);
                }
                else
                {
                    this.PropertiesControl.SetGraphicProperties(string.Empty, string.Empty);
                }
            }
        }

        /// <summary>
        /// Static, so it is shared by every panel: while one SelectVar dialog is open,
        /// ShowVarDialog in any panel returns false.
        /// </summary>
        private static bool enableVarDlg = true;

        public bool ShowVarDialog()
        {
            return this.ShowVarDialog(this.InnerEditor.GetSymbolName());
        }

        /// <summary>
        /// Builds the dialog parameters from the group, a preferred type looked up by the selected
        /// item's type name, the parent handle and the symbol position. It then shows the dialog,
        /// and on success with insertSymbol it inserts the chosen name. Returns false without a
        /// model or while another dialog is open; otherwise it returns the result of SelectVar.
        /// </summary>
        public bool ShowVarDialog(string sSymbol, bool insertSymbol = true, bool createImmediately = false)
        {
            if (this.ProgramModel == null)
            {
                return false;
            }

            var pars = new DBSrv.str_K5DBvsel();
            pars.hParentGroup = this.GroupID;
            pars.hPrefType = DBSrv.FindType(this.DatabaseClient, this.DatabaseProject, this.InnerEditor.GetTypeName());
            pars.hwndParent = this.Handle;

            var pos = this.InnerEditor.GetSymbolPos();
            var p = new POINT();

            // The position packs x into the low 16 bits and y into the next 16; for example
            // 0x00640032 gives x 50 and y 100.
            p.x = pos & 0xffff;
            p.y = ((pos >> 16) & 0xffff);
            pars.ptPos = p;

            pars.dwOptions = createImmediately ? VarDialogCreateImmediately : VarDialogInsertSymbol;

            if (!enableVarDlg)
            {
                return false;
            }

            enableVarDlg = false;
            uint newhType = 0;
            var ok = DBSrv.SelectVar(this.DatabaseClient, this.DatabaseProject, sSymbol, ref pars, ref newhType);

            if (ok)
            {
                if (insertSymbol)
                {
                    // The chosen symbol is read from the database buffer as an ANSI string before
                    // ReleaseSerBuffer, and the pointer is not used after the release.
                    var symbolBuffer = DBSrv.GetSerBuffer(this.DatabaseClient);
                    string selectedSymbol = Marshal.PtrToStringAnsi(symbolBuffer);
                    DBSrv.ReleaseSerBuffer(this.DatabaseClient);

                    this.InnerEditor.InsertSymbol(selectedSymbol);
                }
            }

            enableVarDlg = true;
            return ok;
        }

        /// <summary>
        /// Acts only on function block or subprogram types. SetFB is called with the selected
        /// item's name, id and input and output counts only when the dialog returns OK and the name
        /// differs ignoring case, so picking "ton" for "TON" changes nothing. Returns true only
        /// when the block was replaced.
        /// </summary>
        public bool ShowFBDialog()
        {
            string typeName = this.InnerEditor.GetTypeName();

            if (!ProjectModel.IsFunctionBlockOrSubProgram(typeName))
            {
                return false;
            }

            var dlg = new FunctionBlockSelector(typeName, this.ProjectModel);

            var result = dlg.ShowDialog(this);
            if (result == DialogResult.OK)
            {
                string selectedName = dlg.SelectedName;

                if (string.Compare(typeName, selectedName, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    this.InnerEditor.SetFB(
                        dlg.SelectedItem.Name, 
                        dlg.SelectedItem.ID, 
                        (int)dlg.SelectedItem.InpNum, 
                        (int)dlg.SelectedItem.OutNum, 
                        dlg.SelectedItem.IsFunctionBlock, 
                        dlg.SelectedItem.IsDBObject
                        );
                    return true;
                }
            }

            return false;
        }

        public bool ShowFBCode()
        {
            // The UDFB is looked up by the selected type name across all projects; the command
            // also receives the inner editor. The method returns true only when the command
            // executed.
            var programModel = this.ProjectModel.GetUDFB(this.InnerEditor.GetTypeName(), this.ProgrammingModel.Projects);

            if (programModel != null)
            {
                var command = CommandRepository.Instance.GetCommand(typeof(OpenUDFBProgramEditorIECCommand));

                var parameters = new object[] { this.ProgrammingModel, programModel, this.InnerEditor };

                if (command != null && command.CanExecute(parameters))
                {
                    command.Execute(parameters);
                    return true;
                }
            }

            return false;
        }

        #region Region IContextMenuOwner

        #region Implementation of IContextMenuOwner

        public ICommand ContextMenuCommand
        {
            get; set;
        }

        public ContextMenuStrip ContextMenuObject
        {
            get; set;
        }

        /// <summary>
        /// The selected text is inserted right after context only when it is non-empty, so owner
        /// and point move one position later in the array.
        /// </summary>
        public void ShowContextMenu(Control owner, Point point, object context)
        {
            string selText = this.InnerEditor.GetSelText();
            var parameters = string.IsNullOrEmpty(selText) ? new object[] { this.ContextMenuObject, this.ProgrammingModel, context, owner, point } :
                new object[] { this.ContextMenuObject, this.ProgrammingModel, context, selText, owner, point };
            this.ShowContextMenu(parameters);
        }

        public void ShowContextMenu(Point point, object context)
        {
            string selText = this.InnerEditor.GetSelText();
            var parameters = string.IsNullOrEmpty(selText) ? new object[] { this.ContextMenuObject, this.ProgrammingModel, context, point } :
                new object[] { this.ContextMenuObject, this.ProgrammingModel, context, selText, point };
            this.ShowContextMenu(parameters);
        }

        public void ShowContextMenu(object context)
        {
            string selText = this.InnerEditor.GetSelText();
            var parameters = string.IsNullOrEmpty(selText) ? new object[] { this.ContextMenuObject, this.ProgrammingModel, context } :
                new object[] { this.ContextMenuObject, this.ProgrammingModel, context, selText };
            this.ShowContextMenu(parameters);
        }

        #endregion

        private void ShowContextMenu(object[] parameter)
        {
            // Does nothing when no command exists or CanExecute rejects the parameters.
            if (this.ContextMenuCommand == null || !this.ContextMenuCommand.CanExecute(parameter))
            {
                return;
            }

            this.ContextMenuCommand.Execute(parameter);
        }

        /// <summary>
        /// Requires a program model; the context is refreshed first so the command sees the current
        /// selection, and the menu opens at the screen mouse position.
        /// </summary>
        private void ShowContextMenu()
        {
            if (this.ProgramModel == null)
            {
                return;
            }

            this.UpdateEditorContext();

            this.ShowContextMenu(this, MousePosition, this.ProgramModel);
        }

        #endregion

        #endregion

        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            // The designer components are disposed only on explicit disposal, before the base
            // class releases its own resources.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Wires OnLoad and OnResize, which size the inner editor and finish a load that
        /// OpenProgram put off.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Name = "SfcEditorPanel";
            this.Size = new Size(640, 480);
            this.Load += new EventHandler(this.OnLoad);
            this.Resize += new EventHandler(this.OnResize);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
