/*
 * Context menu for the definition named GmasIECProgrammingContextMenuGlobalVariables. It needs a
 * programming model and a project model from the parameter, and it keeps the base hook, which
 * makes every visited item visible on each update.
 */
namespace SyreLio.GmasIEC61131Programming.View.Menu
{
    public sealed class ShowContextMenuGlobalVariablesIECCommand : ContextMenuShowCommand
    {
        public ShowContextMenuGlobalVariablesIECCommand() :
            base("GmasIECProgrammingContextMenuGlobalVariables")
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
    }
}
