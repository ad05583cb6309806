using SyreLio.Controller.Command;
using SyreLio.Core.Model;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.ViewModel.Menu;
using SyreLio.GmasIEC61131Programming.Wrappers.W5;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Input;
using CommandLine = SyreLio.GmasIEC61131Programming.View.ProgramEditors.ContextMenu.ShowContextMenuSpylistIECCommand;
using IContProj = SyreLio.GmasIEC61131Programming.Model.IProjectContainer;
using W5TooltipInfos = SyreLio.GmasIEC61131Programming.Wrappers.W5.W5TooltipInfos;

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.Tools
{
    /// <summary>
    /// Spylist control hosting the native spylist editor in a winForm control
    /// </summary>
    public class SpylistControl : UserControl, IContextMenuOwner, IContextMenuPresenter, IHelpService
    {
        #region Constructors
        public SpylistControl()
        {
            Initialize();
        }

        public SpylistControl(ProjectModel project)
        {
            Project = project;
            Initialize();
        }

        /// <summary>
        /// No native editor exists yet, so setting the POU here only records the path. The list is
        /// loaded when CreateWin32 runs.
        /// </summary>
        public SpylistControl(IContProj pou)
        {
            POU = pou;
            Initialize();
        }
        #endregion

        #region Methods
        private void Initialize()
        {
            InitializeComponent();
            InitializeContextMenu();
        }

        // Initialize context menu
        private void InitializeContextMenu()
        {
            ContextMenuObject = new ContextMenuStrip();
            ContextMenuCommand = CommandRepository.Instance.GetCommand(typeof(CommandLine));
        }

        /// <summary>
        /// Gets or set Database connection Client version (DBL Size of project)
        /// </summary>
        public uint DatabaseClient
        {
            // With no project the value reads as 0, and assignments are dropped.
            get { return Project != null ? Project.DatabaseClient : 0; }
            set { if (Project != null) Project.DatabaseClient = value; }
        }

        /// <summary>
        /// Gets or set Database connection Project version (Project version, valid only for real projects) 
        /// Set to 0 for others
        /// </summary>
        public uint DatabaseProject
        {
            get { return Project != null ? Project.DatabaseProject : 0; }
            set { if (Project != null) Project.DatabaseProject = value; }
        }

        /// <summary>
        /// Selected project
        /// </summary>
        public ProjectModel Project
        {
            // The project is held through a WeakReference, so this control never keeps it alive.
            // Once it is collected the getter returns null, which is why every user checks for
            // null.
            get { return (weakRefPrj != null && weakRefPrj.IsAlive) ? weakRefPrj.Target as ProjectModel : null; }
            set { weakRefPrj = (value != null) ? new WeakReference(value) : null; }
        }

        /// <summary>
        /// Is Project running?
        /// </summary>
        public bool IsApplicationRun
        {
            get { return (Project != null) && (Project.IsProjectApplicationRun); } 
        }

        /// <summary>
        /// Gets or set POU visible in editor
        /// </summary>
        public IContProj POU
        {
            get { return (weakRefPou != null && weakRefPou.IsAlive) ? weakRefPou.Target as IContProj : null; }
            // The previous POU's list is saved first, while SpylistPath still points at its file.
            // Changing SpylistPath before this call would write the old content into the new POU's
            // file.
            set
            {
                // Save spy list from previous selected POU
                if (POU != null) SaveSpylist();

                // Setting a POU also replaces Project. Setting null clears Project but leaves
                // SpylistPath at its last value.
                if (value != null)
                {
                    // Set new weak reference POU
                    weakRefPou = new WeakReference(value);

                    // Set project in POU model
                    Project = value.Project;

                    //Set Spylist path for POU
                    SpylistPath = MakeSpylistPath(value);
                }
                else
                {
                    // Set new weak reference POU
                    weakRefPou = null;

                    // Set project to null in POU model
                    Project = null;
                }
            }
        }
        #endregion

        #region Keyboard Event
        // To be sure all key are send to the editor
        void KeyDownPrev(object sender, PreviewKeyDownEventArgs e)
        {
            // Tab and arrow keys normally move focus between controls. Marking them as input keys
            // lets them reach the editor.
            if (!e.IsInputKey)
            {
                if (e.KeyCode == Keys.Tab   || e.KeyCode == Keys.Up || e.KeyCode == Keys.Down || 
                    e.KeyCode == Keys.Left || e.KeyCode == Keys.Right)
                    e.IsInputKey = true;
            }
        }

        // For edition shortcut key (Undo, Redo)
        protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
        {
            // Without an editor nothing is forwarded, and the PreviewKeyDown event is not raised
            // either.
            if (innerEditor == null)
                return;

            // Modifiers are compared exactly, so Ctrl+Shift+Z does not match. Handled shortcuts
            // skip the base call, so KeyDownPrev never sees them.
            if (e.Modifiers == Keys.Control && (e.KeyCode == Keys.Z))
            {
                if (innerEditor.CanUndo())
                    innerEditor.Undo();
            }
            else if (e.Modifiers == Keys.Control && (e.KeyCode == Keys.Y))
            {
                if (innerEditor.CanRedo())
                    innerEditor.Redo();
            }
            else if ((e.Modifiers == Keys.Control && e.KeyCode == Keys.C) || (e.Modifiers == Keys.Control && e.KeyCode == Keys.Insert))
            {
                if (innerEditor.CanCopy())
                    innerEditor.Copy();
            }
            else if ((e.Modifiers == Keys.Control && e.KeyCode == Keys.V) || (e.Modifiers == Keys.Shift && e.KeyCode == Keys.Insert))
            {
                if (innerEditor.CanPaste())
                    innerEditor.Paste();
            }
            else if ((e.Modifiers == Keys.Control && e.KeyCode == Keys.X) || (e.Modifiers == Keys.Shift && e.KeyCode == Keys.Delete))
            {
                if (innerEditor.CanCut())
                    innerEditor.Cut();
            }
            else if ((e.Modifiers == Keys.Control && e.KeyCode == Keys.D))
            {
                // Duplication goes through the clipboard, so its previous content is replaced.
                if (innerEditor.CanCut())
                {
                    innerEditor.Copy();
                    innerEditor.Paste();
                }
            }
            else
                base.OnPreviewKeyDown(e);
        }
        #endregion

        #region Win32 Code specific behavior
        /// <summary>
        /// Windows Procedure to manage control event 
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            const int WM_COMMAND = 0x0111;
            const uint EWN_RIGHTCLICK = 2;

            if (m.Msg == WM_COMMAND)
            {
                uint wParam = (uint)m.WParam;

                // WM_COMMAND from a child window packs the notification code in the high word of
                // WParam and the control id in the low word. For example, wParam 0x000203EB gives
                // notify 2 and id 1003.
                uint notify = (wParam >> 16);
                uint id = wParam & 0xffff;

                // SpylistID ?
                if (id == SpylistID)
                {
                    // Divide Code for each notification
                    switch (notify)
                    {
                        case EWN_RIGHTCLICK:
                            ShowContextMenu();
                            break;
                    }
                }
            }
            // The base procedure runs for every message, handled or not, so default processing is
            // kept.
            base.WndProc(ref m);
        }

        #endregion

        #region Code editor method
        /// <summary>
        ///  Create Win32 
        /// </summary>
        public void CreateWin32()
        {
            // Create inner control
            CreateInnerControl();
            // Resize Editor
            ResizeControl();

            // Call to resolve project issue
            SelectProject();
        }

        // Create CodeEditor object 
        private void CreateInnerControl()
        {
            // The editor is parented to this control's handle, so creating it also forces that
            // handle to exist.
            innerEditor = new EditTL();

            const uint SpylistID = 1003;

            innerEditor.CreateSpylict(0x50800000, 0, 0, 50, 50, Handle, SpylistID);

            const uint dontEnableAutoEdit = 0xFFFFFFFF;
            innerEditor.SetAutoEdit(dontEnableAutoEdit);
        }
        #endregion

        #region Spylist method

        private const uint SpylistID = 1003;

        private EditTL innerEditor;

        private WeakReference weakRefPrj;
        private WeakReference weakRefPou;

        private IContainer components = new Container();

        // Selects POU to be shown in spylist
        public void SelectProject(IContProj pou)
        {
            POU = pou;
            SelectProject();
        }

        // Selects Project to be shown in spylist
        public void SelectProject(ProjectModel project)
        {
            Project = project;
            SelectProject();
        }

        //  Load Spylist
        public void SelectProject()
        {
            // Check project if exist
            if (Project == null)
                return;

            // Check if spylist control was initialized and created in unmanaged code
            if (innerEditor == null)
                return;

            // The project folder is given to the editor before the list is loaded. When no list
            // path exists, the editor is shown read-only.
            innerEditor.SetProjectPath(Project.Folder);
            // If spylist path for POU exists then load it
            if (!string.IsNullOrEmpty(SpylistPath))
            {
                // Set spylist control in editable mode
                innerEditor.SetEnable(true);
                // Load project's spylist for POU
                innerEditor.Load(SpylistPath);
            }
            else // Spylist path is empty
            {
                // Set spylist control in non editable mode
                innerEditor.SetEnable(false);
            }
            // Enable debugging status
            EnableDebugging(IsApplicationRun);
        }

        private delegate void CrossThreadCallbackBool(bool enabled);

        // Set/Reset debugging status in spylist control
        public void EnableDebugging(bool enable)
        {
            // This may be called from a worker thread. Invoke runs it synchronously on the thread
            // that owns the handle before the native editor is touched.
            if (InvokeRequired)
            {
                CrossThreadCallbackBool callback = EnableDebugging;
                Invoke(callback, new object[] { enable });
                return;
            }

            // Check if code editor exist
            if (innerEditor == null)
                return;

            // Set debugging mode in spylist control
            innerEditor.SetDebug(enable);
            // The tooltip settings follow the mode, debug options while debugging and edit options
            // otherwise.
            W5TooltipInfos infos = new W5TooltipInfos(enable ? Model.Options.GdiOptions.TooltipDebug : Model.Options.GdiOptions.TooltipEdit);
            W5TooltipInfos.SetInfo(innerEditor, infos);
        }

        // Close Projects in Spylist control
        public void CloseProject()
        {
            // Check if spylist control was initialized and created in unmanaged code
            if (innerEditor == null)
                return;

            
            //If running then debugging disabled
            if (IsApplicationRun)
                EnableDebugging(false);
            //Close application project
            innerEditor.SetProjectPath(string.Empty);
        }

        /// <summary>
        /// Resizing Inner control in form window
        /// </summary>
        public void ResizeControl()
        {
            // Check if code editor exist
            if (innerEditor == null)
                return;

            // Resize Inner control  in new client rectangle
            innerEditor.MoveWindow(ClientRectangle.Left, ClientRectangle.Top, ClientRectangle.Width, ClientRectangle.Height);

            // Invalidate at the end of all operation
            Invalidate();
        }

        /// <summary>
        /// Gets of sets full path of file containing current Spylist for current POU
        /// </summary>
        public string SpylistPath { get; set; }

        /// <summary>
        /// Save Spylist content to spylist file
        /// </summary>
        public void SaveSpylist()
        {
            if (string.IsNullOrEmpty(SpylistPath))
                return;

            if (innerEditor == null)
                return;

            innerEditor.Save(SpylistPath);
        }

        /// <summary>
        /// Save Spylist content to spylist file for given spylist path
        /// </summary>
        /// <param name="spylistPath"></param>
        public void SaveSpylist(string spylistPath)
        {
            // The given path replaces SpylistPath, so later parameterless saves also write to it.
            SpylistPath = spylistPath;
            SaveSpylist();
        }

        /// <summary>
        /// Save Spylist content to spylist file given project container
        /// </summary>
        /// <param name="model"></param>
        public void SaveSpylist(IContProj model)
        {
            SaveSpylist(MakeSpylistPath(model));
        }

        /// <summary>
        /// Make spylist file path for given project container
        /// </summary>
        public static string MakeSpylistPath(IContProj model)
        {
            // Only ProgramModel and GraphicModel give a path. Any other container yields an empty
            // string, which disables the editor in SelectProject and makes SaveSpylist do nothing.
            string fullPath = string.Empty;
            if (model is ProgramModel)
                fullPath = (model as ProgramModel).Path;
            else if (model is GraphicModel)
                fullPath = (model as GraphicModel).Path;

            //Check if pou program separated from projectm, then pth name is:
            //"fullpath\programname.spy"
            if (!string.IsNullOrEmpty(fullPath))
                return string.Format("{0}{1}", fullPath.Substring(0, fullPath.LastIndexOf('.')), ".spy");

            // The extension after the last '.' is replaced, so "proj\Main.prg" becomes
            // "proj\Main.spy". A non-empty path with no '.' makes LastIndexOf return -1 and
            // Substring throw.
            return fullPath;
        }


        // Add item to the Spylist control
        public void InsertItem(string item)
        {
            // Check if item is empty
            if (string.IsNullOrWhiteSpace(item))
                return;

            // Check if spylist control was initialized and created in unmanaged code
            if (innerEditor == null)
                return;

            // Blank or whitespace-only items are ignored before reaching the editor.
            innerEditor.InsertItem(true, item);
        }
        #endregion

        #region IContextMenu

        public ICommand ContextMenuCommand { get; set; }
        public ContextMenuStrip ContextMenuObject { get; set; }

        /// <summary>
        /// Show context menu at current point and for selected context (object)
        /// </summary>
        /// <param name="owner">Control owner where Context menu is shown</param>
        /// <param name="point">point on control point where Context menu is shown</param>
        /// <param name="context">selected context </param>
        public void ShowContextMenu(Control owner, Point point, object context)
        {
            // All overloads build the array in the same order: menu, editor, context, then owner
            // and point when known.
            object[] parameter = new object[] {
                                                        ContextMenuObject,
                                                        innerEditor,
                                                        context,
                                                        owner,
                                                        point };
            ShowContextMenu(parameter);
              
        }
        /// <summary>
        /// Show context menu at current point and for selected context (object)
        /// </summary>
        /// <param name="point">point on control point where Context menu is shown</param>
        /// <param name="context">selected context </param>
        public void ShowContextMenu(Point point, object context)
        {
            object[] parameter = new object[] {
                    ContextMenuObject,
                    innerEditor,
                    context,
                    point
                };
            
            ShowContextMenu(parameter);
        }
        /// <summary>
        /// Show context menu for selected context only 
        /// </summary>
        /// <param name="context">selected context</param>
        public void ShowContextMenu(object context)
        {
            object[] parameter = new object[] {
                    ContextMenuObject,
                    innerEditor,
                    context
                };
            ShowContextMenu(parameter);
        }

        private void ShowContextMenu(object[] parameter)
        {
            // Check if command is exist and Can be executed
            if (ContextMenuCommand == null || !ContextMenuCommand.CanExecute(parameter))
                return;

            // Execute current command
            ContextMenuCommand.Execute(parameter);
        }


        /// <summary>
        /// This is reached from the native editor's right-click notification. MousePosition is in
        /// screen coordinates.
        /// </summary>
        private void ShowContextMenu()
        {
            // Without a project or an editor no menu is shown.
            if (Project == null || innerEditor == null)
                return;
            Point point = MousePosition;
            // The POU is the menu context when one is selected; otherwise the whole project is
            // used.
            var context = POU == null ? (object)Project : POU;
            ShowContextMenu(this, point, context);
        }
        #endregion

        #region IHelpService Members

        /// <summary>
        /// Get Help Key for current editor
        /// </summary>
        public string HelpKey
        {
            get
            {
                // The help key is always built from WatchTab, whatever POU is shown.
                return ProgrammingModel.PrintHelpKeyForIEC(WatchTab);
            }
        }

        private void OnResize(object sender, EventArgs e)
        {
            // The native editor is a separate child window, so it must be moved to the new client
            // area by hand on every resize.
            ResizeControl();
        }

        /// <summary>
        /// Resize control event
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            // Default behavior @ 64 bits
            // Control resize itself
            // Needed to resize editor control dynamically
            if (Environment.Is64BitOperatingSystem)
            {
                // Reading Handle creates the window handle if none exists yet, which BeginInvoke
                // needs. The base call is posted to run after the current message, so the editor
                // is resized after the control has taken its new size.
                if (this.Handle != IntPtr.Zero)
                {
                    MethodInvoker ind = delegate
                    {
                        base.OnSizeChanged(e);
                    };
                    this.BeginInvoke(ind);
                }
            }
            else
                base.OnSizeChanged(e);
        }

        public const string WatchTab = "WATCHTAB";
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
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
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Name = "SpylistControl";
            this.Dock = DockStyle.Fill;
            this.Resize += new EventHandler(this.OnResize);
            this.PreviewKeyDown += new PreviewKeyDownEventHandler(this.KeyDownPrev);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
