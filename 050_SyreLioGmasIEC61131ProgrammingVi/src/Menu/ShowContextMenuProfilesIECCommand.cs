/*
 * Context menu for the definition named GmasIECProgrammingContextMenuProfiles. It needs a
 * programming model and a project model from the parameter.
 */
namespace SyreLio.GmasIEC61131Programming.View.Menu
{
    public sealed class ShowContextMenuProfilesIECCommand : ContextMenuShowCommand
    {
        public ShowContextMenuProfilesIECCommand() :
            base("GmasIECProgrammingContextMenuProfiles")
        {
        }

        public override bool CanShowContextMenu(object parameter)
        {
            if (GetProgrammingModel(parameter) == null)
                return false;

            if (GetProjectModel(parameter) == null)
                return false;

            return base.CanShowContextMenu(parameter);
        }

        /// <summary>
        /// The empty body stops the base from forcing each item visible, so each item keeps its
        /// current IsVisible.
        /// </summary>
        public override void UpdateContexMenuItemVisibility(MenuItemModel itemModel)
        {
        }
    }
}
