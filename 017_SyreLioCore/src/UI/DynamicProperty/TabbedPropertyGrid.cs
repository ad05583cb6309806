namespace SyreLio.Core.UI.DynamicProperty
{
	#region Using Directives.

	using System;
	using System.Windows.Forms;

	#endregion

	/// <summary>
	/// Property grid that raises TabPressed when Tab is pressed on its owner form while the mouse
	/// is over the grid.
	/// </summary>
	public class TabbedPropertyGrid : PropertyGrid
	{
		#region TabbedPropertyGrid Properties.

		/// <summary>
		/// Gets or sets the owner form.
		/// </summary>
		/// <value>The owner form.</value>
		public Form OwnerForm
		{
			get
			{
				return form;
			}
			set
			{
				// Detaching from the previous form keeps the grid from listening to two forms
				// after the owner changes.
				if (form != null)
				{
					form.KeyDown -= OnParentFormKeyDown;
				}

				form = value;

				if (form != null)
				{
					form.KeyDown += OnParentFormKeyDown;
					// KeyPreview lets the form receive KeyDown before the focused child control
					// does.
					form.KeyPreview = true;
				}
			}
		}

		#endregion

		#region TabbedPropertyGrid Events.

		/// <summary>
		/// this event is raised when tab is pressed on the containing control
		/// </summary>
		public event EventHandler TabPressed;
		#endregion

		#region TabbedPropertyGrid Methods.

		/// <summary>
		/// when the containing controls key down is raised and tab is pressed raise the PropertyGridTabbed TabPressed event
		/// </summary>
		/// <param name="sender"> PropertyGridTabbed </param>
		/// <param name="e">The key event data.</param>
		private void OnParentFormKeyDown(object sender, KeyEventArgs e)
		{
			// do nothing if the mouse is not hovering over the propertygrid control
			if (!RectangleToScreen(ClientRectangle).Contains(Cursor.Position))
			{
				// The test uses the mouse position, not keyboard focus.
				return;
			}

			// do nothing if the keydown is not 'Tab'
			if (e.KeyCode != Keys.Tab)
			{
				return;
			}
			
			// raise 'TabPressed' and 'suppress' the containers KeyDown event
			e.Handled = true;
			// Suppressing the key press keeps the Tab from also moving focus in the form.
			e.SuppressKeyPress = true;
			EventHandler handler = TabPressed;
			if (handler != null)
			{
				// Subscribers receive the KeyEventArgs typed as EventArgs.
				handler(this, e);
			}
		}
		#endregion

		#region Member.

		private Form form;
		#endregion
	}
}
