/*
 * The item stays visible only while its Command can execute for the node. An item without a
 * Command keeps the base visibility.
 */
using SyreLio.Core.UI.ContextMenus;

namespace SyreLio.View.Model.WorkspaceTreeUpdateCommands
{
    public class WorkspaceTreeGenericUpdateCommand : WorkspaceTreeUpdateCommandBase
    {
        public override void Execute(object parameter)
        {
            base.Execute(parameter);
            var item = _model;

            if (item.Command != null)
            {
                item.ShowItem = item.Command.CanExecute(_node);
            }
        }
    }
}
