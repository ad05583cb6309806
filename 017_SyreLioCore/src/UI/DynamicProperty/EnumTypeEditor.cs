namespace SyreLio.Core.UI.DynamicProperty
{
	#region Using Directives.

	using System;
	using System.ComponentModel;
	using System.Drawing.Design;
	using System.Windows.Forms.Design;

	#endregion

	#region EnumTypeEditor.

	/// <summary>
	/// This class extends a UITypeEditor in order to provide an editor for a type of enum.
	/// If the property is not a type of enum, an exception is thrown.
	/// </summary>
	public class EnumTypeEditor : UITypeEditor
	{
		#region Members.

		/// <summary>
		/// One control instance serves every edit made through this editor, so whatever SetData
		/// stores stays there until the next call replaces it.
		/// </summary>
		private readonly EnumEditorControl _control = new EnumEditorControl();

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
			// Without a service provider, no drop-down is shown and the incoming value is returned
			// as is.
			if (provider != null)
			{
				// The enum check runs before the service lookup, so a non-enum property throws
				// even when no editor service would be found.
				if (!context.PropertyDescriptor.PropertyType.IsEnum)
				{
					throw new Exception("Property must be a typeof enum.");
				}

				var edSvc = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
				if (edSvc == null)
				{
					return value;
				}

				// Unboxing to int only succeeds for enums backed by int; other underlying types
				// throw here.
				_control.SetData(context, edSvc, (int)value);
				// DropDownControl blocks until the drop-down closes, so GetValue reads the final
				// choice.
				edSvc.DropDownControl(_control);
				value = _control.GetValue();
			}

			return value;
		}

		#endregion
	}

	#endregion
}
