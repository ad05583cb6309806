/*
 * Shows a context menu identified by name for the project tree, but only after confirming that the
 * parameter yields both a project model and a tree view.
 */
using System.Windows.Forms;
using SyreLio.GmasIEC61131Programming.View.Menu;

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.Tools
{
    public sealed class ShowContextMenuEnumsIECCommand : ContextMenuShowCommand
    {
        #region Constructor
        public ShowContextMenuEnumsIECCommand()
            : base("GmasIECProgrammingContextMenuEnums")
        {
        }
        #endregion

        #region Public members
        public override bool CanShowContextMenu(object parameter)
        {
            if (GetProjectModel(parameter) == null)
            {
                return false;
            }

            if (GetTreeView(parameter) == null)
            {
                return false;
            }

            // Once both are present, the base class's own conditions decide whether the menu may
            // open.
            return base.CanShowContextMenu(parameter);
        }
        #endregion
    }
}
