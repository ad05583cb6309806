/*
 * Hosts a sequential function chart editor: a vertical toolbar on the left, the level-one chart
 * panel (EditorPanel, inside panelLevel1) and a level-two pane (panelLevel2) that is collapsed
 * until a step or transition is opened for detailed editing. Toolbar clicks become calls on
 * InnerEditor, and the panel's selection and modification events come back here through PrepareUI,
 * which re-enables and re-checks the buttons. The three qualifier-mode buttons decide how the
 * level-two pane is built: one editor, a double editor with two panes, or a full editor. Only one
 * level-two control exists at a time; each switch goes hide, build, show. Before an editor is
 * replaced, its edits are written back to level one and its step or transition is unlocked. The
 * same build path serves double-clicks, the saved startup layout, debugger step positions and
 * error display, so all of them route through the Prepare/Set methods in the Level Two regions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Resources;
using System.Threading;
using System.Windows.Forms;

using SyreLio.GmasIEC61131Programming.Helper.Tools;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Model.Events;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Panels;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelTwo;
using SyreLio.GmasIEC61131Programming.View.Properties;
using SyreLio.GmasIEC61131Programming.ViewModel.Tree;

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Editors
{
    //
    //  Host for all tools (Level One)
    //
    public partial class SfcEditor : EditorControl<Panels.SfcEditorPanel>,
        IBaseEditor, IDebuggingPresenter, IPOUEditor, IBreakpointContextProvider,
        IEditorContextProvider, IEditorContextOwner, SyreLio.Core.Model.IHelpService, IModifiableOwner
    {
        /// <summary>
        /// Holds the one-shot timer from TimeoutResize. Each call creates a new timer and
        /// overwrites this field, and the tick handler sets it back to null.
        /// </summary>
        private System.Windows.Forms.Timer resizeTimer;

        /// <summary>
        /// Raised after the toolbar is refreshed, for selection changes from the level-one panel
        /// and from any level-two editor, since both subscribe OnSelectionChanged.
        /// </summary>
        public SmartWeakEvent<SelectEditorEventHandler<SelectEditorEventArgs>> SelectionChanged =
            new SmartWeakEvent<SelectEditorEventHandler<SelectEditorEventArgs>>();

        //====================================================================
        #region Constructor / Destructor (Initialization)

        public SfcEditor( ProgrammingModel programmingModel )
        {
            // InitializeEditorPanel needs the controls created here: it adds the panel to
            // panelLevel1, sets the qualifier buttons and collapses splitContainer.
            InitializeComponent();

            // aggregate editor panel
            InitializeEditorPanel(programmingModel);
        }

        public SfcEditor()
        {
            // Same setup as the model constructor, but with no programming model passed in.
            InitializeComponent();

            // aggregate editor panel
            InitializeEditorPanel(null);
        }

        /// <summary>
        /// Chains to the one-argument constructor so the panel is built and wired before
        /// OpenProgram hands it the project container.
        /// </summary>
        public SfcEditor(ProgrammingModel programmingModel, IProjectContainer model) :
            this(programmingModel)
        {
            OpenProgram(model);
        }

        // initialize GUI stuff
        void InitializeEditorPanel(ProgrammingModel programmingModel)
        {
            // level one
            EditorPanel.Load += this.OnEditorLoaded;
            // Level-one selection, modification and inner double-click events all come back to
            // this host, which refreshes the toolbar and drives the level-two pane from them.
            EditorPanel.SelectionChanged += OnSelectionChanged;
            EditorPanel.Modified += OnModified;
            EditorPanel.DoubleClickInnerEvent += OnDowbleClickInner;
            panelLevel1.Controls.Add(EditorPanel);
            // level two
            SfcLevelTwoSplitterDistance = 0;
            // The splitter percentage was set to 0 just above, so the first Update/Apply call uses
            // 50 percent. No editor exists yet, so this setter has nothing to write back.
            SfcLevelTwoControl = null;
            // resetMode true checks the one-qualifier button, so double-clicks open single
            // level-two editors until the user picks another mode.
            SetLevelTwoHidden(true);
        }
        #endregion

        /// <summary>
        /// Only the level-one panel is exposed as the modifiable object. Level-two edits reach it
        /// through SetCodeToLevelOne when an editor is hidden, replaced or saved.
        /// </summary>
        public IModifiable Modifiable { get { return EditorPanel; } }

        /// <summary>
        /// The toolbar is refreshed first, so subscribers to SelectionChanged see button states
        /// that already match the new selection.
        /// </summary>
        public void OnSelectionChanged(object sender, SelectEditorEventArgs args)
        {
            PrepareUI();
            SelectionChanged.Raise(sender, args);
        }

        void OnModified(object sender, EventArgs e)
        {
            // Plain EventArgs come from the level-one panel and only refresh the toolbar.
            // SfcLevelTwoEventArgs carry an event type chosen by a level-two editor.
            var sfcLevelTwoArgs = e as SfcLevelTwoEventArgs;
            if (sfcLevelTwoArgs == null)
            {
                PrepareUI();
                return;
            }

            switch (sfcLevelTwoArgs.EventType)
            {
                case SfcLevelTwoEventType.Modified:
                    PrepareUI();
                    break;

                case SfcLevelTwoEventType.UpdateUI:
                    PrepareUI();
                    break;

                // A level-two save request saves the whole program through SaveProgram, which
                // flushes level-two code first. This case does not call PrepareUI.
                case SfcLevelTwoEventType.SaveLevelTwo:
                    SaveProgram();
                    break;

                default:
                    PrepareUI();
                    break;
            }
        }

        void OnEditorLoaded(object sender, EventArgs e)
        {
            // Unsubscribes at once so the initial Select mode and the debugging state are applied
            // only on the first Load of the panel.
            EditorPanel.Load -= this.OnEditorLoaded;
            PrepareUI(Panels.SFCMode.Select);
            // If the project application is already running when the editor opens, debugging is
            // switched on right away and project status events are subscribed.
            EnableDebugging(IsApplicationRun);
        }

        void OnDowbleClickInner(object sender, EventArgs e)
        {
            // A double-click is ignored until the panel has its inner editor.
            if (InnerEditor == null)
            {
                return;
            }
            // The current splitter position is stored as a percentage before the pane is rebuilt.
            // The Set methods then reapply it through ApplySfcLevelTwoSplitterDistance.
            UpdateSfcLevelTwoSplitterDistance();
            // The qualifier mode is not changed here. The editor opened is the kind that matches
            // whichever qualifier button is already checked.
            if (IsOneQualifierMode)
            {
                SetLevelTwoInOneQualifier();
            }
            else if (IsTwoQualifiersMode)
            {
                SetLevelTwoInTwoQualifiers();
            }
            else if (IsAllQualifiersMode)
            {
                SetLevelTwoInAllQualifiers();
            }
        }


        //====================================================================
        #region UI Overrides

        /// <summary>
        /// Allows a control to delay initialization until the Handle has been created.
        /// </summary>
        public override void InitWin32()
        {
            // The startup layout is applied here rather than in the constructor because building
            // the level-two pane needs a live window handle and real control sizes.
            base.InitWin32();

            // Apply saved layout.
            if (SfcLevelTwoStartupLayout != null)
            {
                // The saved splitter value is a percentage of the container width, not pixels.
                // ApplySfcLevelTwoSplitterDistance converts it.
                SfcLevelTwoSplitterDistance = SfcLevelTwoStartupLayout.SplitterDistance;
                
                switch (SfcLevelTwoStartupLayout.QualifierMode)
                {
                    // PrepareLevelTwoForOneQualifier takes its qualifier from
                    // EditorPanel.DoubleClickInnerEventQualifier, so the saved qualifier has to be
                    // stored there before the call.
                    case 1:
                        EditorPanel.DoubleClickInnerEventQualifier = SfcLevelTwoStartupLayout.Qualifier1;
                        // Use Step1 and Transition1 together.
                        SetLevelTwoInOneQualifier(SfcLevelTwoStartupLayout.Step1, SfcLevelTwoStartupLayout.Transition1);
                        break;

                    // Two-qualifier layouts are rebuilt with two calls. The first opens one pane;
                    // the second finds that pane through SavePreviousState, keeps it as the first
                    // pane and adds the second. A slot whose step and transition are both 0 is
                    // skipped.
                    case 2:
                        if (SfcLevelTwoStartupLayout.Step1 != 0 || SfcLevelTwoStartupLayout.Transition1 != 0)
                        {
                            SetLevelTwoInTwoQualifiers(SfcLevelTwoStartupLayout.Step1, SfcLevelTwoStartupLayout.Transition1,
                                SfcLevelTwoStartupLayout.Qualifier1, false);
                        }
                        // updateSplitter is false in both calls, so the inner splitter is not
                        // restored from PrevSplitterDistanceInner. It is set from the saved
                        // SplitterDistanceInner afterwards.
                        if (SfcLevelTwoStartupLayout.Step2 != 0 || SfcLevelTwoStartupLayout.Transition2 != 0)
                        {
                            // After the second call, SfcLevelTwoEditor is the double editor built
                            // by PrepareLevelTwoForTwoQualifiers, which is why the cast is made.
                            SetLevelTwoInTwoQualifiers(SfcLevelTwoStartupLayout.Step2, SfcLevelTwoStartupLayout.Transition2,
                                SfcLevelTwoStartupLayout.Qualifier2, false);
                            ((SfcLevelTwoDoubleEditor)SfcLevelTwoEditor).ApplySplitterDistanceInner(SfcLevelTwoStartupLayout.SplitterDistanceInner);
                        }
                        break;

                    // As in case 1, the qualifier is placed on the panel first. Step1 is used if
                    // nonzero, otherwise Transition1.
                    case 3:
                        EditorPanel.DoubleClickInnerEventQualifier = SfcLevelTwoStartupLayout.Qualifier1;
                        // Use Step1 and Transition1 together.
                        SetLevelTwoInAllQualifiers(SfcLevelTwoStartupLayout.Step1, SfcLevelTwoStartupLayout.Transition1);
                        break;
                }

                // Forget layout.
                SfcLevelTwoStartupLayout = null;

                // The layout is consumed only once. The deferred resize then nudges the outer
                // splitter by the default -10 pixels after the container has its final width.
                this.TimeoutResize();
            }
                
        }

        void OnLoad(object sender, EventArgs e)
        {
        }

        /// <summary>
        ///  Moves the splitter of the split container after a short delay.
        ///  
        ///  At start up time of the SFC Editor the split container does not have its actual width yet,
        ///  so changing the SplitterDistance right away may be ignored or rejected.
        ///  The timer defers the change out of the current context.
        /// </summary>
        /// <param name="timeout">Delay in milliseconds.</param>
        /// <param name="distance">Amount added to the splitter distance.</param>
        public void TimeoutResize( int timeout = 200, int distance = -10)
        {
            // With the defaults, a SplitterDistance of 300 becomes 290 about 200 ms later. A
            // positive distance moves the splitter the other way.
            resizeTimer = new System.Windows.Forms.Timer();
            resizeTimer.Interval = timeout;

            // The lambda stops the timer and clears the field before touching the splitter, so
            // each timer fires at most once.
            resizeTimer.Tick += (object o, EventArgs args) =>
            {
                resizeTimer.Stop();
                resizeTimer = null;

                // Pending messages, including layout, are processed first so the relative change
                // is applied to the container's current size.
                Application.DoEvents();
                splitContainer.SplitterDistance += distance;
            };

            resizeTimer.Start();

        }
                
        #endregion
     
        //====================================================================
        #region UI

        void ShowButton(System.Windows.Forms.ToolStripButton button, Panels.SFCMode mode)
        {
            // The button takes both its enabled and its checked state from the inner editor's own
            // mode. With no inner editor it is disabled and unchecked.
            button.Enabled = InnerEditor != null && InnerEditor.CanCheck((int)mode);
            button.CheckState = (InnerEditor != null && InnerEditor.IsCheck((int)mode)) ? CheckState.Checked : CheckState.Unchecked;
        }

        void SetButton(System.Windows.Forms.ToolStripButton button, Panels.SFCMode defMode, Panels.SFCMode curMode)
        {
            // Unlike ShowButton, the checked state comes from the mode passed in by the caller,
            // which may differ from what the inner editor reports. Only the enabled state asks the
            // inner editor.
            button.Enabled = InnerEditor != null && InnerEditor.CanCheck((int)curMode);
            button.CheckState = (defMode == curMode) ? CheckState.Checked : CheckState.Unchecked;
        }

        public void SetMode(Panels.SFCMode mode)
        {
            if (InnerEditor != null)
            {
                // The mode is set on the inner editor first. The parameterless PrepareUI then
                // reads it back from the editor for the check marks.
                InnerEditor.Check((int)mode);
            }
            PrepareUI();
        }

        public delegate void CrossThreadCallbackMode(Panels.SFCMode mode);
        public void PrepareUI(Panels.SFCMode mode)
        {
            // Marshals to the UI thread with BeginInvoke, so a caller on another thread does not
            // wait for the toolbar update.
            if (InvokeRequired)
            {
                CrossThreadCallbackMode d = new CrossThreadCallbackMode(PrepareUI);
                // The delegate resolves to this same overload, which runs again on the UI thread
                // where InvokeRequired is false.
                BeginInvoke(d, new object[] { mode });
                return;
            }
            PrepareModeButtons(mode);
            PreparePushButtons();
        }

        public delegate void CrossThreadCallbackVoid();
        public void PrepareUI()
        {
            if (InvokeRequired)
            {
                CrossThreadCallbackVoid d = new CrossThreadCallbackVoid(PrepareUI);
                // Unlike the mode overload, this one uses Invoke and blocks the calling thread
                // until the toolbar refresh has finished.
                Invoke(d, new object[] { });
                return;
            }
            PrepareModeButtons();
            PreparePushButtons();
        }
        /// <summary>
        /// Used when a mode is being forced, such as Select on first load. Exactly one of these
        /// buttons is checked, the one equal to mode.
        /// </summary>
        void PrepareModeButtons(Panels.SFCMode mode)
        {
            SetButton(buttonSelection, Panels.SFCMode.Select, mode);
            SetButton(buttonAddInitialStep, Panels.SFCMode.AddFirstStep, mode);
            SetButton(buttonAddStep, Panels.SFCMode.AddStep, mode);
            SetButton(buttonAddTransition, Panels.SFCMode.AddTrans, mode);
            SetButton(buttonAddJump, Panels.SFCMode.AddJump, mode);
            SetButton(buttonAddArc, Panels.SFCMode.AddArc, mode);
            SetButton(buttonAddComment, Panels.SFCMode.AddComment, mode);
        }
        /// <summary>
        /// Here the check marks reflect whatever modes the inner editor reports, so more than one
        /// or none may show as checked.
        /// </summary>
        void PrepareModeButtons()
        {
            ShowButton(buttonSelection, Panels.SFCMode.Select);
            ShowButton(buttonAddInitialStep, Panels.SFCMode.AddFirstStep);
            ShowButton(buttonAddStep, Panels.SFCMode.AddStep);
            ShowButton(buttonAddTransition, Panels.SFCMode.AddTrans);
            ShowButton(buttonAddJump, Panels.SFCMode.AddJump);
            ShowButton(buttonAddArc, Panels.SFCMode.AddArc);
            ShowButton(buttonAddComment, Panels.SFCMode.AddComment);
        }
        void PreparePushButtons()
        {
            // Each push button is enabled only if the inner editor reports that the action applies
            // to the current selection.
            buttonEditReference.Enabled = InnerEditor != null && InnerEditor.CanEnterSelRef();
            // IsSelTrans returns the selected transition's ID, or 0 when no transition is
            // selected, so the timer button works only with a transition selected.
            buttonSetTimer.Enabled = InnerEditor != null && InnerEditor.IsSelTrans() != 0;
            buttonSwapItemStyle.Enabled = InnerEditor != null && InnerEditor.CanSwapItemStyle();
            buttonRenumber.Enabled = InnerEditor != null && InnerEditor.CanRenumber();

            // The display button is always enabled while an inner editor exists. Its tooltip names
            // the current display; an unlisted value leaves the previous tooltip as it was.
            buttonDisplayMode.Enabled = InnerEditor != null;
            if (InnerEditor != null)
            {
                switch (InnerEditor.GetDisplay())
                {
                    case (int) Panels.SFCDisplay.ShowAll:
                        buttonDisplayMode.ToolTipText = Properties.Resources.SfcEditorDisplayModeShowAll;
                        break;
                    case (int) Panels.SFCDisplay.ShowNote:
                        buttonDisplayMode.ToolTipText = Properties.Resources.SfcEditorDisplayModeShowNote;
                        break;
                    case (int) Panels.SFCDisplay.ShowAction:
                        buttonDisplayMode.ToolTipText = Properties.Resources.SfcEditorDisplayModeShowAction;
                        break;
                }
            }

            buttonCut.Enabled = InnerEditor != null && InnerEditor.CanCut();
            buttonCopy.Enabled = InnerEditor != null && InnerEditor.CanCopy();
            buttonPaste.Enabled = InnerEditor != null && InnerEditor.CanPaste();
            buttonSelectAll.Enabled = InnerEditor != null && InnerEditor.CanSelectAll();
            // Delete Selection uses the same CanCut test as Cut.
            buttonDeleteSelection.Enabled = InnerEditor != null && InnerEditor.CanCut();
            buttonUndo.Enabled = InnerEditor != null && InnerEditor.CanUndo();
            buttonRedo.Enabled = InnerEditor != null && InnerEditor.CanRedo();

            // The three qualifier-mode buttons need some selection on the chart. The selection is
            // checked again when a mode opens a level-two editor.
            buttonOneQualifierMode.Enabled = InnerEditor != null && InnerEditor.HasSelection();
            buttonTwoQualifiersMode.Enabled = InnerEditor != null && InnerEditor.HasSelection();
            buttonAllQualifiersMode.Enabled = InnerEditor != null && InnerEditor.HasSelection();
        }
        #endregion

        //====================================================================
        #region UI Events

        void CutClick(object sender, EventArgs e)
        {
            // Clipboard, select-all and undo/redo handlers forward straight to the inner editor
            // and do nothing before it exists. The toolbar is refreshed later, through the panel's
            // selection or modification events.
            if (InnerEditor != null)
            {
                InnerEditor.Cut();
            }
        }

        void CopyClick(object sender, EventArgs e)
        {
            if (InnerEditor != null)
            {
                InnerEditor.Copy();
            }
        }

        void PasteClick(object sender, EventArgs e)
        {
            if (InnerEditor != null)
            {
                InnerEditor.Paste();
            }
        }

        void SelectAllClick(object sender, EventArgs e)
        {
            if (InnerEditor != null)
            {
                InnerEditor.SelectAll();
            }
        }

        void UndoClick(object sender, EventArgs e)
        {
            if (InnerEditor != null)
            {
                InnerEditor.Undo();
            }
        }

        void RedoClick(object sender, EventArgs e)
        {
            if (InnerEditor != null)
            {
                InnerEditor.Redo();
            }
        }

        void OnSelectionModeClick(object sender, EventArgs e)
        {
            SetMode(Panels.SFCMode.Select);
        }

        void OnAddInitialStepModeClick(object sender, EventArgs e)
        {
            SetMode(Panels.SFCMode.AddFirstStep);
        }

        void OnAddStepModeClick(object sender, EventArgs e)
        {
            SetMode(Panels.SFCMode.AddStep);
        }

        void OnAddTransitionModeClick(object sender, EventArgs e)
        {
            SetMode(Panels.SFCMode.AddTrans);
        }

        void OnAddCommentModeClick(object sender, EventArgs e)
        {
            SetMode(Panels.SFCMode.AddComment);
        }

        void OnAddJumpModeClick(object sender, EventArgs e)
        {
            SetMode(Panels.SFCMode.AddJump);
        }

        void OnAddArcModeClick(object sender, EventArgs e)
        {
            SetMode(Panels.SFCMode.AddArc);
        }

        void OnEditReferenceClick(object sender, EventArgs e)
        {
            if (InnerEditor != null)
            {
                InnerEditor.EnterSelRef();
            }
            // The toolbar is refreshed after the edit because the action may change what is
            // selected and what can be done next.
            PrepareUI();
        }

        void OnSetTimerClick(object sender, EventArgs e)
        {
            if (InnerEditor != null)
            {
                InnerEditor.SetTimer();
            }
            PrepareUI();
        }

        void OnSwapItemStyleClick(object sender, EventArgs e)
        {
            if (InnerEditor != null)
            {
                InnerEditor.SwapItemStyle();
            }
            PrepareUI();
        }

        void OnRenumberClick(object sender, EventArgs e)
        {
            if (InnerEditor != null)
            {
                InnerEditor.Renumber();
            }
            PrepareUI();
        }

        void OnDisplayModeClick(object sender, EventArgs e)
        {
            // The display cycles ShowAll, ShowNote, ShowAction, then back to ShowAll. An
            // unrecognised current value also goes to ShowAll.
            ushort newDisplay = (ushort) Panels.SFCDisplay.ShowAll;
            if (InnerEditor != null)
            {
                switch (InnerEditor.GetDisplay())
                {
                    case (int) Panels.SFCDisplay.ShowAll:
                        newDisplay = (ushort) Panels.SFCDisplay.ShowNote;
                        break;
                    case (int) Panels.SFCDisplay.ShowNote:
                        newDisplay = (ushort) Panels.SFCDisplay.ShowAction;
                        break;
                    case (int) Panels.SFCDisplay.ShowAction:
                        newDisplay = (ushort) Panels.SFCDisplay.ShowAll;
                        break;
                }
                // The ushort value is written back to the inner editor. PrepareUI then updates the
                // tooltip from GetDisplay.
                InnerEditor.SetDisplay(newDisplay);
            }
            PrepareUI();
        }

        void OnOneQualifierMode(object sender, EventArgs e)
        {
            // Clicking the mode that is already checked does nothing. The button does not toggle
            // itself; its Checked state is set only by the PrepareLevelTwoUi methods and
            // SetLevelTwoHidden.
            if (IsOneQualifierMode)
            {
                return;
            }
            // The current pane width is kept as a percentage before the new mode's pane is built
            // and reapplied.
            UpdateSfcLevelTwoSplitterDistance();
            SetLevelTwoInOneQualifier();
        }

        void OnTwoQualifiersMode(object sender, EventArgs e)
        {
            if (IsTwoQualifiersMode)
            {
                return;
            }
            UpdateSfcLevelTwoSplitterDistance();
            SetLevelTwoInTwoQualifiers();
        }

        void OnAllQualifiersMode(object sender, EventArgs e)
        {
            if (IsAllQualifiersMode)
            {
                return;
            }
            UpdateSfcLevelTwoSplitterDistance();
            SetLevelTwoInAllQualifiers();
        }

        /// <summary>
        /// The delegate that EnableDebugging passes to Invoke when it is called off the UI thread.
        /// </summary>
        protected delegate void CrossThreadCallbackWithBool(bool val);
        #endregion

        #region Level Two Startup Layout

        /// <summary>
        /// Set before the window handle exists. InitWin32 reads it once to rebuild the level-two
        /// pane and then clears it.
        /// </summary>
        public SfcLevelTwoStartupLayout SfcLevelTwoStartupLayout { get; set; }

        #endregion

        #region Debugging

        /// <summary>
        /// Memory of the panes in two-qualifier mode. SavePreviousState fills it just before the
        /// double editor is replaced, and PrepareLevelTwoForTwoQualifiers reads it to decide which
        /// pane to keep.
        /// </summary>
        SfcLevelTwoEditorParams PrevFirst { get; set; }
        SfcLevelTwoEditorParams PrevSecond { get; set; }
        double PrevSplitterDistanceInner { get; set; }

        void ProjectDebuggingEvent(ProjectModel sender, uint comStatus, uint appStatus, DebuggingParams dbgParams)
        {
            // Project status events may arrive on another thread. Invoke runs the handler again on
            // the UI thread and blocks until it is done.
            if (InvokeRequired)
            {
                ProjectEventHandler d = ProjectDebuggingEvent;
                Invoke(d, new object[] { sender, comStatus, appStatus, dbgParams });
                return;
            }

            if (dbgParams == null)
            {
                return;
            }
            // Delete-all-breakpoints is applied to an open level-two editor before any check of
            // which program the event belongs to.
            if (SfcLevelTwoEditor != null && dbgParams.DebuggingEvent == DebuggingEvent.DelAllBreakpoints)
            {
                SfcLevelTwoEditor.ResetBreakpoints();
                return;
            }
            // Events for other programs, or for a step other than the one open in level two, stop
            // here.
            if (!IsDebuggingMessageForThis(dbgParams))
            {
                return;
            }
            // If no level-two editor could be prepared for the event, only step-position resets
            // and delete-all go on, and only if an editor is already open.
            if (!PrepareLevelTwoForDebugging(dbgParams))
            {
                if (dbgParams.DebuggingEvent != DebuggingEvent.ResetStepPos &&
                    dbgParams.DebuggingEvent != DebuggingEvent.DelAllBreakpoints)
                {
                    return;
                }
            }
            if (SfcLevelTwoEditor == null)
            {
                return;
            }
            switch (dbgParams.DebuggingEvent)
            {
                case DebuggingEvent.DelAllBreakpoints:
                    SfcLevelTwoEditor.ResetBreakpoints();
                    break;
                case DebuggingEvent.DelBreakpoint:
                    SfcLevelTwoEditor.ResetBreakpoints();
                    break;
                // Tracepoints pass 3 and ordinary breakpoints pass 1 as the second argument.
                case DebuggingEvent.SetBreakpoint:
                    SfcLevelTwoEditor.SetBreakpoint(dbgParams,
                        dbgParams.IsTracepoint ? 3u : 1u);
                    break;
                case DebuggingEvent.SetStepPos:
                    SfcLevelTwoEditor.SetStepPos(dbgParams);
                    break;
                case DebuggingEvent.ResetStepPos:
                    SfcLevelTwoEditor.ResetStepPos();
                    break;
            }
        }

        bool IsDebuggingMessageForThis(DebuggingParams dbgParams)
        {
            if (ProgramModel == null)
            {
                return false;
            }
            // A step-position reset is accepted for any program while a level-two editor is open,
            // so the highlight can be cleared wherever it was.
            if (SfcLevelTwoEditor != null && dbgParams.DebuggingEvent == DebuggingEvent.ResetStepPos)
            {// SFC reset related (do not test the other things)
                return true;
            }
            // Program names are compared ordinally and ignoring case. With no program model the
            // name would be empty, but the check above already returned false in that case.
            string steppingProgramName = dbgParams.GetSteppingProgramName();
            if (String.Compare(ProgramName, steppingProgramName, StringComparison.OrdinalIgnoreCase) != 0)
            {
                return false;
            }
            // When a level-two editor is open, only SetStepPos may name a different step, because
            // it can move the editor to that step. Any other event must match the step already
            // open.
            if (SfcLevelTwoEditor != null)
            {
                if (dbgParams.GetLevelTwoStepID() != SfcLevelTwoEditor.StepReference &&
                    dbgParams.DebuggingEvent != DebuggingEvent.SetStepPos)
                {
                    return false;
                }

                if (dbgParams.GetLevelTwoStepID() != SfcLevelTwoEditor.StepReference &&
                    dbgParams.DebuggingEvent != DebuggingEvent.SetStepPos)
                {
                    return false;
                }
            }
            return true;
        }

        public bool PrepareLevelTwoForDebugging(DebuggingParams dbgParams)
        {
            // A step ID of 0 means the event names no level-two step, so there is nothing to
            // prepare.
            int stepID = dbgParams.GetLevelTwoStepID();
            if (stepID == 0)
            {
                return false;
            }
            // The editor is rebuilt only for step-position events, and only when the open editor
            // does not already show this step and qualifier.
            if (NeedRefreshLevelTwoStep(dbgParams))
            {
                // For example, SetStepPos for step 12 in one-qualifier mode while step 4 is open
                // becomes SetLevelTwoInOneQualifier(12, 0). The caller then marks the position in
                // the new editor.
                if (dbgParams.DebuggingEvent == DebuggingEvent.SetStepPos ||
                    dbgParams.DebuggingEvent == DebuggingEvent.ResetStepPos)
                {
                    if (IsOneQualifierMode)
                    {
                        SetLevelTwoInOneQualifier(stepID, 0);
                    }
                    else if (IsTwoQualifiersMode)
                    {
                        SetLevelTwoInTwoQualifiers(stepID, 0, dbgParams.GetLevelTwoStepQualifierID());
                    }
                    else if (IsAllQualifiersMode)
                    {
                        SetLevelTwoInAllQualifiers(stepID, 0);
                    }
                }
            }
            // Returns true whenever any level-two editor is open, even if it was not rebuilt here.
            return SfcLevelTwoEditor != null;
        }

        bool NeedRefreshLevelTwoStep(DebuggingParams dbgParams)
        {
            return NeedRefreshLevelTwoStep(dbgParams.GetLevelTwoStepID(), dbgParams.GetLevelTwoStepQualifier());
        }
        #endregion

        #region ShowError

        bool IsErrorMessageForThis(ErrorParams ep)
        {
            if (ProgramModel == null)
            {
                return false;
            }
            string ownerProgramName = ep.GetErrorOwnerProgramName();
            // An error is shown only if its owning program name matches this editor's program,
            // compared ordinally and ignoring case.
            return String.Compare(ProgramName, ownerProgramName, StringComparison.OrdinalIgnoreCase) == 0;
        }

        void PrepareLevelTwoForShowError(ErrorParams ep)
        {
            // ErrorParams decides whether the error is in a step or a transition. The matching
            // level-two editor is opened before the error is forwarded to it.
            if (ep.IsErrorInLevelTwoStep())
            {
                PrepareLevelTwoStepForShowError(ep);
            }
            else
            {
                PrepareLevelTwoTransitionForShowError(ep);
            }
        }

        void PrepareLevelTwoTransitionForShowError(ErrorParams ep)
        {
            // Only condition-mode transition editors count as already showing the error, because
            // true is passed as isConditionMode.
            if (!NeedRefreshLevelTwoTransition(ep, true))
            {
                return;
            }
            // A transition is opened with step 0, so the Prepare methods take their transition
            // branch.
            if (IsOneQualifierMode)
            {
                SetLevelTwoInOneQualifier(0, ep.GetLevelTwoTransitionID());
            }
            else if (IsTwoQualifiersMode)
            {
                SetLevelTwoInTwoQualifiers(0, ep.GetLevelTwoTransitionID(), ep.GetLevelTwoTransitionQualifierID());
            }
            else if (IsAllQualifiersMode)
            {
                SetLevelTwoInAllQualifiers(0, ep.GetLevelTwoTransitionID());
            }
        }

        bool NeedRefreshLevelTwoTransition(ErrorParams ep, bool isConditionMode)
        {
            // With no level-two editor the pane always has to be built, whatever the transition
            // ID.
            if (SfcLevelTwoEditor == null)
            {
                return true;
            }
            // An error with transition ID 0 names no transition, so the open editor is left alone.
            int transID = ep.GetLevelTwoTransitionID();
            if (transID == 0)
            {
                return false;
            }
            // Each mode expects its own editor type. Any other type, another transition or another
            // condition/notes mode means a rebuild.
            if (IsOneQualifierMode)
            {
                var tedt = SfcLevelTwoEditor as SfcLevelTwoTransitionEditor;
                return (tedt == null || tedt.TransitionReference != transID || tedt.IsConditionMode != isConditionMode);
            }
            if (IsTwoQualifiersMode)
            {
                var edt2 = SfcLevelTwoEditor as SfcLevelTwoDoubleEditor;
                // The double editor answers for both panes through IsActualTransition.
                return (edt2 == null || !edt2.IsActualTransition(transID, isConditionMode));
            }
            if (IsAllQualifiersMode)
            {
                var atedt = SfcLevelTwoEditor as SfcLevelTwoFullTransitionEditor;
                return (atedt == null || atedt.TransitionReference != transID || atedt.IsConditionEnabled != isConditionMode);
            }
            return true;
        }

        void PrepareLevelTwoStepForShowError(ErrorParams ep)
        {
            if (!NeedRefreshLevelTwoStep(ep))
            {
                return;
            }
            // Steps open with transition 0. In two-qualifier mode the error's qualifier ID picks
            // the pane content.
            if (IsOneQualifierMode)
            {
                SetLevelTwoInOneQualifier(ep.GetLevelTwoStepID(), 0);
            }
            else if (IsTwoQualifiersMode)
            {
                SetLevelTwoInTwoQualifiers(ep.GetLevelTwoStepID(), 0, ep.GetLevelTwoStepQualifierID());
            }
            else if (IsAllQualifiersMode)
            {
                SetLevelTwoInAllQualifiers(ep.GetLevelTwoStepID(), 0);
            }
        }

        bool NeedRefreshLevelTwoStep(ErrorParams ep)
        {
            return NeedRefreshLevelTwoStep(ep.GetLevelTwoStepID(), ep.GetLevelTwoStepQualifier());
        }

        bool NeedRefreshLevelTwoStep(int stepID, string stepQualifier)
        {
            // The null-editor test comes before the ID test, so with no editor open this returns
            // true even for step 0.
            if (SfcLevelTwoEditor == null)
            {
                return true;
            }
            // Step 0 with an editor open means the event names no step, so the editor is kept.
            if (stepID == 0)
            {
                return false;
            }

            // In each mode the open editor must be that mode's type and must report this step and
            // qualifier through IsActualStep. Otherwise it is rebuilt.
            if (IsOneQualifierMode)
            {
                var stedt = SfcLevelTwoEditor as SfcLevelTwoStepEditor;
                return (stedt == null || !stedt.IsActualStep(stepID, stepQualifier));
            }
            if (IsTwoQualifiersMode)
            {
                var edt2 = SfcLevelTwoEditor as SfcLevelTwoDoubleEditor;
                return (edt2 == null || !edt2.IsActualStep(stepID, stepQualifier));
            }
            if (IsAllQualifiersMode)
            {
                var astedt = SfcLevelTwoEditor as SfcLevelTwoFullStepEditor;
                return (astedt == null || !astedt.IsActualStep(stepID, stepQualifier));
            }
            return true;
        }
        #endregion

        #region Level Two Control

        /// <summary>
        /// The three mode properties read the toolbar check marks, so the buttons are the only
        /// record of the current qualifier mode.
        /// </summary>
        public bool IsOneQualifierMode
        {
            get { return buttonOneQualifierMode.Checked; }
        }

        public bool IsTwoQualifiersMode
        {
            get { return buttonTwoQualifiersMode.Checked; }
        }

        public bool IsAllQualifiersMode
        {
            get { return buttonAllQualifiersMode.Checked; }
        }

        /// <summary>
        /// Width of the chart side as a percentage of splitContainer's width, for example 70 means
        /// 70 percent. Values below 1 mean not set yet and become 50.
        /// </summary>
        public double SfcLevelTwoSplitterDistance { get; set; }

        public UserControl SfcLevelTwoControl
        {
            get { return sfcLevelTwoControl; }
            protected set
            {
                // The outgoing editor's code is written back to level one before the reference is
                // replaced, so edits survive every swap, including setting null.
                var sfcTool = sfcLevelTwoControl as SfcLevelTwoEditor;
                if (sfcTool != null && sfcTool.IsModified)
                {// we have to save the SFC code changes to LevelOne
                    SfcLevelTwoEditor.SetCodeToLevelOne();
                }
                // The new control is stored but not added to panelLevel2. ShowLevelTwoEditor does
                // that.
                sfcLevelTwoControl = value;
            }
        }
        private UserControl sfcLevelTwoControl;

        public SfcLevelTwoEditor SfcLevelTwoEditor
        {
            // A direct cast: the property works only while the stored control is null or derives
            // from SfcLevelTwoEditor.
            get { return (SfcLevelTwoEditor)SfcLevelTwoControl; }
        }

        public int SelectedStepID
        {
            get
            {
                if (InnerEditor != null)
                {
                    // Returns the selected step's ID, or 0 when there is no inner editor or no
                    // step is selected.
                    return InnerEditor.IsSelStep();
                }
                return 0;
            }
        }

        public int SelectedTransitionID
        {
            get
            {
                if (InnerEditor != null)
                {
                    return InnerEditor.IsSelTrans();
                }
                return 0;
            }
        }

        public void SetLevelTwoHidden( bool resetMode = false)
        {
            // Only the constructor passes true, which restores one-qualifier mode as the default.
            if (resetMode)
            {
                buttonOneQualifierMode.CheckState = CheckState.Checked;
                buttonTwoQualifiersMode.CheckState = CheckState.Unchecked;
                buttonAllQualifiersMode.CheckState = CheckState.Unchecked;
            }
            // The second pane is collapsed and the splitter is locked before the editor is
            // removed, so the chart takes the whole width.
            splitContainer.Panel2Collapsed = true;
            splitContainer.IsSplitterFixed = true;
            HideLewelTwoEditor();
        }

        void SetLevelTwoInOneQualifier()
        {
            if (InnerEditor == null)
            {
                return;
            }
            int iStep = InnerEditor.IsSelStep();
            int iTrans = InnerEditor.IsSelTrans();
            // Exactly one of step and transition must be selected. Nothing selected, or both, only
            // writes a hint to the build output.
            if ((iStep == 0 && iTrans == 0) ||
                (iStep != 0 && iTrans != 0))
            {
                ShowNoSelectionMessage();
                return;
            }
            ShowSelectionMessage(iStep, iTrans);
            SetLevelTwoInOneQualifier(iStep, iTrans);
        }

        public void SetLevelTwoInOneQualifier(int step, int trans)
        {
            // The UI is prepared first because it checks the one-qualifier button and expands the
            // pane, so the mode checks seen by the new editor's callers already read
            // one-qualifier.
            PrepareLevelTwoUiForOneQualifier();
            HideLewelTwoEditor();
            // Note the argument order (trans, step). A nonzero step wins over the transition.
            PrepareLevelTwoForOneQualifier(trans, step);
            ShowLevelTwoEditor();
        }

        void SetLevelTwoInTwoQualifiers()
        {
            if (InnerEditor == null)
            {
                return;
            }
            int iStep = InnerEditor.IsSelStep();
            int iTrans = InnerEditor.IsSelTrans();
            if ((iStep == 0 && iTrans == 0) ||
                (iStep != 0 && iTrans != 0))
            {
                ShowNoSelectionMessage();
                return;
            }
            ShowSelectionMessage(iStep, iTrans);
            // The qualifier recorded by the panel for the last inner double-click picks the pane
            // content, as in one-qualifier mode.
            SetLevelTwoInTwoQualifiers(iStep, iTrans, EditorPanel.DoubleClickInnerEventQualifier);
        }

        void SetLevelTwoInTwoQualifiers(int step, int trans, int qualifier, bool updateSplitter = true)
        {
            PrepareLevelTwoUiForTwoQualifiers();

            // The previous panes must be captured before HideLewelTwoEditor, because hiding clears
            // SfcLevelTwoControl. updateSplitter false leaves PrevSplitterDistanceInner unchanged.
            SavePreviousState(updateSplitter);
            HideLewelTwoEditor();
            PrepareLevelTwoForTwoQualifiers(trans, step, qualifier, updateSplitter);
            ShowLevelTwoEditor();
        }

        void SetLevelTwoInAllQualifiers()
        {
            if (InnerEditor == null)
            {
                return;
            }
            int iStep = InnerEditor.IsSelStep();
            int iTrans = InnerEditor.IsSelTrans();
            if ((iStep == 0 && iTrans == 0) ||
                (iStep != 0 && iTrans != 0))
            {
                ShowNoSelectionMessage();
                return;
            }
            ShowSelectionMessage(iStep, iTrans);
            SetLevelTwoInAllQualifiers(iStep, iTrans);
        }

        public void SetLevelTwoInAllQualifiers(int step, int trans)
        {
            PrepareLevelTwoUiForAllQualifiers();
            HideLewelTwoEditor();
            PrepareLevelTwoForAllQualifiers(trans, step);
            ShowLevelTwoEditor();
        }
        #endregion

        #region Level Two Editor

        void OnCloseLevelTwoEditor(object sender, CloseLevelTwoEditorEventArgs args)
        {
            // In two-qualifier mode, closing one pane keeps the other when
            // UpdateTwoQualifiersEditor succeeds. Otherwise the whole level-two pane is hidden.
            if (IsTwoQualifiersMode &&
                UpdateTwoQualifiersEditor(sender as SfcLevelTwoEditor))
            {
                return;
            }
            SetLevelTwoHidden();
        }

        void ShowLevelTwoEditor()
        {
            // The edited step or transition is locked in the level-one chart before the editor
            // becomes visible in panelLevel2.
            LockSfcObject(true);
            panelLevel2.Controls.Add(SfcLevelTwoControl);
        }

        void HideLewelTwoEditor()
        {
            if (SfcLevelTwoControl == null)
            {
                return;
            }
            // While the application runs, the editor's debugging is switched off before it is
            // discarded.
            if (IsApplicationRun)
            {
                SfcLevelTwoEditor.EnableDebugging(false);
            }
            // Modified code is written back to level one here, so the setter below finds nothing
            // left to write.
            if (SfcLevelTwoEditor.IsModified)
            {
                SfcLevelTwoEditor.SetCodeToLevelOne();
            }
            // This host's handlers are removed so the discarded editor can no longer close or
            // re-select through it.
            SfcLevelTwoEditor.CloseLevelTwoEditorEvent -= OnCloseLevelTwoEditor;
            SfcLevelTwoEditor.SelectionChanged -= OnSelectionChanged; 
            // Unlocking reads SfcLevelTwoEditor, so it must happen before the control reference is
            // cleared below.
            LockSfcObject(false);
            // The current pane split is stored as a percentage while the pane is still visible.
            UpdateSfcLevelTwoSplitterDistance();
            panelLevel2.Controls.Remove(SfcLevelTwoControl);
            SfcLevelTwoControl = null;
        }

        void LockSfcObject(bool bLock)
        {
            // A double editor locks or unlocks each of its panes' items. Any other editor locks
            // only its own step or transition.
            var subsetEditor = SfcLevelTwoEditor as SfcLevelTwoDoubleEditor;
            if (subsetEditor != null)
            {
                if (subsetEditor.FirstTool != null)
                {
                    LockSfcObject(subsetEditor.FirstTool, bLock);
                }
                if (subsetEditor.SecondTool != null)
                {
                    LockSfcObject(subsetEditor.SecondTool, bLock);
                }
                return;
            }
            LockSfcObject(SfcLevelTwoEditor, bLock);
        }

        void LockSfcObject(SfcLevelTwoEditor editor, bool bLock)
        {
            if (editor == null)
            {
                return;
            }
            // An editor may report a step, a transition or both, and each one is locked or
            // unlocked by its reference in the inner editor.
            if (editor.IsStep)
            {
                InnerEditor.LockStep(bLock, editor.StepReference);
            }
            if (editor.IsTransition)
            {
                InnerEditor.LockTrans(bLock, editor.TransitionReference);
            }
        }

        void PrepareLevelTwoUiForOneQualifier()
        {
            buttonOneQualifierMode.CheckState = CheckState.Checked;
            buttonTwoQualifiersMode.CheckState = CheckState.Unchecked;
            buttonAllQualifiersMode.CheckState = CheckState.Unchecked;

            // The splitter is unlocked and the second pane shown before the stored percentage is
            // applied, for example 50 percent of 605 pixels gives 302.
            splitContainer.IsSplitterFixed = false;
            splitContainer.Panel2Collapsed = false;
            ApplySfcLevelTwoSplitterDistance();
        }

        void PrepareLevelTwoUiForTwoQualifiers()
        {
            buttonOneQualifierMode.CheckState = CheckState.Unchecked;
            buttonTwoQualifiersMode.CheckState = CheckState.Checked;
            buttonAllQualifiersMode.CheckState = CheckState.Unchecked;

            splitContainer.IsSplitterFixed = false;
            splitContainer.Panel2Collapsed = false;
            ApplySfcLevelTwoSplitterDistance();
        }

        void PrepareLevelTwoUiForAllQualifiers()
        {
            buttonOneQualifierMode.CheckState = CheckState.Unchecked;
            buttonTwoQualifiersMode.CheckState = CheckState.Unchecked;
            buttonAllQualifiersMode.CheckState = CheckState.Checked;

            splitContainer.IsSplitterFixed = false;
            splitContainer.Panel2Collapsed = false;
            ApplySfcLevelTwoSplitterDistance();
        }

        void PrepareLevelTwoForOneQualifier(int trans, int step)
        {
            // A nonzero step opens a step editor. Otherwise a transition editor is opened with
            // trans as given.
            if (step != 0)
            {
                SfcLevelTwoStepEditor tool = new SfcLevelTwoStepEditor(step, this) {Dock = DockStyle.Fill};
                tool.CloseLevelTwoEditorEvent += OnCloseLevelTwoEditor;
                tool.SelectionChanged += OnSelectionChanged; 
                // Qualifier 30 opens the action editor, 31 notes, 32 P1, 33 N and 34 P0. Any other
                // value falls back to the action editor.
                switch (EditorPanel.DoubleClickInnerEventQualifier)
                {
                    case 30:
                        tool.ShowActionEditor();
                        break;
                    case 31:
                        tool.ShowNotesEditor();
                        break;
                    case 32:
                        tool.ShowP1Editor();
                        break;
                    case 33:
                        tool.ShowNEditor();
                        break;
                    case 34:
                        tool.ShowP0Editor();
                        break;
                    default:
                        tool.ShowActionEditor();
                        break;
                }
                SfcLevelTwoControl = tool;
            }
            else
            {
                SfcLevelTwoTransitionEditor tool = new SfcLevelTwoTransitionEditor(trans, this) {Dock = DockStyle.Fill};
                tool.CloseLevelTwoEditorEvent += OnCloseLevelTwoEditor;
                tool.SelectionChanged += OnSelectionChanged; 
                // Transitions know only 31 for notes. Every other qualifier opens the condition
                // editor.
                switch (EditorPanel.DoubleClickInnerEventQualifier)
                {
                    case 30:
                        tool.ShowConditionEditor();
                        break;
                    case 31:
                        tool.ShowNotesEditor();
                        break;
                    default:
                        tool.ShowConditionEditor();
                        break;
                }
                SfcLevelTwoControl = tool;
            }
        }

        void PrepareLevelTwoForAllQualifiers(int trans, int step)
        {
            // The full editors show the whole step or transition, so no qualifier is used.
            if (step != 0)
            {
                SfcLevelTwoFullStepEditor tool = new SfcLevelTwoFullStepEditor(step, this) {Dock = DockStyle.Fill};
                tool.CloseLevelTwoEditorEvent += OnCloseLevelTwoEditor;
                tool.SelectionChanged += OnSelectionChanged; 
                tool.ShowStep();
                SfcLevelTwoControl = tool;
            }
            else
            {
                SfcLevelTwoFullTransitionEditor tool = new SfcLevelTwoFullTransitionEditor(trans, this) {Dock = DockStyle.Fill};
                tool.CloseLevelTwoEditorEvent += OnCloseLevelTwoEditor;
                tool.SelectionChanged += OnSelectionChanged; 
                tool.ShowTransition();
                SfcLevelTwoControl = tool;
            }
        }

        /// <summary>
        /// Every pane is built as a new editor. Those rebuilt from PrevFirst or PrevSecond get
        /// their reference and qualifier back, and their earlier edits were already written back by
        /// HideLewelTwoEditor.
        /// </summary>
        void PrepareLevelTwoForTwoQualifiers(int trans, int step, int qualifier, bool updateSplitter)
        {
            SfcLevelTwoEditor tool1 = null;
            SfcLevelTwoEditor tool2 = null;

            if (step != 0)
            {// need to reset step tool
                // If the requested step and qualifier already fill one pane, that pane is rebuilt
                // in place and the other kept. With no panes it becomes the only pane; with one
                // pane it becomes the second.
                if (IsSamePrevFirstToolState(true, step, qualifier))
                {
                    tool1 = PrepareSingleStepEditor(step, qualifier);
                    tool2 = PrepareSingleEditor(PrevSecond);
                }
                else if (IsSamePrevSecondToolState(true, step, qualifier))
                {
                    tool1 = PrepareSingleEditor(PrevFirst);
                    tool2 = PrepareSingleStepEditor(step, qualifier);
                }
                else if (PrevFirst == null)
                {
                    tool1 = PrepareSingleStepEditor(step, qualifier);
                }
                else if (PrevSecond == null)
                {
                    tool1 = PrepareSingleEditor(PrevFirst);
                    tool2 = PrepareSingleStepEditor(step, qualifier);
                }
                else if (PrevFirst.IsActive)
                {// of that step
                    tool1 = PrepareSingleStepEditor(step, qualifier);
                    tool2 = PrepareSingleEditor(PrevSecond);
                }
                else
                {
                    tool1 = PrepareSingleEditor(PrevFirst);
                    tool2 = PrepareSingleStepEditor(step, qualifier);
                }
            }
            else
            {// need to reset transition tool
                // The transition branch follows the same order of rules as the step branch above.
                if (IsSamePrevFirstToolState(false, trans, qualifier))
                {
                    tool1 = PrepareSingleTransitionEditor(trans, qualifier);
                    tool2 = PrepareSingleEditor(PrevSecond);
                }
                else if (IsSamePrevSecondToolState(false, trans, qualifier))
                {
                    tool1 = PrepareSingleEditor(PrevFirst);
                    tool2 = PrepareSingleTransitionEditor(trans, qualifier);
                }
                else if (PrevFirst == null)
                {
                    tool1 = PrepareSingleTransitionEditor(trans, qualifier);
                }
                else if (PrevSecond == null)
                {
                    tool1 = PrepareSingleEditor(PrevFirst);
                    tool2 = PrepareSingleTransitionEditor(trans, qualifier);
                }
                else if (PrevFirst.IsActive)
                {
                    tool1 = PrepareSingleTransitionEditor(trans, qualifier);
                    tool2 = PrepareSingleEditor(PrevSecond);
                }
                else
                {
                    tool1 = PrepareSingleEditor(PrevFirst);
                    tool2 = PrepareSingleTransitionEditor(trans, qualifier);
                }
            }
            // With no pane to show, the level-two control is cleared and nothing is built.
            if (tool1 == null && tool2 == null)
            {
                SfcLevelTwoControl = null;
                return;
            }
            // A lone editor is always moved to the first pane, so the single-pane double editor is
            // built from tool1.
            if (tool1 == null)
            {
                tool1 = tool2;
                tool2 = null;
            }
            SfcLevelTwoDoubleEditor tool = (tool2 != null) ? new SfcLevelTwoDoubleEditor(this, tool1, tool2) : new SfcLevelTwoDoubleEditor(this, tool1);
            tool.Dock = DockStyle.Fill;
            tool.CloseLevelTwoEditorEvent += OnCloseLevelTwoEditor;
            tool.SelectionChanged += OnSelectionChanged; 
            // The previous inner split is restored only when both panes exist and the caller asked
            // for it. The startup layout passes false and applies its own value.
            if (tool2 != null)
            {
                if (updateSplitter)
                {
                    tool.ApplySplitterDistanceInner(PrevSplitterDistanceInner);
                }
            }
            SfcLevelTwoControl = tool;
        }

        bool UpdateTwoQualifiersEditor(SfcLevelTwoEditor closedEditor)
        {
            if (closedEditor == null)
            {
                return false;
            }
            var tool = SfcLevelTwoEditor as SfcLevelTwoDoubleEditor;
            if (tool == null)
            {
                return false;
            }

            // The pane that was not closed becomes PrevFirst, and the double editor is rebuilt
            // around it alone.
            if (tool.FirstTool == closedEditor)
            {
                if (tool.SecondTool == null)
                {
                    return false;
                }
                PrevFirst = SaveToolPreviousState(tool.SecondTool);
                PrevSecond = null;
            }
            else if (tool.SecondTool == closedEditor)
            {
                // If the other pane is missing, or the closed editor is not one of the panes,
                // false lets the caller hide the whole level-two pane.
                if (tool.FirstTool == null)
                {
                    return false;
                }
                PrevFirst = SaveToolPreviousState(tool.FirstTool);
                PrevSecond = null;
            }
            else
            {
                return false;
            }

            // The old double editor is hidden first, writing back its code and unlocking its
            // items, before the single-pane replacement is shown.
            HideLewelTwoEditor();
            tool = new SfcLevelTwoDoubleEditor(this, PrepareSingleEditor(PrevFirst)) { Dock = DockStyle.Fill };
            tool.CloseLevelTwoEditorEvent += OnCloseLevelTwoEditor;
            tool.SelectionChanged += OnSelectionChanged; 
            SfcLevelTwoControl = tool;
            ShowLevelTwoEditor();

            return true;
        }

        void SavePreviousState(bool updateSplitter)
        {
            // Only a double editor open in two-qualifier mode leaves pane memory. Any other state
            // clears PrevFirst and PrevSecond, so the next build starts with one pane.
            if (IsTwoQualifiersMode && SfcLevelTwoControl is SfcLevelTwoDoubleEditor)
            {
                var tool = SfcLevelTwoControl as SfcLevelTwoDoubleEditor;

                PrevFirst = tool.FirstTool != null ? SaveToolPreviousState(tool.FirstTool) : null;
                PrevSecond = tool.SecondTool != null ? SaveToolPreviousState(tool.SecondTool) : null;

                if (PrevFirst != null)
                {
                    // Exactly one remembered pane ends up active. The first is active when it had
                    // focus last (ID 0) or is alone; the second only when ID 1 had focus. For
                    // example, one pane with ID 1 still marks the first active.
                    PrevFirst.IsActive = (tool.LastFocusedToolID == 0) || (PrevSecond == null);
                }
                if (PrevSecond != null)
                {
                    PrevSecond.IsActive = (tool.LastFocusedToolID == 1);
                    if (PrevSecond.IsActive && PrevFirst != null && PrevFirst.IsActive)
                    {
                        PrevSecond.IsActive = false;
                    }
                    // The inner split is read only when two panes exist, because only then does a
                    // second pane have a size to restore.
                    if (updateSplitter)
                    {
                        PrevSplitterDistanceInner = tool.UpdateSplitterDistanceInner();
                    }
                }
            }
            else
            {
                PrevFirst = null;
                PrevSecond = null;
            }
        }

        /// <summary>
        /// Inverts the qualifier mapping of PrepareSingleStepEditor and
        /// PrepareSingleTransitionEditor, so a saved pane is rebuilt in the same sub-editor. Other
        /// editor types give null.
        /// </summary>
        SfcLevelTwoEditorParams SaveToolPreviousState(SfcLevelTwoEditor levelTwoEditor)
        {
            SfcLevelTwoEditorParams result = null;
            if (levelTwoEditor is SfcLevelTwoStepEditor)
            {
                var steptool = levelTwoEditor as SfcLevelTwoStepEditor;
                int iQualifier;
                if (steptool.IsNotesMode)
                {
                    iQualifier = 31;
                }
                else if (steptool.IsP1Mode)
                {
                    iQualifier = 32;
                }
                else if (steptool.IsNMode)
                {
                    iQualifier = 33;
                }
                else if (steptool.IsP0Mode)
                {
                    iQualifier = 34;
                }
                else
                {
                    // A step editor in none of the notes, P1, N or P0 modes is saved as 30, which
                    // reopens the action editor.
                    iQualifier = 30;
                }
                result = new SfcLevelTwoStepEditorParams(steptool.StepReference, iQualifier);
            }
            else if (levelTwoEditor is SfcLevelTwoTransitionEditor)
            {
                var transtool = levelTwoEditor as SfcLevelTwoTransitionEditor;
                // A transition is saved as 30 in condition mode and 31 otherwise, matching
                // PrepareSingleTransitionEditor.
                int iQualifier = transtool.IsConditionMode ? 30 : 31;
                result = new SfcLevelTwoTransitionEditorParams(transtool.TransitionReference, iQualifier);
            }
            return result;
        }

        bool IsSamePrevFirstToolState(bool isStep, int reference, int qualifier)
        {
            return IsSamePreviousToolState(PrevFirst, isStep, reference, qualifier);
        }

        bool IsSamePrevSecondToolState(bool isStep, int reference, int qualifier)
        {
            return IsSamePreviousToolState(PrevSecond, isStep, reference, qualifier);
        }

        /// <summary>
        /// A remembered pane matches only if kind, reference and qualifier all match. A null record
        /// never matches.
        /// </summary>
        bool IsSamePreviousToolState(SfcLevelTwoEditorParams prev, bool isStep, int reference, int qualifier)
        {
            if (prev == null)
            {
                return false;
            }
            if (prev.IsStep != isStep)
            {
                return false;
            }
            if (prev.Reference != reference)
            {
                return false;
            }
            if (prev.Qualifier != qualifier)
            {
                return false;
            }
            return true;
        }

        SfcLevelTwoEditor PrepareSingleEditor(SfcLevelTwoEditorParams prev)
        {
            // A null record gives a null pane, which PrepareLevelTwoForTwoQualifiers handles by
            // showing fewer panes.
            if (prev == null)
            {
                return null;
            }
            return (!prev.IsStep) ? PrepareSingleTransitionEditor(prev.Reference, prev.Qualifier) : PrepareSingleStepEditor(prev.Reference, prev.Qualifier);
        }

        /// <summary>
        /// Builds one pane for the double editor and subscribes this host to it. Qualifiers map as
        /// in PrepareLevelTwoForOneQualifier, and unknown values open the action editor.
        /// </summary>
        SfcLevelTwoEditor PrepareSingleStepEditor(int step, int qualifier)
        {
            SfcLevelTwoStepEditor tool = new SfcLevelTwoStepEditor(step, this) { Dock = DockStyle.Fill };
            tool.CloseLevelTwoEditorEvent += OnCloseLevelTwoEditor;
            tool.SelectionChanged += OnSelectionChanged; 
            switch (qualifier)
            {
                case 30:
                    tool.ShowActionEditor();
                    break;
                case 31:
                    tool.ShowNotesEditor();
                    break;
                case 32:
                    tool.ShowP1Editor();
                    break;
                case 33:
                    tool.ShowNEditor();
                    break;
                case 34:
                    tool.ShowP0Editor();
                    break;
                default:
                    tool.ShowActionEditor();
                    break;
            }
            return tool;
        }

        /// <summary>
        /// Transition panes open notes for 31 and the condition editor for any other qualifier.
        /// </summary>
        SfcLevelTwoEditor PrepareSingleTransitionEditor(int trans, int qualifier)
        {
            SfcLevelTwoTransitionEditor tool = new SfcLevelTwoTransitionEditor(trans, this) { Dock = DockStyle.Fill };
            tool.CloseLevelTwoEditorEvent += OnCloseLevelTwoEditor;
            tool.SelectionChanged += OnSelectionChanged; 
            switch (qualifier)
            {
                case 30:
                    tool.ShowConditionEditor();
                    break;
                case 31:
                    tool.ShowNotesEditor();
                    break;
                default:
                    tool.ShowConditionEditor();
                    break;
            }
            return tool;
        }

        public bool SetSfcLevelTwoLanguage(int stepID, int transitionID, string qualifier, ProgramLanguage language)
        {
            // The step ID is used when nonzero, otherwise the transition ID. Without an open
            // level-two editor nothing changes and false is returned.
            return (SfcLevelTwoEditor != null)
                ? SfcLevelTwoEditor.ResetQualifierLanguage(
                    stepID != 0 ? stepID : transitionID, qualifier, language)
                : false;
        }

        #endregion

        #region Level Two Messages

        void ShowNoSelectionMessage()
        {
            // The hint goes to the build output rather than a dialog, so a double-click on empty
            // space does not interrupt the user.
            ProgrammingModel.FireBuildOutputMessage(
                Properties.Resources.SfcEditor_ShowNoSelectionMessage_Double_click_on_the_Step_or_Transition);
        }

        void ShowSelectionMessage(int step, int trans)
        {
            // A step takes precedence over a transition. The callers have already made sure
            // exactly one of them is nonzero.
            if (step != 0)
            {
                ProgrammingModel.FireBuildOutputMessage(
                    String.Format(
                        Properties.Resources.SfcEditor_ShowSelectionMessage_The_Substep_editor_for_Step,
                        step));
            }
            else if (trans != 0)
            {
                ProgrammingModel.FireBuildOutputMessage(
                    String.Format(
                        Properties.Resources.SfcEditor_ShowSelectionMessage_The_Substep_editor_for_Transition,
                        trans));
            }
        }
        #endregion

        void UpdateSfcLevelTwoSplitterDistance()
        {
            if (splitContainer == null)
            {
                return;
            }
            // While no percentage is stored (below 1) this sets 50 and ignores the current
            // splitter. Otherwise, for example, SplitterDistance 420 in width 600 gives 70.
            SfcLevelTwoSplitterDistance = (SfcLevelTwoSplitterDistance < 1)
                ? 50
                : ((double)splitContainer.SplitterDistance * 100) / ((double)splitContainer.Width);
        }

        void ApplySfcLevelTwoSplitterDistance()
        {
            if (splitContainer == null)
            {
                return;
            }
            if (SfcLevelTwoSplitterDistance < 1)
            {
                SfcLevelTwoSplitterDistance = 50;
            }
            // The percentage is turned back into pixels and truncated, for example 605 × 70 / 100
            // = 423.5 becomes 423.
            splitContainer.SplitterDistance = (int)(((double)splitContainer.Width * SfcLevelTwoSplitterDistance) / 100);
        }

        //====================================================================
        #region Program

        public void OpenProgram(IProjectContainer model)
        {
            EditorPanel.OpenProgram(model);
        }

        public void OpenProgram(IProjectContainer model, string text)
        {
            EditorPanel.OpenProgram(model, text);
        }

        public void SaveProgram()
        {
            // Level-two edits are written back first so that the level-one save includes them.
            if (SfcLevelTwoEditor != null && SfcLevelTwoEditor.IsModified)
            {
                SfcLevelTwoEditor.SetCodeToLevelOne();
            }
            EditorPanel.SaveProgram();
        }

        public void CloseProgram()
        {
            if (EditorPanel == null)
            {
                return;
            }
            // Debugging is switched off on the panel before it closes if the project application
            // is running.
            if (IsApplicationRun)
            {
                EditorPanel.EnableDebugging(false);
            }
            EditorPanel.CloseProgram();
        }

        public void EnableDebugging(bool enableDebug)
        {
            // Invoke blocks the caller until the UI thread has switched both levels.
            if (InvokeRequired)
            {
                CrossThreadCallbackWithBool d = new CrossThreadCallbackWithBool(EnableDebugging);
                Invoke(d, new object[] { enableDebug });
                return;
            }
            if (EditorPanel == null)
            {
                return;
            }
            EditorPanel.EnableDebugging(enableDebug);
            if (SfcLevelTwoEditor != null)
            {
                SfcLevelTwoEditor.EnableDebugging(enableDebug);
            }
            // Status events are subscribed only while debugging is on. Without a project model,
            // debug events are never received.
            if (ProjectModel != null)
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
            PrepareUI();
        }

        public void SetProperties(string properties)
        {
            if (EditorPanel == null)
            {
                return;
            }
            EditorPanel.SetProperties(properties);
        }

        public void ShowError(string error)
        {
            // The raw error text is parsed into ErrorParams, which supplies the owner program and
            // the step or transition IDs used below.
            ErrorParams ep = new ErrorParams(error);
            if (!IsErrorMessageForThis(ep))
            {
                return;
            }
            // The matching level-two editor may be opened or replaced here. If none results, the
            // error is not forwarded.
            PrepareLevelTwoForShowError(ep);
            if (SfcLevelTwoEditor == null)
            {
                return;
            }
            SfcLevelTwoEditor.ShowError(ep);
        }

        public void ShowBreakpoints()
        {
            // Level-two breakpoint marks are reset, and the level-one panel then redraws its own.
            if (SfcLevelTwoEditor != null)
            {
                SfcLevelTwoEditor.ResetBreakpoints();
            }
            if (EditorPanel != null)
            {
                EditorPanel.ShowBreakpoints();
            }
        }

        public bool IsModified
        {
            get
            {
                // Either level counts, so unsaved level-two text is reported even before it is
                // written back to level one.
                return (EditorPanel != null && EditorPanel.IsModified) ||
                       (SfcLevelTwoEditor != null && SfcLevelTwoEditor.IsModified);
            }
        }

        public bool HasSelection
        {
            get { return EditorPanel != null && EditorPanel.HasSelection; }
        }

        public IntPtr InnerHWND
        {
            get
            {
                if (EditorPanel == null)
                {
                    return IntPtr.Zero;
                }
                return EditorPanel.InnerHWND;
            }
        }

        public Wrappers.W5.Edit InnerEditor
        {
            get
            {
                if (EditorPanel == null)
                {
                    return null;
                }
                return EditorPanel.InnerEditor;
            }
        }

        public IProjectContainer InnerModel
        {
            get
            {
                if (EditorPanel == null)
                {
                    return null;
                }
                return EditorPanel.InnerModel;
            }
        }

        public ProgrammingModel ProgrammingModel
        {
            get
            {
                if (EditorPanel == null)
                {
                    return null;
                }
                return EditorPanel.ProgrammingModel;
            }
        }

        public ProgramModel ProgramModel
        {
            // Null when the panel's model is not a ProgramModel, in which case the program-derived
            // properties below return null, empty or 0.
            get { return InnerModel as ProgramModel; }
        }

        public ProjectModel ProjectModel
        {
            get
            {
                if (ProgramModel == null)
                {
                    return null;
                }
                return ProgramModel.Project;
            }
        }

        public bool IsApplicationRun
        {
            // False whenever there is no project. Debugging setup and close-time handling depend
            // on this value.
            get { return ProjectModel != null && ProjectModel.IsProjectApplicationRun; }
        }

        public string ProgramPath
        {
            get
            {
                if (ProgramModel == null)
                {
                    return string.Empty;
                }
                return ProgramModel.Path;
            }
        }

        public string ProgramName
        {
            get
            {
                if (ProgramModel == null)
                {
                    return string.Empty;
                }
                return ProgramModel.Name;
            }
        }

        public uint ProgramID
        {
            get
            {
                if (ProgramModel == null)
                {
                    return 0;
                }
                return ProgramModel.ProgramID;
            }
        }
        #endregion

        //====================================================================
        #region Breakpoint / Editor Context

        public BreakpointLocation GetBreakpointContext()
        {
            // The level-two editor updates its breakpoint context first. The location itself is
            // always taken from the level-one panel.
            if (SfcLevelTwoEditor != null)
            {
                SfcLevelTwoEditor.UpdateBreakpointContext();
            }
            if (EditorPanel != null)
            {
                return EditorPanel.GetBreakpointContext();
            }
            return null;
        }

        public void UpdateBreakpointContext()
        {
            if (SfcLevelTwoEditor != null)
            {
                SfcLevelTwoEditor.UpdateBreakpointContext();
            }
            if (EditorPanel != null)
            {
                EditorPanel.UpdateBreakpointContext();
            }
        }

        public IEditorContext EditorContext
        {
            get
            {
                if (EditorPanel == null)
                {
                    return null;
                }
                return EditorPanel.EditorContext;
            }
        }

        public void UpdateEditorContext()
        {
            if (EditorPanel == null)
            {
                return;
            }
            // Level one handles the context when no level-two editor is open or when the chart has
            // focus. Otherwise the level-two editor does.
            if (SfcLevelTwoEditor == null || EditorPanel.ContainsFocus)
            {
                EditorPanel.UpdateEditorContext();
                return;
            }
            SfcLevelTwoEditor.UpdateEditorContext();
        }
        #endregion

        //====================================================================
        #region Help

        public string HelpKey
        {
            // The help key comes from the language symbol of the program model, passed through
            // PrintHelpKeyForIEC.
            get { return ProgrammingModel.PrintHelpKeyForIEC(GetSymbol()); }
        }

        string GetSymbol()
        {
            return ProgramTreeNodeModel.GetLanguageSymbol(ProgramModel);
        }
        #endregion
    }
}
