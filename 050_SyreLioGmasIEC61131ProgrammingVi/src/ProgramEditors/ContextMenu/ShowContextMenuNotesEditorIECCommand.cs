namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.ContextMenu
{
	using SyreLio.GmasIEC61131Programming.Model;
	using SyreLio.GmasIEC61131Programming.View.Menu;

	/// <summary>
	/// Show context menu command for notes editor for IEC language editing.
	/// </summary>
	public sealed class ShowContextMenuNotesEditorIECCommand : ContextMenuShowCommand
	{
		/// <summary>
		/// Initializes a new instance of the ShowContextMenuNotesEditorIECCommand class.
		/// </summary>
		public ShowContextMenuNotesEditorIECCommand() : base("GmasIECProgrammingContextMenuNotesEditor")
		{
		}

		/// <summary>
		/// Gets if current active editor can show specified context menu
		/// </summary>
		/// <param name="parameter">Command parameter from context menu</param>
		/// <returns>True if it can, false otherwise</returns>
		public override bool CanShowContextMenu(object parameter)
		{
			// Notes belong to a program, so a programming model and either a program or a
			// container are required.
			if (this.GetProgrammingModel(parameter) == null)
			{
				return false;
			}

			// A container alone is enough, so notes of a second-level step also get the menu.
			if (this.GetProgramModel(parameter) == null && this.GetProgramContainer(parameter) == null)
			{
				return false;
			}

			return base.CanShowContextMenu(parameter);
		}
	}
}
