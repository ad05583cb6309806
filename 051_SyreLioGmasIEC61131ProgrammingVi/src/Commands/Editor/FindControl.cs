/*
 * Hosts a find-and-replace panel over an editor. The text boxes and check boxes feed
 * Edit.FindReplace, and results land in a list box that is read back through raw Win32 list-box
 * messages. ShowModal wraps the control in a modal host window owned by the main window. The
 * control holds the editor only weakly, so every handler first checks Editor for null. The
 * isFindFirst field links the three buttons: while it is true, a click clears the result list and
 * a find adds the find-first bit; a successful find or replace clears it, and editing either text
 * box sets it back. Double-clicking a result line moves the editor to the position that line
 * names.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Windows.Forms;
using SyreLio.Core.UI;
using SyreLio.Core.WPF.ControlHost;
using SyreLio.GmasIEC61131Programming.ViewModel.Properties;
using SyreLio.GmasIEC61131Programming.Wrappers.W5;
using SyreLio.GmasIEC61131Programming.Wrappers.WinAPI;
using System.Windows.Interop;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Editor
{
    public class FindControl : UserControl
    {
        /// <summary>
        /// True while the next search starts a new pass. The constructor and OnTextForFindChanged
        /// set it, and a successful find, replace or replace-all clears it.
        /// </summary>
        private bool isFindFirst;
        /// <summary>
        /// Weak reference to the Edit, so this control does not keep the editor alive; it is read
        /// only through the Editor property.
        /// </summary>
        private WeakReference editRef;

        /// <summary>
        /// InitializeComponent must run before Editor is set, because the Editor setter calls
        /// UpdateAccessibility, which reads and enables the controls that InitializeComponent
        /// creates.
        /// </summary>
        public FindControl(Edit editor)
        {
            InitializeComponent();
            this.Editor = editor;
            isFindFirst = true;
        }

        /// <summary>
        /// Returns at once when editor is null. The initial texts are set after construction, so a
        /// non-empty find text raises TextChanged and re-runs UpdateAccessibility with the editor
        /// already attached. ShowDialog blocks until the host window closes.
        /// </summary>
        public static void ShowModal(Edit editor, string textForFind = "", string textForReplace = "", double width = 400, double height = 320)
        {
            if (editor == null)
                return;
            FindControl control = new FindControl(editor) { TextForFind = textForFind, TextForReplace = textForReplace };
            WfControlHostWindow window = new WfControlHostWindow(control, Resources.ShowModal_Close, "", "", true, MessageResult.Ok) { Title = Resources.FindControl_ShowModal_Find_and_Replace, Width = width, Height = height, ResizeMode = System.Windows.ResizeMode.NoResize };

            // Setting the WPF window's Owner to the main window's native handle ties the modal
            // dialog to the main window.
            IntPtr handle = new WindowInteropHelper(MainWindowHolder.Instance.MainWindow).Handle;
            WindowInteropHelper helper = new WindowInteropHelper(window);
            helper.Owner = handle;

            window.ShowDialog();
        }

        public Edit Editor
        {
            // Yields null both when no editor was set and when the referenced editor has been
            // collected.
            get { return this.editRef != null && this.editRef.IsAlive ? (this.editRef.Target as Edit) : null; }
            set
            {
                this.editRef = new WeakReference(value);
                this.UpdateAccessibility();
            }
        }

        public string TextForFind
        {
            get { return this.textBoxFind.Text; }
            set { this.textBoxFind.Text = value; }
        }

        public string TextForReplace
        {
            get { return this.textBoxReplace.Text; }
            set { this.textBoxReplace.Text = value; }
        }

        public bool MatchCase
        {
            get { return this.checkBoxCase.Checked; }
            set { this.checkBoxCase.Checked = value; }
        }

        public bool MatchWholeWordOnly
        {
            get { return this.checkBoxWholeWordOnly.Checked; }
            set { this.checkBoxWholeWordOnly.Checked = value; }
        }

        /// <summary>
        /// The lexer flags always skip comments and attributes, and the case and whole-word bits
        /// are ORed in from the check boxes. For example, Match case on and whole word off gives
        /// 0x80 | 0x40 | 0x100 = 0x1C0.
        /// </summary>
        protected uint FlagForFind
        {
            get
            {
                const uint lex_ignore_comments = 0x00000080;
                const uint lex_ignore_attributes = 0x00000040;
                const uint find_match_case = 0x00000100;
                const uint find_match_whole_word_only = 0x00000001;
                uint flag = lex_ignore_comments | lex_ignore_attributes;
                if (this.MatchCase)
                    flag = flag | find_match_case;
                if (this.MatchWholeWordOnly)
                    flag = flag | find_match_whole_word_only;
                return flag;
            }
        }

        /// <summary>
        /// Computes the same bits as FlagForFind, for the single-replace path.
        /// </summary>
        protected uint FlagForReplace
        {
            get
            {
                const uint lex_ignore_comments = 0x00000080;
                const uint lex_ignore_attributes = 0x00000040;
                const uint find_match_case = 0x00000100;
                const uint find_match_whole_word_only = 0x00000001;
                uint flag = lex_ignore_comments | lex_ignore_attributes;
                if (this.MatchCase)
                    flag = flag | find_match_case;
                if (this.MatchWholeWordOnly)
                    flag = flag | find_match_whole_word_only;
                return flag;
            }
        }

        /// <summary>
        /// Adds ignore_if_go_to_eof to the find bits. With both check boxes off the value is 0x80 |
        /// 0x40 | 0x2 = 0xC2.
        /// </summary>
        protected uint FlagForReplaceAll
        {
            get
            {
                const uint lex_ignore_comments = 0x00000080;
                const uint lex_ignore_attributes = 0x00000040;
                const uint ignore_if_go_to_eof = 0x00000002;
                const uint find_match_case = 0x00000100;
                const uint find_match_whole_word_only = 0x00000001;
                uint flag = lex_ignore_comments | lex_ignore_attributes | ignore_if_go_to_eof;
                if (this.MatchCase)
                    flag = flag | find_match_case;
                if (this.MatchWholeWordOnly)
                    flag = flag | find_match_whole_word_only;
                return flag;
            }
        }

        /// <summary>
        /// Replace actions need a live editor that is not read-only. This also decides whether the
        /// replace text box is enabled.
        /// </summary>
        protected bool CanReplace
        {
            get { return this.Editor != null && !this.Editor.IsReadOnly(); }
        }

        /// <summary>
        /// On the first pass of a search the value is find_first | find_passing = 0x11; after that
        /// it is find_passing alone, 0x01.
        /// </summary>
        protected uint FindCommand
        {
            get
            {
                const uint find_passing = 0x00000001;
                const uint find_first = 0x00000010;
                return this.isFindFirst ? find_first | find_passing : find_passing;
            }
        }

        protected uint ReplaceCommand
        {
            get 
            {
                const uint replace_them_all_with_prompt = 0x00000002;
                return replace_them_all_with_prompt;
            }
        }

        protected uint ReplaceAllCommand
        {
            get 
            {
                const uint replace_them_all = 0x00000004;
                return replace_them_all;
            }
        }

        /// <summary>
        /// Does nothing without an editor; an empty find text only puts a message in the list.
        /// </summary>
        void OnFindNextClick(object sender, EventArgs e)
        {
            if (this.Editor == null)
                return;
            if (string.IsNullOrEmpty(this.TextForFind))
            {
                this.ClearAndInsertText(Resources.FindControl_OnFindNextClick_Text_to_find_not_specified);
                return;
            }
            if (this.isFindFirst)
                this.ClearResults();

            // The list box's native handle is passed to FindReplace along with the text, command
            // and flags.
            int res = this.Editor.FindReplace(this.TextForFind, "", this.FindCommand, this.FlagForFind, this.listBoxResults.Handle);

            // Pending window messages are processed before the result bits are tested.
            Application.DoEvents();
            const int OPERATION_SUCCESS = 0x00000001;
            // Bit 0x1 of the result marks success, and the next click then continues the same pass
            // instead of clearing the list.
            if ((res & OPERATION_SUCCESS) == OPERATION_SUCCESS)
            {
                this.isFindFirst = false;
                this.SelectLastListBoxItem();
                return;
            }
            this.ClearAndInsertText(Resources.FindControl_OnFindNextClick_Nothing_was_found);
        }

        /// <summary>
        /// Same checks as Find Next, plus a non-empty replace text. Success is read from bit 0x2,
        /// not 0x1.
        /// </summary>
        void OnReplaceClick(object sender, EventArgs e)
        {
            if (this.Editor == null)
                return;
            if (string.IsNullOrEmpty(this.TextForFind))
            {
                this.ClearAndInsertText(Resources.FindControl_OnFindNextClick_Text_to_find_not_specified);
                return;
            }
            if (string.IsNullOrEmpty(this.TextForReplace))
            {
                this.ClearAndInsertText(Resources.FindControl_OnReplaceClick_Text_to_replace_not_specified);
                return;
            }
            if (this.isFindFirst)
                this.ClearResults();

            int res = this.Editor.FindReplace(this.TextForFind, this.TextForReplace, this.ReplaceCommand, this.FlagForReplace, this.listBoxResults.Handle);
            const int REPLACE_SUCCESS = 0x00000002;
            if ((res & REPLACE_SUCCESS) == REPLACE_SUCCESS)
            {
                this.isFindFirst = false;
                this.SelectLastListBoxItem();
                return;
            }
            this.ClearAndInsertText(Resources.FindControl_OnReplaceClick_Nothing_was_replaced);
        }

        /// <summary>
        /// Like Replace, but sends replace_them_all with FlagForReplaceAll, and on success it does
        /// not select the last list item.
        /// </summary>
        void OnReplaceAllClick(object sender, EventArgs e)
        {
            if (this.Editor == null)
                return;
            if (string.IsNullOrEmpty(this.TextForFind))
            {
                this.ClearAndInsertText(Resources.FindControl_OnFindNextClick_Text_to_find_not_specified);
                return;
            }
            if (string.IsNullOrEmpty(this.TextForReplace))
            {
                this.ClearAndInsertText(Resources.FindControl_OnReplaceClick_Text_to_replace_not_specified);
                return;
            }
            if (this.isFindFirst)
            {
                this.ClearResults();
                this.SelectLastListBoxItem();
            }

            int res = this.Editor.FindReplace(this.TextForFind, this.TextForReplace, this.ReplaceAllCommand, this.FlagForReplaceAll, this.listBoxResults.Handle);
            const int REPLACE_ALL_SUCCESS = 0x00000002;
            if ((res & REPLACE_ALL_SUCCESS) == REPLACE_ALL_SUCCESS)
            {
                this.isFindFirst = false;
                return;
            }
            this.ClearAndInsertText(Resources.FindControl_OnReplaceClick_Nothing_was_replaced);
            return;
        }

        /// <summary>
        /// Wired to TextChanged on both the find box and the replace box, so editing either one
        /// starts a new search pass and re-evaluates which buttons are enabled.
        /// </summary>
        void OnTextForFindChanged(object sender, EventArgs e)
        {
            this.isFindFirst = true;
            this.UpdateAccessibility();
        }

        /// <summary>
        /// Find needs an editor and find text; Replace and Replace All also need CanReplace and
        /// replace text. For example, a read-only editor with both texts filled enables only Find
        /// and disables the replace box.
        /// </summary>
        private void UpdateAccessibility()
        {
            bool findEnabled = (this.Editor != null && !string.IsNullOrEmpty(this.TextForFind));
            this.buttonFind.Enabled = findEnabled;
            bool replaceEnabled = (this.CanReplace && !string.IsNullOrEmpty(this.TextForReplace) && !string.IsNullOrEmpty(this.TextForFind));
            this.textBoxReplace.Enabled = this.CanReplace;
            this.buttonReplace.Enabled = replaceEnabled;
            this.buttonReplaceAll.Enabled = replaceEnabled; 
        }

        /// <summary>
        /// Appends a line and selects it. Any exception from the list box is swallowed, so status
        /// messages never throw out of a handler.
        /// </summary>
        public void InsertText(string text)
        {
            try
            {
                this.listBoxResults.Items.Add(text);
                this.SelectLastListBoxItem();
            }
            catch
            { }
        }

        public void SelectLastListBoxItem()
        {
            SelectLastListBoxItem(this.listBoxResults.Handle);
        }

        /// <summary>
        /// Used for every status message, so afterwards the list holds only that one line.
        /// </summary>
        public void ClearAndInsertText(string text)
        {
            this.ClearResults();
            this.InsertText(text);
        }

        public void ClearResults()
        {
            this.listBoxResults.Items.Clear();
        }

        /// <summary>
        /// Standard Win32 list-box message codes, sent through CWnd.SendMessage to a native handle.
        /// </summary>
        const int LB_SETCURSEL  = 0x0186;
        const int LB_GETCURSEL = 0x0188;
        const int LB_GETCOUNT = 0x018B;
        const int LB_GETTEXT = 0x0189;
        const int LB_GETTEXTLEN = 0x018A;
        /// <summary>
        /// Returns the zero-based selected index, or -1 (LB_ERR) when nothing is selected.
        /// </summary>
        public static int GetListBoxSelectedItem(IntPtr hWnd)
        {
            return CWnd.SendMessage(hWnd, LB_GETCURSEL, 0, IntPtr.Zero);
        }

        public static void SetListBoxSelectedItem(IntPtr hWnd, int index)
        {
            CWnd.SendMessage(hWnd, LB_SETCURSEL, index, IntPtr.Zero);
        }

        public static string GetListBoxItemText(IntPtr hWnd, int index)
        {
            // The buffer holds at least 4096 characters, or the item's length plus terminator.
            int length = CWnd.SendMessage(hWnd, LB_GETTEXTLEN, index, IntPtr.Zero);
            StringBuilder buffer = new StringBuilder(Math.Max(4 * 1024, length + 1));
            CWnd.SendMessage(hWnd, LB_GETTEXT, index, buffer);
            return buffer.ToString();
        }

        public static string GetListBoxSelectedItemText(IntPtr hWnd)
        {
            int index = GetListBoxSelectedItem(hWnd);
            return GetListBoxItemText(hWnd, index);
        }

        public static int GetListBoxItemsCount(IntPtr hWnd)
        {
            return CWnd.SendMessage(hWnd, LB_GETCOUNT, 0, IntPtr.Zero);
        }

        /// <summary>
        /// Selects index count - 1; an empty list is left untouched.
        /// </summary>
        public static void SelectLastListBoxItem(IntPtr hWnd)
        {
            int count = GetListBoxItemsCount(hWnd);
            if (count > 0)
            {
                SetListBoxSelectedItem(hWnd, count - 1);
            }
        }

        /// <summary>
        /// Joins all item texts with CRLF. The separator is added only once the text so far is
        /// non-empty, so items "", "a", "b" give "a\r\nb".
        /// </summary>
        public static string GetListBoxText(IntPtr hWnd)
        {
            string text = "";
            int count = GetListBoxItemsCount(hWnd);
            for (int i = 0; i < count; i++)
            {
                if (!string.IsNullOrEmpty(text))
                    text = text + "\r\n";
                text = text + GetListBoxItemText(hWnd, i);
            }
            return text;
        }

        /// <summary>
        /// Parses the selected result line as a position that ends at its second colon, followed by
        /// text to look up. For example, "A:12: foo" has colons at 1 and 4, so LocateError gets
        /// "A:12:" and "foo" is searched for.
        /// </summary>
        void OnListDoubleClick(object sender, EventArgs e)
        {
            if (this.Editor == null)
                return;
            string text = GetListBoxItemText(this.listBoxResults.Handle, GetListBoxSelectedItem(this.listBoxResults.Handle));
            if (string.IsNullOrEmpty(text))
                return;

            int pos = text.IndexOf(':');
            // A line with no colon, one that starts with a colon, or one with only a single colon
            // is ignored.
            if (pos < 1)
                return;
            pos = text.IndexOf(':', pos + 1);
            if (pos < 1)
                return;
            string position = text.Substring(0, pos + 1);
            position = position.Trim();
            this.Editor.LocateError(position);
            Application.DoEvents();

            string searchText = text.Substring(pos + 1);
            searchText = searchText.Trim();
            const uint find_first_passing = 0x00000011;
            // find_first_passing equals find_first | find_passing from FindCommand. A zero handle
            // is passed instead of the list box's, and the result is not checked.
            this.Editor.FindReplace(searchText, "", find_first_passing, this.FlagForFind, IntPtr.Zero);
            Application.DoEvents();
            return;
        }

        #region Base

        /// <summary>
        /// Clears the result list before the components and the base control are disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.ClearResults();
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private IContainer components;
        private SplitContainer splitContainer;
        private Panel panelTop;
        private Panel panelBottom;

        private Button buttonReplaceAll;
        private Button buttonReplace;
        private Button buttonFind;
        /// <summary>
        /// Its native Handle is what FindReplace and the static LB_* helpers operate on.
        /// </summary>
        private ListBox listBoxResults;
        private TextBox textBoxReplace;
        private TextBox textBoxFind;
        private Label labelReplace;
        private Label labelFind;
        private CheckBox checkBoxCase;
        private CheckBox checkBoxWholeWordOnly;

        /// <summary>
        /// Lays out a horizontal split with a fixed splitter at 110: the top holds the inputs,
        /// check boxes and three buttons, and the bottom holds the result list. Both text boxes'
        /// TextChanged go to OnTextForFindChanged, the buttons go to their click handlers, and a
        /// list double-click goes to OnListDoubleClick.
        /// </summary>
        private void InitializeComponent()
        {
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.panelTop = new System.Windows.Forms.Panel();
            this.checkBoxCase = new System.Windows.Forms.CheckBox();
            this.checkBoxWholeWordOnly = new System.Windows.Forms.CheckBox();
            this.textBoxReplace = new System.Windows.Forms.TextBox();
            this.textBoxFind = new System.Windows.Forms.TextBox();
            this.labelReplace = new System.Windows.Forms.Label();
            this.labelFind = new System.Windows.Forms.Label();
            this.buttonReplaceAll = new System.Windows.Forms.Button();
            this.buttonReplace = new System.Windows.Forms.Button();
            this.buttonFind = new System.Windows.Forms.Button();
            this.panelBottom = new System.Windows.Forms.Panel();
            this.listBoxResults = new System.Windows.Forms.ListBox();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.panelTop.SuspendLayout();
            this.panelBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer
            // 
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.IsSplitterFixed = true;
            this.splitContainer.Location = new System.Drawing.Point(0, 0);
            this.splitContainer.Name = "splitContainer";
            this.splitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.panelTop);
            this.splitContainer.Panel1MinSize = 110;
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this.panelBottom);
            this.splitContainer.Panel2MinSize = 20;
            this.splitContainer.Size = new System.Drawing.Size(390, 220);
            this.splitContainer.SplitterDistance = 110;
            this.splitContainer.TabIndex = 0;
            // 
            // panelTop
            // 
            this.panelTop.Controls.Add(this.checkBoxCase);
            this.panelTop.Controls.Add(this.checkBoxWholeWordOnly);
            this.panelTop.Controls.Add(this.textBoxReplace);
            this.panelTop.Controls.Add(this.textBoxFind);
            this.panelTop.Controls.Add(this.labelReplace);
            this.panelTop.Controls.Add(this.labelFind);
            this.panelTop.Controls.Add(this.buttonReplaceAll);
            this.panelTop.Controls.Add(this.buttonReplace);
            this.panelTop.Controls.Add(this.buttonFind);
            this.panelTop.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelTop.Location = new System.Drawing.Point(0, 0);
            this.panelTop.Name = "panelTop";
            this.panelTop.Size = new System.Drawing.Size(390, 110);
            this.panelTop.TabIndex = 0;
            // 
            // checkBoxCase
            // 
            this.checkBoxCase.AutoSize = true;
            this.checkBoxCase.Location = new System.Drawing.Point(147, 76);
            this.checkBoxCase.Name = "checkBoxCase";
            this.checkBoxCase.Size = new System.Drawing.Size(82, 17);
            this.checkBoxCase.TabIndex = 8;
            this.checkBoxCase.Text = Resources.FindControl_InitializeComponent_Match_case;
            this.checkBoxCase.UseVisualStyleBackColor = true;
            // 
            // checkBoxWholeWordOnly
            // 
            this.checkBoxWholeWordOnly.AutoSize = true;
            this.checkBoxWholeWordOnly.Location = new System.Drawing.Point(5, 76);
            this.checkBoxWholeWordOnly.Name = "checkBoxWholeWordOnly";
            this.checkBoxWholeWordOnly.Size = new System.Drawing.Size(135, 17);
            this.checkBoxWholeWordOnly.TabIndex = 7;
            this.checkBoxWholeWordOnly.Text = Resources.FindControl_InitializeComponent_Match_whole_word_only;
            this.checkBoxWholeWordOnly.UseVisualStyleBackColor = true;
            // 
            // textBoxReplace
            // 
            this.textBoxReplace.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.textBoxReplace.Location = new System.Drawing.Point(81, 45);
            this.textBoxReplace.Name = "textBoxReplace";
            this.textBoxReplace.Size = new System.Drawing.Size(224, 20);
            this.textBoxReplace.TabIndex = 6;
            this.textBoxReplace.TextChanged += new EventHandler(this.OnTextForFindChanged);
            // 
            // textBoxFind
            // 
            this.textBoxFind.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.textBoxFind.Location = new System.Drawing.Point(81, 16);
            this.textBoxFind.Name = "textBoxFind";
            this.textBoxFind.Size = new System.Drawing.Size(224, 20);
            this.textBoxFind.TabIndex = 5;
            this.textBoxFind.TextChanged += new EventHandler(this.OnTextForFindChanged);
            // 
            // labelReplace
            // 
            this.labelReplace.AutoSize = true;
            this.labelReplace.Location = new System.Drawing.Point(2, 48);
            this.labelReplace.Name = "labelReplace";
            this.labelReplace.Size = new System.Drawing.Size(72, 13);
            this.labelReplace.TabIndex = 4;
            this.labelReplace.Text = Resources.FindControl_InitializeComponent_Replace_with;
            // 
            // labelFind
            // 
            this.labelFind.AutoSize = true;
            this.labelFind.Location = new System.Drawing.Point(2, 19);
            this.labelFind.Name = "labelFind";
            this.labelFind.Size = new System.Drawing.Size(56, 13);
            this.labelFind.TabIndex = 3;
            this.labelFind.Text = Resources.FindControl_InitializeComponent_Find_what;
            // 
            // buttonReplaceAll
            // 
            this.buttonReplaceAll.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.buttonReplaceAll.Location = new System.Drawing.Point(313, 72);
            this.buttonReplaceAll.Name = "buttonReplaceAll";
            this.buttonReplaceAll.Size = new System.Drawing.Size(75, 23);
            this.buttonReplaceAll.TabIndex = 2;
            this.buttonReplaceAll.Text = Resources.FindControl_InitializeComponent_Replace_All;
            this.buttonReplaceAll.UseVisualStyleBackColor = true;
            this.buttonReplaceAll.Click += new EventHandler(this.OnReplaceAllClick);
            // 
            // buttonReplace
            // 
            this.buttonReplace.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.buttonReplace.Location = new System.Drawing.Point(313, 43);
            this.buttonReplace.Name = "buttonReplace";
            this.buttonReplace.Size = new System.Drawing.Size(75, 23);
            this.buttonReplace.TabIndex = 1;
            this.buttonReplace.Text = Resources.FindControl_InitializeComponent_Replace;
            this.buttonReplace.UseVisualStyleBackColor = true;
            this.buttonReplace.Click += new EventHandler(this.OnReplaceClick);
            // 
            // buttonFind
            // 
            this.buttonFind.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.buttonFind.Location = new System.Drawing.Point(313, 14);
            this.buttonFind.Name = "buttonFind";
            this.buttonFind.Size = new System.Drawing.Size(75, 23);
            this.buttonFind.TabIndex = 0;
            this.buttonFind.Text = Resources.FindControl_InitializeComponent_Find_Next;
            this.buttonFind.UseVisualStyleBackColor = true;
            this.buttonFind.Click += new EventHandler(this.OnFindNextClick);
            // 
            // panelBottom
            // 
            this.panelBottom.Controls.Add(this.listBoxResults);
            this.panelBottom.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelBottom.Location = new System.Drawing.Point(0, 0);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.Padding = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.panelBottom.Size = new System.Drawing.Size(390, 106);
            this.panelBottom.TabIndex = 0;
            // 
            // listBoxResults
            // 
            this.listBoxResults.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listBoxResults.FormattingEnabled = true;
            this.listBoxResults.Location = new System.Drawing.Point(3, 0);
            this.listBoxResults.Name = "listBoxResults";
            this.listBoxResults.Size = new System.Drawing.Size(384, 106);
            this.listBoxResults.TabIndex = 0;
            this.listBoxResults.DoubleClick += new EventHandler(this.OnListDoubleClick);
            // 
            // FindControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer);
            this.MinimumSize = new System.Drawing.Size(300, 150);
            this.Name = "FindControl";
            this.Size = new System.Drawing.Size(390, 220);
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.panelTop.ResumeLayout(false);
            this.panelTop.PerformLayout();
            this.panelBottom.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
        #endregion //Base
    }
}
