/*
 * Hosts a native ladder editor window inside a WinForms panel and keeps it in step with the
 * program and project models. OpenProgram feeds the editor either a file or supplied text. If the
 * editor does not exist yet, the load is deferred to OnLoad. Debug mode subscribes to project
 * status events, makes the editor read-only and syncs breakpoint and step markers. Editor
 * notifications arrive as WM_COMMAND messages with control ID 1000 and are dispatched to menus, a
 * selection debounce timer, dialogs and modification handling. Editor and breakpoint contexts are
 * stored on the program model and refreshed before selection events and menus.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Input;
using SyreLio.Controller.Command;
using SyreLio.Core.Base.Elements;
using SyreLio.GmasIEC61131Programming.Helper;
using SyreLio.GmasIEC61131Programming.Helper.Tools;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Model.Options;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.ContextMenu;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelTwo;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.Tools;
using SyreLio.GmasIEC61131Programming.View.Properties;
using SyreLio.GmasIEC61131Programming.View.TabContainer;
using SyreLio.GmasIEC61131Programming.Wrappers.K5;
using SyreLio.GmasIEC61131Programming.Wrappers.W5;
using SyreLio.GmasIEC61131Programming.Wrappers.WinAPI;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands.Editor;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands.Variable;
using SyreLio.GmasIEC61131Programming.ViewModel.Menu;
using SyreLio.GmasIEC61131Programming.ViewModel.Tree;
using SyreLio.Core.Base.Utils;

#endregion

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Panels
{
    /// <summary>
    /// Every model-derived property below reads through InnerModel cast to ProgramModel. With no
    /// program attached, they all fall back to empty strings, zero, None, false or null.
    /// </summary>
    public class LdEditorPanel : EditorPanel, IBaseEditor, IDebuggingPresenter, IPOUEditor, IBreakpointContextProvider, IEditorContextProvider, IEditorContextOwner, IContextMenuOwner, IContextMenuPresenter, IModifiable, ILoadLayout, ISfcLevelTwoEditorParamsOwner
    {
        /// <summary>
        /// Control ID carried in the native editor's WM_COMMAND notifications; WndProc ignores
        /// commands with any other ID. OpenProgram also passes it to Thread.Sleep, giving a 1000 ms
        /// delay before showing a pending error.
        /// </summary>
        private const int WindowID = 1000;
        /// <summary>
        /// Text to load instead of the program file. OpenProgram(model, text) sets it, and it is
        /// cleared after one use so later opens read ProgramPath again.
        /// </summary>
        private string initialProgramText;
        /// <summary>
        /// Error kept by ShowError while no inner editor exists. OpenProgram shows it once the
        /// editor has loaded and then clears it.
        /// </summary>
        private string initialErrorMessage;
        /// <summary>
        /// Set when OpenProgram runs before the inner editor exists while a program is attached.
        /// OnLoad then repeats the open once.
        /// </summary>
        private bool needLoadProgram;
        /// <summary>
        /// Debounces left-click notifications: clicks arriving within one 100 ms interval yield a
        /// single properties update and selection event.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer selectionTimer;
        private WeakReference weakRef;
        private IContainer components;
        /// <summary>
        /// Static, so it is shared by every panel. It is false while a ShowVarDialog selection is
        /// running, which makes any further ShowVarDialog call from any panel return false.
        /// </summary>
        private static bool enableVarDlg = true;

        /// <summary>
        /// Raised by InvokeSelectionChanged with the program model, or for SFC with the level-two
        /// model built from this panel.
        /// </summary>
        public SmartWeakEvent<SelectEditorEventHandler<SelectEditorEventArgs>> SelectionChanged = new SmartWeakEvent<SelectEditorEventHandler<SelectEditorEventArgs>>();
        
        public LdEditorPanel()
        {
            // Builds layout, context menu and the selection timer in that order; the program is
            // opened later through OpenProgram.
            Initialize();
        }

        private void Initialize()
        {
            InitializeComponent();
            InitializeContextMenu();
            InitializeSelection();
        }

        private void InitializeContextMenu()
        {
            ContextMenuObject = new System.Windows.Forms.ContextMenuStrip();
            // ShowContextMenu(object[]) executes this command. If the repository yields null,
            // every context menu request does nothing.
            ContextMenuCommand = CommandRepository.Instance.GetCommand(typeof(ShowContextMenuLdIECCommand));
        }

        private void InitializeSelection()
        {
            // Gives the inherited Modified event a fresh instance before the timer and any editor
            // notification exist.
            Modified = new Helper.Tools.SmartWeakEvent<EventHandler>();

            this.selectionTimer = new System.Windows.Threading.DispatcherTimer
            {
                Interval = new TimeSpan(0, 0, 0, 0, 100)
            };

            // OnSelectionTick stops the timer on its first tick, so the timer works as a one-shot
            // delay restarted by the next click.
            this.selectionTimer.Tick += OnSelectionTick;
        }

        /// <summary>
        /// Builds the caption as program name plus language symbol. Only a UDFB in debug mode adds
        /// its instance: a UDFB named MOTOR with parent MAIN and instance M1 gives 'MOTOR (sym)
        /// [MAIN/M1]', and without a parent 'MOTOR (sym) [M1]'. With no instance a resource format
        /// string is used instead. Without editor or program the title is empty.
        /// </summary>
        public override string GetTitle()
        {
            if (InnerEditor == null || ProgramModel == null) return string.Empty;

            if (InnerEditor.IsDebug())
            {
                if (IsUDFB)
                {
                    string instance = InnerEditor.GetInstance();

                    if (!string.IsNullOrEmpty(instance))
                    {
                        string parent = InnerEditor.GetParent();

                        return !string.IsNullOrEmpty(parent) ?
                            string.Format("{0} ({1}) [{2}/{3}]", ProgramName, ProgramTreeNodeModel.GetLanguageSymbol(ProgramModel), parent, instance) :
                            string.Format("{0} ({1}) [{2}]", ProgramName, ProgramTreeNodeModel.GetLanguageSymbol(ProgramModel), instance);
                    }
                    return string.Format(Properties.Resources.LdEditorPanel_GetTitle_No_Instance, ProgramName, ProgramTreeNodeModel.GetLanguageSymbol(ProgramModel));
                }

                return string.Format("{0} ({1})", ProgramName, ProgramTreeNodeModel.GetLanguageSymbol(ProgramModel));
            }

            return string.Format("{0} ({1})", ProgramName, ProgramTreeNodeModel.GetLanguageSymbol(ProgramModel));
        }

        /// <summary>
        /// Stretches the native editor window over the whole client area. It runs on load, on every
        /// resize and after a program is opened.
        /// </summary>
        private void ResizeInnerEditor()
        {
            if (InnerEditor == null) return;

            InnerEditor.MoveWindow(ClientRectangle.Left, ClientRectangle.Top, ClientRectangle.Width, ClientRectangle.Height);
        }

        /// <summary>
        /// Supplies the ladder editor implementation that becomes InnerEditor.
        /// </summary>
        protected override Edit GetInnerEditor()
        {
            return new EditLdEx();
        }

        public override void OpenByProgram(IProjectContainer component)
        {
            // Editor options from GdiOptions are applied before the program is loaded, so they
            // already hold for the opened content.
            InnerEditor.SetAutoEdit(60);
            InnerEditor.AutoDeclareInst(Model.Options.GdiOptions.AutoDeclareInstance);
            InnerEditor.PromptInstance(Model.Options.GdiOptions.PromptInstance);

            OpenProgram(component);
        }

        /// <summary>
        /// When the project is connected, debugging is first switched off: this removes the status
        /// subscription for LD and resets step position and read-only state. The load then runs,
        /// and it re-enables debugging if the application is running.
        /// </summary>
        public void OpenProgram(IProjectContainer model)
        {
            if (IsProjectConnected) EnableDebugging(false);
            OpenProgram();
        }

        /// <summary>
        /// Stores the text so the following load uses it instead of reading the file.
        /// </summary>
        public void OpenProgram(IProjectContainer model, string text)
        {
            this.initialProgramText = text;
            OpenProgram(model);
        }

        /// <summary>
        /// Central load routine. If the inner editor has not been created yet, it only records that
        /// a load is pending (when a program exists) and returns; OnLoad later calls it again.
        /// </summary>
        protected void OpenProgram()
        {
            if (InnerEditor == null)
            {
                needLoadProgram = (ProgramModel != null);
                return;
            }

            // The editor receives the project folder, program ID and, for a child program
            // (ParentID > 0), the parent name before its content is loaded.
            InnerEditor.SetProjectPath(ProgramFolder);

            InnerEditor.SetID(ProgramID);
            if (ParentID > 0) InnerEditor.SetParent(ParentProgramName);

            // Text passed to OpenProgram(model, text) takes priority over the file and is consumed
            // once; otherwise ProgramPath is loaded.
            if (string.IsNullOrEmpty(this.initialProgramText))
            {
                InnerEditor.Load(ProgramPath);
            }
            else
            {
                InnerEditor.SetText(this.initialProgramText);
                this.initialProgramText = string.Empty;
            }

            InnerEditor.SetGrid(Model.Options.GdiOptions.ShowGrid);

            // Contexts are rebuilt from the freshly loaded content so commands and menus see the
            // new program, not the previous one.
            UpdateEditorContext();
            UpdateBreakpointContext();

            ResizeInnerEditor();
            Select();

            if (!string.IsNullOrEmpty(this.initialErrorMessage))
            {
                // A pending error is shown on a task after a sleep of WindowID (1000)
                // milliseconds, and is then cleared.
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    System.Threading.Thread.Sleep(WindowID);
                    ShowError(this.initialErrorMessage);
                    this.initialErrorMessage = string.Empty;
                });
            }

            if (ProjectModel == null)
            {
                return;
            }

            // Debug mode follows whether the project application is running. In that case
            // breakpoints and the current stepping position are drawn right away.
            bool enableDebug = ProjectModel.IsProjectApplicationRun;
            EnableDebugging(enableDebug);
            if (enableDebug)
            {
                ShowBreakpoints();
                ShowStepping();
            }
        }
        
        public void SaveProgram()
        {
            // if model doesn't exist or modified flag is down - normal exit
            if (ProgramModel == null || InnerEditor == null || !IsModified) return;

            // The read-only attribute is removed first so the write to ProgramPath can proceed.
            // After that, the model saves, the modified flag is cleared and the editor context is
            // rebuilt.
            FileHelper.RemoveReadOnlyAttribute(ProgramPath);
            InnerEditor.Save(ProgramPath); 

            ProgramModel.SaveProgram();
            InnerEditor.SetModified(false);
            UpdateEditorContext();
        }

        /// <summary>
        /// Detaches the editor by clearing its project path; the content is not saved here.
        /// </summary>
        public void CloseProgram()
        {
            if (InnerEditor == null) return;
            InnerEditor.SetProjectPath(string.Empty);
        }

        /// <summary>
        /// Toggles debug mode. For LD programs it adds or removes the status event handler. The
        /// editor is read-only while debugging or for a read-only project, and any step marker is
        /// reset. For a UDFB the displayed instance is chosen or cleared.
        /// </summary>
        public void EnableDebugging(bool enableDebug)
        {
            if (InnerEditor == null || ProgramModel == null || ProjectModel == null)
            {
                return;
            }

            if (ProgramLanguage == ProgramLanguage.LD)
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
            InnerEditor.SetReadOnly(enableDebug || IsReadOnlyProject ? true : false);

            InnerEditor.ResetStepPos();

            if (IsUDFB)
            {
                EnableDebuggingUDFB(enableDebug);
            }

            // if debug mode is off the need to show breakpoints directly
            if (!enableDebug && ProjectModel.Breakpoints != null && ProjectModel.Breakpoints.Count > 0)
            {
                ShowBreakpoints();
            }

            // Tooltip content switches between the debug and edit option sets from GdiOptions.
            W5TooltipInfos infos = new W5TooltipInfos(enableDebug ? Model.Options.GdiOptions.TooltipDebug : Model.Options.GdiOptions.TooltipEdit);
            W5TooltipInfos.SetInfo(InnerEditor, infos);
        }

        /// <summary>
        /// Chooses the instance a UDFB shows while debugging: the model's initial instance if one
        /// exists, else the only one found by CollectInstances. With zero or several instances,
        /// parent and instance are cleared, so GetTitle uses the no-instance format. Leaving debug
        /// clears both. InvokeModified is raised in every case.
        /// </summary>
        private void EnableDebuggingUDFB(bool enableDebug)
        {
            if (enableDebug)
            {
                UDFBInstanceModel model = ProgramModel.FindInitialInstance();
                if (model == null)
                {
                    UDFBInstances instances = UDFBInstances.CollectInstances(this.ProgramModel, true);
                    if (instances != null && instances.Count == 1)
                    {
                        InnerEditor.SetParent(instances[0].InstanceParent);
                        InnerEditor.SetInstance(instances[0].InstanceName);
                    }
                    else
                    {
                        InnerEditor.SetParent(string.Empty);
                        InnerEditor.SetInstance(string.Empty);
                    }
                }
                else
                {
                    InnerEditor.SetParent(model.InstanceParent);
                    InnerEditor.SetInstance(model.InstanceName);
                }
            }
            else
            {
                InnerEditor.SetParent(string.Empty);
                InnerEditor.SetInstance(string.Empty);
            }
            InvokeModified(EventArgs.Empty);
        }

        public void SetProperties(string properties)
        {
            // Ignored while no inner editor exists; otherwise the string goes to the editor
            // unchanged.
            if (InnerEditor == null)
            {
                return;
            }

            InnerEditor.SetProperties(properties);
        }

        public void ShowError(string error)
        {
            // Called before the editor exists, the error is stored and OpenProgram shows it after
            // loading.
            if (InnerEditor == null)
            {
                this.initialErrorMessage = error;
                return;
            }
            
            // WM_SETFOCUS is sent to the inner editor window before locating the error.
            CWnd.SendMessage(InnerEditor.Handle, CWnd.WM_SETFOCUS, (IntPtr)0, (IntPtr)0);
            InnerEditor.LocateError(error);
        }
        
        /// <summary>
        /// Redraws breakpoint markers from the project model. All markers are removed first, even
        /// when no program or breakpoints apply, so no stale markers remain.
        /// </summary>
        public void ShowBreakpoints()
        {
            if (InnerEditor == null)
            {
                return;
            }

            InnerEditor.RemoveAllBkp();

            if (ProgramModel == null || ProjectModel == null)
            {
                return;
            }

            Breakpoints breakpoints = GetBreakpoints();
            if (breakpoints == null)
            {
                return;
            }

            uint bkpType;
            foreach (KeyValuePair<uint, BreakpointModel> pair in breakpoints)
            {
                // Marker type: with an error-free connection that is not being force-stopped, a
                // tracepoint gets 3 and a breakpoint 1; otherwise they get 4 and 2.
                bkpType = (ProjectModel.IsProjectConnectionNoError && !ProjectModel.IsForceToStopDebugging)
                    ? (pair.Value.IsTracepoint ? 3u : 1u)
                    : (pair.Value.IsTracepoint ? 4u : 2u);
                InnerEditor.SetBkpEx(pair.Value.GetBreakpointInfo(false), bkpType);
            }
        }

        /// <summary>
        /// Places the step marker only when the project's stepping location belongs to this
        /// program. For an SFC level-two view, the view's qualifier must be P1, N or P0 and must
        /// match the location, and its step must be non-zero and equal the location's step.
        /// OpenProgram calls it only after checking ProjectModel.
        /// </summary>
        private void ShowStepping()
        {
            string steppingLocation = ProjectModel.GetSteppingLocation();
            if (string.IsNullOrEmpty(steppingLocation))
            {
                return;
            }

            string steppingProgram = ProjectModel.GetSteppingProgramName(steppingLocation);
            // InvariantCulture comparison, so names differing only in case do not match here.
            if (string.Compare(steppingProgram, ProgramName, StringComparison.InvariantCulture) != 0)
            {
                return;
            }

            if (SfcLevelTwoHelper.IsSfcLevelTwo(this))
            {
                if (!SfcLevelTwoHelper.IsQualifierP1(this) && !SfcLevelTwoHelper.IsQualifierN(this) && !SfcLevelTwoHelper.IsQualifierP0(this))
                {
                    return;
                }

                int step = SfcLevelTwoHelper.GetStep(this);
                // A step number of 0 ends here without drawing anything.
                if (step == 0)
                {
                    return;
                }

                if (step != Breakpoints.GetLevelTwoStepID(steppingLocation))
                {
                    return;
                }

                if (!SfcLevelTwoHelper.IsSameQualifier(this, Breakpoints.GetLevelTwoStepQualifier(steppingLocation)))
                {
                    return;
                }
            }

            InnerEditor.SetStepPos(steppingLocation);
        }

        #region Properties

        /// <summary>
        /// Get a value indicating what this editor was modified
        /// </summary>
        public bool IsModified
        {
            // Reports false in debug mode even if the content changed, which also keeps
            // SaveProgram from writing.
            get { return InnerEditor != null && InnerEditor.IsModified() && !InnerEditor.IsDebug(); }
        }


        /// <summary>
        /// Get a value indicating what something was selected in this editor
        /// </summary>
        public bool HasSelection
        {
            get { return InnerEditor != null && InnerEditor.HasSelection(); }
        }

        /// <summary>
        /// Get a window handle to internal editor (that is valid when the form and need not for assigned to parent form)
        /// </summary>
        public IntPtr InnerHWND
        {
            get { return InnerEditor != null ? InnerEditor.Handle : IntPtr.Zero; }
        }

        public ProgramModel ProgramModel
        {
            // Every program-derived property below goes through this cast, so any InnerModel that
            // is not a ProgramModel behaves like no program.
            get { return InnerModel as ProgramModel; }
        }

        public ProjectModel ProjectModel
        {
            get { return ProgramModel != null ? ProgramModel.Project : null; }
        }

        public uint DatabaseClient
        {
            get { return ProjectModel != null ? ProjectModel.DatabaseClient : 0; }
        }

        public uint DatabaseProject
        {
            get { return ProjectModel != null ? ProjectModel.DatabaseProject : 0; }
        }

        public bool IsReadOnlyProject
        {
            get { return ProjectModel != null && ProjectModel.ReadOnly; }
        }

        public bool IsProjectConnected
        {
            get { return ProjectModel != null && ProjectModel.IsProjectConnected; }
        }

        public string ProgramPath
        {
            get { return ProgramModel != null ? ProgramModel.Path : string.Empty; }
        }

        public string ProgramFolder
        {
            get { return ProgramModel != null ? ProgramModel.Folder : string.Empty; }
        }

        public string ProgramName
        {
            get { return ProgramModel != null ? ProgramModel.Name : string.Empty; }
        }

        public uint ProgramID
        {
            get { return ProgramModel != null ? ProgramModel.ProgramID : 0; }
        }

        public ProgramLanguage ProgramLanguage
        {
            // None when no program is attached; EnableDebugging only manages the status
            // subscription for LD.
            get { return ProgramModel != null ? ProgramModel.ProgramLanguage : ProgramLanguage.None; }
        }

        public uint GroupID
        {
            get { return ProgramModel != null ? ProgramModel.GroupID : 0; }
        }

        public uint ParentID
        {
            get { return ProgramModel != null ? ProgramModel.ParentID : 0; }
        }

        public string ParentProgramName
        {
            get { return ProgramModel != null ? ProgramModel.ParentProgramName : string.Empty; }
        }

        public bool IsUDFB
        {
            get { return ProgramModel != null && ProgramModel.IsUDFB(); }
        }
        #endregion

        #region Tools Properties

        /// <summary>
        /// Set from outside; PropertiesControl and DictionaryControl stay null until both this view
        /// and its ViewModel exist.
        /// </summary>
        public ProgrammingToolsView ProgrammingTools { get; set; }

        public PropertiesControl PropertiesControl
        {
            get 
            {
                ProgrammingToolsView view = ProgrammingTools;
                if (view != null && view.ViewModel != null)
                {
                    return view.ViewModel.Properties;
                }
                return null;
            }
        }

        public DictionaryControl DictionaryControl
        {
            get
            {
                ProgrammingToolsView view = ProgrammingTools;
                if (view != null && view.ViewModel != null)
                {
                    return view.ViewModel.Dictionary;
                }
                return null;
            }
        }

        #endregion

        #region SFC Level Two Properties

        public SfcLevelTwoProgramModel SfcLevelTwoProgram
        {
            get
            {
                // A new level-two model is built on every read; null for any language other than
                // SFC.
                return this.ProgramLanguage != ProgramLanguage.SFC ? null : SfcLevelTwoProgramModel.MakeSfcLevelTwoProgram(this.ProgramModel, this);
            }
        }
        #endregion
        #region Breakpoints Methods
        
        /// <summary>
        /// Describes the caret position as a breakpoint location. In an SFC level-two view only a
        /// step whose qualifier is P1, N or P0 qualifies; it is tagged LD with step 'GS' plus the
        /// step number and the qualifier name. Other programs use None with empty step and
        /// qualifier.
        /// </summary>
        public BreakpointLocation GetBreakpointContext()
        {
            if (InnerEditor == null)
            {
                return null;
            }

            if (ProgramModel == null || ProjectModel == null) return null;

            string step;
            string qualifier;
            ProgramLanguage progLang;

            if (SfcLevelTwoHelper.IsSfcLevelTwo(this))
            {
                if (!SfcLevelTwoHelper.IsStep(this)) return null;
                if (!SfcLevelTwoHelper.IsQualifierP1(this) && !SfcLevelTwoHelper.IsQualifierN(this) &&
                    !SfcLevelTwoHelper.IsQualifierP0(this)) return null;
                
                progLang = ProgramLanguage.LD;
                step = string.Format("GS{0}", SfcLevelTwoHelper.GetStep(this));
                qualifier = SfcLevelTwoHelper.GetQualifierName(this);
            }
            else
            {
                progLang = ProgramLanguage.None;
                step = string.Empty;
                qualifier = string.Empty;
            }

            // The caret value packs two 16-bit halves: the low word is used as left, the high word
            // as top. For example, 0x00050003 gives left 3 and top 5.
            int lparam = InnerEditor.GetCaret();

            uint left = BitHelper32.LoWord32((uint)lparam);
            uint top = BitHelper32.HiWord32((uint)lparam);

            return (new BreakpointLocationInGraphicalEditor(ProgramModel, step, qualifier, progLang, left, top));
        }

        public void UpdateBreakpointContext()
        {
            // Stored on the program model, where ToggleBreakpoint and the context menu command
            // read it.
            if(ProgramModel != null) ProgramModel.BreakpointContext = GetBreakpointContext();
        }

        /// <summary>
        /// After an edit, rebuilds this program's project breakpoints from the editor. Entries for
        /// the program, or for the current level-two step and qualifier, are removed. Only if some
        /// were removed is the editor's list added back, saved and broadcast. If nothing was
        /// removed, the project list stays as it was.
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

            int count;

            if (SfcLevelTwoHelper.IsSfcLevelTwo(this))
            {
                string step = string.Format("GS{0}", SfcLevelTwoHelper.GetStep(this));
                string qualifier = SfcLevelTwoHelper.GetQualifierName(this);
                count = ProjectModel.RemoveBreakpointsForProgram(this.ProgramModel, step, qualifier);
            }
            else
            {
                count = ProjectModel.RemoveBreakpointsForProgram(this.ProgramModel, true);
            }

            if (count == 0)
            {
                return;
            }

            string bkpList = InnerEditor.GetBkpList();
            if (!string.IsNullOrEmpty(bkpList))
            {
                // The list is separated by ';': 'a;b' leads to two AddBreakpoint calls, and an
                // empty segment is passed on as an empty string.
                string[] bkpListArray = bkpList.Split(';');
                foreach (string s in bkpListArray)
                {
                    ProjectModel.Breakpoints.AddBreakpoint(s);
                }
            }

            ProjectModel.Breakpoints.SaveBreakpoints(this.ProgramModel);
            ProgrammingModel.FireShowAllProgramBreakpoints(ProgramModel);
        }

        /// <summary>
        /// F9 handler; does nothing without a project or in the Release configuration. It refreshes
        /// the context, tries to remove a breakpoint there, and adds one only if nothing was
        /// removed and the location is valid. Without an error-free connection the markers are
        /// redrawn directly rather than through status events.
        /// </summary>
        private void ToggleBreakpoint()
        {
            if (ProjectModel == null || ProjectModel.ProjectConfiguration == ProjectConfiguration.Release)
            {
                return;
            }

            UpdateBreakpointContext();
            // ProgramModel is non-null here because ProjectModel is read through it.
            if (ProgramModel.BreakpointContext == null)
            {
                return;
            }

            bool res = false;
            Breakpoints breakpoints = GetBreakpoints();
            if (breakpoints != null && breakpoints.Count > 0)
            {
                res = ProjectModel.RemBreakpointEx(ProgramModel.BreakpointContext);
            }

            if (res && !ProjectModel.IsProjectConnectionNoError)
            {
                ProgrammingModel.FireShowAllProgramBreakpoints(ProgramModel);
            }

            if (!res && ProgramModel.BreakpointContext.IsValid)
            {
                // At 16 project breakpoints, or with no list, nothing is added and accessibility
                // is not refreshed.
                if (ProjectModel.Breakpoints == null || ProjectModel.Breakpoints.Count == 16)
                {
                    return;
                }
                ProjectModel.AddBreakpoint(BreakpointType.Breakpoint, ProgramModel.BreakpointContext);

                if (!ProjectModel.IsProjectConnectionNoError)
                {
                    ProgrammingModel.FireShowAllProgramBreakpoints(ProgramModel);
                }
            }

            // Reached on every path except the early returns above.
            ProgrammingModel.FireUpdateAccessibility();
        }

        /// <summary>
        /// Selects breakpoints for this view: the whole program normally, or only those of the
        /// current level-two step ('GS' + number) and qualifier. Returns null for step 0 or a
        /// qualifier other than P1, N or P0.
        /// </summary>
        private Breakpoints GetBreakpoints()
        {
            if (ProgramModel == null)
            {
                return null;
            }

            if (!SfcLevelTwoHelper.IsSfcLevelTwo(this))
            {
                return ProgramModel.SelectBreakpoints();
            }

            int step = SfcLevelTwoHelper.GetStep(this);
            if (step == 0)
            {
                return null;
            }

            if (!SfcLevelTwoHelper.IsQualifierP1(this) && !SfcLevelTwoHelper.IsQualifierN(this) && !SfcLevelTwoHelper.IsQualifierP0(this))
            {
                return null;
            }

            return ProgramModel.SelectBreakpoints(string.Format("GS{0}", step), SfcLevelTwoHelper.GetQualifierName(this));
        }

        #endregion

        #region Editor Context Methods

        public IEditorContext EditorContext
        {
            get { return ProgramModel != null ? ProgramModel.EditorContext : null; }
        }

        public void UpdateEditorContext()
        {
            // Snapshots the editor state into the program model; it runs after load and save, on
            // selection and before context menus.
            if (ProgramModel != null && InnerEditor != null)
            {
                ProgramModel.EditorContext = EditorContextHelper.CreateEditorContext(InnerEditor);
            }
        }

        #endregion

        /// <summary>
        /// While true, the next tree-sync notification (code 8) clears it instead of locating the
        /// POU in the tree.
        /// </summary>
        public bool LoadLayout { get; set; }

        public SfcLevelTwoEditorParams LevelTwoEditorParams { get; set; }
        /// <summary>
        /// Preview keys processing for this control
        /// </summary>
        /// <param name="e"></param>
        /// <remarks>
        /// Many keys for this control - was redefined default processing by control panel processing;
        /// in main form processing of keys begins since child panel and than passes to parent control;
        /// if key will be processed - it will be stopper and not processed in parent controls
        /// </remarks>
        protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
        {
            // Without an editor no key is handled, and base processing is skipped too.
            if (InnerEditor == null) return;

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

            // && binds tighter than ||, so Ctrl+C and Ctrl+Insert are tested as separate pairs;
            // both copy.
            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.C || e.Modifiers == Keys.Control && e.KeyCode == Keys.Insert)
            {
                if (InnerEditor.CanCopy())
                {
                    InnerEditor.Copy();
                }
                return;
            }

            // Ctrl+V and Shift+Insert both paste; the key is consumed even when pasting is not
            // possible.
            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.V || e.Modifiers == Keys.Shift && e.KeyCode == Keys.Insert)
            {
                if (InnerEditor.CanPaste())
                {
                    InnerEditor.Paste();
                }
                return;
            }

            // Ctrl+X and Shift+Delete both cut.
            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.X || e.Modifiers == Keys.Shift && e.KeyCode == Keys.Delete)
            {
                if (InnerEditor.CanCut())
                {
                    InnerEditor.Cut();
                }
                return;
            }

            // Ctrl+D duplicates the selection by copying and pasting it, done only when the editor
            // reports that cutting is possible.
            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.D)
            {
                if (InnerEditor.CanCut())
                {
                    InnerEditor.Copy();
                    InnerEditor.Paste();
                }
                return;
            }

            // If the find command cannot run, Ctrl+F falls through to the remaining checks and
            // default processing.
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

            // In a level-two SFC view, saving is left to handlers of the SaveLevelTwo event;
            // otherwise the program is saved directly.
            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.S)
            {
                if (InnerEditor.CanSave())
                {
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

            // Ctrl+Space opens the code of a user function block under the caret, else the block
            // selection dialog.
            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.Space)
            {
                if (!ShowFBCode())
                {
                    ShowFBDialog();
                }
                return;
            }

            if (e.Modifiers == Keys.Shift && e.KeyCode == Keys.Space)
            {
                ProgrammingModel.FireShowFBInfo(GetFBItem());
                return;
            }

            // Must come before the plain F12 test, which ignores modifiers.
            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.F12)
            {
                VariableModel model = GetVariable();
                if (model != null)
                {
                    ProgrammingModel.FireSelectVariable(model);
                }
                return;
            }

            // F12 with any modifiers other than Control opens user block code, or else selects the
            // variable.
            if (e.KeyCode == Keys.F12)
            {
                if (!ShowFBCode())
                {
                    VariableModel model = GetVariable();
                    if (model != null)
                    {
                        ProgrammingModel.FireSelectVariable(model);
                    }
                }
                return;
            }

            // F2 also ignores modifiers; the rename command gets the programming model and the
            // variable.
            if (e.KeyCode == Keys.F2)
            {
                VariableModel model = GetVariable();
                if (model != null)
                {
                    ICommand command = CommandRepository.Instance.GetCommand(typeof(RenameVariablePropertiesIECCommand));
                    if (command != null)
                    {
                        object[] parameter = new object[] { ProgrammingModel, model };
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

            // Remaining keys go to the shared processor; base handling runs only when it declines
            // the key.
            if (CmdKeyProcessor.DefaultKeyProcess(ProgrammingModel, e)) return;
            base.OnPreviewKeyDown(e);
        }

        private bool ProcessFindKey()
        {
            ICommand command = CommandRepository.Instance.GetCommand(typeof(FindAndReplaceIECCommand));
            if (command != null)
            {
                // Text under the caret, if any, is passed as a third parameter to the find
                // command.
                string textForFinding = InnerEditor != null ? InnerEditor.GetTextForFinding() : string.Empty;
                object[] parameter = string.IsNullOrEmpty(textForFinding) ? new object[] { ProgrammingModel, ProgramModel } : new object[] { ProgrammingModel, ProgramModel, textForFinding };
                if (command.CanExecute(parameter))
                {
                    command.Execute(parameter);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Get a variable of the current cursor position
        /// </summary>
        /// <returns></returns>
        public VariableModel GetVariable()
        {
            // Lookup order: a variable of this program first, then a global, then a retain
            // variable. The owner name is the program name or the literals '(Global)' and
            // '(Retain)'. Null when no symbol is under the caret or none matches.
            string varName = InnerEditor.GetSymbolName();

            if (string.IsNullOrEmpty(varName))
                return null;

            uint id = ProjectModel.FindVariable(varName, ProgramName);
            if (id != 0)
                return new VariableModel(varName, ProgramName, ProjectModel);

            if (ProjectModel.IsGlobalVariable(varName))
                return new VariableModel(varName, "(Global)", ProjectModel);

            if (ProjectModel.IsRetainVariable(varName))
                return new VariableModel(varName, "(Retain)", ProjectModel);

            return null;
        }

        /// <summary>
        /// Returns the first non-empty value of type name, symbol name and selected text,
        /// upper-cased with invariant culture; e.g. symbol motor_on with no type gives 'MOTOR_ON'.
        /// Falls back to the program's language symbol.
        /// </summary>
        public string GetSymbol()
        {
            string typeName = InnerEditor.GetTypeName();
            if (!string.IsNullOrEmpty(typeName))
                return typeName.ToUpperInvariant();

            string symbol = InnerEditor.GetSymbolName();
            if (!string.IsNullOrEmpty(symbol))
                return symbol.ToUpperInvariant();

            string selectedText = InnerEditor.GetSelText();
            if (!string.IsNullOrEmpty(selectedText))
                return selectedText.ToUpperInvariant();

            return ProgramTreeNodeModel.GetLanguageSymbol(ProgramModel);
        }
        
        #region Event handling

        private void OnLoad(object sender, EventArgs e)
        {
            // Sizing always runs; the deferred load runs once, and the flag is cleared afterwards.
            ResizeInnerEditor();
            if (!needLoadProgram) return;
            OpenProgram();
            needLoadProgram = false;
        }

        private void OnResize(object sender, EventArgs e)
        {
            ResizeInnerEditor();
        }

        private void OnSelectionTick(object sender, EventArgs e)
        {
            // Stopping first means one burst of clicks leads to one update; the selection event is
            // skipped while the panel is hidden.
            this.selectionTimer.Stop();

            UpdateGraphicProperties();

            if (Visible) InvokeSelectionChanged();
        }

        /// <summary>
        /// Refreshes both contexts, then publishes the model, using the level-two model for SFC, to
        /// the local event and to the programming model. Nothing happens during a forced debug stop
        /// or without a program.
        /// </summary>
        public void InvokeSelectionChanged()
        {
            if (ProjectModel != null && ProjectModel.IsForceToStopDebugging)
            {
                // useless to try update properties in case the target disconnect while the client connected
                return;
            }

            if (ProgramModel == null) return;

            UpdateEditorContext();
            UpdateBreakpointContext();

            NamedElement editorModel;
            if (ProgramLanguage == ProgramLanguage.SFC)
            {
                editorModel = SfcLevelTwoProgramModel.MakeSfcLevelTwoProgram(ProgramModel, this);
            }
            else
            {
                editorModel = ProgramModel;
            }

            this.SelectionChanged.Raise(this, new SelectEditorEventArgs(editorModel));
            ProgrammingModel.FireChangeContext(editorModel);
        }

        public void InvokeModified(EventArgs e, bool modified)
        {
            // The editor's flag is set before the event so handlers reading IsModified see the new
            // value.
            InnerEditor.SetModified(modified);
            InvokeModified(e);
        }

        private void ProjectDebuggingEvent(ProjectModel sender, uint comStatus, uint appStatus, DebuggingParams dbgParams)
        {
            // When called off the UI thread, the handler re-invokes itself synchronously on the UI
            // thread with the same arguments.
            if (this.InvokeRequired)
            {
                ProjectEventHandler handler = ProjectDebuggingEvent;
                Invoke(handler, new object[] { sender, comStatus, appStatus, dbgParams });
                return;
            }

            if (InnerEditor == null || dbgParams == null)
            {
                return;
            }

            switch (dbgParams.DebuggingEvent)
            {
                case DebuggingEvent.DelAllBreakpoints:
                    InnerEditor.RemoveAllBkp();
                    break;

                case DebuggingEvent.DelBreakpoint:
                    ShowBreakpoints();
                    break;

                case DebuggingEvent.SetBreakpoint:
                    // Only breakpoints of this program are drawn, compared ignoring case; the type
                    // is always 3 or 1, as in ShowBreakpoints' connected case.
                    if (ProgramModel != null && string.Compare(this.ProgramName, dbgParams.GetSteppingProgramName(), StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        InnerEditor.SetBkpEx(dbgParams.DebuggingData, (uint)(dbgParams.IsTracepoint ? 3 : 1));
                    }
                    break;

                case DebuggingEvent.SetStepPos:
                    if (ProgramModel != null && string.Compare(this.ProgramName, dbgParams.GetSteppingProgramName(), StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // For a UDFB the displayed parent and instance follow the one being
                        // stepped, and InvokeModified is raised before the step marker moves.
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

        /// <summary>
        /// Decodes editor notifications: the low word of WParam is the control ID, the high word
        /// the notify code. For example, 0x000303E8 gives ID 1000 and code 3, which starts the
        /// selection timer. Every message still reaches base.WndProc, except code 7 with Ctrl held
        /// when user block code opened.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == CWnd.WM_COMMAND && ProgrammingModel != null)
            {
                uint parameter = (uint)(int)m.WParam;
                uint code = parameter & 0xffff;
                uint notifyCode = parameter >> 16;

                if (code == WindowID)
                {
                    switch (notifyCode)
                    {
                        case 2:
                            // show context menu
                            ShowContextMenu();
                            break;

                        case 3:
                            // Left button
                            if (!this.selectionTimer.IsEnabled)
                                this.selectionTimer.Start();
                            break;

                        case 4:
                            // Right button (ignore)
                            break;

                        case 6:
                            // Type name changed
                            ShowVarDialog();
                            break;

                        case 5:
                            // Symbol changed
                            ShowVarDialog();
                            break;

                        case 7:
                            // With Ctrl held, code 7 first tries to open user block code and
                            // returns if it did; otherwise the selection dialog opens.
                            if ((Control.ModifierKeys & Keys.Control) == Keys.Control && ShowFBCode())
                            {
                                return;
                            }
                            ShowFBDialog();
                            break;

                        case 20:
                            // document modified
                            if (Visible && !WhileRemoving)
                            {
                                InvokeSelectionChanged();
                            }
                            InvokeModified(EventArgs.Empty);
                            UpdateBreakpoints();
                            break;

                        case 8: // synchronize with tree
                            InvokeSelectionChanged();

                            // Only for LD with the option enabled; the first sync after LoadLayout
                            // was set only clears the flag.
                            if (ProgramLanguage == ProgramLanguage.LD && GdiOptions.FindPouInTheTree)
                            {
                                if (LoadLayout)
                                {
                                    LoadLayout = false;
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

            base.WndProc(ref m);
        }

        /// <summary>
        /// Update graphic properties
        /// </summary>
        private void UpdateGraphicProperties()
        {
            // Both the properties string and the type name must be non-empty; otherwise the
            // properties view is cleared.
            string sProps = InnerEditor.GetProperties();
            string typeName = InnerEditor.GetTypeName();

            if (PropertiesControl != null)
            {
                if (!string.IsNullOrEmpty(sProps) && !string.IsNullOrEmpty(typeName))
                {
                    PropertiesControl.SetGraphicProperties(typeName, sProps);
                }
                else
                {
                    PropertiesControl.SetGraphicProperties(string.Empty, string.Empty);
                }
            }
        }

        public bool ShowVarDialog()
        {
            // Uses the symbol under the caret and inserts the chosen one.
            return ShowVarDialog(InnerEditor.GetSymbolName(), true);
        }

        /// <summary>
        /// Fills the native selection structure with parent group, preferred type found from the
        /// type name, owner window and position, then runs the dialog. The position packs x in bits
        /// 0–15 and y in bits 16–31; for example, 0x00140032 gives x 50 and y 20. Returns false
        /// without a program or while another dialog is open.
        /// </summary>
        public bool ShowVarDialog(string sSymbol, bool insertSymbol = true, bool createImmediately = false)
        {
            if(ProgramModel == null)
            {
                return false;
            }
            
            DBSrv.str_K5DBvsel vsel;
            vsel.hParentGroup = GroupID;
            vsel.hPrefType = DBSrv.FindType(DatabaseClient, DatabaseProject, InnerEditor.GetTypeName());
            vsel.hwndParent = Handle;

            Types.POINT pt;
            long symbolPos = InnerEditor.GetSymbolPos();

            pt.x = (int)(symbolPos & 0xffff);
            pt.y = (int)((symbolPos >> 16) & 0xffff);
            vsel.ptPos = pt;

            // for ANSI
            vsel.dwOptions = createImmediately ? 0xCBu : 0x4Bu;

            if (!enableVarDlg)
            {
                return false;
            }

            // Cleared before and restored after SelectVar, so any call arriving in between returns
            // false.
            enableVarDlg = false;

            uint hVarML = 0;
            bool ret = DBSrv.SelectVar(DatabaseClient, DatabaseProject, sSymbol, ref vsel, ref hVarML);
            if (ret)
            {
                if (insertSymbol)
                {
                    // The chosen symbol is copied from the database buffer into a managed ANSI
                    // string, and the buffer is released right after.
                    IntPtr ptr = DBSrv.GetSerBuffer(DatabaseClient);

                    string typedSymbol = Marshal.PtrToStringAnsi(ptr);
                    DBSrv.ReleaseSerBuffer(DatabaseClient);

                    InnerEditor.InsertSymbol(typedSymbol);
                }
            }

            enableVarDlg = true;
            return ret;
        }

        public bool ShowFBDialog()
        {
            // Acts only when the type under the caret is a function block or subprogram. The
            // selection replaces it only if the name differs ignoring case, passing name, ID,
            // input and output counts and both flags.
            string curName = InnerEditor.GetTypeName();

            if (!ProjectModel.IsFunctionBlockOrSubProgram(curName))
            {
                return false;
            }

            FunctionBlockSelector frmSelector = new FunctionBlockSelector(curName, ProjectModel);
            DialogResult result = frmSelector.ShowDialog(this);
            if (result == DialogResult.OK)
            {
                string name = frmSelector.SelectedName;
                if (string.Compare(curName, name, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    InnerEditor.SetFB(frmSelector.SelectedItem.Name, frmSelector.SelectedItem.ID, (int)frmSelector.SelectedItem.InpNum, (int)frmSelector.SelectedItem.OutNum, frmSelector.SelectedItem.IsFunctionBlock, frmSelector.SelectedItem.IsDBObject);
                    return true;
                }
            }
            return false;
        }
        
        public bool ShowFBCode()
        {
            // Looks up a user function block for the type under the caret across all loaded
            // projects. Returns true only when the open command ran.
            ProgramModel udfb = ProjectModel.GetUDFB(InnerEditor.GetTypeName(), ProgrammingModel.Projects);
            if (udfb != null)
            {
                ICommand command = CommandRepository.Instance.GetCommand(typeof(OpenUDFBProgramEditorIECCommand));
                object[] parameter = new object[] { ProgrammingModel, udfb, InnerEditor };
                if (command != null && command.CanExecute(parameter))
                {
                    command.Execute(parameter);
                    return true;
                }
            }
            return false;
        }

        public void ShowListKeywordsDialog()
        {
            if (InnerEditor == null || ProgramModel == null)
            {
                return;
            }

            // Same dialog as ShowVarDialog with the fixed option value and the same position
            // packing. The result is always inserted, and the static enableVarDlg guard is not
            // used here.
            string varName = InnerEditor.GetSymbolName();

            DBSrv.str_K5DBvsel vsel;
            vsel.hParentGroup = GroupID;
            vsel.hPrefType = DBSrv.FindType(DatabaseClient, DatabaseProject, InnerEditor.GetTypeName());
            vsel.hwndParent = Handle;

            Types.POINT pt;
            long symbolPos = InnerEditor.GetSymbolPos();

            pt.x = (int)(symbolPos & 0xffff);
            pt.y = (int)((symbolPos >> 16) & 0xffff);
            vsel.ptPos = pt;

            vsel.dwOptions = 0x4B;  // for ANSI

            uint hVarML = 0;
            bool ret = DBSrv.SelectVar(DatabaseClient, DatabaseProject, varName, ref vsel, ref hVarML);
            if (ret)
            {
                IntPtr ptr = DBSrv.GetSerBuffer(DatabaseClient);
                string typedSymbol = Marshal.PtrToStringAnsi(ptr);
                DBSrv.ReleaseSerBuffer(DatabaseClient);

                InnerEditor.InsertSymbol(typedSymbol);
            }
        }
        #region IContextMenuOwner Members

        /// <summary>
        /// Command executed by ShowContextMenu(object[]); assigned in InitializeContextMenu.
        /// </summary>
        public ICommand ContextMenuCommand { get; set; }

        /// <summary>
        /// Context menu object of Windows type - compared with ProgrammingModel.ContextMenu
        /// </summary>
        public System.Windows.Forms.ContextMenuStrip ContextMenuObject { get; set; }

        /// <summary>
        /// Parameter layout for all three overloads: menu, programming model, context, then the
        /// selected text only when some is selected, then owner and point where given.
        /// </summary>
        public void ShowContextMenu(System.Windows.Forms.Control owner, Point point, object context)
        {
            object[] parameter;

            string selText = InnerEditor.GetSelText();
            if (string.IsNullOrEmpty(selText))
            {
                parameter = new object[] { ContextMenuObject, ProgrammingModel, context, owner, point };
            }
            else
            {
                parameter = new object[] { ContextMenuObject, ProgrammingModel, context, selText, owner, point };
            }

            ShowContextMenu(parameter);
        }

        public void ShowContextMenu(Point point, object context)
        {
            object[] parameter;

            string selText = InnerEditor.GetSelText();
            if (string.IsNullOrEmpty(selText))
            {
                parameter = new object[] { ContextMenuObject, ProgrammingModel, context, point };
            }
            else
            {
                parameter = new object[] { ContextMenuObject, ProgrammingModel, context, selText, point };
            }

            ShowContextMenu(parameter);
        }

        public void ShowContextMenu(object context)
        {
            object[] parameter;

            string selText = InnerEditor.GetSelText();
            if (string.IsNullOrEmpty(selText))
            {
                parameter = new object[] { ContextMenuObject, ProgrammingModel, context };
            }
            else
            {
                parameter = new object[] { ContextMenuObject, ProgrammingModel, context, selText };
            }
            ShowContextMenu(parameter);
        }
        #endregion

        private void ShowContextMenu(object[] parameter)
        {
            // Does nothing when no command is set or the command rejects the parameters.
            if (ContextMenuCommand == null || !ContextMenuCommand.CanExecute(parameter))
            {
                return;
            }
            ContextMenuCommand.Execute(parameter);
        }

        private void ShowContextMenu()
        {
            // Native right-click entry (notify code 2): refreshes both contexts, then opens at the
            // mouse position with the level-two model as context for SFC.
            if (ProgramModel == null)
            {
                return;
            }

            UpdateBreakpointContext();
            UpdateEditorContext();

            Point point = Control.MousePosition;
            object context = (ProgramLanguage == ProgramLanguage.SFC) ? SfcLevelTwoProgram : ProgramModel;

            ShowContextMenu(this, point, context);
        }

        /// <summary>
        /// Priority: the type name (prefixed with 'symbol : ' when a symbol exists), then a symbol
        /// found among the program's variables, then selected text as a block or variable. For
        /// example, symbol T1 on type TON gives 'T1 : ' plus TON's info, or 'T1 : TON' if no such
        /// block is known. An unknown symbol returns empty without checking the selection.
        /// </summary>
        public string GetSymbolInfo(bool needBuildInfo = false)
        {
            if (ProjectModel == null || InnerEditor == null)
                return string.Empty;

            Variables vars = ProjectModel.GetVariablesInfoEx(ProgramModel.Name, true, true);
            string typeName = InnerEditor.GetTypeName();
            string symbol = InnerEditor.GetSymbolName();

            if (!string.IsNullOrEmpty(typeName))
            {
                FBItem item = FBUtil.FindFunctionBlock(ProjectModel.FunctionBlocks, typeName);
                if (string.IsNullOrEmpty(symbol))
                {
                    return item == null ? typeName : item.GetInfo(needBuildInfo, true);
                }
                return string.Format("{0} : {1}", symbol, item == null ? typeName : item.GetInfo(needBuildInfo, true));
            }
            
            if (!string.IsNullOrEmpty(symbol))
            {
                if (vars != null && vars.Count != 0 && vars.ContainsKey(symbol))
                {
                    return string.Format("{0} : {1}", symbol, FBItem.GetVarInfo(vars[symbol], needBuildInfo));
                }
                return string.Empty;
            }
            
            string selText = InnerEditor.GetSelText();
            if (!string.IsNullOrEmpty(selText))
            {
                FBItem item = FBUtil.FindFunctionBlock(ProjectModel.FunctionBlocks, selText);
                if (item != null)
                {
                    return string.Format("{0} : {1}", selText, item.GetInfo(needBuildInfo, true));
                }
                if (vars != null && vars.Count > 0 && vars.ContainsKey(selText))
                {
                    return string.Format("{0} : {1}", selText, FBItem.GetVarInfo(vars[selText], needBuildInfo));
                }
            }
            return string.Empty;
        }

        public FBItem GetFBItem()
        {
            // Returns null when there is no type or no matching block. Otherwise the symbol under
            // the caret is applied to the item as its instance name within this program.
            string typeName = InnerEditor.GetTypeName();
            if (string.IsNullOrEmpty(typeName))
            {
                return null;
            }
            
            FBItem item = FBUtil.FindFunctionBlock(ProjectModel.FunctionBlocks, typeName);
            if (item == null)
            {
                return null;
            }

            string instanceName = InnerEditor.GetSymbolName();
            if (!string.IsNullOrEmpty(typeName))
            {
                item.ApplyInstance(instanceName, this.ProgramName);
            }

            return item;
        }

        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here; the rest is left to the base class.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: a 640×480 default size, with Load and Resize wired to OnLoad and
        /// OnResize.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "LdEditorPanel";
            this.Size = new System.Drawing.Size(640, 480);
            this.Load += new System.EventHandler(this.OnLoad);
            this.Resize += new System.EventHandler(this.OnResize);
            this.ResumeLayout(false);
        }
    }
}
