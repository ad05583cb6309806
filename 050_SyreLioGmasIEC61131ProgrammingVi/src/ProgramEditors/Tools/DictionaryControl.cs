using System;
using System.Windows.Controls;
using SyreLio.Controller.Command;
using SyreLio.Core.Model;
using SyreLio.Core.UI;
using SyreLio.Core.WPF.ControlHost;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Model.Options;
using SyreLio.GmasIEC61131Programming.View.Properties;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.ContextMenu;
using SyreLio.GmasIEC61131Programming.View.TabContainer;
using SyreLio.GmasIEC61131Programming.ViewModel.Menu;
using SyreLio.GmasIEC61131Programming.Wrappers.W5;
using DrPoint = System.Drawing.Point;
using MessageResult = SyreLio.Core.WPF.ControlHost.MessageResult;
using ControlHostWindow = SyreLio.Core.WPF.ControlHost.ControlHostWindow;
using WfKeys = System.Windows.Forms.Keys;
using WpfResizeMode = System.Windows.ResizeMode;

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.Tools
{
    public partial class DictionaryControl : System.Windows.Forms.UserControl,
        IProjectContainer,
        IProjectModelContainer,
        IDebuggingPresenter,
        IContextMenuOwner,
        IContextMenuPresenter,
        IHelpService
    {
        /// <summary>
        /// Help topics that HelpKey falls back to when no more specific type name applies.
        /// </summary>
        public const string Dictionary = "DICTIONARY";
        public const string DataTypes = "DATA_TYPES";
        public const string Variables = "VARIABLES";

        private Wrappers.W5.EditTL innerEditor;
        /// <summary>
        /// Passed to CreateDico as the child's control ID and compared in WndProc, so both uses
        /// must keep the same value.
        /// </summary>
        private const uint DictionaryID = 1001;
        private delegate void CrossThreadCallbackBool(bool enabled);

        /// <summary>
        /// All models are held weakly, so this control never keeps a project, program, graphic,
        /// profiles view or variable alive. Each getter returns null once the target is collected,
        /// so every caller must null-check.
        /// </summary>
        private WeakReference weakRefGra;
        private WeakReference weakRefPrf;
        private WeakReference weakRefPrg;
        private WeakReference weakRefPrj;
        private WeakReference weakRefVar;

        /// <summary>
        /// This overload sets no project, so the dictionary shows nothing until a Select method
        /// supplies one.
        /// </summary>
        public DictionaryControl(ProgrammingModel programming)
        {
            ProgrammingModel = programming;

            InitializeComponent();
            InitializeContextMenu();
        }

        public DictionaryControl(ProgrammingModel programming, ProjectModel project, bool structEditor)
        {
            UseAsStructEditor = structEditor;
            Initialize(programming, project);
        }

        public DictionaryControl(ProgrammingModel programming, ProjectModel project)
        {
            Initialize(programming, project);
        }

        public DictionaryControl(ProgrammingModel programming, ProgramModel program)
        {
            Program = program;
            // A null program or graphic yields a null project, which leaves the control empty
            // instead of throwing.
            Initialize(programming, (program == null) ? null : program.Project);
        }

        public DictionaryControl(ProgrammingModel programming, GraphicModel graphic)
        {
            Graphic = graphic;
            Initialize(programming, graphic == null ? null : graphic.Project);
        }

        private void Initialize(ProgrammingModel programming, ProjectModel project)
        {
            // The models are stored before InitializeComponent so that they are available when
            // Load later creates and fills the inner editor.
            ProgrammingModel = programming;
            Project = project;

            InitializeComponent();
            InitializeContextMenu();
        }

        private void InitializeContextMenu()
        {
            ContextMenuObject = new System.Windows.Forms.ContextMenuStrip();
            ContextMenuCommand = CommandRepository.Instance.GetCommand(typeof(ShowContextMenuDictionaryIECCommand));
        }

        public bool IsReadOnlyProject
        {
            // Both flags read false once the project has been collected.
            get { return Project != null && Project.ReadOnly; }
        }

        public bool IsApplicationRun
        {
            get { return Project != null && Project.IsProjectApplicationRun; }
        }

        /// <summary>
        /// In case there might be a program associated with this dictionary control
        /// set and get this value. In case this variable is used tell the control
        /// to display only global and retain types along with the program types.
        /// </summary>
        public ProgramModel Program
        {
            get
            {
                if (weakRefPrg == null || !weakRefPrg.IsAlive)
                {
                    return null;
                }
                return weakRefPrg.Target as ProgramModel;
            }
            // Program can be set only from inside the class; SelectProgram and SelectVariable keep
            // it consistent with Project.
            private set { weakRefPrg = (value == null) ? null : new WeakReference(value); }
        }

        /// <summary>
        /// In case there might be a graphic associated with this dictionary control
        /// set and get this value. In case this variable is used tell the control
        /// to display only global and retain types along with the graphic types.
        /// </summary>
        public GraphicModel Graphic
        {
            get
            {
                if (weakRefGra == null || !weakRefGra.IsAlive)
                {
                    return null;
                }
                return weakRefGra.Target as GraphicModel;
            }
            set { weakRefGra = (value == null) ? null : new WeakReference(value); }
        }

        public ProfilesEditorView Profiles
        {
            get
            {
                if (weakRefPrf == null || !weakRefPrf.IsAlive)
                {
                    return null;
                }
                return weakRefPrf.Target as ProfilesEditorView;
            }
            set { weakRefPrf = (value == null) ? null : new WeakReference(value); }
        }

        /// <summary>
        /// In case there might be a variable associated with this dictionary control
        /// set and get this value. In case this variable is used tell the control
        /// to display only global and retain types along with the program types.
        /// </summary>
        public VariableProperties Variable
        {
            get
            {
                if (weakRefVar == null || !weakRefVar.IsAlive)
                {
                    return null;
                }
                return weakRefVar.Target as VariableProperties;
            }
            set { weakRefVar = (value == null) ? null : new WeakReference(value); }
        }

        /// <summary>
        /// This property points to the central model for the programming world.
        /// </summary>
        public ProgrammingModel ProgrammingModel { get; set; }

        /// <summary>
        /// Used to get and set the Client part of a project database
        /// </summary>
        public uint DatabaseClient
        {
            // Reads 0 when no project is attached, and writes are silently dropped in that case.
            get { return Project == null ? 0 : Project.DatabaseClient; }
            set
            {
                if (Project != null)
                {
                    Project.DatabaseClient = value;
                }
            }
        }

        /// <summary>
        /// Used to get and set the Project part of a project database
        /// </summary>
        public uint DatabaseProject
        {
            get { return Project == null ? 0 : Project.DatabaseProject; }
            set
            {
                if (Project != null)
                {
                    Project.DatabaseProject = value;
                }
            }
        }

        /// <summary>
        /// This property points to the project model linked to the currently
        /// opened editor.
        /// </summary>
        public ProjectModel Project
        {
            get
            {
                if (weakRefPrj == null || !weakRefPrj.IsAlive)
                {
                    return null;
                }
                return weakRefPrj.Target as ProjectModel;
            }
            set { weakRefPrj = (value == null) ? null : new WeakReference(value); }
        }

        /// <summary>
        /// Protected function called when preview Key is pressed. Handles the Ctrl+Z (undo),
        /// Ctrl+Y (redo), Ctrl+C (copy), Ctrl+V (paste), Ctrl+X (cut), Ctrl+Ins (copy), Shift+Ins (paste),
        /// Shift+Del (cut), F11 (debug), Ctrl+F11 (debug), F5 (run), F7 (build) options
        /// </summary>
        /// <param name="e">The event variable holding all the information</param>
        protected override void OnPreviewKeyDown(System.Windows.Forms.PreviewKeyDownEventArgs e)
        {
            if (innerEditor == null)
            {
                return;
            }

            // Modifiers must match exactly, so Ctrl+Shift+Z is not undo. A recognised shortcut is
            // consumed even when the editor cannot perform it.
            if (e.Modifiers == WfKeys.Control && e.KeyCode == WfKeys.Z)
            {
                if (innerEditor.CanUndo())
                {
                    innerEditor.Undo();
                }
                return;
            }

            if (e.Modifiers == WfKeys.Control && e.KeyCode == WfKeys.Y)
            {
                if (innerEditor.CanRedo())
                {
                    innerEditor.Redo();
                }
                return;
            }

            if ((e.Modifiers == WfKeys.Control && e.KeyCode == WfKeys.Insert) ||
                (e.Modifiers == WfKeys.Control && e.KeyCode == WfKeys.C))
            {
                if (innerEditor.CanCopy())
                {
                    innerEditor.Copy();
                }
                return;
            }

            if ((e.Modifiers == WfKeys.Shift && e.KeyCode == WfKeys.Insert) ||
                (e.Modifiers == WfKeys.Control && e.KeyCode == WfKeys.V))
            {
                if (innerEditor.CanPaste())
                {
                    innerEditor.Paste();
                }
                return;
            }

            if ((e.Modifiers == WfKeys.Shift && e.KeyCode == WfKeys.Delete) ||
                (e.Modifiers == WfKeys.Control && e.KeyCode == WfKeys.X))
            {
                if (innerEditor.CanCut())
                {
                    innerEditor.Cut();
                }
                return;
            }

            // Ctrl+D duplicates the selection by copying and then pasting it. It runs only when
            // CanCut reports true.
            if (e.Modifiers == WfKeys.Control && e.KeyCode == WfKeys.D)
            {
                if (innerEditor.CanCut())
                {
                    innerEditor.Copy();
                    innerEditor.Paste();
                }
                return;
            }

            // Keys not handled here go to the application-wide shortcuts first; base handling is
            // reached only if those decline them.
            if (CmdKeyProcessor.DefaultKeyProcess(ProgrammingModel, e))
            {
                return;
            }

            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// The inner editor needs this control's Handle, so it is created on Load rather than in
        /// the constructor. It is sized before anything is selected, and every Select method does
        /// nothing until it exists.
        /// </summary>
        private void OnLoad(object sender, EventArgs e)
        {
            CreateInnerControl();
            ResizeControl();
            SelectObject();
        }

        private void OnResize(object sender, EventArgs e)
        {
            ResizeControl();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            if (IsDisposed)
            {
                return;
            }
            // Most probably a WOW64 issue.
            // Application crashes when trying to get all MOTION services when switching to 64bit .Net version of dictionary control
            // this is avoided by invoking control sizing.
            if (Environment.Is64BitOperatingSystem)
            {
                if (Handle != System.IntPtr.Zero)
                {
                    System.Windows.Forms.MethodInvoker invoker = () => base.OnSizeChanged(e);
                    BeginInvoke(invoker);
                }
            }
            else
            {
                base.OnSizeChanged(e);
            }
        }

        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            // The inner editor reports its events to this parent window as WM_COMMAND. The low
            // word of wParam is the child's control ID and the high word is the notification code;
            // for example, wParam 0x000203E9 gives id 0x3E9 = 1001 and code 2.
            if (m.Msg == Wrappers.WinAPI.CWnd.WM_COMMAND)
            {
                var wp = (uint)m.WParam.ToInt32();
                uint id = wp & 0xFFFF;
                uint code = wp >> 16;
                // Only messages from the child created with DictionaryID are handled. Every
                // message, handled or not, still reaches base.WndProc below.
                if (id == DictionaryID)
                {
                    switch (code)
                    {
                        case 2:
                            ShowContextMenu();
                            break; //We must handle the right button

                        case 1:
                            // Renaming is offered only in struct-editor mode; in the plain
                            // dictionary this code is ignored.
                            if (UseAsStructEditor)
                            {
                                DictionaryRenameStruct();
                            }
                            break;

                        case 8:
                            // Selection changes are broadcast only by a free-standing dictionary.
                            // An instance bound to a program, graphic or profiles view, or a
                            // hidden one, stays silent.
                            if (Program == null && Graphic == null && Profiles == null && Visible)
                            {
                                InvokeSelectionChanged();
                            }
                            break;

                        case 3:
                            if (Program == null && Graphic == null && Profiles == null && Visible)
                            {
                                InvokeSelectionChanged();
                            }
                            break;
                    }
                }
            }
            base.WndProc(ref m);
        }

        public EditTL InnerEditor
        {
            get { return innerEditor; }
        }

        public IntPtr InnerHWND
        {
            // Zero until Load has created the inner editor.
            get { return InnerEditor == null ? IntPtr.Zero : InnerEditor.Handle; }
        }

        public bool UseAsStructEditor { get; set; }

        /// <summary>
        /// This function enables debugging mode in dictionary. If mode enables this form is read-only.
        /// </summary>
        /// <param name="enable">indicator that sets the dictionary control into debugging mode</param>
        public void EnableDebugging(bool enable)
        {
            // Called from other threads while debugging, so it marshals to the UI thread and
            // blocks until the call completes.
            if (InvokeRequired)
            {
                Invoke(new CrossThreadCallbackBool(EnableDebugging), enable);
                return;
            }

            if (innerEditor == null)
            {
                return;
            }

            // A read-only project stays read-only even when debugging is switched off; otherwise
            // read-only simply follows debug mode.
            innerEditor.SetReadOnly(IsReadOnlyProject ? true : enable);
            innerEditor.SetDebug(enable);
            var info = new W5TooltipInfos(enable ? GdiOptions.TooltipDebug : GdiOptions.TooltipEdit);
            W5TooltipInfos.SetInfo(InnerEditor, info);
        }

        /// <summary>
        /// This function selects a given variable in the dictionary list view.
        /// </summary>
        /// <param name="var">The variable that the dictionary should select</param>
        public void SelectVariable(VariableProperties var)
        {
            if (var == null)
            {
                return;
            }

            Variable = var;
            Project = var.Project;
            if (Project != null)
            {
                // The program owning the variable is also stored. SelectObject still prefers the
                // variable, but a non-null Program keeps WndProc from firing selection changes.
                Program = Project.GetProgram(var.Group);
            }

            SelectVariable();
        }

        /// <summary>
        /// This function selects a the variable setted in by SelectVariable(VariableProperties var).
        /// </summary>
        protected void SelectVariable()
        {
            if (Variable == null)
            {
                return;
            }

            if (Project == null)
            {
                return;
            }

            if (innerEditor == null)
            {
                return;
            }

            innerEditor.SetProjectPath(Project.Folder);
            innerEditor.FocusVar(Variable.Group, Variable.Name);
            EnableDebugging(IsApplicationRun);
        }

        /// <summary>
        /// This function selects a given program in the dictionary list view.
        /// </summary>
        /// <param name="program">The program that the dictionary should select</param>
        public void SelectProgram(ProgramModel program)
        {
            if (program == null)
            {
                return;
            }

            Project = program.Project;
            Program = program;
            // The variable is cleared so SelectObject does not jump back to a previously focused
            // variable.
            Variable = null;

            SelectProgram();
        }

        /// <summary>
        /// This function selects a the Program setted in by SelectProgram(ProgramModel program).
        /// </summary>
        protected void SelectProgram()
        {
            if (Program == null)
            {
                return;
            }

            if (Project == null)
            {
                return;
            }

            if (innerEditor == null)
            {
                return;
            }

            innerEditor.SetProjectPath(Project.Folder);
            // The filter is a comma-separated list of group IDs: the program's own group, then the
            // global group, then the retain group. For example, IDs 12, 3 and 4 give "12,3,4".
            innerEditor.FilterGroup(string.Format("{0},{1},{2}", Program.GroupID, Project.FindGlobalGroup(),
                                                  Project.FindRetainGroup()));
            innerEditor.FocusGroup(Program.Name);
            EnableDebugging(IsApplicationRun);
        }

        /// <summary>
        /// This function selects a given project in the dictionary list view.
        /// </summary>
        /// <param name="project">The project that the dictionary should select</param>
        /// <param name="useAsStructEditor">Indicates if this dictionary control is is in struct editor</param>
        public void SelectProject(ProjectModel project, bool useAsStructEditor = false)
        {
            Project = project;
            Program = null;
            Variable = null;
            UseAsStructEditor = useAsStructEditor;
            SelectProject();
        }

        /// <summary>
        /// This function selects a the project setted in by SelectProject(ProjectModel project).
        /// </summary>
        protected void SelectProject()
        {
            if (Project == null)
            {
                return;
            }

            if (innerEditor == null)
            {
                return;
            }

            // The group filter is cleared before the path is set, so a filter left by an earlier
            // SelectProgram does not hide groups at project level.
            innerEditor.FilterGroup(string.Empty);
            innerEditor.SetProjectPath(Project.Folder);
            innerEditor.SetFilter(UseAsStructEditor ? (uint)ECategory.StructvariableOnly : (uint)ECategory.GlobalOnly);
            EnableDebugging(IsApplicationRun);
        }

        /// <summary>
        /// This function selects a the Project, Program or Variable by their precedence.
        /// </summary>
        public void SelectObject()
        {
            // The most specific object wins: variable over program over project.
            if (Variable != null)
            {
                SelectVariable();
                return;
            }

            if (Program != null)
            {
                SelectProgram();
                return;
            }

            SelectProject();
        }

        /// <summary>
        /// This function resized the inner control to fit the outer (owner) control.
        /// </summary>
        public void ResizeControl()
        {
            if (innerEditor == null)
            {
                return;
            }

            innerEditor.MoveWindow(ClientRectangle.Left, ClientRectangle.Top, ClientRectangle.Width,
                                   ClientRectangle.Height);
            Invalidate();
        }

        /// <summary>
        /// This function close the opened project.
        /// </summary>
        public void CloseProject()
        {
            if (InnerEditor == null)
            {
                return;
            }

            // Debug mode is left before the project path is cleared, while the editor still has
            // the project loaded.
            if (IsApplicationRun)
            {
                EnableDebugging(false);
            }

            InnerEditor.SetProjectPath(String.Empty);
        }

        private void CreateInnerControl()
        {
            innerEditor = new EditTL();
            // Created as a 50x50 child window of this control; ResizeControl then stretches it to
            // the client area.
            innerEditor.CreateDico(0x50800000/*WS_CHILD|WS_VISIBLE|WS_BORDER*/, 0, 0, 50, 50, Handle, DictionaryID);
            innerEditor.SetAutoEdit(uint.MaxValue);
            innerEditor.SetStyle(0x2200);
        }


        /// <summary>
        /// This function handles the double click on a struct in the struct editor.
        /// It opens a window to allow you to rename the struct.
        /// </summary>
        private void DictionaryRenameStruct()
        {
            if (innerEditor == null)
            {
                return;
            }

            string structName = innerEditor.GetSymbolName();
            if (Project == null)
            {
                return;
            }

            // Only names that the project reports as program structures can be renamed; other
            // symbols are ignored.
            if (!Project.IsProgramStructure(structName))
            {
                return;
            }

            string newStructName = structName;
            if (!GetNewStructName(ref newStructName))
            {
                //user canceled from dialog
                return;
            }

            // The comparison ignores case, so a change of case alone (for example "Motor" to
            // "MOTOR") does nothing.
            if (String.Compare(newStructName, structName, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return;
            }

            //Check if a program or function block exist with the new struct name
            if (Project.FindProgramInDB(newStructName) > 0)
            {
                ProgrammingModel.ShowError(Properties.Resources
                    .DictionaryControl_DictionaryRenameStruct_Same_Program_already_exists);
                return;
            }

            var structInfo = new StructModel(structName, Project, innerEditor);
            if (!structInfo.Rename(newStructName))
            {
                ProgrammingModel.ShowError(Properties.Resources
                    .DictionaryControl_DictionaryRenameStruct_The_Project_Database_cannot_be_changed);
                return;
            }

            // The project is saved only after the rename succeeded.
            Project.SaveProject();
        }

        /// <summary>
        /// This function shows an input box, that takes tha new name of the struct 
        /// from the user and a limited validation of the new struct name the user had entered.
        /// </summary>
        /// <param name="name">The variable to hold the entered new struct name</param>
        /// <returns></returns>
        private bool GetNewStructName(ref string name)
        {
            var dialog = new InputTextPanel(name);
            var dialogWindow = new ControlHostWindow(dialog, MessageResult.Cancel)
            {
                Title = Properties.Resources.DictionaryControl_GetNewStructName_New_Structure_Name,
                ResizeMode = WpfResizeMode.NoResize,
                Result = MessageResult.OK
            };
            dialogWindow.DefineButtons(Properties.Resources.ShowModal_Cancel, Properties.Resources.ControlHostWindow_ShowModal_OK);
            // The validator is attached only while the dialog is shown. On cancel, name is left
            // unchanged and false is returned.
            dialog.ValidateText += ValidateName;
            bool result = (dialogWindow.ShowMessageDialog() == MessageResult.OK);
            if (result)
            {
                name = dialog.Text;
            }
            dialog.ValidateText -= ValidateName;
            return result;
        }

        /// <summary>
        /// This validation is to insure that the new struct name does not contain invalid words or letters.
        /// </summary>
        /// <param name="value">The entered variable</param>
        /// <param name="errorProvider">sets the error provider into error state</param>
        private void ValidateName(string value, IDataErrorProvider errorProvider)
        {
            // Checks run in this order and only the first failure is reported. The empty check
            // must come first so that value[0] below cannot fail.
            if (string.IsNullOrWhiteSpace(value))
            {
                errorProvider.Error = Properties.Resources.DictionaryControl_ValidateName_Structure_name_is_empty;
                return;
            }
            if (value.Length > ProjectModel.MaxPouNameLength)
            {
                errorProvider.Error = string.Format(
                    Properties.Resources.DictionaryControl_ValidateName_Structure_name_is_too_long,
                    value);
                return;
            }
            if (!char.IsLetter(value[0]))
            {
                errorProvider.Error = string.Format(
                    Properties.Resources.DictionaryControl_ValidateName_Structure_name_must_to_start_from_letter, value);
                return;
            }
            // Only the listed characters are rejected. Letters, digits and '_' after the first
            // character pass, so "Axis_1" is accepted while "1Axis" and "Axis 1" are not.
            if (value.IndexOfAny(new[]
            {
                ' ', '\t', '-', '+', '*', '/', '\\', '\'', '"', '&', '~', '^', '<', '>', '[', ']', '(',
                ')', '!', '?', '.', ',', ':', ';'
            }) != -1)
            {
                errorProvider.Error = string.Format(
                    Properties.Resources.DictionaryControl_ValidateName_Structure_name_have_invalid_symbol, value);
            }
        }

        /// <summary>
        /// This function gets highlighted (selected) context menu object
        /// </summary>
        public System.Windows.Forms.ContextMenuStrip ContextMenuObject { get; set; }

        /// <summary>
        /// This function gets dictionary context type (struct, variable) for the context menu.
        /// </summary>
        public object DictionaryContext { get; protected set; }

        /// <summary>
        /// Property for getting and setting the context menu command.
        /// </summary>
        public System.Windows.Input.ICommand ContextMenuCommand { get; set; }

        /// <summary>
        /// This function shows a context menu for the given control at the given point.
        /// </summary>
        /// <param name="owner">The winforms control whose context menu should be displayed</param>
        /// <param name="point">The point (winforms) to display the new context menu</param>
        /// <param name="context">The context of the context menu (to prevent misalignment)</param>
        public void ShowContextMenu(System.Windows.Forms.Control owner, DrPoint point, object context)
        {
            // All overloads put the menu strip, the model and the context in the first three
            // slots. The owner and point are appended only when they are given.
            object[] parameter = { ContextMenuObject, ProgrammingModel, context, owner, point };
            ShowContextMenu(parameter);
        }

        /// <summary>
        /// This function shows a context menu for the current control at the given point.
        /// </summary>
        /// <param name="point">The point (winforms) to display the context menu</param>
        /// <param name="context">The context of the context menu (to prevent misalignment)</param>
        public void ShowContextMenu(DrPoint point, object context)
        {
            object[] parameter = { ContextMenuObject, ProgrammingModel, context, point };
            ShowContextMenu(parameter);
        }

        /// <summary>
        /// This function shows a context menu for the current control.
        /// </summary>
        /// <param name="context">The context of the context menu (to prevent misalignment)</param>
        public void ShowContextMenu(object context)
        {
            object[] parameter = { ContextMenuObject, ProgrammingModel, context };
            ShowContextMenu(parameter);
        }

        private void ShowContextMenu(object[] parameter)
        {
            if (ContextMenuCommand == null)
            {
                return;
            }
            if (!ContextMenuCommand.CanExecute(parameter))
            {
                return;
            }

            ContextMenuCommand.Execute(parameter);
        }

        private void ShowContextMenu()
        {
            if (UpdateContext())
            {
                // MousePosition is in screen coordinates, so the menu opens where the right click
                // happened.
                ShowContextMenu(this, System.Windows.Forms.Control.MousePosition, DictionaryContext);
            }
        }

        private void InvokeSelectionChanged()
        {
            if (UpdateContext())
            {
                // The struct editor publishes its StructModel; the plain dictionary publishes
                // itself as the context.
                ProgrammingModel.FireChangeContext(UseAsStructEditor ? DictionaryContext : this);
            }
        }

        /// <summary>
        /// This function updates the current context (struct / variable) according to the current editor type (struct,dictionary).
        /// </summary>
        /// <returns>false if a context was not found and true otherwise</returns>
        public bool UpdateContext()
        {
            if (innerEditor == null)
            {
                return false;
            }

            // Cleared first so a context from an earlier selection never survives a lookup that
            // finds nothing.
            DictionaryContext = null;
            if (UseAsStructEditor)
            {
                UpdateStructEditorContext();
            }
            else
            {
                UpdateDictionaryEditorContext();
            }
            // In struct-editor mode this is true whenever the inner editor exists, because
            // UpdateStructEditorContext always falls back to a project-level StructModel. In
            // dictionary mode it can be false, and then no menu opens and no change is fired.
            return DictionaryContext != null;
        }

        /// <summary>
        /// Precedence is selected variable, then the selected group, then a StructModel for the
        /// whole project. The first one found wins.
        /// </summary>
        public void UpdateStructEditorContext()
        {
            uint varID = innerEditor.GetSelVarID();
            if (varID != 0)
            {
                VariableModel var = VariableModel.FindVariable(varID, Project);
                DictionaryContext = new StructModel(var.GroupID, Project, innerEditor) { SelectedVariable = var };
            }

            if (DictionaryContext == null)
            {
                uint groupID = innerEditor.GetGroupID();
                if (groupID != 0)
                {
                    DictionaryContext = new StructModel(groupID, Project, innerEditor);
                }
            }

            if (DictionaryContext == null)
            {
                DictionaryContext = new StructModel(Project, innerEditor);
            }
        }

        /// <summary>
        /// Precedence is selected variable, then the global header, then the retain header, then a
        /// program whose name matches. If none matches, DictionaryContext stays null.
        /// </summary>
        public void UpdateDictionaryEditorContext()
        {
            uint varID = innerEditor.GetSelVarID();
            if (varID != 0)
            {
                DictionaryContext = VariableModel.FindVariable(varID, Project);
            }

            if (DictionaryContext == null)
            {
                //Helps in finding retain and global item (since they have item id)
                //when double click the retain or global header line
                //global and retain headers are not visible in a struct
                string groupName = innerEditor.GetSymbolName();
                if (!string.IsNullOrEmpty(groupName))
                {
                    // Only the text before the first space is kept, so a symbol "Name Type" is
                    // compared as "Name". The header comparisons below ignore case.
                    int index = groupName.IndexOf(' ');
                    if (index != -1)
                    {
                        //remove type from name
                        groupName = groupName.Substring(0, index);
                    }
                    if (
                        String.Compare(groupName, VariableModel.GlobalVarsGrp, StringComparison.InvariantCultureIgnoreCase) ==
                        0)
                    {
                        DictionaryContext = new ProjectContainer(VariableModel.GlobalVarsGrp, Project);
                        return;
                    }

                    if (
                        String.Compare(groupName, VariableModel.RetainVarsGrp, StringComparison.InvariantCultureIgnoreCase) ==
                        0)
                    {
                        DictionaryContext = new ProjectContainer(VariableModel.RetainVarsGrp, Project);
                        return;
                    }

                    ProgramModel program = Project.GetProgram(groupName);
                    if (program != null)
                    {
                        DictionaryContext = program;
                        return;
                    }
                }
            }
        }

        public string HelpKey
        {
            get
            {
                //need to update context so help key will be specific
                //(not dictionary key for any context)
                UpdateContext();

                if (DictionaryContext != null)
                {
                    // A variable maps to its type name under DataTypes. A struct maps to the
                    // selected member's type, or to DataTypes when no member is selected. Global
                    // and retain headers map to Variables. A program context or no context falls
                    // back to Dictionary.
                    if (DictionaryContext is VariableModel)
                    {
                        var context = DictionaryContext as VariableModel;
                        return ProgrammingModel.PrintHelpKeyForIEC(context.TypeName, DataTypes);
                    }
                    if (DictionaryContext is StructModel)
                    {
                        var context = DictionaryContext as StructModel;
                        return ProgrammingModel.PrintHelpKeyForIEC(context.SelectedVariable != null
                            ? context.SelectedVariable.TypeName
                            : DataTypes);
                    }
                    if (DictionaryContext is ProjectContainer)
                    {
                        return ProgrammingModel.PrintHelpKeyForIEC(Variables);
                    }
                }
                return ProgrammingModel.PrintHelpKeyForIEC(Dictionary);
            }
        }
    }
}
