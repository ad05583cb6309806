namespace SyreLio.Core.UI.DynamicProperty
{
	using System;

	/// <summary>
	/// Settings of the folder dialog that FolderPathEditor opens for a property.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
	public class FolderDialogAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="FolderDialogAttribute"/> class.
		/// </summary>
		public FolderDialogAttribute()
		{
			ShowNewFolderButton = true;
			DefaultFolder = Environment.SpecialFolder.MyComputer;
		}

		/// <summary>
		/// Gets or sets the dialog title.
		/// </summary>
		public string Description { get; set; }

		/// <summary>
		/// Gets or sets whether the dialog offers to create a folder.
		/// </summary>
		public bool ShowNewFolderButton { get; set; }

		/// <summary>
		/// Gets or sets whether the dialog restores the current directory when it closes.
		/// </summary>
		public bool RestoreDirectory { get; set; }

		/// <summary>
		/// Gets or sets the folder the dialog starts in when the property is empty.
		/// </summary>
		public Environment.SpecialFolder DefaultFolder { get; set; }
	}
}
