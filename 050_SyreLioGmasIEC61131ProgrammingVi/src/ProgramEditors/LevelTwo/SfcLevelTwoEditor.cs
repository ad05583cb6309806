/*
 * Abstract base for the level-two SFC editors that sit under a level-one editor. It holds that
 * level-one editor and exposes step and transition references, a title and a modification flag. It
 * declares the operations each concrete editor must implement: writing code back, debugging,
 * breakpoints, errors and context refresh. The SFC editor, its panel and its programming tools are
 * reached through a chain of casts and null checks. Selection, close and qualifier-change
 * notifications are raised from here.
 */
using System;
using System.Windows.Forms;
using SyreLio.GmasIEC61131Programming.Helper.Tools;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Wrappers.W5;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Editors;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Panels;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.Tools;

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelTwo
{
    public abstract class SfcLevelTwoEditor : UserControl, ISfcLevelTwoEditor
    {
        protected SfcLevelTwoEditor(IBaseEditor sfcLevelOneEditor)
        {
            SfcLevelOneEditor = sfcLevelOneEditor;
        }

        public IBaseEditor SfcLevelOneEditor { get; protected set; }

        public virtual int StepReference { get; protected set; }

        public virtual int TransitionReference { get; protected set; }

        public virtual int Qualifier { get; set; }

        public virtual String Title { get; protected set; }

        /// <summary>
        /// A positive reference marks the kind of item shown; both references default to 0, so an
        /// editor is neither step nor transition until one is set.
        /// </summary>
        public virtual bool IsStep
        {
            get { return StepReference > 0; }
        }

        public virtual bool IsTransition
        {
            get { return TransitionReference > 0; }
        }

        public virtual bool IsModified { get; set; }

        /// <summary>
        /// Null when the level-one editor is not an SfcEditor; the two properties below then also
        /// give null, because each stops at the first missing link.
        /// </summary>
        public SfcEditor SfcEditor
        {
            get { return SfcLevelOneEditor as SfcEditor; }
        }

        public SfcEditorPanel SfcEditorPanel
        {
            get
            {
                if (SfcEditor == null) return null;
                return SfcEditor.EditorPanel;
            }
        }

        public ProgrammingToolsView ProgrammingTools
        {
            get
            {
                if (SfcEditorPanel == null) return null;
                return SfcEditorPanel.ProgrammingTools;
            }
        }

        protected void OnCloseClick(object sender, EventArgs e)
        {
            // Modified code is written to the level-one editor before the close notification is
            // raised, so a handler of that event already sees the updated code.
            if (IsModified)
                SetCodeToLevelOne();

            if (CloseLevelTwoEditorEvent != null)
                CloseLevelTwoEditorEvent(this, new CloseLevelTwoEditorEventArgs(Title));
        }

        public void OnSelectionChanged(object sender, SelectEditorEventArgs args)
        {
            SelectionChanged.Raise(sender, args);
        }

        public void OnQualifierChanged(ChangeLevelTwoEditorQualifierEventArgs args)
        {
            // Handlers run synchronously and may set Cancel on the arguments, and the caller can
            // read that flag after the call returns.
            if (QualifierChanged != null)
                QualifierChanged(this, args);
        }

        public SmartWeakEvent<SelectEditorEventHandler<SelectEditorEventArgs>> SelectionChanged = new SmartWeakEvent<SelectEditorEventHandler<SelectEditorEventArgs>>();
        public CloseLevelTwoEditorEventHandler<CloseLevelTwoEditorEventArgs> CloseLevelTwoEditorEvent;
        public event ChangeLevelTwoEditorQualifierHandler<ChangeLevelTwoEditorQualifierEventArgs> QualifierChanged;

        public abstract void SetCodeToLevelOne();

        public abstract void EnableDebugging(bool enableDebug);

        public abstract void ResetBreakpoints();

        public abstract void SetBreakpoint(DebuggingParams debuggingData, uint debuggingFlag);

        public abstract void ResetStepPos();

        public abstract void SetStepPos(DebuggingParams debuggingData);

        public abstract bool ResetQualifierLanguage(int id, String qualifier, ProgramLanguage language);

        public abstract void ShowError(ErrorParams error);

        public abstract void UpdateEditorContext();

        public abstract void UpdateBreakpointContext();

        public abstract Edit FocusedEditor { get; }
    }
}
