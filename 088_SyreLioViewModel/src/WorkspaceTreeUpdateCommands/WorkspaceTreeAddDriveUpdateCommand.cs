/*
 * Base parsing leaves the item visible. For a node whose target is a CAN Maestro, or a node
 * without a target, CanExecute toggles only Enabled. For any other target, a false result hides
 * the item instead.
 */
namespace SyreLio.View.Model.WorkspaceTreeUpdateCommands
{
    public class WorkspaceTreeAddDriveUpdateCommand : WorkspaceTreeUpdateCommandBase
    {
        public override void Execute(object parameter)
        {
            base.Execute(parameter);

            var item = _model;

            if (item.Command != null)
            {
                if ((_node != null && _node.Target != null && _node.Target.IsCanMaestro()) || !HasTarget)
                {
                    _model.Enabled = item.Command.CanExecute(_node);
                }
                else
                {
                    item.ShowItem = item.Command.CanExecute(_node);
                }
            }
        }
    }
}
