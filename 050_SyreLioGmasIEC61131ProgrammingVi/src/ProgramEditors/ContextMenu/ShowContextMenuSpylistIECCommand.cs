namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.ContextMenu
{
	using SyreLio.GmasIEC61131Programming.View.Menu;

	/// <summary>
	/// Show context menu command for spy list editor for IEC language editing.
	/// </summary>
	public sealed class ShowContextMenuSpylistIECCommand : ContextMenuShowCommand
	{
		/// <summary>
		/// Initializes a new instance of the ShowContextMenuSpylistIECCommand class.
		/// </summary>
		public ShowContextMenuSpylistIECCommand() : base("GmasIECProgrammingContextMenuSpylist")
		{
		}

		/// <summary>
		/// Gets if current active editor can show specified context menu
		/// </summary>
		/// <param name="parameter">Command parameter from context menu</param>
		/// <returns>True if it can, false otherwise</returns>
		public override bool CanShowContextMenu(object parameter)
		{
			// The spy list needs an editor and a project instead of a program.
			if (this.GetEditor(parameter) == null)
			{
				return false;
			}
			
			if (this.GetProjectModelEx(parameter) == null)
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
			if (itemModel == null || itemModel.Command == null)
			{
				return;
			}

			if (itemModel.Command is SpylistHexadecimalDisplayIECCommand)
			{
				var project = this.GetProjectModelEx(itemModel.CommandParameter);

				// && binds tighter than ||, so the item shows when the project is not connected,
				// or whenever it is enabled.
				itemModel.IsVisible = project != null && project.IsProjectNotConnected || itemModel.IsEnabled;
			}

			if (itemModel.Command is SpylistDecimalDisplayIECCommand)
			{
				// Decimal display is shown only while enabled, unlike hexadecimal which also shows
				// offline.
				itemModel.IsVisible = itemModel.IsEnabled;
			}
		}
	}
}
