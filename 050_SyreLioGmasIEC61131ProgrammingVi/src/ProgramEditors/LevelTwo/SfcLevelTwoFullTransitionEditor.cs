/*
 * A WinForms control that edits one SFC transition's condition code and notes in up to two stacked
 * editors, chosen by two toolbar buttons whose checked state records which editors are shown. Text
 * is read from the level-one editor's inner editor by transition index, edited in an StEditor,
 * LdEditor or NotesEditor, and written back with SetTransCode or SetTransNote when an editor is
 * hidden or SetCodeToLevelOne runs. Change events from the inner editors are passed on to the
 * level-one editor's Modifiable. ShowRows rebuilds the table layout after each toggle and closes
 * the program of any editor whose button is unchecked.
 */
#region using

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Editors;

#endregion

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelTwo
{
    /// <summary>
    /// This class represents an editor of a SFC transition in level 2 (a detailed bottom right panel).
    /// This editor can show the condition, the notes, or both for a transition.
    /// </summary>
    public sealed class SfcLevelTwoFullTransitionEditor : SfcLevelTwoEditor
    {
        /// <summary>
        /// Compared with the value from GetTransLanguage or TranslateProgramLanguageForSfcLevelTwo;
        /// any other value falls through to the default branch and gets an ST editor.
        /// </summary>
        private const int StLanguageCode = 1;
        private const int LdLanguageCode = 2;

        #region CTOR

        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="transitionReference">Containing an index of a transition to edit.</param>
        /// <param name="sfcLevelOneEditor">Top left editor.</param>
        public SfcLevelTwoFullTransitionEditor(Int32 transitionReference, IBaseEditor sfcLevelOneEditor)
            : this(sfcLevelOneEditor)
        {
            // Clears the inherited step index, because this editor finds its text only through
            // TransitionReference.
            StepReference = 0;
            TransitionReference = transitionReference;

            // This label text is also what Title returns.
            labelTransition.Text = String.Format("Transition: {0}", transitionReference);
        }

        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="sfcLevelOneEditor">Top left editor.</param>
        public SfcLevelTwoFullTransitionEditor(IBaseEditor sfcLevelOneEditor)
            : base(sfcLevelOneEditor)
        {
            // The chained constructor runs first, so the toolbar and labelTransition exist before
            // the other constructor sets the label text.
            InitializeComponent();
        }

        #endregion

        #region Overrides

        public override string Title
        {
            get { return labelTransition.Text; }
        }

        /// <summary>
        /// True when either editor that has been created has unsaved changes, whether or not its
        /// button is still checked; the setter pushes the same flag to both inner editors.
        /// </summary>
        public override Boolean IsModified
        {
            get
            {
                if ((ConditionEditor != null) && (ConditionBaseEditor != null) && (ConditionBaseEditor.IsModified))
                {
                    return true;
                }

                if ((NotesEditor != null) && (NotesBaseEditor != null) && (NotesBaseEditor.IsModified))
                {
                    return true;
                }

                return false;
            }

            set
            {
                if ((ConditionEditor != null) && (ConditionBaseEditor != null) && (ConditionBaseEditor.InnerEditor != null))
                {
                    ConditionBaseEditor.InnerEditor.SetModified(value);
                }

                if ((NotesEditor != null) && (NotesBaseEditor != null) && (NotesBaseEditor.InnerEditor != null))
                {
                    NotesBaseEditor.InnerEditor.SetModified(value);
                }
            }
        }

        /// <summary>
        /// Passes on a change from either level-two editor, but with the combined IsModified of
        /// both editors rather than the sender's own flag.
        /// </summary>
        private void OnLevelTwoModified(Object sender, EventArgs e)
        {
            IModifiableOwner modOwner = SfcLevelOneEditor as IModifiableOwner;
            if ((modOwner != null) && (modOwner.Modifiable != null))
            {
                modOwner.Modifiable.InvokeModified(e, IsModified);
            }
        }

        /// <summary>
        /// Editors that are not an IModifiableOwner, or that have a null Modifiable, are not
        /// tracked; this runs on every Init call, including for reused editor instances.
        /// </summary>
        private void SubscribeToLevelTwoEditorModification(IBaseEditor editor)
        {
            IModifiableOwner modOwner = editor as IModifiableOwner;

            if ((modOwner != null) && (modOwner.Modifiable != null))
            {
                modOwner.Modifiable.Modified += OnLevelTwoModified;
            }
        }

        /// <summary>
        /// Only shown editors are written back here; a hidden editor was already written back when
        /// HideConditionEditor or HideNotesEditor unchecked it. Each write is skipped when that
        /// editor is unmodified.
        /// </summary>
        public override void SetCodeToLevelOne()
        {
            if (IsNotesEnabled)
            {
                SetNotesCodeToLevelOne();
            }

            if (IsConditionEnabled)
            {
                SetConditionCodeToLevelOne();
            }
        }

        /// <summary>
        /// Debugging is switched only for editors whose button is checked.
        /// </summary>
        public override void EnableDebugging(bool enableDebug)
        {
            if (IsNotesEnabled)
            {
                NotesBaseEditor.EnableDebugging(enableDebug);
            }

            if (IsConditionEnabled)
            {
                ConditionBaseEditor.EnableDebugging(enableDebug);
            }
        }

        /// <summary>
        /// Breakpoints and step positions have no effect in this editor; these overrides do
        /// nothing.
        /// </summary>
        public override void ResetBreakpoints()
        {
        }

        public override void SetBreakpoint(DebuggingParams debuggingData, uint debuggingFlag)
        {
        }

        public override void ResetStepPos()
        {
        }

        public override void SetStepPos(DebuggingParams debuggingData)
        {
        }

        /// <summary>
        /// Only the condition qualifier is handled, matched without regard to case, and id is not
        /// used. For LD or ST, an empty program for the new language is stored in level one and the
        /// old editor is dropped, so InitConditionEditor builds a new one. Example: an ST condition
        /// switched to LD while notes are shown gives rows = 2, a new LdEditor, then ShowRows(2).
        /// Other languages, other qualifiers or a hidden condition editor return false.
        /// </summary>
        public override bool ResetQualifierLanguage(int id, string qualifier, ProgramLanguage language)
        {
            if (String.Compare(qualifier, SfcLevelTwoDefines.QualifierCondition, StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (IsConditionEnabled == false)
                {
                    return false;
                }

                switch (language)
                {
                    case ProgramLanguage.LD:
                    case ProgramLanguage.ST:

                        // Saved before the editor is rebuilt, so the layout keeps its current
                        // number of rows.
                        Int32 rows = EditorsNumber;
                        SfcLevelOneEditor.InnerEditor.SetTransCode(TransitionReference, SfcLevelTwoHelper.PrepareEmptyProgramText(language, true));
                        ConditionEditor = null;
                        InitConditionEditor(SfcLevelTwoHelper.TranslateProgramLanguageForSfcLevelTwo(language));
                        ShowRows(rows);
                        return true;

                    default:
                        return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Errors always go to the condition editor, which is opened first if it is hidden; the
        /// notes editor never shows them.
        /// </summary>
        public override void ShowError(ErrorParams error)
        {
            if (IsConditionEnabled == false)
            {
                ShowConditionEditor();
            }

            ConditionBaseEditor.ShowError(error.ErrorData);
        }

        /// <summary>
        /// Notes win if they hold focus, then the condition editor; if neither holds focus, nothing
        /// is updated.
        /// </summary>
        public override void UpdateEditorContext()
        {
            if ((IsNotesEnabled) && (NotesEditor.ContainsFocus))
            {
                IEditorContextProvider provider = NotesEditor as IEditorContextProvider;
                if (provider != null)
                {
                    provider.UpdateEditorContext();
                }
            }
            else if ((IsConditionEnabled) && (ConditionEditor.ContainsFocus))
            {
                IEditorContextProvider provider = ConditionEditor as IEditorContextProvider;
                if (provider != null)
                {
                    provider.UpdateEditorContext();
                }
            }
        }

        /// <summary>
        /// Same focus order as UpdateEditorContext, but for the breakpoint context.
        /// </summary>
        public override void UpdateBreakpointContext()
        {
            if ((IsNotesEnabled) && (NotesEditor.ContainsFocus))
            {
                IBreakpointContextProvider provider = NotesEditor as IBreakpointContextProvider;
                if (provider != null)
                {
                    provider.UpdateBreakpointContext();
                }
            }
            else if ((IsConditionEnabled) && (ConditionEditor.ContainsFocus))
            {
                IBreakpointContextProvider provider = ConditionEditor as IBreakpointContextProvider;
                if (provider != null)
                {
                    provider.UpdateBreakpointContext();
                }
            }
        }

        /// <summary>
        /// Returns the inner edit control of whichever editor holds focus, or null when neither
        /// does.
        /// </summary>
        public override SyreLio.GmasIEC61131Programming.Wrappers.W5.Edit FocusedEditor
        {
            get 
            {
                if ((IsNotesEnabled) && (NotesEditor.ContainsFocus))
                {
                    return NotesBaseEditor.InnerEditor;
                }

                if ((IsConditionEnabled) && (ConditionEditor.ContainsFocus))
                {
                    return ConditionBaseEditor.InnerEditor;
                }

                return null;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The checked state of the buttons is the only record of which editors are visible.
        /// </summary>
        public Boolean IsConditionEnabled
        {
            get { return buttonCondition.Checked; }
        }
        public Boolean IsNotesEnabled
        {
            get { return buttonNotes.Checked; }
        }

        public UserControl ConditionEditor { get; protected set; }

        public UserControl NotesEditor { get; protected set; }

        public IBaseEditor ConditionBaseEditor
        {
            get
            {
                return ConditionEditor as IBaseEditor;
            }
        }

        public IBaseEditor NotesBaseEditor
        {
            get
            {
                return NotesEditor as IBaseEditor;
            }
        }

        /// <summary>
        /// Counts shown editors, from 0 to 2.
        /// </summary>
        public int EditorsNumber
        {
            get
            {
                int number = 0;

                if (IsConditionEnabled)
                {
                    number++;
                }

                if (IsNotesEnabled)
                {
                    number++;
                }

                return number;
            }
        }

        /// <summary>
        /// Used by the click handlers so that the only visible editor cannot be hidden.
        /// </summary>
        public bool IsLastEditor
        {
            get
            {
                return EditorsNumber == 1;
            }
        }

        #endregion

        #region UI events handlers

        /// <summary>
        /// Toggles the condition editor. When it is the only one shown, the click is ignored, so
        /// the panel never ends up empty.
        /// </summary>
        private void OnConditionClick(object sender, EventArgs e)
        {
            if (IsConditionEnabled)
            {
                if (!IsLastEditor)
                {
                    HideConditionEditor();
                }
            }
            else
            {
                ShowConditionEditor();
            }
        }

        /// <summary>
        /// Same rule as OnConditionClick, applied to the notes editor.
        /// </summary>
        private void OnNotesClick(object sender, EventArgs e)
        {
            if (IsNotesEnabled)
            {
                if (!IsLastEditor)
                {
                    HideNotesEditor();
                }
            }
            else
            {
                ShowNotesEditor();
            }
        }
        #endregion

        /// <summary>
        /// Checks both buttons before the Init calls, so ShowRows lays out both editors in two
        /// rows, condition on top.
        /// </summary>
        public void ShowTransition()
        {
            buttonCondition.CheckState = CheckState.Checked;
            buttonNotes.CheckState = CheckState.Checked;

            InitConditionEditor();
            InitNotesEditor();
            ShowRows();
        }

        /// <summary>
        /// ShowRows with its default of 2 rows is right here, because showing a second editor
        /// alongside the first gives at most two.
        /// </summary>
        public void ShowConditionEditor()
        {
            buttonCondition.CheckState = CheckState.Checked;
            InitConditionEditor();
            ShowRows();
        }

        public void ShowNotesEditor()
        {
            buttonNotes.CheckState = CheckState.Checked;
            InitNotesEditor();
            ShowRows();
        }

        /// <summary>
        /// Unchecks first, copies the text back to level one while the editor is still open, and
        /// only then calls ShowRows, which closes the hidden editor's program.
        /// </summary>
        private void HideConditionEditor()
        {
            buttonCondition.CheckState = CheckState.Unchecked;
            SetConditionCodeToLevelOne();
            ShowRows(1);
        }

        private void HideNotesEditor()
        {
            buttonNotes.CheckState = CheckState.Unchecked;
            SetNotesCodeToLevelOne();
            ShowRows(1);
        }

        /// <summary>
        /// Rebuilds the whole table: column 0 holds a vertical title and column 1 the editor, with
        /// the condition row above the notes row. Example: notes only gives rowsNum 1 and the notes
        /// editor in row 0. An editor that exists but is unchecked gets CloseProgram on every call.
        /// </summary>
        private void ShowRows(int rowsNum = 2)
        {
            layoutPanel.Controls.Clear();
            layoutPanel.RowCount = rowsNum;

            int editorIndex = 0;

            if (IsConditionEnabled)
            {
                // One letter per line so the title reads down the 20-pixel first column.
                layoutPanel.Controls.Add(GeneratePanel("C\no\nn\nd\ni\nt\ni\no\nn"), 0, editorIndex);
                layoutPanel.Controls.Add(ConditionEditor, 1, editorIndex);
                editorIndex++;
            }
            else
            {
                if (ConditionBaseEditor != null)
                {
                    ConditionBaseEditor.CloseProgram();
                }
            }

            if (IsNotesEnabled)
            {
                layoutPanel.Controls.Add(GeneratePanel("N\no\nt\ne\ns"), 0, editorIndex);
                layoutPanel.Controls.Add(NotesEditor, 1, editorIndex);
            }
            else
            {
                if (NotesBaseEditor != null)
                {
                    NotesBaseEditor.CloseProgram();
                }
            }
        }

        /// <summary>
        /// Builds the condition editor in the language stored for this transition in level one.
        /// </summary>
        private void InitConditionEditor()
        {
            if ((SfcLevelOneEditor == null) || (SfcLevelOneEditor.InnerEditor == null))
            {
                return;
            }

            InitConditionEditor(SfcLevelOneEditor.InnerEditor.GetTransLanguage(TransitionReference));
        }

        /// <summary>
        /// An existing editor is reused whatever its language, which is why ResetQualifierLanguage
        /// sets it to null first. Every call reloads the text from level one and subscribes to
        /// changes again.
        /// </summary>
        private void InitConditionEditor(int language)
        {
            if ((SfcLevelOneEditor == null) || (SfcLevelOneEditor.InnerEditor == null))
            {
                return;
            }

            if (ConditionEditor == null)
            {
                switch (language)
                {
                    case StLanguageCode:
                        ConditionEditor = new StEditor(SfcLevelOneEditor.ProgrammingModel)
                        {
                            Dock = DockStyle.Fill,
                        };
                        ((StEditor)ConditionEditor).EditorPanel.SelectionChanged += OnSelectionChanged;
                        ((StEditor)ConditionEditor).EditorPanel.ProgrammingTools = ProgrammingTools;
                        break;

                    case LdLanguageCode:
                        ConditionEditor = new LdEditor(SfcLevelOneEditor.ProgrammingModel)
                        {
                            Dock = DockStyle.Fill,
                        };
                        ((LdEditor)ConditionEditor).EditorPanel.SelectionChanged += OnSelectionChanged;
                        ((LdEditor)ConditionEditor).EditorPanel.ProgrammingTools = ProgrammingTools;
                        break;

                    default:
                        ConditionEditor = new StEditor(SfcLevelOneEditor.ProgrammingModel)
                        {
                            Dock = DockStyle.Fill,
                        };
                        ((StEditor)ConditionEditor).EditorPanel.SelectionChanged += OnSelectionChanged;
                        ((StEditor)ConditionEditor).EditorPanel.ProgrammingTools = ProgrammingTools;
                        break;
                }
            }

            // The Default qualifier marks this as the condition editor, against the Notes
            // qualifier used in InitNotesEditor.
            SfcLevelTwoHelper.SetTransitionEx(ConditionEditor, TransitionReference, SfcLevelTwoQualifiers.Default);
            OpenLevelTwoEditor(ConditionBaseEditor, SfcLevelOneEditor.InnerEditor.GetTransCode(TransitionReference));
            SubscribeToLevelTwoEditorModification(ConditionBaseEditor);
        }

        /// <summary>
        /// Same flow as InitConditionEditor, but always with a NotesEditor and the transition's
        /// note text.
        /// </summary>
        private void InitNotesEditor()
        {
            if ((SfcLevelOneEditor == null) || (SfcLevelOneEditor.InnerEditor == null))
            {
                return;
            }

            if (NotesEditor == null)
            {
                NotesEditor = new NotesEditor(SfcLevelOneEditor.ProgrammingModel)
                {
                    Dock = DockStyle.Fill,
                };
                ((NotesEditor)NotesEditor).EditorPanel.SelectionChanged += OnSelectionChanged;
                ((NotesEditor)NotesEditor).EditorPanel.ProgrammingTools = ProgrammingTools;
            }

            SfcLevelTwoHelper.SetTransitionEx(NotesEditor, TransitionReference, SfcLevelTwoQualifiers.Notes);
            OpenLevelTwoEditor(NotesBaseEditor, SfcLevelOneEditor.InnerEditor.GetTransNote(TransitionReference));
            SubscribeToLevelTwoEditorModification(NotesBaseEditor);
        }

        /// <summary>
        /// Null or empty text is replaced with a single line break before the program is opened.
        /// </summary>
        private void OpenLevelTwoEditor(IBaseEditor be, String levelTwoText)
        {
            if (be == null)
            {
                return;
            }

            if (String.IsNullOrEmpty(levelTwoText))
            {
                levelTwoText = "\r\n";
            }

            be.OpenProgram(SfcLevelOneEditor.InnerModel, levelTwoText);
        }

        /// <summary>
        /// Does nothing unless the condition editor is modified. It then writes the text into level
        /// one, marks level one modified and clears the level-two flag, so a repeated call writes
        /// nothing.
        /// </summary>
        private void SetConditionCodeToLevelOne()
        {
            if ((ConditionBaseEditor == null) || (ConditionBaseEditor.IsModified == false))
            {
                return;
            }

            string editorText = SfcLevelTwoHelper.GetInnerEditorText(ConditionBaseEditor.InnerEditor);

            SfcLevelOneEditor.InnerEditor.SetTransCode(TransitionReference, editorText);
            SfcLevelOneEditor.InnerEditor.SetModified(true);
            ConditionBaseEditor.InnerEditor.SetModified(false);
        }

        /// <summary>
        /// Same as SetConditionCodeToLevelOne, but for the transition's note.
        /// </summary>
        private void SetNotesCodeToLevelOne()
        {
            if ((NotesBaseEditor == null) || (NotesBaseEditor.IsModified == false))
            {
                return;
            }

            string editorText = SfcLevelTwoHelper.GetInnerEditorText(NotesBaseEditor.InnerEditor);

            SfcLevelOneEditor.InnerEditor.SetTransNote(TransitionReference, editorText);
            SfcLevelOneEditor.InnerEditor.SetModified(true);
            NotesBaseEditor.InnerEditor.SetModified(false);
        }

        /// <summary>
        /// Builds the gray title strip for column 0 of the layout, using the title as both Name and
        /// Text.
        /// </summary>
        public static Label GeneratePanel(string title)
        {
            return new Label()
            {
                BackColor = Color.LightGray,
                BorderStyle = BorderStyle.Fixed3D,
                Margin = new Padding(0),
                Padding = new Padding(0, 1, 0, 1),
                Dock = DockStyle.Fill,
                Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(177))),
                Location = new System.Drawing.Point(3, 0),
                Size = new System.Drawing.Size(18, 220),
                Name = title,
                Text = title,
                TextAlign = ContentAlignment.MiddleCenter,
            };
        }

        #region Visual Studio Generated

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

        /// <summary>
        /// Buttons are right-aligned on the toolbar. The splitter stays hidden, and the layout has
        /// a fixed 20-pixel title column and two rows of 50 percent each.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SfcLevelTwoFullTransitionEditor));
            this.toolStrip = new ToolStrip();
            this.buttonClose = new ToolStripButton();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.buttonNotes = new ToolStripButton();
            this.buttonCondition = new ToolStripButton();
            this.toolStripSeparator2 = new ToolStripSeparator();
            this.labelTransition = new ToolStripLabel();
            this.splitter = new Splitter();
            this.layoutPanel = new TableLayoutPanel();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip
            // 
            this.toolStrip.ForeColor = Color.MidnightBlue;
            this.toolStrip.GripStyle = ToolStripGripStyle.Hidden;
            this.toolStrip.BackColor = Color.LightGray;
            this.toolStrip.Items.AddRange(new ToolStripItem[] {
            this.buttonClose,
            this.toolStripSeparator1,
            this.buttonNotes,
            this.buttonCondition,
            this.toolStripSeparator2,
            this.labelTransition});
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.BackColor = Color.LightGray;
            this.toolStrip.ShowItemToolTips = true;
            this.toolStrip.Size = new System.Drawing.Size(640, 25);
            this.toolStrip.TabIndex = 0;
            this.toolStrip.Text = "Transition";
            // 
            // buttonClose
            // 
            this.buttonClose.Alignment = ToolStripItemAlignment.Right;
            this.buttonClose.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.buttonClose.Image = ((System.Drawing.Image)(resources.GetObject("buttonClose.Image")));
            this.buttonClose.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(23, 22);
            this.buttonClose.Text = "Close";
            this.buttonClose.Click += new EventHandler(OnCloseClick);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Alignment = ToolStripItemAlignment.Right;
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // buttonNotes
            // 
            this.buttonNotes.Alignment = ToolStripItemAlignment.Right;
            this.buttonNotes.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.buttonNotes.Image = ((System.Drawing.Image)(resources.GetObject("buttonNotes.Image")));
            this.buttonNotes.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonNotes.Name = "buttonNotes";
            this.buttonNotes.Size = new System.Drawing.Size(23, 22);
            this.buttonNotes.Text = "Notes";
            this.buttonNotes.Click += new EventHandler(OnNotesClick);
            // 
            // buttonCondition
            // 
            this.buttonCondition.Alignment = ToolStripItemAlignment.Right;
            this.buttonCondition.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.buttonCondition.Image = ((System.Drawing.Image)(resources.GetObject("buttonCondition.Image")));
            this.buttonCondition.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonCondition.Name = "buttonCondition";
            this.buttonCondition.Size = new System.Drawing.Size(23, 22);
            this.buttonCondition.Text = "Condition";
            this.buttonCondition.Click += new EventHandler(OnConditionClick);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Alignment = ToolStripItemAlignment.Right;
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // labelTransition
            // 
            this.labelTransition.Name = "labelTransition";
            this.labelTransition.Size = new System.Drawing.Size(60, 22);
            this.labelTransition.Text = "Transition";
            // 
            // splitter
            // 
            this.splitter.Dock = DockStyle.Top;
            this.splitter.Location = new System.Drawing.Point(0, 25);
            this.splitter.Name = "splitter";
            this.splitter.Size = new System.Drawing.Size(640, 3);
            this.splitter.TabIndex = 1;
            this.splitter.TabStop = false;
            this.splitter.Visible = false;
            // 
            // layoutPanel
            // 
            this.layoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.layoutPanel.ColumnCount = 2;
            this.layoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
            this.layoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.layoutPanel.Dock = DockStyle.Fill;
            this.layoutPanel.Location = new System.Drawing.Point(0, 28);
            this.layoutPanel.Name = "layoutPanel";
            this.layoutPanel.RowCount = 2;
            this.layoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            this.layoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            this.layoutPanel.Size = new System.Drawing.Size(640, 452);
            this.layoutPanel.TabIndex = 2;
            // 
            // SfcLevelTwoFullTransitionEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.layoutPanel);
            this.Controls.Add(this.splitter);
            this.Controls.Add(this.toolStrip);
            this.Name = "SfcLevelTwoFullTransitionEditor";
            this.Size = new System.Drawing.Size(640, 480);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private IContainer components;
        private ToolStrip toolStrip;
        private ToolStripButton buttonClose;
        private ToolStripSeparator toolStripSeparator1;
        /// <summary>
        /// CheckOnClick is not set, so these buttons change their checked state only through code
        /// in the Show and Hide methods.
        /// </summary>
        private ToolStripButton buttonNotes;
        private ToolStripButton buttonCondition;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripLabel labelTransition;
        private Splitter splitter;
        private TableLayoutPanel layoutPanel;

        #endregion
    }
}
