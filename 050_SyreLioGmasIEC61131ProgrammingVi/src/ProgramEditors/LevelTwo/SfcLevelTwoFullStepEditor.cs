/*
 * Hosts up to five child editors for one SFC step: an action section, the P1, N and P0 qualifier
 * sections and a notes section. They are stacked in a two-column table whose rows are rebuilt from
 * the checked state of the matching toolbar buttons. Each child is created lazily by an Init
 * method, opened with the text the owning level-one editor stores for this step and section, and
 * written back through the Set*CodeToLevelOne methods only when it reports a modification. Hiding
 * a section first writes its text back and then closes its program during the row rebuild, so that
 * order must be kept. Breakpoints and step position go to the P1, N or P0 child by qualifier
 * string, and errors also to the Action child, opening a hidden section first. The modified state
 * is the OR of the children, and each child's Modified event is forwarded to the owner.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using SyreLio.GmasIEC61131Programming.Helper;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Wrappers.W5;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Editors;

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelTwo
{
    /// <summary>
    /// Represent a full SFC step editor (that can contain all five possible editors at the same time).
    /// </summary>
    public sealed partial class SfcLevelTwoFullStepEditor : SfcLevelTwoEditor
    {
        #region Constructors

        /// <summary>
        /// SfcLevelTwoFullStepEditor constructor.
        /// </summary>
        /// <param name="stepReference">Step level reference (the step id).</param>
        /// <param name="sfcLevelOneEditor">The owner of the Level Two SFC Editor.</param>
        public SfcLevelTwoFullStepEditor(Int32 stepReference, IBaseEditor sfcLevelOneEditor)
            : this(sfcLevelOneEditor)
        {
            // StepReference is the key for every level-one lookup (GetStepCode_*, SetStepCode_*,
            // GetStepNote) and for the "GS" breakpoint location, so it must be set before ShowStep
            // or any Init method runs.
            StepReference = stepReference;
            TransitionReference = 0; //Not used.
            // For step 12 the label reads "Step: 12", and Title returns exactly this text.
            labelStep.Text = string.Format(@"Step: {0}", stepReference);
        }

        /// <summary>
        /// SfcLevelTwoFullStepEditor constructor.
        /// </summary>
        /// <param name="sfcLevelOneEditor">The owner of the Level Two SFC Editor.</param>
        public SfcLevelTwoFullStepEditor(IBaseEditor sfcLevelOneEditor)
            : base(sfcLevelOneEditor)
        {
            // The designer sets neither Checked nor CheckOnClick on the section buttons, so all
            // five start unchecked and every Is*Enabled property is false until ShowStep or a Show
            // method checks them.
            InitializeComponent();
        }

        #endregion

        /// <summary>
        /// Returns the toolbar label, which only the step constructor rewrites; through the
        /// owner-only constructor it keeps the designer text "Step".
        /// </summary>
        public override string Title
        {
            get { return labelStep.Text; }
        }

        #region IModified

        /// <summary>
        /// Indicate whether the editor is modified.
        /// </summary>
        public override Boolean IsModified
        {
            get
            {
                // Returns true as soon as any created child reports a modification, checked in the
                // order Action, P1, N, P0, Notes. A section that was created and later hidden
                // still counts, because the test uses the editor reference, not the button state.
                if (ActionEditor != null && ActionBaseEditor != null && ActionBaseEditor.IsModified) return true;
                if (P1Editor != null && P1BaseEditor != null && P1BaseEditor.IsModified) return true;
                if (NEditor != null && NBaseEditor != null && NBaseEditor.IsModified) return true;
                if (P0Editor != null && P0BaseEditor != null && P0BaseEditor.IsModified) return true;
                if (NotesEditor != null && NotesBaseEditor != null && NotesBaseEditor.IsModified) return true;

                return false;
            }
            set
            {
                // Pushes the same flag into every created child's inner editor, whether its
                // section is visible or hidden; nothing is stored on this control itself.
                if (ActionEditor != null && ActionBaseEditor != null &&  ActionBaseEditor.InnerEditor != null) ActionBaseEditor.InnerEditor.SetModified(value);
                if (P1Editor != null && P1BaseEditor != null &&  P1BaseEditor.InnerEditor != null) P1BaseEditor.InnerEditor.SetModified(value);
                if (NEditor != null && NBaseEditor != null &&  NBaseEditor.InnerEditor != null) NBaseEditor.InnerEditor.SetModified(value);
                if (P0Editor != null && P0BaseEditor != null &&  P0BaseEditor.InnerEditor != null) P0BaseEditor.InnerEditor.SetModified(value);
                if (NotesEditor != null && NotesBaseEditor != null &&  NotesBaseEditor.InnerEditor != null) NotesBaseEditor.InnerEditor.SetModified(value);
            }
        }
        /// <summary>
        /// Handles the Modified event of a level two editor.
        /// Raise Modified event for the owner.
        /// </summary>
        private void OnLevelTwoModified(Object sender, EventArgs e)
        {
            // Forwards a child's change to the owner, passing the aggregate IsModified of the
            // whole step rather than the child's own flag, so the owner sees false only when no
            // child is modified. If the owner is not an IModifiableOwner or has no Modifiable, the
            // notification is dropped.
            IModifiableOwner modifiableOwner = this.SfcLevelOneEditor as IModifiableOwner;
            if (modifiableOwner != null && modifiableOwner.Modifiable != null)
            {
                modifiableOwner.Modifiable.InvokeModified(e, this.IsModified);
            }
        }

        /// <summary>
        /// Subscribe to the Modified event of a level two editor.
        /// </summary>
        private void SubscribeToLevelTwoEditorModification(IBaseEditor editor)
        {
            // Editors that are not IModifiableOwner or have no Modifiable are not observed. Each
            // call attaches OnLevelTwoModified once more, and every Init method calls this, so
            // re-initialising an existing editor adds another subscription and the owner is
            // notified once per subscription.
            IModifiableOwner modifiableOwner = editor as IModifiableOwner;
            if (modifiableOwner != null && modifiableOwner.Modifiable != null)
            {
                modifiableOwner.Modifiable.Modified += OnLevelTwoModified;
            }
        }
        #endregion

        #region IProgrammingEditor

        /// <summary>
        /// Set the code of the current SFC step to the Level One SFC Editor.
        /// </summary>
        public override void SetCodeToLevelOne()
        {
            // Only visible sections are written back, in the order Action, Notes, P1, N, P0. Each
            // helper returns early unless its editor is modified, so a second call with no new
            // edits writes nothing. Hidden sections were already written back by their Hide
            // method.
            if (IsActionEnabled) SetActionCodeToLevelOne();
            if (IsNotesEnabled) SetNotesCodeToLevelOne();
            if (IsP1Enabled) SetP1CodeToLevelOne();
            if (IsNEnabled) SetNCodeToLevelOne();
            if (IsP0Enabled) SetP0CodeToLevelOne();
        }

        /// <summary>
        /// Enable/Disable debugging
        /// </summary>
        /// <param name="enableDebug">Enable/Disable debugging. True=Enable, False=Disable</param>
        public override void EnableDebugging(bool enableDebug)
        {
            // Every visible section's editor must be set and implement IBaseEditor, otherwise the
            // call throws.
            if (IsActionEnabled) ActionBaseEditor.EnableDebugging(enableDebug);
            if (IsNotesEnabled) NotesBaseEditor.EnableDebugging(enableDebug);
            if (IsP1Enabled) P1BaseEditor.EnableDebugging(enableDebug);
            if (IsNEnabled) NBaseEditor.EnableDebugging(enableDebug);
            if (IsP0Enabled) P0BaseEditor.EnableDebugging(enableDebug);
        }

        /// <summary>
        /// Reset all breakpoint
        /// </summary>
        public override void ResetBreakpoints()
        {
            // Only the qualifier sections carry breakpoints here; Action and Notes are left alone.
            // The location passed on is "GS" plus the step id, e.g. step 4 gives "GS4", paired
            // with the qualifier name to select the breakpoints.
            if (IsP1Enabled)
            {
                ResetQualifierBreakpoints(P1BaseEditor, "GS" + StepReference, "P1");
            }
            if (IsNEnabled)
            {
                ResetQualifierBreakpoints(NBaseEditor, "GS" + StepReference, "N");
            }
            if (IsP0Enabled)
            {
                ResetQualifierBreakpoints(P0BaseEditor, "GS" + StepReference, "P0");
            }
        }

        /// <summary>
        /// Returns the editor's inner model when it is a ProgramModel, otherwise null. The direct
        /// cast throws InvalidCastException for an editor that is not an IPOUEditor, and a null
        /// editor fails on the InnerModel access.
        /// </summary>
        private ProgramModel GetQualifierProgram(IBaseEditor qualifierEditor)
        {
            return ((IPOUEditor) qualifierEditor).InnerModel as ProgramModel;
        }
        /// <summary>
        /// These three wrappers read the model of one qualifier section, so that section's editor
        /// must already exist when they are called.
        /// </summary>
        private ProgramModel GetP0Program()
        {
            return GetQualifierProgram(P0BaseEditor);
        }
        private ProgramModel GetNProgram()
        {
            return GetQualifierProgram(NBaseEditor);
        }
        private ProgramModel GetP1Program()
        {
            return GetQualifierProgram(P1BaseEditor);
        }

        /// <summary>
        /// Clears every breakpoint drawn in the section, then redraws only those the program model
        /// holds for this step location and qualifier. It returns silently when there is no editor
        /// or inner editor. When only the model or the breakpoint selection is missing, the removal
        /// has already happened and nothing is redrawn.
        /// </summary>
        private void ResetQualifierBreakpoints(IBaseEditor qualifierEditor, string sfcLocation, string sfcActionBlock)
        {
            if (qualifierEditor == null || qualifierEditor.InnerEditor == null) return;

            //clear breakpoints on the qualifier editor
            qualifierEditor.InnerEditor.RemoveAllBkp();

            ProgramModel program = GetQualifierProgram(qualifierEditor);
            if (program == null) return;

            Breakpoints qualifierBreakpoints = program.SelectBreakpoints(sfcLocation, sfcActionBlock);
            if (qualifierBreakpoints == null) return;

            foreach (KeyValuePair<uint, BreakpointModel> breakpoint in qualifierBreakpoints)
            {
                // The flag follows the project's connection state. Connected without error and not
                // forced to stop gives 3 for a tracepoint and 1 otherwise; any other state gives 4
                // for a tracepoint and 2 otherwise.
                uint flag = (uint)((program.Project.IsProjectConnectionNoError && !program.Project.IsForceToStopDebugging)
                    ? (breakpoint.Value.IsTracepoint ? 3 : 1)
                    : (breakpoint.Value.IsTracepoint ? 4 : 2));

                // Every selected breakpoint is drawn with a flag taken from the connection state
                // at call time, so a later change of that state only shows after another reset.
                qualifierEditor.InnerEditor.SetBkpEx(breakpoint.Value.GetBreakpointInfo(false), flag);
            }
        }


        /// <summary>
        /// Set the breakpoint in the parent editor.
        /// </summary>
        /// <param name="debuggingData">Debugging Model with the Location and Transition for the breakpoint.</param>
        /// <param name="debuggingFlag"></param>
        public override void SetBreakpoint(DebuggingParams debuggingData, uint debuggingFlag)
        {
            // A null or empty qualifier ends the call. The switch below compares case-sensitively,
            // unlike the OrdinalIgnoreCase checks elsewhere, and any value other than "P1", "N" or
            // "P0" is ignored.
            string qualifier = debuggingData.GetLevelTwoStepQualifier();
            if (string.IsNullOrEmpty(qualifier)) return;

            switch (qualifier)
            {
                case "P1":
                    {
                        // A hidden section is shown first so its editor exists and is in the
                        // layout before drawing. The flag here is 3 for a tracepoint and 1
                        // otherwise, whatever the connection state, unlike
                        // ResetQualifierBreakpoints.
                        if (!IsP1Enabled) ShowP1Editor();
                        P1BaseEditor.InnerEditor.SetBkpEx(debuggingData.DebuggingData, (uint)(debuggingData.IsTracepoint ? 3 : 1));
                        break;
                    }
                case "N":
                    {
                        if (!IsNEnabled) ShowNEditor();
                        NBaseEditor.InnerEditor.SetBkpEx(debuggingData.DebuggingData, (uint)(debuggingData.IsTracepoint ? 3 : 1));
                        break;
                    }
                case "P0":
                    {
                        if (!IsP0Enabled) ShowP0Editor();
                        P0BaseEditor.InnerEditor.SetBkpEx(debuggingData.DebuggingData, (uint)(debuggingData.IsTracepoint ? 3 : 1));
                        break;
                    }
            }
        }

        /// <summary>
        /// Reset Step Position
        /// </summary>
        public override void ResetStepPos()
        {
            // Clears the step marker only in visible qualifier sections; hidden sections are
            // skipped.
            if (IsP1Enabled) P1BaseEditor.InnerEditor.ResetStepPos();
            if (IsNEnabled) NBaseEditor.InnerEditor.ResetStepPos();
            if (IsP0Enabled) P0BaseEditor.InnerEditor.ResetStepPos();
        }

        /// <summary>
        /// Sets the Current Step Position
        /// </summary>
        /// <param name="debuggingData">Debugging Information</param>
        public override void SetStepPos(DebuggingParams debuggingData)
        {
            // Uses the same case-sensitive dispatch as SetBreakpoint, and unknown qualifiers are
            // ignored.
            string qualifier = debuggingData.GetLevelTwoStepQualifier();
            if (string.IsNullOrEmpty(qualifier)) return;

            switch (qualifier)
            {
                case "P1":
                    {
                        SetStepPosP1(debuggingData);
                        break;
                    }
                case "N":
                    {
                        SetStepPosN(debuggingData);
                        break;
                    }
                case "P0":
                    {
                        SetStepPosP0(debuggingData);
                        break;
                    }
            }
        }

        /// <summary>
        /// Opens the P0 section if hidden, records on the matching level-two breakpoint which
        /// language the P0 editor uses, then moves the step marker. If the program model, its
        /// project or the project's breakpoint list is missing, it returns before the marker moves,
        /// although the section has already been shown.
        /// </summary>
        private void SetStepPosP0(DebuggingParams debuggingData)
        {
            if (!IsP0Enabled) ShowP0Editor();

            ProgramModel program = GetP0Program();
            if (program == null || program.Project == null || program.Project.Breakpoints == null) return;

            //update last breakpoint language
            BreakpointModel bkp = program.Project.Breakpoints.SelectLevelTwoBreakpoint(debuggingData.DebuggingData);
            if (bkp != null)
            {
                // The language comes from the live editor, so it reflects whichever editor class
                // InitP0Editor created for this section.
                bkp.SfcLevelTwoLanguage = SfcLevelTwoProgramModel.GetLevelTwoLanguage(P0BaseEditor);
            }

            P0BaseEditor.InnerEditor.SetStepPos(debuggingData.DebuggingData);
        }
        /// <summary>
        /// Same sequence as SetStepPosP0, applied to the N section and its editor.
        /// </summary>
        private void SetStepPosN(DebuggingParams debuggingData)
        {
            if (!IsNEnabled) ShowNEditor();

            ProgramModel program = GetNProgram();
            if (program == null || program.Project == null || program.Project.Breakpoints == null) return;

            //update last breakpoint language
            BreakpointModel bkp = program.Project.Breakpoints.SelectLevelTwoBreakpoint(debuggingData.DebuggingData);
            if (bkp != null)
            {
                bkp.SfcLevelTwoLanguage = SfcLevelTwoProgramModel.GetLevelTwoLanguage(NBaseEditor);
            }

            NBaseEditor.InnerEditor.SetStepPos(debuggingData.DebuggingData);
        }
        /// <summary>
        /// Same sequence as SetStepPosP0, applied to the P1 section and its editor.
        /// </summary>
        private void SetStepPosP1(DebuggingParams debuggingData)
        {
            if (!IsP1Enabled) ShowP1Editor();

            ProgramModel program = GetP1Program();
            if (program == null || program.Project == null || program.Project.Breakpoints == null) return;

            //update last breakpoint language
            BreakpointModel bkp = program.Project.Breakpoints.SelectLevelTwoBreakpoint(debuggingData.DebuggingData);
            if (bkp != null)
            {
                bkp.SfcLevelTwoLanguage = SfcLevelTwoProgramModel.GetLevelTwoLanguage(P1BaseEditor);
            }

            P1BaseEditor.InnerEditor.SetStepPos(debuggingData.DebuggingData);
        }

        /// <summary>
        /// Reset the programming language of the given qualifier.
        /// </summary>
        /// <param name="id">ID of the editor to reset.</param>
        /// <param name="qualifier">Qualifier to reset.</param>
        /// <param name="language">Indicate the new language for the qualifier.</param>
        /// <returns>True if succeeded to reset the qualifier, otherwise false.</returns>
        public override Boolean ResetQualifierLanguage(Int32 id, string qualifier, ProgramLanguage language)
        {
            // The count is captured before the section is rebuilt and passed unchanged to
            // ShowRows, because the section stays visible and the number of rows does not change.
            int editorsNumber = EditorsNumber;
            if (String.Compare(qualifier, SfcLevelTwoDefines.QualifierP1, StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (!IsP1Enabled) return false;

                // Replaces the stored P1 code with empty program text for the new language. Then
                // it drops the old editor so InitP1Editor builds one for the translated language,
                // and reopens it with that text. When P1 is hidden it returns false and changes
                // nothing. The qualifier match ignores case.
                SfcLevelOneEditor.InnerEditor.SetStepCode_P1(StepReference, SfcLevelTwoHelper.PrepareEmptyProgramText(language, true));
                P1Editor = null;
                InitP1Editor(SfcLevelTwoHelper.TranslateProgramLanguageForSfcLevelTwo(language));
                ShowRows(editorsNumber);
                return true;
            }
            // N and P0 follow the same sequence. Action, Notes and any unknown qualifier fall
            // through to false.
            if (String.Compare(qualifier, SfcLevelTwoDefines.QualifierN, StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (!IsNEnabled) return false;

                SfcLevelOneEditor.InnerEditor.SetStepCode_N(StepReference, SfcLevelTwoHelper.PrepareEmptyProgramText(language, true));
                NEditor = null;
                InitNEditor(SfcLevelTwoHelper.TranslateProgramLanguageForSfcLevelTwo(language));
                ShowRows(editorsNumber);
                return true;
            }
            if (String.Compare(qualifier, SfcLevelTwoDefines.QualifierP0, StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (!IsP0Enabled) return false;

                SfcLevelOneEditor.InnerEditor.SetStepCode_P0(StepReference, SfcLevelTwoHelper.PrepareEmptyProgramText(language, true));
                P0Editor = null;
                InitP0Editor(SfcLevelTwoHelper.TranslateProgramLanguageForSfcLevelTwo(language));
                ShowRows(editorsNumber);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Show the error in the editor.
        /// </summary>
        /// <param name="error">Description of the error.</param>
        public override void ShowError(ErrorParams error)
        {
            // Each matching section is shown if hidden and then given the error, with comparisons
            // that ignore case. Unlike the debugging calls, the Action section is also a target
            // here, while Notes and unknown qualifiers are ignored.
            string qualifier = error.GetLevelTwoStepQualifier();
            if (String.Compare(qualifier, SfcLevelTwoDefines.QualifierP1, StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (!IsP1Enabled) ShowP1Editor();
                P1BaseEditor.ShowError(error.ErrorData);
            }
            if (String.Compare(qualifier, SfcLevelTwoDefines.QualifierN, StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (!IsNEnabled) ShowNEditor();
                NBaseEditor.ShowError(error.ErrorData);
            }
            if (String.Compare(qualifier, SfcLevelTwoDefines.QualifierP0, StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (!IsP0Enabled) ShowP0Editor();
                P0BaseEditor.ShowError(error.ErrorData);
            }
            if (String.Compare(qualifier, SfcLevelTwoDefines.QualifierAction, StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (!IsActionEnabled) ShowActionEditor();
                ActionBaseEditor.ShowError(error.ErrorData);
            }
            
        }

        #endregion

        #region IContextProvider

        /// <summary>
        /// Update the editor context - For use by Action selected from StEditor class
        /// </summary>
        public override void UpdateEditorContext()
        {
            // Only the first visible section holding focus, in the order P1, N, P0, Notes, Action,
            // is asked to refresh. If that editor is not an IEditorContextProvider, no call is
            // made and later sections are not tried.
            if (IsP1Enabled && P1Editor.ContainsFocus)
            {
                IEditorContextProvider editor = P1Editor as IEditorContextProvider;
                if (editor != null) editor.UpdateEditorContext();
            }
            else if (IsNEnabled && NEditor.ContainsFocus)
            {
                IEditorContextProvider editor = NEditor as IEditorContextProvider;
                if (editor != null) editor.UpdateEditorContext();
            }
            else if (IsP0Enabled && P0Editor.ContainsFocus)
            {
                IEditorContextProvider editor = P0Editor as IEditorContextProvider;
                if (editor != null) editor.UpdateEditorContext();
            }
            else if (IsNotesEnabled && NotesEditor.ContainsFocus)
            {
                IEditorContextProvider editor = NotesEditor as IEditorContextProvider;
                if (editor != null) editor.UpdateEditorContext();
            }
            else if (IsActionEnabled && ActionEditor.ContainsFocus)
            {
                IEditorContextProvider editor = ActionEditor as IEditorContextProvider;
                if (editor != null) editor.UpdateEditorContext();
            }
        }

        /// <summary>
        /// Update the breakpoint context - For use by ST class
        /// </summary>
        public override void UpdateBreakpointContext()
        {
            // Uses the same focus order as UpdateEditorContext and forwards only when the focused
            // editor is an IBreakpointContextProvider.
            if (IsP1Enabled && P1Editor.ContainsFocus)
            {
                IBreakpointContextProvider action = P1Editor as IBreakpointContextProvider;
                if (action != null) action.UpdateBreakpointContext();
            }
            else if (IsNEnabled && NEditor.ContainsFocus)
            {
                IBreakpointContextProvider action = NEditor as IBreakpointContextProvider;
                if (action != null) action.UpdateBreakpointContext();
            }
            else if (IsP0Enabled && P0Editor.ContainsFocus)
            {
                IBreakpointContextProvider action = P0Editor as IBreakpointContextProvider;
                if (action != null) action.UpdateBreakpointContext();
            }
            else if (IsNotesEnabled && NotesEditor.ContainsFocus)
            {
                IBreakpointContextProvider action = NotesEditor as IBreakpointContextProvider;
                if (action != null) action.UpdateBreakpointContext();
            }
            else if (IsActionEnabled && ActionEditor.ContainsFocus)
            {
                IBreakpointContextProvider action = ActionEditor as IBreakpointContextProvider;
                if (action != null) action.UpdateBreakpointContext();
            }
        }

        #endregion

        /// <summary>
        /// Returns the inner editor of the visible section holding focus, searched in the same
        /// order as the context methods, or null when none contains focus.
        /// </summary>
        public override Edit FocusedEditor
        {
            get
            {
                if (IsP1Enabled && P1Editor.ContainsFocus) return P1BaseEditor.InnerEditor;
                if (IsNEnabled && NEditor.ContainsFocus) return NBaseEditor.InnerEditor;
                if (IsP0Enabled && P0Editor.ContainsFocus) return P0BaseEditor.InnerEditor;
                if (IsNotesEnabled && NotesEditor.ContainsFocus) return NotesBaseEditor.InnerEditor;
                if (IsActionEnabled && ActionEditor.ContainsFocus) return ActionBaseEditor.InnerEditor;
                return null;
            }
        }

        #region Properties

        /// <summary>
        /// The five section editors are created lazily by the Init methods and stay allocated after
        /// their sections are hidden. ResetQualifierLanguage sets a qualifier editor back to null
        /// just before it is recreated.
        /// </summary>
        public UserControl ActionEditor { get; protected set; }

        public UserControl P1Editor { get; protected set; }

        public UserControl NEditor { get; protected set; }

        public UserControl P0Editor { get; protected set; }

        public UserControl NotesEditor { get; protected set; }

        /// <summary>
        /// Each of these views returns null while its section editor is unset, or when the control
        /// is not an IBaseEditor.
        /// </summary>
        public IBaseEditor ActionBaseEditor
        {
            get { return ActionEditor as IBaseEditor; }
        }

        public IBaseEditor P1BaseEditor
        {
            get { return P1Editor as IBaseEditor; }
        }

        public IBaseEditor NBaseEditor
        {
            get { return NEditor as IBaseEditor; }
        }

        public IBaseEditor P0BaseEditor
        {
            get { return P0Editor as IBaseEditor; }
        }

        public IBaseEditor NotesBaseEditor
        {
            get { return NotesEditor as IBaseEditor; }
        }

        /// <summary>
        /// Check if Action section is enabled
        /// </summary>
        public bool IsActionEnabled { get { return buttonAction.Checked; } }

        /// <summary>
        /// Check if P1 section is enabled
        /// </summary>
        public bool IsP1Enabled { get { return buttonP1.Checked; } }

        /// <summary>
        /// Check if N section is enabled
        /// </summary>
        public bool IsNEnabled { get { return buttonN.Checked; } }

        /// <summary>
        /// Check if P0 section is enabled
        /// </summary>
        public bool IsP0Enabled { get { return buttonP0.Checked; } }

        /// <summary>
        /// Check if Notes section is enabled
        /// </summary>
        public bool IsNotesEnabled { get { return buttonNotes.Checked; } }

        /// <summary>
        /// Get the current number of editors
        /// </summary>
        public int EditorsNumber
        {
            // Counts the checked section buttons, giving 0 to 5. ResetQualifierLanguage passes
            // this count to ShowRows as the row count.
            get
            {
                int count = 0;
                if (IsActionEnabled) count++;
                if (IsP1Enabled) count++;
                if (IsNEnabled) count++;
                if (IsP0Enabled) count++;
                if (IsNotesEnabled) count++;

                return count;
            }
        }

        /// <summary>
        /// True when exactly one section is visible; the click handlers use it so the last open
        /// section cannot be hidden.
        /// </summary>
        public bool IsLastEditor { get { return EditorsNumber == 1; } }

        #endregion

        #region Events

        /// <summary>
        /// The buttons do not toggle themselves, since CheckOnClick is not set, so this handler
        /// owns the state. A checked button hides its section unless it is the only one visible, in
        /// which case the click does nothing. An unchecked button shows its section.
        /// </summary>
        private void OnActionClick(object sender, EventArgs e)
        {
            if (IsActionEnabled) { if (!IsLastEditor) HideActionEditor(); }
            else ShowActionEditor();
        }

        /// <summary>
        /// Same toggle rule as OnActionClick, for the P1 section.
        /// </summary>
        private void OnP1Click(object sender, EventArgs e)
        {
            if (IsP1Enabled) { if (!IsLastEditor) HideP1Editor(); }
            else ShowP1Editor();
        }

        /// <summary>
        /// Same toggle rule as OnActionClick, for the N section.
        /// </summary>
        private void OnNClick(object sender, EventArgs e)
        {
            if (IsNEnabled) { if (!IsLastEditor) HideNEditor(); }
            else ShowNEditor();
        }

        /// <summary>
        /// Same toggle rule as OnActionClick, for the P0 section.
        /// </summary>
        private void OnP0Click(object sender, EventArgs e)
        {
            if (IsP0Enabled) { if (!IsLastEditor) HideP0Editor(); }
            else ShowP0Editor();
        }

        /// <summary>
        /// Same toggle rule as OnActionClick, for the Notes section.
        /// </summary>
        private void OnNotesClick(object sender, EventArgs e)
        {
            if (IsNotesEnabled) { if (!IsLastEditor) HideNotesEditor(); }
            else ShowNotesEditor();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Show the entire step with the given code attributes
        /// </summary>
        public void ShowStep()
        {
            // All five buttons are checked before initialising, because ShowRows places editors
            // according to the button states.
            buttonAction.CheckState = CheckState.Checked;
            buttonP1.CheckState = CheckState.Checked;
            buttonN.CheckState = CheckState.Checked;
            buttonP0.CheckState = CheckState.Checked;
            buttonNotes.CheckState = CheckState.Checked;

            // Each Init reads the step's stored text from the level-one editor. The qualifier
            // sections pick their editor class from the language stored for the step; Action
            // always uses an StEditor and Notes a NotesEditor.
            InitActionEditor();
            InitP1Editor();
            InitNEditor();
            InitP0Editor();
            InitNotesEditor();

            // Lays out all five sections, one per designer row style.
            ShowRows(5);
        }

        /// <summary>
        /// Show a new Action section which parent is the current SFC step
        /// </summary>
        private void ShowActionEditor()
        {
            // The button is checked before ShowRows so the rebuild includes the new section. The
            // new row count is derived from the panel's current RowCount, not from EditorsNumber.
            buttonAction.CheckState = CheckState.Checked;
            InitActionEditor();
            ShowRows(layoutPanel.RowCount + 1);
        }

        /// <summary>
        /// Show a new P1 section which parent is the current SFC step
        /// </summary>
        private void ShowP1Editor()
        {
            // Same sequence as ShowActionEditor; SetBreakpoint, SetStepPos and ShowError also call
            // this to reveal a hidden P1 section.
            buttonP1.CheckState = CheckState.Checked;
            InitP1Editor();
            ShowRows(layoutPanel.RowCount + 1);
        }

        /// <summary>
        /// Show a new N section which parent is the current SFC step
        /// </summary>
        private void ShowNEditor()
        {
            buttonN.CheckState = CheckState.Checked;
            InitNEditor();
            ShowRows(layoutPanel.RowCount + 1);
        }

        /// <summary>
        /// Show a new P0 section which parent is the current SFC step
        /// </summary>
        private void ShowP0Editor()
        {
            buttonP0.CheckState = CheckState.Checked;
            InitP0Editor();
            ShowRows(layoutPanel.RowCount + 1);
        }

        /// <summary>
        /// Show a new Notes section which parent is the current SFC step
        /// </summary>
        public void ShowNotesEditor()
        {
            // The only Show method callable from outside; it follows the same check, init and
            // rebuild sequence.
            buttonNotes.CheckState = CheckState.Checked;
            InitNotesEditor();
            ShowRows(layoutPanel.RowCount + 1);
        }

        /// <summary>
        /// Hide the Editor
        /// </summary>
        private void HideActionEditor()
        {
            // Order matters here. Unchecking first keeps the section out of the rebuilt rows.
            // Writing the code back must come before ShowRows, because ShowRows calls CloseProgram
            // on the created editor of every hidden section.
            buttonAction.CheckState = CheckState.Unchecked;
            SetActionCodeToLevelOne();
            ShowRows(layoutPanel.RowCount - 1);
        }

        /// <summary>
        /// Hide the Editor
        /// </summary>
        private void HideP1Editor()
        {
            // Same uncheck, write-back, rebuild order as HideActionEditor.
            buttonP1.CheckState = CheckState.Unchecked;
            SetP1CodeToLevelOne();
            ShowRows(layoutPanel.RowCount - 1);
        }

        /// <summary>
        /// Hide the Editor
        /// </summary>
        private void HideNEditor()
        {
            // Same uncheck, write-back, rebuild order as HideActionEditor.
            buttonN.CheckState = CheckState.Unchecked;
            SetNCodeToLevelOne();
            ShowRows(layoutPanel.RowCount - 1);
        }

        /// <summary>
        /// Hide the Editor
        /// </summary>
        private void HideP0Editor()
        {
            // Same uncheck, write-back, rebuild order as HideActionEditor.
            buttonP0.CheckState = CheckState.Unchecked;
            SetP0CodeToLevelOne();
            ShowRows(layoutPanel.RowCount - 1);
        }

        /// <summary>
        /// Hide the Editor
        /// </summary>
        private void HideNotesEditor()
        {
            // Same uncheck, write-back, rebuild order as HideActionEditor; the text goes to the
            // step note.
            buttonNotes.CheckState = CheckState.Unchecked;
            SetNotesCodeToLevelOne();
            ShowRows(layoutPanel.RowCount - 1);
        }

        /// <summary>
        /// Show the opened editors and  their labels
        /// </summary>
        /// <param name="rowsNum">The number of rows.</param>
        private void ShowRows(int rowsNum = 5)
        {
            // Every rebuild removes all cells and re-adds one label and editor pair per visible
            // section, in the fixed order Action, P1, N, P0, Notes, so rows are packed without
            // gaps. With only P1 and Notes visible, P1 lands in row 0 and Notes in row 1. The
            // designer gives five 20% row styles and a 20-pixel label column.
            layoutPanel.Controls.Clear();
            layoutPanel.RowCount = rowsNum;
            int index = 0;

            // A hidden section's editor is closed but kept, so showing it again reopens it through
            // its Init method instead of creating a new control.
            if (IsActionEnabled)
            {
                // The newline-separated letters stack the word vertically inside the narrow first
                // column.
                layoutPanel.Controls.Add(GeneratePanel("A\nc\nt\ni\no\nn"), 0, index);
                layoutPanel.Controls.Add(ActionEditor, 1, index);
                index++;
            }
            else if (ActionBaseEditor != null) ActionBaseEditor.CloseProgram();

            if (IsP1Enabled)
            {
                layoutPanel.Controls.Add(GeneratePanel(@"P1"), 0, index);
                layoutPanel.Controls.Add(P1Editor, 1, index);
                index++;
            }
            else if (P1BaseEditor != null) P1BaseEditor.CloseProgram();

            if (IsNEnabled)
            {
                layoutPanel.Controls.Add(GeneratePanel(@"N"), 0, index);
                layoutPanel.Controls.Add(NEditor, 1, index);
                index++;
            }
            else if(NBaseEditor != null) NBaseEditor.CloseProgram();

            if (IsP0Enabled)
            {
                layoutPanel.Controls.Add(GeneratePanel(@"P0"), 0, index);
                layoutPanel.Controls.Add(P0Editor, 1, index);
                index++;
            }
            else if (P0BaseEditor != null) P0BaseEditor.CloseProgram();

            if (IsNotesEnabled)
            {
                layoutPanel.Controls.Add(GeneratePanel("N\no\nt\ne\ns"), 0, index);
                layoutPanel.Controls.Add(NotesEditor, 1, index);
                index++;
            }
            else if (NotesBaseEditor != null) NotesBaseEditor.CloseProgram();
        }

        private void InitActionEditor()
        {
            // Without the owning level-one editor and its inner editor, nothing is created or
            // opened, and the section stays empty even when its button is checked.
            if (SfcLevelOneEditor == null || SfcLevelOneEditor.InnerEditor == null) return;

            if (ActionEditor == null)
            {
                // The editor is built only once. The shared selection handler and programming
                // tools are attached at creation, not on later calls.
                ActionEditor = new StEditor(SfcLevelOneEditor.ProgrammingModel) { Dock = DockStyle.Fill };
                
                ((StEditor)ActionEditor).EditorPanel.SelectionChanged += OnSelectionChanged;
                ((StEditor)ActionEditor).EditorPanel.ProgrammingTools = ProgrammingTools;
            }

            // Every call, including re-showing a hidden section, tags the editor with the step and
            // qualifier, reloads the stored text from the level-one editor and subscribes to its
            // Modified event.
            SfcLevelTwoHelper.SetStepEx(ActionEditor, StepReference, SfcLevelTwoQualifiers.Default);
            OpenLevelTwoEditor(ActionBaseEditor, SfcLevelOneEditor.InnerEditor.GetStepCode_Def(StepReference));
            SubscribeToLevelTwoEditorModification(ActionBaseEditor);
        }

        /// <summary>
        /// This overload reads the language stored for the step's P1 section; the int overload then
        /// decides the editor class.
        /// </summary>
        private void InitP1Editor()
        {
            if (SfcLevelOneEditor == null || SfcLevelOneEditor.InnerEditor == null) return;
            
            InitP1Editor(SfcLevelOneEditor.InnerEditor.GetStepLanguageP1(StepReference));
        }
        private void InitP1Editor(int language)
        {
            if (SfcLevelOneEditor == null || SfcLevelOneEditor.InnerEditor == null) return;
            if (P1Editor == null)
            {
                // Language 1 or any unlisted value creates an StEditor, 2 an LdEditor and 3 an
                // FbdEditor. The value matters only when no editor exists yet, so an existing
                // editor keeps its class until ResetQualifierLanguage clears it.
                switch (language)
                {
                    case 1:
                        {
                            P1Editor = new StEditor(SfcLevelOneEditor.ProgrammingModel) { Dock = DockStyle.Fill };
                            ((StEditor)P1Editor).EditorPanel.SelectionChanged += OnSelectionChanged;
                            ((StEditor)P1Editor).EditorPanel.ProgrammingTools = ProgrammingTools;

                            break;
                        }

                    case 2:
                        {
                            P1Editor = new LdEditor(SfcLevelOneEditor.ProgrammingModel) { Dock = DockStyle.Fill };
                            ((LdEditor)P1Editor).EditorPanel.SelectionChanged += OnSelectionChanged;
                            ((LdEditor)P1Editor).EditorPanel.ProgrammingTools = ProgrammingTools;

                            break;
                        }

                    case 3:
                        {
                            P1Editor = new FbdEditor(SfcLevelOneEditor.ProgrammingModel) { Dock = DockStyle.Fill };
                            ((FbdEditor)P1Editor).EditorPanel.SelectionChanged += OnSelectionChanged;
                            ((FbdEditor)P1Editor).EditorPanel.ProgrammingTools = ProgrammingTools;

                            break;
                        }

                    default:
                        {
                            P1Editor = new StEditor(SfcLevelOneEditor.ProgrammingModel) { Dock = DockStyle.Fill };
                            ((StEditor)P1Editor).EditorPanel.SelectionChanged += OnSelectionChanged;
                            ((StEditor)P1Editor).EditorPanel.ProgrammingTools = ProgrammingTools;

                            break;
                        }
                }
            }

            // Runs for a new or an existing editor, loading the current P1 text for the step.
            SfcLevelTwoHelper.SetStepEx(P1Editor, StepReference, SfcLevelTwoQualifiers.P1);
            OpenLevelTwoEditor(P1BaseEditor, SfcLevelOneEditor.InnerEditor.GetStepCode_P1(StepReference));
            SubscribeToLevelTwoEditorModification(P1BaseEditor);
        }

        private void InitNEditor()
        {
            if (SfcLevelOneEditor == null || SfcLevelOneEditor.InnerEditor == null) return;


            // Reads the language stored for the step's N section and passes it to the creating
            // overload.
            InitNEditor(SfcLevelOneEditor.InnerEditor.GetStepLanguageN(StepReference));
        }
        private void InitNEditor(int language)
        {
            if (SfcLevelOneEditor == null || SfcLevelOneEditor.InnerEditor == null) return;
            if (NEditor == null)
            {
                // Same class choice as InitP1Editor: 2 gives an LdEditor, 3 an FbdEditor, and
                // anything else an StEditor.
                switch (language)
                {
                    case 1:
                        {
                            NEditor = new StEditor(SfcLevelOneEditor.ProgrammingModel) { Dock = DockStyle.Fill };
                            ((StEditor)NEditor).EditorPanel.SelectionChanged += OnSelectionChanged;
                            ((StEditor)NEditor).EditorPanel.ProgrammingTools = ProgrammingTools;

                            break;
                        }

                    case 2:
                        {
                            NEditor = new LdEditor(SfcLevelOneEditor.ProgrammingModel) { Dock = DockStyle.Fill };
                            ((LdEditor)NEditor).EditorPanel.SelectionChanged += OnSelectionChanged;
                            ((LdEditor)NEditor).EditorPanel.ProgrammingTools = ProgrammingTools;

                            break;
                        }

                    case 3:
                        {
                            NEditor = new FbdEditor(SfcLevelOneEditor.ProgrammingModel) { Dock = DockStyle.Fill };
                            ((FbdEditor)NEditor).EditorPanel.SelectionChanged += OnSelectionChanged;
                            ((FbdEditor)NEditor).EditorPanel.ProgrammingTools = ProgrammingTools;

                            break;
                        }

                    default:
                        {
                            NEditor = new StEditor(SfcLevelOneEditor.ProgrammingModel) { Dock = DockStyle.Fill };
                            ((StEditor)NEditor).EditorPanel.SelectionChanged += OnSelectionChanged;
                            ((StEditor)NEditor).EditorPanel.ProgrammingTools = ProgrammingTools;

                            break;
                        }
                }
            }

            SfcLevelTwoHelper.SetStepEx(NEditor, StepReference, SfcLevelTwoQualifiers.N);
            OpenLevelTwoEditor(NBaseEditor, SfcLevelOneEditor.InnerEditor.GetStepCode_N(StepReference));
            SubscribeToLevelTwoEditorModification(NBaseEditor);
        }

        private void InitP0Editor()
        {
            if (SfcLevelOneEditor == null || SfcLevelOneEditor.InnerEditor == null) return;

            // Reads the language stored for the step's P0 section and passes it to the creating
            // overload.
            InitP0Editor(SfcLevelOneEditor.InnerEditor.GetStepLanguageP0(StepReference));
        }
        private void InitP0Editor(int language)
        {
            if (SfcLevelOneEditor == null || SfcLevelOneEditor.InnerEditor == null) return;
            if (P0Editor == null)
            {
                // Same class choice as InitP1Editor: 2 gives an LdEditor, 3 an FbdEditor, and
                // anything else an StEditor.
                switch (language)
                {
                    case 1:
                        {
                            P0Editor = new StEditor(SfcLevelOneEditor.ProgrammingModel) { Dock = DockStyle.Fill };
                            ((StEditor)P0Editor).EditorPanel.SelectionChanged += OnSelectionChanged;
                            ((StEditor)P0Editor).EditorPanel.ProgrammingTools = ProgrammingTools;

                            break;
                        }

                    case 2:
                        {
                            P0Editor = new LdEditor(SfcLevelOneEditor.ProgrammingModel) { Dock = DockStyle.Fill };
                            ((LdEditor)P0Editor).EditorPanel.SelectionChanged += OnSelectionChanged;
                            ((LdEditor)P0Editor).EditorPanel.ProgrammingTools = ProgrammingTools;

                            break;
                        }

                    case 3:
                        {
                            P0Editor = new FbdEditor(SfcLevelOneEditor.ProgrammingModel) { Dock = DockStyle.Fill };
                            ((FbdEditor)P0Editor).EditorPanel.SelectionChanged += OnSelectionChanged;
                            ((FbdEditor)P0Editor).EditorPanel.ProgrammingTools = ProgrammingTools;

                            break;
                        }

                    default:
                        {
                            P0Editor = new StEditor(SfcLevelOneEditor.ProgrammingModel) { Dock = DockStyle.Fill };
                            ((StEditor)P0Editor).EditorPanel.SelectionChanged += OnSelectionChanged;
                            ((StEditor)P0Editor).EditorPanel.ProgrammingTools = ProgrammingTools;

                            break;
                        }
                }
            }

            SfcLevelTwoHelper.SetStepEx(P0Editor, StepReference, SfcLevelTwoQualifiers.P0);
            OpenLevelTwoEditor(P0BaseEditor, SfcLevelOneEditor.InnerEditor.GetStepCode_P0(StepReference));
            SubscribeToLevelTwoEditorModification(P0BaseEditor);
        }

        private void InitNotesEditor()
        {
            if (SfcLevelOneEditor == null || SfcLevelOneEditor.InnerEditor == null) return;
            if (NotesEditor == null)
            {
                // Notes always uses a NotesEditor and loads the step note rather than a code
                // section.
                NotesEditor = new NotesEditor(SfcLevelOneEditor.ProgrammingModel) { Dock = DockStyle.Fill };
                ((NotesEditor)NotesEditor).EditorPanel.SelectionChanged += OnSelectionChanged;
                ((NotesEditor)NotesEditor).EditorPanel.ProgrammingTools = ProgrammingTools;
            }

            SfcLevelTwoHelper.SetStepEx(NotesEditor, StepReference, SfcLevelTwoQualifiers.Notes);
            OpenLevelTwoEditor(NotesBaseEditor, SfcLevelOneEditor.InnerEditor.GetStepNote(StepReference));
            SubscribeToLevelTwoEditorModification(NotesBaseEditor);
        }

        /// <summary>
        /// Open given editor with its SFC Level Two Step reference and code
        /// </summary>
        /// <param name="be">The editor to open.</param>
        /// <param name="levelTwoText">Level Two Step tag (within SfcActionBlock).</param>
        private void OpenLevelTwoEditor(IBaseEditor be, string levelTwoText)
        {
            // A null editor is skipped, which includes a control that is not an IBaseEditor.
            if (be == null) return;

            // Null or empty text is replaced by a single CRLF, so OpenProgram always receives a
            // non-empty string.
            if (string.IsNullOrEmpty(levelTwoText)) levelTwoText = "\r\n";

            // Every section is opened against the level-one editor's inner model, not a model of
            // its own.
            be.OpenProgram(SfcLevelOneEditor.InnerModel, levelTwoText);
        }

        /// <summary>
        /// Set the Action section code to the Level One SFC Editor. only if inner editor is modified.
        /// </summary>
        private void SetActionCodeToLevelOne()
        {
            // Nothing is written unless the section editor exists and reports a modification.
            // After the text is copied into the step's default code and the level-one editor is
            // marked modified, the section's own flag is cleared. IsModified then no longer counts
            // this section, and a repeated call writes nothing.
            if (ActionBaseEditor == null || !ActionBaseEditor.IsModified) return;
            
            string qualifierCodeText = SfcLevelTwoHelper.GetInnerEditorText(ActionBaseEditor.InnerEditor);

            SfcLevelOneEditor.InnerEditor.SetStepCode_Def(StepReference, qualifierCodeText);
            SfcLevelOneEditor.InnerEditor.SetModified(true);
            ActionBaseEditor.InnerEditor.SetModified(false);
        }

        /// <summary>
        /// Set the P1 section code to the Level One SFC Editor. only if inner editor is modified.
        /// </summary>
        private void SetP1CodeToLevelOne()
        {
            // Same rule as SetActionCodeToLevelOne, writing into the step's P1 code.
            if (P1BaseEditor == null || !P1BaseEditor.IsModified) return;
            
            string qualifierCodeText = SfcLevelTwoHelper.GetInnerEditorText(P1BaseEditor.InnerEditor);

            SfcLevelOneEditor.InnerEditor.SetStepCode_P1(StepReference, qualifierCodeText);
            SfcLevelOneEditor.InnerEditor.SetModified(true);
            P1BaseEditor.InnerEditor.SetModified(false);
        }

        /// <summary>
        /// Set the N section code to the Level One SFC Editor. only if inner editor is modified.
        /// </summary>
        private void SetNCodeToLevelOne()
        {
            // Same rule as SetActionCodeToLevelOne, writing into the step's N code.
            if (NBaseEditor == null || !NBaseEditor.IsModified) return;

            string qualifierCodeText = SfcLevelTwoHelper.GetInnerEditorText(NBaseEditor.InnerEditor);

            SfcLevelOneEditor.InnerEditor.SetStepCode_N(StepReference, qualifierCodeText);
            SfcLevelOneEditor.InnerEditor.SetModified(true);
            NBaseEditor.InnerEditor.SetModified(false);
        }

        /// <summary>
        /// Set the P0 section code to the Level One SFC Editor. only if inner editor is modified.
        /// </summary>
        private void SetP0CodeToLevelOne()
        {
            // Same rule as SetActionCodeToLevelOne, writing into the step's P0 code.
            if (P0BaseEditor == null || !P0BaseEditor.IsModified) return;
            
            string qualifierCodeText = SfcLevelTwoHelper.GetInnerEditorText(P0BaseEditor.InnerEditor);

            SfcLevelOneEditor.InnerEditor.SetStepCode_P0(StepReference, qualifierCodeText);
            SfcLevelOneEditor.InnerEditor.SetModified(true);
            P0BaseEditor.InnerEditor.SetModified(false);
        }

        /// <summary>
        /// Set the Notes section code to the Level One SFC Editor. only if inner editor is modified.
        /// </summary>
        private void SetNotesCodeToLevelOne()
        {
            // Same rule as SetActionCodeToLevelOne, except that the text goes to the step note
            // instead of a code slot.
            if (NotesBaseEditor == null || !NotesBaseEditor.IsModified) return;

            string qualifierCodeText = SfcLevelTwoHelper.GetInnerEditorText(NotesBaseEditor.InnerEditor);

            SfcLevelOneEditor.InnerEditor.SetStepNote(StepReference, qualifierCodeText);
            SfcLevelOneEditor.InnerEditor.SetModified(true);
            NotesBaseEditor.InnerEditor.SetModified(false);
        }

        /// <summary>
        /// Create the label for table row.
        /// </summary>
        /// <param name="title">The label title.</param>
        public static Label GeneratePanel(string title)
        {
            // ShowRows calls this for every visible section, so a fresh label is built on each
            // rebuild. The title also serves as the control name. Fill docking with zero margin
            // makes the label fill its table cell.
            return new Label()
            {
                BackColor = Color.LightGray,
                BorderStyle = BorderStyle.Fixed3D,
                Dock = DockStyle.Fill,
                Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(177))),
                Location = new Point(3, 0),
                Size = new Size(18, 220),
                Name = title,
                Text = title,
                TextAlign = ContentAlignment.MiddleCenter,
                Margin = new Padding(0),
                Padding = new Padding(0, 1, 0, 1)
            };
        }

        public bool IsActualStep(int stepID, string stepQualifier)
        {
            // True only when the step id matches and the given qualifier's section is currently
            // visible.
            return StepReference == stepID && IsActualStepQualifier(stepQualifier);
        }

        public bool IsActualStepQualifier(string stepQualifier)
        {
            // Comparisons ignore case. Notes and unknown qualifiers return false.
            if (String.Compare(stepQualifier, SfcLevelTwoDefines.QualifierP1,
                    StringComparison.OrdinalIgnoreCase) == 0)
            {
                return IsP1Enabled;
            }
            if (String.Compare(stepQualifier, SfcLevelTwoDefines.QualifierN,
                    StringComparison.OrdinalIgnoreCase) == 0)
            {
                return IsNEnabled;
            }
            if (String.Compare(stepQualifier, SfcLevelTwoDefines.QualifierP0,
                    StringComparison.OrdinalIgnoreCase) == 0)
            {
                return IsP0Enabled;
            }
            if (String.Compare(stepQualifier, SfcLevelTwoDefines.QualifierAction,
                    StringComparison.OrdinalIgnoreCase) == 0)
            {
                return IsActionEnabled;
            }
            return false;
        }

        #endregion
    }
}
