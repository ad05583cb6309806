namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.ContextMenu
{
	using SyreLio.GmasIEC61131Programming.Model;
	using SyreLio.GmasIEC61131Programming.View.Menu;
	using SyreLio.GmasIEC61131Programming.View.Properties;
	using SyreLio.GmasIEC61131Programming.ViewModel.Commands.Program;

	/// <summary>
	/// Show context menu command for SFC editor for IEC language editing.
	/// </summary>
	public sealed class ShowContextMenuSfcIECCommand : ContextMenuShowCommand
	{
		/// <summary>
		/// Initializes a new instance of the ShowContextMenuSfcIECCommand class.
		/// </summary>
		public ShowContextMenuSfcIECCommand() : base("GmasIECProgrammingContextMenuSfc")
		{
		}

		/// <summary>
		/// Gets if current active editor can show specified context menu
		/// </summary>
		/// <param name="parameter">Command parameter from context menu</param>
		/// <returns>True if it can, false otherwise</returns>
		public override bool CanShowContextMenu(object parameter)
		{
			if (this.GetProgrammingModel(parameter) == null)
			{
				return false;
			}

			// Unlike the other program editors, SFC requires a program model; a container alone
			// does not open this menu.
			if (this.GetProgramModel(parameter) == null)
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
			// Items without a command are left unchanged.
			if (itemModel == null || itemModel.Command == null)
			{
				return;
			}

			ProgramModel program = this.GetProgramModel(itemModel.CommandParameter);

			ProgramContainer programContainer = this.GetProgramContainer(itemModel.CommandParameter);

			if (program == null && programContainer == null)
			{
				return;
			}

			// A container always carries its program, so the checks below can use program.
			if (program == null)
			{
				program = programContainer.Program;
			}

			if (itemModel.Command is EditProgramParametersIECCommand)
			{
				this.EditProgramParamsVisibility(itemModel, program);
				return;
			}

			if (itemModel.Command is AddNewProgramInputParameterIECCommand || itemModel.Command is AddNewProgramOutputParameterIECCommand)
			{
				AddProgramParamsVisibility(itemModel, program);
				return;
			}

			if (itemModel.Command is SelectUdfbInstanceIECCommand)
			{
				SelectUdfbInstanceVisibility(itemModel, program);
				return;
			}

			// The second-level language choice is never offered in the SFC editor itself, only in
			// second-level step editors.
			if (itemModel.Command is SetLanguageSfcLevelTwoIECCommand)
			{
				itemModel.IsVisible = false;
			}
		}

		private static void SelectUdfbInstanceVisibility(MenuItemModel itemModel, ProgramModel program)
		{
			itemModel.IsVisible = program != null && program.IsUDFB();
		}

		private static void AddProgramParamsVisibility(MenuItemModel itemModel, ProgramModel program)
		{
			// Program is never null here because the caller resolved it from the program or the
			// container.
			itemModel.IsVisible = program.IsSubProgram() || program.IsUDFB();
		}

		private void EditProgramParamsVisibility(MenuItemModel itemModel, ProgramModel program)
		{
			// Subprogram is tested before function block, so a program that is both gets the
			// subprogram label.
			if (program.IsSubProgram())
			{
                itemModel.IsVisible = true;
				itemModel.Text = Resources.ShowContextMenuDictionaryIECCommand_EditProgramParamsVisibility_Edit_SubProgram_Parameters;
			}
			else if (program.IsUDFB())
			{
                itemModel.IsVisible = true;
				itemModel.Text = Resources.ShowContextMenuDictionaryIECCommand_EditProgramParamsVisibility_Edit_UDFB_Parameters;
			}
			else
			{
				itemModel.IsVisible = false;
			}
		}
	}
}
