namespace SyreLio.Core.UI.DynamicProperty
{
	#region Using Directives.

	using System;
	using System.ComponentModel;
	using System.Drawing.Design;
	using System.Windows.Forms;

	#endregion

	/// <summary>
	/// Implements an editor for a file path selection of a string parameter
	/// </summary>
	public class FilePathEditor : UITypeEditor
	{
		#region OfdParamsAttribute Property.

		/// <summary>
		/// The attribute that hold the editor's parameters
		/// </summary>
		public OfdParamsAttribute Settings
		{
			get
			{
				return settings;
			}

			set
			{
				settings = value;
			}
		}

		#endregion
		#region ContextSensitiveEdit Methods.

		/// <summary>
		/// Signifies which UI mode the editor use
		/// </summary>
		/// <param name="context">window editor context</param>
		/// <returns>UI mode: modal when an instance is given</returns>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			// With no instance, the base style is used and no dialog button is offered.
			if (context == null || context.Instance == null)
			{
				return base.GetEditStyle(context);
			}

			// Settings live on the editor instance. A property without the attribute reuses the
			// last settings applied, or the resource defaults.
			OfdParamsAttribute newSettings = (OfdParamsAttribute)context.PropertyDescriptor.Attributes[typeof(OfdParamsAttribute)];
			if (newSettings != null)
			{
				settings = newSettings; // take new if given, else keep old
			}
			return UITypeEditorEditStyle.Modal;
		}

		/// <summary>
		/// Editor's service.
		/// </summary>
		/// <param name="context">component context.</param>
		/// <param name="provider">service provider</param>
		/// <param name="value">string value with a pathname</param>
		/// <returns>edited string containing the new pathname</returns>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// Nothing to edit without an instance; the value is returned unchanged.
			if (context.Instance == null)
			{
				return value;
			}
			string path = (string)value;
			OpenFileDialog ofd = null;

			// A null or empty path skips straight to the default dialog below.
			if (!string.IsNullOrEmpty(path))
			{
				// Create an OpenFileDialog object
				try
				{
					// FileInfo throws on malformed paths. The catch then falls back to the default
					// dialog.
					System.IO.FileInfo fi = new System.IO.FileInfo(path);
					System.IO.DirectoryInfo parent = fi.Directory;

					// For an existing file, the dialog opens in that file's folder with the file
					// preselected.
					if (System.IO.File.Exists(path))
					{
						if (parent != null)
						{
							ofd = new OpenFileDialog()
							{
								CheckFileExists = true,
								Filter = settings.Filter,
								Title = settings.Title,
								DefaultExt = fi.Extension,
								InitialDirectory = parent.FullName,
								FileName = path
							};
						}
					}
					else
					{
						// For a missing file, walk up to the nearest folder that exists. With
						// C:\a\b\c.txt and only C:\a present, the dialog starts in C:\a.
						while (parent != null)
						{
							if (parent.Exists)
							{
								break;
							}

							parent = parent.Parent;
						}

						// If no ancestor exists, ofd stays null and the default dialog is used.
						if (parent != null)
						{
							ofd = new OpenFileDialog()
							{
								CheckFileExists = true,
								Filter = settings.Filter,
								Title = settings.Title,
								DefaultExt = fi.Extension,
								InitialDirectory = parent.FullName,
							};
						}
					}
				}
				catch
				{
					ofd = null;
				}
			}

			if (ofd == null)
			{
				ofd = new OpenFileDialog()
				{
					CheckFileExists = true,
					Filter = settings.Filter,
					Title = settings.Title
				};
			}

			// Cancelling keeps the path that was passed in.
			if (ofd.ShowDialog() == DialogResult.OK)
			{
				path = ofd.FileName;
			}

			return path;
		}
		#endregion

		#region Members.

		/// <summary>
		/// Default settings for the editor
		/// </summary>
		private OfdParamsAttribute settings = new OfdParamsAttribute(Core.Resources.Properties.Resources.OfdDefaultFilter,
																	 Core.Resources.Properties.Resources.OfdDefaultTitle);
		#endregion

		#region OfdParamsAttribute Class.

		/// <summary>
		/// Implements  a parameter holder for the OpenFileDialog editor.
		/// </summary>
		public class OfdParamsAttribute : Attribute
		{
			#region Properties.

			/// <summary>
			/// Gets or sets the filter string for the OpenFileDialog
			/// </summary>
			/// <value>The filter string of the OpenFileDialog</value>
			public string Filter { get; set; }

			/// <summary>
			/// Gets or sets the Title string for the OpenFileDialog
			/// </summary>
			/// <value>The string of the OpenFileDialog title</value>
			public string Title { get; set; }

			#endregion

			#region Constructor and Destructor.

			/// <summary>
			/// Initializes a new instance of the <see cref="OfdParamsAttribute"/> class.
			/// </summary>
			/// <param name="sFileFilter">The filter string for the OpenFileDialog.</param>
			/// <param name="sDialogTitle">The Title string for the OpenFileDialog.</param>
			public OfdParamsAttribute(string sFileFilter, string sDialogTitle)
			{
				// Filter uses the OpenFileDialog syntax of description and pattern pairs separated
				// by '|'.
				Filter = sFileFilter;
				Title = sDialogTitle;
			}
			#endregion
		}
		#endregion
	}
}
