namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.ContextMenu
{
	using SyreLio.GmasIEC61131Programming.View.Menu;

	/// <summary>
	/// Show context menu command for graphic editor for IEC language editing, it shows printer context menu.
	/// </summary>
	public sealed class ShowContextMenuGraphicEditorIECCommand : ContextMenuShowCommand
	{
		/// <summary>
		/// Initializes a new instance of the ShowContextMenuGraphicEditorIECCommand class.
		/// </summary>
		public ShowContextMenuGraphicEditorIECCommand() : base("GmasIECProgrammingContextMenuGraphicEditor")
		{
		}

		/// <summary>
		/// Gets if current active editor can show specified context menu
		/// </summary>
		/// <param name="parameter">Command parameter from context menu</param>
		/// <returns>True if it can, false otherwise</returns>
		public override bool CanShowContextMenu(object parameter)
		{
			// Only the programming model is required, so the printer menu opens for any graphic
			// editor, with or without a program.
			if (this.GetProgrammingModel(parameter) == null)
			{
				return false;
			}

			return base.CanShowContextMenu(parameter);
		}

		/// <summary>
		/// Update visibility for menu item models
		/// </summary>
		/// <param name="itemModel">Item model to update</param>
		public override void UpdateContexMenuItemVisibility(MenuItemModel itemModel)
		{
		}
	}
}
