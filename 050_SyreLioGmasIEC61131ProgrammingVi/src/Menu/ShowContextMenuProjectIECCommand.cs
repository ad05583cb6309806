/*
 * Lets the project context menu open only when a programming model and a project are present, then
 * sets entry visibility from each command's state. The hexadecimal display and attach entries use
 * one rule, and the decimal display and detach entries another.
 */
using SyreLio.GmasIEC61131Programming.ViewModel.Commands;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project;

namespace SyreLio.GmasIEC61131Programming.View.Menu
{
	#region ShowContextMenuProjectIECCommand Class

	public sealed class ShowContextMenuProjectIECCommand : ContextMenuShowCommand
    {
        #region Constructor

        public ShowContextMenuProjectIECCommand() : base("GmasIECProgrammingContextMenuProject") {}

        #endregion Constructor

        #region ContextMenuShowCommand Members

        public override bool CanShowContextMenu(object parameter)
        {
            var programming = GetProgrammingModel(parameter);
            if (programming == null)
                return false;

            var project = GetProjectModel(parameter);
            if (project == null)
                return false;

            return base.CanShowContextMenu(parameter);
        }

        /// <summary>
        /// Entries whose command matches none of the types below keep their current visibility.
        /// </summary>
        public override void UpdateContexMenuItemVisibility(MenuItemModel itemModel)
        {
            if (itemModel == null || itemModel.Command == null)
                return;

            if (itemModel.Command is HexadecimalDisplayIECCommand)
            {
                var project = BaseCommandParameterConverter.GetProjectModel(itemModel.CommandParameter);
                // && binds tighter than ||, so the entry shows when the project exists and is not
                // connected, or whenever the entry is enabled. Example: a connected project whose
                // command is disabled hides it.
                itemModel.IsVisible = project != null && project.IsProjectNotConnected || itemModel.IsEnabled;
            }

            // Decimal display is shown only while its command is enabled.
            if (itemModel.Command is DecimalDisplayIECCommand)
                itemModel.IsVisible = itemModel.IsEnabled;

            if (itemModel.Command is SyreLio.GmasIEC61131Programming.Tasks.Commands.AttachToProjectTaskCommand)
            {
                var project = BaseCommandParameterConverter.GetProjectModel(itemModel.CommandParameter);
                // Same rule as the hexadecimal entry.
                itemModel.IsVisible = project != null && project.IsProjectNotConnected || itemModel.IsEnabled;
            }

            // Detach is shown only while enabled.
            if (itemModel.Command is DetachFromProjectIECCommand)
                itemModel.IsVisible = itemModel.IsEnabled; 
        }
        #endregion ContextMenuShowCommand Members
    }

	#endregion ShowContextMenuProjectIECCommand Class

}
