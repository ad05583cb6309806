/*
 * A WinForms control that hosts a native property editor (EditTL) as a child window and passes
 * property text between it and the editor of the current POU. The inner editor is created only
 * once this control's window handle exists. On Load the control hands the project folder and debug
 * state to it, then fills it with the POU editor's properties and type name. When the child
 * reports notification code 12 through WM_COMMAND, its text is written back to the POU editor and
 * Modified is raised. Project and POU are held through weak references, so either can read back as
 * null at any time.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SyreLio.GmasIEC61131Programming.Helper.Tools;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.Core.Model;
using SyreLio.GmasIEC61131Programming.Model.Options;
using SyreLio.GmasIEC61131Programming.Wrappers.W5;

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.Tools
{
    public class PropertiesControl : UserControl, IPOUContainer,IHelpService
    {
        /// <summary>
        /// Control ID given to the native child in CreateProperties; WndProc compares the low word
        /// of WM_COMMAND's wParam with it to pick out notifications from the inner editor.
        /// </summary>
        private const uint PropertiesID = 1003;

        private System.ComponentModel.IContainer components = new System.ComponentModel.Container();

        /// <summary>
        /// Chains to the IProjectContainer overload with null, so the POU setter clears both the
        /// POU and the Project reference.
        /// </summary>
        public PropertiesControl()
            : this((IProjectContainer)null)
        {

        }
        /// <summary>
        /// w5 Editor window for properties of POUs
        /// </summary>
        public PropertiesControl(ProjectModel project)
        {
            Project = project;
            Initialize();
        }
        /// <summary>
        /// w5 Editor window for properties of POUs
        /// </summary>
        public PropertiesControl(IProjectContainer pou)
        {
            POU = pou;
            Initialize();           
        }
        private void Initialize()
        {
            InitializeComponent();

            // The native child needs a parent HWND, so creating it waits for HandleCreated; until
            // then innerEditor stays null.
            this.HandleCreated += new EventHandler(PropertiesControl_HandleCreated);
        }
        void PropertiesControl_HandleCreated(object sender, EventArgs e)
        {
            CreateInnerControl();
        }





        #region Implement IProjectModelContainer

        public uint DatabaseClient
        {
            // Reads 0 when no project is held, and the setter silently does nothing in that case.
            get { return Project == null ? 0 : Project.DatabaseClient; }
            set { if (Project != null) Project.DatabaseClient = value; }
        }
        public uint DatabaseProject
        {
            get { return Project == null ? 0 : Project.DatabaseProject; }
            set { if (Project != null) Project.DatabaseProject = value; }
        }



        private System.WeakReference weakRefPrj;
        /// <summary>
        /// The weak reference does not keep the project alive; once it is collected the getter
        /// returns null, so callers re-check it on every use.
        /// </summary>
        public ProjectModel Project
        {
            get
            {
                if (weakRefPrj == null || !weakRefPrj.IsAlive)
                    return null;
                else
                    return weakRefPrj.Target as ProjectModel;
            }
            set
            {
                weakRefPrj = value == null ? null : new WeakReference(value);
            }
        }
        public bool IsApplicationRun { get { return Project != null && Project.IsProjectApplicationRun; } }
        #endregion

        #region Implement IPOUContainer

        private WeakReference weakRefPou;
        public IProjectContainer POU
        {
            get
            {
                if (weakRefPou == null || !weakRefPou.IsAlive)
                    return null;
                else
                    return weakRefPou.Target as IProjectContainer;
            }
            // Assigning a POU also replaces Project with the POU's project, which overrides any
            // project passed earlier through SelectProject or the ProjectModel constructor.
            set
            {
                if (value != null)
                {
                    weakRefPou = new WeakReference(value);
                    // Setting the POU always replaces Project with the POU's own project.
                    Project = value.Project;

                }
                else
                {
                    weakRefPou = null;
                    Project = null;
                }
            }
        }

        public ProgramModel ProgramModel { get { return POU as ProgramModel; } }
        public GraphicModel GraphicModel { get { return POU as GraphicModel; } }


        /// <summary>
        /// Prefers the graphic model's editor over the program model's; returns null when the POU
        /// is neither type or has no EditorContext.
        /// </summary>
        public Edit POUEdit
        {
            get
            {
                if (GraphicModel != null && GraphicModel.EditorContext != null)
                    return GraphicModel.EditorContext.Editor;
                else if (ProgramModel != null && ProgramModel.EditorContext != null)
                    return ProgramModel.EditorContext.Editor;
                else
                    return null;
            }
        }
        #endregion

        #region Keyboard Event
        /// <summary>
        /// Marks Tab and the arrow keys as input keys so they reach this control instead of moving
        /// focus to the next control.
        /// </summary>
        private void KeyDownPrev(object sender, PreviewKeyDownEventArgs e)
        {
            if (!e.IsInputKey)
            {
                if (e.KeyCode == Keys.Tab || e.KeyCode == Keys.Up || e.KeyCode == Keys.Down || e.KeyCode == Keys.Left || e.KeyCode == Keys.Right)
                    e.IsInputKey = true;
            }
        }
        /// <summary>
        /// Shortcuts go to the inner editor only when each Can* check allows it, and handled
        /// shortcuts skip base handling. Modifiers must match exactly, so Ctrl+Shift+Z, for
        /// example, falls through to the base class.
        /// </summary>
        protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
        {
            if (innerEditor == null)
                return;
            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.Z)
            {
                if (innerEditor.CanUndo())
                    innerEditor.Undo();
            }
            else if (e.Modifiers == Keys.Control && e.KeyCode == Keys.Y)
            {
                if (innerEditor.CanRedo())
                    innerEditor.Redo();
            }
            else if ((e.Modifiers == Keys.Control && e.KeyCode == Keys.C) ||
                     (e.Modifiers == Keys.Control && e.KeyCode == Keys.Insert))
            {
                if (innerEditor.CanCopy())
                    innerEditor.Copy();
            }
            else if ((e.Modifiers == Keys.Control && e.KeyCode == Keys.V) ||
                     (e.Modifiers == Keys.Shift && e.KeyCode == Keys.Insert))
            {
                if (innerEditor.CanPaste())
                    innerEditor.Paste();
            }
            else if ((e.Modifiers == Keys.Control && e.KeyCode == Keys.X) ||
                     (e.Modifiers == Keys.Shift && e.KeyCode == Keys.Delete))
            {
                if (innerEditor.CanCut())
                    innerEditor.Cut();
            }
            else if ((e.Modifiers == Keys.Control && e.KeyCode == Keys.D))
            {
                // Ctrl+D copies and then pastes in one step, and it is gated by CanCut.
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

        #region Visual Event
        /// <summary>
        /// Order matters: SelectProject sets the project path and debug mode before the POU
        /// editor's properties are loaded into the inner editor.
        /// </summary>
        private void OnLoad(object sender, EventArgs e)
        {
            SelectProject();

            UpdateGraphicProperties();
        }
        private void OnResize(object sender, EventArgs e)
        {
            ResizeControl();
        }
        /// <summary>
        /// On a 64-bit OS the base handling is queued with BeginInvoke, so it runs later on the UI
        /// thread rather than inside this call. On other systems it runs directly.
        /// </summary>
        protected override void OnSizeChanged(System.EventArgs e)
        {
            if (IsDisposed)
                return;
            if (Environment.Is64BitOperatingSystem)
            {
                if (Handle != IntPtr.Zero)
                {
                    MethodInvoker action = delegate
                    {
                        base.OnSizeChanged(e);
                    };
                    this.BeginInvoke(action);
                }
            }
            else
                base.OnSizeChanged(e);
        }
        #endregion

        #region Methods
        public void SelectProject(ProjectModel project)
        {
            Project = project;
            SelectProject();
        }
        /// <summary>
        /// Does nothing until both a project and the inner editor exist, so a call before the
        /// handle is created has no effect.
        /// </summary>
        public void SelectProject()
        {
            if (Project == null)
                return;
            if (innerEditor == null)
                return;
            innerEditor.SetProjectPath(Project.Folder);

            EnableDebugging(IsApplicationRun);
        }
        public void EnableDebugging(bool enable)
        {
            // Invoke blocks the calling thread until the UI thread has run EnableDebugging with
            // the same flag.
            if (InvokeRequired)
            {
                CrossThreadCallbackBool callback = new CrossThreadCallbackBool(EnableDebugging);
                Invoke(callback, new object[] { enable });
            }
            else
            {
                if (innerEditor == null)
                    return;
                innerEditor.SetDebug(enable);

                // The tooltip options switch along with the mode: TooltipDebug when debugging is
                // on, TooltipEdit otherwise.
                W5TooltipInfos info = new W5TooltipInfos(enable ? GdiOptions.TooltipDebug : GdiOptions.TooltipEdit);
                W5TooltipInfos.SetInfo(innerEditor, info);
            }
        }
        /// <summary>
        /// Debugging is turned off only while the application runs, and then the project path is
        /// cleared with an empty string.
        /// </summary>
        public void CloseProject()
        {
            if (innerEditor == null)
                return;
            if (IsApplicationRun)
                EnableDebugging(false);
            innerEditor.SetProjectPath(string.Empty);
        }
        public void ResizeControl()
        {
            if (innerEditor == null)
                return;
            // The child window always covers the whole client rectangle, so this runs on every
            // Resize.
            innerEditor.MoveWindow(this.ClientRectangle.Left, this.ClientRectangle.Top,
                            this.ClientRectangle.Width, this.ClientRectangle.Height);
            this.Invalidate();
        }
        public void SetGraphicProperties(string graphicObject, string properties)
        {
            if (innerEditor == null)
                return;
            innerEditor.SetGraphicProperties(graphicObject, properties);
        }
       

        EditTL innerEditor;
        /// <summary>
        /// Creates a visible child window with both scroll bars at (0,0), sized to the client area
        /// and parented to this control's handle under PropertiesID. It then loads from
        /// FileHelper.GetActPath() and calls SetAutoEdit with uint.MaxValue.
        /// </summary>
        private void CreateInnerControl()
        {
            innerEditor = new EditTL();
            innerEditor.CreateProperties(
                                            (int)(WindowStyles.WS_CHILD | WindowStyles.WS_VISIBLE | WindowStyles.WS_VSCROLL | WindowStyles.WS_HSCROLL),
                                            0,
                                            0,
                                            this.ClientRectangle.Width,
                                            this.ClientRectangle.Height,
                                            this.Handle,
                                            PropertiesID);
            innerEditor.Load(FileHelper.GetActPath());

            innerEditor.SetAutoEdit(uint.MaxValue);
        }
        #region Event
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == (int)WM.COMMAND)
            {
                // For example, a wParam of 0x000C03EB gives a low word of 0x03EB (1003, matching
                // PropertiesID) and a high word of 0x000C (12), which triggers
                // ApplyGraphicProperties.
                uint wParam = (uint)(Int32)m.WParam;
                uint loWParam = wParam & 0xFFFF;
                uint hiWParam = wParam >> 16;

                if (loWParam == PropertiesID)
                {
                    switch (hiWParam)
                    {
                        case 12:
                            ApplyGraphicProperties();
                            OnModified();
                            break;
                        default:
                            break;
                    }
                }
            }

            // Base handling runs for every message, including WM_COMMAND messages already handled
            // above.
            base.WndProc(ref m);
        }

        /// <summary>
        /// Empty text is never pushed, so clearing the inner editor leaves the POU's properties as
        /// they were.
        /// </summary>
        private void ApplyGraphicProperties()
        {
            if (innerEditor == null || POUEdit == null)
                return;
            string text = innerEditor.GetText();
            if (string.IsNullOrEmpty(text))
                return;
            POUEdit.SetProperties(text);
        }
        /// <summary>
        /// If either the properties or the type name is empty, both are passed as empty strings,
        /// which clears the inner editor.
        /// </summary>
        private void UpdateGraphicProperties()
        {
            if (innerEditor == null || POUEdit == null)
                return;
            string properties = POUEdit.GetProperties();
            string objectType = POUEdit.GetTypeName();
            if (!string.IsNullOrEmpty(properties) && !string.IsNullOrEmpty(objectType))
                SetGraphicProperties(objectType, properties);
            else
                SetGraphicProperties("", "");
        }
        #endregion

        /// <summary>
        /// Matches EnableDebugging's signature so the call can be passed to Invoke.
        /// </summary>
        private delegate void CrossThreadCallbackBool(bool enabled);
        #endregion






        /// <summary>
        /// Built from HelpLink by ProgrammingModel.PrintHelpKeyForIEC.
        /// </summary>
        public string HelpKey { get { return ProgrammingModel.PrintHelpKeyForIEC(HelpLink); } }
        public const string HelpLink = "GRAPHICPROPERTIES";
        #region Modified And Text


        public event EventHandler Modified;
        /// <summary>
        /// Raised from WndProc right after edited properties have been applied to the POU editor.
        /// It fires only when a handler is attached.
        /// </summary>
        protected void OnModified()
        {
            if (Modified != null)
                this.Modified(this, EventArgs.Empty);
        }

        /// <summary>
        /// Unlike most members here, this has no null check, so it must only be called after the
        /// handle, and with it the inner editor, has been created.
        /// </summary>
        public string GetProperties()
        {
            return innerEditor.GetText();
        }
        /// <summary>
        /// The same rule holds here: innerEditor must already exist.
        /// </summary>
        public void SetProperties(string text)
        {
            innerEditor.SetText(text);
        }
        #endregion

        #region Main
        /// <summary>
        /// Only the components container is disposed here, and only when disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Docks the control to fill its parent and wires the Load, Resize and PreviewKeyDown
        /// handlers that drive the inner editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // PropertiesControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "PropertiesControl";
            this.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Load += new System.EventHandler(this.OnLoad);
            this.Resize += new System.EventHandler(this.OnResize);
            this.PreviewKeyDown += new PreviewKeyDownEventHandler(KeyDownPrev);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
