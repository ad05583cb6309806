/*
 * Hosts a native variable-declaration editor inside a WinForms panel and connects it to the
 * variables model, the project and the command system. The native window can exist only once the
 * panel has a handle, so it is created in OnLoad. Calls that arrive earlier, OpenProgram and
 * ShowError, are held in fields and replayed once the window exists. The model is held through a
 * weak reference. Every derived property (project, program, paths, ids) falls back to null, empty
 * or zero when the model is gone. WndProc decodes the notifications the native editor sends, and
 * selection changes, modification events, context menus and tree lookups go out from there.
 */
using SyreLio.Controller.Command;
using SyreLio.Core.Base.Elements;
using SyreLio.GmasIEC61131Programming.Helper.Tools;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Model.Options;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.ContextMenu;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.Tools;
using SyreLio.GmasIEC61131Programming.View.TabContainer;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands.Editor;
using SyreLio.GmasIEC61131Programming.ViewModel.Menu;
using SyreLio.GmasIEC61131Programming.Wrappers;
using SyreLio.GmasIEC61131Programming.Wrappers.W5;
using SyreLio.GmasIEC61131Programming.Wrappers.WinAPI;
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Input;
using W5Edit = SyreLio.GmasIEC61131Programming.Wrappers.W5.Edit;
using SyreLio.Core.Base.Utils;

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Panels
{
    public partial class VarEditorPanel : UserControl, IBaseEditor, IDebuggingPresenter, IPOUEditor, IBreakpointContextProvider, IEditorContextProvider, IEditorContextOwner, IContextMenuOwner, IContextMenuPresenter, IModifiable, ILoadLayout
    {
        #region Constants

        /// <summary>
        /// Child control id given to the native editor at creation. WndProc reacts only to
        /// WM_COMMAND notifications whose low word equals this id.
        /// </summary>
        private const int WindowID = 1000;
        /// <summary>
        /// Shown instead of the model's variables when the model is still empty after an export
        /// attempt, so the user starts with an empty VAR block.
        /// </summary>
        private const string DefVarsText = "VAR\r\n   \r\nEND_VAR\r\n";

        /// <summary>
        /// Конструктор
        /// </summary>
        public VarEditorPanel()
        {
            Initialize();
        }

        public VarEditorPanel(ProgrammingModel programmingModel)
        {
            ProgrammingModel = programmingModel;
            Initialize();
        }

        private void Initialize()
        {
            InitializeComponent();
            InitializeContextMenu();
            InitializeSelection();
        }

        private void InitializeContextMenu()
        {
            ContextMenuObject = new ContextMenuStrip();
            ContextMenuCommand = CommandRepository.Instance.GetCommand(typeof(ShowContextMenuVariablesEditorIECCommand));
        }

        private void InitializeSelection()
        {
            Modified = new SmartWeakEvent<EventHandler>();
            selectionTimer = new System.Windows.Threading.DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 0, 100) };
            selectionTimer.Tick += OnSelectionTick;
        }

        #endregion

        #region Fields

        /// <summary>
        /// initialProgramText
        /// </summary>
        private string initialProgramText;
        /// <summary>
        /// Holds an error requested through ShowError before the native editor existed.
        /// ShowInitialPos consumes it after the text is loaded.
        /// </summary>
        private string initialErrorMessage;
        /// <summary>
        /// Set when OpenProgram runs before OnLoad created the editor, so OnLoad knows to repeat
        /// the load.
        /// </summary>
        private bool needLoadProgram;
        private System.Windows.Threading.DispatcherTimer selectionTimer;

        /// <summary>
        /// Backing store for InnerModel. The panel does not keep the model alive, and once the
        /// model is collected InnerModel reads as null.
        /// </summary>
        private WeakReference weakRef;

        /// <summary>
        /// Raised from InvokeSelectionChanged, after the editor context was refreshed, with the
        /// variables model as the selected element.
        /// </summary>
        public SmartWeakEvent<SelectEditorEventHandler<SelectEditorEventArgs>> SelectionChanged = new SmartWeakEvent<SelectEditorEventHandler<SelectEditorEventArgs>>();

        #endregion

        #region Methods

        /// <summary>
        /// Builds the tab title. The group name is chosen in the order global, then retain, then
        /// the model's own Group. The modified marker comes from the editor's flag directly, unlike
        /// the IsModified property, which also checks debug mode. For example, group "Main" yields
        /// the formatted resource with "Main", plus " *" when the editor has unsaved changes.
        /// </summary>
        public string GetTitle()
        {
            if (InnerEditor == null || EditVariablesModel == null)
            {
                return string.Empty;
            }
            string groupName;
            if (EditVariablesModel.IsGlobal)
            {
                groupName = VariableModel.GlobalVarsGrp;
            }
            else if (EditVariablesModel.IsRetain)
            {
                groupName = VariableModel.RetainVarsGrp;
            }
            else
            {
                groupName = EditVariablesModel.Group;
            }
            var result = string.Format(Properties.Resources.VarEditorPanel_GetTitle_Program_Variables, groupName);
            return !InnerEditor.IsModified() ? result : $"{result} *";
        }

        /// <summary>
        /// создаем окно редактора программы
        /// </summary>
        private void CreateInnerEditor()
        {
            InnerEditor = new EditVar(this);
            // Needs the panel's Handle as parent, which is why this runs from OnLoad. The 50x50
            // size is temporary, since ResizeInnerEditor right after fills the client area.
            InnerEditor.CreateWnd(0x50810000u, 0, 0, 50, 50, Handle, WindowID);
            InnerEditor.SetAutoEdit(60);
            if (GdiOptions.ShowLineNumbersInST)
            {
                // The line-number setting is read once at creation, so changing the option later
                // does not affect an already open editor.
                InnerEditor.SetInfos(2, new IntPtr(1));
            }
            InnerEditor.AutoDeclareInst(GdiOptions.AutoDeclareInstance);
            InnerEditor.PromptInstance(GdiOptions.PromptInstance);
        }

        private void ResizeInnerEditor()
        {
            if (InnerEditor == null)
            {
                return;
            }
            InnerEditor.MoveWindow(ClientRectangle.Left, ClientRectangle.Top, ClientRectangle.Width, ClientRectangle.Height);
        }

        #endregion

        #region IBaseEditor Members

        /// <summary>
        /// OpenProgram
        /// </summary>
        /// <param name="model"></param>
        public void OpenProgram(IProjectContainer model)
        {
            // Debugging is switched off before the model is replaced. The private OpenProgram
            // turns it back on only if the project's application is running.
            if (IsProjectConnected)
            {
                EnableDebugging(false);
            }
            InnerModel = model;
            OpenProgram();
        }

        /// <summary>
        /// OpenProgram
        /// </summary>
        /// <param name="model"></param>
        /// <param name="text"></param>
        public void OpenProgram(IProjectContainer model, string text)
        {
            // Text given here replaces the model's variables for exactly one load, because
            // OpenProgram clears it after use.
            initialProgramText = text;
            OpenProgram(model);
        }

        protected void OpenProgram()
        {
            if (InnerEditor == null)
            {
                // Before OnLoad there is no native window, so the load is deferred. It is deferred
                // only when a model is present.
                needLoadProgram = EditVariablesModel != null;
                return;
            }
            if (EditVariablesModel == null || EditVariablesModel.Project == null)
            {
                return;
            }
            InnerEditor.SetProjectPath(EditVariablesModel.Project.Folder);
            if (string.IsNullOrEmpty(initialProgramText))
            {
                if (EditVariablesModel.IsEmpty)
                {
                    // An empty model is first asked to export its variables. If it is still empty
                    // afterwards, the default VAR block is shown.
                    EditVariablesModel.ExportVariables();
                }
                InnerEditor.SetText(EditVariablesModel.IsEmpty ? DefVarsText : EditVariablesModel.Variables);
            }
            else
            {
                InnerEditor.SetText(initialProgramText);
                initialProgramText = string.Empty;
            }
            // The context refresh, resize and pending-error replay come after SetText because they
            // depend on the loaded text.
            UpdateEditorContext();
            ResizeInnerEditor();
            ShowInitialPos();
            if (ProjectModel == null)
            {
                return;
            }
            EnableDebugging(ProjectModel.IsProjectApplicationRun);
        }

        private void ShowInitialPos()
        {
            if (string.IsNullOrEmpty(initialErrorMessage))
            {
                return;
            }
            ShowError(initialErrorMessage);
            initialErrorMessage = string.Empty;
        }

        /// <summary>
        /// SaveProgram
        /// </summary>
        public void SaveProgram()
        {
            // Saving does nothing unless there are unsaved edits outside debug mode (see
            // IsModified) and a model with a project.
            if (EditVariablesModel == null || EditVariablesModel.Project == null || InnerEditor == null || !IsModified)
            {
                return;
            }
            // The output pane is cleared before parsing, so it shows only this save's errors.
            ProgrammingModel.FireOutputMessage("#ClearOutputMessage");
            // The text is parsed into the model first. On failure every model error goes to the
            // output pane, and neither the project nor the file is written.
            if (!EditVariablesModel.ImportVariables(InnerEditor.GetText()))
            {
                foreach (var error in EditVariablesModel.Errors)
                {
                    ProgrammingModel.FireOutputMessage(error);
                }
                return;
            }
            EditVariablesModel.Project.SaveProject();
            // The project is saved before the editor text is written to the group's file. Only
            // then is the modified flag cleared, so a failed import leaves the tab marked as
            // modified.
            InnerEditor.Save(VariablesPath);
            InnerEditor.SetModified(false);
            UpdateEditorContext();
        }

        /// <summary>
        /// CloseProgram
        /// </summary>
        public void CloseProgram()
        {
            if (InnerEditor == null)
            {
                return;
            }
            InnerEditor.SetProjectPath(string.Empty);
        }

        /// <summary>
        /// EnableDebugging
        /// </summary>
        public void EnableDebugging(bool enableDebug)
        {
            if (InnerEditor == null)
            {
                return;
            }
            InnerEditor.SetDebug(enableDebug);
            // The editor is read-only whenever the project is read-only or debugging is on.
            // Turning debugging off therefore does not unlock a read-only project.
            InnerEditor.SetReadOnly(IsReadOnlyProject || enableDebug);
            // The tooltip configuration switches between the debug and edit option sets together
            // with the debug state.
            var infos = new W5TooltipInfos(enableDebug ? GdiOptions.TooltipDebug : GdiOptions.TooltipEdit);
            W5TooltipInfos.SetInfo(InnerEditor, infos);
        }

        /// <summary>
        /// SetProperties
        /// </summary>
        public void SetProperties(string properties)
        {
            if (InnerEditor == null)
            {
                return;
            }
            InnerEditor.SetProperties(properties);
        }

        /// <summary>
        /// ShowError
        /// </summary>
        public void ShowError(string error)
        {
            // With no native window yet, the error is stored and shown by ShowInitialPos after the
            // next load. A later call before then overwrites it.
            if (InnerEditor == null)
            {
                initialErrorMessage = error;
                return;
            }
            // The editor is given focus through a message before the error location is shown.
            CWnd.SendMessage(InnerEditor.Handle, CWnd.WM_SETFOCUS, IntPtr.Zero, IntPtr.Zero);
            InnerEditor.LocateError(error);
        }

        /// <summary>
        /// ShowBreakpoints
        /// </summary>
        public void ShowBreakpoints()
        {
            return;
        }

        /// <summary>
        /// IsModified
        /// </summary>
        public bool IsModified => InnerEditor != null && InnerEditor.IsModified() && !InnerEditor.IsDebug();

        /// <summary>
        /// HasSelection
        /// </summary>
        public bool HasSelection => InnerEditor != null && InnerEditor.HasSelection();

        /// <summary>
        /// InnerHWND
        /// </summary>
        public IntPtr InnerHWND => InnerEditor?.Handle ?? IntPtr.Zero;

        /// <summary>
        /// InnerEditor
        /// </summary>
        public W5Edit InnerEditor { get; private set; }

        public EditVar InnerEditorEx => InnerEditor as EditVar;

        /// <summary>
        /// EditModel
        /// </summary>
        public IProjectContainer InnerModel
        {
            // Reads null both when no model was set and when the referenced model has been
            // collected.
            get => weakRef == null || !weakRef.IsAlive ? null : weakRef.Target as IProjectContainer;
            private set
            {
                weakRef = new WeakReference(value);
            }
        }

        public ProgrammingModel ProgrammingModel { get; set; }

        public EditVariablesModel EditVariablesModel
        {
            // Any model that is not an EditVariablesModel reads as null here, which disables
            // loading, saving and selection handling.
            get => InnerModel as EditVariablesModel;
            set => InnerModel = value;
        }

        public ProgramModel ProgramModel => EditVariablesModel?.Program;

        /// <summary>
        /// ProjectModel
        /// </summary>
        public ProjectModel ProjectModel => EditVariablesModel?.Project;

        /// <summary>
        /// DatabaseClient
        /// </summary>
        public uint DatabaseClient => ProjectModel != null ? ProjectModel.DatabaseClient : 0;

        /// <summary>
        /// DatabaseProject
        /// </summary>
        public uint DatabaseProject => ProjectModel != null ? ProjectModel.DatabaseProject : 0;

        /// <summary>
        /// IsReadOnlyProject
        /// </summary>
        public bool IsReadOnlyProject => ProjectModel != null && ProjectModel.ReadOnly;

        /// <summary>
        /// IsProjectConnected
        /// </summary>
        public bool IsProjectConnected => ProjectModel != null && ProjectModel.IsProjectConnected;

        /// <summary>
        /// Without a model or project this is the bare relative name "Variables.txt". Otherwise the
        /// group name is converted by FBItem and saved as "&lt;group&gt;.txt" in the project
        /// folder. EditVar returns this value as its program path.
        /// </summary>
        public string VariablesPath
        {
            get
            {
                if (EditVariablesModel == null || EditVariablesModel.Project == null)
                {
                    return "Variables.txt";
                }
                var fileName = string.Format("{0}.txt", FBItem.GrpNameFromK5GrpName(EditVariablesModel.Group));
                return System.IO.Path.Combine(EditVariablesModel.Project.Folder, fileName);
            }
        }

        /// <summary>
        /// ProgramFolder
        /// </summary>
        public string ProgramFolder
        {
            get
            {
                // The program's folder is preferred, then the project's folder, then an empty
                // string.
                if (ProgramModel != null)
                {
                    return ProgramModel.Folder;
                }
                return ProjectModel != null ? ProjectModel.Folder : string.Empty;
            }
        }

        public string ProgramName => ProgramModel == null ? string.Empty : ProgramModel.Name;

        public uint ProgramID => ProgramModel == null ? 0 : ProgramModel.ProgramID;

        /// <summary>
        /// When no program is attached, the language reported is FBD.
        /// </summary>
        public ProgramLanguage ProgramLanguage => ProgramModel == null ? ProgramLanguage.FBD : ProgramModel.ProgramLanguage;

        /// <summary>
        /// ProgrammingTools
        /// </summary>
        public ProgrammingToolsView ProgrammingTools { get; set; }

        /// <summary>
        /// PropertiesControl
        /// </summary>
        public PropertiesControl PropertiesControl => ProgrammingTools?.ViewModel?.Properties;

        /// <summary>
        /// DictionaryControl
        /// </summary>
        public DictionaryControl DictionaryControl => ProgrammingTools?.ViewModel?.Dictionary;

        public BreakpointLocation GetBreakpointContext() => null;

        public void UpdateBreakpointContext()
        {
        }

        public IEditorContext EditorContext => EditVariablesModel?.EditorContext;

        public void UpdateEditorContext()
        {
            // The context is rebuilt from the native editor and stored on the model. Callers run
            // this before firing commands or events so that they see current state.
            if (EditVariablesModel != null && InnerEditor != null)
            {
                EditVariablesModel.EditorContext = EditorContextHelper.CreateEditorContext(InnerEditor);
            }
        }

        #endregion

        #region Properties

        public bool LoadLayout { get; set; }

        #endregion

        #region Event Handling

        protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
        {
            if (InnerEditor == null)
            {
                return;
            }
            // Each shortcut below consumes the key even when the editor refuses the action, so it
            // never reaches the default key processor or the base class. Modifiers are compared
            // exactly, so for example Ctrl+Shift+Z matches none of them.
            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.Z)
            {
                if (InnerEditor.CanUndo())
                {
                    InnerEditor.Undo();
                }
                return;
            }
            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.Y)
            {
                if (InnerEditor.CanRedo())
                {
                    InnerEditor.Redo();
                }
                return;
            }
            if ((e.Modifiers == Keys.Control && e.KeyCode == Keys.C) || (e.Modifiers == Keys.Control && e.KeyCode == Keys.Insert))
            {
                if (InnerEditor.CanCopy())
                {
                    InnerEditor.Copy();
                }
                return;
            }
            if ((e.Modifiers == Keys.Control && e.KeyCode == Keys.V) || (e.Modifiers == Keys.Shift && e.KeyCode == Keys.Insert))
            {
                if (InnerEditor.CanPaste())
                {
                    InnerEditor.Paste();
                }
                return;
            }
            if ((e.Modifiers == Keys.Control && e.KeyCode == Keys.X) || (e.Modifiers == Keys.Shift && e.KeyCode == Keys.Delete))
            {
                if (InnerEditor.CanCut())
                {
                    InnerEditor.Cut();
                }
                return;
            }
            // Ctrl+D copies the selection and pastes it straight back.
            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.D)
            {
                if (InnerEditor.CanCut())
                {
                    InnerEditor.Copy();
                    InnerEditor.Paste();
                }
                return;
            }
            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.A)
            {
                if (InnerEditor.CanSelectAll())
                {
                    InnerEditor.SelectAll();
                }
                return;
            }
            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.Space)
            {
                InnerEditor.AutoComplete();
                return;
            }
            // F12 is matched with any modifiers and opens the code of the block type at the caret.
            if (e.KeyCode == Keys.F12)
            {
                ShowFBCode();
                return;
            }
            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.S)
            {
                if (InnerEditor.CanSave())
                {
                    SaveProgram();
                }
                return;
            }
            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.OemQuestion)
            {
                if (InnerEditor.CanInsertComment())
                {
                    InnerEditor.InsertComment();
                }
                return;
            }
            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.N)
            {
                //обработка вставки нового пустого VAR блока на место курсора
                if (InnerEditor.CanInsertComment())
                {
                    // The packed caret value is split into its low and high 16-bit words, and
                    // these are passed as the two insert coordinates. For example, 0x00050003
                    // gives 3 and 5.
                    var caret = InnerEditor.GetCaret();
                    var caretLine = BitHelper32.LoWord32((uint)caret);
                    var caretPos = BitHelper32.HiWord32((uint)caret);
                    InnerEditor.InsertText((int)caretLine, (int)caretPos, EditVariablesModel.GetDefaultVariableString(false));
                }
                return;
            }

            // Keys not handled above are offered to the shared command key handling, and only keys
            // it rejects reach the base class.
            if (CmdKeyProcessor.DefaultKeyProcess(ProgrammingModel, e))
            {
                return;
            }

            base.OnPreviewKeyDown(e);
        }

        private bool ProcessFindKey()
        {
            // The context is refreshed only when the find command exists. The method reports true
            // only if the command accepted the parameters and ran.
            var cmd = CommandRepository.Instance.GetCommand(typeof(VariablesEditorFindIECCommand));
            if (cmd != null)
            {
                UpdateEditorContext();
                var pars = new object[] { ProgrammingModel, EditVariablesModel };
                if (cmd.CanExecute(pars))
                {
                    cmd.Execute(pars);
                    return true;
                }
            }
            return false;
        }

        private void OnLoad(object sender, EventArgs e)
        {
            CreateInnerEditor();
            ResizeInnerEditor();
            // The editor is always created and sized on load, but text is loaded only if
            // OpenProgram was called earlier and deferred.
            if (!needLoadProgram)
            {
                return;
            }
            OpenProgram();
            needLoadProgram = false;
        }

        private void OnResize(object sender, EventArgs e)
        {
            ResizeInnerEditor();
        }

        private void OnSelectionTick(object sender, EventArgs e)
        {
            // The timer is one-shot: it stops itself on the first tick. Selection is reported only
            // while the panel is visible.
            selectionTimer.Stop();
            if (Visible)
            {
                InvokeSelectionChanged();
            }
        }

        public void InvokeSelectionChanged()
        {
            // Selection reports are suppressed while the project is being forced out of debugging,
            // and when no variables model is attached.
            if (ProjectModel != null && ProjectModel.IsForceToStopDebugging)
            {
                return;
            }
            if (EditVariablesModel == null)
            {
                return;
            }
            UpdateEditorContext();
            NamedElement param = EditVariablesModel;
            SelectionChanged.Raise(this, new SelectEditorEventArgs(param));
            // Both the local SelectionChanged subscribers and the programming model receive the
            // same element.
            ProgrammingModel.FireChangeContext(param);
        }

        #endregion

        #region IModifiable Members

        public SmartWeakEvent<EventHandler> Modified { get; set; }

        public void InvokeModified(EventArgs e)
        {
            Modified.Raise(this, e);
        }

        public void InvokeModified(EventArgs e, bool modified)
        {
            // The editor's flag is updated before subscribers are notified, so handlers that read
            // IsModified or GetTitle see the new state.
            InnerEditor.SetModified(modified);
            InvokeModified(e);
        }

        public bool ShowFBCode()
        {
            // The type name under the caret is looked up as a user-defined block across all
            // projects. Returns true only when the open command accepted and ran.
            var pouModel = ProjectModel.GetUDFB(InnerEditor.GetTypeName(), ProgrammingModel.Projects);
            if (pouModel != null)
            {
                var cmdOpenUdFb = CommandRepository.Instance.GetCommand(typeof(OpenUDFBProgramEditorIECCommand));
                var param = new object[] { ProgrammingModel, pouModel, InnerEditor };
                if (cmdOpenUdFb != null && cmdOpenUdFb.CanExecute(param))
                {
                    cmdOpenUdFb.Execute(param);
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region Messages

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == CWnd.WM_COMMAND && ProgrammingModel != null)
            {
                // WParam carries the control id in its low word and the notification code in its
                // high word. For example, 0x000303E8 gives id 1000 and code 3.
                var idAndNotifyCode = (uint)(int)m.WParam;
                var id = idAndNotifyCode & ushort.MaxValue;
                var code = idAndNotifyCode >> 16;
                if (id == WindowID)
                {
                    switch (code)
                    {
                        case 2:
                            ShowContextMenu();
                            break;
                        case 3:
                            // Code 3 starts the timer only when it is idle, so repeated
                            // notifications within 100 ms produce a single selection report.
                            if (!selectionTimer.IsEnabled)
                            {
                                selectionTimer.Start();
                            }
                            break;
                        case 8:
                            InvokeSelectionChanged();
                            if (GdiOptions.FindPouInTheTree)
                            {
                                // When LoadLayout is set, one tree lookup is skipped and the flag
                                // is cleared, so the next code 8 notification searches the tree
                                // again.
                                if (LoadLayout)
                                {
                                    LoadLayout = false;
                                }
                                else
                                {
                                    ProgrammingModel.FireFindPouInTheTree(InnerModel);
                                }
                            }
                            break;
                        case 20:
                            if (Visible)
                            {
                                InvokeSelectionChanged();
                            }
                            // Code 20 raises Modified every time, and raises selection only when
                            // the panel is visible.
                            InvokeModified(EventArgs.Empty);
                            break;
                    }
                }
            }
            // Every message, handled or not, still goes on to the base WndProc.
            base.WndProc(ref m);
        }

        #endregion

        #region Context menu

        /// <summary>
        /// ContextMenuCommand
        /// </summary>
        public ICommand ContextMenuCommand { get; set; }

        /// <summary>
        /// ContextMenuObject
        /// </summary>
        public ContextMenuStrip ContextMenuObject { get; set; }

        /// <summary>
        /// ShowContextMenu
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="point"></param>
        /// <param name="context"></param>
        public void ShowContextMenu(Control owner, Point point, object context)
        {
            // When text is selected, it is placed in the parameter array right after the context.
            // The command therefore receives arrays of different lengths depending on the
            // selection. The two overloads below follow the same pattern.
            object[] para;
            var selText = InnerEditor.GetSelText();
            if (string.IsNullOrEmpty(selText))
            {
                para = new[] { ContextMenuObject, ProgrammingModel, context, owner, point };
            }
            else
            {
                para = new[] { ContextMenuObject, ProgrammingModel, context, selText, owner, point };
            }
            ShowContextMenu(para);
        }

        /// <summary>
        /// ShowContextMenu
        /// </summary>
        /// <param name="point"></param>
        /// <param name="context"></param>
        public void ShowContextMenu(Point point, object context)
        {
            object[] para;
            var selText = InnerEditor.GetSelText();
            if (string.IsNullOrEmpty(selText))
            {
                para = new[] { ContextMenuObject, ProgrammingModel, context, point };
            }
            else
            {
                para = new[] { ContextMenuObject, ProgrammingModel, context, selText, point };
            }
            ShowContextMenu(para);
        }

        /// <summary>
        /// ShowContextMenu
        /// </summary>
        /// <param name="context"></param>
        public void ShowContextMenu(object context)
        {
            object[] para;
            var selText = InnerEditor.GetSelText();
            if (string.IsNullOrEmpty(selText))
            {
                para = new[] { ContextMenuObject, ProgrammingModel, context };
            }
            else
            {
                para = new[] { ContextMenuObject, ProgrammingModel, context, selText };
            }
            ShowContextMenu(para);
        }

        private void ShowContextMenu(object[] parameter)
        {
            // The menu is shown only if the context-menu command exists and accepts the parameter
            // array.
            if (ContextMenuCommand == null || !ContextMenuCommand.CanExecute(parameter))
            {
                return;
            }
            ContextMenuCommand.Execute(parameter);
        }

        private void ShowContextMenu()
        {
            if (EditVariablesModel == null)
            {
                return;
            }
            UpdateEditorContext();
            // Notification-driven menus open at the current mouse position, with the refreshed
            // variables model as context.
            ShowContextMenu(this, Control.MousePosition, EditVariablesModel);
        }

        #endregion
    }

    /// <summary>
    /// Native editor subclass that reports the owning panel's group file as its program path.
    /// </summary>
    public sealed class EditVar : EditStEx
    {
        public EditVar(VarEditorPanel panel)
        {
            EditorPanel = panel;
        }

        public VarEditorPanel EditorPanel { get; set; }

        public override string GetProgramPath()
        {
            if (EditorPanel == null)
            {
                return string.Empty;
            }
            // Without a panel the path is empty. Otherwise it follows the panel's VariablesPath,
            // including its "Variables.txt" fallback.
            return EditorPanel.VariablesPath;
        }
    }
}
