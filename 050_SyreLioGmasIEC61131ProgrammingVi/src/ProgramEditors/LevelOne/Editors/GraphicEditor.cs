/*
 * Hosts a graphic editing panel beside a vertical toolbar and turns each toolbar click into a
 * command on the panel's inner Edit object. After every command, and whenever the panel reports a
 * selection change or a modification, PrepareUI asks that Edit object what is allowed now and sets
 * each button's enabled and checked state. The editor-facing methods (open, save, close,
 * debugging, errors, breakpoints, properties) pass straight through to the panel, and each first
 * returns quietly if the panel no longer exists. The model properties form a chain, InnerModel to
 * GraphicModel to ProjectModel to IsApplicationRun, where each link falls back to null, false, an
 * empty string or 0 when an earlier link is missing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SyreLio.Core.Model;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Panels;
using SyreLio.GmasIEC61131Programming.Wrappers.W5;

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Editors
{
    /// <summary>
    /// The hosted panel is reached through EditorPanel, and every member here checks it for null
    /// before use, so calls made after the panel is gone do nothing or return a default instead of
    /// failing.
    /// </summary>
    public class GraphicEditor : EditorControl<GraphicEditorPanel>, IBaseEditor, IDebuggingPresenter, IPOUEditor, IEditorContextProvider, IEditorContextOwner, IHelpService, IModifiableOwner
    {
        #region Members
        /// <summary>
        /// Lets PrepareUI be queued onto the control's own thread when it is called from another
        /// thread.
        /// </summary>
        public delegate void CrossThreadCallbackVoid();
        /// <summary>
        /// Passed to PrintHelpKeyForIEC in HelpKey to build the help key for this editor.
        /// </summary>
        public const string UsingGraphics = "USING_GRAPHICS";
        private IContainer components = null;
        private ToolStrip toolStrip;
        /// <summary>
        /// Placed between the toolbar and the panel but hidden, so the toolbar width cannot be
        /// dragged.
        /// </summary>
        private Splitter splitter;
        /// <summary>
        /// Fills the area to the right of the toolbar and is the only parent of EditorPanel.
        /// </summary>
        private Panel panel;
        private ToolStripButton buttonSelectionMode;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton buttonActivate;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton buttonPreviousItem;
        private ToolStripButton buttonNextItem;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripButton buttonLeftAlignment;
        private ToolStripButton buttonTopAlignment;
        private ToolStripButton buttonRightAlignment;
        private ToolStripButton buttonBottomAlignment;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripButton buttonMakeSameWidth;
        private ToolStripButton buttonMakeSameHeight;
        private ToolStripButton buttonMakeSameSize;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripButton buttonMoveToTop;
        private ToolStripButton buttonMoveToBottom;
        private ToolStripSeparator toolStripSeparator6;
        private ToolStripButton buttonBackColor;
        private ToolStripSeparator toolStripSeparator7;
        private ToolStripButton buttonCut;
        private ToolStripButton buttonCopy;
        private ToolStripButton buttonPaste;
        private ToolStripButton buttonSelectAll;
        /// <summary>
        /// Wired to CutClick and enabled by CanCut, so deleting a selection runs the same Cut
        /// command as the Cut button.
        /// </summary>
        private ToolStripButton buttonDeleteSelection;
        private ToolStripSeparator toolStripSeparator8;
        private ToolStripButton buttonUndo;
        private ToolStripButton buttonRedo;
        private ToolStripSeparator toolStripSeparator9;
        #endregion

        #region Constructor
        /// <summary>
        /// Default constructor for Graphic Editor
        /// </summary>
        public GraphicEditor()
        {
            //Initiate components
            InitializeComponent();
            //Initiate editor panel
            InitializeEditorPanel();
        }

        //Initiate Graphic Editor Panel
        private void InitializeEditorPanel()
        {
            //Initiate events
            EditorPanel.Load += OnEditorLoaded;
            // Together with Modified, this keeps the toolbar in step with changes made directly in
            // the panel, not only those made through these buttons.
            EditorPanel.SelectionChanged += OnSelectionChanged;
            EditorPanel.Modified += OnModified;
            //Add editor to panel
            panel.Controls.Add(EditorPanel);
        }
        #endregion

        #region IModifiableOwner
        /// <summary>
        /// Lets owners track unsaved changes through the panel itself rather than through this
        /// control.
        /// </summary>
        public IModifiable Modifiable
        {
            get
            {
                return EditorPanel;
            }
        }
        #endregion

        public void OnSelectionChanged(object sender, SelectEditorEventArgs args)
        {
            PrepareUI();
        }

        private void OnModified(object sender, EventArgs e)
        {
            PrepareUI();
        }

        private void OnEditorLoaded(object sender, EventArgs e)
        {
            // Unsubscribes first so that the debugging setup runs once, on the first Load only,
            // even if the panel raises Load again.
            EditorPanel.Load -= OnEditorLoaded;

            // Brings breakpoint display in line with whether the project application is already
            // running when the editor opens.
            EnableDebugging(IsApplicationRun);
        }

        /// <summary>
        /// Called from every click handler, from the panel's SelectionChanged and Modified events,
        /// and from EnableDebugging. Off the UI thread it queues itself with BeginInvoke and
        /// returns at once, so the button states are updated later, not before the call returns.
        /// When InnerEditor is null every button ends up disabled, and the two toggle buttons end
        /// up unchecked.
        /// </summary>
        public void PrepareUI()
        {
            if (InvokeRequired)
            {
                CrossThreadCallbackVoid callback = PrepareUI;
                BeginInvoke(callback);
                return;
            }

            // Selection mode is both a capability (Enabled) and a state (CheckState), which is why
            // the same mode is queried twice.
            buttonSelectionMode.Enabled = (InnerEditor != null) && (InnerEditor.CanCheck(Wrappers.W5.Edit.CheckMode.cmSelection));
            buttonSelectionMode.CheckState = (InnerEditor != null) && (InnerEditor.IsCheck(Wrappers.W5.Edit.CheckMode.cmSelection)) ? System.Windows.Forms.CheckState.Checked : System.Windows.Forms.CheckState.Unchecked;
            buttonActivate.Enabled = (InnerEditor != null) && (InnerEditor.CanActivate());
            buttonActivate.CheckState = (InnerEditor != null) && (InnerEditor.GetActivation()) ? System.Windows.Forms.CheckState.Checked : System.Windows.Forms.CheckState.Unchecked;
            // Previous and Next are enabled only while activation is off and CanAlign is false.
            // The alignment buttons need CanAlign to be true, so the navigation pair and the
            // alignment group are never enabled at the same time.
            buttonPreviousItem.Enabled = (InnerEditor != null) && (!InnerEditor.GetActivation()) && (!InnerEditor.CanAlign());
            buttonNextItem.Enabled = (InnerEditor != null) && (!InnerEditor.GetActivation()) && (!InnerEditor.CanAlign());
            buttonLeftAlignment.Enabled = (InnerEditor != null) && (InnerEditor.CanAlign());
            buttonTopAlignment.Enabled = (InnerEditor != null) && (InnerEditor.CanAlign());
            buttonRightAlignment.Enabled = (InnerEditor != null) && (InnerEditor.CanAlign());
            buttonBottomAlignment.Enabled = (InnerEditor != null) && (InnerEditor.CanAlign());
            // The width, height and size buttons share the single CanResize query, so they are
            // always enabled or disabled together.
            buttonMakeSameWidth.Enabled = (InnerEditor != null) && (InnerEditor.CanResize());
            buttonMakeSameHeight.Enabled = (InnerEditor != null) && (InnerEditor.CanResize());
            buttonMakeSameSize.Enabled = (InnerEditor != null) && (InnerEditor.CanResize());
            buttonMoveToTop.Enabled = (InnerEditor != null) && (InnerEditor.CanMoveTop());
            buttonMoveToBottom.Enabled = (InnerEditor != null) && (InnerEditor.CanMoveBottom());
            buttonBackColor.Enabled = (InnerEditor != null) && (InnerEditor.CanChangeBkColor());
            buttonCut.Enabled = (InnerEditor != null) && (InnerEditor.CanCut());
            buttonCopy.Enabled = (InnerEditor != null) && (InnerEditor.CanCopy());
            buttonPaste.Enabled = (InnerEditor != null) && (InnerEditor.CanPaste());
            buttonSelectAll.Enabled = (InnerEditor != null) && (InnerEditor.CanSelectAll());
            buttonDeleteSelection.Enabled = (InnerEditor != null) && (InnerEditor.CanCut());
            buttonUndo.Enabled = (InnerEditor != null) && (InnerEditor.CanUndo());
            buttonRedo.Enabled = (InnerEditor != null) && (InnerEditor.CanRedo());
        }

        #region Event Handlers
        private void OnSelectModeClick(object sender, EventArgs e)
        {
            // Only switches selection mode on. If it is already checked, or cannot be checked,
            // nothing happens, so clicking the button again never switches the mode off.
            if ((InnerEditor != null) && (!InnerEditor.IsCheck(Wrappers.W5.Edit.CheckMode.cmSelection)) && (InnerEditor.CanCheck(Wrappers.W5.Edit.CheckMode.cmSelection)))
                InnerEditor.Check(Wrappers.W5.Edit.CheckMode.cmSelection);
            //Update User interface
            PrepareUI();
        }

        private void OnActivateClick(object sender, EventArgs e)
        {
            // Flips the current activation state. PrepareUI then updates the checked state and the
            // Previous and Next buttons, which depend on it.
            if (InnerEditor != null)
                InnerEditor.SetActivation(!InnerEditor.GetActivation());
            //Update User interface
            PrepareUI();
        }

        private void OnPreviousItemClick(object sender, EventArgs e)
        {
            // Previous and Next send the same call and differ only in this flag value: 32u here
            // and 16u in OnNextItemClick.
            if (InnerEditor != null)
                InnerEditor.FindReplace("pas vide", "pas vide", 1, 32u, IntPtr.Zero);
            //Update User interface
            PrepareUI();
        }

        private void OnNextItemClick(object sender, EventArgs e)
        {
            if (InnerEditor != null)
                InnerEditor.FindReplace("pas vide", "pas vide", 1, 16u, IntPtr.Zero);
            //Update User interface
            PrepareUI();
        }

        private void OnLeftAlignmentClick(object sender, EventArgs e)
        {
            // The four alignment handlers pass a signed direction pair: left is (-1, 0), top is
            // (0, -1), right is (1, 0) and bottom is (0, 1).
            if (InnerEditor != null)
                InnerEditor.Align(-1, 0);
            //Update User interface
            PrepareUI();
        }

        private void OnTopAlignmentClick(object sender, EventArgs e)
        {
            if (InnerEditor != null)
                InnerEditor.Align(0, -1);
            //Update User interface
            PrepareUI();
        }

        private void OnRightAlignmentClick(object sender, EventArgs e)
        {
            if (InnerEditor != null)
                InnerEditor.Align(1, 0);
            //Update User interface
            PrepareUI();
        }

        private void OnBottomAlignmentClick(object sender, EventArgs e)
        {
            if (InnerEditor != null)
                InnerEditor.Align(0, 1);
            //Update User interface
            PrepareUI();
        }

        private void OnMakeSameWidthClick(object sender, EventArgs e)
        {
            // The three resize handlers pass the same pair of flags in different combinations:
            // width sends (false, true), height sends (true, false) and size sends (true, true).
            if (InnerEditor != null)
                InnerEditor.Resize(false, true);
            //Update User interface
            PrepareUI();
        }

        private void OnMakeSameHeightClick(object sender, EventArgs e)
        {
            if (InnerEditor != null)
                InnerEditor.Resize(true, false);
            //Update User interface
            PrepareUI();
        }

        private void OnMakeSameSizeClick(object sender, EventArgs e)
        {
            if (InnerEditor != null)
                InnerEditor.Resize(true, true);
            //Update User interface
            PrepareUI();
        }

        private void OnMoveToTopClick(object sender, EventArgs e)
        {
            if (InnerEditor != null)
                InnerEditor.MoveTop();
            //Update User interface
            PrepareUI();
        }

        private void OnMoveToBottomClick(object sender, EventArgs e)
        {
            if (InnerEditor != null)
                InnerEditor.MoveBottom();
            //Update User interface
            PrepareUI();
        }

        private void OnBackColorClick(object sender, EventArgs e)
        {
            if (InnerEditor != null)
                InnerEditor.ChangeBkColor();
            //Update User interface
            PrepareUI();
        }

        /// <summary>
        /// Shared by the Cut and Delete selection buttons.
        /// </summary>
        private void CutClick(object sender, EventArgs e)
        {
            if (InnerEditor != null)
                InnerEditor.Cut();
            //Update User interface
            PrepareUI();
        }

        private void CopyClick(object sender, EventArgs e)
        {
            if (InnerEditor != null)
                InnerEditor.Copy();
            //Update User interface
            PrepareUI();
        }

        private void PasteClick(object sender, EventArgs e)
        {
            if (InnerEditor != null)
                InnerEditor.Paste();
            //Update User interface
            PrepareUI();
        }

        private void UndoClick(object sender, EventArgs e)
        {
            if (InnerEditor != null)
                InnerEditor.Undo();
            //Update User interface
            PrepareUI();
        }

        private void RedoClick(object sender, EventArgs e)
        {
            if (InnerEditor != null)
                InnerEditor.Redo();
            //Update User interface
            PrepareUI();
        }

        private void SelectAllClick(object sender, EventArgs e)
        {
            if (InnerEditor != null)
                InnerEditor.SelectAll();
            //Update User interface
            PrepareUI();
        }
        #endregion

        #region Editor
        /// <summary>
        /// Loads the given project container into the panel. A later InnerModel read returns that
        /// container, and everything from GraphicModel onward depends on it.
        /// </summary>
        public void OpenProgram(IProjectContainer model)
        {
            //Panel does not exist anymore
            if (EditorPanel == null)
                return;
            //Open Program
            EditorPanel.OpenProgram(model);
        }

        /// <summary>
        /// Same as the single-argument overload, but also hands the extra text to the panel along
        /// with the model.
        /// </summary>
        public void OpenProgram(IProjectContainer model, string text)
        {
            //Panel does not exist anymore
            if (EditorPanel == null)
                return;
            //Open Program
            EditorPanel.OpenProgram(model,
            text);
        }

        public void SaveProgram()
        {
            //Panel does not exist anymore
            if (EditorPanel == null)
                return;
            //Save Program
            EditorPanel.SaveProgram();
        }

        /// <summary>
        /// Reads IsApplicationRun before the panel is closed, because that value comes from the
        /// model the panel still holds. While the application runs, debugging is switched off first
        /// and only then is the program closed.
        /// </summary>
        public void CloseProgram()
        {
            //Panel does not exist anymore
            if (EditorPanel == null)
                return;
            //On close program an edit control still exist and have the responsibility to close it
            //The edit main object need to be closed only
            if (IsApplicationRun)
            {
                EditorPanel.EnableDebugging(false);
            }
            //Close Program
            EditorPanel.CloseProgram();
        }

        /// <summary>
        /// Refreshes the toolbar after switching debugging mode, because the panel's edit
        /// capabilities can change with it. Nothing is refreshed if the panel is gone.
        /// </summary>
        public void EnableDebugging(bool enableDebug)
        {
            //Panel does not exist anymore
            if (EditorPanel == null)
                return;
            //Enable debugging (for breakpoints)
            EditorPanel.EnableDebugging(enableDebug);
            //Prepare UI
            PrepareUI();
        }

        public void SetProperties(string properties)
        {
            //Panel does not exist anymore
            if (EditorPanel == null)
                return;
            //Set Properties point to editor
            EditorPanel.SetProperties(properties);
        }

        public void ShowError(string error)
        {
            //Panel does not exist anymore
            if (EditorPanel == null)
                return;
            //Show Error
            EditorPanel.ShowError(error);
        }

        public void ShowBreakpoints()
        {
            //Panel does not exist anymore
            if (EditorPanel == null)
                return;
            //Show Breakpoints
            EditorPanel.ShowBreakpoints();
        }

        /// <summary>
        /// Returns false once the panel is gone, so a disposed editor never reports unsaved
        /// changes.
        /// </summary>
        public bool IsModified
        {
            get
            {
                //Panel does not exist anymore
                return (EditorPanel != null) ? EditorPanel.IsModified : false;
            }
        }

        public bool HasSelection
        {
            get
            {
                //Panel does not exist anymore
                return (EditorPanel != null) ? EditorPanel.HasSelection : false;
            }
        }

        /// <summary>
        /// Gives IntPtr.Zero rather than null when the panel is gone, because a window handle is a
        /// value type.
        /// </summary>
        public IntPtr InnerHWND
        {
            get
            {
                return (EditorPanel != null) ? EditorPanel.InnerHWND : IntPtr.Zero;
            }
        }

        /// <summary>
        /// Every toolbar handler and PrepareUI test this for null, so once the panel is gone they
        /// do nothing and leave every button disabled.
        /// </summary>
        public Wrappers.W5.Edit InnerEditor
        {
            get
            {
                return (EditorPanel != null) ? EditorPanel.InnerEditor : null;
            }
        }

        public IProjectContainer InnerModel
        {
            get
            {
                return (EditorPanel != null) ? EditorPanel.InnerModel : null;
            }
        }

        public ProgrammingModel ProgrammingModel
        {
            get
            {
                //Panel does not exist anymore
                return (EditorPanel != null) ? EditorPanel.ProgrammingModel : null;
            }
        }

        /// <summary>
        /// Is null whenever the opened container is not a GraphicModel, and every Graphic property
        /// below then returns its empty or zero fallback.
        /// </summary>
        public GraphicModel GraphicModel
        {
            get
            {
                return InnerModel as GraphicModel;
            }
        }

        public ProjectModel ProjectModel
        {
            get
            {
                return (GraphicModel != null) ? GraphicModel.Project : null;
            }
        }

        /// <summary>
        /// Is false whenever any link in the chain is missing. For example, with no program opened,
        /// InnerModel is null, so GraphicModel and ProjectModel are null and the result is false.
        /// </summary>
        public bool IsApplicationRun
        {
            get
            {
                //Check if application running
                return ((ProjectModel != null) && (ProjectModel.IsProjectApplicationRun));
            }
        }

        public string GraphicPath
        {
            get
            {
                //Check if existing
                return (GraphicModel != null) ? GraphicModel.Path : string.Empty;
            }
        }

        public string GraphicFolder
        {
            get
            {
                //Check if existing
                return (GraphicModel != null) ? GraphicModel.Folder : string.Empty;
            }
        }

        public string GraphicName
        {
            get
            {
                return (GraphicModel != null) ? GraphicModel.Name : string.Empty;
            }
        }

        public string GraphicNameWithoutExtension
        {
            get
            {
                return (GraphicModel != null) ? GraphicModel.NameWithoutExtension : string.Empty;
            }
        }

        /// <summary>
        /// Returns 0 when no graphic model is loaded, so callers cannot tell that case apart from a
        /// model whose GraphicID is itself 0.
        /// </summary>
        public uint GraphicID
        {
            get
            {
                return (GraphicModel != null) ? GraphicModel.GraphicID : 0;
            }
        }

        public IEditorContext EditorContext
        {
            get
            {
                //Panel does not exist anymore
                return (EditorPanel != null) ? EditorPanel.EditorContext : null;
            }
        }

        /// <summary>
        /// Does nothing when the panel is gone. Otherwise it asks the panel to rebuild the context
        /// that EditorContext returns.
        /// </summary>
        public void UpdateEditorContext()
        {
            //Panel does not exist anymore
            if (EditorPanel != null)
                EditorPanel.UpdateEditorContext();
        }

        /// <summary>
        /// Builds the help key from the UsingGraphics constant. The result does not depend on which
        /// graphic is open.
        /// </summary>
        public String HelpKey
        {
            get
            {
                return ProgrammingModel.PrintHelpKeyForIEC(GraphicEditor.UsingGraphics);
            }
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Releases the components container when disposing, then lets the base class release the
        /// child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Wizards Generated Code
        /// <summary>
        /// Builds the toolbar docked on the left, with items listed top to bottom in the order
        /// given to AddRange, and wires each button's Click to its handler. Layout is suspended
        /// while the controls are set up and resumed at the end. Controls are added as panel,
        /// splitter, then toolbar, and WinForms docks in reverse order of addition. The toolbar
        /// therefore takes the left edge first, and the Fill panel takes whatever space is left.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GraphicEditor));
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.buttonSelectionMode = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.buttonActivate = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.buttonPreviousItem = new System.Windows.Forms.ToolStripButton();
            this.buttonNextItem = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.buttonLeftAlignment = new System.Windows.Forms.ToolStripButton();
            this.buttonTopAlignment = new System.Windows.Forms.ToolStripButton();
            this.buttonRightAlignment = new System.Windows.Forms.ToolStripButton();
            this.buttonBottomAlignment = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.buttonMakeSameWidth = new System.Windows.Forms.ToolStripButton();
            this.buttonMakeSameHeight = new System.Windows.Forms.ToolStripButton();
            this.buttonMakeSameSize = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.buttonMoveToTop = new System.Windows.Forms.ToolStripButton();
            this.buttonMoveToBottom = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.buttonBackColor = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.buttonCut = new System.Windows.Forms.ToolStripButton();
            this.buttonCopy = new System.Windows.Forms.ToolStripButton();
            this.buttonPaste = new System.Windows.Forms.ToolStripButton();
            this.buttonSelectAll = new System.Windows.Forms.ToolStripButton();
            this.buttonDeleteSelection = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.buttonUndo = new System.Windows.Forms.ToolStripButton();
            this.buttonRedo = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
            this.splitter = new System.Windows.Forms.Splitter();
            this.panel = new System.Windows.Forms.Panel();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip
            // 
            this.toolStrip.Dock = System.Windows.Forms.DockStyle.Left;
            this.toolStrip.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.toolStrip.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.buttonSelectionMode,
            this.toolStripSeparator1,
            this.buttonActivate,
            this.toolStripSeparator2,
            this.buttonPreviousItem,
            this.buttonNextItem,
            this.toolStripSeparator3,
            this.buttonLeftAlignment,
            this.buttonTopAlignment,
            this.buttonRightAlignment,
            this.buttonBottomAlignment,
            this.toolStripSeparator4,
            this.buttonMakeSameWidth,
            this.buttonMakeSameHeight,
            this.buttonMakeSameSize,
            this.toolStripSeparator5,
            this.buttonMoveToTop,
            this.buttonMoveToBottom,
            this.toolStripSeparator6,
            this.buttonBackColor,
            this.toolStripSeparator7,
            this.buttonCut,
            this.buttonCopy,
            this.buttonPaste,
            this.buttonSelectAll,
            this.buttonDeleteSelection,
            this.toolStripSeparator8,
            this.buttonUndo,
            this.buttonRedo,
            this.toolStripSeparator9});
            this.toolStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.VerticalStackWithOverflow;
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.BackColor = System.Drawing.Color.LightGray;
            this.toolStrip.ShowItemToolTips = true;
            this.toolStrip.Size = new System.Drawing.Size(32, 600);
            this.toolStrip.TabIndex = 0;
            this.toolStrip.Text = "toolStripEx1";
            // 
            // buttonSelectionMode
            // 
            this.buttonSelectionMode.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonSelectionMode.Image = ((System.Drawing.Image)(resources.GetObject("buttonSelectionMode.Image")));
            this.buttonSelectionMode.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonSelectionMode.Name = "buttonSelectionMode";
            this.buttonSelectionMode.Size = new System.Drawing.Size(29, 20);
            this.buttonSelectionMode.Text = "Selection";
            this.buttonSelectionMode.Click += new System.EventHandler(this.OnSelectModeClick);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(29, 6);
            // 
            // buttonActivate
            // 
            this.buttonActivate.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonActivate.Image = ((System.Drawing.Image)(resources.GetObject("buttonActivate.Image")));
            this.buttonActivate.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonActivate.Name = "buttonActivate";
            this.buttonActivate.Size = new System.Drawing.Size(29, 20);
            this.buttonActivate.Text = "Activate/Deactivate";
            this.buttonActivate.Click += new System.EventHandler(this.OnActivateClick);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(29, 6);
            // 
            // buttonPreviousItem
            // 
            this.buttonPreviousItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonPreviousItem.Image = ((System.Drawing.Image)(resources.GetObject("buttonPreviousItem.Image")));
            this.buttonPreviousItem.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonPreviousItem.Name = "buttonPreviousItem";
            this.buttonPreviousItem.Size = new System.Drawing.Size(29, 20);
            this.buttonPreviousItem.Text = "Select Previous Item";
            this.buttonPreviousItem.Click += new System.EventHandler(this.OnPreviousItemClick);
            // 
            // buttonNextItem
            // 
            this.buttonNextItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonNextItem.Image = ((System.Drawing.Image)(resources.GetObject("buttonNextItem.Image")));
            this.buttonNextItem.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonNextItem.Name = "buttonNextItem";
            this.buttonNextItem.Size = new System.Drawing.Size(29, 20);
            this.buttonNextItem.Text = "Select Next Item";
            this.buttonNextItem.Click += new System.EventHandler(this.OnNextItemClick);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(29, 6);
            // 
            // buttonLeftAlignment
            // 
            this.buttonLeftAlignment.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonLeftAlignment.Image = ((System.Drawing.Image)(resources.GetObject("buttonLeftAlignment.Image")));
            this.buttonLeftAlignment.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonLeftAlignment.Name = "buttonLeftAlignment";
            this.buttonLeftAlignment.Size = new System.Drawing.Size(29, 20);
            this.buttonLeftAlignment.Text = "Left Alignment";
            this.buttonLeftAlignment.Click += new System.EventHandler(this.OnLeftAlignmentClick);
            // 
            // buttonTopAlignment
            // 
            this.buttonTopAlignment.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonTopAlignment.Image = ((System.Drawing.Image)(resources.GetObject("buttonTopAlignment.Image")));
            this.buttonTopAlignment.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonTopAlignment.Name = "buttonTopAlignment";
            this.buttonTopAlignment.Size = new System.Drawing.Size(29, 20);
            this.buttonTopAlignment.Text = "Top Alignment";
            this.buttonTopAlignment.Click += new System.EventHandler(this.OnTopAlignmentClick);
            // 
            // buttonRightAlignment
            // 
            this.buttonRightAlignment.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonRightAlignment.Image = ((System.Drawing.Image)(resources.GetObject("buttonRightAlignment.Image")));
            this.buttonRightAlignment.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonRightAlignment.Name = "buttonRightAlignment";
            this.buttonRightAlignment.Size = new System.Drawing.Size(29, 20);
            this.buttonRightAlignment.Text = "Right Alignment";
            this.buttonRightAlignment.Click += new System.EventHandler(this.OnRightAlignmentClick);
            // 
            // buttonBottomAlignment
            // 
            this.buttonBottomAlignment.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonBottomAlignment.Image = ((System.Drawing.Image)(resources.GetObject("buttonBottomAlignment.Image")));
            this.buttonBottomAlignment.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonBottomAlignment.Name = "buttonBottomAlignment";
            this.buttonBottomAlignment.Size = new System.Drawing.Size(29, 20);
            this.buttonBottomAlignment.Text = "Bottom Alignment";
            this.buttonBottomAlignment.Click += new System.EventHandler(this.OnBottomAlignmentClick);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(29, 6);
            // 
            // buttonMakeSameWidth
            // 
            this.buttonMakeSameWidth.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonMakeSameWidth.Image = ((System.Drawing.Image)(resources.GetObject("buttonMakeSameWidth.Image")));
            this.buttonMakeSameWidth.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonMakeSameWidth.Name = "buttonMakeSameWidth";
            this.buttonMakeSameWidth.Size = new System.Drawing.Size(29, 20);
            this.buttonMakeSameWidth.Text = "Make Same Width";
            this.buttonMakeSameWidth.Click += new System.EventHandler(this.OnMakeSameWidthClick);
            // 
            // buttonMakeSameHeight
            // 
            this.buttonMakeSameHeight.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonMakeSameHeight.Image = ((System.Drawing.Image)(resources.GetObject("buttonMakeSameHeight.Image")));
            this.buttonMakeSameHeight.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonMakeSameHeight.Name = "buttonMakeSameHeight";
            this.buttonMakeSameHeight.Size = new System.Drawing.Size(29, 20);
            this.buttonMakeSameHeight.Text = "Make Same Height";
            this.buttonMakeSameHeight.Click += new System.EventHandler(this.OnMakeSameHeightClick);
            // 
            // buttonMakeSameSize
            // 
            this.buttonMakeSameSize.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonMakeSameSize.Image = ((System.Drawing.Image)(resources.GetObject("buttonMakeSameSize.Image")));
            this.buttonMakeSameSize.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonMakeSameSize.Name = "buttonMakeSameSize";
            this.buttonMakeSameSize.Size = new System.Drawing.Size(29, 20);
            this.buttonMakeSameSize.Text = "Make Same Size";
            this.buttonMakeSameSize.Click += new System.EventHandler(this.OnMakeSameSizeClick);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(29, 6);
            // 
            // buttonMoveToTop
            // 
            this.buttonMoveToTop.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonMoveToTop.Image = ((System.Drawing.Image)(resources.GetObject("buttonMoveToTop.Image")));
            this.buttonMoveToTop.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonMoveToTop.Name = "buttonMoveToTop";
            this.buttonMoveToTop.Size = new System.Drawing.Size(29, 20);
            this.buttonMoveToTop.Text = "Move to Top";
            this.buttonMoveToTop.Click += new System.EventHandler(this.OnMoveToTopClick);
            // 
            // buttonMoveToBottom
            // 
            this.buttonMoveToBottom.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonMoveToBottom.Image = ((System.Drawing.Image)(resources.GetObject("buttonMoveToBottom.Image")));
            this.buttonMoveToBottom.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonMoveToBottom.Name = "buttonMoveToBottom";
            this.buttonMoveToBottom.Size = new System.Drawing.Size(29, 20);
            this.buttonMoveToBottom.Text = "Move to Bottom";
            this.buttonMoveToBottom.Click += new System.EventHandler(this.OnMoveToBottomClick);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(29, 6);
            // 
            // buttonBackColor
            // 
            this.buttonBackColor.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonBackColor.Image = ((System.Drawing.Image)(resources.GetObject("buttonBackColor.Image")));
            this.buttonBackColor.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonBackColor.Name = "buttonBackColor";
            this.buttonBackColor.Size = new System.Drawing.Size(29, 20);
            this.buttonBackColor.Text = "Back Color";
            this.buttonBackColor.Click += new System.EventHandler(this.OnBackColorClick);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(29, 6);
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
            this.buttonSelectAll.Text = "Select all";
            this.buttonSelectAll.Click += new System.EventHandler(this.SelectAllClick);
            // 
            // buttonDeleteSelection
            // 
            this.buttonDeleteSelection.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonDeleteSelection.Image = ((System.Drawing.Image)(resources.GetObject("buttonDeleteSelection.Image")));
            this.buttonDeleteSelection.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonDeleteSelection.Name = "buttonDeleteSelection";
            this.buttonDeleteSelection.Size = new System.Drawing.Size(29, 20);
            this.buttonDeleteSelection.Text = "Delete selection";
            this.buttonDeleteSelection.Click += new System.EventHandler(this.CutClick);
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            this.toolStripSeparator8.Size = new System.Drawing.Size(29, 6);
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
            // toolStripSeparator9
            // 
            this.toolStripSeparator9.Name = "toolStripSeparator9";
            this.toolStripSeparator9.Size = new System.Drawing.Size(29, 6);
            // 
            // splitter
            // 
            this.splitter.Location = new System.Drawing.Point(32, 0);
            this.splitter.Name = "splitter";
            this.splitter.Size = new System.Drawing.Size(3, 600);
            this.splitter.TabIndex = 1;
            this.splitter.TabStop = false;
            this.splitter.Visible = false;
            // 
            // panel
            // 
            this.panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel.Location = new System.Drawing.Point(35, 0);
            this.panel.Name = "panel";
            this.panel.Size = new System.Drawing.Size(765, 600);
            this.panel.TabIndex = 2;
            // 
            // GraphicEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel);
            this.Controls.Add(this.splitter);
            this.Controls.Add(this.toolStrip);
            this.Name = "GraphicEditor";
            this.Size = new System.Drawing.Size(800, 600);
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
