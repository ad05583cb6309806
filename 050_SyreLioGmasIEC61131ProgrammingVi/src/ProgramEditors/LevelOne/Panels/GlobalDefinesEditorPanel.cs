/*
 * Hosts a native text editor window as a child of this panel so the user can edit the project's
 * global defines file. Setting ProjectModel wraps the project in a container and calls
 * OpenProgram. Until OnLoad creates the editor window, OpenProgram and ShowError only store a
 * pending load, text or error, and OnLoad replays them. Afterwards the editor reports to this
 * panel through WM_COMMAND messages carrying WindowID. WndProc turns those into context menu,
 * selection and modified notifications, and OnPreviewKeyDown routes editing shortcuts to the same
 * editor.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Forms;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Model;
using SyreLio.GmasIEC61131Programming.Helper.Tools;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands.Editor;
using SyreLio.Controller.Command;
using SyreLio.GmasIEC61131Programming.Wrappers;
using SyreLio.GmasIEC61131Programming.Wrappers.W5;
using SyreLio.GmasIEC61131Programming.Wrappers.WinAPI;
using SyreLio.GmasIEC61131Programming.ViewModel.Menu;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.ContextMenu;
using Options = SyreLio.GmasIEC61131Programming.Model.Options;

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Panels
{
	public partial class GlobalDefinesEditorPanel : UserControl, IBaseEditor, IDebuggingPresenter, IPOUEditor, IEditorContextProvider, IEditorContextOwner, IContextMenuOwner, IContextMenuPresenter, IModifiable, IHelpService, ILoadLayout
    {
        #region Constants
        /// <summary>
        /// Control ID given to CreateWnd; WndProc acts only on WM_COMMAND messages whose low word
        /// equals it.
        /// </summary>
        const int WindowID = 1000;

        /// <summary>
        /// Key passed to PrintHelpKeyForIEC to build HelpKey.
        /// </summary>
        public const string DefKey = "HANDLINGEXCEPTIONS";
        #endregion

        /// <summary>
        /// Raised by InvokeSelectionChanged; handlers may fill SelectedObject in the args, which is
        /// then passed to FireChangeContext.
        /// </summary>
        public SmartWeakEvent<SelectEditorEventHandler<SelectEditorEventArgs>> SelectionChanged = new SmartWeakEvent<SelectEditorEventHandler<SelectEditorEventArgs>>();

        /// <summary>
        /// Text to place in the editor on the next OpenProgram that has a window; it wins over the
        /// file on disk and is cleared once used.
        /// </summary>
        string initialText;
        /// <summary>
        /// Error that ShowError received before the editor window existed; ShowInitialPos locates
        /// it after the program opens.
        /// </summary>
        string initialErrorMessage;
        bool needLoad = false;

        /// <summary>
        /// One-shot 100 ms delay that merges bursts of selection notifications (code 3 in WndProc)
        /// into one InvokeSelectionChanged.
        /// </summary>
        DispatcherTimer selectionTimer;

        IProjectContainer innerModel;

        public GlobalDefinesEditorPanel()
        {
            Initialize();
        }

        public GlobalDefinesEditorPanel(ProjectModel project)
        {
            // The ProjectModel setter calls OpenProgram before InitializeComponent; InnerEditor is
            // still null then, so it only sets needLoad for OnLoad.
            ProjectModel = project;
            Initialize();
        }

        public GlobalDefinesEditorPanel(ProgrammingModel programming,  ProjectModel project)
        {
            // Set before ProjectModel so it is already available when the setter runs OpenProgram.
            ProgrammingModel = programming;
            ProjectModel = project;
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
            ContextMenuObject = new System.Windows.Forms.ContextMenuStrip();
            // May return null; ShowContextMenu(object[]) checks for that before executing.
            ContextMenuCommand = CommandRepository.Instance.GetCommand(typeof(ShowContextMenuGlobalDefinesEditorIECCommand));
        }

        private void InitializeSelection()
        {
            // Created here, so InvokeModified relies on Initialize having run.
            Modified = new SmartWeakEvent<EventHandler>();
            selectionTimer = new DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 0, 100) };
            selectionTimer.Tick += OnSelectionTick;
        }

		#region IEditor<IProjectContainer> Members
		private void CreateInnerEditor()
		{
			InnerEditor = new EditDef(this);
			// Creates a 50x50 child window on this panel's handle; ResizeInnerEditor later
			// stretches it over the client area.
			InnerEditor.CreateWnd(0x50800000u, 0, 0, 50, 50, Handle, WindowID);

			InnerEditor.SetAutoEdit(0x7FFFFFFFu);
			// The line-number option is read only here, when the window is created, so changing it
			// later has no effect on an open panel.
			if (Options.GdiOptions.ShowLineNumbersInST)
				InnerEditor.SetInfos(2, new IntPtr(1));
			InnerEditor.AutoDeclareInst(Options.GdiOptions.AutoDeclareInstance);
			InnerEditor.PromptInstance(Options.GdiOptions.PromptInstance);
		}

		private void ResizeInnerEditor()
		{
			if (InnerEditor == null)
				return;

			// Makes the editor cover the whole client rectangle; it runs on every Resize and after
			// load.
			InnerEditor.MoveWindow(ClientRectangle.Left, ClientRectangle.Top, ClientRectangle.Width, ClientRectangle.Height);
		}

		public bool IsDefFileExists()
		{
			return ProjectModel != null && ProjectModel.IsDefFileExists(0u);
		}

		public string DefFilePath
		{
			get { return ProjectModel != null ? ProjectModel.GetDefFilePath(0u) : string.Empty; }
		}

		public void SetText(string text)
		{
			if (InnerEditor == null)
				return;

			InnerEditor.SetText(text);
			// The text is written at once to the editor's own program path, so setting text also
			// changes the file on disk.
			InnerEditor.Save(InnerEditor.GetProgramPath());
		}

		public void SetDefaultText()
		{
			SetText(DefaultText());
		}

		private string DefaultText()
		{
			return ProjectModel != null ? string.Format(Properties.Resources.GlobalDefinesEditorPanel_DefaultText_Global_Defines, ProjectModel.Name) : Properties.Resources.GlobalDefinesEditorPanel_DefaultText_Defines;
		}

		public void OpenProgram(IProjectContainer model)
		{
			if (IsProjectConnected)
			{
				EnableDebugging(false);
			}
			InnerModel = model;
			OpenProgram();
		}

		public void OpenProgram(IProjectContainer model, string text)
		{
			initialText = text;
			OpenProgram(model);
		}

		protected void OpenProgram()
		{
			// Before the editor window exists (see OnLoad), this only records that a load is
			// pending; with no defines file on disk and no passed-in text, the default text is
			// queued in initialText so OnLoad writes it.
			if (InnerEditor == null) { needLoad = IsDefFileExists(); if (!needLoad) { if (string.IsNullOrEmpty(initialText)) initialText = DefaultText(); needLoad = true; } return; }

			// The project folder is set before any Load or SetText, so these use the current
			// project.
			if (ProjectModel != null)
			{
				InnerEditor.SetProjectPath(ProjectModel.Folder);
			}

			// Order of sources: passed-in text first, then the existing defines file, then the
			// generated default text.
			if (string.IsNullOrEmpty(initialText))
			{
				if (IsDefFileExists())
					InnerEditor.Load(DefFilePath);
				else
					SetDefaultText();
			}
			else
			{
				SetText(initialText);
				initialText = string.Empty;
			}
			UpdateEditorContext();
			ResizeInnerEditor();
			ShowInitialPos();
			// Without a project, the debug mode and read-only state set at creation stay
			// unchanged.
			if (ProjectModel == null)
				return;
			EnableDebugging(ProjectModel.IsProjectApplicationRun);
			ShowBreakpoints();
		}

		private void ShowInitialPos()
		{
			if (string.IsNullOrEmpty(initialErrorMessage))
				return;
			ShowError(initialErrorMessage);
			initialErrorMessage = string.Empty;
		}

		public void SaveProgram()
		{
			// IsModified is false while debugging, so nothing is saved in debug mode.
			if (InnerEditor == null || !IsModified)
				return;

			string fileName = DefFilePath;

			if (string.IsNullOrEmpty(fileName))
				return;
			// The read-only attribute is cleared first so the save can overwrite the file.
			FileHelper.RemoveReadOnlyAttribute(fileName);
			InnerEditor.Save(fileName);
			// Clears the dirty flag only after writing, so a later Ctrl+S with no edits does
			// nothing.
			InnerEditor.SetModified(false);
			UpdateEditorContext();
		}

		public void CloseProgram()
		{
			if (InnerEditor == null)
				return;

			// Only detaches the project path; the editor window and its text stay.
			InnerEditor.SetProjectPath(string.Empty);
		}
		#endregion

		#region IDebuggingEditor Members
		public void EnableDebugging(bool enableDebug)
		{
			if (InnerEditor == null)
				return;
			
			InnerEditor.SetDebug(enableDebug);
			// The editor is read-only whenever the project is read-only; otherwise it is read-only
			// only in debug mode.
			InnerEditor.SetReadOnly(IsReadOnlyProject ? true : enableDebug);

			// The tooltip settings follow the mode: debug tooltips while debugging, edit tooltips
			// otherwise.
			W5TooltipInfos tooltipInfos = new W5TooltipInfos(enableDebug ? Options.GdiOptions.TooltipDebug : Options.GdiOptions.TooltipEdit);
			W5TooltipInfos.SetInfo(InnerEditor, tooltipInfos);
		}

		public void SetProperties(string properties)
		{
			if (InnerEditor == null)
				return;
			
			InnerEditor.SetProperties(properties);
		}

		public void ShowError(string error)
		{
			if (InnerEditor == null)
			{
				initialErrorMessage = error;
				return;
			}
			// The editor gets focus before LocateError, so the located error shows in an active
			// editor.
			CWnd.SendMessage(InnerEditor.Handle, CWnd.WM_SETFOCUS, IntPtr.Zero, IntPtr.Zero);
			InnerEditor.LocateError(error);
		}

        public void ShowBreakpoints()
		{
		}
		#endregion

		#region EssentialEditor Members
		public bool IsModified
		{
			// True only when a window exists, it has edits and it is not in debug mode.
			get { return InnerEditor != null && InnerEditor.IsModified() && !InnerEditor.IsDebug(); }
		}

		public bool HasSelection
		{
			get { return InnerEditor != null && InnerEditor.HasSelection(); }
		}

		public IntPtr InnerHWND
		{
			get { 
				if (InnerEditor == null)
					return IntPtr.Zero; 
				return InnerEditor.Handle;
			}
		}
		#endregion

		/// <summary>
		/// Set only by CreateInnerEditor during OnLoad; every member checks for null until then.
		/// </summary>
		public Edit InnerEditor
		{
			get; private set;
		}

		public EditDef InnerEditorEx
		{
			get { return InnerEditor as EditDef; }
		}

		public IProjectContainer InnerModel
		{
			get { return innerModel; }
			private set { innerModel = value; }
		}

		public ProjectModel ProjectModel
		{
			get { return InnerModel == null ? null : InnerModel.Project; }
			// Each assignment builds a new "GlobalDefines" container and reopens; assigning null
			// clears InnerModel but still runs OpenProgram.
			set { InnerModel = value == null ? null : new ProjectContainer("GlobalDefines", value); OpenProgram(); }
		}

		public bool IsReadOnlyProject
		{
			get { return ProjectModel != null && ProjectModel.ReadOnly; }
		}

		public bool IsProjectConnected
		{
			get { return ProjectModel != null && ProjectModel.IsProjectConnected; }
		}

		public ProgrammingModel ProgrammingModel
		{
			get; set;
		}

		public IEditorContext EditorContext
		{
			// The context is kept on the project, so without a project reads give null and writes
			// are dropped.
			get { return ProjectModel != null ? ProjectModel.EditorContext : null; }
			set { if (ProjectModel != null) ProjectModel.EditorContext = value; }
		}

		public void UpdateEditorContext()
		{
			if (InnerEditor != null)
				EditorContext = EditorContextHelper.CreateEditorContext(InnerEditor);
		}

        public bool LoadLayout { get; set; }

        /// <summary>
        /// Modifiers must match exactly, so Ctrl+Shift+Z is not undo. Each handled shortcut returns
        /// even when the editor refuses it, so it never reaches the base handler; only Ctrl+F can
        /// fall through.
        /// </summary>
        protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
        {
            if (InnerEditor == null)
                return;
            if ((e.Modifiers == Keys.Control && e.KeyCode == Keys.Z))
            {
                if (InnerEditor.CanUndo())
                    InnerEditor.Undo();
                return;
            }
            if ((e.Modifiers == Keys.Control && e.KeyCode == Keys.Y))
            {
                if (InnerEditor.CanRedo())
                    InnerEditor.Redo();
                return;
            }
            if ((e.Modifiers == Keys.Control && e.KeyCode == Keys.C) || (e.Modifiers == Keys.Control && e.KeyCode == Keys.Insert))
            {
                if (InnerEditor.CanCopy())
                    InnerEditor.Copy();
                return;
            }
            if ((e.Modifiers == Keys.Control && e.KeyCode == Keys.V) || (e.Modifiers == Keys.Shift && e.KeyCode == Keys.Insert))
            {
                if (InnerEditor.CanPaste())
                    InnerEditor.Paste();
                return;
            }
            if ((e.Modifiers == Keys.Control && e.KeyCode == Keys.X) || (e.Modifiers == Keys.Shift && e.KeyCode == Keys.Delete))
            {
                if (InnerEditor.CanCut())
                    InnerEditor.Cut();
                return;
            }
            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.D)
            {
                // Duplicate copies the selection and pastes it back; CanCut is used as the check
                // that a selection exists.
                if (InnerEditor.CanCut())
                {
                    InnerEditor.Copy();
                    InnerEditor.Paste();
                }
                return;
            }
            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.F)
            {
                // When the find command is missing or cannot run, the key falls through to the
                // shared key processor.
                if (ProcessFindKey())
                    return;
            }
            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.A)
            {
                if (InnerEditor.CanSelectAll())
                    InnerEditor.SelectAll();
                return;
            }
            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.S)
            {
                // Goes through SaveProgram, which also removes the read-only attribute and
                // refreshes the editor context.
                if (InnerEditor.CanSave())
                    SaveProgram();
                return;
            }
            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.OemQuestion)
            {
                if (InnerEditor.CanInsertComment())
                    InnerEditor.InsertComment();
                return;
            }
            // Shortcuts not handled above go to the shared tab key processor before the base
            // handling.
            if (TabContainer.CmdKeyProcessor.DefaultKeyProcess(ProgrammingModel, e))
                return;
            base.OnPreviewKeyDown(e);
        }

        private bool ProcessFindKey()
        {
            System.Windows.Input.ICommand command = CommandRepository.Instance.GetCommand(typeof(FindAndReplaceIECCommand));
            if (command != null)
            {
                var text = InnerEditor != null ? InnerEditor.GetTextForFinding() : string.Empty;
                // Text is added as a third argument only when the editor returns some, so the
                // command gets two or three arguments.
                object[] args = String.IsNullOrEmpty(text) ? new object[] { ProgrammingModel, ProjectModel }
                                                           : new object[] { ProgrammingModel, ProjectModel, text };
                if (command.CanExecute(args))
                {
                    command.Execute(args);
                    return true;
                }
            }
            return false;
        }

        private void OnLoad(object sender, System.EventArgs e)
        {
			// The window must exist before the pending OpenProgram, because OpenProgram does
			// nothing but set needLoad while InnerEditor is null.
			CreateInnerEditor();
			ResizeInnerEditor();
			if (!needLoad)
				return;
			OpenProgram();
			needLoad = false;
        }

        private void OnResize(object sender, System.EventArgs e)
        {
			ResizeInnerEditor();
        }

        private void OnSelectionTick(object sender, System.EventArgs e)
        {
            // Stopped first so each tick raises at most one selection change until code 3 starts
            // the timer again.
            selectionTimer.Stop();
            if (Visible)
				InvokeSelectionChanged();
        }

		public void InvokeSelectionChanged()
		{
			// No notifications are raised while the project is being forced out of debugging.
			if (ProjectModel != null && ProjectModel.IsForceToStopDebugging)
				return;

			UpdateEditorContext();

			var args = new SelectEditorEventArgs(ProjectModel);
			SelectionChanged.Raise(this, args);
			
			ProgrammingModel.FireChangeContext(args.SelectedObject);
		}

		#region IModified Members
		public SmartWeakEvent<EventHandler> Modified
		{
			get; set;
		}

		public void InvokeModified(EventArgs e)
		{
			Modified.Raise(this, e);
		}

		public void InvokeModified(EventArgs e, bool modified)
		{
			// Sets the editor's dirty flag before notifying, so handlers reading IsModified see
			// the new state.
			InnerEditor.SetModified(modified);
			InvokeModified(e);
		}
		#endregion
		#region Window Messages
		protected override void WndProc(ref Message m)
		{
			if (m.Msg == W32.WM_COMMAND)
			{
				if (ProgrammingModel != null)
				{
					// wParam holds the control ID in its low 16 bits and the notification code in
					// its high 16 bits; for example 0x000303E8 gives Id 1000 and code 3, which
					// starts the selection timer.
					uint Value = (uint)(int)m.WParam;
					uint Id = Value & 65535;
					uint IdC = Value >> 16;

					if (Id == WindowID)
						switch (IdC)
						{
							// Codes 4 to 7 are handled here only so that they do nothing.
							case 4:
							case 5:
							case 6:
							case 7:
								break;
							case 2:
								ShowContextMenu();
								break;
							case 3:
								if (!selectionTimer.IsEnabled)
									selectionTimer.Start();
								break;
							// Code 20 refreshes selection only while the panel is visible, but
							// always raises Modified.
							case 20:
								if (Visible)
									InvokeSelectionChanged();
								InvokeModified(EventArgs.Empty);
								break;
							case 8:
								InvokeSelectionChanged();
								if (Options.GdiOptions.FindPouInTheTree)
								{
									// A set LoadLayout flag suppresses one find-in-tree request
									// and is then cleared.
									if (LoadLayout)
										LoadLayout = false;
									else
										ProgrammingModel.FireFindPouInTheTree(InnerModel);
								}
								break;
							default:
								break;
						}
				}
			}
			// The base handler runs for every message, including handled WM_COMMANDs.
			base.WndProc(ref m);
		}
		#endregion

		public System.Windows.Input.ICommand ContextMenuCommand
		{
			get; set;
		}

		public System.Windows.Forms.ContextMenuStrip ContextMenuObject
		{
			get; set;
		}

		public void ShowContextMenu(System.Windows.Forms.Control owner, System.Drawing.Point point, object context)
		{
			object[] args;
			// Selected text, when present, comes right after the context and before owner and
			// point, so the argument count differs by one.
			var selText = InnerEditor.GetSelText();
			if (String.IsNullOrEmpty(selText))
			{
				args = new object[] { ContextMenuObject, ProgrammingModel, context, owner, point };
			}
			else
			{
				args = new object[] { ContextMenuObject, ProgrammingModel, context, selText, owner, point };
			}
			ShowContextMenu(args);
		}

		public void ShowContextMenu(System.Drawing.Point point, object context)
		{
			object[] args;
			var selText = InnerEditor.GetSelText();
			if (String.IsNullOrEmpty(selText))
			{
				args = new object[] { ContextMenuObject, ProgrammingModel, context, point };
			}
			else
			{
				args = new object[] { ContextMenuObject, ProgrammingModel, context, selText, point };
			}
			ShowContextMenu(args);
		}

		public void ShowContextMenu(object context)
		{
			object[] args;
			var selText = InnerEditor.GetSelText();
			if (String.IsNullOrEmpty(selText))
			{
				args = new object[] { ContextMenuObject, ProgrammingModel, context };
			}
			else
			{
				args = new object[] { ContextMenuObject, ProgrammingModel, context, selText };
			}
			ShowContextMenu(args);
		}

		private void ShowContextMenu(object[] parameter)
		{
			// A missing command or one that refuses these arguments shows no menu.
			if (ContextMenuCommand == null || !ContextMenuCommand.CanExecute(parameter))
				return;
			ContextMenuCommand.Execute(parameter);
		}

		private void ShowContextMenu()
		{
			if (ProjectModel == null)
				return;
			UpdateEditorContext();
			// Called for code 2: the screen mouse position places the menu and the project serves
			// as context.
			ShowContextMenu(this, Control.MousePosition, ProjectModel);
		}

		#region IHelpService Members
		public string HelpKey
		{
			// Asks ProgrammingModel for the help key built from DefKey.
			get { return ProgrammingModel.PrintHelpKeyForIEC(DefKey); }
		}

		#endregion
	}
}
