/*
 * Hosts the function block diagram editor panel beside a vertical toolbar of placement-mode
 * buttons and edit commands, and forwards the editor's public operations to that panel. The
 * constructor builds the toolbar and the host panel first, and then docks the inherited
 * EditorPanel inside it. Each toolbar click either switches the drawing mode through SetMode or
 * runs a command on InnerEditor, and then calls ShowMode. ShowMode re-reads the panel's
 * CanCheck/IsCheck answers and the inner editor's Can* answers to set each button's enabled and
 * checked state. Nearly every other member is a null-guarded pass-through to EditorPanel,
 * returning null, zero, false or an empty string when there is no panel. The help members build a
 * help key from whatever symbol the editor currently points at.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Panels;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.ViewModel.Tree;
using SyreLio.Core.Model;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelTwo;
using SyreLio.GmasIEC61131Programming.Wrappers.W5;


namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Editors
{
    /// <summary>
    /// Implements Fbd Editor.
    /// </summary>
    public class FbdEditor : EditorControl<FbdEditorPanel>, IBaseEditor, IDebuggingPresenter, IPOUEditor, IBreakpointContextProvider, IEditorContextProvider, IEditorContextOwner, IHelpService, IModifiableOwner, ISfcLevelTwoEditorParamsOwner
    {
        #region Fields.

        /// <summary>
        /// Designer container; Dispose disposes it only when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Left-docked toolbar holding every mode and command button in a vertical stack; its items
        /// are created and ordered in InitializeComponent.
        /// </summary>
        private ToolStrip toolStripPanel;
        /// <summary>
        /// Sits between the toolbar and the host panel but is created hidden, so it plays no part
        /// in resizing.
        /// </summary>
        private Splitter splitter;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton toolStripButtonCut;
        private ToolStripButton toolStripButtonCopy;
        private ToolStripButton toolStripButtonPaste;
        private ToolStripButton toolStripButtonSelectAll;
        private ToolStripButton toolStripButtonDeleteSelected;
        private ToolStripButton toolStripButtonSelectionMode;
        private ToolStripButton toolStripButtonAddFBMode;
        private ToolStripButton toolStripButtonAddVarMode;
        private ToolStripButton toolStripButtonAddCommentMode;
        private ToolStripButton toolStripButtonAddArcMode;
        private ToolStripButton toolStripButtonAddCornerMode;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripButton toolStripButtonAddBreakMode;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripButton toolStripButtonAddLabelMode;
        private ToolStripButton toolStripButtonAddJumpMode;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripButton toolStripButtonAddLeftRailMode;
        private ToolStripButton toolStripButtonAddContactMode;
        private ToolStripButton toolStripButtonAddOrMode;
        private ToolStripButton toolStripButtonAddCoilMode;
        private ToolStripButton toolStripButtonAddRightRailMode;
        private ToolStripButton toolStripButtonAddConditionMode;
        private ToolStripSeparator toolStripSeparator6;
        private ToolStripButton toolStripButtonAddVerticalRule;
        private ToolStripSeparator toolStripSeparator7;
        private ToolStripSeparator toolStripSeparator8;
        private ToolStripButton toolStripButtonUndo;
        private ToolStripButton toolStripButtonRedo;
        private ToolStripSeparator toolStripSeparator9;
        /// <summary>
        /// Fill-docked host into which InitializeEditorPanel adds EditorPanel; it must exist before
        /// that call runs.
        /// </summary>
        private Panel panel;
        private ToolStripButton toolStripButtonDisplayExecutionOrder;
        private ToolStripButton toolStripButtonDisplaySpy;

        /// <summary>
        /// Parameterless callback type that lets ShowMode post itself back to the control's UI
        /// thread through BeginInvoke.
        /// </summary>
        private delegate void CrossThreadCallbackVoid();

        #endregion

        #region Constructors & init methods.

        /// <summary>
        /// Chains to the parameterless constructor, which builds the toolbar and attaches the
        /// editor panel; nothing here reads the programmingModel argument.
        /// </summary>
        public FbdEditor(ProgrammingModel programmingModel) : this()
        {
        }

        /// <summary>
        /// The order matters: InitializeComponent creates the panel field, and
        /// InitializeEditorPanel then adds EditorPanel to it, so swapping the two calls would
        /// dereference a null panel.
        /// </summary>
        public FbdEditor() : base()
        {
            // Creates and lays out the toolbar, splitter and host panel, and wires every button's
            // Click handler.
            InitializeComponent();
            // Subscribes to the panel's events and docks it into the host panel.
            InitializeEditorPanel();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FbdEditor"/> class.
        /// </summary>
        /// <param name="programmingModel">The programming model.</param>
        /// <param name="model">The model.</param>
        public FbdEditor(ProgrammingModel programmingModel, IProjectContainer model)
            : this(programmingModel)
        {
            // Runs after the full constructor chain has attached EditorPanel; OpenProgram itself
            // returns without effect if the panel is null.
            this.OpenProgram(model);
        }

        /// <summary>
        /// Wires the panel's Load, SelectionChanged and Modified events before docking it, so no
        /// early event is missed once the panel is live in the control tree.
        /// </summary>
        private void InitializeEditorPanel()
        {
            // OnEditorLoaded removes this subscription again, so the first-load setup runs only
            // once.
            EditorPanel.Load += OnEditorLoaded;
            // Selection changes alter what Cut, Copy and Delete Selected may do, so the toolbar is
            // refreshed through OnSelectionChanged.
            EditorPanel.SelectionChanged += OnSelectionChanged;
            // Edits change the undo/redo and paste availability, so OnModified refreshes the
            // toolbar too.
            EditorPanel.Modified += OnModified;
            EditorPanel.Dock = DockStyle.Fill;
            // Adding the panel to the host panel is what places the diagram to the right of the
            // toolbar.
            panel.Controls.Add(EditorPanel);
        }

        #endregion

        #region Event handling.

        /// <remarks/>
        public IModifiable Modifiable
        {
            // The editor panel itself is the modifiable object, so callers watching modification
            // state see the panel's own IsModified and Modified event.
            get { return this.EditorPanel; }
        }

        /// <summary>
        /// Called when selection changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="SelectEditorEventArgs"/> instance containing the event data.</param>
        public void OnSelectionChanged(object sender, SelectEditorEventArgs args)
        {
            // Only the toolbar is refreshed; the event arguments are not inspected.
            ShowMode();
        }
                
        /// <summary>
        /// Called when [modified].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnModified(object sender, EventArgs e)
        {
            // Refreshing on every modification keeps Undo, Redo, Paste and the mode buttons in
            // step with the diagram's new state.
            ShowMode();
        }

        /// <summary>
        /// Called when [editor loaded].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnEditorLoaded(object sender, EventArgs e)
        {
            // Detaches first so this one-time setup cannot run again if Load is raised later.
            EditorPanel.Load -= OnEditorLoaded;
            // Puts the toolbar into selection mode. InitMode only sets button states and does not
            // call InnerEditor.Check, so the inner editor's own mode is not changed here.
            InitMode(FBDMode.FBD_SELECT);
            // Turns debugging on only when the owning project's application is running.
            // EnableDebugging then calls ShowMode, which replaces InitMode's button states with
            // the states the panel reports live.
            EnableDebugging(IsApplicationRun);
        }


        #endregion

        #region Placement.

        /// <summary>
        /// Sets new mode.
        /// </summary>
        /// <param name="mode">The mode.</param>
        public void SetMode(FBDMode mode)
        {
            // Without an inner editor the mode is not applied, but the toolbar is still refreshed
            // from the panel.
            if (null != InnerEditor)
            {
                // The mode enum is passed as its integer value; the inner editor keeps the current
                // mode, and ShowMode reads it back through EditorPanel.IsCheck.
                InnerEditor.Check((int)mode);
            }
            // Refreshing after Check moves the checked mark to the newly chosen button, for
            // example from Selection to Add Function Block after FBD_ADD_FB.
            ShowMode();
        }

        /// <summary>
        /// Inits mode.
        /// </summary>
        /// <param name="mode">The mode.</param>
        public void InitMode(FBDMode mode)
        {
            //Selection Mode
            toolStripButtonSelectionMode.Enabled = EditorPanel != null && EditorPanel.CanCheck(mode);
            // In InitMode every mode button's enabled state comes from CanCheck of the mode passed
            // in, not of the button's own mode, so all mode buttons are enabled or disabled
            // together. The checked mark goes only to the button whose mode equals that argument.
            toolStripButtonSelectionMode.CheckState = mode == FBDMode.FBD_SELECT ? CheckState.Checked : CheckState.Unchecked;
            //Add Function Block
            toolStripButtonAddFBMode.Enabled = EditorPanel != null && EditorPanel.CanCheck(mode);
            // Same pattern: enabled by CanCheck(mode) of the argument, and checked only when the
            // argument is FBD_ADD_FB.
            toolStripButtonAddFBMode.CheckState = mode == FBDMode.FBD_ADD_FB ? CheckState.Checked : CheckState.Unchecked;
            //Add Variable
            toolStripButtonAddVarMode.Enabled = EditorPanel != null && EditorPanel.CanCheck(mode);
            // Checked only when the argument is FBD_ADD_VAR; the enabled state is shared with the
            // other mode buttons.
            toolStripButtonAddVarMode.CheckState = mode == FBDMode.FBD_ADD_VAR ? CheckState.Checked : CheckState.Unchecked;
            //Add Comment
            toolStripButtonAddCommentMode.Enabled = EditorPanel != null && EditorPanel.CanCheck(mode);
            // Checked only when the argument is FBD_ADD_COMMENT.
            toolStripButtonAddCommentMode.CheckState = mode == FBDMode.FBD_ADD_COMMENT ? CheckState.Checked : CheckState.Unchecked;
            //Add Arc
            toolStripButtonAddArcMode.Enabled = EditorPanel != null && EditorPanel.CanCheck(mode);
            // Checked only when the argument is FBD_ADD_ARC.
            toolStripButtonAddArcMode.CheckState = mode == FBDMode.FBD_ADD_ARC ? CheckState.Checked : CheckState.Unchecked;
            //Add Corner
            toolStripButtonAddCornerMode.Enabled = EditorPanel != null && EditorPanel.CanCheck(mode);
            // Checked only when the argument is FBD_ADD_CORNER.
            toolStripButtonAddCornerMode.CheckState = mode == FBDMode.FBD_ADD_CORNER ? CheckState.Checked : CheckState.Unchecked;
            //Add Break
            toolStripButtonAddBreakMode.Enabled = EditorPanel != null && EditorPanel.CanCheck(mode);
            // Checked only when the argument is FBD_ADD_BREAK.
            toolStripButtonAddBreakMode.CheckState = mode == FBDMode.FBD_ADD_BREAK ? CheckState.Checked : CheckState.Unchecked;
            //Add Condition
            toolStripButtonAddConditionMode.Enabled = EditorPanel != null && EditorPanel.CanCheck(mode);
            // Checked only when the argument is FBD_ADD_CONDITION.
            toolStripButtonAddConditionMode.CheckState = mode == FBDMode.FBD_ADD_CONDITION ? CheckState.Checked : CheckState.Unchecked;
            //Add Label
            toolStripButtonAddLabelMode.Enabled = EditorPanel != null && EditorPanel.CanCheck(mode);
            // Checked only when the argument is FBD_ADD_LABEL.
            toolStripButtonAddLabelMode.CheckState = mode == FBDMode.FBD_ADD_LABEL ? CheckState.Checked : CheckState.Unchecked;
            //Add Jump
            toolStripButtonAddJumpMode.Enabled = EditorPanel != null && EditorPanel.CanCheck(mode);
            // Checked only when the argument is FBD_ADD_JUMP.
            toolStripButtonAddJumpMode.CheckState = mode == FBDMode.FBD_ADD_JUMP ? CheckState.Checked : CheckState.Unchecked;
            //Add Left Rail
            toolStripButtonAddLeftRailMode.Enabled = EditorPanel != null && EditorPanel.CanCheck(mode);
            // Checked only when the argument is FBD_ADD_LEFTRAIL.
            toolStripButtonAddLeftRailMode.CheckState = mode == FBDMode.FBD_ADD_LEFTRAIL ? CheckState.Checked : CheckState.Unchecked;
            //Add Direct Contact
            toolStripButtonAddContactMode.Enabled = EditorPanel != null && EditorPanel.CanCheck(mode);
            // Checked only when the argument is FBD_ADD_CONTACT.
            toolStripButtonAddContactMode.CheckState = mode == FBDMode.FBD_ADD_CONTACT ? CheckState.Checked : CheckState.Unchecked;
            //Add OR
            toolStripButtonAddOrMode.Enabled = EditorPanel != null && EditorPanel.CanCheck(mode);
            // Checked only when the argument is FBD_ADD_OR.
            toolStripButtonAddOrMode.CheckState = mode == FBDMode.FBD_ADD_OR ? CheckState.Checked : CheckState.Unchecked;
            //Add Direct Coil
            toolStripButtonAddCoilMode.Enabled = EditorPanel != null && EditorPanel.CanCheck(mode);
            // Checked only when the argument is FBD_ADD_COIL.
            toolStripButtonAddCoilMode.CheckState = mode == FBDMode.FBD_ADD_COIL ? CheckState.Checked : CheckState.Unchecked;
            //Add Right Rail
            toolStripButtonAddRightRailMode.Enabled = EditorPanel != null && EditorPanel.CanCheck(mode);
            // Last of the mode buttons. The command buttons that follow are set exactly as in
            // ShowMode, each disabled when there is no inner editor.
            toolStripButtonAddRightRailMode.CheckState = mode == FBDMode.FBD_ADD_RIGHTRAIL ? CheckState.Checked : CheckState.Unchecked;
            //Show Execution Order
            toolStripButtonDisplayExecutionOrder.Enabled = null != InnerEditor && InnerEditor.CanDisplayFBDOrder();
            //Show FB Spy
            toolStripButtonDisplaySpy.Enabled = null != InnerEditor && InnerEditor.CanShowSpy();
            //Add Vertical Rule
            toolStripButtonAddVerticalRule.Enabled = null != InnerEditor && InnerEditor.CanSetGrid();
            //Cut
            toolStripButtonCut.Enabled = null != InnerEditor && InnerEditor.CanCut();
            //Copy
            toolStripButtonCopy.Enabled = null != InnerEditor && InnerEditor.CanCopy();
            //Paste
            toolStripButtonPaste.Enabled = null != InnerEditor && InnerEditor.CanPaste();
            //Select All
            toolStripButtonSelectAll.Enabled = null != InnerEditor && InnerEditor.CanSelectAll();
            //Delete Selected
            toolStripButtonDeleteSelected.Enabled = null != InnerEditor && InnerEditor.CanCut();
            //Undo
            toolStripButtonUndo.Enabled = null != InnerEditor && InnerEditor.CanUndo();
            //Redo
            toolStripButtonRedo.Enabled = null != InnerEditor && InnerEditor.CanRedo();
        }

        /// <summary>
        /// Shows current placement mode on toolbar.
        /// </summary>
        public void ShowMode()
        {
            // Ensure that Execution order and Spy visibility indication
            // works even when FBD is inside foreign thread.
            if (InvokeRequired)
            {
                // When called off the UI thread, the same method is wrapped in the delegate so
                // that it can run again on the thread that owns the toolbar.
                CrossThreadCallbackVoid method = new CrossThreadCallbackVoid(ShowMode);
                // BeginInvoke posts the call without waiting, so the caller returns before the
                // toolbar is refreshed; the re-entered call then finds InvokeRequired false.
                BeginInvoke(method);
                // Returning here keeps the off-thread call from touching any ToolStrip items
                // directly.
                return;
            }
            //Selection Mode
            ShowButton(toolStripButtonSelectionMode, FBDMode.FBD_SELECT);
            //Add Function Block
            ShowButton(toolStripButtonAddFBMode, FBDMode.FBD_ADD_FB);
            //Add Variable
            ShowButton(toolStripButtonAddVarMode, FBDMode.FBD_ADD_VAR);
            //Add Comment
            ShowButton(toolStripButtonAddCommentMode, FBDMode.FBD_ADD_COMMENT);
            //Add Arc
            ShowButton(toolStripButtonAddArcMode, FBDMode.FBD_ADD_ARC);
            //Add Corner
            ShowButton(toolStripButtonAddCornerMode, FBDMode.FBD_ADD_CORNER);
            //Add Break
            ShowButton(toolStripButtonAddBreakMode, FBDMode.FBD_ADD_BREAK);
            //Add Condition
            ShowButton(toolStripButtonAddConditionMode, FBDMode.FBD_ADD_CONDITION);
            //Add Label
            ShowButton(toolStripButtonAddLabelMode, FBDMode.FBD_ADD_LABEL);
            //Add Jump
            ShowButton(toolStripButtonAddJumpMode, FBDMode.FBD_ADD_JUMP);
            //Add Left Rail
            ShowButton(toolStripButtonAddLeftRailMode, FBDMode.FBD_ADD_LEFTRAIL);
            //Add Direct Contact
            ShowButton(toolStripButtonAddContactMode, FBDMode.FBD_ADD_CONTACT);
            //Add OR
            ShowButton(toolStripButtonAddOrMode, FBDMode.FBD_ADD_OR);
            //Add Direct Coil
            ShowButton(toolStripButtonAddCoilMode, FBDMode.FBD_ADD_COIL);
            //Add Right Rail
            ShowButton(toolStripButtonAddRightRailMode, FBDMode.FBD_ADD_RIGHTRAIL);
            //Show Execution Order
            toolStripButtonDisplayExecutionOrder.Enabled = null != InnerEditor && InnerEditor.CanDisplayFBDOrder();
            //Show FB Spy
            toolStripButtonDisplaySpy.Enabled = null != InnerEditor && InnerEditor.CanShowSpy();
            //Add Vertical Rule
            toolStripButtonAddVerticalRule.Enabled = null != InnerEditor && InnerEditor.CanSetGrid();
            //Cut
            toolStripButtonCut.Enabled = null != InnerEditor && InnerEditor.CanCut();
            //Copy
            toolStripButtonCopy.Enabled = null != InnerEditor && InnerEditor.CanCopy();
            //Paste
            toolStripButtonPaste.Enabled = null != InnerEditor && InnerEditor.CanPaste();
            //Select All
            toolStripButtonSelectAll.Enabled = null != InnerEditor && InnerEditor.CanSelectAll();
            //Delete Selected
            toolStripButtonDeleteSelected.Enabled = null != InnerEditor && InnerEditor.CanCut();
            //Undo
            toolStripButtonUndo.Enabled = null != InnerEditor && InnerEditor.CanUndo();
            //Redo
            toolStripButtonRedo.Enabled = null != InnerEditor && InnerEditor.CanRedo();
        }

        /// <summary>
        /// Shows the button.
        /// </summary>
        /// <param name="button">The button.</param>
        /// <param name="mode">The mode.</param>
        private void ShowButton(ToolStripButton button, FBDMode mode)
        {
            // Unlike InitMode, each button is enabled by asking about its own mode.
            button.Enabled = EditorPanel != null && EditorPanel.CanCheck(mode);
            // The check mark reflects the mode the panel reports as active, so after any refresh
            // at most the buttons whose modes IsCheck confirms appear pressed.
            button.CheckState = EditorPanel != null && EditorPanel.IsCheck(mode) ? CheckState.Checked : CheckState.Unchecked;
        }

        /// <summary>
        /// FBD mode setter
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectionModeClick(object sender, EventArgs e)
        {
            // Every mode button's handler goes through SetMode, so applying the mode and
            // refreshing the toolbar always happen together.
            SetMode(FBDMode.FBD_SELECT);
        }

        /// <summary>
        /// FBD mode setter
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddFBModeClick(object sender, EventArgs e)
        {
            // Switches the diagram into function block placement.
            SetMode(FBDMode.FBD_ADD_FB);
        }

        /// <summary>
        /// FBD mode setter
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddVarModeClick(object sender, EventArgs e)
        {
            // Switches the diagram into variable placement.
            SetMode(FBDMode.FBD_ADD_VAR);
        }

        /// <summary>
        /// FBD mode setter
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddCommentModeClick(object sender, EventArgs e)
        {
            // Switches the diagram into comment placement.
            SetMode(FBDMode.FBD_ADD_COMMENT);
        }

        /// <summary>
        /// FBD mode setter
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddArcModeClick(object sender, EventArgs e)
        {
            // Switches the diagram into arc (connection) drawing.
            SetMode(FBDMode.FBD_ADD_ARC);
        }

        /// <summary>
        /// FBD mode setter
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddCornerModeClick(object sender, EventArgs e)
        {
            // Switches the diagram into corner placement.
            SetMode(FBDMode.FBD_ADD_CORNER);
        }

        /// <summary>
        /// FBD mode setter
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddBreackModeClick(object sender, EventArgs e)
        {
            // Wired to the Add Break button in InitializeComponent.
            SetMode(FBDMode.FBD_ADD_BREAK);
        }

        /// <summary>
        /// FBD mode setter
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddConditionModeClick(object sender, EventArgs e)
        {
            // Wired to the button labelled Add ST Condition.
            SetMode(FBDMode.FBD_ADD_CONDITION);
        }

        /// <summary>
        /// FBD mode setter
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddLabelModeClick(object sender, EventArgs e)
        {
            // Switches the diagram into label placement.
            SetMode(FBDMode.FBD_ADD_LABEL);
        }

        /// <summary>
        /// FBD mode setter
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddJumpModeClick(object sender, EventArgs e)
        {
            // Switches the diagram into jump placement.
            SetMode(FBDMode.FBD_ADD_JUMP);
        }

        /// <summary>
        /// FBD mode setter
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddLeftRailModeClick(object sender, EventArgs e)
        {
            // Switches the diagram into left power rail placement.
            SetMode(FBDMode.FBD_ADD_LEFTRAIL);
        }

        /// <summary>
        /// FBD mode setter
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddContactModeClick(object sender, EventArgs e)
        {
            // Switches the diagram into direct contact placement.
            SetMode(FBDMode.FBD_ADD_CONTACT);
        }

        /// <summary>
        /// FBD mode setter
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddOrModeClick(object sender, EventArgs e)
        {
            // Switches the diagram into OR bar placement.
            SetMode(FBDMode.FBD_ADD_OR);
        }

        /// <summary>
        /// FBD mode setter
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddCoilModeClick(object sender, EventArgs e)
        {
            // Switches the diagram into direct coil placement.
            SetMode(FBDMode.FBD_ADD_COIL);
        }

        /// <summary>
        /// FBD mode setter
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddRightRailModeClick(object sender, EventArgs e)
        {
            // Switches the diagram into right power rail placement.
            SetMode(FBDMode.FBD_ADD_RIGHTRAIL);
        }

        /// <summary>
        /// Changes diplay execution order flag.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DisplayExecutionOrderClick(object sender, EventArgs e)
        {
            // Each command handler returns silently without an inner editor, because the button
            // states are not a guarantee that one exists when the click arrives.
            if (null == InnerEditor)
            {
                return;
            }
            // Called with no argument; ShowMode afterwards updates only the button's enabled
            // state, not a checked state.
            InnerEditor.DisplayFBDOrder();
            ShowMode();
        }

        /// <summary>
        /// Changes diplay spy window flag.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DisplaySpyClick(object sender, EventArgs e)
        {
            if (null == InnerEditor)
            {
                return;
            }
            // Toggles spy visibility by reading the current state and passing its inverse; for
            // example, visible true leads to ShowSpy(false).
            InnerEditor.ShowSpy(!InnerEditor.IsSpyVisible());
            ShowMode();
        }

        /// <summary>
        /// Cuts diagram to clipboard.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CutClick(object sender, EventArgs e)
        {
            if (null == InnerEditor)
            {
                return;
            }
            // This handler also serves the Delete Selected button, so deleting removes the
            // selection through Cut, and both buttons are enabled by CanCut.
            InnerEditor.Cut();
            ShowMode();
        }

        /// <summary>
        /// Copies diagram to clipboard.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CopyClick(object sender, EventArgs e)
        {
            if (null == InnerEditor)
            {
                return;
            }
            // After the copy, ShowMode refreshes Paste and the other command buttons.
            InnerEditor.Copy();
            ShowMode();
        }

        /// <summary>
        /// Pastes diagram from clipboard.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PasteClick(object sender, EventArgs e)
        {
            if (null == InnerEditor)
            {
                return;
            }
            // After the paste, ShowMode refreshes Undo, Redo and the other command buttons.
            InnerEditor.Paste();
            ShowMode();
        }

        /// <summary>
        /// Select all elements in diagram.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectAllClick(object sender, EventArgs e)
        {
            if (null == InnerEditor)
            {
                return;
            }
            // After selecting all, ShowMode refreshes Cut, Copy and Delete Selected.
            InnerEditor.SelectAll();
            ShowMode();
        }

        /// <summary>
        /// Undo last action.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UndoClick(object sender, EventArgs e)
        {
            if (null == InnerEditor)
            {
                return;
            }
            // After the undo, ShowMode refreshes Undo and Redo.
            InnerEditor.Undo();
            ShowMode();
        }

        /// <summary>
        /// Redo last action.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RedoClick(object sender, EventArgs e)
        {
            if (null == InnerEditor)
            {
                return;
            }
            // After the redo, ShowMode refreshes Undo and Redo.
            InnerEditor.Redo();
            ShowMode();
        }

        /// <summary>
        /// Adds a new vertical rule.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void AddVerticalRule(object sender, EventArgs e)
        {
            if (null == InnerEditor)
            {
                return;
            }
            // Replaces the editor's whole rule list with the old list plus one new entry; no
            // toolbar refresh follows.
            InnerEditor.SetRules(PrepareNewRules());
        }

        /// <summary>
        /// Prepares the rules.
        /// </summary>
        /// <returns></returns>
        private string PrepareNewRules()
        {
            // The rules are handled as a comma-separated list of integer positions read from the
            // inner editor.
            string rules = InnerEditor.GetRules();
            int maxRule;
            if (String.IsNullOrEmpty(rules))
            {
                // With no existing rules the first rule is "2", formatted invariantly so that no
                // culture-specific digits or signs appear.
                rules = 2.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
                // Each comma-separated piece is examined on its own; entries are not trimmed or
                // re-sorted, and the original text is kept unchanged.
                string[] strRuleArray = rules.Split(',');
                if (strRuleArray.Length > 0)
                {
                    // The new rule goes two past the largest value that parses; pieces that fail
                    // int.TryParse are skipped for the maximum but stay in the string.
                    maxRule = 0;
                    int rule;
                    foreach (string strRule in strRuleArray)
                    {
                        if ((int.TryParse(strRule, out rule)) && (rule > maxRule))
                        {
                            // Example: "4,10,7" gives maxRule 10; with "abc" nothing parses and
                            // maxRule stays 0.
                            maxRule = rule;
                        }
                    }
                    // Appends max+2. For example, "4,10,7" becomes "4,10,7,12", and "abc" becomes
                    // "abc,2".
                    rules += string.Format(",{0}", (maxRule + 2).ToString(System.Globalization.CultureInfo.InvariantCulture));
                }
                else
                {
                    rules = 2.ToString(System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            return rules;
        }

        #endregion

        #region File operations.

        /// <summary>
        /// Opens the program.
        /// </summary>
        /// <param name="model">The model.</param>
        public void OpenProgram(IProjectContainer model)
        {
            // Each file operation is a no-op when no editor panel is attached.
            if (null == EditorPanel)
            {
                return;
            }
            // Loading is left entirely to the panel; this wrapper adds only the null guard.
            EditorPanel.OpenProgram(model);
        }

        /// <summary>
        /// Opens the program.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="text">The text.</param>
        public void OpenProgram(IProjectContainer model, string text)
        {
            if (null == EditorPanel)
            {
                return;
            }
            // Same as the single-argument overload, but the text is handed to the panel together
            // with the model.
            EditorPanel.OpenProgram(model, text);
        }

        /// <summary>
        /// Saves the program.
        /// </summary>
        public void SaveProgram()
        {
            if (null == EditorPanel)
            {
                return;
            }
            // Saving is delegated without any toolbar refresh.
            EditorPanel.SaveProgram();
        }

        /// <summary>
        /// Closes the program.
        /// </summary>
        public void CloseProgram()
        {
            if (null == EditorPanel)
            {
                return;
            }

            // While the project's application runs, debugging is switched off on the panel before
            // the program is closed, so the panel is not closed while still in debug.
            if (IsApplicationRun)
            {
                EditorPanel.EnableDebugging(false);
            }
            // Closing does not refresh the toolbar here.
            EditorPanel.CloseProgram();
        }

        /// <summary>
        /// Enables the debugging.
        /// </summary>
        /// <param name="enableDebug">if set to <c>true</c> [enable debug].</param>
        public void EnableDebugging(bool enableDebug)
        {

            if (null == EditorPanel)
            {
                return;
            }
            // After debugging changes, ShowMode re-reads which modes and commands the panel and
            // inner editor now allow.
            EditorPanel.EnableDebugging(enableDebug);
            ShowMode();
        }


        /// <summary>
        /// Sets the properties.
        /// </summary>
        /// <param name="properties">The properties.</param>
        public void SetProperties(string properties)
        {
            if (null == EditorPanel)
            {
                return;
            }
            // The properties string is passed through unparsed.
            EditorPanel.SetProperties(properties);
        }

        /// <summary>
        /// Shows the error.
        /// </summary>
        /// <param name="error">The error.</param>
        public void ShowError(string error)
        {
            if (null == EditorPanel)
            {
                return;
            }
            // The error text is handed straight to the panel for display.
            EditorPanel.ShowError(error);
        }

        /// <summary>
        /// Shows the breakpoints.
        /// </summary>
        public void ShowBreakpoints()
        {
            if (null == EditorPanel)
            {
                return;
            }
            // Displaying breakpoints is left to the panel.
            EditorPanel.ShowBreakpoints();
        }

        #endregion

        #region Selection & model properties.

        /// <summary>
        /// Gets a value indicating whether this instance is modified.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is modified; otherwise, <c>false</c>.
        /// </value>
        public bool IsModified
        {
            // Reports false when no panel is attached.
            get { return EditorPanel != null && EditorPanel.IsModified; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has selection.
        /// </summary>
        /// <value><c>true</c> if this instance has selection; otherwise, <c>false</c>.</value>
        public bool HasSelection
        {
            // Reports false when no panel is attached.
            get { return EditorPanel != null && EditorPanel.HasSelection; }
        }

        /// <summary>
        /// Gets the inner HWND.
        /// </summary>
        /// <value>The inner HWND.</value>
        public IntPtr InnerHWND
        {
            get
            {
                if (null == EditorPanel)
                {
                    // With no panel this returns IntPtr.Zero, which callers must treat as "no
                    // window".
                    return IntPtr.Zero;
                }
                return EditorPanel.InnerHWND;
            }
        }

        /// <summary>
        /// Gets the inner editor.
        /// </summary>
        /// <value>The inner editor.</value>
        public Edit InnerEditor
        {
            get
            {
                if (null == EditorPanel)
                {
                    // Null here makes every toolbar Can* check false and every command handler
                    // return early.
                    return null;
                }
                return EditorPanel.InnerEditor;
            }
        }

        /// <summary>
        /// Gets the inner model.
        /// </summary>
        /// <value>The inner model.</value>
        public IProjectContainer InnerModel
        {
            get
            {
                if (null == EditorPanel)
                {
                    // Null when no panel is attached, which also makes ProgramModel and everything
                    // derived from it null or empty.
                    return null;
                }
                return EditorPanel.InnerModel;
            }
        }

        /// <summary>
        /// Gets the programming model.
        /// </summary>
        /// <value>The programming model.</value>
        public ProgrammingModel ProgrammingModel
        {
            get
            {
                if (null == EditorPanel)
                {
                    return null;
                }
                // Taken from the panel; null when no panel is attached.
                return EditorPanel.ProgrammingModel;
            }
        }

        /// <summary>
        /// Gets the program model.
        /// </summary>
        /// <value>The program model.</value>
        public ProgramModel ProgramModel
        {
            // The "as" cast gives null when the container is not a ProgramModel, for example when
            // there is no panel or another container type is open.
            get { return InnerModel as ProgramModel; }
        }

        /// <summary>
        /// Gets the project model.
        /// </summary>
        /// <value>The project model.</value>
        public ProjectModel ProjectModel
        {
            // Null whenever no ProgramModel is available.
            get { return null == ProgramModel ? null : ProgramModel.Project; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is application run.
        /// </summary>
        /// <value><c>true</c> if this instance is application run; otherwise, <c>false</c>.</value>
        public bool IsApplicationRun
        {
            get
            {
                // False unless both a project exists and it reports its application as running;
                // this flag decides debugging on load and the debug shutdown on close.
                return this.ProjectModel != null && this.ProjectModel.IsProjectApplicationRun;
            }
        }

        /// <summary>
        /// Gets the path of the program model.
        /// </summary>
        /// <value></value>
        public string ProgramPath
        {
            get
            {
                // Falls back to an empty string rather than null when no program model is open.
                return ProgramModel == null ? String.Empty : ProgramModel.Path;
            }
        }

        /// <summary>
        /// Return the program name.
        /// </summary>
        /// <value></value>
        public string ProgramName
        {
            get
            {
                // Empty string when no program model is open.
                return ProgramModel == null ? String.Empty : ProgramModel.Name;
            }
        }

        /// <summary>
        /// Gets the program ID.
        /// </summary>
        /// <value></value>
        public uint ProgramID
        {
            get
            {
                // Zero when no program model is open.
                return ProgramModel == null ? 0 : ProgramModel.ProgramID;
            }
        }

        #endregion

        #region IBreakpointContextProvider Members

        /// <remarks/>
        public BreakpointLocation GetBreakpointContext()
        {
            // Null when no panel is attached.
            if (EditorPanel != null)
                return EditorPanel.GetBreakpointContext();
            return null;
        }

        /// <remarks/>
        public void UpdateBreakpointContext()
        {
            // Does nothing when no panel is attached.
            if (EditorPanel != null)
                EditorPanel.UpdateBreakpointContext();
        }

        #endregion

        #region IEditorContextProvider Members

        /// <remarks/>
        public IEditorContext EditorContext
        {
            get
            {
                // Null when no panel is attached.
                if (EditorPanel != null)
                    return EditorPanel.EditorContext;
                return null;
            }
        }
        /// <remarks/>
        public void UpdateEditorContext()
        {
            // Does nothing when no panel is attached.
            if (EditorPanel != null)
                EditorPanel.UpdateEditorContext();
        }
        #endregion

        #region ISfcLevelTwoEditorParamsOwner Members

        /// <summary>
        /// Stored only; nothing in this class reads or sets it.
        /// </summary>
        public SfcLevelTwoEditorParams LevelTwoEditorParams { get; set; }

        #endregion

        #region IHelpService Members

        /// <summary>
        /// Evaluated on each read: the symbol chosen by GetSymbol is passed to PrintHelpKeyForIEC.
        /// </summary>
        public string HelpKey => ProgrammingModel.PrintHelpKeyForIEC(GetSymbol());

        public string GetSymbol()
        {
            // The symbol is picked in order of precedence: the selected element's type name, then
            // its symbol name, then the selected text. The first non-empty one is returned in
            // invariant upper case; for example, no type name and symbol "myVar" gives "MYVAR".
            string type = GetTypeName();
            if (!String.IsNullOrEmpty(type))
            {
                return type.ToUpperInvariant();
            }

            string name = GetSymbolName();
            if (!String.IsNullOrEmpty(name))
            {
                return name.ToUpperInvariant();
            }

            string selection = GetSelText();
            if (!String.IsNullOrEmpty(selection))
            {
                return selection.ToUpperInvariant();
            }

            // Fallback when all three are empty, including when there is no inner editor; this
            // value is returned as given, without upper-casing.
            return ProgramTreeNodeModel.GetLanguageSymbol(ProgramModel);
        }

        #endregion

        #region User Wpf Code

        /// <summary>
        /// Gets the type name.
        /// </summary>
        /// <returns></returns>
        public string GetTypeName()
        {
            if (null == InnerEditor)
            {
                // An empty string here lets GetSymbol fall through to the next source.
                return String.Empty;
            }
            return InnerEditor.GetTypeName();
        }

        /// <summary>
        /// Gets the value of a single keyword or left value.
        /// </summary>
        /// <returns></returns>
        public string GetSymbolName()
        {
            if (null == InnerEditor)
            {
                // An empty string here lets GetSymbol fall through to selected text.
                return String.Empty;
            }
            return InnerEditor.GetSymbolName();
        }

        /// <summary>
        /// Gets the value of the selected text.
        /// </summary>
        /// <returns></returns>
        public string GetSelText()
        {
            if (null == InnerEditor)
            {
                // An empty string here lets GetSymbol fall back to the program's language symbol.
                return String.Empty;
            }
            return InnerEditor.GetSelText();
        }

        /// <summary>
        /// Gets the variable information.
        /// </summary>
        /// <param name="needBuildInfo">Indicates wether is needed variable information from build process.</param>
        /// <returns>
        /// The symbol information.
        /// </returns>
        public string GetSymbolInfo(bool needBuildInfo = false)
        {
            // The flag is forwarded unchanged; without a panel the result is an empty string.
            return EditorPanel != null ? EditorPanel.GetSymbolInfo(needBuildInfo) : String.Empty;
        }

        public FBItem GetFBItem()
        {
            // Null when no panel is attached.
            return EditorPanel != null ? EditorPanel.GetFBItem() : null;
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Designer-owned components are released only on explicit disposal and only if the
            // container exists; base disposal always runs afterwards.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FbdEditor));
            this.toolStripPanel = new ToolStrip();
            this.toolStripButtonSelectionMode = new ToolStripButton();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.toolStripButtonAddFBMode = new ToolStripButton();
            this.toolStripButtonAddVarMode = new ToolStripButton();
            this.toolStripButtonAddCommentMode = new ToolStripButton();
            this.toolStripSeparator2 = new ToolStripSeparator();
            this.toolStripButtonAddArcMode = new ToolStripButton();
            this.toolStripButtonAddCornerMode = new ToolStripButton();
            this.toolStripSeparator3 = new ToolStripSeparator();
            this.toolStripButtonAddBreakMode = new ToolStripButton();
            this.toolStripButtonAddConditionMode = new ToolStripButton();
            this.toolStripSeparator4 = new ToolStripSeparator();
            this.toolStripButtonAddLabelMode = new ToolStripButton();
            this.toolStripButtonAddJumpMode = new ToolStripButton();
            this.toolStripSeparator5 = new ToolStripSeparator();
            this.toolStripButtonAddLeftRailMode = new ToolStripButton();
            this.toolStripButtonAddContactMode = new ToolStripButton();
            this.toolStripButtonAddOrMode = new ToolStripButton();
            this.toolStripButtonAddCoilMode = new ToolStripButton();
            this.toolStripButtonAddRightRailMode = new ToolStripButton();
            this.toolStripSeparator6 = new ToolStripSeparator();
            this.toolStripButtonDisplayExecutionOrder = new ToolStripButton();
            this.toolStripButtonDisplaySpy = new ToolStripButton();
            this.toolStripButtonAddVerticalRule = new ToolStripButton();
            this.toolStripSeparator7 = new ToolStripSeparator();
            this.toolStripButtonCut = new ToolStripButton();
            this.toolStripButtonCopy = new ToolStripButton();
            this.toolStripButtonPaste = new ToolStripButton();
            this.toolStripButtonSelectAll = new ToolStripButton();
            this.toolStripButtonDeleteSelected = new ToolStripButton();
            this.toolStripSeparator8 = new ToolStripSeparator();
            this.toolStripButtonUndo = new ToolStripButton();
            this.toolStripButtonRedo = new ToolStripButton();
            this.toolStripSeparator9 = new ToolStripSeparator();
            this.splitter = new Splitter();
            this.panel = new Panel();
            this.toolStripPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripPanel
            // 
            this.toolStripPanel.Dock = DockStyle.Left;
            this.toolStripPanel.ForeColor = Color.MidnightBlue;
            this.toolStripPanel.GripStyle = ToolStripGripStyle.Hidden;
            this.toolStripPanel.Items.AddRange(new ToolStripItem[] {
            this.toolStripButtonSelectionMode,
            this.toolStripSeparator1,
            this.toolStripButtonAddFBMode,
            this.toolStripButtonAddVarMode,
            this.toolStripButtonAddCommentMode,
            this.toolStripSeparator2,
            this.toolStripButtonAddArcMode,
            this.toolStripButtonAddCornerMode,
            this.toolStripSeparator3,
            this.toolStripButtonAddBreakMode,
            this.toolStripButtonAddConditionMode,
            this.toolStripSeparator4,
            this.toolStripButtonAddLabelMode,
            this.toolStripButtonAddJumpMode,
            this.toolStripSeparator5,
            this.toolStripButtonAddLeftRailMode,
            this.toolStripButtonAddContactMode,
            this.toolStripButtonAddOrMode,
            this.toolStripButtonAddCoilMode,
            this.toolStripButtonAddRightRailMode,
            this.toolStripSeparator6,
            this.toolStripButtonDisplayExecutionOrder,
            this.toolStripButtonDisplaySpy,
            this.toolStripButtonAddVerticalRule,
            this.toolStripSeparator7,
            this.toolStripButtonCut,
            this.toolStripButtonCopy,
            this.toolStripButtonPaste,
            this.toolStripButtonSelectAll,
            this.toolStripButtonDeleteSelected,
            this.toolStripSeparator8,
            this.toolStripButtonUndo,
            this.toolStripButtonRedo,
            this.toolStripSeparator9});
            this.toolStripPanel.LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow;
            this.toolStripPanel.Location = new Point(0, 0);
            this.toolStripPanel.Name = "toolStripPanel";
            this.toolStripPanel.ShowItemToolTips = true;
            this.toolStripPanel.Size = new Size(32, 638);
            this.toolStripPanel.TabIndex = 0;
            this.toolStripPanel.Text = string.Empty;
            this.toolStripPanel.BackColor = Color.LightGray;
            // 
            // toolStripButtonSelectionMode
            // 
            this.toolStripButtonSelectionMode.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonSelectionMode.Image = ((Image)(resources.GetObject("toolStripButtonSelectionMode.Image")));
            this.toolStripButtonSelectionMode.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonSelectionMode.Name = "toolStripButtonSelectionMode";
            this.toolStripButtonSelectionMode.Size = new Size(29, 20);
            this.toolStripButtonSelectionMode.Text = "Selection";
            this.toolStripButtonSelectionMode.Click += new EventHandler(this.SelectionModeClick);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new Size(29, 6);
            // 
            // toolStripButtonAddFBMode
            // 
            this.toolStripButtonAddFBMode.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonAddFBMode.Image = ((Image)(resources.GetObject("toolStripButtonAddFBMode.Image")));
            this.toolStripButtonAddFBMode.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonAddFBMode.Name = "toolStripButtonAddFBMode";
            this.toolStripButtonAddFBMode.Size = new Size(29, 20);
            this.toolStripButtonAddFBMode.Text = "Add Function Block";
            this.toolStripButtonAddFBMode.Click += new EventHandler(this.AddFBModeClick);
            // 
            // toolStripButtonAddVarMode
            // 
            this.toolStripButtonAddVarMode.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonAddVarMode.Image = ((Image)(resources.GetObject("toolStripButtonAddVarMode.Image")));
            this.toolStripButtonAddVarMode.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonAddVarMode.Name = "toolStripButtonAddVarMode";
            this.toolStripButtonAddVarMode.Size = new Size(29, 20);
            this.toolStripButtonAddVarMode.Text = "Add Variable";
            this.toolStripButtonAddVarMode.Click += new EventHandler(this.AddVarModeClick);
            // 
            // toolStripButtonAddCommentMode
            // 
            this.toolStripButtonAddCommentMode.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonAddCommentMode.Image = ((Image)(resources.GetObject("toolStripButtonAddCommentMode.Image")));
            this.toolStripButtonAddCommentMode.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonAddCommentMode.Name = "toolStripButtonAddCommentMode";
            this.toolStripButtonAddCommentMode.Size = new Size(29, 20);
            this.toolStripButtonAddCommentMode.Text = "Add Comment";
            this.toolStripButtonAddCommentMode.Click += new EventHandler(this.AddCommentModeClick);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new Size(29, 6);
            // 
            // toolStripButtonAddArcMode
            // 
            this.toolStripButtonAddArcMode.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonAddArcMode.Image = ((Image)(resources.GetObject("toolStripButtonAddArcMode.Image")));
            this.toolStripButtonAddArcMode.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonAddArcMode.Name = "toolStripButtonAddArcMode";
            this.toolStripButtonAddArcMode.Size = new Size(29, 20);
            this.toolStripButtonAddArcMode.Text = "Add Arc";
            this.toolStripButtonAddArcMode.Click += new EventHandler(this.AddArcModeClick);
            // 
            // toolStripButtonAddCornerMode
            // 
            this.toolStripButtonAddCornerMode.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonAddCornerMode.Image = ((Image)(resources.GetObject("toolStripButtonAddCornerMode.Image")));
            this.toolStripButtonAddCornerMode.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonAddCornerMode.Name = "toolStripButtonAddCornerMode";
            this.toolStripButtonAddCornerMode.Size = new Size(29, 20);
            this.toolStripButtonAddCornerMode.Text = "Add Corner";
            this.toolStripButtonAddCornerMode.Click += new EventHandler(this.AddCornerModeClick);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new Size(29, 6);
            // 
            // toolStripButtonAddBreakMode
            // 
            this.toolStripButtonAddBreakMode.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonAddBreakMode.Image = ((Image)(resources.GetObject("toolStripButtonAddBreakMode.Image")));
            this.toolStripButtonAddBreakMode.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonAddBreakMode.Name = "toolStripButtonAddBreakMode";
            this.toolStripButtonAddBreakMode.Size = new Size(29, 20);
            this.toolStripButtonAddBreakMode.Text = "Add Break";
            this.toolStripButtonAddBreakMode.Click += new EventHandler(this.AddBreackModeClick);
            // 
            // toolStripButtonAddConditionMode
            // 
            this.toolStripButtonAddConditionMode.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonAddConditionMode.Image = ((Image)(resources.GetObject("toolStripButtonAddConditionMode.Image")));
            this.toolStripButtonAddConditionMode.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonAddConditionMode.Name = "toolStripButtonAddConditionMode";
            this.toolStripButtonAddConditionMode.Size = new Size(29, 20);
            this.toolStripButtonAddConditionMode.Text = "Add ST Condition";
            this.toolStripButtonAddConditionMode.Click += new EventHandler(this.AddConditionModeClick);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new Size(29, 6);
            // 
            // toolStripButtonAddLabelMode
            // 
            this.toolStripButtonAddLabelMode.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonAddLabelMode.Image = ((Image)(resources.GetObject("toolStripButtonAddLabelMode.Image")));
            this.toolStripButtonAddLabelMode.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonAddLabelMode.Name = "toolStripButtonAddLabelMode";
            this.toolStripButtonAddLabelMode.Size = new Size(29, 20);
            this.toolStripButtonAddLabelMode.Text = "Add Label";
            this.toolStripButtonAddLabelMode.Click += new EventHandler(this.AddLabelModeClick);
            // 
            // toolStripButtonAddJumpMode
            // 
            this.toolStripButtonAddJumpMode.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonAddJumpMode.Image = ((Image)(resources.GetObject("toolStripButtonAddJumpMode.Image")));
            this.toolStripButtonAddJumpMode.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonAddJumpMode.Name = "toolStripButtonAddJumpMode";
            this.toolStripButtonAddJumpMode.Size = new Size(29, 20);
            this.toolStripButtonAddJumpMode.Text = "Add Jump";
            this.toolStripButtonAddJumpMode.Click += new EventHandler(this.AddJumpModeClick);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new Size(29, 6);
            // 
            // toolStripButtonAddLeftRailMode
            // 
            this.toolStripButtonAddLeftRailMode.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonAddLeftRailMode.Image = ((Image)(resources.GetObject("toolStripButtonAddLeftRailMode.Image")));
            this.toolStripButtonAddLeftRailMode.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonAddLeftRailMode.Name = "toolStripButtonAddLeftRailMode";
            this.toolStripButtonAddLeftRailMode.Size = new Size(29, 20);
            this.toolStripButtonAddLeftRailMode.Text = "Add Left Power Rail";
            this.toolStripButtonAddLeftRailMode.Click += new EventHandler(this.AddLeftRailModeClick);
            // 
            // toolStripButtonAddContactMode
            // 
            this.toolStripButtonAddContactMode.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonAddContactMode.Image = ((Image)(resources.GetObject("toolStripButtonAddContactMode.Image")));
            this.toolStripButtonAddContactMode.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonAddContactMode.Name = "toolStripButtonAddContactMode";
            this.toolStripButtonAddContactMode.Size = new Size(29, 20);
            this.toolStripButtonAddContactMode.Text = "Add Direct Contact";
            this.toolStripButtonAddContactMode.Click += new EventHandler(this.AddContactModeClick);
            // 
            // toolStripButtonAddOrMode
            // 
            this.toolStripButtonAddOrMode.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonAddOrMode.Image = ((Image)(resources.GetObject("toolStripButtonAddOrMode.Image")));
            this.toolStripButtonAddOrMode.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonAddOrMode.Name = "toolStripButtonAddOrMode";
            this.toolStripButtonAddOrMode.Size = new Size(29, 20);
            this.toolStripButtonAddOrMode.Text = "Add OR Bar";
            this.toolStripButtonAddOrMode.Click += new EventHandler(this.AddOrModeClick);
            // 
            // toolStripButtonAddCoilMode
            // 
            this.toolStripButtonAddCoilMode.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonAddCoilMode.Image = ((Image)(resources.GetObject("toolStripButtonAddCoilMode.Image")));
            this.toolStripButtonAddCoilMode.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonAddCoilMode.Name = "toolStripButtonAddCoilMode";
            this.toolStripButtonAddCoilMode.Size = new Size(29, 20);
            this.toolStripButtonAddCoilMode.Text = "Add Direct Coil";
            this.toolStripButtonAddCoilMode.Click += new EventHandler(this.AddCoilModeClick);
            // 
            // toolStripButtonAddRightRailMode
            // 
            this.toolStripButtonAddRightRailMode.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonAddRightRailMode.Image = ((Image)(resources.GetObject("toolStripButtonAddRightRailMode.Image")));
            this.toolStripButtonAddRightRailMode.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonAddRightRailMode.Name = "toolStripButtonAddRightRailMode";
            this.toolStripButtonAddRightRailMode.Size = new Size(29, 20);
            this.toolStripButtonAddRightRailMode.Text = "Add Right Power Rail";
            this.toolStripButtonAddRightRailMode.Click += new EventHandler(this.AddRightRailModeClick);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new Size(29, 6);
            // 
            // toolStripButtonDisplayExecutionOrder
            // 
            this.toolStripButtonDisplayExecutionOrder.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonDisplayExecutionOrder.Image = ((Image)(resources.GetObject("toolStripButtonDisplayExecutionOrder.Image")));
            this.toolStripButtonDisplayExecutionOrder.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonDisplayExecutionOrder.Name = "toolStripButtonDisplayExecutionOrder";
            this.toolStripButtonDisplayExecutionOrder.Size = new Size(29, 20);
            this.toolStripButtonDisplayExecutionOrder.Text = "Show Execution Order";
            this.toolStripButtonDisplayExecutionOrder.Click += new EventHandler(this.DisplayExecutionOrderClick);
            // 
            // toolStripButtonDisplaySpy
            // 
            this.toolStripButtonDisplaySpy.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonDisplaySpy.Image = ((Image)(resources.GetObject("toolStripButtonDisplaySpy.Image")));
            this.toolStripButtonDisplaySpy.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonDisplaySpy.Name = "toolStripButtonDisplaySpy";
            this.toolStripButtonDisplaySpy.Size = new Size(29, 20);
            this.toolStripButtonDisplaySpy.Text = "Show/Hide FB Value";
            this.toolStripButtonDisplaySpy.Click += new EventHandler(this.DisplaySpyClick);
            // 
            // toolStripButtonAddVerticalRule
            // 
            this.toolStripButtonAddVerticalRule.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonAddVerticalRule.Image = ((Image)(resources.GetObject("toolStripButtonAddVerticalRule.Image")));
            this.toolStripButtonAddVerticalRule.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonAddVerticalRule.Name = "toolStripButtonAddVerticalRule";
            this.toolStripButtonAddVerticalRule.Size = new Size(29, 20);
            this.toolStripButtonAddVerticalRule.Text = "Add Vertical Rule";
            this.toolStripButtonAddVerticalRule.Click += new EventHandler(this.AddVerticalRule);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new Size(29, 6);
            // 
            // toolStripButtonCut
            // 
            this.toolStripButtonCut.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonCut.Image = ((Image)(resources.GetObject("toolStripButtonCut.Image")));
            this.toolStripButtonCut.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonCut.Name = "toolStripButtonCut";
            this.toolStripButtonCut.Size = new Size(29, 20);
            this.toolStripButtonCut.Text = "Cut";
            this.toolStripButtonCut.Click += new EventHandler(this.CutClick);
            // 
            // toolStripButtonCopy
            // 
            this.toolStripButtonCopy.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonCopy.Image = ((Image)(resources.GetObject("toolStripButtonCopy.Image")));
            this.toolStripButtonCopy.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonCopy.Name = "toolStripButtonCopy";
            this.toolStripButtonCopy.Size = new Size(29, 20);
            this.toolStripButtonCopy.Text = "Copy";
            this.toolStripButtonCopy.Click += new EventHandler(this.CopyClick);
            // 
            // toolStripButtonPaste
            // 
            this.toolStripButtonPaste.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonPaste.Image = ((Image)(resources.GetObject("toolStripButtonPaste.Image")));
            this.toolStripButtonPaste.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonPaste.Name = "toolStripButtonPaste";
            this.toolStripButtonPaste.Size = new Size(29, 20);
            this.toolStripButtonPaste.Text = "Paste";
            this.toolStripButtonPaste.Click += new EventHandler(this.PasteClick);
            // 
            // toolStripButtonSelectAll
            // 
            this.toolStripButtonSelectAll.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonSelectAll.Image = ((Image)(resources.GetObject("toolStripButtonSelectAll.Image")));
            this.toolStripButtonSelectAll.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonSelectAll.Name = "toolStripButtonSelectAll";
            this.toolStripButtonSelectAll.Size = new Size(29, 20);
            this.toolStripButtonSelectAll.Text = "Select All";
            this.toolStripButtonSelectAll.Click += new EventHandler(this.SelectAllClick);
            // 
            // toolStripButtonDeleteSelected
            // 
            this.toolStripButtonDeleteSelected.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonDeleteSelected.Image = ((Image)(resources.GetObject("toolStripButtonDeleteSelected.Image")));
            this.toolStripButtonDeleteSelected.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonDeleteSelected.Name = "toolStripButtonDeleteSelected";
            this.toolStripButtonDeleteSelected.Size = new Size(29, 20);
            this.toolStripButtonDeleteSelected.Text = "Delete Selected";
            this.toolStripButtonDeleteSelected.Click += new EventHandler(this.CutClick);
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            this.toolStripSeparator8.Size = new Size(29, 6);
            // 
            // toolStripButtonUndo
            // 
            this.toolStripButtonUndo.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonUndo.Image = ((Image)(resources.GetObject("toolStripButtonUndo.Image")));
            this.toolStripButtonUndo.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonUndo.Name = "toolStripButtonUndo";
            this.toolStripButtonUndo.Size = new Size(29, 20);
            this.toolStripButtonUndo.Text = "Undo";
            this.toolStripButtonUndo.Click += new EventHandler(this.UndoClick);
            // 
            // toolStripButtonRedo
            // 
            this.toolStripButtonRedo.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonRedo.Image = ((Image)(resources.GetObject("toolStripButtonRedo.Image")));
            this.toolStripButtonRedo.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonRedo.Name = "toolStripButtonRedo";
            this.toolStripButtonRedo.Size = new Size(23, 20);
            this.toolStripButtonRedo.Text = "Redo";
            this.toolStripButtonRedo.Click += new EventHandler(this.RedoClick);
            // 
            // toolStripSeparator9
            // 
            this.toolStripSeparator9.Name = "toolStripSeparator9";
            this.toolStripSeparator9.Size = new Size(29, 6);
            // 
            // splitter
            // 
            this.splitter.Location = new Point(32, 0);
            this.splitter.Name = "splitter";
            this.splitter.Size = new Size(3, 638);
            this.splitter.TabIndex = 1;
            this.splitter.TabStop = false;
            this.splitter.Visible = false;
            // 
            // panel
            // 
            this.panel.Dock = DockStyle.Fill;
            this.panel.Location = new Point(35, 0);
            this.panel.Name = "panel";
            this.panel.Size = new Size(603, 638);
            this.panel.TabIndex = 2;
            // 
            // FbdEditor
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BorderStyle = BorderStyle.FixedSingle;
            this.Controls.Add(this.panel);
            this.Controls.Add(this.splitter);
            this.Controls.Add(this.toolStripPanel);
            this.Name = "FbdEditor";
            this.Size = new Size(638, 638);
            this.toolStripPanel.ResumeLayout(false);
            this.toolStripPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
