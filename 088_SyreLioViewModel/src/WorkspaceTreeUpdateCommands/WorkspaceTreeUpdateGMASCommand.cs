/*
 * Visibility is set purely by whether the node is of type GMAS. Derived commands test ShowItem
 * afterwards to narrow further.
 */
using SyreLio.Core.UI.Tree;
namespace SyreLio.View.Model.WorkspaceTreeUpdateCommands
{
    public class WorkspaceTreeUpdateGMASCommand : WorkspaceTreeUpdateCommandBase
    {
        public override void Execute(object parameter)
        {
            base.Execute(parameter);

            if (_model != null && _node != null)
            {
                FilterByNodeType(new [] { TreeNodeType.GMAS });
            }
        }
    }
}
