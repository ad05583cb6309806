/*
 * Decides whether the LD editor's context menu, named by the key given to the base constructor,
 * may open, and adjusts each item to the program under it. CanShowContextMenu requires a
 * programming model and a program or container before deferring to the base class.
 * UpdateContexMenuItemVisibility first handles the language submenu. It then resolves a program
 * for items that carry a command and dispatches on the command type to a helper, which sets
 * visibility and, for two commands, the text and image.
 */
namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.ContextMenu
{
	using SyreLio.GmasIEC61131Programming.Model;
	using SyreLio.GmasIEC61131Programming.View.Menu;
	using SyreLio.GmasIEC61131Programming.View.Properties;
	using SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelTwo;
	using SyreLio.GmasIEC61131Programming.ViewModel.Commands.Editor;
	using SyreLio.GmasIEC61131Programming.ViewModel.Commands.Program;

	/// <summary>
	/// Show context menu command for LD editor for IEC language editing.
	/// </summary>
	public sealed class ShowContextMenuLdIECCommand : ContextMenuShowCommand
	{
		/// <summary>
		/// Initializes a new instance of the ShowContextMenuLdIECCommand class.
		/// </summary>
		public ShowContextMenuLdIECCommand() : base("GmasIECProgrammingContextMenuLd")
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

			// Both lookups use the same parameter, and failing both closes the menu before the
			// base check.
			if (this.GetProgramModel(parameter) == null && this.GetProgramContainer(parameter) == null)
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
			if (itemModel == null)
			{
				return;
			}

			// The submenu is matched by its exact name with an ordinal comparison, and its
			// visibility depends only on the first child's parameter resolving to an
			// SfcLevelTwoProgramModel container.
			if (itemModel.IsSubmenu && string.CompareOrdinal(itemModel.Name, "ProgramContextMenuLevelTwoLanguage") == 0)
			{
				itemModel.IsVisible = itemModel.Items != null && itemModel.Items.Count > 0 ?
				this.GetProgramContainer(itemModel.Items[0].CommandParameter) is SfcLevelTwoProgramModel : false;
			}

			if (itemModel.Command != null)
			{
				ProgramModel program = this.GetProgramModel(itemModel.CommandParameter);

				ProgramContainer programContainer = this.GetProgramContainer(itemModel.CommandParameter);

				// Items whose parameter gives neither a program nor a container keep their earlier
				// visibility.
				if (program == null && programContainer == null)
				{
					return;
				}

				if (program == null)
				{
					// The container's program is used when no program resolves directly. For
					// example, a container of a sub program makes the add-parameter items visible.
					program = programContainer.Program;
				}

				if (itemModel.Command is EditProgramParametersIECCommand)
				{
					this.EditProgramParamsVisibility(itemModel, program);
					return;
				}

				if (itemModel.Command is OpenUDFBProgramEditorIECCommand)
				{
					this.OpenUDFBCodeVisibility(itemModel, itemModel.CommandParameter);
					return;
				}

				if (itemModel.Command is ShowFBInfoIECCommand)
				{
					this.ShowFBInfoVisibility(itemModel, itemModel.CommandParameter);
					return;
				}

				if (itemModel.Command is AddNewProgramInputParameterIECCommand || itemModel.Command is AddNewProgramOutputParameterIECCommand)
				{
					AddProgramParamsVisibility(itemModel, program);
					return;
				}

				if (itemModel.Command is SetLanguageSfcLevelTwoIECCommand)
				{
					// The container, not the fallback program, decides here, so this item shows
					// only for an SfcLevelTwoProgramModel container.
					this.LevelTwoLanguageVisibility(itemModel, programContainer as SfcLevelTwoProgramModel);
					return;
				}

				if (itemModel.Command is SelectUdfbInstanceIECCommand)
				{
					SelectUdfbInstanceVisibility(itemModel, program);
				}
			}
		}

		private static void SelectUdfbInstanceVisibility(MenuItemModel itemModel, ProgramModel program)
		{
			itemModel.IsVisible = program != null && program.IsUDFB();
		}

		private void LevelTwoLanguageVisibility(MenuItemModel itemModel, SfcLevelTwoProgramModel levelTwoProgram)
		{
			itemModel.IsVisible = !(levelTwoProgram == null);
		}

		private static void AddProgramParamsVisibility(MenuItemModel itemModel, ProgramModel program)
		{
			// Input and output parameter items share this rule: they show for sub programs and
			// UDFBs only.
			itemModel.IsVisible = program.IsSubProgram() || program.IsUDFB();
		}

		private void EditProgramParamsVisibility(MenuItemModel itemModel, ProgramModel program)
		{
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

		private void OpenUDFBCodeVisibility(MenuItemModel itemModel, object parameter)
		{
			// A null result hides the item. Any other result shows it, with UDFB text and image
			// when it is a UDFB and sub program text and image otherwise.
			ProgramModel udfbProgram = OpenUDFBProgramEditorIECCommand.GetUDFBProgramModel(parameter);

			if (udfbProgram == null)
			{
				itemModel.IsVisible = false;
				return;
			}

            itemModel.IsVisible = true;

			if (udfbProgram.IsUDFB())
			{
				itemModel.Text = Resources.ShowContextMenuFbdIECCommand_OpenUDFBCodeVisibility_Open_UDFB_Code;
				itemModel.Image = Resources.ProgramContextMenuOpenUDFBCodeImage;
			}
			else
			{
				itemModel.Text = Resources.ShowContextMenuFbdIECCommand_OpenUDFBCodeVisibility_Open_SubProgram_Code;
				itemModel.Image = Resources.ProgramContextMenuOpenSPCodeImage;
			}
		}

		private void ShowFBInfoVisibility(MenuItemModel itemModel, object parameter)
		{
			// Shown exactly when the command reports it can run with this parameter.
			itemModel.IsVisible = itemModel.Command.CanExecute(parameter);
		}
	}
}
