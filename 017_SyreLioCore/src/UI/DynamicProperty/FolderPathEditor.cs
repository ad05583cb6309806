namespace SyreLio.Core.UI.DynamicProperty
{
	#region Using Directives.

	using System;
	using System.ComponentModel;
	using System.Drawing.Design;
	using System.IO;
	using SyreLio.Core.UI.Tools;

	#endregion

	/// <summary>
	/// Implements an editor for a folder path selection of a string parameter
	/// Usage:
	///     [FolderDialog(RestoreDirectory = true, ShowNewFolderButton = false, Description = "Select Sub Folder", DefaultFolder = Environment.SpecialFolder.ApplicationData)]
	///     public string SubFolder { ... }
	/// </summary>
	public class FolderPathEditor : UITypeEditor
	{
		#region Methods.

		/// <summary>
		/// Edits the value of the specified object using the editor style
		/// indicated by the <see cref="M:System.Drawing.Design.UITypeEditor.GetEditStyle"/> method.
		/// </summary>
		/// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext"/> that can be used to gain additional context information.</param>
		/// <param name="provider">An <see cref="T:System.IServiceProvider"/> that this editor can use to obtain services.</param>
		/// <param name="value">The object to edit.</param>
		/// <returns>
		/// The new value of the object. If the value of the object has not changed, this should return the same object it was passed. The object returned should be the same type as the one passed.
		/// </returns>
		[RefreshProperties(RefreshProperties.All)]
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// With no instance, or with a value that is not a string, the base editor handles the
			// edit and hands the value back unchanged.
			if ((context.Instance == null) || (value != null && !(value is string)))
			{
				return base.EditValue(context, provider, value);
			}

			string folderPath = (string)value;

			// Whitespace-only paths count as empty, because they must not reach Path.GetFullPath,
			// which rejects them.
			if (string.IsNullOrWhiteSpace(folderPath))
			{
				folderPath = string.Empty;
			}

			FolderBrowser folderBrowser = new FolderBrowser();
			if (context.PropertyDescriptor != null)
			{
				FolderDialogAttribute attribute = context.PropertyDescriptor.Attributes[typeof(FolderDialogAttribute)] as FolderDialogAttribute;
				if (attribute != null)
				{
					folderBrowser.Title = attribute.Description;
					folderBrowser.ShowNewFolderButton = attribute.ShowNewFolderButton;
					// An empty path starts at the attribute's special folder. A relative path
					// resolves against the process's current directory.
					folderBrowser.InitialPath = string.IsNullOrWhiteSpace(folderPath) ? Environment.GetFolderPath(attribute.DefaultFolder) : Path.GetFullPath(folderPath);
				}
				else
				{
					// Without the attribute, only the title is set, from the property's display
					// name. The start folder is left to the check below.
					folderBrowser.Title = string.Format(Core.Resources.Properties.Resources.FolderPathEditor_FolderBrowserTitle, context.PropertyDescriptor.DisplayName);
				}
			}

			// Fills the start folder when nothing set it yet; a blank path leaves it unset.
			if (string.IsNullOrWhiteSpace(folderBrowser.InitialPath) && !string.IsNullOrWhiteSpace(folderPath))
			{
				folderBrowser.InitialPath = Path.GetFullPath(folderPath);
			}

			// Only a true result from Show replaces the value.
			if (folderBrowser.Show())
			{
				value = folderBrowser.SelectedPath;
			}

			return value;
		}

		/// <summary>
		/// Gets the editor style.
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that can be used to gain additional context information.</param>
		/// <returns>The editor style.</returns>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			// With no instance, no edit button appears.
			if (context.Instance == null)
			{
				return UITypeEditorEditStyle.None;
			}

			return UITypeEditorEditStyle.Modal;
		}
		#endregion
	}
}
