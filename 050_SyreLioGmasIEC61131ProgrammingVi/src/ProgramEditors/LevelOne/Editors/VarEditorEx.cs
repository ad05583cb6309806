namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Editors
{
	using System;
	using System.ComponentModel;
	using System.Windows;
	using System.Windows.Forms;

	using SyreLio.GmasIEC61131Programming.Helper.Tools;
	using SyreLio.GmasIEC61131Programming.Model;
	using SyreLio.GmasIEC61131Programming.Model.Events;
	using SyreLio.GmasIEC61131Programming.ViewModel.Commands;
	using SyreLio.GmasIEC61131Programming.Wrappers.W5;

	/// <summary>
	/// Text editor with output support.
	/// </summary>
	public class VarEditorEx : UserControl, IBaseEditor, IDebuggingPresenter, IPOUEditor, IModifiableOwner, IValidateCommand, IWeakEventListener
	{
		#region Private fields

		private IContainer components;
		private SplitContainer container;
		private ListBox listBoxOutput;

		#endregion // Private fields

		#region Construction

		/// <summary>
		/// Initializes a new instance of the <see cref="VarEditorEx"/> class.
		/// </summary>
		/// <param name="editor">Editor.</param>
		public VarEditorEx(VarEditor editor)
		{
			// Designer initialization must run before Editor is assigned, because OnLoaded later
			// adds Editor to the container created here.
			this.InitializeComponent();
			this.Editor = editor;
		}

		#endregion // Construction

		#region Public properties

		/// <summary>
		/// Gets or sets inner editor.
		/// </summary>
		public VarEditor Editor { get; set; }

		#endregion // Public properties

		#region Event handling

		private void OnLoaded(object sender, EventArgs e)
		{
			// Without an inner editor the panel shows only the log pane and never subscribes to
			// programming model events.
			if (this.Editor == null)
			{
				return;
			}

			// The inner editor fills the upper split panel, while the log list occupies the lower
			// one.
			this.Editor.Dock = DockStyle.Fill;
			this.container.Panel1.Controls.Add(this.Editor);
			if (this.ProgrammingModel != null)
			{
				// The subscription is weak, so the programming model does not keep this panel
				// alive. It is made only when the inner editor exposes a model at load time.
				WeakEventManagerBase<ProgrammingWeakEventManager, ProgrammingModel>.AddListener(this.ProgrammingModel, this);
			}
		}

		#endregion // Event handling

		#region Protected methods

		/// <summary>
		/// Clean-up any resources being used.
		/// </summary>
		/// <param name="disposing">Set to true to dispose managed resources, false otherwise.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.ProgrammingModel != null)
				{
					// This mirrors the AddListener call in OnLoaded. If Editor or its model has
					// changed since load, a different instance is passed here than the one
					// registered.
					WeakEventManagerBase<ProgrammingWeakEventManager, ProgrammingModel>.RemoveListener(this.ProgrammingModel, this);
				}

				if (this.components != null)
				{
					this.components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		#endregion // Protected methods


		#region Private methods

		private void OnListboxDblClick(object sender, MouseEventArgs e)
		{
			// A double-click on empty space or a non-string item produces no error lookup.
			string error = this.listBoxOutput.SelectedItem as string;
			if (string.IsNullOrEmpty(error))
			{
				return;
			}

			// Unlike the IEditor members, this line does not check Editor for null.
			this.Editor.ShowError(error);
		}

		#endregion // Private methods

		#region IModifiableOwner members

		public IModifiable Modifiable
		{
			// The modifiable object is the inner editor's panel, not this wrapper, so change
			// tracking follows that panel.
			get { return this.Editor == null ? null : this.Editor.EditorPanel; }
		}

		#endregion // IModifiableOwner members

		#region IValidateCommand members

		public bool Validate(object command)
		{
			// With no inner editor every command validates as allowed, while the other members
			// below degrade to null, false, IntPtr.Zero or a no-op.
			return this.Editor == null || this.Editor.Validate(command);
		}

		#endregion // IValidateCommand members

		#region IBaseEditor members

		/// <summary>
		/// Inner editor.
		/// </summary>
		public Edit InnerEditor
		{
			get { return this.Editor == null ? null : this.Editor.InnerEditor; }
		}

		/// <summary>
		/// Handle of inner editor.
		/// </summary>
		public IntPtr InnerHWND
		{
			get { return this.Editor == null ? IntPtr.Zero : this.Editor.InnerHWND; }
		}

		/// <summary>
		/// Inner model.
		/// </summary>
		public IProjectContainer InnerModel
		{
			get { return this.Editor == null ? null : this.Editor.InnerModel; }
		}

		/// <summary>
		/// A programming model.
		/// </summary>
		public ProgrammingModel ProgrammingModel
		{
			get { return this.Editor == null ? null : this.Editor.ProgrammingModel; }
		}

		/// <summary>
		/// Determines whether the editor contains modified data.
		/// </summary>
		public bool IsModified
		{
			get { return this.Editor != null && this.Editor.IsModified; }
		}

		/// <summary>
		/// Determines whether the editor has a selection.
		/// </summary>
		public bool HasSelection
		{
			get { return this.Editor != null && this.Editor.HasSelection; }
		}

		#endregion // IBaseEditor members

		#region IDebuggingPresenter members

		/// <summary>
		/// Enables or disables program debugging.
		/// </summary>
		/// <param name="enableDebug">Indicates whether to enable program debugging.</param>
		public void EnableDebugging(bool enableDebug)
		{
			if (this.Editor == null)
			{
				return;
			}

			this.Editor.EnableDebugging(enableDebug);
		}

		#endregion // IDebuggingPresenter members

		#region IEditor members

		/// <summary>
		/// Opens a program and displays it to an editor.
		/// </summary>
		/// <param name="model">The POU.</param>
		public void OpenProgram(IProjectContainer model)
		{
			if (this.Editor == null)
			{
				return;
			}

			this.Editor.OpenProgram(model);
		}

		/// <summary>
		/// Opens a text and displays it to an editor.
		/// </summary>
		/// <param name="model">The POU or text.</param>
		/// <param name="text">The POU or text.</param>
		public void OpenProgram(IProjectContainer model, string text)
		{
			if (this.Editor == null)
			{
				return;
			}

			this.Editor.OpenProgram(model, text);
		}

		/// <summary>
		/// Saves a modified description's data to the its model.
		/// </summary>
		public void SaveProgram()
		{
			if (this.Editor == null)
			{
				return;
			}

			this.Editor.SaveProgram();
		}

		/// <summary>
		/// Closes a model.
		/// </summary>
		public void CloseProgram()
		{
			if (this.Editor == null)
			{
				return;
			}

			this.Editor.CloseProgram();
		}

		/// <summary>
		/// Sets the programming editor's properties such highlights.
		/// </summary>
		/// <param name="properties">The properties to set.</param>
		public void SetProperties(string properties)
		{
			if (this.Editor == null)
			{
				return;
			}

			this.Editor.SetProperties(properties);
		}

		/// <summary>
		/// Shows an error.
		/// </summary>
		/// <param name="error">Error.</param>
		public void ShowError(string error)
		{
			if (this.Editor == null)
			{
				return;
			}

			this.Editor.ShowError(error);
		}

		/// <summary>
		/// Shows all breakpoints.
		/// </summary>
		public void ShowBreakpoints()
		{
			if (this.Editor == null)
			{
				return;
			}

			this.Editor.ShowBreakpoints();
		}

		#endregion // IEditor members

		#region IWeakEventListener members

		/// <summary>
		/// Returns true only for ProgrammingWeakEventManager deliveries, which tells the weak event
		/// manager the event was handled. Any other manager type gets false.
		/// </summary>
		public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
		{
			if (managerType == typeof(ProgrammingWeakEventManager))
			{
				object[] parameters = null;
				// Events arriving without ProgrammingEventArgs are passed on with null parameters,
				// which OnProgrammingModelEvent then ignores.
				ProgrammingEventArgs args = e as ProgrammingEventArgs;
				if (args != null)
				{
					parameters = args.Parameters;
				}

				this.OnProgrammingModelEvent(parameters);
				return true;
			}

			return false;
		}

		public void OnProgrammingModelEvent(object[] parameters)
		{
			if (parameters == null)
			{
				return;
			}

			// Parameters are positional: index 0 holds the event type and index 3 the message
			// text. Only OutputMessage events are handled; every other type falls through the
			// switch and is ignored.
			ProgrammingModelEventType type = (ProgrammingModelEventType)BaseCommandParameterConverter.GetParameter(parameters, 0);
			switch (type)
			{
				case ProgrammingModelEventType.OutputMessage:
					string message = parameters[3] as string;
					// A null, empty or non-string message is dropped, so the log never holds blank
					// entries.
					if (string.IsNullOrEmpty(message))
					{
						return;
					}

					// The literal "#ClearOutputMessage" is a control token, not text to show. It
					// is matched case-insensitively and empties the log pane instead of being
					// added to it.
					if (string.Compare("#ClearOutputMessage", message, StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						this.listBoxOutput.Items.Clear();
					}
					else
					{
						this.listBoxOutput.Items.Add(message);
					}

					break;
			}
		}

		#endregion // IWeakEventListener members

		#region Component Designer generated code

		// Required by the Windows Form Designer
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.container = new SplitContainer();
			this.listBoxOutput = new ListBox();
			((ISupportInitialize)(this.container)).BeginInit();
			this.container.Panel2.SuspendLayout();
			this.container.SuspendLayout();
			this.SuspendLayout();

			// container
			this.container.Dock = DockStyle.Fill;
			this.container.Location = new System.Drawing.Point(0, 0);
			this.container.MinimumSize = new System.Drawing.Size(150, 150);
			this.container.Name = "container";
			this.container.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.container.Panel1MinSize = 100;
			this.container.Panel2.Controls.Add(this.listBoxOutput);
			this.container.Panel2MinSize = 50;
			this.container.Size = new System.Drawing.Size(640, 480);
			this.container.SplitterDistance = 380;
			this.container.TabIndex = 0;

			// listBoxOutput
			this.listBoxOutput.BorderStyle = BorderStyle.FixedSingle;
			this.listBoxOutput.Dock = DockStyle.Fill;
			this.listBoxOutput.FormattingEnabled = true;
			this.listBoxOutput.HorizontalScrollbar = true;
			this.listBoxOutput.IntegralHeight = false;
			this.listBoxOutput.Location = new System.Drawing.Point(0, 0);
			this.listBoxOutput.Name = "listBoxOutput";
			this.listBoxOutput.Size = new System.Drawing.Size(640, 96);
			this.listBoxOutput.TabIndex = 0;
			this.listBoxOutput.MouseDoubleClick += new MouseEventHandler(this.OnListboxDblClick);

			// VarEditorEx
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.container);
			this.Name = "VarEditorEx";
			this.Size = new System.Drawing.Size(640, 480);
			this.Load += new EventHandler(this.OnLoaded);

			this.container.Panel2.ResumeLayout(false);
			((ISupportInitialize)(this.container)).EndInit();
			this.container.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion // Component Designer generated code
	}
}
