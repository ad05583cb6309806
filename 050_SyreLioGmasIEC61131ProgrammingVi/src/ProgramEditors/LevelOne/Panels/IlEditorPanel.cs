using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Windows.Input;
using System.Windows.Threading;
using SyreLio.Controller.Command;
using SyreLio.Core.Base.Elements;
using SyreLio.GmasIEC61131Programming.Helper.Tools;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Model.Options;
using SyreLio.GmasIEC61131Programming.View.Properties;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.ContextMenu;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.Tools;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelTwo;
using SyreLio.GmasIEC61131Programming.View.TabContainer;
using SyreLio.GmasIEC61131Programming.Wrappers.K5;
using SyreLio.GmasIEC61131Programming.Wrappers.W5;
using SyreLio.GmasIEC61131Programming.Wrappers.WinAPI;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands.Editor;
using SyreLio.GmasIEC61131Programming.ViewModel.Menu;
using SyreLio.GmasIEC61131Programming.ViewModel.Tree;
using Edit = SyreLio.GmasIEC61131Programming.Wrappers.W5.Edit;
using SyreLio.Core.Base.Utils;

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Panels
{
    /// <summary>
    /// The MFC IL editor panel based on base editor implementation.
    /// </summary>
    public class IlEditorPanel : EditorPanel, IBaseEditor, IDebuggingPresenter, IPOUEditor, IBreakpointContextProvider,
        IEditorContextProvider, IEditorContextOwner, IContextMenuOwner, IContextMenuPresenter, IModifiable, ILoadLayout,
        ISfcLevelTwoEditorParamsOwner
    {
        #region constants

        /// <summary>
        /// The IL editor window ID.
        /// </summary>
        private const int WindowID = 1000;

        /// <summary>
        /// Editor notification codes.
        /// </summary>
        private const uint CR_CONTEXTMENU = 2;
        private const uint CR_SELCHANGED = 3;
        private const uint CR_DOMODSET = 4;
        private const uint CR_DOMODRESET = 5;
        private const uint UD_VARIABLEPROPERTIES = 6;
        private const uint UD_FUNCTIONBLOCKPROPERTIES = 7;
        private const uint CR_TRANSLATION_DONE = 8;
        private const uint CR_FOCUSCHANGED = 20;

        #endregion

        #region Fields

        /// <summary>
        /// The initial program text.
        /// </summary>
        private string initialProgramText;

        /// <summary>
        /// The initial program error.
        /// </summary>
        private string initialErrorMessage;

        /// <summary>
        /// Flag needLoadProgram. It is temporary mean that program not loaded, but debugging status is changed.
        /// </summary>
        private bool needLoadProgram;

        /// <summary>
        /// Dispatcher timer for send selection changed event.
        /// </summary>
        private DispatcherTimer selectionTimer;

        /// <summary>
        /// The weak reference for selection timer.
        /// </summary>
        private WeakReference weakRef;

        #endregion

        #region SelectionChanged

        /// <summary>
        /// Selection changed event.
        /// </summary>
        public SmartWeakEvent<SelectEditorEventHandler<SelectEditorEventArgs>> SelectionChanged =
            new SmartWeakEvent<SelectEditorEventHandler<SelectEditorEventArgs>>();

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public IlEditorPanel() : this(null)
        {
        }

        /// <summary>
        /// Base constructor.
        /// </summary>
        /// <param name="programmingModel">The programming model.</param>
        public IlEditorPanel(ProgrammingModel programmingModel)
        {
            Initialize();
        }

        /// <summary>
        /// Initialization.
        /// </summary>
        private void Initialize()
        {
            InitializeComponent();
            InitializeContextMenu();
            InitializeSelection();
        }

        #endregion

        #region Inherited members

        #region Context menu

        /// <summary>
        /// Initialization for context menu.
        /// </summary>
        private void InitializeContextMenu()
        {
            ContextMenuObject = new ContextMenuStrip();
            ContextMenuCommand = CommandRepository.Instance.GetCommand(typeof (ShowContextMenuIlIECCommand));
        }

        #endregion

        #region Selection

        /// <summary>
        /// Initialization for selection.
        /// </summary>
        private void InitializeSelection()
        {
            Modified = new SmartWeakEvent<EventHandler>();
            //Selection timer.
            selectionTimer = new DispatcherTimer();
            selectionTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            selectionTimer.Tick += OnSelectionTick;
        }

        #endregion

        #region EditorPanel interface methods

        /// <summary>
        /// Get this IL editor panel title, show the program name and program type in the MFC IL editor title.
        /// <example>The title will be of the form of "ProgramName (IL)".</example>
        /// </summary>
        /// <returns>Returns this IL editor panel title.</returns>
        public override string GetTitle()
        {
            if (InnerEditor == null || ProgramModel == null) return string.Empty;

            //For UDFB save instance name in title in debugging mode
            if (InnerEditor.IsDebug())
            {
                if (IsUDFB)
                {
                    string sInstance = InnerEditor.GetInstance();
                    if (!string.IsNullOrEmpty(sInstance))
                    {
                        string sParent = InnerEditor.GetParent();
                        if (!string.IsNullOrEmpty(sParent))
                            return
                                string.Format("{0} ({1}) [{2}/{3}]", ProgramName,
                                              ProgramTreeNodeModel.GetLanguageSymbol(ProgramModel), sParent, sInstance);
                        return
                            string.Format("{0} ({1}) [{2}]", ProgramName, 
                                          ProgramTreeNodeModel.GetLanguageSymbol(ProgramModel), sInstance);
                    }
                    return string.Format(Properties.Resources.IlEditorPanel_GetTitle_No_Instance, ProgramName,
                                         ProgramTreeNodeModel.GetLanguageSymbol(ProgramModel));
                }                
                return string.Format("{0} ({1})", ProgramName, ProgramTreeNodeModel.GetLanguageSymbol(ProgramModel));
            }
            
            //In edit mode we ignore instance name.
            return string.Format("{0} ({1})", ProgramName, ProgramTreeNodeModel.GetLanguageSymbol(ProgramModel));
        }

        /// <summary>
        /// Method ResizeInnerEditor.
        /// </summary>
        private void ResizeInnerEditor()
        {
            if (InnerEditor == null) return;
            InnerEditor.MoveWindow(ClientRectangle.Left, ClientRectangle.Top,
                                   ClientRectangle.Width, ClientRectangle.Height);
        }

        #endregion

        #region IBaseEditor

        /// <summary>
        /// Get the inner editor from its associated interface.
        /// </summary>
        /// <returns>Returns the inner editor object.</returns>
        protected override Edit GetInnerEditor()
        {
            return new EditStEx();
        }

        /// <summary>
        /// Open a program in this IL editor panel, called by the program model when a program is loaded from disk.
        /// </summary>
        /// <param name="component">Project Container.</param>
        public override void OpenByProgram(IProjectContainer component)
        {
            // The value 60 is passed to SetAutoEdit.
            InnerEditor.SetAutoEdit(60);

            if (GdiOptions.ShowLineNumbersInST)
                InnerEditor.SetInfos(2, new IntPtr((int)INFO_MODE.SHOW));

            InnerEditor.AutoDeclareInst(GdiOptions.AutoDeclareInstance);
            InnerEditor.PromptInstance(GdiOptions.PromptInstance);
            OpenProgram(component);
        }

        /// <summary>
        /// Open the program with debug mode.
        /// </summary>
        public void OpenProgram(IProjectContainer model)
        {
            //Disable debugging before open new program.
            if (IsProjectConnected)
                EnableDebugging(false);

            OpenProgram();
        }

        /// <summary>
        /// Open the program with provided program text.
        /// </summary>
        public void OpenProgram(IProjectContainer model, string text)
        {
            initialProgramText = text;
            OpenProgram(model);
        }
        

        /// <summary>
        /// Open the program.
        /// </summary>
        protected void OpenProgram()
        {
            // If the native editor does not exist yet, the load is deferred to OnLoad;
            // needLoadProgram is set only when there is a program to load.
            if (InnerEditor == null)
            {
                needLoadProgram = (ProgramModel != null);
                return;
            }
            InnerEditor.SetProjectPath(ProgramFolder);
            InnerEditor.SetID(ProgramID);
            if (ParentID > 0)
                InnerEditor.SetParent(ParentProgramName);
            //If the data comes from external (for fixup), we will load it here
            if (string.IsNullOrEmpty(initialProgramText))
                InnerEditor.Load(ProgramPath);
            else
            {
                InnerEditor.SetText(initialProgramText);
                initialProgramText = string.Empty;
            }
            UpdateEditorContext();
            UpdateBreakpointContext();
            // The editor is sized before the initial error is located, so the error scrolls into a
            // correctly sized window.
            ResizeInnerEditor();
            ShowInitialPos();
            // Debugging state is restored only when the program belongs to a project; a running
            // application opens the editor in debug mode with breakpoints and the current step.
            if (ProjectModel == null) return;
            var debugMode = (ProjectModel.IsProjectApplicationRun);
            EnableDebugging(debugMode);
            if (debugMode)
            {
                ShowBreakpoints();
                ShowStepping();
            }
        }

        /// <summary>
        /// Shows the initial error in the editor if any.
        /// </summary>
        private void ShowInitialPos()
        {
            // An error reported before the native editor existed is shown once here and then
            // cleared.
            if(string.IsNullOrEmpty(initialErrorMessage))
                return;
            ShowError(initialErrorMessage);
            initialErrorMessage = string.Empty;
        }

        /// <summary>
        /// Save this IL editor panel corresponding program to file.
        /// </summary>
        public void SaveProgram()
        {
            if (ProgramModel == null || InnerEditor == null || !IsModified) return;
            // A read-only file attribute is removed so the save cannot fail on it.
            FileHelper.RemoveReadOnlyAttribute(ProgramPath);
            InnerEditor.Save(ProgramPath);
            ProgramModel.SaveProgram();
            InnerEditor.SetModified(false);
            UpdateEditorContext();
        }

        /// <summary>
        /// Close this IL editor panel and the corresponding program.
        /// </summary>
        public void CloseProgram()
        {
            if (InnerEditor == null)
                return;
            InnerEditor.SetProjectPath(string.Empty);
        }

        #endregion

        #region Debugging

        /// <summary>
        /// Enable or disable debugging mode in this IL editor panel.
        /// </summary>
        /// <param name="enableDebug">Enable or disable debugging mode.</param>
        public void EnableDebugging(bool enableDebug)
        {
            if (InnerEditor == null || ProgramModel == null || ProjectModel == null) return;
            //Hangle project status event.
            if (ProgramLanguage == ProgramLanguage.IL)
            {
                if (enableDebug)
                    ProjectModel.ProjectStatusEvent += ProjectDebuggingEvent;
                else
                    ProjectModel.ProjectStatusEvent -= ProjectDebuggingEvent;
            }

            InnerEditor.SetDebug(enableDebug);
            //To disable editing in online mode even for editable projects.
            InnerEditor.SetReadOnly(IsReadOnlyProject ? true : enableDebug);
            InnerEditor.ResetStepPos();

            if (IsUDFB)
                EnableDebuggingUDFB(enableDebug);

            // On leaving debugging, breakpoints are redrawn in their disabled state.
            if (!enableDebug && ProjectModel.Breakpoints != null && ProjectModel.Breakpoints.Count > 0)
                ShowBreakpoints();

            var info = new W5TooltipInfos(enableDebug ? GdiOptions.TooltipDebug : GdiOptions.TooltipEdit);
            W5TooltipInfos.SetInfo(InnerEditor, info);
        }

        /// <summary>
        /// Enable or disable debugging mode for UDFB.
        /// </summary>
        /// <param name="enableDebug">Enable or disable debugging mode.</param>
        private void EnableDebuggingUDFB(bool enableDebug)
        {
            if (enableDebug)
            {
                //If user choose an instance
                UDFBInstanceModel udfb = ProgramModel.FindInitialInstance();
                if (udfb == null)
                {
                    UDFBInstances instances = UDFBInstances.CollectInstances(ProgramModel, true);
                    // With no chosen instance, one is picked only if exactly one exists; with zero
                    // or several, the instance is cleared and the title shows the no-instance
                    // form.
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
                    InnerEditor.SetParent(udfb.InstanceParent);
                    InnerEditor.SetInstance(udfb.InstanceName);
                }
            }
            else
            {
                InnerEditor.SetParent(string.Empty);
                InnerEditor.SetInstance(string.Empty);
            }
            InvokeModified(EventArgs.Empty);
        }

        #endregion

        #region Dictionary

        /// <summary>
        /// Set program properties for this IL editor panel.
        /// </summary>
        /// <param name="properties">The program properties.</param>
        public void SetProperties(string properties)
        {
            if (InnerEditor == null) return;            
            InnerEditor.SetProperties(properties);
        }

        #endregion

        #region Editors methods

        /// <summary>
        /// Show error in this editor panel.
        /// </summary>
        public void ShowError(string error)
        {
            if (InnerEditor == null)
            {
                initialErrorMessage = error;
                return;
            }
            // WM_SETFOCUS is sent to the inner editor window before the error is located.
            CWnd.SendMessage(InnerEditor.Handle, CWnd.WM_SETFOCUS, IntPtr.Zero, IntPtr.Zero);
            InnerEditor.LocateError(error);
        }


        /// <summary>
        /// Show all breakpoint information in this editor panel.
        /// </summary>
        public void ShowBreakpoints()
        {
            if (InnerEditor == null) return;
            // Markers are cleared before any early return, so a panel with no model ends up with
            // no breakpoints shown.
            InnerEditor.RemoveAllBkp();
            if (ProgramModel == null || ProjectModel == null) return;
            Breakpoints breakpoints = GetBreakpoints();
            if (breakpoints == null) return;
            BreakPointState state;
            foreach (var item in breakpoints)
            {
                // Markers are shown as active only while the connection is error-free and
                // debugging is not being force-stopped; otherwise the disabled variants are drawn.
                state = (ProjectModel.IsProjectConnectionNoError && !ProjectModel.IsForceToStopDebugging) ?
                    (item.Value.IsTracepoint ? BreakPointState.TRACE : BreakPointState.ON) :
                    (item.Value.IsTracepoint ? BreakPointState.TRACEDISABLED : BreakPointState.OFF);
                InnerEditor.SetBkpEx(item.Value.GetBreakpointInfo(false), (uint)state);
            }
        }

        /// <summary>
        /// Show step position in this editor panel.
        /// </summary>
        private void ShowStepping()
        {
            string steppingInfo = ProjectModel.GetSteppingLocation();
            if (string.IsNullOrEmpty(steppingInfo)) return;
            var programName = ProjectModel.GetSteppingProgramName(steppingInfo);
            //Stepping info is not for this editor.
            if (string.Compare(programName, ProgramName, StringComparison.InvariantCulture) != 0) return;
            //The editor is SFC Level2
            if (SfcLevelTwoHelper.IsSfcLevelTwo(this))
            {
                //Step position is for editor SFC Level one
                if (!SfcLevelTwoHelper.IsQualifierP1(this) && !SfcLevelTwoHelper.IsQualifierN(this) &&
                    !SfcLevelTwoHelper.IsQualifierP0(this))
                    return;

                int step = SfcLevelTwoHelper.GetStep(this);
                // Step 0 means no level-two step is selected, so no step marker is placed.
                if (step == 0) return;
                //Step position isn't for this SFC Level2 editor
                if (step != Breakpoints.GetLevelTwoStepID(steppingInfo)) return;
                //Qualifier is wrong
                if (!SfcLevelTwoHelper.IsSameQualifier(this, Breakpoints.GetLevelTwoStepQualifier(steppingInfo)))
                    return;                
            }
            InnerEditor.SetStepPos(steppingInfo);
        }

        #endregion

        #region Properties and fields

        #region IPOUEditor

        /// <summary>
        /// Whether the IL editor panel content is modified or not.
        /// </summary>
        public bool IsModified
        {
            // A program in debug mode never counts as modified, so it is never saved while
            // debugging.
            get { return InnerEditor != null && InnerEditor.IsModified() && !InnerEditor.IsDebug(); }
        }

        /// <summary>
        /// Whether any text is selected in the inner editor.
        /// </summary>
        public bool HasSelection
        {
            get { return InnerEditor != null && InnerEditor.HasSelection(); }
        }

        #endregion

        #region ActiveX editor

        /// <summary>
        /// Get the inner IL editor hWnd.
        /// </summary>
        /// <returns>Returns the inner IL editor hWnd.</returns>
        public IntPtr InnerHWND
        {
            get
            {
                if(InnerEditor == null) return IntPtr.Zero;
                return InnerEditor.Handle;
            }
        }

        /// <summary>
        /// Get the inner editor ex.
        /// </summary>
        /// <returns>Returns the inner editor ex.</returns>
        public EditStEx InnerEditorEx
        {
            get { return InnerEditor as EditStEx; }
        }

        #endregion

        #region Programming model

        /// <summary>
        /// Get the corresponding program model.
        /// </summary>
        /// <returns>Returns the corresponding program model.</returns>
        public ProgramModel ProgramModel
        {
            get { return InnerModel as ProgramModel; }
        }

        /// <summary>
        /// Get the project model which contains this program.
        /// </summary>
        public ProjectModel ProjectModel
        {
            get
            {
                if (ProgramModel == null) return null;
                return ProgramModel.Project;
            }
        }

        /// <summary>
        /// The database client.
        /// </summary>
        /// <returns>Returns the database Client.</returns>
        public uint DatabaseClient
        {
            get { return ProjectModel != null ? ProjectModel.DatabaseClient : 0; }
        }

        /// <summary>
        /// The database project.
        /// </summary>
        /// <returns>Returns the database program.</returns>
        public uint DatabaseProject
        {
            get { return ProjectModel != null ? ProjectModel.DatabaseProject : 0; }
        }

        /// <summary>
        /// Indicates if we have a read-only project.
        /// </summary>
        public bool IsReadOnlyProject
        {
            get { return ProjectModel != null && ProjectModel.ReadOnly; }
        }

        /// <summary>
        /// Whether the parent project is connected or not.
        /// </summary>
        public bool IsProjectConnected
        {
            get { return ProjectModel != null && ProjectModel.IsProjectConnected; }
        }

        /// <summary>
        /// Get this IL editor panel corresponding program model path.
        /// </summary>
        /// <returns>Returns the corresponding program path.</returns>
        public string ProgramPath
        {
            get { return ProgramModel != null ? ProgramModel.Path : String.Empty; }
        }

        /// <summary>
        /// Get this IL editor panel corresponding program model folder.
        /// </summary>
        /// <returns>Returns the corresponding program folder.</returns>
        public string ProgramFolder
        {
            get { return ProgramModel != null ? ProgramModel.Folder : String.Empty; }
        }

        /// <summary>
        /// Get the corresponding program model name.
        /// </summary>
        /// <returns>Returns the IL program name.</returns>
        public string ProgramName
        {
            get { return ProgramModel != null ? ProgramModel.Name : ""; }
        }

        /// <summary>
        /// Get corresponding program model program ID.
        /// </summary>
        /// <returns>Returns the corresponding program model program ID.</returns>
        public uint ProgramID
        {
            get { return ProgramModel != null ? ProgramModel.ProgramID : 0; }
        }

        /// <summary>
        /// Get corresponding program model program language.
        /// </summary>
        /// <returns>Returns the corresponding program model program language.</returns>
        public ProgramLanguage ProgramLanguage
        {
            get { return ProgramModel != null ? ProgramModel.ProgramLanguage : ProgramLanguage.None; }
        }

        /// <summary>
        /// Get corresponding program model group ID.
        /// </summary>
        /// <returns>Returns the corresponding program model group ID.</returns>
        public uint GroupID
        {
            get { return ProgramModel != null ? ProgramModel.GroupID : 0; }
        }

        /// <summary>
        /// Get corresponding program model parent ID.
        /// </summary>
        /// <returns>Returns the corresponding program model parent ID.</returns>
        public uint ParentID
        {
            get { return ProgramModel != null ? ProgramModel.ParentID : 0; }
        }

        /// <summary>
        /// Get corresponding program model parent program name.
        /// </summary>
        /// <returns>Returns the corresponding program model parent program name.</returns>
        public string ParentProgramName
        {
            get { return ProgramModel != null ? ProgramModel.ParentProgramName : String.Empty; }
        }

        /// <summary>
        /// Whether the corresponding program model is UDFB program or not.
        /// </summary>
        public bool IsUDFB
        {
            get { return ProgramModel != null && ProgramModel.IsUDFB(); }
        }

        #endregion

        #region Programming tools

        /// <summary>
        /// Get or set programming tools control view.
        /// </summary>
        public ProgrammingToolsView ProgrammingTools { get; set; }

        /// <summary>
        /// Get the PropertiesControl view model.
        /// </summary>
        public PropertiesControl PropertiesControl
        {
            get
            {
                var view = ProgrammingTools;
                return view != null && view.ViewModel != null ? view.ViewModel.Properties : null;
            }
        }

        /// <summary>
        /// Get the DictionaryControl view model.
        /// </summary>
        public DictionaryControl DictionaryControl
        {
            get
            {
                var view = ProgrammingTools;
                return view != null && view.ViewModel != null ? view.ViewModel.Dictionary : null;
            }
        }

        /// <summary>
        /// Get this SFC level two program model if it contains SFC level-two code, otherwise null.
        /// </summary>
        public SfcLevelTwoProgramModel SfcLevelTwoProgram
        {
            get
            {
                return ProgramLanguage != ProgramLanguage.SFC ? null : SfcLevelTwoProgramModel.MakeSfcLevelTwoProgram(ProgramModel, this); 
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// Method GetBreakpointContext.
        /// </summary>
        /// <returns></returns>
        public BreakpointLocation GetBreakpointContext()
        {
            if (InnerEditor == null) return null;
            if (ProgramModel == null || ProjectModel == null)
                return null;
            //SfcLevelTwo program?
            string stepName, transitionName;
            ProgramLanguage progLang;
            if (SfcLevelTwoHelper.IsSfcLevelTwo(this))
            {
                // Only a step with a P1, N or P0 qualifier can hold a breakpoint; any other
                // level-two context yields null.
                if (!SfcLevelTwoHelper.IsStep(this))
                    return null;
                //Only P1, N, P0 qualifiers are available.
                if (!SfcLevelTwoHelper.IsQualifierP1(this) && !SfcLevelTwoHelper.IsQualifierN(this) &&
                    !SfcLevelTwoHelper.IsQualifierP0(this))
                    return null;
                progLang = ProgramLanguage.IL;
                // Level-two breakpoints are keyed by "GS" plus the step number, the same key used
                // in GetBreakpoints and UpdateBreakpoints.
                stepName = "GS" + SfcLevelTwoHelper.GetStep(this);
                transitionName = SfcLevelTwoHelper.GetQualifierName(this);
            }
                
            else
            {
                progLang = ProgramLanguage.None;
                stepName = string.Empty;
                transitionName = string.Empty;
            }
            //Caret
            int caret = InnerEditor.GetCaret();
            //Line not 0 based in breakpoint
            uint lineNumber = BitHelper32.HiWord32((uint)caret) + 1;
            return new BreakpointLocationInTextualEditor(ProgramModel, stepName, transitionName, progLang, lineNumber);

        }

        /// <summary>
        /// Method UpdateBreakpointContext.
        /// </summary>
        public void UpdateBreakpointContext()
        {
            if (ProgramModel != null)
                ProgramModel.BreakpointContext = GetBreakpointContext();
        }

        /// <summary>
        /// Method UpdateBreakpoints.
        /// </summary>
        private void UpdateBreakpoints()
        {
            // Breakpoints are rewritten only after an edit, since line positions may have shifted.
            if (InnerEditor == null || !InnerEditor.IsModified()) return;
            if (ProgramModel == null || ProjectModel == null || ProjectModel.Breakpoints == null ||
                ProjectModel.Breakpoints.Count == 0) return;
            //Remove old
            int removed;
            if (SfcLevelTwoHelper.IsSfcLevelTwo(this))
            {
                //In the SFC Level2, we remove only breakpoints for the current parent, to allow the user to have breakpoints for the same step and qualifier in different calls.
                string curStep = "GS" + SfcLevelTwoHelper.GetStep(this);
                string curTransition = SfcLevelTwoHelper.GetQualifierName(this);
                removed = ProjectModel.RemoveBreakpointsForProgram(ProgramModel, curStep, curTransition);
            }
            else
                //In case of calls, we remove all breakpoints.
                removed = ProjectModel.RemoveBreakpointsForProgram(ProgramModel, true);
            // If nothing was removed, the editor list is not re-imported, so edits never create
            // project breakpoints that did not exist before.
            if (removed == 0) return;
            //Add new.
            var allBkps = InnerEditor.GetBkpList();
            if (!string.IsNullOrEmpty(allBkps))
            {
                // The editor returns breakpoints as one string with ';' separators; every entry,
                // including an empty trailing one, is passed to AddBreakpoint.
                string[] lines = allBkps.Split(new[] { ';' });
                foreach (var bkPointStr in lines)
                    ProjectModel.Breakpoints.AddBreakpoint(bkPointStr);
            }
            //Save.
            ProjectModel.Breakpoints.SaveBreakpoints(ProgramModel);
            ProgrammingModel.FireShowAllProgramBreakpoints(ProgramModel);
        }

        /// <summary>
        /// Method ToggleBreakpoint.
        /// </summary>
        private void ToggleBreakpoint()
        {
            // Breakpoints cannot be toggled in the simulation configuration.
            if (ProjectModel == null || ProjectModel.ProjectConfiguration == ProjectConfiguration.Release) return;
            UpdateBreakpointContext();
            if (ProgramModel.BreakpointContext == null) return;
            bool isRemoved = false;
            //Try remove.
            var breakpoints = GetBreakpoints();
            // Removal is tried first; adding happens only when nothing matched at the caret,
            // making F9 a toggle.
            if (breakpoints != null && breakpoints.Count > 0)
            {
                //Possible to remove
                isRemoved = ProjectModel.RemBreakpointEx(ProgramModel.BreakpointContext);
            }
            // With a live, error-free connection, the redraw is left to debugging events;
            // otherwise the panels are refreshed directly.
            if (isRemoved && !ProjectModel.IsProjectConnectionNoError) 
            {
                ProgrammingModel.FireShowAllProgramBreakpoints(ProgramModel);
            }                
            //Try add it.
            if (!isRemoved && ProgramModel.BreakpointContext.IsValid)
            {
                //We can add, if the breakpoints list size is < 16        
                if (ProjectModel.Breakpoints == null || ProjectModel.Breakpoints.Count == 16)
                    return;
                //Add.
                ProjectModel.AddBreakpoint(BreakpointType.Breakpoint, ProgramModel.BreakpointContext);
                if (!ProjectModel.IsProjectConnectionNoError)
                {
                    ProgrammingModel.FireShowAllProgramBreakpoints(ProgramModel);
                }
            }
            ProgrammingModel.FireUpdateAccessibility();
        }

        /// <summary>
        /// Method GetBreakpoints.
        /// </summary>
        /// <returns></returns>
        private Breakpoints GetBreakpoints()
        {
            if (ProgramModel == null) return null;
            if (!SfcLevelTwoHelper.IsSfcLevelTwo(this))
                return ProgramModel.SelectBreakpoints();
            int step = SfcLevelTwoHelper.GetStep(this);
            if (step == 0) return null;
            if (!SfcLevelTwoHelper.IsQualifierP1(this) && !SfcLevelTwoHelper.IsQualifierN(this) &&
                    !SfcLevelTwoHelper.IsQualifierP0(this))
                return null;
            return ProgramModel.SelectBreakpoints("GS" + step, SfcLevelTwoHelper.GetQualifierName(this));

        }

        #region IEditorContextProvider

        /// <summary>
        /// Gets editor context.
        /// </summary>
        public IEditorContext EditorContext
        {
            get { return ProgramModel != null ? ProgramModel.EditorContext : default(IEditorContext); }
        }

        /// <summary>
        /// Update current editor context.
        /// </summary>
        public void UpdateEditorContext()
        {
            if (ProgramModel != null && InnerEditor != null)
                ProgramModel.EditorContext = EditorContextHelper.CreateEditorContext(InnerEditor);
        }

        #endregion

        #region Processing events

        #region Key down


        /// <summary>
        /// Called when a key down event is received.
        /// </summary>
        /// <param name="e">Parameter.</param>
        protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
        {
            if (InnerEditor == null) return;
            // Editing shortcuts are handled here and return early, so they never reach the base
            // handler or CmdKeyProcessor.
            if ((e.Modifiers == Keys.Control) && (e.KeyCode == Keys.Z))
            {
                if (InnerEditor.CanUndo())
                    InnerEditor.Undo();
                return;
            }
            if ((e.Modifiers == Keys.Control) && (e.KeyCode == Keys.Y))
            {
                if (InnerEditor.CanRedo())
                    InnerEditor.Redo();
                return;
            }
            if ((e.Modifiers == Keys.Control) && (e.KeyCode == Keys.C) || (e.Modifiers == Keys.Control) && (e.KeyCode == Keys.Insert))
            {
                if (InnerEditor.CanCopy())
                    InnerEditor.Copy();
                return;
            }
            if ((e.Modifiers == Keys.Control) && (e.KeyCode == Keys.V) || (e.Modifiers == Keys.Shift && e.KeyCode == Keys.Insert))
            {
                if (InnerEditor.CanPaste())
                    InnerEditor.Paste();
                return;
            }
            if ((e.Modifiers == Keys.Control) && (e.KeyCode == Keys.X) || (e.Modifiers == Keys.Shift && e.KeyCode == Keys.Delete))
            {
                if (InnerEditor.CanCut())
                    InnerEditor.Cut();
                return;
            }
            if ((e.Modifiers == Keys.Control) && (e.KeyCode == Keys.D))
            {
                // Ctrl+D duplicates by copy then paste; it uses CanCut as its guard, so it does
                // nothing without a cut-able selection.
                if (InnerEditor.CanCut())
                {
                    InnerEditor.Copy();
                    InnerEditor.Paste();
                }
                return;
            }
            //Ctrl+F
            if ((e.Modifiers == Keys.Control) && (e.KeyCode == Keys.F) && ProcessFindKey()) 
                return;
            if ((e.Modifiers == Keys.Control) && (e.KeyCode == Keys.A))
            {
                if (InnerEditor.CanSelectAll())
                    InnerEditor.SelectAll();
                return;
            }
            if ((e.Modifiers == Keys.Control) && (e.KeyCode == Keys.Space))
            {
                InnerEditor.AutoComplete();
                return;
            }
            if ((e.Modifiers == Keys.Control) && (e.KeyCode == Keys.S))
            {
                if (InnerEditor.CanSave())
                {
                    //SfcLevelTwo PageEditor.
                    if (SfcLevelTwoHelper.IsSfcLevelTwo(this))
                        InvokeModified(new SfcLevelTwoEventArgs(SfcLevelTwoEventType.SaveLevelTwo));
                    else
                        SaveProgram();
                }
                return;
            }
            // Enter first tries to complete function block inputs; in level-two code it then
            // declares unknown variables or expands an ST template. In all other cases the key
            // continues to default processing.
            if (e.KeyCode == Keys.Enter)
            {
                if (InnerEditor.CanInsertText())
                {                    
                    InputsFB inputs = new InputsFB(InnerEditorEx, ProjectModel, true);
                    if (inputs.CanInsertText(InnerEditorEx))
                    {
                        inputs.InsertText(InnerEditorEx);
                        return;
                    }
                    //Unknown variables?
                    else
                    {   
                        //Check DROP ST command
                        if (SfcLevelTwoHelper.IsSfcLevelTwo(this))
                        {
                            List<string> vars;
                            if (UnknownVariables(out vars))
                            {
                                foreach (string sVar in vars)
                                    ShowVarDialog(sVar, false, true);
                            }
                            else
                            {
                                string symbol, template;
                                if (GetStTemplate(out symbol, out template))
                                {
                                    InsertStTemplate(symbol, template);
                                    return;
                                }
                            }
                        }
                        
                    }
                }
            }
            
            if(e.Modifiers == Keys.Shift && e.KeyCode == Keys.Space)
            {
                ProgrammingModel.FireShowFBInfo(GetFBItem());
                return;
            }

            if ((e.Modifiers == Keys.Control) && (e.KeyCode == Keys.F12))
            {                
                VariableModel variable = GetVariable();
                if (variable != null)
                    ProgrammingModel.FireSelectVariable(variable);
                return;
            }

            // Plain F12 opens the UDFB code when the type is a UDFB and otherwise selects the
            // variable; Ctrl+F12 always selects the variable.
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

            if(e.KeyCode == Keys.F2)
            {
                VariableModel variable = GetVariable();
                if (variable != null)
                {
                    var command = CommandRepository.Instance.GetCommand(typeof(SyreLio.GmasIEC61131Programming.ViewModel.Commands.Variable.RenameVariablePropertiesIECCommand));
                    if (command != null)
                    {
                        var parameter = new object[] { ProgrammingModel, variable };
                        if (command.CanExecute(parameter))
                            command.Execute(parameter);
                    }
                }
                return;
            }
            if (e.KeyCode == Keys.F9)
            {
                ToggleBreakpoint();
                return;
            }
            //(
            if (e.Modifiers == Keys.Shift && e.KeyCode == Keys.D9)
            {
                ProgrammingModel.FireShowFBInfo(GetFBItem());
                return;
            }
            //Comment out the content of selected region (Ctrl+/).
            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.OemQuestion)
            {
                if (InnerEditor.CanInsertComment())
                    InnerEditor.InsertComment();
                return;
            }

            // Keys not handled here go to the shared command key processor before the base
            // handler.
            if (CmdKeyProcessor.DefaultKeyProcess(ProgrammingModel, e))
                return;

            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Method ProcessFindKey.
        /// </summary>
        /// <returns></returns>
        private bool ProcessFindKey()
        {
            var findForm = CommandRepository.Instance.GetCommand(typeof(FindAndReplaceIECCommand));
            if (findForm != null)
            {
                var lookFor = InnerEditor != null ? InnerEditor.GetTextForFinding() : string.Empty;
                // The search text is passed only when the editor offers some.
                var parameter = string.IsNullOrEmpty(lookFor) ? new object[] { ProgrammingModel, ProgramModel } : new object[] { ProgrammingModel, ProgramModel, lookFor };
                if (findForm.CanExecute(parameter))
                {
                    findForm.Execute(parameter);
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region Key/Mouse commands

        /// <summary>
        /// Method GetVariable.
        /// </summary>
        /// <returns></returns>
        public VariableModel GetVariable()
        {
            //Local
            string symbol = InnerEditor.GetSymbolName();
            if (string.IsNullOrEmpty(symbol)) return null;
            // Variables are looked up local first, then global, then retain; the first match
            // decides the group name.
            if (ProjectModel.FindVariable(symbol, ProgramName) != 0)
                return new VariableModel(symbol, ProgramName, ProjectModel);
            //Global
            if (ProjectModel.IsGlobalVariable(symbol))
                return new VariableModel(symbol, "(Global)", ProjectModel);
            //Retain
            if (ProjectModel.IsRetainVariable(symbol))
                return new VariableModel(symbol, "(Retain)", ProjectModel);
            return null;
        }

        /// <summary>
        /// Create a list with unknown variables.    
        /// </summary>
        /// <returns>List with unknown variables.</returns>
        public bool UnknownVariables(out List<string> vars)
        {
            // vars is always assigned, even on a false return, so callers may enumerate it safely.
            vars = new List<string>();
            //Caret
            uint x, y;
            EditorContextHelper.GetCaretXY(InnerEditor, out x, out y);
            // Caret column 0 means nothing precedes the caret on this line, so there is no token
            // to check.
            if (x == 0) return false;
            //Current line
            string sLine = EditorContextHelper.GetEditorLine(InnerEditor, y + 1);
            if (string.IsNullOrEmpty(sLine)) return false;
            //Trim after x if isn't empty
            if (x < (sLine.Length - 1))
            {
                int pos = (int)x;
                if (char.IsLetterOrDigit(sLine[(int)x - 1]) && char.IsLetterOrDigit(sLine[(int)x]))
                    pos = sLine.IndexOfAny(new[] { ' ', ',', ';', ')' }, (int)x);
                // If the word runs to the end of the line, IndexOfAny returns -1 and the whole
                // line is kept.
                if (pos != -1)
                    sLine = sLine.Substring(0, pos);
            }
            //Clear whitespaces
            if (string.IsNullOrEmpty(sLine)) return false;

            sLine = sLine.Trim();
            if (string.IsNullOrEmpty(sLine)) return false;
            //Remove before ')' if exists
            int closingP = sLine.LastIndexOfAny(new[] { ';', ')' });
            if (closingP != -1)
            {
                if (closingP == (sLine.Length - 1)) return false;
                sLine = sLine.Substring(closingP+1);
                if (string.IsNullOrEmpty(sLine)) return false;
                sLine = sLine.Trim();
                if (string.IsNullOrEmpty(sLine)) return false;
            }
            //Split "param1, param2 param3" to "param1 param2 param3"
            sLine = sLine.Replace(',', ' ');
            //Clear whitespaces
            sLine = sLine.Trim();
            if (string.IsNullOrEmpty(sLine)) return false;
            //Create variables list
            Variables definedVars = ProjectModel.GetVariablesInfoEx(ProgramModel.Name, true, true);
            // After commas become spaces, double spaces yield empty entries, which the whitespace
            // check in the loop skips.
            string[] parameters = sLine.Split(new[] { ' ' });
            foreach (var param in parameters)
            {
                //Trim again.
                string parameter = param.Trim();
                if (string.IsNullOrWhiteSpace(parameter)) continue;
                //Check integer
                int intVal;
                // Numeric literals are not variables. Double.TryParse uses the current culture, so
                // a literal is recognised only if it matches that culture's decimal separator.
                if (Int32.TryParse(parameter, out intVal))
                    continue;
                //Of check double
                double doubleVal;
                if(Double.TryParse(parameter, out doubleVal))
                    continue;
                //Check reserved word
                if (CmpHelper.IsReservedWord(parameter))
                    continue;
                //Check local and global variables
                if (definedVars != null)
                {
                    if (definedVars.ContainsKey(parameter))
                        continue;
                }
                //Remove all equal
                if (!vars.Contains(parameter))
                vars.Add(parameter);
            }
            return vars.Count > 0;
        }

        /// <summary>
        /// Get the current (SFC L2) symbol and found a template (declaration).
        /// </summary>
        /// <returns>True - if the symbol is a DROP-STC command and head wasn't declared yet.</returns>
        public bool GetStTemplate(out string symbol, out string template)
        {
            symbol = InnerEditor.GetSymbolName();
            template = CmpHelper.GetStTemplate(symbol);
            if (string.IsNullOrWhiteSpace(template)) return false;
            //First line could be contain a similar substring like "CAM_BOX (Run" and second line will be "254, 0);"
            string secondPart = CmpHelper.GetStTemplateSecondPart(symbol);
            //Find current line
            string currLine = EditorContextHelper.GetEditorLine(InnerEditor);
            // A template is offered only when its second part does not follow the symbol on the
            // current line. For example "CAM_BOX (Run" followed later on the line by "254, 0);"
            // counts as already expanded.
            int symbolPos = currLine.LastIndexOf(symbol, StringComparison.InvariantCultureIgnoreCase);
            int secondPos = currLine.LastIndexOf(secondPart, StringComparison.InvariantCultureIgnoreCase);
            return secondPos == -1 || secondPos < symbolPos;
        }

        /// <summary>
        /// Insert found symbol and replace its ST heading.
        /// </summary>
        /// <param name="symbol">Found symbol.</param>
        /// <param name="template">Template.</param>
        public void InsertStTemplate(string symbol, string template)
        {
            uint caretX;
            uint caretY;
            InnerEditorEx.GetCaretXY(out caretX, out caretY);
            // The symbol at the caret is replaced by the template text, and the caret is then
            // moved one column right of its old position.
            InnerEditorEx.InsertTextInsteadOf((int)caretX, (int)caretY, template, symbol);
            InnerEditorEx.GotoXY(caretX + 1, caretY);
        }

       

        /// <summary>
        /// Method ShowVarDialog.
        /// </summary>
        /// <returns></returns>
        public bool ShowVarDialog()
        {
            return ShowVarDialog(InnerEditor.GetSymbolName());
        }

        //If anyone will close the message dialog with enter key.
        private static bool enableVarDlg = true;
        /// <summary>
        /// Show variable define dialog or variable selecting dialog.
        /// </summary>
        /// <param name="insertSymbol">Whether to insert the symbol or not when user select an existing symbol, default is true</param>
        /// <returns>True - variable dialog opened.</returns>
        public bool ShowVarDialog(string sSymbol, bool insertSymbol = true, bool createImmediately = false)
        {
            if (ProgramModel == null) return false;

            DBSrv.str_K5DBvsel OptionStruct;

            OptionStruct.hParentGroup = GroupID;
            // The preferred type is the function block type at the caret, looked up in the project
            // database.
            OptionStruct.hPrefType = DBSrv.FindType(DatabaseClient, DatabaseProject, InnerEditor.GetTypeName()); 
            
            OptionStruct.hwndParent = Handle;
            
            long lPoint = InnerEditor.GetSymbolPos();

            Types.POINT Point;
            // GetSymbolPos packs the point as low word x and next word y; for example 0x00140032
            // yields x = 50 and y = 20. Bits above 32 are dropped.
            Point.x = (int)(lPoint & 0xFFFF);
            Point.y = (int)(lPoint >> 16) & 0xFFFF;
            OptionStruct.ptPos = Point;
            OptionStruct.dwOptions =
                (uint) (createImmediately ? 203 : 75);

            // The static flag blocks re-entry across all panels while a dialog is open, for
            // example when Enter closes a message box and re-triggers the Enter handler.
            if (!enableVarDlg) return false;
            // The flag is set only after OptionStruct is built, so an early return above never
            // leaves it cleared.
            enableVarDlg = false;
            uint id = 0;
            var success = DBSrv.SelectVar(DatabaseClient, DatabaseProject, sSymbol, ref OptionStruct, ref id);
            if (success)
            {
                if (insertSymbol)
                {
                    // The selected name is read from a shared server buffer as ANSI text and the
                    // buffer is released before the symbol is inserted.
                    IntPtr buffer = DBSrv.GetSerBuffer(DatabaseClient);
                    string sSymbolName = Marshal.PtrToStringAnsi(buffer);
                    DBSrv.ReleaseSerBuffer(DatabaseClient);
                    InnerEditor.InsertSymbol(sSymbolName);
                }
            }
            // Reached on both success and failure of SelectVar, so the dialog is enabled again
            // either way; an exception from SelectVar would leave it disabled.
            enableVarDlg = true;
            return success;
        }

        /// <summary>
        /// Method ShowFBDialog.
        /// </summary>
        /// <returns></returns>
        public bool ShowFBDialog()
        {
            var fbname = InnerEditor.GetTypeName();
            if (!ProjectModel.IsFunctionBlockOrSubProgram(fbname))
                return false;
            FunctionBlockSelector fbselector = new FunctionBlockSelector(fbname, ProjectModel);
            var dialogResult = fbselector.ShowDialog(this);
            if (dialogResult == DialogResult.OK)
            {
                var selectedName = fbselector.SelectedName;
                // The name is inserted only when the chosen block differs from the current type,
                // ignoring case.
                if (string.Compare(fbname, selectedName, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    InnerEditor.InsertFB(fbselector.SelectedItem.Name);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Shows code of function block if it's UDFB and can find FB in the project.
        /// </summary>
        /// <returns>True - code was opened.</returns>
        public bool ShowFBCode()
        {
            //Find UDFB because 3 FB groups was opened in MFC editor and never arrived here.
            ProgramModel prg = ProjectModel.GetUDFB(InnerEditor.GetTypeName(), ProgrammingModel.Projects);
            if (prg != null)
            {
                var command = CommandRepository.Instance.GetCommand(typeof (OpenUDFBProgramEditorIECCommand));
                var parameter = new object[] {ProgrammingModel, prg, InnerEditor };
                if (command != null && command.CanExecute(parameter))
                {
                    command.Execute(parameter);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Method ShowListKeywordsDialog.
        /// </summary>
        public void ShowListKeywordsDialog()
        {
            if (InnerEditor == null) return;
            long lp = InnerEditor.GetSymbolPos();
            Types.POINT Point;
            uint ret = 0;
            Point.x = (int) (lp & 0xFFFF);
            Point.y = (int) (lp >> 16) & 0xFFFF;
            DBSrv.str_K5DBvsel OptionsStruct = new DBSrv.str_K5DBvsel()
            {
                hwndParent = Handle,
                ptPos = Point,
                dwOptions = 617
            };

            // The dialog returns its choice through the same shared buffer as ShowVarDialog.
            var success = DBSrv.SelectVar(DatabaseClient, DatabaseProject, "\r\n#ST#", ref OptionsStruct, ref ret);
            if(!success) return;
            IntPtr pBuf = DBSrv.GetSerBuffer(DatabaseClient);
            string sst = Marshal.PtrToStringAnsi(pBuf);
            DBSrv.ReleaseSerBuffer(DatabaseClient);
            // The buffer is always released before this check, so a debug-mode editor discards the
            // selection without leaking the buffer.
            if (InnerEditor.IsDebug()) return;
            if (!String.IsNullOrEmpty(sst))
                InnerEditor.InsertSymbol(sst);
        }

        /// <summary>
        /// Method GetSymbolInfo.
        /// </summary>
        /// <returns></returns>
        public String GetSymbolInfo(bool needBuildInfo = false)
        {
            if (ProjectModel == null || InnerEditor == null) return string.Empty;
            // The variable table is fetched before the type check, even on paths that only use the
            // function block.
            Variables variables = ProjectModel.GetVariablesInfoEx(ProgramModel.Name, true, true);
            
            string sType = InnerEditor.GetTypeName();
            string sName = InnerEditor.GetSymbolName();
            // A known type name takes precedence; without a matching function block the type name
            // is shown.
            if (!string.IsNullOrEmpty(sType))
            {
                FBItem fb = FBUtil.FindFunctionBlock(ProjectModel.FunctionBlocks, sType);
                if (string.IsNullOrEmpty(sName))
                    return fb != null ? fb.GetInfo(needBuildInfo, true) : sType;
                return string.Format("{0} : {1}", sName, fb != null ? fb.GetInfo(needBuildInfo, true) : sType);
            }
            if (!string.IsNullOrEmpty(sName))
            {
                //W5 version 
                if (variables == null || variables.Count == 0 || !variables.ContainsKey(sName)) return string.Empty;
                return string.Format("{0} : {1}", sName,
                                     FBItem.GetVarInfo(variables[sName], needBuildInfo));
            }

            string sel = InnerEditor.GetSelText();
            if (!string.IsNullOrEmpty(sel))
            {
                FBItem fb = FBUtil.FindFunctionBlock(ProjectModel.FunctionBlocks, sel);
                if (fb != null)
                    return string.Format("{0} : {1}", sel, fb.GetInfo(needBuildInfo, true));

                //W5 version
                if (variables != null && variables.Count > 0 && variables.ContainsKey(sel))
                    return string.Format("{0} : {1}", sel, FBItem.GetVarInfo(variables[sel], needBuildInfo));
            }
            return String.Empty;
        }

        /// <summary>
        /// Method GetFBItem.
        /// </summary>
        /// <returns></returns>
        public FBItem GetFBItem()
        {
            string typeName = InnerEditor.GetTypeName();
            if (string.IsNullOrEmpty(typeName)) return null;
            FBItem fb = FBUtil.FindFunctionBlock(ProjectModel.FunctionBlocks, typeName);
            if (fb == null) return null;
            string symbolName = InnerEditor.GetSymbolName();
            // The instance is applied whenever a function block was found; typeName is already
            // known not to be empty at this point.
            if (!string.IsNullOrEmpty(typeName))
                fb.ApplyInstance(symbolName, ProgramName);
            return fb;
        }

        #endregion

        #endregion

        #region Context menu

        /// <summary>
        /// Get and set context menu command.
        /// </summary>
        public ICommand ContextMenuCommand { get; set; }

        /// <summary>
        /// Get or set context menu strip.
        /// </summary>
        public ContextMenuStrip ContextMenuObject { get; set; }

        /// <summary>
        /// Display the context menu in the IL editor panel.
        /// </summary>
        /// <param name="owner">The window owner.</param>
        /// <param name="point">The screen location.</param>
        /// <param name="context">The context.</param>
        public void ShowContextMenu(Control owner, Point point, object context)
        {
            var sel = InnerEditor.GetSelText();
            // The selected text is inserted as an extra parameter only when present, so the
            // command tells the two cases apart by array length.
            var parameter = string.IsNullOrEmpty(sel) ? new object[] {ContextMenuObject, ProgrammingModel, context, owner, point} : new object[] {ContextMenuObject, ProgrammingModel, context, sel, owner, point};
            ShowContextMenu(parameter);
        } 

        /// <summary>
        /// Display the context menu in the IL editor panel.
        /// </summary>
        /// <param name="point">The screen location.</param>
        /// <param name="context">The context.</param>
        public void ShowContextMenu(Point point, object context)
        {
            var sel = InnerEditor.GetSelText();
            var parameter = string.IsNullOrEmpty(sel) ? new object[] { ContextMenuObject, ProgrammingModel, context, point } : new object[] { ContextMenuObject, ProgrammingModel, context, sel, point };
            ShowContextMenu(parameter);
        }

        /// <summary>
        /// Show context menu.
        /// </summary>
        public void ShowContextMenu(object context)
        {
            var sel = InnerEditor.GetSelText();
            var parameter = string.IsNullOrEmpty(sel) ? new object[] { ContextMenuObject, ProgrammingModel, context } : new object[] { ContextMenuObject, ProgrammingModel, context, sel };
            ShowContextMenu(parameter);
        }

        private void ShowContextMenu(object[] parameter)
        {
            if (ContextMenuCommand == null || !ContextMenuCommand.CanExecute(parameter))
                return;
            ContextMenuCommand.Execute(parameter);
        }

        /// <summary>
        /// Display the context menu in the IL editor panel.
        /// </summary>
        private void ShowContextMenu()
        {
            if (ProgramModel == null) return;
            UpdateBreakpointContext();
            UpdateEditorContext();
            var point = Control.MousePosition;
            //We pass first step for machine, but if user clicked inside of step 1, we expect editor level two param, because will fired SFCFindPattern.
            //We always returns 'null' for level one. Need to get current editor context.
            object context = ProgramLanguage != ProgramLanguage.SFC ? 
                ProgramModel : SfcLevelTwoProgram;
            
            ShowContextMenu(this, point, context);
        }

        #endregion

        #endregion

        #region Private methods

        /// <summary>
        /// Override Dispose to prevent destruction.
        /// </summary>
        /// <param name="disposing">Whether to dispose or not.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Change load layout status.
        /// </summary>
        public bool LoadLayout { get; set; }

        /// <summary>
        /// Get or set the SFC level two editor parameters.
        /// </summary>
        public SfcLevelTwoEditorParams LevelTwoEditorParams { get; set; }

        #region IBaseEditor

        #region Event handler

        private void OnLoad(object sender, EventArgs e)
        {
            ResizeInnerEditor();
            // A load deferred by OpenProgram runs once here after the window exists.
            if (!needLoadProgram) return;
                OpenProgram();
            needLoadProgram = false;
        }

        private void OnResize(object sender, EventArgs e)
        {
            ResizeInnerEditor();
        }

        #endregion

        #endregion

        #region WndPro

        /// <summary>
        /// Override WndProc to process editor events.
        /// </summary>
        /// <param name="m">Message.</param>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == (int)WM.COMMAND)
            {
                if (ProgrammingModel != null)
                {
                    // WParam of WM_COMMAND packs two 16-bit fields: the low word is the sending
                    // window ID and the high word is the notification code. For example 0x00031000
                    // is... no, 0x000303E8 gives window 1000 (0x3E8) and code 3, which is
                    // CR_SELCHANGED.
                    uint nParam = (uint)(int)m.WParam;
                    uint windowType = nParam & 0xffff;
                    uint commandType = nParam >> 16;
                    // Only notifications from the inner editor window with ID 1000 are handled;
                    // any other WM_COMMAND falls through to base.WndProc unchanged.
                    if (windowType == WindowID)
                        switch (commandType)
                        {
                            // Modification set and reset notifications are accepted but
                            // deliberately produce no action here.
                            case CR_DOMODSET:
                            case CR_DOMODRESET:
                                break;
                            case CR_CONTEXTMENU:
                                ShowContextMenu();
                                break;
                            case CR_SELCHANGED:
                                {
                                    // Repeated selection notifications within 100 ms collapse into
                                    // one tick, so a double-click that changes the selection twice
                                    // raises SelectionChanged only once.
                                    if (!selectionTimer.IsEnabled)
                                        selectionTimer.Start(); //Start timer, to avoid selection fireing during dbl-clicks.
                                }
                                break;
                            case UD_VARIABLEPROPERTIES:
                                ShowVarDialog();
                                break;
                            case UD_FUNCTIONBLOCKPROPERTIES:
                                // Ctrl held while requesting function block properties opens the
                                // UDFB code instead; returning here skips base.WndProc for this
                                // message, so the selector dialog and default processing are both
                                // bypassed.
                                if ((ModifierKeys & Keys.Control) == Keys.Control && ShowFBCode())
                                    return;
                                ShowFBDialog();
                                break;
                            // The selection event is raised only for a visible panel, but
                            // modification and breakpoint updates run even when hidden.
                            case CR_FOCUSCHANGED:
                                if (Visible)
                                    InvokeSelectionChanged();
                                InvokeModified(EventArgs.Empty);
                                UpdateBreakpoints();
                                break;
                            case CR_TRANSLATION_DONE:
                                //Explicitly invoke selection.
                                InvokeSelectionChanged();
                                // LoadLayout suppresses exactly one tree lookup: the first
                                // translation-done after a layout load clears the flag, and later
                                // ones fire FindPouInTheTree again.
                                if (ProgramLanguage == ProgramLanguage.IL &&
                                    GdiOptions.FindPouInTheTree)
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
                        }
                }
            }
            // Every WM_COMMAND, handled or not, still reaches the base window procedure except the
            // Ctrl+function-block path above.
            base.WndProc(ref m);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Method UpdateGraphicProperties.
        /// </summary>
        private void UpdateGraphicProperties()
        {
            string properties = InnerEditor.GetProperties();
            string type = InnerEditorEx.GetTypeName(0);
            //Update this graphic properties to tools control.
            if (PropertiesControl != null)
            {
                if (!String.IsNullOrEmpty(properties) && !String.IsNullOrEmpty(type))
                    PropertiesControl.SetGraphicProperties(type, properties);
                else
                    PropertiesControl.SetGraphicProperties("", "");
            }
        }

        #endregion

        #region Selection timer

        /// <summary>
        /// InvokeSelectionChanged.
        /// </summary>
        private void OnSelectionTick(object sender, EventArgs e)
        {
            // The timer is one-shot in effect: stopping it first lets the next selection
            // notification restart it.
            selectionTimer.Stop();
            UpdateGraphicProperties();
            if (Visible)
                InvokeSelectionChanged();
        }                                 

        #endregion

        #region Logic for debugging

        /// <summary>
        /// Method InvokeSelectionChanged.
        /// </summary>
        public void InvokeSelectionChanged()
        {
            //Do not shop controls if debugging was stopped
            if (ProjectModel != null && ProjectModel.IsForceToStopDebugging) 
                return;
            if (ProgramModel == null)
                return;
            UpdateEditorContext();
            //This is just for debugging, because if we have SfcLevel2 && IsQualifierP() we already have breakpoint location,
            //but when we click on step, we must clear BreakpointContext. It is companion of the comparison in 'GetBreakpoints()'
            //Update breakpoint context in any case.
            UpdateBreakpointContext();
            //Level one or level two inside.
            NamedElement inner;
            if (ProgramLanguage == ProgramLanguage.SFC)
                inner = SfcLevelTwoProgramModel.MakeSfcLevelTwoProgram(ProgramModel, this);
            else
                inner = ProgramModel;

            SelectionChanged.Raise(this, new SelectEditorEventArgs(inner));

            ProgrammingModel.FireChangeContext(inner);
        }

        public void InvokeModified(EventArgs e, bool modified)
        {
            // InnerEditor is not checked for null here, unlike most members.
            InnerEditor.SetModified(modified);
            InvokeModified(e);
        }

        /// <summary>
        /// Method ProjectDebugingEvent.
        /// </summary>
        private void ProjectDebuggingEvent(ProjectModel sender, uint comStatus, uint appStatus,
                                           DebuggingParams dbgParams)
        {
            // Debugging events can arrive off the UI thread; the handler re-enters itself on the
            // control's thread through Invoke, which blocks the caller until it completes.
            if (InvokeRequired)
            {
                ProjectEventHandler d = ProjectDebuggingEvent;
                Invoke(d, new object[] { sender, comStatus, appStatus, dbgParams });
                return;
            }

            if (InnerEditor == null || dbgParams == null) return;
            switch (dbgParams.DebuggingEvent)
            {
                //Activity fired
                case DebuggingEvent.DelAllBreakpoints:
                    // After an activity the editor's breakpoint markers reflect a stale state, so
                    // all are cleared until the next breakpoint event redraws them.
                    InnerEditor.RemoveAllBkp(); //Bkps will have old state - clear bkps after activity fired.
                    break;
                case DebuggingEvent.DelBreakpoint:
                    //Show active bkps.
                    ShowBreakpoints();
                    break;
                case DebuggingEvent.SetBreakpoint:
                    // The program name match here is case-insensitive, unlike ShowStepping which
                    // compares with InvariantCulture and is case-sensitive.
                    if (ProgramModel != null &&
                        string.Compare(ProgramName, dbgParams.GetSteppingProgramName(),
                                       StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        InnerEditor.SetBkpEx(dbgParams.DebuggingData, dbgParams.IsTracepoint ? (uint)BreakPointState.TRACE : (uint)BreakPointState.ON);
                    }
                    break;
                case DebuggingEvent.SetStepPos:
                    if (ProgramModel != null &&
                        string.Compare(ProgramName, dbgParams.GetSteppingProgramName(),
                                       StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // For a UDFB, the stop location carries the instance, so the editor
                        // switches to that instance before placing the step marker and the title
                        // is refreshed through InvokeModified.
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

        #region Components

        private IContainer components;

        /// <summary>
        /// Designer initialization.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // IlEditorPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "IlEditorPanel";
            this.Size = new System.Drawing.Size(640, 480);
            this.Load += new System.EventHandler(this.OnLoad);
            this.Resize += new System.EventHandler(this.OnResize);
            this.ResumeLayout(false);

        }

        #endregion

        #endregion
    }
}
