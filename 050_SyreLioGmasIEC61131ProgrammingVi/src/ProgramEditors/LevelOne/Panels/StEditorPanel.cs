/*
 * Hosts a structured-text editing control inside a Windows Forms panel and ties it to the program
 * and project models. Opening a program loads the inner editor from the program path or from
 * supplied text, refreshes the editor and breakpoint contexts, and sets debug mode according to
 * whether the project application is running. The inner editor reports user actions as WM_COMMAND
 * notifications tagged with window ID 1000. WndProc turns these into selection updates, context
 * menus, variable and FB dialogs, modification events and breakpoint re-synchronisation, and a 100
 * ms dispatcher timer batches selection refreshes. Keyboard shortcuts are handled in
 * OnPreviewKeyDown before a shared key processor gets them, and while debugging, project status
 * events drive the breakpoint and stepping markers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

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
using SyreLio.GmasIEC61131Programming.ViewModel.Commands.Variable;
using SyreLio.GmasIEC61131Programming.ViewModel.Menu;
using SyreLio.GmasIEC61131Programming.ViewModel.Tree;
using SyreLio.GmasIEC61131Programming.Wrappers.K5;
using SyreLio.GmasIEC61131Programming.Wrappers.W5;
using SyreLio.GmasIEC61131Programming.Wrappers.WinAPI;

using Microsoft.Practices.Prism.Logging;

using DebuggingEvent = SyreLio.GmasIEC61131Programming.Model.DebuggingEvent;
using DebuggingParams = SyreLio.GmasIEC61131Programming.Model.DebuggingParams;
using ICommand = System.Windows.Input.ICommand;
using ListBox = System.Windows.Forms.ListBox;
using ProgramLanguage = SyreLio.GmasIEC61131Programming.Model.ProgramLanguage;
using SyreLio.Core.Base.Utils;
using static SyreLio.GmasIEC61131Programming.Wrappers.WinAPI.Types;

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Panels
{
    /// <summary>Represents an ST Editor panel (tab page).</summary>
    public class StEditorPanel : EditorPanel,
        IBaseEditor, IDebuggingPresenter, IPOUEditor, IBreakpointContextProvider, IEditorContextProvider, IEditorContextOwner,
        IContextMenuOwner, IContextMenuPresenter, IModifiable, ILoadLayout, ISfcLevelTwoEditorParamsOwner
    {
        #region Consts

        /// <summary>Window ID for the subclass.</summary>
        private const int WindowID = 1000;

        /// <summary>Window message that gives the focus.</summary>
        private const int WM_SETFOCUS = 7;

        /// <summary>Editor notification: right click.</summary>
        private const uint EN_RIGHT_CLICK = 2;

        /// <summary>Editor notification: timer.</summary>
        private const uint EN_TIMER_CHANGED = 3;

        /// <summary>Editor notification: enter a variable.</summary>
        private const uint EN_ENTER_LEVEL_TWO = 6;

        /// <summary>Editor notification: left double click.</summary>
        private const uint EN_LEFT_DOUBLE_CLICK = 7;

        /// <summary>Editor notification: key up.</summary>
        private const uint EN_KEYUP = 8;

        /// <summary>Editor notification: modified.</summary>
        private const uint EN_MODIFY_CHANGED = 20;

        /// <summary>Type kind of a function block.</summary>
        private const int FunctionBlockTypeKind = 0;

        /// <summary>Options of the keyword list dialog.</summary>
        private const uint KeywordListOptions = 617;

        #endregion

        #region Fields

        /// <summary>
        /// Text supplied through OpenProgram(model, text). OpenProgram() uses it once in place of
        /// loading from the program path, then resets it to empty so a later reopen reads the file
        /// again.
        /// </summary>
        private string initialProgramText;
        /// <summary>
        /// Error that ShowError received before the inner editor existed. ShowInitialPos shows it
        /// after the next successful load and then clears it, so it is shown only once.
        /// </summary>
        private string initialErrorMessage;

        /// <summary>
        /// Set by OpenProgram() when a program model is attached but no inner editor exists yet,
        /// which records that loading was skipped.
        /// </summary>
        private bool needLoadProgram;

        /// <summary>Selection timer.</summary>
        private System.Windows.Threading.DispatcherTimer selectionTimer;

        /// <summary>The weak reference.</summary>
        private WeakReference weakRef;

        /// <summary>
        /// Designer container; Dispose releases it only when it was created and disposing is true.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #endregion

        #region Events

        /// <summary>Selection changed event.</summary>
        public SmartWeakEvent<SelectEditorEventHandler<SelectEditorEventArgs>> SelectionChanged =
            new SmartWeakEvent<SelectEditorEventHandler<SelectEditorEventArgs>>();

        #endregion

        #region Init/term

        /// <summary>Constructs the editor.</summary>
        public StEditorPanel()
        {
            // All setup runs from the constructor, so the context menu, the Modified event and the
            // selection timer exist before any program is opened.
            Initialize();
        }

        /// <summary>Initializes the editor.</summary>
        private void Initialize()
        {
            // Runs first because it wires Resize to OnResize, which keeps the inner editor sized
            // to the client area.
            InitializeComponent();
            InitializeContextMenu();
            InitializeSelection();
        }

        /// <summary>Initializes selection data.</summary>
        private void InitializeSelection()
        {
            // The Modified event is created here, so handlers can only be attached after
            // construction has finished.
            Modified = new SmartWeakEvent<EventHandler>();
            // The 100 ms interval is the debounce window: WndProc starts the timer on the first
            // timer notification and ignores later ones until the tick fires, so a burst of
            // notifications causes only one refresh.
            selectionTimer = new System.Windows.Threading.DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 0, 100) };
            selectionTimer.Tick += OnSelectionTick;
        }

        /// <summary>Initializes a context menu.</summary>
        private void InitializeContextMenu()
        {
            // The menu strip is created once and passed to the context menu command as the first
            // parameter on every show.
            ContextMenuObject = new ContextMenuStrip();
            // The command can be null if the repository has none registered;
            // ShowContextMenu(object[]) checks for this before executing.
            ContextMenuCommand =
                CommandRepository.Instance.GetCommand(typeof(ShowContextMenuStIECCommand));
        }

        #endregion

        #region Title

        /// <summary>Gets the title of the panel.</summary>
        public override string GetTitle()
        {
            // With no editor or no program the title is empty, which keeps tab headers blank while
            // the panel is still being set up.
            if (InnerEditor == null || ProgramModel == null)
            {
                return string.Empty;
            }

            // Only a user-defined FB in debug mode shows instance information, because the same FB
            // code may run under several instances. For example, program Motor with parent Main
            // and instance M1 gives "Motor (<symbol>) [Main/M1]".
            if (InnerEditor.IsDebug())
            {
                if (IsUDFB)
                {
                    string instance = InnerEditor.GetInstance();
                    if (!string.IsNullOrEmpty(instance))
                    {
                        string parent = InnerEditor.GetParent();
                        if (!string.IsNullOrEmpty(parent))
                        {
                            return string.Format("{0} ({1}) [{2}/{3}]", ProgramName,
                                                 ProgramTreeNodeModel.GetLanguageSymbol(ProgramModel), parent, instance);
                        }

                        return string.Format("{0} ({1}) [{2}]", ProgramName,
                                                 ProgramTreeNodeModel.GetLanguageSymbol(ProgramModel), instance);
                    }
                    else
                    {
                        // With no instance chosen, the resource format string is used with the
                        // program name and language symbol as its two arguments.
                        return string.Format(Properties.Resources.StEditorPanel_GetTitle_No_Instance, ProgramName,
                                             ProgramTreeNodeModel.GetLanguageSymbol(ProgramModel));
                    }
                }
                else
                {
                    return string.Format("{0} ({1})", ProgramName, ProgramTreeNodeModel.GetLanguageSymbol(ProgramModel));
                }
            }
            else
            {
                return string.Format("{0} ({1})", ProgramName, ProgramTreeNodeModel.GetLanguageSymbol(ProgramModel));
            }
        }

        #endregion

        #region Editor

        /// <summary>Gets the inner Editor of the panel.</summary>
        protected override Edit GetInnerEditor()
        {
            // Factory override called by the base panel; this panel always works with the extended
            // ST editor, which InnerEditorEx depends on when it casts.
            return new EditStEx();
        }

        /// <summary>Sets the properties of the Editor.</summary>
        private void SetEditorProperties()
        {
            // The numeric setting is passed through to the editor unchanged.
            InnerEditor.SetAutoEdit(60);
            if (GdiOptions.ShowLineNumbersInST)
            {
                InnerEditor.SetInfos(2, new IntPtr(1)); // let STedit control do its own line numbers
            }

            // Both flags are read from the global options each time a program is opened through
            // OpenByProgram, so option changes take effect on the next open.
            InnerEditor.AutoDeclareInst(GdiOptions.AutoDeclareInstance);
            InnerEditor.PromptInstance(GdiOptions.PromptInstance);
        }

        /// <summary>Resizes the Editor of the panel.</summary>
        private void ResizeInnerEditor()
        {
            // Resize events can arrive before the inner editor has been created; they are ignored
            // until it exists.
            if (InnerEditor == null)
            {
                return;
            }

            InnerEditor.MoveWindow(ClientRectangle.Left, ClientRectangle.Top, ClientRectangle.Width, ClientRectangle.Height);
        }

        #endregion

        #region Program

        /// <summary>Opens a program in the panel.</summary>
        /// <param name="model">The project container.</param>
        public void OpenProgram(IProjectContainer model)
        {
            // Debugging is switched off first so that the project status handler is removed and
            // the editor leaves read-only and stepping mode. OpenProgram() then switches it back
            // on if the application is still running.
            if (IsProjectConnected) // disable debugging
            {
                EnableDebugging(false);
            }

            OpenProgram();
        }
        /// <summary>Opens a program in the panel.</summary>
        /// <param name="model">Program model.</param>
        public override void OpenByProgram(IProjectContainer model)
        {
            // Editor properties are applied before loading so the loaded text is shown with the
            // current line-number and auto-declare options.
            SetEditorProperties();
            OpenProgram(model);
        }

        /// <summary>Opens a program in the panel.</summary>
        /// <param name="model">The project container.</param>
        /// <param name="text">The program text.</param>
        public void OpenProgram(IProjectContainer model, string text)
        {
            // The text is stored in a field because OpenProgram() reads it later and clears it
            // after use.
            initialProgramText = text;
            OpenProgram(model);
        }

        /// <summary>Opens a current program in the panel.</summary>
        protected void OpenProgram()
        {
            // Without an editor nothing can be loaded; the flag records whether a program was
            // waiting.
            if (InnerEditor == null)
            {
                needLoadProgram = ProgramModel != null;
                return;
            }

            // Path, ID and parent are given to the editor before Load. CloseProgram clears the
            // project path so that breakpoints are no longer loaded, which shows the editor uses
            // this path.
            InnerEditor.SetProjectPath(ProgramFolder);
            InnerEditor.SetID(ProgramID);
            // Only programs with a nonzero parent ID, that is child programs, get a parent name.
            if (ParentID > 0)
            {
                InnerEditor.SetParent(ParentProgramName);
            }

            if (string.IsNullOrEmpty(initialProgramText))
            {
                // With no supplied text the program file is read from disk.
                InnerEditor.Load(ProgramPath);
            }
            else
            {
                InnerEditor.SetText(initialProgramText);
                initialProgramText = string.Empty;
            }

            // The contexts are rebuilt from the freshly loaded text, so commands and breakpoint
            // toggling see the new caret position rather than the previous program.
            UpdateEditorContext();
            UpdateBreakpointContext();
            ResizeInnerEditor();
            // Shows any error that arrived before the editor was created, once the text it refers
            // to has been loaded.
            ShowInitialPos();
            if (ProjectModel == null)
            {
                return;
            }
            // Debug mode follows the run state of the project application: when it is running,
            // breakpoints and the current stepping location are shown at once.
            var isApplicationRun = ProjectModel.IsProjectApplicationRun;
            EnableDebugging(isApplicationRun);
            if (isApplicationRun)
            {
                ShowBreakpoints();
                ShowStepping();
            }
        }

        /// <summary>Shows the initial position in the Editor.</summary>
        private void ShowInitialPos()
        {
            if (string.IsNullOrEmpty(initialErrorMessage))
            {
                return;
            }

            ShowError(initialErrorMessage);
            initialErrorMessage = string.Empty;
        }

        /// <summary>Saves a opened program.</summary>
        public void SaveProgram()
        {
            // Nothing is written when the program is not modified, and IsModified is false in
            // debug mode, so saving never happens while debugging.
            if (ProgramModel == null || InnerEditor == null || !IsModified)
            {
                return;
            }

            // The read-only attribute is removed first so the editor can overwrite the file.
            FileHelper.RemoveReadOnlyAttribute(ProgramPath);
            InnerEditor.Save(ProgramPath);
            // The model is told about the save after the file is written, and the modified flag is
            // cleared only after both steps.
            ProgramModel.SaveProgram();
            InnerEditor.SetModified(false);

            UpdateEditorContext();
        }

        /// <summary>Closes a opened program.</summary>
        public void CloseProgram()
        {
            if (InnerEditor == null)
            {
                return;
            }

            // The text stays in the editor; only the project path is cleared.
            InnerEditor.SetProjectPath(string.Empty); // better for debugging: doesn`t load breakpoints
        }

        /// <summary>Enables debugging for the panel.</summary>
        /// <param name="enableDebug">Flag to enable debugging.</param>
        public void EnableDebugging(bool enableDebug)
        {
            // All three objects are needed because debug mode touches both the editor and the
            // project's event.
            if (InnerEditor == null || ProgramModel == null || ProjectModel == null)
            {
                return;
            }

            // Only ST programs subscribe to project status events; other languages still get the
            // editor's debug and read-only state set below. Each true call adds the handler and
            // each false call removes it.
            if (ProgramLanguage == ProgramLanguage.ST)
            {
                if (enableDebug)
                {
                    ProjectModel.ProjectStatusEvent += ProjectDebuggingEvent;
                }
                else
                {
                    ProjectModel.ProjectStatusEvent -= ProjectDebuggingEvent;
                }
            }

            InnerEditor.SetDebug(enableDebug);
            // A read-only project keeps the editor read-only in both modes; otherwise the editor
            // is read-only exactly while debugging.
            InnerEditor.SetReadOnly(IsReadOnlyProject ? true : enableDebug);
            // Any stepping marker left from an earlier session is cleared whichever mode is
            // entered.
            InnerEditor.ResetStepPos();
            if (IsUDFB)
            {
                EnableDebuggingUDFB(enableDebug);
            }
            // After debugging ends, stored breakpoints are drawn again so they show even when the
            // project is not connected.
            if (!enableDebug && ProjectModel.Breakpoints != null && ProjectModel.Breakpoints.Count > 0)
            {
                ShowBreakpoints();
            }
            // The tooltip options are chosen by mode, debug tooltips while debugging and edit
            // tooltips otherwise; the existing note says SetInfo also applies the editor infos.
            var tooltipInfos = new W5TooltipInfos(enableDebug ? GdiOptions.TooltipDebug : GdiOptions.TooltipEdit);
            W5TooltipInfos.SetInfo(InnerEditor, tooltipInfos); // include this.SetInfos()
        }

        /// <summary>Enables debugging of FB editor.</summary>
        /// <param name="enableDebug">Flag to enable debugging.</param>
        private void EnableDebuggingUDFB(bool enableDebug)
        {
            if (enableDebug)
            {
                // The instance is chosen in this order: the model's initial instance; otherwise
                // the only collected instance when exactly one exists; otherwise parent and
                // instance are cleared. With two or more candidate instances none is chosen
                // automatically.
                var steppedInstance = ProgramModel.FindInitialInstance();
                if (steppedInstance == null)
                {
                    var udfbInstances = UDFBInstances.CollectInstances(ProgramModel, true);
                    if (udfbInstances != null && udfbInstances.Count == 1)
                    {
                        InnerEditor.SetParent(udfbInstances[0].InstanceParent);
                        InnerEditor.SetInstance(udfbInstances[0].InstanceName);
                    }
                    else
                    {
                        InnerEditor.SetParent(string.Empty);
                        InnerEditor.SetInstance(string.Empty);
                    }
                }
                else
                {
                    InnerEditor.SetParent(steppedInstance.InstanceParent);
                    InnerEditor.SetInstance(steppedInstance.InstanceName);
                }
            }
            else
            {
                InnerEditor.SetParent(string.Empty);
                InnerEditor.SetInstance(string.Empty);
            }
            // Listeners are notified because the panel title from GetTitle depends on the instance
            // and parent just set.
            InvokeModified(EventArgs.Empty);
        }

        /// <summary>Sets the data of the graphic properties for the PLCopen editor.</summary>
        /// <param name="properties">The data.</param>
        public void SetProperties(string properties)
        {
            // Graphic properties are dropped when no editor exists yet.
            if (InnerEditor == null)
            {
                return;
            }
            InnerEditor.SetProperties(properties);
        }

        /// <summary>Shows an error in the panel.</summary>
        /// <param name="error">The error text.</param>
        public void ShowError(string error)
        {
            // Without an editor the error is kept and shown by ShowInitialPos after the next load.
            if (InnerEditor == null)
            {
                initialErrorMessage = error;
                return;
            }

            // The editor window gets WM_SETFOCUS before LocateError, so the located error position
            // is shown in a focused editor.
            CWnd.SendMessage(InnerEditor.Handle, WM_SETFOCUS, IntPtr.Zero, IntPtr.Zero);
            InnerEditor.LocateError(error);
        }

        /// <summary>Shows breakpoints in the panel.</summary>
        public void ShowBreakpoints()
        {
            if (InnerEditor == null)
            {
                return;
            }

            // All markers are cleared first so breakpoints removed from the project disappear. The
            // project check comes after the clear, so a panel without a project ends up with no
            // markers.
            InnerEditor.RemoveAllBkp();
            if (ProjectModel == null)
            {
                return;
            }

            var pbs = GetBreakpoints();
            if (pbs == null)
            {
                return;
            }

            uint type;
            foreach (var kv in pbs)
            {
                // Each entry is drawn active only when the connection has no error and debugging
                // is not being forced to stop; otherwise it is drawn in the disabled variant of
                // the same kind, tracepoint or breakpoint.
                type = ProjectModel.IsProjectConnectionNoError && !ProjectModel.IsForceToStopDebugging ? // allow to disable
                    (kv.Value.IsTracepoint ? (uint)BkpConsts.TCPBT_TRACEPOINT : (uint)BkpConsts.TCPBT_BREAKPOINT) :
                    (kv.Value.IsTracepoint ? (uint)BkpConsts.TCPBT_DISABLED_T : (uint)BkpConsts.TCPBT_DISABLED_B);
                InnerEditor.SetBkpEx(kv.Value.GetBreakpointInfo(false), type);
            }
        }

        /// <summary>Shows stepping in the panel.</summary>
        private void ShowStepping()
        {
            // An empty location means no program is currently stopped, so no stepping marker is
            // drawn.
            var info = ProjectModel.GetSteppingLocation();
            if (string.IsNullOrEmpty(info))
            {
                return;
            }

            // The comparison uses InvariantCulture and is case-sensitive, so the stepping program
            // name must match exactly.
            var steppingProgramName = ProjectModel.GetSteppingProgramName(info);
            if (string.Compare(steppingProgramName, ProgramName, StringComparison.InvariantCulture) != 0)
            {
                return;
            }

            // In SFC level-two editing the marker is drawn only when the edited action has
            // qualifier P1, N or P0, its step is nonzero, the step equals the one encoded in the
            // location, and the qualifier matches.
            if (this.IsSfcLevelTwo())
            {
                if (!this.IsQualifierP1() && !this.IsQualifierN() && !this.IsQualifierP0())
                {
                    return;
                }

                var step = this.GetStep(); // any step
                if (step == 0) // i.e. finishing step
                {
                    return;
                }

                if (step != Breakpoints.GetLevelTwoStepID(info))
                {
                    return;
                }

                if (!this.IsSameQualifier(Breakpoints.GetLevelTwoStepQualifier(info)))
                {
                    return;
                }
            }

            InnerEditor.SetStepPos(info);
        }

        #endregion

        #region Public properties

        /// <summary>Returns true if the panel was modified.</summary>
        public bool IsModified
        {
            // An editor in debug mode is never reported as modified, which is what stops
            // SaveProgram while debugging.
            get { return InnerEditor != null && InnerEditor.IsModified() && !InnerEditor.IsDebug(); }
        }

        /// <summary>Returns true if the panel has a selection.</summary>
        public bool HasSelection
        {
            get { return InnerEditor != null && InnerEditor.HasSelection(); }
        }

        /// <summary>
        /// Raw window handle of the inner editor, or IntPtr.Zero while no editor exists.
        /// </summary>
        public IntPtr InnerHWND
        {
            get
            {
                if (InnerEditor == null)
                {
                    return IntPtr.Zero;
                }
                return InnerEditor.Handle;
            }
        }

        /// <summary>Returns the inner ST Editor.</summary>
        public EditStEx InnerEditorEx
        {
            // Null when the inner editor is some other Edit type; callers such as the Return key
            // handling and InsertStTemplate use the result without checking.
            get { return InnerEditor as EditStEx; }
        }

        /// <summary>Returns the program model.</summary>
        public ProgramModel ProgramModel
        {
            // The cast gives null when the inner model is missing or of another type, and most of
            // the properties below then fall back to empty strings, zero or None.
            get { return InnerModel as ProgramModel; }
        }

        /// <summary>Returns the project model.</summary>
        public ProjectModel ProjectModel
        {
            get
            {
                var program = ProgramModel;
                return program == null ? null : program.Project;
            }
        }

        /// <summary>Returns the DB client.</summary>
        public uint DatabaseClient
        {
            get
            {
                var project = ProjectModel;
                // Zero stands for "no database" when no project is attached; the same holds for
                // DatabaseProject.
                return project != null ? project.DatabaseClient : 0;
            }
        }

        /// <summary>Returns the DB project.</summary>
        public uint DatabaseProject
        {
            get
            {
                var project = ProjectModel;
                return project != null ? project.DatabaseProject : 0;
            }
        }

        /// <summary>Returns true if the project is read_only.</summary>
        public bool IsReadOnlyProject
        {
            get
            {
                // Gives false when no project is attached, so an orphan panel is treated as
                // writable.
                return ProjectModel != null && ProjectModel.ReadOnly;
            }
        }

        /// <summary>Returns true if the project has been connected.</summary>
        public bool IsProjectConnected
        {
            get
            {
                return ProjectModel != null && ProjectModel.IsProjectConnected;
            }
        }
        
        /// <summary>Returns the program path.</summary>
        public string ProgramPath
        {
            get
            {
                var program = ProgramModel;
                return program != null ? program.Path : string.Empty;
            }
        }

        /// <summary>Returns the program name.</summary>
        public string ProgramName
        {
            get
            {
                var program = ProgramModel;
                return program != null ? program.Name : string.Empty;
            }
        }

        /// <summary>Returns the program folder.</summary>
        public string ProgramFolder
        {
            get
            {
                var program = ProgramModel;
                return program != null ? program.Folder : string.Empty;
            }
        }

        /// <summary>Returns the program id.</summary>
        public uint ProgramID
        {
            get
            {
                var program = ProgramModel;
                return program != null ? program.ProgramID : 0;
            }
        }

        /// <summary>Returns the program language.</summary>
        public ProgramLanguage ProgramLanguage
        {
            get
            {
                var program = ProgramModel;
                // ProgramLanguage.None means no program is attached.
                return program != null ? program.ProgramLanguage : ProgramLanguage.None;
            }
        }

        /// <summary>Returns the program group ID.</summary>
        public uint GroupID
        {
            get
            {
                var program = ProgramModel;
                return program != null ? program.GroupID : 0;
            }
        }

        /// <summary>Returns the program parent ID.</summary>
        public uint ParentID
        {
            get
            {
                var program = ProgramModel;
                return program != null ? program.ParentID : 0;
            }
        }

        /// <summary>Returns the program parent name.</summary>
        public string ParentProgramName
        {
            get
            {
                var program = ProgramModel;
                return program != null ? program.ParentProgramName : string.Empty;
            }
        }

        /// <summary>Returns true if the program is a user-defined FB.</summary>
        public bool IsUDFB
        {
            get
            {
                return ProgramModel != null && ProgramModel.IsUDFB();
            }
        }

        /// <summary>Gets or sets a programming tools.</summary>
        public ProgrammingToolsView ProgrammingTools { get; set; }

        /// <summary>Returns the paroperties control.</summary>
        public PropertiesControl PropertiesControl
        {
            get
            {
                var tools = ProgrammingTools;
                return tools != null && tools.ViewModel != null ? tools.ViewModel.Properties : null;
            }
        }

        /// <summary>Returns the dictionary control.</summary>
        public DictionaryControl DictionaryControl
        {
            get
            {
                var tools = ProgrammingTools;
                return tools != null && tools.ViewModel != null ? tools.ViewModel.Dictionary : null;
            }
        }

        /// <summary>Returns the SFC2 program.</summary>
        public SfcLevelTwoProgramModel SfcLevelTwoProgram
        {
            // Non-SFC programs give null. For SFC a new level-two model is built on every access
            // from the program and this panel's level-two parameters.
            get
            {
                if (ProgramLanguage != ProgramLanguage.SFC)
                {
                    return null;
                }

                return SfcLevelTwoProgramModel.MakeSfcLevelTwoProgram(ProgramModel, this);
            }
        }

        /// <summary>Gets the breakpoint context.</summary>
        /// <returns>The breakpoint context.</returns>
        public BreakpointLocation GetBreakpointContext()
        {
            // Returns null when the editor, program or project is missing, or when the caret is on
            // an SFC level-two action that cannot carry breakpoints.
            if (InnerEditor == null)
            {
                return null;
            }
            if (ProgramModel == null || ProjectModel == null)
            {
                return null;
            }

            string element;
            string qualifier;
            ProgramLanguage language;
            // Level-two actions are identified by step and qualifier: step 4 with qualifier N
            // gives element "GS4" and qualifier "N", with the language forced to ST. Ordinary
            // programs use an empty element and qualifier with language None.
            if (this.IsSfcLevelTwo())
            {
                if (!this.IsStep())
                {
                    return null;
                }
                if (!this.IsQualifierP1() && !this.IsQualifierN() && !this.IsQualifierP0())
                {
                    return null;
                }
                language = ProgramLanguage.ST;
                element = string.Format("GS{0}", this.GetStep());
                qualifier = this.GetQualifierName();
            }
            else
            {
                language = ProgramLanguage.None;
                element = string.Empty;
                qualifier = string.Empty;
            }

            // +1: Zero based to one based.
            // NOTE: HiWord for row.
            var caret = (uint)InnerEditor.GetCaret();

            return new BreakpointLocationInTextualEditor(ProgramModel, element, qualifier, language, BitHelper32.HiWord32(caret) + 1);
        }

        /// <summary>Updates the breakpoint context.</summary>
        public void UpdateBreakpointContext()
        {
            // The context is stored on the program model, where the toggle command and context
            // menu read it.
            if (ProgramModel != null)
            {
                ProgramModel.BreakpointContext = GetBreakpointContext();
            }
        }

        /// <summary>
        /// After an edit, re-synchronises the project's stored breakpoints for this program with
        /// the breakpoints the editor holds. It runs only when the editor is modified and the
        /// project already has breakpoints.
        /// </summary>
        private void UpdateBreakpoints()
        {
            if (InnerEditor == null || !InnerEditor.IsModified())
            {
                return;
            }

            if (ProgramModel == null || ProjectModel == null || ProjectModel.Breakpoints == null || ProjectModel.Breakpoints.Count == 0)
            {
                return;
            }

            int removed;
            // Level-two editing removes only the breakpoints of the current step and qualifier;
            // other editing removes all breakpoints of the program.
            if (this.IsSfcLevelTwo())
            {
                var element = string.Format("GS{0}", this.GetStep());
                var qualifier = this.GetQualifierName();
                removed = ProjectModel.RemoveBreakpointsForProgram(ProgramModel, element, qualifier);
            }
            else
            {
                removed = ProjectModel.RemoveBreakpointsForProgram(ProgramModel, true);
            }
            // When nothing was removed the project list already matches, so saving and redrawing
            // are skipped.
            if (removed == 0)
            {
                return;
            }

            var list = InnerEditor.GetBkpList();
            if (!string.IsNullOrEmpty(list))
            {
                // The editor returns a semicolon-separated list; for example "a;b" adds two
                // breakpoints, one for each part.
                var bps = list.Split(';');
                foreach (var bp in bps)
                {
                    ProjectModel.Breakpoints.AddBreakpoint(bp);
                }
            }
            // The rebuilt list is saved for this program and then every program's markers are
            // redrawn.
            ProjectModel.Breakpoints.SaveBreakpoints(ProgramModel);
            ProgrammingModel.FireShowAllProgramBreakpoints(ProgramModel);
        }

        /// <summary>Toggles a breakpoint.</summary>
        private void ToggleBreakpoint()
        {
            // Breakpoints cannot be toggled in a Release configuration or without a project.
            if (ProjectModel == null || ProjectModel.ProjectConfiguration == ProjectConfiguration.Release)
            {
                return;
            }

            // The context is refreshed from the caret first, so the toggle applies to the line the
            // caret is on now.
            UpdateBreakpointContext();
            if (ProgramModel.BreakpointContext == null)
            {
                return;
            }

            var removed = false;
            var pbs = GetBreakpoints();
            if (pbs != null && pbs.Count > 0)
            {
                // Prevent infinite connect and disconnect when the project was not connected and one tries to remove a BP.
                removed = ProjectModel.RemBreakpointEx(ProgramModel.BreakpointContext);
            }
            // When the project is not connected nothing else redraws the markers, so they are
            // redrawn here after a removal.
            if (removed && !ProjectModel.IsProjectConnectionNoError)
            {
                ProgrammingModel.FireShowAllProgramBreakpoints(ProgramModel);
            }

            // Adding happens only when nothing was removed and the location is valid. The add is
            // skipped when the project has no breakpoint list or already holds 16 entries.
            if (!removed && ProgramModel.BreakpointContext.IsValid)
            {
                if (ProjectModel.Breakpoints == null || ProjectModel.Breakpoints.Count == 16) // max number
                {
                    return;
                }
                ProjectModel.AddBreakpoint(Model.BreakpointType.Breakpoint, ProgramModel.BreakpointContext);
                if (!ProjectModel.IsProjectConnectionNoError)
                {
                    ProgrammingModel.FireShowAllProgramBreakpoints(ProgramModel);
                }
            }
            // Runs after both the add and the remove path, so command enablement reflects the new
            // breakpoint set.
            ProgrammingModel.FireUpdateAccessibility();
        }

        /// <summary>
        /// Selects the stored breakpoints that belong to what is being edited: the whole program,
        /// or in level-two mode a single step and qualifier. Returns null for the finishing step
        /// (step 0) and for qualifiers other than P1, N or P0.
        /// </summary>
        private Breakpoints GetBreakpoints()
        {
            if (ProgramModel == null)
            {
                return null;
            }

            if (!this.IsSfcLevelTwo())
            {
                return ProgramModel.SelectBreakpoints();
            }

            var step = this.GetStep();
            if (step == 0) // i.e. finishing step
            {
                return null;
            }

            if (!this.IsQualifierP1() && !this.IsQualifierN() && !this.IsQualifierP0())
            {
                return null;
            }

            return ProgramModel.SelectBreakpoints(string.Format("GS{0}", step), this.GetQualifierName());
        }

        #endregion

        #region IEditorContextProvider Members

        /// <summary>Gets the editor context.</summary>
        /// <returns>The editor context.</returns>
        public IEditorContext EditorContext
        {
            // Null when no program is attached.
            get { return ProgramModel != null ? ProgramModel.EditorContext : null; }
        }

        /// <summary>Updates the editor context.</summary>
        public void UpdateEditorContext()
        {
            if (ProgramModel != null && InnerEditor != null)
            {
                // Rebuilt from the editor's current state each time, so callers must run this
                // after caret or text changes to get fresh values.
                ProgramModel.EditorContext = EditorContextHelper.CreateEditorContext(InnerEditor);
            }
        }

        #endregion

        #region Public events

        /// <summary>
        /// Set when the layout opens this program. The first key-up afterwards clears it instead of
        /// searching the project tree, so restoring a layout does not move the tree selection.
        /// </summary>
        public bool LoadLayout { get; set; }

        /// <summary>Returns the special sfc params.</summary>
        public SfcLevelTwoEditorParams LevelTwoEditorParams { get; set; }

        #endregion

        #region Event handlers

        /// <summary>Handles the resize event.</summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void OnResize(object sender, EventArgs e)
        {
            ResizeInnerEditor();
        }

        /// <summary>Handles the timer event.</summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void OnSelectionTick(object sender, EventArgs e)
        {
            // The timer is stopped first so it fires once for each burst, and WndProc can start it
            // again on the next notification.
            selectionTimer.Stop();
            UpdateGraphicProperties();
            // Graphic properties are refreshed even when hidden, but the selection event only goes
            // out for a visible panel.
            if (Visible)
            {
                InvokeSelectionChanged();
            }
        }

        #endregion

        /// <summary>Invokes a selection changed event.</summary>
        public void InvokeSelectionChanged()
        {
            // No selection change is published while debugging is being forced to stop.
            if (ProjectModel != null && ProjectModel.IsForceToStopDebugging)
            {
                return;
            }

            if (ProgramModel == null)
            {
                return;
            }

            // Both contexts are refreshed before the event is raised, so handlers see the caret
            // position that caused it.
            UpdateEditorContext();
            UpdateBreakpointContext();
            NamedElement model;
            // SFC programs are published as a level-two model built for this panel; other
            // languages publish the program model itself.
            if (ProgramLanguage == ProgramLanguage.SFC)
            {
                model = SfcLevelTwoProgramModel.MakeSfcLevelTwoProgram(ProgramModel, this);
            }
            else
            {
                model = ProgramModel;
            }
            SelectionChanged.Raise(this, new SelectEditorEventArgs(model));
            ProgrammingModel.FireChangeContext(model);
        }

        /// <summary>Invokes a modified event.</summary>
        /// <param name="e">Event arguments.</param>
        /// <param name="modified">Flag whether to set InnerEditor to modified.</param>
        public void InvokeModified(EventArgs e, bool modified)
        {
            // Sets the editor's modified flag before raising the event, so handlers that read
            // IsModified see the new value.
            InnerEditor.SetModified(modified);
            InvokeModified(e);
        }

        #region Project Events

        /// <summary>
        /// Project status handler, subscribed only while an ST program is in debug mode.
        /// </summary>
        private void ProjectDebuggingEvent(ProjectModel sender, uint comStatus, uint appStatus, DebuggingParams dbgParams)
        {
            // Project events can arrive on another thread; Invoke re-enters this method
            // synchronously on the UI thread before any editor call is made.
            if (InvokeRequired)
            {
                ProjectEventHandler handler = ProjectDebuggingEvent;
                Invoke(handler, sender, comStatus, appStatus, dbgParams);
                return;
            }
            if (InnerEditor == null || dbgParams == null)
            {
                return;
            }
            switch (dbgParams.DebuggingEvent)
            {
                // Markers are removed directly for delete-all. A single deletion redraws the whole
                // set through ShowBreakpoints, which also applies the active or disabled state.
                case DebuggingEvent.DelAllBreakpoints:
                    InnerEditor.RemoveAllBkp();
                    break;
                case DebuggingEvent.DelBreakpoint:
                    ShowBreakpoints();
                    break;
                case DebuggingEvent.SetBreakpoint:
                    // New breakpoints and stepping positions are applied only when the program
                    // name in the event matches this panel, ignoring case.
                    if (ProgramModel != null && string.Compare(ProgramName, dbgParams.GetSteppingProgramName(), StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        InnerEditor.SetBkpEx(dbgParams.DebuggingData, (uint)(dbgParams.IsTracepoint ? BkpConsts.TCPBT_TRACEPOINT : BkpConsts.TCPBT_BREAKPOINT));
                    }
                    break;
                case DebuggingEvent.SetStepPos:
                    if (ProgramModel != null && string.Compare(ProgramName, dbgParams.GetSteppingProgramName(), StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // For a user-defined FB the stepped instance is taken from the event and
                        // the title is refreshed before the stepping marker moves.
                        if (IsUDFB && dbgParams.CanGetSteppingInstance)
                        {
                            InnerEditor.SetParent(dbgParams.GetSteppingInstanceParent());
                            InnerEditor.SetInstance(dbgParams.GetSteppingInstanceName());
                            InvokeModified(EventArgs.Empty);
                        }
                        InnerEditor.SetStepPos(dbgParams.DebuggingData);
                    }
                    break;
                case DebuggingEvent.ResetStepPos:
                    InnerEditor.ResetStepPos();
                    break;
            }
        }

        #endregion

        #region Keydown
        /// <summary>Raises the PreviewKeyDown event.</summary>
        /// <param name="e">Event arguments.</param>
        protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
        {
            // Keys are ignored until an editor exists. The checks below run in a fixed order, and
            // most of them return as soon as a shortcut matches.
            if (InnerEditor == null)
            {
                return;
            }

            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.Z)
            {
                if (InnerEditor.CanUndo())
                {
                    InnerEditor.Undo();
                }
                return;
            }

            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.Y)
            {
                if (InnerEditor.CanRedo())
                {
                    InnerEditor.Redo();
                }
                return;
            }

            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.C ||
                e.Modifiers == Keys.Control && e.KeyCode == Keys.Insert)
            {
                if (InnerEditor.CanCopy())
                {
                    InnerEditor.Copy();
                }
                return;
            }

            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.V ||
                e.Modifiers == Keys.Shift && e.KeyCode == Keys.Insert)
            {
                if (InnerEditor.CanPaste())
                {
                    InnerEditor.Paste();
                }
                return;
            }

            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.X ||
                e.Modifiers == Keys.Shift && e.KeyCode == Keys.Delete)
            {
                if (InnerEditor.CanCut())
                {
                    InnerEditor.Cut();
                }
                return;
            }
            // Ctrl+D copies and pastes, which puts a copy of the selection at the caret; it is
            // enabled only when CanCut allows it.
            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.D)
            {
                if (InnerEditor.CanCut())
                {
                    InnerEditor.Copy();
                    InnerEditor.Paste();
                }
                return;
            }

            // Ctrl+F returns only when the find command ran; otherwise the key continues to the
            // later handlers.
            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.F && ProcessFindKey())
            {
                return;
            }

            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.A)
            {
                if (InnerEditor.CanSelectAll())
                {
                    InnerEditor.SelectAll();
                }
                return;
            }

            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.S)
            {
                if (InnerEditor.CanSave())
                {
                    // In SFC level-two editing Ctrl+S raises a SaveLevelTwo event for the owner to
                    // handle instead of writing the program file.
                    if (this.IsSfcLevelTwo())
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

            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.Space)
            {
                InnerEditor.AutoComplete();
                return;
            }

            if (e.Modifiers == Keys.Shift && e.KeyCode == Keys.Space)
            {
                ProgrammingModel.FireShowFBInfo(GetFBItem());
                return;
            }

            // Ctrl+F12 is tested before the plain F12 check, because that check ignores modifiers
            // and would catch Ctrl+F12 too.
            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.F12)
            {
                var model = GetVariable();
                if (model != null)
                {
                    ProgrammingModel.FireSelectVariable(model);
                }
                return;
            }

            if (e.KeyCode == Keys.F12)
            {
                // Plain F12 first tries to open the FB's code; only when that fails does it select
                // the variable under the caret.
                if (!ShowFBCode())
                {
                    var model = GetVariable();
                    if (model != null)
                    {
                        ProgrammingModel.FireSelectVariable(model);
                    }
                }
                return;
            }

            if (e.KeyCode == Keys.F2)
            {
                var variable = GetVariable();
                if (variable != null)
                {
                    // F2 renames the variable under the caret through the rename command, with the
                    // programming model and variable as the parameter.
                    var command = CommandRepository.Instance.GetCommand(typeof(RenameVariablePropertiesIECCommand));
                    if (command != null)
                    {
                        var parameter = new object[] { ProgrammingModel, variable };
                        if (command.CanExecute(parameter))
                        {
                            command.Execute(parameter);
                        }
                    }
                }
                return;
            }

            if (e.KeyCode == Keys.F9)
            {
                ToggleBreakpoint();
                return;
            }

            // Shift+9 shows FB information, the same as Shift+Space.
            if (e.Modifiers == Keys.Shift && e.KeyCode == Keys.D9)
            {
                ProgrammingModel.FireShowFBInfo(GetFBItem());
                return;
            }

            // On Return, FB input text is inserted first if available. In level-two editing a
            // variable dialog is shown for each unknown name; otherwise an ST template is
            // inserted. After the dialogs the key is not consumed and goes on to the later checks.
            if (e.KeyCode == Keys.Return && InnerEditor.CanInsertText())
            {
                var inputs = new InputsFB(InnerEditorEx, ProjectModel, true);
                if (inputs.CanInsertText(InnerEditorEx))
                {
                    inputs.InsertText(InnerEditorEx);
                    return;
                }

                if (this.IsSfcLevelTwo())
                {
                    List<string> unknownVars;
                    string symbol, template;
                    if (UnknownVariables(out unknownVars))
                    {
                        foreach (var unknownVar in unknownVars)
                        {
                            ShowVarDialog(unknownVar, false, true);
                        }
                    }
                    else if (GetStTemplate(out symbol, out template))
                    {
                        InsertStTemplate(symbol, template);
                        return;
                    }
                }
            }

            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.OemQuestion)
            {
                if (InnerEditor.CanInsertComment())
                {
                    InnerEditor.InsertComment();
                }
                return;
            }

            // Keys not handled above go to the shared processor, and then to the base class if it
            // does not handle them either.
            if (CmdKeyProcessor.DefaultKeyProcess(ProgrammingModel, e))
            {
                return;
            }

            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Opens find-and-replace, passing the text under the caret or the selection as a third
        /// parameter when there is any. Returns false when the command is missing or cannot run.
        /// </summary>
        public bool ProcessFindKey()
        {
            var command = CommandRepository.Instance.GetCommand(typeof(FindAndReplaceIECCommand));
            if (command != null)
            {
                var selection = InnerEditor != null ? InnerEditor.GetTextForFinding() : string.Empty;
                var parameter = string.IsNullOrEmpty(selection) ?
                    new object[] { ProgrammingModel, ProgramModel } : new object[] { ProgrammingModel, ProgramModel, selection };
                if (command.CanExecute(parameter))
                {
                    command.Execute(parameter);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The symbol under the caret is looked up in this order: local variables of the program,
        /// then globals, then retained variables; the scope string names the group. It returns null
        /// when none match.
        /// </summary>
        public VariableModel GetVariable()
        {
            var symbol = InnerEditor.GetSymbolName();
            if (string.IsNullOrEmpty(symbol))
            {
                return null;
            }
            if (ProjectModel.FindVariable(symbol, ProgramName) != 0)
            {
                return new VariableModel(symbol, ProgramName, ProjectModel);
            }

            if (ProjectModel.IsGlobalVariable(symbol))
            {
                return new VariableModel(symbol, "(Global)", ProjectModel);
            }
            if (ProjectModel.IsRetainVariable(symbol))
            {
                return new VariableModel(symbol, "(Retain)", ProjectModel);
            }
            return null;
        }

        #endregion

        /// <summary>
        /// Collects names on the caret's line that are not numbers, reserved words or variables of
        /// this POU. Only text after the last ';' or ')' is examined; for example "done; a, 2.5"
        /// yields ["a"], while a line ending in ';' yields none.
        /// </summary>
        public bool UnknownVariables(out List<string> vars)
        {
            vars = new List<string>(); // default value

            uint caretX, caretY;
            EditorContextHelper.GetCaretXY(InnerEditor, out caretX, out caretY);
            // A caret at column 0 gives false; this also guarantees that caretX - 1 below is a
            // valid index.
            if (caretX == 0)
            {
                return false;
            }
            var line = EditorContextHelper.GetEditorLine(InnerEditor, caretY + 1); // Edit control is 1-based
            if (string.IsNullOrEmpty(line))
            {
                return false;
            }
            // With the caret inside a word (letters or digits on both sides) the line is cut at
            // the next space, comma, semicolon or parenthesis; otherwise it is cut at the caret.
            // If no delimiter follows, the line is kept whole.
            if (caretX < line.Length - 1) // caret is inside line
            {
                var s = (int)caretX;
                if (char.IsLetterOrDigit(line[(int)caretX - 1]) &&
                    char.IsLetterOrDigit(line[(int)caretX]))
                {
                    s = line.IndexOfAny(new[] { ' ', ',', ';', ')' }, (int)caretX);
                }
                if (s != -1)
                {
                    line = line.Substring(0, s);
                }
            }

            if (string.IsNullOrEmpty(line))
            {
                return false;
            }
            line = line.Trim();
            if (string.IsNullOrEmpty(line))
            {
                return false;
            }

            var index = line.LastIndexOfAny(new[] { ';', ')' });
            if (index != -1)
            {
                // A statement that already ends with ';' or ')' is complete, so nothing is
                // reported.
                if (index == line.Length - 1)
                {
                    return false;
                }

                line = line.Substring(index + 1);
                if (string.IsNullOrEmpty(line))
                {
                    return false;
                }
                line = line.Trim();
                if (string.IsNullOrEmpty(line))
                {
                    return false;
                }
            }

            // Commas become spaces so argument lists split into separate tokens; the resulting
            // empty tokens are skipped in the loop.
            line = line.Replace(',', ' ');
            line = line.Trim(); // do not remove ';'
            if (string.IsNullOrEmpty(line))
            {
                return false;
            }
            var pouVars = ProjectModel.GetVariablesInfoEx(ProgramModel.Name, true, true);
            var splitLine = line.Split(' ');
            string splitItem;
            int ii;
            double dd;
            foreach (var item in splitLine)
            {
                splitItem = item.Trim();
                if (string.IsNullOrWhiteSpace(splitItem))
                {
                    continue;
                }

                // A token is reported only if it parses as neither integer nor double, is not a
                // reserved word, and is not a key in the POU variable map. Duplicates are added
                // only once.
                if (!int.TryParse(splitItem, out ii) && !double.TryParse(splitItem, out dd) &&
                    !CmpHelper.IsReservedWord(splitItem) && (pouVars == null || !pouVars.ContainsKey(splitItem)))
                {
                    if (!vars.Contains(splitItem))
                    {
                        vars.Add(splitItem);
                    }
                }
            }
            return vars.Count > 0;
        }
        /// <summary>
        /// True when a template exists for the symbol under the caret and the template's closing
        /// part does not already appear after the symbol on this line. If the closing part occurs
        /// later on the line, the statement is treated as complete.
        /// </summary>
        public bool GetStTemplate(out string symbol, out string template)
        {
            symbol = InnerEditor.GetSymbolName();
            template = CmpHelper.GetStTemplate(symbol);
            if (string.IsNullOrWhiteSpace(template))
            {
                return false;
            }
            var otherPart = CmpHelper.GetStTemplateSecondPart(symbol);
            var line = EditorContextHelper.GetEditorLine(InnerEditor);
            var otherPartIndex = line.LastIndexOf(otherPart, StringComparison.InvariantCultureIgnoreCase);
            var symbolIndex = line.LastIndexOf(symbol, StringComparison.InvariantCultureIgnoreCase); // symbol can be empty
            return otherPartIndex == -1 || otherPartIndex < symbolIndex;
        }

        /// <summary>
        /// Replaces the symbol at the caret with the template, then moves the caret to one column
        /// past its earlier column on the same line.
        /// </summary>
        public void InsertStTemplate(string symbol, string template)
        {
            uint caretX, caretY;
            InnerEditorEx.GetCaretXY(out caretX, out caretY);
            InnerEditorEx.InsertTextInsteadOf((int)caretX, (int)caretY, template, symbol);
            InnerEditorEx.GotoXY(caretX + 1, caretY);
        }

        /// <summary>Processes messages.</summary>
        /// <param name="m">Window message.</param>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == (int)MessageBase.WM_COMMAND)
            {
                // In WM_COMMAND the low word holds the control ID and the high word the
                // notification code. For example wParam 0x000803E8 gives low 1000 and high 8, a
                // key-up from the inner editor.
                var msg = (uint)(int)m.WParam;
                var low = msg & 0xFFFF;
                var high = msg >> 16;
                if (low == WindowID)
                {
                    switch (high)
                    {
                        // Key-up refreshes the selection and, for ST with the option on, selects
                        // the program in the project tree. The first key-up after a layout load
                        // only clears the LoadLayout flag.
                        case EN_KEYUP:
                            InvokeSelectionChanged();
                            if (ProgramLanguage == ProgramLanguage.ST && GdiOptions.FindPouInTheTree)
                            {
                                if (LoadLayout)
                                {
                                    LoadLayout = false; // program was entered last time
                                }
                                else
                                {
                                    ProgrammingModel.FireFindPouInTheTree(InnerModel);
                                }
                            }
                            break;
                        case EN_RIGHT_CLICK:
                            ShowContextMenu();
                            break;
                        case EN_TIMER_CHANGED:
                            if (!selectionTimer.IsEnabled)
                            {
                                selectionTimer.Start();
                            }
                            break;
                        case EN_ENTER_LEVEL_TWO:
                            ShowVarDialog();
                            break;
                        // A Ctrl double-click that opens FB code returns without calling
                        // base.WndProc. Otherwise, or when no code opens, the FB selection dialog
                        // is shown.
                        case EN_LEFT_DOUBLE_CLICK:
                            if ((ModifierKeys & Keys.Control) == Keys.Control)
                            {
                                if (ShowFBCode())
                                {
                                    return;
                                }
                            }
                            ShowFBDialog();
                            break;
                        case EN_MODIFY_CHANGED:
                            // Selection events are skipped while the panel is hidden or being
                            // removed, but the modified event and the breakpoint re-sync run for
                            // every modification.
                            if (Visible)
                            {
                                if (!WhileRemoving)
                                {
                                    InvokeSelectionChanged();
                                }
                            }
                            InvokeModified(EventArgs.Empty);
                            UpdateBreakpoints();
                            break;
                    }
                }
            }

            base.WndProc(ref m);
        }

        /// <summary>Updates the graphic properties.</summary>
        private void UpdateGraphicProperties()
        {
            // Properties are sent only when both the properties and the FB type name under the
            // caret are non-empty; otherwise the properties control is cleared. Nothing happens
            // when no properties control exists.
            var properties = InnerEditor.GetProperties();
            var program = InnerEditorEx.GetTypeName(FunctionBlockTypeKind);
            if (PropertiesControl != null)
            {
                if (!string.IsNullOrEmpty(properties) && !string.IsNullOrEmpty(program))
                {
                    PropertiesControl.SetGraphicProperties(program, properties);
                }
                else
                {
                    PropertiesControl.SetGraphicProperties(string.Empty, string.Empty);
                }
            }
        }

        /// <summary>Show Create variable dialog.</summary>
        /// <returns>True if variable was created and selected.</returns>
        public bool ShowVarDialog()
        {
            // Uses the symbol under the caret and inserts the chosen variable into the text.
            return ShowVarDialog(InnerEditor.GetSymbolName(), true, false);
        }

        /// <summary>Show Create variable dialog.</summary>
        /// <returns>True if variable was created and selected.</returns>
        public bool ShowVarDialog(string sSymbol, bool insertSymbol = true, bool createImmediately = false)
        {
            if (ProgramModel == null)
            {
                return false;
            }

            // The dialog structure carries the program group, the preferred type looked up from
            // the type name at the caret, this panel as parent window, and the screen position of
            // the symbol.
            DBSrv.str_K5DBvsel vsel;
            vsel.hParentGroup = GroupID;
            vsel.hPrefType = DBSrv.FindType(DatabaseClient, DatabaseProject, InnerEditor.GetTypeName());
            vsel.hwndParent = Handle;
            var sPos = InnerEditor.GetSymbolPos();
            POINT point;
            // The position packs x in the low 16 bits and y in the next 16: 0x00200010 gives x 16,
            // y 32.
            point.x = sPos & 0xFFFF;
            point.y = (sPos >> 16) & 0xFFFF;
            vsel.ptPos = point;
            vsel.dwOptions = createImmediately ? (uint)203 : 75;
            // The static flag is shared by every panel, so while one variable dialog is open any
            // further request returns false at once.
            if (!enableVarDlg)
            {
                return false;
            }
            enableVarDlg = false;
            uint varId = 0;
            var result = DBSrv.SelectVar(DatabaseClient, DatabaseProject, sSymbol, ref vsel, ref varId);
            if (result)
            {
                if (insertSymbol)
                {
                    // The serialized buffer is copied into a managed string before it is released,
                    // and that string is inserted as the symbol.
                    var asmBuf = DBSrv.GetSerBuffer(DatabaseClient);
                    var asm = Marshal.PtrToStringAnsi(asmBuf);
                    DBSrv.ReleaseSerBuffer(DatabaseClient);
                    InnerEditor.InsertSymbol(asm);
                }
            }

            // The flag is reset whatever the dialog returned, so a later call can open it again.
            enableVarDlg = true;
            return result;
        }
        
        /// <summary>Shows FB dialog.</summary>
        /// <returns>True if the FB has been changed.</returns>
        public bool ShowFBDialog()
        {
            // Only function block or subprogram types under the caret open the selector.
            var fbType = InnerEditor.GetTypeName();
            if (!ProjectModel.IsFunctionBlockOrSubProgram(fbType))
            {
                return false;
            }

            var fbe = new FunctionBlockSelector(fbType, ProjectModel);
            var result = fbe.ShowDialog(this);
            if (result == DialogResult.OK)
            {
                var item = fbe.SelectedName;
                // A replacement is inserted only when the chosen name differs from the current
                // type, ignoring case; picking the same type returns false.
                if (string.Compare(fbType, item, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    InnerEditor.InsertFB(fbe.SelectedItem.Name);
                    return true;
                }
            }
            return false;
        }

        /// <summary>Shows F12 code dialog.</summary>
        /// <returns>True if the FB program is shown.</returns>
        public bool ShowFBCode()
        {
            // The user-defined FB is searched in all projects of the programming model. The inner
            // editor goes with the command so the FB editor opens in the context of this editor.
            var fbModel = ProjectModel.GetUDFB(InnerEditor.GetTypeName(), ProgrammingModel.Projects);
            if (fbModel != null)
            {
                var command = CommandRepository.Instance.GetCommand(typeof(OpenUDFBProgramEditorIECCommand));
                var parameter = new object[] { ProgrammingModel, fbModel, InnerEditor };
                if (command != null && command.CanExecute(parameter))
                {
                    command.Execute(parameter);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Shows the keyword list next to the symbol and inserts the chosen text unless the editor
        /// is in debug mode or the result is empty.
        /// </summary>
        public void ShowListKeywordsDialog()
        {
            if (InnerEditor == null)
            {
                return;
            }

            // Same position packing as in ShowVarDialog: x in the low 16 bits, y in the next 16.
            var lPos = InnerEditor.GetSymbolPos();
            POINT point;
            point.x = lPos & 0xFFFF;
            point.y = (lPos >> 16) & 0xFFFF;
            uint varId = 0;
            DBSrv.str_K5DBvsel vsel = new DBSrv.str_K5DBvsel()
            {
                hwndParent = Handle,
                ptPos = point,
                dwOptions = KeywordListOptions
            };

            if (!DBSrv.SelectVar(DatabaseClient, DatabaseProject, "\r\n#ST#", ref vsel, ref varId))
            {
                return;
            }
            var asmBuf = DBSrv.GetSerBuffer(DatabaseClient);
            var asm = Marshal.PtrToStringAnsi(asmBuf);
            DBSrv.ReleaseSerBuffer(DatabaseClient);
            if (!InnerEditor.IsDebug() && !string.IsNullOrEmpty(asm))
            {
                InnerEditor.InsertSymbol(asm);
            }
        }

        /// <summary>Gets the symbol info under the cursor for symbol tooltip.</summary>
        /// <param name="needBuildInfo">The flag wether to get info for building tooltips.</param>
        /// <returns>The symbol info.</returns>
        public string GetSymbolInfo(bool needBuildInfo = false)
        {
            if (ProjectModel == null || InnerEditor == null)
            {
                return string.Empty;
            }

            // The text is chosen in this order: an FB type at the caret (with its instance when
            // there is one), then a known variable at the caret, then the selected text as an FB
            // or a variable. For example instance T1 of a known FB gives "T1 : <FB info>".
            var variables = ProjectModel.GetVariablesInfoEx(ProgramModel.Name, true, true);
            var fbName = InnerEditor.GetTypeName();
            var rightSymbol = InnerEditor.GetSymbolName();
            if (!string.IsNullOrEmpty(fbName)) // Symbol: ; | FB: UDFB
            {
                var fbModel = FBUtil.FindFunctionBlock(ProjectModel.FunctionBlocks, fbName);
                if (string.IsNullOrEmpty(rightSymbol))
                {
                    if (fbModel != null) // if FB
                    {
                        return fbModel.GetInfo(needBuildInfo, true);
                    }
                    // An FB type that is not among the project's function blocks is shown by its
                    // name only.
                    return fbName;
                }
                return string.Format("{0} : {1}", rightSymbol, fbModel != null ? fbModel.GetInfo(needBuildInfo, true) : fbName);
            }
            if (!string.IsNullOrEmpty(rightSymbol)) // variable in ST/SFC editor
            {
                // A symbol that is not a variable of this POU gives empty text; selected text is
                // then not tried.
                if (variables == null || variables.Count == 0 || !variables.ContainsKey(rightSymbol))
                {
                    return string.Empty;
                }
                return string.Format("{0} : {1}", rightSymbol, FBItem.GetVarInfo(variables[rightSymbol], needBuildInfo));
            }
            // you can select variables inside editor
            var selText = InnerEditor.GetSelText();
            if (!string.IsNullOrEmpty(selText))
            {
                var fbModel = FBUtil.FindFunctionBlock(ProjectModel.FunctionBlocks, selText);
                if (fbModel != null)
                {
                    return string.Format("{0} : {1}", selText, fbModel.GetInfo(needBuildInfo, true));
                }
                if (variables != null && variables.Count > 0 && variables.ContainsKey(selText))
                {
                    return string.Format("{0} : {1}", selText, FBItem.GetVarInfo(variables[selText], needBuildInfo));
                }
            }
            return string.Empty;
        }

        /// <summary>Returns FB item model.</summary>
        /// <returns>The FB item model.</returns>
        public FBItem GetFBItem()
        {
            // Returns null unless the caret is on a type that is a known function block. The found
            // item gets the instance name and program applied before it is returned.
            var fbType = InnerEditor.GetTypeName();
            if (string.IsNullOrEmpty(fbType))
            {
                return null;
            }

            var item = FBUtil.FindFunctionBlock(ProjectModel.FunctionBlocks, fbType);
            if (item == null)
            {
                return null;
            }

            var instance = InnerEditor.GetSymbolName();
            if (!string.IsNullOrEmpty(fbType))
            {
                item.ApplyInstance(instance, ProgramName);
            }
            return item;
        }

        #region IContextMenuOwner context menus
        /// <summary>Returns the context menu command.</summary>
        public ICommand ContextMenuCommand { get; set; }

        /// <summary>Returns the context menu object.</summary>
        public ContextMenuStrip ContextMenuObject { get; set; }

        /// <summary>Shows a context menu.</summary>
        /// <param name="owner">The menu owner.</param>
        /// <param name="point">The screen point for the menu.</param>
        /// <param name="context">The context menu.</param>
        public void ShowContextMenu(Control owner, Point point, object context)
        {
            // The parameter array is context menu, programming model, context, then the selected
            // text only when there is a selection, then the owner and point; the command handles
            // both lengths.
            object[] parameter;
            var sel = InnerEditor.GetSelText();
            if (string.IsNullOrEmpty(sel))
            {
                parameter = new object[] { ContextMenuObject, ProgrammingModel, context, owner, point };
            }
            else
            {
                parameter = new object[] { ContextMenuObject, ProgrammingModel, context, sel, owner, point };
            }
            ShowContextMenu(parameter);
        }

        /// <summary>
        /// Same layout as the overload above but without an owner control.
        /// </summary>
        public void ShowContextMenu(Point point, object context)
        {
            object[] parameter;
            var sel = InnerEditor.GetSelText();
            if (string.IsNullOrEmpty(sel))
            {
                parameter = new object[] { ContextMenuObject, ProgrammingModel, context, point };
            }
            else
            {
                parameter = new object[] { ContextMenuObject, ProgrammingModel, context, sel, point };
            }
            ShowContextMenu(parameter);
        }

        /// <summary>Shows a context menu.</summary>
        /// <param name="context">The context menu.</param>
        public void ShowContextMenu(object context)
        {
            object[] parameter;
            var sel = InnerEditor.GetSelText();
            if (string.IsNullOrEmpty(sel))
            {
                parameter = new object[] { ContextMenuObject, ProgrammingModel, context };
            }
            else
            {
                parameter = new object[] { ContextMenuObject, ProgrammingModel, context, sel };
            }
            ShowContextMenu(parameter);
        }

        /// <summary>Shows a context menu.</summary>
        /// <param name="parameter">The context menu parameters.</param>
        private void ShowContextMenu(object[] parameter)
        {
            // The menu is skipped when no command was found or the command refuses the parameters.
            if (ContextMenuCommand == null || !ContextMenuCommand.CanExecute(parameter))
            {
                return;
            }

            ContextMenuCommand.Execute(parameter);
        }

        /// <summary>Shows a context menu for the panel.</summary>
        private void ShowContextMenu()
        {
            // Both contexts are refreshed before the menu opens, so its commands act on the
            // current caret. The menu opens at the current mouse position, and SFC programs use
            // the level-two model as context.
            if (ProgramModel == null)
            {
                return;
            }
            UpdateBreakpointContext();
            UpdateEditorContext();
            var point = MousePosition;
            object context;
            if (ProgramLanguage != ProgramLanguage.SFC)
            {
                context = ProgramModel;
            }
            else
            {
                context = SfcLevelTwoProgram;
            }
            ShowContextMenu(this, point, context);
        }
        #endregion

        #region Term

        /// <summary>Releases used resources.</summary>
        /// <param name="disposing">true if managed resources should be disposed.</param>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here; the base class handles the rest.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-style setup; it sets font scaling, an initial 640x480 size and the resize
        /// handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // StEditorPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "StEditorPanel";
            this.Size = new System.Drawing.Size(640, 480);
            this.Resize += new System.EventHandler(this.OnResize);
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Static, so one open variable dialog blocks variable dialogs in every ST panel until it
        /// closes.
        /// </summary>
        private static bool enableVarDlg = true;
    }
}
