namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.ContextMenu
{
	using SyreLio.GmasIEC61131Programming.View.Menu;
	using SyreLio.GmasIEC61131Programming.ViewModel.Commands.Profiles;
	using SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project;
	using SyreLio.GmasIEC61131Programming.ViewModel.Commands.Variable;

    /// <summary>
    /// Show context menu command for profiles editor for IEC language editing.
    /// </summary>
    internal class ShowContextMenuProfilesEditorIECCommand : ContextMenuShowCommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ShowContextMenuProfilesEditorIECCommand"/> class.
        /// </summary>
        public ShowContextMenuProfilesEditorIECCommand() : base("GmasIECProgrammingContextMenuProfilesEditor")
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

            // The menu opens only when the parameter resolves to a profile.
            if (this.GetProfileEx(parameter) == null)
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

            // Variable commands are shown only when a variable is under the cursor; other items
            // keep their visibility.
            if (itemModel.Command is RemoveVariableFromProfileIECCommand || 

                itemModel.Command is RemoveVariableIECCommand || 

                itemModel.Command is EditVariablePropertiesIECCommand)
            {
                // A null variable model hides the three variable commands instead of leaving them
                // to fail on execute.
                itemModel.IsVisible = !(this.GetVariableModel(itemModel.CommandParameter) == null);
            }
        }
    }
}
