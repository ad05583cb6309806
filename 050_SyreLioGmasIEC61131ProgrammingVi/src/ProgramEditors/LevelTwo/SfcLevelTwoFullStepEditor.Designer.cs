namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelTwo
{
    partial class SfcLevelTwoFullStepEditor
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SfcLevelTwoFullStepEditor));
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.splitter = new System.Windows.Forms.Splitter();
            this.layoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.buttonClose = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.buttonNotes = new System.Windows.Forms.ToolStripButton();
            this.buttonP0 = new System.Windows.Forms.ToolStripButton();
            this.buttonN = new System.Windows.Forms.ToolStripButton();
            this.buttonP1 = new System.Windows.Forms.ToolStripButton();
            this.buttonAction = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.labelStep = new System.Windows.Forms.ToolStripLabel();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip
            // 
            this.toolStrip.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip.BackColor = System.Drawing.Color.LightGray;
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.buttonClose,
            this.toolStripSeparator1,
            this.buttonNotes,
            this.buttonP0,
            this.buttonN,
            this.buttonP1,
            this.buttonAction,
            this.toolStripSeparator2,
            this.labelStep});
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.ShowItemToolTips = true;
            this.toolStrip.Size = new System.Drawing.Size(640, 25);
            this.toolStrip.TabIndex = 0;
            this.toolStrip.Text = "Step";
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
            // layoutPanel
            // 
            this.layoutPanel.ColumnCount = 2;
            this.layoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.layoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.layoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutPanel.Location = new System.Drawing.Point(0, 28);
            this.layoutPanel.Name = "layoutPanel";
            this.layoutPanel.RowCount = 5;
            this.layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.layoutPanel.Size = new System.Drawing.Size(640, 452);
            this.layoutPanel.TabIndex = 2;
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
            this.buttonClose.Click += new System.EventHandler(this.OnCloseClick);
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
            this.buttonNotes.Click += new System.EventHandler(this.OnNotesClick);
            // 
            // buttonP0
            // 
            this.buttonP0.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.buttonP0.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonP0.Image = ((System.Drawing.Image)(resources.GetObject("buttonP0.Image")));
            this.buttonP0.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonP0.Name = "buttonP0";
            this.buttonP0.Size = new System.Drawing.Size(23, 22);
            this.buttonP0.Text = "P0";
            this.buttonP0.Click += new System.EventHandler(this.OnP0Click);
            // 
            // buttonN
            // 
            this.buttonN.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.buttonN.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonN.Image = ((System.Drawing.Image)(resources.GetObject("buttonN.Image")));
            this.buttonN.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonN.Name = "buttonN";
            this.buttonN.Size = new System.Drawing.Size(23, 22);
            this.buttonN.Text = "N";
            this.buttonN.Click += new System.EventHandler(this.OnNClick);
            // 
            // buttonP1
            // 
            this.buttonP1.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.buttonP1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonP1.Image = ((System.Drawing.Image)(resources.GetObject("buttonP1.Image")));
            this.buttonP1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonP1.Name = "buttonP1";
            this.buttonP1.Size = new System.Drawing.Size(23, 22);
            this.buttonP1.Text = "P1";
            this.buttonP1.Click += new System.EventHandler(this.OnP1Click);
            // 
            // buttonAction
            // 
            this.buttonAction.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.buttonAction.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonAction.Image = ((System.Drawing.Image)(resources.GetObject("buttonAction.Image")));
            this.buttonAction.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonAction.Name = "buttonAction";
            this.buttonAction.Size = new System.Drawing.Size(23, 22);
            this.buttonAction.Text = "Action";
            this.buttonAction.Click += new System.EventHandler(this.OnActionClick);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // labelStep
            // 
            this.labelStep.Name = "labelStep";
            this.labelStep.Size = new System.Drawing.Size(30, 22);
            this.labelStep.Text = "Step";
            // 
            // SfcLevelTwoFullStepEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.layoutPanel);
            this.Controls.Add(this.splitter);
            this.Controls.Add(this.toolStrip);
            this.Name = "SfcLevelTwoFullStepEditor";
            this.Size = new System.Drawing.Size(640, 480);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.Splitter splitter;
        private System.Windows.Forms.TableLayoutPanel layoutPanel;
        private System.Windows.Forms.ToolStripButton buttonClose;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton buttonNotes;
        private System.Windows.Forms.ToolStripButton buttonP0;
        private System.Windows.Forms.ToolStripButton buttonN;
        private System.Windows.Forms.ToolStripButton buttonP1;
        private System.Windows.Forms.ToolStripButton buttonAction;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripLabel labelStep;
    }
}
