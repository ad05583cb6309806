/*
 * A user control that pairs a vertical toolbar with a hosted editor panel (EditorPanel, an
 * LdEditorPanel) and forwards nearly everything to that panel or to its inner Edit object. Each
 * toolbar click forwards one edit command (insert contact, coil, function block, jump, rung,
 * comment, clipboard, undo/redo) to InnerEditor. PrepareUI enables each button by asking
 * InnerEditor the matching Can* question, and runs whenever the panel raises SelectionChanged or
 * Modified and after debugging is toggled. Program open/save/close, debugging, breakpoints, editor
 * context and symbol lookup go through EditorPanel, and each call is skipped when the panel is
 * null. Model properties chain InnerModel to ProgramModel to ProjectModel to IsApplicationRun, and
 * every link returns a neutral value when a link is missing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using SyreLio.Core.Model;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Panels;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelTwo;
using SyreLio.GmasIEC61131Programming.ViewModel.Tree;
using SyreLio.GmasIEC61131Programming.Wrappers.W5;

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Editors
{
    public class LdEditor : EditorControl<LdEditorPanel>, IBaseEditor, IDebuggingPresenter, IPOUEditor, IBreakpointContextProvider, IEditorContextProvider, IEditorContextOwner, IHelpService, IModifiableOwner, ISfcLevelTwoEditorParamsOwner
    {
        #region Ctor(s)

        /// <summary>
        /// Builds the toolbar and layout, then wires and hosts the editor panel; no program is
        /// opened yet.
        /// </summary>
        public LdEditor()
        {
            // Must run before InitializeEditorPanel, because that method adds EditorPanel to
            // this.panel, which is created here; reversing the order would dereference a null
            // panel.
            InitializeComponent();

            InitializeEditorPanel();
        }

        /// <summary>
        /// Runs the same two initialization steps as the parameterless constructor.
        /// </summary>
        public LdEditor(ProgrammingModel programmingModel)
        {
            InitializeComponent();

            InitializeEditorPanel();
        }

        /// <summary>
        /// Chains to the constructor above so the controls and hosted panel exist before
        /// OpenProgram forwards the model to EditorPanel.
        /// </summary>
        public LdEditor(ProgrammingModel programmingModel, IProjectContainer model) : this(programmingModel)
        {
            OpenProgram(model);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Subscribes to the panel's events before placing it in the container, so a Load raised
        /// while it is being shown is not missed.
        /// </summary>
        private void InitializeEditorPanel()
        {
            // The Load handler detaches itself, so this subscription acts only once.
            EditorPanel.Load += OnEditorLoaded;
            EditorPanel.SelectionChanged += OnSelectionChanged;
            EditorPanel.Modified += OnModified;

            // this.panel is docked to fill the area beside the toolbar, so the hosted editor takes
            // all the remaining space.
            this.panel.Controls.Add(this.EditorPanel);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Hands out the panel itself as the IModifiable, so modification state lives in the panel
        /// rather than in this control.
        /// </summary>
        public IModifiable Modifiable
        {
            get
            {
                return this.EditorPanel;
            }
        }
        #endregion

        #region Events handler(s)
        /// <summary>
        /// Any selection change can change which insert or clipboard commands apply, so the whole
        /// toolbar is re-evaluated.
        /// </summary>
        public void OnSelectionChanged(object sender, SelectEditorEventArgs args)
        {
            PrepareUI();
        }

        /// <summary>
        /// An edit can change what Undo, Redo and Paste allow, so buttons are refreshed after each
        /// modification.
        /// </summary>
        private void OnModified(object sender, EventArgs e)
        {
            PrepareUI();
        }

        private void OnEditorLoaded(object sender, EventArgs e)
        {
            // Unsubscribing first makes the debug sync happen only on the first load; later Load
            // events do not re-apply it.
            EditorPanel.Load -= OnEditorLoaded;
            // If the project's application is already running when the editor first loads, the
            // panel starts in debugging mode; otherwise debugging is switched off.
            EnableDebugging(IsApplicationRun);
        }
        #endregion
        
        /// <summary>
        /// Each button is enabled only when InnerEditor exists and its Can* check returns true;
        /// with no panel or no inner editor, every button is disabled.
        /// </summary>
        public void PrepareUI()
        {
            buttonInsertContactBefore.Enabled = InnerEditor != null && InnerEditor.CanInsertContactBefore();
            buttonInsertContactAfter.Enabled = InnerEditor != null && InnerEditor.CanInsertContactAfter();
            buttonInsertContactParallel.Enabled = InnerEditor != null && InnerEditor.CanInsertContactParallel();

            buttonInsertHorz.Enabled = InnerEditor != null && InnerEditor.CanInsertHorz();
            buttonSwapItemStyle.Enabled = InnerEditor != null && InnerEditor.CanSwapItemStyle();

            buttonInsertFBBefore.Enabled = InnerEditor != null && InnerEditor.CanInsertFBBefore();
            buttonInsertFBAfter.Enabled = InnerEditor != null && InnerEditor.CanInsertFBAfter();
            buttonInsertFBParallel.Enabled = InnerEditor != null && InnerEditor.CanInsertFBParallel();

            buttonInsertJump.Enabled = InnerEditor != null && InnerEditor.CanInsertJump();
            buttonInsertCoil.Enabled = InnerEditor != null && InnerEditor.CanInsertCoil();
            buttonInsertRung.Enabled = InnerEditor != null && InnerEditor.CanInsertRung();
            buttonInsertComment.Enabled = InnerEditor != null && InnerEditor.CanInsertComment();

            buttonAlignCoils.Enabled = InnerEditor != null && InnerEditor.CanAlignCoils();

            buttonCut.Enabled = InnerEditor != null && InnerEditor.CanCut();
            buttonCopy.Enabled = InnerEditor != null && InnerEditor.CanCopy();
            buttonPaste.Enabled = InnerEditor != null && InnerEditor.CanPaste();
            buttonSelectAll.Enabled = InnerEditor != null && InnerEditor.CanSelectAll();
            // Delete Selection is gated by CanCut because its Click is wired to CutClick, so
            // deleting performs a cut.
            buttonDeleteSelection.Enabled = InnerEditor != null && InnerEditor.CanCut();

            buttonUndo.Enabled = InnerEditor != null && InnerEditor.CanUndo() ;
            buttonRedo.Enabled = InnerEditor != null && InnerEditor.CanRedo();
        }

        /// <summary>
        /// Each click handler returns silently without an inner editor and does not call PrepareUI
        /// itself; button state is refreshed through the panel's Modified and SelectionChanged
        /// events.
        /// </summary>
        private void InsertContactBeforeClick(object sender, EventArgs e)
        {
            if (InnerEditor == null)
                return;

            InnerEditor.InsertContactBefore();
        }

        private void InsertContactAfterClick(object sender, EventArgs e)
        {
            if (InnerEditor == null)
                return;

            InnerEditor.InsertContactAfter();
        }

        private void InsertContactParallelClick(object sender, EventArgs e)
        {
            if (InnerEditor == null)
                return;

            InnerEditor.InsertContactParallel();
        }

        private void InsertHorzClick(object sender, EventArgs e)
        {
            if (InnerEditor == null)
                return;

            InnerEditor.InsertHorz();
        }

        private void InsertCoilClick(object sender, EventArgs e)
        {
            if (InnerEditor == null)
                return;

            InnerEditor.InsertCoil();
        }

        private void SwapItemStyleClick(object sender, EventArgs e)
        {
            if (InnerEditor == null)
                return;

            InnerEditor.SwapItemStyle();
        }

        private void AlignCoilsClick(object sender, EventArgs e)
        {
            if (InnerEditor == null)
                return;

            InnerEditor.AlignCoils();
        }

        private void InsertCommentClick(object sender, EventArgs e)
        {
            if (InnerEditor == null)
                return;

            InnerEditor.InsertComment();
        }

        private void InsertRungClick(object sender, EventArgs e)
        {
            if (InnerEditor == null)
                return;

            InnerEditor.InsertRung();
        }

        private void InsertJumpClick(object sender, EventArgs e)
        {
            if (InnerEditor == null)
                return;

            InnerEditor.InsertJump();
        }

        private void InsertFBBeforeClick(object sender, EventArgs e)
        {
            if (InnerEditor == null)
                return;

            InnerEditor.InsertFBBefore();
        }

        private void InsertFBAfterClick(object sender, EventArgs e)
        {
            if (InnerEditor == null)
                return;

            InnerEditor.InsertFBAfter();
        }

        private void InsertFBParallelClick(object sender, EventArgs e)
        {
            if (InnerEditor == null)
                return;

            InnerEditor.InsertFBParallel();
        }

        private void CutClick(object sender, EventArgs e)
        {
            if (InnerEditor == null)
                return;

            InnerEditor.Cut();
        }

        private void CopyClick(object sender, EventArgs e)
        {
            if (InnerEditor == null)
                return;

            InnerEditor.Copy();
        }

        private void PasteClick(object sender, EventArgs e)
        {
            if (InnerEditor == null)
                return;

            InnerEditor.Paste();
        }

        private void SelectAllClick(object sender, EventArgs e)
        {
            if (InnerEditor == null)
                return;

            InnerEditor.SelectAll();
        }

        private void UndoClick(object sender, EventArgs e)
        {
            if (InnerEditor == null)
                return;

            InnerEditor.Undo();
        }

        private void RedoClick(object sender, EventArgs e)
        {
            if (InnerEditor == null)
                return;

            InnerEditor.Redo();
        }

        /// <summary>
        /// Loads the given container into the panel; a no-op when there is no panel.
        /// </summary>
        public void OpenProgram(IProjectContainer model)
        {
            if (EditorPanel == null) return;
            EditorPanel.OpenProgram(model);
        }

        /// <summary>
        /// Same as above, with an extra text argument passed through unchanged to the panel.
        /// </summary>
        public void OpenProgram(IProjectContainer model, String text)
        {
            if (EditorPanel == null) return;
            EditorPanel.OpenProgram(model, text);
        }

        public void SaveProgram()
        {
            if (EditorPanel == null) return;
            EditorPanel.SaveProgram();
        }

        /// <summary>
        /// When the application is running, debugging is turned off on the panel before the program
        /// is closed. The panel is called directly rather than through EnableDebugging, so
        /// PrepareUI is not run here.
        /// </summary>
        public void CloseProgram()
        {
            if (EditorPanel == null) return;
            if (IsApplicationRun)
            {
                EditorPanel.EnableDebugging(false);
            }
            EditorPanel.CloseProgram();
        }

        /// <summary>
        /// After the panel switches mode, PrepareUI re-reads every Can* check so the toolbar
        /// matches the new state.
        /// </summary>
        public void EnableDebugging(Boolean enableDebug)
        {
            if (EditorPanel == null) return;
            EditorPanel.EnableDebugging(enableDebug);
            PrepareUI();
        }

        public void SetProperties(String properties)
        {
            if (EditorPanel == null) return;
            EditorPanel.SetProperties(properties);
        }

        public void ShowError(String error)
        {
            if (EditorPanel == null) return;
            EditorPanel.ShowError(error);
        }

        public void ShowBreakpoints()
        {
            if (EditorPanel == null) return;
            EditorPanel.ShowBreakpoints();
        }

        /// <summary>
        /// False when no panel exists; otherwise the panel's own flag.
        /// </summary>
        public Boolean IsModified
        {
            get
            {
                return EditorPanel != null && EditorPanel.IsModified;
            }
        }

        public Boolean HasSelection
        {
            get
            {
                return EditorPanel != null && EditorPanel.HasSelection;
            }
        }

        /// <summary>
        /// Returns IntPtr.Zero when there is no panel, so callers must handle a zero handle.
        /// </summary>
        public IntPtr InnerHWND
        {
            get
            {
                if (EditorPanel == null) return IntPtr.Zero;
                return EditorPanel.InnerHWND;
            }
        }

        /// <summary>
        /// Null when there is no panel or the panel has no inner editor; every click handler,
        /// PrepareUI and the symbol getters test for this.
        /// </summary>
        public Edit InnerEditor 
        {
            get
            {
                if (EditorPanel == null) return null;
                return EditorPanel.InnerEditor;
            }
        }

        public IProjectContainer InnerModel
        {
            get
            {
                if (EditorPanel == null) return null;
                return EditorPanel.InnerModel;
            }
        }

        public ProgrammingModel ProgrammingModel
        {
            get
            {
                if (EditorPanel == null) return null;
                return EditorPanel.ProgrammingModel;
            }
        }

        /// <summary>
        /// Null whenever the inner model is missing or is a different IProjectContainer type,
        /// because of the as-cast.
        /// </summary>
        public ProgramModel ProgramModel
        {
            get
            {
                var model = InnerModel;
                return model as ProgramModel;
            }
        }

        /// <summary>
        /// Null if ProgramModel is null; otherwise the program's Project, which may itself be null.
        /// </summary>
        public ProjectModel ProjectModel
        {
            get
            {
                var model = ProgramModel;
                if (model == null) return null;
                return model.Project;
            }
        }

        /// <summary>
        /// False unless a project is reachable and reports its application as running; this value
        /// drives the debug sync on load and on close.
        /// </summary>
        public Boolean IsApplicationRun
        {
            get
            {
                return ProjectModel != null && ProjectModel.IsProjectApplicationRun;
            }
        }

        /// <summary>
        /// Empty string when the inner model is not a ProgramModel.
        /// </summary>
        public String ProgramPath
        {
            get
            {
                var model = ProgramModel;
                if (model == null) return String.Empty;
                return model.Path;
            }
        }

        /// <summary>
        /// Empty string when the inner model is not a ProgramModel.
        /// </summary>
        public String ProgramName
        {
            get
            {
                var model = ProgramModel;
                if (model == null) return String.Empty;
                return model.Name;
            }
        }

        /// <summary>
        /// Zero when the inner model is not a ProgramModel, so zero cannot be told apart from a
        /// program whose ID is zero.
        /// </summary>
        public UInt32 ProgramID
        {
            get
            {
                var model = ProgramModel;
                if (model == null) return 0;
                return model.ProgramID;
            }
        }

        /// <summary>
        /// Null when no panel exists; otherwise the panel's current breakpoint location.
        /// </summary>
        public BreakpointLocation GetBreakpointContext()
        {
            if (EditorPanel != null)
                return EditorPanel.GetBreakpointContext();
            return null;
        }

        /// <summary>
        /// Asks the panel to refresh its breakpoint context; a no-op without a panel.
        /// </summary>
        public void UpdateBreakpointContext()
        {
            if (EditorPanel != null)
                EditorPanel.UpdateBreakpointContext();
        }

        /// <summary>
        /// Null when no panel exists.
        /// </summary>
        public IEditorContext EditorContext
        {
            get
            {
                if (EditorPanel != null)
                    return EditorPanel.EditorContext;
                return null;
            }
        }

        public void UpdateEditorContext()
        {
            if (EditorPanel != null)
                EditorPanel.UpdateEditorContext();
        }


        /// <summary>
        /// Plain storage set by the owner of this control; nothing in this class reads it.
        /// </summary>
        public SfcLevelTwoEditorParams LevelTwoEditorParams
        {
            get;
            set;
        }
        
        /// <summary>
        /// Resolves the best symbol via GetSymbol, then asks ProgrammingModel to turn it into a
        /// help key.
        /// </summary>
        public String HelpKey
        {
            get
            {
                var symbol = GetSymbol();
                var helpKey = ProgrammingModel.PrintHelpKeyForIEC(symbol);
                return helpKey;
            }
        }

        /// <summary>
        /// The first non-empty of type name, symbol name and selected text wins, upper-cased with
        /// the invariant culture. For example, an empty type name and a symbol name "motor1" yield
        /// "MOTOR1". If all three are empty, the language symbol of the program's tree node is
        /// returned as is, without upper-casing.
        /// </summary>
        public String GetSymbol()
        {
            var typeName = GetTypeName();
            if (!String.IsNullOrEmpty(typeName)) return typeName.ToUpperInvariant();
            var symbolName = GetSymbolName();
            if (!String.IsNullOrEmpty(symbolName)) return symbolName.ToUpperInvariant();
            var symText = GetSelText();
            if (!String.IsNullOrEmpty(symText)) return symText.ToUpperInvariant();
            var treeNodeIndependentLanguageSymbol = ProgramTreeNodeModel.GetLanguageSymbol(ProgramModel);
            return treeNodeIndependentLanguageSymbol;
        }

        /// <summary>
        /// Returns an empty string without an inner editor, which makes GetSymbol fall through to
        /// the next source.
        /// </summary>
        public String GetTypeName()
        {
            if (InnerEditor == null) return String.Empty;
            return InnerEditor.GetTypeName();
        }

        /// <summary>
        /// Returns an empty string without an inner editor, which makes GetSymbol fall through to
        /// the next source.
        /// </summary>
        public String GetSymbolName()
        {
            if (InnerEditor == null) return String.Empty;
            return InnerEditor.GetSymbolName();
        }

        /// <summary>
        /// Returns an empty string without an inner editor, which leads GetSymbol to its tree-node
        /// fallback.
        /// </summary>
        public String GetSelText()
        {
            if (InnerEditor == null) return String.Empty;
            return InnerEditor.GetSelText();
        }

        /// <summary>
        /// needBuildInfo is passed straight to the panel; the result is an empty string when there
        /// is no panel.
        /// </summary>
        public String GetSymbolInfo(Boolean needBuildInfo = false)
        {
            if (EditorPanel != null)
                return EditorPanel.GetSymbolInfo(needBuildInfo);
            return String.Empty;
        }

        /// <summary>
        /// Null when no panel exists.
        /// </summary>
        public FBItem GetFBItem()
        {
            if (EditorPanel != null)
                return EditorPanel.GetFBItem();
            return null;
        }

        #region Components

        /// <summary>
        /// Container for designer components; it is disposed in Dispose only when disposing and not
        /// null.
        /// </summary>
        private IContainer components;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(LdEditor));
            this.toolStrip = new ToolStrip();
            this.buttonInsertContactBefore = new ToolStripButton();
            this.buttonInsertContactAfter = new ToolStripButton();
            this.buttonInsertContactParallel = new ToolStripButton();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.buttonInsertHorz = new ToolStripButton();
            this.buttonSwapItemStyle = new ToolStripButton();
            this.toolStripSeparator2 = new ToolStripSeparator();
            this.buttonInsertFBBefore = new ToolStripButton();
            this.buttonInsertFBAfter = new ToolStripButton();
            this.buttonInsertFBParallel = new ToolStripButton();
            this.toolStripSeparator3 = new ToolStripSeparator();
            this.buttonInsertJump = new ToolStripButton();
            this.buttonInsertCoil = new ToolStripButton();
            this.toolStripSeparator4 = new ToolStripSeparator();
            this.buttonInsertRung = new ToolStripButton();
            this.buttonInsertComment = new ToolStripButton();
            this.toolStripSeparator5 = new ToolStripSeparator();
            this.buttonAlignCoils = new ToolStripButton();
            this.toolStripSeparator6 = new ToolStripSeparator();
            this.buttonCut = new ToolStripButton();
            this.buttonCopy = new ToolStripButton();
            this.buttonPaste = new ToolStripButton();
            this.buttonSelectAll = new ToolStripButton();
            this.buttonDeleteSelection = new ToolStripButton();
            this.toolStripSeparator7 = new ToolStripSeparator();
            this.buttonUndo = new ToolStripButton();
            this.buttonRedo = new ToolStripButton();
            this.toolStripSeparator8 = new ToolStripSeparator();
            this.splitter = new Splitter();
            this.panel = new Panel();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip
            // 
            this.toolStrip.Dock = DockStyle.Left;
            this.toolStrip.ForeColor = Color.MidnightBlue;
            this.toolStrip.GripStyle = ToolStripGripStyle.Hidden;
            this.toolStrip.BackColor = Color.LightGray;
            this.toolStrip.Items.AddRange(new ToolStripItem[] {
            this.buttonInsertContactBefore,
            this.buttonInsertContactAfter,
            this.buttonInsertContactParallel,
            this.toolStripSeparator1,
            this.buttonInsertHorz,
            this.buttonSwapItemStyle,
            this.toolStripSeparator2,
            this.buttonInsertFBBefore,
            this.buttonInsertFBAfter,
            this.buttonInsertFBParallel,
            this.toolStripSeparator3,
            this.buttonInsertJump,
            this.buttonInsertCoil,
            this.toolStripSeparator4,
            this.buttonInsertRung,
            this.buttonInsertComment,
            this.toolStripSeparator5,
            this.buttonAlignCoils,
            this.toolStripSeparator6,
            this.buttonCut,
            this.buttonCopy,
            this.buttonPaste,
            this.buttonSelectAll,
            this.buttonDeleteSelection,
            this.toolStripSeparator7,
            this.buttonUndo,
            this.buttonRedo,
            this.toolStripSeparator8});
            this.toolStrip.Location = new Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.ShowItemToolTips = true;
            this.toolStrip.Size = new Size(32, 640);
            this.toolStrip.TabIndex = 0;
            // 
            // buttonInsertContactBefore
            // 
            this.buttonInsertContactBefore.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.buttonInsertContactBefore.Image = ((Image)(resources.GetObject("buttonInsertContactBefore.Image")));
            this.buttonInsertContactBefore.ImageTransparentColor = Color.Magenta;
            this.buttonInsertContactBefore.Name = "buttonInsertContactBefore";
            this.buttonInsertContactBefore.Size = new Size(29, 20);
            this.buttonInsertContactBefore.Text = "Insert Contact Before";
            this.buttonInsertContactBefore.Click += InsertContactBeforeClick;
            // 
            // buttonInsertContactAfter
            // 
            this.buttonInsertContactAfter.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.buttonInsertContactAfter.Image = ((Image)(resources.GetObject("buttonInsertContactAfter.Image")));
            this.buttonInsertContactAfter.ImageTransparentColor = Color.Magenta;
            this.buttonInsertContactAfter.Name = "buttonInsertContactAfter";
            this.buttonInsertContactAfter.Size = new Size(29, 20);
            this.buttonInsertContactAfter.Text = "Insert Contact After";
            this.buttonInsertContactAfter.Click += InsertContactAfterClick;
            // 
            // buttonInsertContactParallel
            // 
            this.buttonInsertContactParallel.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.buttonInsertContactParallel.Image = ((Image)(resources.GetObject("buttonInsertContactParallel.Image")));
            this.buttonInsertContactParallel.ImageTransparentColor = Color.Magenta;
            this.buttonInsertContactParallel.Name = "buttonInsertContactParallel";
            this.buttonInsertContactParallel.Size = new Size(29, 20);
            this.buttonInsertContactParallel.Text = "Insert Contact Parallel";
            this.buttonInsertContactParallel.Click += InsertContactParallelClick;
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new Size(29, 6);
            // 
            // buttonInsertHorz
            // 
            this.buttonInsertHorz.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.buttonInsertHorz.Image = ((Image)(resources.GetObject("buttonInsertHorz.Image")));
            this.buttonInsertHorz.ImageTransparentColor = Color.Magenta;
            this.buttonInsertHorz.Name = "buttonInsertHorz";
            this.buttonInsertHorz.Size = new Size(29, 20);
            this.buttonInsertHorz.Text = "Insert Horizontal Line";
            this.buttonInsertHorz.Click += InsertHorzClick;
            // 
            // buttonSwapItemStyle
            // 
            this.buttonSwapItemStyle.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.buttonSwapItemStyle.Image = ((Image)(resources.GetObject("buttonSwapItemStyle.Image")));
            this.buttonSwapItemStyle.ImageTransparentColor = Color.Magenta;
            this.buttonSwapItemStyle.Name = "buttonSwapItemStyle";
            this.buttonSwapItemStyle.Size = new Size(29, 20);
            this.buttonSwapItemStyle.Text = "Swap Item Style";
            this.buttonSwapItemStyle.Click += SwapItemStyleClick;
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new Size(29, 6);
            // 
            // buttonInsertFBBefore
            // 
            this.buttonInsertFBBefore.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.buttonInsertFBBefore.Image = ((Image)(resources.GetObject("buttonInsertFBBefore.Image")));
            this.buttonInsertFBBefore.ImageTransparentColor = Color.Magenta;
            this.buttonInsertFBBefore.Name = "buttonInsertFBBefore";
            this.buttonInsertFBBefore.Size = new Size(29, 20);
            this.buttonInsertFBBefore.Text = "Insert FB Before";
            this.buttonInsertFBBefore.Click += InsertFBBeforeClick;
            // 
            // buttonInsertFBAfter
            // 
            this.buttonInsertFBAfter.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.buttonInsertFBAfter.Image = ((Image)(resources.GetObject("buttonInsertFBAfter.Image")));
            this.buttonInsertFBAfter.ImageTransparentColor = Color.Magenta;
            this.buttonInsertFBAfter.Name = "buttonInsertFBAfter";
            this.buttonInsertFBAfter.Size = new Size(29, 20);
            this.buttonInsertFBAfter.Text = "Insert FB After";
            this.buttonInsertFBAfter.Click += InsertFBAfterClick;
            // 
            // buttonInsertFBParallel
            // 
            this.buttonInsertFBParallel.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.buttonInsertFBParallel.Image = ((Image)(resources.GetObject("buttonInsertFBParallel.Image")));
            this.buttonInsertFBParallel.ImageTransparentColor = Color.Magenta;
            this.buttonInsertFBParallel.Name = "buttonInsertFBParallel";
            this.buttonInsertFBParallel.Size = new Size(29, 20);
            this.buttonInsertFBParallel.Text = "Insert FB Parallel";
            this.buttonInsertFBParallel.Click += InsertFBParallelClick;
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new Size(29, 6);
            // 
            // buttonInsertJump
            // 
            this.buttonInsertJump.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.buttonInsertJump.Image = ((Image)(resources.GetObject("buttonInsertJump.Image")));
            this.buttonInsertJump.ImageTransparentColor = Color.Magenta;
            this.buttonInsertJump.Name = "buttonInsertJump";
            this.buttonInsertJump.Size = new Size(29, 20);
            this.buttonInsertJump.Text = "Insert Jump";
            this.buttonInsertJump.Click += InsertJumpClick;
            // 
            // buttonInsertCoil
            // 
            this.buttonInsertCoil.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.buttonInsertCoil.Image = ((Image)(resources.GetObject("buttonInsertCoil.Image")));
            this.buttonInsertCoil.ImageTransparentColor = Color.Magenta;
            this.buttonInsertCoil.Name = "buttonInsertCoil";
            this.buttonInsertCoil.Size = new Size(29, 20);
            this.buttonInsertCoil.Text = "Insert Coil";
            this.buttonInsertCoil.Click += InsertCoilClick;
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new Size(29, 6);
            // 
            // buttonInsertRung
            // 
            this.buttonInsertRung.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.buttonInsertRung.Image = ((Image)(resources.GetObject("buttonInsertRung.Image")));
            this.buttonInsertRung.ImageTransparentColor = Color.Magenta;
            this.buttonInsertRung.Name = "buttonInsertRung";
            this.buttonInsertRung.Size = new Size(29, 20);
            this.buttonInsertRung.Text = "Insert Rung";
            this.buttonInsertRung.Click += InsertRungClick;
            // 
            // buttonInsertComment
            // 
            this.buttonInsertComment.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.buttonInsertComment.Image = ((Image)(resources.GetObject("buttonInsertComment.Image")));
            this.buttonInsertComment.ImageTransparentColor = Color.Magenta;
            this.buttonInsertComment.Name = "buttonInsertComment";
            this.buttonInsertComment.Size = new Size(29, 20);
            this.buttonInsertComment.Text = "Insert Comment Line";
            this.buttonInsertComment.Click += InsertCommentClick;
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new Size(29, 6);
            // 
            // buttonAlignCoils
            // 
            this.buttonAlignCoils.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.buttonAlignCoils.Image = ((Image)(resources.GetObject("buttonAlignCoils.Image")));
            this.buttonAlignCoils.ImageTransparentColor = Color.Magenta;
            this.buttonAlignCoils.Name = "buttonAlignCoils";
            this.buttonAlignCoils.Size = new Size(29, 20);
            this.buttonAlignCoils.Text = "Align Coils";
            this.buttonAlignCoils.Click += AlignCoilsClick;
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new Size(29, 6);
            // 
            // buttonCut
            // 
            this.buttonCut.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.buttonCut.Image = ((Image)(resources.GetObject("buttonCut.Image")));
            this.buttonCut.ImageTransparentColor = Color.Magenta;
            this.buttonCut.Name = "buttonCut";
            this.buttonCut.Size = new Size(29, 20);
            this.buttonCut.Text = "Cut";
            this.buttonCut.Click += CutClick;
            // 
            // buttonCopy
            // 
            this.buttonCopy.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.buttonCopy.Image = ((Image)(resources.GetObject("buttonCopy.Image")));
            this.buttonCopy.ImageTransparentColor = Color.Magenta;
            this.buttonCopy.Name = "buttonCopy";
            this.buttonCopy.Size = new Size(29, 20);
            this.buttonCopy.Text = "Copy";
            this.buttonCopy.Click += CopyClick;
            // 
            // buttonPaste
            // 
            this.buttonPaste.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.buttonPaste.Image = ((Image)(resources.GetObject("buttonPaste.Image")));
            this.buttonPaste.ImageTransparentColor = Color.Magenta;
            this.buttonPaste.Name = "buttonPaste";
            this.buttonPaste.Size = new Size(29, 20);
            this.buttonPaste.Text = "Paste";
            this.buttonPaste.Click += PasteClick;
            // 
            // buttonSelectAll
            // 
            this.buttonSelectAll.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.buttonSelectAll.Image = ((Image)(resources.GetObject("buttonSelectAll.Image")));
            this.buttonSelectAll.ImageTransparentColor = Color.Magenta;
            this.buttonSelectAll.Name = "buttonSelectAll";
            this.buttonSelectAll.Size = new Size(29, 20);
            this.buttonSelectAll.Text = "Select All";
            this.buttonSelectAll.Click += SelectAllClick;
            // 
            // buttonDeleteSelection
            // 
            this.buttonDeleteSelection.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.buttonDeleteSelection.Image = ((Image)(resources.GetObject("buttonDeleteSelection.Image")));
            this.buttonDeleteSelection.ImageTransparentColor = Color.Magenta;
            this.buttonDeleteSelection.Name = "buttonDeleteSelection";
            this.buttonDeleteSelection.Size = new Size(29, 20);
            this.buttonDeleteSelection.Text = "Delete Selection";
            this.buttonDeleteSelection.Click += CutClick;
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new Size(29, 6);
            // 
            // buttonUndo
            // 
            this.buttonUndo.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.buttonUndo.Image = ((Image)(resources.GetObject("buttonUndo.Image")));
            this.buttonUndo.ImageTransparentColor = Color.Magenta;
            this.buttonUndo.Name = "buttonUndo";
            this.buttonUndo.Size = new Size(29, 20);
            this.buttonUndo.Text = "Undo";
            this.buttonUndo.Click += UndoClick;
            // 
            // buttonRedo
            // 
            this.buttonRedo.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.buttonRedo.Image = ((Image)(resources.GetObject("buttonRedo.Image")));
            this.buttonRedo.ImageTransparentColor = Color.Magenta;
            this.buttonRedo.Name = "buttonRedo";
            this.buttonRedo.Size = new Size(29, 20);
            this.buttonRedo.Text = "Redo";
            this.buttonRedo.Click += RedoClick;
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            this.toolStripSeparator8.Size = new Size(29, 6);
            // 
            // splitter
            // 
            this.splitter.Location = new Point(32, 0);
            this.splitter.Name = "splitter";
            this.splitter.Size = new Size(3, 640);
            this.splitter.TabIndex = 1;
            this.splitter.TabStop = false;
            this.splitter.Visible = false;
            // 
            // panel
            // 
            this.panel.Dock = DockStyle.Fill;
            this.panel.Location = new Point(35, 0);
            this.panel.Name = "panel";
            this.panel.Size = new Size(605, 640);
            this.panel.TabIndex = 2;
            // 
            // LdEditor
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.panel);
            this.Controls.Add(this.splitter);
            this.Controls.Add(this.toolStrip);
            this.Name = "LdEditor";
            this.Size = new Size(640, 640);
            this.BorderStyle = BorderStyle.FixedSingle;
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        #region Controls
        /// <summary>
        /// Docked to the left, 32 pixels wide, holding the command buttons in groups split by
        /// separators.
        /// </summary>
        private ToolStrip toolStrip;
        /// <summary>
        /// Sits between the toolbar and the panel but starts hidden, so it takes no part in the
        /// visible layout.
        /// </summary>
        private Splitter splitter;
        /// <summary>
        /// Added to Controls before the splitter and toolbar, so docking places the toolbar on the
        /// left first and this panel fills what remains; it is the parent of EditorPanel.
        /// </summary>
        private Panel panel;
        private ToolStripButton buttonInsertContactBefore;
        private ToolStripButton buttonInsertContactAfter;
        private ToolStripButton buttonInsertContactParallel;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton buttonInsertHorz;
        private ToolStripButton buttonSwapItemStyle;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton buttonInsertFBBefore;
        private ToolStripButton buttonInsertFBAfter;
        private ToolStripButton buttonInsertFBParallel;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripButton buttonInsertJump;
        private ToolStripButton buttonInsertCoil;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripButton buttonInsertRung;
        private ToolStripButton buttonInsertComment;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripButton buttonAlignCoils;
        private ToolStripSeparator toolStripSeparator6;
        private ToolStripButton buttonCut;
        private ToolStripButton buttonCopy;
        private ToolStripButton buttonPaste;
        private ToolStripButton buttonSelectAll;
        private ToolStripButton buttonDeleteSelection;
        private ToolStripSeparator toolStripSeparator7;
        private ToolStripButton buttonUndo;
        private ToolStripButton buttonRedo;
        private ToolStripSeparator toolStripSeparator8;

        #endregion
        #endregion
    }
}
