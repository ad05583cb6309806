namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Panels
{
	#region Using Directives

	using System;
	using System.Windows.Forms;
	using SyreLio.GmasIEC61131Programming.Helper.Tools;
	using SyreLio.GmasIEC61131Programming.Model;
	using SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Editors;
	using SyreLio.GmasIEC61131Programming.ViewModel;
	using SyreLio.GmasIEC61131Programming.Wrappers.W5;
	using Microsoft.Practices.Prism.Events;

	#endregion

	public abstract class EditorPanel : UserControl
	{
		#region Constants
		/// <summary>
		/// Control ID given to the native editor and matched against the low word of WM_COMMAND.
		/// </summary>
		private const int WindowID = 1000;
		#endregion

		#region Data Members

		private EventWrapper propertiesChangedEventWrraper;
		private EditorViewModel editorViewModel;
		private EventHandler<DataEventArgs<GraphicDescription>> selectedGraphicChangedHandler;

		#endregion
		#region Methods

		/// <summary>
		/// Gets the title.
		/// </summary>
		public abstract string GetTitle();

		/// <summary>
		/// Called when [open by program].
		/// </summary>
		/// <param name="component">The component.</param>
		public abstract void OpenByProgram(IProjectContainer component);

		#endregion

		/// <summary>
		/// Gets the inner editor.
		/// </summary>
		protected abstract Edit GetInnerEditor();

		#region Api Calls
		[System.Runtime.InteropServices.DllImport("user32.dll", SetLastError = true)]
		public static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="EditorPanel" /> class.
		/// </summary>
		protected EditorPanel()
		{
			InitializeComponent();
		}

		private bool creatWin32 = true;

		/// <summary>
		/// Gets a value indicating whether [creat win32].
		/// </summary>
		/// <value><c>true</c> if [creat win32]; otherwise, <c>false</c>.</value>
		public bool CreatWin32
		{
			get { return creatWin32; }
			set { creatWin32 = value; }
		}


		/// <summary>
		/// Gets or sets a value indicating whether while the panel is beeing removed
		/// </summary>
		/// <value>
		///   <c>true</c> if [while removing]; otherwise, <c>false</c>.
		/// </value>
		public bool WhileRemoving { get; set; }


		protected override void OnCreateControl()
		{
			base.OnCreateControl();
			// InnerEditor must be set before AddWindow, because AddEditor creates its native
			// window.
			InnerEditor = GetInnerEditor();
			// When CreatWin32 is false, no native editor window is created or opened.
			if (CreatWin32)
			{
				AddWindow();
			}
		}

		/// <summary>
		/// Gets the inner editor.
		/// </summary>
		/// <value>The inner editor.</value>
		public Edit InnerEditor { get; private set; }

		/// <summary>
		/// Gets the programming model.
		/// </summary>
		/// <value>The programming model.</value>
		public ProgrammingModel ProgrammingModel
		{
			get { return EditorViewModel.ProgrammingModel; }
		}

		/// <summary>
		/// Gets a value indicating whether [allow graphic].
		/// </summary>
		/// <value><c>true</c> if [allow graphic]; otherwise, <c>false</c>.</value>
		public virtual bool AllowGraphic
		{
			get { return false; }
		}

		/// <summary>
		/// Gets the inner model.
		/// </summary>
		/// <value>The inner model.</value>
		public IProjectContainer InnerModel
		{
			get { return EditorViewModel != null ? EditorViewModel.Component : null; }
		}

		/// <summary>
		/// Gets the editor view model.
		/// </summary>
		/// <value>The editor view model.</value>
		public EditorViewModel EditorViewModel
		{
			// The lookup result is cached only when it is not null. Until the panel sits under an
			// IEditorControl, each read walks the parent chain again and returns null.
			get { return editorViewModel ?? (editorViewModel = FindParentEditor(Parent)); }
			set { editorViewModel = value; }
		}

		/// <summary>
		/// Invokes the modified.
		/// </summary>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		public void InvokeModified(EventArgs e)
		{
			// The header is refreshed before Modified subscribers are notified.
			EditorViewModel.Header = GetTitle();
			Modified.Raise(this, e);
		}

		/// <summary>
		/// Finds the parent editor.
		/// </summary>
		/// <param name="parent">The parent.</param>
		/// <returns>EditorViewModel.</returns>
		private EditorViewModel FindParentEditor(Control parent)
		{
			if (parent == null)
			{
				return null;
			}
			var editor = parent as IEditorControl;
			// An ancestor that reports this very panel as its editor panel is skipped, and the
			// search continues upward.
			if ((editor != null) && (editor.GetEditorPanel() != this))
			{
				return editor.EditorViewModel;
			}
			return FindParentEditor(parent.Parent);
		}

		/// <summary>
		/// Updates the graphic properties.
		/// </summary>
		private void UpdateGraphicProperties()
		{
			var gd = new GraphicDescription();
			gd.Properties = InnerEditor.GetProperties();
			gd.Type = InnerEditor.GetTypeName();
			// Null or empty properties mean nothing is selected, so the view model's selection is
			// cleared and no wrapper is created.
			if (string.IsNullOrEmpty(gd.Properties))
			{
				EditorViewModel.Component.SelectedGraphic = null;
				return;
			}
			EditorViewModel.Component.SelectedGraphic = gd;
			propertiesChangedEventWrraper = new EventWrapper(gd, this);
		}

		#region AddWindow
		/// <summary>
		/// Adds the window.
		/// </summary>
		public void AddWindow()
		{
			AddEditor();

			// Without a view model the native window still exists, but no program is opened in it.
			if (EditorViewModel != null)
			{
				OpenByProgram(EditorViewModel.Component);
				EditorViewModel.Header = GetTitle();
			}
		}

		public virtual void AddEditor()
		{
			// The style combines the Win32 WS_CHILD, WS_VISIBLE and WS_BORDER flags, so the editor
			// is a visible child of this panel. Reading Handle creates the panel's handle if it
			// does not exist yet.
			const uint style = (uint)0x00800000 | (uint)0x10000000 | (uint)0x40000000;
			const int x = 0, y = 0, w = 50, h = 50;
			IntPtr parentwin = Handle;
			InnerEditor.CreateWnd(style, x, y, w, h, parentwin, WindowID);
		}
		#endregion

		#region CanCheck
		/// <summary>
		/// Determines whether this instance can check the specified mode.
		/// </summary>
		/// <param name="mode">The mode.</param>
		/// <returns>
		///   <c>true</c> if this instance can check; otherwise, <c>false</c>.
		/// </returns>
		public bool CanCheck(FBDMode mode)
		{
			return CanCheckMode(mode);
		}

		private bool CanCheckMode(FBDMode mode)
		{
			// The native editor is queried on the UI thread. Invoke blocks the caller until the
			// answer is returned.
			if (InvokeRequired)
			{
				Func<FBDMode, bool> func = CanCheckMode;
				return (bool)Invoke(func, mode);
			}

			// InnerEditor stays null until OnCreateControl runs, so this returns false before
			// that.
			return InnerEditor != null && InnerEditor.CanCheck((int)mode);
		}
		#endregion

		protected override void WndProc(ref Message m)
		{
			const int WM_COMMAND = 0x0111;
			if (m.Msg == WM_COMMAND)
			{
				// In WM_COMMAND the low word of wParam holds the control ID and the high word the
				// notification code. For example, 0x000303E8 gives item 1000 and notifyCode 3.
				uint param = (uint)m.WParam;
				uint item = param & 0xffff;
				uint notifyCode = param >> 16;
				// Only notifications from the editor created with WindowID are handled. Every
				// message still reaches base.WndProc below.
				if (item == WindowID)	// test WindowID for specific IEC editor
				{
					switch (notifyCode)
					{
						case 21: //  Selection Changed
							break;
						case 3: //  Row changed
							if (AllowGraphic)
							{
								UpdateGraphicProperties();
							}
							else
							{
								// Panels that do not allow graphics clear the selection on every
								// row change.
								EditorViewModel.Component.SelectedGraphic = null;
							}
							break;
						case 12:
							// Nothing is done while no graphic is selected. The old subscription,
							// if any, is dropped before the properties are refreshed from the
							// editor, and a new wrapper is then attached.
							if (EditorViewModel.Component.SelectedGraphic == null)
							{
								break;
							}
							if (propertiesChangedEventWrraper != null)
							{
								propertiesChangedEventWrraper.Deregister();
							}
							EditorViewModel.Component.SelectedGraphic.Properties = InnerEditor.GetProperties();
							propertiesChangedEventWrraper = new EventWrapper(EditorViewModel.Component.SelectedGraphic, this);
							break;
						default:
							break;
					}
				}
			}
			base.WndProc(ref m);
		}

		#region SelectedGraphicChanged
		/// <summary>
		/// Occurs when [selected graphic changed].
		/// </summary>
		public event EventHandler<DataEventArgs<GraphicDescription>> SelectedGraphicChanged
		{
			add
			{
				EventHandler<DataEventArgs<GraphicDescription>> oldValue, newValue;
				do
				{
					oldValue = selectedGraphicChangedHandler;
					// The loop retries if another thread changed the handler list between the read
					// and the swap.
					newValue = (EventHandler<DataEventArgs<GraphicDescription>>)Delegate.Combine(oldValue, value);
				} while (oldValue != System.Threading.Interlocked.CompareExchange<EventHandler<DataEventArgs<GraphicDescription>>>(ref selectedGraphicChangedHandler, newValue, oldValue));
			}
			remove
			{
				EventHandler<DataEventArgs<GraphicDescription>> oldValue, newValue;
				do
				{
					oldValue = selectedGraphicChangedHandler;
					newValue = (EventHandler<DataEventArgs<GraphicDescription>>)Delegate.Remove(oldValue, value);
				} while (oldValue != System.Threading.Interlocked.CompareExchange<EventHandler<DataEventArgs<GraphicDescription>>>(ref selectedGraphicChangedHandler, newValue, oldValue));
			}
		}

		/// <summary>
		/// Called when [selected graphic changed].
		/// </summary>
		/// <param name="graphic">The graphic.</param>
		protected void OnSelectedGraphicChanged(GraphicDescription graphic)
		{
			if (selectedGraphicChangedHandler != null)
			{
				selectedGraphicChangedHandler(this, new DataEventArgs<GraphicDescription>(graphic));
			}
		}
		#endregion
		/// <summary>
		/// Graphics the properties changed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void GraphicPropertiesChanged(object sender, EventArgs e)
		{
			// Pushes edits made in the view model back into the native editor.
			InnerEditor.SetProperties(EditorViewModel.Component.SelectedGraphic.Properties);
		}

		/// <summary>
		/// Gets or sets the smart weak event.
		/// </summary>
		/// <value>The smart weak event.</value>
		public SmartWeakEvent<EventHandler> Modified { get; set; }

		#region Event Subscription

		/// <summary>
		/// Holds the panel only weakly, so the subscription on the GraphicDescription does not keep
		/// the panel alive. Once the panel is collected, the next event unsubscribes.
		/// </summary>
		private sealed class EventWrapper
		{
			private readonly GraphicDescription eventSource;
			private readonly WeakReference wr;

			public EventWrapper(GraphicDescription eventSource, EditorPanel panel)
			{
				this.eventSource = eventSource;
				wr = new WeakReference(panel);
				eventSource.PropertiesChanged += OnEvent;
			}

			private void OnEvent(object sender, EventArgs e)
			{
				var panel = (EditorPanel)wr.Target;
				if (panel != null)
				{
					panel.GraphicPropertiesChanged(sender, e);
				}
				else
				{
					Deregister();
				}
			}

			public void Deregister()
			{
				eventSource.PropertiesChanged -= OnEvent;
			}
		}

		#endregion
		#region Component Designer generated code
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		}
		#endregion
	}

    /// <summary>
    /// Values are explicit and 14 is unused, so keep each number as it is when adding or reordering
    /// modes.
    /// </summary>
    public enum FBDMode
    {
        FBD_SELECT = 0,
        FBD_ADD_FB = 1,
        FBD_ADD_VAR = 2,
        FBD_ADD_COMMENT = 3,
        FBD_ADD_ARC = 4,
        FBD_ADD_CORNER = 5,
        FBD_ADD_BREAK = 6,
        FBD_ADD_LABEL = 7,
        FBD_ADD_JUMP = 8,
        FBD_ADD_LEFTRAIL = 9,
        FBD_ADD_CONTACT = 10,
        FBD_ADD_OR = 11,
        FBD_ADD_COIL = 12,
        FBD_ADD_RIGHTRAIL = 13,
        FBD_ADDRULE = 15,
        FBD_ADD_CONDITION = 16,
        FBD_ADDITEM = 17
    };
    /// <summary>
    /// Values are sparse and explicit, so a new mode must not reuse a number already assigned here.
    /// </summary>
    public enum SFCMode
    {
        Select = 0,
        AddArc = 2,
        AddComment = 5,
        AddJump = 9,
        AddFirstStep = 15,
        AddStep = 16,
        AddTrans = 17
    };
    /// <summary>
    /// What the SFC chart shows; the display button cycles through them in this order.
    /// </summary>
    public enum SFCDisplay
    {
        ShowAll = 0,
        ShowNote = 1,
        ShowAction = 2
    };
}
