/*
 * Context menu for the definition named GmasIECProgrammingContextMenuFolder. It is allowed only
 * when both a programming model and a folder model are obtained from the parameter.
 */
namespace SyreLio.GmasIEC61131Programming.View.Menu
{
    public sealed class ShowContextMenuFolderIECCommand : ContextMenuShowCommand
    {
        public ShowContextMenuFolderIECCommand() :
            base("GmasIECProgrammingContextMenuFolder")
        {
        }

        public override bool CanShowContextMenu(object parameter)
        {
            if (GetProgrammingModel(parameter) == null)
                return false;

            if (GetFolderModel(parameter) == null)
                return false;

            return base.CanShowContextMenu(parameter);
        }

        /// <summary>
        /// The empty body keeps each item's existing IsVisible instead of forcing it to true.
        /// </summary>
        public override void UpdateContexMenuItemVisibility(MenuItemModel itemModel)
        {
        }
    }
}
