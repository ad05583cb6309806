namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.Tools
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public partial class FunctionBlocksDepositary
    {
        private IContainer components;
        private TreeView treeView;
        private ImageList imageList;
        private Panel panelFilter;
        private Button buttonShowHide;
        private TextBox textBoxFilter;
        private ToolTip toolTip;
        private Button buttonFind;
        private ImageList imageListButton;
        private Panel panelTextHolder;

        private void InitializeComponent()
        {
            components = new Container();
            var resources = new ComponentResourceManager(typeof(FunctionBlocksDepositary));
            treeView = new TreeView();
            imageList = new ImageList(components);
            panelFilter = new Panel();
            buttonShowHide = new Button();
            imageListButton = new ImageList(components);
            buttonFind = new Button();
            panelTextHolder = new Panel();
            textBoxFilter = new TextBox();
            toolTip = new ToolTip(components);
            panelFilter.SuspendLayout();
            panelTextHolder.SuspendLayout();
            SuspendLayout();

            // treeView
            treeView.AllowDrop = true;
            treeView.BorderStyle = BorderStyle.None;
            treeView.Dock = DockStyle.Fill;
            treeView.ImageIndex = 0;
            treeView.ImageList = imageList;
            treeView.Location = new Point(0, 0);
            treeView.Margin = new Padding(0);
            treeView.Name = "treeView";
            treeView.HideSelection = false;
            treeView.SelectedImageIndex = 0;
            treeView.ShowNodeToolTips = true;
            treeView.Size = new Size(200, 240);
            treeView.TabIndex = 2;
            treeView.DrawMode = TreeViewDrawMode.OwnerDrawText;
            treeView.DrawNode += DrawTreeNode;
            treeView.ItemDrag += TreeViewItemDrag;
            treeView.DragOver += DragOverTreeView;
            treeView.MouseDoubleClick += TreeViewDoubleClick;
            treeView.MouseDown += MouseDownTreeView;
            treeView.KeyDown += KeyDownTreeView;

            // imageList
            imageList.ImageStream = (ImageListStreamer)resources.GetObject("imageList.ImageStream");
            imageList.TransparentColor = Color.Transparent;
            imageList.Images.SetKeyName(0, "IEC61131-FolderBlue.ico");
            imageList.Images.SetKeyName(1, "IEC61131-FolderGreen.ico");
            imageList.Images.SetKeyName(2, "IEC61131-FolderRed.ico");
            imageList.Images.SetKeyName(3, "IEC61131-FolderGray.ico");
            imageList.Images.SetKeyName(4, "IEC61131-Folder.ico");
            imageList.Images.SetKeyName(5, "IEC61131-AddFB.ico");
            imageList.Images.SetKeyName(6, "IEC61131-AddFunc.ico");
            imageList.Images.SetKeyName(7, "IEC61131-AddOperator.ico");
            imageList.Images.SetKeyName(8, "IEC61131-AddVar.ico");

            // panelFilter
            panelFilter.Anchor = AnchorStyles.Top;
            panelFilter.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            panelFilter.BackColor = SystemColors.Window;
            panelFilter.Controls.Add(buttonShowHide);
            panelFilter.Controls.Add(buttonFind);
            panelFilter.Controls.Add(panelTextHolder);
            panelFilter.Location = new Point(44, 0);
            panelFilter.Margin = new Padding(0);
            panelFilter.Name = "panelFilter";
            panelFilter.Size = new Size(156, 22);
            panelFilter.TabIndex = 3;

            // buttonShowHide
            buttonShowHide.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            buttonShowHide.FlatStyle = FlatStyle.Flat;
            buttonShowHide.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            buttonShowHide.ImageIndex = 0;
            buttonShowHide.ImageList = imageListButton;
            buttonShowHide.Location = new Point(0, 0);
            buttonShowHide.Margin = new Padding(0);
            buttonShowHide.Name = "buttonShowHide";
            buttonShowHide.Size = new Size(20, 20);
            buttonShowHide.TabIndex = 0;
            buttonShowHide.TextAlign = ContentAlignment.TopCenter;
            buttonShowHide.TextImageRelation = TextImageRelation.ImageBeforeText;
            toolTip.SetToolTip(buttonShowHide, "Show/Hide FB Filters Bar");
            buttonShowHide.UseVisualStyleBackColor = true;
            buttonShowHide.Click += OnSizeButtonClicked;

            // imageListButton
            imageListButton.ImageStream = (ImageListStreamer)resources.GetObject("imageListButton.ImageStream");
            imageListButton.TransparentColor = Color.Transparent;
            imageListButton.Images.SetKeyName(0, "duble_arrow_white_right.png");
            imageListButton.Images.SetKeyName(1, "duble_arrow_white.png");

            // buttonFind
            buttonFind.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            buttonFind.FlatStyle = FlatStyle.Flat;
            buttonFind.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            buttonFind.Image = Properties.Resources.ProgramContextMenuEditFindImage;
            buttonFind.Location = new Point(24, 0);
            buttonFind.Margin = new Padding(0);
            buttonFind.Name = "buttonFind";
            buttonFind.Size = new Size(20, 20);
            buttonFind.TabIndex = 2;
            buttonFind.TextAlign = ContentAlignment.TopCenter;
            buttonFind.TextImageRelation = TextImageRelation.ImageBeforeText;
            toolTip.SetToolTip(buttonFind, "Find FB");
            buttonFind.UseVisualStyleBackColor = true;
            buttonFind.Click += OnFindClick;

            // panelTextHolder
            panelTextHolder.BorderStyle = BorderStyle.FixedSingle;
            panelTextHolder.Controls.Add(textBoxFilter);
            panelTextHolder.Location = new Point(0, 0);
            panelTextHolder.Name = "panelTextHolder";
            panelTextHolder.Size = new Size(78, 20);
            panelTextHolder.TabIndex = 3;

            // textBoxFilter
            textBoxFilter.BorderStyle = BorderStyle.None;
            textBoxFilter.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 177);
            textBoxFilter.Location = new Point(1, 2);
            textBoxFilter.Margin = new Padding(0);
            textBoxFilter.MaxLength = 32;
            textBoxFilter.Name = "textBoxFilter";
            textBoxFilter.Size = new Size(76, 15);
            textBoxFilter.TabIndex = 1;
            toolTip.SetToolTip(textBoxFilter, "Enter FB Filter");
            textBoxFilter.WordWrap = false;
            textBoxFilter.TextChanged += OnFilterChanged;
            textBoxFilter.GotFocus += OnFilterGotFocus;
            textBoxFilter.LostFocus += OnFilterLostFocus;

            // FunctionBlocksDepositary
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(panelFilter);
            Controls.Add(treeView);
            Name = "FunctionBlocksDepositary";
            Size = new Size(200, 240);
            Resize += OnControlResize;
            HandleDestroyed += OnHandleDestroyed;
            panelFilter.ResumeLayout(false);
            panelTextHolder.ResumeLayout(false);
            panelTextHolder.PerformLayout();
            ResumeLayout(false);
        }
    }
}
