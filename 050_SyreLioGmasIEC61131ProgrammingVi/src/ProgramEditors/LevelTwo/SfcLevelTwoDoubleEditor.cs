/*
 * Hosts one or two level-two SFC editors in the top and bottom halves of a split container and
 * passes the base editor's operations on to them. ApplySingle shows only the top panel with a
 * fixed splitter. ApplyDouble shows both panels and restores the splitter from a stored
 * percentage. Calls that carry a step or transition id go only to the hosted editor whose
 * reference and qualifier, or condition mode, match; other calls go to each tool that is present.
 * Selection events record which tool was focused last, and properties such as Title and
 * StepReference read that tool, while qualifier changes in one tool are cancelled if the other
 * tool already shows the requested item.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SyreLio.GmasIEC61131Programming.Model;

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelTwo
{
    public class SfcLevelTwoDoubleEditor : SfcLevelTwoEditor
    {
        /// <summary>
        /// Runs the layout constructor first, so the panels exist before ApplySingle adds the tool
        /// to the top one.
        /// </summary>
        public SfcLevelTwoDoubleEditor(IBaseEditor sfcLevelOneEditor,
            SfcLevelTwoEditor firstTool)
            : this(sfcLevelOneEditor)
        {
            ApplySingle(firstTool);
        }

        /// <summary>
        /// Runs the layout constructor first, so both panels exist before ApplyDouble places the
        /// tools in them.
        /// </summary>
        public SfcLevelTwoDoubleEditor(IBaseEditor sfcLevelOneEditor,
            SfcLevelTwoEditor firstTool, SfcLevelTwoEditor secondTool)
            : this(sfcLevelOneEditor)
        {
            ApplyDouble(firstTool, secondTool);
        }

        /// <summary>
        /// Builds the empty layout: two panels, each filling one half of a horizontally oriented
        /// split container, which stacks its halves top and bottom. The bottom half starts
        /// collapsed with a minimum size of 0, so a new control starts in the single-tool state
        /// until ApplyDouble is called.
        /// </summary>
        public SfcLevelTwoDoubleEditor(IBaseEditor sfcLevelOneEditor)
            : base(sfcLevelOneEditor)
        {
            this.FirstPanel = new Panel()
            {
                Dock = DockStyle.Fill,
                Location = new Point(0, 0),
                Size = new Size(200, 200),
                Name = "FirstPanel",
                Visible = true
            };
            this.SecondPanel = new Panel()
            {
                Dock = DockStyle.Fill,
                Location = new Point(0, 0),
                Size = new Size(200, 200),
                Name = "SecondPanel",
                Visible = true
            };

            this.ToolContainer = new SplitContainer()
            {
                Dock = DockStyle.Fill,
                Location = new Point(0, 0),
                Size = new Size(200, 200),
                Name = "SplitContainer",
                Visible = true,
                Orientation = Orientation.Horizontal,
                SplitterWidth = 4
            };

            // Layout is suspended on the inner panels, the container and this control while
            // children are added, then resumed in the same order, so one layout pass runs at the
            // end instead of one per change.
            this.ToolContainer.Panel1.SuspendLayout();
            this.ToolContainer.Panel2.SuspendLayout();
            this.ToolContainer.SuspendLayout();
            this.SuspendLayout();

            this.ToolContainer.Panel1.Controls.Add(FirstPanel);
            this.ToolContainer.Panel1MinSize = 100;
            this.ToolContainer.Panel2.Controls.Add(SecondPanel);
            // Collapsing Panel2 gives the whole height to FirstPanel; ApplyDouble expands it
            // again.
            this.ToolContainer.Panel2Collapsed = true;
            this.ToolContainer.Panel2MinSize = 0;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;

            this.Name = "SfcLevelTwoDoubleEditor";
            this.Size = new Size(400, 400);

            this.Controls.Add(this.ToolContainer);
            this.ToolContainer.Panel1.ResumeLayout(false);
            this.ToolContainer.Panel2.ResumeLayout(false);
            this.ToolContainer.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public override int StepReference
        {
            get
            {
                // Returns 0 when no tool is hosted, which is the same value an editor that is not
                // showing a step reports.
                if (LastFocusedTool == null) return 0;
                return LastFocusedTool.StepReference;
            }
        }

        public override int TransitionReference
        {
            get
            {
                if (LastFocusedTool == null) return 0;
                return LastFocusedTool.TransitionReference;
            }
        }

        public override String Title
        {
            get
            {
                // With no tool hosted, the control's own name is used as the title.
                if (LastFocusedTool == null) return this.Name;
                return LastFocusedTool.Title;
            }
        }

        public override bool IsStep
        {
            get { return LastFocusedTool != null && LastFocusedTool.IsStep; }
        }

        public override bool IsTransition
        {
            get { return LastFocusedTool != null && LastFocusedTool.IsTransition; }
        }

        public override bool IsModified
        {
            get
            {
                // The pair counts as modified if either tool is modified; the setter writes the
                // same flag to every tool that is present.
                if (FirstTool != null && FirstTool.IsModified) return true;
                if (SecondTool != null && SecondTool.IsModified) return true;

                return false;
            }

            set
            {
                if (FirstTool != null) FirstTool.IsModified = value;
                if (SecondTool != null) SecondTool.IsModified = value;
            }
        }

        public override void SetCodeToLevelOne()
        {
            // Only modified tools write their code back to the level-one editor, the first tool
            // before the second.
            if (FirstTool != null && FirstTool.IsModified)
                FirstTool.SetCodeToLevelOne();

            if (SecondTool != null && SecondTool.IsModified)
                SecondTool.SetCodeToLevelOne();
        }

        public override void EnableDebugging(bool enableDebug)
        {
            if (FirstTool != null)
                FirstTool.EnableDebugging(enableDebug);

            if (SecondTool != null)
                SecondTool.EnableDebugging(enableDebug);
        }

        public override void ResetBreakpoints()
        {
            if (FirstTool != null)
                FirstTool.ResetBreakpoints();

            if (SecondTool != null)
                SecondTool.ResetBreakpoints();
        }

        public override void SetBreakpoint(DebuggingParams debuggingData, uint debuggingFlag)
        {
            // A step id of 0 or an empty qualifier means the debug data names no level-two step,
            // so nothing is marked. Each tool is checked on its own, and only a step editor whose
            // reference and qualifier both match gets the breakpoint.
            int itemID = debuggingData.GetLevelTwoStepID();
            if (itemID == 0) return;

            String qualifier = debuggingData.GetLevelTwoStepQualifier();
            if (String.IsNullOrEmpty(qualifier)) return;

            if (FirstStepEditor != null && FirstStepEditor.StepReference == itemID &&
                FirstStepEditor.IsActualStepQualifier(qualifier))
                FirstStepEditor.SetBreakpoint(debuggingData, debuggingFlag);

            if (SecondStepEditor != null && SecondStepEditor.StepReference == itemID &&
                SecondStepEditor.IsActualStepQualifier(qualifier))
                SecondStepEditor.SetBreakpoint(debuggingData, debuggingFlag);
        }

        public override void ResetStepPos()
        {
            if (FirstTool != null)
                FirstTool.ResetStepPos();

            if (SecondTool != null)
                SecondTool.ResetStepPos();
        }

        public override void SetStepPos(DebuggingParams debuggingData)
        {
            // Uses the same matching as SetBreakpoint: the step id must not be 0, the qualifier
            // must not be empty, and a step editor must match both values before it moves its
            // execution marker.
            int actualTreeId = debuggingData.GetLevelTwoStepID();
            if (actualTreeId == 0) return;

            String actualQualifier = debuggingData.GetLevelTwoStepQualifier();
            if (String.IsNullOrEmpty(actualQualifier)) return;

            if (FirstStepEditor != null && FirstStepEditor.StepReference == actualTreeId &&
                FirstStepEditor.IsActualStepQualifier(actualQualifier))
                FirstStepEditor.SetStepPos(debuggingData);

            if (SecondStepEditor != null && SecondStepEditor.StepReference == actualTreeId &&
                SecondStepEditor.IsActualStepQualifier(actualQualifier))
                SecondStepEditor.SetStepPos(debuggingData);
        }

        /// <summary>
        /// Returns the result of the first editor that matches. Step editors are tried first, the
        /// first tool before the second, and must match both id and qualifier. Transition editors
        /// then match by id and must be in condition mode; their qualifier is not compared. Returns
        /// false if no editor matches.
        /// </summary>
        public override bool ResetQualifierLanguage(int id, string qualifier, ProgramLanguage language)
        {
            if (FirstStepEditor != null && FirstStepEditor.StepReference == id &&
                FirstStepEditor.IsActualStepQualifier(qualifier))
                return FirstStepEditor.ResetQualifierLanguage(id, qualifier, language);

            if (SecondStepEditor != null && SecondStepEditor.StepReference == id &&
                SecondStepEditor.IsActualStepQualifier(qualifier))
                return SecondStepEditor.ResetQualifierLanguage(id, qualifier, language);

            if (FirstTransitionEditor != null && FirstTransitionEditor.TransitionReference == id &&
                FirstTransitionEditor.IsConditionMode)
                return FirstTransitionEditor.ResetQualifierLanguage(id, qualifier, language);

            if (SecondTransitionEditor != null && SecondTransitionEditor.TransitionReference == id &&
                SecondTransitionEditor.IsConditionMode)
                return SecondTransitionEditor.ResetQualifierLanguage(id, qualifier, language);

            return false;
        }

        public override void ShowError(ErrorParams error)
        {
            if (error == null) return;

            // Errors flagged as being in a level-two step are matched against the step editors by
            // id and qualifier. Any other error is treated as a transition error and goes to a
            // transition editor in condition mode with the same transition id.
            if (error.IsErrorInLevelTwoStep())
            {
                int itemID = error.GetLevelTwoStepID();
                String stepQualifier = error.GetLevelTwoStepQualifier();

                if (FirstStepEditor != null && FirstStepEditor.StepReference == itemID &&
                    FirstStepEditor.IsActualStepQualifier(stepQualifier))
                    FirstStepEditor.ShowError(error);

                if (SecondStepEditor != null && SecondStepEditor.StepReference == itemID &&
                    SecondStepEditor.IsActualStepQualifier(stepQualifier))
                    SecondStepEditor.ShowError(error);
            }
            else
            {
                int itemID = error.GetLevelTwoTransitionID();

                if (FirstTransitionEditor != null && FirstTransitionEditor.TransitionReference == itemID &&
                    FirstTransitionEditor.IsConditionMode)
                    FirstTransitionEditor.ShowError(error);

                if (SecondTransitionEditor != null && SecondTransitionEditor.TransitionReference == itemID &&
                    SecondTransitionEditor.IsConditionMode)
                    SecondTransitionEditor.ShowError(error);
            }
        }

        public override void UpdateEditorContext()
        {
            if (FirstTool != null)
                FirstTool.UpdateEditorContext();

            if (SecondTool != null)
                SecondTool.UpdateEditorContext();
        }

        public override void UpdateBreakpointContext()
        {
            if (FirstTool != null)
                FirstTool.UpdateBreakpointContext();

            if (SecondTool != null)
                SecondTool.UpdateBreakpointContext();
        }

        public override SyreLio.GmasIEC61131Programming.Wrappers.W5.Edit FocusedEditor
        {
            get
            {
                // Returns the edit control of the last-focused tool, or null when no tool is
                // hosted.
                if (LastFocusedTool == null) return null;
                return LastFocusedTool.FocusedEditor;
            }
        }

        /// <summary>
        /// Created once in the constructor; the tools swap in and out of its two panels, and the
        /// container itself is never replaced.
        /// </summary>
        public SplitContainer ToolContainer { get; protected set; }

        /// <summary>
        /// Splitter position as a percentage of the container height. Any value below 1 counts as
        /// unset and is replaced with 50, which puts the splitter in the middle.
        /// </summary>
        public double SplitterDistanceInner { get; set; }

        public Panel FirstPanel { get; protected set; }

        public Panel SecondPanel { get; protected set; }

        public SfcLevelTwoEditor FirstTool { get; protected set; }

        public SfcLevelTwoEditor SecondTool { get; protected set; }

        /// <summary>
        /// These as-casts give null when the tool in that slot is of the other kind or the slot is
        /// empty, and every routing check above relies on those nulls.
        /// </summary>
        public SfcLevelTwoStepEditor FirstStepEditor
        {
            get { return FirstTool as SfcLevelTwoStepEditor; }
        }

        public SfcLevelTwoStepEditor SecondStepEditor
        {
            get { return SecondTool as SfcLevelTwoStepEditor; }
        }

        public SfcLevelTwoTransitionEditor FirstTransitionEditor
        {
            get { return FirstTool as SfcLevelTwoTransitionEditor; }
        }

        public SfcLevelTwoTransitionEditor SecondTransitionEditor
        {
            get { return SecondTool as SfcLevelTwoTransitionEditor; }
        }

        /// <summary>
        /// 0 means the first tool and 1 means the second; the selection handlers set it.
        /// </summary>
        public int LastFocusedToolID { get; protected set; }

        public SfcLevelTwoEditor LastFocusedTool
        {
            get
            {
                // Falls back to FirstTool for any other id or when the second slot is empty. For
                // example, an id of 1 left over after switching to single mode still yields
                // FirstTool.
                if (LastFocusedToolID == 0 && FirstTool != null)
                    return FirstTool;
                else if (LastFocusedToolID == 1 && SecondTool != null)
                    return SecondTool;
                else
                    return FirstTool;
            }
        }

        /// <summary>
        /// A null tool is ignored and the current tools stay in place. Otherwise the old tools are
        /// detached first, so a tool shown before never keeps a handler of this control.
        /// </summary>
        public void ApplySingle(SfcLevelTwoEditor firstTool)
        {
            if (firstTool == null) return;

            RemoveTools();

            this.ToolContainer.Panel2Collapsed = true;
            // The splitter is fixed and Panel2 is collapsed, so the single tool fills the whole
            // height.
            this.ToolContainer.IsSplitterFixed = true;
            ToolContainer.Panel2MinSize = 0;

            FirstTool = firstTool;
            FirstTool.SelectionChanged += new SelectEditorEventHandler<SelectEditorEventArgs>(OnFirstSelectionChanged);
            FirstTool.QualifierChanged += new ChangeLevelTwoEditorQualifierHandler<ChangeLevelTwoEditorQualifierEventArgs>(OnFirstToolQualifierChanged);
            FirstPanel.Controls.Add(FirstTool);
        }

        public void ApplyDouble(SfcLevelTwoEditor firstTool, SfcLevelTwoEditor secondTool)
        {
            // Both tools are required; if either is null, the current layout and tools stay
            // unchanged.
            if (firstTool == null || secondTool == null) return;

            RemoveTools();

            this.ToolContainer.IsSplitterFixed = false;
            this.ToolContainer.Panel2Collapsed = false;
            // Gives the bottom panel a minimum of 100 pixels once it is visible, to match
            // Panel1MinSize.
            ToolContainer.Panel2MinSize = 100;

            FirstTool = firstTool;
            FirstTool.SelectionChanged += new SelectEditorEventHandler<SelectEditorEventArgs>(OnFirstSelectionChanged);
            FirstTool.QualifierChanged += new ChangeLevelTwoEditorQualifierHandler<ChangeLevelTwoEditorQualifierEventArgs>(OnFirstToolQualifierChanged);
            FirstPanel.Controls.Add(FirstTool);

            SecondTool = secondTool;
            SecondTool.SelectionChanged += new SelectEditorEventHandler<SelectEditorEventArgs>(OnSecondSelectionChanged);
            SecondTool.QualifierChanged += new ChangeLevelTwoEditorQualifierHandler<ChangeLevelTwoEditorQualifierEventArgs>(OnSecondToolQualifierChanged);
            SecondPanel.Controls.Add(SecondTool);

            // Called after Panel2 is expanded, so the stored percentage is converted against the
            // full container height.
            ApplySplitterDistanceInner();
        }

        /// <summary>
        /// Takes each tool out of its panel, unsubscribes the handlers that ApplySingle or
        /// ApplyDouble attached, and clears the slot, so both apply methods start from an empty
        /// control.
        /// </summary>
        protected void RemoveTools()
        {
            if (FirstTool != null)
            {
                FirstPanel.Controls.Remove(FirstTool);
                // The handlers are removed with new delegate instances built from the same methods
                // that were used to subscribe.
                FirstTool.SelectionChanged -= new SelectEditorEventHandler<SelectEditorEventArgs>(OnFirstSelectionChanged);
                FirstTool.QualifierChanged -= new ChangeLevelTwoEditorQualifierHandler<ChangeLevelTwoEditorQualifierEventArgs>(OnFirstToolQualifierChanged);
                FirstTool = null;
            }

            if (SecondTool != null)
            {
                SecondPanel.Controls.Remove(SecondTool);
                SecondTool.SelectionChanged -= new SelectEditorEventHandler<SelectEditorEventArgs>(OnSecondSelectionChanged);
                SecondTool.QualifierChanged -= new ChangeLevelTwoEditorQualifierHandler<ChangeLevelTwoEditorQualifierEventArgs>(OnSecondToolQualifierChanged);
                SecondTool = null;
            }
        }

        /// <summary>
        /// Reads the current pixel position back into a percentage. For example, a SplitterDistance
        /// of 150 in a container 400 pixels high gives 37.5. If the stored value is below 1, it is
        /// set to 50 instead and the splitter is not read.
        /// </summary>
        public double UpdateSplitterDistanceInner()
        {
            if (ToolContainer != null)
            {
                SplitterDistanceInner = SplitterDistanceInner < 1 ? 50 : ((double)ToolContainer.SplitterDistance * 100 / ToolContainer.Height);
            }
            return SplitterDistanceInner;
        }

        public void ApplySplitterDistanceInner(double distance)
        {
            SplitterDistanceInner = distance;
            ApplySplitterDistanceInner();
        }

        public void ApplySplitterDistanceInner()
        {
            if (ToolContainer == null) return;
            if (SplitterDistanceInner < 1) SplitterDistanceInner = 50;
            // Converts the percentage to pixels and truncates the result. For example, a height of
            // 401 at 37.5 gives 150.375, which is set as 150.
            ToolContainer.SplitterDistance = (int)((double)ToolContainer.Height * SplitterDistanceInner / 100);
        }

        private void OnFirstSelectionChanged(object sender, SelectEditorEventArgs args)
        {
            // Records the focused tool before the event is forwarded, so handlers already see the
            // new LastFocusedTool. The base OnSelectionChanged raises SelectionChanged with the
            // original sender.
            LastFocusedToolID = 0;
            OnSelectionChanged(sender, args);
        }

        private void OnSecondSelectionChanged(object sender, SelectEditorEventArgs args)
        {
            LastFocusedToolID = 1;
            OnSelectionChanged(sender, args);
        }

        private void OnFirstToolQualifierChanged(object sender, ChangeLevelTwoEditorQualifierEventArgs args)
        {
            // Runs when the first tool is about to switch to another step qualifier or transition.
            // It sets Cancel if the second tool already shows that item, so the same item is not
            // open in both panels. Null arguments, or arguments that are already cancelled, are
            // left as they are.
            if (args == null || args.EditorParams == null || args.Cancel) return;

            if (args.EditorParams.IsStep)
                args.Cancel = SecondStepEditor != null &&
                              SecondStepEditor.IsActualStep(args.EditorParams.Reference, args.EditorParams.Qualifier);
            else
                args.Cancel = SecondTransitionEditor != null &&
                              SecondTransitionEditor.IsActualTransition(args.EditorParams.Reference, args.EditorParams.Qualifier);
        }

        private void OnSecondToolQualifierChanged(object sender, ChangeLevelTwoEditorQualifierEventArgs args)
        {
            // Mirrors the first-tool handler: the change in the second tool is cancelled if the
            // first tool already shows that step or transition.
            if (args == null || args.EditorParams == null || args.Cancel) return;

            if (args.EditorParams.IsStep)
                args.Cancel = FirstStepEditor != null &&
                              FirstStepEditor.IsActualStep(args.EditorParams.Reference, args.EditorParams.Qualifier);
            else
                args.Cancel = FirstTransitionEditor != null &&
                              FirstTransitionEditor.IsActualTransition(args.EditorParams.Reference, args.EditorParams.Qualifier);
        }

        /// <summary>
        /// True when either hosted step editor shows the given step id with the given qualifier.
        /// </summary>
        public bool IsActualStep(int stepID, String stepQualifier)
        {
            if (FirstStepEditor != null && FirstStepEditor.StepReference == stepID &&
                    FirstStepEditor.IsActualStepQualifier(stepQualifier)) return true;
            if (SecondStepEditor != null && SecondStepEditor.StepReference == stepID &&
                SecondStepEditor.IsActualStepQualifier(stepQualifier)) return true;
            return false;
        }

        /// <summary>
        /// True when either hosted transition editor has the given transition id and its condition
        /// mode equals the flag.
        /// </summary>
        public bool IsActualTransition(int transitionID, bool isConditionMode)
        {
            if (FirstTransitionEditor != null && FirstTransitionEditor.TransitionReference == transitionID &&
                FirstTransitionEditor.IsConditionMode == isConditionMode) return true;
            if (SecondTransitionEditor != null && SecondTransitionEditor.TransitionReference == transitionID &&
                SecondTransitionEditor.IsConditionMode == isConditionMode) return true;
            return false;
        }
    }
}
