/*
 * FilterByNodeType replaces the target filter's result, so visibility depends only on whether the
 * node is a DirectAccessDrive.
 */
using SyreLio.Core.UI.Tree;

namespace SyreLio.View.Model.WorkspaceTreeUpdateCommands
{
    public class WorkspaceTreeUpdateDriveCommand : WorkspaceTreeUpdateTargetCommand
    {
        public override void Execute(object parameter)
        {
            base.Execute(parameter);

            if (_model != null && _node != null)
            {
                FilterByNodeType(new[] { TreeNodeType.DirectAccessDrive });
            }
        }
    }
}
