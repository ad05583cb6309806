#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Editors;
using SyreLio.GmasIEC61131Programming.Wrappers.W5;

#endregion

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelTwo
{
	/// <summary>
	/// SFC Level Two editor for a Transition. 
	/// </summary>
	public sealed class SfcLevelTwoTransitionEditor : SfcLevelTwoEditor
	{
		private IContainer components;
		private ToolStrip toolStrip;
		private Splitter splitter;
		private Panel panel;
		private ToolStripButton buttonClose;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripButton buttonNotes;
		private ToolStripButton buttonCondition;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripLabel labelTransition;

		/// <summary>
		/// Initializes a new instance of the <see cref="SfcLevelTwoTransitionEditor" /> class.
		/// </summary>
		/// <param name="treansitionReference">The transition reference.</param>
		/// <param name="sfcLevelOneEditor">The SFC level one editor.</param>
		public SfcLevelTwoTransitionEditor(int treansitionReference, IBaseEditor sfcLevelOneEditor)
			: this(sfcLevelOneEditor)
		{
			TransitionReference = treansitionReference;
			// This editor edits a transition, so the step reference is set to 0.
			StepReference = 0;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SfcLevelTwoTransitionEditor" /> class.
		/// </summary>
		/// <param name="sfcLevelOneEditor">The SFC level one editor.</param>
		public SfcLevelTwoTransitionEditor(IBaseEditor sfcLevelOneEditor)
			: base(sfcLevelOneEditor)
		{
			InitializeComponent();
		}

		/// <summary>
		/// Gets the title.
		/// </summary>
		/// <value>The title</value>
		public override string Title
		{
			get
			{
				// The label is rewritten on every mode switch, so the title names the transition
				// and its current mode.
				return labelTransition.Text;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is modified.
		/// </summary>
		/// <value><c>true</c> if this instance is modified; otherwise, <c>false</c>.</value>
		public override bool IsModified
		{
			get
			{
				// Only editors that have been created count. An editor that was never shown cannot
				// hold unsaved changes.
				if (ConditionEditor != null && ConditionBaseEditor != null && ConditionBaseEditor.IsModified)
				{
					return true;
				}

				if (NotesEditor != null && NotesBaseEditor != null && NotesBaseEditor.IsModified)
				{
					return true;
				}

				return false;
			}
			set
			{
				// Setting the flag applies to every existing editor, whichever mode is currently
				// shown.
				if (ConditionEditor != null && ConditionBaseEditor != null && ConditionBaseEditor.InnerEditor != null)
				{
					ConditionBaseEditor.InnerEditor.SetModified(value);
				}

				if (NotesEditor != null && NotesBaseEditor != null && NotesBaseEditor.InnerEditor != null)
				{
					NotesBaseEditor.InnerEditor.SetModified(value);
				}
			}
		}

		private void OnLevelTwoModified(object sender, EventArgs e)
		{
			IModifiableOwner modifiableOwner = SfcLevelOneEditor as IModifiableOwner;
			if (modifiableOwner != null && modifiableOwner.Modifiable != null)
			{
				// Forward the change to the parent chart together with the combined modified state
				// of both level-two editors.
				modifiableOwner.Modifiable.InvokeModified(e, IsModified);
			}
		}

		private void SubscribeToLevelTwoEditorModification(IBaseEditor editor)
		{
			IModifiableOwner modifiableOwner = editor as IModifiableOwner;
			if (modifiableOwner != null && modifiableOwner.Modifiable != null)
			{
				modifiableOwner.Modifiable.Modified += OnLevelTwoModified;
			}
		}

		/// <summary>
		/// Sets the code for current step.
		/// </summary>
		public override void SetCodeToLevelOne()
		{
			// Only the visible editor is written back. The hidden one was already written back
			// when it was hidden.
			if (IsNotesMode)
			{
				SetNotesCodeToLevelOne();
			}
			else if (IsConditionMode)
			{
				SetConditionCodeToLevelOne();
			}
		}

		/// <summary>
		/// Enables the debugging.
		/// </summary>
		/// <param name="enableDebug">if set to <c>true</c> [enable debug].</param>
		public override void EnableDebugging(bool enableDebug)
		{
			// This assumes the editor for the current mode exists, which ShowNotesEditor and
			// ShowConditionEditor provide.
			if (IsNotesMode)
			{
				NotesBaseEditor.EnableDebugging(enableDebug);
			}
			else if (IsConditionMode)
			{
				ConditionBaseEditor.EnableDebugging(enableDebug);
			}
		}

		/// <summary>
		/// Resets the breakpoints on SFC level two editor
		/// </summary>
		public override void ResetBreakpoints()
		{
			// Any part in level 2 of the sfc has no s / b
		}

		/// <summary>
		/// Sets the breakpoint on SFC level two editor.
		/// </summary>
		/// <param name="debuggingData">The DebuggingParams</param>
		/// <param name="debuggingFlag">The debugging flag.</param>
		public override void SetBreakpoint(DebuggingParams debuggingData, UInt32 debuggingFlag)
		{
			// Any part in level 2 of the sfc has no s / b
		}

		/// <summary>
		/// Resets the current step position on SFC level two editor.
		/// </summary>
		public override void ResetStepPos()
		{
			// Any part in level 2 of the sfc has no s / b
		}

		/// <summary>
		/// Sets the current step position on SFC level two editor.
		/// </summary>
		/// <param name="debuggingData">The debugging data.</param>
		public override void SetStepPos(DebuggingParams debuggingData)
		{
			// Any part in level 2 of the sfc has no s / b
		}

		/// <summary>
		/// Resets the program language of the qualifier or action.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <param name="qualifier">The qualifier.</param>
		/// <param name="language">The language.</param>
		public override bool ResetQualifierLanguage(int id, string qualifier, ProgramLanguage language)
		{
			if (String.Compare(qualifier, SfcLevelTwoDefines.QualifierCondition, StringComparison.OrdinalIgnoreCase) == 0)
			{
				if (!IsConditionMode)
				{
					// A language change only applies while the condition is shown. The notes
					// qualifier and any language other than ST or LD return false and leave
					// everything unchanged.
					return false;
				}

				switch (language)
				{
					case ProgramLanguage.ST:
					case ProgramLanguage.LD:
						// Replace the stored condition with an empty program in the new language
						// before the editor is rebuilt, because PrepareConditionEditor reloads its
						// text from the parent chart. The old text is discarded, not written back.
						SfcLevelOneEditor.InnerEditor.SetTransCode(TransitionReference, SfcLevelTwoHelper.PrepareEmptyProgramText(language, true));
						HideEditor(ConditionEditor);
						// Clearing the reference forces PrepareConditionEditor to build a new
						// control that matches the new language. An existing instance is otherwise
						// reused whatever its language.
						ConditionEditor = null;
						PrepareConditionEditor(SfcLevelTwoHelper.TranslateProgramLanguageForSfcLevelTwo(language));
						ShowEditor(ConditionEditor);
						return true;
					default:
						return false;
				}
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Shows the error.
		/// </summary>
		/// <param name="error">The error.</param>
		public override void ShowError(ErrorParams error)
		{
			if (!IsConditionMode)
			{
				// Errors can only be shown in the condition editor, so switch to it first. The
				// switch also writes any pending notes back to the parent.
				ShowConditionEditor();
			}

			ConditionBaseEditor.ShowError(error.ErrorData);
		}

		/// <summary>
		/// Update editor context.
		/// </summary>
		public override void UpdateEditorContext()
		{
			// The mode is checked first, so only the visible editor's ContainsFocus is read.
			if (IsNotesMode && NotesEditor.ContainsFocus)
			{
				IEditorContextProvider editorContextProvider = NotesEditor as IEditorContextProvider;
				if (editorContextProvider != null)
				{
					editorContextProvider.UpdateEditorContext();
				}
			}
			else if (IsConditionMode && ConditionEditor.ContainsFocus)
			{
				IEditorContextProvider editorContextProvider = ConditionEditor as IEditorContextProvider;
				if (editorContextProvider != null)
				{
					editorContextProvider.UpdateEditorContext();
				}
			}
		}

		/// <summary>
		/// Update breakpoint context.
		/// </summary>
		public override void UpdateBreakpointContext()
		{
			if (IsNotesMode && NotesEditor.ContainsFocus)
			{
				IBreakpointContextProvider breakpointContextProvider = NotesEditor as IBreakpointContextProvider;
				if (breakpointContextProvider != null)
				{
					breakpointContextProvider.UpdateBreakpointContext();
				}
			}
			else if (IsConditionMode && ConditionEditor.ContainsFocus)
			{
				IBreakpointContextProvider breakpointContextProvider = ConditionEditor as IBreakpointContextProvider;
				if (breakpointContextProvider != null)
				{
					breakpointContextProvider.UpdateBreakpointContext();
				}
			}
		}

		/// <summary>
		/// Gets the focused editor.
		/// </summary>
		/// <value>The focused editor.</value>
		public override Edit FocusedEditor
		{
			get
			{
				if (IsNotesMode && NotesEditor.ContainsFocus)
				{
					return NotesBaseEditor.InnerEditor;
				}
				else if (IsConditionMode && ConditionEditor.ContainsFocus)
				{
					return ConditionBaseEditor.InnerEditor;
				}

				// Null when neither level-two editor has focus, for example while the toolbar has
				// it.
				return null;
			}
		}

		#region public Properties
		/// <summary>
		/// Gets a value indicating whether this instance is condition mode.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is condition mode; otherwise, <c>false</c>.
		/// </value>
		public bool IsConditionMode
		{
			get
			{
				// The condition button's check state is the only record of the current mode.
				return buttonCondition.Checked;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance is notes mode.
		/// </summary>
		/// <value><c>true</c> if this instance is notes mode; otherwise, <c>false</c>.</value>
		public bool IsNotesMode
		{
			get
			{
				return buttonNotes.Checked;
			}
		}

		/// <summary>
		/// Gets the condition editor.
		/// </summary>
		/// <value>The condition editor.</value>
		public UserControl ConditionEditor
		{
			get;
			protected set;
		}

		/// <summary>
		/// Gets the notes editor.
		/// </summary>
		/// <value>The notes editor.</value>
		public UserControl NotesEditor
		{
			get;
			protected set;
		}

		/// <summary>
		/// Gets the condition base editor.
		/// </summary>
		/// <value>The condition base editor.</value>
		public IBaseEditor ConditionBaseEditor
		{
			get
			{
				return ConditionEditor as IBaseEditor;
			}
		}

		/// <summary>
		/// Gets the notes base editor.
		/// </summary>
		/// <value>The notes base editor.</value>
		public IBaseEditor NotesBaseEditor
		{
			get
			{
				return NotesEditor as IBaseEditor;
			}
		}
		#endregion

		#region private Methods

		private bool CancelQualifierChangeing(int qualifier)
		{
			// Handlers of the qualifier event can set Cancel to veto the switch. In that case the
			// current mode and its editor stay as they are.
			ChangeLevelTwoEditorQualifierEventArgs e = new ChangeLevelTwoEditorQualifierEventArgs(new SfcLevelTwoTransitionEditorParams(TransitionReference, qualifier));

			OnQualifierChanged(e);

			// True when a handler cancelled the switch.
			return e.Cancel;
		}

		private void OnNotesClick(object sender, EventArgs e)
		{
			// change to other mode.
			if (IsNotesMode)
			{
				return;
			}

			// In this class, 31 is the qualifier of notes mode and 30 is the qualifier of
			// condition mode.
			if (CancelQualifierChangeing(31))
			{
				return;
			}

			ShowNotesEditor();
		}

		private void OnConditionClick(object sender, EventArgs e)
		{
			// change to other mode.
			if (IsConditionMode)
			{
				return;
			}

			if (CancelQualifierChangeing(30))
			{
				return;
			}

			ShowConditionEditor();
		}

		/// <summary>
		/// Shows condition mode editor.
		/// </summary>
		public void ShowConditionEditor()
		{
			// The button states are set first because IsConditionMode and IsNotesMode read them.
			// They also decide which editor later calls act on.
			buttonCondition.CheckState = CheckState.Checked;
			buttonNotes.CheckState = CheckState.Unchecked;
			labelTransition.Text = string.Format("Transition: {0} - Condition", TransitionReference);

			Qualifier = 30;

			// Hiding the other editor writes its modified text back to the parent before closing
			// it. Without this, switching modes would lose those edits.
			HideNotesEditor();

			PrepareConditionEditor();
			ShowEditor(ConditionEditor);
		}

		/// <summary>
		/// Shows notes mode editor.
		/// </summary>
		public void ShowNotesEditor()
		{
			buttonCondition.CheckState = CheckState.Unchecked;
			buttonNotes.CheckState = CheckState.Checked;
			labelTransition.Text = string.Format("Transition: {0} - Notes", TransitionReference);

			Qualifier = 31;

			// The condition text is written back before it is closed, as in ShowConditionEditor.
			HideConditionEditor();

			PrepareNotesEditor();
			ShowEditor(NotesEditor);
		}

		private void PrepareConditionEditor()
		{
			if (SfcLevelOneEditor == null || SfcLevelOneEditor.InnerEditor == null)
			{
				return;
			}

			// The language stored for this transition picks the editor type, but only when a
			// condition editor has not been created yet.
			PrepareConditionEditor(SfcLevelOneEditor.InnerEditor.GetTransLanguage(TransitionReference));
		}

		private void PrepareConditionEditor(Int32 language)
		{
			if (SfcLevelOneEditor == null || SfcLevelOneEditor.InnerEditor == null)
			{
				return;
			}

			if (ConditionEditor == null)
			{
				// Language 2 creates an LdEditor. Every other value, including 1 and unknown
				// values, creates an StEditor.
				switch (language)
				{
					case 1:
						ConditionEditor = new StEditor(SfcLevelOneEditor.ProgrammingModel) { Dock = DockStyle.Fill };
						((StEditor)ConditionEditor).EditorPanel.SelectionChanged += OnSelectionChanged;
						((StEditor)ConditionEditor).EditorPanel.ProgrammingTools = ProgrammingTools;
						break;

					case 2:
						ConditionEditor = new LdEditor(SfcLevelOneEditor.ProgrammingModel) { Dock = DockStyle.Fill };
						((LdEditor)ConditionEditor).EditorPanel.SelectionChanged += OnSelectionChanged;
						((LdEditor)ConditionEditor).EditorPanel.ProgrammingTools = ProgrammingTools;
						break;

					default:
						ConditionEditor = new StEditor(SfcLevelOneEditor.ProgrammingModel) { Dock = DockStyle.Fill };
						((StEditor)ConditionEditor).EditorPanel.SelectionChanged += OnSelectionChanged;
						((StEditor)ConditionEditor).EditorPanel.ProgrammingTools = ProgrammingTools;
						break;
				}
			}

			SfcLevelTwoHelper.SetTransitionEx(ConditionEditor, TransitionReference, SfcLevelTwoQualifiers.Default);

			// The condition text is always reloaded from the parent chart, so a reused control
			// shows the stored text and not stale content.
			OpenLevelTwoEditor(ConditionBaseEditor, SfcLevelOneEditor.InnerEditor.GetTransCode(TransitionReference));

			// This runs on every prepare, so edits in either level-two editor raise the parent's
			// Modified event.
			SubscribeToLevelTwoEditorModification(ConditionBaseEditor);
		}

		private void PrepareNotesEditor()
		{
			if (SfcLevelOneEditor == null || SfcLevelOneEditor.InnerEditor == null)
			{
				return;
			}

			if (NotesEditor == null)
			{
				NotesEditor = new NotesEditor(SfcLevelOneEditor.ProgrammingModel) { Dock = DockStyle.Fill };
				((NotesEditor)NotesEditor).EditorPanel.SelectionChanged += OnSelectionChanged;
				((NotesEditor)NotesEditor).EditorPanel.ProgrammingTools = ProgrammingTools;
			}

			SfcLevelTwoHelper.SetTransitionEx(NotesEditor, TransitionReference, SfcLevelTwoQualifiers.Notes);

			OpenLevelTwoEditor(NotesBaseEditor, SfcLevelOneEditor.InnerEditor.GetTransNote(TransitionReference));

			SubscribeToLevelTwoEditorModification(NotesBaseEditor);
		}

		private void OpenLevelTwoEditor(IBaseEditor be, string levelTwoText)
		{
			if (be == null)
			{
				return;
			}

			// The editor is never opened with null or empty text. A missing condition or note
			// opens as a single line break.
			if (String.IsNullOrEmpty(levelTwoText))
			{
				levelTwoText = "\r\n";
			}

			be.OpenProgram(SfcLevelOneEditor.InnerModel, levelTwoText);
		}

		private void HideConditionEditor()
		{
			if (ConditionEditor == null)
			{
				return;
			}

			SetConditionCodeToLevelOne();

			HideEditor(ConditionEditor);
		}

		private void HideNotesEditor()
		{
			if (NotesEditor == null)
			{
				return;
			}

			SetNotesCodeToLevelOne();

			HideEditor(NotesEditor);
		}

		private void SetConditionCodeToLevelOne()
		{
			// Unmodified text is not written back, so the parent chart is not marked modified
			// without a real change.
			if (ConditionBaseEditor == null || !ConditionBaseEditor.IsModified)
			{
				return;
			}

			string text = SfcLevelTwoHelper.GetInnerEditorText(ConditionBaseEditor.InnerEditor);

			SfcLevelOneEditor.InnerEditor.SetTransCode(TransitionReference, text);

			// SetModified(false) - level 2 editor is not modified
			SfcLevelOneEditor.InnerEditor.SetModified(true);
			// Clearing the flag after the write-back means a later hide or save does not write the
			// same text again. IsModified then reports false.
			ConditionBaseEditor.InnerEditor.SetModified(false);
		}

		private void SetNotesCodeToLevelOne()
		{
			if (NotesBaseEditor == null || !NotesBaseEditor.IsModified)
			{
				return;
			}

			string text = SfcLevelTwoHelper.GetInnerEditorText(NotesBaseEditor.InnerEditor);

			SfcLevelOneEditor.InnerEditor.SetTransNote(TransitionReference, text);

			// SetModified(false) - level 2 editor is not modified
			SfcLevelOneEditor.InnerEditor.SetModified(true);
			// Same as for the condition: the parent is now modified, and the notes editor is
			// clean.
			NotesBaseEditor.InnerEditor.SetModified(false);
		}

		/// <summary>
		/// Shows editor control.
		/// </summary>
		/// <param name="editor">The editor.</param>
		public void ShowEditor(UserControl editor)
		{
			// Callers must hide the previous editor first. The panel then holds one docked editor
			// at a time.
			panel.Controls.Add(editor);
		}

		/// <summary>
		/// Hides the editor.
		/// </summary>
		/// <param name="editor">The editor.</param>
		public void HideEditor(UserControl editor)
		{
			IBaseEditor be = editor as IBaseEditor;

			if (be != null)
			{
				// The control is closed and detached but not disposed. The same instance is reused
				// the next time this mode is shown.
				be.CloseProgram();
			}

			panel.Controls.Remove(editor);
		}

		/// <summary>
		/// Determines whether [is actual transition] [the specified transition ID].
		/// </summary>
		/// <param name="transitionID">The transition ID.</param>
		/// <param name="transitionQualifier">The transition qualifier.</param>
		/// <returns>
		/// Checks whether SfcLevelTwo is entitled for error message
		/// <c>true</c> if [is actual transition] [the specified transition ID]; otherwise, <c>false</c>.
		/// </returns>
		public bool IsActualTransition(int transitionID, string transitionQualifier)
		{
			return TransitionReference == transitionID && IsActualTransitionQualifier(transitionQualifier);
		}

		/// <summary>
		/// Determines whether [is actual transition] [the specified transition ID].
		/// </summary>
		/// <param name="transitionID">The transition ID.</param>
		/// <param name="transitionQualifierID">The transition qualifier ID.</param>
		/// <returns>
		/// <c>true</c> if [is actual transition] [the specified transition ID]; otherwise, <c>false</c>.
		/// </returns>
		public bool IsActualTransition(int transitionID, int transitionQualifierID)
		{
			return TransitionReference == transitionID && IsActualTransitionQualifier(transitionQualifierID);
		}

		/// <summary>
		/// Determines whether [is actual transition qualifier] [the specified transition qualifier].
		/// </summary>
		/// <param name="transitionQualifier">The transition qualifier.</param>
		/// <returns>
		/// <c>true</c> if [is actual transition qualifier] [the specified transition qualifier]; otherwise, <c>false</c>.
		/// </returns>
		public bool IsActualTransitionQualifier(string transitionQualifier)
		{
			// Only the qualifier of the mode now shown matches. Before either mode has been shown,
			// no qualifier matches.
			if (IsConditionMode)
			{
				return String.Compare(transitionQualifier, SfcLevelTwoDefines.QualifierCondition, StringComparison.OrdinalIgnoreCase) == 0;
			}
			else if (IsNotesMode)
			{
				return String.Compare(transitionQualifier, SfcLevelTwoDefines.QualifierNotes, StringComparison.OrdinalIgnoreCase) == 0;
			}

			return false;
		}

		/// <summary>
		/// Determines whether [is actual transition qualifier] [the specified transition qualifier ID].
		/// </summary>
		/// <param name="transitionQualifierID">The transition qualifier ID.</param>
		/// <returns>
		/// <c>true</c> if [is actual transition qualifier] [the specified transition qualifier ID]; otherwise, <c>false</c>.
		/// </returns>
		public bool IsActualTransitionQualifier(int transitionQualifierID)
		{
			// 30 is the condition qualifier and 31 the notes qualifier, the same values
			// ShowConditionEditor and ShowNotesEditor assign.
			if (IsConditionMode)
			{
				return transitionQualifierID == 30;
			}
			else if (IsNotesMode)
			{
				return transitionQualifierID == 31;
			}

			return false;
		}
		#endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SfcLevelTwoTransitionEditor));
			this.toolStrip = new System.Windows.Forms.ToolStrip();
			this.splitter = new System.Windows.Forms.Splitter();
			this.panel = new System.Windows.Forms.Panel();
			this.buttonClose = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.buttonNotes = new System.Windows.Forms.ToolStripButton();
			this.buttonCondition = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.labelTransition = new System.Windows.Forms.ToolStripLabel();
			this.toolStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStrip
			// 
			this.toolStrip.BackColor = System.Drawing.Color.LightGray;
			this.toolStrip.ForeColor = System.Drawing.Color.MidnightBlue;
			this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.buttonClose,
            this.toolStripSeparator1,
            this.buttonNotes,
            this.buttonCondition,
            this.toolStripSeparator2,
            this.labelTransition});
			this.toolStrip.Location = new System.Drawing.Point(0, 0);
			this.toolStrip.Name = "toolStrip";
			this.toolStrip.ShowItemToolTips = true;
			this.toolStrip.Size = new System.Drawing.Size(640, 25);
			this.toolStrip.TabIndex = 0;
			this.toolStrip.Text = "Transition";
			// 
			// splitter
			// 
			this.splitter.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitter.Location = new System.Drawing.Point(0, 25);
			this.splitter.Name = "splitter";
			this.splitter.Size = new System.Drawing.Size(640, 3);
			this.splitter.TabIndex = 1;
			this.splitter.TabStop = false;
			this.splitter.Visible = false;
			// 
			// panel
			// 
			this.panel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel.Location = new System.Drawing.Point(0, 28);
			this.panel.Name = "panel";
			this.panel.Size = new System.Drawing.Size(640, 452);
			this.panel.TabIndex = 2;
			// 
			// buttonClose
			// 
			this.buttonClose.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.buttonClose.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.buttonClose.Image = ((System.Drawing.Image)(resources.GetObject("buttonClose.Image")));
			this.buttonClose.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new System.Drawing.Size(23, 22);
			this.buttonClose.Text = "Close";
			this.buttonClose.Click += new System.EventHandler(OnCloseClick);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
			// 
			// buttonNotes
			// 
			this.buttonNotes.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.buttonNotes.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.buttonNotes.Image = ((System.Drawing.Image)(resources.GetObject("buttonNotes.Image")));
			this.buttonNotes.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.buttonNotes.Name = "buttonNotes";
			this.buttonNotes.Size = new System.Drawing.Size(23, 22);
			this.buttonNotes.Text = "Notes";
			this.buttonNotes.Click += new System.EventHandler(OnNotesClick);
			// 
			// buttonCondition
			// 
			this.buttonCondition.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.buttonCondition.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.buttonCondition.Image = ((System.Drawing.Image)(resources.GetObject("buttonCondition.Image")));
			this.buttonCondition.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.buttonCondition.Name = "buttonCondition";
			this.buttonCondition.Size = new System.Drawing.Size(23, 22);
			this.buttonCondition.Text = "Condition";
			this.buttonCondition.Click += new System.EventHandler(OnConditionClick);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
			// 
			// labelTransition
			// 
			this.labelTransition.Name = "toolStripLabel1";
			this.labelTransition.Size = new System.Drawing.Size(60, 22);
			this.labelTransition.Text = "Transition";
			// 
			// SfcLevelTwoTransitionEditor
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.panel);
			this.Controls.Add(this.splitter);
			this.Controls.Add(this.toolStrip);
			this.Name = "SfcLevelTwoTransitionEditor";
			this.Size = new System.Drawing.Size(640, 480);
			this.toolStrip.ResumeLayout(false);
			this.toolStrip.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

	}
}
