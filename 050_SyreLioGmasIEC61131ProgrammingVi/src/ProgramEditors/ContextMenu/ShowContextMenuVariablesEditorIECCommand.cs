using SyreLio.GmasIEC61131Programming.View.Menu;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands;

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.ContextMenu
{
    /// <summary>
    /// The resource name must match the string passed to the base constructor.
    /// </summary>
    [AssociatedContextMenuResource("GmasIECProgrammingContextMenuVariablesEditor")]
    public sealed class ShowContextMenuVariablesEditorIECCommand
                    : ContextMenuShowCommand
    {
        public ShowContextMenuVariablesEditorIECCommand()
            :        base("GmasIECProgrammingContextMenuVariablesEditor")
        {
        }


        /// <summary>
        /// Both models must be resolvable from the parameter before the base checks run.
        /// </summary>
        public override bool CanShowContextMenu(object parameter)
        {
            // Do not show context menu if there is no ProgrammingModel in the parameter arg
            if (GetProgrammingModel(parameter) == null)
            {
                return false;
            }
            // Do not show context menu if there is no EditVariablesModel in the parameter arg
            if (GetEditVariablesModel(parameter) == null)
            {
                return false;
            }
            return base.CanShowContextMenu(parameter);
        }



    }
}
