using System.ComponentModel;
using System.Windows.Forms;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    public partial class NewProjectControl
    {
        private IContainer components;
        private Panel panelBottom;
        private Splitter splitterBottom;
        private TableLayoutPanel tableLayout;
        private TreeView treeProject;
        private TreeView treeTemplates;
        private PropertyGrid projectProperties;
        private ImageList imageListLeft;
        private ImageList imageListRight;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(NewProjectControl));
            panelBottom = new Panel();
            projectProperties = new PropertyGrid();
            splitterBottom = new Splitter();
            tableLayout = new TableLayoutPanel();
            treeProject = new TreeView();
            treeTemplates = new TreeView();
            imageListLeft = new ImageList(components);
            imageListRight = new ImageList(components);
            panelBottom.SuspendLayout();
            tableLayout.SuspendLayout();
            SuspendLayout();
            // 
            // panelBottom
            // 
            panelBottom.Controls.Add(projectProperties);
            panelBottom.Dock = DockStyle.Bottom;
            panelBottom.Location = new System.Drawing.Point(0, 311);
            panelBottom.Margin = new Padding(0);
            panelBottom.Name = "panelBottom";
            panelBottom.Size = new System.Drawing.Size(600, 180);
            panelBottom.TabIndex = 0;
            // 
            // projectProperties
            // 
            projectProperties.CommandsVisibleIfAvailable = false;
            projectProperties.Dock = DockStyle.Fill;
            projectProperties.Location = new System.Drawing.Point(0, 0);
            projectProperties.Name = "projectProperties";
            projectProperties.Size = new System.Drawing.Size(600, 180);
            projectProperties.TabIndex = 0;
            projectProperties.ToolbarVisible = false;
            projectProperties.ViewBackColor = System.Drawing.SystemColors.Control;
            // 
            // splitterBottom
            // 
            splitterBottom.Dock = DockStyle.Bottom;
            splitterBottom.Enabled = false;
            splitterBottom.Location = new System.Drawing.Point(0, 308);
            splitterBottom.Margin = new Padding(0);
            splitterBottom.Name = "splitterBottom";
            splitterBottom.Size = new System.Drawing.Size(600, 3);
            splitterBottom.TabIndex = 1;
            splitterBottom.TabStop = false;
            // 
            // tableLayout
            // 
            tableLayout.ColumnCount = 2;
            tableLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayout.Controls.Add(treeProject, 1, 0);
            tableLayout.Controls.Add(treeTemplates, 0, 0);
            tableLayout.Dock = DockStyle.Fill;
            tableLayout.Location = new System.Drawing.Point(0, 0);
            tableLayout.Margin = new Padding(0);
            tableLayout.Name = "tableLayout";
            tableLayout.RowCount = 1;
            tableLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            tableLayout.Size = new System.Drawing.Size(600, 308);
            tableLayout.TabIndex = 2;
            // 
            // treeProject
            // 
            treeProject.BackColor = System.Drawing.SystemColors.Control;
            treeProject.BorderStyle = BorderStyle.FixedSingle;
            treeProject.Dock = DockStyle.Fill;
            treeProject.ImageIndex = 0;
            treeProject.ImageList = imageListLeft;
            treeProject.Location = new System.Drawing.Point(300, 0);
            treeProject.Margin = new Padding(0);
            treeProject.Name = "treeProject";
            treeProject.SelectedImageIndex = 0;
            treeProject.ShowNodeToolTips = true;
            treeProject.Size = new System.Drawing.Size(300, 308);
            treeProject.TabIndex = 1;
            treeProject.Text = "treeView2";
            // 
            // treeTemplates
            // 
            treeTemplates.BackColor = System.Drawing.SystemColors.Control;
            treeTemplates.BorderStyle = BorderStyle.FixedSingle;
            treeTemplates.Dock = DockStyle.Fill;
            treeTemplates.ImageIndex = 0;
            treeTemplates.ImageList = imageListLeft;
            treeTemplates.Location = new System.Drawing.Point(0, 0);
            treeTemplates.Margin = new Padding(0);
            treeTemplates.Name = "treeTemplates";
            treeTemplates.SelectedImageIndex = 0;
            treeTemplates.ShowNodeToolTips = true;
            treeTemplates.Size = new System.Drawing.Size(300, 308);
            treeTemplates.TabIndex = 0;
            treeTemplates.Text = "treeView1";
            treeTemplates.MouseClick += OnTemplateSelected;
            // 
            // imageListLeft
            // 
            imageListLeft.ImageStream = ((ImageListStreamer)(resources.GetObject("imageListLeft.ImageStream")));
            imageListLeft.TransparentColor = System.Drawing.Color.Transparent;
            imageListLeft.Images.SetKeyName(0, "IEC61131-Project.ico");
            imageListLeft.Images.SetKeyName(1, "IEC61131-ProjectLib.ico");
            imageListLeft.Images.SetKeyName(2, "IEC61131-Folder.ico");
            imageListLeft.Images.SetKeyName(3, "IEC61131-GlobalVariables.ico");
            imageListLeft.Images.SetKeyName(4, "IEC61131-Types.ico");
            imageListLeft.Images.SetKeyName(5, "IEC61131-Defines.ico");
            imageListLeft.Images.SetKeyName(6, "IEC61131-Profiles.ico");
            imageListLeft.Images.SetKeyName(7, "IEC61131-Graphic.ico");
            imageListLeft.Images.SetKeyName(8, "IEC61131-Prg.ico");
            imageListLeft.Images.SetKeyName(9, "IEC61131-FbdPrg.ico");
            imageListLeft.Images.SetKeyName(10, "IEC61131-IlPrg.ico");
            imageListLeft.Images.SetKeyName(11, "IEC61131-LdPrg.ico");
            imageListLeft.Images.SetKeyName(12, "IEC61131-SfcPrg.ico");
            imageListLeft.Images.SetKeyName(13, "IEC61131-StPrg.ico");
            imageListLeft.Images.SetKeyName(14, "IEC61131-XML.ico");
            imageListLeft.Images.SetKeyName(15, "IEC61131-WrongPrg.ico");
            // 
            // imageListRight
            // 
            imageListRight.ColorDepth = ColorDepth.Depth8Bit;
            imageListRight.ImageSize = new System.Drawing.Size(16, 16);
            imageListRight.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // NewProjectControl
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tableLayout);
            Controls.Add(splitterBottom);
            Controls.Add(panelBottom);
            Margin = new Padding(0);
            Name = "NewProjectControl";
            Padding = new Padding(0, 0, 0, 9);
            Size = new System.Drawing.Size(600, 500);
            panelBottom.ResumeLayout(false);
            tableLayout.ResumeLayout(false);
            ResumeLayout(false);

        }
    }
}
