/*
 * Decides whether the program context menu may open and which of its entries are shown, based on
 * the program the command parameter refers to. The parameter may point at a program directly, or
 * at a container whose Program is used instead. The edit-parameters entry is relabelled for
 * subprograms and UDFBs. Entries with any other command keep their current visibility.
 */
using System.Resources;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands.Program;

namespace SyreLio.GmasIEC61131Programming.View.Menu
{
	#region ShowContextMenuProgramIECCommand Class

	public sealed class ShowContextMenuProgramIECCommand : ContextMenuShowCommand
    {
        #region Constructor

        public ShowContextMenuProgramIECCommand() : base("GmasIECProgrammingContextMenuProgram") {}

        #endregion Constructor

        #region ContextMenuShowCommand Members

        /// <summary>
        /// Needs a programming model plus either a program or a program container before the base
        /// class check runs.
        /// </summary>
        public override bool CanShowContextMenu(object parameter)
        {
            var programming = GetProgrammingModel(parameter);
            if (programming == null)
                return false;

            var program = GetProgramModel(parameter);
            var programContainer = GetProgramContainer(parameter);
            if (program == null && programContainer == null)
                return false;

            return base.CanShowContextMenu(parameter);
        }

        public override void UpdateContexMenuItemVisibility(MenuItemModel itemModel)
        {
            // Separators and submenus report no command, so they are left unchanged.
            if (itemModel == null || itemModel.Command == null)
                return;

            var program = GetProgramModel(itemModel.CommandParameter);
            if (program == null)
            {
                var programContainer = GetProgramContainer(itemModel.CommandParameter);
                if (programContainer != null)
                    program = programContainer.Program;
            }

            // Each command type matches a single rule and then returns, so an entry is changed at
            // most once.
            if (itemModel.Command is EditProgramParametersIECCommand)
            {
                EditProgramParamsVisibility(itemModel, program);
                return;
            }

            if (itemModel.Command is AddNewProgramInputParameterIECCommand ||
                itemModel.Command is AddNewProgramOutputParameterIECCommand)
            {
                AddProgramParamsVisibility(itemModel, program);
                return;
            }
            
            if (itemModel.Command is SelectUdfbInstanceIECCommand)
            {
                SelectUdfbInstanceVisibility(itemModel, program);
            }
        }

        /// <summary>
        /// Instance selection is shown for UDFBs only.
        /// </summary>
        private static void SelectUdfbInstanceVisibility(MenuItemModel itemModel, ProgramModel program)
        {
            itemModel.IsVisible = program != null && program.IsUDFB();
        }

        /// <summary>
        /// The add input and add output parameter entries are shown for subprograms and UDFBs only.
        /// </summary>
        private static void AddProgramParamsVisibility(MenuItemModel itemModel, ProgramModel program)
        {
            itemModel.IsVisible = program != null && (program.IsSubProgram() || program.IsUDFB());
        }

        /// <summary>
        /// Shown only for subprograms and UDFBs, with a matching caption. The new Text stays on the
        /// model until Name is assigned again, which reloads Text from resources.
        /// </summary>
        private static void EditProgramParamsVisibility(MenuItemModel itemModel, ProgramModel program)
        {
            if (program == null)
            {
                itemModel.IsVisible = false;
                return;
            }

            if (program.IsSubProgram())
            {
                itemModel.IsVisible = true;
                itemModel.Text = "Edit SubProgram Parameters...";
                return;
            }

            if (program.IsUDFB())
            {
                itemModel.IsVisible = true;
                itemModel.Text = "Edit UDFB Parameters...";
                return;
            }
            itemModel.IsVisible = false;
        }
        #endregion ContextMenuShowCommand Members
    }

	#endregion ShowContextMenuProgramIECCommand Class

}
