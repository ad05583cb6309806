namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Editors
{
    partial class SfcEditor
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SfcEditor));
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.buttonSelection = new System.Windows.Forms.ToolStripButton();
            this.buttonAddInitialStep = new System.Windows.Forms.ToolStripButton();
            this.buttonAddStep = new System.Windows.Forms.ToolStripButton();
            this.buttonAddTransition = new System.Windows.Forms.ToolStripButton();
            this.buttonAddComment = new System.Windows.Forms.ToolStripButton();
            this.buttonAddJump = new System.Windows.Forms.ToolStripButton();
            this.buttonAddArc = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.buttonEditReference = new System.Windows.Forms.ToolStripButton();
            this.buttonSetTimer = new System.Windows.Forms.ToolStripButton();
            this.buttonSwapItemStyle = new System.Windows.Forms.ToolStripButton();
            this.buttonRenumber = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.buttonDisplayMode = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.buttonOneQualifierMode = new System.Windows.Forms.ToolStripButton();
            this.buttonTwoQualifiersMode = new System.Windows.Forms.ToolStripButton();
            this.buttonAllQualifiersMode = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.buttonCut = new System.Windows.Forms.ToolStripButton();
            this.buttonCopy = new System.Windows.Forms.ToolStripButton();
            this.buttonPaste = new System.Windows.Forms.ToolStripButton();
            this.buttonSelectAll = new System.Windows.Forms.ToolStripButton();
            this.buttonDeleteSelection = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.buttonUndo = new System.Windows.Forms.ToolStripButton();
            this.buttonRedo = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.splitter = new System.Windows.Forms.Splitter();
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.panelLevel1 = new System.Windows.Forms.Panel();
            this.panelLevel2 = new System.Windows.Forms.Panel();
            this.toolStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip
            // 
            this.toolStrip.Dock = System.Windows.Forms.DockStyle.Left;
            this.toolStrip.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.buttonSelection,
            this.buttonAddInitialStep,
            this.buttonAddStep,
            this.buttonAddTransition,
            this.buttonAddComment,
            this.buttonAddJump,
            this.buttonAddArc,
            this.toolStripSeparator1,
            this.buttonEditReference,
            this.buttonSetTimer,
            this.buttonSwapItemStyle,
            this.buttonRenumber,
            this.toolStripSeparator2,
            this.buttonDisplayMode,
            this.toolStripSeparator3,
            this.buttonOneQualifierMode,
            this.buttonTwoQualifiersMode,
            this.buttonAllQualifiersMode,
            this.toolStripSeparator4,
            this.buttonCut,
            this.buttonCopy,
            this.buttonPaste,
            this.buttonSelectAll,
            this.buttonDeleteSelection,
            this.toolStripSeparator5,
            this.buttonUndo,
            this.buttonRedo,
            this.toolStripSeparator6});
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.BackColor = System.Drawing.Color.LightGray;
            this.toolStrip.ShowItemToolTips = true;
            this.toolStrip.Size = new System.Drawing.Size(32, 640);
            this.toolStrip.TabIndex = 0;
            // 
            // buttonSelection
            // 
            this.buttonSelection.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonSelection.Image = ((System.Drawing.Image)(resources.GetObject("buttonSelection.Image")));
            this.buttonSelection.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonSelection.Name = "buttonSelection";
            this.buttonSelection.Size = new System.Drawing.Size(29, 20);
            this.buttonSelection.Text = "Selection";
            this.buttonSelection.Click += new System.EventHandler(this.OnSelectionModeClick);
            // 
            // buttonAddInitialStep
            // 
            this.buttonAddInitialStep.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonAddInitialStep.Image = ((System.Drawing.Image)(resources.GetObject("buttonAddInitialStep.Image")));
            this.buttonAddInitialStep.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonAddInitialStep.Name = "buttonAddInitialStep";
            this.buttonAddInitialStep.Size = new System.Drawing.Size(29, 20);
            this.buttonAddInitialStep.Text = "Add Initial Step";
            this.buttonAddInitialStep.Click += new System.EventHandler(this.OnAddInitialStepModeClick);
            // 
            // buttonAddStep
            // 
            this.buttonAddStep.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonAddStep.Image = ((System.Drawing.Image)(resources.GetObject("buttonAddStep.Image")));
            this.buttonAddStep.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonAddStep.Name = "buttonAddStep";
            this.buttonAddStep.Size = new System.Drawing.Size(29, 20);
            this.buttonAddStep.Text = "Add Step";
            this.buttonAddStep.Click += new System.EventHandler(this.OnAddStepModeClick);
            // 
            // buttonAddTransition
            // 
            this.buttonAddTransition.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonAddTransition.Image = ((System.Drawing.Image)(resources.GetObject("buttonAddTransition.Image")));
            this.buttonAddTransition.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonAddTransition.Name = "buttonAddTransition";
            this.buttonAddTransition.Size = new System.Drawing.Size(29, 20);
            this.buttonAddTransition.Text = "Add Transition";
            this.buttonAddTransition.Click += new System.EventHandler(this.OnAddTransitionModeClick);
            // 
            // buttonAddComment
            // 
            this.buttonAddComment.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonAddComment.Image = ((System.Drawing.Image)(resources.GetObject("buttonAddComment.Image")));
            this.buttonAddComment.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonAddComment.Name = "buttonAddComment";
            this.buttonAddComment.Size = new System.Drawing.Size(29, 20);
            this.buttonAddComment.Text = "Add Comment";
            this.buttonAddComment.Click += new System.EventHandler(this.OnAddCommentModeClick);
            // 
            // buttonAddJump
            // 
            this.buttonAddJump.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonAddJump.Image = ((System.Drawing.Image)(resources.GetObject("buttonAddJump.Image")));
            this.buttonAddJump.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonAddJump.Name = "buttonAddJump";
            this.buttonAddJump.Size = new System.Drawing.Size(29, 20);
            this.buttonAddJump.Text = "Add Jump";
            this.buttonAddJump.Click += new System.EventHandler(this.OnAddJumpModeClick);
            // 
            // buttonAddArc
            // 
            this.buttonAddArc.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonAddArc.Image = ((System.Drawing.Image)(resources.GetObject("buttonAddArc.Image")));
            this.buttonAddArc.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonAddArc.Name = "buttonAddArc";
            this.buttonAddArc.Size = new System.Drawing.Size(29, 20);
            this.buttonAddArc.Text = "Add Arc";
            this.buttonAddArc.Click += new System.EventHandler(this.OnAddArcModeClick);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(29, 6);
            // 
            // buttonEditReference
            // 
            this.buttonEditReference.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonEditReference.Image = ((System.Drawing.Image)(resources.GetObject("buttonEditReference.Image")));
            this.buttonEditReference.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonEditReference.Name = "buttonEditReference";
            this.buttonEditReference.Size = new System.Drawing.Size(29, 20);
            this.buttonEditReference.Text = "Edit Reference";
            this.buttonEditReference.Click += new System.EventHandler(this.OnEditReferenceClick);
            // 
            // buttonSetTimer
            // 
            this.buttonSetTimer.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonSetTimer.Image = ((System.Drawing.Image)(resources.GetObject("buttonSetTimer.Image")));
            this.buttonSetTimer.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonSetTimer.Name = "buttonSetTimer";
            this.buttonSetTimer.Size = new System.Drawing.Size(29, 20);
            this.buttonSetTimer.Text = "Set Timer on Transition";
            this.buttonSetTimer.Click += new System.EventHandler(this.OnSetTimerClick);
            // 
            // buttonSwapItemStyle
            // 
            this.buttonSwapItemStyle.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonSwapItemStyle.Image = ((System.Drawing.Image)(resources.GetObject("buttonSwapItemStyle.Image")));
            this.buttonSwapItemStyle.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonSwapItemStyle.Name = "buttonSwapItemStyle";
            this.buttonSwapItemStyle.Size = new System.Drawing.Size(29, 20);
            this.buttonSwapItemStyle.Text = "Swap Item Style";
            this.buttonSwapItemStyle.Click += new System.EventHandler(this.OnSwapItemStyleClick);
            // 
            // buttonRenumber
            // 
            this.buttonRenumber.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonRenumber.Image = ((System.Drawing.Image)(resources.GetObject("buttonRenumber.Image")));
            this.buttonRenumber.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonRenumber.Name = "buttonRenumber";
            this.buttonRenumber.Size = new System.Drawing.Size(29, 20);
            this.buttonRenumber.Text = "Renumber";
            this.buttonRenumber.Click += new System.EventHandler(this.OnRenumberClick);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(29, 6);
            // 
            // buttonDisplayMode
            // 
            this.buttonDisplayMode.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonDisplayMode.Image = ((System.Drawing.Image)(resources.GetObject("buttonDisplayMode.Image")));
            this.buttonDisplayMode.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonDisplayMode.Name = "buttonDisplayMode";
            this.buttonDisplayMode.Size = new System.Drawing.Size(29, 20);
            this.buttonDisplayMode.Text = "Change Display";
            this.buttonDisplayMode.Click += new System.EventHandler(this.OnDisplayModeClick);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(29, 6);
            // 
            // buttonOneQualifierMode
            // 
            this.buttonOneQualifierMode.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonOneQualifierMode.Image = ((System.Drawing.Image)(resources.GetObject("buttonOneQualifierMode.Image")));
            this.buttonOneQualifierMode.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonOneQualifierMode.Name = "buttonOneQualifierMode";
            this.buttonOneQualifierMode.Size = new System.Drawing.Size(29, 20);
            this.buttonOneQualifierMode.Text = "Show One Qualifier in SFC Substep";
            this.buttonOneQualifierMode.Click += new System.EventHandler(this.OnOneQualifierMode);
            // 
            // buttonTwoQualifiersMode
            // 
            this.buttonTwoQualifiersMode.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonTwoQualifiersMode.Image = ((System.Drawing.Image)(resources.GetObject("buttonTwoQualifiersMode.Image")));
            this.buttonTwoQualifiersMode.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonTwoQualifiersMode.Name = "buttonTwoQualifiersMode";
            this.buttonTwoQualifiersMode.Size = new System.Drawing.Size(29, 20);
            this.buttonTwoQualifiersMode.Text = "Show Two Qualifiers in SFC Substep";
            this.buttonTwoQualifiersMode.Click += new System.EventHandler(this.OnTwoQualifiersMode);
            // 
            // buttonAllQualifiersMode
            // 
            this.buttonAllQualifiersMode.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonAllQualifiersMode.Image = ((System.Drawing.Image)(resources.GetObject("buttonAllQualifiersMode.Image")));
            this.buttonAllQualifiersMode.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonAllQualifiersMode.Name = "buttonAllQualifiersMode";
            this.buttonAllQualifiersMode.Size = new System.Drawing.Size(29, 20);
            this.buttonAllQualifiersMode.Text = "Show All Qualifiers in SFC Substep";
            this.buttonAllQualifiersMode.Click += new System.EventHandler(this.OnAllQualifiersMode);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(29, 6);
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
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(29, 6);
            // 
            // buttonUndo
            // 
            this.buttonUndo.BackColor = System.Drawing.SystemColors.Control;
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
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(29, 6);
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
            // splitContainer
            // 
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.Location = new System.Drawing.Point(35, 0);
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.panelLevel1);
            this.splitContainer.Panel1MinSize = 200;
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this.panelLevel2);
            this.splitContainer.Panel2Collapsed = true;
            this.splitContainer.Panel2MinSize = 0;
            this.splitContainer.Size = new System.Drawing.Size(605, 640);
            this.splitContainer.SplitterDistance = 588;
            this.splitContainer.SplitterWidth = 4;
            this.splitContainer.TabIndex = 4;
            // 
            // panelLevel1
            // 
            this.panelLevel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelLevel1.Location = new System.Drawing.Point(0, 0);
            this.panelLevel1.Name = "panelLevel1";
            this.panelLevel1.Size = new System.Drawing.Size(605, 640);
            this.panelLevel1.TabIndex = 0;
            this.panelLevel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            // 
            // panelLevel2
            // 
            this.panelLevel2.BackColor = System.Drawing.SystemColors.ControlDark;
            this.panelLevel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelLevel2.Location = new System.Drawing.Point(0, 0);
            this.panelLevel2.Name = "panelLevel2";
            this.panelLevel2.Size = new System.Drawing.Size(96, 100);
            this.panelLevel2.TabIndex = 0;
            this.panelLevel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            // 
            // SfcEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer);
            this.Controls.Add(this.splitter);
            this.Controls.Add(this.toolStrip);
            this.Name = "SfcEditor";
            this.Size = new System.Drawing.Size(640, 640);
            this.Load += new System.EventHandler(this.OnLoad);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripButton buttonSelection;
        private System.Windows.Forms.ToolStripButton buttonAddInitialStep;
        private System.Windows.Forms.ToolStripButton buttonAddStep;
        private System.Windows.Forms.ToolStripButton buttonAddTransition;
        private System.Windows.Forms.ToolStripButton buttonAddComment;
        private System.Windows.Forms.ToolStripButton buttonAddJump;
        private System.Windows.Forms.ToolStripButton buttonAddArc;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton buttonEditReference;
        private System.Windows.Forms.ToolStripButton buttonSetTimer;
        private System.Windows.Forms.ToolStripButton buttonSwapItemStyle;
        private System.Windows.Forms.ToolStripButton buttonRenumber;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton buttonDisplayMode;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton buttonOneQualifierMode;
        private System.Windows.Forms.ToolStripButton buttonTwoQualifiersMode;
        private System.Windows.Forms.ToolStripButton buttonAllQualifiersMode;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripButton buttonCut;
        private System.Windows.Forms.ToolStripButton buttonCopy;
        private System.Windows.Forms.ToolStripButton buttonPaste;
        private System.Windows.Forms.ToolStripButton buttonSelectAll;
        private System.Windows.Forms.ToolStripButton buttonDeleteSelection;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripButton buttonUndo;
        private System.Windows.Forms.ToolStripButton buttonRedo;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.Splitter splitter;
        private System.Windows.Forms.SplitContainer splitContainer;
        private System.Windows.Forms.Panel panelLevel1;
        private System.Windows.Forms.Panel panelLevel2;
    }
}
