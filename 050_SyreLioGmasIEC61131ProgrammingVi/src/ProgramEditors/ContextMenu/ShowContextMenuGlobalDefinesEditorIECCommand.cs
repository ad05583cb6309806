namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.ContextMenu
{
	using SyreLio.GmasIEC61131Programming.View.Menu;

	/// <summary>
	/// Show context menu command for global defines editor for IEC language editing.
	/// </summary>
	public sealed class ShowContextMenuGlobalDefinesEditorIECCommand : ContextMenuShowCommand
	{
		/// <summary>
		/// Initializes a new instance of the ShowContextMenuGlobalDefinesEditorIECCommand class.
		/// </summary>
		public ShowContextMenuGlobalDefinesEditorIECCommand() : base("GmasIECProgrammingContextMenuGlobalDefinesEditor")
		{
		}

		/// <summary>
		/// Gets if current active editor can show specified context menu
		/// </summary>
		/// <param name="parameter">Command parameter from context menu</param>
		/// <returns>True if it can, false otherwise</returns>
		public override bool CanShowContextMenu(object parameter)
		{
			// The defines editor works on the whole project, so a project model is required
			// instead of a program.
			if (this.GetProgrammingModel(parameter) == null)
			{
				return false;
			}

			// Without a project model the menu never opens, regardless of what the base class
			// allows.
			if (this.GetProjectModel(parameter) == null)
			{
				return false;
			}

			return base.CanShowContextMenu(parameter);
		}
	}
}
