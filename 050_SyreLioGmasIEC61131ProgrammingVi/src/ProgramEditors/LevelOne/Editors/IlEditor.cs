/*
 * A user control that pairs a vertical command toolbar with a hosted editor panel (EditorPanel,
 * from the base class) and forwards nearly every call to that panel or to the text editor inside
 * it (InnerEditor). Toolbar clicks call InnerEditor or panel dialogs, and PrepareUI re-reads the
 * editor's capabilities to enable the buttons after each selection change, modification or
 * debugging switch. Interface members guard against a missing panel and fall back to null, false,
 * an empty string, IntPtr.Zero or 0. The help and variable members parse editor text near the
 * caret or selection to pick out identifiers, and report those not declared in the project. The
 * constructors must run InitializeComponent before InitializeEditorPanel, because the host panel
 * is created by the former.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Panels;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Wrappers.K5;
using SyreLio.GmasIEC61131Programming.Wrappers.W5;
using SyreLio.GmasIEC61131Programming.Helper;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelTwo;

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Editors
{
    /// <summary>
    /// The interface members below are thin wrappers, so the null checks on EditorPanel and
    /// InnerEditor are the only local behaviour most of them have.
    /// </summary>
    public class IlEditor : EditorControl<IlEditorPanel>, IBaseEditor, IDebuggingPresenter, IPOUEditor, IBreakpointContextProvider, IEditorContextProvider, IEditorContextOwner, SyreLio.Core.Model.IHelpService, IModifiableOwner, ISfcLevelTwoEditorParamsOwner
    {
        #region Fields

        private System.ComponentModel.IContainer components;
        private ToolStrip toolStrip;
        /// <summary>
        /// Created hidden in InitializeComponent and placed between the toolbar and the host panel.
        /// </summary>
        private Splitter splitter;
        /// <summary>
        /// Fill-docked host; InitializeEditorPanel adds EditorPanel to it.
        /// </summary>
        private Panel panel;
        private ToolStripButton buttonInsertVar;
        private ToolStripButton buttonInsertFB;
        private ToolStripButton buttonListKeyWords;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton buttonInsertComment;
        private ToolStripButton buttonRemoveComment;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton buttonValueInTextMode;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripButton buttonCut;
        private ToolStripButton buttonCopy;
        private ToolStripButton buttonPaste;
        private ToolStripButton buttonSelectAll;
        /// <summary>
        /// Uses the same CutClick handler and the same CanCut enable rule as buttonCut.
        /// </summary>
        private ToolStripButton buttonDeleteSelection;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripButton buttonUndo;
        private ToolStripButton buttonRedo;
        private ToolStripSeparator toolStripSeparator5;

        #endregion

        #region Constructors

        public IlEditor() :
            base()
        {
            // Runs first so the panel field exists before InitializeEditorPanel adds the editor
            // panel to it.
            this.InitializeComponent();

            this.InitializeEditorPanel();
        }

        public IlEditor(ProgrammingModel programmingModel) :
            base()
        {
            this.InitializeComponent();

            this.InitializeEditorPanel();
        }

        /// <summary>
        /// Chains to the single-argument constructor, so the editor panel is already hosted and
        /// wired before the program is opened.
        /// </summary>
        public IlEditor(ProgrammingModel programmingModel, IProjectContainer model) :
            this(programmingModel)
        {
            this.OpenProgram(model);
        }

        /// <summary>
        /// Subscribes to the panel's events so the toolbar stays in step with the editor, then
        /// places the panel in the fill-docked host.
        /// </summary>
        private void InitializeEditorPanel()
        {
            this.EditorPanel.Load += this.OnEditorLoaded;
            this.EditorPanel.SelectionChanged += this.OnSelectionChanged;
            this.EditorPanel.Modified += this.OnModified;

            this.panel.Controls.Add(this.EditorPanel);
        }

        #endregion

        #region IModifiableOwner

        /// <summary>
        /// The panel itself is the modifiable object, so modified-state queries go straight to it.
        /// </summary>
        public IModifiable Modifiable { get { return this.EditorPanel; } }

        #endregion

        public void OnSelectionChanged(object sender, SelectEditorEventArgs args)
        {
            this.PrepareUI();
        }

        private void OnModified(Object sender, EventArgs e)
        {
            this.PrepareUI();
        }

        private void OnEditorLoaded(object sender, EventArgs e)
        {
            // Detaches itself so the debugging state is applied only on the first Load, not on
            // later reloads.
            this.EditorPanel.Load -= this.OnEditorLoaded;

            // Opens the editor in debug mode when the owning project's application is already
            // running.
            this.EnableDebugging(this.IsApplicationRun);
        }

        /// <summary>
        /// Each button is enabled only when an inner editor exists and reports the matching
        /// capability, so with no editor every button is disabled and the value toggle is
        /// unchecked.
        /// </summary>
        public void PrepareUI()
        {
            this.buttonInsertVar.Enabled = (this.InnerEditor != null && this.InnerEditor.CanInsertSymbol());
            this.buttonInsertFB.Enabled = (this.InnerEditor != null && this.InnerEditor.CanInsertFB());
            // The keyword list depends on no capability query; it is blocked only in debug or
            // read-only mode.
            this.buttonListKeyWords.Enabled = (this.InnerEditor != null && !this.InnerEditor.IsDebug() && !this.InnerEditor.IsReadOnly());

            this.buttonInsertComment.Enabled = (this.InnerEditor != null && this.InnerEditor.CanInsertComment());
            this.buttonRemoveComment.Enabled = (this.InnerEditor != null && this.InnerEditor.CanRemoveComment());
            // The toggle mirrors the editor's value only when GetValueInText returns exactly 1;
            // any other value shows as unchecked.
            this.buttonValueInTextMode.CheckState = (this.InnerEditor != null && this.InnerEditor.GetValueInText() == 1 ? CheckState.Checked : CheckState.Unchecked);

            this.buttonCut.Enabled = (this.InnerEditor != null && this.InnerEditor.CanCut());
            this.buttonCopy.Enabled = (this.InnerEditor != null && this.InnerEditor.CanCopy());
            this.buttonPaste.Enabled = (this.InnerEditor != null && this.InnerEditor.CanPaste());
            this.buttonSelectAll.Enabled = (this.InnerEditor != null && this.InnerEditor.CanSelectAll());
            this.buttonDeleteSelection.Enabled = (this.InnerEditor != null && this.InnerEditor.CanCut());
            this.buttonUndo.Enabled = (this.InnerEditor != null && this.InnerEditor.CanUndo());
            this.buttonRedo.Enabled = (this.InnerEditor != null && this.InnerEditor.CanRedo());
        }

        /// <summary>
        /// The dialog buttons need only the panel, while the editing buttons below need the inner
        /// editor.
        /// </summary>
        private void InsertVarClick(object sender, EventArgs e)
        {
            if (this.EditorPanel == null)
                return;

            this.EditorPanel.ShowVarDialog();
        }

        private void InsertFBClick(object sender, EventArgs e)
        {
            if (this.EditorPanel == null)
                return;

            this.EditorPanel.ShowFBDialog();
        }

        private void ListKeyWordsClick(object sender, EventArgs e)
        {
            if (this.EditorPanel == null)
                return;

            this.EditorPanel.ShowListKeywordsDialog();
        }

        private void InsertCommentClick(object sender, EventArgs e)
        {
            if (this.InnerEditor == null)
                return;

            this.InnerEditor.InsertComment();
        }

        private void RemoveCommentClick(object sender, EventArgs e)
        {
            if (this.InnerEditor == null)
                return;

            this.InnerEditor.RemoveComment();
        }

        private void ValueInTextModeClick(object sender, EventArgs e)
        {
            if (this.InnerEditor == null)
                return;

            // The new state is derived from the button, not the editor: a checked button sends
            // false and becomes unchecked, and an unchecked one sends true and becomes checked.
            Boolean valueInText = (this.buttonValueInTextMode.CheckState == CheckState.Checked);
            valueInText = !valueInText;
            this.InnerEditor.SetValueInText(valueInText);
            this.buttonValueInTextMode.CheckState = (valueInText ? CheckState.Checked : CheckState.Unchecked);
        }

        private void CutClick(object sender, EventArgs e)
        {
            if (this.InnerEditor == null)
                return;

            this.InnerEditor.Cut();
        }

        private void CopyClick(object sender, EventArgs e)
        {
            if (this.InnerEditor == null)
                return;

            this.InnerEditor.Copy();
        }

        private void PasteClick(object sender, EventArgs e)
        {
            if (this.InnerEditor == null)
                return;

            this.InnerEditor.Paste();
        }

        private void UndoClick(object sender, EventArgs e)
        {
            if (this.InnerEditor == null)
                return;

            this.InnerEditor.Undo();
        }

        private void RedoClick(object sender, EventArgs e)
        {
            if (this.InnerEditor == null)
                return;

            this.InnerEditor.Redo();
        }

        private void SelectAllClick(object sender, EventArgs e)
        {
            if (this.InnerEditor == null)
                return;

            this.InnerEditor.SelectAll();
        }

        #region IBaseEditor

        public void OpenProgram(IProjectContainer model)
        {
            if (this.EditorPanel == null)
                return;

            this.EditorPanel.OpenProgram(model);
        }

        public void OpenProgram(IProjectContainer model, String text)
        {
            if (this.EditorPanel == null)
                return;

            this.EditorPanel.OpenProgram(model, text);
        }

        public void SaveProgram()
        {
            if (this.EditorPanel == null)
                return;

            this.EditorPanel.SaveProgram();
        }

        /// <summary>
        /// When the project application is running, debugging is switched off on the panel before
        /// the program is closed.
        /// </summary>
        public void CloseProgram()
        {
            if (this.EditorPanel == null)
                return;

            if (this.IsApplicationRun)
            {
                this.EditorPanel.EnableDebugging(false);
            }

            this.EditorPanel.CloseProgram();
        }

        /// <summary>
        /// PrepareUI runs after the switch because debug mode changes which buttons apply, for
        /// example the keyword list.
        /// </summary>
        public void EnableDebugging(Boolean enableDebug)
        {
            if (this.EditorPanel == null)
                return;

            this.EditorPanel.EnableDebugging(enableDebug);

            this.PrepareUI();
        }

        public void SetProperties(String properties)
        {
            if (this.EditorPanel == null)
                return;

            this.EditorPanel.SetProperties(properties);
        }

        public void ShowError(String error)
        {
            if (this.EditorPanel == null)
                return;

            this.EditorPanel.ShowError(error);
        }

        public void ShowBreakpoints()
        {
            if (this.EditorPanel == null)
                return;

            this.EditorPanel.ShowBreakpoints();
        }

        /// <summary>
        /// False when no panel is hosted, so callers never see an unsaved state without an editor.
        /// </summary>
        public Boolean IsModified
        {
            get
            {
                return (this.EditorPanel != null && this.EditorPanel.IsModified);
            }
        }

        public Boolean HasSelection
        {
            get
            {
                return (this.EditorPanel != null && this.EditorPanel.HasSelection);
            }
        }

        /// <summary>
        /// IntPtr.Zero stands for "no window" when no panel is hosted.
        /// </summary>
        public IntPtr InnerHWND
        {
            get
            {
                return (this.EditorPanel != null ? this.EditorPanel.InnerHWND : IntPtr.Zero);
            }
        }

        public Edit InnerEditor
        {
            get
            {
                return (this.EditorPanel != null ? this.EditorPanel.InnerEditor : null);
            }
        }
        /// <summary>
        /// Null both when there is no inner editor and when the editor is not of the extended type.
        /// </summary>
        public EditStEx InnerEditorEx
        {
            get
            {
                return (this.InnerEditor as EditStEx);
            }
        }

        #endregion

        #region IDebuggingPresenter

        public IProjectContainer InnerModel
        {
            get
            {
                return (this.EditorPanel != null ? this.EditorPanel.InnerModel : null);
            }
        }

        public ProgrammingModel ProgrammingModel
        {
            get
            {
                return (this.EditorPanel != null ? this.EditorPanel.ProgrammingModel : null);
            }
        }

        /// <summary>
        /// Null when the panel's model is not a ProgramModel; ProjectModel, IsApplicationRun,
        /// ProgramPath, ProgramName and ProgramID all fall back from this.
        /// </summary>
        public ProgramModel ProgramModel
        {
            get
            {
                return (this.InnerModel as ProgramModel);
            }
        }

        public ProjectModel ProjectModel
        {
            get
            {
                return (this.ProgramModel != null ? this.ProgramModel.Project : null);
            }
        }

        public Boolean IsApplicationRun
        {
            get
            {
                return (this.ProjectModel != null && this.ProjectModel.IsProjectApplicationRun);
            }
        }

        public String ProgramPath
        {
            get
            {
                return (this.ProgramModel != null ? this.ProgramModel.Path : String.Empty);
            }
        }

        public String ProgramName
        {
            get
            {
                return (this.ProgramModel != null ? this.ProgramModel.Name : String.Empty);
            }
        }

        /// <summary>
        /// 0 when no program model is available.
        /// </summary>
        public uint ProgramID
        {
            get
            {
                return (this.ProgramModel != null ? this.ProgramModel.ProgramID : 0);
            }
        }

        #endregion

        #region IBreakpointContextProvider

        /// <summary>
        /// Null when no panel is hosted, meaning no breakpoint location is available.
        /// </summary>
        public BreakpointLocation GetBreakpointContext()
        {
            return (this.EditorPanel != null ? this.EditorPanel.GetBreakpointContext() : null);
        }

        public void UpdateBreakpointContext()
        {
            if (this.EditorPanel != null)
                this.EditorPanel.UpdateBreakpointContext();
        }

        #endregion

        #region IEditorContextProvider

        public IEditorContext EditorContext
        {
            get
            {
                return (this.EditorPanel != null ? this.EditorPanel.EditorContext : null);
            }
        }

        #endregion

        #region IEditorContextOwner

        public void UpdateEditorContext()
        {
            if (this.EditorPanel != null)
                this.EditorPanel.UpdateEditorContext();
        }

        #endregion

        #region ISfcLevelTwoEditorParamsOwner

        /// <summary>
        /// Plain auto-property; this class only stores the value for its owner.
        /// </summary>
        public SfcLevelTwoEditorParams LevelTwoEditorParams { get; set; }

        #endregion

        #region IHelpService

        /// <summary>
        /// Resolves the symbol under the editor with GetSymbol and formats it into a help key
        /// through the model's static helper.
        /// </summary>
        public String HelpKey
        {
            get
            {
                String symbol = this.GetSymbol();

                return ProgrammingModel.PrintHelpKeyForIEC(symbol);
            }
        }

        /// <summary>
        /// Tries type name, then symbol name, then selected text, and returns the first non-empty
        /// one in invariant upper case; if all are empty, it falls back to the program's language
        /// symbol, which is not upper-cased here.
        /// </summary>
        public String GetSymbol()
        {
            String typeName = GetTypeName();

            if (!String.IsNullOrEmpty(typeName))
            {
                return typeName.ToUpperInvariant();
            }

            String symbolName = GetSymbolName();

            if (!String.IsNullOrEmpty(symbolName))
            {
                return symbolName.ToUpperInvariant();
            }

            String selText = GetSelText();

            if (!String.IsNullOrEmpty(selText))
            {
                return selText.ToUpperInvariant();
            }

            return SyreLio.GmasIEC61131Programming.ViewModel.Tree.ProgramTreeNodeModel.GetLanguageSymbol(this.ProgramModel);
        }

        /// <summary>
        /// Empty when no inner editor exists, which GetSymbol treats as "try the next source".
        /// </summary>
        public String GetTypeName()
        {
            if (this.InnerEditor == null)
                return string.Empty;

            return this.InnerEditor.GetTypeName();
        }

        public String GetSymbolName()
        {
            if (this.InnerEditor == null)
                return string.Empty;

            return this.InnerEditor.GetSymbolName();
        }

        public String GetSelText()
        {
            return (this.InnerEditor != null ? this.InnerEditor.GetSelText() : String.Empty);
        }

        #endregion

        #region IToolTipService

        /// <summary>
        /// needBuildInfo is passed through unchanged to the panel.
        /// </summary>
        public String GetSymbolInfo(Boolean needBuildInfo = false)
        {
            return (this.EditorPanel != null ? this.EditorPanel.GetSymbolInfo(needBuildInfo) : String.Empty);
        }

        #endregion

        #region IModelProvider

        public FBItem GetFBItem()
        {
            return (this.EditorPanel != null ? this.EditorPanel.GetFBItem() : null);
        }

        /// <summary>
        /// Searches program scope first (FindVariable non-zero), then global, then retain, and
        /// labels the model with the program name, "(Global)" or "(Retain)"; null if the name is
        /// empty or found nowhere.
        /// </summary>
        public Model.VariableModel GetVariable()
        {
            String symbolName = this.GetSymbolName();

            if (String.IsNullOrEmpty(symbolName))
                return null;

            if (this.ProjectModel.FindVariable(symbolName, this.ProgramName) != 0)
            {
                return new VariableModel(symbolName, this.ProgramName, this.ProjectModel);
            }
            else if (this.ProjectModel.IsGlobalVariable(symbolName))
            {
                return new VariableModel(symbolName, "(Global)", this.ProjectModel);
            }
            else if (this.ProjectModel.IsRetainVariable(symbolName))
            {
                return new VariableModel(symbolName, "(Retain)", this.ProjectModel);
            }

            return null;
        }

        /// <summary>
        /// Pulls the last identifier out of the symbol text and returns true with it in var; false
        /// with an empty var when a type name is under the caret or nothing usable remains.
        /// Example: "a := b;\n  x, foo" keeps the last line "x, foo", cuts after the comma to
        /// "foo", and returns true with "foo" unless it is a reserved word.
        /// </summary>
        public Boolean UnknownVariable(out String var)
        {
            String typeName = this.GetTypeName();

            if (!String.IsNullOrEmpty(typeName))
            {
                var = String.Empty;

                return false;
            }

            String symbolName = this.GetSymbolName();

            if (String.IsNullOrWhiteSpace(symbolName))
            {
                var = String.Empty;

                return false;
            }

            symbolName = symbolName.Trim();

            if (String.IsNullOrWhiteSpace(symbolName))
            {
                var = String.Empty;

                return false;
            }

            // With no newline end is -1, so Substring(0) keeps the whole text.
            int end = symbolName.LastIndexOf('\n');

            symbolName = symbolName.Substring(end + 1).Trim();

            if (String.IsNullOrWhiteSpace(symbolName))
            {
                var = String.Empty;

                return false;
            }

            end = symbolName.LastIndexOf(';');

            // A trailing ';' leaves nothing after the statement end, so there is no candidate.
            if (end != -1)
            {
                if (end == symbolName.Length - 1)
                {
                    var = String.Empty;

                    return false;
                }

                symbolName = symbolName.Substring(end + 1);

                symbolName = symbolName.Trim();
            }

            int comma = symbolName.LastIndexOf(',');

            // A trailing comma likewise leaves no name after the separator.
            if (comma != -1)
            {
                if (comma == symbolName.Length - 1)
                {
                    var = String.Empty;
                    return false;
                }

                symbolName = symbolName.Substring(comma + 1);

                symbolName = symbolName.Trim();
            }

            end = symbolName.LastIndexOf(' ');

            // The cut at the last space happens only when a comma was found, for example "a, b c"
            // gives "b c" after the comma and then "c".
            if (end != -1 && comma != -1)
            {
                symbolName = symbolName.Substring(end + 1);

                symbolName = symbolName.Trim();
            }
            
            if (String.IsNullOrWhiteSpace(symbolName))
            {
                var = String.Empty;

                return false;
            }

            Int32 i;
            Double d;
            // Numeric literals such as "12" or "1.5" are not identifiers; Double.TryParse follows
            // the current culture.
            if (Int32.TryParse(symbolName, out i) || Double.TryParse(symbolName, out d))
            {
                var = String.Empty;

                return false;
            }

            if (CmpHelper.IsReservedWord(symbolName))
            {
                var = String.Empty;

                return false;
            }

            var = symbolName;

            return !String.IsNullOrWhiteSpace(var);
        }

        /// <summary>
        /// Collects distinct identifiers on the caret line that are not numbers, reserved words or
        /// known variables; newLine stays true unless the caret sits inside a word. Returns true
        /// only if at least one such identifier is found.
        /// </summary>
        public Boolean UnknownVariables(out List<String> vars, out Boolean newLine)
        {
            newLine = true;

            vars = new List<String>();

            UInt32 column;
            UInt32 line;
            EditorContextHelper.GetCaretXY(this.InnerEditor, out column, out line);

            // A caret in column 0 has nothing before it on the line, so there is nothing to check.
            if (column == 0)
                return false;

            // The helper is given line + 1, not the raw caret line.
            String caretLine = EditorContextHelper.GetEditorLine(this.InnerEditor, line + 1);

            if (String.IsNullOrWhiteSpace(caretLine))
                return false;

            // The line is cut only when the caret is before its last character; nearer the end,
            // the whole line is kept.
            if (column < caretLine.Length - 1)
            {
                Int32 end = (Int32)column;

                // Caret inside a word: the cut moves forward to the next ' ', ',', ';' or ')', so
                // "ST foo,ba|r x" becomes "ST foo,bar"; if no delimiter follows, end is -1 and the
                // line is kept whole.
                if (Char.IsLetterOrDigit(caretLine[(Int32)column - 1]) && Char.IsLetterOrDigit(caretLine[(Int32)column]))
                {
                    end = caretLine.IndexOfAny(new char[] { ' ', ',', ';', ')' }, (Int32)column);

                    newLine = false;
                }

                if (end != -1)
                {
                    caretLine = caretLine.Substring(0, end);
                }
            }

            if (String.IsNullOrWhiteSpace(caretLine))
                return false;

            caretLine = caretLine.Trim();

            if (String.IsNullOrWhiteSpace(caretLine))
                return false;

            // Only the text after the last ';' or ')' is examined; if that character ends the
            // line, there is nothing left to check.
            int pos = caretLine.LastIndexOfAny(new char[] { ';', ')' });

            if (pos != -1)
            {
                if (pos == caretLine.Length - 1)
                    return false;

                caretLine = caretLine.Substring(pos + 1);

                if (String.IsNullOrWhiteSpace(caretLine))
                    return false;

                caretLine = caretLine.Trim();

                if (String.IsNullOrWhiteSpace(caretLine))
                    return false;
            }

            // Commas are turned into spaces so the split below yields one token per name.
            caretLine = caretLine.Replace(',', ' ');

            caretLine = caretLine.Trim();

            if (String.IsNullOrWhiteSpace(caretLine))
                return false;

            // The project is asked for the variables visible to this program; a null result makes
            // every remaining token count as unknown.
            var variables = this.ProjectModel.GetVariablesInfoEx(this.ProgramModel.Name, true, true);

            var varsIf = caretLine.Split(' ');

            // Tokens that are blank, numeric, reserved or already declared are skipped, and
            // duplicates keep their first position: "x, 3, y, x" with nothing declared gives [x,
            // y].
            foreach (var varIf in varsIf)
            {
                var varTrim = varIf.Trim();

                if (String.IsNullOrWhiteSpace(varTrim))
                    continue;

                Int32 i;
                Double d;
                if (Int32.TryParse(varTrim, out i) || Double.TryParse(varTrim, out d))
                    continue;

                if (CmpHelper.IsReservedWord(varTrim))
                    continue;

                if (variables == null || !variables.ContainsKey(varTrim))
                {
                    if (!vars.Contains(varTrim))
                        vars.Add(varTrim);
                }
            }

            return vars.Count > 0;
        }
        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Frees the designer container, if one was assigned, before the base control disposes.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the left-docked 32-pixel toolbar, the hidden splitter and the fill panel, and
        /// wires each button's Click handler. The controls are added in the order panel, splitter,
        /// toolbar, and WinForms docks the last-added control first, so the toolbar takes its strip
        /// before the panel fills the rest.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IlEditor));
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
            this.toolStrip.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip.BackColor = System.Drawing.Color.LightGray;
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
            this.buttonInsertVar.Click += new System.EventHandler(this.InsertVarClick);
            // 
            // buttonInsertFB
            // 
            this.buttonInsertFB.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonInsertFB.Image = ((System.Drawing.Image)(resources.GetObject("buttonInsertFB.Image")));
            this.buttonInsertFB.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonInsertFB.Name = "buttonInsertFB";
            this.buttonInsertFB.Size = new System.Drawing.Size(29, 20);
            this.buttonInsertFB.Text = "Insert Function Block";
            this.buttonInsertFB.Click += new System.EventHandler(this.InsertFBClick);
            // 
            // buttonListKeyWords
            // 
            this.buttonListKeyWords.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonListKeyWords.Image = ((System.Drawing.Image)(resources.GetObject("buttonListKeyWords.Image")));
            this.buttonListKeyWords.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonListKeyWords.Name = "buttonListKeyWords";
            this.buttonListKeyWords.Size = new System.Drawing.Size(29, 20);
            this.buttonListKeyWords.Text = "List Key Words";
            this.buttonListKeyWords.Click += new System.EventHandler(this.ListKeyWordsClick);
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
            this.buttonInsertComment.Click += new System.EventHandler(this.InsertCommentClick);
            // 
            // buttonRemoveComment
            // 
            this.buttonRemoveComment.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonRemoveComment.Image = ((System.Drawing.Image)(resources.GetObject("buttonRemoveComment.Image")));
            this.buttonRemoveComment.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonRemoveComment.Name = "buttonRemoveComment";
            this.buttonRemoveComment.Size = new System.Drawing.Size(29, 20);
            this.buttonRemoveComment.Text = "Remove Comment";
            this.buttonRemoveComment.Click += new System.EventHandler(this.RemoveCommentClick);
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
            this.buttonValueInTextMode.Click += new System.EventHandler(this.ValueInTextModeClick);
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
            this.buttonCut.Click += new System.EventHandler(this.CutClick);
            // 
            // buttonCopy
            // 
            this.buttonCopy.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonCopy.Image = ((System.Drawing.Image)(resources.GetObject("buttonCopy.Image")));
            this.buttonCopy.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonCopy.Name = "buttonCopy";
            this.buttonCopy.Size = new System.Drawing.Size(29, 20);
            this.buttonCopy.Text = "Copy";
            this.buttonCopy.Click += new System.EventHandler(this.CopyClick);
            // 
            // buttonPaste
            // 
            this.buttonPaste.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonPaste.Image = ((System.Drawing.Image)(resources.GetObject("buttonPaste.Image")));
            this.buttonPaste.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonPaste.Name = "buttonPaste";
            this.buttonPaste.Size = new System.Drawing.Size(29, 20);
            this.buttonPaste.Text = "Paste";
            this.buttonPaste.Click += new System.EventHandler(this.PasteClick);
            // 
            // buttonSelectAll
            // 
            this.buttonSelectAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonSelectAll.Image = ((System.Drawing.Image)(resources.GetObject("buttonSelectAll.Image")));
            this.buttonSelectAll.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonSelectAll.Name = "buttonSelectAll";
            this.buttonSelectAll.Size = new System.Drawing.Size(29, 20);
            this.buttonSelectAll.Text = "Select All";
            this.buttonSelectAll.Click += new System.EventHandler(this.SelectAllClick);
            // 
            // buttonDeleteSelection
            // 
            this.buttonDeleteSelection.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonDeleteSelection.Image = ((System.Drawing.Image)(resources.GetObject("buttonDeleteSelection.Image")));
            this.buttonDeleteSelection.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonDeleteSelection.Name = "buttonDeleteSelection";
            this.buttonDeleteSelection.Size = new System.Drawing.Size(29, 20);
            this.buttonDeleteSelection.Text = "Delete Selection";
            this.buttonDeleteSelection.Click += new System.EventHandler(this.CutClick);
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
            this.buttonUndo.Click += new System.EventHandler(this.UndoClick);
            // 
            // buttonRedo
            // 
            this.buttonRedo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonRedo.Image = ((System.Drawing.Image)(resources.GetObject("buttonRedo.Image")));
            this.buttonRedo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonRedo.Name = "buttonRedo";
            this.buttonRedo.Size = new System.Drawing.Size(29, 20);
            this.buttonRedo.Text = "Redo";
            this.buttonRedo.Click += new System.EventHandler(this.RedoClick);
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
            // IlEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel);
            this.Controls.Add(this.splitter);
            this.Controls.Add(this.toolStrip);
            this.Name = "IlEditor";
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
