namespace SyreLio.Core.UI.DynamicProperty
{
	#region Using Directives.

	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing.Design;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;

	#endregion

	/// <summary>
	/// Drop-down editor that lets the user pick a string from a list.
	/// Class can be used as basis for editors that provide access to a static
	/// or application state list like a global variable or function list.
	/// </summary>
	public class StringBoxTypeEditor : UITypeEditor
	{
		#region Members.

		/// <summary>
		/// One list box per editor instance; it is cleared and refilled on every edit.
		/// </summary>
		private readonly ListBox control;
		private IWindowsFormsEditorService formsEditorService;
		/// <summary>
		/// Shared by all instances of this editor; callers fill it with the names to offer.
		/// </summary>
		public static List<string> VarList;

		#endregion

		#region Constructor and Destructor.

		/// <summary>
		/// Initializes a new instance of the <see cref="StringBoxTypeEditor"/> class.
		/// </summary>
		static StringBoxTypeEditor()
		{
			// Makes sure VarList starts as an empty list, so the Count check in EditValue has
			// something to read.
			if (VarList == null)
			{
				VarList = new List<string>();
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="StringBoxTypeEditor"/> class.
		/// Main constructor.
		/// </summary>
		public StringBoxTypeEditor()
		{
			control = new ListBox();
			control.MouseDoubleClick += ListBoxMouseDoubleClick;
		}

		#endregion

		#region Methods.

		/// <summary>
		/// Returns whether or not this editor supports painting.
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that can be used to gain additional context information.</param>
		/// <returns>Returns true if this editor supports painting; otherwise false.</returns>
		public override bool GetPaintValueSupported(ITypeDescriptorContext context)
		{
			return false;
		}

		/// <summary>
		/// Gets the editor style.
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that can be used to gain additional context information.</param>
		/// <returns>The editor style.</returns>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		/// <summary>
		/// Set the drop-down is resizable.
		/// </summary>
		public override bool IsDropDownResizable
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Shows the UI editor control.
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that can be used to gain additional context information.</param>
		/// <param name="provider">The service provider.</param>
		/// <param name="value">The value.</param>
		/// <returns>value</returns>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// Kept in a field so the double-click handler can close the drop-down.
			formsEditorService = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
			if (formsEditorService == null)
			{
				return value;
			}

			// With no names to offer, an error panel is shown and the value stays unchanged.
			if (VarList.Count == 0)
			{
				DynamicDialog.MessagePanel.ShowErrorMessagePanel(Core.Resources.Properties.Resources.StringBoxEditorErrorMsgTitle, Core.Resources.Properties.Resources.StringBoxEditorErrorMsgNoVariablesfound, MessageBoxButtons.OK);
				return value;
			}

			// Clear list
			control.Items.Clear();

			// Add the new list
			foreach (string var in VarList)
			{
				// Null entries are left out of the list.
				if (var != null)
				{
					int index = control.Items.Add(var);
					// The cast throws for a value that is not a string. A null value matches no
					// entry, so nothing is preselected.
					if ((string)value == var)
					{
						control.SelectedItem = control.Items[index];
					}
				}
			}

			// Show windows form
			formsEditorService.DropDownControl(control);
			// If the user closes without choosing, any preselected item is still selected, so the
			// old value comes back.
			if (control.SelectedItems.Count > 0)
			{
				value = control.SelectedItems[0];
			}

			return value;
		}

		#endregion

		#region EventHandlers.

		/// <summary>
		/// Handle the mouse double click event to close the editor.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.Forms.MouseEventArgs"/> instance containing the event data.</param>
		private void ListBoxMouseDoubleClick(object sender, MouseEventArgs e)
		{
			// Closing the drop-down lets EditValue continue and read the double-clicked selection.
			if (formsEditorService != null)
			{
				formsEditorService.CloseDropDown();
			}
		}

		#endregion
	}
}
