/*
 * Hosts a native FBD drawing editor inside a WinForms panel and ties it to the program, project
 * and debugger models. Opening pushes options and program identity into the inner editor, loads
 * either the file or supplied text, and restores its wire rules from a sidecar file. Saving writes
 * the file back and clears the modified flag. The inner editor reports changes as WM_COMMAND
 * notifications, which WndProc turns into selection, modification, breakpoint and title updates.
 * Project debugging events arrive on other threads and are marshalled back before they touch the
 * editor, and key presses map to editor, breakpoint and dialog actions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Input;
using SyreLio.Controller.Command;
using SyreLio.Core.Base.Elements;
using SyreLio.GmasIEC61131Programming.Helper.Tools;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.ContextMenu;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelTwo;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.Tools;
using SyreLio.GmasIEC61131Programming.View.TabContainer;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands.Editor;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands.Variable;
using SyreLio.GmasIEC61131Programming.ViewModel.Menu;
using SyreLio.GmasIEC61131Programming.ViewModel.Tree;
using SyreLio.GmasIEC61131Programming.Wrappers.K5;
using SyreLio.GmasIEC61131Programming.Wrappers.W5;
using SyreLio.GmasIEC61131Programming.Wrappers.WinAPI;
using GdiOptions = SyreLio.GmasIEC61131Programming.Model.Options.GdiOptions;
using SyreLio.Core.Base.Utils;
using static SyreLio.GmasIEC61131Programming.Wrappers.WinAPI.Types;

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Panels
{
    /// <summary>
    /// Info Fbd Editor panel.
    /// </summary>
    public class FbdEditorPanel : EditorPanel, IBaseEditor, IDebuggingPresenter, IPOUEditor, IBreakpointContextProvider, IEditorContextProvider, IEditorContextOwner,
                                                IContextMenuOwner, IContextMenuPresenter, IModifiable, ILoadLayout, ISfcLevelTwoEditorParamsOwner
    {
        /// <summary>
        /// Control ID that the inner editor's WM_COMMAND notifications carry in their low word;
        /// WndProc ignores any notification with a different ID.
        /// </summary>
        private const int WindowID = 1000;
        /// <summary>
        /// Static, so shared by every panel: it stays false while a variable dialog is open, so a
        /// second request from any panel returns false instead of opening another dialog.
        /// </summary>
        private static bool enableVarDlg = true;
        private static bool insertFBwithVars = true;
        /// <summary>
        /// Text to show instead of loading ProgramPath; OpenProgram uses it once and then resets it
        /// to empty, so later reopenings load from the file.
        /// </summary>
        private string initialProgramText;
        /// <summary>
        /// Error passed to ShowError while no inner editor existed; OpenProgram shows it once the
        /// program is open.
        /// </summary>
        private string initialErrorMessage;
        /// <summary>
        /// Set when OpenProgram runs before the inner editor exists and a program model is present,
        /// marking that the load still has to happen.
        /// </summary>
        private bool needLoadProgram;
        /// <summary>
        /// Holds the answer computed by UpdateIsCheck on the UI thread so IsCheck can return it
        /// after the synchronous Invoke.
        /// </summary>
        private bool isCheck;
        private bool canCheck;

        #region for smartFbdEditor change
        // This delegate enables calls with an FBD mode
        // from a thread other than the one that created the control.
        private delegate void CrossThreadCallbackMode(FBDMode mode);
        /// <summary>
        /// Debounces selection notifications: the first SelChangedF starts it, and the tick stops
        /// it again, so a burst of changes triggers one update.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer selectionTimer;
        #endregion

        private WeakReference weakRef;
        /// <summary>
        /// Container for designer components; Dispose releases it when it is not null.
        /// </summary>
        private IContainer components;
        #region Public fields
        /// <summary>
        /// Event invoked when selection in the FBD editor changed.
        /// </summary>
        public SmartWeakEvent<SelectEditorEventHandler<SelectEditorEventArgs>> SelectionChanged = new SmartWeakEvent<SelectEditorEventHandler<SelectEditorEventArgs>>();
        #endregion

        /// <summary>
        /// Create an instance of the FbdEditorPanel class.
        /// </summary>
        /// <param name="programmingModel">The instance of the programmingModel class.</param>
        public FbdEditorPanel(ProgrammingModel programmingModel) : this()
        {
        }
        /// <summary>
        /// Create an instance of the FbdEditorPanel class.
        /// </summary>
        public FbdEditorPanel()
        {
            // All setup runs here, and the model-taking constructor only chains to this one.
            Initialize();
        }
        /// <summary>
        /// Initializes the FBD editor.
        /// </summary>
        private void Initialize()
        {
            // Component setup comes first because it hooks Resize, which keeps the inner editor
            // sized to the panel.
            InitializeComponent();
            InitializeContextMenu();
            InitializeSelection();
        }
        /// <summary>
        /// Initializes the context menu.
        /// </summary>
        private void InitializeContextMenu()
        {
            ContextMenuObject = new ContextMenuStrip();
            // The command is looked up once and reused; ShowContextMenu does nothing when the
            // lookup returns null.
            ContextMenuCommand = CommandRepository.Instance.GetCommand(typeof (ShowContextMenuFbdIECCommand));
        }
        /// <summary>
        /// Initializes the selection of the FBD editor.
        /// </summary>
        private void InitializeSelection()
        {
            // Modified is created here with the selection timer so listeners can subscribe before
            // any program is opened.
            Modified = new SmartWeakEvent<EventHandler>();
            // 100 ms interval: with a notification at 0 ms and more at 30 and 80 ms, the timer is
            // already running, so one tick fires at 100 ms.
            selectionTimer = new System.Windows.Threading.DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 0, 100) };
            selectionTimer.Tick += OnSelectionTick;
        }

        /// <summary>
        /// Gets the title of the FBD editor panel.
        /// </summary>
        /// <returns>The title of the FBD editor panel.</returns>
        public override string GetTitle()
        {
            // Without an inner editor or program model there is nothing to name, so the title is
            // empty.
            if (InnerEditor == null || ProgramModel == null) return String.Empty;

            // Only a UDFB in debug mode adds the instance it is showing, because its values depend
            // on which instance is being watched.
            if (InnerEditor.IsDebug() && IsUDFB)
            {
                string inst = InnerEditor.GetInstance();
                if (!String.IsNullOrEmpty(inst))
                {
                    string parent = InnerEditor.GetParent();
                    if (!String.IsNullOrEmpty(parent))
                        return String.Format("{0} ({1}) [{2}/{3}]", ProgramName, ProgramTreeNodeModel.GetLanguageSymbol(ProgramModel), parent, inst);
                    return String.Format("{0} ({1}) [{2}]", ProgramName, ProgramTreeNodeModel.GetLanguageSymbol(ProgramModel), inst);
                }
                // Debug mode with no instance chosen uses a resource format string that receives
                // the name and language symbol.
                return String.Format(Properties.Resources.FbdEditorPanel_GetTitle_No_Instance, ProgramName, ProgramTreeNodeModel.GetLanguageSymbol(ProgramModel));
            }
            return String.Format("{0} ({1})", ProgramName, ProgramTreeNodeModel.GetLanguageSymbol(ProgramModel));
        }
        /// <summary>
        /// Gets the inner editor instance for the current editor panel.
        /// </summary>
        /// <returns>The inner editor instance for the current editor panel.</returns>
        protected override Edit GetInnerEditor()
        {
            // Supplies the concrete native editor that the base panel creates and stores as
            // InnerEditor.
            return new EditFbdEx();
        }
        /// <summary>
        /// Resizes the inner editor instance to the current editor size.
        /// </summary>
        private void ResizeInnerEditor()
        {
            if (InnerEditor == null) return;

            // Fills the whole client area, so the native child window always covers the panel
            // after a resize.
            InnerEditor.MoveWindow(ClientRectangle.Left, ClientRectangle.Top, ClientRectangle.Width, ClientRectangle.Height);
            Select();
        }
        /// <summary>
        /// Indicates whether this editor support graphic editing of programs.
        /// </summary>
        public override bool AllowGraphic
        {
            get { return true; } //all FbdEditor are graphic editors
        }
        /// <summary>
        /// Opens a program.
        /// </summary>
        /// <param name="component">Component model from which the program should be open.</param>
        public override void OpenByProgram(IProjectContainer component)
        {
            OpenProgram(component);
        }
        /// <summary>
        /// Opens a program.
        /// </summary>
        /// <param name="model">Model from which the program should be open.</param>
        public void OpenProgram(IProjectContainer model)
        {
            // When the project is connected, the previous debug subscription and read-only state
            // are cleared before reloading; OpenProgram() then sets debugging again from the
            // project's run state.
            if (IsProjectConnected)
                EnableDebugging(false);

            OpenProgram();
        }
        /// <summary>
        /// Opens a program.
        /// </summary>
        /// <param name="model">Model from which the program should be open.</param>
        /// <param name="text">The text that should be showen.</param>
        public void OpenProgram(IProjectContainer model, string text)
        {
            // Stored before the shared open path, which shows this text instead of reading the
            // file and then clears it.
            initialProgramText = text;
            OpenProgram(model);
        }
        /// <summary>
        /// Opens a program.
        /// </summary>
        protected void OpenProgram()
        {
            // The inner editor may not exist yet; the load is then only flagged through
            // needLoadProgram, and only when there is a program model to load.
            if (InnerEditor == null)
            {
                needLoadProgram = (ProgramModel != null);
                return;
            }

            // Options and identity (project folder, program ID, parent name) are pushed into the
            // inner editor before its content is loaded or set.
            InnerEditor.SetAutoEdit(60);
            InnerEditor.InsertVarAfterInsertFB(true);
            InnerEditor.AutoDeclareInst(GdiOptions.AutoDeclareInstance);
            InnerEditor.PromptInstance(GdiOptions.PromptInstance);
            InnerEditor.SetProjectPath(ProgramFolder);
            InnerEditor.SetID(ProgramID);
            // A parent name is set only for programs with a nonzero ParentID.
            if (ParentID > 0)
                InnerEditor.SetParent(ParentProgramName);

            // Loading from the file and showing supplied text are exclusive; supplied text is
            // consumed here so it is used only once.
            if (String.IsNullOrEmpty(initialProgramText))
                InnerEditor.Load(ProgramPath);
            else
            {
                InnerEditor.SetText(initialProgramText);
                initialProgramText = String.Empty;
            }

            InnerEditor.SetGrid(GdiOptions.ShowGrid);
            // Puts the editor back into selection mode after loading.
            InnerEditor.Check((int)FBDMode.FBD_SELECT);

            // Editor and breakpoint contexts, and the wire rules from the .vrl file, are refreshed
            // only after the content exists, since they read from the loaded program.
            UpdateEditorContext();
            UpdateBreakpointContext();
            LoadRules();
            ResizeInnerEditor();
            Select();

            // An error stored by ShowError before the editor existed is shown here, once the
            // program is open.
            if (!String.IsNullOrEmpty(initialErrorMessage))
            {
                Task.Factory.StartNew(() =>
                {
                    Thread.Sleep(WindowID);
                    ShowError(initialErrorMessage);
                    initialErrorMessage = String.Empty;
                });
            }

            // Without a project the debugging state cannot be derived, so the editor stays in edit
            // mode.
            if (ProjectModel == null) return;

            // Debugging follows whether the project application is running, and breakpoints and
            // the current step are drawn only in that case.
            bool debug = ProjectModel.IsProjectApplicationRun;
            EnableDebugging(debug);
            if (debug)
            {
                ShowBreakpoints();
                ShowStepping();
            }
        }
        /// <summary>
        /// Saves a program.
        /// </summary>
        public void SaveProgram()
        {
            // Nothing is written unless IsModified is true, which is false in debug mode even if
            // the editor reports changes.
            if (ProgramModel == null || InnerEditor == null || !IsModified) return;

            // The read-only attribute is cleared first so the inner editor can overwrite the
            // program file.
            FileHelper.RemoveReadOnlyAttribute(ProgramPath);
            InnerEditor.Save(ProgramPath);

            ProgramModel.SaveProgram();
            // The flag is cleared only after the editor and the model have both saved, so a later
            // IsModified is false until the next edit.
            InnerEditor.SetModified(false);
            UpdateEditorContext();
        }
        /// <summary>
        /// Closes a program.
        /// </summary>
        public void CloseProgram()
        {
            if (InnerEditor == null) return;

            // Rules are written while ProgramPath and the editor are still valid; clearing the
            // project path afterwards detaches the editor from the project folder.
            SaveRules();
            InnerEditor.SetProjectPath(String.Empty);
        }
        /// <summary>
        /// Saves the rules.
        /// </summary>
        /// <returns>True in case of success.</returns>
        public bool SaveRules()
        {
            // Returns false without touching any file when there is no program path or no editor.
            if (String.IsNullOrEmpty(ProgramPath) || InnerEditor == null) return false;

            string path = GetRulesFilePath();
            // The old rules file is always removed first, so empty rules leave no file behind and
            // the method still returns true.
            FileHelper.DeleteFile(path);

            string rules = InnerEditor.GetRules();
            // Empty rules count as success: the deleted file already represents "no rules".
            if (String.IsNullOrEmpty(rules)) return true;

            bool result = true;
            StreamWriter vrlFile = null;
            try
            {
                // Any exception from creating or writing the file is caught and reported only
                // through the false return value; the writer is closed in finally either way.
                vrlFile = new StreamWriter(path);
                vrlFile.WriteLine(rules);
                vrlFile.Flush();
            }
            catch
            {
                result = false;
            }
            finally
            {
                if (vrlFile != null)
                    vrlFile.Close();
            }
            return result;
        }
        /// <summary>
        /// Loads the rules.
        /// </summary>
        private void LoadRules()
        {
            // Loading is skipped when there is no path, no editor or no rules file, so the editor
            // keeps whatever rules it had.
            if (String.IsNullOrEmpty(ProgramPath) || InnerEditor == null) return;

            string path = GetRulesFilePath();
            if (!File.Exists(path)) return;

            string rules;
            using (StreamReader vrlFile = new StreamReader(path))
            {
                // Only the first line is read, matching SaveRules, which writes the rules with a
                // single WriteLine.
                rules = vrlFile.ReadLine();
                vrlFile.Close();
            }
            // An empty first line leaves the editor's rules unchanged.
            if (String.IsNullOrEmpty(rules)) return;

            InnerEditor.SetRules(rules);
        }
        /// <summary>
        /// Gets the path of the file that contains information about
        /// the connections (wires) in the current SFC program.
        /// </summary>
        /// <returns>The path of the file that contains information about
        /// the connections (wires) in the current SFC program.</returns>
        private string GetRulesFilePath()
        {
            // ProgramPath must contain a '.', because Substring(0, LastIndexOf('.')) gets length
            // -1 otherwise and throws.
            string path;
            // Each SFC level-two step or transition with its qualifier gets its own rules file, so
            // different actions of one SFC program keep separate wire rules.
            if (SfcLevelTwoHelper.IsSfcLevelTwo(this))
            {
                path = ProgramPath.Substring(0, ProgramPath.LastIndexOf('.'));

                // For ProgramPath "C:\p\Main.sfc", step 3 and qualifier text q, the path becomes
                // "C:\p\Main~Step3q.vrl"; a transition uses "~Transition" and the transition
                // number.
                path += SfcLevelTwoHelper.IsStep(this) ?
                    String.Format("~Step{0}", SfcLevelTwoHelper.GetStep(this)) :
                    String.Format("~Transition{0}", SfcLevelTwoHelper.GetTransition(this));

                path += String.Format("{0}{1}", SfcLevelTwoHelper.GetQualifier(this), ".vrl");
            }
            else
                path = String.Format("{0}{1}", ProgramPath.Substring(0, ProgramPath.LastIndexOf('.')), ".vrl");

            return path;
        }
        /// <summary>
        /// Enable or disable debugging in the FBD editor panel.
        /// </summary>
        /// <param name="enableDebug">Value indicates whether disebling of enabling debugging.</param>
        public void EnableDebugging(bool enableDebug)
        {
            // All three objects are needed: the editor to switch, the program for UDFB data, and
            // the project for events and breakpoints.
            if (InnerEditor == null || ProgramModel == null || ProjectModel == null) return;

            // Only FBD programs subscribe to project status events here; other languages hosted in
            // this panel receive debug state only through the editor calls below.
            if (ProgramLanguage == ProgramLanguage.FBD)
            {
                if (enableDebug)
                    ProjectModel.ProjectStatusEvent += ProjectDebuggingEvent;
                else
                    ProjectModel.ProjectStatusEvent -= ProjectDebuggingEvent;
            }

            InnerEditor.SetDebug(enableDebug);
            // A read-only project keeps the editor read-only in both modes; otherwise editing is
            // blocked exactly while debugging.
            InnerEditor.SetReadOnly(IsReadOnlyProject ? true : enableDebug);
            // Any step marker from an earlier session is cleared whenever the mode changes.
            InnerEditor.ResetStepPos();

            if (IsUDFB)
                EnableDebuggingUDFB(enableDebug);

            // Leaving debug mode redraws stored breakpoints, so they show again in their non-debug
            // form.
            if (!enableDebug && ProjectModel.Breakpoints != null && ProjectModel.Breakpoints.Count > 0)
                ShowBreakpoints();

            // Tooltip content switches between the debug and edit sets from GdiOptions.
            W5TooltipInfos infos = new W5TooltipInfos(enableDebug ? GdiOptions.TooltipDebug : GdiOptions.TooltipEdit);
            W5TooltipInfos.SetInfo(InnerEditor, infos);
        }
        /// <summary>
        /// Enable or disable debugging for the UDFB editor (used internally in EnableDebugging)
        /// </summary>
        /// <param name="enableDebug">Value indicates whether disebling of enabling debugging.</param>
        private void EnableDebuggingUDFB(bool enableDebug)
        {
            if (enableDebug)
            {
                // Instance choice when debugging starts: the model's initial instance wins;
                // otherwise a single collected instance is used; with none or several, no instance
                // is set.
                UDFBInstanceModel model = ProgramModel.FindInitialInstance();
                if (model == null)
                {
                    UDFBInstances instances = UDFBInstances.CollectInstances(ProgramModel, true);
                    if (instances != null && instances.Count == 1)
                    {
                        // Exactly one instance means the choice is clear, so it is selected
                        // without asking.
                        InnerEditor.SetParent(instances[0].InstanceParent);
                        InnerEditor.SetInstance(instances[0].InstanceName);
                    }
                    else
                    {
                        InnerEditor.SetParent(String.Empty);
                        InnerEditor.SetInstance(String.Empty);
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
                InnerEditor.SetParent(String.Empty);
                InnerEditor.SetInstance(String.Empty);
            }

            // Raised because the instance in the title changed, even though the program text did
            // not.
            InvokeModified(EventArgs.Empty);
        }
        /// <summary>
        /// Sets the properties of the FBD editor panel.
        /// </summary>
        /// <param name="properties">A string representing the properties.</param>
        public void SetProperties(string properties)
        {
            if (InnerEditor == null) return;

            // The string is handed to the editor unchanged; with no editor the call does nothing.
            InnerEditor.SetProperties(properties);
        }
        /// <summary>
        /// Shows error in the FBD editor panel.
        /// </summary>
        /// <param name="error">A string containing the error.</param>
        public void ShowError(string error)
        {
            // With no editor yet, the error is kept and shown when OpenProgram finishes.
            if (InnerEditor == null)
            {
                initialErrorMessage = error;
                return;
            }

            // Focus is given to the native editor window before it locates the error, so the
            // located element shows in the focused view.
            CWnd.SendMessage(InnerEditor.Handle, (uint)WindowMessages.WM_SETFOCUS, IntPtr.Zero, IntPtr.Zero);
            InnerEditor.LocateError(error);
        }
        /// <summary>
        /// Shows the project program breakpoint on the FBD editor panel.
        /// </summary>
        public void ShowBreakpoints()
        {
            if (InnerEditor == null) return;
            // All markers are cleared first, so breakpoints removed from the project also
            // disappear from the drawing.
            InnerEditor.RemoveAllBkp();

            if (ProgramModel == null || ProjectModel == null) return;
            Breakpoints breakpoints = GetBreakpoints();
            if (breakpoints == null) return;

            foreach (KeyValuePair<uint, BreakpointModel> breakpoint in breakpoints)
            {
                // Breakpoints and tracepoints use their enabled variants only while the connection
                // has no error and debugging is not being forced to stop; otherwise the plain
                // variants are drawn.
                uint type = ProjectModel.IsProjectConnectionNoError && !ProjectModel.IsForceToStopDebugging ?
                                          (breakpoint.Value.IsTracepoint ? (uint)BkpType.IsTracepointEnabled : (uint)BkpType.IsBreakpointEnabled) :
                                          (breakpoint.Value.IsTracepoint ? (uint)BkpType.IsTracepoint : (uint)BkpType.IsBreakpoint);
                InnerEditor.SetBkpEx(breakpoint.Value.GetBreakpointInfo(false), type);
            }
        }
        /// <summary>
        /// Shows the stepping on the FBD editor panel.
        /// </summary>
        private void ShowStepping()
        {
            // Callers reach this only with a project model, which is dereferenced without a check.
            string loc = ProjectModel.GetSteppingLocation();
            if (String.IsNullOrEmpty(loc)) return;

            string name = ProjectModel.GetSteppingProgramName(loc);
            // The stepping location belongs to one program; any other program's panel draws
            // nothing.
            if (String.Compare(name, ProgramName, StringComparison.InvariantCulture) != 0) return;

            if (SfcLevelTwoHelper.IsSfcLevelTwo(this))
            {
                // In an SFC level-two view, only action editors with qualifier P1, N or P0 of the
                // same step and qualifier as the location show the step marker.
                if (!SfcLevelTwoHelper.IsQualifierP1(this) && !SfcLevelTwoHelper.IsQualifierN(this) && !SfcLevelTwoHelper.IsQualifierP0(this)) return;

                int step = SfcLevelTwoHelper.GetStep(this);
                // Step 0 means the view is not bound to a step, so no marker can match.
                if (step == 0) return;
                if (step != Breakpoints.GetLevelTwoStepID(loc)) return;
                if (!SfcLevelTwoHelper.IsSameQualifier(this, Breakpoints.GetLevelTwoStepQualifier(loc))) return;
            }

            InnerEditor.SetStepPos(loc);
        }
        /// <summary>
        /// Indicates whether the program code in the FBD editor panel was modified.
        /// </summary>
        public bool IsModified
        {
            // Debug mode makes the panel report "not modified", which keeps SaveProgram and save
            // prompts from acting while debugging.
            get { return InnerEditor != null && InnerEditor.IsModified() && !InnerEditor.IsDebug(); }
        }
        /// <summary>
        /// Indicates whether the program code has selection.
        /// </summary>
        public bool HasSelection
        {
            get { return InnerEditor != null && InnerEditor.HasSelection(); }
        }
        /// <summary>
        /// Gets the handle of the FBD editor panel.
        /// </summary>
        public IntPtr InnerHWND
        {
            get { return InnerEditor != null ? InnerEditor.Handle : IntPtr.Zero; }
        }
        /// <summary>
        /// Gets the programModel of the FBD editor panel.
        /// </summary>
        public ProgramModel ProgramModel
        {
            // The base panel's model, viewed as a program; null when it is something else, which
            // makes most members below do nothing.
            get { return InnerModel as ProgramModel; }
        }
        /// <summary>
        /// Gets the projectModel for the programModel of the FBD editor panel.
        /// </summary>
        public ProjectModel ProjectModel
        {
            // Every project-level property below is reached through this, so each one returns its
            // empty or zero default when the program model is missing.
            get { return ProgramModel != null ? ProgramModel.Project : null; }
        }
        /// <summary>
        /// Gets the database client for the projectModel of the FBD editor panel.
        /// </summary>
        public uint DatabaseClient
        {
            get { return ProjectModel != null ? ProjectModel.DatabaseClient : 0; }
        }
        /// <summary>
        /// Gets the database project for the projectModel of the FBD editor panel.
        /// </summary>
        public uint DatabaseProject
        {
            get { return ProjectModel != null ? ProjectModel.DatabaseProject : 0; }
        }
        /// <summary>
        /// Indicates whether the project is in ReadOnly mode.
        /// </summary>
        public bool IsReadOnlyProject
        {
            get { return ProjectModel != null && ProjectModel.ReadOnly; }
        }
        /// <summary>
        /// Indicates whether the project is connected.
        /// </summary>
        public bool IsProjectConnected
        {
            get { return ProjectModel != null && ProjectModel.IsProjectConnected; }
        }
        /// <summary>
        /// Gets the path of the programModel in the FBD editor panel.
        /// </summary>
        public string ProgramPath
        {
            get { return ProgramModel != null ? ProgramModel.Path : String.Empty; }
        }
        /// <summary>
        /// Gets the folder of the programModel in the FBD editor panel.
        /// </summary>
        public string ProgramFolder
        {
            get { return ProgramModel != null ? ProgramModel.Folder : String.Empty; }
        }
        /// <summary>
        /// Gets the name of the programModel in the FBD editor panel.
        /// </summary>
        public string ProgramName
        {
            get { return ProgramModel != null ? ProgramModel.Name : String.Empty; }
        }
        /// <summary>
        /// Gets the ID of the programModel in the FBD editor panel.
        /// </summary>
        public uint ProgramID
        {
            get { return ProgramModel != null ? ProgramModel.ProgramID : 0; }
        }
        /// <summary>
        /// Gets the language of the programModel in the FBD editor panel.
        /// </summary>
        public ProgramLanguage ProgramLanguage
        {
            get { return ProgramModel != null ? ProgramModel.ProgramLanguage : ProgramLanguage.None; }
        }
        /// <summary>
        /// Gets the group ID of the programModel in the FBD editor panel.
        /// </summary>
        public uint GroupID
        {
            get { return ProgramModel != null ? ProgramModel.GroupID : 0; }
        }
        /// <summary>
        /// Gets the parent ID of the programModel in the FBD editor panel.
        /// </summary>
        public uint ParentID
        {
            get { return ProgramModel != null ? ProgramModel.ParentID : 0; }
        }
        /// <summary>
        /// Gets the name of the parent programModel in the FBD editor panel.
        /// </summary>
        public string ParentProgramName
        {
            get { return ProgramModel != null ? ProgramModel.ParentProgramName : String.Empty; }
        }
        /// <summary>
        /// Indicates whether the programModel in the FBD editor panel is UDFB.
        /// </summary>
        public bool IsUDFB
        {
            get { return ProgramModel != null && ProgramModel.IsUDFB(); }
        }
        /// <summary>
        /// Gets/Sets the programming tools that belong to FBD editor panel.
        /// </summary>
        public ProgrammingToolsView ProgrammingTools { get; set; }
        /// <summary>
        /// Gets an instance of the PropertiesControl class related to the
        /// current FbdEditor object
        /// </summary>
        public PropertiesControl PropertiesControl
        {
            get
            {
                ProgrammingToolsView progTools = ProgrammingTools;
                // Null when no programming tools are attached or they have no view model yet;
                // UpdateGraphicProperties skips its update in that case.
                return progTools != null && progTools.ViewModel != null ? progTools.ViewModel.Properties : null;
            }
        }
        /// <summary>
        /// Gets an instance of the DictionaryControl class related to the
        /// current FbdEditor object
        /// </summary>
        public DictionaryControl DictionaryControl
        {
            get
            {
                ProgrammingToolsView progTools = ProgrammingTools;
                return progTools != null && progTools.ViewModel != null ? progTools.ViewModel.Dictionary : null;
            }
        }
        /// <summary>
        /// Gets an instance of an SFC-level2Program that owns the current FbdEditor object.
        /// </summary>
        public SfcLevelTwoProgramModel SfcLevelTwoProgram
        {
            get
            {
                // Only SFC programs are hosted as level-two views, so other languages get null.
                if (ProgramLanguage != ProgramLanguage.SFC) return null;
                return SfcLevelTwoProgramModel.MakeSfcLevelTwoProgram(ProgramModel, this);
            }
        }
        /// <summary>
        /// Gets the current breakpoint context.
        /// </summary>
        /// <returns>The current breakpoint context.</returns>
        public BreakpointLocation GetBreakpointContext()
        {
            // Returns null, meaning "no breakpoint can be placed here", when the editor or the
            // models are missing.
            if (InnerEditor == null) return null;
            if (ProgramModel == null || ProjectModel == null) return null;

            string stepName, qualifierName;
            ProgramLanguage language;
            if (SfcLevelTwoHelper.IsSfcLevelTwo(this))
            {
                // In an SFC level-two view only step actions with qualifier P1, N or P0 can hold
                // breakpoints; transitions and other qualifiers return null.
                if (!SfcLevelTwoHelper.IsStep(this)) return null;
                if (!SfcLevelTwoHelper.IsQualifierP1(this) && !SfcLevelTwoHelper.IsQualifierN(this) && !SfcLevelTwoHelper.IsQualifierP0(this)) return null;

                language = ProgramLanguage.FBD;
                // Step 4 becomes the step name "GS4"; the same pattern is used by
                // UpdateBreakpoints and GetBreakpoints so the names match.
                stepName = String.Format("GS{0}", SfcLevelTwoHelper.GetStep(this));
                qualifierName = SfcLevelTwoHelper.GetQualifierName(this);
            }
            else
            {
                // Plain programs leave language None and the step and qualifier names empty, so
                // the location is identified by program, line and block subindex only.
                language = ProgramLanguage.None;
                stepName = String.Empty;
                qualifierName = String.Empty;
            }

            // The caret value packs two positions, split by BitHelper32 into the line (LoWord32)
            // and the block subindex (HiWord32).
            int caret = InnerEditor.GetCaret();
            uint line = BitHelper32.LoWord32((uint)caret);
            uint blockSubindex = BitHelper32.HiWord32((uint)caret);
            return new BreakpointLocationInGraphicalEditor(ProgramModel, stepName, qualifierName, language, line, blockSubindex);
        }
        /// <summary>
        /// Updates the current breakpoint context.
        /// </summary>
        public void UpdateBreakpointContext()
        {
            // Stored on the program model so commands such as toggling breakpoints read the
            // position from there.
            if (ProgramModel == null) return;

            // Update breakpoint context
            ProgramModel.BreakpointContext = GetBreakpointContext();
        }
        /// <summary>
        /// Updates the project program breakpoints for the current FBD editor panel.
        /// </summary>
        private void UpdateBreakpoints()
        {
            // Runs only after the editor's content changed and the project holds breakpoints;
            // otherwise the stored breakpoints are still current.
            if (InnerEditor == null || !InnerEditor.IsModified()) return;
            if (ProgramModel == null || ProjectModel == null || ProjectModel.Breakpoints == null || ProjectModel.Breakpoints.Count == 0) return;

            int removeCounter;
            if (SfcLevelTwoHelper.IsSfcLevelTwo(this))
            {
                string stepName = String.Format("GS{0}", SfcLevelTwoHelper.GetStep(this));
                string qualifierName = SfcLevelTwoHelper.GetQualifierName(this);
                // In an SFC level-two view only the breakpoints of this step and qualifier are
                // removed; other actions of the program keep theirs.
                removeCounter = ProjectModel.RemoveBreakpointsForProgram(ProgramModel, stepName, qualifierName);
            }
            else
                removeCounter = ProjectModel.RemoveBreakpointsForProgram(ProgramModel, true);

            // If there was breakpoint - remove it, otherwise try to add a breakpoint (do it anyway, because the structure
            // of the program can be changed along with the positions of breakpoints)
            if (removeCounter == 0) return;

            // The editor returns its current breakpoints as one ';'-separated string; each part is
            // re-added so the stored positions follow the edited layout.
            String bkps = InnerEditor.GetBkpList();
            if (!String.IsNullOrEmpty(bkps))
            {
                string[] bps = bkps.Split(new[] { ';' });
                foreach (string bp in bps)
                    ProjectModel.Breakpoints.AddBreakpoint(bp);
            }

            // Saved and redrawn only on this path, after at least one breakpoint was removed and
            // the list rebuilt.
            ProjectModel.Breakpoints.SaveBreakpoints(ProgramModel);
            ProgrammingModel.FireShowAllProgramBreakpoints(ProgramModel);
        }
        /// <summary>
        /// Sets/Removes a breakpoint in the project program.
        /// </summary>
        private void ToggleBreakpoint()
        {
            // Release configurations never get breakpoints, so F9 does nothing there.
            if (ProjectModel == null || ProjectModel.ProjectConfiguration == ProjectConfiguration.Release) return;

            // Update breakpoint context
            UpdateBreakpointContext();
            if (ProgramModel.BreakpointContext == null) return;

            bool hasBreakpoint = false;
            Breakpoints breakpoints = GetBreakpoints();
            if (breakpoints != null && breakpoints.Count > 0)
                hasBreakpoint = ProjectModel.RemBreakpointEx(ProgramModel.BreakpointContext);

            // Don't remove storaged breakpoints if project is connected and there is error in the connection
            if (hasBreakpoint && !ProjectModel.IsProjectConnectionNoError)
                ProgrammingModel.FireShowAllProgramBreakpoints(ProgramModel);

            // If there was breakpoint - remove it, otherwise try to add a breakpoint
            if (!hasBreakpoint && ProgramModel.BreakpointContext.IsValid)
            {
                // No breakpoint is added when the project has no breakpoint list or already holds
                // 16.
                if (ProjectModel.Breakpoints == null || ProjectModel.Breakpoints.Count == 16) return;
                ProjectModel.AddBreakpoint(BreakpointType.Breakpoint, ProgramModel.BreakpointContext);

                // Don't storage breakpoints if project is connected and there is error in the connection
                if (!ProjectModel.IsProjectConnectionNoError)
                    ProgrammingModel.FireShowAllProgramBreakpoints(ProgramModel);
            }

            // Runs after both paths so command availability reflects the new breakpoint set.
            ProgrammingModel.FireUpdateAccessibility();
        }
        /// <summary>
        /// Gets the selection breakpoints.
        /// </summary>
        /// <returns>The selection breakpoints.</returns>
        private Breakpoints GetBreakpoints()
        {
            if (ProgramModel == null) return null;

            // Plain programs select all their breakpoints; SFC level-two views select only those
            // of the current step and qualifier.
            if (!SfcLevelTwoHelper.IsSfcLevelTwo(this))
                return ProgramModel.SelectBreakpoints();

            int step = SfcLevelTwoHelper.GetStep(this);
            // Step 0 means the view is not bound to a step, so there is nothing to select.
            if (step == 0) return null;

            if (!SfcLevelTwoHelper.IsQualifierP1(this) && !SfcLevelTwoHelper.IsQualifierN(this) && !SfcLevelTwoHelper.IsQualifierP0(this)) return null;
            return ProgramModel.SelectBreakpoints(String.Concat("GS", step), SfcLevelTwoHelper.GetQualifierName(this));
        }

        #region IEditorContextProvider Members
        /// <summary>
        /// Gets the editor context. (<see cref="IEditorContextProvider.EditorContext"/>)
        /// It is an 'inner content' of the editor that the breakpoint related to.
        /// </summary>
        public IEditorContext EditorContext
        {
            // ReSharper disable ConvertPropertyToExpressionBody
            get 
            {
                // The context lives on the program model, so all views of the same program share
                // it.
                if (ProgramModel != null)
                    return ProgramModel.EditorContext;
                return null;
            }
            // ReSharper restore ConvertPropertyToExpressionBody
        }
        /// <summary>
        /// Updates the editor context. (<see cref="IEditorContextProvider.UpdateEditorContext"/>)
        /// </summary>
        public void UpdateEditorContext()
        {
            if (ProgramModel != null && InnerEditor != null)
                ProgramModel.EditorContext = EditorContextHelper.CreateEditorContext(InnerEditor);
        }
        #endregion

        #region ILoadLayout Members
        /// <summary>
        /// Gets or sets a value indicating whether the layout should be loaded.
        /// </summary>
        // ReSharper disable PropertyChangedEventWithoutPropertyChanging
        public bool LoadLayout { get; set; }
        // ReSharper restore PropertyChangedEventWithoutPropertyChanging
        #endregion

        #region ISfcLevelTwoEditorParams Members
        /// <summary>
        /// Gets or sets the parameters of an SFC-level2 editor view that contain information about
        /// the current step/transition and the current qualifier.
        /// </summary>
        // ReSharper disable PropertyChangedEventWithoutPropertyChanging
        public SfcLevelTwoEditorParams LevelTwoEditorParams { get; set; }
        // ReSharper restore PropertyChangedEventWithoutPropertyChanging
        #endregion

        /// <summary>
        /// Raises the <see cref="UserControl.PreviewKeyDown"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
        {
            // All shortcuts act on the inner editor, so nothing is handled before it exists.
            if (InnerEditor == null) return;

            // Each shortcut returns after handling, even when the editor refuses the action, so
            // the key is not passed on to other handlers.
            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.Z)
            {
                if (InnerEditor.CanUndo())
                    InnerEditor.Undo();
                return;
            }
            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.Y)
            {
                if (InnerEditor.CanRedo())
                    InnerEditor.Redo();
                return;
            }
            if ((e.Modifiers == Keys.Control && e.KeyCode == Keys.C) ||
                (e.Modifiers == Keys.Control && e.KeyCode == Keys.Insert))
            {
                if (InnerEditor.CanCopy())
                    InnerEditor.Copy();
                return;
            }
            if ((e.Modifiers == Keys.Control && e.KeyCode == Keys.V) ||
                (e.Modifiers == Keys.Shift && e.KeyCode == Keys.Insert))
            {
                if (InnerEditor.CanPaste())
                    InnerEditor.Paste();
                return;
            }
            if ((e.Modifiers == Keys.Control && e.KeyCode == Keys.X) ||
                (e.Modifiers == Keys.Shift && e.KeyCode == Keys.Delete))
            {
                if (InnerEditor.CanCut())
                    InnerEditor.Cut();
                return;
            }
            // Ctrl+D duplicates the selection by copying and pasting it at once; it is allowed
            // only when cutting is possible, meaning there is a selection.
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
            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.F && ProcessFindKey()) return;
            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.A)
            {
                if (InnerEditor.CanSelectAll())
                    InnerEditor.SelectAll();
                return;
            }
            // Ctrl+Space opens the code of a user-defined block and falls back to the block
            // selection dialog for other blocks.
            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.Space)
            {
                if (!ShowFBCode())
                    ShowFBDialog();
                return;
            }

            if (e.Modifiers == Keys.Shift && e.KeyCode == Keys.Space)
            {
                ProgrammingModel.FireShowFBInfo(GetFBItem());
                return;
            }

            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.F12)
            {
                VariableModel variable = GetVariable();
                if (variable != null)
                    ProgrammingModel.FireSelectVariable(variable);
                return;
            }

            // Plain F12 goes to the block's code, or, when the element is not a UDFB, to its
            // variable.
            if (e.KeyCode == Keys.F12)
            {
                if (!ShowFBCode())
                {
                    VariableModel variable = GetVariable();
                    if (variable != null)
                        ProgrammingModel.FireSelectVariable(variable);
                }
                return;
            }
            if (e.KeyCode == Keys.F2)
            {
                VariableModel variable = GetVariable();
                if (variable != null)
                {
                    // F2 renames through the shared command with the programming model and the
                    // variable, and only when the command allows it.
                    ICommand cmd = CommandRepository.Instance.GetCommand(typeof(RenameVariablePropertiesIECCommand));
                    object[] parameter = { ProgrammingModel, variable };
                    if (cmd != null && cmd.CanExecute(parameter))
                        cmd.Execute(parameter);
                }
                return;
            }
            if (e.KeyCode == Keys.F9)
            {
                ToggleBreakpoint();
                return;
            }
            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.S)
            {
                if (InnerEditor.CanSave())
                {
                    // In an SFC level-two view the save is requested from listeners through the
                    // Modified event instead of writing the program file here.
                    if (SfcLevelTwoHelper.IsSfcLevelTwo(this))
                        InvokeModified(new SfcLevelTwoEventArgs(SfcLevelTwoEventType.SaveLevelTwo));
                    else
                        SaveProgram();
                }
                return;
            }
            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.I)
            {
                insertFBwithVars = !insertFBwithVars;
                InnerEditor.InsertVarAfterInsertFB(insertFBwithVars);
                return;
            }
            if (e.KeyCode == Keys.Escape)
            {
                // Escape drops any pending drawing mode by returning to selection mode, then
                // notifies listeners.
                InnerEditor.Check((int)FBDMode.FBD_SELECT);
                InvokeModified(EventArgs.Empty);
                return;
            }
            // Keys not handled above go to the shared processor, and only the rest reach the base
            // control.
            if (CmdKeyProcessor.DefaultKeyProcess(ProgrammingModel, e)) return;

            base.OnPreviewKeyDown(e);
        }

        private bool ProcessFindKey()
        {
            ICommand cmd = CommandRepository.Instance.GetCommand(typeof (FindAndReplaceIECCommand));
            if (cmd != null)
            {
                // Text to search for comes from the editor; when it is empty the command gets only
                // the models and opens with no search text.
                string textForFinding = InnerEditor != null ? InnerEditor.GetTextForFinding() : String.Empty;
                object[] parameter = String.IsNullOrEmpty(textForFinding) ? new object[]{ProgrammingModel, ProgramModel} : 
                                                                            new object[]{ProgrammingModel, ProgramModel, textForFinding};
                if (cmd.CanExecute(parameter))
                {
                    cmd.Execute(parameter);
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Gets the variable in the FBD editor that is currently in the context.
        /// </summary>
        /// <returns>The currently selected variable.</returns>
        public VariableModel GetVariable()
        {
            // The inner editor and the project model must exist, as both are used without checks.
            string symbol = InnerEditor.GetSymbolName();
            if (String.IsNullOrEmpty(symbol))
                return null;
            // Lookup order is local variables of this program, then globals, then retained
            // variables; the first hit decides the group name given to the model.
            if (ProjectModel.FindVariable(symbol, ProgramName) != 0)
                return new VariableModel(symbol, ProgramName, ProjectModel);
            if (ProjectModel.IsGlobalVariable(symbol))
                return new VariableModel(symbol, "(Global)", ProjectModel);
            if (ProjectModel.IsRetainVariable(symbol))
                return new VariableModel(symbol, "(Retain)", ProjectModel);
            return null;
        }
        /// <summary>
        /// Checks the specified mode in the FBD editor.
        /// </summary>
        /// <param name="mode">The mode that should be checked.</param>
        public void Check(FBDMode mode)
        {
            // Verify if you need to access control from non-UI thread
            // Post the info messages, only after "onResize" event has been handled
            if (InvokeRequired)
            {
                CrossThreadCallbackMode fMethod = Check;
                Invoke(fMethod, mode);
                return;
            }

            if (InnerEditor == null) return;
            InnerEditor.Check((int)mode);
        }
        /// <summary>
        /// Indicates whether the specified mode should be checked.
        /// </summary>
        /// <param name="mode">The mode that should be checked.</param>
        public bool IsCheck(FBDMode mode)
        {
            // The answer is computed on the UI thread into isCheck and read back after Invoke
            // returns.
            UpdateIsCheck(mode);
            return isCheck;
        }
        /// <summary>
        /// Indicates whether the specified mode should be checked.
        /// </summary>
        /// <param name="mode">The mode that should be checked.</param>
        private void UpdateIsCheck(FBDMode mode)
        {
            // Verify if you need to access control from non-UI thread
            // Post the info messages, only after "onResize" event has been handled
            if (InvokeRequired)
            {
                CrossThreadCallbackMode fMethod = UpdateIsCheck;
                Invoke(fMethod, mode);
                return;
            }

            // False when there is no inner editor.
            isCheck = InnerEditor != null && InnerEditor.IsCheck((int)mode);
        }

        #region CM

        /// <summary>
        /// Gets the context menu command that should be associated with the smart text editor.
        /// </summary>
        public ICommand ContextMenuCommand { get; set; }
        /// <summary>
        /// <see cref="IContextMenuOwner.ContextMenuObject"/>
        /// </summary>
        public ContextMenuStrip ContextMenuObject { get; set; }
        /// <summary>
        /// <see cref="IContextMenuOwner.ShowContextMenu(System.Windows.Forms.Control,System.Drawing.Point,System.Object)"/>
        /// </summary>
        public void ShowContextMenu(Control owner, Point point, object context)
        {
            // The editor is used without a null check; the selected text, if any, is passed to the
            // command together with the menu, model and context.
            string text = InnerEditor.GetSelText();

            // The parameter array has one more element when text is selected, and the text sits
            // between the context and the owner and point.
            object[] parameter = String.IsNullOrEmpty(text) ? new[] { ContextMenuObject, ProgrammingModel, context, owner, point } :
                                                              new[] { ContextMenuObject, ProgrammingModel, context, text, owner, point };
            ShowContextMenu(parameter);
        }
        /// <summary>
        /// <see cref="IContextMenuPresenter.ShowContextMenu(System.Drawing.Point,System.Object)"/>
        /// </summary>
        public void ShowContextMenu(Point point, object context)
        {
            string text = InnerEditor.GetSelText();

            object[] parameter = String.IsNullOrEmpty(text) ? new[] { ContextMenuObject, ProgrammingModel, context, point } :
                                                              new[] { ContextMenuObject, ProgrammingModel, context, text, point };
            ShowContextMenu(parameter);
        }
        /// <summary>
        /// <see cref="IContextMenuPresenter.ShowContextMenu(System.Object)"/>
        /// </summary>
        public void ShowContextMenu(object context)
        {
            string text = InnerEditor.GetSelText();

            object[] parameter = String.IsNullOrEmpty(text) ? new[] { ContextMenuObject, ProgrammingModel, context } :
                                                              new[] { ContextMenuObject, ProgrammingModel, context, text };
            ShowContextMenu(parameter);
        }
        /// <summary>
        /// Internal show context menu method
        /// </summary>
        /// <param name="parameter">The parameters for the context menu</param>
        private void ShowContextMenu(object[] parameter)
        {
            // Nothing is shown when no command was found or the command rejects these parameters.
            if (ContextMenuCommand == null || !ContextMenuCommand.CanExecute(parameter)) return;
            ContextMenuCommand.Execute(parameter);
        }
        /// <summary>
        /// Shows the context menu.
        /// </summary>
        private void ShowContextMenu()
        {
            if (ProgramModel == null) return;

            // Both contexts are refreshed first so the menu's commands act on what is under the
            // cursor now.
            UpdateBreakpointContext();
            UpdateEditorContext();
            Point p = MousePosition;
            // The menu is placed at the current mouse position; SFC programs pass their level-two
            // view so commands know the step and qualifier.
            ShowContextMenu(this, p, ProgramLanguage != ProgramLanguage.SFC ? ProgramModel : SfcLevelTwoProgram);
        }

        #endregion

        /// <summary>
        /// Resize the parent of the FBD editor panel.
        /// </summary>
        // ReSharper disable UnusedParameter.Local
        private void OnResize(object sender, EventArgs e)
        // ReSharper restore UnusedParameter.Local
        {
            ResizeInnerEditor();
        }

        /// <summary>
        /// Notification from the timer that there is a selection changed
        /// </summary>
        // ReSharper disable UnusedParameter.Local
        private void OnSelectionTick(object sender, EventArgs e)
        // ReSharper restore UnusedParameter.Local
        {
            // Stopped first so this tick runs once per burst, and a new SelChangedF can start the
            // next cycle.
            selectionTimer.Stop();

            UpdateGraphicProperties();
            // Properties are updated even while hidden, but listeners are told about the selection
            // only when the panel is visible.
            if (Visible)
                InvokeSelectionChanged();

        }

        /// <summary>
        /// Informs the programming model about the selection that was changed
        /// </summary>
        public void InvokeSelectionChanged()
        {
            // Nothing is reported while debugging is being forced to stop.
            if (ProjectModel != null && ProjectModel.IsForceToStopDebugging) return;
            if (ProgramModel == null) return;

            UpdateEditorContext();
            UpdateBreakpointContext();
            // SFC programs report a level-two view built from this panel so receivers see the
            // current step and qualifier; other languages report the program model itself.
            NamedElement treeNodeModel = ProgramLanguage == ProgramLanguage.SFC ?
                SfcLevelTwoProgramModel.MakeSfcLevelTwoProgram(ProgramModel, this) : ProgramModel;
            SelectionChanged.Raise(this, new SelectEditorEventArgs(treeNodeModel));
            ProgrammingModel.FireChangeContext(treeNodeModel);
        }

        /// <summary>
        /// Indicates that the model was changed and the model modified
        /// event should be invoked.
        /// </summary>
        /// <param name="e">Event parameters.</param>
        /// <param name="modified">Value indicates whether the model was modified.</param>
        public void InvokeModified(EventArgs e, bool modified)
        {
            // The inner editor must exist; the flag is set before the event so handlers read the
            // new state.
            InnerEditor.SetModified(modified);
            InvokeModified(e);
        }
        /// <summary>
        /// Handles the ProjectDebuggingEvent event of the FBD editor panel.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="comStatus">The communication status.</param>
        /// <param name="appStatus">The application run status.</param>
        /// <param name="dbgParams">The debugging parameters.</param>
        private void ProjectDebuggingEvent(ProjectModel sender, uint comStatus, uint appStatus, DebuggingParams dbgParams)
        {
            // Verify if you need to access control from non-UI thread on which it was created
            if (InvokeRequired)
            {
                ProjectEventHandler fMethod = ProjectDebuggingEvent;
                Invoke(fMethod, sender, comStatus, appStatus, dbgParams);
                return;
            }

            if (InnerEditor == null || dbgParams == null) return;

            switch (dbgParams.DebuggingEvent)
            {
                case DebuggingEvent.DelAllBreakpoints:
                    InnerEditor.RemoveAllBkp();
                    break;
                // A single deletion redraws everything from the project's list, which already
                // lacks the removed breakpoint.
                case DebuggingEvent.DelBreakpoint:
                    ShowBreakpoints();
                    break;
                case DebuggingEvent.SetBreakpoint:
                    // A breakpoint is drawn only when the event's program name matches this
                    // program, ignoring case.
                    if (ProgramModel != null && String.Compare(ProgramName, dbgParams.GetSteppingProgramName(), StringComparison.OrdinalIgnoreCase) == 0)
                        InnerEditor.SetBkpEx(dbgParams.DebuggingData, (uint)(dbgParams.IsTracepoint ? BkpType.IsTracepointEnabled : BkpType.IsBreakpointEnabled));
                    break;
                case DebuggingEvent.SetStepPos:
                    if (ProgramModel != null && String.Compare(ProgramName, dbgParams.GetSteppingProgramName(), StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // For a UDFB the instance being stepped is shown first, so the step marker
                        // and the title both refer to that instance.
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

        /// <summary>
        /// Receives Windows messages for the FBD editor panel.
        /// </summary>
        /// <param name="m">The message.</param>
        protected override void WndProc(ref Message m)
        {

            // See message from the inner editor (FBD/CAA)
            //   WM_COMMAND   : (Status changed)
            //                  LOWORD = ID
            //                  HIWORD = Message type
            if (m.Msg == (int) WindowMessages.WM_COMMAND && ProgrammingModel != null)
            {
                // wParam carries the control ID in its low 16 bits and the notification code in
                // its high 16 bits: 0x000203E8 gives wID 1000 and wMessage 2.
                uint wParam = (uint)(int)m.WParam;

                uint wID = wParam & 0xffff;
                uint wMessage = wParam >> 16;

                // We get notification from our modeless window
                if (wID == WindowID)
                {
                    switch (wMessage)
                    {
                            // This is a modeless "flush message pump" message as often as possible
                        case EditFbdEx.ModelessEditorF:
                            // Received and ignored here; the message still reaches base.WndProc.
                            break;

                            // This is the context menu message
                        case EditFbdEx.ContextMenuF:
                            ShowContextMenu();
                            break;

                            // Selection has changed, start the selection timer
                        case EditFbdEx.SelChangedF:
                            // Only the first notification of a burst starts the timer; later ones
                            // inside the interval are absorbed.
                            if (!selectionTimer.IsEnabled)
                                selectionTimer.Start();
                            break;

                        case EditFbdEx.SelectSymbolWithTypeF:
                            ShowVarDialog();
                            break;
                        case EditFbdEx.SelectSymbolNoTypeF:
                            ShowVarDialog();
                            break;
                        case EditFbdEx.FBDblClickedF:
                            // Ctrl+double-click opens the UDFB code and Shift+double-click shows
                            // the block info; when either succeeds the method returns before
                            // base.WndProc sees the message.
                            if ((ModifierKeys & Keys.Control) == Keys.Control && ShowFBCode())
                                return;
                            if ((ModifierKeys & Keys.Shift) == Keys.Shift && ShowFBInfo())
                                return;
                            ShowFBDialog();
                            break;

                            // Handle the action that the smart drawing editor wants
                            // to notify as having take effect
                        case EditFbdEx.StatusChangedF:
                            // The order matters: selection and Modified listeners first, then
                            // breakpoints adjusted to the edited layout, then the tab header
                            // rebuilt so the title stays current.
                            if (Visible && !WhileRemoving)
                                InvokeSelectionChanged();
                            InvokeModified(EventArgs.Empty);
                            UpdateBreakpoints();
                            EditorViewModel.Header = GetTitle();
                            break;

                            // Selection has changed
                        case EditFbdEx.SelFBChangedF:
                            InvokeSelectionChanged();
                            if (ProgramLanguage == ProgramLanguage.FBD && GdiOptions.FindPouInTheTree)
                            {
                                // LoadLayout suppresses exactly one tree search and is then
                                // cleared, so the next block selection does search the tree.
                                if (LoadLayout)
                                    LoadLayout = false;
                                else
                                    ProgrammingModel.FireFindPouInTheTree(InnerModel);
                            }
                            break;
                    }
                }
            }

            // Invoke default messages processing
            base.WndProc(ref m);
        }

        /// <summary>
        /// Updates the graphic properties for the current FBD editor panel.
        /// </summary>
        private void UpdateGraphicProperties()
        {
            // Properties are shown only when both the properties and the type name are non-empty;
            // otherwise the properties control is cleared.
            string properties = InnerEditor.GetProperties();
            string name = InnerEditor.GetTypeName();
            if (PropertiesControl != null)
            {
                if (!String.IsNullOrEmpty(properties) && !String.IsNullOrEmpty(name))
                    PropertiesControl.SetGraphicProperties(name, properties);
                else
                    PropertiesControl.SetGraphicProperties("", "");
            }
        }
        /// <summary>
        /// Shows the variable dialog.
        /// </summary>
        /// <returns>Value indicates whethet the variable dialog is shown.</returns>
        public bool ShowVarDialog()
        {
            // Uses the symbol under the editor's selection, and the defaults insert the chosen
            // name and do not create it at once.
            return ShowVarDialog(InnerEditor.GetSymbolName());
        }
        /// <summary>
        /// Displays the variable dialog.
        /// </summary>
        /// <param name="sSymbol">The symbol name</param>
        /// <param name="insertSymbol">Value indicates whether insert symbol after the dialog.</param>
        /// <param name="createImmediately">Value indicates whether create the variable is the dialog.</param>
        /// <returns>Value indicates whether show the variable dialog.</returns>
        public bool ShowVarDialog(string sSymbol, bool insertSymbol = true, bool createImmediately = false)
        {
            if (ProgramModel == null) return false;

            DBSrv.str_K5DBvsel selInfo;
            selInfo.hParentGroup = GroupID;
            // The preferred type comes from the element's type name, and the parent group from
            // this program.
            selInfo.hPrefType = DBSrv.FindType(DatabaseClient, DatabaseProject, InnerEditor.GetTypeName());
            selInfo.hwndParent = Handle;
            long lPoint = InnerEditor.GetSymbolPos();
            // The editor packs the position into one value: 0x00320064 gives x 100 and y 50.
            POINT p = new POINT { x = (int)(lPoint & 0xffff), y = ((int)lPoint >> 16) & 0xffff };
            selInfo.ptPos = p;
            selInfo.dwOptions = createImmediately ? (uint)203 : (uint)75;

            // The static flag blocks re-entry from any panel while a dialog is open; it is set
            // back to true after SelectVar returns.
            if (!enableVarDlg) return false; // prevent double entry
            enableVarDlg = false;

            uint hSelect = 0;
            bool bError = DBSrv.SelectVar(DatabaseClient, DatabaseProject, sSymbol, ref selInfo, ref hSelect);
            // When SelectVar returns true, the chosen name is read as an ANSI string from the
            // server buffer, the buffer is released, and the name is inserted into the editor if
            // requested.
            if (bError)
            {
                if (insertSymbol)
                {
                    IntPtr symbolBuffer = DBSrv.GetSerBuffer(DatabaseClient);
                    string swSelSymbolName = Marshal.PtrToStringAnsi(symbolBuffer);
                    DBSrv.ReleaseSerBuffer(DatabaseClient);
                    InnerEditor.InsertSymbol(swSelSymbolName);
                }
            }

            enableVarDlg = true;
            // Callers get SelectVar's result, so true means a variable was chosen.
            return bError;
        }
        /// <summary>
        /// Displays the FB selection dialog.
        /// </summary>
        /// <returns>Value indicates whether show the FB selection dialog.</returns>
        public bool ShowFBDialog()
        {
            string currentName = InnerEditor.GetTypeName();
            // Only function blocks and subprograms can be swapped, so other elements return false
            // without a dialog.
            if (!ProjectModel.IsFunctionBlockOrSubProgram(currentName))
                return false;
            FunctionBlockSelector dlg = new FunctionBlockSelector(currentName, ProjectModel);
            DialogResult result = dlg.ShowDialog(this);
            if (result == DialogResult.OK)
            {
                string selectedName = dlg.SelectedName;
                // A pick that matches the current name, ignoring case, changes nothing and returns
                // false.
                if (String.Compare(currentName, selectedName, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    // The new block's input and output counts and kind are passed so the editor
                    // can rebuild its pins.
                    InnerEditor.SetFB(dlg.SelectedItem.Name, dlg.SelectedItem.ID, (int)dlg.SelectedItem.InpNum, (int)dlg.SelectedItem.OutNum, dlg.SelectedItem.IsFunctionBlock, dlg.SelectedItem.IsDBObject);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Gets the active FB information.
        /// </summary>
        /// <returns>Value indicates whether show the active FB info.</returns>
        public bool ShowFBInfo()
        {
            FBItem fbItem = GetFBItem();
            if (fbItem == null)
                return false;
            ProgrammingModel.FireShowFBInfo(fbItem);
            return true;
        }
        /// <summary>
        /// Change the view to the active FB implementation code.
        /// </summary>
        /// <returns>Value indicates whether to shows the active FB code.</returns>
        public bool ShowFBCode()
        {
            // The type name is looked up as a UDFB across all open projects; ordinary blocks
            // return null, so this returns false.
            ProgramModel pm = ProjectModel.GetUDFB(InnerEditor.GetTypeName(), ProgrammingModel.Projects);
            if (pm != null)
            {
                ICommand cmd = CommandRepository.Instance.GetCommand(typeof(OpenUDFBProgramEditorIECCommand));
                // The inner editor is passed with the program so the opened editor knows which
                // instance it came from.
                object[] parameter = { ProgrammingModel, pm, InnerEditor };
                if (cmd != null && cmd.CanExecute(parameter))
                {
                    cmd.Execute(parameter);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Gets the symbol infomation.
        /// </summary>
        /// <param name="needBuildInfo">Value indicates whether to build the information object first.</param>
        /// <returns>The symbol description.</returns>
        public string GetSymbolInfo(bool needBuildInfo = false)
        {
            // The program model is dereferenced below without its own check, so it is expected to
            // be present whenever the project is.
            if (ProjectModel == null || InnerEditor == null)
                return String.Empty;
            Variables variables = ProjectModel.GetVariablesInfoEx(ProgramModel.Name, true, true);
            string fbName = InnerEditor.GetTypeName();
            string symbol = InnerEditor.GetSymbolName();
            // Priority is block type, then symbol variable, then selected text: a TON block named
            // T1 reads "T1 : " followed by the block info.
            if (!String.IsNullOrEmpty(fbName))
            {
                FBItem fbItem = FBUtil.FindFunctionBlock(ProjectModel.FunctionBlocks, fbName);
                // A block with no instance name gets just the block info, or its bare type name
                // when the project does not know it.
                if (String.IsNullOrEmpty(symbol))
                    return fbItem != null ? fbItem.GetInfo(needBuildInfo, true) : fbName;

                return String.Format("{0} : {1}", symbol, fbItem == null ? fbName : fbItem.GetInfo(needBuildInfo, true));
            }
            if (!String.IsNullOrEmpty(symbol))
            {
                // A plain symbol is described only when it is one of this program's variables;
                // otherwise the result is empty.
                return variables == null || variables.Count == 0 || !variables.ContainsKey(symbol) ? String.Empty : 
                       String.Format("{0} : {1}", symbol, FBItem.GetVarInfo(variables[symbol], needBuildInfo));
            }
            string selText = InnerEditor.GetSelText();
            if (!String.IsNullOrEmpty(selText))
            {
                // Selected text is tried first as a block name and then as a variable name.
                FBItem fbItem = FBUtil.FindFunctionBlock(ProjectModel.FunctionBlocks, selText);
                if (fbItem != null)
                    return String.Format("{0} : {1}", selText, fbItem.GetInfo(needBuildInfo, true));
                if (variables != null && variables.Count > 0 && variables.ContainsKey(selText))
                    return String.Format("{0} : {1}", selText, FBItem.GetVarInfo(variables[selText], needBuildInfo));
            }
            return String.Empty;
        }
        /// <summary>
        /// Gets the selection FB item.
        /// </summary>
        /// <returns>The selection FB item.</returns>
        public FBItem GetFBItem()
        {
            string fbName = InnerEditor.GetTypeName();
            if (String.IsNullOrEmpty(fbName))
                return null;
            // Null when the block type is not in the project's function block list.
            FBItem fbItem = FBUtil.FindFunctionBlock(ProjectModel.FunctionBlocks, fbName);
            if (fbItem == null)
                return null;
            string symbol = InnerEditor.GetSymbolName();
            if (!String.IsNullOrEmpty(fbName))
                fbItem.ApplyInstance(symbol, ProgramName);
            return fbItem;
        }
        /// <summary>
        /// Cleans up any resources being used.
        /// </summary>
        /// <param name="disposing">
        /// True if managed resources should be disposed; otherwise, false.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // Only managed resources held in components are released here; the base class disposes
            // the rest.
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }
        /// <summary>
        /// Initializes FBD editor.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();

            Name = "FbdEditorPanel";
            Size = new Size(640, 480);

            Resize += OnResize;
            ResumeLayout(false);
        }
    }
}
