/*
 * Context menu for the definition named GmasIECProgrammingContextMenu. It needs only a programming
 * model from the parameter and keeps the base hook that makes every visited item visible.
 */
namespace SyreLio.GmasIEC61131Programming.View.Menu
{
    public sealed class ShowContextMenuProgrammingIECCommand : ContextMenuShowCommand
    {
        public ShowContextMenuProgrammingIECCommand() :
            base("GmasIECProgrammingContextMenu")
        {
        }

        public override bool CanShowContextMenu(object parameter)
        {
            if (GetProgrammingModel(parameter) == null)
                return false;

            return base.CanShowContextMenu(parameter);
        }
    }
}
