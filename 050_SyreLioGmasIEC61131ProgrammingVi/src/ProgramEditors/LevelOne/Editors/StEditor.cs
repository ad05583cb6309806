/*
 * Hosts a Structured Text editor panel next to a vertical toolbar and exposes the panel's editing,
 * debugging, help and symbol-lookup features through the control's own interfaces. Nearly every
 * public member forwards to EditorPanel or to its InnerEditor and returns an empty, zero or null
 * result when either is missing. Panel events (load, selection change, modification) and debugging
 * toggles all end in PrepareUI, which recomputes each toolbar button's state from the inner
 * editor's capabilities. The query methods parse the symbol or line at the caret to find variables
 * not yet declared in the program and to offer code templates.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;

using SyreLio.Core.Model;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Panels;
using SyreLio.GmasIEC61131Programming.ViewModel.Tree;
using SyreLio.GmasIEC61131Programming.Wrappers.K5;
using SyreLio.GmasIEC61131Programming.Wrappers.W5;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelTwo;

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Editors
{
    /// <summary>
    /// The layout is created by InitializeComponent and the editor panel is added afterwards, so
    /// every constructor must run InitializeComponent first, because InitializeEditorPanel adds the
    /// panel into the already-built host panel.
    /// </summary>
    public class StEditor : EditorControl<StEditorPanel>,
                            IBaseEditor,
                            IDebuggingPresenter,
                            IPOUEditor,
                            IBreakpointContextProvider, IEditorContextProvider, IEditorContextOwner,
                            IHelpService, IModifiableOwner, ISfcLevelTwoEditorParamsOwner
    {
        #region Component Objects

        /// <summary>
        /// Container handed to Dispose; it is released only when it is non-null.
        /// </summary>
        private IContainer components;

        private ToolStrip toolStrip;

        private Splitter splitter;

        private Panel panel;

        private ToolStripButton buttonInsertVar;

        private ToolStripButton buttonInsertFB;

        private ToolStripButton buttonListKeyWords;

        private ToolStripSeparator toolStripSeparator1;

        private ToolStripButton buttonInsertComment;

        private ToolStripButton buttonRemoveComment;

        private ToolStripSeparator toolStripSeparator2;

        /// <summary>
        /// Toggle button whose checked state mirrors the inner editor's "value in text" setting
        /// rather than a plain enabled flag.
        /// </summary>
        private ToolStripButton buttonValueInTextMode;

        private ToolStripSeparator toolStripSeparator3;

        private ToolStripButton buttonCut;

        private ToolStripButton buttonCopy;

        private ToolStripButton buttonPaste;

        private ToolStripButton buttonSelectAll;

        /// <summary>
        /// Its Click is wired to CutClick in InitializeComponent, so it shares the cut action and
        /// the cut enablement rule.
        /// </summary>
        private ToolStripButton buttonDeleteSelection;

        private ToolStripSeparator toolStripSeparator4;

        private ToolStripButton buttonUndo;

        private ToolStripButton buttonRedo;

        private ToolStripSeparator toolStripSeparator5;

        #endregion

        #region Constructors
        public StEditor()
        {
            // Required for Windows.Forms Class Composition Designer support
            InitializeComponent();

            InitializeEditorPanel();
        }

        public StEditor(ProgrammingModel programmingModel)
        {
            // Required for Windows.Forms Class Composition Designer support
            InitializeComponent();

            InitializeEditorPanel(programmingModel);
        }

        /// <summary>
        /// Chains to the single-model constructor so the panel is created and its events hooked
        /// before OpenProgram forwards the container to it.
        /// </summary>
        public StEditor(ProgrammingModel programmingModel, IProjectContainer model)
            : this(programmingModel)
        {
            OpenProgram(model);
        }

        private void InitializeEditorPanel(ProgrammingModel programmingModel)
        {
            InitializeEditorPanel();
        }

        /// <summary>
        /// Hooks the panel's Load, SelectionChanged and Modified events before the panel joins the
        /// control tree, so none of them can fire unobserved.
        /// </summary>
        private void InitializeEditorPanel()
        {
            EditorPanel.Load += OnEditorLoaded;
            EditorPanel.SelectionChanged += OnSelectionChanged;
            EditorPanel.Modified += OnModified;

            panel.Controls.Add(EditorPanel);
        }

        #endregion

        #region Event handling

        /// <summary>
        /// Exposes the panel itself as the modifiable object, so owners track modification state
        /// directly on the panel.
        /// </summary>
        public IModifiable Modifiable
        {
            get { return EditorPanel; }
        }

        /// <summary>
        /// Selection changes alter what cut, copy, comment and insert actions are possible, so the
        /// toolbar state is rebuilt.
        /// </summary>
        public void OnSelectionChanged(object sender, SelectEditorEventArgs args)
        {
            PrepareUI();
        }

        private void OnModified(object sender, EventArgs e)
        {
            PrepareUI();
        }

        /// <summary>
        /// One-shot handler: it unsubscribes itself so later Load events do not re-apply the
        /// debugging state. If the project application is already running when the panel loads,
        /// debugging mode is switched on at once.
        /// </summary>
        private void OnEditorLoaded(object sender, EventArgs e)
        {
            EditorPanel.Load -= OnEditorLoaded;
            EnableDebugging(IsApplicationRun);
        }
        #endregion

        #region User interface preparation

        /// <summary>
        /// Every button is disabled (and the text-mode toggle unchecked) while there is no inner
        /// editor. The keyword list additionally needs an editor that is neither in debug mode nor
        /// read-only; the text-mode toggle is checked only when GetValueInText returns exactly 1.
        /// </summary>
        public void PrepareUI()
        {
            buttonInsertVar.Enabled = (InnerEditor != null) && (InnerEditor.CanInsertSymbol());
            buttonInsertFB.Enabled = (InnerEditor != null) && (InnerEditor.CanInsertFB());
            buttonListKeyWords.Enabled = (InnerEditor != null) && (!InnerEditor.IsDebug()) && (!InnerEditor.IsReadOnly());
            buttonInsertComment.Enabled = (InnerEditor != null) && (InnerEditor.CanInsertComment());
            buttonRemoveComment.Enabled = (InnerEditor != null) && (InnerEditor.CanRemoveComment());
            buttonValueInTextMode.CheckState = ((InnerEditor != null) && (InnerEditor.GetValueInText() == 1)) ? CheckState.Checked : CheckState.Unchecked;
            buttonCut.Enabled = (InnerEditor != null) && (InnerEditor.CanCut());
            buttonCopy.Enabled = (InnerEditor != null) && (InnerEditor.CanCopy());
            buttonPaste.Enabled = (InnerEditor != null) && (InnerEditor.CanPaste());
            buttonSelectAll.Enabled = (InnerEditor != null) && (InnerEditor.CanSelectAll());
            buttonDeleteSelection.Enabled = (InnerEditor != null) && (InnerEditor.CanCut()); // use CanCut
            buttonUndo.Enabled = (InnerEditor != null) && (InnerEditor.CanUndo());
            buttonRedo.Enabled = (InnerEditor != null) && (InnerEditor.CanRedo());
        }
        #endregion

        #region ToolStrip button events handling

        /// <summary>
        /// The variable, function block and keyword actions open dialogs owned by the panel, so
        /// they check EditorPanel; the editing actions below call the inner editor and check
        /// InnerEditor instead.
        /// </summary>
        private void InsertVarClick(object sender, EventArgs e)
        {
            if (EditorPanel == null)
            {
                return;
            }

            EditorPanel.ShowVarDialog();
        }

        private void InsertFBClick(object sender, EventArgs e)
        {
            if (EditorPanel == null)
            {
                return;
            }

            EditorPanel.ShowFBDialog();
        }

        private void ListKeyWordsClick(object sender, EventArgs e)
        {
            if (EditorPanel == null)
            {
                return;
            }

            EditorPanel.ShowListKeywordsDialog();
        }

        private void InsertCommentClick(object sender, EventArgs e)
        {
            if (InnerEditor == null)
            {
                return;
            }

            InnerEditor.InsertComment();
        }

        private void RemoveCommentClick(object sender, EventArgs e)
        {
            if (InnerEditor == null)
            {
                return;
            }

            InnerEditor.RemoveComment();
        }

        /// <summary>
        /// Flips the button's current check state and pushes the new value to the editor. Example:
        /// an unchecked button sets the editor to true and becomes checked. The button is the
        /// source of the toggle, so it must stay in sync with the editor through PrepareUI.
        /// </summary>
        private void ValueInTextModeClick(object sender, EventArgs e)
        {
            if (InnerEditor == null)
            {
                return;
            }

            var state = buttonValueInTextMode.CheckState == CheckState.Checked;
            state = !state;
            InnerEditor.SetValueInText(state);
            buttonValueInTextMode.CheckState = state ? CheckState.Checked : CheckState.Unchecked;
        }

        private void CutClick(object sender, EventArgs e)
        {
            if (InnerEditor == null)
            {
                return;
            }

            InnerEditor.Cut();
        }

        private void CopyClick(object sender, EventArgs e)
        {
            if (InnerEditor == null)
            {
                return;
            }

            InnerEditor.Copy();
        }

        private void PasteClick(object sender, EventArgs e)
        {
            if (InnerEditor == null)
            {
                return;
            }

            InnerEditor.Paste();
        }

        private void UndoClick(object sender, EventArgs e)
        {
            if (InnerEditor == null)
            {
                return;
            }

            InnerEditor.Undo();
        }

        private void RedoClick(object sender, EventArgs e)
        {
            if (InnerEditor == null)
            {
                return;
            }

            InnerEditor.Redo();
        }

        private void SelectAllClick(object sender, EventArgs e)
        {
            if (InnerEditor == null)
            {
                return;
            }

            InnerEditor.SelectAll();
        }
        #endregion

        #region Editor Public mathods

        public void OpenProgram(IProjectContainer model)
        {
            if (EditorPanel == null)
            {
                return;
            }

            EditorPanel.OpenProgram(model);
        }

        public void OpenProgram(IProjectContainer model, string text)
        {
            if (EditorPanel == null)
            {
                return;
            }

            EditorPanel.OpenProgram(model, text);
        }

        public void SaveProgram()
        {
            if (EditorPanel == null)
            {
                return;
            }

            EditorPanel.SaveProgram();
        }

        /// <summary>
        /// When the application is running, debugging is switched off on the panel before it
        /// closes, so the panel leaves debug mode before its program is released.
        /// </summary>
        public void CloseProgram()
        {
            if (EditorPanel == null)
            {
                return;
            }

            if (IsApplicationRun)
            {
                EditorPanel.EnableDebugging(false);
            }

            EditorPanel.CloseProgram();
        }

        /// <summary>
        /// Refreshes the toolbar afterwards because debug mode changes the keyword-list enablement
        /// and may change the editor's other capabilities.
        /// </summary>
        public void EnableDebugging(bool enableDebug)
        {
            if (EditorPanel == null)
            {
                return;
            }

            EditorPanel.EnableDebugging(enableDebug);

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
            if (EditorPanel == null)
            {
                return;
            }

            EditorPanel.ShowError(error);
        }

        public void ShowBreakpoints()
        {
            if (EditorPanel == null)
            {
                return;
            }

            EditorPanel.ShowBreakpoints();
        }
        #endregion

        #region Forward panel methods and properties

        public bool IsModified
        {
            get { return (EditorPanel != null) && EditorPanel.IsModified; }
        }

        public bool HasSelection
        {
            get { return (EditorPanel != null) && EditorPanel.HasSelection; }
        }

        public IntPtr InnerHWND
        {
            get { return EditorPanel == null ? IntPtr.Zero : EditorPanel.InnerHWND; }
        }

        /// <summary>
        /// Null whenever the panel is missing; most queries and toolbar handlers depend on this
        /// being non-null.
        /// </summary>
        public Edit InnerEditor
        {
            get { return EditorPanel == null ? null : EditorPanel.InnerEditor; }
        }

        /// <summary>
        /// Null when the inner editor is not the extended type; InsertStTemplate needs this object.
        /// </summary>
        public EditStEx InnerEditorEx
        {
            get { return InnerEditor as EditStEx; }
        }

        public IProjectContainer InnerModel
        {
            get { return EditorPanel == null ? null : EditorPanel.InnerModel; }
        }

        public ProgrammingModel ProgrammingModel
        {
            get { return EditorPanel == null ? null : EditorPanel.ProgrammingModel; }
        }

        /// <summary>
        /// Null when the open container is not a ProgramModel, which in turn makes ProjectModel
        /// null, IsApplicationRun false, the name and path empty and ProgramID 0.
        /// </summary>
        public ProgramModel ProgramModel
        {
            get { return InnerModel as ProgramModel; }
        }

        public ProjectModel ProjectModel
        {
            get { return ProgramModel == null ? null : ProgramModel.Project; }
        }

        public bool IsApplicationRun
        {
            get { return ProjectModel != null && ProjectModel.IsProjectApplicationRun; }
        }

        public string ProgramPath
        {
            get { return ProgramModel == null ? String.Empty : ProgramModel.Path; }
        }

        public string ProgramName
        {
            get { return ProgramModel == null ? String.Empty : ProgramModel.Name; }
        }

        public uint ProgramID
        {
            get { return ProgramModel == null ? 0 : ProgramModel.ProgramID; }
        }
        #endregion

        #region Debugging interface wrapers

        /// <summary>
        /// Returns null when no panel exists, so callers must handle a missing breakpoint location.
        /// </summary>
        public BreakpointLocation GetBreakpointContext()
        {
            if (EditorPanel != null)
            {
                return EditorPanel.GetBreakpointContext();
            }

            return null;
        }

        public void UpdateBreakpointContext()
        {
            if (EditorPanel != null)
            {
                EditorPanel.UpdateBreakpointContext();
            }
        }
        #endregion

        #region Debugging editor context wrapers

        public IEditorContext EditorContext
        {
            get
            {
                return EditorPanel != null ? EditorPanel.EditorContext : null;
            }
        }

        public void UpdateEditorContext()
        {
            if (EditorPanel != null)
            {
                EditorPanel.UpdateEditorContext();
            }
        }
        #endregion

        #region SFC Level Two Editor Params Owner Members

        /// <summary>
        /// Plain auto-property: the editor only stores these parameters for its owner and never
        /// reads them itself.
        /// </summary>
        public SfcLevelTwoEditorParams LevelTwoEditorParams
        {
            get;
            set;
        }
        #endregion

        /// <summary>
        /// Built from GetSymbol, so the help topic follows the most specific thing under the caret.
        /// </summary>
        public string HelpKey
        {
            get { return ProgrammingModel.PrintHelpKeyForIEC(GetSymbol()); }
        }

        /// <summary>
        /// Picks the first non-empty source in priority order: the type name at the caret, then the
        /// symbol name, then the selected text, each upper-cased with the invariant culture. When
        /// all three are empty it falls back to the program's language symbol, unconverted.
        /// </summary>
        public string GetSymbol()
        {
            var symbol = GetTypeName();
            if (!string.IsNullOrEmpty(symbol))
            {
                return symbol.ToUpperInvariant();
            }

            symbol = GetSymbolName();
            if (!string.IsNullOrEmpty(symbol))
            {
                return symbol.ToUpperInvariant();
            }

            var selectedText = GetSelText();
            if (!string.IsNullOrEmpty(selectedText))
            {
                return selectedText.ToUpperInvariant();
            }

            return ProgramTreeNodeModel.GetLanguageSymbol(ProgramModel);
        }

        #region Editor Querys

        public string GetTypeName()
        {
            if (InnerEditor == null)
            {
                return String.Empty;
            }

            return InnerEditor.GetTypeName();
        }

        public string GetSymbolName()
        {
            if (InnerEditor == null)
            {
                return String.Empty;
            }

            return InnerEditor.GetSymbolName();
        }

        public string GetSelText()
        {
            if (InnerEditor != null)
            {
                return InnerEditor.GetSelText();
            }

            return String.Empty;
        }

        public string GetSymbolInfo(bool needBuildInfo = false)
        {
            if (EditorPanel != null)
            {
                return EditorPanel.GetSymbolInfo(needBuildInfo);
            }

            return String.Empty;
        }

        public FBItem GetFBItem()
        {
            if (EditorPanel != null)
            {
                return EditorPanel.GetFBItem();
            }

            return null;
        }

        /// <summary>
        /// Searches by scope in order: a variable of this program (FindVariable returning
        /// non-zero), then a global, then a retain variable. The group name passed to VariableModel
        /// is the program name or the "(Global)" or "(Retain)" label. Returns null for an empty
        /// symbol or when no scope knows the name.
        /// </summary>
        public VariableModel GetVariable()
        {
            var symbolName = GetSymbolName();
            if (string.IsNullOrEmpty(symbolName))
            {
                return null;
            }

            if (ProjectModel.FindVariable(symbolName, ProgramName) != 0)
            {
                return new VariableModel(symbolName, ProgramName, ProjectModel);
            }

            if (ProjectModel.IsGlobalVariable(symbolName))
            {
                return new VariableModel(symbolName, "(Global)", ProjectModel);
            }

            if (ProjectModel.IsRetainVariable(symbolName))
            {
                return new VariableModel(symbolName, "(Retain)", ProjectModel);
            }

            return null;
        }

        /// <summary>
        /// Extracts a single candidate identifier from the symbol at the caret. A recognized type
        /// name, empty or whitespace input, a trailing ';' or ',', a number or a reserved word all
        /// give false with an empty result. Example: a symbol "x := 1;\n  y, newVar" keeps the last
        /// line "y, newVar", takes the part after the comma, trims it to "newVar", and returns true
        /// if that is not reserved.
        /// </summary>
        public bool UnknownVariable(out string var)
        {
            var symbol = GetTypeName();
            if (!string.IsNullOrEmpty(symbol))
            {
                var = string.Empty;
                return false;
            }

            symbol = GetSymbolName();
            if (string.IsNullOrEmpty(symbol))
            {
                var = string.Empty;
                return false;
            }

            symbol = symbol.Trim();
            if (string.IsNullOrEmpty(symbol))
            {
                var = string.Empty;
                return false;
            }

            // Only the text after the last newline is kept; LastIndexOf returns -1 when there is
            // none, so Substring(0) keeps the whole symbol.
            var lineIndex = symbol.LastIndexOf('\n');
            symbol = symbol.Substring(lineIndex + 1).Trim();
            if (string.IsNullOrEmpty(symbol))
            {
                var = string.Empty;
                return false;
            }

            // A ';' in the final position means the statement is already finished, so there is
            // nothing to report.
            var statIndex = symbol.LastIndexOf(';');
            if (statIndex != -1)
            {
                if (statIndex == symbol.Length - 1)
                {
                    var = "";
                    return false;
                }
                symbol = symbol.Substring(statIndex + 1);
                symbol = symbol.Trim();
            }

            var squareIndex = symbol.LastIndexOf(',');
            if (squareIndex != -1)
            {
                if (squareIndex == symbol.Length - 1)
                {
                    var = string.Empty;
                    return false;
                }
                symbol = symbol.Substring(squareIndex + 1);
                symbol = symbol.Trim();
            }

            // Cutting at the last space is done only when a comma was also found. Example: "a, b
            // c" becomes "b c" and then "c", while "b c" without a comma keeps its inner space.
            var spaceIndex = symbol.LastIndexOf(' ');
            if (spaceIndex != -1 && squareIndex != -1)
            {
                symbol = symbol.Substring(spaceIndex + 1);
                symbol = symbol.Trim();
            }

            if (string.IsNullOrEmpty(symbol))
            {
                var = string.Empty;
                return false;
            }

            int digit;
            double value;
            // Numeric literals are rejected; Double.TryParse uses the current culture, so what
            // counts as a number follows the locale's decimal separator.
            if (Int32.TryParse(symbol, out digit) || Double.TryParse(symbol, out value))
            {
                var = string.Empty;
                return false;
            }

            if (CmpHelper.IsReservedWord(symbol))
            {
                var = string.Empty;
                return false;
            }

            var = symbol;
            return !string.IsNullOrWhiteSpace(var);
        }

        /// <summary>
        /// Collects every word on the caret line, up to the caret, that is not a number, a reserved
        /// word or a known program or global variable. newLine stays true unless the caret sits
        /// inside a word, in which case the cut is extended to the end of that word and newLine is
        /// set to false. Duplicates are added once, and the result is true only when at least one
        /// name was collected.
        /// </summary>
        public bool UnknownVariables(out List<string> vars, out bool newLine)
        {
            newLine = true;
            vars = new List<string>();
            uint x, y;
            EditorContextHelper.GetCaretXY(InnerEditor, out x, out y);
            // A caret in column 0 has no text before it, and returning here also keeps the line[x
            // - 1] read below from using index -1.
            if (x == 0)
            {
                return false;
            }

            var line = EditorContextHelper.GetEditorLine(InnerEditor, (y + 1));
            if (string.IsNullOrEmpty(line))
            {
                return false;
            }

            // Truncation happens only when the caret is before the last character; otherwise the
            // whole line is used. Example: in "abc def" with x = 2, 'b' and 'c' are both letters,
            // so the cut moves to the space at index 3 and the line becomes "abc".
            if (x < (uint)line.Length - 1)
            {
                var index = (int)x;
                if (char.IsLetterOrDigit(line[(int)x - 1]) && char.IsLetterOrDigit(line[(int)x]))
                {
                    index = line.IndexOfAny(new[] { ' ', ',', ';', ')' }, (int)x);
                    newLine = false;
                }

                if (index != -1)
                {
                    line = line.Substring(0, index);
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

            // Only the part after the last ';' or ')' is examined. Example: "x := 1; cnt, tmp"
            // leaves "cnt, tmp". A line ending in either character has nothing after it and gives
            // false.
            var stateIndex = line.LastIndexOfAny(new[] { ';', ')' });
            if (stateIndex != -1)
            {
                if (stateIndex == (line.Length - 1))
                {
                    return false;
                }

                line = line.Substring(stateIndex + 1);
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

            // Commas become spaces so a comma-separated list splits into words; the double spaces
            // this creates produce empty items, which the loop skips.
            line = line.Replace(',', ' ');
            line = line.Trim();
            if (string.IsNullOrEmpty(line))
            {
                return false;
            }

            // Declared variables of this program and of global scope are fetched once and used as
            // a lookup set. A null result skips this filter, so every remaining word is reported.
            var info = ProjectModel.GetVariablesInfoEx(ProgramModel.Name, true, true);
            var symbols = line.Split(new[] { ' ' });
            foreach (var symbol in symbols)
            {
                var item = symbol.Trim();
                if (string.IsNullOrWhiteSpace(item))
                {
                    continue;
                }

                int digit;
                double value;
                if (Int32.TryParse(item, out digit) || Double.TryParse(item, out value))
                {
                    continue;
                }

                if (CmpHelper.IsReservedWord(item))
                {
                    continue;
                }

                if (info != null && info.ContainsKey(item))
                {
                    continue;
                }

                if (!vars.Contains(item))
                {
                    vars.Add(item);
                }
            }

            return vars.Count > 0;
        }

        /// <summary>
        /// symbol and template are always assigned, even when false is returned. After a template
        /// is found, the method returns true only when the template's second part does not appear
        /// in the caret line after the last occurrence of the symbol, so a construct already
        /// completed on the line is not offered again.
        /// </summary>
        public bool GetStTemplate(out string symbol, out string template)
        {
            symbol = GetSymbolName();
            template = CmpHelper.GetStTemplate(symbol);
            if (string.IsNullOrWhiteSpace(template))
            {
                return false;
            }

            var second = CmpHelper.GetStTemplateSecondPart(symbol);
            var line = EditorContextHelper.GetEditorLine(InnerEditor);
            var part1 = line.LastIndexOf(symbol, StringComparison.InvariantCultureIgnoreCase);
            var part2 = line.LastIndexOf(second, StringComparison.InvariantCultureIgnoreCase);
            // Both positions are last occurrences, compared case-insensitively with the invariant
            // culture.
            return part2 == -1 || part2 < part1;
        }

        /// <summary>
        /// Replaces the symbol at the caret with the template through the extended editor, then
        /// moves the caret one column to the right of its original x on the same line.
        /// InnerEditorEx must be non-null, so this depends on the inner editor being the extended
        /// type.
        /// </summary>
        public void InsertStTemplate(string symbol, string template)
        {
            uint x, y;
            InnerEditorEx.GetCaretXY(out x, out y);
            InnerEditorEx.InsertTextInsteadOf((int)x, (int)y, template, symbol);
            InnerEditorEx.GotoXY(x + 1, y);
        }
        #endregion

        #region InitializeComponent

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Only the components container is disposed here; the base class handles the child
            // controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Must run on both the disposing and finalizer paths so the base control releases its
            // own resources.
            base.Dispose(disposing);
        }

        /// <summary>
        /// This method is required for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StEditor));
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.buttonInsertVar = new System.Windows.Forms.ToolStripButton();
            this.buttonInsertFB = new System.Windows.Forms.ToolStripButton();
            this.buttonListKeyWords = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.buttonInsertComment = new System.Windows.Forms.ToolStripButton();
            this.buttonRemoveComment = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.buttonValueInTextMode = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.buttonCut = new System.Windows.Forms.ToolStripButton();
            this.buttonCopy = new System.Windows.Forms.ToolStripButton();
            this.buttonPaste = new System.Windows.Forms.ToolStripButton();
            this.buttonSelectAll = new System.Windows.Forms.ToolStripButton();
            this.buttonDeleteSelection = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.buttonUndo = new System.Windows.Forms.ToolStripButton();
            this.buttonRedo = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.splitter = new System.Windows.Forms.Splitter();
            this.panel = new System.Windows.Forms.Panel();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip
            // 
            this.toolStrip.Dock = System.Windows.Forms.DockStyle.Left;
            this.toolStrip.BackColor = System.Drawing.Color.LightGray;
            this.toolStrip.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.buttonInsertVar,
            this.buttonInsertFB,
            this.buttonListKeyWords,
            this.toolStripSeparator1,
            this.buttonInsertComment,
            this.buttonRemoveComment,
            this.toolStripSeparator2,
            this.buttonValueInTextMode,
            this.toolStripSeparator3,
            this.buttonCut,
            this.buttonCopy,
            this.buttonPaste,
            this.buttonSelectAll,
            this.buttonDeleteSelection,
            this.toolStripSeparator4,
            this.buttonUndo,
            this.buttonRedo,
            this.toolStripSeparator5});
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.ShowItemToolTips = true;
            this.toolStrip.Size = new System.Drawing.Size(32, 640);
            this.toolStrip.TabIndex = 0;
            this.toolStrip.Text = "toolStripEx1";
            // 
            // buttonInsertVar
            // 
            this.buttonInsertVar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonInsertVar.Image = ((System.Drawing.Image)(resources.GetObject("buttonInsertVar.Image")));
            this.buttonInsertVar.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonInsertVar.Name = "buttonInsertVar";
            this.buttonInsertVar.Size = new System.Drawing.Size(29, 20);
            this.buttonInsertVar.Text = "Insert Variable";
            this.buttonInsertVar.Click += new System.EventHandler(InsertVarClick);
            // 
            // buttonInsertFB
            // 
            this.buttonInsertFB.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonInsertFB.Image = ((System.Drawing.Image)(resources.GetObject("buttonInsertFB.Image")));
            this.buttonInsertFB.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonInsertFB.Name = "buttonInsertFB";
            this.buttonInsertFB.Size = new System.Drawing.Size(29, 20);
            this.buttonInsertFB.Text = "Insert Function Block";
            this.buttonInsertFB.Click += new System.EventHandler(InsertFBClick);
            // 
            // buttonListKeyWords
            // 
            this.buttonListKeyWords.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonListKeyWords.Image = ((System.Drawing.Image)(resources.GetObject("buttonListKeyWords.Image")));
            this.buttonListKeyWords.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonListKeyWords.Name = "buttonListKeyWords";
            this.buttonListKeyWords.Size = new System.Drawing.Size(29, 20);
            this.buttonListKeyWords.Text = "List Key Words";
            this.buttonListKeyWords.Click += new System.EventHandler(ListKeyWordsClick);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(29, 6);
            // 
            // buttonInsertComment
            // 
            this.buttonInsertComment.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonInsertComment.Image = ((System.Drawing.Image)(resources.GetObject("buttonInsertComment.Image")));
            this.buttonInsertComment.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonInsertComment.Name = "buttonInsertComment";
            this.buttonInsertComment.Size = new System.Drawing.Size(29, 20);
            this.buttonInsertComment.Text = "Insert Comment";
            this.buttonInsertComment.Click += new System.EventHandler(InsertCommentClick);
            // 
            // buttonRemoveComment
            // 
            this.buttonRemoveComment.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonRemoveComment.Image = ((System.Drawing.Image)(resources.GetObject("buttonRemoveComment.Image")));
            this.buttonRemoveComment.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonRemoveComment.Name = "buttonRemoveComment";
            this.buttonRemoveComment.Size = new System.Drawing.Size(29, 20);
            this.buttonRemoveComment.Text = "Remove Comment";
            this.buttonRemoveComment.Click += new System.EventHandler(RemoveCommentClick);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(29, 6);
            // 
            // buttonValueInTextMode
            // 
            this.buttonValueInTextMode.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonValueInTextMode.Image = ((System.Drawing.Image)(resources.GetObject("buttonValueInTextMode.Image")));
            this.buttonValueInTextMode.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonValueInTextMode.Name = "buttonValueInTextMode";
            this.buttonValueInTextMode.Size = new System.Drawing.Size(29, 20);
            this.buttonValueInTextMode.Text = "Show/Hide Value in Text";
            this.buttonValueInTextMode.Click += new System.EventHandler(ValueInTextModeClick);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(29, 6);
            // 
            // buttonCut
            // 
            this.buttonCut.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonCut.Image = ((System.Drawing.Image)(resources.GetObject("buttonCut.Image")));
            this.buttonCut.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonCut.Name = "buttonCut";
            this.buttonCut.Size = new System.Drawing.Size(29, 20);
            this.buttonCut.Text = "Cut";
            this.buttonCut.Click += new System.EventHandler(CutClick);
            // 
            // buttonCopy
            // 
            this.buttonCopy.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonCopy.Image = ((System.Drawing.Image)(resources.GetObject("buttonCopy.Image")));
            this.buttonCopy.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonCopy.Name = "buttonCopy";
            this.buttonCopy.Size = new System.Drawing.Size(29, 20);
            this.buttonCopy.Text = "Copy";
            this.buttonCopy.Click += new System.EventHandler(CopyClick);
            // 
            // buttonPaste
            // 
            this.buttonPaste.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonPaste.Image = ((System.Drawing.Image)(resources.GetObject("buttonPaste.Image")));
            this.buttonPaste.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonPaste.Name = "buttonPaste";
            this.buttonPaste.Size = new System.Drawing.Size(29, 20);
            this.buttonPaste.Text = "Paste";
            this.buttonPaste.Click += new System.EventHandler(PasteClick);
            // 
            // buttonSelectAll
            // 
            this.buttonSelectAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonSelectAll.Image = ((System.Drawing.Image)(resources.GetObject("buttonSelectAll.Image")));
            this.buttonSelectAll.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonSelectAll.Name = "buttonSelectAll";
            this.buttonSelectAll.Size = new System.Drawing.Size(29, 20);
            this.buttonSelectAll.Text = "Select All";
            this.buttonSelectAll.Click += new System.EventHandler(SelectAllClick);
            // 
            // buttonDeleteSelection
            // 
            this.buttonDeleteSelection.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonDeleteSelection.Image = ((System.Drawing.Image)(resources.GetObject("buttonDeleteSelection.Image")));
            this.buttonDeleteSelection.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonDeleteSelection.Name = "buttonDeleteSelection";
            this.buttonDeleteSelection.Size = new System.Drawing.Size(29, 20);
            this.buttonDeleteSelection.Text = "Delete Selection";
            this.buttonDeleteSelection.Click += new System.EventHandler(CutClick);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(29, 6);
            // 
            // buttonUndo
            // 
            this.buttonUndo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonUndo.Image = ((System.Drawing.Image)(resources.GetObject("buttonUndo.Image")));
            this.buttonUndo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonUndo.Name = "buttonUndo";
            this.buttonUndo.Size = new System.Drawing.Size(29, 20);
            this.buttonUndo.Text = "Undo";
            this.buttonUndo.Click += new System.EventHandler(UndoClick);
            // 
            // buttonRedo
            // 
            this.buttonRedo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonRedo.Image = ((System.Drawing.Image)(resources.GetObject("buttonRedo.Image")));
            this.buttonRedo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonRedo.Name = "buttonRedo";
            this.buttonRedo.Size = new System.Drawing.Size(29, 20);
            this.buttonRedo.Text = "Redo";
            this.buttonRedo.Click += new System.EventHandler(RedoClick);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(29, 6);
            // 
            // splitter
            // 
            this.splitter.Location = new System.Drawing.Point(32, 0);
            this.splitter.Name = "splitter";
            this.splitter.Size = new System.Drawing.Size(3, 640);
            this.splitter.TabIndex = 1;
            this.splitter.TabStop = false;
            this.splitter.Visible = false;
            // 
            // panel
            // 
            this.panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel.Location = new System.Drawing.Point(35, 0);
            this.panel.Name = "panel";
            this.panel.Size = new System.Drawing.Size(605, 640);
            this.panel.TabIndex = 2;
            // 
            // StEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel);
            this.Controls.Add(this.splitter);
            this.Controls.Add(this.toolStrip);
            this.Name = "StEditor";
            this.Size = new System.Drawing.Size(640, 640);
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
