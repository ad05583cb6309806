/*
 * Visibility is set purely by whether the node is of type Workspace, replacing the base result.
 */
using SyreLio.Core.UI.Tree;

namespace SyreLio.View.Model.WorkspaceTreeUpdateCommands
{
    public class WorkspaceTreeUpdateWorkspaceNodeCommand : WorkspaceTreeUpdateCommandBase
    {
        public override void Execute(object parameter)
        {
            base.Execute(parameter);

            if (_node != null)
            {
                FilterByNodeType(new[] { TreeNodeType.Workspace });
            }
        }
    }
}
